/// <summary>
/// Records which kind of player (PlayerModel.FenvidorType) this is.
/// </summary>
public class VeldavoTypeLog : ActionLog {
    private PlayerModel.FenvidorType _fenvidorType;

    public VeldavoTypeLog(PlayerModel.FenvidorType fenvidorType) {
        _fenvidorType = fenvidorType;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_FENVIDOR)
            .Content("type", _fenvidorType);
    }
}
