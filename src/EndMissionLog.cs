/// <summary>
/// Records a mission closed.
/// </summary>
public class EndMissionLog : ActionLog {
    private int _missionId;

    public EndMissionLog(int missionId) {
        _missionId = missionId;
    }

    /// <summary>
    /// Writes the action type code and then the mission id under "id"; the constructor stores the
    /// id as given, with no check.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ENDMISSION)
            .Content("id", _missionId);
    }
}
