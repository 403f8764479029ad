using System.Collections.Generic;
using MelviFen.Unity;
using UnityEngine;

public class BuddiesState : MonoBehaviour, IBuddiesState, IFooterState
{

	public const float BTN_FRIEND_WITH_GAME_RATIO = 1.0f;    //< for 1 friend with a game, we show 1 button.
	public const int BTN_FRIEND_MIN_COUNT = 3;    //< minimum count of buddy buttons.
	private const float BTN_FRIEND_SIZE_COLLIDER_Y = 180.0f;    //< button friend size collider y.

	private const float ARROW_COLLIDER_Z = -5f;    //< collider depth for the left right arrows.
	private const float PERFECTMAN_SNAPSHOT_SIZE = 35;    //< perfect man size
	private const string BTN_PREVIOUS_FRIEND = "btn_previous";    //< button name to go on previous friend.
	private const string BTN_GO_FIRST_FRIEND = "btn_previous_page";     //< button nsame to go on first friend.
	private const string BTN_NEXT_FRIEND = "btn_next";     //< button name to go on next friend.
	private const string BTN_GO_LAST_FIREND = "btn_next_page";     //< button name to go on last friend.
	private const string BTN_FRIEND_INVITE = "btn_buddy_amis1";    //< friend button invite.
	private const string BTN_BUDDY1 = "btn_buddy1";     //< friend button.
	private const string BTN_CARO = "btn_buddy_caro";     //< carot friend button.

	//< tag for elements.
	private const string MC_BANNER_INVITE = "mc_no_friends_banner";     //< no friends banner.
	private const string LAYER_BTN_CARO = "layer_btn_buddy_caro";    //< layer for caro button.
	private const string LAYER_BTN_BUDDY = "layer_btn_buddy";     //< layer for buddy button.
	private const string LAYER_BTN_INVITE_BUDDY = "layer_btn_buddy_ajout_amis";     //< layer for invit friend button.
	private const string BUDDY_AVATAR = "buddy_avatar";     //< tag for avatar buddy.
	private UMovieClip m_movieClip;    //< Movie clip component.

	private List<GUIButton> m_arrowsBtn;     //< list of arrow buttons
	private ButtonFriendBehaviour m_btnCaro;     //< Link button to caro.
	private List<ButtonFriendBehaviour> m_BtnFriendInGameList;     //< List of button friends.
	private List<ButtonFriendBehaviour> m_BtnFriendNoGameList;     //< List of button friends.
	private List<ButtonFriendBehaviour> m_BtnInvitList;    //< List of button for inviting friends.
	private List<ButtonFriendBehaviour> m_AllBtnList;    //< list of all ButtonFriendBehaviour.

	private UMovieClipBase m_mcBannerInvite;    //< Movie clip for banner invit.
	private List<CharacterSnapShot> m_characterSnapShotList;    //< Freind button profile image.
	private PlayerModel m_playerInfo;    //< Player infos
	private int m_BtnFriendInGameFirstIndex;    //< First index for buttons in Grid mode.
	private int m_BtnCount;    //< Count for Friends/Caro/invite
	private int m_otherFriendBtnCount;
	private bool m_isAllFriendInvited;    //< all friend has been invited
	private bool m_isFriendInit = false;    //< display the friend button list once
	private List<Vector3> m_initialBtnArrowPositionList;     //< List of initial arrow button position
	private Vector3 m_firstBtnFriendPosition;    //< Postion of the first friend button.
	private Vector3 m_lastBtnFriendPosition;    //< Position of the last friend button.
	private float m_friendButtonSpacement;    //< default buddy spacement.
	private float m_bannerInviteSpacement;    //< default banner invite spacement.
	private List<Transform> m_arrowBtnTransformList;     //< list of transform for the arrow buttons.
	private float m_currentScreenWidth;    //< current screen width.
	private int m_displayableBtnCount;    //< displayable count of button.
	private List<PlayerModel> m_InGameFriendList;     //< List of freind with a game.
	private List<PlayerModel> m_NoGameFriendList;     //< List of freind with no game.
	private UMovieClipLayer m_layerBtnCaro;     //< Layer for caro button.
	private UMovieClipLayer m_layerBtnBuddy;     //< Layer for buddy button.
	private UMovieClipLayer m_layerBtnInviteBuddy;     //< Layer for buddy invit buttons.
	/// <summary>
	/// Awake called by Unity.
	/// </summary>
	private void Awake()
	{
		m_movieClip = GetComponent<UMovieClip>();
		m_playerInfo = null;
		m_BtnFriendInGameFirstIndex = 0;
		// -1 marks "no screen width yet"; InitBtnFriends returns early until UpdateScreen has
		// stored a real width.
		m_currentScreenWidth = -1;
		m_displayableBtnCount = 0;
		m_BtnCount = 0;
		m_isAllFriendInvited = false;
		Init();
	}

