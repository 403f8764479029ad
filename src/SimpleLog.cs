/// <summary>
/// An action with no data of its own, sent for the mission objectives it carries.
/// </summary>
public class SimpleLog : ActionLog {
    public SimpleLog() {
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SIMPLE_LOG);
    }
}
