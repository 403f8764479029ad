/// <summary>
/// Records the daily reward taken: the item, the element made of it (-1 for none) and the days
/// played in a row.
/// </summary>
public class UseDailyRewardLog : ActionLog {
    private uint _itemId;
    private int _instanceId;
    private int _consecutiveDays;

    public UseDailyRewardLog(uint itemId, int instanceId, int consecutiveDays) {
        _itemId = itemId;
        _instanceId = instanceId;
        _consecutiveDays = consecutiveDays;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ADD_DAILY_REWARD)
            .Content("metaid", _itemId)
            .Content("instid", _instanceId)
            .Content("days", _consecutiveDays);
    }
}
