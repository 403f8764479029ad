/// <summary>
/// Consequence : the player gains the object of the running scenario (no param); it is placed
/// when the scenario ends.
/// </summary>
public class GainScenarioItemConsequenceModel : ConsequenceModel
{
	private ElementModel m_elemGained;

	public GainScenarioItemConsequenceModel()
		: base(CONSEQUENCE_TYPE.GAIN_SCENARIO_ITEM, 0)
	{
	}

	public override string GetInfosForExportExcel()
	{
		return "gain scenario item";
	}

	protected override bool SpecificInitParams(string[] _strParamsList)
	{
		return true;
	}

	protected override bool SpecificApplyConsequence(Character perfectman, float percent = 1f)
	{
		if (ScenarioManager.instance == null)
			return false;
		m_elemGained = ScenarioManager.instance.GainScenarioElem();
		return m_elemGained != null;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceGainScenarioItemLog(m_consequenceCategory, fromId, consequenceId, (int)progress, m_elemGained));
	}
}
