/// <summary>
/// Records a pending item (gift, invitation reward...) removed.
/// </summary>
public class DeletePendingItemLog : ActionLog {
    private string _uuid;

    public DeletePendingItemLog(string uuid) {
        _uuid = uuid;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_DELETEPENDINGITEM)
            .Content("uuid", _uuid);
    }
}
