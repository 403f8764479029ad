// Part of the stand-in for the Unity engine: kinds of sound files for WWW.GetAudioClip.
namespace UnityEngine {
	public enum AudioType {
		UNKNOWN = 0,
		MPEG = 13,
		OGGVORBIS = 14,
		WAV = 20
	}
}
