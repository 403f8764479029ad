/// <summary>
/// Raised when a player gains a level.
/// </summary>
public class EventLevelUp : GameEvent
{
	public PlayerModel player;

	public EventLevelUp(PlayerModel _player)
	{
		player = _player;
	}
}
