/// <summary>
/// Records an activity stopped, why, and the happiness gauge at that time.
/// </summary>
public class ActivityStopLog : ActionLog {
    private WSConst.ActivityBreakType _breakType;
    private int _happiness;
    private uint _activityId;

    /// <summary>
    /// Values are copied when the log is built, so later changes to the activity or the happiness
    /// gauge do not alter what is sent.
    /// </summary>
    public ActivityStopLog(ActivityModel activity, WSConst.ActivityBreakType breakType, int happiness) {
        _breakType = breakType;
        _happiness = happiness;
        // With no activity given, activity id 0 is sent.
        _activityId = (activity != null) ? (uint)activity.id : 0;
    }

    public override void Serialize(JSONOutStream outStream) {
        // The action type is written as its int value.
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_STOPACTIVITY)
            .Content("breakType", _breakType)
            .Content("happiness", _happiness)
            .Content("activityId", _activityId);
    }
}
