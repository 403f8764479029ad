/// <summary>
/// Records the end of the tutorial: the player state bitset and the wear and dirt clocks.
/// </summary>
public class ConsequenceStopTuto : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    /// <summary>
    /// The player state bitset is one int, written under bitset; the wear and dirt clock values are
    /// written as floats.
    /// </summary>
    private int _states;
    private float _usuryTime;
    private float _dirtTime;

    /// <summary>
    /// All seven arguments are kept unchanged; no player state is read here, since the caller
    /// supplies the bitset and both clocks.
    /// </summary>
    public ConsequenceStopTuto(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, int states, float usuryTime, float dirtTime) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _states = states;
        _usuryTime = usuryTime;
        _dirtTime = dirtTime;
    }

    /// <summary>
    /// The keys after the source keys are bitset, usuryTime and dirtTime; the category and source
    /// id are cast to int.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_STOPTUTO)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("bitset", _states)
            .Content("usuryTime", _usuryTime)
            .Content("dirtTime", _dirtTime);
    }
}
