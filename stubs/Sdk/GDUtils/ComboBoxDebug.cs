// Stand-in for the GD.Utils IMGUI helpers (GD.Utils.ComboBoxDebug): a debug combo box over a list of
// GUIContent entries that keeps the selected index. AnimationPreview builds it and reads/sets
// SelectedItemIndex; it never draws it (no Show call), so the rectangle, entries and styles are not kept.
using UnityEngine;

namespace GD.Utils {
	public class ComboBoxDebug {
		public ComboBoxDebug(Rect rect, GUIContent buttonContent, GUIContent[] listContent, string buttonStyle, string boxStyle, GUIStyle listStyle) {
		}

		public int SelectedItemIndex { get; set; }
	}
}
