/// <summary>
/// Debug tool: records the money forced.
/// </summary>
public class GDForceCreditsLog : ActionLog {
    private int _money;

    public GDForceCreditsLog(int money) {
        _money = money;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_GD_FORCE_CREDITS)
            .Content("value", _money);
    }
}
