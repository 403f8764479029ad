/// <summary>
/// Records every gauge of the player, with its timer.
/// </summary>
public class GaugeLog : ActionLog {
    private int[] _values;
    private float[] _times;

    /// <summary>
    /// Takes the same snapshot as the debug gauges log, but from the player passed in rather than
    /// Main.Instance.Player. The values are copied now, so later gauge changes don't reach this
    /// log.
    /// </summary>
    public GaugeLog(PlayerModel player) {
        int nbGauges = (int)GDConst.GAUGES.NB_GAUGE;
        _values = new int[nbGauges];
        _times = new float[nbGauges];
        for (int i = 0; i < nbGauges; i++) {
            _values[i] = player.GetGauge((GDConst.GAUGES)i);
            _times[i] = player.GetGaugeTimer((GDConst.GAUGES)i);
        }
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SETGAUGES);

        outStream.List("gauges");
        // Each entry carries its index as the gauge type.
        for (int i = 0; i < _values.Length; i++) {
            outStream.Start(string.Empty).Content("type", i).Content("value", _values[i]).Content("time", _times[i]).End();
        }
        outStream.End();
    }
}
