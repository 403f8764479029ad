using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the tutorial and mission triggers: keeps the registered Trigger objects by id, marks the
/// objects they point at with a TriggerBehaviour (GUI buttons as they are created, scene elements,
/// item previews in shops and containers, the PM) and turns a press on a marked object into the
/// trigger's action. Home triggers sleep while visiting a friend and friend triggers the other
/// way round.
/// </summary>
public class TriggerManager
{
	/// <summary>Where an item preview is shown (item type triggers can be limited to some).</summary>
	[Flags]
	public enum ItemContextFlag
	{
		Shop = 1 << 0,
		Craft = 1 << 1,
		Cave = 1 << 2,
		Fridge = 1 << 3,
		Wardrobe = 1 << 4,
		All = Shop | Craft | Cave | Fridge | Wardrobe
	}

	private static TriggerManager s_instance = null;
	public static TriggerManager instance
	{
		get { return s_instance; }
	}

	public static void InitTriggerManager()
	{
		if (s_instance == null)
			s_instance = new TriggerManager();
	}

	// Registered triggers in the order they were added.
	private List<Trigger> m_triggerList = new List<Trigger>();
	private Dictionary<int, Trigger> m_triggerById = new Dictionary<int, Trigger>();

	private TriggerManager()
	{
	}

	#region registration
	/// <summary>Registers a trigger and marks the objects that already exist; returns its id.</summary>
	public int AddTrigger(TriggerModel _model)
	{
		if (_model == null)
			return -1;

		Trigger trigger = new Trigger(_model);
		m_triggerList.Add(trigger);
		m_triggerById[trigger.triggerID] = trigger;

		switch (_model.triggerType)
		{
		case TriggerModel.TRIGGER_TYPE.Button:
			if (GUIManager.Instance != null)
			{
				List<GUIButton> buttons = GUIManager.Instance.GetButton(_model.buttonMenu, _model.buttonName);
				if (buttons != null)
				{
					foreach (GUIButton button in new List<GUIButton>(buttons))
					{
						if (button != null)
							AttachTrigger(trigger, button.gameObject);
					}
				}
			}
			break;
		case TriggerModel.TRIGGER_TYPE.ItemType:
			if (Main.Instance != null && Main.Instance.grid != null)
			{
				foreach (Element elem in new List<Element>(Main.Instance.grid.elementList))
				{
					if (IsElementOfTrigger(_model, elem))
						AttachTrigger(trigger, elem.gameObject);
				}
			}
			break;
		case TriggerModel.TRIGGER_TYPE.PerfectMan:
			if (Main.Instance != null && Main.Instance.myPerfectMan != null)
				AttachTrigger(trigger, Main.Instance.myPerfectMan.gameObject);
			break;
		}
		return trigger.triggerID;
	}

	/// <summary>Forgets a trigger and removes its marks; unknown ids are ignored.</summary>
	public void RemoveTrigger(int _triggerID)
	{
		Trigger trigger;
		if (!m_triggerById.TryGetValue(_triggerID, out trigger))
			return;
		// Taken out first: Trigger.Remove calls back here.
		m_triggerById.Remove(_triggerID);
		m_triggerList.Remove(trigger);
		trigger.Remove();
	}

	public Trigger GetTrigger(int _triggerID)
	{
		Trigger trigger;
		if (m_triggerById.TryGetValue(_triggerID, out trigger))
			return trigger;
		return null;
	}

	public void EnableTrigger(int _triggerID, bool _enable)
	{
		Trigger trigger = GetTrigger(_triggerID);
		if (trigger != null)
			trigger.EnableTrigger(_enable);
	}
	#endregion

	#region marks
	private void AttachTrigger(Trigger _trigger, GameObject _target)
	{
		if (_trigger == null || _target == null || _trigger.isRemoved)
			return;
		// One mark per trigger and object.
		foreach (TriggerBehaviour existing in _target.GetComponents<TriggerBehaviour>())
		{
			if (existing.triggerID == _trigger.triggerID)
				return;
		}
		TriggerBehaviour behaviour = _target.AddComponent<TriggerBehaviour>();
		_trigger.AddTriggerBehaviour(behaviour);
	}

	private static bool IsElementOfTrigger(TriggerModel _model, Element _elem)
	{
		if (_elem == null || _elem.itemModel == null || _model.itemType < 0)
			return false;
		if (_elem.isPreview)
			return false;
		return _elem.itemModel.itemTypeId == (uint)_model.itemType;
	}

	/// <summary>Removes every trigger mark of an object (a reused button or preview).</summary>
	public void DestroyTriggers(GameObject _target)
	{
		if (_target == null)
			return;
		foreach (TriggerBehaviour behaviour in _target.GetComponents<TriggerBehaviour>())
		{
			Trigger trigger = GetTrigger(behaviour.triggerID);
			if (trigger != null)
				trigger.RemoveTriggerBehaviour(behaviour);
			else
				UnityEngine.Object.Destroy(behaviour);
		}
	}

	/// <summary>
	/// Only one arrow is shown on an object: the first enabled mark whose trigger is enabled; the
	/// others are hidden until it goes away.
	/// </summary>
	public void CheckTriggersOnGameObject(GameObject _target)
	{
		if (_target == null)
			return;
		bool shown = false;
		foreach (TriggerBehaviour behaviour in _target.GetComponents<TriggerBehaviour>())
		{
			Trigger trigger = GetTrigger(behaviour.triggerID);
			bool active = !shown && behaviour.isEnabled && trigger != null && trigger.isEnabled;
			if (active)
				shown = true;
			behaviour.SetVisible(active);
		}
	}

