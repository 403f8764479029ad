// Part of the stand-in for the Unity engine: the IMGUI event of the current frame, built from the input
// state at the start of each frame (a key press first, then a mouse press or release, else Repaint).
namespace UnityEngine {
	public sealed class Event {
		private static Event s_current = new Event();

		public EventType type { get; set; } = EventType.Repaint;
		public int button { get; set; }
		public KeyCode keyCode { get; set; }

		public static Event current {
			get { return s_current; }
			set { s_current = value ?? new Event(); }
		}

		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }

		public void Use() {
			type = EventType.Used;
		}

		internal static void AdvanceFrame() {
			Event e = new Event();
			foreach (System.Collections.Generic.KeyValuePair<KeyCode, InputButtonState> k in Input.s_keys) {
				if (k.Value.down) { e.type = EventType.KeyDown; e.keyCode = k.Key; s_current = e; return; }
			}
			for (int b = 0; b < Input.s_mouse.Length; b++) {
				if (Input.s_mouse[b].down) { e.type = EventType.MouseDown; e.button = b; s_current = e; return; }
			}
			for (int b = 0; b < Input.s_mouse.Length; b++) {
				if (Input.s_mouse[b].up) { e.type = EventType.MouseUp; e.button = b; s_current = e; return; }
			}
			s_current = e;
		}
	}
}
