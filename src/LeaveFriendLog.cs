/// <summary>
/// Records the player leaving a friend's place.
/// </summary>
public class LeaveFriendLog : ActionLog {
    private uint _friendId;

    public LeaveFriendLog(uint friendId) {
        _friendId = friendId;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_LEAVEFRIENDAPARTMENT)
            .Content("friendId", _friendId);
    }
}
