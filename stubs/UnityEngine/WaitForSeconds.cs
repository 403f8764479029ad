// Part of the stand-in for the Unity engine (UnityEngine.WaitForSeconds): a coroutine waits this much scaled time.
namespace UnityEngine {
	public sealed class WaitForSeconds : YieldInstruction {
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
}
