// Stand-in for the Pushwoosh Unity SDK (global PushNotificationsAndroid, its Android binding): a device that
// keeps the scheduled local notifications in a list (scheduledLocalNotifications) so they can be read back,
// and logs them. Nothing is shown and no push server is reached. It is initialized from its first frame on.
// Pushwoosh.PushNotifications derives from it, so the component the game adds (PushNotifications) is the
// Android binding the game casts it to.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PushNotificationsAndroid : MonoBehaviour {
	/// <summary>One scheduled local notification, as the game gave it.</summary>
	public class LocalNotification {
		public string message;
		public int seconds;
		public string userData;
		/// <summary>When it would be shown: the scheduling time plus seconds.</summary>
		public DateTime fireTime;
	}

	/// <summary>The local notifications scheduled on this device and not cleared yet.</summary>
	public static readonly List<LocalNotification> scheduledLocalNotifications = new List<LocalNotification>();

	public bool initialized;

	void Start() {
		initialized = true;
		Debug.Log("Pushwoosh (stand-in): initialized");
	}

	public void scheduleLocalNotification(string message, int seconds, string userdata) {
		LocalNotification notification = new LocalNotification();
		notification.message = message;
		notification.seconds = seconds;
		notification.userData = userdata;
		notification.fireTime = DateTime.Now.AddSeconds(seconds);
		scheduledLocalNotifications.Add(notification);
		Debug.Log(string.Format("Pushwoosh (stand-in): local notification in {0}s ({1}) userData=\"{2}\": \"{3}\"", seconds, notification.fireTime, userdata, message));
	}

	public void clearLocalNotifications() {
		Debug.Log("Pushwoosh (stand-in): cleared " + scheduledLocalNotifications.Count + " local notification(s)");
		scheduledLocalNotifications.Clear();
	}
}
