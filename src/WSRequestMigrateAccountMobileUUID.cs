using System;

using MelviFen.Unity;

using UnityEngine;

internal class WSRequestMigrateAccountMobileUUID : WSRequestModel
{
	public delegate void CallBackSuccess();
	public delegate void CallBackFailed();
	public delegate void CallBackFacebookAlreadyExists();

	protected bool m_migrateSuccess;
	protected CallBackSuccess m_CallBackSuccess;
	protected CallBackFailed m_CallBackFailed;
	protected CallBackFacebookAlreadyExists m_CallBackFacebookExists;
	protected PopupBase m_popupWait;

	protected const string DEVICE_WEB_MOBILE = "WEB_MOBILE";
	protected const string DEVICE_ANDROID_SMARTPHONE = "ANDROID_SMARTPHONE";
	protected const string DEVICE_IOS_IPHONE = "IOS_IPHONE";
	protected const int ERRORCODE_FBACCOUNT_ALREADY_EXISTS = 8;

	public WSRequestMigrateAccountMobileUUID(PopupBase _popupWait, CallBackSuccess _CallBackSuccess, CallBackFailed _CallBackFailed, CallBackFacebookAlreadyExists _CallBackFacebookExists) : base("game/account/mobile/facebook/migrate/", string.Empty, null, false)
	{
		Debug.Log("WSRequestMigrateAccountMobileUUID");

		m_CallBackSuccess = _CallBackSuccess;
		m_CallBackFailed = _CallBackFailed;
		m_CallBackFacebookExists = _CallBackFacebookExists;

        m_popupWait = _popupWait;

		if (m_popupWait == null)
		{
			m_popupWait = PopupManager.instance.OpenPopup("popup_wait", new object[] { -1f, UTextManager.GetText("txt_popup_migration_wait") });
		}

		JSONOutStream jos = new JSONOutStream();

		string device = DEVICE_WEB_MOBILE;
#if UNITY_IOS
		device = DEVICE_IOS_IPHONE;
#elif UNITY_ANDROID
		device = DEVICE_ANDROID_SMARTPHONE;
#endif
		complementUrl = "game/account/mobile/facebook/migrate/";

		jos.Content("fb-accessToken", FacebookUtilSDK.AccessToken)
			.Content("fb-accessToken-expire", (System.Math.Floor(Utils.DateTimeToUnixTimeStamp(FacebookUtilSDK.AccessTokenExpiresAt) * 1000)))
			.Content("device", device);

		json = jos.Serialize();
	}

	public override void PostRequest()
	{
		if (m_migrateSuccess)
        {
			return;
        }

		base.PostRequest();
	}

	public override void ReceiveResult(string _result)
	{
		if (m_migrateSuccess)
			return;

		Debug.Log("WSRequestMigrateAccountMobileUUID.ReceiveResult: " + _result);

		base.ReceiveResult(_result);

		// Migration ok, reset all local UUID informations so we'll have a brand new session with a different UUID next time the game is launched
		MobileSession.ResetUUID();

		PopupManager.instance.ClosePopup(m_popupWait);

		if (m_CallBackSuccess != null)
        {
			m_CallBackSuccess();
		}

		m_migrateSuccess = true;
		PopupManager.instance.OpenPopup("popup_ok", new object[] { UTextManager.GetText("txt_popup_migration_success"), null, null });
	}

	public override void ReceiveError(int _errorType, int _errorCode, string _result)
	{
		if (m_migrateSuccess)
			return;

		Debug.Log("WSRequestMigrateAccountMobileUUID.ReceiveError");

		base.ReceiveError(_errorType, _errorCode, _result);

		PopupManager.instance.ClosePopup(m_popupWait);

        // If the facebook account is already linked to another account, ask the user whether to clear up the local account
        if (_errorType == 2 && _errorCode == ERRORCODE_FBACCOUNT_ALREADY_EXISTS)
        {
			CallBackBtnMethod callbackCloseWithEraseLocalAccount = (o) =>
			{
				if(this.m_CallBackFacebookExists != null)
                {
					this.m_CallBackFacebookExists();
                }

				return true;
			};

			CallBackBtnMethod callbackCloseWithoutEraseLocalAccount = (o) =>
			{
				if(this.m_CallBackFailed != null)
                {
					this.m_CallBackFailed();
				}
				
				return true;
			};

			PopupManager.instance.OpenPopup("popup_gen", new object[] { UTextManager.GetText("popup_migration_facebook_account_exists")
																			, null
																			, callbackCloseWithEraseLocalAccount
																			, callbackCloseWithoutEraseLocalAccount});

		}
        else
        {
			PopupManager.instance.OpenPopup("popup_ok", new object[] { UTextManager.GetText("txt_popup_migration_failed"), null, null });

			if (m_CallBackFailed != null)
			{
				m_CallBackFailed();
			}
		}
	}
}
