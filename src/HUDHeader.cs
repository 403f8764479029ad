/*
 * Builds and drives the top game HUD from a prefab: money, XP gauge, love points, mailbox counter,
 * scrolling mission thumbnails, the options menu, the achievement notification, a pause overlay
 * and a friend-visit panel. SetParam must run first; Init then starts a coroutine that loads the
 * prefab, finds its clips by tag, sets _initialized and runs the Init* helpers in a fixed order.
 * After that, UpdateHeader is meant to be called repeatedly; most Update* methods compare player
 * values with cached previous values and animate on change. Scroll buttons, UpdateGUIMission and
 * HeaderVisitFriend share the m_updateMission flag that UpdateMissions consumes, and m_notFreeze
 * gates several button handlers. UpdateFullScreen re-anchors elements to the screen edges and
 * rebuilds the pause background.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelviFen.Unity;

/// <summary>
/// Registers itself with the base class as GUIManager.GUI_ELEM_TYPE.HEADER_HUD; guiType and
/// guiMovieClip, used throughout, come from GUIElemBase.
/// </summary>
public class HUDHeader : GUIElemBase {
	/// <summary>
	/// Local position of the header root under its parent; GetPosPop also returns this value before
	/// initialization and for gain types it does not handle.
	/// </summary>
	public static readonly Vector3 HEADER_POSITION = new Vector3(-480.0f, 320.0f, 900.0f);
	/// <summary>
	/// Prefab path passed to ResUtils.InstantiatePrefab in InitRoutine; if it fails to load, the
	/// header never initializes.
	/// </summary>
	protected const string HUD_PATH = "Models/960x640/hud_header/hud_header_root";
	protected const string VISIT_FRIEND_HUD = "Models/960x640/hud_visit/hud_visit_root";
	protected const string BLOCK_NAME = "hud_header_options";
	/// <summary>
	/// Z scale given to the instantiated prefab, while X and Y stay at 1.
	/// </summary>
	public const float HEADER_ZSCALE = 5.0f;
	/// <summary>
	/// Width given to the money tooltip; the XP and mailbox tooltips pass -1 instead.
	/// </summary>
	private const float WIDTH_TOOLTIP_MONEY = 90.9414f;
	public const string UPDATE_MISSIONS = "UpdateGUIMission";
	
	// header
	protected const string HEADER_CONTENT = "mc_header_content";
	// > money
	protected const string MONEY_HUD = "money";
	protected const string MONEY_APPEAR_ANIM = "mc_money_appear_animation";
	// > xp
	protected const string XP_GAUGE = "xp_gauge";
	protected const string XP_WIN = "xp_win";
	protected const string XP_APPEAR_ANIM = "mc_xp_appear_animation";
	// > animation
	protected const float MAX_GAUGE_ANIMATION = 0.444444444f; // 4/9
	protected const float MAX_TIME_ANIMATION = 1.0f;
	// > text
	protected const int MAX_TEXT_COUNT = 3;
	protected const string MONEY_TEXT = "txt_nbr_money";
	protected const string XP_TEXT = "txt_nbr_xp";
	protected const string XP_PERCENTAGE_TEXT = "txt_pourcentage_xp";
	protected const string MISSION_TEXT = "txt_nbr_missions";
	// > misc
	public const string BTN_MORE_MONEY = "btn_more_money";
	public const string BTN_MORE_LOVE = "btn_more_love";
	public const string BTN_MAILBOX = "btn_mailbox";
	public const string MAIL_APPEAR_TAG = "mc_mailbox_appear_animation";
	// -----
	// -- gui options ---
	private const string BTN_OPTIONS = "btn_options";
	private const string BTN_OPTIONS_ROLL = "btn_options_roll";
	// ------------------
	// -- gui misc -----
	public const string BTN_APP_INFO = "btn_info2";
	// ------------------
	// -- gui mission --
	private const string BTN_MISSION_PREVIOUS = "btn_mission_previous";
	private const string BTN_MISSION_NEXT = "btn_mission_next";
	/// <summary>
	/// Tag prefixes for mission thumbnails; only the two "_1" model tags below are looked up, and
	/// the other slots are clones of those models.
	/// </summary>
	private const string VIGNETTES_MISSIONS_SOAP = "btn_mission_soap_";
	private const string VIGNETTES_MISSIONS_NORMAL = "btn_mission_";
	private const string VIGNETTES_MISSIONS_SOAP_MODEL = "btn_mission_soap_1";
	private const string VIGNETTES_MISSIONS_NORMAL_MODEL = "btn_mission_1";
	private const string VIGNETTES_MISSIONS_ANCHOR = "vignette_missions_anchor";
	private const string VIGNETTES_MISSIONS_ROOT = "vignette_missions_root";
	private const string VIGNETTES_MISSIONS_SCROLL = "vignette_missions_scroll";
	/// <summary>
	/// Vertical offset between cloned thumbnails under the scroll object: slot 0 sits at y 0, slot
	/// 2 at y -220.
	/// </summary>
	private const float VIGNETTES_MISSIONS_STEP_Y = -110.0f;
	/// <summary>
	/// Number of thumbnail slots per kind (soap and normal), which is also the width of the visible
	/// scroll window in UpdateMissions.
	/// </summary>
	private const int NB_VIGNETTE = 4;
	private const string STATE_BTN_MISSIONS_SHOWN_OFF = "off2";
	private const string STATE_BTN_MISSIONS_SHOWN_ON = "on2";
	private const string STATE_BTN_MISSIONS_HIDDEN_OFF = "off1";
	private const string STATE_BTN_MISSIONS_HIDDEN_ON = "on1";
	private const string NEW_STATE = "new";
	// ------------------
	
	// ------------------------
	// HUDHeader For In Love
	// ------------------------
	protected const int NB_STATE_MAX = 7;
	protected const float MAX_LOVE_ANIMATION = 0.65f;
	protected const int MAX_LOVE_POINTS = 8;
	protected const string LOVE_GAUGE_TAG = "love_point_anim";
	protected const string LOVE_ANIM_APPEAR_TAG = "mc_love_point_appear_anim";
	protected const string LOVE_ICON_TAG = "love_points";
	protected const string LOVE_ANIM_TAG = "mc_love_point";
	protected const string LOVE_TEXT_TAG = "txt_nbr_love_points";
	// ------------------------
	// HUDHeader For In Pause
	// ------------------------
	private const string PAUSE_TEXT_TAG = "mc_txt_pause";
	private const string PAUSE_BACK_SHADER = "Transparent/Diffuse";
	private const float PAUSE_BACK_MARGIN = 10.0f;
	private static readonly Color PAUSE_BACK_COLOR = PopupConstants.COLOR_GRAY_PLANE;
	private const string PAUSE_ROOT_NAME_SUFFIX = "_pause";
	private const string PAUSE_BACK_NAME = "pause";
	private const float PAUSE_Z_ROOT = 60.0f;
	private const float PAUSE_Z_BACK = 1.0f;
	private const float PAUSE_Z_TEXT = 0.0f;
	// ----------------------------
	// HUDHeader For In achievement
	// ----------------------------
	private const string ACHIEVEMENT_NOTIFICATION = "mc_achievement_notification";
	/// <summary>
	/// Holder tags are this prefix plus 1 to 4, giving one slot per objective shown in
	/// NotifyAchievement.
	/// </summary>
	private const string ITEM_ACHIEVEMENT_HOLDER = "achievement_item_";
	private const string HOLDER_ITEM = "achievement_item";
	/// <summary>
	/// State names set on an achievement slot, depending on whether the objective's current value
	/// has reached its iteration count.
	/// </summary>
	private const string UNCHECK = "undone";
	private const string CHECK = "check";
	private const string DONE = "done";
	private const int NB_ACHIEVEMENTS_ITEM_MAX = 4;
	private const float DECAL_X = 45.0f;

	// ------------------------
	// HUD MC's Objects
	// ------------------------
	protected GameObject m_hudObj;
	protected UMovieClip m_money_mc;
	protected UMovieClip m_money_appear_mc;
	protected UMovieClip m_xp_gauge_mc;
	protected UMovieClip m_xp_win_mc;
	protected UMovieClip m_xp_appear_mc;
	protected UMovieClip m_header_content_mc;
	protected UMovieClipBase m_pause_mc;
	protected UMovieClipBase m_loveIconMC;
	protected UMovieClip m_loveAnimMC;
	protected UMovieClip m_loveAppearMC;
	/// <summary>
	/// Every clip tagged LOVE_ANIM_TAG, switched between looping and clamped by StartLoveAnim and
	/// StopLoveAnim.
	/// </summary>
	private List<UMovieClip> m_loveAnimMcList;
	/// <summary>
	/// Clips tagged LOVE_GAUGE_TAG whose animation time shows elapsed in-love time.
	/// </summary>
	private List<UMovieClip> m_loveTimer;
	private List<UMovieClipBase> m_lovePointsText;
	
	// ------------------------
	// HUD animations properties
	// ------------------------
	private bool m_money_appeared;
	private bool m_xp_appeared;
	private bool m_mail_appeared;
	private bool m_love_appeared;
	/// <summary>
	/// Length of the longest animation under the XP win clip, measured in InitRoutine.
	/// </summary>
	protected float m_xp_win_duration;
	protected float m_xp_win_Timer;
	// ------------------------
	// Properties values
	// ------------------------
	protected int m_xp_previous_value = -1;
	protected int m_level_previous_value = -1;
	/// <summary>
	/// Both start at 0, so the first UpdateMoney call plays the money animation if the visual money
	/// is above zero.
	/// </summary>
	private int m_moneyPreviousValue;
	private int m_lovePreviousValue;
	protected int m_lovePrevious_value = -1;
	// ------------------------
	// Properties gauges texts
	// ------------------------
	protected List<UMovieClipText> m_money_text;
	protected List<UMovieClipText> m_xp_text;
	protected List<UMovieClipText> m_xp_percentage_text;
	protected List<UMovieClipText> m_mission_text;
	
	// ------------------------
	// Properties GUI BT
	// ------------------------
	// >>> options
	protected OptionsBehaviour m_optionsBehaviour;
	
	// ------------------------
	// Properties GUI MISSION
	// ------------------------
	protected bool _initialized = false;
	private PlayerModel m_playerInfo;
	private List<VignetteMission> m_listMissionVignetteSoap;
	private List<VignetteMission> m_listMissionVignetteNormal;
	private UMovieClip m_mcMissionVignetteSoapModel;
	private UMovieClip m_mcMissionVignetteNormalModel;
	private GameObject m_goMissionVignetteAnchor;
	private GameObject m_goMissionVignetteRoot;
	private GameObject m_goMissionVignetteScroll;
	private GUIButton m_btnNextMission;
	private GUIButton m_btnPreviousMission;
	/// <summary>
	/// Index of the first mission shown in the scroll window; OnScrollMission changes it by ±1 and
	/// UpdateMissions clamps it.
	/// </summary>
	private int m_indexMissionShow;
	/// <summary>
	/// Dirty flag: when set, the next UpdateMissions call rebuilds the thumbnails even if the
	/// mission count is unchanged.
	/// </summary>
	private bool m_updateMission;
	/// <summary>
	/// Mission count last read from MissionsManager; a change also triggers a rebuild.
	/// </summary>
	private int m_nbMissionShow;

	/// <summary>
	/// Set to false between Freeze and UnFreeze; mission scrolling, the mail button and the love
	/// handler do nothing while it is false.
	/// </summary>
	private bool m_notFreeze;

	// ------------------------
	// Properties GUI Achievement
	// ------------------------
	private UMovieClip m_achievementNotification;
	private List<ObjectPreview> m_previewList;
	
	// ------------------
	// -- Visit Friend --
	// ------------------
	private UMovieClip m_hudVisitFriend;
	
	// misc
	private GUIButton m_btnAppInfo;
	// -- mail
	private List<UMovieClipText> m_nbMailTexts;
	/// <summary>
	/// Last mail count written to the texts, kept so UpdateMailBox reacts only when the count
	/// changes.
	/// </summary>
	private int m_currentMailCount;
	private GUIButton m_btnMailbox;
	private UMovieClip m_mail_appear_mc;

	private bool m_visitFriend;
	private PlayerModel m_playerVisited;
	/// <summary>
	/// Waste counter texts of the visit panel, and the visited player's remaining waste at the time
	/// the visit panel was applied, used as the denominator.
	/// </summary>
	private UMovieClipText[] m_txtFriendWastes;
	private int m_nbMaxWaste;
	
	// pause
	private bool m_pause;
	/// <summary>
	/// Pause root is a sibling of the header (same parent), so it can be enabled and disabled
	/// without touching the header.
	/// </summary>
	private GameObject m_pauseRoot;
	private GameObject m_pauseBack;
	private GameObject m_tempTexturePlane;
	private EnergyGauge m_energyGauge;
	
	/////////// public methods implementations ////////////
	
	public HUDHeader() : base(GUIManager.GUI_ELEM_TYPE.HEADER_HUD) {
	}

	/// <summary>
	/// Must be called before Init: InitRoutine reads m_playerInfo, and InitMissions adds to the
	/// thumbnail lists created here.
	/// </summary>
	public void SetParam(Transform _parent, PlayerModel _playerModel) {
		// Calling SetParam again sets _initialized to false, which disables the updates until a
		// new Init completes.
		_initialized = false;
		m_playerInfo = _playerModel;
		gameObject.name = "hud_header_root";
		gameObject.transform.parent = _parent;
		gameObject.transform.localPosition = HEADER_POSITION;
		m_indexMissionShow = 0;
		m_nbMissionShow = 0;
		m_listMissionVignetteSoap = new List<VignetteMission>(NB_VIGNETTE);
		m_listMissionVignetteNormal = new List<VignetteMission>(NB_VIGNETTE);
		m_nbMailTexts = new List<UMovieClipText>();
		m_notFreeze = true;
		
		// visit friend part
		m_visitFriend = false;
		m_playerVisited = null;
	}

	/// <summary>
	/// Returns at once; the header is only usable after InitRoutine finishes on later frames.
	/// </summary>
	public void Init()
	{
		StartCoroutine(InitRoutine());
	}

	IEnumerator InitRoutine()
	{
		// Waits one frame before building anything.
		yield return true;
		
		// instanciate hud header
		m_hudObj = ResUtils.InstantiatePrefab(HUD_PATH, false);
		// A missing prefab ends the routine with _initialized still false, so every guarded update
		// keeps returning early.
		if (m_hudObj == null)
			yield break;
		Utils.SetLayerRecursively(m_hudObj, GUIManager.LAYER_GUI);
		m_hudObj.transform.parent = gameObject.transform;
		m_hudObj.transform.localPosition = Vector3.zero;
		m_hudObj.transform.localScale = new Vector3(1.0f, 1.0f, HEADER_ZSCALE);
		
		
		// text management
		m_money_text = new List<UMovieClipText>(MAX_TEXT_COUNT);
		m_xp_text = new List<UMovieClipText>(MAX_TEXT_COUNT);
		m_xp_percentage_text = new List<UMovieClipText>(MAX_TEXT_COUNT);
		m_mission_text = new List<UMovieClipText>(MAX_TEXT_COUNT);
		
		// clip management
		guiMovieClip = m_hudObj.GetComponent<UMovieClip>();
		if (guiMovieClip == null)
			yield break;
		
		guiMovieClip.SetOutlineText(false, Const.DEFAULT_TEXT_OUTLINE_COLOR);
		
		// The appear clips are hidden here and shown only while UpdateGUIEffects plays them.
		m_money_appear_mc = guiMovieClip.FindByTag(MONEY_APPEAR_ANIM) as UMovieClip;
		m_xp_appear_mc = guiMovieClip.FindByTag(XP_APPEAR_ANIM) as UMovieClip;
		m_mail_appear_mc = guiMovieClip.FindByTag(MAIL_APPEAR_TAG) as UMovieClip;
		
		m_money_appear_mc.Visible = false;
		m_xp_appear_mc.Visible = false;
		m_mail_appear_mc.Visible = false;

		// The main elements are looked up with FindVisibleByTag, while the appear clips and header
		// content use FindByTag.
		m_money_mc = guiMovieClip.FindVisibleByTag(MONEY_HUD) as UMovieClip;
		m_xp_gauge_mc = guiMovieClip.FindVisibleByTag(XP_GAUGE) as UMovieClip;
		m_xp_win_mc = guiMovieClip.FindVisibleByTag(XP_WIN) as UMovieClip;
		
		// Its parent is moved to a screen corner in UpdateFullScreen.
		m_header_content_mc = guiMovieClip.FindByTag(HEADER_CONTENT) as UMovieClip;
		
		// Btn
		UMovieClipBase[] clipBtnMoney = guiMovieClip.FindAllByTag( BTN_MORE_MONEY );
		// Several clips can share a button tag, and each one gets the same handler.
		foreach (UMovieClipBase baseBtn in clipBtnMoney)
		{
			GUIButton btn = baseBtn.GetComponent<GUIButton>();
			btn.SetCallBack(guiType, OnMoreMoney);
		}
		
		// Btn more love
		UMovieClipBase[] clipBtnLove = guiMovieClip.FindAllByTag( BTN_MORE_LOVE );
		foreach (UMovieClipBase baseBtn in clipBtnLove)
		{
			GUIButton btn = baseBtn.GetComponent<GUIButton>();
			btn.SetCallBack(guiType, OnMoreLove);
		}
		
		UMovieClipBase clipBtnMailbox = guiMovieClip.FindByTag(BTN_MAILBOX);
		m_nbMailTexts = new List<UMovieClipText>();
		m_btnMailbox = clipBtnMailbox.GetComponent<GUIButton>();
		m_btnMailbox.SetCallBack(guiType, OnBtnMail);
		// Includes inactive children, so the counter texts are collected even if they are disabled
		// in the prefab.
		m_nbMailTexts.AddRange(m_btnMailbox.GetComponentsInChildren<UMovieClipText>(true));
		// The initial mail count is written here so UpdateMailBox only reacts to later changes.
		m_currentMailCount = m_playerInfo.GetTotalMailCount();
		foreach (UMovieClipText txt in m_nbMailTexts)
		{
			txt.SetText(m_currentMailCount.ToString());
		}
		
		
		// If any of these three clips is missing, the routine stops before the tooltips and text
		// lookups, and _initialized stays false.
		if (m_xp_win_mc == null || m_money_mc == null || m_xp_gauge_mc == null)
		{
			Debug.LogError("hud header MC issue.");
			yield break;
		}
		
		ToolTipLauncher toolTip = m_money_mc.gameObject.AddComponent<ToolTipLauncher>();
		toolTip.SetParameters(GUIManager.TOOLTIP.ToolTip2Bottom, -1, WIDTH_TOOLTIP_MONEY, new ToolTip.ToolTipParameters("txt_tooltip_header_money"));
		
		toolTip = m_xp_gauge_mc.gameObject.AddComponent<ToolTipLauncher>();
		toolTip.SetParameters(GUIManager.TOOLTIP.ToolTip2Bottom, -1, -1, new ToolTip.ToolTipParameters("txt_tooltip_header_xp"));
		
		toolTip = m_btnMailbox.gameObject.AddComponent<ToolTipLauncher>();
		toolTip.SetParameters(GUIManager.TOOLTIP.ToolTip2Top, -1, -1, new ToolTip.ToolTipParameters("txt_tooltip_btn_mailbox"));

		// time animation XP up
		m_xp_win_duration = Utils.GetBiggestAnimationTime(m_xp_win_mc.gameObject);
		
		// Clamp keeps these animations on their last frame instead of looping.
		Utils.SetWrapAnimationRecursively(m_money_mc.gameObject, WrapMode.Clamp);
		Utils.SetWrapAnimationRecursively(m_money_appear_mc.gameObject, WrapMode.Clamp);
		Utils.SetWrapAnimationRecursively(m_xp_gauge_mc.gameObject, WrapMode.Clamp);
		Utils.SetWrapAnimationRecursively(m_xp_win_mc.gameObject, WrapMode.Clamp);
		Utils.SetWrapAnimationRecursively(m_xp_appear_mc.gameObject, WrapMode.Clamp);
		Utils.SetWrapAnimationRecursively(m_mail_appear_mc.gameObject, WrapMode.Clamp);
		
		
		// find all text
		UMovieClipBase[] money_text_mc = m_money_mc.FindAllByTag(MONEY_TEXT);
		// XP level and mission texts are searched across the whole header, while money and
		// percentage texts are searched only under their own clips.
		UMovieClipBase[] xp_text_mc = guiMovieClip.FindAllByTag(XP_TEXT);
		UMovieClipBase[] xp_percentage_text_mc = m_xp_gauge_mc.FindAllByTag(XP_PERCENTAGE_TEXT);
		UMovieClipBase[] mission_text_mc = guiMovieClip.FindAllByTag(MISSION_TEXT);
		
		if (money_text_mc == null || xp_text_mc == null)
		{
			Debug.LogError("Text MC issue.");
			yield break;
		}
		
		foreach (UMovieClipBase mc in money_text_mc)
			mc.SetOutlineText(true, Const.DEFAULT_TEXT_OUTLINE_COLOR);
		foreach (UMovieClipBase mc in xp_text_mc)
			mc.SetOutlineText(true, Const.DEFAULT_TEXT_OUTLINE_COLOR);
		foreach (UMovieClipBase mc in xp_percentage_text_mc)
			mc.SetOutlineText(true, Const.DEFAULT_TEXT_OUTLINE_COLOR);
		
		// Each tagged clip may contain several text components, including inactive ones, and all
		// of them receive the same value later.
		foreach (UMovieClipBase moneyTextMC in money_text_mc)
			m_money_text.AddRange(moneyTextMC.GetComponentsInChildren<UMovieClipText>(true));
		foreach (UMovieClipBase xpTextMC in xp_text_mc)
			m_xp_text.AddRange(xpTextMC.GetComponentsInChildren<UMovieClipText>(true));
		foreach (UMovieClipBase xpTextMC in xp_percentage_text_mc)
			m_xp_percentage_text.AddRange(xpTextMC.GetComponentsInChildren<UMovieClipText>(true));
		foreach (UMovieClipBase missionTextMC in mission_text_mc)
			m_mission_text.AddRange(missionTextMC.GetComponentsInChildren<UMovieClipText>(true));
		
		if (m_money_text == null || m_xp_text == null || m_xp_percentage_text == null)
		{
			Debug.LogError("Text issue.");
			yield break;
		}
		
		// initial values for money
		foreach (UMovieClipText money_text in m_money_text)
		{
			money_text.color = Color.blue;
			money_text.color = Color.white;
		}
		
		// Set before the Init* helpers because InitXP checks it; setting it later would leave the
		// XP texts empty until the first change.
		_initialized = true;
		
		// The energy gauge is a separate component working on the same header clip; GetPosPop asks
		// it for the energy position.
		m_energyGauge = gameObject.AddComponent<EnergyGauge>();
		m_energyGauge.Init(m_playerInfo, guiMovieClip, guiType);
		
		// Init HUD texts/gauges.
		InitXP();
		InitLove();
		InitOptions();
		InitMissions();
		InitAchievement();
		InitPause();
		
		// Places the corner-anchored elements and rebuilds the pause background for the current
		// screen size.
		UpdateFullScreen();
		
		// Resets the gauge that InitXP just set to the current ratio back to 0; the first UpdateXP
		// call then sets a time target of the real ratio, so the gauge animates up from empty.
		m_xp_gauge_mc.SetAnimationTime(0.0f);
		m_xp_gauge_mc.SetTimeTarget(0.0f);
		m_xp_appeared = true;
	}

	// --- gameplay init ---
	protected void InitXP() {
		// Sets the gauge directly with SetAnimationTime, without animation, unlike UpdateXP, which
		// uses SetTimeTarget.
		if (m_playerInfo != null
			&& _initialized) {
			int currentLevel = 0;
			float currentLevelXPRatio = 0.0f;
			currentLevel = m_playerInfo.level;
			currentLevelXPRatio = m_playerInfo.GetlevelXPRatio();
			
			// update xp gauge text(if defined).
			if (m_xp_text != null) {
				foreach (UMovieClipText xp_text in m_xp_text) {
					xp_text.SetText(currentLevel.ToString());
				}
			}
			
			// update xp gauge.
			float targetXP = currentLevelXPRatio;
			if (m_xp_gauge_mc != null) {
				m_xp_gauge_mc.SetAnimationTime(targetXP);
			}
			
			if (m_xp_percentage_text != null) {
				foreach (UMovieClipText xp_percentage_text in m_xp_percentage_text) {
					// The percentage is floored, so a ratio of 0.456 shows "45%".
					xp_percentage_text.SetText(Mathf.FloorToInt(m_playerInfo.GetlevelXPRatio() * 100.0f).ToString() + "%");
				}
			}
		}
	}

	/// <summary>
	/// The options button and its roll-out menu are both needed; if either clip or the button
	/// component is missing, no OptionsBehaviour is created.
	/// </summary>
	protected void InitOptions() {
		// The options button and its drop-down of option buttons drive an OptionsBehaviour.
		UMovieClipBase mcBtnOptions = guiMovieClip.FindByTag(BTN_OPTIONS);
		UMovieClip mcBtnOptionsRoll = guiMovieClip.FindByTag(BTN_OPTIONS_ROLL) as UMovieClip;
		if (mcBtnOptions != null && mcBtnOptionsRoll != null && mcBtnOptions.GetComponent<GUIButton>() != null) {
			StartCoroutine(CreateOptions(mcBtnOptions.GetComponent<GUIButton>(), mcBtnOptionsRoll));
		}
	}

	// The HUD is made before the character, and OptionsBehaviour keeps the character (recentre goes to it)
	// at its Start: it is added once the character exists.
	private IEnumerator CreateOptions(GUIButton _btnOptions, UMovieClip _roll) {
		// Polls once per frame until Main.Instance and its myPerfectMan exist; only then is the
		// component added and configured.
		while (Main.Instance == null || Main.Instance.myPerfectMan == null) {
			yield return null;
		}
		m_optionsBehaviour = gameObject.AddComponent<OptionsBehaviour>();
		m_optionsBehaviour.SetParams(_btnOptions, _roll);
		m_optionsBehaviour.UpdateFullScreen();
	}

	/// <summary>
	/// Builds four soap and four normal thumbnails by cloning the two hidden model clips into a
	/// scroll container, then wires the scroll and info buttons.
	/// </summary>
	protected void InitMissions()
	{
		m_mcMissionVignetteSoapModel = InitVignetteModel(VIGNETTES_MISSIONS_SOAP_MODEL);
		m_mcMissionVignetteNormalModel = InitVignetteModel(VIGNETTES_MISSIONS_NORMAL_MODEL);
		
		Vector3 vAnchorPos = Vector3.zero;
		Vector3 vIconPos = Vector3.zero;
		if (m_mcMissionVignetteSoapModel != null)
		{
			// The anchor takes the model's parent position and the root takes the model's own
			// offset, so clones at y 0 under the scroll object start where the model was; without
			// a soap model, both offsets are zero.
			vAnchorPos = m_mcMissionVignetteSoapModel.transform.parent.localPosition;
			vIconPos = m_mcMissionVignetteSoapModel.transform.localPosition;
		}
		// The thumbnail hierarchy is built under the header clip itself.
		InitVignetteRoot(guiMovieClip.gameObject, vAnchorPos, vIconPos);

		for (int nVignette = 0; nVignette < NB_VIGNETTE; nVignette++)
		{
			// Returns null when a model is missing, and that null is still added, so the lists
			// always hold NB_VIGNETTE entries.
			VignetteMission vignetteSoap = ConfigVignetteFromModel(nVignette, m_mcMissionVignetteSoapModel, m_goMissionVignetteScroll);
			VignetteMission vignetteNormal = ConfigVignetteFromModel(nVignette, m_mcMissionVignetteNormalModel, m_goMissionVignetteScroll);
			m_listMissionVignetteSoap.Add(vignetteSoap);
			m_listMissionVignetteNormal.Add(vignetteNormal);
		}

		UMovieClipBase mcNextMission = guiMovieClip.FindByTag(BTN_MISSION_NEXT);
		if (mcNextMission != null)
		{
			m_btnNextMission = mcNextMission.GetComponent<GUIButton>();
			// The value given to Param is passed to OnScrollMission as the scroll step: +1 for
			// next, -1 for previous; the second callback decides whether the button is enabled.
			m_btnNextMission.Param(1);
			m_btnNextMission.SetCallBack(guiType, OnScrollMission, OnCheckMissionScrollNextPossible);
		}

		UMovieClipBase mcPreviewMission = guiMovieClip.FindByTag(BTN_MISSION_PREVIOUS);
		if (mcPreviewMission != null)
		{
			m_btnPreviousMission = mcPreviewMission.GetComponent<GUIButton>();
			m_btnPreviousMission.Param(-1);
			m_btnPreviousMission.SetCallBack(guiType, OnScrollMission, OnCheckMissionScrollPrevPossible);
		}
		
		// misc
		UMovieClipBase mcBtnInfo = guiMovieClip.FindByTag(BTN_APP_INFO);
		if (mcBtnInfo != null)
		{
			m_btnAppInfo = mcBtnInfo.GetComponent<GUIButton>();
			m_btnAppInfo.SetCallBack(guiType, OnBtnAppInfo);
		}

		m_updateMission = true;
	}

	protected VignetteMission ConfigVignetteFromTag(string _strTag)
	{
		UMovieClipBase mcVignette = guiMovieClip.FindByTag(_strTag);
		if (mcVignette == null)
			return null;
		
		return ConfigVignette(mcVignette.gameObject);
	}

	/// <summary>
	/// Clones a model thumbnail onto the GUI layer under the given parent at slot offset index ×
	/// -110 on Y.
	/// </summary>
	protected VignetteMission ConfigVignetteFromModel(int _nIndex, UMovieClip _mcModel, GameObject _goParent)
	{
		if (_mcModel == null || _goParent == null)
			return null;
		
		// The clone also copies the model's hidden state, and ConfigVignette keeps it hidden.
		GameObject go = Object.Instantiate(_mcModel.gameObject) as GameObject;
		Utils.SetLayerRecursively(go, GUIManager.LAYER_GUI);
		go.transform.parent = _goParent.transform;
		go.transform.localPosition = new Vector3(0, _nIndex * VIGNETTES_MISSIONS_STEP_Y, 0);
		
		return ConfigVignette(go);
	}

	/// <summary>
	/// Swaps the clip's GUIButton for a VignetteMission: the button's OnDestroy is run by hand
	/// before Destroy removes the component, and the new thumbnail starts hidden until
	/// UpdateMissions fills it.
	/// </summary>
	protected VignetteMission ConfigVignette(GameObject _goVignette)
	{
		if (_goVignette == null)
			return null;
		
		GUIButton guiButton = _goVignette.GetComponent<GUIButton>();
		guiButton.OnDestroy();
		Object.Destroy(guiButton);
		
		VignetteMission vignette = _goVignette.AddComponent<VignetteMission>();
		vignette.Visible = false;

		return vignette;
	}

	/// <summary>
	/// Creates a three-level chain: an anchor that UpdateFullScreen moves to a screen corner, a
	/// root holding the icon offset, and a scroll object that parents the cloned thumbnails.
	/// </summary>
	protected void InitVignetteRoot(GameObject _goParent, Vector3 _vAnchorPos, Vector3 _vIconPos)
	{
		m_goMissionVignetteAnchor = new GameObject(VIGNETTES_MISSIONS_ANCHOR);
		m_goMissionVignetteRoot = new GameObject(VIGNETTES_MISSIONS_ROOT);
		m_goMissionVignetteScroll = new GameObject(VIGNETTES_MISSIONS_SCROLL);
		
		// anchor
		m_goMissionVignetteAnchor.transform.parent = _goParent.transform;
		m_goMissionVignetteAnchor.transform.localPosition = _vAnchorPos;
		m_goMissionVignetteAnchor.transform.localRotation = Quaternion.identity;
		m_goMissionVignetteAnchor.transform.localScale = Vector3.one;
		m_goMissionVignetteAnchor.layer = GUIManager.LAYER_GUI;
		
		// root
		m_goMissionVignetteRoot.transform.parent = m_goMissionVignetteAnchor.transform;
		m_goMissionVignetteRoot.transform.localPosition = _vIconPos;
		m_goMissionVignetteRoot.transform.localRotation = Quaternion.identity;
		m_goMissionVignetteRoot.transform.localScale = Vector3.one;
		m_goMissionVignetteRoot.layer = GUIManager.LAYER_GUI;
		
		// scroll
		m_goMissionVignetteScroll.transform.parent = m_goMissionVignetteRoot.transform;
		m_goMissionVignetteScroll.transform.localPosition = Vector3.zero;
		m_goMissionVignetteScroll.transform.localRotation = Quaternion.identity;
		m_goMissionVignetteScroll.transform.localScale = Vector3.one;
		m_goMissionVignetteScroll.layer = GUIManager.LAYER_GUI;
	}
	
	/// <summary>
	/// Hides the model so that only its clones appear on screen; a missing model is logged and
	/// returns null.
	/// </summary>
	protected UMovieClip InitVignetteModel(string _strTagModel)
	{
		UMovieClip mcModel = guiMovieClip.FindByTag(_strTagModel) as UMovieClip;
		if (mcModel == null)
		{
			Debug.LogError("Vignette Model not found: " + _strTagModel);
			return null;
		}
		mcModel.Visible = false;
		return mcModel;
	}

	/// <summary>
	/// Finds the notification clip, which stays hidden until NotifyAchievement is called.
	/// </summary>
	protected void InitAchievement() {
		// The notification is hidden until NotifyAchievement shows it.
		m_achievementNotification = guiMovieClip.FindByTag(ACHIEVEMENT_NOTIFICATION) as UMovieClip;
		m_achievementNotification.Visible = false;
		m_previewList = new List<ObjectPreview>(NB_ACHIEVEMENTS_ITEM_MAX);
	}

	/// <summary>
	/// Shows the notification with one slot per objective, up to four, marking each objective done
	/// or undone and adding a 3D item preview where the objective names an item model.
	/// </summary>
	public void NotifyAchievement(MissionPlayerInfo _achievement)
	{
		// The four slot clips are looked up again on every call.
		UMovieClip[] listObjActive = new UMovieClip[NB_ACHIEVEMENTS_ITEM_MAX];
		m_achievementNotification.Visible = true;
		
		for (int  i = 0; i < NB_ACHIEVEMENTS_ITEM_MAX; i++)
			listObjActive[i] = m_achievementNotification.FindByTag(ITEM_ACHIEVEMENT_HOLDER + (i+1).ToString()) as UMovieClip;
		
		// kill objectpreview.
		foreach (ObjectPreview obj in m_previewList)
			GameObject.Destroy(obj.gameObject);
		// Previews from the previous notification are destroyed first, so at most four previews
		// exist at a time.
		m_previewList.Clear();
		
		for (int  i = 0; i < NB_ACHIEVEMENTS_ITEM_MAX; i++)
		{
			UMovieClip item = listObjActive[i];
			// A null achievement or one with fewer objectives hides the remaining slots.
			if (_achievement != null && _achievement.GetNbObjectif() > i)
			{
				item.Visible = true;
				UMovieClip itemIcone = item.FindByTag(HOLDER_ITEM) as UMovieClip;
				
				ObjectifModel objModel = _achievement.GetObjectif(i);

				// An objective with nb_iterations 5 and a current value of 5 or more is marked
				// DONE.
				if (objModel.nb_iterations <= _achievement.GetObjectifCurrentValue(i))
					item.SetState(DONE);
				else
					item.SetState(UNCHECK);
				
				// paramType and paramValue are parallel lists: the item model id is the value at
				// the index where ID_ITEM_MODEL appears in paramType.
				if (objModel.paramType.Contains(MissionsConstants.Type_Param.ID_ITEM_MODEL))
				{
					// Builds a preview of size 40 under the slot icon on the GUI layer; if it
					// cannot be built, the whole slot is hidden.
					ObjectPreview obj = ObjectFactory.instance.createObjectPreview(
						ItemModel.GetItemModel( objModel.paramValue[objModel.paramType.IndexOf(MissionsConstants.Type_Param.ID_ITEM_MODEL)] ),
						itemIcone.gameObject,
						40f,
						GUIManager.LAYER_GUI);
					
					if ( obj != null )
					{
						m_previewList.Add(obj);
						obj.transform.localScale = Vector3.one;
						itemIcone.transform.localScale = Vector3.one;
					}
					else
						item.Visible = false;
				}
			}
			else
				item.Visible = false;
		}
		
		// Plays the notification clip after the slots are set up.
		m_achievementNotification.Play(true);
	}
	
	// < pause > 
	private void InitPause()
	{
		
		// create root
		m_pauseRoot = new GameObject(name + PAUSE_ROOT_NAME_SUFFIX);
		// The pause root is named after this object plus "_pause" and is placed as a sibling of
		// the header at z 60.
		m_pauseRoot.transform.parent = transform.parent;
		m_pauseRoot.transform.localPosition = new Vector3( 0, 0, PAUSE_Z_ROOT );
		m_pauseRoot.layer = GUIManager.LAYER_GUI;
		
		// init mc
		m_pause_mc = guiMovieClip.FindByTag(PAUSE_TEXT_TAG);
		if (m_pause_mc != null)
		{
			// The pause text clip's parent is moved out of the header into the pause root, so
			// enabling or disabling the pause root shows or hides the text with the background.
			Transform t = m_pause_mc.transform.parent.transform;
			t.parent = m_pauseRoot.transform;
			
			Vector3 tmpVec3 = t.localPosition;
			tmpVec3.z = PAUSE_Z_TEXT;
			t.localPosition = tmpVec3;
			t.localScale = Vector3.one;
		}
		
		// visibility
		m_pause = false;
		
		// make backgound
		CreatePauseBackground( );
		
		// The pause overlay starts hidden.
		ShowPause(false);
	}
	
	/// <summary>
	/// Rebuilds the grey background plane, destroying the previous one, so it matches the current
	/// screen aspect; it does nothing if InitPause has not created the root.
	/// </summary>
	private void CreatePauseBackground( )
	{
		if (m_pauseBack != null)
		{
			GameObject.Destroy(m_pauseBack);
			m_pauseBack = null;
		}
		
		if (m_pauseRoot == null){
			return;
		}
		
		m_pauseBack = new GameObject(PAUSE_BACK_NAME);
		m_pauseBack.layer = GUIManager.LAYER_GUI;
		MeshFilter bgMeshfilter = (MeshFilter)m_pauseBack.AddComponent(typeof(MeshFilter));
		
		// make mesh
		float fPauseBackHeight = 650.0f;
		
		// The height is fixed at 650 and the width follows the aspect: on a 1136×640 screen, 650 /
		// 640 × 1136 ≈ 1153.75.
		float fPauseBackWidth = fPauseBackHeight / Screen.height * Screen.width;
		// createPlane is given half the width and half the height.
		bgMeshfilter.mesh = ObjectFactory.instance.createPlane(fPauseBackWidth / 2.0f, fPauseBackHeight / 2.0f);
		
		m_pauseBack.AddComponent(typeof(MeshRenderer));
		m_pauseBack.AddComponent<BoxCollider>();
		
		// make material
		Shader tmpShader = Shader.Find(PAUSE_BACK_SHADER);
		Material tmpMaterial = new Material(tmpShader);
		tmpMaterial.color = PAUSE_BACK_COLOR;
		bgMeshfilter.renderer.material = tmpMaterial;
		
		// setting of position etc.
		Vector3 tmpVec3 = new Vector3( 0, 0, PAUSE_Z_BACK );
		// The plane sits at z 1 in the pause root, behind the text at z 0.
		m_pauseBack.transform.parent = m_pauseRoot.transform;
		m_pauseBack.transform.localPosition = tmpVec3;
		m_pauseBack.transform.localScale = Vector3.one;
		m_pauseBack.transform.localEulerAngles = Vector3.zero;
		
	}
	
	/// <summary>
	/// Records the state and enables or disables the whole pause root, background and text
	/// together.
	/// </summary>
	public void ShowPause(bool _bShow)
	{
		m_pause = _bShow;
		
		if (m_pauseRoot != null)
		{
			m_pauseRoot.SetActive(_bShow);
		}
	}
	
	/// <summary>
	/// Can run before InitRoutine has finished: each part checks that its objects exist.
	/// </summary>
	public void UpdateFullScreen()
	{
		// options
		if (m_optionsBehaviour != null)
		{
			m_optionsBehaviour.UpdateFullScreen();
		}
		
		// missions
		for (int i = 0; i < m_listMissionVignetteSoap.Count; i++)
		{
			if (m_listMissionVignetteSoap[i] != null)
				m_listMissionVignetteSoap[i].UpdatePositionScreen();
			if (m_listMissionVignetteNormal[i] != null)
				m_listMissionVignetteNormal[i].UpdatePositionScreen();
		}
		
		// header top-left corner
		if (guiMovieClip != null)
		{
			// In Unity screen space, (0,0) is the bottom-left pixel and (Screen.width,
			// Screen.height) the top-right pixel, both converted here through the GUI camera.
			Vector3 topLeftPos = GUIManager.Instance.GUICamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
			Vector3 botRightPos = GUIManager.Instance.GUICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
			Vector3 headerPos = guiMovieClip.transform.position;
			// Subtracting the header's world position turns the corners into offsets that are then
			// used as local positions of header children.
			topLeftPos -= headerPos;
			botRightPos -= headerPos;
			// Z is cleared so that repositioning never changes an element's depth.
			topLeftPos.z = 0;
			botRightPos.z = 0;
			Vector3 topRightPos = new Vector3(botRightPos.x, topLeftPos.y, 0);
			Vector3 botLeftPos = new Vector3(topLeftPos.x, botRightPos.y, 0);
			
			// botLeftPos combines the X of screen point (0,0) with the Y of screen point (width,
			// height); the header content, the visit panel and the mission anchor use these
			// combined corners.
			if (m_header_content_mc != null)
				m_header_content_mc.transform.parent.localPosition = botLeftPos;
			
			// right align mission's buttons
			if (m_btnAppInfo != null)
				m_btnAppInfo.transform.parent.localPosition = botRightPos;
			if (m_btnNextMission != null)
				m_btnNextMission.transform.parent.localPosition = botRightPos;
			if (m_btnPreviousMission != null)
				m_btnPreviousMission.transform.parent.localPosition = botRightPos;
			
			if (m_hudVisitFriend != null)
				m_hudVisitFriend.transform.localPosition = botLeftPos;
			
			if (m_goMissionVignetteAnchor != null)
				m_goMissionVignetteAnchor.transform.localPosition = botRightPos;
		}
		
		// pause
		CreatePauseBackground( );
	}
	
	/// <summary>
	/// Per-frame entry point: appear effects first, then money, XP, love, missions, mail and the
	/// visit counter.
	/// </summary>
	public void UpdateHeader() {
		// update the gui effect animation.
		UpdateGUIEffects();
		// money
		UpdateMoney();
		// xp
		UpdateXP();
		// love
		UpdateLove();
		// quests
		UpdateMissions();
		// mailbox
		UpdateMailBox();
		
		// visit friend
		UpdateVisitFriendHud();
	}

	/// <summary>
	/// Applies the same pattern to money, XP, mailbox and love: the first time an element is
	/// visible on the GUI layer, its appear clip plays while the element is transparent, and both
	/// are restored after the longest appear animation.
	/// </summary>
	protected void UpdateGUIEffects() {
		float delayAnim = 0.0f;
		// With a zero appear duration, the appear clip is hidden at once and the element's alpha
		// is left unchanged.
		if (m_money_mc != null && m_money_mc.Visible && m_money_mc.gameObject.layer == GUIManager.LAYER_GUI && !m_money_appeared)
		{
			m_money_appeared = true;
			m_money_appear_mc.Visible = true;
			delayAnim = Utils.GetBiggestAnimationTime(m_money_appear_mc.gameObject);

			if (delayAnim > 0.0f) {
				m_money_mc.Alpha = 0.0f;
				Utils.SetLayerRecursively(m_money_appear_mc.gameObject, GUIManager.LAYER_GUI);
				m_money_appear_mc.Play();
				StartCoroutine(SetVisibilityIn(m_money_appear_mc, false, delayAnim));
				StartCoroutine(SetAlphaIn(m_money_mc, 1.0f, delayAnim));
			} else {
				m_money_appear_mc.Visible = false;
			}
		} else if (m_money_mc != null && (!m_money_mc.Visible || m_money_mc.gameObject.layer == GUIManager.LAYER_HIDDEN)) {
			if (m_money_appeared) {
				m_money_appeared = false;
			}
		}

		if (m_xp_gauge_mc != null && m_xp_gauge_mc.Visible && m_xp_gauge_mc.gameObject.layer == GUIManager.LAYER_GUI && !m_xp_appeared){
			m_xp_appeared = true;
			m_xp_appear_mc.Visible = true;
			
			delayAnim = Utils.GetBiggestAnimationTime(m_xp_appear_mc.gameObject);

			if (delayAnim > 0.0f) {
				m_xp_gauge_mc.Alpha = 0.0f;
				Utils.SetLayerRecursively(m_xp_appear_mc.gameObject, GUIManager.LAYER_GUI);
				m_xp_appear_mc.Play();
				StartCoroutine(SetVisibilityIn(m_xp_appear_mc, false, delayAnim));
				StartCoroutine(SetAlphaIn(m_xp_gauge_mc, 1.0f, delayAnim));
			} else {
				m_xp_appear_mc.Visible = false;
			}
		} else if (m_xp_gauge_mc != null && (!m_xp_gauge_mc.Visible || m_xp_gauge_mc.gameObject.layer == GUIManager.LAYER_HIDDEN)) {
			if (m_xp_appeared) {
				m_xp_appeared = false;
			}
		}

		// Without a mailbox button the method returns here, so the love appear effect is skipped
		// as well.
		if (m_btnMailbox == null) return;
		
		UMovieClip mail_mc = m_btnMailbox.GetMovieClip();
		if (mail_mc != null && mail_mc.Visible && mail_mc.gameObject.layer == GUIManager.LAYER_GUI && !m_mail_appeared)
		{
			m_mail_appeared = true;
			m_mail_appear_mc.Visible = true;
			delayAnim = Utils.GetBiggestAnimationTime(m_mail_appear_mc.gameObject);

			if (delayAnim > 0.0f) {
				mail_mc.Alpha = 0.0f;
				Utils.SetLayerRecursively(m_mail_appear_mc.gameObject, GUIManager.LAYER_GUI);
				m_mail_appear_mc.Play();
				StartCoroutine(SetVisibilityIn(m_mail_appear_mc, false, delayAnim));
				StartCoroutine(SetAlphaIn(mail_mc, 1.0f, delayAnim));
			} else {
				m_mail_appear_mc.Visible = false;
			}
		} else if (mail_mc != null && (!mail_mc.Visible || mail_mc.gameObject.layer == GUIManager.LAYER_HIDDEN)) {
			if (m_mail_appeared) {
				m_mail_appeared = false;
			}
		}

		// Hidden means not visible or on LAYER_HIDDEN; that clears the flag so the effect can play
		// again.
		if (m_loveAnimMC != null && m_loveAnimMC.Visible && m_loveAnimMC.gameObject.layer == GUIManager.LAYER_GUI && !m_love_appeared) {
			m_love_appeared = true;
			m_loveAppearMC.Visible = true;
			delayAnim = Utils.GetBiggestAnimationTime(m_loveAppearMC.gameObject);

			if (delayAnim > 0.0f) {
				m_loveAnimMC.Alpha = 0.0f;
				Utils.SetLayerRecursively(m_loveAppearMC.gameObject, GUIManager.LAYER_GUI);
				m_loveAppearMC.Play();
				StartCoroutine(SetVisibilityIn(m_loveAppearMC, false, delayAnim));
				StartCoroutine(SetAlphaIn(m_loveAnimMC, 1.0f, delayAnim));
			} else {
				m_loveAppearMC.Visible = false;
			}
		} else if (m_loveAnimMC != null && (!m_loveAnimMC.Visible || m_loveAnimMC.gameObject.layer == GUIManager.LAYER_HIDDEN)) {
			if (m_love_appeared) {
				m_love_appeared = false;
			}
		}
	}

	/// <summary>
	/// Waits the given number of seconds with WaitForSeconds, so the delay follows Time.timeScale.
	/// </summary>
	IEnumerator SetAlphaIn(UMovieClip _mc, float _alphaValue, float _time) {
		yield return new WaitForSeconds(_time);
		_mc.Alpha = _alphaValue;
		yield return null;
	}

	IEnumerator SetVisibilityIn(UMovieClipBase _mc, bool _bVisible, float _time) {
		yield return new WaitForSeconds(_time);
		_mc.Visible = _bVisible;
		yield return null;
	}
	
	/// <summary>
	/// Money only animates when it goes up: a drop from 120 to 80 just rewrites the texts, and the
	/// texts are rewritten on every call.
	/// </summary>
	protected void UpdateMoney() {
		if ( ! _initialized || m_playerInfo == null )
			return;
		
		int currentValue = m_playerInfo.VisualMoney;
		
		// The first call compares with 0, so any positive starting money plays the animation once.
		if (currentValue > m_moneyPreviousValue)	{
			playMoneyAnimation();
		}
		
		// The cached value is what gets displayed, so the texts always show the latest visual
		// money.
		m_moneyPreviousValue = currentValue;
		
		foreach (UMovieClipText money_text in m_money_text)
		{
			money_text.SetText( m_moneyPreviousValue.ToString() );
		}
	}

	/// <summary>
	/// Does nothing unless the visual XP or the level changed since the last refresh.
	/// </summary>
	protected void UpdateXP() {
		if (!_initialized || m_playerInfo==null)
			return;
		
		int currentXP = m_playerInfo.VisualXP;
		int currentLevel = m_playerInfo.level;
		
		// Both XP and level are compared, so a level-up that lands on the same visual XP still
		// refreshes the gauge.
		if (currentXP == m_xp_previous_value && currentLevel == m_level_previous_value)
			return;
		
		float currentLevelXPRatio = 0.0f;
		currentLevelXPRatio = m_playerInfo.GetlevelXPRatio();
		
		// update xp gauge text(if defined).
		if (m_xp_text != null) {
			foreach (UMovieClipText xp_text in m_xp_text) {
				xp_text.SetText(currentLevel.ToString());
			}
		}
		
		// update xp gauge.
		float targetXP = currentLevelXPRatio;
		if (m_xp_gauge_mc != null) {
			// SetTimeTarget moves the gauge toward the ratio over time instead of jumping to it.
			m_xp_gauge_mc.SetTimeTarget(targetXP);
		}
		
		if (m_xp_percentage_text != null) {
			foreach (UMovieClipText xp_percentage_text in m_xp_percentage_text) {
				xp_percentage_text.SetText(Mathf.FloorToInt(m_playerInfo.GetlevelXPRatio() * 100.0f).ToString() + "%");
			}
		}
		// The win clip plays on every change, including the first call after Init.
		m_xp_win_mc.Play();
		m_xp_previous_value = currentXP;
		m_level_previous_value = currentLevel;
	}

	/// <summary>
	/// Fills up to four slots from the current missions, starting at the scroll index, choosing the
	/// soap or normal thumbnail per mission and hiding the other.
	/// </summary>
	protected void UpdateMissions()
	{
		if (!_initialized)
			return;

		// A change in this count forces a rebuild even when no one set the dirty flag.
		int nMissionsVignette = MissionsManager.Instance.GetNbMissionVignette();
		
		if (m_updateMission || m_nbMissionShow != nMissionsVignette)
		{
			m_nbMissionShow = nMissionsVignette;
			
			// Clamps the window start: with 6 missions and index 5, the first test leaves 5, then
			// 5 + 4 > 6 gives 2; with 2 or 0 missions, the result is negative and becomes 0.
			if (m_indexMissionShow >= m_nbMissionShow)
				m_indexMissionShow = m_nbMissionShow - 1;
			if (m_indexMissionShow + NB_VIGNETTE > m_nbMissionShow)
				m_indexMissionShow = m_nbMissionShow - NB_VIGNETTE;
			m_indexMissionShow = Mathf.Max(0, m_indexMissionShow);
			
			// Starts one below the window start, so the first query passes m_indexMissionShow.
			int indexMission = m_indexMissionShow - 1;
			int nCountMissionGUI = 0;
			int nMissionsRemaining = 0;

			// The dirty flag is cleared only when the mission list exists, so a null list is
			// retried on every call.
			if (m_playerInfo.listCurrentMissions != null)
			{
				m_updateMission = false;
				nMissionsRemaining = m_playerInfo.listCurrentMissions.Count;
				
				for (int i = 0; i < m_listMissionVignetteSoap.Count; i++)
				{
					VignetteMission vignetteSoap = m_listMissionVignetteSoap[i];
					VignetteMission vignetteNormal = m_listMissionVignetteNormal[i];
					// Each slot asks MissionsManager for an index, passing one past the previous
					// slot's result, so slots fill in order.
					indexMission = MissionsManager.Instance.GetNextIndexMissionVignette(indexMission + 1);
						
					// During a friend visit or a disaster, or when no mission remains for the
					// slot, both thumbnails of the slot are hidden.
					if (IsGUIMissionEnable() && m_playerInfo.listCurrentMissions.Count > indexMission)
					{
						nCountMissionGUI++;
						VignetteMission vignette;
						if (m_playerInfo.listCurrentMissions[indexMission].IsSoapMission)
						{
							vignette = vignetteSoap;
							vignetteNormal.Visible = false;
						}
						else
						{
							vignette = vignetteNormal;
							vignetteSoap.Visible = false;
						}
						
						// A thumbnail is reloaded only when its mission id changed; otherwise it
						// just refreshes its state from the same mission.
						if (vignette.IdInfo != m_playerInfo.listCurrentMissions[indexMission].id)
						{
							vignette.SetMission(m_playerInfo.listCurrentMissions[indexMission]);
							vignette.Visible = true;
						}
						else
						{
							vignette.Visible = true;
							vignette.UpdateStateVignetteFromMission();
						}
					}
					else 
					{
						vignetteSoap.Visible = false;
						vignetteNormal.Visible = false;
					}
				}
			}
			
			// Both scroll buttons share one visibility: each shows if either direction is
			// possible, and their own check callbacks decide which can be used.
			bool bScrollButtonVisibility = OnCheckMissionScrollPrevPossible(null) || OnCheckMissionScrollNextPossible(null);
			if (m_btnNextMission != null)
				m_btnNextMission.Visible = bScrollButtonVisibility;
			if (m_btnPreviousMission != null)
				m_btnPreviousMission.Visible = bScrollButtonVisibility;
			
			if (m_mission_text != null) {
				// The counter shows the number of all current missions, not just the visible
				// slots, and 0 when the list is null.
				string strMissionRemaining = nMissionsRemaining.ToString();
				foreach (UMovieClipText mission_text in m_mission_text) {
					mission_text.SetText(strMissionRemaining);
				}
			}	
		}
	}

	/// <summary>
	/// Only sets the dirty flag; the rebuild happens on the next UpdateMissions call after
	/// initialization.
	/// </summary>
	public void UpdateGUIMission()
	{
		m_updateMission = true;
	}
	
	/// <summary>
	/// Any change in the count, up or down, rewrites the texts and plays the button's "new" state.
	/// </summary>
	private void UpdateMailBox(){
		int mailCount = m_playerInfo.GetTotalMailCount();
		if (mailCount != m_currentMailCount) {
			m_currentMailCount = mailCount;
			foreach (UMovieClipText txt in m_nbMailTexts) {
				txt.SetText(m_currentMailCount.ToString());
			}
			
			if (m_btnMailbox != null)
			{
				m_btnMailbox.GetMovieClip().SetState("new");
				m_btnMailbox.GetMovieClip().Play();
			}
		}
	}

	/// <summary>
	/// Resets the money clip's time target to 0 and plays it.
	/// </summary>
	protected void playMoneyAnimation() {
		if (!_initialized) {
			return;
		}

		m_money_mc.SetTimeTarget(0.0f);
		m_money_mc.Play();
	}

	/// <summary>
	/// Example: 3 of 6 sets animation time 0.222 and texts "3/6"; a value equal to its limit, or a
	/// limit of 0 or less, targets time 1.0 instead.
	/// </summary>
	protected void UpdateGauge(int _propertie, int _propertieLimit, UMovieClip _mClip, List<UMovieClipText> _mcTexts) {
		// gauges initializing.
		if (!_initialized) {
			return;
		}
		
		if (_mClip != null) {
			if (_propertie == _propertieLimit || _propertieLimit <= 0) {
				_mClip.SetTimeTarget(1.0f);
			} else {
				float delta = ((float)_propertie / (float)_propertieLimit) * MAX_GAUGE_ANIMATION;
				_mClip.SetAnimationTime(delta);
			}
		}

		if (_mcTexts != null) {
			foreach (UMovieClipText mcText in _mcTexts) {
				mcText.SetText(_propertie + "/" + _propertieLimit);
			}
		}
	}
	
	/// <summary>
	/// The step is the Param value of the clicked button; the index is clamped later in
	/// UpdateMissions, and the method returns true even when frozen.
	/// </summary>
	private bool OnScrollMission(object _param)
	{
		if (m_notFreeze)
		{
			m_indexMissionShow += (int)_param;
			m_updateMission = true;
		}
		return true;
	}
	
	private bool OnCheckMissionScrollNextPossible(object _param)
	{
		// Next is possible while more missions lie beyond the window: with 6 missions, index 1
		// gives 5 < 6 (true) and index 2 gives 6 < 6 (false).
		bool state = m_indexMissionShow + NB_VIGNETTE < m_nbMissionShow;
		return state && IsGUIMissionEnable();
	}
	
	private bool OnCheckMissionScrollPrevPossible(object _param)
	{
		return m_indexMissionShow > 0 && IsGUIMissionEnable();
	}

	/// <summary>
	/// Returns the world position of the HUD element matching a gain type.
	/// </summary>
	public Vector3 GetPosPop(CharacterConstants.TYPE_GAINS _type)
	{
		// Before initialization, for an unhandled type, or when the energy gauge is missing, the
		// result is HEADER_POSITION.
		Vector3 ret = HEADER_POSITION;
		if (_initialized)
		{
			switch ( _type )
			{
				case CharacterConstants.TYPE_GAINS.XP:
					ret = m_xp_gauge_mc.transform.position;
					break;
				case CharacterConstants.TYPE_GAINS.ENERGY:
					if (m_energyGauge != null)
						ret = m_energyGauge.GetPosPop();
					break;
				case CharacterConstants.TYPE_GAINS.MONEY:
					ret = m_money_mc.transform.position;
					break;
				case CharacterConstants.TYPE_GAINS.LOVE_POINTS :
					ret = m_loveAnimMC.transform.position;
					break;
				default: ret = HEADER_POSITION; break;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Blocks scrolling, mail and love handling; only the soap thumbnails are told to freeze.
	/// </summary>
	public void Freeze()
	{
		m_notFreeze = false;
		// Null entries from missing models are skipped.
		foreach (VignetteMission vms in m_listMissionVignetteSoap)
			if (vms != null)
				vms.Freeze();
	}

	public void UnFreeze()
	{
		m_notFreeze = true;
		foreach (VignetteMission vms in m_listMissionVignetteSoap)
			if (vms != null)
				vms.UnFreeze();
	}
	/****** In Love Methods ******/
	// Update the HUDHeader for In Love
	protected void UpdateLove() {
		// When the player is not in love, the love animation plays on an increase; when in love,
		// the timer clips show elapsed time instead; the texts are rewritten on every call.
		int currentValue = 0;
		if (!_initialized) {
			return;
		}
		
		if (m_playerInfo != null) {
			currentValue = m_playerInfo.VisualLove;
		}
		
		// With no player, the else branch runs and the timers are set to 0.
		if (m_playerInfo != null
			&& !m_playerInfo.GetState(PMState.TYPE.IN_LOVE)) {
			if (currentValue > m_lovePreviousValue) {
				PlayLoveAnimation();
			}
		} else {
			float delta = 0.0f;
			
			if (m_playerInfo != null && m_playerInfo.GetState(PMState.TYPE.IN_LOVE)) {
				// Fraction of the in-love duration elapsed: 30 of 120 time units gives timer
				// animation time 0.25.
				delta = (Main.Instance.gameTime - m_playerInfo.loveStart) / (float)GDModel.instance.inLoveDuration;
			}
			foreach (UMovieClip timer_mc in m_loveTimer) {
				if (timer_mc != null) {
					timer_mc.SetAnimationTime(delta);
				}
			}
		}
		// Cached even while in love, so points gained during that time do not play the animation
		// afterwards.
		m_lovePreviousValue = currentValue;
		
		foreach (UMovieClipBase love_text in m_lovePointsText) {
			if (love_text != null) {
				( love_text as UMovieClipText ).SetText(m_lovePreviousValue.ToString());
			}
		}
	}
	
	/// <summary>
	/// Plays only the first clip found with LOVE_ANIM_TAG, not the whole list.
	/// </summary>
	protected void PlayLoveAnimation() {
		if (_initialized && m_loveAnimMC != null) {
			
			m_loveAnimMC.Play();
		}
	}
	
	/// <summary>
	/// Gathers the love timers, animations and texts from the header clip; the icon clip is hidden
	/// and the animations start stopped and clamped.
	/// </summary>
	protected void InitLove() {
		m_loveTimer = new List<UMovieClip>(NB_STATE_MAX);
		// Every clip with this tag becomes a timer driven by UpdateLove.
		UMovieClipBase[] lTime_mc = guiMovieClip.FindAllByTag(LOVE_GAUGE_TAG);
		
		if (lTime_mc != null) {
			foreach (UMovieClipBase lTime in lTime_mc) {
				m_loveTimer.Add(lTime as UMovieClip);
			}
		}
		
		m_loveIconMC = guiMovieClip.FindByTag(LOVE_ICON_TAG);
		if (m_loveIconMC != null) {
			// this icon is not displayed
			m_loveIconMC.Visible = false;
		}
		
		// MC's animations.
		m_loveAppearMC = guiMovieClip.FindByTag(LOVE_ANIM_APPEAR_TAG) as UMovieClip;
		// FindByTag returns a single clip; the full set with the same tag is gathered below for
		// Start/StopLoveAnim.
		m_loveAnimMC = guiMovieClip.FindByTag(LOVE_ANIM_TAG) as UMovieClip;
		if (m_loveAnimMC != null) {
			// default manipulation.
			m_loveAnimMC.SetWrapMode(WrapMode.Clamp);
			m_loveAnimMC.Stop();
		}
		if (m_loveAppearMC != null) {
			Utils.SetWrapAnimationRecursively(m_loveAppearMC.gameObject, WrapMode.Clamp);
			m_loveAppearMC.Visible = false;
		}
		
		m_loveAnimMcList = new List<UMovieClip>(NB_STATE_MAX);
		// Clamps each clip before StopLoveAnim stops them.
		UMovieClipBase[] loveAnimMCList = guiMovieClip.FindAllByTag(LOVE_ANIM_TAG);
		if (loveAnimMCList != null) {
			foreach (UMovieClipBase obj in loveAnimMCList) {
				Utils.SetWrapAnimationRecursively(obj.gameObject, WrapMode.Clamp);
				m_loveAnimMcList.Add(obj as UMovieClip);
			}
		}
		StopLoveAnim();
		
		m_lovePointsText = new List<UMovieClipBase>(NB_STATE_MAX);
		m_lovePreviousValue = 0;
		// Love texts are found by name rather than by tag.
		UMovieClipBase[] lPointText = guiMovieClip.FindAllByName(LOVE_TEXT_TAG);
		m_lovePointsText.AddRange(lPointText);
		
		foreach (UMovieClipBase lpText in m_lovePointsText) {
			lpText.SetOutlineText(true, Const.DEFAULT_TEXT_OUTLINE_COLOR);
		}
	}
	
	/// <summary>
	/// When not frozen and not in love, opens a confirmation popup whose callback is
	/// Main.Instance.SetPMInLove if the player has love points, or the no-money popup in ADD mode
	/// otherwise.
	/// </summary>
	private bool OnBtnLove(object _obj){
		if (m_notFreeze && !m_playerInfo.GetState(PMState.TYPE.IN_LOVE)) {
			if (m_playerInfo.LovePoints > 0) {
				PopupManager.instance.OpenPopup("popup_gen", new object[] { "txt_popup_love_confirm", null,
					new CallBackBtnMethod(Main.Instance.SetPMInLove), null});
			} else {
				PopupNoMoney.MODE mode = PopupNoMoney.MODE.ADD;
				PopupManager.instance.OpenPopup("popup_no_money", new object[]{ mode, true, false });
			}
		}
		return true;
	}
	
	/// <summary>
	/// Reports the love button as usable only while the player is not in love.
	/// </summary>
	private bool OnCheckLoveBtn(object _obj) {
		bool state = true;
		if (m_playerInfo.GetState(PMState.TYPE.IN_LOVE)) {
			state = false;
		}
		return state;
	}
	
	// Stop/Start the anim of the "love points" button from IN_LOVE
	public void StopLoveAnim() {
		// Both methods do nothing before InitLove has created the list; Start switches every clip
		// to Loop and plays it, Stop clamps and stops it.
		if (m_loveAnimMcList != null) {
			foreach (UMovieClip obj in m_loveAnimMcList) {
				Utils.SetWrapAnimationRecursively(obj.gameObject, WrapMode.Clamp);
				obj.Stop();
			}
		}
	}
	
	public void StartLoveAnim() {
		if (m_loveAnimMcList != null) {
			foreach (UMovieClip obj in m_loveAnimMcList) {
				Utils.SetWrapAnimationRecursively(obj.gameObject, WrapMode.Loop);
				obj.Play();
			}
		}
	}

	// gui stuff
	private bool OnMoreMoney(object _param)
	{
		// Logs a click event, then opens the credits popup filtered to coins; the source label is
		// set only if OpenPopup returns true.
		HoneyTracksUtil.UIPlusCoins("Click");
		if(PopupManager.instance.OpenPopup("popup_credits", new object[]{m_playerInfo, PopupBuyCredits.FILTER.FILTER_COIN}))
			PopupBase.m_SourceFrom = "UIPlus";
		return true;
	}
	
	/// <summary>
	/// Same as OnMoreMoney, but filtered to love points.
	/// </summary>
	private bool OnMoreLove(object _param)
	{
		HoneyTracksUtil.UIPlusLovePoints("Click");
		if(PopupManager.instance.OpenPopup("popup_credits", new object[]{m_playerInfo, PopupBuyCredits.FILTER.FILTER_LOVE}))
			PopupBase.m_SourceFrom = "UIPlus";
		return true;
	}
	
	/// <summary>
	/// Opens the mailbox popup for the current player unless the header is frozen.
	/// </summary>
	private bool OnBtnMail(object _obj){
		if (m_notFreeze){
			PopupManager.instance.OpenPopup("popup_mail_box", new object[] {m_playerInfo} );
		}
		return true;
	}
	
	/// <summary>
	/// Opens the app info popup without parameters.
	/// </summary>
	private bool OnBtnAppInfo(object _obj)
	{
		PopupManager.instance.OpenPopup("popup_app_info", new object[] { });
		return true;
	}

	/// <summary>
	/// Enters or leaves a friend visit; calls with the same state and player are ignored.
	/// </summary>
	public void HeaderVisitFriend(bool _state, PlayerModel _playerVisited)
	{
		if ( _state != m_visitFriend || _playerVisited != m_playerVisited )
		{
			m_visitFriend = _state;
			m_playerVisited = _playerVisited;
			
			// Missions are rebuilt so the thumbnails hide or reappear according to
			// IsGUIMissionEnable.
			m_updateMission = true;
			
			ApplyVisitFriendHud();
		}
	}

	/// <summary>
	/// Creates the visit panel on first use and then reuses it; when visiting, it fills the welcome
	/// and waste texts and replays the panel, otherwise it hides the panel.
	/// </summary>
	private void ApplyVisitFriendHud()
	{
		// Parents the new panel under the header prefab instance, so it requires InitRoutine to
		// have loaded it.
		if (m_hudVisitFriend == null && m_visitFriend)
		{
			GameObject go = Object.Instantiate(Resources.Load(VISIT_FRIEND_HUD)) as GameObject;
			m_hudVisitFriend = go.GetComponent<UMovieClip>();
			go.transform.parent = m_hudObj.transform;
			go.transform.localPosition = Vector3.zero;
			Utils.SetLayerRecursively(go, GUIManager.LAYER_GUI);
			
			m_hudVisitFriend.SetWrapMode(WrapMode.Clamp, true);
			
			// Re-anchors the newly created panel at the screen corner.
			UpdateFullScreen();
		}
		if (m_visitFriend && m_hudVisitFriend != null)
		{
			// texts
			UMovieClipText[] texts = m_hudVisitFriend.FindByTag("mc_txt_bienvenue_name").GetComponentsInChildren<UMovieClipText>(true);
			// Uses facebookName when it is not empty, otherwise perfectManName.
			string playerName = m_playerVisited.facebookName != string.Empty ? m_playerVisited.facebookName : m_playerVisited.perfectManName;
			foreach (UMovieClipText txt in texts)
			{
				txt.SetOutlineText(true);
				// The localized welcome text has its "[player]" placeholder replaced with the
				// chosen name.
				txt.SetText(UTextManager.GetText("txt_visit_friend").Replace("[player]", playerName));
			}
			
			m_txtFriendWastes = m_hudVisitFriend.FindByTag("mc_txt_dirty").GetComponentsInChildren<UMovieClipText>(true);
			foreach (UMovieClipText txt in m_txtFriendWastes)
			{
				txt.SetOutlineText(true);
			}
			
			// The visited player's remaining waste at the start of the visit becomes the total
			// shown by the counter.
			m_nbMaxWaste = m_playerVisited.remainingFriendWaste;
			
			UpdateVisitFriendHud();
			
			// play
			m_hudVisitFriend.Rewind(true);
			m_hudVisitFriend.Play(true);
			m_hudVisitFriend.Visible = true;
			
			// collection popup bg filters
			bool visibleCaro = Main.Instance.GetScenePlayer().IsCapucine;
			UMovieClipBase lcBgFilter = m_hudVisitFriend.FindByTag("mc_popup_visit");
			Utils.SetClipLayerVisibleByScale(lcBgFilter as UMovieClip, "layer_caro",  visibleCaro);
		}
		else if (m_hudVisitFriend != null)
		{
			// Leaving a visit only hides the panel; it is kept for the next visit.
			m_hudVisitFriend.Visible = false;
		}
	}

	/// <summary>
	/// Shows cleaned waste out of the starting total: starting at 10 with 7 remaining gives "3/10";
	/// without a visited player, the cleaned count equals the total.
	/// </summary>
	private void UpdateVisitFriendHud()
	{
		if (m_visitFriend && m_txtFriendWastes != null)
		{
			int nbWaste = 0;
			if (m_playerVisited != null)
				nbWaste = m_playerVisited.remainingFriendWaste;
			
			foreach (UMovieClipText txtClip in m_txtFriendWastes)
			{
				txtClip.SetText((m_nbMaxWaste - nbWaste) + "/" + m_nbMaxWaste);
			}
		}
	}
	
	/// <summary>
	/// Missions are shown only outside friend visits and disasters; both scroll checks and
	/// UpdateMissions depend on this.
	/// </summary>
	private bool IsGUIMissionEnable()
	{
		return !m_visitFriend && !DisasterManager.instance.isDisaster;
	}
}
