// Part of the stand-in for the Unity engine: the content of an IMGUI control.
namespace UnityEngine {
	public class GUIContent {
		public string text { get; set; }

		public GUIContent(string text) {
			this.text = text;
		}
	}
}
