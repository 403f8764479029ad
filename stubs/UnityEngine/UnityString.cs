// Part of the stand-in for the Unity engine: invariant-culture formatting used by the value types' ToString.
using System.Globalization;

namespace UnityEngine {
	internal static class UnityString {
		public static string Format(string fmt, params object[] args) { return string.Format(CultureInfo.InvariantCulture, fmt, args); }
	}
}
