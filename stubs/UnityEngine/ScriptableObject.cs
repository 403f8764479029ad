// Part of the stand-in for the Unity engine: a data asset that is not on a GameObject.
using System;

namespace UnityEngine {
	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject {
			return (T)Activator.CreateInstance(typeof(T), true);
		}
	}
}