	/// <summary>
	/// Show the buddys.
	/// </summary>
	/// <param name="_param">Parameters given during the state.</param>
	public void Show(object _param = null)
	{
		InitArrows();
	}

	/// <summary>
	/// Hide this movie clip.
	/// </summary>
	public void Hide()
	{
		DestroyArrow();
		HideActionsToolTip();
	}

	/// <summary>
	/// Freeze this movie clip.
	/// </summary>
	public void Freeze()
	{}

	/// <summary>
	/// Unfrezze this movie clip.
	/// </summary>
	public void UnFreeze()
	{}

	/// <summary>
	/// Init this class infos.
	/// </summary>
	private void Init()
	{
		//Rien
		InitButtons();
	}

	/// <summary>
	/// Update the buddy state with the screen width.
	/// </summary>
	/// <param name="_screenWidth"> Current screen width.</param>
	public void UpdateScreen(float _screenWidth)
	{

		// m_isFriendInit is set when the in-game friend list was just fetched, so the next screen
		// update rebuilds the buttons even if the width did not change.
		if (_screenWidth != m_currentScreenWidth || m_isFriendInit) {
			m_isFriendInit = false;
			m_currentScreenWidth = _screenWidth;
			for (int i = 0; i < m_arrowBtnTransformList.Count; i++) {
				// Arrow positions are always recomputed from the positions recorded in
				// InitButtons, so repeated width changes do not add up. Both lists are filled in
				// the same order, and index i must match in each.
				m_arrowBtnTransformList[i].localPosition = new Vector3(m_initialBtnArrowPositionList[i].x + m_currentScreenWidth, m_initialBtnArrowPositionList[i].y, m_initialBtnArrowPositionList[i].z);
			}
			InitBtnFriends();
		}
	}

	/// <summary>
	/// Set players model parameter.
	/// </summary>
	/// <param name="_player">Player model.</param>
	public void SetPlayer(PlayerModel _player)
	{
		m_playerInfo = _player;
		m_BtnCount = 0;
		if (_player != null && _player.isMainPlayer) {
			// Setting the list to null makes InitBtnFriends fetch it again from the player. An
			// empty list is kept once every friend was invited, so it is not refilled with the
			// same friends.
			if (m_NoGameFriendList != null && m_NoGameFriendList.Count == 0 && !m_isAllFriendInvited)
				m_NoGameFriendList = null;
			if (m_InGameFriendList != null && m_InGameFriendList.Count == 0)
				m_InGameFriendList = null;
		}

		// Forced so the buttons are rebuilt for the new player even when the displayable count is
		// unchanged.
		InitBtnFriends(true);
	}

	public void RefreshFriend()
	{
		// Dropping the list makes InitBtnFriends fetch the in-game friends again.
		m_InGameFriendList = null;
		m_isFriendInit = false;
		InitBtnFriends(true);
	}

	/// <summary>
	/// Update the frob buttons player infos
	/// </summary>
	/// <param name="_idAsk">Player id to get name.</param>
	/// <param name="_name">Player name.</param>
	public void UpdateInfoPlayer(string _idAsk, string _name)
	{
		if (m_AllBtnList == null) {
			return;
		}
		foreach (var btn in m_AllBtnList) {
			if (btn != null) {
				btn.UpdateInfoPlayer(_idAsk, _name);
			}
		}
	}

	/// <summary>
	/// Hide the action tool tips.
	/// </summary>
	public void HideActionsToolTip()
	{
		foreach (var btn in m_AllBtnList) {
			if (btn != null) {
				btn.HideActionsToolTip();
			}
		}
	}

	/// <summary>
	/// Get the width of the friend list.
	/// </summary>
	/// <returns>Width of the friends list.</returns>
	public float GetWith()
	{
		if (m_playerInfo != null)
			return (m_playerInfo.listFriend.Count - 3 + 1) * m_friendButtonSpacement;
		return 0;
	}

	/// <summary>
	/// calc the friend button expend width from remain width.
	/// </summary>
	/// <param name="_fRemainWidth">the remaining width we want to allocate.</param>
	/// <returns>The enlarged width to be added to the footer width.</returns>
	public float CalcExpandFriendButtonWidth(float _fRemainWidth)
	{
		if (m_friendButtonSpacement <= 0) {
			return 0;
		}

		// The result is rounded down to whole buttons. A remaining width of 250 with a spacing of
		// 100 gives 2 buttons, so it returns 200.
		int iCount = (int)(_fRemainWidth / m_friendButtonSpacement);
		return iCount * m_friendButtonSpacement;
	}

