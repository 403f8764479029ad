/// <summary>
/// Records a mission changing state, with its mission element (and whether it waits in the mailbox)
/// and the time spent on it. The values of MISSION_STATE are those the server keeps as the mission
/// status.
/// </summary>
public class SetMissionStatusLog : ActionLog {
    public enum MISSION_STATE {
        INTRO,
        ACCEPT,
        DECLINE,
        INMOTION,
        SUCCEED,
        FAIL,
        ADD,
        ACCEPTED,
        LAUNCHED
    }

    private int _missionId;
    private MISSION_STATE _state;
    private uint _elemId;
    private bool _onMailBox;
    private double _elapsedTime;

    public SetMissionStatusLog(int missionId, MISSION_STATE state, uint elemId, bool onMailBox, double elapsedTime) {
        _missionId = missionId;
        _state = state;
        _elemId = elemId;
        _onMailBox = onMailBox;
        _elapsedTime = elapsedTime;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SETMISSIONSTATUS)
            .Content("id", _missionId)
            .Content("status", _state)
            .Content("instid", _elemId)
            .Content("onMailBox", _onMailBox)
            .Content("time", _elapsedTime);
    }
}
