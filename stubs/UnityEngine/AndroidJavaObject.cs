// Part of the stand-in for the Unity engine: a Java object (no Java here: calls are logged and answer
// a default; a call answering a Java object answers an empty holder, so chained calls go on), but for the
// device's default java.util.Locale, whose language and country follow GAME_LANGUAGE (EngineSettings.Locale).
using System;
using System.Globalization;

namespace UnityEngine {
	public class AndroidJavaObject : IDisposable {
		internal readonly string m_className;

		internal AndroidJavaObject(string className, bool unused) {
			m_className = className;
		}

		internal static T Default<T>(string what) {
			Console.WriteLine("[AndroidJava] " + what + " (no Java: default answer)");
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("?", false);
			if (typeof(T) == typeof(string)) return (T)(object)string.Empty;
			return default(T);
		}

		public T Call<T>(string methodName, params object[] args) {
			if (m_className == "java.util.Locale" && methodName == "getLanguage") return (T)(object)EngineSettings.Locale.TwoLetterISOLanguageName;
			if (m_className == "java.util.Locale" && methodName == "getCountry") return (T)(object)new RegionInfo(EngineSettings.Locale.Name).TwoLetterISORegionName;
			return Default<T>(m_className + "." + methodName + "()");
		}

		public void Dispose() {
		}
	}
}
