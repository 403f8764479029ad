// Part of the stand-in for the Unity engine (UnityEngine.Time): game time, advanced by EngineHost.Tick by a
// fixed step per frame (EngineHost.FrameStep), scaled by timeScale. Inside FixedUpdate, time and deltaTime
// are the fixed step's, as in Unity.
namespace UnityEngine {
	public sealed class Time {
		internal static float s_time, s_deltaTime, s_fixedTime, s_realtime, s_levelLoadTime;
		internal static int s_frameCount;
		internal static bool s_inFixedStep;
		static float s_fixedDeltaTime = 0.02f;
		static float s_timeScale = 1f;

		Time() { }

		public static float time { get { return s_inFixedStep ? s_fixedTime : s_time; } }
		public static float deltaTime { get { return s_inFixedStep ? s_fixedDeltaTime : s_deltaTime; } }
		public static float fixedTime { get { return s_fixedTime; } }
		public static float fixedDeltaTime { get { return s_fixedDeltaTime; } set { s_fixedDeltaTime = value > 0.0001f ? value : 0.0001f; } }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0f ? 0f : value; } }
		/// <summary>Unscaled time since the start, advanced by the frame step (not the wall clock).</summary>
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static int frameCount { get { return s_frameCount; } }
		public static float timeSinceLevelLoad { get { return time - s_levelLoadTime; } }
	}
}
