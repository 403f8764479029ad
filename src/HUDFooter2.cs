/*
 * Builds and runs the bottom HUD footer. It loads a prefab, finds its movie-clip layers and
 * buttons by tag or name, wires button callbacks and anchors parts of the footer to the screen
 * edges. SetParam starts InitRoutine, which calls Init; Init sets up the avatar, the moving
 * layers, the buttons, the footer state handlers and the layout, then starts the portrait and
 * out-note coroutines. Freeze and UnFreeze set m_notFreeze, which gates the skills, mall and
 * state-change actions. Update then times the wish bubble through its appear, loop and end phases.
 * SetParam must run before the other public methods, because guiMovieClip and most cached
 * references are only assigned in Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MelviFen.Unity;

public class HUDFooter2 : GUIElemBase
{
    /// <summary>
    /// Each value indexes m_listFooterState, and TOTAL_STATE gives that array's length in Init.
    /// </summary>
    public enum FooterState
    {
        BUDDIES=0,
        BUILDSHOP,
        FURNITURESHOP,
        KIT,
        NEW,
        SKILLS_ITEMS,
        DECOR,
        TOTAL_STATE
    }

	private const float HUD_FOOTER_SCREEN_DECALX = 0.0f;
	private const float HUD_FOOTER_DECAL_BORD = 0.0f;
	
    /// <summary>
    /// Local position set on the footer root in SetParam, and the base from which UpdateScreen
    /// shifts the footer left when the background is stretched.
    /// </summary>
    public static readonly Vector3 HUD_FOOTER_POSITION = new Vector3(-480f, 320f, 900f);
    private readonly Vector3 PORTRAIT_PLANE_POSITION = new Vector3(0f, 0f, 0f - HUD_FOOTER_SCREEN_DECALX);

    /// <summary>
    /// Prefab path loaded by InitRoutine; the instance becomes m_graphicObj and supplies
    /// guiMovieClip.
    /// </summary>
    private const string HUD_FOOTER = "Models/960x640/hud_footer/hud_footer_root";
    private const string HUD_FOOTER_SHOP = "Models/960x640/hud_shop_footer/hud_shop_footer_root";
    private const string PORTRAIT_PLANE_NAME = "CharacterPortrait";
    /// <summary>
    /// Edge size passed to createPlane for the portrait plane; the tap button and the wish preview
    /// use PORTRAIT_BUTTON_SIZE instead.
    /// </summary>
    private const float PORTRAIT_PLANE_SIZE = 70f;
    private const float PORTRAIT_BUTTON_SIZE = 40f;
    /// <summary>
    /// This tag finds the avatar clip in Init. It also names the tap button GameObject and sets
    /// that button's buttonName.
    /// </summary>
    private const string PORTRAIT_MOVIECLIP_TAG = "pm_avatar";

    private const string PM_NAME = "pm_name";
    private const string PM_ACCOUNT = "pm_account";

    /// <summary>
    /// The main wish clip's tag. Each sub-clip tag below belongs to one wish phase, and
    /// SetWishState maps the state names below to those sub-clips.
    /// </summary>
    protected const string MC_FX_WISHES_MAIN = "mc_fx_wishes";
    protected const string MC_FX_WISHES_APPEAR = "mc_fx_wishes_appear";
    protected const string MC_FX_WISHES_LOOP = "mc_fx_wishes_loop";
    protected const string MC_FX_WISHES_END = "mc_fx_wishes_end";
    protected const string MC_PREVIEW_ZONE_WISH = "mc_wish";
    protected const string WISH_APPEAR_STATE = "appear";
    protected const string WISH_LOOP_STATE = "loop";
    protected const string WISH_DISEAPEAR_STATE = "end";

    private const string MC_BG_ACCOUNT = "avatarcircle";
    private const string MC_PANEL_NAME = "mc_panel_name";
    protected const float WIN_ANIMATION = 1.0f;

    private const string MC_TXT_SHOP_NAME = "txt_shop_name";
    private const string MC_TXT_HOME_NAME = "txt_home_name";
    private const string LAYER_BTN_HOME = "layer_btn_home";
    private const string LAYER_BTN_MALL = "layer_btn_shop";

	private const string LAYER_BTN_FRIENDS = "layer_btn_friends";
	
    private const string LAYER_FOOTER_BACKGROUND = "layer_footer_background";
    private const string BACKGROUND_BOUT = "layer_footer_background_bout";
    private const string BACKGROUND_ENTETE_1 = "layer_footer_background_entete";
    private const string LAYER_SHOP = "layer_shop";

    private const string LAYER_RIBBON_1 = "layer_ribbon_1";
    private const string LAYER_RIBBON_4 = "layer_ribbon_4";
    private const string LAYER_RIBBON_5 = "layer_ribbon_5";

    private const string LAYER_BTN_MORE_GIFT = "layer_btn_more_gift";
    private const string LAYER_BTN_BOOSTER = "layer_btn_booster";
    public const string BTN_KIT = "btn_kit";
    public const string BTN_MALL = "btn_mall"; 
    public const string BTN_HOME = "btn_home";
    public const string BTN_CLOSE = "btn_close";
    
    public const string BTN_RESCUE = "btn_rescue";
    public const string BTN_CLEAN = "btn_clean";

    public const string BTN_AVATAR = "btn_avatar";
    private const string BTN_MORE_GIFT = "btn_more_gift";
    private const string BTN_BOOSTER = "btn_booster";

    public const string BTN_FRIENDS = "btn_friends";

    /// <summary>
    /// Tags and names for the note popup that shows while the perfect man is out: the clip itself,
    /// its countdown text layer, its name layer and the text key placed before the countdown.
    /// </summary>
    private const string OUT_CLIP_NAME = "mc_note_popup_footer";
    private const string OUT_LAYER_TEXT_NAME = "layer_txt_popup";
    private const string OUT_LAYER_NAME_NAME = "layer_note";
    private const string OUT_LAYER_TEXT_ID = "txt_txt_note_popup_2";
    
    private GameObject m_graphicObj;
    private GameObject m_shopObj;
    private PlayerModel m_playerInfo;
    private IFooterState[] m_listFooterState;
    private IFooterState m_currentState;
    /// <summary>
    /// Despite its name, this holds the current state's index; SetState compares against it to skip
    /// a switch to the state already shown.
    /// </summary>
    private FooterState m_oldStateIndex = FooterState.BUDDIES;
    private IBuddiesState m_buddiesState;
    /// <summary>
    /// Computed on every read, so it follows whatever player model was last given and is null while
    /// there is none.
    /// </summary>
    private Character m_myPerfectMan { get { return m_playerInfo == null ? null : m_playerInfo.perfectMan; } }

    //login perfect man hud-footer
    private UMovieClipBase m_pmAvatarClip;
    private UMovieClipBase m_pmName;
    private UMovieClipText[] m_pmNameText;
    private string m_namePm;
    private GameObject m_goBtnMall;
    private GameObject m_goBtnHome;
    private GameObject m_goBtnMoreGift;
    private GameObject m_goBtnBooster;
    private UMovieClipLayer m_layerBtnShop;
	private UMovieClipLayer m_layerBtnFriends;
    //disaster and clean layer
    private UMovieClipLayer m_layerBtnClean;
    private UMovieClip m_mcBtnClean;
    private GameObject m_btnRescue;
	private GameObject m_btnFriends;
    /// <summary>
    /// Parallel to m_originePosToMove: entry i of both lists refers to the same layer. Both lists
    /// are filled once in Init.
    /// </summary>
    private List<GameObject> m_gameObjectToMove;
    private List<Vector3> m_originePosToMove;
    /// <summary>
    /// Layers that UpdateScreen shifts right by the extra width gained when the background is
    /// stretched.
    /// </summary>
    private static readonly string[] LAYER_TO_MOVE = { BACKGROUND_BOUT, LAYER_BTN_BOOSTER, LAYER_BTN_MORE_GIFT, LAYER_RIBBON_4, LAYER_RIBBON_5, LAYER_SHOP, LAYER_BTN_HOME, LAYER_BTN_MALL };

    private UMovieClip m_bgAccount;
    private UMovieClip m_panelName;
    //Wish
    private UMovieClip m_wishClip;
    private UMovieClip m_wishCurrent;
    private UMovieClipBase m_wishPreviewZone;
    private ObjectPreview m_wishPreview;
    private bool m_wishIsFromMission = false;
    /// <summary>
    /// The wish phase started at m_wishStartAnimationTime on Main.Instance.ActualTime and lasts
    /// m_currentWishAnimationTime; the loop phase uses float.MaxValue so it never times out.
    /// </summary>
    private double m_wishStartAnimationTime;
    private float m_currentWishAnimationTime;
    //tap tap
    private GameObject m_portraitPlane;
    private GameObject m_portraitBtn;

    PopupBase m_popupSkills;
    //PM has run away ?
    bool m_isPMOut;
    UMovieClip m_outClip;
    UMovieClipText[] m_outLayerTexts;

    /// <summary>
    /// True from SetParam on; Freeze clears it, and while it is false the skills, mall and
    /// state-change callbacks do nothing.
    /// </summary>
    private bool m_notFreeze;

    #region Unity Callbacks

    /// <summary>
    /// Drives the wish bubble's timed phases. Appear moves to loop once its duration has passed.
    /// Loop never expires by time. End destroys the preview and hides the clip, so a later
    /// ShowPerfectManWish has to build a new preview.
    /// </summary>
    private void Update()
    {
        //Wish update for its life time
        if (m_wishClip != null && m_wishClip.Visible)
        {
            // Uses the same clock that SetWishState records at the start of each phase, so elapsed
            // time is measured from the last phase change.
            double elapsedTime = Main.Instance.ActualTime - m_wishStartAnimationTime;
            if (elapsedTime > m_currentWishAnimationTime)
            {
                //we were in-animation
                switch (m_wishClip.CurrentStateName)
                {
                    case WISH_APPEAR_STATE:
                        SetWishState(WISH_LOOP_STATE);
                        break;
                    case WISH_LOOP_STATE:
                        //no need
                        break;
                    case WISH_DISEAPEAR_STATE:
                        if (m_wishPreview != null)
                        {
                            Destroy(m_wishPreview);
                            m_wishPreview = null;
                        }
                        m_wishClip.Visible = false;
                        break;
                }
            }
        }
    }
    #endregion Unity Callbacks

    /// <summary>
    /// Registers this element with the GUI manager as the footer HUD type; guiType passes that type
    /// on to most button callbacks.
    /// </summary>
    public HUDFooter2() : base(GUIManager.GUI_ELEM_TYPE.FOOTER_HUD)
    {
    }

    /// <summary>
    /// Unity runs a started coroutine up to its first yield at once, so InitRoutine has already
    /// instantiated the prefab and run Init by the time this method returns.
    /// </summary>
    public void SetParam(Transform _parent, PlayerModel _playerModel)
    {
        name = "hud_footer";
        transform.parent = _parent;
        transform.localPosition = HUD_FOOTER_POSITION;
        m_playerInfo = _playerModel;
        m_notFreeze = true;

        StartCoroutine(InitRoutine());
    }

    private IEnumerator InitRoutine()
    {
        m_graphicObj = ResUtils.InstantiatePrefab(HUD_FOOTER, false);

        Init();
        yield return true;
    }

    /// <summary>
    /// Init
    /// </summary>
    private void Init()
    {
        // Parents the instantiated graphic under this object with a local z scale of 5; Init gives
        // the root the same scale at its end.
        m_graphicObj.transform.parent = this.gameObject.transform;
        m_graphicObj.transform.localPosition = Vector3.zero;
        m_graphicObj.transform.localScale = new Vector3(1, 1, 5);

        m_gameObjectToMove = new List<GameObject>();
        m_originePosToMove = new List<Vector3>();

        // Layer 11 is also given to the portrait plane, the tap button and the wish preview, so
        // everything the footer adds shares one layer.
        Utils.SetLayerRecursively(this.gameObject, 11);
        //init mc and buttons
        this.guiMovieClip = m_graphicObj.GetComponent<UMovieClip>();
        this.guiMovieClip.SetOutlineText(false, Const.DEFAULT_TEXT_OUTLINE_COLOR, 1);

        //hide pm's avatar from hud footer mc
        m_pmAvatarClip = this.guiMovieClip.FindByTag(HUDFooter2.PORTRAIT_MOVIECLIP_TAG);
		// Passing true includes inactive children, so every layer of the baked avatar art is
		// switched off, even hidden ones. The runtime portrait plane is later parented under this
		// same clip.
		if(m_pmAvatarClip != null)
		{
			UMovieClip[] avatarLayers = m_pmAvatarClip.transform.GetComponentsInChildren<UMovieClip>(true);
			if(avatarLayers != null)
			{
				for(int i = 0; i < avatarLayers.Length; i++)
				{
					UMovieClipLayer[] childLayers = avatarLayers[i].transform.GetComponentsInChildren<UMovieClipLayer>(true);
					if(childLayers != null)
					{
						for(int j = 0; j < childLayers.Length; j++)
						{
    						childLayers[j].gameObject.SetActive(false);
						}
					}
				}
			}
		}

        //Init moving layers
        foreach (string layerName in LAYER_TO_MOVE)
        {
            UMovieClipLayer layer = this.guiMovieClip.GetLayer(layerName);
            if (layer != null)
            {
                GameObject gameObject = layer.gameObject;
                m_gameObjectToMove.Add(gameObject);
                // Stores the unshifted position, so each UpdateScreen offsets from this base and
                // repeated calls do not add up.
                m_originePosToMove.Add(new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z));
            }
        }

        // The wish clip stays hidden until ShowPerfectManWish plays its appear phase.
        m_wishClip = this.guiMovieClip.FindByTag(HUDFooter2.MC_FX_WISHES_MAIN) as UMovieClip;
        m_wishClip.Visible = false;

        m_bgAccount = this.guiMovieClip.FindByTag(HUDFooter2.MC_BG_ACCOUNT) as UMovieClip;
        m_panelName = this.guiMovieClip.FindByTag(HUDFooter2.MC_PANEL_NAME) as UMovieClip;

        // Runs before the layout pass, because UpdateScreen anchors the button references this
        // sets.
        InitButtons();

        #region PM Name
        m_pmName = this.guiMovieClip.FindByTag(HUDFooter2.PM_NAME);
        // Clears every name field and its textId, so these fields carry only the name later
        // written through PlayerName rather than a text key.
        m_pmNameText = m_pmName.GetComponentsInChildren<UMovieClipText>(true);
        this.m_namePm = string.Empty;
        foreach (UMovieClipText text in m_pmNameText)
        {
            text.SetText(m_namePm);
            text.textId = "";
        }
        #endregion PM Name

        #region Footer State
        // Only slot BUDDIES gets a handler here: the footer's own BuddiesState component.
        // m_buddiesState comes from PopupMobileBuddiesState.BuddiesState and receives the
        // SetPlayer, RefreshFriend, picture, name and invite relays.
        m_listFooterState = new IFooterState[(int)FooterState.TOTAL_STATE];

        m_listFooterState[0] = this.guiMovieClip.gameObject.AddComponent<BuddiesState>();
        m_buddiesState = PopupMobileBuddiesState.BuddiesState;
        
        // The footer starts in BUDDIES, so UpdateScreen below has a current state to pass the
        // extra width to.
        m_currentState = m_listFooterState[0];
        m_oldStateIndex = FooterState.BUDDIES;
        m_currentState.Show(null);
        #endregion Footer State

        UMovieClipLayer layerBtnHome = this.guiMovieClip.GetLayer(LAYER_BTN_HOME);
        m_layerBtnShop = this.guiMovieClip.GetLayer(LAYER_BTN_MALL);
		m_layerBtnFriends = this.guiMovieClip.GetLayer(LAYER_BTN_FRIENDS);
        // Starts in the own-home layout: shop button shown, home button hidden. FooterVisitFriend
        // swaps them.
        m_layerBtnShop.Visible = true;
        layerBtnHome.Visible = false;

        //Init text id
        UMovieClipBase[] shopNames = this.guiMovieClip.FindAllByTag(MC_TXT_SHOP_NAME);
        UMovieClipBase[] homeNames = this.guiMovieClip.FindAllByTag(MC_TXT_HOME_NAME);
        foreach (UMovieClipBase shopName in shopNames)
        {
            UMovieClipText[] texts = shopName.GetComponentsInChildren<UMovieClipText>(true);
            foreach (UMovieClipText text in texts)
            {
                text.textId = "txt_txt_btn_shop";
            }
        }
        foreach (UMovieClipBase homeName in homeNames)
        {
            UMovieClipText[] texts = homeName.GetComponentsInChildren<UMovieClipText>(true);
            foreach (UMovieClipText text in texts)
            {
                text.textId = "txt_txt_btn_home";
            }
        }
        // Runs after the states and buttons exist, because the layout reads the BUDDIES handler
        // and moves the cached buttons.
        UpdateScreen();
        StartCoroutine(UpdateCharacterPortrait());

        // The slot-0 handler gets the player here only when SetParam received one.
        if (m_playerInfo != null)
            (m_listFooterState[0] as IBuddiesState).SetPlayer(m_playerInfo);

        // The rescue and clean buttons start hidden; ShowDisasterButton and ShowCleanButton reveal
        // them later.
        HideDisasterButton();
        HideCleanButton();

        // Started last, after guiMovieClip is set, because the coroutine searches it for the out
        // note clip.
        StartCoroutine(InitOutLayer());
        this.gameObject.transform.localScale = new Vector3(1f, 1f, 5f);
    }

    #region Button management
    /// <summary>
    /// GetComponentsInChildren without true returns only active buttons, so a button inactive at
    /// this point is never wired or cached.
    /// </summary>
    private void InitButtons()
    {
        GUIButton[] butts = guiMovieClip.GetComponentsInChildren<GUIButton>();
        foreach (GUIButton butt in butts)
        {
            
            switch (butt.buttonName)
            {
                case HUDFooter2.BTN_MALL:
                    butt.SetCallBack(guiType, OnBtnMall);
                    Vector3 colliderSize = butt.SizeCollider;
                    // Shrinks only the mall collider's height to 70%, for example from 100 to 70,
                    // and keeps its width and depth.
                    colliderSize.y = butt.SizeCollider.y * 0.7f;
                    butt.SizeCollider = colliderSize;
                    m_goBtnMall = butt.gameObject;
                    ToolTipLauncher toolTip = butt.gameObject.AddComponent<ToolTipLauncher>();
                    toolTip.SetParameters(GUIManager.TOOLTIP.ToolTip2Top, -1, -1, new ToolTip.ToolTipParameters("txt_tooltip_btn_mall", -1));

                    break;
                case HUDFooter2.BTN_HOME:
                    butt.SetCallBack(guiType, OnBtnHome, OnCheckBtnHome);
                    m_goBtnHome = butt.gameObject;
                    break;
                case HUDFooter2.BTN_RESCUE:
                    butt.SetCallBack(guiType, OnBtnRescue, OnCheckRescueBtn);
                    m_btnRescue = butt.gameObject;
                    break;
                case HUDFooter2.BTN_CLEAN:
                    butt.SetCallBack(guiType, OnBtnClean, OnCheckCleanBtn);
                    m_mcBtnClean = butt.GetComponent<UMovieClip>();
                    m_layerBtnClean = guiMovieClip.GetLayer("layer_btn_clean");
                    break;
                case HUDFooter2.BTN_MORE_GIFT:
                    // The gift and booster buttons register under FOOTER_BUDDY rather than this
                    // element's own guiType.
                    butt.SetCallBack(GUIManager.GUI_ELEM_TYPE.FOOTER_BUDDY, OnMoreGift);
                    m_goBtnMoreGift = butt.gameObject;
                    break;
                case HUDFooter2.BTN_BOOSTER:
                    butt.SetCallBack(GUIManager.GUI_ELEM_TYPE.FOOTER_BUDDY, OnBooster);
                    m_goBtnBooster = butt.gameObject;
                    break;
				case HUDFooter2.BTN_FRIENDS:
                    butt.SetCallBack(guiType, OnBtnFriends, OnCheckBtnFriends);
					m_btnFriends = butt.gameObject;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Returns false, unlike the other button handlers here, which return true.
    /// </summary>
    private bool OnBtnHome(object _param)
    {
        Main.Instance.GoHome();
        return false;
    }

    /// <summary>
    /// Records the invite click, then sends an invite to all friends through the Facebook SDK
    /// wrapper.
    /// </summary>
    private bool OnMoreInvite(object _param)
    {
        HoneyTracksUtil.UIInviteFriend("Click");
        FacebookUtilSDK.InviteAllFriends();
        return true;
    }

    private bool OnBooster(object _param)
    {
        HoneyTracksUtil.UIBoost("Click");
        // Opens the feeding popup with 0 and the Special food type as its arguments.
        PopupManager.instance.OpenPopup("popup_feeding", new object[] { (uint)0, PopupConstants.TypeFood.Special });
        return true;
    }

    private bool OnMoreGift(object _param)
    {
        // Asks the server manager to send a free love-box gift, tagged as coming from the HUD.
        WSManager.Instance.SendFreeGiftLoveBox(Const.TYPE_GIFT.FROM_HUD, false);
        return true;
    }
    #endregion Button management

    /// <summary>
    /// Each call adds a new gauge component, passes the player to the buddies state, redoes the
    /// layout and starts another portrait coroutine for the new perfect man.
    /// </summary>
    public void SetPlayer(PlayerModel _player)
    {
        this.m_playerInfo = _player;
        InitPMGauges();
        if (m_buddiesState != null) m_buddiesState.SetPlayer(_player);
        UpdateScreen();
        StartCoroutine(UpdateCharacterPortrait());
    }

    public void RefreshFriend()
    {
        if (m_buddiesState != null) m_buddiesState.RefreshFriend();
        UpdateScreen();
    }

    /// <summary>
    /// Waits frame by frame until the perfect man's model is loaded and initialised, then shows its
    /// portrait camera's render texture on a plane inside the avatar clip. If there is no perfect
    /// man or no movie clip, the plane is destroyed instead. Several copies of this coroutine can
    /// be running at once, but the null checks at creation time keep to one plane and one tap
    /// button.
    /// </summary>
    private IEnumerator UpdateCharacterPortrait()
    {
        if (m_myPerfectMan != null && guiMovieClip != null)
        {
            // Checks m_myPerfectMan again on every frame, because SetPlayer can swap the player
            // model while the coroutine waits.
            while (m_myPerfectMan == null || m_myPerfectMan.isLoaded == false || m_myPerfectMan.modelInterface == null || m_myPerfectMan.modelInterface.IsInit == false)
            {
                yield return false;
            }

            if (m_portraitPlane == null)
            {
                GameObject tempGameObject = new GameObject(PORTRAIT_PLANE_NAME);
                m_portraitPlane = tempGameObject;
               
                m_portraitPlane.transform.parent = m_pmAvatarClip.transform;
                m_portraitPlane.transform.position = m_pmAvatarClip.transform.position;
                m_portraitPlane.layer = 11;

                MeshFilter meshFil = m_portraitPlane.AddComponent<MeshFilter>();
                meshFil.mesh = ObjectFactory.instance.createPlane(HUDFooter2.PORTRAIT_PLANE_SIZE);
                m_portraitPlane.AddComponent<MeshRenderer>();
                // Unlit/Transparent shows the render texture as it is, without scene lighting and
                // with its alpha.
                m_portraitPlane.renderer.material.shader = Shader.Find("Unlit/Transparent");
            }
            
            // Runs on every pass, not only when the plane is new, so a changed perfect man's
            // portrait texture replaces the old one.
            m_portraitPlane.renderer.material.SetTexture("_MainTex", m_myPerfectMan.modelInterface.cameraPortrait.targetTexture);
            
            //tap tap button
            if (m_portraitBtn == null)
            {
                GameObject.Destroy(m_portraitBtn);
                GameObject tempPortraitBtn = new GameObject(HUDFooter2.PORTRAIT_MOVIECLIP_TAG);
                m_portraitBtn = tempPortraitBtn;
                MeshFilter meshFilBtn = m_portraitBtn.AddComponent<MeshFilter>();
                meshFilBtn.mesh = ObjectFactory.instance.createPlane(PORTRAIT_BUTTON_SIZE);

                m_portraitBtn.transform.parent = m_portraitPlane.transform.parent;
                m_portraitBtn.transform.position = m_portraitPlane.transform.position;
                m_portraitBtn.layer = 11;
                GUIButton button = m_portraitBtn.AddComponent<GUIButton>();
                button.buttonName = HUDFooter2.PORTRAIT_MOVIECLIP_TAG;
                // Tapping the portrait opens the abilities popup through DisplaySkills.
                button.SetCallBack(guiType, DisplaySkills);
                
            }
            // Keeps the portrait hidden while the perfect man is out, matching SetOutState.
            m_portraitPlane.SetActive(!m_isPMOut);
        }
        else
        {
            GameObject.Destroy(m_portraitPlane);
            m_portraitPlane = null;
        }
    }

    /// <summary>
    /// Writes the name to the footer only when it changed, and rewrites the out countdown on every
    /// call while the perfect man is out. It assumes a player model is already set.
    /// </summary>
    public void UpdateFooter()
    {
        if (this.m_namePm != this.m_playerInfo.perfectManName)
        {
            PlayerName = this.m_playerInfo.perfectManName;
        }
        if (m_isPMOut)
        {
            UpdateOutLayer();
        }
    }
    /// <summary>
    /// The tap is consumed even while frozen, but the popup only opens when not frozen.
    /// </summary>
    private bool DisplaySkills(object _obj)
    {
        if (m_notFreeze)
        {
            PopupManager.instance.OpenPopup("popup_abilities");
        }
        return true;
    }

    /// <summary>
    /// A request for the state already shown does nothing. Otherwise the footer's movie clip is
    /// visible only in BUDDIES, the old handler hides, the new handler shows with _param, and its
    /// index is stored.
    /// </summary>
    public void SetState(FooterState _state, object _param = null)
    {
        if (_state != m_oldStateIndex)
        {
            this.guiMovieClip.Visible = _state == FooterState.BUDDIES;
            m_currentState.Hide();
            m_currentState = m_listFooterState[(int)_state];
            m_currentState.Show(_param);
            m_oldStateIndex = _state;
        }
    }

    /// <summary>
    /// Returns the stored index of the current state, not the handler.
    /// </summary>
    public FooterState GetState()
    {
        return m_oldStateIndex;
    }

    /// <summary>
    /// Button callback on footer buttons
    /// </summary>
    /// <param name="_obj"></param>
    private bool OnBtnChangeState(object _obj)
    {
        // Convert.ToInt32 accepts a boxed number or a numeric string, so a button parameter of "3"
        // selects KIT.
        if (m_notFreeze && _obj != null)
        {
            FooterState state = (FooterState)Convert.ToInt32(_obj);
            SetState(state, null);
        }
        return true;
    }


    private bool OnBtnMall(object _obj)
    {
        if (m_notFreeze)
        {
            PopupManager.instance.OpenPopup("popup_circle_shop");
        }
        return true;
    }

    /// <summary>
    /// True when the parameter names a different state, for example false for 0 while the footer is
    /// in BUDDIES.
    /// </summary>
    private bool OnCheckState(object _obj)
    {

        return (m_oldStateIndex != (FooterState)Convert.ToInt32(_obj));
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the state change is delayed further while the time scale
    /// is below 1.
    /// </summary>
    private IEnumerator ChangeStateIn(UMovieClip _mcToChange, string _newState, float _delay)
    {
        yield return new WaitForSeconds(_delay);
        _mcToChange.SetState(_newState);
    }

    /// <summary>
    /// Screen updated
    /// </summary>
    public void UpdateScreen()
    {

		//@@@ ROTATION

		// Get the background for its width
		UMovieClipLayer background = this.guiMovieClip.GetLayer(HUDFooter2.LAYER_FOOTER_BACKGROUND);
		// The stretch and recentring below run only if the background layer exists; the anchoring
		// pass after it runs on its own.
		if(background != null)
		{
			// Need to access all the sub children till we get the sprite with the actual width stored in it
			// Sub child 0 is the group which holds the scaled sprite
			// Scaled sprite does not know its width in raw format
			UMovieClipElement subElement = background.GetComponentInChildren<UMovieClipElement>();
			subElement = subElement.GetComponentInChildren<UMovieClipElement>();

			// if sub child is 0. ie. the outer scaled group. get the first child to get the raw width
			Transform tr = subElement.transform.GetChild(0);
			// Resets the scale before measuring, so the width comes from the unscaled sprite and
			// not from an earlier call's stretch.
			tr.localScale = Vector3.one;

			float width_original = tr.renderer.bounds.size.x;
			float width_modified;

			Vector3 topLeft_origin = GUIManager.Instance.GUICamera.ScreenToWorldPoint(new Vector3(0f, Screen.height, 0f));
			// transform the world point to the local coordinates of the element parent
			topLeft_origin = this.transform.parent.InverseTransformPoint(topLeft_origin);

			// Despite the name, this is the top-right corner; its x minus the top-left x gives the
			// visible width in parent-local units.
			Vector3 bottomRight_origin = GUIManager.Instance.GUICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
			// transform the world point to the local coordinates of the element parent
			bottomRight_origin = this.transform.parent.InverseTransformPoint(bottomRight_origin);

			Vector3 originalPoint = new Vector3(topLeft_origin.x, topLeft_origin.y, transform.localPosition.z);

			// the width of the screen fully occupied by the footer
			width_modified = bottomRight_origin.x - topLeft_origin.x;
			// in case of devices>1136x640 width_modified >  width_original(created for an iPhone 2/3G of resol 960x640)
			// the width of the screen left free by the footer
			width_modified = width_modified - (960f - width_original);

			BuddiesState budyShop = m_listFooterState[(int)FooterState.BUDDIES] as BuddiesState;;
			// The buddies state may cap the width before the scale is computed.
			width_modified = budyShop.ComputeBuddieWidthMax(width_original, width_modified);

			// canculates the modified frame scale
			float scale = Mathf.Max(1f, width_modified / width_original);

			// if modified width takes the total width of the device, set the origin as everything.
			if(1f==scale)
			{
				// Example: a visible width of 900 against 960 gives a ratio below 1, so the scale
				// clamps to 1. Resetting the width here makes the extra width 0, and nothing below
				// is shifted.
				width_modified = width_original;
			}

			// Add the position according to new size of the bg
			// Offset again from 0-960 width
			originalPoint = new Vector3(HUD_FOOTER_POSITION.x, HUD_FOOTER_POSITION.y , HUD_FOOTER_POSITION.z) ;

			// Set the position of the element
			originalPoint.x = originalPoint.x - ((width_modified  - width_original) / 2f);
			// With an extra width of 176 (1136 - 960), x becomes -480 - 88 = -568: the footer
			// moves left by half the extra width.
			this.transform.localPosition = originalPoint;

			// Stretches only horizontally, for example by 1136 / 960 ≈ 1.18.
			tr.localScale = new Vector3(scale, 1f, 1f);

			// Finally set the pivoting point to the middle.
			tr.localPosition = new Vector3((width_modified  - width_original) / 2f,
			                               tr.localPosition.y,tr.localPosition.z);

			// Shift the moving layers by the extra width
			for (int i = 0; i < m_gameObjectToMove.Count; i++)
			{
				GameObject objToMove = m_gameObjectToMove[i];
				Vector3 originePos = m_originePosToMove[i];
				objToMove.transform.localPosition = new Vector3(originePos.x + (width_modified - width_original), originePos.y, originePos.z);
			}
			// The current state receives the same extra width, for example 176, to lay out its own
			// content.
			m_currentState.UpdateScreen(width_modified - width_original);
		}

		//@@@ END of ROTATION


        if (this.guiMovieClip != null)
        {
            //Post operation when all the size of all the objects is known
            Vector3 point = GUIManager.Instance.GUICamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
            // Screen corners are taken relative to the footer's world position with z dropped.
            // point is bottom-left and point2 top-right, point3 is bottom-right, pointMidFooter is
            // bottom-centre, and pointLeft and pointRight are the vertical middles of the left and
            // right edges.
            Vector3 point2 = GUIManager.Instance.GUICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
            Vector3 posFooter = this.guiMovieClip.transform.position;
            point -= posFooter;
            point2 -= posFooter;
            point.z = 0;
            point2.z = 0;
            Vector3 point3 = new Vector3(point2.x, point.y, 0);
            Vector3 point4 = new Vector3(point.x, point2.y, 0);

            // Example: with x from -568 to 568, the centre is 568 - 568 = 0.
            Vector3 pointMidFooter = new Vector3(point2.x - ((point2.x - point.x) / 2f), point.y, 0);
            Vector3 pointLeft = new Vector3(point.x, point2.y - ((point2.y - point.y) / 2f), 0);
            Vector3 pointRight = new Vector3(point2.x, point2.y - ((point2.y - point.y) / 2f), 0);


            if (m_bgAccount != null)
            {
                // The account background, name panel, name text and avatar are all anchored to the
                // bottom-left corner through their parents.
                m_bgAccount.transform.parent.localPosition = point;
            }
            if (m_panelName != null)
            {
                m_panelName.transform.parent.localPosition = point;
            }
            if (m_pmName != null)
            {
                m_pmName.transform.parent.localPosition = point;
            }
            if (m_pmAvatarClip != null)
            {
                m_pmAvatarClip.transform.parent.localPosition = point;
            }
            // The gauge exists only after SetPlayer calls InitPMGauges, so it is absent until
            // then.
            if (m_happinessGauge!=null)
            {
                m_happinessGauge.UpdateScreen(point);
            }

            if (m_goBtnHome != null)
            {
                // The home, gift and booster buttons go to bottom-right, the clean and rescue
                // buttons to bottom-centre, and the mall and friends buttons to the middle of the
                // left edge.
                m_goBtnHome.transform.parent.localPosition = point3;
            }
            if (m_mcBtnClean != null)
            {
                m_mcBtnClean.transform.parent.localPosition = pointMidFooter;
            }
            if (m_btnRescue != null)
            {
                m_btnRescue.transform.parent.localPosition = pointMidFooter;
            }
            if (m_goBtnMall != null)
            {
                m_goBtnMall.transform.parent.localPosition = pointLeft;
            }
			if(m_btnFriends != null)
			{
				m_btnFriends.transform.parent.localPosition = pointLeft;
			}
            if (m_goBtnMoreGift != null)
            {
                m_goBtnMoreGift.transform.parent.localPosition = point3;
            }
            if (m_goBtnBooster != null)
            {
                m_goBtnBooster.transform.parent.localPosition = point3;
            }
        }
    }

    public string PlayerName
    {
        set
        {
            // Skips the write when the name is unchanged, so UpdateFooter can call this every time
            // without retyping the same text.
            if (m_namePm != value)
            {
                m_namePm = value;
                if (m_pmNameText != null)
                {
                    foreach (UMovieClipText txtField in m_pmNameText)
                    {
                        txtField.SetText(value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mood gains pop from the happiness gauge; every other gain pops from the portrait plane.
    /// Vector3.zero is returned when the needed object is missing.
    /// </summary>
    public Vector3 GetPosPop(CharacterConstants.TYPE_GAINS _type)
    {
		Vector3 newPos = Vector3.zero;
		switch (_type)
		{
			case CharacterConstants.TYPE_GAINS.MOOD_MORE:
			case CharacterConstants.TYPE_GAINS.MOOD_LESS:
				if(m_happinessGauge!=null)
				{
					newPos = m_happinessGauge.GetPosPop();
				}
				break;
			default:
		        if (m_portraitPlane != null)
		        {
		            newPos = m_portraitPlane.transform.position;
					
		        }
				break;
		}
        return newPos;
    }

    /// <summary>
    /// Freeze count
    /// </summary>
    public void Freeze()
    {
        m_notFreeze = false;
        if (m_currentState != null)
        {
            m_currentState.Freeze();
        }
    }

    public void UnFreeze()
    {
        m_notFreeze = true;
        if (m_currentState != null)
        {
            m_currentState.UnFreeze();
        }
    }

    public GameObject MallBtn
    {
        get
        {
            return m_goBtnMall;
        }
    }

    /// <summary>
    /// true shows the home button and hides the mall, friends, booster and gift buttons; false does
    /// the reverse.
    /// </summary>
    public void FooterVisitFriend(bool _state)
    {
        Utils.SetClipLayerVisible(this.guiMovieClip, LAYER_BTN_HOME, _state);
        Utils.SetClipLayerVisible(this.guiMovieClip, LAYER_BTN_MALL, !_state);

		Utils.SetClipLayerVisible(this.guiMovieClip, LAYER_BTN_FRIENDS, !_state);
		
        Utils.SetClipLayerVisible(this.guiMovieClip, LAYER_BTN_BOOSTER, !_state);
        Utils.SetClipLayerVisible(this.guiMovieClip, LAYER_BTN_MORE_GIFT, !_state);
    }


    #region Disaster Methods

    public void HideDisasterButton()
    {
        UMovieClipLayer layer = this.guiMovieClip.GetLayer("layer_btn_rescue");
        layer.Visible = false;
    }

    public void ShowDisasterButton(DisasterModel.RESCUE_TYPE _type, int _cost)
    {
        //Hide clean btn
        HideCleanButton();
        //show btn
        UMovieClipLayer layerBtn = this.guiMovieClip.GetLayer("layer_btn_rescue");
        layerBtn.Visible = true;
        string textID = string.Empty;
        // Picks the rescue label's text key from the disaster type: fire, flood or roaches.
        if (_type == DisasterModel.RESCUE_TYPE.FIREMAN)
        {
            textID = "txt_btn_disaster_rescue_fire";
        }
        else if (_type == DisasterModel.RESCUE_TYPE.PLUMBER)
        {
            textID = "txt_btn_disaster_rescue_flood";
        }
        else if (_type == DisasterModel.RESCUE_TYPE.EXTERMINATOR)
        {
            textID = "txt_btn_disaster_rescue_roachs";
        }
        // Writes the chosen key to every rescue label, including labels on inactive objects.
        UMovieClipBase[] mcTextes = this.guiMovieClip.FindAllByTag("mc_txt_btn_rescue");
        if (mcTextes != null)
        {
            foreach (UMovieClipBase mcBase in mcTextes)
            {
                UMovieClipText[] txtFields = mcBase.GetComponentsInChildren<UMovieClipText>(true);
                if (txtFields != null)
                {
                    foreach (UMovieClipText txtField in txtFields)
                    {
                        if (txtField != null)
                        {
                            txtField.textId = textID;
                        }
                    }
                }
            }
        }
        //text
        SetPrice(this.guiMovieClip.FindByTag(BTN_RESCUE) as UMovieClip, _cost);
    }
    #endregion Disaster Methods

    #region clean methods
    public void HideCleanButton()
    {
        if (m_layerBtnClean != null)
            m_layerBtnClean.Visible = false;
    }

    public void ShowCleanButton()
    {
        // Never shown at a friend's place or during the tutorial.
        if (Main.Instance.IsFriendPlace || Main.Instance.IsTutorial())
            return;
        if (m_layerBtnClean != null)
            m_layerBtnClean.Visible = true;
        // The price comes from GetCleanAllPrice when the button is shown; OnBtnClean reads it
        // again at confirmation.
        SetPrice(m_mcBtnClean, Main.Instance.GetCleanAllPrice());
    }
    #endregion clean methods

    #region Shop methods

    public void HideShopButton()
    {
        if (m_layerBtnShop != null)
            m_layerBtnShop.Visible = false;
    }

    public void ShowShopButton()
    {
        if (m_layerBtnShop != null)
            m_layerBtnShop.Visible = true;
    }
	
	public void HideFriendsButton()
	{
		if (m_layerBtnFriends != null)
			m_layerBtnFriends.Visible = false;
	}

	public void ShowFriendsButton()
	{
		if (m_layerBtnFriends != null)
			m_layerBtnFriends.Visible = true;
	}

    #endregion Shop methods

    /// <summary>
    /// These three relays to the buddies state do nothing while it is absent.
    /// </summary>
    public void UpdatePictureUrl(string _idAsk, string _url)
    {
        if (m_buddiesState != null)
        {
            m_buddiesState.UpdatePictureUrl(_idAsk, _url);
        }
    }
    public void UpdateInfoPlayer(string _idAsk, string _name)
    {
        if (m_buddiesState != null)
        {
            m_buddiesState.UpdateInfoPlayer(_idAsk, _name);
        }
    }

	public void OnInviteFriend (string _friendIdPlatform)
	{
		if (m_buddiesState != null)
        {
            m_buddiesState.OnInviteFriend(_friendIdPlatform);
        }
	}
   

    /// <summary>
    /// Fills every price field of the clip: a price of 25 shows "25", and 0 hides the text. Coin
    /// layers hide only at 0. Hunger, energy, mood and love-point layers are always hidden, so only
    /// a coin cost is shown.
    /// </summary>
    private void SetPrice(UMovieClip _clip, int _price)
    {
        if (_clip == null)
            return;
        UMovieClipBase[] mcPrices = _clip.FindAllByTag("mc_txt_nbr_gain");
        foreach (UMovieClipBase mcPrice in mcPrices)
        {
            UMovieClipText[] txtFields = mcPrice.GetComponentsInChildren<UMovieClipText>(true);
            foreach (UMovieClipText txtField in txtFields)
            {
                if (txtField != null)
                {
                    if (_price > 0)
                    {
                        txtField.Visible = true;
                        txtField.SetText(_price.ToString());
                    }
                    else
                    {
                        txtField.Visible = false;
                    }
                }
            }
        }
        //one btn specific
        mcPrices = _clip.FindAllByName("layer_coin");
        foreach (UMovieClipBase mcPrice in mcPrices)
        {
            mcPrice.Visible = _price == 0 ? false : true;
        }

        mcPrices = _clip.FindAllByName("layer_hungry");
        foreach (UMovieClipBase mcPrice in mcPrices)
        {
            mcPrice.Visible = false;
        }
        mcPrices = _clip.FindAllByName("layer_energy");
        foreach (UMovieClipBase mcPrice in mcPrices)
        {
            mcPrice.Visible = false;
        }
        mcPrices = _clip.FindAllByName("layer_mood_less");
        foreach (UMovieClipBase mcPrice in mcPrices)
        {
            mcPrice.Visible = false;
        }

        mcPrices = _clip.FindAllByName("layer_mood_more");
        foreach (UMovieClipBase mcPrice in mcPrices)
        {
            mcPrice.Visible = false;
        }

        mcPrices = _clip.FindAllByName("layer_love_point");
        foreach (UMovieClipBase mcPrice in mcPrices)
        {
            mcPrice.Visible = false;
        }
    }

    private bool OnBtnRescue(object _obj)
    {
        if (DisasterManager.instance.isDisaster)
        {
            // When Rescue returns false, the no-money popup opens in ADD mode.
            if (!DisasterManager.instance.currentDisaster.Rescue())
            {
                PopupManager.instance.OpenPopup("popup_no_money", new object[] { PopupNoMoney.MODE.ADD, true, true });
            }
        }
        return true;
    }

    private bool OnCheckRescueBtn(object _obj)
    {
        // The rescue button's check callback: true only while a disaster is running.
        return DisasterManager.instance.isDisaster;
    }

    private bool OnCheckBtnHome(object _obj)
    {
        return true;
    }

    private bool OnBtnClean(object _obj)
    {
        // The price is read again when the player confirms, not when the popup opens. Money is
        // spent and the house cleaned only if the player can afford it; otherwise this returns
        // false.
        CallBackBtnMethod okCallback = (object cbparam) =>
        {
            int price = Main.Instance.GetCleanAllPrice();
            if (Main.Instance.CheckEnoughMoney(Main.Instance.Player, price, 0, true))
            {
                Main.Instance.ConsumMoneyAndLovePoint(Main.Instance.Player, price, 0);
                Main.Instance.CleanAll();
                return true;
            }
            else
            {
                return false;
            }
        };
        CallBackBtnMethod koCallback = (object cbparam) =>
        {
            return true;
        };
        // The confirmation popup gets its text key, the button's parameter and the confirm and
        // cancel callbacks.
        PopupManager.instance.OpenPopup("popup_gen", new object[] { "txt_popup_clean_all_confirm", _obj, okCallback, koCallback });
        return true;
    }

    private bool OnCheckCleanBtn(object _obj)
    {
        // Cleaning is refused at a friend's place and during a disaster.
        if (Main.Instance.IsFriendPlace || DisasterManager.instance.isDisaster)
        {
            return false;
        }
        return true;
    }

	private bool OnBtnFriends(object _obj)
	{
        PopupManager pm = PopupManager.instance;
        // Opens the buddies popup only when no other popup is open.
        if (pm.currentPopup == null)
        {
            pm.OpenPopup("popup_mobile_buddies_state");
        }
		return true;
	}

    private bool OnCheckBtnFriends(object _obj)
    {
        return true;
    }

    #region Disappear
    /// <summary>
    /// The flag is stored even when the plane or note clip does not exist yet, so the portrait
    /// coroutine and InitOutLayer apply it later.
    /// </summary>
    public void SetOutState(bool _isOut)
    {
        if (m_portraitPlane != null)
        {
            m_portraitPlane.SetActive(!_isOut);
        }
        if (m_outClip != null)
        {
            m_outClip.Visible = _isOut;
        }
        m_isPMOut = _isOut;
    }

    public void UpdateOutLayer()
    {
        if (m_outLayerTexts != null)
        {
            // Builds the note text from the localized line plus the OUT state's timer, for example
            // "...\n42s" for a timer of 42.
            int timer = (Main.Instance.Player.PMStates[(int)PMState.TYPE.OUT] as OutState).outTimer;
            string textFinal = MelviFen.Unity.UTextManager.GetText(OUT_LAYER_TEXT_ID);
            textFinal += "\n" + timer + "s";
            foreach (UMovieClipText txt in m_outLayerTexts)
            {
                txt.SetText(textFinal);
            }
        }
    }

    private IEnumerator InitOutLayer()
    {
        m_outClip = this.guiMovieClip.FindByTag(OUT_CLIP_NAME) as UMovieClip;
        if (m_outClip != null)
        {
            UMovieClipLayer mcLayerTextName = m_outClip.GetLayer(OUT_LAYER_TEXT_NAME);
            if (mcLayerTextName != null)
            {
                m_outLayerTexts = mcLayerTextName.GetComponentsInChildren<UMovieClipText>(true);
            }
            // The note clip stays hidden until SetOutState shows it.
            m_outClip.Visible = false;
            // Waits one frame at a time, writing the scene player's perfect man name into the
            // note, until a non-empty name is available.
            do
            {
                yield return new WaitForEndOfFrame();

                UMovieClipLayer mcLayerNote = m_outClip.GetLayer(OUT_LAYER_NAME_NAME);
                if (mcLayerNote != null)
                {

                    UMovieClipText[] texts = mcLayerNote.GetComponentsInChildren<UMovieClipText>(true);
                    foreach (UMovieClipText txt in texts)
                    {
                        if (Main.Instance == null || Main.Instance.GetScenePlayer() == null)
                        {
                            continue;
                        }
                        txt.SetText(Main.Instance.GetScenePlayer().perfectManName);
                    }
                }
            } while (Main.Instance == null || Main.Instance.GetScenePlayer() == null || Main.Instance.GetScenePlayer().perfectManName == null || Main.Instance.GetScenePlayer().perfectManName == string.Empty);
        }
        // Applies any out state set during the wait. When no note clip exists, it only updates the
        // portrait.
        SetOutState(m_isPMOut);
    }
    #endregion Disappear

    #region PM WISH
    public void ShowPerfectManWish(ItemModel _modelToShow, bool _fromMission = false)
    {
        ElementModel model = null;
        if (_modelToShow != null)
        {
            // Wraps the item in an ElementModel with id 0, the default position, "front1" and
            // NORMAL state. A null item passes null, which hides the wish.
            model = new ElementModel(0, _modelToShow, Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);
        }
        ShowPerfectManWish(model, _fromMission);
    }
    /// <summary>
    /// The same item already on show leaves the wish alone. A different item replaces the preview
    /// and replays the appear phase. Null hides a visible wish.
    /// </summary>
    public void ShowPerfectManWish(ElementModel _modelToShow, bool _fromMission = false)
    {
        //Whishingg 4 this item
        if (m_wishPreview != null && _modelToShow != null)
        {
            //Change?
            if (m_wishPreview.itemModel.id != _modelToShow.itemModel.id)
            {
                Destroy(m_wishPreview);
            }
            else
            {
                return;
            }
        }
        if (_modelToShow != null)
        {
            m_wishIsFromMission = _fromMission;
            // The preview is built under the wish clip on layer 11, with the same size as the
            // portrait tap button.
            m_wishPreview = ObjectFactory.instance.createObjectPreview(_modelToShow, m_wishClip.gameObject, false, PORTRAIT_BUTTON_SIZE, 11);
            m_wishPreview.itemModel.isWishItem = true;
            GUIButton guiButton = m_wishPreview.gameObject.AddComponent<GUIButton>();
            // Tapping the preview calls OnPMWish.
            guiButton.buttonName = MC_FX_WISHES_MAIN;
            guiButton.SetCallBack(guiType, OnPMWish);
            SetWishState(WISH_APPEAR_STATE);
        }
        else if (m_wishClip.Visible)
        {
            HideWish();
        }
    }

    /// <summary>
    /// Without a preview, the clip hides at once. Otherwise the end phase plays, and Update hides
    /// the clip and destroys the preview once that phase ends.
    /// </summary>
    public void HideWish()
    {
        if (m_wishPreview == null)
        {
            m_wishClip.Visible = false;
        }
        else
        {
            SetWishState(WISH_DISEAPEAR_STATE);
        }
    }

    /// <summary>
    /// Moves the preview into the new phase's preview zone, so m_wishPreview must be set before
    /// this runs. Unknown state names play the appear sub-clip.
    /// </summary>
    private void SetWishState(string _state)
    {
        string wishClipName = MC_FX_WISHES_APPEAR;
        switch (_state)
        {
            case WISH_APPEAR_STATE:
                wishClipName = MC_FX_WISHES_APPEAR;
                break;
            case WISH_LOOP_STATE:
                wishClipName = MC_FX_WISHES_LOOP;
                break;
            case WISH_DISEAPEAR_STATE:
                wishClipName = MC_FX_WISHES_END;
                break;
            default:
                break;
        }
        m_wishClip.Visible = true;

        //Set the state
        m_wishClip.SetState(_state);

        //Get clips
        m_wishCurrent = m_wishClip.FindByTag(wishClipName) as UMovieClip;
        // The preview zone is found inside the current phase's sub-clip, so each phase change
        // moves the preview into that phase's own zone.
        m_wishPreviewZone = m_wishCurrent.FindByTag(MC_PREVIEW_ZONE_WISH);

        //Rewind them
        m_wishCurrent.Rewind();
        //Play them
        m_wishCurrent.Play();
        //Init preview
        foreach (Transform child in m_wishPreviewZone.transform)
        {
            // Deactivates whatever the zone already holds before the preview is moved in.
            child.gameObject.SetActive(false);
        }
        m_wishPreview.SetNewContainer(m_wishPreviewZone.gameObject);
        m_wishStartAnimationTime = Main.Instance.ActualTime;
        if (_state == WISH_LOOP_STATE)
        {
            //forever
            m_currentWishAnimationTime = float.MaxValue;
        }
        else
        {
            // A timed phase lasts as long as its longest animation, as measured by
            // Utils.GetUpperAnimationTime.
            m_currentWishAnimationTime = Utils.GetUpperAnimationTime(m_wishCurrent.gameObject);

        }
    }

    /// <summary>
    /// Does nothing at a friend's place or without a grid. If the wished item is in the fridge and
    /// a fridge exists, the fridge popup opens; otherwise the shop opens on that item.
    /// </summary>
    private bool OnPMWish(object _param)
    {
        if (m_wishPreview != null && m_wishPreview.itemModel != null)
        {
            if (Main.Instance != null && !Main.Instance.IsFriendPlace && Main.Instance.grid != null)
            {
                //Search 4 it in fridge?
                if (m_playerInfo.FindElemModelInFridgeByItemId(m_wishPreview.itemModel.id) != null && Main.Instance.grid.Fridge != null)
                {
                    (Main.Instance.grid.Fridge as ContainerObject).showPopup();
                }
                else
                {
                    Main.Instance.GoToShopItem(m_wishPreview.itemModel);
                }
            }
        }
        return true;
    }
    #endregion PM WISH

    #region Gauges for pm
    
    HappinessGaugeManager m_happinessGauge;
    /// <summary>
    /// Called from SetPlayer, not from Init, so the gauge is null until a player is set; the layout
    /// and GetPosPop check for that.
    /// </summary>
    private void InitPMGauges()
    {
        // gauges
        m_happinessGauge = this.gameObject.AddComponent<HappinessGaugeManager>();
        m_happinessGauge.Init(this.m_playerInfo, this.guiMovieClip);
    }

    #endregion Gauges for pm
}
