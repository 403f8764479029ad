using UnityEngine;

/// <summary>
/// Debug panel showing the wear of the selected element: the element writes its usury and dirt
/// while it is selected (which shows the panel) and hides it when deselected.
/// </summary>
public class ObjectParameters : MonoBehaviour
{
	private int m_usury;
	private int m_dirt;
	private bool m_visible;

	public int usury
	{
		get { return m_usury; }
		set { m_usury = value; m_visible = true; }
	}

	public int dirt
	{
		get { return m_dirt; }
		set { m_dirt = value; m_visible = true; }
	}

	public void Hide()
	{
		m_visible = false;
	}

	void OnGUI()
	{
		if (!m_visible)
			return;
		GUI.Label(new Rect(10, 10, 200, 20), "Usury: " + m_usury);
		GUI.Label(new Rect(10, 30, 200, 20), "Dirt: " + m_dirt);
	}
}
