/// <summary>
/// Records a mission removed.
/// </summary>
public class RemoveMissionLog : ActionLog {
    /// <summary>
    /// Signed mission id, unlike the uint ids kept by other mission logs such as
    /// SetMissionVisibleLog.
    /// </summary>
    private int _missionId;

    public RemoveMissionLog(int missionId) {
        _missionId = missionId;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_REMOVE_MISSION)
            .Content("id", _missionId);
    }
}
