/// <summary>
/// Records the character no longer in love.
/// </summary>
public class StopInLoveLog : ActionLog {
    public StopInLoveLog() {
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_STOPLOVESTATUS);
    }
}
