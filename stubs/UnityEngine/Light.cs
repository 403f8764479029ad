// Part of the stand-in for the Unity engine: a light (its settings; nothing is lit).
namespace UnityEngine {
	public sealed class Light : Behaviour {
		public int cullingMask { get; set; } = -1;
	}
}
