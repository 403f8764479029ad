// Part of the stand-in for the Unity engine: a Java class (no Java here: see AndroidJavaObject).
namespace UnityEngine {
	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className, false) {
		}

		public T GetStatic<T>(string fieldName) {
			return Default<T>(m_className + "." + fieldName);
		}

		public T CallStatic<T>(string methodName, params object[] args) {
			if (m_className == "java.util.Locale" && methodName == "getDefault") return (T)(object)new AndroidJavaObject(m_className, false);
			return Default<T>(m_className + "." + methodName + "()");
		}
	}
}
