// Part of the stand-in for the Unity engine (UnityEngine.WaitForFixedUpdate): a coroutine waits for the next fixed step.
namespace UnityEngine {
	public sealed class WaitForFixedUpdate : YieldInstruction { }
}
