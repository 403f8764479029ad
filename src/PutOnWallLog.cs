/// <summary>
/// Records an element put on a wall of a room.
/// </summary>
public class PutOnWallLog : ActionLog {
    private uint _instanceId;
    private uint _roomId;
    private int _wallPosition;

    public PutOnWallLog(ElementModel elem) {
        _instanceId = elem.id;
        _roomId = elem.roomId;
        _wallPosition = elem.GetWallPosition();
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_PUTONWALL)
            .Content("instid", _instanceId)
            .Content("roomid", _roomId)
            .Content("qx", _wallPosition);
    }
}
