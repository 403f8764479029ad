// Part of the stand-in for the Unity engine: reads views, the plain-text stand-ins for prefabs (asset
// bundles and Resources), into detached GameObject trees (prefabs: outside the scene until instantiated).
//
// One line a node, 2 spaces of indentation a level, '#' starts a comment line:
//   Name [tag=Foo] [layer=5] [active=false]          a GameObject (brackets optional; the name may hold spaces)
//   + TypeName field=value field2="text with spaces"  a component of the GameObject above it (one level in)
// Values: strings, numbers, bools, enum names, Vector2/3/4 and Quaternion (euler) "x,y[,z[,w]]", Color
// "r,g,b[,a]", Rect "x,y,w,h", arrays and lists "a|b|c", AnimationClip "name:length[:WrapMode]", Shader and
// Material by shader name, Texture2D "w,h", Mesh "x,y,z" (a box of that size), and GameObject, Transform or
// component fields by the path of a node below the view's root ("." the root itself).
// A first line `!TypeName field=value ...` makes the view a plain asset of that type instead (an
// AnimationClip, Texture2D, AudioClip, a ScriptableObject...).
// An asset bundle's text holds one or more views, each started by `=== <assetName>`.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine {
	/// <summary>
	/// Turns view text into a detached GameObject tree, or into one asset when the first line
	/// starts with '!'. Build first turns the text into trimmed lines with a level each, where a
	/// tab counts as two spaces. It keeps the open GameObject at each level, so a node is parented
	/// to the last node one level up, and each '+' line goes to AddComponent on that node. Field
	/// text passes through Tokenize, Unquote and Convert, but fields holding a GameObject or
	/// Component are queued as references and filled in by path from the root only after the whole
	/// tree is built, so a field can name a node that appears further down. Most bad lines and
	/// fields are logged as warnings and skipped, though a non-numeric layer value still throws
	/// from int.Parse.
	/// </summary>
	internal static class ViewReader {
		private sealed class Reference {
			public object target;
			public MemberInfo member;
			public Type type;
			public string path;
			public string where;
		}

		// GAME_DATA/views/<path>.view, or null when there is no such file.
		internal static string ViewFile(string path) {
			string file = Path.Combine(EngineSettings.Data, "views", path.Replace('\\', '/').TrimStart('/') + ".view");
			return File.Exists(file) ? file : null;
		}

		// The sections of a bundle's text: (asset name, view text); a text without "===" lines is one
		// section named defaultName.
		internal static List<KeyValuePair<string, string>> SplitBundle(string text, string defaultName) {
			List<KeyValuePair<string, string>> sections = new List<KeyValuePair<string, string>>();
			string name = defaultName;
			StringBuilder current = new StringBuilder();
			bool any = false;
			foreach (string raw in text.Replace("\r\n", "\n").Split('\n')) {
				if (raw.StartsWith("=== ")) {
					if (any || current.ToString().Trim().Length > 0) sections.Add(new KeyValuePair<string, string>(name, current.ToString()));
					name = raw.Substring(4).Trim();
					current.Clear();
					any = true;
					continue;
				}
				current.Append(raw).Append('\n');
			}
			if (any || current.ToString().Trim().Length > 0) sections.Add(new KeyValuePair<string, string>(name, current.ToString()));
			return sections;
		}

		// Builds a view: a detached GameObject tree (or the '!' asset); null when the text holds no node.
		internal static Object Build(string text, string assetName) {
			List<string> lines = new List<string>();
			List<int> levels = new List<int>();
			foreach (string raw in text.Replace("\r\n", "\n").Split('\n')) {
				string line = raw.Replace("\t", "  ").TrimEnd();
				string trimmed = line.TrimStart();
				if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;
				lines.Add(trimmed);
				levels.Add((line.Length - trimmed.Length) / 2);
			}
			if (lines.Count == 0) return null;
			string where = assetName ?? "view";
			if (lines[0].StartsWith("!")) return BuildAsset(lines[0].Substring(1), assetName, where);

			List<Reference> references = new List<Reference>();
			// the GameObject open at each level
			List<GameObject> open = new List<GameObject>();
			GameObject root = null;
			for (int i = 0; i < lines.Count; i++) {
				string line = lines[i];
				int level = levels[i];
				string at = where + ":" + line;
				if (line.StartsWith("+")) {
					GameObject owner = level - 1 >= 0 && level - 1 < open.Count ? open[level - 1] : null;
					if (owner == null) {
						Debug.LogWarning("[view] " + at + ": a component line must be one level below its GameObject");
						continue;
					}
					AddComponent(owner, line.Substring(1).Trim(), references, at);
					continue;
				}
				if (level > open.Count || (root != null && level == 0)) {
					Debug.LogWarning("[view] " + at + ": wrong indentation (one root, children one level in)");
					continue;
				}
				GameObject go = NewGameObject(line, at);
				if (level == 0) {
					root = go;
				} else {
					go.transform.SetParent(open[level - 1].transform, false);
				}
				open.RemoveRange(level, open.Count - level);
				open.Add(go);
			}
			if (root == null) return null;
			if (!string.IsNullOrEmpty(assetName) && root.name.Length == 0) root.name = assetName;
			foreach (Reference r in references) {
				Transform t = r.path == "." ? root.transform : root.transform.Find(r.path);
				object value = null;
				if (t == null) {
					Debug.LogWarning("[view] " + r.where + ": no node " + r.path);
				} else if (r.type == typeof(GameObject)) {
					value = t.gameObject;
				} else if (r.type == typeof(Transform)) {
					value = t;
				} else {
					value = t.gameObject.GetComponent(r.type);
					if (value == null) Debug.LogWarning("[view] " + r.where + ": no " + r.type.Name + " on " + r.path);
				}
				if (value != null) SetMember(r.target, r.member, value);
			}
			return root;
		}

		// "[tag=Foo]", "layer=5"... at the end of a GameObject line
		private static readonly Regex s_attribute = new Regex(@"\s+\[?(tag|layer|active)=(""[^""]*""|[^\s\[\]]*)\]?\s*$");

		private static GameObject NewGameObject(string line, string where) {
			string rest = line;
			string tag = null, layer = null, active = null;
			Match m;
			while ((m = s_attribute.Match(rest)).Success) {
				string value = Unquote(m.Groups[2].Value);
				switch (m.Groups[1].Value) {
					case "tag": tag = value; break;
					case "layer": layer = value; break;
					case "active": active = value; break;
				}
				rest = rest.Substring(0, m.Index);
			}
			GameObject go = GameObject.CreateDetached(Unquote(rest.Trim()));
			if (tag != null) go.tag = tag;
			if (layer != null) go.layer = int.Parse(layer, CultureInfo.InvariantCulture);
			if (active != null && !ParseBool(active)) go.SetActive(false);
			return go;
		}

		private static void AddComponent(GameObject go, string spec, List<Reference> references, string where) {
			List<string> tokens = Tokenize(spec);
			if (tokens.Count == 0) return;
			Type type = TypeByName.Find(tokens[0], typeof(Component));
			if (type == null || type.IsAbstract) {
				Debug.LogWarning("[view] " + where + ": no component type " + tokens[0]);
				return;
			}
			Component c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
			if (c == null) return;
			SetFields(c, tokens, references, where);
		}

		private static Object BuildAsset(string spec, string assetName, string where) {
			List<string> tokens = Tokenize(spec.Trim());
			if (tokens.Count == 0) return null;
			Type type = TypeByName.Find(tokens[0], typeof(Object));
			if (type == null || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsAbstract) {
				Debug.LogWarning("[view] " + where + ": no asset type " + tokens[0]);
				return null;
			}
			Object asset = NewAsset(type);
			if (asset == null) {
				Debug.LogWarning("[view] " + where + ": cannot make a " + type.Name);
				return null;
			}
			if (!string.IsNullOrEmpty(assetName)) asset.name = assetName;
			SetFields(asset, tokens, null, where);
			return asset;
		}

		// A blank asset of the type (Texture2D 2x2; else through a constructor without arguments).
		internal static Object NewAsset(Type type) {
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(2, 2);
			if (type == typeof(RenderTexture)) return new RenderTexture(2, 2, 0, RenderTextureFormat.ARGB32);
			if (type == typeof(Material)) return new Material(Shader.Find("Diffuse"));
			if (type == typeof(Shader)) return Shader.Find("Diffuse");
			if (type.IsAbstract) return null;
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			return (Object)Activator.CreateInstance(type, true);
		}

		private static void SetFields(object target, List<string> tokens, List<Reference> references, string where) {
			for (int i = 1; i < tokens.Count; i++) {
				string token = tokens[i];
				int eq = token.IndexOf('=');
				if (eq <= 0) {
					Debug.LogWarning("[view] " + where + ": '" + token + "' is not field=value");
					continue;
				}
				string field = token.Substring(0, eq);
				string text = Unquote(token.Substring(eq + 1));
				MemberInfo member = FindMember(target.GetType(), field);
				if (member == null) {
					Debug.LogWarning("[view] " + where + ": " + target.GetType().Name + " has no field " + field);
					continue;
				}
				Type type = member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
				if (references != null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))) {
					references.Add(new Reference { target = target, member = member, type = type, path = text, where = where });
					continue;
				}
				try {
					SetMember(target, member, Convert(text, type));
				} catch (Exception e) {
					Debug.LogWarning("[view] " + where + ": " + field + "=" + text + ": " + e.Message);
				}
			}
		}

		// A public field or settable property, else a non-public one, up the class hierarchy.
		private static MemberInfo FindMember(Type type, string name) {
			const BindingFlags pub = BindingFlags.Instance | BindingFlags.Public;
			const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			FieldInfo f = type.GetField(name, pub);
			if (f != null && !f.IsInitOnly) return f;
			PropertyInfo p = type.GetProperty(name, pub);
			if (p != null && p.GetSetMethod(true) != null) return p;
			for (Type t = type; t != null; t = t.BaseType) {
				f = t.GetField(name, any);
				if (f != null && !f.IsInitOnly) return f;
				p = t.GetProperty(name, any);
				if (p != null && p.GetSetMethod(true) != null) return p;
			}
			return null;
		}

		private static void SetMember(object target, MemberInfo member, object value) {
			if (member is FieldInfo) ((FieldInfo)member).SetValue(target, value);
			else ((PropertyInfo)member).GetSetMethod(true).Invoke(target, new[] { value });
		}

		private static object Convert(string text, Type type) {
			if (type == typeof(string)) return text;
			if (type == typeof(bool)) return ParseBool(text);
			if (type.IsEnum) return Enum.Parse(type, text.Replace('|', ','), true);
			if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			if (type == typeof(Vector2)) { float[] v = Floats(text, 2); return new Vector2(v[0], v[1]); }
			if (type == typeof(Vector3)) { float[] v = Floats(text, 3); return new Vector3(v[0], v[1], v[2]); }
			if (type == typeof(Vector4)) { float[] v = Floats(text, 4); return new Vector4(v[0], v[1], v[2], v[3]); }
			if (type == typeof(Quaternion)) {
				float[] v = Floats(text, 3);
				return text.Split(',').Length >= 4 ? new Quaternion(v[0], v[1], v[2], Floats(text, 4)[3]) : Quaternion.Euler(v[0], v[1], v[2]);
			}
			if (type == typeof(Color)) {
				float[] v = Floats(text, 3);
				return new Color(v[0], v[1], v[2], text.Split(',').Length >= 4 ? Floats(text, 4)[3] : 1f);
			}
			if (type == typeof(Color32)) {
				float[] v = Floats(text, 3);
				return new Color32((byte)v[0], (byte)v[1], (byte)v[2], (byte)(text.Split(',').Length >= 4 ? Floats(text, 4)[3] : 255f));
			}
			if (type == typeof(Rect)) { float[] v = Floats(text, 4); return new Rect(v[0], v[1], v[2], v[3]); }
			if (type == typeof(AnimationCurve)) {
				string[] keys = text.Length == 0 ? new string[0] : text.Split('|');
				Vector2[] points = new Vector2[keys.Length];
				for (int i = 0; i < keys.Length; i++) { float[] v = Floats(keys[i].Replace(':', ','), 2); points[i] = new Vector2(v[0], v[1]); }
				return AnimationCurve.Through(points);
			}
			if (type.IsArray) {
				Type element = type.GetElementType();
				string[] parts = text.Length == 0 ? new string[0] : text.Split('|');
				Array a = Array.CreateInstance(element, parts.Length);
				for (int i = 0; i < parts.Length; i++) a.SetValue(Convert(parts[i], element), i);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				Type element = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				if (text.Length > 0) foreach (string part in text.Split('|')) list.Add(Convert(part, element));
				return list;
			}
			if (typeof(Object).IsAssignableFrom(type)) {
				if (text.Length == 0 || text == "null") return null;
				if (type == typeof(AnimationClip)) return AnimationClip.Parse(text);
				if (type == typeof(Shader)) return Shader.Find(text);
				if (type == typeof(Material)) {
					Material m = new Material(Shader.Find(text));
					return m;
				}
				if (type == typeof(Texture2D) || type == typeof(Texture)) {
					float[] v = Floats(text, 2);
					return new Texture2D((int)v[0], (int)v[1]);
				}
				if (type == typeof(Mesh)) {
					// `x,y,z` or `name:x,y,z`: a box of that size, named when a name is given.
					int colon = text.IndexOf(':');
					Mesh box = BoxMesh(Floats(text.Substring(colon + 1), 3));
					if (colon > 0) box.name = text.Substring(0, colon);
					return box;
				}
				Object o = NewAsset(type);
				if (o != null) o.name = text;
				return o;
			}
			throw new NotSupportedException("values of type " + type.Name + " are not read from views");
		}

		// A box mesh of the given size, centred on the origin.
		private static Mesh BoxMesh(float[] size) {
			Vector3[] v = new Vector3[8];
			for (int i = 0; i < 8; i++) v[i] = new Vector3(((i & 1) != 0 ? 0.5f : -0.5f) * size[0], ((i & 2) != 0 ? 0.5f : -0.5f) * size[1], ((i & 4) != 0 ? 0.5f : -0.5f) * size[2]);
			Mesh m = new Mesh();
			m.name = "box";
			m.vertices = v;
			m.triangles = new int[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
			return m;
		}

		private static float[] Floats(string text, int count) {
			string[] parts = text.Split(',');
			if (parts.Length < count) throw new FormatException("expected " + count + " numbers separated by commas");
			float[] r = new float[count];
			for (int i = 0; i < count; i++) r[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
			return r;
		}

		private static bool ParseBool(string text) {
			return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
		}

		// Splits at spaces outside double quotes.
		private static List<string> Tokenize(string text) {
			List<string> tokens = new List<string>();
			StringBuilder current = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				if (quoted && c == '\\' && i + 1 < text.Length) {
					current.Append(c).Append(text[++i]);
					continue;
				}
				if (c == '"') quoted = !quoted;
				if (c == ' ' && !quoted) {
					if (current.Length > 0) tokens.Add(current.ToString());
					current.Clear();
					continue;
				}
				current.Append(c);
			}
			if (current.Length > 0) tokens.Add(current.ToString());
			return tokens;
		}

		// Strips surrounding double quotes and reads \" \\ \n inside them.
		private static string Unquote(string text) {
			if (text.Length < 2 || text[0] != '"' || text[text.Length - 1] != '"') return text;
			StringBuilder sb = new StringBuilder();
			for (int i = 1; i < text.Length - 1; i++) {
				char c = text[i];
				if (c == '\\' && i + 1 < text.Length - 1) {
					char n = text[++i];
					sb.Append(n == 'n' ? '\n' : n);
					continue;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
