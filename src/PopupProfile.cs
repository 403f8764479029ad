/*
 * Shows a player's profile popup: eight skill gauges, the player's name and avatar, an overall
 * gauge, and a live 3D view of the player's character. InitPopupProfile stores the PlayerModel and
 * starts loading the popup asset. InitPopup, the base-class hook, then wires the buttons, fills
 * the gauges, starts the character coroutine, writes the name and avatar, and requests profile
 * data. Each gauge moves from the player's old skill values to the new ones. The character is
 * rendered by its popup camera into a texture shown on a plane. Profile data that arrives later
 * redraws the gauges and snapshot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MelviFen.Unity;

public class PopupProfile : PopupBase {

	/// <summary>
	/// Becomes the GameObject name in InitPopupProfile.
	/// </summary>
	private const string POPUP_NAME = "ProfilePopup";

	//gauge
	private const string GAUGE = "gauge"; //gauge : 8 -> sport; repair; art; nature; clean; cook; fashion; ingenious
	/// <summary>
	/// The bar that adds item bonus points on top of the base skill bar; UpdateSkillGauge tints it
	/// COLOR_GAUGE_BONUS.
	/// </summary>
	private const string GAUGE_ITEM = "gauge_bonus"; //gauge_bonus
	private const string GAUGE_SPARK = "sparkling";
	private const string LEVEL_GAUGE_TXT = "level";

	/// <summary>
	/// Side length passed to ObjectFactory.createPlane for the character view plane.
	/// </summary>
	private const float CHARACTER_VIEW_PLANE_SIZE = 180;

	private const uint SKILL_MAX = 1000;

	private const string LAYER_TXT_PM_NAME = "layer_pm_name";

	// Buttons
	private const string BTN_OK = "btn_ok"; //Ok
	private const string BTN_CLOSE = "btn_close"; //Close.
	private const string BTN_INFO_PREFIX = "btn_info_";
	private const string BTN_INFO_SUFFIX_SPORT = "sport";
	private const string BTN_INFO_SUFFIX_REPAIR = "repair";
	private const string BTN_INFO_SUFFIX_ART = "art";
	private const string BTN_INFO_SUFFIX_NATURE = "nature";
	private const string BTN_INFO_SUFFIX_CLEAN = "clean";
	private const string BTN_INFO_SUFFIX_COOK = "cook";
	private const string BTN_INFO_SUFFIX_FASHION = "fashion";
	private const string BTN_INFO_SUFFIX_INGENIOUS = "ingenious";
	/// <summary>
	/// UpdateSkillGauge casts an index in this array straight to GDConst.SKILLS, and
	/// TAG_SKILL_TITLES and the gauge arrays use the same index, so their order must stay the same.
	/// </summary>
	private static string[] SKILLS_NAMES = {BTN_INFO_SUFFIX_SPORT, BTN_INFO_SUFFIX_REPAIR, BTN_INFO_SUFFIX_ART, BTN_INFO_SUFFIX_NATURE, BTN_INFO_SUFFIX_CLEAN, BTN_INFO_SUFFIX_COOK, BTN_INFO_SUFFIX_FASHION, BTN_INFO_SUFFIX_INGENIOUS}; //"gauge_" + SKILLS_NAMES[i]

	private const string STATE_SKILLS = "skills";

	public static readonly Vector3 CHARACTER_VIEW_PLANE_POSITION = new Vector3(165, 60, 0);
	private static readonly Vector3 MPM_VIEW_POS = new Vector3(7, -17, 0);

	private const string TAG_TITLE_INGENIOUS = "mc_zone_ingenious";
	private const string TAG_TITLE_REPAIR = "mc_zone_repair";
	private const string TAG_TITLE_SPORT = "mc_zone_sport";
	private const string TAG_TITLE_ART = "mc_zone_art";
	private const string TAG_TITLE_NATURE = "mc_zone_nature";
	private const string TAG_TITLE_CLEAN = "mc_zone_clean";
	private const string TAG_TITLE_COOK = "mc_zone_cook";
	private const string TAG_TITLE_FASHION = "mc_zone_fashion";

	private readonly static Color32 RED_COLOR = new Color32(255, 35, 15, 255);
	private readonly static Color32 GREEN_COLOR = new Color32(0, 255, 0, 255);
	private readonly static Color32 PURPLE_COLOR = new Color32(205, 125, 255, 255);
	private readonly static Color32 ORANGE_COLOR = new Color32(255, 255, 74, 255);

	/// <summary>
	/// UpdateSkillGauge uses this for the base bar unless the local player is in the HURT state,
	/// which switches it to COLOR_GAUGE_HURT.
	/// </summary>
	public static readonly Color32 COLOR_GAUGE_NORMAL = ORANGE_COLOR;
	public static readonly Color32 COLOR_GAUGE_BONUS = GREEN_COLOR;
	public static readonly Color32 COLOR_GAUGE_HURT = RED_COLOR;

	private const string STATE_TITLE_NORMAL = "normal";
	private const string STATE_TITLE_LOCKED = "locked";

	/// <summary>
	/// Indexed in step with SKILLS_NAMES in InitGauges, so the order must match: sport, repair,
	/// art, nature, clean, cook, fashion, ingenious.
	/// </summary>
	private static readonly string[] TAG_SKILL_TITLES = {TAG_TITLE_SPORT, TAG_TITLE_REPAIR, TAG_TITLE_ART, TAG_TITLE_NATURE, TAG_TITLE_CLEAN, TAG_TITLE_COOK, TAG_TITLE_FASHION, TAG_TITLE_INGENIOUS};

	/// <summary>
	/// InitGauges hides this clip every time it runs.
	/// </summary>
	private const string CLEANNESS_POINTS_TAG = "mc_gauge_clean_anim";

	// Colored PM
	private const string COLORED_PM_TAG_PREFIX = "mc_persoevo_etat";
	/// <summary>
	/// InitGauges hides the layers layer_jauge_surlight_part1 to layer_jauge_surlight_part4 in each
	/// gauge.
	/// </summary>
	private const int NUMBER_OF_COLORED_PM = 4;

	private const string HIGHLIGHT_LAYER_PREFIX = "mc_jauge_part";
	/// <summary>
	/// Overall gauge, set to the player's average skill divided by GDModel.skillsMax.
	/// </summary>
	private const string GAUGE_PM = "mc_jauge_evo1";

	//info params
	private const string TOOLTIP_PREFIX = "zone";
	private const string TOOLTIP_ICON_TXT_SUFFIX = "_icon";
	private const string GAUGE_ICON_TAG = "zone_icon";

	//perfect man
	private PlayerModel m_playerInfo = null;
	private Character m_character = null;
	private Character3D m_modelInterface = null;
	private GameObject m_characterPlane = null;
	private Main m_mainClass = null;

	/// <summary>
	/// Set by InitCharacter only when it had to create the character itself, so OnDestroy destroys
	/// only a character this popup created.
	/// </summary>
	private bool m_detroyPerfectMan = false;

	//anim
	private Camera m_editCamera = null;

	private WSRequestDataPlayer m_requestData = null;

	/// <summary>
	/// These five arrays are allocated in InitGauges with one slot per entry of SKILLS_NAMES and
	/// share its indexing.
	/// </summary>
	private UMovieClip[] m_skillGaugesMC = null;
	private UMovieClip[] m_skillSparksGauges = null;
	private UMovieClip[] m_skillGauges = null;
	private UMovieClip[] m_bonusItemGauge = null;

	private UMovieClip[] m_mcSkillTitles = null;

	public PopupProfile() : base(GUIManager.GUI_ELEM_TYPE.POPUP_PROFILE)
	{}

	/// <summary>
	/// Assigned at the end of InitPopup and cleared in OnDestroy.
	/// </summary>
	private static PopupProfile m_instance = null;

	#region INIT
	/// <summary>
	/// Only prepares the popup. The gauges, buttons and character are set up later in InitPopup,
	/// which reads m_playerInfo, so the model must be set here first.
	/// </summary>
	public void InitPopupProfile(WWW bundle, Transform parent, string nameAsset, PlayerModel _playerModel)
	{
		m_playerInfo = _playerModel;

		m_mainClass = Main.Instance;

		_typePopup = "popup_profile";

		this.name = POPUP_NAME;
		this.gameObject.transform.parent = parent;
		this.gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;
		LoadPopupAsset("popup_game/", "INTERFACE_POPUP_GAME_mc_profile_popup", LoadMode.EmbeddedThenRemote);
	}

	/// <summary>
	/// Debug keys, active only when IsGDForceEnable is set: Keypad8 adds 20 BRICOLAGE points and
	/// Keypad9 adds 20 BRICOLAGE bonus points to Main.Instance.Player. The gauges are not redrawn
	/// here.
	/// </summary>
	public void Update()
	{
		if (Main.Instance.IsGDForceEnable)
		{
			if (Input.GetKeyDown(KeyCode.Keypad8))
				Main.Instance.Player.AddSkill(GDConst.SKILLS.BRICOLAGE, 20);
			if (Input.GetKeyDown(KeyCode.Keypad9))
				Main.Instance.Player.AddSkillBonus(GDConst.SKILLS.BRICOLAGE, 20);
		}
	}

	/// <summary>
	/// Resets the popup camera of the model interface. Destroys the character only if this popup
	/// created it, leaving a character the player already owned in place.
	/// </summary>
	public override void OnDestroy()
	{
		m_instance = null;

		if (m_modelInterface != null)
		{
			m_modelInterface.ReinitPopupCamera();
		}

		if (m_detroyPerfectMan)
		{
			DestroyImmediate(m_character);
		}
		
		base.OnDestroy();

	}

	/// <summary>
	/// Puts the whole popup on layer 11, the same layer InitCharacterView gives the character
	/// plane. InitCharacter runs as a coroutine, so the snapshot and profile data start before the
	/// character view exists. That is why the data callback checks m_character for null.
	/// </summary>
	protected override void InitPopup()
	{
		Utils.SetLayerRecursively(gameObject, 11);
		
		guiMovieClip.SetState(STATE_SKILLS);

		InitButtons();

		InitGauges();

		StartCoroutine(InitCharacter());
		InitPlayerSnapShot();

		InitProfileData();
		
		m_instance = this;
	}

	/// <summary>
	/// Info buttons are named btn_info_ followed by a skill suffix. The matching GDConst.SKILLS
	/// value is stored as the button's Param, and OnBtnSkillInfo reads it back.
	/// </summary>
	private void InitButtons()
	{
		if (guiMovieClip == null)
			return;

		GUIButton[] buttons = graphicView.GetComponentsInChildren<GUIButton>();

		if (buttons == null)
			return;

		foreach (GUIButton btnGUI in buttons)
		{
			btnGUI.rootMovieClip = guiMovieClip;
			string name = btnGUI.buttonName;

			switch (name)
			{
			case BTN_OK:
			case BTN_CLOSE: // Close popup
				btnGUI.SetCallBack(this.guiType, OnBtnClose, null, null, null, null, null);
				break;
			}

			if (name.StartsWith(BTN_INFO_PREFIX))
			{
				btnGUI.SetCallBack(this.guiType, OnBtnSkillInfo, null, null, null, null, null);
				// Sentinel value: an unknown suffix keeps -1, so the check below fails and no
				// Param is set.
				GDConst.SKILLS skill = (GDConst.SKILLS)(-1);
				string skillName = name.Substring(BTN_INFO_PREFIX.Length);
				switch (skillName)
				{
				case BTN_INFO_SUFFIX_SPORT:			skill = GDConst.SKILLS.SPORT;		break;
				case BTN_INFO_SUFFIX_REPAIR:		skill = GDConst.SKILLS.BRICOLAGE;	break;
				case BTN_INFO_SUFFIX_ART:			skill = GDConst.SKILLS.ART;			break;
				case BTN_INFO_SUFFIX_NATURE:		skill = GDConst.SKILLS.NATURE;		break;
				case BTN_INFO_SUFFIX_CLEAN:			skill = GDConst.SKILLS.CLEANNESS;	break;
				case BTN_INFO_SUFFIX_COOK:			skill = GDConst.SKILLS.COOK;		break;
				case BTN_INFO_SUFFIX_FASHION:		skill = GDConst.SKILLS.FASHION;		break;
				case BTN_INFO_SUFFIX_INGENIOUS:		skill = GDConst.SKILLS.INGENOUS;	break;
				}
				if (skill >= 0)
					btnGUI.Param(skill);
			}
		}
	}

	/// <summary>
	/// The first pass resolves the clips for each skill, hides the highlight layers, rewinds and
	/// stops each base bar, and locks each title. The second pass runs only after every array slot
	/// is filled, then animates each gauge and unlocks its title. The first pass dereferences its
	/// lookups without checks, so every gauge_&lt;name&gt; clip, its gauge child and every title
	/// tag must exist in the asset.
	/// </summary>
	private void InitGauges()
	{
		m_skillSparksGauges = new UMovieClip[SKILLS_NAMES.Length];
		m_skillGauges = new UMovieClip[SKILLS_NAMES.Length];
		m_skillGaugesMC = new UMovieClip[SKILLS_NAMES.Length];
		m_bonusItemGauge = new UMovieClip[SKILLS_NAMES.Length];
		m_mcSkillTitles = new UMovieClip[SKILLS_NAMES.Length];

		UMovieClip cleannessPointsMC = (UMovieClip)guiMovieClip.FindByTag(CLEANNESS_POINTS_TAG);

		if (cleannessPointsMC != null)
		{
			cleannessPointsMC.Visible = false;
		}

		for (int i = 0; i < SKILLS_NAMES.Length; i++)
		{
			string name = SKILLS_NAMES[i];
			
			m_skillGaugesMC[i] = guiMovieClip.FindByTag("gauge_" + name) as UMovieClip;
			m_skillGauges[i] = m_skillGaugesMC[i].FindByTag(GAUGE) as UMovieClip;
			m_bonusItemGauge[i] = m_skillGaugesMC[i].FindByTag(GAUGE_ITEM) as UMovieClip;
			m_skillSparksGauges[i] = m_skillGaugesMC[i].FindByTag(GAUGE_SPARK) as UMovieClip;
			m_mcSkillTitles[i] = guiMovieClip.FindByTag(TAG_SKILL_TITLES[i]) as UMovieClip;

			for (int j = 1; j <= NUMBER_OF_COLORED_PM; j++)
			{
				UMovieClipBase surlightMC = m_skillGaugesMC[i].FindByName("layer_jauge_surlight_part" + j);
				if (surlightMC != null)
				{
					surlightMC.Visible = false;
				}
			}

			m_skillGauges[i].SetAnimationTime(0);
			m_skillGauges[i].Stop();

			m_mcSkillTitles[i].SetState(STATE_TITLE_LOCKED);
		}

		for (int i = 0; i < SKILLS_NAMES.Length; i++)
		{
			UpdateSkillGauge(SKILLS_NAMES[i], false);
			m_mcSkillTitles[i].SetState(STATE_TITLE_NORMAL);
		}

		// The float cast forces float division. For example, an average of 500 with skillsMax 1000
		// sets the overall gauge's animation time to 0.5.
		float averageSkillRatio = m_playerInfo.GetAverageSkillPlayer() / (float)GDModel.instance.skillsMax;
		UMovieClip pmGaugeMC = guiMovieClip.FindByTag(GAUGE_PM) as UMovieClip;
		if (pmGaugeMC != null)
		{
			UMovieClip pmGauge = pmGaugeMC.FindByTag(GAUGE) as UMovieClip;
			if (pmGauge != null)
			{
				pmGauge.SetAnimationTime(averageSkillRatio);
			}
		}
	}

	/// <summary>
	/// Waits delay seconds, then sets the clip's time directly. UpdateSkillGauge passes the same
	/// value it just gave SetTimeTarget.
	/// </summary>
	private IEnumerator SetMCTimeIn(UMovieClip targetMC, float timeToSet, float delay)
	{
		yield return new WaitForSeconds(delay);
		targetMC.SetAnimationTime(timeToSet);
	}

	/// <summary>
	/// Counts linearly from startValue to endValue over duration. For 100 to 200 over 2 s, the text
	/// shows 125/max after 0.5 s. With duration 0 the loop never runs, and only the final
	/// endValue/max is written.
	/// </summary>
	private IEnumerator EvolveText(UMovieClipText targetText, int startValue, int endValue, int max, float duration)
	{
		float startTime = Time.time;
		float endTime = startTime + duration;

		while (endTime > Time.time)
		{
			float evolution = ((Time.time - startTime) / duration) * (endValue - startValue);
			targetText.SetText(Mathf.RoundToInt(startValue + evolution).ToString() + "/" + max);
			yield return (new WaitForEndOfFrame());
		}
		targetText.SetText(endValue.ToString() + "/" + max);
	}

	private IEnumerator HideMCIn(UMovieClip targetMC, float delay)
	{
		yield return new WaitForSeconds(delay);
		targetMC.Visible = false;
	}

	/// <summary>
	/// Redraws only the gauges whose skill value from GetSkillPlayer with true is above zero. The
	/// check casts the loop index itself to GDConst.SKILLS.
	/// </summary>
	private void UpdateSkillsGauges(bool bForce = false)
	{
		int length = SKILLS_NAMES.Length;
		for (int i = 0; i < length; i++)
		{
			GDConst.SKILLS skill;
			switch(i)
			{
				case 0: skill=GDConst.SKILLS.SPORT; break;
				case 1: skill=GDConst.SKILLS.BRICOLAGE; break;
				case 2: skill=GDConst.SKILLS.ART; break;
				case 3: skill=GDConst.SKILLS.NATURE; break;
				case 4: skill=GDConst.SKILLS.CLEANNESS; break;
				case 5: skill=GDConst.SKILLS.COOK; break;
				case 6: skill=GDConst.SKILLS.FASHION; break;
				case 7: skill=GDConst.SKILLS.INGENOUS; break;
				default: skill=GDConst.SKILLS.BRICOLAGE; break;
			}
			if (m_playerInfo.GetSkillPlayer((GDConst.SKILLS)i, true) > 0)
			{
				UpdateSkillGauge(SKILLS_NAMES[i], bForce);
			}
		}
	}

	/// <summary>
	/// gauge_name must be in SKILLS_NAMES; otherwise LastIndexOf returns -1 and the array accesses
	/// fail. The base bar shows getSkillTotal, and the bonus bar shows that total plus the item
	/// bonus. Each bar first jumps to its old position, then moves to its new one.
	/// </summary>
	private void UpdateSkillGauge(string gauge_name, bool bForce = false)
	{
		int index = System.Array.LastIndexOf(SKILLS_NAMES, gauge_name);

		Color32 colorGauge = COLOR_GAUGE_NORMAL;
		if (Main.Instance.Player.GetState(PMState.TYPE.HURT))
			colorGauge = COLOR_GAUGE_HURT;

		// Colours are applied to the UMovieClipElement on each bar's parent, not on the bar clip
		// itself.
		m_skillGauges[index].transform.parent.GetComponent<UMovieClipElement>().Color = colorGauge;
		m_bonusItemGauge[index].transform.parent.GetComponent<UMovieClipElement>().Color = COLOR_GAUGE_BONUS;

		GDModel model = GDModel.instance;

		// The stage rank and ratio within that stage come from GDModel for the old base, old base
		// plus items, new base, and new base plus items.
		int oldBase = m_playerInfo.GetOldSkillPlayer((GDConst.SKILLS)index);
		int oldBonusRank = model.getStageSkill((GDConst.SKILLS)index, oldBase);
		float oldBonusRatio = model.getStageSkillRatio((GDConst.SKILLS)index, oldBase);

		int oldItem = oldBase + m_playerInfo.GetOldSkillBonusItem((GDConst.SKILLS)index);
		int oldBonusItemRank = model.getStageSkill((GDConst.SKILLS)index, oldItem);
		float oldBonusItemRatio = model.getStageSkillRatio((GDConst.SKILLS)index, oldItem);

		int newBase = m_playerInfo.getSkillTotal((GDConst.SKILLS)index);
		int newBonusRank = model.getStageSkill((GDConst.SKILLS)index, newBase);
		float newBonusRatio = model.getStageSkillRatio((GDConst.SKILLS)index, newBase);

		int newItem = newBase + m_playerInfo.GetSkillBonusItem((GDConst.SKILLS)index);
		int newBonusItemRank = model.getStageSkill((GDConst.SKILLS)index, newItem);
		float newBonusItemRatio = model.getStageSkillRatio((GDConst.SKILLS)index, newItem);


		// These raw point counts only set the animation durations below. Each is clamped to
		// skillsMax.
		int oldSkillPointsCurrent = m_playerInfo.GetOldSkillPlayer((GDConst.SKILLS)index);
		int oldSkillPointsItems = m_playerInfo.GetOldSkillBonusItem((GDConst.SKILLS)index);
		int newSkillPointsCurrent = m_playerInfo.getSkillTotal((GDConst.SKILLS)index);
		int newSkillPointsItems = m_playerInfo.GetSkillBonusItem((GDConst.SKILLS)index);
		uint curLevel = GDModel.instance.skillsMax;

		float G2 = Mathf.Min(curLevel, oldSkillPointsCurrent);
		m_skillGauges[index].SetWrapMode(WrapMode.Once);
		// Clip time runs opposite to the fill: a normalized bar value of 0.3 becomes animation
		// time 0.7.
		m_skillGauges[index].SetAnimationTime(1.0f - PopupNewSkill.CalcBarNormalizedValue(oldBonusRank, oldBonusRatio, PopupNewSkill.BAR_SEGMENT_WIDTH_RATIOS));

		float G3 = Mathf.Min(curLevel, oldSkillPointsCurrent + oldSkillPointsItems);
		m_bonusItemGauge[index].SetWrapMode(WrapMode.Once);
		m_bonusItemGauge[index].SetAnimationTime(1.0f - PopupNewSkill.CalcBarNormalizedValue(oldBonusItemRank, oldBonusItemRatio, PopupNewSkill.BAR_SEGMENT_WIDTH_RATIOS));

		float G = Mathf.Min(curLevel, newSkillPointsCurrent);
		// Duration grows with the points gained, relative to skillsMax, times the clip length.
		// With skillsMax 1000, an old value of 200, a new value of 450 and a 2 s clip, the result
		// is 250 × 2 / 1000 = 0.5 s.
		float timeGauge = Mathf.Abs((G - G2) * m_skillGauges[index].animation.clip.length / curLevel);

		float testGauge1 = 1.0f - PopupNewSkill.CalcBarNormalizedValue(newBonusRank, newBonusRatio, PopupNewSkill.BAR_SEGMENT_WIDTH_RATIOS);
		// Unless forced, the bar is given its target, and after timeGauge seconds it is set
		// exactly to that time. A forced update jumps there at once.
		if (!bForce)
		{
			m_skillGauges[index].SetTimeTarget(testGauge1);
			StartCoroutine(SetMCTimeIn(m_skillGauges[index], testGauge1, timeGauge));
		}
		else
		{
			m_skillGauges[index].SetAnimationTime(testGauge1);
		}


		// The bonus bar's duration is also scaled by the base bar's clip length.
		float H = Mathf.Min(curLevel, newSkillPointsCurrent + newSkillPointsItems);
		float timeItems = Mathf.Abs((H - G3) * m_skillGauges[index].animation.clip.length / curLevel);

		float testItem = 1.0f - PopupNewSkill.CalcBarNormalizedValue(newBonusItemRank, newBonusItemRatio, PopupNewSkill.BAR_SEGMENT_WIDTH_RATIOS);
		if (!bForce)
		{
			m_bonusItemGauge[index].SetTimeTarget(testItem);
			StartCoroutine(SetMCTimeIn(m_bonusItemGauge[index], testItem, timeItems));
		}
		else
		{
			m_bonusItemGauge[index].SetAnimationTime(testItem);
		}
	}

	#endregion


	#region BTN
	private bool OnBtnClose(object obj)
	{
		ClosePopup();
		return true;
	}

	/// <summary>
	/// obj is the skill value stored by InitButtons. Buttons without one return false, and no popup
	/// opens.
	/// </summary>
	private bool OnBtnSkillInfo(object obj)
	{
		if (obj == null)
			return false;

		GDConst.SKILLS skill = (GDConst.SKILLS)(int)obj;

		// Opens the skill info popup with the skill and the flag true.
		PopupManager.instance.OpenPopup("popup_info_skill", new object[] {skill, true});

		return true;
	}
	#endregion

	#region VIEW_CHARÂCTER

	#region SHOW/HIDE
	/// <summary>
	/// The character plane is built here, not loaded with the asset, so its renderer is switched
	/// along with the popup.
	/// </summary>
	public override void Show()
	{
		if (m_characterPlane != null && m_characterPlane.renderer != null)
		{
			m_characterPlane.renderer.enabled = true;
		}
		base.Show();
	}

	public override void Hide()
	{
		if (m_characterPlane != null &&  m_characterPlane.renderer != null)
		{
			m_characterPlane.renderer.enabled = false;
		}

		base.Hide();
	}
	#endregion

	/// <summary>
	/// Does nothing if the player has no perfectMan. Otherwise it resets the character from the
	/// player, faces the model forward, enables its popup camera, and shows that camera's
	/// targetTexture on a new unlit transparent plane.
	/// </summary>
	private void InitCharacterView()
	{
		m_character = m_playerInfo.perfectMan;

		if (m_character == null)
			return;

		m_character.ResetCharacterFromPlayer(false);
		m_modelInterface = m_character.modelInterface;

		m_modelInterface.gameObject.transform.rotation = Quaternion.identity;

		m_editCamera = m_modelInterface.cameraPopup;
		m_editCamera.enabled = true;

		m_characterPlane = new GameObject("CharacterModel");
		m_characterPlane.transform.parent = gameObject.transform;

		m_characterPlane.transform.localPosition = CHARACTER_VIEW_PLANE_POSITION;
		// Layer 11 matches the layer InitPopup gives the rest of the popup.
		m_characterPlane.layer = 11;

		MeshFilter mf = m_characterPlane.AddComponent<MeshFilter>();
		mf.mesh = ObjectFactory.instance.createPlane(CHARACTER_VIEW_PLANE_SIZE);
		m_characterPlane.AddComponent<MeshRenderer>();
		// The plane shows the camera's render texture, so the model is drawn live in the popup.
		m_characterPlane.renderer.material.SetTexture("_MainTex", m_editCamera.targetTexture);
		m_characterPlane.renderer.material.shader = Shader.Find("Unlit/Transparent");
		m_characterPlane.renderer.enabled = true;
	}
	#endregion


	/// <summary>
	/// Writes perfectManName into every text under the name layer, including inactive ones, then
	/// builds the avatar from the player.
	/// </summary>
	private void InitPlayerSnapShot()
	{
		//PLAYER NAME
		UMovieClipLayer txtLayer = guiMovieClip.GetLayer(LAYER_TXT_PM_NAME);
		if (txtLayer != null)
		{
			UMovieClipText[] texts = txtLayer.GetComponentsInChildren<UMovieClipText>(true);
			if (texts != null)
			{
				foreach (UMovieClipText text in texts)
				{
					if (text != null)
					{
						text.SetText(m_playerInfo.perfectManName);
					}
				}
			}
		}

		//PMAVATAR
		AvatarDesc desc = new AvatarDesc(m_playerInfo, 35f, true);
		AvatarHelper.createAvatar(guiMovieClip, desc);
	}

	/// <summary>
	/// Ends at once without a player model. If the player has no character yet, one is created and
	/// flagged for destruction with the popup. It waits frame by frame until perfectMan.isLoaded,
	/// then waits for CreateModelInterface to finish before building the view.
	/// </summary>
	public IEnumerator InitCharacter()
	{
		if (m_playerInfo == null)
		{
			yield break;
		}

		if (m_playerInfo.perfectMan == null)
		{
			m_detroyPerfectMan = true;
			Character perfectMan = ObjectFactory.instance.CreateCharacterElement(m_playerInfo, new Vector2(7, 7), Main.Instance.parentGameScene) as Character;
		}
		
		while (m_playerInfo.perfectMan.isLoaded == false)
		{
			yield return null;
		}
		yield return StartCoroutine(m_playerInfo.perfectMan.CreateModelInterface());

		InitCharacterView();
	}

	/// <summary>
	/// Full friends run the callback at once with a one-element list. Other players get a
	/// WSRequestLinkFriend only if they have the app and come from Facebook; otherwise nothing is
	/// requested. The callback uses only the first list entry, so it needs a non-empty list.
	/// </summary>
	public void InitProfileData()
	{
		Main.CallBackFriend callBackDataPerfecMan = delegate(List<PlayerModel> _listFriend, object _param)
			{
				Main.CallBackSceneLoadingEnd cb = delegate(GridModel _grid) { 
					// Reruns InitGauges, which reallocates the arrays and replays every gauge from
					// its old values.
					InitGauges();
					if (m_character != null)
						m_character.ResetCharacterFromPlayer(false);
					InitPlayerSnapShot();
				};

				PlayerModel _player = _listFriend[0];
				WSRequestDataPlayer lm_requestData = new WSRequestDataPlayer(_player, "game/player/friend/" + _player.id, WSRequestDataPlayer.DataType.GET_FRIEND_INFO, cb, null);
			};

			if (!m_playerInfo.isFullFriend)
			{
				// we need the additionals informations ont the friends
				if (m_playerInfo.possessApp && m_playerInfo.plateformType == PlayerModel.PlateformFromType.FACEBOOK)
				{
					WSRequestLinkFriend wsRequest = new WSRequestLinkFriend(m_playerInfo, null, callBackDataPerfecMan, null);
					wsRequest.PostRequest();
				}

			}
			else
			{
				List<PlayerModel> _listP = new List<PlayerModel>();
				_listP.Add(m_playerInfo);
				callBackDataPerfecMan(_listP, null);
			}
	}
}
