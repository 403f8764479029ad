/// <summary>
/// Records new data for a pending item (e.g. a love box opened).
/// </summary>
public class UpdatePendingItemLog : ActionLog {
    private string _uuid;
    private string _originData;

    public UpdatePendingItemLog(string uuid, string originData) {
        _uuid = uuid;
        _originData = originData;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_UPDATEPENDINGITEM)
            .Content("uuid", _uuid)
            .Content("originData", _originData);
    }
}
