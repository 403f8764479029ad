/// <summary>
/// Records a gauge changed by a consequence, with its value afterwards and its timer.
/// </summary>
public class ConsequenceAddGauge : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    private int _gauge;
    private int _value;
    private float _time;

    public ConsequenceAddGauge(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, int gauge, int value) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _gauge = gauge;
        _value = value;
        // The gauge must be a valid GDConst.GAUGES index and the player must be loaded.
        _time = Main.Instance.Player.GetGaugeTimer((GDConst.GAUGES)gauge);
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_ADDGAUGE)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("type", _gauge)
            .Content("value", _value)
            .Content("time", _time);
    }
}
