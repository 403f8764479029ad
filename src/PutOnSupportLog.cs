/// <summary>
/// Records an element put on another one (its support) at a place.
/// </summary>
public class PutOnSupportLog : ActionLog {
    private uint _supportId;
    private int _position;
    private uint _instanceId;

    public PutOnSupportLog(ElementModel elem, uint supportId, int position) {
        _supportId = supportId;
        _position = position;
        _instanceId = elem.id;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_PUTONSUPPORT)
            .Content("support_id", _supportId)
            .Content("pos", _position)
            .Content("instid", _instanceId);
    }
}
