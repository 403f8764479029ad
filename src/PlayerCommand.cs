/// <summary>
/// An order the player gives to the PM (use an element, walk somewhere), handed to
/// AIController.SetPlayerCommand: IsAccepted tells whether the PM can take it now, ExecuteCommand
/// starts it.
/// </summary>
public abstract class PlayerCommand
{
	public enum PLAYER_COMMANDS
	{
		DO_SOMETHING,
		GOTO
	}

	private PLAYER_COMMANDS m_commandType;
	public PLAYER_COMMANDS commandType { get { return m_commandType; } }

	protected PlayerCommand(PLAYER_COMMANDS _commandType)
	{
		m_commandType = _commandType;
	}

	public abstract bool IsAccepted(Character _perfectMan);

	public abstract bool ExecuteCommand(Character _perfectMan);
}
