// Part of the stand-in for the Unity engine: a fixed joint (kept, not simulated).
namespace UnityEngine {
	public class FixedJoint : Joint {
	}
}
