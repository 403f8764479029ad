/// <summary>
/// Sends one friend invitation email. The single address goes into a "recepientList" array,
/// followed by the personalized message and the current language. Both overrides only pass through
/// to the base handlers.
/// </summary>
public class WSRequestFriendEmail : WSRequestModel
{
	public WSRequestFriendEmail(string email, string message) : base("game/mail/friendrequest/", string.Empty, null, true)
	{
		JSONOutStream jSONOutStream = new JSONOutStream();
		jSONOutStream.List("recepientList");
		jSONOutStream.Content(string.Empty, email);
		jSONOutStream.End();
		jSONOutStream.Content("personalizedMessage", message);
		jSONOutStream.Content("language", Const.CURRENT_LANG.ToString());
		json = jSONOutStream.Serialize();
	}
	public override void ReceiveResult(string result)
	{
		base.ReceiveResult(result);
	}
	public override void ReceiveError(int errorType, int errorCode, string result)
	{
		base.ReceiveError(errorType, errorCode, result);
	}
}
