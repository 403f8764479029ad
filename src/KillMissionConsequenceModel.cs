/// <summary>
/// Consequence : remove a mission of the player, waiting or running (param: mission id).
/// </summary>
public class KillMissionConsequenceModel : MissionConsequenceModel
{
	public KillMissionConsequenceModel()
		: base(CONSEQUENCE_TYPE.KILL_MISSION, 1)
	{
	}

	public override string GetInfosForExportExcel()
	{
		return "kill mission " + getMissionid();
	}

	protected override bool SpecificInitParams(string[] _strParamsList)
	{
		// Only the first parameter is read; a non-number leaves missionId at 0 and the init fails.
		return int.TryParse(_strParamsList[0], out missionId);
	}

	public override bool CheckValidity(ref string _sInvalidDataStr)
	{
		// Zero or negative ids fail before the lookup, so the uint cast never sees a negative
		// value.
		if (missionId <= 0 || MissionModel.GetMissionById((uint)missionId) == null)
		{
			_sInvalidDataStr += "Consequence supprimer mission invalide, mission inexistante, ID " + missionId + "\n";
			return false;
		}
		return true;
	}

	protected override bool SpecificApplyConsequence(Character perfectman, float percent = 1f)
	{
		// With no MissionsManager, nothing is removed and false is returned.
		if (MissionsManager.Instance == null)
			return false;
		// The removal is reported by this consequence's own log.
		MissionsManager.Instance.RemoveMission(missionId, false, false);
		return true;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		// ConsequenceKillMission takes missionId before fromId, unlike the other consequence logs.
		ActionLoggerManager.instance.AddAction(new ConsequenceKillMission(m_consequenceCategory, missionId, fromId, consequenceId, (int)progress));
	}

	public override string GetStringParams()
	{
		return missionId.ToString();
	}
}
