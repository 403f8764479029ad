/// <summary>
/// Records the character moved (a walk) by a consequence.
/// </summary>
public class ConsequenceWalk : ActionLog {
    /// <summary>
    /// Set once by the constructor and read only by Serialize.
    /// </summary>
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    /// <summary>
    /// Keeps only the source of the consequence; where the character went is not recorded.
    /// </summary>
    public ConsequenceWalk(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
    }

    /// <summary>
    /// Writes the walk action type and the four source keys; the category enum and the uint source
    /// id are written as ints.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_WALK)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress);
    }
}