	/// <summary>
	/// Init all UI buttons.
	/// </summary>
	private void InitButtons()
	{
		m_initialBtnArrowPositionList = new List<Vector3>();
		m_arrowBtnTransformList = new List<Transform>();
		m_characterSnapShotList = new List<CharacterSnapShot>();
		m_BtnFriendInGameList = new List<ButtonFriendBehaviour>();
		m_BtnFriendNoGameList = new List<ButtonFriendBehaviour>();
		m_BtnInvitList = new List<ButtonFriendBehaviour>();
		m_AllBtnList = new List<ButtonFriendBehaviour>();
		GUIButton btnNextFriend = m_movieClip.FindByTag(BTN_NEXT_FRIEND).GetComponent<GUIButton>();
		m_arrowBtnTransformList.Add(btnNextFriend.transform.parent);
		m_initialBtnArrowPositionList.Add(new Vector3(btnNextFriend.transform.parent.localPosition.x, btnNextFriend.transform.parent.localPosition.y, btnNextFriend.transform.parent.localPosition.z));

		GUIButton btnLastFriend = m_movieClip.FindByTag(BTN_GO_LAST_FIREND).GetComponent<GUIButton>();
		m_arrowBtnTransformList.Add(btnLastFriend.transform.parent);
		m_initialBtnArrowPositionList.Add(new Vector3(btnLastFriend.transform.parent.localPosition.x, btnLastFriend.transform.parent.localPosition.y, btnLastFriend.transform.parent.localPosition.z));

		m_arrowsBtn = new List<GUIButton>();
		m_arrowsBtn.Add(btnNextFriend);
		m_arrowsBtn.Add(btnLastFriend);
		m_arrowsBtn.Add(m_movieClip.FindByTag(BTN_PREVIOUS_FRIEND).GetComponent<GUIButton>());
		m_arrowsBtn.Add(m_movieClip.FindByTag(BTN_GO_FIRST_FRIEND).GetComponent<GUIButton>());

		GUIButton btnFriendInvite = m_movieClip.FindByTag(BTN_FRIEND_INVITE).GetComponent<GUIButton>();
		GUIButton btnFriend = m_movieClip.FindByTag(BTN_BUDDY1).GetComponent<GUIButton>();
		GUIButton btnCaro = m_movieClip.FindByTag(BTN_CARO).GetComponent<GUIButton>();

		//Set initial positions.
		m_firstBtnFriendPosition = new Vector3(btnFriend.transform.parent.localPosition.x, btnFriend.transform.parent.localPosition.y, btnFriend.transform.parent.localPosition.z);
		// Spacing is the x gap between the friend and invite prototypes. Every width and count
		// computation divides by or multiplies this value.
		m_friendButtonSpacement = btnFriendInvite.transform.parent.localPosition.x - btnFriend.transform.parent.localPosition.x;
		m_lastBtnFriendPosition = new Vector3(btnCaro.transform.parent.localPosition.x, btnCaro.transform.parent.localPosition.y, btnCaro.transform.parent.localPosition.z);

		//Set the button prototypes.
		ButtonFriendBehaviour.SetGUIButtonPrototype(ButtonFriendBehaviour.TYPE.INVITE, btnFriendInvite);
		ButtonFriendBehaviour.SetGUIButtonPrototype(ButtonFriendBehaviour.TYPE.FRIEND, btnFriend);
		ButtonFriendBehaviour.SetGUIButtonPrototype(ButtonFriendBehaviour.TYPE.CARO, btnCaro);



		//Get Banner invit teleport.
		m_mcBannerInvite = m_movieClip.FindByTag(MC_BANNER_INVITE);
		if (m_mcBannerInvite != null) {
			m_mcBannerInvite.Visible = false;
			//banner invit spacement is 1.5 times the banner offset from the first friend button.
			m_bannerInviteSpacement = m_mcBannerInvite.transform.parent.localPosition.x - btnFriend.transform.parent.localPosition.x;

			// The banner is shifted right by a quarter of a button spacing. The spacing below is
			// measured before this shift.
			m_mcBannerInvite.transform.Translate(new Vector3(m_friendButtonSpacement / 4f, 0, 0));
			// An offset of 200 from the first friend button gives a banner spacing of 300.
			m_bannerInviteSpacement = m_bannerInviteSpacement * 1.5f;
		}

		m_layerBtnCaro = m_movieClip.GetLayer(LAYER_BTN_CARO);
		m_layerBtnBuddy = m_movieClip.GetLayer(LAYER_BTN_BUDDY);
		m_layerBtnInviteBuddy = m_movieClip.GetLayer(LAYER_BTN_INVITE_BUDDY);

	}

	/// <summary>
	/// Is displaying the invit friend banner.
	/// </summary>
	/// <returns></returns>
	public bool IsBannerInvit()
	{
		return m_InGameFriendList == null || m_InGameFriendList.Count == 0;
	}

