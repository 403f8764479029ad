// Part of the stand-in for the Unity engine: IMGUI. Nothing is drawn; a button (or toggle, toolbar
// entry) reports a click in the frame in which the host clicked its label (EngineHost.ClickGUI).
using System.Collections.Generic;

namespace UnityEngine {
	public class GUI {
		public delegate void WindowFunction(int id);

		// the clicks the host made: a label and which control drawn with it (1-based); the controls drawn this
		// frame, counted by label
		internal static readonly List<KeyValuePair<string, int>> s_pendingClicks = new List<KeyValuePair<string, int>>();
		internal static readonly List<KeyValuePair<string, int>> s_clicks = new List<KeyValuePair<string, int>>();
		private static readonly Dictionary<string, int> s_drawn = new Dictionary<string, int>();
		private static GUISkin s_skin;

		public static Color color { get; set; } = Color.white;

		public static GUISkin skin {
			get {
				if (s_skin == null) s_skin = new GUISkin();
				return s_skin;
			}
			set { s_skin = value; }
		}

		internal static string FocusedControl { get; private set; } = string.Empty;

		// Text the host typed into the field drawn after a label (EngineHost.TypeGUI), and the last label drawn.
		internal static readonly Dictionary<string, string> s_pendingTyped = new Dictionary<string, string>();
		internal static readonly Dictionary<string, string> s_typed = new Dictionary<string, string>();
		internal static string s_lastLabel;

		internal static void DrawLabel(string text) { s_lastLabel = text; }

		// The typed text for the field that follows the last label, once; else the field's value.
		internal static string TakeTyped(string value) {
			string typed;
			if (s_lastLabel == null || !s_typed.TryGetValue(s_lastLabel, out typed)) return value;
			s_typed.Remove(s_lastLabel);
			return typed;
		}

		// True once, for the control drawn this frame with the label the host clicked, the nth so drawn.
		internal static bool TakeClick(string label) {
			if (label == null) return false;
			int drawn;
			s_drawn.TryGetValue(label, out drawn);
			s_drawn[label] = ++drawn;
			int i = s_clicks.IndexOf(new KeyValuePair<string, int>(label, drawn));
			if (i < 0) return false;
			s_clicks.RemoveAt(i);
			return true;
		}

		internal static void AdvanceFrame() {
			foreach (KeyValuePair<string, int> click in s_clicks) {
				int drawn;
				s_drawn.TryGetValue(click.Key, out drawn);
				System.Console.WriteLine("[GUI] click on \"" + click.Key + "\"" + (click.Value > 1 ? " " + click.Value + ": only " + drawn + " control(s)" : ": no control") + " with this label was drawn");
			}
			s_clicks.Clear();
			s_drawn.Clear();
			s_clicks.AddRange(s_pendingClicks);
			s_pendingClicks.Clear();
			s_typed.Clear();
			foreach (KeyValuePair<string, string> t in s_pendingTyped) s_typed[t.Key] = t.Value;
			s_pendingTyped.Clear();
			s_lastLabel = null;
		}

		public static void FocusControl(string name) {
			FocusedControl = name ?? string.Empty;
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) {
			if (func != null) func(id);
			return clientRect;
		}

		public static bool Button(Rect position, string text) {
			return TakeClick(text);
		}

		public static void Box(Rect position, string text) {
		}

		public static void Box(Rect position, string text, GUIStyle style) {
		}

		public static void Label(Rect position, string text) {
			DrawLabel(text);
		}

		public static void DrawTexture(Rect position, Texture image) {
		}
	}
}
