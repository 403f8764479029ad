/// <summary>
/// Records a disaster asked for by a consequence: whether it started, its type and the element it
/// comes from.
/// </summary>
public class ConsequenceCreateDisaster : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    /// <summary>
    /// launched tells whether the disaster started; type and source are written even when it did
    /// not.
    /// </summary>
    private bool _launched;
    private uint _disasterType;
    private uint _sourceId;

    /// <summary>
    /// Stores all seven arguments as given; the disaster itself is not created or checked here.
    /// </summary>
    public ConsequenceCreateDisaster(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, bool launched, uint disasterType, uint sourceId) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _launched = launched;
        _disasterType = disasterType;
        _sourceId = sourceId;
    }

    /// <summary>
    /// After the source keys, launched is written as a boolean, while the disaster type and source
    /// id stay uint, unlike from_id, which is cast to int.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_CREATEDISASTER)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("launched", _launched)
            .Content("type", _disasterType)
            .Content("sourceId", _sourceId);
    }
}
