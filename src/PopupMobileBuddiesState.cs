/*
 * Drives a friends panel that slides in from the left. It holds a fixed caro button, an invite
 * button and a horizontally scrolled row with one button per in-game friend. State lives in one
 * static MobileBuddiesState shared by every instance: the constructor points it and
 * ButtonFriendBehaviour at this popup, and OnDestroy unlinks both. InitPopup must run buttons,
 * scroll area, then visibility in that order, since each step reads fields the earlier one fills.
 * Scrolling moves the layer through MoveLayers, and an actions tooltip opened on a friend is
 * hidden once the row scrolls far enough from where it opened.
 */
using System;
using System.Collections.Generic;
using MelviFen.Unity;
using UnityEngine;
using Facebook;

/// --------------------------------------------------
///  class PopupMobileBuddiesState
/// --------------------------------------------------
class PopupMobileBuddiesState : PopupBase
{
	#region member vars
	// consts
	private const bool ENABLE_ANIM_SLIDE			= true;				// for debug
	/// <summary>
	/// The slide starts from the position CalcSlideOutsidePosLeft derives from this offset, and it
	/// runs for ANIM_SLIDE_DURATION.
	/// </summary>
	protected const float ANIM_SLIDE_OFFSET_X		= 389.0f;
	protected const float ANIM_SLIDE_DURATION		= 0.5f;

	protected const string BTN_CLOSE				= "btn_close";
	protected const string BTN_CARO					= "btn_buddy_caro";
	protected const string BTN_BUDDY_INVITE			= "btn_buddy_amis1";
	protected const string BTN_BUDDY_PLAYING		= "btn_buddy1";

	protected const string LAYER_CARO				= "layer_btn_buddy_caro";
	protected const string LAYER_INVITE_BUDDIES		= "layer_btn_buddy_ajout_amis";
	protected const string LAYER_PLAYING_BUDDIES	= "layer_btn_buddy";

	protected const string LAYER_BTN_GIFT			= "layer_btn_gift";
	protected const string LAYER_BTN_PROFILE		= "layer_btn_profile";
	protected const string LAYER_BTN_VISIT			= "layer_btn_visit";
	protected const string LAYER_GIFT_GAUGE			= "layer_gift_gauge";
	protected const string LAYER_GRPH_TOOLTIP_01	= "grph_tooltip_01";

	protected const float COLLIDER_BTN_WIDTH		=  150;
	protected const float COLLIDER_BTN_HEIGHT		=  170;

	protected const float BTN_FRIEND_WIDTH			= 145.0f;
	protected const float BTN_FRIEND_MARGIN			= 3.0f;
	/// <summary>
	/// Margin kept inside each side of the scissor rect. A friend button may show its tooltip only
	/// if its x lies in [xMin + 29, xMax - 29], which with the rect below is [-210, 170].
	/// </summary>
	protected const float BTN_FRIEND_TOOLTIP_THRESHOLD_POS	= 29.0f;

	protected const PopupBase.ScrollOrientation SCROLL_ORIENTATION	= PopupBase.ScrollOrientation.Horizontal;

	protected const float SCISSOR_X					= -239.0f;
	protected const float SCISSOR_Y					= -50.0f;
	protected const float SCISSOR_WIDTH				= 438.0f;
	protected const float SCISSOR_HEIGHT			= 187.0f;

	/// <summary>
	/// Scroll distance from the position recorded when a tooltip opened, at which MoveLayers hides
	/// it again. A tooltip opened at -100 closes once the layer reaches -110 or -90.
	/// </summary>
	protected const float MOVE_LAYER_DISABLE_TOOLTIP_THRESHOLD	= 10.0f;

	/// <summary>
	/// Set by the first close click, so repeated clicks don't restart the closing slide.
	/// </summary>
	protected bool m_bClosing						= false;

	// ---------------------------------------
	// members vars

	protected static MobileBuddiesState m_buddiesState	= new MobileBuddiesState();

	protected ButtonFriendBehaviour m_btnCaro			= null;
	protected List<ButtonFriendBehaviour> m_btnPlayingFriends	= null;
	protected ButtonFriendBehaviour m_btnInviteFriend	= null;

	protected GUIButton m_btnPlayingFriendModel		= null;
	
	protected ScrollTouchArea m_scrollTouchArea		= null;

	protected MelviFen.Unity.UMovieClipLayer m_scrollLayer		= null;

