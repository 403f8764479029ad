/// <summary>
/// Records the player's answer to the current scenario. The values are those the server keeps as
/// the scenario state.
/// </summary>
public class ScenarioSetStatusLog : ActionLog {
    public enum SCENARIO_LOG_STATUS {
        NONE,
        INTRO,
        ACCEPT,
        DECLINE
    }

    private SCENARIO_LOG_STATUS _status;

    public ScenarioSetStatusLog(SCENARIO_LOG_STATUS status) {
        _status = status;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SCENARIO_SETSTATE)
            .Content("status", _status);
    }
}
