/// <summary>
/// Records a sleep taken dressed or not, with the sickness gauge and its timer at that time.
/// </summary>
public class ConsequenceSleepDressed : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    /// <summary>
    /// The sickness gauge value and its timer, supplied by the caller and written under value and
    /// time.
    /// </summary>
    private int _sickness;
    private float _sicknessTime;
    /// <summary>
    /// dressed is an int flag rather than a bool and is written as an int.
    /// </summary>
    private int _dressed;

    /// <summary>
    /// Nothing is read from the player here; the gauge log, by contrast, reads its timer itself.
    /// </summary>
    public ConsequenceSleepDressed(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, int sickness, float sicknessTime, int dressed) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _sickness = sickness;
        _sicknessTime = sicknessTime;
        _dressed = dressed;
    }

    /// <summary>
    /// Uses the same key names as the gauge log for value and time, then adds dressed; the category
    /// and source id are cast to int.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_SLEEP_DRESSED)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("value", _sickness)
            .Content("time", _sicknessTime)
            .Content("dressed", _dressed);
    }
}
