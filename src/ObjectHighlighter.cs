using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Outline highlight of an object: each visible mesh of the object is drawn again, a little larger,
/// in a flat colour just behind it. EditableObject and PopObject add it on their graphic and turn
/// it on while the object is hovered or selected. Animated objects change their meshes as they
/// play, so setting sForceRebuildHighlight rebuilds every shown highlight once, at the end of the
/// frame.
/// </summary>
public class ObjectHighlighter : MonoBehaviour
{
	private const string HIGHLIGHT_NAME = "highlight";
	private const float HIGHLIGHT_SCALE = 1.08f;
	/// <summary>
	/// Local z of the copies: positive is behind the mesh for the orthographic cameras.
	/// </summary>
	private const float HIGHLIGHT_Z = 0.5f;
	private static readonly Color HIGHLIGHT_COLOR = new Color(1f, 1f, 1f, 0.8f);

	public static bool sForceRebuildHighlight = false;
	private static int s_rebuildFrame = -1;

	/// <summary>
	/// Extra depth of the copies, for objects whose own parts are spread in z (containers).
	/// </summary>
	public float _hackExtraZ = 0f;

	private bool m_highlighted = false;
	private List<GameObject> m_highlights = new List<GameObject>();
	private Material m_material = null;

	public bool highlighted
	{
		get { return m_highlighted; }
	}

	/// <summary>
	/// Shows the highlight; nothing happens when it is already shown.
	/// </summary>
	public void createHighlight()
	{
		if (m_highlighted)
		{
			return;
		}
		m_highlighted = true;
		BuildHighlight();
	}

	public void destroyHighlight()
	{
		m_highlighted = false;
		ClearHighlight();
	}

	void LateUpdate()
	{
		// The first highlighter to run this frame takes the request for all of them.
		if (sForceRebuildHighlight)
		{
			sForceRebuildHighlight = false;
			s_rebuildFrame = Time.frameCount;
		}
		if (!m_highlighted)
		{
			return;
		}
		if (s_rebuildFrame == Time.frameCount)
		{
			ClearHighlight();
			BuildHighlight();
		}
		foreach (GameObject go in m_highlights)
		{
			if (go != null)
			{
				go.transform.localPosition = new Vector3(0f, 0f, HIGHLIGHT_Z + _hackExtraZ);
			}
		}
	}

	void OnDestroy()
	{
		ClearHighlight();
		if (m_material != null)
		{
			Destroy(m_material);
			m_material = null;
		}
	}

	private void BuildHighlight()
	{
		MeshFilter[] filters = GetComponentsInChildren<MeshFilter>(false);
		foreach (MeshFilter mf in filters)
		{
			if (mf.sharedMesh == null || mf.gameObject.name == HIGHLIGHT_NAME)
			{
				continue;
			}
			Renderer meshRenderer = mf.renderer;
			if (meshRenderer == null || !meshRenderer.enabled)
			{
				continue;
			}
			GameObject go = new GameObject(HIGHLIGHT_NAME);
			go.layer = mf.gameObject.layer;
			go.transform.parent = mf.transform;
			go.transform.localPosition = new Vector3(0f, 0f, HIGHLIGHT_Z + _hackExtraZ);
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = new Vector3(HIGHLIGHT_SCALE, HIGHLIGHT_SCALE, 1f);
			MeshFilter copy = go.AddComponent<MeshFilter>();
			copy.sharedMesh = mf.sharedMesh;
			MeshRenderer copyRenderer = go.AddComponent<MeshRenderer>();
			copyRenderer.material = GetMaterial();
			m_highlights.Add(go);
		}
	}

	private void ClearHighlight()
	{
		foreach (GameObject go in m_highlights)
		{
			if (go != null)
			{
				Destroy(go);
			}
		}
		m_highlights.Clear();
	}

	private Material GetMaterial()
	{
		if (m_material == null)
		{
			m_material = new Material(Shader.Find(PopupConstants.SHADER_GRAY_PLANE));
			m_material.color = HIGHLIGHT_COLOR;
		}
		return m_material;
	}
}
