/// <summary>
/// Asks the server for a new mobile account id. The answer carries it as "uuid"; the callback
/// gets it, or an empty string when the call failed or the answer had none, which MobileSession
/// treats as an authentication error.
/// </summary>
public class WSRequestAccountMobileUUID : WSRequestModel
{
	public delegate void UUIDDelegate(string strUUID);

	private UUIDDelegate m_dlgtUUID;

	public WSRequestAccountMobileUUID(UUIDDelegate _dlgtUUID) : base(WSConst.URL_ACCOUNT_MOBILE_UUID, string.Empty, null, false)
	{
		m_dlgtUUID = _dlgtUUID;
	}

	public override void ReceiveResult(string result)
	{
		base.ReceiveResult(result);
		string strUUID = string.Empty;
		JSONInStream stream = new JSONInStream(result);
		stream.ContentOptional("uuid", ref strUUID);
		if (m_dlgtUUID != null)
		{
			m_dlgtUUID(strUUID);
		}
	}

	public override void ReceiveError(int errorType, int errorCode, string result)
	{
		base.ReceiveError(errorType, errorCode, result);
		if (m_dlgtUUID != null)
		{
			m_dlgtUUID(string.Empty);
		}
	}
}
