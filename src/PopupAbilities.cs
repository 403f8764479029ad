/*
 * Shows the player character's skill gauges, an achievements list and a view of the character
 * model inside one popup. InitPopupAbilities stores the character and an optional CONFIG, then
 * requests the popup asset; InitPopup then wires the buttons, caches the gauge clips, sets up the
 * model camera and the achievement rows, and opens the skills state. Each gauge moves from the
 * player's stored old skill value to the current total, and ClosePopup synchronizes those old
 * values. Tab buttons switch states through ShowState, guarded by OnVerifState. Gauge moves and
 * the unlock animation run as coroutines on this component, so StopAllSkillAnims cancels all of
 * them at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MelviFen.Unity;

public class PopupAbilities : PopupBase
{
	#region CONSTANTS
	private const string POPUP_NAME = "AbilitiesPopup";

	private const string GAUGE = "gauge";
	private const string GAUGE_ITEM = "gauge_bonus";
	private const string GAUGE_SPARK = "sparkling";
	private const string LEVEL_GAUGE_TXT = "level";
	private const float PLANE_SIZE = 65.0f;
	private const string SKILLS_HOLDER = "pm";
	private const string RENT_HOLDER = "pm_avatar_rent";
	private const uint SKILL_MAX = 1000;
	private static readonly Vector3 MPM_VIEW_POS = new Vector3(7f, -17f, 0);
	private static readonly Vector3 MPM_RENT_POS = new Vector3(-3f, 7f, 0);

	//BUTTONS
	private const string BTN_OK = "btn_ok";
	private const string BTN_CLOSE = "btn_close";
	private const string BTN_SKILLS = "btn_skills";
	private const string BTN_ACHIEVEMENTS = "btn_achievements";
	private const string BTN_RENT_PM = "btn_rent_pm";
	private const string BTN_RENT_OTHER = "btn_rent_other";
	private const string BTN_RENT = "btn_rent";
	private const string BTN_EDIT_COMMENT = "btn_edit_comment";
	
	// SKILLS BUTTONS
	private const string BTN_INFO_PREFIX = "btn_info_";
	private const string BTN_INFO_SUFFIX_SPORT = "sport";
	private const string BTN_INFO_SUFFIX_REPAIR = "repair";
	private const string BTN_INFO_SUFFIX_ART = "art";
	private const string BTN_INFO_SUFFIX_NATURE = "nature";
	private const string BTN_INFO_SUFFIX_CLEAN = "clean";
	private const string BTN_INFO_SUFFIX_COOK = "cook";
	private const string BTN_INFO_SUFFIX_FASHION = "fashion";
	private const string BTN_INFO_SUFFIX_INGENIOUS = "ingenious";

	//LABELS
	private const string TAG_TITLE_INGENIOUS = "mc_zone_ingenious";
	private const string TAG_TITLE_REPAIR = "mc_zone_repair";
	private const string TAG_TITLE_SPORT = "mc_zone_sport";
	private const string TAG_TITLE_ART = "mc_zone_art";
	private const string TAG_TITLE_NATURE = "mc_zone_nature";
	private const string TAG_TITLE_CLEAN = "mc_zone_clean";
	private const string TAG_TITLE_COOK = "mc_zone_cook";
	private const string TAG_TITLE_FASHION = "mc_zone_fashion";
	
	private const string STATE_TITLE_NORMAL = "normal";
	private const string STATE_TITLE_LOCKED = "locked";

	//ACHIEVEMENTS
	private const string TAG_ACHIEVEMENT = "achievement";
	/// <summary>
	/// Number of achievement rows visible at once: the tagged template row plus clones made in
	/// InitAchievements.
	/// </summary>
	private const int NB_ACHIEVEMENT_SHOW = 3;
	/// <summary>
	/// Vertical step between achievement rows: row i sits at the template's y plus i times this
	/// value, so rows 0, 1 and 2 land at y, y-165 and y-330.
	/// </summary>
	private const float DECAL_ACHIEVEMENT = -165;
	private const string SCROLLBAR_ACHIEVEMENT = "scrollbar_achievement";

	//STATES
	private const string SKILLS = "skills";
	private const string RENT_PM = "rent_pm";
	private const string RENT_OTHER = "rent_other";
	private const string ACHIEVEMENTS = "achievements";

	private const string PM_TITLE = "pm_title";

	// TOOLTIP
	private const string TOOLTIP_PREFIX = "zone";
	private const string TOOLTIP_ICON_TXT_SUFFIX = "_icon";

	// Gauge
	private const string GAUGE_ICON_TAG = "zone_icon";

	// Layers
	private const string COLORED_PM_TAG_PREFIX = "mc_persoevo_etat";
	/// <summary>
	/// InitGauges hides the highlight layers named layer_jauge_surlight_part1 to part4 under each
	/// gauge.
	/// </summary>
	private const int NUMBER_OF_COLORED_PM = 4;

	private const string HIGHLIGHT_LAYER_PREFIX = "mc_jauge_part";
	private const string GAUGE_PM = "mc_jauge_evo1";

	/// <summary>
	/// These three arrays are parallel, and the code casts position i to GDConst.SKILLS, so
	/// position i must stay the same skill in every array and in the enum.
	/// </summary>
	private static readonly string[] SKILLS_NAMES = { BTN_INFO_SUFFIX_SPORT, BTN_INFO_SUFFIX_REPAIR, BTN_INFO_SUFFIX_ART, BTN_INFO_SUFFIX_NATURE, BTN_INFO_SUFFIX_CLEAN, BTN_INFO_SUFFIX_COOK, BTN_INFO_SUFFIX_FASHION, BTN_INFO_SUFFIX_INGENIOUS };
	private static readonly string[] TAG_SKILL_TITLES = { TAG_TITLE_SPORT, TAG_TITLE_REPAIR, TAG_TITLE_ART, TAG_TITLE_NATURE, TAG_TITLE_CLEAN, TAG_TITLE_COOK, TAG_TITLE_FASHION, TAG_TITLE_INGENIOUS };

	private static readonly string[] LAYER_ANIM_TAG = { "mc_gauge_sport_anim", "mc_gauge_repair_anim", "mc_gauge_art_anim", "mc_gauge_nature_anim", "mc_gauge_clean_anim", "mc_gauge_cook_anim", "mc_gauge_fashion_anim" , "mc_gauge_ingenious_anim" };
	
	private static readonly UnityEngine.Color32 RED_COLOR = new UnityEngine.Color32(255, 35, 15, 255);
	private static readonly UnityEngine.Color32 GREEN_COLOR = new UnityEngine.Color32(0, 255, 0, 255);
	private static readonly UnityEngine.Color32 PURPLE_COLOR = new UnityEngine.Color32(205, 125, 255, 255);
	private static readonly UnityEngine.Color32 ORANGE_COLOR = new UnityEngine.Color32(255, 255, 74, 255);
	
	/// <summary>
	/// UpdateSkillGauge tints the main bar with the normal or hurt color and the item bar with the
	/// bonus color.
	/// </summary>
	public static readonly UnityEngine.Color32 COLOR_GAUGE_NORMAL = ORANGE_COLOR;
	public static readonly UnityEngine.Color32 COLOR_GAUGE_BONUS = GREEN_COLOR;
	public static readonly UnityEngine.Color32 COLOR_GAUGE_HURT = RED_COLOR;

	#endregion
	
	#region MEMBER VARIABLES
	private Character _character;
	private Character3D _modelInterface;
	/// <summary>
	/// Null until the first ShowState, so the initial ShowState(SKILLS) always applies its state.
	/// </summary>
	private string _currentState;
	private Camera _editCamera;
	
	private MelviFen.Unity.UMovieClipBase _skillsPMHolder;
	private MelviFen.Unity.UMovieClipBase _rentPMHolder;

	/// <summary>
	/// Each of these arrays has one entry per SKILLS_NAMES position and is filled in InitGauges.
	/// </summary>
	private UMovieClip[] _skillGaugesMC;
	private UMovieClip[] _skillSparksGauges;
	private UMovieClip[] _skillGauges;
	private UMovieClip[] _bonusItemGauge;
	private UMovieClip[] _mcSkillTitles;

	private ScrollBar _scrollBarAchievement;
	/// <summary>
	/// Index of the achievement shown in the top row. OnScrollAchievements sets it.
	/// </summary>
	private int _currentIndexAchievements = 0;

	private List<AchivementsView> _listAchievements=new List<AchivementsView>();

	/// <summary>
	/// Optional. When its skillAnim names a skill whose old value is 0 and whose total is now
	/// non-zero, InitGauges plays that skill's unlock animation instead of the plain gauge update.
	/// </summary>
	private CONFIG _config;
	private bool _firstTimeShown = true;
	#endregion

	#region PUBLIC METHODS
	public PopupAbilities():base(GUIManager.GUI_ELEM_TYPE.POPUP_ABILITY)
	{
	}
	/// <summary>
	/// Sets _character and _config before requesting the asset, because InitPopup and its helpers
	/// read both.
	/// </summary>
	public void InitPopupAbilities(WWW bundle, Transform parent, CONFIG config = null)
	{
		_typePopup = "popup_abilities";
		gameObject.name = POPUP_NAME;       
		// Moving to parent
		gameObject.transform.parent = parent;
        gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;
		
		_character = Main.Instance.myPerfectMan;
		_config = config;
		LoadPopupAsset("popup_game/", "INTERFACE_POPUP_GAME_mc_ability_popup", PopupBase.LoadMode.EmbeddedThenRemote);
				
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		// Counterpart of InitMpmView, which enables the model's popup camera.
		_modelInterface.ReinitPopupCamera();
	}

	/// <summary>
	/// When forcing is enabled, Keypad8 adds 20 points to the BRICOLAGE skill and Keypad9 adds 20
	/// bonus points to it.
	/// </summary>
	public void Update(){
		if (Main.Instance.IsGDForceEnable) {
			if (Input.GetKeyDown (KeyCode.Keypad8)) {
				Main.Instance.Player.AddSkill (GDConst.SKILLS.BRICOLAGE, 20);
			}
			if (Input.GetKeyDown (KeyCode.Keypad9)) {
				Main.Instance.Player.AddSkillBonus (GDConst.SKILLS.BRICOLAGE, 20);
			}
		}
	}
	
	#endregion
	
	#region PUBLIC METHODS
	/// <summary>
	/// The order matters: InitGauges reads _config, and InitMpmView sets _modelInterface, which
	/// ShowState(RENT_PM) uses. ShowState runs last, after every part of the state exists.
	/// </summary>
	protected override void InitPopup()
	{
		// Puts the whole popup hierarchy on a single layer before any child is set up.
		Utils.SetLayerRecursively(gameObject, 11); 
		InitButtons();
		// Gauges
		InitGauges(true);
		// pm
		InitMpmView();
		InitSkillAnims();
		// achievements
		InitAchievements();
		
		ShowState(SKILLS);
	}
	/// <summary>
	/// Points every GUIButton under the view at the root clip. Tab buttons get their state name as
	/// Param and ShowState as the callback, with OnVerifState as the check; the two rent tabs start
	/// hidden.
	/// </summary>
	private void InitButtons()
	{
		if (guiMovieClip == null)
			return;
		
		GUIButton[] gb = graphicView.GetComponentsInChildren<GUIButton>();
		if (gb == null)
			return;
		
		foreach(GUIButton g in gb)
		{
			g.rootMovieClip = guiMovieClip;
	
			string btnName = g.buttonName;
			switch(btnName)
			{
			case BTN_OK:
			case BTN_CLOSE:
				g.SetCallBack(guiType, OnBtnClose);
				break;
			case BTN_ACHIEVEMENTS:	
				g.Param(ACHIEVEMENTS);
				g.LockState = "on";
				g.SetCallBack(guiType, ShowState, OnVerifState);
				break;
			case BTN_EDIT_COMMENT:						
				break;
			case BTN_RENT:			
				break;			
			case BTN_RENT_OTHER:
				g.Param(RENT_OTHER);
				g.LockState = "on";
				g.SetCallBack(guiType, ShowState, OnVerifState);
				g.Visible = false;
				break;
			case BTN_RENT_PM:
				g.Param(RENT_PM);
				g.LockState = "on";
				g.SetCallBack(guiType, ShowState, OnVerifState);
				g.Visible = false;
				break;
				
			case BTN_SKILLS:
				g.Param(SKILLS);
				g.LockState = "on";
				g.SetCallBack(guiType, ShowState, OnVerifState);
				break;
				
			default:
				break;
			}

			// This check runs apart from the switch above. The text after the prefix picks the
			// skill: "btn_info_repair" gives "repair", which maps to BRICOLAGE.
			if (btnName.StartsWith(BTN_INFO_PREFIX))
			{
				g.SetCallBack(guiType, OnBtnSkillInfo);
				GDConst.SKILLS skill = (GDConst.SKILLS)(-1);
				string skillName = btnName.Substring(BTN_INFO_PREFIX.Length);
				switch (skillName)
				{
				case BTN_INFO_SUFFIX_SPORT:
					skill = GDConst.SKILLS.SPORT;
					break;
				case BTN_INFO_SUFFIX_REPAIR:
					skill = GDConst.SKILLS.BRICOLAGE;
					break;
				case BTN_INFO_SUFFIX_ART:
					skill = GDConst.SKILLS.ART;
					break;
				case BTN_INFO_SUFFIX_NATURE:
					skill = GDConst.SKILLS.NATURE;
					break;
				case BTN_INFO_SUFFIX_CLEAN:
					skill = GDConst.SKILLS.CLEANNESS;
					break;
				case BTN_INFO_SUFFIX_COOK:
					skill = GDConst.SKILLS.COOK;
					break;
				case BTN_INFO_SUFFIX_FASHION:
					skill = GDConst.SKILLS.FASHION;
					break;
				case BTN_INFO_SUFFIX_INGENIOUS:
					skill = GDConst.SKILLS.INGENOUS;
					break;
				}

				// The -1 sentinel is left for an unknown suffix, and in that case no Param is set
				// on the button.
				if (skill >= 0)
					g.Param(skill);
			}
		}
	}
	
	public override void ClosePopup()
	{
		// The stored old skill values are the starting points for the gauge moves, so they are
		// synchronized before the base closes the popup.
		_character.PlayerInfo.SynchronizeOldSkills();
		base.ClosePopup();
	}
	
	#endregion
	
	#region PRIVATE METHODS
	/// <summary>
	/// Resets the model's rotation and enables its popup camera, then looks up the two holder clips
	/// by tag.
	/// </summary>
	private void InitMpmView()
	{
		_modelInterface = _character.modelInterface;
		_modelInterface.transform.rotation = Quaternion.identity;
		_editCamera = _modelInterface.cameraPopup;
		_editCamera.enabled = true;
		
		_skillsPMHolder = guiMovieClip.FindByTag(SKILLS_HOLDER) as MelviFen.Unity.UMovieClipBase;
		_rentPMHolder = guiMovieClip.FindByTag(RENT_HOLDER) as MelviFen.Unity.UMovieClipBase;
	}

	/// <summary>
	/// Clones the tagged template row until there are NB_ACHIEVEMENT_SHOW rows. Each row goes under
	/// the template's parent, is stacked downward by DECAL_ACHIEVEMENT and gets an AchivementsView;
	/// then the rows are filled.
	/// </summary>
	private void InitAchievements()
	{
		const int NB_PREFAB_NEEDED = NB_ACHIEVEMENT_SHOW;
		UMovieClip[] arrayRef = new UMovieClip[NB_PREFAB_NEEDED];
		arrayRef[0] = guiMovieClip.FindByTag(TAG_ACHIEVEMENT) as UMovieClip;

		for(int i = 1 ; i<NB_PREFAB_NEEDED; i++)
		{
			arrayRef[i] = UnityEngine.Object.Instantiate(arrayRef[0]) as UMovieClip;
		}

		for(int i =0; i< NB_PREFAB_NEEDED; i++)
		{
			UMovieClip achievement = arrayRef[i];
			// For i = 0 this reparents the template to its own parent and changes nothing.
			achievement.transform.parent = arrayRef[0].transform.parent;

			//position
			Vector3 position = arrayRef[0].transform.localPosition;
			position.y += i*DECAL_ACHIEVEMENT;
			achievement.transform.localPosition = position;


			AchivementsView achievements=achievement.gameObject.AddComponent<AchivementsView>();
			this._listAchievements.Add(achievements);

		}

		UpdateAchievementsShow();	
	}

	/// <summary>
	/// The first pass caches each skill's clips, hides the highlight layers, rewinds the main bar
	/// and locks the title. The second pass either starts the configured unlock animation or
	/// updates the gauge, and then the overall character gauge is set.
	/// </summary>
	private void InitGauges(bool first = false)
	{
		_skillSparksGauges = new UMovieClip[SKILLS_NAMES.Length];
		_skillGauges = new UMovieClip[SKILLS_NAMES.Length];
		_skillGaugesMC = new UMovieClip[SKILLS_NAMES.Length];
		_bonusItemGauge = new UMovieClip[SKILLS_NAMES.Length];
		_mcSkillTitles = new UMovieClip[SKILLS_NAMES.Length];
		// we get gage reference
		for (int i = 0; i< SKILLS_NAMES.Length; i++)
		{
			string skillName = SKILLS_NAMES[i];
			
			_skillGaugesMC[i]=guiMovieClip.FindByTag("gauge_"+skillName) as UMovieClip;
			_skillGauges[i] = _skillGaugesMC[i].FindByTag(GAUGE) as UMovieClip;
			_bonusItemGauge[i] = _skillGaugesMC[i].FindByTag(GAUGE_ITEM) as UMovieClip;
			_skillSparksGauges[i] = _skillGaugesMC[i].FindByTag(GAUGE_SPARK) as UMovieClip;
			_mcSkillTitles [i] = guiMovieClip.FindByTag (TAG_SKILL_TITLES [i]) as UMovieClip;			
			
			for(int j = 1; j <= NUMBER_OF_COLORED_PM; j++)
			{
				MelviFen.Unity.UMovieClipBase tmp = _skillGaugesMC[i].FindByName("layer_jauge_surlight_part" + j);
				if (tmp != null)
					tmp.Visible = false;
			}
			// Rewinds and stops the bar, so a skill with a total of 0 stays at the start.
			_skillGauges[i].SetAnimationTime(0.0f);
			_skillGauges[i].Stop();
			// Set locked icons
			_mcSkillTitles[i].SetState (STATE_TITLE_LOCKED);
		}
		
		for (int i =0; i< SKILLS_NAMES.Length; i++)
		{
			int oldSkillValue = _character.PlayerInfo.GetOldSkillPlayer((GDConst.SKILLS)i);
			int skillValue = _character.PlayerInfo.getSkillTotal((GDConst.SKILLS)i);

			//Anim skill
			if(_config != null && i == (int)_config.skillAnim && oldSkillValue == 0 && skillValue != 0)
			{
				//Find text label
				UMovieClipBase skillLevelLabel = _skillGaugesMC[i].FindByTag(LEVEL_GAUGE_TXT);
				UMovieClipText[] targetsTexts = null;
				if(skillLevelLabel != null)
					targetsTexts = skillLevelLabel.GetComponentsInChildren<UMovieClipText>();

				//Anim skill
				StartCoroutine(PlaySkillPointsAnim(i, _character.PlayerInfo.GetSkillPlayer((GDConst.SKILLS)i, true), i, 0.0f, targetsTexts));
			}
			else // NO EVO SKILL
			{
				UMovieClip skillAnim = (UMovieClip)guiMovieClip.FindByTag(LAYER_ANIM_TAG[i]);
				
				if (skillAnim!=null)
					skillAnim.Visible = false;

				// Only skills with a total above 0 get a gauge update and a normal title; the rest
				// stay locked at time 0.
				if(_character.PlayerInfo.getSkillTotal((GDConst.SKILLS)i) > 0)
				{
					UpdateSkillGauge(SKILLS_NAMES[i], false);
					_mcSkillTitles [i].SetState (STATE_TITLE_NORMAL);
				}
			}
		}

		// The average divided by skillsMax becomes the gauge's animation time. For example, an
		// average of 250 with a max of 1000 gives 0.25.
		float averageSkillPlayer = _character.PlayerInfo.GetAverageSkillPlayer() / (float)GDModel.instance.skillsMax;
		MelviFen.Unity.UMovieClip go = guiMovieClip.FindByTag(GAUGE_PM) as MelviFen.Unity.UMovieClip;
		if (go != null)
		{
			MelviFen.Unity.UMovieClip mcPM = go.FindByTag(GAUGE) as MelviFen.Unity.UMovieClip;
			if (mcPM != null) {
				mcPM.SetAnimationTime(averageSkillPlayer);
			}
		}
	}

	/// <summary>
	/// Snaps a clip to its final time once the delay has passed; UpdateSkillGauge passes its
	/// computed move duration as the delay.
	/// </summary>
	IEnumerator SetMCTimeIn(UMovieClip targetMC, float timeToSet, float delay)
	{
		yield return new WaitForSeconds(delay);
		targetMC.SetAnimationTime(timeToSet);
	}

	/// <summary>
	/// Counts the label linearly from startValue to endValue over the duration, shown as
	/// "value/max".
	/// </summary>
	IEnumerator EvolveText(UMovieClipText targetText,int startValue, int endValue, int max, float duration)
	{
		float startTime = Time.time;
		float endTime = startTime + duration;

		while(endTime > Time.time)
		{
			// Example: 0 to 40 over 2 seconds reads 0.5 / 2 * 40 = 10 after half a second, so the
			// label shows "10/max".
			float evolution = (Time.time - startTime)/duration*(endValue - startValue);
			targetText.SetText(Mathf.RoundToInt(startValue+evolution).ToString()+"/" + max);
			yield return new WaitForEndOfFrame();
		}
		// The loop can end before a frame lands exactly on endTime, so the exact end value is
		// written last.
		targetText.SetText(endValue.ToString()+"/" +max);
	}

	IEnumerator HideMCIn(UMovieClip targetMC, float delay)
	{
		yield return new WaitForSeconds(delay);
		targetMC.Visible = false;
	}


	/// <summary>
	/// Row k shows the achievement at _currentIndexAchievements + k and is hidden when that index
	/// is past the list. With 5 achievements and index 3, rows 0 and 1 show items 3 and 4, and row
	/// 2 is hidden.
	/// </summary>
	private void UpdateAchievementsShow()
	{	
		int index=_currentIndexAchievements;

		foreach(AchivementsView achivementsView in _listAchievements)
		{
			if(_character.PlayerInfo.listAchievement.Count>index)
			{
				achivementsView.Visible=true;	

				achivementsView.SetParam(this,_character.PlayerInfo.listAchievement[index],_character);
			}
			else
			{
				achivementsView.Visible=false;	
			}
			
			index++;
		}
	}
	
	private bool OnScrollAchievements(object param)
	{
		_currentIndexAchievements = (int)param;
		
		UpdateAchievementsShow();
		return true;
	}
	
	/// <summary>
	/// Allows a tab switch only when the requested state differs from the clip's current state.
	/// </summary>
	private bool OnVerifState(object obj)
	{
		return guiMovieClip.CurrentStateName != (string)obj;
	}
	
	/// <summary>
	/// Switching to RENT_PM or ACHIEVEMENTS calls StopAllSkillAnims, which also cancels pending
	/// gauge snaps and the unlock animation. Asking for the current state changes nothing.
	/// </summary>
	private bool ShowState(object obj)
	{
		string state = (string)obj;
		
		if (_currentState != state) {
			DestroyOldState();

			guiMovieClip.SetState(state);
			_currentState = state;
			switch (state) {
			case RENT_PM:
				// PM perfect view
				_modelInterface.SetPopupPortrait();
				StopAllSkillAnims();
				break;
			case SKILLS:
				break;
			case ACHIEVEMENTS:
				StopAllSkillAnims();
				break;
			default:
				break;
			}
		}
		_firstTimeShown = false;
		return false;
	}
	
	private void DestroyOldState()
	{
	}
	


	/// <summary>
	/// Skills with a total of 0 are skipped, so their bars stay at their initial time.
	/// </summary>
	private void UpdateSkillsGauges(bool bForce = false)
	{
		int max = SKILLS_NAMES.Length;
		for (int i = 0; i < max; i++)
		{
			if(_character.PlayerInfo.getSkillTotal((GDConst.SKILLS)i)>0)
			{
				UpdateSkillGauge(SKILLS_NAMES[i], bForce);
			}
		}
	}
	/// <summary>
	/// Updates the skill's gauge. Main skill and item bonus.
	/// </summary>
	/// <param name="gauge_name">Skills name</param>
	/// <param name="bForce">only one modification</param>
	private void UpdateSkillGauge(string gauge_name, bool bForce = false)
	{
		// gauge_name must be one of SKILLS_NAMES; its position becomes both the array index and
		// the skill enum value.
		int index = Array.LastIndexOf(SKILLS_NAMES, gauge_name);

		// MAJ Couleurs
		UnityEngine.Color32 colorGauge = COLOR_GAUGE_NORMAL;
		if (Main.Instance.Player.GetState(PMState.TYPE.HURT))
			colorGauge = COLOR_GAUGE_HURT;

		// The colors go on the parent element of each bar clip, not on the clip itself.
		_skillGauges[index].transform.parent.GetComponent<MelviFen.Unity.UMovieClipElement>().Color = colorGauge;
		
		_bonusItemGauge[index].transform.parent.GetComponent<MelviFen.Unity.UMovieClipElement>().Color = COLOR_GAUGE_BONUS;
	
		GDModel gd = GDModel.instance;
		// The stage and ratio are computed for four values: old, old plus item bonus, current, and
		// current plus item bonus. Each pair is turned into a segmented bar position.
		int skillValueOld = _character.PlayerInfo.GetOldSkillPlayer((GDConst.SKILLS)index);
		int stageOld = gd.getStageSkill((GDConst.SKILLS)index, skillValueOld);
		float ratioOld = gd.getStageSkillRatio((GDConst.SKILLS)index, skillValueOld);
		
		int skillValueOldWithBonusItem = skillValueOld + _character.getOldSkillBonusItem((GDConst.SKILLS)index);
		int stageOldWithBonusItem = gd.getStageSkill((GDConst.SKILLS)index, skillValueOldWithBonusItem);
		float ratioOldWithBonusItem = gd.getStageSkillRatio((GDConst.SKILLS)index, skillValueOldWithBonusItem);
		
		int skillValue = _character.PlayerInfo.getSkillTotal((GDConst.SKILLS)index);
		int stageNew = gd.getStageSkill((GDConst.SKILLS)index, skillValue);
		float ratioNew = gd.getStageSkillRatio((GDConst.SKILLS)index, skillValue);
		
		int skillValueWithBonusItem = skillValue + _character.getSkillBonusItem((GDConst.SKILLS)index);
		int stageNewWithBonusItem = gd.getStageSkill((GDConst.SKILLS)index, skillValueWithBonusItem);
		float ratioNewWithBonusItem = gd.getStageSkillRatio((GDConst.SKILLS)index, skillValueWithBonusItem);
		
		int skillValueOldPlayer = _character.PlayerInfo.GetOldSkillPlayer((GDConst.SKILLS)index);
		int skillItemValueOldPlayer = _character.getOldSkillBonusItem((GDConst.SKILLS)index);
		
		int skillValuePlayer = _character.PlayerInfo.getSkillTotal((GDConst.SKILLS)index);
		int skillItemValuePlayer = _character.getSkillBonusItem((GDConst.SKILLS)index);
		
		// Gauge value
		uint max = GDModel.instance.skillsMax;
		// OLD SKILL
		float skillValueOldPlayerBar = Mathf.Min(max, skillValueOldPlayer);
		_skillGauges[index].SetWrapMode(WrapMode.Once);
		// Animation time is 1 minus the normalized bar position, so a position of 0.3 gives time
		// 0.7.
		_skillGauges[index].SetAnimationTime(1f-PopupNewSkill.CalcBarNormalizedValue(stageOld, ratioOld, PopupNewSkill.BAR_SEGMENT_WIDTH_RATIOS));
		// OLD SKILL + BONUS
		float skillValueOldPlayerItemBar = Mathf.Min(max, (float)skillValueOldPlayer + skillItemValueOldPlayer);
		_bonusItemGauge[index].SetWrapMode(WrapMode.Once);
		_bonusItemGauge[index].SetAnimationTime(1f-PopupNewSkill.CalcBarNormalizedValue(stageOldWithBonusItem, ratioOldWithBonusItem, PopupNewSkill.BAR_SEGMENT_WIDTH_RATIOS));

		
		// NEW SKILL
		float skillValuePlayerBar = Mathf.Min(max, skillValuePlayer);
		// The move duration is proportional to the capped change. Example: old 100, new 300, max
		// 1000 and a 2 s clip give 200 * 2 / 1000 = 0.4 s.
		var skillGaugeLength = Mathf.Abs((skillValuePlayerBar - skillValueOldPlayerBar) * _skillGauges[index].animation.clip.length / max);
		var curSkillGaugeAnimTime = 1-PopupNewSkill.CalcBarNormalizedValue(stageNew, ratioNew, PopupNewSkill.BAR_SEGMENT_WIDTH_RATIOS);
		// Without force, the bar heads toward its target and is snapped to it once the duration
		// has passed. With force, it jumps to the target at once.
		if (!bForce)
		{
			_skillGauges[index].SetTimeTarget(curSkillGaugeAnimTime);
			StartCoroutine(SetMCTimeIn(_skillGauges[index], curSkillGaugeAnimTime, skillGaugeLength));
		}
		else
		{
			_skillGauges[index].SetAnimationTime(curSkillGaugeAnimTime);
		}
		
		// NEW SKILL + BONUSITEM
		float skillValuePlayerItemBar = Mathf.Min(max, (float)skillValuePlayer + skillItemValuePlayer);
		// The item bar's duration uses the same formula on the values that include the item bonus.
		skillGaugeLength = Mathf.Abs((skillValuePlayerItemBar - skillValueOldPlayerItemBar) * _skillGauges[index].animation.clip.length / max);
		curSkillGaugeAnimTime = 1-PopupNewSkill.CalcBarNormalizedValue(stageNewWithBonusItem, ratioNewWithBonusItem, PopupNewSkill.BAR_SEGMENT_WIDTH_RATIOS);
		if (!bForce)
		{
			_bonusItemGauge[index].SetTimeTarget(curSkillGaugeAnimTime);
			StartCoroutine(SetMCTimeIn(_bonusItemGauge[index], curSkillGaugeAnimTime, skillGaugeLength));
		}
		else
		{
			_bonusItemGauge[index].SetAnimationTime(curSkillGaugeAnimTime);
		}
	}
	
	private bool OnBtnClose(object obj)
	{
		ClosePopup();
		return true;
	}
	
  /// <summary>
  /// Returns false when the button carries no skill Param. Otherwise it opens the skill info popup
  /// with the skill and true as arguments.
  /// </summary>
  private bool OnBtnSkillInfo(object obj)
  {
    if (obj == null)
      return false;

    GDConst.SKILLS skillInfo = (GDConst.SKILLS)((int)obj);
    PopupManager.instance.OpenPopup("popup_info_skill", new object[2] { skillInfo, true });

    return true;
  }

	private void InitSkillAnims()
	{
	}

	/// <summary>
	/// If the layer clip is found, it plays once and the coroutine waits for its length; otherwise
	/// the wait is 0. Then all gauges are updated and the skill's title is unlocked.
	/// </summary>
	IEnumerator PlaySkillPointsAnim(int indexSkill, int numberOfTimes, int gaugeIndex, float startValue, params UMovieClipText[] txts)
	{
		//set anim linked to gauge
		UMovieClip anim = guiMovieClip.FindByTag(LAYER_ANIM_TAG[indexSkill]) as UMovieClip;
		float animTime = 0;
		if (anim != null)
		{
			animTime = Utils.GetUpperAnimationTime(anim.gameObject, 0f);
			anim.Visible = true;
			anim.SetWrapMode(WrapMode.Once);
			anim.Play();
		}

		float currentAnimTime = animTime;

		//wait the end of the anim
		yield return new WaitForSeconds(currentAnimTime);

		//Set gauge
		UpdateSkillsGauges(false);
		// Set state title on
		_mcSkillTitles [indexSkill].SetState (STATE_TITLE_NORMAL);
		
		//Hide Anim mc
		anim.Visible = false;
	}
	
	/// <summary>
	/// StopAllCoroutines ends every coroutine on this component, including gauge snaps and the
	/// unlock animation; then each layer animation is rewound to 0 and stopped.
	/// </summary>
	private void StopAllSkillAnims()
	{
		StopAllCoroutines();
		for (int i= 0; i<LAYER_ANIM_TAG.Length; i++)
		{
			UMovieClip mc = (UMovieClip)guiMovieClip.FindByTag(LAYER_ANIM_TAG[i]);
			if (mc)
			{
				mc.SetAnimationTime(0.0f);
				mc.Stop();
			}
		}
	}
	#endregion

	#region Inner classes
	/// <summary>
	/// Options passed in by whoever opens the popup.
	/// </summary>
	public class CONFIG
	{
		// Skill One Time evolve check
		public GDConst.SKILLS skillAnim;

		public CONFIG()
		{
			// -1 matches no skill index, so by default no unlock animation plays.
			skillAnim = (GDConst.SKILLS)(-1);
		}
		
		public CONFIG(GDConst.SKILLS _skill)
		{
			skillAnim = _skill;
		}
	}
	#endregion
}
