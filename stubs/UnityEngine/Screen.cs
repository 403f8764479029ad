// Part of the stand-in for the Unity engine: the screen, whose size the host sets (EngineHost.SetScreenSize).
namespace UnityEngine {
	public sealed class Screen {
		/// <summary>
		/// Starts at a fixed 960x640 until the host or SetResolution changes it, unlike Unity,
		/// which reports the real window size.
		/// </summary>
		internal static int s_width = 960;
		internal static int s_height = 640;
		internal static float s_dpi = 0f;

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		public static float dpi { get { return s_dpi; } }

		public static Resolution currentResolution {
			get {
				Resolution r = new Resolution();
				r.width = s_width;
				r.height = s_height;
				return r;
			}
		}

		public static bool fullScreen { get; set; }
		public static bool showCursor { get; set; } = true;
		public static bool lockCursor { get; set; }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen) {
			s_width = width;
			s_height = height;
			fullScreen = fullscreen;
		}
	}
}
