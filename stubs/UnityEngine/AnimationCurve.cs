// Part of the stand-in for the Unity engine: a curve of keys with tangents, evaluated as Unity does
// (cubic Hermite between keys, the end values outside them).
using System.Collections.Generic;

namespace UnityEngine {
	public class AnimationCurve {
		private struct Key {
			public float time, value, inTangent, outTangent;
		}

		private readonly List<Key> m_keys = new List<Key>();

		public AnimationCurve() {
		}

		// A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			AnimationCurve c = new AnimationCurve();
			c.m_keys.Add(new Key { time = timeStart, value = valueStart, inTangent = slope, outTangent = slope });
			c.m_keys.Add(new Key { time = timeEnd, value = valueEnd, inTangent = slope, outTangent = slope });
			return c;
		}

		// Straight segments through the given (time, value) points, in time order (views write them `t:v|t:v`).
		internal static AnimationCurve Through(Vector2[] points) {
			AnimationCurve c = new AnimationCurve();
			for (int i = 0; i < points.Length; i++) {
				float inSlope = i > 0 ? Slope(points[i - 1], points[i]) : 0f;
				float outSlope = i + 1 < points.Length ? Slope(points[i], points[i + 1]) : 0f;
				c.m_keys.Add(new Key { time = points[i].x, value = points[i].y, inTangent = inSlope, outTangent = outSlope });
			}
			return c;
		}

		private static float Slope(Vector2 a, Vector2 b) { return b.x != a.x ? (b.y - a.y) / (b.x - a.x) : 0f; }

		public float Evaluate(float time) {
			if (m_keys.Count == 0) return 0f;
			if (time <= m_keys[0].time) return m_keys[0].value;
			Key last = m_keys[m_keys.Count - 1];
			if (time >= last.time) return last.value;
			for (int i = 0; i + 1 < m_keys.Count; i++) {
				Key a = m_keys[i], b = m_keys[i + 1];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				float t = (time - a.time) / dt;
				float t2 = t * t, t3 = t2 * t;
				float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
				return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
			}
			return last.value;
		}
	}
}
