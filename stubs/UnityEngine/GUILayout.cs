// Part of the stand-in for the Unity engine: automatic-layout IMGUI. Nothing is laid out or drawn;
// buttons, toggles and toolbar entries report the clicks the host made on their labels.
namespace UnityEngine {
	public class GUILayout {
		public static void Label(string text, params GUILayoutOption[] options) {
			GUI.DrawLabel(text);
		}

		public static bool Button(string text, params GUILayoutOption[] options) {
			return GUI.TakeClick(text);
		}

		/// <summary>
		/// True only in the frame of a host click, unlike Unity, where it is true in each frame the
		/// button is held down.
		/// </summary>
		public static bool RepeatButton(string text, params GUILayoutOption[] options) {
			return GUI.TakeClick(text);
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) {
			return GUI.TakeClick(text) ? !value : value;
		}

		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) {
			for (int i = 0; i < texts.Length; i++) {
				if (GUI.TakeClick(texts[i])) return i;
			}
			return selected;
		}

		public static string TextField(string text, params GUILayoutOption[] options) {
			return GUI.TakeTyped(text);
		}

		public static string TextArea(string text, params GUILayoutOption[] options) {
			return GUI.TakeTyped(text);
		}

		public static void Space(float pixels) {
		}

		public static void FlexibleSpace() {
		}

		public static void BeginHorizontal(params GUILayoutOption[] options) {
		}

		public static void EndHorizontal() {
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) {
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style) {
			return scrollPosition;
		}

		public static void EndScrollView() {
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption("MinHeight", minHeight); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption("MaxWidth", maxWidth); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand); }
	}
}
