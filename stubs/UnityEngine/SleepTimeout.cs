// Part of the stand-in for the Unity engine: values for Screen.sleepTimeout.
namespace UnityEngine {
	public sealed class SleepTimeout {
		public const int SystemSetting = -2;
	}
}
