/*
 * Static front for local notifications, built on one shared platform implementation. Init sets up
 * that implementation and then cancels every scheduled local notification, so reminders exist only
 * if later calls schedule them again. The player-return reminder fires five days out and the
 * daily-reward reminder lands the next day; both pick a random localized text.
 */
using UnityEngine;
using System;
using MelviFen.Unity;
using System.Collections.Generic;

public class MobilePushNotification
{
	protected const string LOCAL_RETURN_TXT_PREFIX = "local_push_return_";
	protected const int LOCAL_RETURN_TXT_MAX = 10;
	protected const int LOCAL_RETURN_DELAY = 432000; // 5*24*60*60 (5 days)
	protected const string LOCAL_RETURN_USERDATA = "RETURN";

	protected const string LOCAL_DAILYREWARD_TXT_PREFIX = "local_push_daily_reward_";
	protected const int LOCAL_DAILYREWARD_TXT_MAX = 10;
	protected const int LOCAL_DAILYREWARD_TIME_APPROX = 900; // 0.25 hour +/- around reward opening time
	protected const int LOCAL_DAILYREWARD_TIME_MIN = 36000;  // 10am
	protected const int LOCAL_DAILYREWARD_TIME_MAX = 46800;  // 01pm
	protected const string LOCAL_DAILYREWARD_USERDATA = "DAILY_REWARD";

	/// <summary>
	/// Calls through this field bind by its static type, so they reach the Android methods, which
	/// hide the base ones by name; Init has no Android version, so the base Init runs.
	/// </summary>
	protected static MobilePushNotificationImpl m_instance = new MobilePushNotificationImpl();

	public static void Init()
	{
		m_instance.Init();
		CancelLocalNotifications();
	}

	public static bool ScheduleLocalNotification(DateTime _dt, string _strMessage, string _strUserData = null)
	{
		return m_instance.ScheduleLocalNotification(_dt, _strMessage, _strUserData);
	}

	/// <summary>
	/// Converts a relative delay into a local DateTime counted from now; 432000 seconds lands five
	/// days ahead.
	/// </summary>
	public static bool ScheduleLocalNotification(int _nSeconds, string _strMessage, string _strUserData = null)
	{
		return ScheduleLocalNotification(DateTime.Now.AddSeconds(_nSeconds), _strMessage, _strUserData);
	}

	public static bool CancelLocalNotifications()
	{
		return m_instance.CancelLocalNotifications();
	}

	public static bool CancelLocalNotificationByUserData(string strUserData)
	{
		return m_instance.CancelLocalNotificationByUserData(strUserData);
	}

	public static void ScheduleLocalPlayerReturn()
	{
		string strText = GetRandomText(LOCAL_RETURN_TXT_PREFIX, LOCAL_RETURN_TXT_MAX);
		ScheduleLocalNotification(LOCAL_RETURN_DELAY, strText, LOCAL_RETURN_USERDATA);
	}

	public static void ScheduleLocalNextDailyReward()
	{
		// Positioned between 10am and 1pm the next day
		TimeSpan tsTomorrow;

		DateTime dtNow = DateTime.Now;
		DateTime dtToday = DateTime.Today;
		DateTime dtTomorrow = dtToday.AddDays(1);
		int nCurrentSec = (int)dtNow.TimeOfDay.TotalSeconds;
		int nAdjustedSec = 0;

		// if today reward was opened early
		if (nCurrentSec < LOCAL_DAILYREWARD_TIME_MIN)
		{
			// Random.Range with ints excludes its upper bound. At 08:30 (30600 s) the offset runs
			// from -900 to 899, so the reminder lands tomorrow between 08:15:00 and 08:44:59.
			nAdjustedSec = nCurrentSec + UnityEngine.Random.Range(-LOCAL_DAILYREWARD_TIME_APPROX, LOCAL_DAILYREWARD_TIME_APPROX);
		}
		// reward for tomorrow, regardless of current time
		else
		{
			// From 10:00 on, the time is drawn from 36000 up to 46799 seconds, which puts it
			// tomorrow between 10:00:00 and 12:59:59.
			nAdjustedSec = UnityEngine.Random.Range(LOCAL_DAILYREWARD_TIME_MIN, LOCAL_DAILYREWARD_TIME_MAX);
		}

		tsTomorrow = new TimeSpan(0, 0, nAdjustedSec);

		DateTime dtNextNotif = dtTomorrow + tsTomorrow;

		string strText = GetRandomText(LOCAL_DAILYREWARD_TXT_PREFIX, LOCAL_DAILYREWARD_TXT_MAX);
		ScheduleLocalNotification(dtNextNotif, strText, LOCAL_DAILYREWARD_USERDATA);
	}

	/// <summary>
	/// Looks up prefix1 through prefix plus the maximum, keeps the non-empty texts and picks one
	/// uniformly. If only tags 1 to 3 exist, one of those three is chosen; with none, the message
	/// is empty.
	/// </summary>
	protected static string GetRandomText(string _strTagPrefix, int _nMax)
	{
		List<string> liText = new List<string>(_nMax);

		for (int nText = 1; nText <= _nMax; ++nText)
		{
			string strText = UTextManager.GetText(_strTagPrefix + nText);
			if (!String.IsNullOrEmpty(strText))
			{
				liText.Add(strText);
			}
		}

		if (liText.Count == 0)
		{
			return String.Empty;
		}

		int nChoice = UnityEngine.Random.Range(0, liText.Count);
		return liText[nChoice];
	}

	protected class MobilePushNotificationImpl : MobilePushNotificationAndroid
	{
	}
}
