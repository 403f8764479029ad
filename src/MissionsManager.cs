/*
 * Tracks one player's missions and achievements and moves each mission through holding lists until
 * it reaches the player's current-mission list. A mission added before SetPlayer waits in
 * m_missionToAddList. A delayed one waits in m_listToAdd until its launch time. One whose
 * requirements fail waits in m_missionRequirementsToCheckList and is rechecked every frame.
 * SetPlayer must run first, since most methods return early or dereference m_player without it.
 * Each Update launches due missions, checks timers, achievements and requirements, and, when the
 * m_updateMissions flag is set, advances mission states through popups, animations or NextState;
 * GUI and interaction refreshes are deferred through m_refreshConfigs.
 */
using System;
using System.Collections.Generic;

using UnityEngine;




public class MissionsManager : MonoBehaviour 
{
	/// <summary>
	/// Null until SetPlayer and again after Resynch; several lookups read m_missionToAddList
	/// instead of the player's list while it is null.
	/// </summary>
	private PlayerModel				m_player;
    /// <summary>
    /// Defaults to false and changes only through AllowObsoleteMissions.
    /// </summary>
    private bool                    m_isObsoleteMissionsAllowed;
	private bool                    m_isRndMissionsEnabled			= true;
	
	/// <summary>
	/// Dirty flag raised by events and RefreshMissions; Update calls UpdateMissions only while it
	/// is set.
	/// </summary>
	private bool					m_updateMissions;

	/// <summary>
	/// Value of Main.Instance.ActualTime at the last random-mission check; while it stays at -1,
	/// GetTimeBeforeNewRndMissionPossible reports no wait.
	/// </summary>
	private	double					m_lastRdnMissionCheckTime		= -1;
	//To give to much time between each pop, if someon open the pop . But also to prevent multi open
	private bool					m_enableMissionsIntro			= true;

	//CacheList to optimize update
	private bool					m_refreshConfigs;

	/// <summary>
	/// Missions received before a player exists, plus invisible server missions; ManageMissionToAdd
	/// empties it.
	/// </summary>
	private	List<MissionPlayerInfo>	m_missionToAddList;
	/// <summary>
	/// Delayed missions whose timeLaunch is in Unity Time.time seconds; Update hands due entries to
	/// AddMission.
	/// </summary>
	private	List<MissionAdd>		m_listToAdd;
	/// <summary>
	/// Missions whose requirements are not met yet; checkNewMissionRequirements retries them each
	/// frame.
	/// </summary>
	private	List<MissionAdd>		m_missionRequirementsToCheckList;


	/// <summary>
	/// Allocates the three holding lists so they exist as soon as the component is added, before
	/// any player is known.
	/// </summary>
	public MissionsManager()
	{
		m_player					= null;
		m_listToAdd					= new List<MissionAdd>();
		m_missionToAddList			= new List<MissionPlayerInfo>();
		m_missionRequirementsToCheckList	= new List<MissionAdd>();
	}
	
	/// <summary>
	/// Set only by InitMissionsManager.
	/// </summary>
	private static MissionsManager m_instance		= null;
	
	/// <summary>
	/// Adds the component to Main's GameObject once; later calls do nothing, and if Main is missing
	/// an error is logged and Instance stays null.
	/// </summary>
	public static void InitMissionsManager()
	{
		if (m_instance == null)
		{
			GameObject gameObject = null;
			if (Main.Instance != null)
			{
				gameObject			= Main.Instance.gameObject;
			}

			if (gameObject != null)
			{
				m_instance = gameObject.AddComponent<MissionsManager>();
			}
			else
			{
				Debug.LogError("Game scene not found in MissionsManager instance");
			}
		}
	}

	/// <summary>
	/// Null until InitMissionsManager succeeds; OnTrigger and the objective helpers below go
	/// through it.
	/// </summary>
	public static MissionsManager Instance
	{
		get
		{
			return m_instance;
		}
	}

	// missionPlayer
	public void SetPlayer(PlayerModel player)
	{
		// Must be assigned first: every following step returns early or dereferences m_player.
		// CheckAchievements(true) syncs objective counts without logging success or updating the
		// HUD, and the random timer starts from now, so the first random mission waits the full
		// delay.
		m_player				= player;

		ManageMissionToAdd();

		// Ajout des Achievements
		foreach(MissionModel achievement in MissionModel.AchievementList)
		{
			// Creates a player entry only for achievements the player does not already have.
			Instance.AddAchievements(achievement);
		}

		// pour set les valeurs des succes
		CheckAchievements(true);

		// Pushes the current friend count to GET_NEW_FRIENDS objectives, then reapplies accept
		// consequences of missions already in progress; both raise the update flag.
		CheckMissionsObjectives();
		InitMissionsConsequenceAtStartup();

		ResetRandomMissionsTimer();
	}

	public void ResetRandomMissionsTimer()
	{
		// GetTimeBeforeNewRndMissionPossible measures the delay from this stamp.
		m_lastRdnMissionCheckTime	= Main.Instance.ActualTime;
	}

	public void EnableRandomMissions(bool _enable)
	{
		// The change is ignored unless the player has GD force enabled; this reads
		// Main.Instance.Player, not m_player.
		if (Main.Instance.Player.IsGDForceEnabled())
		{
			m_isRndMissionsEnabled		= _enable;
		}
	}

	public bool IsRandomMissionsEnabled()
	{
		return m_isRndMissionsEnabled;
	}

	public void AllowObsoleteMissions(bool _enable)
	{
		// As with EnableRandomMissions, only takes effect when GD force is enabled.
		if (Main.Instance.Player.IsGDForceEnabled())
		{
			m_isObsoleteMissionsAllowed	= _enable;
		}
	}

	public bool IsObsoleteMissionsAllowed()
	{
		return m_isObsoleteMissionsAllowed;
	}

	public List<MissionPlayerInfo> GetCurrentMissionsList()
	{
		// Returns the player's live list when available, so edits by callers change the player's
		// missions; otherwise returns a new empty list.
		List<MissionPlayerInfo> list	= new List<MissionPlayerInfo>();

		if (m_player != null
			&& m_player.perfectMan != null
			&& m_player.listCurrentMissions != null)
		{
			list	= m_player.listCurrentMissions;
		}

		return list;
	}

	public List<MissionAdd> GetWaitingMissionsList()
	{
		// Live list reference, not a copy.
		return m_listToAdd;
	}

	public List<MissionAdd> GetInvalidRequirementMissionsList()
	{
		return m_missionRequirementsToCheckList;
	}


	
	
	
	/// Manage missions waiting to be added when the player has been initialized
	public void ManageMissionToAdd()
	{
		// Runs every frame from Update but does work only once a player exists and missions are
		// pending.
		if (m_player != null && m_missionToAddList.Count > 0)
		{
			// First pass: visible missions are handed over and removed; iterating backwards keeps
			// RemoveAt from skipping entries. Example: [A invisible, B visible, C visible] hands
			// over C, then B, and leaves A.
			for (int i = m_missionToAddList.Count - 1; i >= 0; --i)
			{
				MissionPlayerInfo pInfo = m_missionToAddList[i];

				if (pInfo != null && pInfo.IsVisible)
				{
					InitMissionManager (m_missionToAddList[i]);
					m_missionToAddList.RemoveAt(i);
				}
			}
			
			// Second pass hands over the remaining, invisible missions; InitMissionManager parks
			// invisible INTRO ones in the requirement wait list.
			for (int i = m_missionToAddList.Count - 1; i >= 0; --i)
			{
				InitMissionManager (m_missionToAddList [i]);
			}
			
			// Entries from the second pass were not removed one by one, so the list is cleared
			// here.
			m_missionToAddList.Clear();
		}
	}
	
