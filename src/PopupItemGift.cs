using UnityEngine;
using MelviFen.Unity;

/// <summary>
/// Item popup for a gift received (from the mail box): shows the item and the sender's avatar,
/// offers the uses of the item and, when allowed, a gift back to the sender. The choice goes to
/// the callbacks given by the opener.
/// </summary>
public class PopupItemGift : PopupItemCreatedBase
{
	private const string TXTID_ITEM_GIFT = "txt_item_gift";

	private bool m_isGiveBackEnable;

	public PopupItemGift()
	{
	}

	public void InitPopupItemGift(Transform parent, ElementModel elementModel, bool isGiveBackEnable, AvatarDesc avatarDesc, CallBackItemUseResultMethod onResult, CallBackItemUseMethod onUse)
	{
		m_isGiveBackEnable = isGiveBackEnable;
		InitPopupItemCreatedBase("popup_item_gift", parent, elementModel, 0, Const.TYPE_CURRENCY.COINS, onResult, onUse, avatarDesc);
	}

	protected override bool IsGift()
	{
		return true;
	}

	protected override bool IsGiftBackEnabled()
	{
		return m_isGiveBackEnable;
	}

	protected override bool IsButtonCancelEnabled()
	{
		// A gift can be refused, like the earned-currency gift.
		return true;
	}

	protected override string GetTitleTextContent()
	{
		return UTextManager.GetText(TXTID_ITEM_GIFT);
	}

	protected override Const.TYPE_GIFT GetGiftSender()
	{
		return Const.TYPE_GIFT.FROM_POPUP_GIFT;
	}
}
