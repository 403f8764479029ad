using System;
using UnityEngine;

/// <summary>
/// Definition of a tutorial/mission trigger: what it marks (a GUI button by menu and name, every
/// item of a type, or the PM), how the arrow shows and what a press does. Read from a node
/// <c>&lt;trigger type="0|1|2" menu="POPUP_WARDROBE" name="btn_x" itemType="57" context="Shop|Wardrobe"
/// showArrow="true" arrowAngle="0" arrowScale="1" arrowOffset="0" blink="false"
/// removeOnPressed="true" onPressed="Execute" friend="false"/&gt;</c>; missing attributes keep the
/// defaults below. Run through Trigger and TriggerManager.
/// </summary>
public class TriggerModel
{
	public enum TRIGGER_TYPE
	{
		Button,
		ItemType,
		PerfectMan
	}

	/// <summary>What the pressed object does when its trigger fires.</summary>
	public enum ON_PRESSED
	{
		NoTrigger,
		Execute,
		DoNothing
	}

	/// <summary>Called on press; returning true removes the trigger.</summary>
	public delegate bool OnPressedDelegate(TriggerModel _triggerModel);

	public TRIGGER_TYPE triggerType = TRIGGER_TYPE.Button;

	// Button triggers.
	public GUIManager.GUI_ELEM_TYPE buttonMenu = GUIManager.GUI_ELEM_TYPE.NONE;
	public string buttonName = string.Empty;

	// Item type triggers; itemContext limits the item previews that are marked.
	public int itemType = -1;
	public TriggerManager.ItemContextFlag itemContext = TriggerManager.ItemContextFlag.All;

	// Arrow.
	public bool showArrow = true;
	public float arrowAngle = 0f;
	public float arrowScale = 1f;
	public float arrowOffset = 0f;
	public bool blink = false;

	// Press.
	public bool removeOnPressed = true;
	public ON_PRESSED onPressedAction = ON_PRESSED.Execute;
	public OnPressedDelegate OnPressedCallBack = null;
	// Free for the owner (mission id, objective index).
	public ulong associatedID = 0;
	// Shown while visiting a friend instead of at home.
	public bool isFriendTrigger = false;

	public TriggerModel()
	{
	}

	/// <summary>Reads a "trigger" node; null for another node or an unknown type/menu.</summary>
	public static TriggerModel ParseTriggerModel(XMLNode _node)
	{
		if (_node == null || _node.tag != "trigger")
			return null;

		TriggerModel model = new TriggerModel();
		try
		{
			string strType = Utils.GetXMLNodeAttribute(_node, "type", "0");
			int intType;
			if (int.TryParse(strType, out intType))
				model.triggerType = (TRIGGER_TYPE)intType;
			else
				model.triggerType = (TRIGGER_TYPE)Enum.Parse(typeof(TRIGGER_TYPE), strType, true);
			if (!Enum.IsDefined(typeof(TRIGGER_TYPE), model.triggerType))
				return null;

			string strMenu = Utils.GetXMLNodeAttribute(_node, "menu", string.Empty);
			if (strMenu != string.Empty)
			{
				int intMenu;
				if (int.TryParse(strMenu, out intMenu))
					model.buttonMenu = (GUIManager.GUI_ELEM_TYPE)intMenu;
				else
					model.buttonMenu = (GUIManager.GUI_ELEM_TYPE)Enum.Parse(typeof(GUIManager.GUI_ELEM_TYPE), strMenu, true);
			}
			model.buttonName = Utils.GetXMLNodeAttribute(_node, "name", string.Empty);
			model.itemType = Utils.GetXMLNodeAttributeInteger(_node, "itemType", -1);

			string strContext = Utils.GetXMLNodeAttribute(_node, "context", string.Empty);
			if (strContext != string.Empty)
			{
				TriggerManager.ItemContextFlag context = 0;
				foreach (string part in strContext.Split('|', ',', ';'))
				{
					if (part.Trim() != string.Empty)
						context |= (TriggerManager.ItemContextFlag)Enum.Parse(typeof(TriggerManager.ItemContextFlag), part.Trim(), true);
				}
				model.itemContext = context;
			}

			model.showArrow = ReadBool(_node, "showArrow", model.showArrow);
			model.arrowAngle = Utils.GetXMLNodeAttributeFloat(_node, "arrowAngle", model.arrowAngle);
			model.arrowScale = Utils.GetXMLNodeAttributeFloat(_node, "arrowScale", model.arrowScale);
			model.arrowOffset = Utils.GetXMLNodeAttributeFloat(_node, "arrowOffset", model.arrowOffset);
			model.blink = ReadBool(_node, "blink", model.blink);
			model.removeOnPressed = ReadBool(_node, "removeOnPressed", model.removeOnPressed);
			model.isFriendTrigger = ReadBool(_node, "friend", model.isFriendTrigger);

			string strPressed = Utils.GetXMLNodeAttribute(_node, "onPressed", string.Empty);
			if (strPressed != string.Empty)
			{
				int intPressed;
				if (int.TryParse(strPressed, out intPressed))
					model.onPressedAction = (ON_PRESSED)intPressed;
				else
					model.onPressedAction = (ON_PRESSED)Enum.Parse(typeof(ON_PRESSED), strPressed, true);
			}
		}
		catch (Exception e)
		{
			Log.Error("Trigger node not readable : " + e.Message);
			return null;
		}
		return model;
	}

	/// <summary>Booleans are written "true"/"false" or as numbers (0 is false).</summary>
	private static bool ReadBool(XMLNode _node, string _name, bool _default)
	{
		string str = Utils.GetXMLNodeAttribute(_node, _name, string.Empty);
		if (str == string.Empty)
			return _default;
		int intValue;
		if (int.TryParse(str, out intValue))
			return intValue != 0;
		return bool.Parse(str);
	}

	public override string ToString()
	{
		switch (triggerType)
		{
		case TRIGGER_TYPE.Button:
			return "Trigger button " + buttonMenu + "/" + buttonName;
		case TRIGGER_TYPE.ItemType:
			return "Trigger item type " + itemType;
		}
		return "Trigger " + triggerType;
	}
}
