// Part of the stand-in for the Unity engine: a shader, known by its name (Find always finds one).
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Shader : Object {
		private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name) {
			Shader s;
			if (!s_shaders.TryGetValue(name, out s)) {
				s = new Shader();
				s.name = name;
				s_shaders[name] = s;
			}
			return s;
		}
	}
}
