// Stand-in for the Pushwoosh Unity SDK (Pushwoosh.PushNotifications): the component the game adds to receive
// notifications. It is the Android binding (see PushNotificationsAndroid.cs), which keeps the scheduled local
// notifications so they can be read back.
namespace Pushwoosh {
	public class PushNotifications : PushNotificationsAndroid {
	}
}
