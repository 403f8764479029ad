/*
 * Android local notifications run as coroutines on the push component. Each request waits, frame
 * by frame, until the component reports initialized, then schedules or clears. The public methods
 * return true as soon as the coroutine is started rather than when the work is done. They return
 * false when Init has not yet created the component.
 */
using UnityEngine;
using System;
using System.Collections;

public class MobilePushNotificationAndroid : MobilePushNotificationBase
{
	#region Constructor

	protected MobilePushNotificationAndroid() : base() {}

	#endregion

	#region Public Method

	public bool ScheduleLocalNotification(DateTime _dt, string _strMessage, string _strUserData)
	{
		if (m_pushwoosh == null)
		{
			return false;
		}

		m_pushwoosh.StartCoroutine(ScheduleLocalNotificationAsync(_dt, _strMessage, _strUserData));
		return true;
	}

	public bool CancelLocalNotifications()
	{
		if (m_pushwoosh == null)
		{
			return false;
		}

		m_pushwoosh.StartCoroutine(CancelLocalNotificationsAsync());
		return true;
	}

	public bool CancelLocalNotificationByUserData(string strUserData)
	{
		Log.Warn("CancelLocalNotificationByUserData: no implementation", 16777216);
		return true;
	}

	#endregion

	#region Helpers

	/// <summary>
	/// Yielding this from another coroutine makes Unity run it to completion first, so the caller
	/// resumes only after initialization; a missing component ends it at once.
	/// </summary>
	protected IEnumerator WaitPushwooshInit()
	{
		if (m_pushwoosh == null)
		{
			yield break;
		}

		while (!((PushNotificationsAndroid)m_pushwoosh).initialized)
		{
			yield return null;
		}
	}

	protected IEnumerator ScheduleLocalNotificationAsync(DateTime _dt, string _strMessage, string _strUserData)
	{
		if (m_pushwoosh == null)
		{
			yield break;
		}

		Log.Print(String.Format("Pushwoosh: init local notification; dt=\"{0}\" msg=\"{1}\" wait={2}", _dt, _strMessage, !((PushNotificationsAndroid)m_pushwoosh).initialized), 16777216);

		// Wait for pushwoosh initialization
		yield return WaitPushwooshInit();

		// The delay is measured after the wait, so time spent waiting is subtracted. A date
		// already past gives zero or less, and nothing is scheduled.
		TimeSpan ts = _dt - DateTime.Now;
		int nSeconds = (int)ts.TotalSeconds;

		Log.Print(String.Format("Pushwoosh: register local notification; t={0}s. msg=\"{1}\"", nSeconds, _strMessage), 16777216);
		if (nSeconds > 0)
		{
			((PushNotificationsAndroid)m_pushwoosh).scheduleLocalNotification(_strMessage, nSeconds, _strUserData);
		}
	}

	protected IEnumerator CancelLocalNotificationsAsync()
	{
		if (m_pushwoosh == null)
		{
			yield break;
		}

		Log.Print(String.Format("Pushwoosh: cancel all scheduled local notifications; wait={0}", !((PushNotificationsAndroid)m_pushwoosh).initialized), 16777216);

		// Wait for pushwoosh initialization
		yield return WaitPushwooshInit();

		Log.Print("Pushwoosh: cancel local notifications", 16777216);
		((PushNotificationsAndroid)m_pushwoosh).clearLocalNotifications();
	}

	#endregion
}
