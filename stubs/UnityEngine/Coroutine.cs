// Part of the stand-in for the Unity engine (UnityEngine.Coroutine): a running routine of a MonoBehaviour,
// which another coroutine can yield to wait for its end.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public sealed class Coroutine : YieldInstruction {
		internal enum WaitKind { None, NextFrame, Seconds, FixedUpdate, EndOfFrame, Nested, Poll }

		internal IEnumerator m_routine;
		internal MonoBehaviour m_owner;
		internal string m_methodName;
		internal bool m_done;
		internal WaitKind m_wait;
		internal float m_resumeAt;
		internal int m_yieldFrame;
		internal int m_yieldFixedStep;
		internal bool m_yieldAtEndOfFrame;
		internal object m_pollObject;
		internal PropertyInfo m_pollProperty;
		internal readonly List<Coroutine> m_waiters = new List<Coroutine>();

		internal Coroutine() { }
	}
}
