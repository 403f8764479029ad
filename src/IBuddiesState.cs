/// <summary>
/// The friends list of the HUD: the footer bar (BuddiesState) or the mobile friends popup
/// (MobileBuddiesState). HUDFooter2 and the friend buttons talk to it.
/// </summary>
public interface IBuddiesState
{
	void SetPlayer(PlayerModel _player);
	void RefreshFriend();
	void HideActionsToolTip();
	void UpdatePictureUrl(string _idAsk, string _url);
	void UpdateInfoPlayer(string _idAsk, string _name);
	bool OnSelectFriend(ButtonFriendBehaviour _button);
	void OnInviteFriend(string _friendIdPlatform);
	void OnVisitFriend(PlayerModel _plmFriend);
}
