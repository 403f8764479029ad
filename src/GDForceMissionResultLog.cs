/// <summary>
/// Debug tool: records a mission result forced.
/// </summary>
public class GDForceMissionResultLog : ActionLog {
    private int _missionId;
    private int _result;

    public GDForceMissionResultLog(int missionId, int result) {
        _missionId = missionId;
        _result = result;
    }

    /// <summary>
    /// Writes the action type, then the mission id under "id" and the result under "result"; both
    /// come straight from the constructor, unchecked.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_GD_FORCE_MISSION_RESULT)
            .Content("id", _missionId)
            .Content("result", _result);
    }
}
