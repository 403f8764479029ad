// Part of the stand-in for the Unity engine: the look of a GUIStyle in one state.
namespace UnityEngine {
	public class GUIStyleState {
		public Texture2D background { get; set; }
		public Color textColor { get; set; }

		internal GUIStyleState Copy() {
			return (GUIStyleState)MemberwiseClone();
		}
	}
}
