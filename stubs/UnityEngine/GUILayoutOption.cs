// Part of the stand-in for the Unity engine: a layout option (Width, Height...) of a GUILayout control.
namespace UnityEngine {
	public sealed class GUILayoutOption {
		internal readonly string kind;
		internal readonly object value;

		internal GUILayoutOption(string kind, object value) {
			this.kind = kind;
			this.value = value;
		}
	}
}
