/// <summary>
/// Records a gift element used up.
/// </summary>
public class UseGiftItemlog : ActionLog {
    private uint _instanceId;

    public UseGiftItemlog(uint instanceId) {
        _instanceId = instanceId;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_USEGIFTITEM)
            .Content("instid", _instanceId);
    }
}
