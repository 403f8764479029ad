/// <summary>
/// Logs a sleep consequence together with the player's energy gauge value and timer, both read when
/// the log is built. Serialize writes them after the shared header.
/// </summary>
public class ConsequenceSleep : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    // Player data
    private float _value;
    private float _time;

    public ConsequenceSleep(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;

        // GetGauge returns an int, which is widened to float here. Reading it now fixes the value
        // at the moment of the consequence.
        _value = Main.Instance.Player.GetGauge(GDConst.GAUGES.ENERGY);
        _time = Main.Instance.Player.GetGaugeTimer(GDConst.GAUGES.ENERGY);
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_SLEEP)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("value", _value)
            .Content("time", _time);
    }
}
