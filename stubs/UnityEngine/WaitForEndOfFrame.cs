// Part of the stand-in for the Unity engine (UnityEngine.WaitForEndOfFrame): a coroutine waits for the end of the frame.
namespace UnityEngine {
	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
