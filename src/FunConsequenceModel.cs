using UnityEngine;

/// <summary>
/// Consequence : the PM has fun with the item of the activity (no param). Each start counts a use
/// of the item; while the item's use limit (design, by player level) is not reached, the PM gains
/// the design's fun happiness every fun frequency seconds.
/// </summary>
public class FunConsequenceModel : ConsequenceModel
{
	private bool m_canHaveFun = true;
	private int m_itemUseCount;

	public FunConsequenceModel()
		: base(CONSEQUENCE_TYPE.FUN, 0)
	{
	}

	public override string GetInfosForExportExcel()
	{
		return "fun";
	}

	protected override bool SpecificInitParams(string[] _strParamsList)
	{
		m_frequency = (GDModel.instance != null) ? GDModel.instance.GetFunHappinessFrequency() : 1f;
		return true;
	}

	protected override bool SpecificApplyInitConsequence(Character perfectman)
	{
		if (GDModel.instance != null && m_consequenceCategory == CONSEQUENCE_CATEGORY.ACTIVITY)
			m_frequency = GDModel.instance.GetFunHappinessFrequency();
		Element item = (activity != null) ? activity.elemUsed : null;
		m_canHaveFun = true;
		m_itemUseCount = 0;
		if (item != null)
		{
			m_canHaveFun = item.Use();
			m_itemUseCount = item.GetUseCount();
		}
		// The use is reported at once so the server counts it.
		return item != null;
	}

	protected override bool SpecificApplyConsequence(Character perfectman, float percent)
	{
		if (!m_canHaveFun || GDModel.instance == null)
			return false;
		int steps = Mathf.Max(1, Mathf.FloorToInt(percent));
		int gain = GDModel.instance.GetFunHappinessGain(perfectman.PlayerInfo.level) * steps;
		perfectman.evolveGaugeWithNotification(GDConst.GAUGES.HAPPINESS, gain, false, false);
		return true;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceFun(m_consequenceCategory, fromId, consequenceId, (int)progress,
		                                                          Main.Instance.Player.GetGauge(GDConst.GAUGES.HAPPINESS), m_itemUseCount));
	}
}
