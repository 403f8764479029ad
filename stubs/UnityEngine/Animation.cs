// Part of the stand-in for the Unity engine: the legacy Animation component: named clips, each with a
// state whose time advances with the frame loop (EngineHost.AdvanceAnimations); a non-looping state
// stops at its end. Nothing moves. A view lists the clips as `clips=name:length[:WrapMode]|...` and the
// default one as `clip=name:length`.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Animation : Behaviour, IEnumerable {
		private List<AnimationState> m_states = new List<AnimationState>();
		private bool m_started;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		// The clips, as a view sets them.
		internal AnimationClip[] clips {
			get {
				AnimationClip[] r = new AnimationClip[m_states.Count];
				for (int i = 0; i < r.Length; i++) r[i] = m_states[i].clip;
				return r;
			}
			set {
				m_states.Clear();
				foreach (AnimationClip c in value) {
					if (c == null) continue;
					AddClip(c, c.name);
					if (clip != null && clip.name == c.name) clip = c;
				}
			}
		}

		internal override void AfterClone(Object original, System.Func<Object, Object> remap) {
			base.AfterClone(original, remap);
			// a copy has the original's clips, its states at the start, nothing playing
			List<AnimationState> states = new List<AnimationState>();
			foreach (AnimationState s in ((Animation)original).m_states) states.Add(new AnimationState(this, s.clip, s.name));
			m_states = states;
			m_started = false;
		}

		public AnimationState this[string name] {
			get {
				foreach (AnimationState s in m_states) if (s.name == name) return s;
				return null;
			}
		}

		public IEnumerator GetEnumerator() {
			return new List<AnimationState>(m_states).GetEnumerator();
		}

		public AnimationClip GetClip(string name) {
			AnimationState s = this[name];
			return s != null ? s.clip : null;
		}

		public void AddClip(AnimationClip clip, string newName) {
			if (clip == null) return;
			RemoveClip(newName);
			m_states.Add(new AnimationState(this, clip, newName));
		}

		public void RemoveClip(AnimationClip clip) {
			m_states.RemoveAll(s => s.clip == clip);
		}

		public void RemoveClip(string clipName) {
			m_states.RemoveAll(s => s.name == clipName);
		}

		public bool isPlaying {
			get {
				foreach (AnimationState s in m_states) if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name) {
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		// Plays the default clip.
		public bool Play() {
			if (clip == null) return false;
			if (this[clip.name] == null) AddClip(clip, clip.name);
			return Play(clip.name);
		}

		// Plays the named state from where it is, stopping (and rewinding) the others.
		public bool Play(string animation) {
			AnimationState state = this[animation];
			if (state == null) {
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in m_states) {
				if (s == state) continue;
				s.enabled = false;
				s.time = 0f;
				s.weight = 0f;
			}
			state.enabled = true;
			state.weight = 1f;
			m_started = true;
			return true;
		}

		// No blending here: the same as Play.
		public void CrossFade(string animation, float fadeLength) {
			Play(animation);
		}

		public void Stop() {
			m_started = true;
			foreach (AnimationState s in m_states) {
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Stop(string name) {
			m_started = true;
			AnimationState s = this[name];
			if (s == null) return;
			s.enabled = false;
			s.time = 0f;
		}

		public void Rewind() {
			foreach (AnimationState s in m_states) s.time = 0f;
		}

		public void Rewind(string name) {
			AnimationState s = this[name];
			if (s != null) s.time = 0f;
		}

		// One frame: the first one plays the default clip if playAutomatically (unless the code has
		// played or stopped something already), then the playing states move on.
		internal void Advance(float deltaTime) {
			if (!m_started) {
				m_started = true;
				if (playAutomatically && clip != null) Play();
			}
			foreach (AnimationState s in m_states.ToArray()) s.Advance(deltaTime);
		}

		internal static void AdvanceAll(float deltaTime) {
			foreach (Object o in Object.FindObjectsOfType(typeof(Animation))) {
				Animation a = (Animation)o;
				if (a.enabled) a.Advance(deltaTime);
			}
		}
	}
}
