/// <summary>
/// Logs a consequence that sets the PM state bits. The caller supplies the bits, unlike the go-out
/// log, which reads them from the player. Serialize writes them under "bitset".
/// </summary>
public class ConsequenceSetPMState : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    private int _states;

    public ConsequenceSetPMState(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, int statesData) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;

        _states = statesData;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_SET_PM_STATE)
            .Content("from", (int)_from).Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence).Content("progress", _progress).Content("bitset", _states);
    }
}
