/*
 * Starts a disaster of the configured type through DisasterManager when the consequence applies,
 * then logs whether it started together with the source element id. Its two params are an index
 * and a DISASTER_TYPE value, which GetStringParams writes back as "index;type".
 */
using UnityEngine;

public class DisasterConsequenceModel : ConsequenceModel 
{
	public DisasterModel.DISASTER_TYPE m_disasterType;
	private int m_disasterIdx;
	private uint m_sourceId;
	private bool m_isDisasterLaunched;
	
	public DisasterConsequenceModel() : base(ConsequenceModel.CONSEQUENCE_TYPE.DISASTER, 2)
	{
	}

	public override string GetInfosForExportExcel()
	{
		return  " disaster " + m_disasterType.ToString();
	}

	/// <summary>
	/// CheckParams has already ensured two values; int.Parse throws on non-numeric text.
	/// </summary>
	protected override bool SpecificInitParams(string[] _strParamsList)
	{
		m_disasterIdx = int.Parse(_strParamsList[0]);
		m_disasterType = (DisasterModel.DISASTER_TYPE) int.Parse(_strParamsList[1]);
		
		return true;
	}
	
	protected override bool SpecificApplyConsequence(Character perfectman, float percent)
	{
		// The lock is cleared before the check, even when a disaster is already running.
		DisasterManager.instance.lockDisaster = false;
		if (!DisasterManager.instance.isDisaster)
		{
			// The character's current activity is aborted only when a new disaster is about to
			// start.
			perfectman.activityController.AbortActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN);
			
			DisasterManager.instance.StartDisasterType(m_disasterType, true, false);
			m_isDisasterLaunched = DisasterManager.instance.isDisaster;
			if (m_isDisasterLaunched)
			{
				m_sourceId = DisasterManager.instance.currentDisaster.elemSource.ElemModel.id;
			}
		}
		else
		{
			DebugUtils.Assert("Can't start new disaster, there si already one");
		}
		
		// Returns true in both branches, so the caller logs even when nothing started; the logged
		// m_isDisasterLaunched records whether a disaster actually began.
		return true;
	}
	
	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceCreateDisaster(m_consequenceCategory, fromId, consequenceId, (int) progress, m_isDisasterLaunched, (uint)m_disasterType, m_sourceId));
	}

	public override string GetStringParams()
	{
		int intDisasterType = (int)m_disasterType;
		// For example, index 3 and type value 2 give "3;2", the format SpecificInitParams reads.
		string strParams = m_disasterIdx.ToString() + ";" + intDisasterType.ToString();
		return strParams;
	}
}
