/// <summary>
/// Consequence : change a part of the PM's appearance to an item (param: item id of a hair,
/// beard, eyes, mouth, nose, ears, face or skin item). The change is made on the PM's try-on copy,
/// reported like a bought appearance change, then kept.
/// </summary>
public class AppearanceConsequenceModel : ConsequenceModel
{
	private uint m_itemID;

	public AppearanceConsequenceModel()
		: base(CONSEQUENCE_TYPE.APPEARANCE, 1)
	{
	}

	public override string GetInfosForExportExcel()
	{
		ItemModel item = ItemModel.GetItemModel(m_itemID);
		return "appearance " + (item != null ? item.ToString() : m_itemID.ToString());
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
		ItemModel item = ItemModel.GetItemModel(m_itemID);
		if (item == null)
			return false;

		perfectman.InitTempPlayer(true);
		switch (item.GetItemType())
		{
		case ItemModel.ItemType.HAIR_TYPE:
			perfectman.SetHair(item, true);
			break;
		case ItemModel.ItemType.BEARD_TYPE:
			perfectman.SetBeard(item, true);
			break;
		case ItemModel.ItemType.EYES_TYPE:
			perfectman.SetEyesTexture(item, perfectman.PlayerInfo.currentEyesColors, true);
			break;
		case ItemModel.ItemType.MOUTH_TYPE:
			perfectman.SetMouthTexture(item, true);
			break;
		case ItemModel.ItemType.MORPH_FACE_TYPE:
		case ItemModel.ItemType.MORPH_NOSE_TYPE:
		case ItemModel.ItemType.MORPH_EARS_TYPE:
			perfectman.SetVisage(item, true);
			break;
		case ItemModel.ItemType.TATOO:
			perfectman.SetSkinHeadTexture(item, true);
			break;
		default:
			Log.Error("AppearanceConsequenceModel : item " + m_itemID + " is not a part of the appearance");
			return false;
		}
		// Reports the difference with the saved appearance, then keeps it.
		perfectman.SendAppearanceToWS();
		perfectman.SaveTempPlayer();
		return true;
	}

	public override string GetStringParams()
	{
		return m_itemID.ToString();
	}
}