	protected MelviFen.Unity.UMovieClipLayer m_layerCaro		= null;
	protected MelviFen.Unity.UMovieClipLayer m_layerInviteBuddies	= null;

	protected float m_fTooltipScrollLayerPos			= 0.0f;
	protected float m_fLastScrollLayerPos				= 0.0f;

	/// <summary>
	/// Local position of the model friend button's parent, used as the start of the first generated
	/// friend button.
	/// </summary>
	protected Vector3 m_vBtnPlayingFriendPos0		= new Vector3(0, 0, 0);

	protected Motion m_motion						= null;
	/// <summary>
	/// Holds the caro and invite buttons first, then the generated friend buttons. Tooltip hiding
	/// and player info updates walk this list.
	/// </summary>
	protected List<ButtonFriendBehaviour> m_btns	= new List<ButtonFriendBehaviour>();

	/// <summary>
	/// Same rectangle as the one passed to InitScissor, kept for the tooltip bounds check in
	/// IsTooltipDisplayable.
	/// </summary>
	protected Rect m_rcLocalScissor					= new Rect(0,0,0,0);

	protected bool m_bDisplayActionsTooltip			= false;

	/// <summary>
	/// Layers of the friend button model that InitScrollArea puts back on layer 11, while the rest
	/// of the scroll layer goes to 18.
	/// </summary>
	protected static readonly string[] BTN_BUDDY_PLAYING_TOOLTIP_LAYERS	= new string[]{
		LAYER_BTN_GIFT,
		LAYER_BTN_PROFILE,
		LAYER_BTN_VISIT,
		LAYER_GIFT_GAUGE,
		LAYER_GRPH_TOOLTIP_01
	};

	// ---------------------------------------
	// life cycle

	public PopupMobileBuddiesState() : base(GUIManager.GUI_ELEM_TYPE.POPUP_MOBILE_BUDDIES_STATE)
	{
		ButtonFriendBehaviour.SetBuddiesState(m_buddiesState);
		m_buddiesState.Popup				= this;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

		// Destroy ButtonFriend
		foreach (ButtonFriendBehaviour btn in m_btns)
		{
			GameObject.Destroy(btn);
		}

		// reset
		m_btns.Clear();

		ButtonFriendBehaviour.SetBuddiesState(null);
		m_buddiesState.Popup		= null;
	}

	// ---------------------------------------
	// accessors

	public static MobileBuddiesState BuddiesState
	{
		get { return m_buddiesState; }
	}

	// ---------------------------------------
	// scrolling area

	public void InitPopupMobileFriends(Transform parent) {
		_typePopup = "popup_mobile_buddies_state";
		gameObject.name = "popup_mobile_buddies_state";

		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;
		
		LoadPopupAsset("popup_start/", "INTERFACE_POPUP_GAME_mc_friends_popup", PopupBase.LoadMode.EmbeddedThenRemote);
	}
	#endregion

	// -------------------------------------------
	// event functions

	public void HideActionsToolTip()
	{
		// Untoggles each togglable button before hiding its tooltip, then clears the flag that
		// MoveLayers checks.
		foreach (ButtonFriendBehaviour btn in m_btns)
		{
			if (btn != null)
			{
				GUIButton guiButton			= btn.GetGUIButton();
				if (guiButton != null && guiButton.togglable)
				{
					guiButton.SetToggle(false);
				}

				btn.HideActionsToolTip();
			}
		}

		m_bDisplayActionsTooltip		= false;
	}

	public void UpdateInfoPlayer(string _idAsk, string _name)
	{
		foreach (ButtonFriendBehaviour btn in m_btns)
		{
			if (btn != null)
			{
				btn.UpdateInfoPlayer(_idAsk, _name);
			}
		}
	}

	public void UpdatePictureUrl(string _idAsk, string _url)
	{
	}

	public void RefreshFriend()
	{
		UpdateScrollArea();
	}

	/// <summary>
	/// Returns whether this button may show its tooltip. See IsTooltipDisplayable for the bounds
	/// check and the state it records.
	/// </summary>
	public bool OnSelectFriend(ButtonFriendBehaviour _button)
	{
		return IsTooltipDisplayable(_button);
	}

	public void OnInviteFriend(String _friendIdPlatform)
	{
	}

	public void OnVisitFriend(PlayerModel _plmFriend)
	{	
		ClosePopup();
	}

