/// <summary>
/// Records scenarios added.
/// </summary>
public class ScenarioAddLog : ActionLog {
    /// <summary>
    /// Number of scenarios added; it is kept as given, with no range check, so zero or negative
    /// values are written too.
    /// </summary>
    private int _count;

    public ScenarioAddLog(int count) {
        _count = count;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SCENARIO_ADD)
            .Content("count", _count);
    }
}
