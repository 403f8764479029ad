using System;

/// <summary>
/// Asks the configuration service (a full URL, so no client query string is added) which servers
/// the game must talk to, and points WSConst and Const at them. The same answer can come from the
/// web page through SetServerConfig. Every key of the answer is optional; a missing one keeps the
/// address compiled in:
///   baseUrl          game server, WSConst.BASE_URL ("game/..." routes are relative to it)
///   staticUrl        resource root, WSConst.BASE_STATIC_URL and Const.WEB_ADRESS (data files are
///                    under its "meta/" folder, Const.XML_WEB_PATH)
///   gasUrl           store platform, WSConst.GAS_BASE_URL
///   openGraphUrl     Open Graph pages, WSConst.URL_OPENGRAPH_BASE
///   facebookAppId, facebookAppName, facebookAppUrl, honeyTracksApiKey
/// The callback gets (true, 0, answer) on success, or (false, HTTP or server error code, text).
/// </summary>
public class WSRequestConfiguration : WSRequestModel
{
	public delegate void ConfigurationDelegate(bool bSuccess, int errorCode, string strResult);

	private ConfigurationDelegate m_dlgtResult;

	public WSRequestConfiguration(string _url, ConfigurationDelegate _dlgtResult) : base(_url, string.Empty, null, false)
	{
		m_dlgtResult = _dlgtResult;
	}

	public override void ReceiveResult(string result)
	{
		base.ReceiveResult(result);
		bool bSuccess = SetServerConfig(result);
		if (m_dlgtResult != null)
		{
			m_dlgtResult(bSuccess, 0, result);
		}
	}

	public override void ReceiveError(int errorType, int errorCode, string result)
	{
		base.ReceiveError(errorType, errorCode, result);
		if (m_dlgtResult != null)
		{
			m_dlgtResult(false, errorCode, result);
		}
	}

	/// <summary>
	/// Returns false when the text is not a JSON object, in which case nothing changes.
	/// </summary>
	public static bool SetServerConfig(string _config)
	{
		JSONInStream stream = null;
		if (!string.IsNullOrEmpty(_config) && _config.TrimStart().StartsWith("{"))
		{
			try
			{
				stream = new JSONInStream(_config);
			}
			catch (Exception)
			{
				stream = null;
			}
		}
		if (stream == null || stream.node == null)
		{
			Log.Error("Bad server configuration: " + _config, Log.LOGTYPE_CONFIG);
			return false;
		}

		stream.ContentOptional("baseUrl", ref WSConst.BASE_URL);
		stream.ContentOptional("staticUrl", ref WSConst.BASE_STATIC_URL);
		stream.ContentOptional("gasUrl", ref WSConst.GAS_BASE_URL);
		stream.ContentOptional("openGraphUrl", ref WSConst.URL_OPENGRAPH_BASE);
		stream.ContentOptional("facebookAppId", ref WSConst.FACEBOOK_APP_ID);
		stream.ContentOptional("facebookAppName", ref WSConst.FACEBOOK_APP_NAME);
		stream.ContentOptional("facebookAppUrl", ref WSConst.FACEBOOK_APP_URL);
		stream.ContentOptional("honeyTracksApiKey", ref WSConst.HONEYTRACKS_API_KEY);

		// Addresses built once from the compiled-in hosts when WSConst was initialised follow the
		// new ones.
		string ogImage = WSConst.BASE_URL + "facebook/opengraph/item_aquarium_001_r4.png";
		WSConst.URL_OPENGRAPH_IMAGE_ROOM = ogImage;
		WSConst.URL_OPENGRAPH_IMAGE_MISSION = ogImage;
		WSConst.URL_OPENGRAPH_IMAGE_ACHIEVEMENT = ogImage;
		WSConst.URL_OPENGRAPH_IMAGE_CHANGE_APPEARANCE = ogImage;
		WSConst.URL_OPENGRAPH_IMAGE_STOP_DISASTER = ogImage;
		WSConst.URL_OPENGRAPH_IMAGE_SKILL_STEP = ogImage;
		WSConst.URL_BASE_URL_OG_IMG = WSConst.URL_OPENGRAPH_BASE + "resources/opengraph/img/";
		WSConst.URL_BASE_URL_OG_VIDEO = WSConst.URL_OPENGRAPH_BASE + "resources/opengraph/video/";

		Const.WEB_ADRESS = WSConst.BASE_STATIC_URL;
		Const.XML_WEB_PATH = Const.WEB_ADRESS + "meta/";

		Log.Print("Server configuration: game=" + WSConst.BASE_URL + " resources=" + Const.WEB_ADRESS + " store=" + WSConst.GAS_BASE_URL, Log.LOGTYPE_CONFIG);
		return true;
	}
}
