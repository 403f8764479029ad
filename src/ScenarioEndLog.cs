/// <summary>
/// Records the current scenario ended.
/// </summary>
public class ScenarioEndLog : ActionLog {
    public ScenarioEndLog() {
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SCENARIO_END);
    }
}
