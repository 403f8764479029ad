/*
 * Shows a paged list of eligible friends on a row of buddy buttons, lets the player toggle picks
 * under an optional cap, and passes the picks to a callback on accept. InitPopupAskFriendHelp
 * stores the inputs and starts the asset load; once loaded, InitPopup filters the friends, wires
 * the buttons, draws the first page and the counter. Each buddy click toggles the friend in
 * m_listSelected, then redraws the page and counter. Character snapshots are built once per
 * friend, kept in m_snapShotList and reused across pages.
 */
using UnityEngine;
using System.Collections.Generic;
using MelviFen.Unity;

public class PopupAskFriendHelp : PopupBase {
	private const string BTN_NEXT = "btn_next1";
	private const string BTN_PREVIOUS = "btn_previous1";
	private const string BTN_CLOSE = "btn_close";
	private const string BTN_ACCEPT = "btn_accept";
	private const string BTN_BUDDY_PARENT = "mc_btn_buddies";
	private const string MC_TXT_LEVEL = "txt_nbr_xp_buddy";
	private const string MC_TXT_NAME = "mc_txt_name";
	private const string HOLDER_AVATAR = "buddy_avatar";
	private const string TXT_COUNT_GLOBAL = "txt_count_askfriends_global";
	private const string TXT_CURRENTSELECTED = "nbr_friends_1";
	private const string TXT_MAX_SELECTED = "nbr_friends_2";
	private readonly Vector3 SCALE_SNAPSHOT = new Vector3(1.7f,1.7f,1);
	/// <summary>
	/// Both the whole popup hierarchy in InitButtons and each new snapshot GameObject are put on
	/// this layer.
	/// </summary>
	private const int LAYER_PROFILE_SNAPSHOT = 11;
	// data
	private	PlayerModel m_playerInfo;
	
	private GUIButton[]	m_btnBuddy;
	/// <summary>
	/// Index in m_possibleFriendToSelect of the friend on the first button; navigation moves it by
	/// one friend, not one page.
	/// </summary>
	private int	m_indexShow;

	/// <summary>
	/// Ids of friends that cannot be picked; these show as "locked" in ShowFriendList.
	/// </summary>
	private List<uint> m_listLocked;
	/// <summary>
	/// Friends picked in this session; only this list reaches the callback on accept.
	/// </summary>
	private List<PlayerModel> m_listSelected;
	private List<PlayerModel> m_possibleFriendToSelect;
	/// <summary>
	/// Ids picked before this popup opened; they count toward the cap and show as "on", but are not
	/// passed on accept.
	/// </summary>
	private List<uint> m_alreadySelected;
	private List<CharacterSnapShot> m_snapShotList;
	
	private Main.CallBackFriend m_callBackHelper;
	private object m_paramCallBack;
	
	/// <summary>
	/// Zero means no cap: the counter is hidden and OnFriendLocked skips the cap test.
	/// </summary>
	private int m_maxSelected;

	//--------------------------------------------------------------------------

	public PopupAskFriendHelp() : base( GUIManager.GUI_ELEM_TYPE.NONE ) {
	}
	
	/// <summary>
	/// Must run before the asset load finishes, since InitPopup reads m_playerInfo; the optional id
	/// lists are copied into new lists, so null simply means empty.
	/// </summary>
	public void InitPopupAskFriendHelp(Transform popupParent, PlayerModel playerInfo, object paramCallBack, Main.CallBackFriend callBackHelper, int nbMax = 0 , List<uint> alreadySelected = null, List<uint> alreadyLocked = null)
	{
		// set reference
		this.transform.parent = popupParent;
		this.transform.localPosition = Vector3.zero;

		m_playerInfo = playerInfo;
		_typePopup = "popup_ask_friend_help";
		
		m_listLocked = new List<uint>();
		if (alreadyLocked != null)
			m_listLocked.AddRange(alreadyLocked);
			
		m_listSelected = new List<PlayerModel>();
		m_alreadySelected = new List<uint>();
		if (alreadySelected != null)
			m_alreadySelected.AddRange(alreadySelected);
		
		m_paramCallBack = paramCallBack;
		m_callBackHelper = callBackHelper;
		m_maxSelected = nbMax;

		LoadPopupAsset( "popup_game/", "INTERFACE_POPUP_GAME_elements_askfriends_popup_mc_askfriends_popup", PopupBase.LoadMode.EmbeddedThenRemote );
	}

	// Called by load parent when all assets have been sucessfully loaded
	protected override void InitPopup()
	{
		// Keeps friends with a nonzero id who are full friends or are Facebook contacts that have
		// the app.
		m_possibleFriendToSelect = m_playerInfo.listFriend.FindAll((PlayerModel playerTest)=>{
		                                       	                     return playerTest.id!=0
		                                       				               &&(playerTest.isFullFriend
		                                       				               || (playerTest.possessApp && playerTest.plateformType == PlayerModel.PlateformFromType.FACEBOOK));
		                                       								});

		// After the list: setting the page buttons' params runs OnLockNavigate, which reads it.
		InitButtons();

		ShowFriendList();
		UpdateCount();
	}
	
