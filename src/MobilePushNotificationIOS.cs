/*
 * iOS variant that hides the base methods by name and only logs. Init runs the base setup and then
 * logs, and scheduling converts the date to a Unix timestamp for the log line. Cancelling all
 * reports true.
 */
using UnityEngine;
using System;

public class MobilePushNotificationIOS : MobilePushNotificationBase
{
	#region Private / Protected

	protected const string KEY_USER_DATA = "UserData";

	#endregion

	#region Constructor

	protected MobilePushNotificationIOS() : base() {}

	#endregion

	#region Public Method

	public void Init()
	{
		base.Init();

		Log.Print("Clear all received notifications", 16777216);
	}

	public bool ScheduleLocalNotification(DateTime _dt, string _strMessage, string _strUserData)
	{
		double dDateSeconds = Utils.DateTimeToUnixTimeStamp(_dt);
		Log.Print(String.Format("Schedule local notification; dt=\"{0}\"({1}) msg=\"{2}\"", _dt, dDateSeconds, _strMessage), 16777216);

		return true;
	}

	public bool CancelLocalNotifications()
	{
		Log.Print("Cancel all scheduled local notifications", 16777216);

		return true;
	}

	public bool CancelLocalNotificationByUserData(string strUserData)
	{
		Log.Print("Cancel scheduled local notification " + strUserData, 16777216);

		// Null or empty user data reports false; any other value reports true.
		if (String.IsNullOrEmpty(strUserData))
		{
			return false;
		}

		return true;
	}

	#endregion
}
