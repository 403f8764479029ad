/// <summary>
/// Debug tool: records the day forced.
/// </summary>
public class GDForceDay : ActionLog {
    private int _day;

    public GDForceDay(int day) {
        _day = day;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_GD_FORCE_DAY)
            .Content("value", _day);
    }
}
