/// <summary>
/// Records the player entering a friend's place, with the wastes left there and those added.
/// </summary>
public class VisitFriendLog : ActionLog {
    private uint _friendId;
    private int _remainingWaste;
    private int _newWaste;

    public VisitFriendLog(uint friendId, int remainingWaste, int newWaste) {
        _friendId = friendId;
        _remainingWaste = remainingWaste;
        _newWaste = newWaste;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ENTERFRIENDAPARTMENT)
            .Content("friendId", _friendId)
            .Content("remainingWaste", _remainingWaste)
            .Content("newWaste", _newWaste);
    }
}