	public void OnTriggerBehaviourDestroy(TriggerBehaviour _behaviour)
	{
		if (_behaviour == null)
			return;
		Trigger trigger = GetTrigger(_behaviour.triggerID);
		if (trigger != null)
			trigger.RemoveTriggerBehaviour(_behaviour);
		if (_behaviour.gameObject != null)
			CheckTriggersOnGameObject(_behaviour.gameObject);
	}
	#endregion

	#region objects appearing
	public void OnButtonCreate(GUIButton _button)
	{
		if (_button == null)
			return;
		foreach (Trigger trigger in new List<Trigger>(m_triggerList))
		{
			TriggerModel model = trigger.model;
			if (model != null && model.triggerType == TriggerModel.TRIGGER_TYPE.Button
			    && model.buttonMenu == _button.menu && model.buttonName == _button.buttonName)
				AttachTrigger(trigger, _button.gameObject);
		}
	}

	public void OnElemCreated(Element _elem)
	{
		if (_elem == null)
			return;
		foreach (Trigger trigger in new List<Trigger>(m_triggerList))
		{
			TriggerModel model = trigger.model;
			if (model == null)
				continue;
			if ((model.triggerType == TriggerModel.TRIGGER_TYPE.ItemType && IsElementOfTrigger(model, _elem))
			    || (model.triggerType == TriggerModel.TRIGGER_TYPE.PerfectMan && _elem is Character && Main.Instance != null && _elem == Main.Instance.myPerfectMan))
				AttachTrigger(trigger, _elem.gameObject);
		}
	}

	public void OnElemDestroy(Element _elem)
	{
		if (_elem != null)
			DestroyTriggers(_elem.gameObject);
	}

	/// <summary>A selected element hides its arrow; it shows again when deselected.</summary>
	public void OnElemSelected(Element _elem)
	{
		if (_elem == null)
			return;
		foreach (TriggerBehaviour behaviour in _elem.gameObject.GetComponents<TriggerBehaviour>())
			behaviour.EnableTrigger(!_elem.isUsed, false);
		CheckTriggersOnGameObject(_elem.gameObject);
	}

	/// <summary>Marks an item preview (shop button, container slot) for item type triggers.</summary>
	public void OnItemPreviewCreated(ItemModel _item, GameObject _target, ItemContextFlag _context)
	{
		if (_item == null || _target == null)
			return;
		foreach (Trigger trigger in new List<Trigger>(m_triggerList))
		{
			TriggerModel model = trigger.model;
			if (model != null && model.triggerType == TriggerModel.TRIGGER_TYPE.ItemType
			    && model.itemType >= 0 && _item.itemTypeId == (uint)model.itemType
			    && (model.itemContext & _context) != 0)
				AttachTrigger(trigger, _target);
		}
	}
	#endregion

	#region press
	/// <summary>
	/// Fires the triggers marking a pressed object. FAILED tells the caller not to run its own
	/// action (a trigger asked to do nothing), EXECUTE that a trigger fired and the action runs,
	/// NO_TRIGGER that nothing marks the object.
	/// </summary>
	public TriggerManagerConst.CallBackReturn OnPressed(GameObject _pressed)
	{
		TriggerManagerConst.CallBackReturn result = TriggerManagerConst.CallBackReturn.NO_TRIGGER;
		if (_pressed == null)
			return result;
		foreach (TriggerBehaviour behaviour in _pressed.GetComponents<TriggerBehaviour>())
		{
			Trigger trigger = GetTrigger(behaviour.triggerID);
			if (trigger == null || !behaviour.isEnabled)
				continue;
			TriggerModel.ON_PRESSED action = trigger.OnPressed(behaviour);
			if (action == TriggerModel.ON_PRESSED.DoNothing)
				result = TriggerManagerConst.CallBackReturn.FAILED;
			else if (action == TriggerModel.ON_PRESSED.Execute && result != TriggerManagerConst.CallBackReturn.FAILED)
				result = TriggerManagerConst.CallBackReturn.EXECUTE;
		}
		return result;
	}

	/// <summary>A click made by the game itself on a button counts as a press for its triggers.</summary>
	public void SimulateClick(string _buttonName, GUIManager.GUI_ELEM_TYPE _menu)
	{
		if (string.IsNullOrEmpty(_buttonName) || GUIManager.Instance == null)
			return;
		List<GUIButton> buttons = GUIManager.Instance.GetButton(_menu, _buttonName);
		if (buttons == null)
			return;
		foreach (GUIButton button in new List<GUIButton>(buttons))
		{
			if (button != null)
				OnPressed(button.gameObject);
		}
	}
	#endregion

	#region sleep
	public void SleepAllTriggers()
	{
		foreach (Trigger trigger in new List<Trigger>(m_triggerList))
			trigger.SleepTrigger();
	}

	/// <summary>Wakes the triggers of the player's own home.</summary>
	public void AwakeMPMTriggers()
	{
		foreach (Trigger trigger in new List<Trigger>(m_triggerList))
		{
			if (!trigger.isFriendTrigger)
				trigger.AwakeTrigger();
		}
	}

	/// <summary>Wakes the triggers meant for a friend's home.</summary>
	public void AwakeFriendTriggers()
	{
		foreach (Trigger trigger in new List<Trigger>(m_triggerList))
		{
			if (trigger.isFriendTrigger)
				trigger.AwakeTrigger();
		}
	}
	#endregion
}
