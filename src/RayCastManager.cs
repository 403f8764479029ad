/*
 * Singleton that rebuilds a GUI mouse ray and a game mouse ray from the cursor's screen position
 * on each Update and empties its hit caches. GetGUIRayCastHit and GetGameRayCastHit raycast at
 * most once per layer mask between recomputations, replaying the stored hit and status to later
 * callers with the same mask. With clipping enabled in the picking context, GUI hits on layer 18
 * outside the MaskCamera viewport are ignored, and the nearest remaining hit is chosen.
 */
using System.Collections.Generic;
using UnityEngine;

public class RayCastManager : MonoBehaviour
{
    // Mask of Unity's Default layer, where the scene's elements sit.
    public const int DEFAULT = 1 << 0;
    private static RayCastManager m_Instance = null;
    public static RayCastManager Instance
    {
        get
        {
            return m_Instance;
        }
    }

    private Ray m_GUIMouseRay;
    private Ray m_GameMouseRay;
    private Cursor m_cursor;
    private Camera m_m_GuiCamera;
    private Camera m_GuiCamera
    {
        get
        {
            if (m_m_GuiCamera == null)
            {
                // The GUI camera is taken as the second entry of Camera.allCameras on first use
                // and kept after that.
                m_m_GuiCamera = Camera.allCameras[1];
            }
            return m_m_GuiCamera;
        }
    }
    private Camera m_m_GameCamera;
    private Camera m_GameCamera
    {
        get
        {
            if (m_m_GameCamera == null)
            {
                m_m_GameCamera = Camera.main;
            }
            return m_m_GameCamera;
        }
    }

    /// <summary>
    /// Caches keyed by layer mask; each mask stores a hit and a hit flag, filled together and
    /// cleared together in ClearDictionnary.
    /// </summary>
    public Dictionary<int, RaycastHit> GUIRayCastList = new Dictionary<int, RaycastHit>();
    public Dictionary<int, bool> GUIHasHitList = new Dictionary<int, bool>();

    public Dictionary<int, RaycastHit> GameRayCastList = new Dictionary<int, RaycastHit>();
    public Dictionary<int, bool> GameHasHitList = new Dictionary<int, bool>();
    private Vector3 m_lastMousePosition = Vector3.zero;

    void Awake()
    {
        m_Instance = this;
        m_cursor = Cursor.Instance;
    }

    void Update()
    {
        ComputeMouseRay();
    }

    public void ComputeMouseRay()
    {
        // All cached hits are dropped with the old rays, so probes made after this call use the
        // current cursor.
        ClearDictionnary();

        Vector3 mousePoint = m_cursor.GetScreenPosition();

        m_GUIMouseRay = m_GuiCamera.ScreenPointToRay(mousePoint);
        m_GameMouseRay = m_GameCamera.ScreenPointToRay(mousePoint);
    }

    void ClearDictionnary()
    {
        GUIRayCastList.Clear();
        GUIHasHitList.Clear();

        GameRayCastList.Clear();
        GameHasHitList.Clear();
    }

    public bool GetGUIRayCastHit(int layerMask, out RaycastHit hit)
    {
        // Zero or negative masks, including any mask with bit 31 set, report a miss without being
        // cached.
        if (layerMask <= 0)
        {
            hit = new RaycastHit();
            return false;
        }

        if (GUIRayCastList.ContainsKey(layerMask))
        {
            hit = GUIRayCastList[layerMask];
        }
        else
        {
            // Clipping applies only when Main and its picking context exist and clipping is
            // enabled there.
            bool isClip = Main.Instance != null ?
                Main.Instance.pickingContext != null &&
                Main.Instance.pickingContext.IsClipEnable() : false;

            bool hitStatu=false;
            if (isClip)
            {
                RaycastHit[] hits = Physics.RaycastAll(
                    m_GUIMouseRay, 110000.0f, layerMask);

                hit = new RaycastHit();

                hitStatu = false;
                float _nearestDis = float.PositiveInfinity;
                if (hits.Length > 0)
                {
                    GameObject mask_obj = GameObject.Find("MaskCamera");
                    Camera mask_cam = mask_obj != null ? mask_obj.camera : null;

                    for (int i = 0; i < hits.Length; i++)
                    {
                        // Layer 18 hits are kept only when their point projects inside the mask
                        // camera's 0 to 1 viewport; hits on other layers are not filtered.
                        if (mask_cam != null && hits[i].transform.gameObject.layer == 18)
                        {
                            Vector3 point = mask_cam.
                                WorldToViewportPoint(hits[i].point);
                            if (point.x < 0 || point.y < 0 ||
                                point.x > 1 || point.y > 1)
                            {
                                continue;
                            }
                        }

                        // Among the surviving hits, the one nearest along the ray wins.
                        if (hits[i].distance < _nearestDis)
                        {
                            _nearestDis = hits[i].distance;
                            hit = hits[i];

                            hitStatu = true;
                        }
                    }
                }
            }
            else
            {
                hitStatu = Physics.Raycast(
                    m_GUIMouseRay, out hit, 110000.0f,layerMask);
            }

            GUIHasHitList.Add(layerMask, hitStatu);
            GUIRayCastList.Add(layerMask, hit);
        }
        return GUIHasHitList[layerMask];
    }

    public bool GetGameRayCastHit(int layerMask, out RaycastHit hit)
    {
        if (layerMask <= 0)
        {
            hit = new RaycastHit();
            return false;
        }

        if (GameRayCastList.ContainsKey(layerMask))
        {
            hit = GameRayCastList[layerMask];
        }
        else{
            // Game probes never clip; they take Physics.Raycast's nearest hit within 110000 units.
            bool hitResult = Physics.Raycast(m_GameMouseRay, out hit, 110000.0f, layerMask);
            GameHasHitList.Add(layerMask, hitResult);
            GameRayCastList.Add(layerMask, hit);
        }
        return GameHasHitList[layerMask];
    }

    public Ray GUIMouseRay
    {
        get { return m_GUIMouseRay; }
    }

    public Ray GameMouseRay
    {
        get { return m_GameMouseRay; }
    }

}
