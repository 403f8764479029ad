/// <summary>
/// Records the money the player has after a consequence gave some.
/// </summary>
public class ConsequenceAddMoney : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    /// <summary>
    /// The money amount passed in, kept unchanged and written under value.
    /// </summary>
    private int _money;

    /// <summary>
    /// The arguments are stored without checks.
    /// </summary>
    public ConsequenceAddMoney(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, int money) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _money = money;
    }

    /// <summary>
    /// Writes actionType, then the four source keys with the category and source id cast to int,
    /// then the money under value; every key is written, even for a zero amount.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_ADD_MONEY)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("value", _money);
    }
}
