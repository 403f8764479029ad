/// <summary>
/// Records the maximum of every gauge of the player.
/// </summary>
public class GaugeMaxLog : ActionLog {
    private uint[] _maxValues;

    /// <summary>
    /// Reads each gauge's maximum from the given player at construction; the array length comes
    /// from NB_GAUGE, so index i holds gauge i.
    /// </summary>
    public GaugeMaxLog(PlayerModel player) {
        _maxValues = new uint[(int)GDConst.GAUGES.NB_GAUGE];
        for (int i = 0; i < _maxValues.Length; i++) {
            _maxValues[i] = player.GetGaugeMax((GDConst.GAUGES)i);
        }
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SETGAUGEMAX);

        outStream.List("gauges");
        for (int i = 0; i < _maxValues.Length; i++) {
            // Only the type and "max" are written for each entry, with no timer, unlike the gauge
            // value logs.
            outStream.Start(string.Empty).Content("type", i).Content("max", _maxValues[i]).End();
        }
        outStream.End();
    }
}
