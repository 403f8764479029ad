/*
 * Base for consequences that carry a mission id, with a getter and setter for it.
 */
using UnityEngine;

public class MissionConsequenceModel : ConsequenceModel
{
	protected int missionId;

	public MissionConsequenceModel(ConsequenceModel.CONSEQUENCE_TYPE _type, int _paramCount) : base(_type, _paramCount)
	{

	}

	public int getMissionid ()
	{
		return missionId;
	}

	public void setMissionid (int _missionid)
	{
		missionId = _missionid;
	}

}
