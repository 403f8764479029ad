using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mission popup, built for the state of the mission when it opens: the intro (accept, or refuse
/// when the mission offers the choice), the running mission (its objectives, each of which can be
/// bought), or the end (success or failure, acknowledged with OK). Accepting, refusing and
/// acknowledging move the mission on through MissionsManager.NextState. Only one popup per mission
/// is open at a time (CanAddOtherPopup).
/// </summary>
public class PopupMission : PopupBase
{
	private const string MC_TXT_TITLE = "mc_txt_title";
	private const string MC_TXT_TEXT = "mc_txt_text";
	private const string TAG_PNJ_HOLDER = "mc_pnj";
	private const string TAG_PICTURE_HOLDER = "mc_picture";
	private const string PNJ_PATH = "pnj/android/";

	private const string BTN_ACCEPT = "btn_accept";
	private const string BTN_REFUSE = "btn_refuse";
	private const string BTN_OK = "btn_ok";
	private const string BTN_CLOSE = "btn_close";

	/// <summary>
	/// Objective n (from 1) uses the layer, texts and buy button suffixed with n.
	/// </summary>
	private const string LAYER_OBJECTIVE = "layer_objective_";
	private const string MC_TXT_OBJECTIVE = "mc_txt_objective_";
	private const string MC_TXT_OBJECTIVE_COUNT = "mc_txt_objective_count_";
	private const string BTN_BUY_OBJECTIVE = "btn_buy_objective_";

	private static List<ulong> s_openedMissions = new List<ulong>();

	private MissionPlayerInfo m_mission;
	private MissionsConstants.MissionStatus m_status;
	private MissionModel.PopupMissionConfig m_config;
	private bool m_isRegistered = false;

	public PopupMission() : base(GUIManager.GUI_ELEM_TYPE.POPUP_MISSION)
	{
	}

	/// <summary>
	/// False while a popup of this mission is open.
	/// </summary>
	public static bool CanAddOtherPopup(ulong missionId)
	{
		return !s_openedMissions.Contains(missionId);
	}

	public void InitPopupMission(Transform parent, MissionPlayerInfo mission)
	{
		_typePopup = PopupConstants.POPUP_MISSION;
		transform.parent = parent;
		transform.localPosition = PopupConstants.POPUP_POSITION;
		gameObject.name = _typePopup;

		m_mission = mission;
		m_status = mission.Status;
		s_openedMissions.Add(mission.id);
		m_isRegistered = true;

		string folder = "popup_event/";
		string asset;
		bool isTutorial = mission.Type == MissionsConstants.MissionType.TUTORIAL;
		switch (m_status)
		{
		case MissionsConstants.MissionStatus.INTRO:
			m_config = (mission.IntroPopup != null) ? mission.IntroPopup : mission.BasePopup;
			// The intro is not queued again while this popup shows it.
			mission.popupIntroOpened = true;
			if (isTutorial)
			{
				folder = "popup_start/";
				asset = IsPicture() ? PopupConstants.POPUP_TUTO_MISSION_STEP1_IMG_ASSET : PopupConstants.POPUP_TUTO_MISSION_STEP1_NOIMG_ASSET;
			}
			else if (mission.IntroType == MissionsConstants.IntroType.SEXY_GIRL)
			{
				asset = PopupConstants.POPUP_MISSION_SEXYGIRL_ASSET;
			}
			else if (mission.IntroType == MissionsConstants.IntroType.PNJ_DOORS)
			{
				asset = PopupConstants.POPUP_MISSION_PNJ_ASSET;
			}
			else
			{
				asset = IsPicture() ? PopupConstants.POPUP_MISSION_STEP0_IMG_ASSET : PopupConstants.POPUP_MISSION_STEP0_NOIMG_ASSET;
			}
			break;
		case MissionsConstants.MissionStatus.SUCCESS:
			m_config = (mission.EndPopupSuccess != null) ? mission.EndPopupSuccess : mission.BasePopup;
			asset = IsPicture() ? PopupConstants.POPUP_MISSION_END_IMG_ASSET : PopupConstants.POPUP_MISSION_END_NOIMG_ASSET;
			break;
		case MissionsConstants.MissionStatus.FAIL:
			m_config = (mission.EndPopupFailure != null) ? mission.EndPopupFailure : mission.BasePopup;
			asset = IsPicture() ? PopupConstants.POPUP_MISSION_END_IMG_ASSET : PopupConstants.POPUP_MISSION_END_NOIMG_ASSET;
			break;
		default:
			m_config = mission.BasePopup;
			if (isTutorial)
			{
				folder = "popup_start/";
				asset = PopupConstants.POPUP_TUTO_MISSION_STEP2_ASSET;
			}
			else
			{
				asset = IsPicture() ? PopupConstants.POPUP_MISSION_STEP1_IMG_ASSET : PopupConstants.POPUP_MISSION_STEP1_NOIMG_ASSET;
			}
			break;
		}

		LoadPopupAsset(folder, asset, LoadMode.EmbeddedThenRemote);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (m_isRegistered)
		{
			s_openedMissions.Remove(m_mission.id);
			m_isRegistered = false;
		}
	}

	protected override void InitPopup()
	{
		Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);

		if (m_config != null)
		{
			Utils.SetClipText(guiMovieClip, MC_TXT_TITLE, GetConfigText(m_config.title, m_config.titleKey), Utils.TextFlag.AutoDetectTextID);
			Utils.SetClipText(guiMovieClip, MC_TXT_TEXT, GetConfigText(m_config.text, m_config.textKey), Utils.TextFlag.AutoDetectTextID | Utils.TextFlag.VerticalCenter);
			LoadAndAttachImageToTagHolder(TAG_PNJ_HOLDER, PNJ_PATH, m_config.portrait);
			if (IsPicture())
			{
				// A picture path with a folder ("pnj/android/name") is taken as it is.
				string path = PNJ_PATH;
				string picture = m_config.picturePath;
				int slash = picture.LastIndexOf('/');
				if (slash >= 0)
				{
					path = picture.Substring(0, slash + 1);
					picture = picture.Substring(slash + 1);
				}
				LoadAndAttachImageToTagHolder(TAG_PICTURE_HOLDER, path, picture);
			}
		}

		if (m_status == MissionsConstants.MissionStatus.IN_MOTION)
		{
			InitObjectives();
		}
		InitButtons();
	}

	private void InitObjectives()
	{
		int count = m_mission.GetNbObjectif();
		for (int i = 0; i < count; i++)
		{
			ObjectifModel objective = m_mission.GetObjectif(i);
			if (objective == null)
			{
				continue;
			}
			string suffix = (i + 1).ToString();
			Utils.SetClipLayerVisible(guiMovieClip, LAYER_OBJECTIVE + suffix, true);
			Utils.SetClipText(guiMovieClip, MC_TXT_OBJECTIVE + suffix, GetConfigText(objective.texte, objective.textKey), Utils.TextFlag.AutoDetectTextID);
			Utils.SetClipText(guiMovieClip, MC_TXT_OBJECTIVE_COUNT + suffix, m_mission.GetObjectifCurrentValue(i) + "/" + objective.nb_iterations);
		}
		// The layers of the objectives the mission does not have are hidden.
		for (int i = count; guiMovieClip.GetLayer(LAYER_OBJECTIVE + (i + 1)) != null; i++)
		{
			Utils.SetClipLayerVisible(guiMovieClip, LAYER_OBJECTIVE + (i + 1), false);
		}
	}

	private void InitButtons()
	{
		bool isIntro = m_status == MissionsConstants.MissionStatus.INTRO;
		bool canRefuse = isIntro && m_config != null && m_config.choice != 0;
		bool hideClose = m_config != null && m_config.hidebtn != 0;

		GUIButton[] buttons = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
		foreach (GUIButton button in buttons)
		{
			string buttonName = button.buttonName;
			if (buttonName == null)
			{
				continue;
			}
			switch (buttonName)
			{
			case BTN_ACCEPT:
				if (isIntro)
					button.SetCallBack(guiType, OnBtnAccept);
				else
					button.Visible = false;
				break;
			case BTN_REFUSE:
				if (canRefuse)
					button.SetCallBack(guiType, OnBtnRefuse);
				else
					button.Visible = false;
				break;
			case BTN_OK:
				button.SetCallBack(guiType, OnBtnOk);
				break;
			case BTN_CLOSE:
				if (hideClose)
					button.Visible = false;
				else
					button.SetCallBack(guiType, OnBtnClose);
				break;
			default:
				if (buttonName.StartsWith(BTN_BUY_OBJECTIVE))
				{
					InitBuyObjectiveButton(button, buttonName.Substring(BTN_BUY_OBJECTIVE.Length));
				}
				break;
			}
		}
	}

	private void InitBuyObjectiveButton(GUIButton button, string suffix)
	{
		int index;
		if (m_status != MissionsConstants.MissionStatus.IN_MOTION || !int.TryParse(suffix, out index) || index < 1 || index > m_mission.GetNbObjectif())
		{
			button.Visible = false;
			return;
		}
		ObjectifModel objective = m_mission.GetObjectif(index - 1);
		// Only objectives with a price and not yet reached can be bought.
		if (objective == null || objective.price <= 0 || m_mission.IsObjectiveCompleted(index - 1))
		{
			button.Visible = false;
			return;
		}
		button.SetCallBack(guiType, OnBtnBuyObjective);
		button.Param(index - 1);
	}

	private bool IsPicture()
	{
		return m_config != null && m_config.isPicture && !string.IsNullOrEmpty(m_config.picturePath);
	}

	private static string GetConfigText(string text, string textKey)
	{
		// The text of the current language was read from the data; the key is the fallback.
		return !string.IsNullOrEmpty(text) ? text : (textKey != null ? textKey : string.Empty);
	}

	private bool OnBtnAccept(object param)
	{
		ClosePopup();
		MissionsManager.Instance.NextState(m_mission);
		return true;
	}

	private bool OnBtnRefuse(object param)
	{
		ClosePopup();
		m_mission.RefuseMission();
		MissionsManager.Instance.NextState(m_mission);
		return true;
	}

	private bool OnBtnOk(object param)
	{
		switch (m_status)
		{
		case MissionsConstants.MissionStatus.INTRO:
			return OnBtnAccept(param);
		case MissionsConstants.MissionStatus.SUCCESS:
		case MissionsConstants.MissionStatus.FAIL:
			// The end is acknowledged: the mission goes on to its end state.
			ClosePopup();
			MissionsManager.Instance.NextState(m_mission);
			return true;
		default:
			ClosePopup();
			return true;
		}
	}

	private bool OnBtnClose(object param)
	{
		if (m_status == MissionsConstants.MissionStatus.SUCCESS || m_status == MissionsConstants.MissionStatus.FAIL)
		{
			return OnBtnOk(param);
		}
		// A closed intro stays an intro; the mission vignette opens it again.
		ClosePopup();
		return true;
	}

	private bool OnBtnBuyObjective(object param)
	{
		int index = (int)param;
		ClosePopup();
		m_mission.BuyObjectif(index);
		return true;
	}
}