	public void PlayMissionIntro(MissionPlayerInfo info, bool onClick = false)
	{
		// Acts only for INTRO missions whose specific requirements pass; info itself is not
		// null-checked.
		if(m_player != null && info.Status == MissionsConstants.MissionStatus.INTRO && info.CheckSpecificsRequirement())
		{
			// A mission with neither medallion nor start popup and no intro triggers starts its
			// intro at once; one with triggers waits until OnTrigger sets playIntro.
			if(!info.ShowMedaillon && !info.ShowPopupStart)
			{
				if(info.model.triggerIntroList == null || info.model.triggerIntroList.Count == 0)
				{
					info.playIntro = true;
				}
			}
			
			if (info.playIntro)
			{
				Character perfectMan = m_player.perfectMan;
				
				// The intro animation comes first; because of the else-if, the popup or state
				// advance happens on a later call once animIntroPlayed is set.
				if ( info.animTagIntro >= 0 && !info.animIntroPlayed)
				{
					if (perfectMan != null)
					{
						// The character is interrupted only when it is not already playing an
						// animation and has no queued behavior; otherwise nothing happens on this
						// call.
						if (perfectMan.aiController.currentBehavior != null &&
						    perfectMan.aiController.currentBehavior.behaviorID != BehaviorModel.BEHAVIORS.PLAY_ANIM &&
						    	!perfectMan.aiController.isNexBehavior)
						{
							perfectMan.aiController.EndBehavior(true);
							perfectMan.aiController.PlayAnimTag(info.animTagIntro, false, null, null, info.OnPlayAnimEnd);
						}
					}
					else
					{
						// With no character, the end callback runs directly so the intro cannot
						// stall waiting for an animation.
						info.OnPlayAnimEnd(true, false);
					}
				}
				else if (!info.popupIntroOpened)
				{
					MissionModel.PopupMissionConfig popupConfig = null;

					MissionsConstants.IntroType introType = info.IntroType;

					// Nothing to show, so the mission advances straight out of INTRO.
					if (!info.ShowMedaillon && !info.ShowPopupStart)
					{
						NextState(info);
					}
					else
					{
						// The intro-specific popup config wins; BasePopup is the fallback.
						if (info.IntroPopup != null)
						{
							popupConfig			= info.IntroPopup;
						}
						else
						{
							popupConfig			= info.BasePopup;
						}

						double popupTimer		= popupConfig.timer;

						if (onClick)
						{
							// A click-triggered intro opens its popup with no delay.
							popupTimer		= 0;
						}

						// Any queued popup for the same mission is removed before the new one is
						// added, so at most one stays pending.
						if (PopupMission.CanAddOtherPopup(info.id))
						{
							PopupManager.instance.RemoveAllSamePopup("popup_mission", info);

							PopupManager.instance.AddPopupLater("popup_mission", popupTimer, info);
						}
					}
				}
			}
		}
	}
	
	
	/// Update missions and random missions ( GAMEPLAY )
	public void Update() 
	{
		// Flushing pending missions first lets missions received before the player appear in this
		// same frame.
		ManageMissionToAdd();
		
		// Nothing else runs until a player, its character and its mission list exist.
		if(m_player == null || m_player.perfectMan == null || m_player.listCurrentMissions == null)
		{
			return;
		}

        // On parcourt les missions actuels 
        bool timed;

        foreach (MissionPlayerInfo missionPlayer in m_player.listCurrentMissions)
		{
            // reset timed for each mission
            timed = false;

            // Only IN_MOTION missions with a running timer can expire; expiry means the time limit
            // is earlier than ActualTime.
            if(missionPlayer.Status == MissionsConstants.MissionStatus.IN_MOTION)
            {
                // if the mission is timed, manage the timer
                if (missionPlayer.IsTimedMissionRunning())
                {
                    timed |= missionPlayer.GetTimeLimit() < Main.Instance.ActualTime;
                }

                // if the timer expired, manage the mission state
                if (timed)
                {
                    // The flag makes UpdateMissions handle the new state later in this frame.
                    missionPlayer.onTimeLimitReached();
                    m_updateMissions = true;
                }
            }
		}

		// Achievements and waiting requirements are rechecked on every frame, not only when the
		// update flag is set.
		CheckAchievements();
		checkNewMissionRequirements();

        // On parcourt les missions en attente
        float gameTime = Main.Instance.gameTime;

        // Due entries are collected first and removed afterwards, because removing from
        // m_listToAdd inside its foreach would throw.
        List<MissionAdd> toRemove	= new List<MissionAdd>();

        foreach (MissionAdd element in m_listToAdd)
        {
            // Example: queued at Time.time 100 with a 5 second wait, timeLaunch is 105 and the
            // mission launches on the first frame after 105.
            if(element.timeLaunch < Time.time)
            {
                toRemove.Add(element);
                m_updateMissions	= true;
            }
        }

		foreach (MissionAdd element in toRemove)
		{
		                m_listToAdd.Remove(element);

		                // make sure it's timeStart is correct..
		                element.waitingMission.SetTimeStart(Main.Instance.ActualTime);

						// sendWs is false because AddMissionTempo already logged the add when it
						// queued the mission.
						AddMission(element.waitingMission, false);
		}
		
		toRemove.Clear();

		if (m_updateMissions)
		{
			UpdateMissions();
		}

		// Random missions and deferred GUI refreshes are handled on every frame, whether or not
		// missions were updated.
		UpdateRandomMissions();
		UpdateGUIManager();
	}


	/// To call when a mission state has changed
	public void NextState(MissionPlayerInfo missionToFinish)
	{
		// Current missions advance and are removed from the player once they reach FINISH;
		// achievements only advance; any other mission is ignored, but configs are still marked
		// for refresh.
		if(m_player.listCurrentMissions.Contains(missionToFinish))
		{
			missionToFinish.NextState(true);
			
	        if (missionToFinish.Status == MissionsConstants.MissionStatus.FINISH)
	        {
	            m_player.RemoveMission(missionToFinish);
	        }
		}
		else if(m_player.listAchievement.Contains(missionToFinish))
		{
			missionToFinish.NextState(true);
		}

		RefreshConfigs();
    }

	public void UpdateGUIManager()
	{
        // Applies a refresh requested since the last frame.
        if (m_refreshConfigs)
        {
            RefreshConfigs(true);
        }
	}

    /// Update the configuration for missions and interaction
    /// @param : now = true -> configuration gets refreshed instantenously. if false, refreshed at the next loop
    public void RefreshConfigs(bool _now = false)
	{
		// With _now and a player set, GUI and interaction configs are rebuilt immediately; in
		// every other case, including _now with no player, only the flag is set for the next
		// frame.
		if (_now && m_player != null)
		{
			// A copy, so that appending the queued delayed missions does not change the player's
			// list.
			List<MissionPlayerInfo> currMissions = new List<MissionPlayerInfo>(m_player.listCurrentMissions);

			foreach (MissionAdd element in m_listToAdd)
			{
				currMissions.Add(element.waitingMission);
			}

			GUIManager.Instance.InitFromMissions(currMissions);
			InteractionManager.Instance.InitFromMissions(currMissions);
            m_refreshConfigs = false;
		}
		else
		{
            m_refreshConfigs = true;
		}
	}



	/// Call this method every time a state changed in the game (like object added...)
	///
	/// @paramCount = 1 : Event type set O (Object putted or possessed)
	/// 	paramType[0] = Object Type (Or Instance depending mission)
	/// 	paramValue[0] = Object instance ID or object Type ID (depending of missions)
	///
	/// @paramCount = 2 : Event type set O (Object putted or possessed)
	/// 	paramType[0] = Object Type (Or Instance depending mission)
	/// 	paramValue[0] =  Object instance ID or object Type ID (depending of missions)
	///  	paramType[1] = Emplacement place (cave or living...)
	///  	paramValue[1] =  Emplacement place
	/*
	 * call objectif manager and send it to achievement
	 */
	public List<ObjectiveInfo> ManageObjectiveEvent(MissionsConstants.Objectif typeObjectif, params object[] args)
	{
		// Null means no player; callers also get null when no mission reported an objective, so
		// they must handle both null and non-empty results.
		if (m_player == null)
		{
			return null;
		}

		// In a friend's place, only CLEAN_FRIEND_TRASH and VISIT_FRIEND events are forwarded.
		if (Main.Instance.IsFriendPlace
			&& (typeObjectif != MissionsConstants.Objectif.CLEAN_FRIEND_TRASH && typeObjectif != MissionsConstants.Objectif.VISIT_FRIEND))
		{
			return null;
		}


		List<MissionPlayerInfo> listMission	= m_player.listCurrentMissions;
		List<ObjectiveInfo> listObjResult	= null;

		// Only current missions receive the event; achievements are not in this list.
		foreach (MissionPlayerInfo info in listMission)
		{
			List<ObjectiveInfo> listObj = info.ManageObjectiveEvent(typeObjectif, args);

			if (listObj != null && listObj.Count > 0)
			{
				if (listObjResult == null)
				{
					// Created lazily, so it stays null when no mission matches.
					listObjResult		= new List<ObjectiveInfo>(listObj.Count);
				}

				listObjResult.AddRange(listObj);
			}
		}
		
		// Raised even when no objective matched.
		m_updateMissions = true;

		return listObjResult;
	}
	
	public void AddObjectiveInfoFromServer(uint idMission, int posobjectif, string paramItself)
	{
		// Before SetPlayer, the parameter goes to the pending mission with that model id; only the
		// first match is updated.
		List<MissionPlayerInfo> missionList;
		
		if (m_player == null)
		{
			missionList				= m_missionToAddList;
		}
		else
		{
			missionList				= m_player.listCurrentMissions;
		}
		
		foreach (MissionPlayerInfo info in missionList)
		{
			if (info.modelId == idMission)
			{
				info.AddParametrObjective(posobjectif, paramItself);
				break;
			}
		}
	}
	
	public void RefreshMissions()
	{
		// Both the state update and the config refresh happen on the next Update.
		m_updateMissions = true;

		//get real answer in next update
		RefreshConfigs();
	}

