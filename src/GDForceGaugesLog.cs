/// <summary>
/// Debug tool: records every gauge forced, with its timer, as the player has them now.
/// </summary>
public class GDForceGaugesLog : ActionLog {
    private int[] _values;
    private float[] _times;

    /// <summary>
    /// Takes a snapshot at construction from Main.Instance.Player, so the log holds the gauges as
    /// they are when it is built, not when it is sent; Main.Instance and its Player must exist by
    /// then.
    /// </summary>
    public GDForceGaugesLog() {
        int nbGauges = (int)GDConst.GAUGES.NB_GAUGE;
        _values = new int[nbGauges];
        _times = new float[nbGauges];
        for (int i = 0; i < nbGauges; i++) {
            _values[i] = Main.Instance.Player.GetGauge((GDConst.GAUGES)i);
            _times[i] = Main.Instance.Player.GetGaugeTimer((GDConst.GAUGES)i);
        }
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_GD_FORCE_GAUGES);

        outStream.List("gauges");
        for (int i = 0; i < _values.Length; i++) {
            // The array index is written as the gauge type.
            outStream.Start(string.Empty).Content("type", i).Content("value", _values[i]).Content("time", _times[i]).End();
        }
        outStream.End();
    }
}
