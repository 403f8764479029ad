/*
 * Makes the perfect man play an animation tag, optionally allowing interruption. It counts as a
 * friend consequence and is flagged for reconnection. The tag can also be set from the editor's
 * tag callback.
 */
using UnityEngine;

public class PlayAnimConsequenceModel : ConsequenceModel, System.IDisposable
{
	public int				m_animTag;
	private bool			m_enableInterruption;
	
	public PlayAnimConsequenceModel () : base (CONSEQUENCE_TYPE.PLAY_ANIM, 2)
	{
		m_isReconnexionConsequence = true;
		m_animTag = -1;
		m_enableInterruption = false;
	}
	
	public override string GetInfosForExportExcel ()
	{
		return "Play anim tag " + m_animTag;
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

	~PlayAnimConsequenceModel()
	{
		Dispose(false);
	}
	#endregion

	public override bool IsFriendConsequence ()
	{
		return true;
	}

	// Called to initialize the model with its params
	protected override bool SpecificInitParams (string[] _strParamsList)
	{
		m_animTag = int.Parse(_strParamsList[0]);
		// Any positive second value allows interruption; 0 or a negative value does not. int.Parse
		// throws if either parameter is missing or not numeric.
		m_enableInterruption = int.Parse(_strParamsList[1]) > 0 ? true : false;
		return true;
	}
	
	protected override bool SpecificApplyConsequence (Character perfectman, float percent = 1.0f)
	{
		perfectman.aiController.PlayAnimTag(m_animTag, m_enableInterruption);
		return true;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequencePlayAnim(m_consequenceCategory, fromId, consequenceId, (int)progress));
	}
	
	public override string GetStringParams ()
	{
		int nValue = 0;
		if (m_enableInterruption)
			nValue = 1;
		// E.g. tag 7 with interruption gives "7;1", the order SpecificInitParams reads.
		string strparams = m_animTag.ToString() + ";" + nValue.ToString();
		return strparams;
	}

	protected override bool SpecificCallBackTagSelected (int _tagID)
	{
		m_animTag = _tagID;
		return true;
	}
}
