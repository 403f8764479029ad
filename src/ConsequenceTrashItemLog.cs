/// <summary>
/// Records an item thrown away by a consequence.
/// </summary>
public class ConsequenceTrashItemLog : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    /// <summary>
    /// Instance id of the thrown item, written under instid as in the waste logs.
    /// </summary>
    private uint _instanceId;

    /// <summary>
    /// Stores the arguments unchanged; the item is not looked up or removed here.
    /// </summary>
    public ConsequenceTrashItemLog(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, uint instanceId) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _instanceId = instanceId;
    }

    public override void Serialize(JSONOutStream outStream) {
        // Writes actionType, the four source keys with the category and source id cast to int,
        // then instid as a uint.
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_TRASHITEM)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("instid", _instanceId);
    }
}
