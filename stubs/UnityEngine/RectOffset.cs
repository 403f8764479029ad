// Part of the stand-in for the Unity engine: the padding/margin of a GUIStyle.
namespace UnityEngine {
	public class RectOffset {
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
		internal int horizontal { get { return left + right; } }
		internal int vertical { get { return top + bottom; } }

		internal RectOffset Copy() {
			return (RectOffset)MemberwiseClone();
		}
	}
}
