/// <summary>
/// Logs a consequence that sets one gauge. It records the gauge index, the new value and that
/// gauge's timer. Serialize writes them as type, value and time after the shared header.
/// </summary>
public class ConsequenceSetGauge : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    private int _gauge;
    private float _value;
    private float _time;

    public ConsequenceSetGauge(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, int gauge, float val) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;

        _gauge = gauge;
        _value = val;

        // The int index is cast to the gauge enum, so gauge 2 reads the timer of GAUGES value 2.
        // It is captured at construction.
        _time = Main.Instance.Player.GetGaugeTimer((GDConst.GAUGES)gauge);
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_SET_GAUGE)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("type", _gauge)
            .Content("value", _value)
            .Content("time", _time);
    }
}
