/// <summary>
/// Debug tool: records a mission erased.
/// </summary>
public class GDForceRemoveMissionLog : ActionLog {
    /// <summary>
    /// Stored as passed in, with no check that a mission with this id exists.
    /// </summary>
    private int _missionId;

    public GDForceRemoveMissionLog(int missionId) {
        _missionId = missionId;
    }

    /// <summary>
    /// Adds two fields, the action type and the mission id under "id", to the object the caller has
    /// open.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_GD_FORCE_MISSION_ERASE)
            .Content("id", _missionId);
    }
}
