/*
 * Turns the perfect man's abort-activity flag on or off from one numeric parameter, and writes it
 * back as 1 or 0.
 */
using UnityEngine;

public class EnableAbortActivityConsequenceModel : ConsequenceModel
{
	private bool						m_enableAbortActivity;

	public EnableAbortActivityConsequenceModel () : base (CONSEQUENCE_TYPE.ENABLE_ABORT_ACTIVITY, 1)
	{
		m_enableAbortActivity = false;
	}
	
	public override string GetInfosForExportExcel ()
	{
		return "Abort activity " + (m_enableAbortActivity ? "on" : "off");
	}
	
	// Called to initialize the model with its params
	protected override bool SpecificInitParams (string[] _strParamsList)
	{
		// Any nonzero value enables it, so "2" reads as on but is written back as "1"; a negative
		// or non-numeric value makes uint.Parse throw.
		m_enableAbortActivity = uint.Parse(_strParamsList[0]) != 0;
		
		return true;
	}
	
	protected override bool SpecificApplyConsequence (Character perfectman, float percent = 1.0f)
	{
		perfectman.aiController.isAbortEnabled = m_enableAbortActivity;
		return true;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceEnableInterrupt(m_consequenceCategory, fromId, consequenceId, (int)progress));
	}
	
	public override string GetStringParams ()
	{
		int nValue = 0;
		if (m_enableAbortActivity)
			nValue = 1;
		string strparams = nValue.ToString();
		return strparams;
	}
}
