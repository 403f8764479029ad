// Part of the stand-in for the Unity engine: input state, set by the host through EngineHost (SetMouse,
// TapMouse, PressKey, SetKey, SetTouch, SetAxis, Scroll) and advanced once a frame.
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Input {
		internal static Vector3 s_mousePosition;
		internal static readonly InputButtonState[] s_mouse = { new InputButtonState(), new InputButtonState(), new InputButtonState() };
		internal static readonly Dictionary<KeyCode, InputButtonState> s_keys = new Dictionary<KeyCode, InputButtonState>();
		internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		internal static float s_pendingScroll;
		internal static float s_scroll;
		internal static readonly List<Touch> s_touches = new List<Touch>();
		internal static readonly List<Touch> s_pendingTouches = new List<Touch>();

		public static Vector3 mousePosition { get { return s_mousePosition; } }

		public static bool GetMouseButtonDown(int button) { return button >= 0 && button < s_mouse.Length && s_mouse[button].down; }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && button < s_mouse.Length && s_mouse[button].up; }

		internal static InputButtonState Key(KeyCode key) {
			InputButtonState s;
			if (!s_keys.TryGetValue(key, out s)) {
				s = new InputButtonState();
				s_keys[key] = s;
			}
			return s;
		}

		public static bool GetKeyDown(KeyCode key) { InputButtonState s; return s_keys.TryGetValue(key, out s) && s.down; }

		public static bool anyKey {
			get {
				foreach (InputButtonState s in s_keys.Values) if (s.held) return true;
				foreach (InputButtonState s in s_mouse) if (s.held) return true;
				return false;
			}
		}

		// The project's input manager: "Action" is the left mouse button, "Second_action" the right one.
		private static InputButtonState VirtualButton(string buttonName) {
			switch (buttonName) {
				case "Action": return s_mouse[0];
				case "Second_action": return s_mouse[1];
			}
			throw new System.ArgumentException("Input Button " + buttonName + " is not setup.");
		}

		public static bool GetButton(string buttonName) { return VirtualButton(buttonName).held; }
		public static bool GetButtonDown(string buttonName) { return VirtualButton(buttonName).down; }
		public static bool GetButtonUp(string buttonName) { return VirtualButton(buttonName).up; }

		// "Mouse ScrollWheel" holds the wheel of this frame (EngineHost.Scroll); other axes what the host set.
		public static float GetAxis(string axisName) {
			if (axisName == "Mouse ScrollWheel") return s_scroll;
			float v;
			return s_axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static int touchCount { get { return s_touches.Count; } }

		public static Touch GetTouch(int index) { return s_touches[index]; }

		// Called once at the start of each frame: the host's changes since the last frame become visible.
		internal static void AdvanceFrame() {
			foreach (InputButtonState s in s_mouse) s.Advance();
			foreach (InputButtonState s in s_keys.Values) s.Advance();
			s_scroll = s_pendingScroll;
			s_pendingScroll = 0f;
			// touches of the last frame: ended ones leave, the others rest where they are
			List<Touch> previous = new List<Touch>(s_touches);
			s_touches.Clear();
			foreach (Touch t in previous) {
				if (t.m_phase == TouchPhase.Ended || t.m_phase == TouchPhase.Canceled) continue;
				Touch rest = t;
				rest.m_phase = TouchPhase.Stationary;
				rest.m_deltaPosition = Vector2.zero;
				s_touches.Add(rest);
			}
			foreach (Touch t in s_pendingTouches) {
				Touch n = t;
				n.m_deltaTime = Time.deltaTime;
				int i = s_touches.FindIndex(x => x.m_fingerId == t.m_fingerId);
				if (i >= 0) {
					n.m_deltaPosition = n.m_position - s_touches[i].m_position;
					n.m_tapCount = s_touches[i].m_tapCount;
					s_touches[i] = n;
				} else {
					n.m_deltaPosition = Vector2.zero;
					n.m_tapCount = 1;
					s_touches.Add(n);
				}
			}
			s_pendingTouches.Clear();
		}
	}
}
