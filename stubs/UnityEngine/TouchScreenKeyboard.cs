// Part of the stand-in for the Unity engine: the on-screen keyboard. It opens with the given text and
// stays open until the code closes it or the host types into it (EngineHost.TypeKeyboard).
namespace UnityEngine {
	public class TouchScreenKeyboard {
		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; internal set; }

		internal static TouchScreenKeyboard s_last;

		public static TouchScreenKeyboard Open(string text) {
			TouchScreenKeyboard k = new TouchScreenKeyboard();
			s_last = k;
			k.text = text;
			k.active = true;
			return k;
		}
	}
}
