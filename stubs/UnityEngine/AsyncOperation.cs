// Part of the stand-in for the Unity engine (UnityEngine.AsyncOperation): an operation that ends in a later
// frame (a level load); a coroutine yielding it waits until isDone.
namespace UnityEngine {
	public class AsyncOperation : YieldInstruction {
		internal bool m_isDone;
		public bool isDone { get { return m_isDone; } }
		public float progress { get { return m_isDone ? 1f : 0f; } }
	}
}
