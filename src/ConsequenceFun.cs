/// <summary>
/// Logs a fun consequence. It pairs a happiness gauge value given by the caller with the happiness
/// timer read from the player when the log is built, plus an item use count. Serialize writes these
/// after the shared header.
/// </summary>
public class ConsequenceFun : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    private float _value;
    private float _time;
    private int _itemUseCount;

    public ConsequenceFun(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, float val, int itemUseCount) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;

        _value = val;
        // Captured now, so the timer reflects the moment of the consequence rather than the moment
        // of sending.
        _time = Main.Instance.Player.GetGaugeTimer(GDConst.GAUGES.HAPPINESS);
        _itemUseCount = itemUseCount;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_FUN)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("happinessGaugeVal", _value)
            .Content("happinessGaugeTime", _time)
            .Content("itemNbUses", _itemUseCount);
    }
}
