/*
 * Sends the perfect man out. It holds an exit animation tag, a return animation tag and a duration
 * in seconds, copies them into the shared GDModel and switches the AI controller to the OUT state.
 * Reapplying a stored result does the same, but with the last SetPMState flag false. A tag picked
 * in the editor goes to the exit or the return tag depending on the static selector.
 */
using UnityEngine;

public class GoOutConsequenceModel : ConsequenceModel, System.IDisposable
{
	//
	// Class Properties
	//
	
	public int			m_animTagOut;
	public int			m_animTagBack;
	public int			m_duration = 0;//[sec]
	/// <summary>
	/// Shared by all instances; 0 sends a picked tag to m_animTagOut, and any other value sends it
	/// to m_animTagBack.
	/// </summary>
	private static int	m_animTagType;
	static GoOutConsequenceModel currentConsequenceInstance = null;

	
	public GoOutConsequenceModel () : base (CONSEQUENCE_TYPE.GO_OUT, 3)
	{
		m_animTagOut = -1;
		m_animTagBack = -1;
		m_duration= 0;
	}
	
	public override string GetInfosForExportExcel ()
	{
		return "Go out PM";
	}

	#region IDisposable Members

	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Only an explicit Dispose clears the shared edited-consequence reference, and only when it
	/// points at this instance.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (editAnimTagConsequence == this)
				editAnimTagConsequence = null;
		}
	}

	~GoOutConsequenceModel()
	{
		Dispose(false);
	}
	#endregion

	// Called to initialize the model with its params
	protected override bool SpecificInitParams (string[] _strParamsList)
	{
		// Needs at least three values in the order out;back;duration; int.Parse throws on a
		// missing or bad entry.
		m_animTagOut = int.Parse(_strParamsList[0]);
		m_animTagBack = int.Parse(_strParamsList[1]);
		m_duration = int.Parse(_strParamsList[2]);		
		return true;
	}
	
	protected override bool SpecificApplyConsequence (Character perfectman, float percent = 1.0f)
	{
		// GDModel is overwritten every time, -1 tags included.
		GDModel.instance.animTagOut = m_animTagOut;
		GDModel.instance.animTagBack = m_animTagBack;
		GDModel.instance.outDuration = m_duration;
		perfectman.aiController.SetPMState(PMState.TYPE.OUT, true, true);
		return true;
	}
	
	protected override void SpecificReApplyResultConsequence (Character perfectman)
	{
		GDModel.instance.animTagOut = m_animTagOut;
		GDModel.instance.animTagBack = m_animTagBack;
		GDModel.instance.outDuration = m_duration;
		perfectman.aiController.SetPMState(PMState.TYPE.OUT, true, false);
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceGoOut(m_consequenceCategory, fromId, consequenceId, (int)progress));
	}
	
	public override string GetStringParams ()
	{
		// Written in the order SpecificInitParams reads it, e.g. "12;13;60".
		string strparams = m_animTagOut.ToString() + ";" + m_animTagBack.ToString() + ";" + m_duration.ToString();

		return strparams;
	}

	protected override bool SpecificCallBackTagSelected (int _tagID)
	{
		if (m_animTagType == 0)
		{
			m_animTagOut = _tagID;		
		}
		else
		{
			m_animTagBack = _tagID;
		}
		return true;
	}
}
