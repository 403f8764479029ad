// Part of the stand-in for the Unity engine: what the Unity player does each frame, driven by the host program.
// One Tick is one frame: input, fixed steps (Start, FixedUpdate, WaitForFixedUpdate), Start, Update, Invoke,
// coroutines, animations, LateUpdate, OnGUI, WaitForEndOfFrame, then a requested level load. Objects asked to be destroyed
// go after each of these phases. Time advances by FrameStep a frame.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static partial class EngineHost {
		static float s_frameStep = 1f / 30f;
		static readonly List<LevelRequest> s_levelRequests = new List<LevelRequest>();

		sealed class LevelRequest {
			public int index;
			public string name;
			public bool additive;
			public AsyncOperation operation;
		}

		/// <summary>Seconds of game time per frame (default 1/30).</summary>
		public static float FrameStep { get { return s_frameStep; } set { s_frameStep = value > 0f ? value : s_frameStep; } }

		/// <summary>The level last loaded (index -1 when loaded by name; name null when loaded by index).</summary>
		public static int LoadedLevel { get; private set; }
		public static string LoadedLevelName { get; private set; } = "";

		/// <summary>Raised at the end of the frame in which Application.LoadLevel* asked for a level: (index or -1,
		/// name or null, additive). For a non-additive load the scene (all but DontDestroyOnLoad objects) is already
		/// destroyed; the handler builds the level's objects. OnLevelWasLoaded follows.</summary>
		public static event Action<int, string, bool> LevelLoadRequested;

		/// <summary>Set by RequestQuit (Application.Quit); the host decides to stop ticking.</summary>
		public static bool QuitRequested { get; private set; }

		public static void Tick(int frames) { for (int i = 0; i < frames; i++) Tick(); }

		/// <summary>One frame.</summary>
		public static void Tick() {
			Time.s_frameCount++;
			float dt = s_frameStep * Time.timeScale;
			Time.s_realtime += s_frameStep;
			Time.s_deltaTime = dt;
			Time.s_time += dt;
			AdvanceInput();

			// fixed steps
			Lifecycle.RunStarts();
			int steps = 0;
			while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1E-05f && steps < 10) {
				Time.s_fixedTime += Time.fixedDeltaTime;
				steps++;
				Time.s_inFixedStep = true;
				try {
					Lifecycle.RunStarts();
					Lifecycle.RunPhase(t => t.FixedUpdate);
					Coroutines.s_fixedStep++;
					Coroutines.ResumeFixed();
				} finally { Time.s_inFixedStep = false; }
				Lifecycle.ProcessDestroys();
			}
			if (steps == 10) Time.s_fixedTime = Time.s_time;

			Lifecycle.RunStarts();
			Lifecycle.RunPhase(t => t.Update);
			Invokes.Run();
			Coroutines.ResumeFrame();
			AdvanceAnimations(Time.deltaTime);
			Lifecycle.ProcessDestroys();

			Lifecycle.RunStarts();
			Lifecycle.RunPhase(t => t.LateUpdate);
			Lifecycle.ProcessDestroys();

			Lifecycle.RunPhase(t => t.OnGUI);
			Lifecycle.ProcessDestroys();

			Coroutines.ResumeEndOfFrame();
			Lifecycle.ProcessDestroys();

			LoadRequestedLevels();
		}

		/// <summary>For Application.LoadLevel/LoadLevelAsync/LoadLevelAdditive(Async): the load happens at the end of the frame.</summary>
		public static AsyncOperation RequestLoadLevel(int index, bool additive) { return Request(index, null, additive); }
		public static AsyncOperation RequestLoadLevel(string name, bool additive) { return Request(-1, name, additive); }
		static AsyncOperation Request(int index, string name, bool additive) {
			LevelRequest r = new LevelRequest { index = index, name = name, additive = additive, operation = new AsyncOperation() };
			s_levelRequests.Add(r);
			return r.operation;
		}

		internal static bool IsLoadingLevel { get { return s_levelRequests.Count > 0; } }

		static void LoadRequestedLevels() {
			while (s_levelRequests.Count > 0) {
				LevelRequest r = s_levelRequests[0];
				s_levelRequests.RemoveAt(0);
				if (!r.additive) {
					Lifecycle.DestroyScene(false);
					LoadedLevel = r.index;
					LoadedLevelName = r.name;
					Time.s_levelLoadTime = Time.s_time;
				}
				Action<int, string, bool> handler = LevelLoadRequested;
				if (handler != null) {
					try { handler(r.index, r.name, r.additive); } catch (Exception e) { Debug.LogException(e); }
				} else {
					Debug.LogWarning("Level " + (r.name ?? r.index.ToString()) + " was asked, but the host loads no level");
				}
				r.operation.m_isDone = true;
				if (!r.additive) Lifecycle.Broadcast(t => t.OnLevelWasLoaded, new object[] { r.index });
			}
		}

		/// <summary>Destroys every scene object except those kept by DontDestroyOnLoad (as a level load does).</summary>
		public static void ResetScene() {
			Lifecycle.DestroyScene(false);
			Time.s_levelLoadTime = Time.s_time;
		}

		/// <summary>Destroys every scene object, stops all coroutines and invokes, drops level requests and sets time
		/// and frame count back to zero (a fresh engine, e.g. between tests).</summary>
		public static void Reset() {
			Lifecycle.DestroyScene(true);
			Coroutines.Clear();
			Invokes.Clear();
			s_levelRequests.Clear();
			Time.s_time = Time.s_deltaTime = Time.s_fixedTime = Time.s_realtime = Time.s_levelLoadTime = 0f;
			Time.s_frameCount = 0;
			Coroutines.s_fixedStep = 0;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			LoadedLevel = 0;
			LoadedLevelName = "";
			QuitRequested = false;
		}

		/// <summary>Sends OnApplicationQuit to every enabled script of an active object.</summary>
		public static void Quit() { Lifecycle.Broadcast(t => t.OnApplicationQuit, null); }
		/// <summary>Sends OnApplicationFocus(focus).</summary>
		public static void SetFocus(bool focus) { Lifecycle.Broadcast(t => t.OnApplicationFocus, new object[] { focus }); }
		/// <summary>Sends OnApplicationPause(paused).</summary>
		public static void SetPause(bool paused) { Lifecycle.Broadcast(t => t.OnApplicationPause, new object[] { paused }); }
		/// <summary>For Application.Quit.</summary>
		public static void RequestQuit() { QuitRequested = true; }
	}
}
