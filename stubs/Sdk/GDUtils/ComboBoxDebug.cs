// Stand-in for the GD.Utils IMGUI helpers (GD.Utils.ComboBoxDebug): a debug combo box over a list of
// GUIContent entries that keeps the selected index. Show draws it as IMGUI buttons: a button labelled
// with the selected entry opens (or closes) the list; each entry of the open list is a button that
// selects it and closes the list. AnimationPreview builds it, draws it and reads/sets SelectedItemIndex.
// The styles only change how it looks and are not kept.
using UnityEngine;

namespace GD.Utils {
	public class ComboBoxDebug {
		private Rect m_rect;
		private GUIContent m_buttonContent;
		private GUIContent[] m_listContent;
		private bool m_listShown;

		public ComboBoxDebug(Rect rect, GUIContent buttonContent, GUIContent[] listContent, string buttonStyle, string boxStyle, GUIStyle listStyle) {
			m_rect = rect;
			m_buttonContent = buttonContent;
			m_listContent = listContent;
		}

		public int SelectedItemIndex { get; set; }

		// Draws the combo box and returns the selected index.
		public int Show() {
			if (GUI.Button(m_rect, m_buttonContent.text)) {
				m_listShown = !m_listShown;
			}
			if (m_listShown) {
				for (int i = 0; i < m_listContent.Length; ++i) {
					Rect entry = new Rect(m_rect.x, m_rect.y + m_rect.height * (i + 1), m_rect.width, m_rect.height);
					if (GUI.Button(entry, m_listContent[i].text)) {
						SelectedItemIndex = i;
						m_buttonContent = m_listContent[i];
						m_listShown = false;
					}
				}
			}
			return SelectedItemIndex;
		}
	}
}