	/// <summary>
	/// Compute maximum buddies width.
	/// </summary>
	/// <param name="_originWidth">Original buddies area width.</param>
	/// <param name="width">Width that is allocated to the buddies area.</param>
	/// <returns>the expanded width for the buddies visible camera.</returns>
	public float ComputeBuddieWidthMax(float _originWidth, float width)
	{
		// This is the part of the original width not taken by the 3 minimum buttons. An origin of
		// 400 with a spacing of 100 leaves 100.
		float spaceBtnWidth = _originWidth - BTN_FRIEND_MIN_COUNT * m_friendButtonSpacement;
		int btnCount = ComputeDisplayableBtnCount(_originWidth, width);

		int hasNoGame = IsBannerInvit() ? 1 : 0;
		// The banner spacing only adds to the width when the banner is shown, that is, when no
		// friend is in game.
		float expandWidth = btnCount * m_friendButtonSpacement + m_bannerInviteSpacement * hasNoGame;
		float buddiesWidth = expandWidth + spaceBtnWidth;

		if (!IsBannerInvit()) {
			// Only the layout with in-game friends is capped to the allocated width. The banner
			// layout may exceed it.
			buddiesWidth = Mathf.Min(buddiesWidth, width);
		}

		return buddiesWidth;
	}

	/// <summary>
	/// return the buddy button count given a width.
	/// </summary>
	/// <param name="_originWidth">origin total buddy width.</param>
	/// <param name="width">Width that is allocated.</param>
	/// <returns>The displayable button count.</returns>
	public int ComputeDisplayableBtnCount(float _originWidth, float width)
	{
		float spaceBtnWidth = _originWidth - BTN_FRIEND_MIN_COUNT * m_friendButtonSpacement;
		int btnCount = 0;
		int hasNoGame = 0;
		//invite freind buttons.
		btnCount++;

		//Caro button.
		btnCount++;

		hasNoGame = IsBannerInvit() ? 1 : 0;

		if (!IsBannerInvit()) {
			if (m_InGameFriendList != null) {
				btnCount += m_InGameFriendList.Count;
			}

			if (m_friendButtonSpacement > 0) {
				float freeWidth = width - spaceBtnWidth;//width - button without friend invite button.
				// A width of 800, a spare width of 100 and a spacing of 100 give 7 buttons. The
				// count is lowered to this only if fewer buttons fit than there are to show.
				int friendBtnCount = Mathf.FloorToInt(freeWidth / m_friendButtonSpacement);
				if (friendBtnCount < btnCount) {
					btnCount = friendBtnCount;
				}
			}

			//If we have friends in game, we should display at least 3 friend buttons.
			btnCount = Mathf.Max(btnCount, BTN_FRIEND_MIN_COUNT);
		}


		// Cached for InitBtnFriends, which uses it to size the button row. This must run before a
		// rebuild, or the old count is used.
		m_displayableBtnCount = btnCount;

		return btnCount;
	}

