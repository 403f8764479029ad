/*
 * Overwrites the player's experience with a fixed, non-negative amount and reports the player's
 * resulting experience to the server.
 */
using UnityEngine;

/// <summary>
/// Consequence : set the player's experience to a value (level recomputed from it).
/// </summary>
public class SetXPConsequenceModel : ConsequenceModel
{
	private int m_xp;

	public SetXPConsequenceModel()
		: base(CONSEQUENCE_TYPE.SET_XP, 1)
	{
	}

	public override string GetInfosForExportExcel()
	{
		return "= " + m_xp + " xp";
	}

	public int getXps()
	{
		return m_xp;
	}

	protected override bool SpecificInitParams(string[] _strParamsList)
	{
		// Negative amounts are raised to zero, e.g. "-20" becomes 0 xp; non-numeric text makes
		// int.Parse throw FormatException.
		m_xp = Mathf.Max(0, int.Parse(_strParamsList[0]));
		return true;
	}

	protected override bool SpecificApplyConsequence(Character perfectman, float percent = 1f)
	{
		perfectman.PlayerInfo.xp = m_xp;
		return true;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		// Logs the player's xp as read back after applying, rather than m_xp.
		ActionLoggerManager.instance.AddAction(new ConsequenceSetXp(m_consequenceCategory, fromId, consequenceId, (int)progress, Main.Instance.Player.xp));
	}

	public override string GetStringParams()
	{
		return m_xp.ToString();
	}
}
