/// <summary>
/// Records the moment the current activity really begins, after its start animations.
/// </summary>
public class ActivityBeginLog : ActionLog {
    private uint _activityId;

    public ActivityBeginLog(uint activityId) {
        _activityId = activityId;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SETACTIVITYBEGINTIME)
            .Content("activityId", _activityId);
    }
}
