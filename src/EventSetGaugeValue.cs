/// <summary>
/// Raised when the value of one of a player's gauges changes.
/// </summary>
public class EventSetGaugeValue : GameEvent
{
	public PlayerModel player;
	public GDConst.GAUGES gaugeType;

	public EventSetGaugeValue(PlayerModel _player, GDConst.GAUGES _gaugeType)
	{
		player = _player;
		gaugeType = _gaugeType;
	}
}
