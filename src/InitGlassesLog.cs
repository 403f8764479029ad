/// <summary>
/// Records the glasses given when the character is made.
/// </summary>
public class InitGlassesLog : ActionLog {
    private uint _itemId;

    public InitGlassesLog(uint itemId) {
        _itemId = itemId;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_INITGLASSES)
            .Content("metaid", _itemId);
    }
}
