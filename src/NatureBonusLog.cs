/// <summary>
/// Records a nature bonus gained: its kind, the quantity and the value the player has now.
/// </summary>
public class NatureBonusLog : ActionLog {
    private CharacterConstants.TYPE_GAINS _gainType;
    private int _quantity;
    private int _value;

    public NatureBonusLog(CharacterConstants.TYPE_GAINS gainType, int quantity, int value) {
        _gainType = gainType;
        _quantity = quantity;
        _value = value;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_NATURE_BONUS)
            .Content("type", _gainType)
            .Content("quantity", _quantity)
            .Content("value", _value);
    }
}
