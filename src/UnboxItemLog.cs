/// <summary>
/// Records the state of a cardboard box (the element delivered in it).
/// </summary>
public class UnboxItemLog : ActionLog {
    private uint _instanceId;
    private int _boxState;

    public UnboxItemLog(uint instanceId, int boxState) {
        _instanceId = instanceId;
        _boxState = boxState;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SETITEMBOXSTATE)
            .Content("instid", _instanceId)
            .Content("state", _boxState);
    }
}