	// -------------------------------------------
	// items init

	protected override void InitPopup()
	{
		graphicView.transform.parent		= this.gameObject.transform;
		graphicView.transform.localPosition	= Vector3.zero;

		if (ENABLE_ANIM_SLIDE)
		{
			StartAnimSlide(true);
		}

		// The whole popup goes on layer 11 first. InitScrollArea and InitVisibleGuiElem then
		// override subtrees, so this call must come before them.
		Utils.SetLayerRecursively(this.gameObject, 11);

		m_layerCaro							= guiMovieClip.GetLayer(LAYER_CARO);
		m_layerInviteBuddies				= guiMovieClip.GetLayer(LAYER_INVITE_BUDDIES);

		// Order matters here. InitButtons fills the caro, invite and model fields that
		// InitScrollArea and UpdateScrollArea read, and InitVisibleGuiElem needs the m_scrollLayer
		// set by InitScrollArea.
		InitButtons();
		InitScrollArea();
		InitVisibleGuiElem();
	}
	#region inherited methods

	/// <summary>
	/// AnimSlideEventClosed also ends here, so the HUD friends button reappears once the closing
	/// slide finishes.
	/// </summary>
	public override void ClosePopup()
	{
		base.ClosePopup();

		// close in full screen
		Main.Instance.hud.ShowFriendsButton();
	}
	#endregion

	// -------------------------------------------

	protected void InitButtons()
	{
		GUIButton[] arButton		= gameObject.GetComponentsInChildren<GUIButton>();
		if (arButton == null)
			return;

		foreach (GUIButton b in arButton)
		{
			switch (b.buttonName)
			{
			case BTN_CLOSE:
				b.SetCallBack(GUIManager.GUI_ELEM_TYPE.POPUP_MOBILE_BUDDIES_STATE, new CallBackBtnMethod(OnBtnClose), null);
				break;

			// caro
			case BTN_CARO:
				// Turning off the auto collider lets AdjustColliderBtnFriend set a fixed 150 by
				// 170 size.
				b.enableAutoCollider			= false;
				b.togglable						= true;		// avoid def state => hover state switch
				m_btnCaro						= b.gameObject.AddComponent<ButtonFriendBehaviour>();
				m_btnCaro.AttachButtonFriend(ButtonFriendBehaviour.TYPE.CARO, b);
				InitBtnCaro();

				AdjustColliderBtnFriend(b);
				break;

			// modele invite player
			case BTN_BUDDY_INVITE:
				b.enableAutoCollider			= false;
				m_btnInviteFriend				= b.gameObject.AddComponent<ButtonFriendBehaviour>();
				m_btnInviteFriend.AttachButtonFriend(ButtonFriendBehaviour.TYPE.INVITE, b);
				AdjustColliderBtnFriend(b);
				break;

			// modele player
			case BTN_BUDDY_PLAYING:
				// This button is not wrapped. It is registered as the prototype that FRIEND
				// buttons are built from, and its parent's position becomes the row's starting
				// point.
				m_btnPlayingFriendModel			= b;
				b.togglable						= true;
				ButtonFriendBehaviour.SetGUIButtonPrototype(ButtonFriendBehaviour.TYPE.FRIEND, b);
				m_vBtnPlayingFriendPos0			= b.transform.parent.localPosition;

				break;
			}
		}
	}

	protected void InitBtnCaro()
	{
		// Without player info or a caro button, the caro button gets no player model.
		PlayerModel plrMgr			= m_buddiesState.PlayerInfo;
		if (plrMgr == null || m_btnCaro == null)
			return;

		PlayerModel mdlCaro			= plrMgr.GetCaroPlayerModel();
		m_btnCaro.SetFriendPlayerModel(mdlCaro);
	}

