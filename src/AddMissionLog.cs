/// <summary>
/// Records a mission given to the player.
/// </summary>
public class AddMissionLog : ActionLog {
    private uint _missionId;

    public AddMissionLog(MissionPlayerInfo mission) {
        _missionId = mission.modelId;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ADDMISSION)
            .Content("id", _missionId);
    }
}
