/// <summary>
/// Raised once the player's fenvidor type is known.
/// </summary>
public class EventFenvidorType : GameEvent
{
	private bool m_isFenvidor;

	public EventFenvidorType(bool _isFenvidor)
	{
		m_isFenvidor = _isFenvidor;
	}

	public bool IsFenvidor()
	{
		return m_isFenvidor;
	}
}
