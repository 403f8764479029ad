/*
 * Starts a behavior on the perfect man, stored as an integer cast to BehaviorModel.BEHAVIORS. It
 * counts as a friend consequence, and its Excel export shows the behavior's enum name.
 */
using UnityEngine;

public class ForceBehaviorConsequenceModel : ConsequenceModel
{
	private int							m_behaviorID;
	string[]							m_behaviorsNames = null;

	public ForceBehaviorConsequenceModel () : base (CONSEQUENCE_TYPE.FORCE_BEHAVIOR, 1)
	{
		m_behaviorID = 0;
	}

	public override string GetInfosForExportExcel ()
	{
		return "Force behavior " + GetInfo();
	}

	public override bool IsFriendConsequence ()
	{
		return true;
	}

	string GetInfo()
	{
		// The enum names are fetched on the first export and cached for later ones.
		if (m_behaviorsNames == null)
		{
			m_behaviorsNames = System.Enum.GetNames(typeof(BehaviorModel.BEHAVIORS));
		}

		// Indexes the names array by position; an id outside it, such as -1, exports an empty
		// name.
		if (m_behaviorID >= 0 && m_behaviorID < m_behaviorsNames.Length)
			return m_behaviorsNames[m_behaviorID];

		return "";
	}

	// Called to initialize the model with its params
	protected override bool SpecificInitParams (string[] _strParamsList)
	{
		m_behaviorID = int.Parse(_strParamsList[0]);

		return true;
	}
	
	protected override bool SpecificApplyConsequence (Character perfectman, float percent = 1.0f)
	{
		perfectman.aiController.StartBehavior((BehaviorModel.BEHAVIORS)m_behaviorID);
		return true;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceForceBehavior(m_consequenceCategory, fromId, consequenceId, (int)progress));
	}
	
	public override string GetStringParams ()
	{
		string strparams = m_behaviorID.ToString();
		return strparams;
	}
}