	// internal method
	protected void InitButtons()
	{
		Utils.SetLayerRecursively( gameObject, LAYER_PROFILE_SNAPSHOT);
		UMovieClipBase tmpMcParent = guiMovieClip.FindByTag(BTN_BUDDY_PARENT);
		m_btnBuddy = tmpMcParent.GetComponentsInChildren<GUIButton>();
		// Buttons are ordered by x position through SortArrayBtn, so button index i in
		// ShowFriendList is a fixed slot on screen.
		System.Array.Sort(m_btnBuddy, SortArrayBtn);
		foreach(GUIButton btn in m_btnBuddy)
		{
			// Each buddy button carries the PlayerModel set by ShowFriendList as its param, which
			// both callbacks cast back.
			btn.SetCallBack( guiType, OnFriendClick, OnFriendLocked, null, null, null ,null);
		}
		
		m_snapShotList = new List<CharacterSnapShot>();

		GUIButton btnPrevious = guiMovieClip.FindByTag(BTN_PREVIOUS).GetComponent<GUIButton>();
		GUIButton btnNext = guiMovieClip.FindByTag(BTN_NEXT).GetComponent<GUIButton>();
		GUIButton btnClose = guiMovieClip.FindByTag(BTN_CLOSE).GetComponent<GUIButton>();
		GUIButton btnAccept = guiMovieClip.FindByTag(BTN_ACCEPT).GetComponent<GUIButton>();
		btnPrevious.SetCallBack( guiType, OnNavigate, OnLockNavigate, null, null, null, null );
		btnNext.SetCallBack( guiType, OnNavigate, OnLockNavigate, null, null, null, null );
		btnClose.SetCallBack( guiType, OnClose, null, null, null, null, null );
		btnAccept.SetCallBack( guiType, OnAccept, null, null, null, null, null );

		// This step is added to m_indexShow by OnNavigate and tested by OnLockNavigate.
		btnPrevious.Param(-1);
		btnNext.Param(1);
	}

	// internal methods
	private void ShowFriendList()
	{
		PlayerModel playerFriendToShow;
		CharacterSnapShot snapshot;
		
		int i = 0;
		int indexPlayer = m_indexShow;
		
		List<CharacterSnapShot> usedSnapshot = new List<CharacterSnapShot>();
		
		// Stops when buttons or friends run out; i then holds the count of filled buttons, used to
		// hide the rest.
		for(; i < m_btnBuddy.Length && indexPlayer < m_possibleFriendToSelect.Count; ++i, ++ indexPlayer)
		{
			playerFriendToShow = m_possibleFriendToSelect[indexPlayer];
			m_btnBuddy[i].Visible = true;
			
			PlayerModel currentPlayer = (PlayerModel)m_btnBuddy[i].GetParam();
			// Reuses the snapshot built for this same PlayerModel instance on an earlier page.
			snapshot = m_snapShotList.Find((CharacterSnapShot obj)=>{ return obj.PlayerInfo == playerFriendToShow; });
			if(snapshot == null)
			{
				snapshot = new GameObject(playerFriendToShow.perfectManName){layer = LAYER_PROFILE_SNAPSHOT}.AddComponent<CharacterSnapShot>();
				// snapshot properties
				m_snapShotList.Add(snapshot);
				snapshot.SetParameters(playerFriendToShow, 128, 128, 30, true, true);
				snapshot.transform.localScale = SCALE_SNAPSHOT;
			}

			usedSnapshot.Add(snapshot);
			snapshot.transform.parent = m_btnBuddy[i].transform;
			
			UMovieClipBase[] mcs = m_btnBuddy[i].GetMovieClip().FindAllByTag(HOLDER_AVATAR);
			foreach(UMovieClipBase toHide in mcs)
			{
				// The avatar holders are hidden and the snapshot is moved to the first holder's
				// position further down.
				toHide.Visible = false;
			}
			
			string targetName = playerFriendToShow.facebookName != string.Empty ? playerFriendToShow.facebookName : playerFriendToShow.perfectManName;
			UMovieClipBase[] mcNames = m_btnBuddy[i].GetMovieClip().FindAllByTag(MC_TXT_NAME);
			foreach(UMovieClipBase mcName in mcNames)
			{
				UMovieClipText[] allText = ((Component)mcName).GetComponentsInChildren<UMovieClipText>(true);
				foreach(UMovieClipText unitTxtName in allText)
				{
					unitTxtName.autofit = true;
					unitTxtName.SetText(targetName);
				}
			}
							
			string targetNameLevel = playerFriendToShow.level.ToString();
			UMovieClipBase[] mcLevels = m_btnBuddy[i].GetMovieClip().FindAllByTag(MC_TXT_LEVEL);
			foreach(UMovieClipBase mcLevel in mcLevels)
			{
				UMovieClipText[] allText = ((Component)mcLevel).GetComponentsInChildren<UMovieClipText>(true);
				foreach(UMovieClipText unitTxtName in allText)
				{
					unitTxtName.SetText(targetNameLevel);
				}
			}

			if(mcs.Length>0 && mcs[0] != null)
			{
				snapshot.transform.position = mcs[0].transform.position;
			}
			
			// A locked id wins over being selected.
			if(m_listLocked.Contains(playerFriendToShow.id))
			{
				m_btnBuddy[i].LockState = "locked";
			}
			else if(m_listSelected.Contains(playerFriendToShow) || m_alreadySelected.Contains(playerFriendToShow.id))
			{
				m_btnBuddy[i].LockState = "on";
				m_btnBuddy[i].RollOutName = "on";
				m_btnBuddy[i].RollOverName = "on";
				m_btnBuddy[i].OffName = "on";
			}
			else
			{
				m_btnBuddy[i].LockState = "locked";
				m_btnBuddy[i].RollOverName = "rollover";
				m_btnBuddy[i].RollOutName = "off";
				m_btnBuddy[i].OffName = "off";
			}
			
			// Stored so OnFriendClick and OnFriendLocked know which friend this button is.
			m_btnBuddy[i].Param(playerFriendToShow);
			m_btnBuddy[i].Off();
		}

		//clear old snapshots
		foreach(CharacterSnapShot csnap in m_snapShotList)
		{
			// Snapshots not on this page are deactivated, not destroyed, so paging back shows them
			// again.
			if( usedSnapshot.Contains(csnap) )
			{
				csnap.gameObject.SetActive(true);
			}
			else
			{
				csnap.gameObject.SetActive(false);
			}
		}
		
		// Hides buttons left empty on the last page.
		for(int j = i; j < m_btnBuddy.Length ; ++j)
		{
			m_btnBuddy[j].Visible = false;
		}
	}
	
