/*
 * Runs the character-naming step: it shows the player's character in a rotatable preview next to a
 * text box, and on accept it stores the trimmed name. InitPopupName takes the game's shared
 * character, resets its temp player, builds the preview plane and then requests the popup asset.
 * InitPopup wires the loaded graphic, the buttons and a 20-character input field. The rotate
 * buttons only set m_modelRotationSpeed, which Update applies to the model each frame. Accept and
 * back close the popup and hand control to the caller's callbacks; back reopens the appearance
 * popup when no back callback was given.
 */
using System;
using UnityEngine;
using MelviFen.Unity;

public class PopupName : PopupBase
{
    private const string BTN_ACCEPT = "btn_accept";
    private const string BTN_BACK = "btn_back";
    private const string BTN_ROTATE_LEFT = "btn_rotate_left";
    private const string BTN_ROTATE_RIGHT = "btn_rotate_right";
    private const string TXT_ENTER_NAME = "enter_name";
    private const string PLANE_NAME = "pm";
    private const float PLANE_SIZE = 200.0f;
    
    /// <summary>
    /// Freeze and mask flags from the caller, read back by IsFreezeGame and IsUseMaskPlane.
    /// </summary>
    private PopupDialogParams m_popupParams;
    public static readonly string TAG_XML_NODE = "PopupDialogParams";

    private InputField m_inputField;
    private PlayerModel m_player;
    private CallBackBtnMethod m_OnButtonNext;
    private CallBackBtnMethod m_OnButtonPrevious;
    private Character m_character;
    private Character3D m_modelInterface;
    private GameObject m_plane;
    private Camera m_editCamera;
    /// <summary>
    /// Degrees per frame applied by Update: +2 while rotating left, -2 while rotating right, 0 when
    /// idle.
    /// </summary>
    private float m_modelRotationSpeed = 0.0f;
    /// <summary>
    /// Local position of the preview plane relative to the popup root.
    /// </summary>
    private static readonly Vector3 CHARACTER_VIEW_POS = new Vector3(280, -12, 0);

    public struct PopupDialogParams
    {
        public bool isGreyPlane;
        public bool isFreezePM;

        public PopupDialogParams(bool _isGreyPlane = true, bool _isFreezePM = true)
        {
            isGreyPlane = _isGreyPlane;
            isFreezePM = _isFreezePM;
        }

        /// <summary>
        /// The object initializer is needed here: new PopupDialogParams() with no arguments
        /// zero-initialises the struct rather than using the optional defaults, so both flags would
        /// be false without it.
        /// </summary>
        public static PopupDialogParams GetDefault()
        {
            return new PopupDialogParams()
            {
                isGreyPlane = true,
                isFreezePM = true
            };
        }
    }

    public PopupName() : base(GUIManager.GUI_ELEM_TYPE.POPUP_NAME_START)
    {
    }

    public void InitPopupName(Transform parent, PopupDialogParams popupParams, PlayerModel player, CallBackBtnMethod OnButtonNext, CallBackBtnMethod OnButtonPrevious)
    {
        _typePopup = "popup_name";
        base.gameObject.name = "popup_name";

        base.gameObject.transform.parent = parent;
        base.gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;

        m_popupParams = popupParams;
        m_player = player;
        m_OnButtonNext = OnButtonNext;
        m_OnButtonPrevious = OnButtonPrevious;

        // The preview and the name both use the game's shared character; the accepted name is
        // written into its PlayerInfo.
        m_character = Main.Instance.myPerfectMan;
        m_player = m_character.PlayerInfo;

        // The temp player is reset and the preview built before the asset request, so the model
        // and plane exist before the popup graphics do.
        m_character.InitTempPlayer(false);
        InitCharacterView();
        
        LoadPopupAsset("popup_start/", "INTERFACE_POPUP_START_mc_name_popup", LoadMode.EmbeddedThenRemote);
    }

