// Part of the stand-in for the Unity engine (UnityEngine.Debug): log lines go to standard output; drawing is a no-op.
using System;

namespace UnityEngine {
	public sealed class Debug {
		Debug() { }

		/// <summary>False, as in a release player.</summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Write(null, message); }
		/// <summary>
		/// The context is ignored here; Unity uses it to point the console entry at that object.
		/// </summary>
		public static void Log(object message, Object context) { Write(null, message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
		public static void LogException(Exception exception, Object context) { Write("Exception: ", exception); }
		/// <summary>
		/// Does nothing here; in Unity it pauses the editor.
		/// </summary>
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

		static readonly object s_lock = new object();
		static void Write(string prefix, object message) {
			string text = message == null ? "Null" : message.ToString();
			lock (s_lock) Console.Out.WriteLine(prefix == null ? text : prefix + text);
		}
	}
}
