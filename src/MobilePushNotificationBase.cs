/*
 * Holds the GameObject and push component shared by the platform classes. Init creates the
 * GameObject once and then adds the component, and later Init calls return early. Its schedule and
 * cancel methods report true.
 */
using UnityEngine;
using System;

public class MobilePushNotificationBase
{
	#region Private / Protected

	protected const string GAMEOBJECT_NAME = "PushNotification";

	protected GameObject m_goNotifications;
	protected Pushwoosh.PushNotifications m_pushwoosh;

	#endregion

	#region Constructor

	protected MobilePushNotificationBase() {}

	#endregion

	#region Public Method

	public void Init()
	{
		if (m_goNotifications != null)
		{
			return;
		}

		m_goNotifications = new GameObject(GAMEOBJECT_NAME);

		InitPushwoosh();
	}

	public bool ScheduleLocalNotification(DateTime _dt, string _strMessage, string _strUserData)
	{
		return true;
	}

	public bool CancelLocalNotifications()
	{
		return true;
	}

	public bool CancelLocalNotificationByUserData(string strUserData)
	{
		return true;
	}

	#endregion

	#region Helpers

	/// <summary>
	/// Returns false when there is no GameObject or the component already exists, so the component
	/// is added at most once.
	/// </summary>
	protected bool InitPushwoosh()
	{
		if (m_goNotifications == null || m_pushwoosh != null)
		{
			return false;
		}

		Log.Print("Pushwoosh init", 16777216);
		m_pushwoosh = m_goNotifications.AddComponent<Pushwoosh.PushNotifications>();

		return true;
	}

	#endregion
}
