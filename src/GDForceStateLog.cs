/// <summary>
/// Debug tool: records a player state forced on or off.
/// </summary>
public class GDForceStateLog : ActionLog {
    private int _state;
    private bool _value;

    public GDForceStateLog(int state, bool value) {
        _state = state;
        _value = value;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_GD_FORCE_STATE)
            .Content("type", _state)
            .Content("value", _value);
    }
}
