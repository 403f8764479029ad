/// <summary>
/// Records whether a mission shows in the mission list.
/// </summary>
public class SetMissionVisibleLog : ActionLog {
    private uint _missionId;
    private bool _visible;

    public SetMissionVisibleLog(MissionPlayerInfo mission) {
        _missionId = mission.modelId;
        _visible = mission.IsVisible;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SETMISSIONVISIBLE)
            .Content("id", _missionId)
            .Content("visible", _visible);
    }
}
