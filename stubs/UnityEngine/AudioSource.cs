// Part of the stand-in for the Unity engine: a sound player (it keeps its clip and switches; no sound).
namespace UnityEngine {
	public sealed class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }

		public void Play() {
		}

		public void Stop() {
		}

		public void PlayOneShot(AudioClip clip) {
		}
	}
}