	protected void InitScrollArea()
	{
		// init layer
		m_scrollLayer				= guiMovieClip.GetLayer(LAYER_PLAYING_BUDDIES);
		if (m_scrollLayer == null)
			return;

		// Layer 18 is for the scroll content; only the tooltip layers of the model button are then
		// set back to 11.
		Utils.SetLayerRecursively(m_scrollLayer.gameObject, 18);

		// fix children rendering ordering
		if (m_btnPlayingFriendModel != null)
		{
			UMovieClip mc			= m_btnPlayingFriendModel.GetComponent<UMovieClip>();

			foreach (string layerName in BTN_BUDDY_PLAYING_TOOLTIP_LAYERS)
			{
				UMovieClipLayer childLayer	= mc.GetLayer(layerName);
				if (childLayer != null)
				{
					Utils.SetLayerRecursively(childLayer.gameObject, 11);
				}
			}
		}

		// init scissor
		InitScissor(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);

		// Same rectangle as InitScissor: x from -239 to 199, y from -50 to 137.
		m_rcLocalScissor		= new UnityEngine.Rect(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);

		// init scroll
		m_scrollTouchArea					= ScrollTouchArea.Create(m_scrollLayer.gameObject, m_rcLocalScissor, false, MoveLayers);

		// fill
		UpdateScrollArea();
	}

	protected void InitVisibleGuiElem()
	{
		MobileBuddiesState.GuiElem guiElemVisible		= m_buddiesState.GuiElemVisible;

		// Each section whose bit is clear in GuiElemVisible moves to layer 17. Sections whose bit
		// is set keep the layer given earlier.
		if (m_layerCaro != null && ((guiElemVisible & MobileBuddiesState.GuiElem.Caro) == 0))
		{
			Utils.SetLayerRecursively(m_layerCaro.gameObject, 17);
		}

		if (m_layerInviteBuddies != null && ((guiElemVisible & MobileBuddiesState.GuiElem.InviteFriend) == 0))
		{
			Utils.SetLayerRecursively(m_layerInviteBuddies.gameObject, 17);
		}

		if (m_scrollLayer != null && ((guiElemVisible & MobileBuddiesState.GuiElem.PlayingFriend) == 0))
		{
			Utils.SetLayerRecursively(m_scrollLayer.gameObject, 17);
		}
	}

	protected void LateUpdate()
	{
		// While the slide motion plays, the scissor is reapplied every frame with the same
		// constants. AnimSlideEventOpened applies it once more when opening ends.
		if (m_motion != null && m_motion.Playing)
		{
			InitScissor(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);
		}
	}

	/// <summary>
	/// Only FRIEND entries are destroyed here, and the caro and invite buttons are added again at
	/// the front of the list before the friend buttons.
	/// </summary>
	protected void UpdateScrollArea()
	{
		// destroy all btn
		foreach (ButtonFriendBehaviour btnFriend in m_btns)
		{
			// destroy btn friend
			if (btnFriend.GetButtonType() == ButtonFriendBehaviour.TYPE.FRIEND)
			{
				// Only FRIEND components are destroyed, and each is hidden first. Caro and invite
				// belong to scene buttons and are added back below.
				btnFriend.SetVisible(false);
				GameObject.Destroy(btnFriend);
			}
		}

		// reset
		m_btns.Clear();

		// reinit liste
		if (m_btnCaro != null)
		{
			m_btns.Add(m_btnCaro);
		}

		if (m_btnInviteFriend != null)
		{
			m_btns.Add(m_btnInviteFriend);
		}

		// If player info or the scroll layer is missing, the list keeps just caro and invite, and
		// the scroll size is left unchanged.
		PlayerModel plrMgr			= m_buddiesState.PlayerInfo;
		if (plrMgr == null)
			return;

		if (m_scrollLayer == null)
			return;

		// btn friend
		Vector3 vBtnPos				= m_vBtnPlayingFriendPos0;

		// friends
		List<PlayerModel> frPlayingList	= plrMgr.GetInGameFriendList();

		foreach (PlayerModel frPlaying in frPlayingList)
		{
			// Each friend gets its own component on the scroll layer, placed 145 units right of
			// the previous one. With a start x of 0, friends sit at 0, 145 and 290.
			ButtonFriendBehaviour btnFriendPlaying		= m_scrollLayer.gameObject.AddComponent<ButtonFriendBehaviour>();
			btnFriendPlaying.InitButtonFriend(ButtonFriendBehaviour.TYPE.FRIEND, vBtnPos);
			btnFriendPlaying.SetFriendPlayerModel(frPlaying);

			AvatarHelper.createAvatar(btnFriendPlaying.GetGUIButton().GetComponent<UMovieClip>(), new AvatarDesc(frPlaying));

			GUIButton guiButton			= btnFriendPlaying.GetGUIButton();
			if (guiButton != null)
			{
				AdjustColliderBtnFriend(guiButton);
				guiButton.togglable		= true;	
			}

			m_btns.Add(btnFriendPlaying);

			vBtnPos.x				+= BTN_FRIEND_WIDTH;
		}

		// adjust size scrolling area
		if (m_scrollTouchArea != null)
		{
			// Content width is 145 per friend plus a 3 unit margin, so four friends give 583.
			m_scrollTouchArea.SetSize(BTN_FRIEND_WIDTH * frPlayingList.Count + BTN_FRIEND_MARGIN);
		}
	}
	#region anim

