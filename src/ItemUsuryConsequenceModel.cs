/*
 * Changes the usury level of an element found by item id, scaled by the application percentage,
 * and logs the element's id and its resulting usury to the web service.
 */
using UnityEngine;

public class ItemUsuryConsequenceModel : ConsequenceModel
{
	private int usuryEvolution;
	private uint _itemID;
	
	private ElementModel elemModel;
	private uint instanceID;
	private int usury;
	
	public ItemUsuryConsequenceModel () : base (CONSEQUENCE_TYPE.ITEM_USURY, 2)
	{
	}
	
	public override string GetInfosForExportExcel ()
	{
		ItemModel item = ItemModel.GetItemModel(_itemID);
		return "Set usury " + usuryEvolution + " to " + (item != null ? item.ToString() : "?");
	}
	
	public override bool IsFriendConsequence ()
	{
		return true;
	}
	
	// Called to initialize the model with its params
	protected override bool SpecificInitParams (string[] _strParamsList)
	{
		// The first parameter is the usury change and the second is the item id; the editor can
		// replace the id through SetSpecificExteriorParam.
		usuryEvolution = int.Parse(_strParamsList[0]);
		_itemID = uint.Parse(_strParamsList[1]);
		
		return true;
	}
	
	protected override bool SpecificApplyConsequence (Character perfectman, float percent = 1.0f)
	{
		// If no element is found nothing changes, and the log later sends the instance id and
		// usury from the previous application, 0 at first.
		elemModel = Main.Instance.FindElemModelByItemId(_itemID);
		if(elemModel != null)
		{
			// The change is scaled and rounded, e.g. -15 at percent 0.5 gives
			// Mathf.RoundToInt(-7.5) = -8, because halves round to the even number.
			elemModel.SetUsury(elemModel.GetCurrentUsury() + Mathf.RoundToInt(usuryEvolution * percent), Main.Instance.UsuryTime);
			
			instanceID = elemModel.id;
			// Usury is read back after SetUsury so the log carries the value the element actually
			// holds.
			usury = elemModel.GetCurrentUsury();
		}
		
		return true;
	}
	
	public override void SetSpecificExteriorParam (object param)
	{
		_itemID = (uint)param;
	}
	
	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceChangeItemUsury(m_consequenceCategory, fromId, consequenceId, (int)progress, instanceID, usury));
	}
	
	public override string GetStringParams ()
	{
		string strparams = usuryEvolution.ToString() + ";" + _itemID.ToString();
		
		return strparams;
	}
}
