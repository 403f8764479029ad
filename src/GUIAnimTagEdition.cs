/*
 * Lists animation tags in a filterable window so the user can pick one for the animation preview.
 * Start copies the tag list from AnimTagModel into a static list, and SetSelectionMod supplies tag
 * IDs to hide. Each GUI pass draws one button for every tag that is not excluded and matches the
 * filter. A pick reports the tag ID through AnimationPreview.CallBackAnimTagSelected and destroys
 * the component. On destroy the tags are reloaded with AnimTagModel.Deserialize and the preview is
 * refreshed.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIAnimTagEdition : MonoBehaviour
{
	private Rect windowRectTitle;
    private GUIStyle resultStyle;
    protected const string LABEL_SETTINGS_SEPARATION = "--------------------------------------------";
    private Vector2 m_ScrollView = new Vector2(0, 0);
    private string m_Filter = string.Empty;
    public List<AnimTagModel> newAnimTagList = new List<AnimTagModel>();

    public static GUIAnimTagEdition instance = null;

	private void Start()
	{
		instance = this;
        m_ScrollView = Vector2.zero;

        windowRectTitle = new Rect(0, 0, Screen.width / 2f, Screen.height);
        resultStyle = new GUIStyle();
        resultStyle.normal.textColor = Color.blue;
        // Copied into a new list, so the window iterates its own list of the tags.
        m_animTagList = new List<AnimTagModel>(AnimTagModel.GetAnimTagList());
        m_tagCount = m_animTagList.Count; 
	}

    private void OnGUI()
    {
        windowRectTitle = GUI.Window(1, windowRectTitle, ViewTitle, "TAGS");
        GUI.Box(new Rect(windowRectTitle.x, windowRectTitle.y, windowRectTitle.width, windowRectTitle.height), string.Empty);
        GUI.Box(new Rect(windowRectTitle.x, windowRectTitle.y, windowRectTitle.width, windowRectTitle.height), string.Empty); 
    }

    void OnDestroy()
    {
        AnimTagModel.Deserialize();
        AnimationPreview.Refresh();
        instance = null;
        // The cursor is hidden on close, wherever the pointer is.
        Screen.showCursor = false;
    }

    public static bool isMouseOver()
    {
        Vector3 vMousePos = Input.mousePosition;
        // Flips Y from screen space, which counts from the bottom, into GUI space, which counts
        // from the top.
        vMousePos.y = Screen.height - vMousePos.y;

        if (instance != null && instance.windowRectTitle.Contains(vMousePos))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// These are static, so the list, the count and the excluded IDs are shared by every instance
    /// and outlive a destroyed window.
    /// </summary>
    static List<AnimTagModel> m_animTagList;
    static int m_tagCount;
    static bool m_isInit = false;

    /// <summary>
    /// Stores the excluded tag IDs in a static field read by ViewTitle; a null list hides no tags.
    /// </summary>
    public void SetSelectionMod(string Title, List<int> excludedTagList)
    {
        m_EcludedTagList = excludedTagList;
    }

    static List<int> m_EcludedTagList;

    protected void ViewTitle(int windowID)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Filter : ");
        m_Filter = GUILayout.TextField(m_Filter);
        if (GUILayout.Button("Close"))
        {
            Destroy(this);
        }
        GUILayout.EndHorizontal();
        GUILayout.Label(LABEL_SETTINGS_SEPARATION);

        // The tags not excluded (in use) whose name holds the filter; picking one gives it to the
        // preview's sequence and closes the window.
        m_ScrollView = GUILayout.BeginScrollView(m_ScrollView);
        foreach (AnimTagModel animTag in m_animTagList)
        {
            // Null entries are skipped, and so are tags whose ID is in the excluded list.
            if (animTag == null || (m_EcludedTagList != null && m_EcludedTagList.Contains(animTag.tagID)))
            {
                continue;
            }
            // The filter is a case-sensitive substring test: "Run" matches "RunFast" but not
            // "run".
            if (m_Filter.Length > 0 && !animTag.name.Contains(m_Filter))
            {
                continue;
            }
            if (GUILayout.Button(animTag.tagID + " : " + animTag.name))
            {
                AnimationPreview.CallBackAnimTagSelected(animTag.tagID);
                Destroy(this);
                // Leaves the loop right after the pick, so no further buttons are drawn in this
                // pass.
                break;
            }
        }
        GUILayout.EndScrollView();
    }
}
