/// <summary>
/// Records the love points the player has after a consequence gave some.
/// </summary>
public class ConsequenceAddLovePoints : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    /// <summary>
    /// The love points passed to the constructor, stored unchanged and written under the generic
    /// value key.
    /// </summary>
    private int _lovePoints;

    /// <summary>
    /// Nothing is checked or computed: each argument is kept as is.
    /// </summary>
    public ConsequenceAddLovePoints(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, int lovePoints) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _lovePoints = lovePoints;
    }

    public override void Serialize(JSONOutStream outStream) {
        // The same source keys as the other consequence logs come first, then the love points
        // under value; the category and source id are cast to int before writing.
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_ADD_LOVE_POINTS)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("value", _lovePoints);
    }
}
