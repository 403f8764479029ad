/*
 * Changes the dirt level of an element found by item id, scaled by the application percentage, and
 * logs the element's id and its resulting dirt to the web service.
 */
using UnityEngine;

public class ItemDirtConsequenceModel : ConsequenceModel
{
	private int dirtEvolution;
	private uint _itemID;
	
	private ElementModel elemModel;
	private uint instanceID;
	private int dirt;
	
	public ItemDirtConsequenceModel () : base (CONSEQUENCE_TYPE.ITEM_DIRT, 2)
	{
	}
	
	public override string GetInfosForExportExcel ()
	{
		ItemModel item = ItemModel.GetItemModel(_itemID);
		return "Set dirt " + dirtEvolution + " to " + (item != null ? item.ToString() : "?");
	}
	
	public override bool IsFriendConsequence ()
	{
		return true;
	}
	
	// Called to initialize the model with its params
	protected override bool SpecificInitParams (string[] _strParamsList)
	{
		// The first parameter is the dirt change and the second is the item id; the editor can
		// replace the id through SetSpecificExteriorParam.
		dirtEvolution = int.Parse(_strParamsList[0]);
		_itemID = uint.Parse(_strParamsList[1]);
		
		return true;
	}
	
	protected override bool SpecificApplyConsequence (Character perfectman, float percent = 1.0f)
	{
		// If no element is found nothing changes, and the log later sends the instance id and dirt
		// from the previous application, 0 at first.
		elemModel = Main.Instance.FindElemModelByItemId(_itemID);
		if(elemModel != null)
		{
			// The change is scaled and rounded, e.g. 10 at percent 0.25 gives
			// Mathf.RoundToInt(2.5) = 2, because halves round to the even number.
			elemModel.SetDirt(elemModel.GetCurrentDirt() + Mathf.RoundToInt(dirtEvolution * percent), Main.Instance.DirtTime);
			
			instanceID = elemModel.id;
			// Dirt is read back after SetDirt so the log carries the value the element actually
			// holds.
			dirt = elemModel.GetCurrentDirt();
		}
		
		return true;
	}
	
	public override void SetSpecificExteriorParam (object param)
	{
		_itemID = (uint)param;
	}
	
	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceChangeItemDirt(m_consequenceCategory, fromId, consequenceId, (int)progress, instanceID, dirt));
	}
	
	public override string GetStringParams ()
	{
		string strparams = dirtEvolution.ToString() + ";" + _itemID.ToString();
		
		return strparams;
	}
}
