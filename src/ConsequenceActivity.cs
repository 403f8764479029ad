/// <summary>
/// Records an activity launched by a consequence.
/// </summary>
public class ConsequenceActivity : ActionLog {
    /// <summary>
    /// The four source fields are stored as given, without checks, and written back under from,
    /// from_id, consequence_pos and progress.
    /// </summary>
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    private uint _activityId;

    public ConsequenceActivity(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, uint activityId) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _activityId = activityId;
    }

    public override void Serialize(JSONOutStream outStream) {
        // Writes flat keys: the category enum and the uint source id are cast to int, while
        // activityId is written as a uint.
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_ACTIVITY)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("activityId", _activityId);
    }
}
