/*
 * Builds and drives a Unity popup that shows the progress of one skill across four stages: a
 * per-skill title, icon, character image and gauge look, plus a per-stage description, image and
 * lock marker. InitPopupNewSkill stores the skill and the mode, reads the player's current stage
 * into m_currentSkillStep and requests the popup asset. InitPopup, an override of a base-class
 * hook, then runs the Init* steps, which find tagged movie clips and set their visibility, states
 * and texts. Per-skill arrays are indexed by (int)m_nSkill, and per-stage arrays by a stage index
 * from 0 to 3. The previous and next buttons move m_currentSkillStep and rerun InitPopup, while
 * the static helpers turn a stage plus the progress within it into a fraction of the whole gauge
 * bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelviFen.Unity;

public class PopupNewSkill : PopupBase
{
	/// <summary>
	/// Assigned to gameObject.name in InitPopupNewSkill.
	/// </summary>
	private const string POPUP_NAME = "PopupNewSkill";
	
	/// <summary>
	/// Button names matched against GUIButton.buttonName in InitButtons, which gives each one its
	/// callbacks.
	/// </summary>
	private const string BTN_OK = "btn_ok";
	private const string BTN_CLOSE = "btn_close";
	private const string BTN_NEXT_STEP = "btn_next_step";
	private const string BTN_PREVIOUS_STEP = "btn_previous_step";		

	/// <summary>
	/// Tags looked up with FindByTag or FindAllByTag inside the loaded popup asset.
	/// </summary>
	private const string TAG_TITLE = "mc_txt_title_new_skill";
	private const string TAG_DESCRIPTION = "mc_txt_pnj_request";
	private const string TAG_SKILL_ICON = "mc_skill_icon";
	private const string TAG_SKILL_GAUGE = "mc_skill_gauge";
	private const string TAG_BAR_GAUGE = "gauge";
	private const string TAG_BAR_GAUGE_BONUS = "gauge_bonus";
	

	private const string TAG_BAR_GAUGE_PART1 = "mc_jauge_part1";
	private const string TAG_BAR_GAUGE_PART2 = "mc_jauge_part2";
	private const string TAG_BAR_GAUGE_PART3 = "mc_jauge_part3";
	private const string TAG_BAR_GAUGE_PART4 = "mc_jauge_part4";

	/// <summary>
	/// InitSkillGauge hides every active clip carrying one of these tags before it sets the gauge
	/// bars.
	/// </summary>
	private static readonly string[] TAG_BAR_GAUGE_PARTS = new string[] { TAG_BAR_GAUGE_PART1, TAG_BAR_GAUGE_PART2, 
																	 TAG_BAR_GAUGE_PART3, TAG_BAR_GAUGE_PART4 };

	private const string TAG_GAUGE_SPORT = "gauge_sport";
	private const string TAG_GAUGE_REPAIR = "gauge_repair";
	private const string TAG_GAUGE_ART = "gauge_art";
	private const string TAG_GAUGE_NATURE = "gauge_nature";
	private const string TAG_GAUGE_CLEAN = "gauge_clean";
	private const string TAG_GAUGE_COOK = "gauge_cook";
	private const string TAG_GAUGE_FASHION = "gauge_fashion";
	private const string TAG_GAUGE_INGENIOUS = "gauge_ingenious";
	
	/// <summary>
	/// One tag per skill, in the same order as the other per-skill arrays.
	/// </summary>
	private static readonly string[] TAG_GAUGES = new string[] { TAG_GAUGE_SPORT, TAG_GAUGE_REPAIR, 
																  TAG_GAUGE_ART, TAG_GAUGE_NATURE, TAG_GAUGE_CLEAN, TAG_GAUGE_COOK, 
			                                                      TAG_GAUGE_FASHION, TAG_GAUGE_INGENIOUS };

	private const string TAG_BAR_ZONE1 = "zone1";
	private const string TAG_BAR_ZONE2 = "zone2";
	private const string TAG_BAR_ZONE3 = "zone3";
	private const string TAG_BAR_ZONE4 = "zone4";
	private static readonly string[] TAG_BAR_ZONES = new string[] { TAG_BAR_ZONE1, TAG_BAR_ZONE2,
																    TAG_BAR_ZONE3, TAG_BAR_ZONE4 };
	
	private const string TAG_UNLOCK = "unlock";
	/// <summary>
	/// Layer of the root clip that is shown while the displayed stage is locked or current. It is
	/// hidden once the unlock animation ends or the stage is already unlocked.
	/// </summary>
	private const string TAG_UNLOCK_STEP_MOBILE = "mc_unlock_step_01";
	private const string TAG_LOCK_STEP_1 = "mc_lock_step_01";
	private const string TAG_LOCK_STEP_2 = "mc_lock_step_02";
	private const string TAG_LOCK_STEP_3 = "mc_lock_step_03";
	private const string TAG_LOCK_STEP_4 = "mc_lock_step_04";

	/// <summary>
	/// Lock marker clips, indexed by stage. SetStepLock ignores indexes of 4 or more, but
	/// PlayStepsUnlockAsync indexes this array directly.
	/// </summary>
	private static readonly string[] TAG_LOCK_STEPS = new string[] { TAG_LOCK_STEP_1, TAG_LOCK_STEP_2, 
																     TAG_LOCK_STEP_3, TAG_LOCK_STEP_4 };

	private const string TAG_TXT_TITLE_STEP_1 = "mc_txt_title_step_01";
	private const string TAG_TXT_TITLE_STEP_2 = "mc_txt_title_step_02";
	private const string TAG_TXT_TITLE_STEP_3 = "mc_txt_title_step_03";
	private const string TAG_TXT_TITLE_STEP_4 = "mc_txt_title_step_04";

	
	/// <summary>
	/// Per-stage title clips. InitTexts leaves only the one for the displayed stage visible.
	/// </summary>
	private static readonly string[] TAG_TXT_TITLE_STEPS = new string[] { TAG_TXT_TITLE_STEP_1, TAG_TXT_TITLE_STEP_2,
	                                                                 TAG_TXT_TITLE_STEP_3, TAG_TXT_TITLE_STEP_4 };

	private const string TAG_LAYER_SKILL_GAUGE_STEP_1 = "layer_skill_gauge_step_01";
	private const string TAG_LAYER_SKILL_GAUGE_STEP_2 = "layer_skill_gauge_step_02";
	private const string TAG_LAYER_SKILL_GAUGE_STEP_3 = "layer_skill_gauge_step_03";
	private const string TAG_LAYER_SKILL_GAUGE_STEP_4 = "layer_skill_gauge_step_04";

	/// <summary>
	/// Per-stage layers of the root clip. Its length minus one is the highest stage
	/// CheckBtnNextStep allows.
	/// </summary>
	private static readonly string[] TAG_LAYER_SKILL_GAUGE_STEPS = new string[] { TAG_LAYER_SKILL_GAUGE_STEP_1, TAG_LAYER_SKILL_GAUGE_STEP_2,
	                                                                 TAG_LAYER_SKILL_GAUGE_STEP_3, TAG_LAYER_SKILL_GAUGE_STEP_4 };

	private const string TAG_TXT_STEP_1 = "mc_txt_desc_step_01";
	private const string TAG_TXT_STEP_2 = "mc_txt_desc_step_02";
	private const string TAG_TXT_STEP_3 = "mc_txt_desc_step_03";
	private const string TAG_TXT_STEP_4 = "mc_txt_desc_step_04";
	/// <summary>
	/// Per-stage description clips. Its length bounds OnBtnNext.
	/// </summary>
	private static readonly string[] TAG_TXT_STEPS = new string[] { TAG_TXT_STEP_1, TAG_TXT_STEP_2,
	                                                                 TAG_TXT_STEP_3, TAG_TXT_STEP_4 };
	
	/// <summary>
	/// Text IDs for the unlock sentence of each stage, indexed by stage. Their "[value]"
	/// placeholder is replaced with the skill's localized title in InitTexts.
	/// </summary>
	private static readonly string[] TAG_TXT_TITLEUNLOCK_STEPS = new string[] { "txt_newskill_segment1_title_unlock", "txt_newskill_segment2_title_unlock",
	                                                                 "txt_newskill_segment3_title_unlock", "txt_newskill_segment4_title_unlock" };
	                                                                
	private const string TAG_IMG_STEP_1 = "mc_img_step_01";
	private const string TAG_IMG_STEP_2 = "mc_img_step_02";
	private const string TAG_IMG_STEP_3 = "mc_img_step_03";
	private const string TAG_IMG_STEP_4 = "mc_img_step_04";
	/// <summary>
	/// Per-stage image holders. InitSkillImage loads the stage image into the visible one.
	/// </summary>
	private static readonly string[] TAG_IMG_STEPS = new string[] { TAG_IMG_STEP_1, TAG_IMG_STEP_2,
                                                                      TAG_IMG_STEP_3, TAG_IMG_STEP_4 };

	private const string TAG_PNJ_HOLDER = "mc_pnj";	

	private const string TXTID_TITLE_SPORT = "txt_gauge_sport";
	private const string TXTID_TITLE_REPAIR = "txt_gauge_repair";
	private const string TXTID_TITLE_ART = "txt_gauge_art";
	private const string TXTID_TITLE_NATURE = "txt_gauge_nature";
	private const string TXTID_TITLE_CLEAN = "txt_gauge_clean";
	private const string TXTID_TITLE_COOK = "txt_gauge_cook";
	private const string TXTID_TITLE_FASHION = "txt_gauge_fashion";
	private const string TXTID_TITLE_INGENIOUS = "txt_gauge_ingenous";
	/// <summary>
	/// Indexed by (int)m_nSkill, so the order must follow the skill enum and its values must lie
	/// between 0 and 7.
	/// </summary>
	private static readonly string[] TXTID_TITLES = new string[] { TXTID_TITLE_SPORT, TXTID_TITLE_REPAIR, TXTID_TITLE_ART,
															       TXTID_TITLE_NATURE, TXTID_TITLE_CLEAN, TXTID_TITLE_COOK,
																  TXTID_TITLE_FASHION, TXTID_TITLE_INGENIOUS };
	
	/// <summary>
	/// Forms a key as prefix + skill part + stage number. For example, stage 2 of sport gives
	/// "txt_new_skill_sport_2".
	/// </summary>
	private const string TXTID_DESC_SKILL_PREFIX = "txt_new_skill_";
	private const string TXTID_DESC_SKILL_SPORT = "sport_";
	private const string TXTID_DESC_SKILL_REPAIR = "repair_";
	private const string TXTID_DESC_SKILL_ART = "art_";
	private const string TXTID_DESC_SKILL_NATURE = "nature_";
	private const string TXTID_DESC_SKILL_CLEAN = "clean_";
	private const string TXTID_DESC_SKILL_COOK = "cook_";
	private const string TXTID_DESC_SKILL_FASHION = "fashion_";
	private const string TXTID_DESC_SKILL_INGENIOUS = "ingenious_";
	private static readonly string[] TXTID_DESC_SKILLS = new string[] { TXTID_DESC_SKILL_SPORT, TXTID_DESC_SKILL_REPAIR, TXTID_DESC_SKILL_ART,
															       TXTID_DESC_SKILL_NATURE, TXTID_DESC_SKILL_CLEAN, TXTID_DESC_SKILL_COOK,
																  TXTID_DESC_SKILL_FASHION, TXTID_DESC_SKILL_INGENIOUS };
	
	/// <summary>
	/// Key built the same way for the per-stage description. For example, stage 0 of cook gives
	/// "txt_skill_description_cook_0".
	/// </summary>
	private const string TXTID_DESC_SKILLSTEP_PREFIX = "txt_skill_description_";
	private const string TXTID_DESC_SKILLSTEP_SPORT = "sport_";
	private const string TXTID_DESC_SKILLSTEP_REPAIR = "repair_";
	private const string TXTID_DESC_SKILLSTEP_ART = "art_";
	private const string TXTID_DESC_SKILLSTEP_NATURE = "nature_";
	private const string TXTID_DESC_SKILLSTEP_CLEAN = "clean_";
	private const string TXTID_DESC_SKILLSTEP_COOK = "cook_";
	private const string TXTID_DESC_SKILLSTEP_FASHION = "fashion_";
	private const string TXTID_DESC_SKILLSTEP_INGENIOUS = "ingenious_";
	private static readonly string[] TXTID_DESC_SKILLSTEPS = new string[] { TXTID_DESC_SKILLSTEP_SPORT, TXTID_DESC_SKILLSTEP_REPAIR, TXTID_DESC_SKILLSTEP_ART,
															       TXTID_DESC_SKILLSTEP_NATURE, TXTID_DESC_SKILLSTEP_CLEAN, TXTID_DESC_SKILLSTEP_COOK,
																  TXTID_DESC_SKILLSTEP_FASHION, TXTID_DESC_SKILLSTEP_INGENIOUS };

	/// <summary>
	/// State names passed to SetState on the gauge clip, so it takes the look of the chosen skill.
	/// </summary>
	private const string STATE_GAUGE_SPORT = "gauge_sport";
	private const string STATE_GAUGE_REPAIR = "gauge_repair";
	private const string STATE_GAUGE_ART = "gauge_art";
	private const string STATE_GAUGE_NATURE = "gauge_nature";
	private const string STATE_GAUGE_CLEAN = "gauge_clean";
	private const string STATE_GAUGE_COOK = "gauge_cook";
	private const string STATE_GAUGE_FASHION = "gauge_fashion";
	private const string STATE_GAUGE_INGENIOUS = "gauge_ingenious";
	private static readonly string[] STATE_GAUGES = new string[] { STATE_GAUGE_SPORT, STATE_GAUGE_REPAIR, STATE_GAUGE_ART,
															       STATE_GAUGE_NATURE, STATE_GAUGE_CLEAN, STATE_GAUGE_COOK,
																  STATE_GAUGE_FASHION, STATE_GAUGE_INGENIOUS };

	/// <summary>
	/// States of a lock marker clip.
	/// </summary>
	private const string STATE_STEP_LOCK = "lock";
	private const string STATE_STEP_UNLOCK = "unlock";

	private const string LAYER_ICON_SPORT = "layer_sport";
	private const string LAYER_ICON_REPAIR = "layer_repair";
	private const string LAYER_ICON_ART = "layer_art";
	private const string LAYER_ICON_NATURE = "layer_nature";
	private const string LAYER_ICON_CLEAN = "layer_clean";
	private const string LAYER_ICON_COOK = "layer_cook";
	private const string LAYER_ICON_FASHION = "layer_fashion";
	private const string LAYER_ICON_INGENIOUS = "layer_ingenious";
	/// <summary>
	/// Layers inside the skill icon clip. Only the layer for m_nSkill is left visible.
	/// </summary>
	private static readonly string[] LAYER_ICONS = new string[] { LAYER_ICON_SPORT, LAYER_ICON_REPAIR, LAYER_ICON_ART,
																  LAYER_ICON_NATURE,LAYER_ICON_CLEAN, LAYER_ICON_COOK,
																  LAYER_ICON_FASHION, LAYER_ICON_INGENIOUS };

	private const string LAYER_DEFAULT_PNJ = "layer_pnj";

	/// <summary>
	/// InitSkillImage appends the 1-based stage as two digits, so stage 0 of sport loads
	/// "skill_sport_step_01".
	/// </summary>
	private const string IMG_PREFIX_SPORT = "skill_sport_step_";
	private const string IMG_PREFIX_REPAIR = "skill_repair_step_";
	private const string IMG_PREFIX_ART = "skill_art_step_";
	private const string IMG_PREFIX_NATURE = "skill_nature_step_";
	private const string IMG_PREFIX_CLEAN = "skill_clean_step_";
	private const string IMG_PREFIX_COOK = "skill_cook_step_";
	private const string IMG_PREFIX_FASHION = "skill_fashion_step_";
	private const string IMG_PREFIX_INGENIOUS = "skill_ingenious_step_";	
	private static readonly string[] IMG_PREFIXES = new string[] { IMG_PREFIX_SPORT, IMG_PREFIX_REPAIR, IMG_PREFIX_ART,
                                                                   IMG_PREFIX_NATURE, IMG_PREFIX_CLEAN, IMG_PREFIX_COOK,
																  	IMG_PREFIX_FASHION, IMG_PREFIX_INGENIOUS };
	
	/// <summary>
	/// Per-skill character image, loaded into the mc_pnj holder.
	/// </summary>
	private static readonly string[] IMG_PNJS = new string[] { "pnj_popup_sport_01", "pnj_popup_repair_01", "pnj_popup_art_01",
	                                                           "pnj_popup_nature_01", "pnj_popup_clean_01", "pnj_popup_cook_01",
															   "pnj_popup_fashion_01", "pnj_popup_ingenious_01" };

	/// <summary>
	/// Skill shown by the popup. It indexes every per-skill array.
	/// </summary>
	private GDConst.SKILLS m_nSkill;
	/// <summary>
	/// Info mode changes three things: the description uses the skill text, all reached stages show
	/// as unlocked, and the share button is hidden instead of the OK button.
	/// </summary>
	private bool m_bInfoSkill;
	/// <summary>
	/// Stage currently displayed. It starts at the player's stage, and the previous and next
	/// buttons keep it between 0 and 3.
	/// </summary>
	private int m_currentSkillStep;
	
	// Length of the segment of the bar gauge for the stage i.
	private static readonly float[] BAR_SEGMENT_WIDTHS = new float[] { 12, 19, 29, 39 };
	
	/// <summary>
	/// Lazily built cache of BAR_SEGMENT_WIDTHS normalized to a sum of 1, shared by all instances.
	/// </summary>
	private static float[] m_fBarSegmentWidthRatios = null;
	/// <summary>
	/// Fills the cache on first access, so callers always receive the computed ratios.
	/// </summary>
	public static float[] BAR_SEGMENT_WIDTH_RATIOS {		
		get {
			InitBarSegmentWidthRatios();
			return m_fBarSegmentWidthRatios;
		}		
	}

	public PopupNewSkill() : base(GUIManager.GUI_ELEM_TYPE.POPUP_INFO_SKILL)
	{
	}

	/// <summary>
	/// Must run before InitPopup, because every Init* step reads m_nSkill, m_bInfoSkill and
	/// m_currentSkillStep set here.
	/// </summary>
	public void InitPopupNewSkill(Transform parent, GDConst.SKILLS nSkill, bool bInfoSkill = false)
	{
		_typePopup = "INTERFACE_POPUP_EVENT_mc_new_skill";

		gameObject.name = POPUP_NAME;
		gameObject.transform.parent = parent;
		// Offsets the popup 20 units down and uses the shared popup depth for z.
		gameObject.transform.localPosition = new Vector3(0f, -20f, PopupConstants.POPUP_POSITION.z);

		m_nSkill = nSkill;
		m_bInfoSkill = bInfoSkill;
		
		PlayerModel playerInfo = Main.Instance.myPerfectMan.PlayerInfo;
		// The popup opens on the player's current stage of this skill.
		m_currentSkillStep = playerInfo.getSkillStage(m_nSkill);

		// Loads the asset from "popup_event/", trying the embedded copy before the remote one.
		LoadPopupAsset("popup_event/", _typePopup, LoadMode.EmbeddedThenRemote);
	}

	/// <summary>
	/// Prepares the share payload with the skill and the player's current stage. OnBtnClose clears
	/// it again.
	/// </summary>
	protected override void InitShare()
	{
		base.InitShare();
		int skillID = Main.Instance.myPerfectMan.PlayerInfo.getSkillStage(m_nSkill);
		m_shareOG = new OpenGraphWinSkill(m_nSkill, skillID, true);
	}

	/// <summary>
	/// Reruns on every previous or next press. For that reason each step sets the visibility of
	/// everything it touches instead of relying on defaults.
	/// </summary>
	protected override void InitPopup()
	{
		// Puts the whole popup hierarchy on layer 11.
		Utils.SetLayerRecursively(gameObject, 11);
		guiMovieClip.SetWrapMode(WrapMode.Once, true);

		InitButtons();

		InitTexts();
		InitPnj();
		InitSkillGauge();
		InitSkillLock();
		InitSkillImage();
	}

	private void InitButtons()
	{
		if (guiMovieClip == null)
		{
			return;
		}

		// Includes inactive children, so buttons hidden at load time still receive callbacks.
		GUIButton[] btns = graphicView.GetComponentsInChildren<GUIButton>(true);
		if (btns == null)
		{
			return;
		}
		foreach (GUIButton btn in btns)
		{
			btn.rootMovieClip = guiMovieClip;
			// Buttons whose names match no case keep whatever callbacks they already had.
			switch (btn.buttonName)
			{
				case BTN_OK:
				case BTN_CLOSE:{
					// OK and close both lead to OnBtnClose.
					btn.SetCallBack(guiType, OnBtnClose, null, null, null, null, null);
					break;
				}
				case BTN_NEXT_STEP:{
					// Next and previous get a check callback in addition to the click handler. The
					// check reports whether a move in that direction is still possible.
					btn.SetCallBack(guiType, OnBtnNext, CheckBtnNextStep, null, null, null, null);
					break;
				}
				case BTN_PREVIOUS_STEP:{
					btn.SetCallBack(guiType, OnBtnPrev, CheckBtnPreviousStep, null, null, null, null);
					break;
				}
			}
		}
		// Only one of the two buttons is hidden: share in info mode, OK otherwise.
		string strCloseBtn = m_bInfoSkill ? BTN_SHARE : BTN_OK;
		UMovieClipBase btnClose = guiMovieClip.FindByTag(strCloseBtn); 
		SetUMovieClipVisible(btnClose as UMovieClip, false);
	}

	/// <summary>
	/// With the default widths, total_width is 99, so the first ratio is 12 / 99, about 0.121.
	/// </summary>
	private static void InitBarSegmentWidthRatios() {
		// Done this way to allow easy configuration by Level designer.
		if (m_fBarSegmentWidthRatios != null) {
			return;
		}
		float total_width = 0;
		for (int i = 0; i < BAR_SEGMENT_WIDTHS.Length; ++i) {
			total_width += BAR_SEGMENT_WIDTHS[i];
		}
		m_fBarSegmentWidthRatios = new float[BAR_SEGMENT_WIDTHS.Length];
		for (int i = 0; i < BAR_SEGMENT_WIDTHS.Length; ++i) {
			m_fBarSegmentWidthRatios[i] = BAR_SEGMENT_WIDTHS[i] / total_width;
		}
	}
	
	/// <summary>
	/// Initialize all the texts in the popup New Skill.
	/// </summary>	
	private void InitTexts()
	{
		if (guiMovieClip == null)
		{
			return;
		}

		PlayerModel playerInfo = Main.Instance.myPerfectMan.PlayerInfo;
		// Despite its name, nSkill holds the displayed stage, not the skill.
		int nSkill = m_currentSkillStep;

		UMovieClip mcTitle = guiMovieClip.FindByTag(TAG_TITLE) as UMovieClip;
		Utils.SetClipTextID(mcTitle, TXTID_TITLES[(int)m_nSkill]);

		UMovieClip mcDesc = guiMovieClip.FindByTag(TAG_DESCRIPTION) as UMovieClip;
		if(m_bInfoSkill)
		{
			// Info mode: the description key ends with the stage number.
			Utils.SetClipTextID(mcDesc, TXTID_DESC_SKILL_PREFIX + TXTID_DESC_SKILLS[(int)m_nSkill] + nSkill);
		} else
		{
			// Unlock mode: the skill's title text ID is localized and substituted into the stage's
			// unlock sentence.
			string strSkillValue = "" + TXTID_TITLES[(int)m_nSkill];
			string strUnlock = UTextManager.GetText(TAG_TXT_TITLEUNLOCK_STEPS[nSkill]);
			
			strUnlock = strUnlock.Replace("[value]", 
				UTextManager.GetText(strSkillValue));

			
			Utils.SetClipText(mcDesc, strUnlock);
		}

		for (int i = 0; i < TAG_TXT_TITLE_STEPS.Length; i++)
		{
			UMovieClip mctext = guiMovieClip.FindByTag(TAG_TXT_TITLE_STEPS[i]) as UMovieClip;
			if (mctext != null) {
				// Only the title of the displayed stage stays visible. A missing clip is skipped.
				mctext.Visible = (i == nSkill);
			}
		}

		UMovieClip mcSkillIcon = guiMovieClip.FindByTag(TAG_SKILL_ICON) as UMovieClip;
		if (mcSkillIcon != null) {
			for (int i = 0; i < LAYER_ICONS.Length; ++i) {
				UMovieClipLayer layer = mcSkillIcon.GetLayer(LAYER_ICONS[i]);
				if (layer != null) {
					layer.Visible = (i == (int)m_nSkill);	
				}
			}
		}
		for (int i = 0; i < TAG_TXT_STEPS.Length; i++)
		{
			UMovieClip mc = guiMovieClip.FindByTag(TAG_TXT_STEPS[i]) as UMovieClip;

			if (i == nSkill) {
				mc.Visible = true;
				// Looks up the stage description for this skill, then fills in its value through
				// formatSkillDescriptionText.
				string strText = UTextManager.GetText(TXTID_DESC_SKILLSTEP_PREFIX + TXTID_DESC_SKILLSTEPS[(int) m_nSkill] + nSkill);
				Utils.SetClipText(mc, formatSkillDescriptionText(strText,m_nSkill, nSkill) );
			}else
			{
				mc.Visible = false;
			}		
		}
	}

	/// <summary>
	/// Fills the "[value]" placeholder for two skills only and returns the text unchanged for the
	/// others. For SPORT it uses EnergyGainPerStage at the stage; for INGENOUS it uses 3 plus the
	/// level-up bonus at the stage, so a table value of 2 shows "5". segmentStartZero is a 0-based
	/// index into these tables.
	/// </summary>
	private string formatSkillDescriptionText(string txt, GDConst.SKILLS skill, int segmentStartZero)
	{
		switch(skill)
		{
			case GDConst.SKILLS.SPORT:
				return txt.Replace("[value]", GDModel.instance.EnergyGainPerStage[segmentStartZero].ToString());
			case GDConst.SKILLS.INGENOUS:
				int value = 3 + GDModel.instance.AdditionnalSkillPointToWinWithLevelUp[segmentStartZero];
				return txt.Replace("[value]", value.ToString());
			default:
				return txt;		
		}
	}
	
	/// <summary>
	/// Initialize the popup new skill's PNJ static visual.
	/// </summary>
	private void InitPnj()
	{
		if (guiMovieClip == null)
		{
			return;
		}

		// Loads the skill's character image into the mc_pnj holder from "pnj/android/".
		LoadAndAttachImageToTagHolder(TAG_PNJ_HOLDER, "pnj/android/", IMG_PNJS[(int)m_nSkill]);
	}

	/// <summary>
	/// Initialize the skill gauge.
	/// </summary>
	private void InitSkillGauge()
	{
		if (guiMovieClip == null)
		{
			return;
		}

		UMovieClip mcSkillGauge = guiMovieClip.FindByTag(TAG_SKILL_GAUGE) as UMovieClip;
		if (mcSkillGauge == null)
		{
			return;
		}
		// Switches the gauge clip to the state of this skill before its parts and bars are
		// handled.
		mcSkillGauge.SetState(STATE_GAUGES[(int)m_nSkill]);

		// hide all parts

		foreach (string tag in TAG_BAR_GAUGE_PARTS) 
		{
			// Only active parts are found and hidden.
			UMovieClipBase[] zones = mcSkillGauge.FindAllActiveByTag(tag);
			foreach (UMovieClipBase zoneUnit in zones) 
			{
				SetUMovieClipVisible(zoneUnit as UMovieClip, false);
			}
		}

		// compute the XP

		PlayerModel playerInfo = Main.Instance.myPerfectMan.PlayerInfo;
		GDModel gdMdl = GDModel.instance;
		
		UMovieClipBase[] mcSkillBars = mcSkillGauge.FindAllActiveByTag(TAG_BAR_GAUGE);
		// Stage index and progress inside that stage. Both feed SetBarSegment to give the fill of
		// the whole bar.
		int nSkillLevel = playerInfo.getSkillStage(m_nSkill);
		float fSkillNormalizedValue = gdMdl.getStageSkillRatio(m_nSkill, playerInfo.GetSkillPlayer(m_nSkill, true));
		// The bonus bar uses the player's total skill value, which may fall in a different stage
		// than the base value.
		int nSkillTotal = playerInfo.getSkillTotal(m_nSkill);
		int nSkillBonusLevel = gdMdl.getStageSkill(m_nSkill, nSkillTotal);
		float fSkillBonusNormalizedValue = gdMdl.getStageSkillRatio(m_nSkill, nSkillTotal);
		
		// The base bars take the hurt color while the player has the HURT state.
		Color color_gauge = Main.Instance.Player.GetState(PMState.TYPE.HURT) ? 
					PopupAbilities.COLOR_GAUGE_HURT : PopupAbilities.COLOR_GAUGE_NORMAL;
		foreach (UMovieClipBase mcSkillBar in mcSkillBars)
        {
			SetBarSegment(mcSkillBar as UMovieClip, nSkillLevel, fSkillNormalizedValue, 
                            BAR_SEGMENT_WIDTH_RATIOS, color_gauge);
        }
		
		// Finds bonus bars whether active or not. They are filled only when the skill has a bonus
		// item, and hidden otherwise.
		mcSkillBars = mcSkillGauge.FindAllByTag(TAG_BAR_GAUGE_BONUS);
		foreach (UMovieClipBase mcSkillBar in mcSkillBars)
		{						
			if (playerInfo.GetSkillBonusItem(m_nSkill) > 0)
			{
				SetBarSegment(mcSkillBar as UMovieClip, nSkillBonusLevel, fSkillBonusNormalizedValue, 
								BAR_SEGMENT_WIDTH_RATIOS, PopupAbilities.COLOR_GAUGE_BONUS);
			}
			else 
			{
				SetUMovieClipVisible(mcSkillBar as UMovieClip, false);
			}
		}
	}
	
	/// <summary>
	/// Sets the lock markers. Info mode snaps stages 0 to the player's stage to unlocked. Viewing
	/// the player's own stage snaps earlier stages and animates the current one. Any other
	/// displayed stage leaves the markers untouched.
	/// </summary>
	private void InitSkillLock()
	{
		if (guiMovieClip == null)
		{
			return;
		}

		PlayerModel playerInfo = Main.Instance.myPerfectMan.PlayerInfo;
		int nSkillLevel = playerInfo.getSkillStage(m_nSkill);

		float fFirstDelay = 0;

		if (m_bInfoSkill) // Info : all are unlocked	
		{
			for (int i = 0; i <= nSkillLevel; ++i)
			{
				SetStepLock(i, false);
			}
		}
		else if (m_currentSkillStep == nSkillLevel) // if on last completed : play an animation 	
		{
			for (int i = 0; i < nSkillLevel; ++i)
			{
				SetStepLock(i, false);
			}
			// Begin and end are the same stage, so only the current stage animates, starting after
			// a zero delay.
			StartCoroutine(PlayStepsUnlockAsync(nSkillLevel, nSkillLevel, fFirstDelay));
		}
	}
	
	/// <summary>
	/// Shows the layer and image of the displayed stage and sets the first lock marker from how
	/// that stage compares with the player's stage.
	/// </summary>
	private void InitSkillImage()
	{
		for (int i = 0; i < TAG_LAYER_SKILL_GAUGE_STEPS.Length; i++)
		{
			UMovieClipLayer layer = guiMovieClip.GetLayer(TAG_LAYER_SKILL_GAUGE_STEPS[i]);
			if(layer != null)
			{
				layer.Visible = (i == m_currentSkillStep);
			}
		}

		PlayerModel playerInfo = Main.Instance.myPerfectMan.PlayerInfo;

		// Only the first lock marker clip reflects the displayed stage here, in three cases:
		// beyond the player's stage, before it (or info mode), or equal to it.
		UMovieClip mcStepLock = guiMovieClip.FindByTag(TAG_LOCK_STEP_1) as UMovieClip;
		if (mcStepLock!= null)
		{
			// non-unlock
			if (m_currentSkillStep > playerInfo.getSkillStage(m_nSkill))
			{
				mcStepLock.SetState(STATE_STEP_LOCK);
				Utils.SetClipLayerVisible(guiMovieClip, TAG_UNLOCK_STEP_MOBILE, true);
			}
			// unlock
			else if (m_bInfoSkill || (m_currentSkillStep < playerInfo.getSkillStage(m_nSkill)))
			{
				mcStepLock.SetState(STATE_STEP_UNLOCK);
				Utils.SetClipLayerVisible(guiMovieClip, TAG_UNLOCK_STEP_MOBILE, false);
			}
			// current step
			else
			{
				mcStepLock.SetState(STATE_STEP_LOCK);
				Utils.SetClipLayerVisible(guiMovieClip, TAG_UNLOCK_STEP_MOBILE, true);
			}
		}

		for (int i = 0; i < TAG_IMG_STEPS.Length; i++)
		{
			UMovieClip mc = guiMovieClip.FindByTag(TAG_IMG_STEPS[i]) as UMovieClip;

			if (i == m_currentSkillStep) {
				mc.Visible = true;
				// Stage index i becomes a 1-based two-digit suffix. For example, i = 2 for art
				// gives "skill_art_step_03".
				string strPNJImage = IMG_PREFIXES[(int)m_nSkill] + string.Format("{0:D2}", (i+1));
				LoadAndAttachImageToTagHolder(TAG_IMG_STEPS[i], "pnj/android/", strPNJImage);
			}
			else {		
				mc.Visible = false;
			}
		}
	}

	/// <summary>
	/// Animates the steps unlock as a sequence of animation that play after each others.
	/// </summary>
	/// <param name="nStepBegin">N step begin.</param>
	/// <param name="nStepEnd">N step end.</param>
	/// <param name="fFirstDelay">F first delay.</param>
	private IEnumerator PlayStepsUnlockAsync(int nStepBegin, int nStepEnd, float fFirstDelay)
	{
		// A negative start stage plays nothing.
		if (nStepBegin < 0)
		{
			yield break;
		}

		yield return new WaitForSeconds(fFirstDelay);

		// Both ends are inclusive, and each stage waits for the previous animation to finish.
		for (int i = nStepBegin; i <= nStepEnd; ++i)
		{
			UMovieClip mcLockStep = guiMovieClip.FindByTag(TAG_LOCK_STEPS[i]) as UMovieClip;
			if (mcLockStep != null)
			{				
				mcLockStep.SetState(STATE_STEP_UNLOCK);
				mcLockStep.SetWrapMode(WrapMode.Once, true);
				mcLockStep.Play(true);
				SoundManager.Instance.PlaySFX("music_gain_level",false);
				// Waits for the longest animation under the marker before hiding the mobile unlock
				// layer.
				float fAnimDuration = Utils.GetBiggestAnimationTime(mcLockStep.gameObject);
				yield return new WaitForSeconds(fAnimDuration);
				Utils.SetClipLayerVisible(guiMovieClip, TAG_UNLOCK_STEP_MOBILE, false);
			}
		}
	}

	/// <summary>
	/// Locks or unlocks a marker without animating it. Unlocking jumps the animation time to 1.0,
	/// so the marker shows its end frame at once.
	/// </summary>
	private void SetStepLock(int nStep, bool bLocked)
	{
		if (nStep >= TAG_LOCK_STEPS.Length)
		{
			return;
		}
		
		UMovieClip mcLockStep = guiMovieClip.FindByTag(TAG_LOCK_STEPS[nStep]) as UMovieClip;
		if (mcLockStep == null)
		{
			return;
		}
		
		if (bLocked)
		{
			mcLockStep.SetState(STATE_STEP_LOCK);
		}
		else
		{
			mcLockStep.SetState(STATE_STEP_UNLOCK);
			mcLockStep.SetWrapMode(WrapMode.Once, true);
			mcLockStep.SetAnimationTime(1.0f, true);
		}
	}

	/// <summary>
	/// Changes the movieclip animation according with a normalized value.
	/// </summary>
	/// <param name="mcBar">McBar.</param>
	/// <param name="fNormalizedValue">F normalized value.</param>
	/// <param name="color">Color.</param>
	public static void SetBar(UMovieClip mcBar, float fNormalizedValue, Color color)
	{		
		if(mcBar == null){
			return;
		}
		
		mcBar.SetWrapMode(WrapMode.Once);
		mcBar.SetAnimationTime(Mathf.Clamp01(1.0f - fNormalizedValue));

		UMovieClipElement elem = mcBar.transform.parent.GetComponent<UMovieClipElement>();
		if (elem != null) 
		{
			elem.Color = color;
		}
	}
	
	/// <summary>
	/// Changes the movieclip animation according to a segment value.
	/// </summary>
	/// <param name="mcBar">McBar.</param>
	/// <param name="nSegment">index of the current segment</param>
	/// <param name="fNormalizedSegmentValue">progress in the current segment [0;1]</param>
	/// <param name="fSegmentRatios">F segment ratios.</param>
	/// <param name="color">Color.</param>
	public static void SetBarSegment(UMovieClip mcBar, int nSegment, float fNormalizedSegmentValue, 
										float[] fSegmentRatios, Color color)
	{
		// Converts stage plus in-stage progress to a whole-bar fraction, then draws it with
		// SetBar.
		float fNormalizedValue = CalcBarNormalizedValue(nSegment, fNormalizedSegmentValue, fSegmentRatios);
		SetBar(mcBar, fNormalizedValue, color);
	}

	/// <summary>
	/// Calculates the normalized value of a bar according to a value in a segment (from 0 to 1). 
	/// </summary>
	/// <returns>The bar normalized value.</returns>
	/// <param name="nSegment">index of the current segment</param>
	/// <param name="fNormalizedSegmentValue">progress in the current segment [0;1]</param>
	/// <param name="fSegmentRatios">F segment ratios.</param>
	public static float CalcBarNormalizedValue(int nSegment, float fNormalizedSegmentValue, float[] fSegmentRatios)
	{
		// Clamps the segment index into range, adds the ratios of all earlier segments, and adds
		// the given share of the current one. With the default ratios, segment 2 at 0.5 gives
		// 31/99 + 0.5 × 29/99, about 0.460. An index of 5 clamps to 3, and the final sum is
		// clamped to 0 to 1.
		if (nSegment < 0)
		{
			nSegment = 0;
		}
		else if (nSegment >= fSegmentRatios.Length)
		{
			nSegment = fSegmentRatios.Length -1;			
		}
		
		float fNormalizedValue = 0;
		for (int i = 0; i < nSegment; ++i)
		{
			fNormalizedValue += fSegmentRatios[i];
		}
		fNormalizedValue += fSegmentRatios[nSegment]  * fNormalizedSegmentValue;
	
		return Mathf.Clamp01(fNormalizedValue);
	}

	/// <summary>
	/// Calculates the real ratios of the pieces of the rollbar (MovieClip) in % according on real graphic animation.
	/// </summary>
	/// <returns>The bar segment width ratios.</returns>
	/// <param name="mcParent">The MovieClip containing all the pieces.</param>
	/// <param name="strTagZones">The list of tags of each piece in the right order.</param>
	private static float[] CalcBarSegmentWidthRatios(UMovieClip mcParent, string[] strTagZones)
	{
		// Measures each tagged zone's mesh width, scaled by the x scale of its parent, and divides
		// it by the sum of the widths. A missing zone counts as 0, and a null parent or a zero
		// total returns all zeros.
		float[] fRatiosWidth = new float[strTagZones.Length];
		float[] fSegmentRatios = new float[strTagZones.Length];

		if (mcParent == null)
		{
			return fRatiosWidth;
		}

		float fSumWidth = 0;

		for (int i = 0; i < strTagZones.Length; ++i)
		{
			UMovieClipBase mcZone = mcParent.FindActiveByTag(strTagZones[i]);
			if (mcZone != null) 
			{
				Transform transformZone = mcZone.transform.parent;
				
				// should only have one, width explicit
				MeshFilter[] meshFilters = mcZone.GetComponentsInChildren<MeshFilter>(true);
				if(meshFilters.Length > 0)			
				{
					// Only the first mesh filter found under the zone is measured.
					float fWidth = meshFilters[0].mesh.bounds.size.x * transformZone.localScale.x;
					fRatiosWidth[i] = fWidth;
					fSumWidth += fWidth;
				}
			}
		}
		
		if (fSumWidth > 0) 
		{
			for(int i = 0; i < fRatiosWidth.Length; ++i)
			{
				fSegmentRatios[i] = fRatiosWidth[i] / fSumWidth;
			}
		}
		return fSegmentRatios;
	}
	
	private bool OnBtnClose(object obj)
	{
		// Drops the share payload before closing.
		m_shareOG = null;
		ClosePopup();
		return true;
	}


	/// <summary>
	/// Steps back one stage and rebuilds the popup. At stage 0 it does nothing, yet it still
	/// reports the click as handled.
	/// </summary>
	private bool OnBtnPrev(object obj)
	{
		if (m_currentSkillStep <= 0)
		{
			return true;
		}

		m_currentSkillStep--;
		InitPopup();
		return true;
	}

	private bool OnBtnNext(object obj)
	{
		// The upper bound is 3, one less than the number of stage description clips.
		if (m_currentSkillStep >= TAG_TXT_STEPS.Length -1)
		{
			return true;
		}

		m_currentSkillStep++;
		InitPopup();
		return true; 
	}

	private bool CheckBtnNextStep(object obj)
	{
		// The next button is allowed only below the last stage layer index, which is 3.
		return (m_currentSkillStep < TAG_LAYER_SKILL_GAUGE_STEPS.Length -1);
	}

	private bool CheckBtnPreviousStep(object obj)
	{
		// The previous button is allowed only above stage 0.
		return (m_currentSkillStep > 0);
	}
}
