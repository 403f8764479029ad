// Part of the stand-in for the Unity engine: the coroutine scheduler. A yielded null (or any plain value) waits
// one frame; WaitForSeconds scaled time; WaitForFixedUpdate the next fixed step; WaitForEndOfFrame the end of
// the frame; a Coroutine (or an IEnumerator, run as a nested coroutine) its end; any object with a bool
// `isDone` property (AsyncOperation, WWW) is polled each frame until done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class Coroutines {
		static readonly List<Coroutine> s_running = new List<Coroutine>();
		static readonly Dictionary<Type, PropertyInfo> s_isDone = new Dictionary<Type, PropertyInfo>();
		internal static int s_fixedStep;
		internal static bool s_inEndOfFrame;

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName) {
			if (routine == null) { Debug.LogError("StartCoroutine: the routine is null"); return null; }
			if (owner.m_destroyed || !owner.m_gameObject.m_live) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_routine = routine, m_owner = owner, m_methodName = methodName };
			s_running.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co) {
			if (co.m_done) return;
			co.m_wait = Coroutine.WaitKind.None;
			bool more;
			try { more = co.m_routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e, co.m_owner); more = false; }
			if (co.m_done) return;
			if (!more) { Finish(co); return; }
			Wait(co, co.m_routine.Current);
		}

		static void Finish(Coroutine co) {
			co.m_done = true;
			foreach (Coroutine w in co.m_waiters.ToArray()) {
				if (!w.m_done && w.m_wait == Coroutine.WaitKind.Nested) Step(w);
			}
			co.m_waiters.Clear();
		}

		static void Wait(Coroutine co, object y) {
			co.m_yieldFrame = Time.frameCount;
			co.m_yieldFixedStep = s_fixedStep;
			co.m_yieldAtEndOfFrame = s_inEndOfFrame;
			co.m_wait = Coroutine.WaitKind.NextFrame;
			if (y == null) return;
			if (y is WaitForSeconds) {
				co.m_wait = Coroutine.WaitKind.Seconds;
				co.m_resumeAt = Time.time + ((WaitForSeconds)y).m_Seconds;
			} else if (y is WaitForFixedUpdate) {
				co.m_wait = Coroutine.WaitKind.FixedUpdate;
			} else if (y is WaitForEndOfFrame) {
				co.m_wait = Coroutine.WaitKind.EndOfFrame;
			} else if (y is Coroutine) {
				Coroutine child = (Coroutine)y;
				if (!child.m_done) { co.m_wait = Coroutine.WaitKind.Nested; child.m_waiters.Add(co); }
			} else if (y is IEnumerator) {
				Coroutine child = Start(co.m_owner, (IEnumerator)y, null);
				if (co.m_done) return;
				if (child != null && !child.m_done) { co.m_wait = Coroutine.WaitKind.Nested; child.m_waiters.Add(co); }
			} else {
				PropertyInfo p = IsDoneProperty(y.GetType());
				if (p != null) { co.m_wait = Coroutine.WaitKind.Poll; co.m_pollObject = y; co.m_pollProperty = p; }
			}
		}

		/// <summary>The public bool isDone property of a yielded object's class (the hook for WWW and AsyncOperation).</summary>
		static PropertyInfo IsDoneProperty(Type t) {
			PropertyInfo p;
			lock (s_isDone) {
				if (!s_isDone.TryGetValue(t, out p)) {
					p = t.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
					if (p != null && (p.PropertyType != typeof(bool) || !p.CanRead || p.GetIndexParameters().Length != 0)) p = null;
					s_isDone[t] = p;
				}
			}
			return p;
		}

		static bool PollDone(Coroutine co) {
			try { return (bool)co.m_pollProperty.GetValue(co.m_pollObject, null); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); return true; }
		}

		static Coroutine[] Snapshot() {
			s_running.RemoveAll(c => c.m_done);
			return s_running.ToArray();
		}

		/// <summary>After each fixed step.</summary>
		public static void ResumeFixed() {
			foreach (Coroutine co in Snapshot()) {
				if (!co.m_done && co.m_wait == Coroutine.WaitKind.FixedUpdate && s_fixedStep > co.m_yieldFixedStep) Step(co);
			}
		}

		/// <summary>After Update: null, WaitForSeconds and polled waits of earlier frames.</summary>
		public static void ResumeFrame() {
			int frame = Time.frameCount;
			foreach (Coroutine co in Snapshot()) {
				if (co.m_done || co.m_yieldFrame >= frame) continue;
				switch (co.m_wait) {
					case Coroutine.WaitKind.NextFrame: Step(co); break;
					case Coroutine.WaitKind.Seconds: if (Time.time >= co.m_resumeAt) Step(co); break;
					case Coroutine.WaitKind.Poll: if (PollDone(co)) Step(co); break;
				}
			}
		}

		/// <summary>At the end of the frame, after OnGUI.</summary>
		public static void ResumeEndOfFrame() {
			s_inEndOfFrame = true;
			try {
				int frame = Time.frameCount;
				foreach (Coroutine co in Snapshot()) {
					if (co.m_done || co.m_wait != Coroutine.WaitKind.EndOfFrame) continue;
					if (co.m_yieldAtEndOfFrame && co.m_yieldFrame >= frame) continue;
					Step(co);
				}
			} finally { s_inEndOfFrame = false; }
		}

		public static void StopAll(MonoBehaviour owner) {
			foreach (Coroutine co in s_running) if (co.m_owner == (object)owner) co.m_done = true;
		}
		public static void StopByName(MonoBehaviour owner, string methodName) {
			foreach (Coroutine co in s_running) if (co.m_owner == (object)owner && co.m_methodName == methodName) co.m_done = true;
		}
		public static void Clear() { foreach (Coroutine co in s_running) co.m_done = true; s_running.Clear(); }
	}
}
