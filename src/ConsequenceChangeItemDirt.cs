/// <summary>
/// Records the dirt a consequence set on one item.
/// </summary>
public class ConsequenceChangeItemDirt : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    /// <summary>
    /// The item's instance id is written under instid, as in the waste logs, and the dirt level set
    /// is written under value.
    /// </summary>
    private uint _instanceId;
    private int _dirt;

    /// <summary>
    /// All six arguments are stored unchanged; the item is not looked up, so an unknown instance id
    /// is still written.
    /// </summary>
    public ConsequenceChangeItemDirt(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, uint instanceId, int dirt) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _instanceId = instanceId;
        _dirt = dirt;
    }

    /// <summary>
    /// The category and source id are cast to int; the instance id stays a uint.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_CHANGEITEMDIRT)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("instid", _instanceId)
            .Content("value", _dirt);
    }
}
