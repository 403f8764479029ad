/*
 * Manages the game's single mobile login session through a static facade over a private singleton,
 * choosing between a device UUID account and a Facebook account. Start picks one of three paths:
 * Facebook login and then server authentication, a UUID read from PlayerPrefs, or a new UUID
 * requested from the server, saved, and then used to log in. Every change of the active type is
 * written to PlayerPrefs, so SavedSessionType can report it on the next launch. Stop, a failed
 * Facebook login and some migration outcomes call Main.Instance.ResynchGame.
 */
using UnityEngine;
using System;

class MobileSession
{
	protected const string SAVEKEY_SESSION_TYPE = "MobileSession";

	protected const string SAVEKEY_UUID = "MobileUUID";
	/// <summary>
	/// Stored strings are picked by the enum's integer value and read back by position, so this
	/// array's order must follow MobileSessionType's order.
	/// </summary>
	protected static readonly string[] SAVEVALUE_SESSION_TYPPES = { "uuid", "fb" };
	
	// Singleton
	protected static MobileSession m_instance = new MobileSession();

	protected MobileSession() { }
	
	public static string UUID { get { return m_instance.m_strUUID; } }

	public static MobileSessionType ActiveSessionType { get { return m_instance.m_nSessionType; } }

	public static MobileSessionType SavedSessionType { get { return m_instance.GetSavedSessionType(); } }
	
	public static void Start(MobileSessionType nSessionType) { m_instance._Start(nSessionType); }

	public static void Restart() { m_instance._Restart(); }

	public static void Stop(bool bResync = true) { m_instance._Stop(bResync); }

	public static void Migrate() { m_instance._Migrate(); }
    
	/// <summary>
	/// Migration only starts from the confirm button; the cancel callback does nothing.
	/// </summary>
	public static void AskMigrate() {
        PopupManager.instance.OpenPopup("popup_gen", new object[] { "txt_popup_migration_confirm", null, new CallBackBtnMethod(OnConfirmMigrate), new CallBackBtnMethod(OnCancelMigrate) });
	}
    
	private static bool OnConfirmMigrate(object obj) { Migrate(); return true; }
    
	private static bool OnCancelMigrate(object obj) { return true; }

	public static void ResetUUID() { m_instance._ResetUUID(); }

	/// <summary>
	/// Reruns the start path with the current type; from None this takes the UUID branch.
	/// </summary>
	protected void _Restart() { _Start(m_nSessionType); }

	/// <summary>
	/// Facebook is logged out only if it is the active type. The saved type is cleared either way,
	/// and bResync false skips the game resync.
	/// </summary>
	protected void _Stop(bool bResync)
	{
		if (m_nSessionType == MobileSessionType.FacebookConnect) { FacebookUtilSDK.Logout(); }
		SetActiveSessionType(MobileSessionType.None);
		if (bResync) { Main.Instance.ResynchGame(); }
	}

	/// <summary>
	/// Only a UUID session can migrate; for any other type the call just logs. After a successful
	/// Facebook login, RequestMigration posts the server request.
	/// </summary>
	protected void _Migrate()
	{
		Debug.Log("Migrate session " + m_nSessionType);
		if (m_nSessionType == MobileSessionType.MobileUUID)
		{
			Log.Print("Attempt to migrate to Facebook account", Log.Levels.VERBOSE);
			FacebookUtilSDK.Login(RequestMigration);
		}
	}

	protected void FacebookMigrateComplete()
	{
		SetActiveSessionType(MobileSessionType.FacebookConnect);
	}
	
	protected void FacebookMigrateFailed()
	{
		FacebookUtilSDK.Logout();
	}
	
	/// <summary>
	/// Third server outcome: unlike the complete case, it also resyncs the game after switching to
	/// Facebook.
	/// </summary>
	protected void FacebookAlreadyExistsRestart()
	{
		SetActiveSessionType(MobileSessionType.FacebookConnect);
		Main.Instance.ResynchGame();
	}
	
	/// <summary>
	/// On a failed Facebook login, the wait popup is closed if there is one, a failure message is
	/// shown and Facebook is logged out. On success, the server request receives the three outcome
	/// handlers above.
	/// </summary>
	protected void RequestMigration(bool _bSuccess, string _strError)
	{
		if (_bSuccess)
		{
			WSRequestMigrateAccountMobileUUID request = new WSRequestMigrateAccountMobileUUID(m_popupWait, FacebookMigrateComplete, FacebookMigrateFailed, FacebookAlreadyExistsRestart);
			request.PostRequest();
		}
		else
		{
			if (m_popupWait != null) { PopupManager.instance.ClosePopup(m_popupWait); }
			PopupManager.instance.OpenPopup("popup_ok", new object[] { MelviFen.Unity.UTextManager.GetText("txt_popup_migration_failed"), null, null });
			FacebookMigrateFailed();
		}
	}

