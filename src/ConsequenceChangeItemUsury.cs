/// <summary>
/// Records the wear a consequence set on one item.
/// </summary>
public class ConsequenceChangeItemUsury : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    /// <summary>
    /// The worn item's instance id and its new wear value, written under instid and value.
    /// </summary>
    private uint _instanceId;
    private int _usury;

    /// <summary>
    /// Stores each argument unchanged; no item lookup happens, so any instance id is written as
    /// given.
    /// </summary>
    public ConsequenceChangeItemUsury(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, uint instanceId, int usury) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _instanceId = instanceId;
        _usury = usury;
    }

    /// <summary>
    /// The action type is the wear one, while the field is named usury; instid and value come after
    /// the source keys.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_CHANGEITEMWEAR)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("instid", _instanceId)
            .Content("value", _usury);
    }
}
