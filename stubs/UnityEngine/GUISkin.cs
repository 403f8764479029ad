// Part of the stand-in for the Unity engine: the IMGUI skin (the styles the code reads).
namespace UnityEngine {
	public sealed class GUISkin : ScriptableObject {
		public GUIStyle box { get; set; } = new GUIStyle();
		public GUIStyle label { get; set; } = new GUIStyle();
	}
}