	protected void _Start(MobileSessionType nSessionType)
	{
		// The Facebook type is saved before login finishes, so FacebookLoginComplete must reset it
		// to None on failure.
		if (nSessionType == MobileSessionType.FacebookConnect)
		{
			Log.Print("Attempt to login with Facebook account...", Log.Levels.VERBOSE);
			SetActiveSessionType(MobileSessionType.FacebookConnect);
			FacebookUtilSDK.Login(FacebookLoginComplete);
		}
		else if (!String.IsNullOrEmpty(m_strUUID = PlayerPrefs.GetString(SAVEKEY_UUID, String.Empty)))
		{
			// The condition above also loads the saved UUID into m_strUUID for LoginUUID to use.
			// An empty value means none was saved or it was reset.
			SetActiveSessionType(MobileSessionType.MobileUUID);
			LoginUUID();
		}
		else
		{
			SetActiveSessionType(MobileSessionType.MobileUUID);
			GenerateUUID();
		}
	}
	
	protected void FacebookLoginComplete(bool _bSuccess, string _strError)
	{
		if (_bSuccess)
		{
			WSRequestAuthentification request = new WSRequestAuthentification(WSRequestAuthentification.Method.FacebookMobile);
			request.PostRequest();
		}
		else
		{
			SetActiveSessionType(MobileSessionType.None);
			Main.Instance.ResynchGame();
		}
	}
    
	protected void LoginUUID()
	{
		Log.Print("Attempt to login with Mobile-UUID", Log.Levels.AUTHENTIFICATION);
		FacebookUtilSDK.Logout();
		WSRequestAuthentification request = new WSRequestAuthentification(WSRequestAuthentification.Method.Mobile);
		request.PostRequest();
	}
	
	protected void GenerateUUID()
	{
		Log.Print("Generating Mobile-UUID...", Log.Levels.AUTHENTIFICATION);
		WSRequestAccountMobileUUID request = new WSRequestAccountMobileUUID(GenerateUUIDComplete);
		request.PostRequest();
	}

	/// <summary>
	/// Only the saved copy is deleted; m_strUUID keeps its value until the next _Start reads
	/// PlayerPrefs again.
	/// </summary>
	protected void _ResetUUID() { PlayerPrefs.DeleteKey(SAVEKEY_UUID); }

	/// <summary>
	/// A null or empty UUID from the server counts as failure and opens the error popup, whose
	/// button resyncs the game. A valid UUID is persisted before logging in.
	/// </summary>
	protected void GenerateUUIDComplete(string strUUID)
	{
		m_strUUID = strUUID;
		if (!String.IsNullOrEmpty(m_strUUID))
		{
			Log.Print("Generated Mobile-UUID", Log.Levels.AUTHENTIFICATION);
			PlayerPrefs.SetString(SAVEKEY_UUID, m_strUUID);
			LoginUUID();
		}
		else
		{
			Log.Error("Failed to generate Mobile-UUID", Log.Levels.AUTHENTIFICATION);
			AuthError();
		}
	}
	
	protected void AuthError()
	{
		Action AuthErrorPopupAction = delegate() { Main.Instance.ResynchGame(); };
		
		// Open error popup with ok button functionnality
		PopupManager.instance.OpenPopup(
                "popup_error",
			    new object[]{
				    MelviFen.Unity.UTextManager.GetText("txt_btn_ok"),
				    MelviFen.Unity.UTextManager.GetText("txt_popup_authentification_error"),
				    // Callback
				    AuthErrorPopupAction
			});
	}
	
	protected void SetActiveSessionType(MobileSessionType nSessionType)
	{
		m_nSessionType = nSessionType;
		if (nSessionType == MobileSessionType.None) { PlayerPrefs.DeleteKey(SAVEKEY_SESSION_TYPE); }
		else { PlayerPrefs.SetString(SAVEKEY_SESSION_TYPE, SAVEVALUE_SESSION_TYPPES[(int)nSessionType]); }
		PlayerPrefs.Save();
	}

	protected MobileSessionType GetSavedSessionType()
	{
		MobileSessionType nSessionType = MobileSessionType.None;
		string strSessionType = PlayerPrefs.GetString(SAVEKEY_SESSION_TYPE);
		if (!String.IsNullOrEmpty(strSessionType))
		{
			// Only the stored side is lowercased, since the array values are already lowercase; a
			// stored "FB" maps to index 1. Unknown strings and indexes at or past Count give None.
			int nIndex = Array.IndexOf(SAVEVALUE_SESSION_TYPPES, strSessionType.ToLower());
			if (nIndex >= 0 && nIndex < (int)MobileSessionType.Count) { nSessionType = (MobileSessionType)nIndex; }
		}
		Log.Print("Saved mobile session type: " + nSessionType, Log.Levels.AUTHENTIFICATION | Log.Levels.VERBOSE);
		return nSessionType;
	}

	protected PopupBase m_popupWait;

    protected string m_strUUID = String.Empty;
    protected MobileSessionType m_nSessionType = MobileSessionType.None;
}
