/// <summary>
/// Raised when a player's love points or coins change.
/// </summary>
public class EventUpdateLoveAndCredit : GameEvent
{
	private PlayerModel m_player;

	public EventUpdateLoveAndCredit(PlayerModel _player)
	{
		m_player = _player;
	}

	public PlayerModel GetPlayer()
	{
		return m_player;
	}
}
