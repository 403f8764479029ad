// Part of the stand-in for the Unity engine: the playing state of one clip in an Animation: its time
// advances with the frame loop while it is enabled (see Animation).
namespace UnityEngine {
	public sealed class AnimationState {
		internal readonly Animation m_animation;

		internal AnimationState(Animation animation, AnimationClip clip, string name) {
			m_animation = animation;
			this.clip = clip;
			this.name = name;
			wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }

		public float length { get { return clip != null ? clip.length : 0f; } }

		public float normalizedTime {
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		// The state's mode, else the clip's, else the animation's; Once when none is set.
		internal WrapMode EffectiveWrapMode {
			get {
				if (wrapMode != WrapMode.Default) return wrapMode;
				if (clip != null && clip.wrapMode != WrapMode.Default) return clip.wrapMode;
				if (m_animation != null && m_animation.wrapMode != WrapMode.Default) return m_animation.wrapMode;
				return WrapMode.Once;
			}
		}

		internal void Advance(float deltaTime) {
			if (!enabled) return;
			time += deltaTime * speed;
			float len = length;
			switch (EffectiveWrapMode) {
				case WrapMode.Loop:
				case WrapMode.PingPong:
					break;
				case WrapMode.ClampForever:
					time = Mathf.Clamp(time, 0f, len);
					break;
				default:
					// Once: stops at the end (the start when played backwards) and goes back to the start
					if ((speed >= 0f && time >= len) || (speed < 0f && time <= 0f)) {
						enabled = false;
						time = 0f;
					}
					break;
			}
		}
	}
}
