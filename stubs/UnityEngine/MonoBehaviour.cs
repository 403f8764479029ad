// Part of the stand-in for the Unity engine (UnityEngine.MonoBehaviour): a script. Its Awake, OnEnable, Start,
// Update... are found by name and called by the frame loop (EngineHost); coroutines, Invoke.
using System.Collections;
using System.Reflection;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal bool m_awoken;
		internal bool m_started;
		/// <summary>OnEnable was called and OnDisable not since: enabled on a live object.</summary>
		internal bool m_live;
		internal MessageTable m_table;

		internal MessageTable Table { get { return m_table ?? (m_table = MessageTable.For(GetType())); } }

		public static void print(object message) { Debug.Log(message); }

		/// <summary>Runs the routine now up to its first yield, then from the frame loop.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo m = MessageTable.FindMethod(GetType(), methodName, mi => typeof(IEnumerator).IsAssignableFrom(mi.ReturnType) && mi.GetParameters().Length <= 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator routine;
			try { routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
			return Coroutines.Start(this, routine, methodName);
		}
		/// <summary>Stops the coroutines of this behaviour that were started by this name.</summary>
		public void StopCoroutine(string methodName) { Coroutines.StopByName(this, methodName); }
		public void StopAllCoroutines() { Coroutines.StopAll(this); }

		public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Invokes.Cancel(this, null); }
		public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }
		public bool IsInvoking() { return Invokes.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return Invokes.IsInvoking(this, methodName); }
	}
}
