/// <summary>
/// Logs a go-out consequence along with the player's state bits, read once when the log is built.
/// Serialize writes the shared header followed by those bits under "bitset".
/// </summary>
public class ConsequenceGoOut : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    private int _states;

    public ConsequenceGoOut(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;

        // Snapshot of the player's states at construction time, so later state changes do not
        // alter this log.
        _states = Main.Instance.Player.GetBitStatesData();
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_GO_OUT)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("bitset", _states);
    }
}
