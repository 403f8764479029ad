/*
 * Shows a popup after a visit to a friend, with the love and coin rewards and both players'
 * avatars, and supports sharing the visit. InitPopupShareVisit stores the friend model and love
 * gain, derives the coin gain, positions the popup and starts loading its asset. InitPopup then
 * wires the close button, fills the reward and title texts and builds the avatars. InitShare
 * builds an Open Graph visit-profile object from the same friend model.
 */
using MelviFen.Unity;
using UnityEngine;

public class PopupShareVisit : PopupBase {
    #region Tags
    private const string BTN_CLOSE = "btn_close";
    private const string TAG_MC_TEXT_TITLE         = "mc_txt_pnj_request";
    private const string TAG_MC_TEXT_GAIN_LOVE     = "mc_txt_nbr_reward1";
    private const string TAG_MC_TEXT_GAIN_COINS    = "mc_txt_nbr_reward2";
    private const string TAG_MC_AVATAR_PLAYER      = "mc_me";
    private const string TAG_MC_AVATAR_FRIEND      = "mc_friend";
    #endregion Tags

    private PlayerModel m_friendModel;
    private int m_loveGain;
    private int m_coinGain;

    #region PopupBase Overrided methods

    public PopupShareVisit() : base(GUIManager.GUI_ELEM_TYPE.POPUP_SHARE_VISIT) {
    }
	
	/// <summary>
	/// Reads m_friendModel, which only InitPopupShareVisit assigns, so that call must come first or
	/// this throws a null reference.
	/// </summary>
	protected override void InitShare() {
		base.InitShare ();

		m_shareOG = new OpenGraphVisitProfile(m_friendModel.GetPlayerFacebookID(), m_friendModel.facebookName, true);
	}
	
    public void InitPopupShareVisit(Transform parent, PlayerModel _friendModel, int _loveGain) {
        transform.parent = parent;

        m_friendModel = _friendModel;
        m_loveGain = _loveGain;
        // The first cleaned waste earns no coins. With cleanedFriendWaste 3 and a clean gain of
        // 10, this gives (3 - 1) * 10 = 20, while 0 cleaned gives -10, which is clamped to 0
        // below.
        m_coinGain = (m_friendModel.cleanedFriendWaste - 1) * GDModel.instance.friend_cleanGain;
        if (m_coinGain < 0) {
            m_coinGain = 0;
        }

        _typePopup = "popup_share_visit";
        transform.localPosition = PopupConstants.POPUP_POSITION;
        gameObject.name = _typePopup;

        LoadPopupAsset("popup_event/", "INTERFACE_POPUP_EVENT_mc_share_visit_popup", LoadMode.EmbeddedThenRemote);
    }

    protected override void InitPopup() {
        guiMovieClip.SetWrapMode(WrapMode.Once, true);
        Utils.SetLayerRecursively(gameObject, GUIManager.POPUP_LAYER);
		
        InitButtons();
		InitTexts();
		InitAvatars();
    }
	
	private void InitButtons() {
		// Only the close button gets a callback; any other button in the clip is left unwired
		// here.
		GUIButton[] buttons = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
		foreach (GUIButton it in buttons) {
			switch (it.buttonName) {
				case BTN_CLOSE:
					it.SetCallBack(guiType, OnBtnClose, null, null, null, null, null);
					break;
			}
		}
	}

	private void InitTexts() {
        // Gains are shown as "x" followed by the number, for example "x20", while the title is
        // passed as a text ID with UseTextID.
        Utils.SetClipText(guiMovieClip, TAG_MC_TEXT_GAIN_LOVE, "x" + m_loveGain.ToString(), Utils.TextFlag.None);
        Utils.SetClipText(guiMovieClip, TAG_MC_TEXT_GAIN_COINS, "x" + m_coinGain.ToString(), Utils.TextFlag.None);
		Utils.SetClipText(guiMovieClip, TAG_MC_TEXT_TITLE, "txt_popup_share_visit_title", Utils.TextFlag.UseTextID);
	}
	
	private void InitAvatars() {
		UMovieClipBase[] avatarPlayerHolders = guiMovieClip.FindAllByTag(TAG_MC_AVATAR_PLAYER);
		if (avatarPlayerHolders != null) {
            // On low-memory devices the avatar holders are hidden instead of building avatars; the
            // friend holders below follow the same rule.
            if (MobileCapabilities.HasLowMemory) {
                foreach (UMovieClipBase it in avatarPlayerHolders) {
                    it.Visible = false;
                }
            }
            else {
                AvatarDesc ad = new AvatarDesc(Main.Instance.Player, 35f, true);
                AvatarHelper.createAvatar(avatarPlayerHolders, ad);
            }
		}
		
		UMovieClipBase[] avatarFriendHolders  = guiMovieClip.FindAllByTag(TAG_MC_AVATAR_FRIEND);
		if (avatarFriendHolders != null) {
            if (MobileCapabilities.HasLowMemory) {
                foreach (UMovieClipBase it in avatarFriendHolders) {
                    it.Visible = false;
                }
            }
            else {
                AvatarDesc ad = new AvatarDesc(m_friendModel, 35f, true);
                AvatarHelper.createAvatar(avatarFriendHolders, ad);
            }
		}
	}

    #region CALLBACKS

    private bool OnBtnClose(object o) {
        ClosePopup();
        return true;
    }

    #endregion CALLBACKS

    #endregion PopupBase Overrided methods
}