	/// <summary>
	/// Init buddy friends.
	/// </summary>
	private void InitBtnFriends(bool _force = false)
	{
		//We should not refresh button if there not not correct init.
		if (m_currentScreenWidth == -1 || m_playerInfo == null) {
			return;
		}

		// The caro and invite buttons are not counted here.
		int iBtnCount = m_displayableBtnCount - 2;/*= caro and invit.*/

		//display button freind all friend when changing state only
		if ((iBtnCount == m_BtnCount) && !_force)
			return;
		m_BtnCount = iBtnCount;

		//Remove all snapshots.
		foreach (CharacterSnapShot snapShot in m_characterSnapShotList) {
			// Snapshots are detached from the buttons about to be destroyed, so
			// InitPerfectManSnapshot can find them by player and attach them again.
			snapShot.transform.parent = transform;
		}

		//Remove last first button friend list.
		foreach (ButtonFriendBehaviour btn in m_BtnFriendInGameList) {
			btn.SetVisible(false);
			// Destroy removes only the component, at the end of the frame. The layer GameObject
			// stays and receives the new buttons.
			Object.Destroy(btn);
		}

		m_BtnFriendInGameList.Clear();

		foreach (ButtonFriendBehaviour btn in m_BtnFriendNoGameList) {
			btn.SetVisible(false);
			Object.Destroy(btn);
		}
		m_BtnFriendNoGameList.Clear();

		foreach (ButtonFriendBehaviour btn in m_BtnInvitList) {
			btn.SetVisible(false);
			Object.Destroy(btn);
		}
		m_BtnInvitList.Clear();

		//Get layers where we are going to attach the buttons.
		Vector3 vButtonPostion = new Vector3(m_firstBtnFriendPosition.x, m_firstBtnFriendPosition.y, m_firstBtnFriendPosition.z);

		const float buttonWidth = 100;//Default width.
		if (m_layerBtnCaro != null) {
			if (m_btnCaro == null) {
				m_btnCaro = m_layerBtnCaro.gameObject.AddComponent<ButtonFriendBehaviour>();
				m_btnCaro.InitButtonFriend(ButtonFriendBehaviour.TYPE.CARO, m_lastBtnFriendPosition);
			}
			// The caro model is set only once, and only when the player has friends.
			if (m_btnCaro.GetFriendPlayerModel() == null && m_playerInfo != null && m_playerInfo.listFriend != null && m_playerInfo.listFriend.Count > 0) {
				m_btnCaro.SetFriendPlayerModel(m_playerInfo.GetCaroPlayerModel());
			}

			m_btnCaro.SetButtonPosition(vButtonPostion);
			vButtonPostion.x += buttonWidth;
		}

		if (m_InGameFriendList == null) {
			m_isFriendInit = true;
			// Fetched lazily, once per reset to null.
			m_InGameFriendList = m_playerInfo.GetInGameFriendList();
			if (m_InGameFriendList == null) {
				m_InGameFriendList = new List<PlayerModel>();
			}
		}

		if (m_NoGameFriendList == null) {
			m_NoGameFriendList = new List<PlayerModel>();
			// This is a random shuffle in which each friend is picked exactly once. The order then
			// stays fixed until the list is set to null again.
			List<PlayerModel> tmpListNoGame = new List<PlayerModel>(m_playerInfo.GetNoGameFriendList());
			if (tmpListNoGame != null) {
				while (tmpListNoGame.Count > 0) {
					int rndIndex = Random.Range(0, tmpListNoGame.Count);
					m_NoGameFriendList.Add(tmpListNoGame[rndIndex]);
					tmpListNoGame.RemoveAt(rndIndex);
				}
			}
		}

		// The banner shows when there are no in-game friends, and the next buttons move right to
		// leave room for it.
		m_mcBannerInvite.Visible = IsBannerInvit();
		if (IsBannerInvit())
			vButtonPostion.x += m_bannerInviteSpacement;		// jump place for banner ADD FRIEND

		int iBtnCountDiv = 0;

		// With a ratio of 1.0 every slot goes first to in-game friends. For example, 5 slots with
		// 2 in-game friends give 2 friend buttons, and 3 slots are left for friends not playing.
		// If only 1 of those exists, 2 slots stay empty.
		iBtnCountDiv = Mathf.CeilToInt(m_BtnCount * BTN_FRIEND_WITH_GAME_RATIO);
		int iBtnInGameFriend = iBtnCountDiv;
		if (m_InGameFriendList != null)
			iBtnInGameFriend = Mathf.Min(iBtnInGameFriend, m_InGameFriendList.Count);

		int iBtnInvitNo = m_BtnCount - iBtnInGameFriend;
		int iBtnJoinGame = Mathf.Min(iBtnInvitNo, m_NoGameFriendList.Count);
		int iBtnFriendNo = iBtnInvitNo - iBtnJoinGame;
		// Exactly one invite button is always added after the friend buttons.
		const int btnJoin = 1;
		if (m_layerBtnBuddy != null) {
			for (int iCount = 0; iCount < iBtnInGameFriend; iCount++) {
				ButtonFriendBehaviour btnFriend = m_layerBtnBuddy.gameObject.AddComponent<ButtonFriendBehaviour>();
				btnFriend.InitButtonFriend(ButtonFriendBehaviour.TYPE.FRIEND, vButtonPostion);
				m_BtnFriendInGameList.Add(btnFriend);
				vButtonPostion.x += buttonWidth;
			}

			for (int iCount = 0; iCount < iBtnJoinGame; iCount++) {
				ButtonFriendBehaviour btnFriend = m_layerBtnBuddy.gameObject.AddComponent<ButtonFriendBehaviour>();
				btnFriend.InitButtonFriend(ButtonFriendBehaviour.TYPE.FRIEND, vButtonPostion);
				m_BtnFriendNoGameList.Add(btnFriend);
				vButtonPostion.x += buttonWidth;
			}
		}

		if (m_layerBtnInviteBuddy != null) {
			for (int iCount = 0; iCount < btnJoin; iCount++) {
				ButtonFriendBehaviour btnInvite = m_layerBtnInviteBuddy.gameObject.AddComponent<ButtonFriendBehaviour>();
				btnInvite.InitButtonFriend(ButtonFriendBehaviour.TYPE.INVITE, vButtonPostion);
				m_BtnInvitList.Add(btnInvite);
				vButtonPostion.x += buttonWidth;
			}
		}

		m_AllBtnList.Clear();
		// Caro comes first. m_AllBtnList is what the tooltip and name updates go through.
		m_AllBtnList.Add(m_btnCaro);
		m_AllBtnList.AddRange(m_BtnFriendInGameList);
		m_AllBtnList.AddRange(m_BtnFriendNoGameList);
		m_AllBtnList.AddRange(m_BtnInvitList);

		//Update Button informations.
		UpdateBtnFriendsInfo();

		bool isLocked = IsBtnNextLocked(null);
		isLocked = IsBtnPreviousLocked(null);
		// Only this last assignment decides the arrow visibility.
		isLocked = !IsBtnNextLocked(null) && !IsBtnPreviousLocked(null);

		if (m_arrowsBtn != null) {
			foreach (var btn in m_arrowsBtn) {
				btn.GetMovieClip().Visible = !isLocked;
			}
		}
	}

