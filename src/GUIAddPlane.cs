/*
 * Shows a small window where the user types a width and height, then creates an element from a
 * preset model at a stored click position. SetParameter must be called first so that OnValid has a
 * position and a model to use. Valid builds the element through ObjectFactory and hands it to
 * Main, and both Valid and Quit remove this component. The static instance lets isMouseOver test
 * the pointer against this window from anywhere.
 */
using System;
using UnityEngine;

public class GUIAddPlane : MonoBehaviour
{
    private Vector2 m_positionClick;
    private ItemModel m_itemToCreate;
	/// <summary>
	/// Set in Start and cleared in OnDestroy, so isMouseOver answers false whenever no window
	/// exists.
	/// </summary>
	public static GUIAddPlane instance = null;
    private Rect m_windowsRect;
    private GUIStyle m_guiStyle;
    private string m_width = string.Empty;
    private string m_height = string.Empty;
  
    public void SetParameter(Vector2 positionClick, ItemModel model)
    {
        m_positionClick = positionClick;
        m_itemToCreate = model;
    }

	private void Start()
	{
		instance = this;
		
        m_windowsRect = new Rect(300, 0, 300, 300);
		m_guiStyle = new GUIStyle();
        m_guiStyle.normal.textColor = Color.blue;
	}

    private void OnGUI() 
    {
        m_windowsRect = GUI.Window(1, m_windowsRect, ViewAddPlane , "Add Plane");
    }

	void OnDestroy()
	{
		instance = null;
		// The instance is cleared first, so isMouseOver returns false here and the cursor is
		// always hidden on close.
		Screen.showCursor = isMouseOver();
	}

	protected void ViewAddPlane(int windowsId)
	{
		// Runs on each GUI pass, so the cursor shows only while the pointer is over this window.
		Screen.showCursor = isMouseOver();

	    GUILayout.Label("Width : ");
        m_width = GUILayout.TextArea(m_width);
        GUILayout.Label("Height :");
		m_height = GUILayout.TextArea(m_height);

	    if (GUILayout.Button("Valid"))
	    {
	        OnValid();
	    }
        if (GUILayout.Button("Quit"))
	    {
	        Destroy(this);
	    }
	}

    private void OnValid()
    {
        uint width = 1;
        uint height = 1;

        // TryParse writes 0 for text that does not parse, such as "abc" or "-3"; the Math.Max step
        // in CreateNewOutsideobject turns that into the minimum size.
        UInt32.TryParse(m_width, out width);
        UInt32.TryParse(m_height,out height);


        CreateNewOutsideobject(m_positionClick, new Vector2(width, height), m_itemToCreate);

        Destroy(this);
    }

    private void CreateNewOutsideobject(Vector2 position, Vector2 size, ItemModel model)
    {
        ElementModel model2 = new ElementModel(model, position, string.Empty, 0, ElementModel.ElemState.NORMAL);

        // Each typed unit becomes two model units, with 2 as the floor: "3" gives 6, while 0 gives
        // 2.
        model2.width = System.Math.Max((uint)size.x * 2, 2);
        model2.height = Math.Max((uint)size.y * 2, 2);
        model2.SetOrientation("front1");
        Element element = ObjectFactory.instance.createObject(model2, Main.Instance.parentGameScene, false);
        Main.Instance.AddElement(element);
    }

	public static bool isMouseOver()
    {
        Vector3 vMousePos = Input.mousePosition;
        // Input.mousePosition counts Y from the bottom of the screen and GUI rects count it from
        // the top, so Y is flipped before calling Contains.
        vMousePos.y = Screen.height - vMousePos.y;

		if(instance != null && instance.m_windowsRect.Contains(vMousePos))
        {
            return true;
        }

        return false;
    }
}