    protected override void InitPopup()
    {
        //create bpix objects
        graphicView.transform.parent = base.gameObject.transform;
        graphicView.transform.localPosition = Vector3.zero;
        // Puts the whole popup tree on layer 11, the same layer given to the preview plane, then
        // matches the graphic's active state to the popup's.
        Utils.SetLayerRecursively(base.gameObject, 11);
        graphicView.SetActiveRecursively(base.gameObject.active);
        guiMovieClip = graphicView.GetComponent<UMovieClip>();

        InitButtons();

        UMovieClipBase enterName = guiMovieClip.FindByTag(TXT_ENTER_NAME);
        if (enterName != null)
        {
            // Input is capped at 20 characters and allows several lines; no input field is created
            // when the enter_name clip is not found.
            m_inputField = InputField.CreateComponent(base.gameObject, enterName.GetComponentInChildren<UMovieClipText>(),
                20,             // limit char
                true,            // multiline
                OnInputValid);  // validation func
            m_inputField.LockFocus(true);              // lock focus so keyboard doesnt close

            // Bigger box collider
            BoxCollider bCollider = m_inputField.GetBoxCollider();
            if (bCollider != null)
            {
                // Widens the touch area 1.3 times and makes it 4 times taller for the extra lines,
                // so a 100 by 20 collider becomes 130 by 80; depth is kept.
                bCollider.size = new Vector3(bCollider.size.x * 1.3f, bCollider.size.y * 4.0f, bCollider.size.z);       // for the multiline
            }
        }

        // Reports the character-name funnel step once the popup is built.
        HoneyTracksUtil.Funnel(HoneyTracksUtil.FUNNEL_CHARACTER_NAME);
    }

    private void InitButtons()
    {
        if (guiMovieClip == null)
        {
            return;
        }

        // Includes inactive buttons, so buttons hidden at load still get their root clip and
        // callbacks.
        GUIButton[] buttons = base.gameObject.GetComponentsInChildren<GUIButton>(true);
        if(buttons == null)
        {
            return;
        }

        foreach(GUIButton btn in buttons)
        {
            btn.rootMovieClip = guiMovieClip;

            switch(btn.buttonName)
            {
                case BTN_BACK: 
                    {
                        btn.SetCallBack(guiType, OnBtnBack, null, null, null, null, null);
                        break;
                    }
                case BTN_ACCEPT:
                    {
                        btn.SetCallBack(guiType, OnBtnAccept, OnBtnAcceptCheck, null, null, null, null);
                        break;
                    }
                case BTN_ROTATE_LEFT:
                    {
                        // The stop handler fills two callback slots and the rotate handler a
                        // third, so rotation starts from one slot and is reset to zero from either
                        // of the other two.
                        btn.SetCallBack(guiType, OnUpOutRotate, null, OnBtnRotateLeft, OnUpOutRotate, null, null);
                        break;
                    }
                case BTN_ROTATE_RIGHT:
                    {
                        btn.SetCallBack(guiType, OnUpOutRotate, null, OnBtnRotateRight, OnUpOutRotate, null, null);
                        break;
                    }
            }
        }
    }

    public override bool IsFreezeGame()
    {
        return m_popupParams.isFreezePM;
    }

    public override bool IsUseMaskPlane()
    {
        return m_popupParams.isGreyPlane;
    }

    void Update()
    {
        // The model stops turning once the popup is closing.
        if (isClosing())
        {
            return;
        }

        if (m_modelRotationSpeed != 0.0f)
        {
            // Transform.Rotate takes degrees, so 30 frames at speed 2 turn the model 60 degrees
            // about its up axis.
            m_modelInterface.transform.Rotate(Vector3.up, m_modelRotationSpeed);
        }
    }

    bool IsNameValid()
    {
        // Whitespace-only text counts as empty: "   " trims to "" and fails, while " Max " passes.
        return (m_inputField.GetText().Trim() != string.Empty);
    }

    void OnInputValid(string _text, object _userParam)
    {
    }

    bool OnBtnAcceptCheck(object obj)
    {
        return true;
    }