	/// <summary>
	/// Init the arrow buttons callbacks.
	/// </summary>
	private void InitArrows()
	{
		//Register buttons arrows callback.
		//btn_previous_page -> go back to the first friend.
		//btn_next_page-> go back the last friend.
		//btn_next -> go the next page friend.
		//btn_previous->go previous page.

		GUIButton[] arrowBtns = m_movieClip.GetComponentsInChildren<GUIButton>();

		foreach (GUIButton btn in arrowBtns) {

			switch (btn.buttonName) {
				case BTN_PREVIOUS_FRIEND:
					// The second callback decides the button lock state. The previous buttons
					// share one check, and so do the next buttons.
					btn.SetCallBack(GUIManager.GUI_ELEM_TYPE.FOOTER_BUDDY, OnPreviousPageFriend, IsBtnPreviousLocked, null, null);
					AdjustBtnArrowCollider(btn);
					break;
				case BTN_GO_FIRST_FRIEND:
					btn.SetCallBack(GUIManager.GUI_ELEM_TYPE.FOOTER_BUDDY, OnGoFirstFriend, IsBtnPreviousLocked, null, null);
					AdjustBtnArrowCollider(btn);
					break;
				case BTN_NEXT_FRIEND:
					btn.SetCallBack(GUIManager.GUI_ELEM_TYPE.FOOTER_BUDDY, OnBtnNextPageFriend, IsBtnNextLocked, null, null);
					AdjustBtnArrowCollider(btn);
					break;
				case BTN_GO_LAST_FIREND:
					btn.SetCallBack(GUIManager.GUI_ELEM_TYPE.FOOTER_BUDDY, OnBtnGoLastFriend, IsBtnNextLocked, null, null);
					AdjustBtnArrowCollider(btn);
					break;
			}
		}
	}

	/// <summary>
	/// Destryo all arrows
	/// </summary>
	private void DestroyArrow()
	{
		foreach (GUIButton btn in m_arrowsBtn) {

			switch (btn.buttonName) {
				case BTN_PREVIOUS_FRIEND:
				case BTN_GO_FIRST_FRIEND:
					btn.DestroyCollider();
					break;
				case BTN_NEXT_FRIEND:
				case BTN_GO_LAST_FIREND:
					btn.DestroyCollider();
					break;
			}
		}

	}

	/// <summary>
	/// Adjust button arrow collider size.
	/// </summary>
	/// <param name="_btn"></param>
	private void AdjustBtnArrowCollider(GUIButton _btn)
	{
		Vector3 sizeCollider = _btn.SizeCollider;
		// A fixed collider depth is set for all four arrows.
		sizeCollider.z = ARROW_COLLIDER_Z;
		_btn.SizeCollider = sizeCollider;
	}

	///< All button arrow callbacks.
	/// <summary>
	/// lock the previous arrow button
	/// </summary>
	/// <param name="_param"> Object param.</param>
	/// <returns>True if the first displayed friend is not the first one, false otherwise.</returns>
	private bool IsBtnPreviousLocked(object _param)
	{
		// This returns true when an earlier page exists.
		return m_BtnFriendInGameFirstIndex > 0;
	}

	/// <summary>
	/// Go to previous page friend..
	/// </summary>
	/// <param name="_param">Button param.</param>
	/// <returns>True if previous, false otherwise.</returns>
	private bool OnPreviousPageFriend(object _param)
	{
		if (m_BtnFriendInGameFirstIndex > 0) {
			// A page is the number of friend buttons. Going from index 7 with 3 buttons gives 4,
			// and the result never goes below 0.
			m_BtnFriendInGameFirstIndex = System.Math.Max(0, m_BtnFriendInGameFirstIndex - m_BtnFriendInGameList.Count);
			UpdateBtnFriendsInfo();
		}
		return IsBtnPreviousLocked(_param);
	}

