using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug overlay listing the analytics (HoneyTracks) messages that Log sends it, newest last, in a window
/// toggled by QA players (H key). The single instance is made on first use.
/// </summary>
public class HoneyTracksViewer : MonoBehaviour
{
	protected const int MAX_MESSAGES = 200;

	protected static HoneyTracksViewer m_instance;

	protected List<string> m_messages = new List<string>();
	protected bool m_isShow;
	protected Rect m_windowRect;
	protected Vector2 m_scrollPos;

	public static HoneyTracksViewer Instance
	{
		get
		{
			if (m_instance == null)
			{
				GameObject go = new GameObject("HoneyTracksViewer");
				DontDestroyOnLoad(go);
				m_instance = go.AddComponent<HoneyTracksViewer>();
			}
			return m_instance;
		}
	}

	void Awake()
	{
		m_windowRect = new Rect(0f, 0f, Screen.width / 2f, Screen.height);
	}

	public void Show(bool show)
	{
		m_isShow = show;
	}

	public bool IsShow()
	{
		return m_isShow;
	}

	public void AddMessage(string message)
	{
		m_messages.Add(message);
		if (m_messages.Count > MAX_MESSAGES)
		{
			m_messages.RemoveAt(0);
		}
	}

	/// <summary>True while the window is shown and the mouse is over it.</summary>
	public static bool isMouseOver()
	{
		if (m_instance == null || !m_instance.m_isShow)
		{
			return false;
		}
		Vector3 mousePosition = Input.mousePosition;
		// GUI rectangles start at the top left, the mouse position at the bottom left.
		mousePosition.y = Screen.height - mousePosition.y;
		return m_instance.m_windowRect.Contains(mousePosition);
	}

	void OnGUI()
	{
		if (m_isShow)
		{
			m_windowRect = GUI.Window(569, m_windowRect, View, "HoneyTracks Viewer (H)");
		}
	}

	protected void View(int windowId)
	{
		m_scrollPos = GUILayout.BeginScrollView(m_scrollPos);
		foreach (string message in m_messages)
		{
			GUILayout.Label(message);
		}
		GUILayout.EndScrollView();
	}

	void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}
}