	/// Update the missions states
	private void UpdateMissions() 
	{
		// Exits while paused, visiting a friend, in a scenario or disaster, or in edit mode; the
		// flag stays set, so Update retries every frame until these clear.
		if (m_player == null || Main.Instance.isGamePaused
		    || Main.Instance.IsFriendPlace
		    || ScenarioManager.instance.isScenario || DisasterManager.instance.isDisaster
		    || Main.Instance.GetEditionMode()
			)
		{
			return;
		}

		// Computed once, so every mission in this pass sees the same busy state.
		bool isPMBusy			= IsPMBusy();

		// Cleared here and again at the end, so a refresh request raised during the loop below is
		// dropped.
		m_updateMissions		= false;

		// Assumes intros are allowed; any IN_MOTION mission with disableIntroTriggers turns this
		// off below.
		m_enableMissionsIntro	= true;

		// On cree une nouvelle liste pour les itérations sur les missions en cours avec les popups
		List<MissionPlayerInfo> tmpList = new List<MissionPlayerInfo>(m_player.listCurrentMissions);
		
		
		// On parcourt les missions actuels 
		foreach (MissionPlayerInfo missionPlayer in tmpList)
		{
			// While the character is busy, only missions flagged isUpdateOnPMBusyEnabled are
			// processed.
			if (isPMBusy && !missionPlayer.isUpdateOnPMBusyEnabled)
			{
				continue;
			}

			// A pending reconnection state change takes precedence over the status branches.
			if (missionPlayer.IsRecoNextStateNeeded)
			{
				NextState(missionPlayer);
			}
			else if (missionPlayer.Status == MissionsConstants.MissionStatus.FAIL)
			{
				if (missionPlayer.ShowPopupEnd)
				{
					// pop
					if (PopupMission.CanAddOtherPopup(missionPlayer.id))
					{
						// The failure popup delay comes from its config timer when present,
						// otherwise from EndPopupFailureTempo.
						PopupManager.instance.AddPopupLater("popup_mission", missionPlayer.EndPopupFailure != null ? missionPlayer.EndPopupFailure.timer : missionPlayer.EndPopupFailureTempo, missionPlayer);
					}
				}
				else
				{
					// anim
					if (missionPlayer.animTagFail >= 0 
					    && m_player.perfectMan != null 
						&& m_player.perfectMan.aiController.currentBehavior != null 
						&& m_player.perfectMan.aiController.currentBehavior.behaviorID != BehaviorModel.BEHAVIORS.PLAY_ANIM 
						&& !m_player.perfectMan.aiController.isNexBehavior)
					{
						m_player.perfectMan.aiController.EndBehavior(true);
						m_player.perfectMan.aiController.PlayAnimTag(missionPlayer.animTagFail, true);
					}
				}
			}
			else if (missionPlayer.Status == MissionsConstants.MissionStatus.SUCCESS)
			{
				// if no success end popup, go directly to next state (i.e. : FINISH)
				if (missionPlayer.EndPopupSuccess == null)
				{
					// Existing comment covers this; NextState also removes the mission once it
					// reaches FINISH.
					NextState(missionPlayer);
				}
				else if (missionPlayer.ShowPopupEnd)
				{
					// pop
					if (PopupMission.CanAddOtherPopup(missionPlayer.id))
					{
                        PopupManager.instance.AddPopupLater("popup_mission", missionPlayer.EndPopupSuccess != null ? missionPlayer.EndPopupSuccess.timer : missionPlayer.EndPopupSuccessTempo, missionPlayer);
					}
				}
				else
				{
					// anim
					if (missionPlayer.animTagSuccess >= 0 
					    && m_player.perfectMan.aiController.currentBehavior != null 
						&& m_player.perfectMan.aiController.currentBehavior.behaviorID != BehaviorModel.BEHAVIORS.PLAY_ANIM
						&& !m_player.perfectMan.aiController.isNexBehavior)
					{
						m_player.perfectMan.aiController.EndBehavior(true);

						m_player.perfectMan.aiController.PlayAnimTag(missionPlayer.animTagSuccess, true);
					}
				}
			}
			else if (missionPlayer.Status == MissionsConstants.MissionStatus.INTRO)
			{
				// Intro handling, including the popup delay, lives in PlayMissionIntro.
				PlayMissionIntro(missionPlayer); 
			}
			else if(missionPlayer.Status == MissionsConstants.MissionStatus.IN_MOTION)
			{
				if (missionPlayer.disableIntroTriggers)
				{
					m_enableMissionsIntro	= false;
				}
			}
			else if(missionPlayer.Status == MissionsConstants.MissionStatus.FINISH)
			{
				// NextState removes FINISH missions from the player's list.
				NextState(missionPlayer);
			}
		}

		// Applies the intro decision from this pass to every current mission.
		EnableIntroTriggers(m_enableMissionsIntro);
					
		Main.Instance.hud.UpdateGUIMission();

		m_updateMissions = false;
	}



	/// Update random missions
	private void UpdateRandomMissions() 
	{
		// When no candidate exists, id 0 is passed on, and AddMission(uint) logs an error unless a
		// model has that id.
		if(CanAddRandomMission())
		{
			AddMission(GetNewRandomMissionID(), true);
		}
	}




	/// Check if a random mission can be added
	private bool CanAddRandomMission()
	{
		bool canAdd	= true;

		// Past the checks for enabled, player set, not in tutorial, no disaster and delay elapsed,
		// the timer is reset whether or not a mission is added, so the next attempt waits the full
		// delay again.
		if (IsRandomMissionsEnabled()
			&& m_player != null
			&& !m_player.IsTutorial() && !DisasterManager.instance.isDisaster
			&& GetTimeBeforeNewRndMissionPossible() <= 0)
		{
			string info		= string.Empty;

			// Requires fewer current missions than rndMission_vignetteCountMinForNew and room
			// under the RANDOM vignette limits; the info text is discarded.
			if (m_player.listCurrentMissions.Count < GDModel.instance.rndMission_vignetteCountMinForNew
			    && CheckVignettesCountRequirement(MissionsConstants.MissionType.RANDOM, ref info))
			{
				canAdd		= true;
			}
			else
			{
				canAdd		= false;
			}

			ResetRandomMissionsTimer();
		}
		else
		{
			canAdd	= false;
		}

		return canAdd;
	}

	public float GetTimeBeforeNewRndMissionPossible()
	{
		// Remaining delay, clamped at 0. Example: rndMission_timeBeforeNew 300, last check at 1000
		// and now 1120 gives 180; at 1400 it gives -100, clamped to 0.
		float timeToWaitBeforeNextRndMission	= 0f;

		// A stamp of zero or below means the timer never started, so there is no wait.
		if (m_lastRdnMissionCheckTime > 0)
		{
			double currTime				= Main.Instance.ActualTime - m_lastRdnMissionCheckTime;
			float currTimeF				= Convert.ToSingle(currTime);
			timeToWaitBeforeNextRndMission	= GDModel.instance.rndMission_timeBeforeNew - currTimeF;
		}

		if (timeToWaitBeforeNextRndMission < 0)
		{
			timeToWaitBeforeNextRndMission	= 0;
		}

		return timeToWaitBeforeNextRndMission;
	}

	public List<MissionModel> GetBestPossibleNewRandomMissionList(bool _returnAll = false)
	{
		// Candidates are RANDOM models for this player that pass model requirements and are not
		// already added anywhere.
		List<MissionModel> listAvailableMissions	= new List<MissionModel>(MissionModel.GetAllMissionsType(MissionsConstants.MissionType.RANDOM, m_player, false));

		List<MissionModel> listFree					= new List<MissionModel>();
		List<MissionModel> listBlocking				= new List<MissionModel>();
		

		// On recupere une mission random possible
		foreach(MissionModel missionTmp in listAvailableMissions)
		{
			if (CheckRequirementForRndMissionModel(missionTmp) && !IsMissionAdded(missionTmp))
			{
				// A negative server status puts a model in the free group; any other value puts it
				// in the blocking group.
				if (missionTmp.missionStatus < 0) // Serveur free mission
				{
					listFree.Add(missionTmp);
				}
				else // serveur forced mission
				{
					listBlocking.Add(missionTmp);
				}
			}
		}
		
		
		List<MissionModel> srvForcedList			= null;
		
		// With _returnAll, free candidates come first, followed by blocking ones; otherwise
		// blocking candidates are used only when no free one exists.
		if (_returnAll)
		{
			listFree.AddRange(listBlocking);
			srvForcedList = listFree;
		}
		else
		{
			if (listFree.Count == 0)
			{
				listFree = listBlocking;
			}
			srvForcedList = listFree;
		}

		return srvForcedList;
	}

	private uint GetNewRandomMissionID()
	{
		// Zero means no candidate.
		uint missionRandomID					= 0;

		List<MissionModel> srvForcedList		= GetBestPossibleNewRandomMissionList();

		// On recupere une mission  
		if (srvForcedList != null && srvForcedList.Count > 0)
		{ 
			// Uniform pick; Random.Range with int arguments excludes the upper bound, so every
			// index from 0 to Count-1 is possible.
			int srvForcedMissionIndex			= UnityEngine.Random.Range(0, srvForcedList.Count); // On prend une mission random

				missionRandomID = srvForcedList[srvForcedMissionIndex].id;
		}

		return missionRandomID;
	}
	
	public void OnChangeDay()
	{		
		// Every DAILY model returned is added with logging; models already added are rejected by
		// AddMission with an error log.
		List<MissionModel> listAvailableMissions    = MissionModel.GetAllMissionsType(MissionsConstants.MissionType.DAILY, m_player, false);
		
		foreach(MissionModel missionTmp in listAvailableMissions)
		{
			AddMission(missionTmp, true);
		}	
	}
	
	
	
	
	/// Add a missions with an optionnal waiting time
	public int AddMissionTempo(PlayerModel player, int missionId, double timToWait = 0, bool sendWs = true)
	{
		// Ignored for any player other than the current one; the returned id is the one used,
		// which may be a random pick or 0.
		if (player == m_player)
		{
			// A negative id asks for a random mission pick.
			if (missionId < 0)
			{
				missionId = (int)GetNewRandomMissionID();
			}
			
			MissionModel model			= null;

			if (missionId > 0)
			{
				model					= MissionModel.GetMissionById((uint)missionId);
			}

			// Id 0 or an unknown model only logs an error and queues nothing.
			if (missionId <= 0 || model == null)
			{
				Debug.LogError("Impossible mission id " + missionId);
			}
			else
			{
				// Already-added missions are skipped without logging.
				if (!IsMissionAdded((uint)missionId))
				{
					MissionAdd waitingMission				= new MissionAdd();
					// Starts in INTRO with zeroed objective value and try arrays, one slot per
					// model objective.
					waitingMission.waitingMission			= new MissionPlayerInfo(model, Main.Instance.ActualTime, MissionsConstants.MissionStatus.INTRO, player, new uint[model.ObjectifList.Count], new uint[model.ObjectifList.Count], 0);
					// Launch time is in Time.time seconds; Update starts the mission once this
					// moment has passed.
					waitingMission.timeLaunch				= Time.time + timToWait;
					waitingMission.sendWs					= sendWs;
					m_listToAdd.Add(waitingMission);
					
					// Send to the serv
					if (sendWs)
					{
						// Logged at queue time; that is why Update later calls AddMission with
						// sendWs false.
						ActionLoggerManager.instance.AddAction (new AddMissionLog(waitingMission.waitingMission));
					}
					
					RefreshMissions();
				}
			}
		}
		
		return missionId;
	}

