/// <summary>
/// Logs the chosen eat-way activity as a consequence action. The constructor stores its arguments,
/// and Serialize writes the shared header followed by the activity id under "eatwayActivityId".
/// Unlike most ids in these logs, this one is passed to the stream as a uint without a cast to int.
/// </summary>
public class ConsequenceEatWay : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;
    private uint _eatWayActivityId;

    public ConsequenceEatWay(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, uint eatWayActivityId) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _eatWayActivityId = eatWayActivityId;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_EAT_WAY)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("eatwayActivityId", _eatWayActivityId);
    }
}
