/// <summary>
/// Debug tool: records the experience forced.
/// </summary>
public class GDForceXPLog : ActionLog {
    private int _xp;

    public GDForceXPLog(int xp) {
        _xp = xp;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_GD_FORCE_XP)
            .Content("value", _xp);
    }
}