	public void AddMission(PlayerModel player, uint missionId, bool sendWs = true)
	{
		// Only the current player's missions are handled.
		if (player == m_player)
		{
			AddMission(missionId, sendWs);
		}
	}

	public void AddMission(uint missionId, bool sendWs = true)
	{
		// Linear search of all mission models by id.
		MissionModel model	= MissionModel.MissionsList.Find(delegate (MissionModel obj) { return obj.id == missionId; });
		
		if (model != null)
		{
			AddMission(model, sendWs);
		}
		else
		{
			Debug.LogError("MissionManager.AddMission: Impossible to add mission id " + missionId + ". It doesn't exist");
		}
	}

	public void AddMission(MissionModel toAdd, bool sendWs = true)
	{
		// New INTRO instance started at the current ActualTime with zeroed objective arrays.
		MissionPlayerInfo newMissionPlayerInfo = new MissionPlayerInfo(toAdd, Main.Instance.ActualTime
		                                                               ,MissionsConstants.MissionStatus.INTRO
		                                                               , m_player,new uint[toAdd.ObjectifList.Count]
		                                                               ,new uint[toAdd.ObjectifList.Count],0 );
		AddMission(newMissionPlayerInfo, sendWs);
	}


	public void AddMission(MissionPlayerInfo newMission, bool sendWs = true)
	{
		// Rejects null input and duplicates across all four mission lists, logging an error
		// without sending anything.
		if (newMission == null || newMission.model == null)
		{
			Debug.LogError("MissionManager.AddMission: MissionPlayerInfo newMission == null || newMission.model == null");
			return;
		}

		if (IsMissionAdded (newMission.modelId))
		{
			Debug.LogError("MissionManager.AddMission: Impossible to add mission id " + newMission.model.id + ". It is already added");
			return;
		}

		// Sent before the rejections below, so a later removal log can follow this add log.
		if (sendWs)
		{
			ActionLoggerManager.instance.AddAction (new AddMissionLog(newMission));
		}

		// Without a player, the mission waits for ManageMissionToAdd.
		if(m_player == null)
		{
			m_missionToAddList.Add(newMission);
		}
		else
		{
			// An obsolete mission is destroyed and its removal logged, then its replacement model
			// is added if one exists.
			if (newMission.model.m_isObsoleteMission && !IsObsoleteMissionsAllowed())
			{
				newMission.DestroyMissionElem(false);
				ActionLoggerManager.instance.AddAction (new RemoveMissionLog((int)newMission.model.id));

				MissionModel missionWithoutObs		= MissionModel.GetMissionModelWithoutObsoleteMission(newMission.model);

				if (missionWithoutObs != null)
				{
					AddMission (missionWithoutObs, true);
				}

				return;
			}

			// A mission that cannot run in the game is destroyed, including its element, and its
			// removal is logged.
			if (!newMission.isIntegratedInGame())
			{
				newMission.DestroyMissionElem(true);
				ActionLoggerManager.instance.AddAction (new RemoveMissionLog((int)newMission.model.id));
				Log.Warn("Remove mission " + newMission.model.id + ": Not integrated in game !", LogFilter.Missions);
				return;
			}

			if (CheckRequirementMission(newMission))
			{
				//Set number of friend to mission
				for (int i = 0; i < newMission.GetNbObjectif(); i++)
				{
					if (newMission.GetObjectif(i).type == MissionsConstants.Objectif.GET_NEW_FRIENDS)
					{
						int nbFriends	= m_player.GetNbFriendWithApp();
						newMission.AddParametrObjective(i, nbFriends.ToString());
					}
				}

				Log.Print("Success Add missionId=" + newMission.model.id, LogFilter.Missions);
				
				// Visibility is logged only when the player really accepted the mission.
				if (m_player.AddMissionPlayer (newMission))
				{
					ActionLoggerManager.instance.AddAction (new SetMissionVisibleLog(newMission));
				}
				else
				{
					Log.Error("Mission id=" + newMission.modelId + " already in player mission list", LogFilter.Missions);
				}
	            
				RefreshMissions();
			}
			else if (newMission.IsNeedToRemoveByRequirement())
			{
				newMission.DestroyMissionElem(false);
				ActionLoggerManager.instance.AddAction (new RemoveMissionLog((int)newMission.model.id));
				Log.Warn("Remove missionId=" + newMission.model.id + " coz a requirement has failed.", LogFilter.Missions);
			}
			else
			{
				//Wait user to have all requirement
				MissionAdd inTempoList = new MissionAdd();
				inTempoList.waitingMission = newMission;
				inTempoList.timeLaunch = 0;
				inTempoList.sendWs = sendWs;
				m_missionRequirementsToCheckList.Add (inTempoList);

				Log.Print("Waiting requirement for mission #" + newMission.model.id, LogFilter.Missions);
			}
		}
	}

	public void checkNewMissionRequirements()
	{	
		// Iterates backwards so RemoveAt is safe, and without verbose logging to avoid a log line
		// every frame.
		for (int i = m_missionRequirementsToCheckList.Count - 1; i >= 0; --i)
		{		
			if (CheckRequirementMission(m_missionRequirementsToCheckList[i].waitingMission, false))
			{
				MissionAdd tmp = m_missionRequirementsToCheckList[i];
				// Removed before AddMission because AddMission's duplicate check also scans this
				// list and would reject the entry.
				m_missionRequirementsToCheckList.RemoveAt(i);
				
				if (tmp != null)
				{
					// sendWs false: the add was already logged when the mission first entered
					// AddMission.
					AddMission(tmp.waitingMission, false);
				}
			}
		}
	}
	
	public string CheckRequirementMissionVerbose(MissionPlayerInfo toTest)
	{
		// Returns "Valid" or a message naming the failed checks, for diagnostics only; visible
		// missions are always valid.
		string result		= "Valid";
		string info			= "\n";

		bool status			= true;

		if ( toTest.IsVisible )
		{
			return result;
		}

		status				= toTest.isIntegratedInGame();
		if (!status)
		{
			info			= "Not integrated in online game\n";
		}
		
		status				= status && CheckVignettesCountRequirement(toTest, ref info);
		
		// Every requirement is evaluated, even after an earlier failure, so each failing one
		// appears in the text.
		foreach (RequirementModel mTmp in toTest.GetRequirement())
		{
			bool req = mTmp.CheckRequirement(m_player, false);
			status = status && req;
			if (!req)
			{
				info = info + "Invalid requirement " + mTmp.ToString() + "\n";
			}
		}
		
		// The && short-circuit skips the specific requirements once any earlier check has failed.
		status = status && toTest.CheckSpecificsRequirement(ref info);
		
		if (toTest.Type == MissionsConstants.MissionType.DAILY)
		{
			bool day = toTest.isDayOk(m_player.dayPlay);
			status = status && day;
			if (!day)
			{
				// A wrong day replaces the text gathered so far instead of appending to it.
				info = "not correct day (current player =" + m_player.dayPlay + ")\n";
			}
		}

		if (!status)
		{
			result = "Mission " + toTest.modelId + " cannot not be launched : " + info;
		}
		
		return result;
	}
	
    /// Check if the specified mission follow all the requirements
    /// @param verbose: logs verbose about the mission
    /// @retval true if mission can be do, false either
	public bool CheckRequirementForRndMissionModel(MissionModel missionToTest, bool verbose = false)
	{
		// Model-level check used for random candidates; a null model fails at once, and checks run
		// in order, each only while status holds.
		bool status			= true;
		string info			= "\n";

		if (missionToTest == null)
		{
			return false;
		}

		status				= status && missionToTest.IsMissionCanBeIntegratedInGame();
		if (!status)
		{
			info			+= "Not integrated in online game\n";
		}

		// Obsolete models pass only while obsolete missions are allowed.
		status				= status && !(missionToTest.m_isObsoleteMission && !IsObsoleteMissionsAllowed());
		if (!status)
		{
			info			+= "Mission obsolete\n";
		}


		if(status)
		{
			// All requirements are evaluated; the text keeps only the last failure.
			foreach (RequirementModel mTmp in missionToTest.reqList)
			{
				bool req = mTmp.CheckRequirement(m_player, verbose);
				status = status && req;
				if (!req)
				{
					info = "invalid requirement " + mTmp.ToString() + "\n";
				}
			}
		}
		
		if (status && missionToTest.mission_type == MissionsConstants.MissionType.DAILY)
		{
			bool day = missionToTest.isDayOk(m_player.dayPlay);
			status = status && day;
			if (!day)
			{
				info = "Not correct day (current player =" + m_player.dayPlay + ")\n";
			}
		}

		if (!status && verbose)
		{
			Log.Print("Mission " + missionToTest.id + " cannot not be launched : " + info, LogFilter.Missions);
		}
		
		return status;
	}
	
    /// Check if the specified mission follow all the requirements
    /// @param verbose: logs verbose about the mission
    /// @retval true if mission can be do, false either
    public bool CheckRequirementMission(MissionPlayerInfo missionToTest, bool verbose = true)
    {
        bool status			= true;
        string info			= "\n";
		

        // A visible mission has already passed, so it always succeeds here.
        if (missionToTest.IsVisible)
        {
            return true;
        }
		
		status				= status && missionToTest.isIntegratedInGame();
		if (!status)
		{
			info			+= "Not integrated in online game\n";
		}
		
		status				= CheckVignettesCountRequirement(missionToTest, ref info);

		if(status)
		{
			// No break, so every failing requirement with isRemoveMissionIfFail marks the mission
			// for removal, which AddMission reads back.
			foreach (RequirementModel mTmp in missionToTest.GetRequirement())
			{
				bool reqSt = mTmp.CheckRequirement(m_player, verbose);
				status = status && reqSt;
				if (!reqSt)
				{
					if (mTmp.isRemoveMissionIfFail)
					{
						missionToTest.NeedToRemoveByRequirement();
					}
					info = "invalid requirement " + mTmp.ToString() + "\n";
				}
			}
		}

		if (status)
		{
			// Specific requirements run only if everything before passed.
			status			= missionToTest.CheckSpecificsRequirement(ref info);
		}
        
        if (status && missionToTest.Type == MissionsConstants.MissionType.DAILY)
        {
            bool day = missionToTest.isDayOk(m_player.dayPlay);
            status = status && day;
            if (!day)
            {
                info = "Not correct day (current player =" + m_player.dayPlay + ")\n";
            }
        }

        // Logs only when verbose and the mission is rejected.
        if (!status && verbose)
        {
            Log.Print("Mission " + missionToTest.modelId + " cannot not be launched : " + info, LogFilter.Missions);
        }


		return status;
    }

