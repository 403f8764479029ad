/// <summary>
/// Records a room finished, and whether the player paid to finish it.
/// </summary>
public class FinishRoomLog : ActionLog {
    private uint _roomId;
    private bool _paid;

    public FinishRoomLog(uint roomId, bool paid) {
        _roomId = roomId;
        _paid = paid;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_FINISH_ROOM)
            .Content("roomid", _roomId)
            .Content("paid", _paid);
    }
}
