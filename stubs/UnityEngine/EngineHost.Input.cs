// Part of the stand-in for the Unity engine: the host's side of input, screen and IMGUI. What the host
// sets here becomes visible to the game at the start of the next frame (AdvanceInput, called by Tick).
using System.Collections.Generic;

namespace UnityEngine {
	public static partial class EngineHost {
		// Moves the mouse (screen pixels, origin bottom-left as Input.mousePosition) and sets the left button.
		public static void SetMouse(Vector2 position, bool down) {
			SetMouse(position, 0, down);
		}

		public static void SetMouse(Vector2 position, int button, bool down) {
			Input.s_mousePosition = new Vector3(position.x, position.y, 0f);
			Input.s_mouse[button].Set(down);
		}

		// A click: the left button goes down in the next frame and up in the frame after.
		public static void TapMouse(Vector2 position) {
			Input.s_mousePosition = new Vector3(position.x, position.y, 0f);
			Input.s_mouse[0].Tap();
		}

		// A key press: down in the next frame, up in the frame after.
		public static void PressKey(KeyCode key) {
			Input.Key(key).Tap();
		}

		// Holds a key down (true) or lets it go (false).
		public static void SetKey(KeyCode key, bool down) {
			Input.Key(key).Set(down);
		}

		// A finger in the next frame. Began/Moved touches rest (Stationary) in later frames until the
		// host sends Ended or Canceled for the finger, after which it leaves.
		public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase) {
			Touch t = new Touch();
			t.m_fingerId = fingerId;
			t.m_position = position;
			t.m_phase = phase;
			Input.s_pendingTouches.Add(t);
		}

		// A virtual axis ("Horizontal", "Vertical"): stays until set again.
		public static void SetAxis(string axisName, float value) {
			Input.s_axes[axisName] = value;
		}

		// The mouse wheel ("Mouse ScrollWheel") for the next frame only.
		public static void Scroll(float delta) {
			Input.s_pendingScroll += delta;
		}

		// In the next OnGUI, the first text field drawn after the label with this text returns text.
		public static void TypeGUI(string label, string text) {
			GUI.s_pendingTyped[label] = text;
		}

		// Clicks the nth (1-based) IMGUI button, toggle or toolbar entry drawn with this label in the next
		// frame's OnGUI.
		public static void ClickGUI(string label, int n = 1) {
			GUI.s_pendingClicks.Add(new KeyValuePair<string, int>(label, n));
		}

		// Types into the last opened on-screen keyboard and confirms it (done).
		public static void TypeKeyboard(string text) {
			TouchScreenKeyboard k = TouchScreenKeyboard.s_last;
			if (k == null) return;
			k.text = text;
			k.done = true;
			k.active = false;
		}

		public static void SetScreenSize(int width, int height) {
			Screen.s_width = width;
			Screen.s_height = height;
		}

		public static void SetScreenDpi(float dpi) {
			Screen.s_dpi = dpi;
		}

		// For Tick: at the start of each frame, before any Update.
		internal static void AdvanceInput() {
			Input.AdvanceFrame();
			Event.AdvanceFrame();
			GUI.AdvanceFrame();
		}

		// For Tick: once a frame after Update (as Unity animates), the playing animation states of the
		// active scene objects move on by deltaTime.
		internal static void AdvanceAnimations(float deltaTime) {
			Animation.AdvanceAll(deltaTime);
		}
	}
}
