/// <summary>
/// Debug tool: records the love points forced.
/// </summary>
public class GDForceLoveLog : ActionLog {
    private int _lovePoints;

    public GDForceLoveLog(int lovePoints) {
        _lovePoints = lovePoints;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_GD_FORCE_LOVE)
            .Content("value", _lovePoints);
    }
}
