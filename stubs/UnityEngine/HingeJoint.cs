// Part of the stand-in for the Unity engine: a hinge joint (kept, not simulated).
namespace UnityEngine {
	public class HingeJoint : Joint {
	}
}
