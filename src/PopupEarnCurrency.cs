/*
 * Shows a popup for currency that was earned or received as a gift, built on PopupItemCreatedBase.
 * InitPopupEarnCurrency stores the message and the two gift flags, then hands the quantity,
 * currency type, callbacks and avatar to the base initializer. The overrides answer the base
 * class's questions from those stored fields.
 */
using UnityEngine;

public class PopupEarnCurrency : PopupItemCreatedBase {
	public const string TXTID_EARN_CURRENCY	= "txt_earn_currency";

	// Given params
	private string m_message;
	private bool m_isGift;
	private bool m_isGiveBackEnable;

	//---------------------------------------------------------------------
	public PopupEarnCurrency()
	{
	}

	//---------------------------------------------------------------------
	public void InitPopupEarnCurrency(Transform parent, int nQuantity, string message, Const.TYPE_CURRENCY nCurrType, bool isGift, bool isGiveBackEnable, AvatarDesc avatarDesc, CallBackItemUseResultMethod OnResult, CallBackItemUseMethod OnUse) {
		//	Set variables
		m_message = message;
		m_isGift = isGift;
		m_isGiveBackEnable = isGiveBackEnable;
		// Passes null as the element because this popup shows a currency amount (nQuantity of
		// nCurrType) instead of a created element.
		InitPopupItemCreatedBase("popup_earn_currency", parent, null, nQuantity, nCurrType, OnResult, OnUse, avatarDesc);
	}

	//---------------------------------------------------------------------
	protected override bool IsGift() {
		return m_isGift;
	}

	//---------------------------------------------------------------------
	protected override bool IsGiftBackEnabled() {
		return m_isGiveBackEnable;
	}

	//---------------------------------------------------------------------
	protected override bool IsButtonCancelEnabled()
	{
		// The cancel button uses the same flag as IsGift, so it appears only for gifts.
		return m_isGift;
	}

	//---------------------------------------------------------------------
	protected override void InitShare() {
	}

	//---------------------------------------------------------------------
	protected override string GetTitleTextContent()
	{
		return m_message;
	}

	//---------------------------------------------------------------------
	protected override Const.TYPE_GIFT GetGiftSender()
	{
		return Const.TYPE_GIFT.FROM_POPUP_GIFT;
	}

	//---------------------------------------------------------------------
	protected override bool OnOK(object param)
	{
		// Adds no behaviour of its own; the base handling runs unchanged.
		return base.OnOK(param);
	}
}
