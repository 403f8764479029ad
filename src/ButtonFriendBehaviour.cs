/*
 * Runs one entry in a row of friend buttons. Each instance either clones a per-type prototype
 * GUIButton from a static list (InitButtonFriend) or adopts a button it is given
 * (AttachButtonFriend), then wires hover, out and click callbacks on the main button and its
 * optional sub-buttons. A static IBuddiesState, when set, is asked to hide other tooltips and may
 * refuse a selection before this button's tooltip opens. SetFriendPlayerModel fills the name,
 * level and XP layers, and Update refreshes the free-gift and waste icons every frame, plus the
 * gift gauge while a friend tooltip is open. Prototypes must be registered with
 * SetGUIButtonPrototype before InitButtonFriend can clone anything.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MelviFen.Unity;

/// <summary>
/// Behaviour for a friend button in the wb frame
/// </summary>
public class ButtonFriendBehaviour : MonoBehaviour {

    /// <summary>
    /// The enum values double as indices into the prototype list (NONE 0, CARO 1, FRIEND 2, INVITE
    /// 3), so reordering them changes which prototype each type picks.
    /// </summary>
    public enum TYPE {
        NONE,
        CARO,
        FRIEND,
        INVITE
    }

    /// <summary>
    /// ConfigureGUIButton writes this into the Y of the button's collider size and keeps the X and
    /// Z the button already had.
    /// </summary>
    private const float BTN_FRIEND_SIZE_COLLIDER_Y = 130.0f;
    
    //OnOut btn Time to vanish
    private const float ACTIONS_TOOLTIP_VANISH_DURATION = 0.0f;

    // MovieClip Tag
    private const string MC_GAUGE_GIFT = "mc_tooltip_gauge";
    /// <summary>
    /// Clips with this tag get the "+gain" text on invite buttons in ConfigureInviteGUIButton.
    /// </summary>
    private const string TXT_INVITE_GAIN = "txt_nbr_reward";    
    /// <summary>
    /// The same tag serves SetName for the friend's name and ConfigureInviteGUIButton, which swaps
    /// in a fixed text id.
    /// </summary>
    private const string TXT_BUDDY_NAME = "mc_txt_buddy_name";
    private const string TXT_LEVEL_BUDDY = "txt_nbr_xp_buddy";
    
    // MovieClip Layer Names
    private const string LAYER_BTN_PROFILE = "layer_btn_profile";
    private const string LAYER_BTN_VISIT = "layer_btn_visit";
    private const string LAYER_BTN_INVITE = "bnt_invite";
    private const string LAYER_BTN_GIFT = "layer_btn_gift";
    private const string LAYER_GIFT_GAUGE = "layer_gift_gauge";
    private const string CLIP_GIFT_GAUGE = "mc_tooltip_gauge";
    /// <summary>
    /// Backing layer shown for CARO, INVITE and for friends whose model passes HavePerfectManGame.
    /// </summary>
    private const string LAYER_GRAPH_01 = "grph_tooltip_01";
    /// <summary>
    /// Backing layer shown instead of the first one for friends without HavePerfectManGame,
    /// together with the invite button.
    /// </summary>
    private const string LAYER_GRAPH_02 = "grph_tooltip_02";
    private const string LAYER_XP_TXT = "layer_mc_txt_nbr_xp_buddy";
    private const string LAYER_XP_ICON = "layer_xp_icon";
    
    // GUIButton Names
    private const string BTN_VISIT = "btn_visit";
    private const string BTN_GIFT = "btn_gift";
    private const string BTN_INVITE = "btn_invite";
    private const string BTN_PROFILE = "btn_profile";

    /// <summary>
    /// Set by InitButtonFriend or AttachButtonFriend; it picks the prototype, the tooltip layers
    /// ShowActionsTooltip reveals and what a click on the main button does.
    /// </summary>
    private TYPE m_type;
    /// <summary>
    /// Root of the cloned prototype, owned by this behaviour: destroyed when a new clone is made
    /// and in OnDestroy. It stays null for attached buttons, so SetButtonPosition does nothing for
    /// them.
    /// </summary>
    private GameObject m_GUIButtonGameObject;
    private GUIButton m_GUIButton;
    private PlayerModel m_friendPlayerModel;
    /// <summary>
    /// Set by OnOutBuddy and cleared by OnBuddyOver and HideActionsToolTip; while true, Update adds
    /// frame time to the timer below.
    /// </summary>
    private bool m_startVanishActionsToolTip;
    private float m_timerVanishActionsToolTip;
    /// <summary>
    /// True only while a FRIEND tooltip with visit and profile buttons is open; it makes
    /// UpdateGiftGraph redraw the gauge or gift button each frame.
    /// </summary>
    private bool m_updateGiftGraph;

	public TYPE GetButtonType(){
        return m_type;	
	}
    /// <summary>
    /// Shared by every instance; when it is null, tooltips open without closing the others and no
    /// selection can be refused.
    /// </summary>
    public static void SetBuddiesState(IBuddiesState _BuddiesState) {
        m_BuddiesState = _BuddiesState;
    }

    /// <summary>
    /// The list is padded with nulls up to the enum index, e.g. registering INVITE (3) first on an
    /// empty list adds four nulls and stores the prototype at index 3; registering a type again
    /// replaces its entry.
    /// </summary>
    public static void SetGUIButtonPrototype(TYPE _type, GUIButton _GUIButtonPrototype) {
        while (m_GUIButtonPrototypeList.Count <= (int)_type) {
            m_GUIButtonPrototypeList.Add(null);
        }

        m_GUIButtonPrototypeList[(int)_type] = _GUIButtonPrototype;

        if (_GUIButtonPrototype != null) {
            // Type-specific setup is done once on the prototype, so every clone made later by
            // CreateGUIButtonFriend inherits it.
            if (_type == TYPE.INVITE) {
                ConfigureInviteGUIButton(_GUIButtonPrototype);
            } else if (_type == TYPE.FRIEND) {
                // Translate is relative, so registering the same FRIEND prototype twice moves the
                // XP layers by 0.5 on Z twice.
                UMovieClipLayer LayerXPIcon = _GUIButtonPrototype.GetMovieClip().GetLayer(LAYER_XP_ICON);
                if (LayerXPIcon != null) {
                    LayerXPIcon.transform.Translate(new Vector3(0, 0, -0.5f));
                }

                UMovieClipLayer LayerXPTxt = _GUIButtonPrototype.GetMovieClip().GetLayer(LAYER_XP_TXT);
                if (LayerXPTxt != null) {
                    LayerXPTxt.transform.Translate(new Vector3(0, 0, -0.5f));
                }

            } else if (_type == TYPE.CARO) {

            }
            // The prototype itself is hidden; ConfigureGUIButton makes each clone visible again.
            _GUIButtonPrototype.GetMovieClip().Visible = false;
        }
    }

    /// <summary>
    /// Indexed by (int)TYPE; slots for types never registered hold null.
    /// </summary>
    private static List<GUIButton> m_GUIButtonPrototypeList = new List<GUIButton>();

    /// <summary>
    /// Returns null both for indices past the end of the list and for padded, unregistered slots.
    /// </summary>
    public static GUIButton GetGUIButtonFriendPrototype(TYPE _type){
        if(m_GUIButtonPrototypeList.Count > (int)_type){
            return m_GUIButtonPrototypeList[(int)_type];
        }
        return null;
    }

	/// <summary>
	/// Takes the cloned button hierarchy down with this behaviour; an attached button is not
	/// tracked here, so it survives.
	/// </summary>
	public virtual void OnDestroy(){
        Destroy(m_GUIButtonGameObject);
	}
    
    //---------------------

    private void Update() {

        //check timer for afk action
        if (m_startVanishActionsToolTip) {
            m_timerVanishActionsToolTip += Time.deltaTime;
        }
        
        // Both refreshes run every frame, whether or not the tooltip is open; each skips its work
        // when the clip lacks the layers it needs.
        UpdateGiftGraph();
        UpdateWasteGraph();
    }

    /// <summary>
    /// The type must be stored before CreateGUIButtonFriend looks up the prototype, and the
    /// position can only be applied once the clone exists.
    /// </summary>
    public void InitButtonFriend(TYPE _type, Vector3 _position) {
        m_type = _type;
        CreateGUIButtonFriend();
        SetButtonPosition(_position);
    }

    private static IBuddiesState m_BuddiesState = null;

    /// <summary>
    /// The given button is configured in place; since it does not come from SetGUIButtonPrototype,
    /// the invite text setup is run on it here.
    /// </summary>
    public void AttachButtonFriend(TYPE _type, GUIButton _button) {
        m_type = _type;
        m_GUIButton = _button;
        ConfigureGUIButton();

        if(_type == TYPE.INVITE){
            ConfigureInviteGUIButton(_button);
        }
    }

    
    //-------------------------
    //--
    private void CreateGUIButtonFriend() {
        //clear previous button if needed
        Destroy(m_GUIButtonGameObject);
        // Cleared so that, when no prototype is registered for the type, later calls see a null
        // button and skip their work.
        m_GUIButton = null;

        GUIButton m_prototypeButton = GetGUIButtonFriendPrototype(m_type);
        if (m_prototypeButton != null) {
            // The prototype's parent is cloned rather than the button, so its siblings come along;
            // the button is then expected as the first child of the clone.
            m_GUIButtonGameObject = Instantiate(m_prototypeButton.transform.parent.gameObject) as GameObject;
            m_GUIButtonGameObject.transform.parent = gameObject.transform; //set parent
            // Local position and scale are reset so that SetButtonPosition places the clone
            // relative to this object.
            m_GUIButtonGameObject.transform.localPosition = Vector3.zero;
            m_GUIButtonGameObject.transform.localScale = Vector3.one;
            
            m_GUIButton = m_GUIButtonGameObject.transform.GetChild(0).GetComponent<GUIButton>();
            ConfigureGUIButton();
        }

        // Runs even when no prototype was found; with a null button it only resets the tooltip
        // flags and timer.
        HideActionsToolTip();
    }

    private void ConfigureGUIButton() {
        if (m_GUIButton == null) return;

        m_GUIButton.GetMovieClip().Visible = true; //activate can be useful because button can be desactivate from prototype view

        // On the main button, up opens the tooltip (or invites for INVITE), out starts the vanish
        // timer and over stops it; the sub-buttons below share the same out and over handlers, so
        // moving onto them keeps the tooltip counted as hovered.
        m_GUIButton.SetCallBack(GUIManager.GUI_ELEM_TYPE.FOOTER_BUDDY
            , new CallBackBtnMethod(OnBuddyUp)
            , null
            , null
            , new CallBackBtnMethod(OnOutBuddy)
            , new CallBackBtnMethod(OnBuddyOver)
            , null);

        //Hiden by default
        HideActionsToolTip();

        //ActionsToolTip
        UMovieClipBase ActionsToolTip = m_GUIButton.GetMovieClip().FindByTag(BTN_PROFILE);
        // Each sub-button is optional: a missing tag or a clip without a GUIButton is skipped.
        if (ActionsToolTip != null) {
            GUIButton m_btn = ActionsToolTip.GetComponent<GUIButton>();
            if (m_btn != null) {
                m_btn.SetCallBack(GUIManager.GUI_ELEM_TYPE.FOOTER_BUDDY
                , new CallBackBtnMethod(OnProfile)
                , null
                , null
                , new CallBackBtnMethod(OnOutBuddy)
                , new CallBackBtnMethod(OnBuddyOver)
                , null);
            }
        }

        ActionsToolTip = m_GUIButton.GetMovieClip().FindByTag(BTN_VISIT);
        if (ActionsToolTip != null) {
            GUIButton m_btn = ActionsToolTip.GetComponent<GUIButton>();
            if (m_btn != null) {
                m_btn.SetCallBack(GUIManager.GUI_ELEM_TYPE.FOOTER_BUDDY
                , new CallBackBtnMethod(OnVisit)
                , null
                , null
                , new CallBackBtnMethod(OnOutBuddy)
                , new CallBackBtnMethod(OnBuddyOver)
                , null);
            }
        }

        ActionsToolTip = m_GUIButton.GetMovieClip().FindByTag(BTN_GIFT);
        if (ActionsToolTip != null) {
            GUIButton m_btn = ActionsToolTip.GetComponent<GUIButton>();
            if (m_btn != null) {
                m_btn.SetCallBack(GUIManager.GUI_ELEM_TYPE.FOOTER_BUDDY
                , new CallBackBtnMethod(OnGift)
                , null
                , null
                , new CallBackBtnMethod(OnOutBuddy)
                , new CallBackBtnMethod(OnBuddyOver)
                , null);
            }
        }

        UMovieClipBase[] giftGauges = m_GUIButton.GetMovieClip().FindAllByTag(MC_GAUGE_GIFT);
        if (giftGauges != null && giftGauges.Length > 0) {
            // Only the first gauge found gets a new GUIButton, with no click handler, so hovering
            // the gauge counts as hovering the buddy; each call of ConfigureGUIButton adds another
            // such component.
            GUIButton gaugeBtn = giftGauges[0].gameObject.AddComponent<GUIButton>();
            gaugeBtn.SetCallBack(GUIManager.GUI_ELEM_TYPE.FOOTER_BUDDY
                                                    , null //onUp
                                                    , null
                                                    , null
                                                    , new CallBackBtnMethod(OnOutBuddy)
                                                    , new CallBackBtnMethod(OnBuddyOver)
                                                    , null);
        }

        //Ajout d'un tooltip lié au bouton d'invitation
        if (m_type == TYPE.INVITE) {
            // A ToolTipLauncher is added on every call for INVITE buttons; its text is filled by
            // CallBackInvitTooltipLauncher.
            ToolTipLauncher tooltipLauncher = m_GUIButton.gameObject.AddComponent<ToolTipLauncher>();
            tooltipLauncher.SetParameters(GUIManager.TOOLTIP.ToolTip2Top, -1.0f, -1.0f, new ToolTip.ToolTipParameters(string.Empty, -1.0f), CallBackInvitTooltipLauncher);
        }

        ActionsToolTip = m_GUIButton.GetMovieClip().FindByTag(BTN_INVITE);
        if (ActionsToolTip != null) {
            GUIButton m_btn = ActionsToolTip.GetComponent<GUIButton>();
            if (m_btn != null) {
                m_btn.SetCallBack(GUIManager.GUI_ELEM_TYPE.FOOTER_BUDDY
                , new CallBackBtnMethod(OnBtnInvite)
                , null
                , null
                , new CallBackBtnMethod(OnOutBuddy)
                , new CallBackBtnMethod(OnBuddyOver)
                , null);
            }
        }

        //extend hitcollider for beacon
        Vector3 BtnSizeCollider = m_GUIButton.SizeCollider;
        // Only the height of the hit area changes; its centre is moved to X and Y 0 while its Z is
        // kept.
        BtnSizeCollider.y = BTN_FRIEND_SIZE_COLLIDER_Y;
        m_GUIButton.SizeCollider = BtnSizeCollider;
        m_GUIButton.PosCollider = new Vector3(0, 0, m_GUIButton.PosCollider.z);
        
        // The waste, waste-effect and gift layers are cached here and hidden; UpdateWasteGraph and
        // UpdateGiftGraph set them from the player model on later frames.
        m_layerWaste = m_GUIButton.GetMovieClip().GetLayer("layer_clean_icon");
        if (m_layerWaste != null)
            m_layerWaste.Visible = false;

        //layer for apparition effect
        m_layerWasteFx = m_GUIButton.GetMovieClip().GetLayer("layer_clean_apparition");
        if (m_layerWasteFx != null)
            m_layerWasteFx.Visible = false;

        m_layerFreeGift = m_GUIButton.GetMovieClip().GetLayer("layer_gift");
        if (m_layerFreeGift != null)
            m_layerFreeGift.Visible = false;
    }

    //---Prototype Configure

    private static void ConfigureInviteGUIButton(GUIButton btn) {
        //new guest name for invite
        UMovieClipBase[] invitName = btn.GetMovieClip().FindAllByTag(TXT_BUDDY_NAME);
        // Every text under each name clip gets the same text id, so invite buttons show a fixed
        // label instead of a friend's name.
        foreach (UMovieClipBase item in invitName) {
            UMovieClipText[] texts = item.GetComponentsInChildren<UMovieClipText>(true);
            foreach (UMovieClipText clip in texts) {
                clip.textId = "txt_txt_new_buddy_name";
            }
        }

        UMovieClipBase[] invitGains = btn.GetMovieClip().FindAllByTag(TXT_INVITE_GAIN);
        if (invitGains != null) {
            //get the gain amount to show !
            string gainAmount = string.Empty;
            //find gain in bonus box
            ItemModel item = ItemModel.GetItemModel(1234u);
            if (item !=null) {
                gainAmount = "+" + item.GainValue.ToString();
            }

            foreach (UMovieClipBase invitGain in invitGains)
            {
                UMovieClipText[] texts = invitGain.GetComponentsInChildren<UMovieClipText>(true);
                foreach (UMovieClipText clip in texts) {
                    clip.SetText(gainAmount);
                }
            }
        }
    }

    //-----------

    private bool OnBuddyUp(object _param) {
        // INVITE buttons open no tooltip: other tooltips are closed and the invite is sent at
        // once.
        if (m_type == TYPE.INVITE) {
            if(m_BuddiesState != null){
                m_BuddiesState.HideActionsToolTip();
            }
            OnBtnInvite(null);
        } else {
            ShowActionsTooltip();
        }
        return true;
    }

    /// <summary>
    /// Leaving does not hide the tooltip; it only restarts the vanish timer from 0.
    /// </summary>
    private bool OnOutBuddy(object _param) {
        m_timerVanishActionsToolTip = 0;
        m_startVanishActionsToolTip = true;
        return true;
    }

    private bool OnBuddyOver(object _param) {
        m_timerVanishActionsToolTip = 0;
        m_startVanishActionsToolTip = false;
        return true;
    }

    private bool OnBtnInvite(object _param) {

        HoneyTracksUtil.UIInviteFriend("Click");

        // Order of choice: invite the bound friend by platform id; without a friend, invite
        // everyone when the session is a Facebook Connect one; otherwise ask the session to
        // migrate.
        if (m_friendPlayerModel != null) {
            FacebookUtilSDK.InviteFriend(m_friendPlayerModel.idPlateform);
        } else if (MobileSession.ActiveSessionType == MobileSessionType.FacebookConnect) {
            FacebookUtilSDK.InviteAllFriends();
        } else {
            MobileSession.AskMigrate();
        }

        return true;
    }

    private bool OnVisit(object _param) {
        if (m_friendPlayerModel != null) {
            // A friend without the app gets an invitation instead of a visit; with the app, the
            // state is told before the visit starts.
            if (!m_friendPlayerModel.possessApp) {
                //send notification
                FacebookUtilSDK.InviteFriend(m_friendPlayerModel.idPlateform);
            } else {
                if(m_BuddiesState != null){
                    m_BuddiesState.OnVisitFriend(m_friendPlayerModel);
                }
                Main.Instance.VisitFriend(m_friendPlayerModel);
            }
        }
        // The tooltip is hidden in every case, even when no friend is bound.
        HideActionsToolTip();
        return true;
    }

    private bool OnGift(object _param) {
        if (m_friendPlayerModel != null) {
            // The tooltip stays open; once the model reports it cannot send, UpdateGiftGraph swaps
            // the gift button for the gauge on the next frame.
            WSManager.Instance.SendFreeGiftLoveBox(Const.TYPE_GIFT.FROM_HUD_FRIEND, false, m_friendPlayerModel);
        }

        return true;
    }
        
    //----------------

    public void HideActionsToolTip() {
        // Stops the per-frame gauge refresh; each layer is hidden on its own and layers missing
        // from the clip are ignored.
        m_updateGiftGraph = false;
        m_timerVanishActionsToolTip = 0;
        m_startVanishActionsToolTip = false;

        if (m_GUIButton != null) {
            UMovieClipLayer actionTooltipPlat1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_GRAPH_01);
            if (actionTooltipPlat1 != null) {
                actionTooltipPlat1.Visible = false;
            }

            actionTooltipPlat1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_GRAPH_02);
            if (actionTooltipPlat1 != null) {
                actionTooltipPlat1.Visible = false;
            }

            //ActionsToolTip
            actionTooltipPlat1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_BTN_INVITE);
            if (actionTooltipPlat1 != null) {
                actionTooltipPlat1.Visible = false;
            }
            actionTooltipPlat1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_BTN_PROFILE);
            if (actionTooltipPlat1 != null) {
                actionTooltipPlat1.Visible = false;
            }
            actionTooltipPlat1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_BTN_VISIT);
            if (actionTooltipPlat1 != null) {
                actionTooltipPlat1.Visible = false;
            }
            actionTooltipPlat1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_BTN_GIFT);
            if (actionTooltipPlat1 != null) {
                actionTooltipPlat1.Visible = false;
            }

            actionTooltipPlat1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_GIFT_GAUGE);
            if (actionTooltipPlat1 != null) {
                actionTooltipPlat1.Visible = false;
            }
        }
    }

    /// <summary>
    /// True while UpdateGiftGraph has replaced the name text with gift timing text, so the real
    /// name is restored just once, through InitBtnFriendView, when that display stops.
    /// </summary>
    private bool m_isDebugInfo = false;

    public void ShowActionsTooltip() {

        //Hide others first
        if(m_BuddiesState != null){
            // Other tooltips are closed even when this button has no GUIButton and nothing of its
            // own will be shown.
            m_BuddiesState.HideActionsToolTip();
        }
        
        if (m_GUIButton != null) {
            // Without a state the selection is allowed; with one, a false OnSelectFriend leaves
            // every layer hidden.
            if (m_BuddiesState == null || m_BuddiesState.OnSelectFriend(this)) {

                if (m_type == TYPE.CARO) {
                    UMovieClipLayer actionTooltip1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_GRAPH_01);
                    if (actionTooltip1 != null) {
                        actionTooltip1.Visible = true;
                    }

                    actionTooltip1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_BTN_VISIT);
                    if (actionTooltip1 != null) {
                        actionTooltip1.Visible = true;
                    }

                    actionTooltip1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_BTN_PROFILE);
                    if (actionTooltip1 != null) {
                        actionTooltip1.Visible = true;
                    }

                } else if (m_type == TYPE.INVITE) {
                    UMovieClipLayer actionTooltip1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_GRAPH_01);
                    if (actionTooltip1 != null) {
                        actionTooltip1.Visible = true;
                    }

                    actionTooltip1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_BTN_INVITE);
                    if (actionTooltip1 != null) {
                        actionTooltip1.Visible = true;
                    }
                } else if (m_type == TYPE.FRIEND) {
 
                    // A FRIEND button with no bound model shows nothing.
                    if (m_friendPlayerModel != null) {

                        
                        // Friends passing HavePerfectManGame get backing 01 with visit and profile
                        // buttons and the gift area; the others get backing 02 with an invite
                        // button.
                        if (m_friendPlayerModel.HavePerfectManGame()) { 
                            UMovieClipLayer actionTooltip1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_GRAPH_01);
                            if (actionTooltip1 != null) {
                                actionTooltip1.Visible = true;
                            }

                            actionTooltip1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_BTN_VISIT);
                            if (actionTooltip1 != null) {
                                actionTooltip1.Visible = true;
                            }
                            actionTooltip1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_BTN_PROFILE);
                            if (actionTooltip1 != null) {
                                actionTooltip1.Visible = true;
                            }
                            m_updateGiftGraph = true;
                            // Called at once instead of waiting for Update, so the gift button or
                            // gauge appears in the same frame as the rest of the tooltip.
                            UpdateGiftGraph();
                        } else {
                            UMovieClipLayer actionTooltip1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_GRAPH_02);
                            if (actionTooltip1 != null) {
                                actionTooltip1.Visible = true;
                            }

                            actionTooltip1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_BTN_INVITE);
                            if (actionTooltip1 != null) {
                                actionTooltip1.Visible = true;
                            }
                        }
                    }
                }
            }
        }
    }






    //---------------------

    public void UpdateInfoPlayer(string _idAsk, string _name) {

        // Only the button bound to the matching platform id takes the name; it is stored so that
        // InitBtnFriendView later uses the facebookName branch.
        if (m_friendPlayerModel != null && m_friendPlayerModel.idPlateform == _idAsk) {
            m_friendPlayerModel.facebookName = _name;

            SetFriendNameAndLevel(_name, m_friendPlayerModel.level);
        }

    }

    private void SetFriendNameAndLevel(string _nameFriend, int _levelFriend) {
        SetName(_nameFriend);
        SetLevel(_levelFriend);        
    }

    private void SetLevel(int _levelFriend) {
        if (m_GUIButton == null) {
            Debug.LogError("Button is null for level " + _levelFriend);
            return;
        }
        UMovieClip clipBtn = m_GUIButton.GetMovieClip();
        if (clipBtn == null) {
            Debug.LogError("clipBtn is null" );
            return;
        }

        UMovieClipBase[] levelFriend = clipBtn.FindAllByTag(TXT_LEVEL_BUDDY);
        string level = string.Empty;

        // Levels of 0 or below show an empty text; 12 shows "12".
        if (_levelFriend > 0) {
            level = _levelFriend.ToString();
        }
        
        Utils.SetTabClipText(levelFriend, level);
    }

    private void SetName(string _nameFriend) {
        if (m_GUIButton == null) {
            Debug.LogError("Button is null for name " + _nameFriend);
            return;
        }

        UMovieClip clipBtn = m_GUIButton.GetMovieClip();
        if (clipBtn == null) {
            Debug.LogError("clipBtn is null");
            return;
        }

        UMovieClipBase[] FriendName = clipBtn.FindAllByTag(TXT_BUDDY_NAME);        
        // Names go through the autofit variant, while levels use plain SetTabClipText.
        Utils.SetTabClipTextAutofit(FriendName, _nameFriend);
    }
        
    //--------------
    
    private void InitBtnFriendView() {
        if (m_GUIButton == null) {
            return;
        }
        // Shows the button again, in case SetVisible(false) had hidden it.
        m_GUIButton.Visible = true;

        //playerModel, idFriend, lvlFriend
        if (m_friendPlayerModel != null) {
            // Name choice: IsCapucine uses perfectManName; else a non-empty facebookName; else
            // Facebook friends get a request and their texts stay as they are until
            // UpdateInfoPlayer is called with their id; everyone else shows "NoName".
            if (m_friendPlayerModel.IsCapucine) {
                SetFriendNameAndLevel(m_friendPlayerModel.perfectManName, m_friendPlayerModel.level);
            } else if (m_friendPlayerModel.facebookName != string.Empty) {
                SetFriendNameAndLevel(m_friendPlayerModel.facebookName, m_friendPlayerModel.level);
            } else if (m_friendPlayerModel.plateformType == PlayerModel.PlateformFromType.FACEBOOK) {
                FacebookUtilSDK.GetFriendInfo(m_friendPlayerModel.idPlateform);
            } else {
                SetFriendNameAndLevel("NoName", m_friendPlayerModel.level);
            }
            // The XP icon, text and level texts show only for friends passing HavePerfectManGame,
            // and are hidden when no friend is bound.
            EnableXPInfo(m_friendPlayerModel.HavePerfectManGame());

        } else {
            EnableXPInfo(false);
        }
    }

    /// <summary>
    /// The view is refreshed at once; passing null hides the XP info but leaves the previous name
    /// text in place.
    /// </summary>
    public void SetFriendPlayerModel(PlayerModel _friendPlayerModel) {
        m_friendPlayerModel = _friendPlayerModel;
        InitBtnFriendView();
    }

    public PlayerModel GetFriendPlayerModel() {
        return m_friendPlayerModel;
    }

    public void SetButtonPosition(Vector3 _position) {
        if (m_GUIButtonGameObject != null) {
            m_GUIButtonGameObject.transform.localPosition = _position;
        }
    }

    public GUIButton GetGUIButton(){
        return m_GUIButton;
    }

    public void SetVisible(bool _visible) {
        if (m_GUIButton != null) {
            m_GUIButton.Visible = _visible;
        }
    }

    /// <summary>
    /// These three layers are cached by ConfigureGUIButton and stay null when the clip lacks them,
    /// which switches the matching refresh off.
    /// </summary>
    private UMovieClipLayer m_layerFreeGift;
    private UMovieClipLayer m_layerWaste;
    private UMovieClipLayer m_layerWasteFx;
    /// <summary>
    /// False until the first refresh, so that the first call writes the layer's visibility even
    /// when it matches the default.
    /// </summary>
    private bool m_isLayerWasteInit = false;
    private bool m_previousWasteVisible = false;

    public void UpdateWasteGraph() {
        if (m_layerWaste != null) {
            bool wasteVisibe = false;
            if (m_friendPlayerModel != null) {
                wasteVisibe = m_friendPlayerModel.IsVisitWaste();
            }

            // Visibility is written only on change, e.g. false then true makes the icon visible,
            // and later frames that still read true write nothing.
            if (!m_isLayerWasteInit || wasteVisibe != m_previousWasteVisible) {
                m_layerWaste.Visible = wasteVisibe;
                m_previousWasteVisible = wasteVisibe;

                m_isLayerWasteInit = true;
            }
        }

    }

    public void UpdateGiftGraph() {
        
        //this layer is switch for animation !
        if (m_layerFreeGift != null) {
            // The gift icon shows when the model can send a free gift and no default gift is
            // pending; without a model it is hidden. Unlike the waste icon it is written every
            // frame.
            bool isVisible = false;
            if (m_friendPlayerModel != null) {
                isVisible = m_friendPlayerModel.IsCanSendFreeGift() && !m_friendPlayerModel.isDefaultGiftSending;
            }

            m_layerFreeGift.Visible = isVisible;
        }

        // While an AIViewer instance exists, the name text is replaced with gift timing text:
        // "Wait WB Response" while a default gift is pending, otherwise the time left with three
        // decimals.
        if (AIViewer.instance != null) {
            if (m_friendPlayerModel != null) {
                double rest = (Main.Instance.ActualTime - m_friendPlayerModel.lastTimeGift);
                if (m_friendPlayerModel.isDefaultGiftSending) {
                    m_isDebugInfo = true;
                    SetName("Wait WB Response");
                } else if (rest > 0 && m_friendPlayerModel.lastTimeGift > 0) { // we want to display it only after when have been received
                    m_isDebugInfo = true;
                    // E.g. timeBetweenGift 3600 and 600 elapsed since the last gift gives
                    // "3000.000"; once the elapsed time passes the interval the value goes
                    // negative.
                    double moreTime = GDModel.instance.timeBetweenGift - rest;                
                    SetName(moreTime.ToString("F3"));
                } else {
                    // Restores the name, level and XP texts once when the timing text stops
                    // showing.
                    if (m_isDebugInfo) {
                        m_isDebugInfo = false;
                        InitBtnFriendView();
                    }

                }
            } else {
                if (m_isDebugInfo) {
                    m_isDebugInfo = false;
                    InitBtnFriendView();
                }
            }
        } else {
            if (m_isDebugInfo) {
                m_isDebugInfo = false;
                InitBtnFriendView();
            }
        }
        


        if (m_updateGiftGraph) {
            double tempsRestant = (Main.Instance.ActualTime - m_friendPlayerModel.lastTimeGift);

            //si il ne peut pas envoyer de cadeau 
            if (!m_friendPlayerModel.IsCanSendFreeGift() || m_friendPlayerModel.isDefaultGiftSending) {

                UMovieClipLayer actionTooltipG1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_GIFT_GAUGE);
                if (actionTooltipG1 != null) {
                    actionTooltipG1.Visible = true;

                    UMovieClipBase[] giftGauges = m_GUIButton.GetMovieClip().FindAllByTag(MC_GAUGE_GIFT);
                    foreach (UMovieClip giftGauge in giftGauges) {
                        // Wrap mode is set to Clamp and playback stopped so the gauge holds the
                        // frame chosen below instead of playing on.
                        Utils.SetWrapAnimationRecursively(giftGauge.gameObject, WrapMode.Clamp);
                        giftGauge.Stop();

                         
                        float timeGauge = 0;
                        if (!m_friendPlayerModel.isDefaultGiftSending) {
                            // The gauge position is the elapsed fraction of the interval, e.g. 900
                            // of 3600 gives 0.25; a pending gift forces 0, and Clamp01 keeps the
                            // value between 0 and 1.
                            timeGauge = (float)(tempsRestant / GDModel.instance.timeBetweenGift);
                        }
                        timeGauge = Mathf.Clamp01(timeGauge);
                        giftGauge.SetAnimationTime(timeGauge);
                    }
                }

                actionTooltipG1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_BTN_GIFT);
                if (actionTooltipG1 != null) {
                    actionTooltipG1.Visible = false;
                }
            } else {
                UMovieClipLayer actionTooltipG1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_GIFT_GAUGE);
                if (actionTooltipG1 != null) {
                    actionTooltipG1.Visible = false;
                }

                actionTooltipG1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_BTN_GIFT);
                if (actionTooltipG1 != null) {
                    actionTooltipG1.Visible = true;
                }
            }
        }
    }

    private void EnableXPInfo(bool _enable) {

        // Each missing piece is logged and the method returns without touching any layer.
        if (m_GUIButton == null) {
            Debug.LogError("Button is null for EnableXPInfo " + _enable);
            return;
        }
        UMovieClip clipBtn = m_GUIButton.GetMovieClip();
        if (clipBtn == null) {
            Debug.LogError("clipBtn is null");
            return;
        }


        UMovieClipLayer picto1 = m_GUIButton.GetMovieClip().GetLayer(LAYER_XP_ICON);
        if (picto1 != null) {
            picto1.Visible = _enable;
        }

        UMovieClipLayer picto2 = m_GUIButton.GetMovieClip().GetLayer(LAYER_XP_TXT);
        if (picto2 != null) {
            picto2.Visible = _enable;
        }

        UMovieClipBase[] txtLevelBuddy = clipBtn.FindAllByTag(TXT_LEVEL_BUDDY);
        if (txtLevelBuddy != null) {
            foreach (UMovieClipBase clipLevel in txtLevelBuddy) {
                if (clipLevel == null) {
                    continue;
                }

                // Every level text under each tagged clip is toggled together with the icon and
                // text layers, including inactive children.
                UMovieClipText[] texts = clipLevel.GetComponentsInChildren<UMovieClipText>(true);
                if (texts != null) {
                    foreach (UMovieClipText text in texts) {
                        if (text != null) {
                            text.Visible = _enable;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The tooltip closes first; the profile popup opens only for a bound friend who has the app.
    /// </summary>
    private bool OnProfile(object _param) {
        HideActionsToolTip();
        if (m_friendPlayerModel != null && m_friendPlayerModel.possessApp) {
            PopupManager.instance.OpenPopup("popup_profile", new object[] { m_friendPlayerModel });
        }
        return true;
    }

    //-----

    /// <summary>
    /// special fonction for managing charactere [value] in tooltip text
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private bool CallBackInvitTooltipLauncher(ToolTipLauncher obj) {
        // Unity's object test makes this false for a null or destroyed launcher, in which case the
        // text is left alone.
        if (obj) {
            string tooltipTxt = MelviFen.Unity.UTextManager.GetText("txt_tooltip_invite_buddy");
            // An empty result from the text manager falls back to the built-in sentence, which
            // still contains the [value] placeholder.
            if (tooltipTxt == string.Empty) {
                tooltipTxt = "Invite un ami et gagne [value] pieces ! ";
            }

            string gainAmount = string.Empty;
            //find gain in bonus box
            ItemModel item = ItemModel.GetItemModel(1234u);
            if (item != null) {
                gainAmount = item.GainValue.ToString();
            }

            tooltipTxt = tooltipTxt.Replace("[value]", gainAmount);
            // The final text is written into the launcher's own parameter object, which it then
            // uses for display.
            obj.GetParameters().customTxt = tooltipTxt;
        }
        return true;
    }


}
