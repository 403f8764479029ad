using System.Collections.Generic;

/// <summary>
/// Order to do an activity, with an element (or the PM itself when none) and for a product;
/// run makes the PM run there, a command given by dropping the grabbed PM on the element puts it
/// there at once. The activity starts as the PLAYER_COMMAND behaviour.
/// </summary>
public class DoSomethingCommand : PlayerCommand
{
	private uint m_activityId;
	private Element m_elem;
	private uint m_productId;
	private bool m_run;
	private bool m_isOnGrab;
	private WSConst.ActivityBreakType m_breakType;
	private List<ActivityConsequenceParam> m_params;

	public DoSomethingCommand(uint _activityId, Element _elem, uint _productId, bool _run, bool _isOnGrab, WSConst.ActivityBreakType _breakType, List<ActivityConsequenceParam> _params)
		: base(PLAYER_COMMANDS.DO_SOMETHING)
	{
		m_activityId = _activityId;
		m_elem = _elem;
		m_productId = _productId;
		m_run = _run;
		m_isOnGrab = _isOnGrab;
		m_breakType = _breakType;
		m_params = _params;
	}

	public DoSomethingCommand(int _activityId, Element _elem, int _productId, bool _run, bool _isOnGrab, WSConst.ActivityBreakType _breakType, List<ActivityConsequenceParam> _params)
		: this((uint)System.Math.Max(0, _activityId), _elem, (uint)System.Math.Max(0, _productId), _run, _isOnGrab, _breakType, _params)
	{
	}

	public override bool IsAccepted(Character _perfectMan)
	{
		if (_perfectMan == null || _perfectMan.aiController == null || m_activityId == 0)
			return false;
		if (ActivityModel.GetActivityModel(m_activityId) == null)
			return false;
		// The element must still be there.
		if (m_elem != null && (m_elem.isBeingDestroyed || m_elem.itemModel == null))
			return false;
		return true;
	}

	public override bool ExecuteCommand(Character _perfectMan)
	{
		Activity activity = new Activity(m_activityId);
		if (m_elem == null || m_elem == _perfectMan)
			activity.usePM = true;
		else
			activity.elemUsed = m_elem;
		activity.productID = m_productId;
		activity.run = m_run;
		activity.teleportPM = m_isOnGrab;
		activity.breakType = m_breakType;
		if (m_params != null)
			activity.AddParamList(m_params);
		return _perfectMan.aiController.StartBehavior(BehaviorModel.BEHAVIORS.PLAYER_COMMAND, activity);
	}
}
