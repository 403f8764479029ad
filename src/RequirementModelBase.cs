using System;
using UnityEngine;

/// <summary>
/// Base of the requirements of activities, consequences, missions, scenarios and stand anims
/// (subclasses in RequirementModel.cs). A requirement is read from a node
/// <c>&lt;requirement type="N" params="a;b" [isRemoveMissionIfFail="1"]/&gt;</c>: the type picks the
/// subclass, the ';'-separated params are checked against the subclass' count and parsed by
/// SpecificInitParams. CheckRequirement asks SpecificCheckRequirement, with the current activity
/// (set by the caller) available in <see cref="activity"/>.
/// </summary>
public abstract class RequirementModel
{
	/// <summary>
	/// The XML "type" attribute holds this number: values start at 1 and are only ever appended.
	/// </summary>
	public enum REQUIREMENT_TYPE
	{
		FIND_ELEMENT_TO_USE = 1,
		DRESS,
		AI_ENABLE,
		ITEM_USED,
		LVL_MIN_ITEM,
		LVL_MAX_ITEM,
		WARDROBE_NOT_FULL,
		APPLICABLE_X_TIMES_ONLY,
		ROOMS_FINISHED,
		SHAPE,
		FB_CONNECT,
		PM_STATE,
		DATE,
		MISSION_STATE,
		XP
	}

	public static readonly char[] PARAMS_SEPARATOR = { ';' };

	private REQUIREMENT_TYPE m_requirementType;
	public REQUIREMENT_TYPE requirementType { get { return m_requirementType; } }

	private int m_paramsCount;
	public int paramsCount { get { return m_paramsCount; } }

	/// <summary>Activity being checked; set by the caller before CheckRequirement.</summary>
	public Activity activity;

	/// <summary>A mission whose requirement fails with this flag is dropped instead of waiting.</summary>
	public bool isRemoveMissionIfFail;

	private bool m_isParamsInit;

	protected RequirementModel(REQUIREMENT_TYPE _type, int _paramsCount)
	{
		m_requirementType = _type;
		m_paramsCount = _paramsCount;
		m_isParamsInit = false;
	}

	/// <summary>Creates the subclass of a type, or null for a number no class handles.</summary>
	public static RequirementModel CreateRequirementModel(REQUIREMENT_TYPE _type)
	{
		switch (_type)
		{
		case REQUIREMENT_TYPE.FIND_ELEMENT_TO_USE: return new ElementToUseRequirementModel();
		case REQUIREMENT_TYPE.DRESS: return new DressRequirementModel();
		case REQUIREMENT_TYPE.AI_ENABLE: return new AIEnableRequirementModel();
		case REQUIREMENT_TYPE.ITEM_USED: return new ItemUsedRequirementModel();
		case REQUIREMENT_TYPE.LVL_MIN_ITEM: return new LevelMinItemRequirementModel();
		case REQUIREMENT_TYPE.LVL_MAX_ITEM: return new LevelMaxItemRequirementModel();
		case REQUIREMENT_TYPE.WARDROBE_NOT_FULL: return new WardrobeNotFullRequirementModel();
		case REQUIREMENT_TYPE.APPLICABLE_X_TIMES_ONLY: return new ApplicableXTimesOnlyRequirementModel();
		case REQUIREMENT_TYPE.ROOMS_FINISHED: return new RoomsFinishedRequirementModel();
		case REQUIREMENT_TYPE.SHAPE: return new ShapeRequirementModel();
		case REQUIREMENT_TYPE.FB_CONNECT: return new FBConnectRequirementModel();
		case REQUIREMENT_TYPE.PM_STATE: return new PMStateRequirementModel();
		case REQUIREMENT_TYPE.DATE: return new DateRequirementModel();
		case REQUIREMENT_TYPE.MISSION_STATE: return new MissionStateRequirementModel();
		case REQUIREMENT_TYPE.XP: return new XPRequirementModel();
		}
		return null;
	}

	/// <summary>
	/// Reads a "requirement" node; returns null (and asserts) for another tag or an unknown type.
	/// </summary>
	public static RequirementModel ParseRequirementModel(XMLNode _requirementNode)
	{
		if (_requirementNode == null || _requirementNode.tag != "requirement")
		{
			DebugUtils.Assert("No requirement found in node");
			return null;
		}
		int type;
		string strType;
		if (!_requirementNode.attributes.TryGetValue("type", out strType) || !int.TryParse(strType, out type)
		    || !Enum.IsDefined(typeof(REQUIREMENT_TYPE), type))
		{
			DebugUtils.Assert("Requirement type unknown :" + strType);
			return null;
		}
		RequirementModel requirement = CreateRequirementModel((REQUIREMENT_TYPE)type);
		if (requirement == null)
		{
			DebugUtils.Assert("Missing class for RequirementModel type : " + ((REQUIREMENT_TYPE)type).ToString() + "(" + type + ")");
			return null;
		}

		string strRemove;
		if (_requirementNode.attributes.TryGetValue("isRemoveMissionIfFail", out strRemove))
		{
			int remove;
			requirement.isRemoveMissionIfFail = int.TryParse(strRemove, out remove) ? remove > 0 : strRemove == "true";
		}

		string strParams;
		if (_requirementNode.attributes.TryGetValue("params", out strParams))
			requirement.InitParams(strParams.Split(PARAMS_SEPARATOR, StringSplitOptions.RemoveEmptyEntries));
		else
			requirement.InitParams(null);
		return requirement;
	}

	/// <summary>Checks the count, then lets the subclass parse the values.</summary>
	public void InitParams(string[] _strParamsList)
	{
		m_isParamsInit = false;
		if (!CheckParams(_strParamsList))
			return;
		try
		{
			m_isParamsInit = SpecificInitParams(_strParamsList);
		}
		catch (FormatException e)
		{
			Log.Error("Bad parameter in requirement '" + requirementType + "' (" + (int)requirementType + ") : " + e.Message);
		}
	}

	/// <summary>The count must match exactly; a null list only when no parameter is expected.</summary>
	protected virtual bool CheckParams(string[] _strParamsList)
	{
		bool ok;
		if (_strParamsList == null)
			ok = (paramsCount == 0);
		else
			ok = (_strParamsList.Length == paramsCount);
		if (!ok)
			Log.Error("Missing parameter in requirement '" + requirementType + "' (" + (int)requirementType + ") : " + (_strParamsList == null ? 0 : _strParamsList.Length) + " instead of " + paramsCount);
		return ok;
	}

	protected virtual bool SpecificInitParams(string[] _strParamsList)
	{
		return true;
	}

	/// <summary>A requirement whose parameters could not be read never passes.</summary>
	public bool CheckRequirement(PlayerModel _player, bool _verbose = false)
	{
		if (!m_isParamsInit)
		{
			if (_verbose)
				Debug.Log("CheckRequirement : parameters of requirement " + requirementType + " not initialised");
			return false;
		}
		return SpecificCheckRequirement(_player, _verbose);
	}

	protected abstract bool SpecificCheckRequirement(PlayerModel player, bool verbose);

	/// <summary>Clears what a requirement counts while an activity runs.</summary>
	public virtual void ResetRuntime()
	{
	}

	/// <summary>Editor hook of the design tools; nothing to edit at run time.</summary>
	public virtual void EditRequirement()
	{
	}

	public virtual string GetStringParams()
	{
		return string.Empty;
	}

	public override string ToString()
	{
		return requirementType.ToString() + "(" + GetStringParams() + ")";
	}
}
