/// <summary>
/// Records wastes cleaned at a friend's place, with the wallet afterwards and how many cleanings
/// gave love points.
/// </summary>
public class CleanFriendPlaceLog : ActionLog {
    private uint _friendId;
    private int _count;
    private int _money;
    private int _lovePoints;
    private int _loveGainCount;

    public CleanFriendPlaceLog(uint friendId, int count, int money, int lovePoints, int loveGainCount) {
        _friendId = friendId;
        _count = count;
        _money = money;
        _lovePoints = lovePoints;
        _loveGainCount = loveGainCount;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_CLEANFRIENDWASTE)
            .Content("friendId", _friendId)
            .Content("count", _count)
            .Content("money", _money)
            .Content("love", _lovePoints)
            .Content("loveGainCount", _loveGainCount);
    }
}
