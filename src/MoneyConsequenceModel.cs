/*
 * Gives money to the perfect man, scaled by the application percentage, and logs the player's
 * resulting balance. Its two parameters are the amount and the base class's frequency.
 */
using UnityEngine;

public class MoneyConsequenceModel : ConsequenceModel
{
	private int moneyEvolution;
	
	public MoneyConsequenceModel () : base (CONSEQUENCE_TYPE.MONEY, 2)
	{
	}
	
	public override string GetInfosForExportExcel ()
	{
		return getMoney()+" coins";
	}
	
	public int getMoney()
	{
		return moneyEvolution;
	}
	
	// Called to initialize the model with its params
	protected override bool SpecificInitParams (string[] _strParamsList)
	{
		moneyEvolution = int.Parse(_strParamsList[0]);
		// Invariant culture keeps the decimal point the same whatever the device locale, matching
		// GetStringParams.
		m_frequency = float.Parse(_strParamsList[1], System.Globalization.CultureInfo.InvariantCulture);
		
		return true;
	}
	
	protected override bool SpecificApplyConsequence (Character perfectman, float percent = 1.0f)
	{
		// E.g. 25 coins at percent 0.5 rounds 12.5 to 12, because halves round to the even number.
		int nMoney = Mathf.RoundToInt(moneyEvolution * percent);
		perfectman.PopGains(new Const.SGainInfo(Const.GAINFROM.MONEY_CONSEQUENCE, consequenceCategory.ToString()),
		                      global::CharacterConstants.TYPE_GAINS.MONEY, nMoney);
		return true;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		// Logs the balance at send time, not the amount gained.
		ActionLoggerManager.instance.AddAction(new ConsequenceAddMoney(m_consequenceCategory, fromId, consequenceId, (int)progress, Main.Instance.Player.Money));
	}
	
	public override string GetStringParams ()
	{
		string strparams = moneyEvolution.ToString() + ";" + m_frequency.ToString(System.Globalization.CultureInfo.InvariantCulture);
		return strparams;
	}
}
