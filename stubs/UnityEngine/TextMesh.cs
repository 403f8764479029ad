// Part of the stand-in for the Unity engine: a 3D text (its text and font settings; nothing is drawn).
namespace UnityEngine {
	public sealed class TextMesh : Component {
		public string text { get; set; } = string.Empty;
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
	}
}