	public void CheckMissionsObjectives()
	{
		// Requires a player; the count is sent to every current mission as a GET_NEW_FRIENDS
		// event.
		int nbFriends = m_player.GetNbFriendWithApp();
		foreach	(MissionPlayerInfo missionTmp in m_player.listCurrentMissions)
		{
			missionTmp.ManageObjectiveEvent (MissionsConstants.Objectif.GET_NEW_FRIENDS, nbFriends);
		}
		
		m_updateMissions = true;
	}
	
	
		
	/// <summary>
	/// With init, values are synced but no success log or HUD update is sent, which SetPlayer
	/// relies on.
	/// </summary>
	private void CheckAchievements(bool init = false)
	{
		bool updateAchievement			= false;
		List<MissionPlayerInfo> tmpList	= new List<MissionPlayerInfo>();

		foreach(MissionPlayerInfo achievTmp in m_player.listAchievement)
		{
			List<ObjectiveInfo> objectives	= new List<ObjectiveInfo>();
			// Only achievements in progress are scanned, and only their OBJECT_POSSESS objectives.
			if(achievTmp.Status == MissionsConstants.MissionStatus.IN_MOTION)
			{
				for(int j = 0; j < achievTmp.GetNbObjectif(); j++)
				{
					ObjectifModel obj	= achievTmp.GetObjectif(j);

					List<ElementModel> elemList	= null;

					int nbElmFound		= 0;

					if(obj.type.Equals(MissionsConstants.Objectif.OBJECT_POSSESS))
					{
						// Only objectives with exactly one item-model parameter are counted; other
						// shapes keep a count of 0.
						if(obj.paramType.Count == 1
						   && obj.paramValue.Count == 1
						   && obj.paramType[0] == MissionsConstants.Type_Param.ID_ITEM_MODEL)
						{
							// On veut juste l'objet et pas sa cagnotte donc false 
							elemList		= m_player.PossessItemModel((uint)obj.paramValue[0]);

							if (elemList != null)
							{
								nbElmFound	= elemList.Count;
							}
						}

						// The stored value changes only when the count differs and is above zero,
						// so a count that drops to 0 is never written back.
						if((uint)achievTmp.GetObjectifCurrentValue(j) != nbElmFound 
						   && nbElmFound > 0
						   )
						{
							updateAchievement	= true;
							// An achievement is added once per changed objective.
							tmpList.Add(achievTmp);
							achievTmp.SetObjectifValue(j, (uint)nbElmFound);
						}

						// send json info
						ObjectiveInfo objInfo	= new ObjectiveInfo();
						objInfo.cat				= OBJECTIVE_CATEGORY.ACHIEVEMENT;
						objInfo.ID				= achievTmp.modelId;
						objInfo.objectiveIndex = j;
						objInfo.instanceIDList = new List<uint>(); 
						if (nbElmFound > 0)
						{
	                        // Lists the possessed instance ids, up to the objective's current
	                        // value.
	                        for(int i=0; i < (uint)achievTmp.GetObjectifCurrentValue(j); i++)
	                        {
	                            objInfo.instanceIDList.Add(elemList[i].id);
	                        }
						}
						objectives.Add(objInfo);
					}
				}

				// Status is read after the updates, so an achievement completed by this scan is
				// logged with its objective details here.
				if (achievTmp.Status == MissionsConstants.MissionStatus.SUCCESS && !init)
				{
					AchievementSuccessLog ac	= new AchievementSuccessLog(achievTmp);
					ac.AddObjectivesInfoList(objectives);
					ActionLoggerManager.instance.AddAction (ac);
				}
			}
		}
		
		if(!init && updateAchievement)
		{
			// The HUD hears only about achievements whose values changed outside startup.
			Main.Instance.hud.UpdateAchievement(tmpList);
		}
	}

	
	public void AddAchievements(MissionModel achievementModel)
	{
		if (m_player == null)
		{
			return;
		}

		// Achievements are keyed by model id, so each model gets at most one entry; a new one
		// starts IN_MOTION at gameTime.
		if(!m_player.listAchievement.Exists(delegate (MissionPlayerInfo obj) { return obj.modelId==achievementModel.id; }))
		{
			MissionPlayerInfo newAchievement = new MissionPlayerInfo(achievementModel, Main.Instance.gameTime,
			                                                         MissionsConstants.MissionStatus.IN_MOTION,
			                                                         m_player, new uint[achievementModel.ObjectifList.Count],new uint[achievementModel.ObjectifList.Count],0);
			m_player.listAchievement.Add(newAchievement);
		}
		
	}	

	/// return true if element not use by a mission
	public bool IsElemNotInMission(uint idElement)
	{
		//toutes les missions possibles sont dans la liste des missions en cours
		bool status = true;

		// With a player, only current missions are searched; before that, only pending ones.
		// Missions without an element (id 0) never match.
		if (m_player != null)
		{
			foreach (MissionPlayerInfo missionPlayerInfo in m_player.listCurrentMissions)
			{
				if (missionPlayerInfo.MissionElemId != 0 && idElement == missionPlayerInfo.MissionElemId)
				{
					status = false;
					break;
				}
			}
		}
		else if (m_missionToAddList != null)
		{
			foreach (MissionPlayerInfo missionPlayerInfo in m_missionToAddList)
			{
				if (missionPlayerInfo.MissionElemId != 0 && idElement == missionPlayerInfo.MissionElemId)
				{
					status = false;
					break;
				}
			}
		}
		return status;
	}

	public MissionPlayerInfo GetElemMission(uint idElement)
	{
		//toutes les missions possibles sont dans la liste des missions en cours
		MissionPlayerInfo elemMission	= null;

		// Same search as IsElemNotInMission, but it returns the first owning mission or null.
		if (m_player != null)
		{
			foreach (MissionPlayerInfo missionPlayerInfo in m_player.listCurrentMissions)
			{
				if (missionPlayerInfo.MissionElemId != 0 && idElement == missionPlayerInfo.MissionElemId)
				{
					elemMission = missionPlayerInfo;
					break;
				}
			}
		}
		else if (m_missionToAddList != null)
		{
			foreach (MissionPlayerInfo missionPlayerInfo in m_missionToAddList)
			{
				if (missionPlayerInfo.MissionElemId != 0 && idElement == missionPlayerInfo.MissionElemId)
				{
					elemMission = missionPlayerInfo;
					break;
				}
			}
		}

		return elemMission;
	}

	public MissionPlayerInfo GetCurrentMissionPlayer(ulong missionPlayerID)
	{
		// Matches the per-player mission id, unlike the next method, which matches the model id.
		if (m_player != null && m_player.perfectMan != null && m_player.listCurrentMissions != null)
		{
			foreach (MissionPlayerInfo missionTmp in m_player.listCurrentMissions)
			{
				if (missionTmp.id == missionPlayerID)
				{
					return missionTmp;
				}
			}
		}
		return null;
	}

	public MissionPlayerInfo GetCurrentMissionPlayeryModelID(ulong missionModelID)
	{
		if (m_player != null && m_player.perfectMan != null && m_player.listCurrentMissions != null)
		{
			foreach (MissionPlayerInfo missionTmp in m_player.listCurrentMissions)
			{
				if (missionTmp.modelId == missionModelID)
				{
					return missionTmp;
				}
			}
		}

		return null;
	}
	
	/// Call when a fail/success timeline works
	public static bool OnTrigger(TriggerModel triggerModel)
	{
		// Returns false in every case; the effect is to let an INTRO mission start its intro on
		// the next UpdateMissions.
		bool launchOk				= false;

		MissionPlayerInfo player		= MissionsManager.Instance.GetCurrentMissionPlayer(triggerModel.associatedID);
		if (player != null && player.Status == MissionsConstants.MissionStatus.INTRO)
		{
			player.playIntro			= true;
			MissionsManager.Instance.RefreshMissions();
		}

		return launchOk;
	}

	
	public void EnableIntroTriggers(bool enable)
	{
		// Forwards the flag to every current mission; does nothing without a player.
		if (m_player == null)
		{
			return;
		}

		foreach (MissionPlayerInfo missionTmp in m_player.listCurrentMissions)
		{
			missionTmp.EnableIntroTrigger(enable);
		}
	}


	/// Return case missions count
	public int NbMission
	{
		get
		{
			// Counts current missions only, not waiting or pending ones.
			if (m_player != null && m_player.listCurrentMissions != null)
			{
				return m_player.listCurrentMissions.Count;
			}

			return 0;
		}
	}
	

