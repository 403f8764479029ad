/*
 * Grants love points to the perfect man, scaled by the application percentage, and logs the
 * player's resulting total. Its two parameters are the point change and the base class's
 * frequency.
 */
using UnityEngine;

public class LovePointsConsequenceModel : ConsequenceModel
{
	private int lovePointsEvolution;
	
	public LovePointsConsequenceModel () : base (CONSEQUENCE_TYPE.LOVE_POINTS, 2)
	{
	}
	
	public override string GetInfosForExportExcel ()
	{
		return getLovePoints()+" love";
	}
	
	public int getLovePoints()
	{
		return lovePointsEvolution;
	}
	
	// Called to initialize the model with its params
	protected override bool SpecificInitParams (string[] _strParamsList)
	{
		lovePointsEvolution = int.Parse(_strParamsList[0]);
		// Frequency is parsed and written with the invariant culture, so "0.5" reads back the same
		// on any device locale.
		m_frequency = float.Parse(_strParamsList[1], System.Globalization.CultureInfo.InvariantCulture);
		
		return true;
	}
	
	protected override bool SpecificApplyConsequence (Character perfectman, float percent = 1.0f)
	{
		// E.g. 7 points at percent 0.5 rounds 3.5 to 4; negative changes are passed on unchanged.
		int nLovePoints = Mathf.RoundToInt(lovePointsEvolution * percent);
		perfectman.PopGains(new Const.SGainInfo(Const.GAINFROM.LOVE_POINT_CONSEQUENCE, consequenceCategory.ToString()),
		                      global::CharacterConstants.TYPE_GAINS.LOVE_POINTS, nLovePoints);
		return true;
	}
	
	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		// Logs the player's total at send time, not the amount gained.
		ActionLoggerManager.instance.AddAction(new ConsequenceAddLovePoints(
			m_consequenceCategory, fromId, consequenceId, (int)progress, Main.Instance.Player.LovePoints));
	}
	
	public override string GetStringParams ()
	{
		string strparams = lovePointsEvolution.ToString() + ";" + m_frequency.ToString(System.Globalization.CultureInfo.InvariantCulture);
		return strparams;
	}
}
