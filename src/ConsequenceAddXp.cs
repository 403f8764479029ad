/// <summary>
/// Records the experience the player has after a consequence gave some.
/// </summary>
public class ConsequenceAddXp : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    /// <summary>
    /// The experience amount given to the constructor, written unchanged under value.
    /// </summary>
    private int _xp;

    /// <summary>
    /// Keeps the arguments as they are; nothing is read from the player here, unlike the gauge log,
    /// which reads a timer.
    /// </summary>
    public ConsequenceAddXp(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, int xp) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _xp = xp;
    }

    /// <summary>
    /// Writes actionType, the four source keys with the category and source id cast to int, and the
    /// experience under value.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_ADDXP)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("value", _xp);
    }
}