    bool OnBtnAccept(object obj = null)
    {
        // Returns true in both branches; an empty name leaves this popup open and shows an OK
        // popup with the empty-name message.
        if (IsNameValid())
        {
            // The trimmed name is stored, so " Max " becomes "Max", and InitPerfectMan runs only
            // after the name is set.
            m_player.perfectManName = m_inputField.GetText().Trim();
            Main.Instance.InitPerfectMan();
            // The popup is closed before the next-step callback runs, so the next step starts
            // after this popup has begun closing.
            ClosePopup();

            if (m_OnButtonNext != null)
            {
                m_OnButtonNext(this);
            }
        }
        else
        {
            PopupManager.instance.OpenPopup("popup_ok", new object[] { UTextManager.GetText("popup_empty_name"), null, null });
        }

        return true;
    }

    bool OnBtnBack(object obj = null)
    {
        // Cleared before ClosePopup, so a back press closes the popup with validation switched
        // off.
        m_isValidateOnClose = false;

        ClosePopup();

        if (m_OnButtonPrevious != null)
        {
            m_OnButtonPrevious(this);
        }
        else
        {
            // slot was not valid before name, and later we are trying to come back
            PopupManager.instance.OpenPopup("popup_apearence", new object[] { PopupAppearance.PopupDialogParams.GetDefault(), Main.Instance.myPerfectMan, false });
        }

        return true;
    }

    private void InitCharacterView()
    {
        // The model is reset to identity rotation each time the preview is built.
        m_modelInterface = m_character.modelInterface;
        m_modelInterface.transform.rotation = Quaternion.identity;

        // The plane shows what the model's popup camera renders: the camera's target texture
        // becomes the plane's texture, drawn with an unlit transparent shader.
        m_plane = new GameObject(PLANE_NAME);
        m_plane.transform.parent = base.gameObject.transform;
        m_plane.transform.localPosition = CHARACTER_VIEW_POS;
        m_plane.layer = 11;

        MeshFilter mFilter = m_plane.AddComponent<MeshFilter>();
        mFilter.mesh = ObjectFactory.instance.createPlane(PLANE_SIZE);
        m_plane.AddComponent<MeshRenderer>();

        DragRotateInterface rotater = m_plane.AddComponent<DragRotateInterface>();
        rotater.modelToRotate = m_modelInterface;

        BoxCollider collider = m_plane.AddComponent<BoxCollider>();
        // Vector3.up * 200 / 4 moves the collider centre 50 units up, and its 200 by 200 face
        // matches PLANE_SIZE.
        collider.center += Vector3.up * PLANE_SIZE / 4;
        collider.size = new Vector3(PLANE_SIZE, PLANE_SIZE, 1);

        m_editCamera = m_modelInterface.cameraPopup;
        m_editCamera.enabled = true;

        m_plane.renderer.material.SetTexture("_MainTex", m_editCamera.targetTexture);
        m_plane.renderer.material.shader = Shader.Find("Unlit/Transparent");
        // Kept hidden until Show, so the preview does not appear before the popup itself.
        m_plane.renderer.enabled = false;
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
    }

    public override void Show()
    {
        // Reveals the preview plane hidden at build time; the start clothes are put on the model
        // after the base show.
        if (m_plane != null && m_plane.renderer != null)
        {
            m_plane.renderer.enabled = true;
        }

        base.Show();

        m_character.WearStartClothes();
    }

    public static void DeserializeParam(XMLNode xmlNode, OpenPopupConsequenceModel consequence)
    {
        // Only the first child tagged PopupDialogParams is read, and a missing attribute defaults
        // to true; with no such child, m_extraParams is left unchanged.
        foreach (XMLNode node in xmlNode.children)
        {
            if (node.tag == TAG_XML_NODE)
            {
                bool isFreezePM = Utils.GetXMLNodeAttributeBool(node, "isFreezePM", true);
                bool isGreyPlane = Utils.GetXMLNodeAttributeBool(node, "isGreyPlane", true);

                consequence.m_extraParams = new PopupDialogParams(isGreyPlane, isFreezePM);
                break;
            }
        }
    }


    bool OnBtnRotateLeft(object obj)
    {
        m_modelRotationSpeed = 2.0f;
        return true;
    }

    bool OnUpOutRotate(object obj)
    {
        m_modelRotationSpeed = 0.0f;
        return true;
    }

    bool OnBtnRotateRight(object obj)
    {
        m_modelRotationSpeed = -2.0f;
        return true;
    }
}
