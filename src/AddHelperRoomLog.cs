/// <summary>
/// Records a friend added as a helper to a room under construction, with its place among the
/// helpers.
/// </summary>
public class AddHelperRoomLog : ActionLog {
    private uint _roomId;
    private uint _friendId;
    private int _helperIndex;

    public AddHelperRoomLog(uint roomId, uint friendId, int helperIndex) {
        _roomId = roomId;
        _friendId = friendId;
        _helperIndex = helperIndex;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_HELP_ROOM_FRIEND)
            .Content("roomid", _roomId)
            .Content("friendId", _friendId)
            .Content("pos", _helperIndex);
    }
}
