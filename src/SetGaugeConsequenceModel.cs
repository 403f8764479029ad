/*
 * Sets one player gauge to a fixed value when the consequence applies, then reports to the server
 * the value that gauge ends up with.
 */
using UnityEngine;

/// <summary>
/// Consequence : set a gauge of the PM to a value (params: gauge id; value), clamped by the gauge.
/// </summary>
public class SetGaugeConsequenceModel : ConsequenceModel
{
	private GDConst.GAUGES m_gaugeID;
	private int m_value;

	public SetGaugeConsequenceModel()
		: base(CONSEQUENCE_TYPE.SET_GAUGE, 2)
	{
	}

	public override string GetInfosForExportExcel()
	{
		return m_gaugeID.ToString() + " = " + m_value;
	}

	protected override bool SpecificInitParams(string[] _strParamsList)
	{
		// The gauge number is cast without checking it is a defined GAUGES value; non-numeric text
		// makes int.Parse throw FormatException.
		m_gaugeID = (GDConst.GAUGES)int.Parse(_strParamsList[0]);
		m_value = int.Parse(_strParamsList[1]);
		return true;
	}

	protected override bool SpecificApplyConsequence(Character perfectman, float percent = 1f)
	{
		perfectman.PlayerInfo.SetGauge(m_gaugeID, m_value, 0, false);
		return true;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		// The gauge is read back from the player after applying, so any clamping of m_value shows
		// in the log.
		ActionLoggerManager.instance.AddAction(new ConsequenceSetGauge(m_consequenceCategory, fromId, consequenceId, (int)progress, (int)m_gaugeID, Main.Instance.Player.GetGauge(m_gaugeID)));
	}

	public override string GetStringParams()
	{
		// Rebuilds the "gaugeId;value" form that SpecificInitParams reads, e.g. gauge 3 set to 50
		// gives "3;50".
		return ((int)m_gaugeID).ToString() + ";" + m_value.ToString();
	}
}
