/// <summary>
/// Records a mission mail received.
/// </summary>
public class MailMissionAdd : ActionLog {
    private uint _missionId;

    /// <summary>
    /// Only the mission id is sent, under "id".
    /// </summary>
    public MailMissionAdd(uint missionId) {
        _missionId = missionId;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_MAILADD_MISSION)
            .Content("id", _missionId);
    }
}