	private void UpdateCount()
	{
		if(m_maxSelected==0)
		{
			guiMovieClip.FindByTag(TXT_COUNT_GLOBAL).Visible = false;
		}
		else
		{
			UMovieClip mcSelect = guiMovieClip.FindByTag(TXT_COUNT_GLOBAL) as UMovieClip;
			mcSelect.Visible = true;
			UMovieClipText txt = mcSelect.GetComponentInChildren<UMovieClipText>();
		
			// Example: 2 picked now, 1 earlier, cap 5, room_bonusDurationFriend 10 gives "(3/5)
			// -20 min"; the minutes count only this session's picks.
			string targetNumber = "(" + ( m_listSelected.Count + m_alreadySelected.Count)+ "/" + m_maxSelected + ")";
			if(m_listSelected.Count > 0)
				targetNumber += " -" + m_listSelected.Count * GDModel.instance.room_bonusDurationFriend + " min";

			txt.SetText(targetNumber);
		}
	}

	// internal methods
	private bool OnFriendClick(object param)
	{
		PlayerModel playerSelected = (PlayerModel)param;

		// A second click on the same friend removes it again.
		if(!m_listSelected.Contains(playerSelected))
		{
			m_listSelected.Add(playerSelected);
		}
		else
		{
			m_listSelected.Remove(playerSelected);
		}
		
		ShowFriendList();
		UpdateCount();
		return true;
	}

	private bool OnFriendLocked(object param)
	{
		// True for a null param; otherwise true when the friend is neither locked nor picked
		// earlier, and, once the cap is reached, only for friends in this session's picks.
		bool isLocked = true;
		if( param != null)
		{
			PlayerModel playerSelected = (PlayerModel)param;
			if( m_maxSelected!=0 && m_listSelected.Count+ m_alreadySelected.Count >= m_maxSelected)
			{
				isLocked = m_listSelected.Contains(playerSelected);
			}
			else
			{
				isLocked = ( !m_listLocked.Contains(playerSelected.id) && !m_alreadySelected.Contains(playerSelected.id) );
			}
		}
		
		return isLocked;
	}
	
	private bool OnClose(object param)
	{
		ClosePopup();
		return true;
	}

	private bool OnAccept(object param)
	{
		if(m_callBackHelper!=null)
		{
			// Earlier picks in m_alreadySelected are not included.
			m_callBackHelper(m_listSelected,m_paramCallBack);
		}
		
		ClosePopup();
		return true;
	}
	
	// callback button navigate
	private bool OnNavigate(object param)
	{
		// Param is -1 or 1 from InitButtons.
		int dir = (int)param;
		
		m_indexShow += dir;
		
		ShowFriendList();
		
		// Reports whether one more step in the same direction stays in range.
		return OnLockNavigate(param);
	}

	// callback button navigate
	private bool OnLockNavigate(object param)
	{
		int testDir = (int)param + m_indexShow;
		// Valid start indexes run from 0 to friends minus buttons; with 10 friends and 4 buttons
		// that is 0 to 6. With fewer friends than buttons the bound is negative, so both
		// directions return false.
		return testDir>=0 && testDir <= m_possibleFriendToSelect.Count - m_btnBuddy.Length;
	}


	// will sort array form position left -> right
	private int SortArrayBtn(GUIButton btn1, GUIButton btn2)
	{
		// Floors the x difference, so buttons less than one unit apart may compare as equal.
		return Mathf.FloorToInt(btn2.transform.position.x-btn1.transform.position.x);
	}

}
