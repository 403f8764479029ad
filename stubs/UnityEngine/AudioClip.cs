// Part of the stand-in for the Unity engine: a sound (a name and a length; nothing is played).
namespace UnityEngine {
	public sealed class AudioClip : Object {
		public float length { get; internal set; }
		public bool isReadyToPlay { get { return true; } }

		// A clip for sound file bytes; the length is read from a WAV header, else 0.
		internal static AudioClip FromBytes(byte[] b, string name) {
			AudioClip clip = new AudioClip();
			clip.name = name ?? string.Empty;
			if (b != null && b.Length >= 44 && b[0] == 'R' && b[1] == 'I' && b[2] == 'F' && b[3] == 'F' && b[8] == 'W' && b[9] == 'A' && b[10] == 'V' && b[11] == 'E') {
				int byteRate = 0, dataSize = 0, i = 12;
				while (i + 8 <= b.Length) {
					string id = System.Text.Encoding.ASCII.GetString(b, i, 4);
					int size = b[i + 4] | (b[i + 5] << 8) | (b[i + 6] << 16) | (b[i + 7] << 24);
					if (id == "fmt " && i + 20 <= b.Length) byteRate = b[i + 16] | (b[i + 17] << 8) | (b[i + 18] << 16) | (b[i + 19] << 24);
					if (id == "data") { dataSize = size; break; }
					if (size < 0) break;
					i += 8 + size + (size & 1);
				}
				if (byteRate > 0) clip.length = (float)dataSize / byteRate;
			}
			return clip;
		}
	}
}
