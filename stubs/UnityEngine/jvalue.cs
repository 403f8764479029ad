// Part of the stand-in for the Unity engine: a JNI argument value (no Java here).
namespace UnityEngine {
	public struct jvalue {
	}
}
