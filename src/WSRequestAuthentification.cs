using System;
using MelviFen.Unity;

/// <summary>
/// Opens a session on the game server, with the mobile account id, a Facebook login on mobile or
/// the GAS credentials of the Facebook canvas. The answer carries "playerId", "sessionId" (added to
/// every later "game/" call), "metadataVersion" (suffix of the revision lists, may be empty) and
/// "fenvidorType" (PlayerModel.FenvidorType as a number); on success the game goes on loading
/// through Main.AuthentificationComplete.
/// </summary>
public class WSRequestAuthentification : WSRequestModel
{
	public enum Method
	{
		Mobile,
		FacebookMobile,
		FacebookCanvas
	}

	protected const string DEVICE_WEB_MOBILE = "WEB_MOBILE";
	protected const string DEVICE_ANDROID_SMARTPHONE = "ANDROID_SMARTPHONE";
	protected const string DEVICE_IOS_IPHONE = "IOS_IPHONE";

	private Method m_method;

	public WSRequestAuthentification(Method _method) : base(GetUrl(_method), string.Empty, null, false)
	{
		m_method = _method;
	}

	private static string GetUrl(Method _method)
	{
		switch (_method)
		{
			case Method.FacebookMobile:
				return WSConst.URL_AUTH_FBMOBILE;
			case Method.FacebookCanvas:
				return WSConst.URL_AUTH_FACEBOOK;
			default:
				return WSConst.URL_AUTH_MOBILE;
		}
	}

	/// <summary>
	/// The body is built when sending, so a restart sends the credentials current at that time.
	/// </summary>
	public override void PostRequest()
	{
		string device = DEVICE_WEB_MOBILE;
#if UNITY_IOS
		device = DEVICE_IOS_IPHONE;
#elif UNITY_ANDROID
		device = DEVICE_ANDROID_SMARTPHONE;
#endif
		JSONOutStream jos = new JSONOutStream();
		switch (m_method)
		{
			case Method.Mobile:
				jos.Content("uuid", MobileSession.UUID).Content("device", device);
				break;
			case Method.FacebookMobile:
				jos.Content("fb-accessToken", FacebookUtilSDK.AccessToken)
					.Content("fb-accessToken-expire", Math.Floor(Utils.DateTimeToUnixTimeStamp(FacebookUtilSDK.AccessTokenExpiresAt) * 1000))
					.Content("device", device);
				break;
			case Method.FacebookCanvas:
				jos.Content("gasPlayerURI", AccountConfig.GAS_PLAYERURI).Content("gasToken", AccountConfig.GAS_TOKEN);
				break;
		}
		json = jos.Serialize();
		Log.Print("Authentification " + m_method, Log.LOGTYPE_MOBILE_UUID);
		base.PostRequest();
	}

	public override void ReceiveResult(string result)
	{
		base.ReceiveResult(result);
		string playerId = string.Empty;
		string sessionId = string.Empty;
		string metaDataVersion = string.Empty;
		int fenvidorType = (int)PlayerModel.FenvidorType.UNKNOWN;
		JSONInStream stream = new JSONInStream(result);
		stream.ContentOptional("playerId", ref playerId);
		stream.ContentOptional("sessionId", ref sessionId);
		stream.ContentOptional("metadataVersion", ref metaDataVersion);
		stream.ContentOptional("fenvidorType", ref fenvidorType);
		if (string.IsNullOrEmpty(playerId))
		{
			Log.Error("Authentification " + m_method + ": no player id in " + result, Log.LOGTYPE_MOBILE_UUID);
			AuthError();
			return;
		}
		WSManager.Instance.AUTH_SESSION_ID = (sessionId != null) ? sessionId : string.Empty;
		Main.Instance.AuthentificationComplete(playerId, (metaDataVersion != null) ? metaDataVersion : string.Empty, (PlayerModel.FenvidorType)fenvidorType);
	}

	/// <summary>
	/// A not-authenticated answer already opened WSManager's popup; any other failure opens the
	/// authentication error popup, whose button resyncs the game.
	/// </summary>
	public override void ReceiveError(int errorType, int errorCode, string result)
	{
		base.ReceiveError(errorType, errorCode, result);
		if (errorType != (int)WSManager.TypeRequest.EXIT_DATA_NOT_AUTHENTICATED)
		{
			AuthError();
		}
	}

	private void AuthError()
	{
		Action resync = delegate() { Main.Instance.ResynchGame(); };
		PopupManager.instance.OpenPopup("popup_error", new object[] { UTextManager.GetText("txt_btn_ok"), UTextManager.GetText("txt_popup_authentification_error"), resync });
	}
}
