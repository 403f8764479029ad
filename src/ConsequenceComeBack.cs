/// <summary>
/// Records the character coming back home through a consequence.
/// </summary>
public class ConsequenceComeBack : ActionLog {
    /// <summary>
    /// The source fields are set in the constructor and nothing in the class changes them
    /// afterwards.
    /// </summary>
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    /// <summary>
    /// Only the source of the consequence is kept; the log carries no data of its own beyond its
    /// action type.
    /// </summary>
    public ConsequenceComeBack(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
    }

    /// <summary>
    /// Writes actionType and the four source keys only, with the category and source id cast to
    /// int.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_COME_BACK)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress);
    }
}
