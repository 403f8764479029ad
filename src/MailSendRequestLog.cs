/// <summary>
/// Records a help request mailed to a friend for an item.
/// </summary>
public class MailSendRequestLog : ActionLog {
    private uint _friendId;
    private string _text;
    private uint _itemId;

    public MailSendRequestLog(uint friendId, string text, uint itemId) {
        _friendId = friendId;
        _text = text;
        _itemId = itemId;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_MAILSENDREQUEST)
            .Content("friendId", _friendId)
            .Content("text", _text)
            .Content("metaid", _itemId);
    }
}
