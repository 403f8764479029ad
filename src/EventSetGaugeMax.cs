/// <summary>
/// Raised when the maximum of one of a player's gauges is set.
/// </summary>
public class EventSetGaugeMax : GameEvent
{
	public PlayerModel player;
	public GDConst.GAUGES gaugeType;
	public uint previousMax;
	public uint max;

	public EventSetGaugeMax(PlayerModel _player, GDConst.GAUGES _gaugeType, uint _previousMax, uint _max)
	{
		player = _player;
		gaugeType = _gaugeType;
		previousMax = _previousMax;
		max = _max;
	}
}