	/// <summary>
	/// Go to buzz friend head
	/// </summary>
	/// <param name="_param">Button param.</param>
	/// <returns>True if previous, false otherwise.</returns>
	private bool OnGoFirstFriend(object _param)
	{
		if (m_BtnFriendInGameFirstIndex > 0) {
			m_BtnFriendInGameFirstIndex = 0;
			UpdateBtnFriendsInfo();
		}
		return IsBtnPreviousLocked(_param);
	}

	/// <summary>
	/// Is the next arrow booton locked.
	/// </summary>
	/// <param name="_param">Button parameters.</param>
	/// <returns>True if locked, false otherwise.</returns>
	private bool IsBtnNextLocked(object _param)
	{
		if (m_InGameFriendList == null) {
			return false;
		}

		// This returns true while friends remain past the current page.
		return m_BtnFriendInGameFirstIndex < m_InGameFriendList.Count - m_BtnFriendInGameList.Count;
	}

	/// <summary>
	/// Go to next page friend.
	/// </summary>
	/// <param name="_param">Button param.</param>
	/// <returns>True if not ended, false otherwise.</returns>
	private bool OnBtnNextPageFriend(object _param)
	{
		if (m_InGameFriendList != null && m_BtnFriendInGameFirstIndex < m_InGameFriendList.Count - m_BtnFriendInGameList.Count) {
			// Capped at the last full page. With 10 friends and 3 buttons, going from index 6
			// gives min(9, 7) = 7.
			m_BtnFriendInGameFirstIndex = System.Math.Min(m_BtnFriendInGameFirstIndex + m_BtnFriendInGameList.Count, m_InGameFriendList.Count - m_BtnFriendInGameList.Count);
		}
		UpdateBtnFriendsInfo();
		return IsBtnNextLocked(_param);
	}

	/// <summary>
	/// Go to the last page friend.	
	/// </summary>
	/// <param name="_param">Button param.</param>
	/// <returns>True if not ended, false otherwise.</returns>
	private bool OnBtnGoLastFriend(object _param)
	{
		if (m_InGameFriendList != null && m_BtnFriendInGameFirstIndex < m_InGameFriendList.Count - m_BtnFriendInGameList.Count) {
			m_BtnFriendInGameFirstIndex = m_InGameFriendList.Count - m_BtnFriendInGameList.Count;
			UpdateBtnFriendsInfo();
		}
		return IsBtnNextLocked(_param);
	}

	/// <summary>
	/// Update button friends infos.
	/// </summary>
	private void UpdateBtnFriendsInfo()
	{
		//Snapshots to display.
		List<CharacterSnapShot> snapShotsToDisplay = new List<CharacterSnapShot>();
		// The index is clamped when the list shrank or the buttons grew. If there are fewer
		// friends than buttons, the result is negative and is raised to 0 below.
		if (m_InGameFriendList != null && m_BtnFriendInGameFirstIndex + m_BtnFriendInGameList.Count > m_InGameFriendList.Count) {
			m_BtnFriendInGameFirstIndex = m_InGameFriendList.Count - m_BtnFriendInGameList.Count;
		}
		m_BtnFriendInGameFirstIndex = Mathf.Max(0, m_BtnFriendInGameFirstIndex);

		//Init button friend object
		int iFriendCount = m_BtnFriendInGameFirstIndex;
		foreach (ButtonFriendBehaviour btn in m_BtnFriendInGameList) {
			PlayerModel player = null;
			// Buttons beyond the end of the list get a null model and no snapshot.
			if (m_InGameFriendList != null && m_InGameFriendList.Count > iFriendCount) {
				player = m_InGameFriendList[iFriendCount];
			}

			btn.SetFriendPlayerModel(player);
			CharacterSnapShot snapShot = InitPerfectManSnapshot(btn.GetGUIButton(), player);
			if (snapShot != null) {
				snapShotsToDisplay.Add(snapShot);
			}
			iFriendCount++;
		}

		iFriendCount = 0;
		foreach (ButtonFriendBehaviour btn in m_BtnFriendNoGameList) {
			PlayerModel player = null;
			if (m_NoGameFriendList != null && m_NoGameFriendList.Count > 0 && iFriendCount < m_NoGameFriendList.Count) {
				player = m_NoGameFriendList[iFriendCount];
			}
			btn.SetFriendPlayerModel(player);
			CharacterSnapShot snapShot = InitPerfectManSnapshot(btn.GetGUIButton(), player);
			if (snapShot != null) {
				snapShotsToDisplay.Add(snapShot);
			}
			iFriendCount++;
		}

		//Show & hide snapshots.
		foreach (CharacterSnapShot snapShot in m_characterSnapShotList) {

			// Snapshots of friends no longer on screen are kept but deactivated, so they can be
			// reused later.
			if (snapShotsToDisplay.Contains(snapShot)) {
				if (!snapShot.gameObject.activeSelf) {
					snapShot.gameObject.SetActive(true);
				}
			} else if (snapShot.gameObject.activeSelf) {
				snapShot.gameObject.SetActive(false);
			}
		}

		HideActionsToolTip();
	}
	/// <summary>
	/// Update the current profile picture.
	/// </summary>
	/// <param name="_idAsk">Player id.</param>
	/// <param name="_url">Current picture url.</param>
	public void UpdatePictureUrl(string _idAsk, string _url)
	{

		if (m_characterSnapShotList == null) {
			return;
		}

		// The lookup is by platform id, and every stored snapshot is expected to have a
		// PlayerInfo.
		CharacterSnapShot snapShot = m_characterSnapShotList.Find(obj => obj.PlayerInfo.idPlateform == _idAsk);

		if (snapShot != null) {
			snapShot.SetUrl(_url);
		}
	}

