/// <summary>
/// Debug tool: records the love points won by cleaning at friends' places reset.
/// </summary>
public class GDForceWasteLoveLog : ActionLog {
    public GDForceWasteLoveLog() {
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_GD_FORCE_RESET_FRIEND_WASTES_LOVE);
    }
}
