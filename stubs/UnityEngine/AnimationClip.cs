// Part of the stand-in for the Unity engine: an animation clip: a name, a length in seconds and a wrap
// mode (no curves: nothing moves).
namespace UnityEngine {
	public sealed class AnimationClip : Object {
		public float length { get; internal set; }
		public WrapMode wrapMode { get; set; }

		// "name:length[:WrapMode]", as a view writes a clip (e.g. "idle:1.5:Loop").
		internal static AnimationClip Parse(string text) {
			string[] parts = text.Split(':');
			AnimationClip c = new AnimationClip();
			c.name = parts[0].Trim();
			if (parts.Length > 1) c.length = float.Parse(parts[1].Trim(), System.Globalization.CultureInfo.InvariantCulture);
			if (parts.Length > 2) c.wrapMode = (WrapMode)System.Enum.Parse(typeof(WrapMode), parts[2].Trim(), true);
			return c;
		}
	}
}
