/*
 * Shows a popup for a newly created element, or for an item moved out of the screen. It uses
 * PopupItemCreatedBase with gift, give-back and cancel all turned off. Only the title text changes
 * between the two cases.
 */
using UnityEngine;

using MelviFen.Unity;


public class PopupItemCreated : PopupItemCreatedBase
{
	private const string TXTID_ITEM_CREATED		= "txt_mc_txt_event_talk2";
	private const string TXTID_ITEM_OUT			= "txt_txt_note_popup";

	private bool _isItemMovedOutOfScreen;


	//---------------------------------------------------------------------
	public PopupItemCreated()
	{
	}

	//---------------------------------------------------------------------
	public void InitPopupItemCreated( Transform parent, ElementModel elemCreated, bool isItemMovedOutOfScreen = false )
	{
		// Chooses which localized title GetTitleTextContent returns.
		_isItemMovedOutOfScreen = isItemMovedOutOfScreen;

		//	Init superclasses
		InitPopupItemCreatedBase( "popup_item_created", parent, elemCreated, 0, Const.TYPE_CURRENCY.COINS, null, null, null );
	}

	//---------------------------------------------------------------------
	protected override bool IsGift() {
		return false;
	}

	//---------------------------------------------------------------------
	protected override bool IsGiftBackEnabled() {
		return false;
	}

	//---------------------------------------------------------------------
	protected override bool IsButtonCancelEnabled() {
		return false;
	}

	//---------------------------------------------------------------------
	protected override string GetTitleTextContent()
	{
		// The out-of-screen note replaces the usual created-item text when the flag was given at
		// init.
		if ( _isItemMovedOutOfScreen ) {
			return UTextManager.GetText (TXTID_ITEM_OUT);
		} else {
			return UTextManager.GetText (TXTID_ITEM_CREATED);
		}
	}

	//---------------------------------------------------------------------
	protected override Const.TYPE_GIFT GetGiftSender()
	{
		return Const.TYPE_GIFT.FROM_POPUP_GIFT;
	}
}
