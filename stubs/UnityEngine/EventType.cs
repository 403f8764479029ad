// Part of the stand-in for the Unity engine: kinds of IMGUI events (Unity's values).
namespace UnityEngine {
	public enum EventType {
		MouseDown = 0,
		MouseUp = 1,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8,
		Used = 12
	}
}