	public int GetNbMissionVignette()
	{
		// Counts medallion missions; an INTRO one counts only while intros are enabled and its
		// intro type is not MAIL_BOX. Example: IN_MOTION, INTRO popup and INTRO MAIL_BOX give 2
		// with intros enabled and 1 without.
		int nbMissions				= 0;

        if (m_player != null && m_player.perfectMan != null && m_player.listCurrentMissions != null)
		{
			List<MissionPlayerInfo> missions = m_player.listCurrentMissions;

			for(int i = 0; i < missions.Count; i++)
			{
				MissionPlayerInfo info	= missions[i];
				
				if(info.ShowMedaillon)
				{
					if( info.Status != MissionsConstants.MissionStatus.INTRO 
						|| m_enableMissionsIntro 
						)
					{
						if (info.Status != MissionsConstants.MissionStatus.INTRO
					    	|| info.IntroType != MissionsConstants.IntroType.MAIL_BOX
					    	)
						{
							nbMissions++;
						}
					}
				}
			}
		}

		return nbMissions;
	}

	public int GetNextIndexMissionVignette(int startPoint)
	{
		// Uses the same filter as GetNbMissionVignette and returns the first shown index at or
		// after startPoint; Count when none remain, 0 without a player or character. Example:
		// [hidden, shown, shown] gives 1 from start 0 and 3 from start 3.
		int index					= 0;
		
		if (m_player != null && m_player.perfectMan != null)
		{
			List<MissionPlayerInfo> missions = m_player.listCurrentMissions;

			index					= missions.Count;

			for(int i = startPoint; i < missions.Count; i++)
			{
				MissionPlayerInfo info	= missions[i];
				
				if(info.ShowMedaillon)
				{
					if( info.Status != MissionsConstants.MissionStatus.INTRO 
					    || m_enableMissionsIntro 
					    )
					{
						if (info.Status != MissionsConstants.MissionStatus.INTRO
						    || info.IntroType != MissionsConstants.IntroType.MAIL_BOX
						    )
						{
							index		= i;
							break;
						}
					}
				}
			}
		}
		
		return index;
	}
	
	public void InitMissionFromServer(int missionMetaId, double timeStart, MissionsConstants.MissionStatus currentStatus, uint[] objectifValue, uint[] objectifTry, bool newobj, uint elemMissionId = 0, int consequencesBitSet = 0, bool isMissionVisible = false)
	{
		// Looks in normal missions first, then achievements; an unknown id is ignored without any
		// log.
		MissionModel mm				= MissionModel.MissionsList.Find(delegate (MissionModel obj) { return (int)obj.id == missionMetaId;});

		if (mm == null)
		{
			mm = MissionModel.AchievementList.Find(delegate (MissionModel achi) { return (int)achi.id == missionMetaId; });
		}

		if (mm != null)
		{
			bool canIntegrate				= true;

			// An obsolete mission is never restored; its replacement model, if any, is added as a
			// new mission with logging.
			if (mm.m_isObsoleteMission)
			{
				canIntegrate				= false;

				MissionModel mmWithoutObs	= MissionModel.GetMissionModelWithoutObsoleteMission(mm);

				if (mmWithoutObs != null)
				{
					AddMission(mmWithoutObs, true);
				}
			}
			else if (!mm.IsMissionCanBeIntegratedInGame())
			{
				canIntegrate				= false;
			}

		    if (canIntegrate)
			{
				MissionPlayerInfo mpi			= new MissionPlayerInfo(mm, timeStart, currentStatus, m_player, objectifValue, objectifTry, newobj, elemMissionId, consequencesBitSet, isMissionVisible);
	            
				// On attend qu'il passe l'init
				if(m_player == null || isMissionVisible == false)
				{
					m_missionToAddList.Add(mpi);
				}
				else
				{
					InitMissionManager(mpi);
				}
			}
			else
			{
				Debug.LogWarning("Remove mission " + mm.id + ": Not integrated in game !");
				// A rejected mission has its element sold off and its removal logged.
				if (elemMissionId != 0)
				{
					Main.Instance.TrashSellObject (elemMissionId, false);
				}
				ActionLoggerManager.instance.AddAction (new RemoveMissionLog((int)mm.id));
			}
		}
	}
	
	private void InitMissionManager(MissionPlayerInfo newMission)
	{
		if (m_player == null)
		{
			return;
		}

		// Achievements go straight to the player's list without a duplicate check.
		if(newMission.IsAchievement)
		{
			m_player.listAchievement.Add(newMission);
		} else
		{
			// CheckRequirementMission returns true for visible missions, so this reduces to "INTRO
			// and invisible": a visible INTRO mission is added directly, while an invisible one
			// always waits, and non-INTRO missions are added directly.
			if (newMission.Status == MissionsConstants.MissionStatus.INTRO
			    && (!CheckRequirementMission(newMission)	|| !newMission.IsVisible)
			    )
			{
				MissionAdd inTempoList			= new MissionAdd();
				inTempoList.waitingMission		= newMission;
				// sendWs false: missions restored from the server are not logged again.
				inTempoList.timeLaunch			= 1;
				inTempoList.sendWs				= false;
				m_missionRequirementsToCheckList.Add (inTempoList);
			}
			else if (!m_player.AddMissionPlayer(newMission))
			{
				Debug.LogError("Mission " + newMission.modelId + " already in player mission list");
			}

			RefreshMissions();
		}
	}
	
	public List<MissionPlayerInfo> GetInMotionMissionsList()
	{		
		List<MissionPlayerInfo> resultList = new List<MissionPlayerInfo>();
		if (m_player != null)
		{
			foreach (MissionPlayerInfo missionPlayerTmp in m_player.listCurrentMissions)
			{
				if (missionPlayerTmp.Status == MissionsConstants.MissionStatus.IN_MOTION)
				{
					resultList.Add(missionPlayerTmp);
				}
			}
		}

		
		return resultList;
	}

	public bool EmptyStore
	{
		get
		{
			// Reads pending missions before SetPlayer; true as soon as any mission reports
			// EmptyStore.
			List<MissionPlayerInfo> list	= null;

			if (m_player != null)
			{
				list						= m_player.listCurrentMissions;
			}
			else
			{
				list						= m_missionToAddList;
			}

			bool emptyStoreResult			= false;

			if (list != null && list.Count > 0)
			{
				// pour les missions presentes
				foreach (MissionPlayerInfo mission in list)
				{
					if (mission.EmptyStore)
					{
						emptyStoreResult = true;
						break;
					}
				}
			}
			
			return emptyStoreResult;
		}
	}

	public void Resynch()
	{
		// Drops the player and the pending and delayed lists; the requirement wait list is kept,
		// and Update does nothing more until SetPlayer runs again.
		m_player				= null;
		
		m_listToAdd.Clear();
		m_missionToAddList.Clear();
	}

	public List<MissionModel.SpecificItemInShop> GetSpecItemForShop(ShopModel.TYPE_SHOP2 specShop)
	{
		// Collects shop items of IN_MOTION missions for one shop; the same item can appear once
		// per mission.
		List<MissionModel.SpecificItemInShop> res	= new List<MissionModel.SpecificItemInShop>();
		
		if (m_player == null)
		{
			return res;
		}
		
		foreach (MissionPlayerInfo info in m_player.listCurrentMissions)
		{
			if (info.Status == MissionsConstants.MissionStatus.IN_MOTION)
			{
				foreach (MissionModel.SpecificItemInShop item in info.model.ListItemOnlyNow)
				{
					if (item.idShop == specShop)
					{
						res.Add(item);
					}
				}
			}
		}

		return res;
	}
	
	public bool GetMissionIdAndShopWithItemSpec(uint idItem, out ShopModel.TYPE_SHOP2 shop, out uint idMission, out int sheetIdx)
	{
		// Outputs are reset first so they hold defaults when no mission matches.
		shop								= ShopModel.TYPE_SHOP2.SHOP_NONE;
		idMission							= 0;
		sheetIdx							= 0;
		
		if (m_player == null)
		{
			return false;
		}

		foreach (MissionPlayerInfo info in m_player.listCurrentMissions)
		{
			if (info.Status == MissionsConstants.MissionStatus.IN_MOTION)
			{
				foreach (MissionModel.SpecificItemInShop item in info.model.ListItemOnlyNow)
				{
					for (int i = 0; i < item.idItems.Count; ++i)
					{
						// idItems and shopSheetIdx are parallel lists: the sheet index sits at the
						// same position as the matching item.
						if (item.idItems[i] == idItem)
						{
							shop		= item.idShop;
							sheetIdx	= item.shopSheetIdx[i];
							idMission	= info.modelId;

							return true;
						}
					}
				}
			}
		}
		
		return false;
	}

	
	/// <summary>
	/// One objective change reported to the server; CheckAchievements fills everything except type.
	/// </summary>
	public class ObjectiveInfo
	{
		public OBJECTIVE_CATEGORY				cat;
		public ulong							ID;
		public MissionsConstants.Objectif		type;
		public int								objectiveIndex;
		public List<uint>						instanceIDList;
	}
	
	public enum OBJECTIVE_CATEGORY
	{
		MISSION,
		ACHIEVEMENT,
	}
	
	/// Trigger event about what the player is wearing and update missions/achievement
	public List<ObjectiveInfo> ManageUseClothObjectives()
	{
		// Reads Main.Instance.Player rather than m_player; zero values in the clothes-set map are
		// skipped.
		List<ObjectiveInfo> listObjectif	= new List<ObjectiveInfo>();
		
		if (Main.Instance != null && Main.Instance.Player != null)
		{
			Dictionary<uint, uint> dicoCostumes		= Main.Instance.Player.currentClothesSets;
			
			if (dicoCostumes != null)
			{
				foreach (KeyValuePair<uint, uint> categWear in dicoCostumes)
				{
					if (categWear.Value != 0)
					{
						ElementModel elem			= Main.Instance.Player.GetWardrobeElemId(categWear.Value);
						
						if (elem != null)
						{
							List<ObjectiveInfo> listObj	= Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_USE, elem);
							if (listObj != null && listObj.Count > 0)
							{
								listObjectif.AddRange(listObj);
							}
						}
					}
				}
			}
		}
		
