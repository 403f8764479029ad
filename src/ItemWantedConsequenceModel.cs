/// <summary>
/// Consequence : the PM wishes for an item (param: item id; 0 lets the PM pick one as it does on
/// its own). The wish bubble shows it until the item is bought.
/// </summary>
public class ItemWantedConsequenceModel : ConsequenceModel
{
	private uint m_itemID;

	public ItemWantedConsequenceModel()
		: base(CONSEQUENCE_TYPE.ITEM_WANTED, 1)
	{
	}

	public override string GetInfosForExportExcel()
	{
		ItemModel item = ItemModel.GetItemModel(m_itemID);
		return "wants " + (item != null ? item.ToString() : "random item");
	}

	protected override bool SpecificInitParams(string[] _strParamsList)
	{
		m_itemID = uint.Parse(_strParamsList[0]);
		return true;
	}

	public override void SetSpecificExteriorParam(object param)
	{
		if (param is uint)
			m_itemID = (uint)param;
	}

	protected override bool SpecificApplyConsequence(Character perfectman, float percent = 1f)
	{
		if (perfectman.aiController == null)
			return false;
		ItemModel item = (m_itemID != 0) ? ItemModel.GetItemModel(m_itemID) : perfectman.aiController.ComputeItemWanted();
		if (item == null)
			return false;
		perfectman.aiController.SetItemWanted(item, m_consequenceCategory == CONSEQUENCE_CATEGORY.MISSION);
		return true;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceItemWantedLog(m_consequenceCategory, fromId, consequenceId, (int)progress));
	}

	public override string GetStringParams()
	{
		return m_itemID.ToString();
	}
}