	/// <summary>
	/// Init the cloned snapshot (perfect man body, head, etc...).
	/// </summary>
	/// <param name="_button">Parent button of the snapshot</param>
	/// <param name="_friendSnap">Friend player information</param>
	/// <returns>The snapshot associated.</returns>
	private CharacterSnapShot InitPerfectManSnapshot(GUIButton _button, PlayerModel _friendSnap)
	{
		if (_button == null || _friendSnap == null) {
			return null;
		}

		GameObject snapshot;
		UMovieClipBase[] avatarMC;
		CharacterSnapShot characterSnapshotComponent = null;
		avatarMC = _button.GetMovieClip().FindAllByTag(BUDDY_AVATAR);

		Vector3 avatarPos = Vector3.zero;

		if ((avatarMC != null) && (avatarMC.Length > 0)) {
			avatarPos = avatarMC[0].transform.position;
			// Moving z by one unit puts the snapshot just in front of the avatar clip.
			avatarPos.z--;
		}

		//Init Snapshot
		if ((avatarMC != null) && (avatarMC.Length > 0)) {
			// Reuse the snapshot already created for this friend, if any.
			characterSnapshotComponent = m_characterSnapShotList.Find(obj => obj.PlayerInfo == _friendSnap);

			// Only one snapshot is created per friend model, and it is reused on later pages and
			// rebuilds.
			if (characterSnapshotComponent == null) {
				snapshot = new GameObject("Snapshot");

				characterSnapshotComponent = snapshot.AddComponent<CharacterSnapShot>();
				m_characterSnapShotList.Add(characterSnapshotComponent);
				// The snapshot is rendered at 128 by 128.
				characterSnapshotComponent.SetParameters(_friendSnap, 128, 128, PERFECTMAN_SNAPSHOT_SIZE, true, true);

				characterSnapshotComponent.transform.parent = transform;
				// The snapshot takes the button's layer so the same camera draws it.
				Utils.SetLayerRecursively(snapshot, _button.gameObject.layer);
			} else {
				snapshot = characterSnapshotComponent.gameObject;
			}

			// Reparenting to the button makes the snapshot move with it.
			snapshot.transform.parent = _button.transform;
			snapshot.transform.position = avatarPos;
		}
		return characterSnapshotComponent;
	}



	/// <summary>
	/// On select a friend in badge/buzz view.
	/// </summary>
	/// <param name="_button">Friend button to select.</param>
	/// <returns>True if success, false otherwise.</returns>
	public bool OnSelectFriend(ButtonFriendBehaviour _button)
	{
		return true;
	}

	/// <summary>
	/// On invite the given user to play.
	/// </summary>
	/// <param name="_friendIdPlatform">Friend id to invit</param>
	public void OnInviteFriend(string _friendIdPlatform)
	{
		//If there is no more friend to invit.
		if (m_NoGameFriendList != null) {
			int iStart = m_NoGameFriendList.Count;
			// The loop breaks right after removal, so the index shift from RemoveAt never affects
			// it.
			for (int iCount = 0; iCount < iStart; iCount++) {
				PlayerModel playerModel = m_NoGameFriendList[iCount];
				if (playerModel != null && playerModel.idPlateform == _friendIdPlatform) {
					//Remove the given player.
					m_NoGameFriendList.RemoveAt(iCount);

					if (m_NoGameFriendList.Count == 0) {
						// This flag stops SetPlayer from discarding the empty list and refilling
						// it.
						m_isAllFriendInvited = true;

					}

					break;
				}
			}
		}

		HideActionsToolTip();
		// Forced so the invited friend's button is replaced even when the slot count is unchanged.
		InitBtnFriends(true);
	}

	/// <summary>
	/// On Visit a friend .
	/// </summary>
	/// <param name="_plmFriend">Friend player to visit.</param>
	public void OnVisitFriend(PlayerModel _plmFriend)
	{
	}

}
