/// <summary>
/// Logs the start of a dress activity as a consequence action. The constructor only stores its
/// arguments. Serialize writes the shared header fields (category, source id, consequence index,
/// progress) and then the activity id as "dressActivityId". No mission objectives are raised here,
/// unlike the dress consequence itself.
/// </summary>
public class ConsequenceDressActivity : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;
    private uint _dressActivity;

    public ConsequenceDressActivity(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, uint dressActivity) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _dressActivity = dressActivity;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_DRESS_ACTIVITY)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("dressActivityId", (int)_dressActivity);
    }
}