	protected void StartAnimSlide(bool bShow)
	{
		// Keeps the returned motion so LateUpdate can tell whether the slide is playing.
		m_motion					= StartAnimSlide(bShow, ANIM_SLIDE_DURATION, CalcSlideOutsidePosLeft(ANIM_SLIDE_OFFSET_X));
	}

	#region SlideEventDispatcher

	override protected void AnimSlideEventOpening()
	{
		Main.Instance.hud.HideFriendsButton();
	}

	override protected void AnimSlideEventOpened()
	{
		InitScissor(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);
	}

	override protected void AnimSlideEventClosed()
	{
		ClosePopup();
	}

	#endregion
	#endregion

	#region helper methods

	protected void AdjustColliderBtnFriend(GUIButton _btn)
	{
		if (_btn == null)
			return;

		Vector3 vCollider			= _btn.SizeCollider;
		// Only width and height are replaced; the collider's depth is kept.
		_btn.SizeCollider			= new Vector3(COLLIDER_BTN_WIDTH, COLLIDER_BTN_HEIGHT, vCollider.z);
	}
	#region callbacks

	protected bool OnBtnClose(System.Object obj)
	{
		if (m_bClosing)
			return true;

		m_bClosing					= true;

		// Closing is animated: the slide out runs, and AnimSlideEventClosed then calls ClosePopup.
		StartAnimSlide(false);

		return true;
	}

	protected void MoveLayers(float _fPos)
	{
		if (m_scrollLayer == null)
			return;

		Vector3 vTarget				= m_scrollLayer.gameObject.transform.localPosition;
		vTarget.x					= _fPos;
		m_scrollLayer.gameObject.transform.localPosition		= vTarget;

		// Once the layer has moved 10 or more from where the tooltip opened, all tooltips are
		// hidden.
		if (m_bDisplayActionsTooltip && Mathf.Abs(_fPos - m_fTooltipScrollLayerPos) >= MOVE_LAYER_DISABLE_TOOLTIP_THRESHOLD)
		{
			HideActionsToolTip();
		}

		// Recorded so IsTooltipDisplayable can note where a tooltip opened.
		m_fLastScrollLayerPos	= _fPos;
	}

	protected bool IsTooltipDisplayable(ButtonFriendBehaviour btn)
	{
		if (btn == null)
			return false;

		// Caro and invite buttons sit outside the scroll row, so they may always show a tooltip.
		// The same holds when either clip is missing.
		if (btn.GetButtonType() != ButtonFriendBehaviour.TYPE.FRIEND)
			return true;

		GUIButton guiButton			= btn.GetGUIButton();
		if (guiMovieClip == null || guiButton == null)
			return true;

		// The button's world position is converted to the popup clip's local space for comparison
		// with the scissor rect. A button at local x 180 fails, since 180 is greater than 199 -
		// 29.
		Vector3 vBtnPos				= guiMovieClip.transform.InverseTransformPoint(guiButton.transform.position);
		bool bDisplayable			= vBtnPos.x >= m_rcLocalScissor.xMin + BTN_FRIEND_TOOLTIP_THRESHOLD_POS && vBtnPos.x <= m_rcLocalScissor.xMax - BTN_FRIEND_TOOLTIP_THRESHOLD_POS;
		
		if (bDisplayable)
		{
			// On success, the current scroll position is stored as the tooltip's anchor and the
			// touch area's move is reset. The flag MoveLayers checks is then set from the result.
			m_fTooltipScrollLayerPos				= m_fLastScrollLayerPos;
			if (m_scrollTouchArea != null)
			{
				m_scrollTouchArea.ResetMove();
			}
		}

		m_bDisplayActionsTooltip	= bDisplayable;

		return bDisplayable;
	}
	#endregion

	public override void ShowScrollArea(bool _visible)
	{
		if (m_scrollLayer != null)
		{
			m_scrollLayer.Visible = _visible;
		}
	}
	#endregion
}
