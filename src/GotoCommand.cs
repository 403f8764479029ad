using UnityEngine;

/// <summary>
/// Order to walk (or run) to a quarter of the grid; refused when the quarter can't be reached.
/// </summary>
public class GotoCommand : PlayerCommand
{
	private Quarter m_destination;
	private Vector2 m_position;
	private bool m_run;

	public GotoCommand(Quarter _destination)
		: base(PLAYER_COMMANDS.GOTO)
	{
		m_destination = _destination;
		m_position = (_destination != null) ? _destination.position : Element.DEFAULT_POS;
		m_run = false;
	}

	public GotoCommand(Vector2 _position, bool _run)
		: base(PLAYER_COMMANDS.GOTO)
	{
		m_destination = null;
		m_position = _position;
		m_run = _run;
	}

	private Quarter Destination()
	{
		if (m_destination == null && Main.Instance != null)
			m_destination = Main.Instance.getQuarterAt(m_position);
		return m_destination;
	}

	public override bool IsAccepted(Character _perfectMan)
	{
		Quarter destination = Destination();
		if (_perfectMan == null || destination == null || !destination.walkable || Main.Instance == null)
			return false;
		Quarter from = Main.Instance.getQuarterAt(_perfectMan.position);
		if (from == destination)
			return true;
		return PathFinder.ScanPath(from, destination, true).Count > 1;
	}

	public override bool ExecuteCommand(Character _perfectMan)
	{
		Quarter destination = Destination();
		if (destination == null)
			return false;
		// A walk ordered by the player stops what the PM was doing.
		if (_perfectMan.activityController != null && _perfectMan.activityController.currentActivity != null)
			_perfectMan.activityController.AbortActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN);
		_perfectMan.GotoGround(destination, m_run);
		return true;
	}
}
