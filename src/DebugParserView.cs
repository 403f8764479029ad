/*
 * A debug window loads three sample assets on demand and parses them again every frame to exercise
 * XML parsing, JSON parsing, and parsing a zip archive whose first unzipped entry is read as XML.
 * A Start button calls the matching StartTest method. That method sets the test flag and, if the
 * data is not loaded yet, adds an ObjectLoader component whose callback stores the text or bytes
 * and sets the loaded flag. Update parses a format only while both its loaded flag and its test
 * flag are set. The static instance also feeds isMouseOver, which drives cursor visibility.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;


public class DebugParserView : MonoBehaviour
{
	/// <summary>
	/// Points at the most recently started window; Start replaces it, and OnDestroy clears it only
	/// while it still refers to the dying component.
	/// </summary>
	public static DebugParserView instance = null;
	private Rect m_windowsRect;
	private uint m_idMission = 0u;
	private uint m_idScenario = 0u;
	private GUIStyle m_guiStyle;
	private uint m_idForceMission;

	#region XML Parser
	private bool m_isXMLParserTest = false;
	private bool m_isXMLTextLoaded = false;
	protected ObjectLoader m_LoaderXml;
	protected string m_strXmlToParse;
	#endregion

	#region JSON Parser
	private bool m_isJSONParserTest = false;
	private bool m_isJSONTextLoaded = false;
	protected ObjectLoader m_LoaderJSON;
	protected string m_strJSONToParse;
	#endregion

	#region ZIP Parser
	private bool m_isZIPParserTest = false;
	private bool m_isZIPTextLoaded = false;
	protected ObjectLoader m_LoaderZIP;
	protected string m_strZIPToParse;
	protected byte[] m_byteArrayZIPToParse;
	#endregion

	private Vector2 m_scrollPos = new Vector2();

	#region Unity Methods
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		if (instance != null)
		{
			Destroy(instance);
		}
		instance = this;
		m_windowsRect = new Rect(0f, 0f, 500f, 400f);

		m_guiStyle = new GUIStyle();
		m_guiStyle.normal.textColor = Color.blue;
	}

	/// <summary>
	/// Raises the GU event.
	/// </summary>
	void OnGUI()
	{
		// GUI.Window returns the rectangle after any drag, so storing it keeps the window where
		// the user moved it.
		m_windowsRect = GUI.Window(1, m_windowsRect, ViewAddPlane, "Debug Parser");
	}
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		StopAllCoroutines();

		// Cursor visibility is left as it was at teardown, shown only if the pointer is over the
		// window; isMouseOver still sees this instance because it is cleared afterwards.
		Screen.showCursor = isMouseOver();
		// Destroy on an older window runs at frame end, after Start has reassigned instance, so
		// this check keeps the newer window's reference.
		if (instance == this)
		{
			instance = null;
		}
	}

	#endregion

	/// <summary>
	/// Views the add plane.
	/// </summary>
	/// <param name="windowsId">Windows identifier.</param>
	protected void ViewAddPlane(int windowsId)
	{
		// Re-evaluated on every GUI pass, so the cursor shows only while the pointer is inside the
		// window.
		Screen.showCursor = isMouseOver();

		GUILayout.Label("");

		GUILayout.BeginHorizontal();
		GUILayout.Label("Load XML : ");
		if (m_isXMLParserTest)
		{
			if (GUILayout.Button("Stop"))
			{
				// Stop clears only the test flag; the loaded text stays cached, so the next Start
				// parses without loading again.
				m_isXMLParserTest = false;
			}
		}
		else
		{
			if (GUILayout.Button("Start"))
			{
				StartTestXMLParser();
			}
		}

		GUILayout.EndHorizontal();

		GUILayout.Label("");

		GUILayout.BeginHorizontal();
		GUILayout.Label("Load JSon : ");
		if (m_isJSONParserTest)
		{
			if (GUILayout.Button("Stop"))
			{
				m_isJSONParserTest = false;
			}
		}
		else
		{
			if (GUILayout.Button("Start"))
			{
				StartTestJSONParser();
			}
		}
		GUILayout.EndHorizontal();

		GUILayout.Label("");

		GUILayout.BeginHorizontal();
		GUILayout.Label("Load JSon Zip: ");
		if (m_isZIPParserTest)
		{
			if (GUILayout.Button("Stop"))
			{
				m_isZIPParserTest = false;
			}
		}
		else
		{
			if (GUILayout.Button("Start"))
			{
				StartTestZIPParser();
			}
		}
		GUILayout.EndHorizontal();

		if (GUILayout.Button("Quit"))
		{
			Destroy(this);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// A fresh XmlDocument is built from the cached text every frame while the test runs and
		// then dropped, so only the parse work itself matters.
		if (m_isXMLTextLoaded && m_isXMLParserTest)
		{
			XmlDocument xmlDoc = new XmlDocument(); // xmlDoc is the new xml document.
			xmlDoc.LoadXml(m_strXmlToParse);
		}

		if (m_isJSONTextLoaded && m_isJSONParserTest)
		{
			JSONInStream jsonDoc = new JSONInStream(m_strJSONToParse);
		}

		if (m_isZIPTextLoaded && m_isZIPParserTest)
		{
			if (m_byteArrayZIPToParse != null)
			{
				// A null or empty unzip result skips the frame; otherwise only the first string is
				// parsed.
				List<string> lUnzipFiles = ZipUtils.UnzipFilesFromByteArray(m_byteArrayZIPToParse);
				if (lUnzipFiles != null && lUnzipFiles.Count > 0)
				{
					XmlDocument xmlDoc = new XmlDocument(); // xmlDoc is the new xml document.
					xmlDoc.LoadXml(lUnzipFiles[0]);
				}
			}
		}
	}

	public static bool isMouseOver()
	{
		bool result = false;
		if (instance != null)
		{
			Vector3 mousePosition = Input.mousePosition;
			// Input.mousePosition counts y from the bottom, GUI rectangles from the top: on an
			// 800-pixel-high screen, y 750 becomes 50, inside the 400-high window at the origin.
			mousePosition.y = Screen.height - mousePosition.y;
			if (instance.m_windowsRect.Contains(mousePosition))
				result = true;
		}

		return result;
	}

	#region Test XML
	private void StartTestXMLParser()
	{
		if (m_isXMLParserTest)
		{
			return;
		}

		m_isXMLParserTest = true;

		// The loaded flag makes each asset load at most once; later Starts reuse the cached data.
		if (!m_isXMLTextLoaded)
		{
			WwwRes wwwRes = ObjectFactory.instance.GetXmlLoader(@"android/Anim_pm", false);
			m_LoaderXml = gameObject.AddComponent<ObjectLoader>();
			m_LoaderXml.SetParams(wwwRes, string.Empty, typeof(string), OnXmlLoaded);
		}
	}

	private void OnXmlLoaded(ObjectLoader obj)
	{
		// Resetting the test flag on error brings back the Start button, so a retry adds a new
		// loader.
		if (obj.error != null)
		{
			Debug.LogError(obj.error);
			m_isXMLParserTest = false;
			return;
		}

		m_strXmlToParse = obj.Text;
		m_isXMLTextLoaded = true;
	}
	#endregion

	#region Test JSON
	private void StartTestJSONParser()
	{
		if (m_isJSONParserTest)
		{
			return;
		}

		m_isJSONParserTest = true;
		
		if (!m_isJSONTextLoaded)
		{
			WwwRes wwwRes = ObjectFactory.instance.GetFileLoader(@"android/Anim_pm_JSON", ".json", false);
			m_LoaderJSON = gameObject.AddComponent<ObjectLoader>();
			m_LoaderJSON.SetParams(wwwRes, string.Empty, typeof(string), OnJSONLoaded);
		}
	}
	
	private void OnJSONLoaded(ObjectLoader obj)
	{
		if (obj.error != null)
		{
			Debug.LogError(obj.error);
			m_isJSONParserTest = false;
			return;
		}
		
		m_strJSONToParse = obj.Text;
		m_isJSONTextLoaded = true;
	}
	#endregion

	#region Test ZIP
	private void StartTestZIPParser()
	{
		if (m_isZIPParserTest)
		{
			return;
		}
		
		m_isZIPParserTest = true;
		
		if (!m_isZIPTextLoaded)
		{
			WwwRes wwwRes = ObjectFactory.instance.GetFileLoader(@"android/Anim_pm", ".zip", false);
			m_LoaderZIP = gameObject.AddComponent<ObjectLoader>();
			m_LoaderZIP.SetParams(wwwRes, string.Empty, typeof(string), OnZIPLoaded);
		}
	}
	
	private void OnZIPLoaded(ObjectLoader obj)
	{
		if (obj.error != null)
		{
			Debug.LogError(obj.error);
			m_isZIPParserTest = false;
			return;
		}
		
		m_isZIPTextLoaded = true;
		m_isZIPParserTest = true;

		// Bytes are kept rather than text because Update unzips them before parsing.
		m_byteArrayZIPToParse = obj.Bytes;
	}
	#endregion
}
