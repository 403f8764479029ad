/*
 * Spawns waste items of one item type around the character when applied, scaling the count by the
 * percent or period count it receives, and logs the spawned elements. Its four params are count,
 * item type, frequency and maximum distance.
 */
using UnityEngine;
using System.Collections.Generic;

public class WasteConsequenceModel : ConsequenceModel 
{
	private uint itemCount;
	private int itemType;
	private uint distanceMax;

	private int typeIndex;
	private string[] strWasteDescriptionTab;
	private List<int> wasteTypeIdList;
	private List<ElementModel> listElems;

	public WasteConsequenceModel() : base(ConsequenceModel.CONSEQUENCE_TYPE.WASTE, 4)
	{
	}
	
	public override string GetInfosForExportExcel()
	{
		return " generate " + itemCount + " wastes";
	}

	protected override bool SpecificInitParams(string[] _strParamsList)
	{
		this.itemCount = uint.Parse(_strParamsList[0]);
		this.itemType = int.Parse(_strParamsList[1]);
		// Frequency is parsed and written with the invariant culture so that "0.5" round-trips on
		// any locale; InitParams then resets it to 0 for non-activity categories.
		this.m_frequency = float.Parse(_strParamsList[2], System.Globalization.CultureInfo.InvariantCulture);
		this.distanceMax = uint.Parse(_strParamsList[3]);

		return true;
	}
	
	protected override bool SpecificApplyConsequence(Character perfectman, float percent)
	{
		// percent scales the count: a result call with 1.0 spawns itemCount, and a loop call with
		// 2 periods of a 5-item consequence spawns 10.
		uint count = (uint)Mathf.RoundToInt(percent * (float) this.itemCount);
		listElems = Main.Instance.SpawnItemsType((ItemModel.ItemType) this.itemType, count, perfectman.position, distanceMax, true);
		
		return true;
	}
	
	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		// Logs the elements from the last spawn, with progress truncated to an int.
		ActionLoggerManager.instance.AddAction(new ConsequenceCreateWaste(m_consequenceCategory, fromId, consequenceId, (int) progress, listElems));
	}
	
	public override string GetStringParams()
	{
		string strParams = this.itemCount.ToString() + ";" + this.itemType.ToString() +  ";" +
						   this.m_frequency.ToString(System.Globalization.CultureInfo.InvariantCulture) +  ";" + this.distanceMax.ToString();
		return strParams;
	}

}
