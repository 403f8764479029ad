/*
 * Builds the popup that invites friends. InitPopupAddFriend places it under the given parent and
 * starts loading its view, embedded first and then remote. Once the view is there, InitPopup binds
 * the invite and close buttons by name. Invite closes the popup before starting the friend
 * invitation, and close only closes it.
 */
using UnityEngine;

/// <summary>
/// Popup inviting the player to add friends: the invite button opens the Facebook friend selector
/// and invites the friends chosen there (FacebookUtilSDK.InviteAllFriends).
/// </summary>
public class PopupAddFriend : PopupBase
{
	private const string BTN_INVITE = "btn_invite";
	private const string BTN_CLOSE = "btn_close";

	public PopupAddFriend() : base(GUIManager.GUI_ELEM_TYPE.POPUP_ADD_FRIEND)
	{
	}

	public void InitPopupAddFriend(Transform parent)
	{
		_typePopup = PopupConstants.POPUP_ADD_FRIEND;
		transform.parent = parent;
		transform.localPosition = PopupConstants.POPUP_POSITION;
		gameObject.name = _typePopup;

		LoadPopupAsset("popup_event/", PopupConstants.POPUP_ADD_FRIEND_ASSET, LoadMode.EmbeddedThenRemote);
	}

	protected override void InitPopup()
	{
		Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);
		// Inactive buttons are found too; a button with any other name gets no callback here.
		GUIButton[] buttons = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
		foreach (GUIButton button in buttons)
		{
			switch (button.buttonName)
			{
			case BTN_INVITE:
				button.SetCallBack(guiType, OnBtnInvite);
				break;
			case BTN_CLOSE:
				button.SetCallBack(guiType, OnBtnClose);
				break;
			}
		}
	}

	private bool OnBtnInvite(object param)
	{
		ClosePopup();
		FacebookUtilSDK.InviteAllFriends();
		return true;
	}

	private bool OnBtnClose(object param)
	{
		ClosePopup();
		return true;
	}
}
