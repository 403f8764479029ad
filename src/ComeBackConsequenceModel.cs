/*
 * Brings the perfect man back from being out. Applying it stores a return animation tag in the
 * shared GDModel, but only when the tag is set, then calls SetPMState for the OUT state with both
 * flags false. The tag comes from the single parameter or from the editor's tag callback, and
 * GetStringParams writes it back as plain text.
 */
using UnityEngine;

public class ComeBackConsequenceModel : ConsequenceModel, System.IDisposable
{
	//
	// Class Properties
	//
	
	public int						m_animTag;
	
	static ComeBackConsequenceModel currentConsequenceInstance = null;
	
	// 
	// Class Methods
	//
	
	public ComeBackConsequenceModel () : base (CONSEQUENCE_TYPE.COMEBACK, 1)
	{
		// -1 means no tag, so SpecificApplyConsequence leaves GDModel's animTagBack unchanged.
		m_animTag = -1;
	}
	
	public override string GetInfosForExportExcel ()
	{
		return "Comeback PM";
	}

	#region IDisposable Members

	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Only an explicit Dispose clears the shared edited-consequence reference, and only when it
	/// points at this instance; the finalizer passes false and skips it.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (editAnimTagConsequence == this)
				editAnimTagConsequence = null;
		}
	}

	~ComeBackConsequenceModel()
	{
		Dispose(false);
	}
	#endregion

	// Called to initialize the model with its params
	protected override bool SpecificInitParams (string[] _strParamsList)
	{
		// int.Parse throws on a missing or non-numeric first parameter instead of returning false.
		m_animTag = int.Parse(_strParamsList[0]);
		return true;
	}
	
	protected override bool SpecificApplyConsequence (Character perfectman, float percent = 1.0f)
	{
		if(m_animTag >= 0) GDModel.instance.animTagBack = m_animTag;
		perfectman.aiController.SetPMState(PMState.TYPE.OUT, false, false);
		return true;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		// Progress is truncated for the log entry, e.g. 0.9f becomes 0.
		ActionLoggerManager.instance.AddAction(new ConsequenceComeBack(m_consequenceCategory, fromId, consequenceId, (int)progress));
	}
	
	public override string GetStringParams ()
	{
		string strparams = m_animTag.ToString();
		return strparams;
	}
	
	protected override bool SpecificCallBackTagSelected (int _tagID)
	{
		m_animTag = _tagID;
		return true;
	}
}
