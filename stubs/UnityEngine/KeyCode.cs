// Part of the stand-in for the Unity engine: the keys that the game's code names (Unity's values).
namespace UnityEngine {
	public enum KeyCode {
		None = 0,
		Return = 13,
		Escape = 27,
		H = 104,
		J = 106,
		P = 112,
		Q = 113,
		R = 114,
		T = 116,
		Keypad8 = 264,
		Keypad9 = 265
	}
}
