/*
 * Fills an achievement panel from a mission: SetParam stores the mission, the character and the
 * parent popup, destroys previews from any earlier call, then runs InitBtnAchievements and
 * CheckObjectif in that order. InitBtnAchievements wires the buy and ask buttons on up to four
 * objective rows, adds item previews for objectives with an item model parameter, shows either the
 * reward title or a reward item preview, and sets the panel state. CheckObjectif marks each row
 * complete or normal from progress, and switches the icon, lock and check layers from the mission
 * status. m_previewList is shared: row previews come first, their indices stored in button params,
 * and the reward preview is appended last. The click handlers read that list to open the shop or
 * the ask-friend popup, or advance the mission.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelviFen.Unity;

/// <summary>
/// Achivement item. managment.
/// </summary>
public class AchivementsView : MonoBehaviour
{
	/// <summary>
	/// Row tag prefix, followed by a zero-padded one-based index, so row 0 is tagged
	/// "achievement_item_01".
	/// </summary>
	const string ACHIEVEMENTS_ITEM = "achievement_item_";
	private const string HOLDER_ITEM = "achievement_item";
	private const string BTN_BUY = "bnt_buy";
	private const string BTN_ASK = "bnt_ask";
	private const string TXT_ACHIEVEMENT_TITLE = "mc_txt_achievement_title";
	private const string ACHIEVEMENTS_GAIN = "achievement_gain";
	private const string LAYER_CHECK = "layer_check";
	private const string LAYER_LOCK = "layer_locked";
    private const string LAYER_ICON = "layer_icon";

	private const string STATE_REPAIR = "repair";
	private const string STATE_SPORT = "sport";
	private const string STATE_PAINT = "art_paint";
	private const string STATE_MUSIC = "art_music";
	private const string STATE_POETRY = "art_poetry";
	private const string STATE_NATURE = "nature";
	private const string STATE_PETS = "pets";
	private const string STATE_CLEAN = "clean";
	private const string STATE_COOK = "cook";
	private const string STATE_FASHION = "fashion";
	private const string STATE_INGENOUS = "ingenous";

	private static readonly string[] STATE_TAB = new string[] { string.Empty, STATE_SPORT, STATE_REPAIR, STATE_PAINT, STATE_NATURE, STATE_CLEAN, STATE_COOK, STATE_FASHION, STATE_INGENOUS };

	/// <summary>
	/// Nb Max visible items by achievements.
	/// </summary>
	private const int NB_ACHIEVEMENTS_ITEM_MAX = 4;

	/// <summary>
	/// State indices passed to SetState, both on the whole panel and on each objective row.
	/// </summary>
	private const int NORMAL_STATE = 0;
	private const int COMPLETE_STATE = 1;

	/// <summary>
	/// Mission whose objectives and rewards are shown, set by SetParam.
	/// </summary>
	private MissionPlayerInfo m_achievement;
	/// <summary>
	/// Row clips found by the last InitBtnAchievements, indexed by objective index.
	/// </summary>
	MelviFen.Unity.UMovieClip[] listElemAchievements = new MelviFen.Unity.UMovieClip[NB_ACHIEVEMENTS_ITEM_MAX];
    private MelviFen.Unity.UMovieClip m_movieClip;

	/// <summary>
	/// Previews created by this view, row previews first and the reward preview last; destroyed on
	/// the next SetParam and in OnDestroy.
	/// </summary>
	private List<ObjectPreview> m_previewList = new List<ObjectPreview>(NB_ACHIEVEMENTS_ITEM_MAX);
	private Character m_perfectMan;
	/// <summary>
	/// Button added to the reward container only when a reward item preview is made; its collider
	/// is destroyed in OnDestroy.
	/// </summary>
	private GUIButton m_btnPreview;
	private PopupBase m_popupParent;


	/// <summary>
	/// Looks up the UMovieClip on this GameObject on first use and caches it.
	/// </summary>
	private MelviFen.Unity.UMovieClip achievementClip
	{
		get
		{
			if (m_movieClip == null)
			{
				m_movieClip = GetComponent<MelviFen.Unity.UMovieClip>();
			}
			return m_movieClip;
		}

	}

	void Awake()
	{
	}

	public void SetParam(PopupBase popupParent, MissionPlayerInfo achievement, Character perfectMan)
	{
		m_achievement = achievement;
		m_perfectMan = perfectMan;
		m_popupParent = popupParent;

		// Clearing old previews first makes list indices restart at zero, matching the button
		// params set again below.
		foreach (ObjectPreview preview in m_previewList)
		{
			Destroy(preview.gameObject);
		}
		m_previewList.Clear();

		InitBtnAchievements();

		CheckObjectif();

	}

	private void InitBtnAchievements()
	{
		MelviFen.Unity.UMovieClip achievement;
		GUIButton btnBuy;
		GUIButton btnAsk;
		GameObject holder;

		for (int i = 0; i < NB_ACHIEVEMENTS_ITEM_MAX; i++)
		{
			// For i = 3 this looks up "achievement_item_04".
			achievement = achievementClip.FindByTag(ACHIEVEMENTS_ITEM + ((i < 10) ? "0" : "") + (i + 1)) as MelviFen.Unity.UMovieClip;

			btnBuy = achievement.FindByTag(BTN_BUY).GetComponent<GUIButton>();
			btnAsk = achievement.FindByTag(BTN_ASK).GetComponent<GUIButton>();
			btnBuy.SetCallBack(GUIManager.GUI_ELEM_TYPE.POPUP_ABILITY, OnBuy, null, null, null, null, null);
			btnAsk.SetCallBack(GUIManager.GUI_ELEM_TYPE.POPUP_ABILITY, OnAsk, null, null, null, null, null);

			// The buy and ask buttons carry the index of the row's preview in m_previewList, or -1
			// when the row has no preview. OnBuy and OnAsk use it to index m_previewList.
			btnBuy.Param(-1); //index
			btnAsk.Param(-1); //index

			// Rows past the objective count are hidden; with 2 objectives, rows 3 and 4 are
			// hidden.
			if (m_achievement != null && m_achievement.GetNbObjectif() > i)
			{
				(achievement as MelviFen.Unity.UMovieClipBase).Visible = true;

				holder = (achievement.FindByTag(HOLDER_ITEM)).gameObject;
				holder.transform.parent.localScale = Vector3.one;

				ObjectifModel objectif = m_achievement.GetObjectif(i);

				// Only objectives with an item model parameter get a preview; other visible rows
				// keep their buttons at -1.
				if (objectif.paramType.Contains(MissionsConstants.Type_Param.ID_ITEM_MODEL))
				{
                    // The item id is read from paramValue at the same position as ID_ITEM_MODEL in
                    // paramType.
                    ObjectPreview preview = ObjectFactory.instance.createObjectPreview(
							ItemModel.GetItemModel(objectif.paramValue[objectif.paramType.IndexOf(MissionsConstants.Type_Param.ID_ITEM_MODEL)]),
							holder,
							40.0f);
					if (preview != null)
					{
						// Count before Add equals the position the preview is about to take in
						// m_previewList.
						btnBuy.Param(m_previewList.Count); //index
						btnAsk.Param(m_previewList.Count); //index
						m_previewList.Add(preview);
						preview.transform.localScale = Vector3.one;
						holder.transform.localScale = Vector3.one;
					}
					else
					{
						(achievement as MelviFen.Unity.UMovieClipBase).Visible = false;
					}
				}
					

			}
			else
			{
				(achievement as MelviFen.Unity.UMovieClipBase).Visible = false;
			}

			listElemAchievements[i] = achievement;
		}

		UMovieClipText text = achievementClip.FindByTag(TXT_ACHIEVEMENT_TITLE).GetComponentInChildren<UMovieClipText>();

		MelviFen.Unity.UMovieClip giftList = achievementClip.FindByTag(ACHIEVEMENTS_GAIN) as MelviFen.Unity.UMovieClip;


		ObjectPreview preview2 = null;

		// Only the first title or item consequence is used; the loop stops at whichever comes
		// first.
		List<ConsequenceModel> list = m_achievement.GetSuccessList();

		foreach (ConsequenceModel consequence in list)
		{
			if (consequence.consequenceType == ConsequenceModel.CONSEQUENCE_TYPE.GAIN_TITLE)
			{
				if (text != null)
				{
					text.SetText(consequence.ParamList[0]);
				}

				break;
			}

			// An item reward hides the title text and shows the item in the gain container
			// instead.
			if (consequence.consequenceType == ConsequenceModel.CONSEQUENCE_TYPE.GAIN_ITEM)
			{
				if (text != null)
				{
					text.Visible = false;
				}

				// Stays 0 when the consequence is not a GainObjectConsequenceModel.
				uint itemId = 0;

				GainObjectConsequenceModel gainObject = consequence as GainObjectConsequenceModel;
				if (gainObject != null)
				{
					itemId = gainObject.GetGainItemId();
				}

				preview2 = ObjectFactory.instance.createObjectPreview(ItemModel.GetItemModel(itemId), giftList.gameObject, 40.0f);
				if (preview2 != null)
				{
					preview2.transform.localScale = Vector3.one;
					// Appended after all row previews, so no row button param points at it.
					m_previewList.Add(preview2);
					m_btnPreview = giftList.gameObject.AddComponent<GUIButton>();
					m_btnPreview.SetCallBack(GUIManager.GUI_ELEM_TYPE.POPUP_ABILITY, OnGainItemClick, null, null, null, null, null);

				}
				break;
			}
		}

		// Both SUCCESS and FINISH show the panel as complete; any other status shows it as normal.
		if (m_achievement.Status == MissionsConstants.MissionStatus.SUCCESS || m_achievement.Status == MissionsConstants.MissionStatus.FINISH)
		{
			achievementClip.SetState(COMPLETE_STATE);
		}
		else
		{
			achievementClip.SetState(NORMAL_STATE);
		}

	}


	private void CheckObjectif()
	{
		if (m_achievement != null && m_achievement.GetNbObjectif() > 0)
		{
			MelviFen.Unity.UMovieClip achievement;

			for (int i = 0; i < m_achievement.GetNbObjectif(); i++)
			{
				achievement = achievementClip.FindByTag(ACHIEVEMENTS_ITEM + ((i < 10) ? "0" : "") + (i + 1)) as MelviFen.Unity.UMovieClip;
				// A row is complete once current progress reaches the required count; 5 required
				// with 5 done gives COMPLETE_STATE.
				if (m_achievement.GetObjectif(i).nb_iterations <= m_achievement.GetObjectifCurrentValue(i))
				{
					achievement.SetState(COMPLETE_STATE);
				}
				else
				{
					achievement.SetState(NORMAL_STATE);
				}
			}
		}

		// FINISH shows only the check layer, SUCCESS only the icon layer, any other status only
		// the lock layer.
		if (m_achievement.Status == MissionsConstants.MissionStatus.FINISH)
		{
            (achievementClip.GetLayer(LAYER_ICON) as MelviFen.Unity.UMovieClipBase).Visible = false;
			(achievementClip.GetLayer(LAYER_LOCK) as MelviFen.Unity.UMovieClipBase).Visible = false;
			(achievementClip.GetLayer(LAYER_CHECK) as MelviFen.Unity.UMovieClipBase).Visible = true;
		}
		else if (m_achievement.Status == MissionsConstants.MissionStatus.SUCCESS)
		{
            (achievementClip.GetLayer(LAYER_ICON) as MelviFen.Unity.UMovieClipBase).Visible = true;
            (achievementClip.GetLayer(LAYER_LOCK) as MelviFen.Unity.UMovieClipBase).Visible = false;
            (achievementClip.GetLayer(LAYER_CHECK) as MelviFen.Unity.UMovieClipBase).Visible = false;
		}
		else
		{
            (achievementClip.GetLayer(LAYER_ICON) as MelviFen.Unity.UMovieClipBase).Visible = false;
            (achievementClip.GetLayer(LAYER_LOCK) as MelviFen.Unity.UMovieClipBase).Visible = true;
            (achievementClip.GetLayer(LAYER_CHECK) as MelviFen.Unity.UMovieClipBase).Visible = false;
		}
	}

	private bool OnBuy(object param)
	{
		// A negative param marks a row without a preview, so the click does nothing.
		if ((int)param < 0)
		{
			return true;
		}
		// The popup closes before the shop opens for the row's item.
		m_popupParent.ClosePopup();

		ItemModel item = m_previewList[(int)param].elemModel.itemModel;

		if (Main.Instance != null)
		{
			Main.Instance.GoToShopItem(item);
		}

		return true;
	}

	private bool OnAsk(object param)
	{
		if ((int)param < 0)
		{
			return true;
		}
		ItemModel item = m_previewList[(int)param].elemModel.itemModel;

		if (item != null)
		{
			// Passes the character's player info, the item id and a callback that sends the friend
			// request.
			PopupManager.instance.OpenPopup("popup_ask_friend_help", new object[] { m_perfectMan.PlayerInfo, item.id, new Main.CallBackFriend(Main.Instance.SendRequestFriend) });
		}
		return true;
	}

	private bool OnGainItemClick(object param)
	{
		// Only a SUCCESS mission advances and closes the popup; clicks in other statuses are
		// ignored.
		if (m_achievement.Status == MissionsConstants.MissionStatus.SUCCESS)
		{
			MissionsManager.Instance.NextState(m_achievement);

			m_popupParent.ClosePopup();
		}

		return true;
	}

	private void OnDestroy()
	{
		if (m_previewList != null)
		{
			// Null entries are skipped, since a preview may already have been destroyed.
			foreach (ObjectPreview preview in m_previewList)
			{
				if (preview != null)
				{
					Destroy(preview.gameObject);
				}
			}
		}

		if (m_btnPreview != null)
		{
			// Removes the collider of the reward button added in InitBtnAchievements.
			m_btnPreview.DestroyCollider();
			m_btnPreview = null;
		}

	}

	/// <summary>
	/// Shows or hides the whole panel clip.
	/// </summary>
	public bool Visible
	{
		get { return (achievementClip as MelviFen.Unity.UMovieClipBase).Visible; }
		set { (achievementClip as MelviFen.Unity.UMovieClipBase).Visible = value; }
	}
}
