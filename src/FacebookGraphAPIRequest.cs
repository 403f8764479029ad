/// <summary>
/// One Graph API call: the path (relative to the Graph root), the HTTP method, the name of the page
/// function that gets the answer on the web build, and ExtraData, the "type|..." context that comes
/// back with the answer to FacebookUtilBase.OnGraphApiReturn.
/// </summary>
public class FacebookGraphAPIRequest
{
	public string Path;
	public string CallBack;
	public string ExtraData;
	public string Params;
	public string TypeRequest;
	public bool UseAppAccessToken;
	public bool NeedAccessToken;

	public FacebookGraphAPIRequest(string _path, string _callBack, string _extraData, string _params, string _typeRequest, bool _useAppAccessToken, bool _needAccessToken)
	{
		Path = _path;
		CallBack = _callBack;
		ExtraData = _extraData;
		Params = _params;
		TypeRequest = _typeRequest;
		UseAppAccessToken = _useAppAccessToken;
		NeedAccessToken = _needAccessToken;
	}

	/// <summary>
	/// The request as the JSON object handed to the page.
	/// </summary>
	public string RequestParam
	{
		get
		{
			JSONOutStream jos = new JSONOutStream();
			jos.Content("path", Path)
				.Content("method", TypeRequest)
				.Content("params", Params)
				.Content("callback", CallBack)
				.Content("extraData", ExtraData)
				.Content("useAppAccessToken", UseAppAccessToken)
				.Content("needAccessToken", NeedAccessToken);
			return jos.Serialize();
		}
	}
}
