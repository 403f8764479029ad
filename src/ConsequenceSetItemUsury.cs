/// <summary>
/// Logs a consequence that sets an item's usury. It stores the shared fields plus the usury value
/// given by the caller, and Serialize writes that value under "value".
/// </summary>
public class ConsequenceSetItemUsury : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;
    private int _value;

    public ConsequenceSetItemUsury(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, int valUsury) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _value = valUsury;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_SET_ITEM_USURY)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("value", _value);
    }
}