		return listObjectif;
	}

	/// Trigger event about the player's appearance (eyes, hairs, mouth, beard, head) as possessed and used
	public List<ObjectiveInfo> ManageAppearanceObjectives()
	{
		// Null item models are skipped; every other appearance item is reported both as possessed
		// and as used.
		List<ObjectiveInfo> listObjectif	= new List<ObjectiveInfo>();

		if (Main.Instance != null && Main.Instance.Player != null)
		{
			List<ItemModel> appearanceItems	= new List<ItemModel>();
			appearanceItems.Add(ItemModel.GetItemModel(Main.Instance.Player.currentEyes));
			appearanceItems.Add(ItemModel.GetItemModel(Main.Instance.Player.currentHairs));
			appearanceItems.Add(ItemModel.GetItemModel(Main.Instance.Player.currentMouth));
			appearanceItems.Add(ItemModel.GetItemModel(Main.Instance.Player.currentBeard));

			foreach (uint headItemId in Main.Instance.Player.currentHead.Values)
			{
				appearanceItems.Add(ItemModel.GetItemModel(headItemId));
			}

			foreach (ItemModel item in appearanceItems)
			{
				if (item != null)
				{
					List<ObjectiveInfo> listObj	= Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_POSSESS, item);
					if (listObj != null && listObj.Count > 0)
					{
						listObjectif.AddRange(listObj);
					}

					listObj						= Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_USE, item);
					if (listObj != null && listObj.Count > 0)
					{
						listObjectif.AddRange(listObj);
					}
				}
			}
		}

		return listObjectif;
	}
	
	/// Trigger event about what is owned (Tenue & gouttes & Toys)
	public List<ObjectiveInfo> ManagePossessObjectives()
	{
		// Starts from the appearance results, then adds furniture, fridge and wardrobe elements.
		List<ObjectiveInfo> listObjectif	= ManageAppearanceObjectives();

		if (Main.Instance != null && Main.Instance.Player != null)
		{
			// Furnitures
			foreach (ElementModel elem in Main.Instance.Player.FurnituresCave)
			{
				if (elem != null)
				{
					List<ObjectiveInfo> listObj	= Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_POSSESS, elem);
					if (listObj != null && listObj.Count > 0)
					{
						listObjectif.AddRange(listObj);
					}
				}
			}
			
			// Fridge
			foreach (ElementModel elem in Main.Instance.Player.FridgeElemModelList)
			{
				if (elem != null)
				{
					List<ObjectiveInfo> listObj	= Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_POSSESS, elem);
					if (listObj != null && listObj.Count > 0)
					{
						listObjectif.AddRange(listObj);
					}
				}
			}
			
			// Wardrobe
			foreach (ElementModel elem in Main.Instance.Player.ElemsWardrobe)
			{
				if (elem != null)
				{
					List<ObjectiveInfo> listObj	= Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_POSSESS, elem);
					if (listObj != null && listObj.Count > 0)
					{
						listObjectif.AddRange(listObj);
					}
				}
			}
			
			// Placed and on-scene objects are skipped in a friend's place, where
			// ManageObjectiveEvent would drop OBJECT_POSSESS events anyway.
			if (!Main.Instance.IsFriendPlace)
			{
				// Placed objects
				foreach (Element elem in Main.Instance.grid.elementList)
				{
					if (elem != null && elem.ElemModel != null)
					{
						List<ObjectiveInfo> listObj	= Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_POSSESS, elem.ElemModel);
						if (listObj != null && listObj.Count > 0)
						{
							listObjectif.AddRange(listObj);
						}
					}
				}
				
				// Object on scène
				if (Main.Instance.ListToPutOnScene != null)
				{
					foreach (Main.ElemOnScene elemOnScene in Main.Instance.ListToPutOnScene)
					{
						if (elemOnScene != null && elemOnScene.elem != null && elemOnScene.elem.ElemModel != null)
						{
							List<ObjectiveInfo> listObj = Instance.ManageObjectiveEvent (MissionsConstants.Objectif.OBJECT_POSSESS, elemOnScene.elem.ElemModel);
							if (listObj != null && listObj.Count > 0)
							{
								listObjectif.AddRange (listObj);
							}
						}
					}
				}
			}
		}
		
		return listObjectif;
	}

	 
	/// return true if the mission item is used
	public bool isMissionItem(uint _itemInstId)
	{
		if (m_player == null || m_player.listCurrentMissions == null)
		{
			return false;
		}

		// Iterates a copy of the player's list.
		List<MissionPlayerInfo> list		= new List<MissionPlayerInfo>(m_player.listCurrentMissions);
		foreach (MissionPlayerInfo info in list)
		{
			if (info.IsMissionItem(_itemInstId))
			{
				return true;
			}
		}
		
		return false;
	}

	public bool IsMissionAdded(MissionModel _missionModel)
	{
		if (_missionModel == null)
		{
			return false;
		}

		return IsMissionAdded(_missionModel.id);
	}

	public bool IsMissionAdded(uint _missionID)
	{
		// Checks current, pending, delayed and requirement-waiting missions by model id;
		// TrueForAll with != is true only when none match. Achievements are not checked.
		bool isAdded				= false;

		if (m_player != null && m_player.listCurrentMissions != null)
		{
			if (!m_player.listCurrentMissions.TrueForAll((obj) => {return obj.modelId != _missionID;}))
			{
				isAdded				= true;
			}
		}
		
		if (!isAdded && m_missionToAddList != null)
		{
			if (!m_missionToAddList.TrueForAll((obj) => {return obj.modelId != _missionID;}))
			{
				isAdded				= true;
			}
		}

		if (!isAdded && m_listToAdd != null)
		{
			if (!m_listToAdd.TrueForAll((obj) => {return obj.waitingMission.modelId != _missionID;}))
			{
				isAdded				= true;
			}
		}

		if (!isAdded && m_missionRequirementsToCheckList != null)
		{
			if (!m_missionRequirementsToCheckList.TrueForAll((obj) => {return obj.waitingMission.modelId != _missionID;}))
			{
				isAdded				= true;
			}
		}

		return isAdded;
	}

	public void RemoveAllMissions(bool _isGDCommand)
	{
		// Each list is cloned before iterating because RemoveMission removes entries from these
		// same lists; every removal is logged.
		if (m_listToAdd != null)
		{
			List<MissionAdd> listClone	= new List<MissionAdd>(m_listToAdd);

			foreach (MissionAdd info in listClone)
			{
				RemoveMission(info.waitingMission, true, _isGDCommand);
			}

			m_listToAdd.Clear();
		}
		
		if (m_missionToAddList != null)
		{
			List<MissionPlayerInfo> listClone	= new List<MissionPlayerInfo>(m_missionToAddList);
			
			foreach (MissionPlayerInfo info in listClone)
			{
				RemoveMission(info, true, _isGDCommand);
			}
			
			m_missionToAddList.Clear();
		}
		
		if (m_missionRequirementsToCheckList != null)
		{
			List<MissionAdd> listClone	= new List<MissionAdd>(m_missionRequirementsToCheckList);
			
			foreach (MissionAdd info in listClone)
			{
				RemoveMission(info.waitingMission, true, _isGDCommand);
			}
			
			m_missionRequirementsToCheckList.Clear();
		}

		if (m_player != null)
		{
			List<MissionPlayerInfo> listClone	= new List<MissionPlayerInfo>(m_player.listCurrentMissions);
			
			foreach (MissionPlayerInfo info in listClone)
			{
				RemoveMission(info, true, _isGDCommand);
			}
		}

		// Configs are rebuilt at once instead of on the next frame.
		RefreshConfigs(true);
	}

	public void RemoveMission(int _missionID, bool _sendWS, bool _isGDCommand)
	{
		// Lists are searched in order and the first list with a match wins; within a list the last
		// match wins. No match makes the final call a no-op.
		MissionPlayerInfo missionInfo	= null;
		
		if (m_listToAdd != null)
		{
			foreach (MissionAdd info in m_listToAdd)
			{
				if (info.waitingMission.modelId == _missionID)
				{
					missionInfo			= info.waitingMission;
				}
			}
		}
		
		if (missionInfo == null && m_missionToAddList != null)
		{
			foreach (MissionPlayerInfo info in m_missionToAddList)
			{
				if (info.modelId == _missionID)
				{
					missionInfo			= info;
				}
			}
		}
		
		if (missionInfo == null && m_missionRequirementsToCheckList != null)
		{
			foreach (MissionAdd info in m_missionRequirementsToCheckList)
			{
				if (info.waitingMission.modelId == _missionID)
				{
					missionInfo			= info.waitingMission;
				}
			}
		}
		
		if (missionInfo == null && m_player != null)
		{
			foreach (MissionPlayerInfo info in m_player.listCurrentMissions)
			{
				if (info.modelId == _missionID)
				{
					missionInfo			= info;
				}
			}
		}

		RemoveMission(missionInfo, _sendWS, _isGDCommand);
	}

	public void RemoveMission(MissionPlayerInfo _missionInfo, bool _sendWS, bool _isGDCommand)
	{
		if (_missionInfo == null)
		{
			return;
		}

		// GD-forced removals use a separate log type.
		if (_sendWS)
		{
			if (_isGDCommand)
			{
				ActionLoggerManager.instance.AddAction (new GDForceRemoveMissionLog((int)_missionInfo.model.id));
			}
			else
			{
				ActionLoggerManager.instance.AddAction (new RemoveMissionLog((int)_missionInfo.model.id));
			}
		}

		// The element is destroyed before any list is touched.
		_missionInfo.DestroyMissionElem(true);

		// Every entry with the same model id is removed from all three holding lists.
		if (m_listToAdd != null)
		{
			List<MissionAdd> listClone	= new List<MissionAdd>(m_listToAdd);
			
			foreach (MissionAdd info in listClone)
			{
				if (info.waitingMission.modelId == _missionInfo.modelId)
				{
					m_listToAdd.Remove(info);
				}
			}
		}
		
		if (m_missionToAddList != null)
		{
			List<MissionPlayerInfo> listClone	= new List<MissionPlayerInfo>(m_missionToAddList);
			
			foreach (MissionPlayerInfo info in listClone)
			{
				if (info.modelId == _missionInfo.modelId)
				{
					m_missionToAddList.Remove(info);
				}
			}
		}
		
		if (m_missionRequirementsToCheckList != null)
		{
			List<MissionAdd> listClone	= new List<MissionAdd>(m_missionRequirementsToCheckList);
			
			foreach (MissionAdd info in listClone)
			{
				if (info.waitingMission.modelId == _missionInfo.modelId)
				{
					m_missionRequirementsToCheckList.Remove(info);
				}
			}
		}

		if (m_player != null)
		{
			List<MissionPlayerInfo> listClone	= new List<MissionPlayerInfo>(m_player.listCurrentMissions);
			
			foreach (MissionPlayerInfo info in listClone)
			{
				if (info.modelId == _missionInfo.modelId)
				{
					// Current missions are forced to FINISH without logging, their triggers are
					// checked, and NextState then removes them from the player.
					info.Status		= MissionsConstants.MissionStatus.FINISH;
					info.NoLog		= true;
					info.CheckTriggers();
					Instance.NextState(info);
				}
			}
		}

		RefreshMissions();
	}

	public void GDForceSuccessMission(MissionPlayerInfo _missionInfo)
	{
		if (_missionInfo == null)
		{
			return;
		}
		
		_missionInfo.GDForceSuccessMission();
	}

	public void GDForceFailMission(MissionPlayerInfo _missionInfo)
	{
		if (_missionInfo == null)
		{
			return;
		}
		
		// The value 5 is written into the shared model, so this model then counts as blocking for
		// random picks and is skipped by auto-launch, which requires -1.
		_missionInfo.Status			= MissionsConstants.MissionStatus.FAIL;
		_missionInfo.model.missionStatus = 5;
		_missionInfo.NoLog			= true;
		ActionLoggerManager.instance.AddAction (new GDForceMissionResultLog((int)_missionInfo.model.id, 5));
		_missionInfo.CheckTriggers();
		Instance.RefreshMissions();
	}

	public void InitMissionsConsequenceAtStartup()
	{
		// Requires a player; reapplies accept consequences for missions already IN_MOTION when the
		// game starts.
		foreach(MissionPlayerInfo mpi in m_player.listCurrentMissions)
		{
			if (mpi.Status == MissionsConstants.MissionStatus.IN_MOTION && mpi.model.ConsequenceAccept != null)
			{
				foreach (ConsequenceModel cm in mpi.model.ConsequenceAccept)
				{
					cm.ApplyReconnexionConsequence(m_player.perfectMan);
				}
			}
		}
		
		m_updateMissions = true;
	}

    /// Check if it's possible to add another mission vignette depending on GD parameters
    /// (missionVignettesCountMax & missionTypeMaxCountList parameters)
    public bool CheckVignettesCountRequirement(MissionPlayerInfo toTest, ref string _info)
    {
        if (toTest == null)
        {
            return false;
        }

        // Visible missions already occupy their vignette, so they pass.
        if (toTest.IsVisible)
        {
            return true;
        }

        return CheckVignettesCountRequirement(toTest.model, ref _info);
    }

    public bool CheckVignettesCountRequirement(MissionModel toTest, ref string _info)
    {
        if (toTest == null)
        {
            return false;
        }

        // A model without a vignette is not limited.
        if (toTest.showVignette == false)
        {
            return true;
        }

        return CheckVignettesCountRequirement(toTest.mission_type, ref _info);
    }

    public int GetCurrentVignettesCount(MissionsConstants.MissionType _missionType)
    {
        // Requires a player; counts medallion missions of one type.
        int nbCurrMissionVignettes      = 0;

        foreach (MissionPlayerInfo info in m_player.listCurrentMissions)
        {
            if (info.ShowMedaillon)
            {
                if (info.Type == _missionType)
                {
                    ++nbCurrMissionVignettes;
                }
            }
        }

        return nbCurrMissionVignettes;
    }

    public bool CheckVignettesCountRequirement(MissionsConstants.MissionType missionType, ref string _info)
    {
        bool count                      = true;

        // Fails when the total medallion count reaches missionVignettesCountMax, or when the
        // per-type count reaches a non-negative per-type max. Example: max 5, three shown with two
        // RANDOM, RANDOM max 2 gives false.
        int maxNb                       = GDModel.instance.missionVignettesCountMax;
        int nbCurrMissionVignettes      = 0;

        int nbMissionTypes              = System.Enum.GetValues(typeof(MissionsConstants.MissionType)).Length;
        List<int> currMissionTypesCountList = new List<int>(nbMissionTypes);

        for (int i = 0; i < nbMissionTypes; ++i)
        {
            currMissionTypesCountList.Add(0);
        }

		foreach (MissionPlayerInfo info in m_player.listCurrentMissions)
		{
			if (info.ShowMedaillon)
			{
				// Indexed by the enum's integer value, so mission types must map to 0..count-1.
				currMissionTypesCountList[(int)info.Type] = currMissionTypesCountList[(int)info.Type] + 1;
				++nbCurrMissionVignettes;
			}
		}

        count                           = nbCurrMissionVignettes < maxNb;

        if (count)
        {
            int typeMax                 = GDModel.instance.missionTypeMaxCountList[(int)missionType];

            if (typeMax >= 0)
            {
                count                   = currMissionTypesCountList[(int)missionType] < typeMax;
            }
        }

        if (!count)
        {
            // The message cites only the global max, even when the per-type limit caused the
            // failure.
            _info                       = _info + "Vignettes count max reached (" + maxNb.ToString() + ")\n";
        }

        return count;
    }

    public bool IsActivitySkillEnabled()
    {
        // False if any mission past INTRO disables activity skills.
        bool isActivitySkillEnabled     = true;

        foreach (MissionPlayerInfo info in m_player.listCurrentMissions)
        {
            if (info.Status != MissionsConstants.MissionStatus.INTRO)
            {
                if (!info.isActivitySkillEnabled)
                {
                    isActivitySkillEnabled  = false;
                    break;
                }
            }
        }

        return isActivitySkillEnabled;
    }

	public bool IsActivityResultForced(ref ActivityModel.RESULT_TYPE _resultForcedType)
	{
		// Takes the first mission past INTRO that forces a result other than ALL; the ref value is
		// left untouched otherwise.
		bool forceResult = false;
		
		foreach (MissionPlayerInfo info in m_player.listCurrentMissions)
		{
			if (info.Status != MissionsConstants.MissionStatus.INTRO)
			{
				if (info.isActivityResultForced && info.activityResultForcedType != ActivityModel.RESULT_TYPE.ALL)
				{
					forceResult = true;
					_resultForcedType		= info.activityResultForcedType;
					break;
				}
			}
		}
		
		return forceResult;
	}

	private bool IsPMBusy()
	{
		// Busy while an activity is ending or while the character is grabbing or playing an
		// animation.
		bool isBusy					= false;

		if (m_player.perfectMan != null)
		{
			if (m_player.perfectMan.activityController != null && m_player.perfectMan.activityController.isActivityEnding)
			{
				isBusy				= true;
			}
			else if (m_player.perfectMan.aiController != null && m_player.perfectMan.aiController.currentBehavior != null)
			{
				if (m_player.perfectMan.aiController.currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.GRAB
					|| m_player.perfectMan.aiController.currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.PLAY_ANIM)
				{
					isBusy			= true;
				}
			}
		}

		return isBusy;
	}

	public void CheckAutoLaunchMissions()
	{
		// Skips models whose server status is not -1, models already added and obsolete models;
		// each remaining model is added with logging.
		List<MissionModel> autoLaunchlist	= MissionModel.GetAutoLaunchMissions();

		Log.Print("Start autoLaunch for " + autoLaunchlist.Count + " mission(s)", LogFilter.Missions);

		for (int i = 0; i < autoLaunchlist.Count; ++i)
		{
			if (autoLaunchlist[i].missionStatus != -1)
			{
				Log.Print("Skip autoLaunch missionId=" + autoLaunchlist[i].id + " coz mission serverStatus=" + autoLaunchlist[i].missionStatus, LogFilter.Missions);
				continue;
			}

			if (IsMissionAdded(autoLaunchlist[i].id))
			{
				Log.Print("Skip autoLaunch missionId=" + autoLaunchlist[i].id + " coz mission already added !", LogFilter.Missions);
				continue;
			}

			if (autoLaunchlist[i].m_isObsoleteMission)
			{
				Log.Print("Skip autoLaunch missionId=" + autoLaunchlist[i].id + " coz mission is obsolete", LogFilter.Missions);
				continue;
			}

			Log.Print("Add autoLaunch mission : " + autoLaunchlist[i].ToString(), LogFilter.Missions);
			AddMission(autoLaunchlist[i], true);
		}
	}

	/// <summary>
	/// Queue entry; timeLaunch holds Time.time seconds in m_listToAdd, while requirement-list
	/// entries set it to 0 or 1.
	/// </summary>
	public class MissionAdd
	{
		public MissionPlayerInfo			waitingMission;
		public double						timeLaunch;
		public bool							sendWs;

		public float GetRemainingTime()
		{
			// Seconds left before launch, clamped at 0. Example: timeLaunch 105 at Time.time 102
			// gives 3.
			float rTime						= (float)timeLaunch - Time.time;
			rTime							= Mathf.Max(0, rTime);

			return rTime;
		}
	}
}
