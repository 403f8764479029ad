/*
 * Holds the player shown in the mobile buddies view, a reference to its popup and a bitmask of
 * visible GUI parts, and forwards friend actions and updates to the popup. Each forwarding method
 * does nothing when no popup is set, so calls made before one is attached are dropped.
 */
using UnityEngine;

internal class MobileBuddiesState : IBuddiesState
{
	[System.FlagsAttribute]
	public enum GuiElem
	{
		Caro = 1 << 0,
		PlayingFriend = 1 << 1,
		InviteFriend = 1 << 2,
		All = Caro | PlayingFriend | InviteFriend,
	}

	protected PlayerModel m_playerInfo;
	protected PopupMobileBuddiesState m_popup;
	protected GuiElem m_nGuiElemVisible = GuiElem.All;

	public PlayerModel PlayerInfo { get { return m_playerInfo; } }

	public PopupMobileBuddiesState Popup
	{
		get { return m_popup; }
		set { m_popup = value; }
	}

	public GuiElem GuiElemVisible
	{
		get { return m_nGuiElemVisible; }
		set { m_nGuiElemVisible = value; }
	}

	public void ResetGuiElemVisible()
	{
		m_nGuiElemVisible = GuiElem.All;
	}

	/// <summary>
	/// Sets or clears the given bits: starting from All (7), hiding InviteFriend (4) gives 7 &amp;
	/// ~4 = 3, which leaves Caro and PlayingFriend visible.
	/// </summary>
	public void SetGuiElemVisible(GuiElem nGuiElem, bool bVisible)
	{
		if (bVisible)
		{
			m_nGuiElemVisible |= nGuiElem;
		}
		else
		{
			m_nGuiElemVisible &= ~nGuiElem;
		}
	}

	public void HideActionsToolTip()
	{
		if (m_popup != null)
		{
			m_popup.HideActionsToolTip();
		}
	}

	/// <summary>
	/// Refreshes only when a different reference is passed, so setting the same model twice
	/// triggers a single refresh.
	/// </summary>
	public void SetPlayer(PlayerModel _playerInfo)
	{
		if (m_playerInfo != _playerInfo)
		{
			m_playerInfo = _playerInfo;
			RefreshFriend();
		}
	}

	public void RefreshFriend()
	{
		if (m_popup != null)
		{
			m_popup.RefreshFriend();
		}
	}

	public void UpdatePictureUrl(string _idAsk, string _url)
	{
		if (m_popup != null)
		{
			m_popup.UpdatePictureUrl(_idAsk, _url);
		}
	}

	public void UpdateInfoPlayer(string _idAsk, string _name)
	{
		if (m_popup != null)
		{
			m_popup.UpdateInfoPlayer(_idAsk, _name);
		}
	}

	/// <summary>
	/// Returns true when there is no popup; otherwise it returns the popup's result.
	/// </summary>
	public bool OnSelectFriend(ButtonFriendBehaviour _button)
	{
		bool bTooltipFriendBox = true;

		if (m_popup != null)
		{
			bTooltipFriendBox = m_popup.OnSelectFriend(_button);
		}

		return bTooltipFriendBox;
	}

	public void OnInviteFriend(string _friendIdPlatform)
	{
		if (m_popup != null)
		{
			m_popup.OnInviteFriend(_friendIdPlatform);
		}
	}

	public void OnVisitFriend(PlayerModel _plmFriend)
	{
		if (m_popup != null)
		{
			m_popup.OnVisitFriend(_plmFriend);
		}
	}
}
