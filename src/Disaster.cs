/*
 * Runs one disaster (fire, flood or roaches) from the choice of a source element to cleanup,
 * through the states INACTIVE, START, PLAY, END and back to INACTIVE. CheckForLaunch rolls a
 * chance at a set interval. Start picks a source element, breaks it and builds an emission
 * schedule, then PlayIntro and OpenStartPopup show the intro and Play shows the rescue button.
 * While playing, Update sends the idle character toward disaster objects and calls UpdateSource,
 * which spawns objects in rings around the source. End, reached naturally or through a paid
 * Rescue, fades the objects, and OnRemove then resets everything, grants rewards and writes the
 * end log. The source element, the emission lists and m_disasterObjectList are shared by these
 * methods, and AddDisasterObject and RemoveDisasterObject keep the object list in step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Class for Disasters. That logic turn on around a disaster element (flood, fire).
/// </summary>
public class Disaster
{
	//--- Enums ---------------------------
	public enum DISASTER_STATE
	{
		/// <summary>
		/// Idle state: Start only acts from here, and CreateDisasterObject refuses to spawn in it.
		/// </summary>
		INACTIVE = 0,
		/// <summary>
		/// Source chosen and broken; the intro and popup run here, and Rescue or End are already
		/// accepted.
		/// </summary>
		START,
		/// <summary>
		/// Update steers the character and emits objects from the source only in this state.
		/// </summary>
		PLAY,
		/// <summary>
		/// Objects are fading out; Update returns to INACTIVE once the object list is empty, and no
		/// new objects can be created.
		/// </summary>
		END
	}

	//--- Attributes ----------------------

	DisasterModel	m_disasterModel;
	DISASTER_STATE	m_state = DISASTER_STATE.INACTIVE;
	/// <summary>
	/// Set by Start and cleared by Reset; OnEndAnimEnd only stops the disaster while it is set.
	/// </summary>
	bool			m_started = false;
	/// <summary>
	/// Seconds accumulated by CheckForLaunch toward model.m_disasterFrequency; zeroed on each
	/// check, by ResetlaunchTimer and by Reset.
	/// </summary>
	float			m_launchTimer = 0;
	/// <summary>
	/// Number of launch checks since the last successful Start; each one adds
	/// model.m_startChanceGrowth percent to the launch chance.
	/// </summary>
	int				m_launchTryCount = 0;
	/// <summary>
	/// Idle time of the character while playing, compared to GDModel decisionDuration; Reset does
	/// not clear it.
	/// </summary>
	float			m_DecisionTimer = 0f;

	// source
	Element						m_elemSource = null;
	/// <summary>
	/// True when the source no longer emits; ResetSource sets it, StartSource clears it, and
	/// UpdateSource does nothing while it is true.
	/// </summary>
	bool						m_isSourceEnd = false;
	/// <summary>
	/// Seconds since StartSource, compared to the schedule times and to model.m_sourceDurationMin.
	/// </summary>
	float						m_sourceTimer = 0;
	/// <summary>
	/// Objects still owed by the schedule; only spawns made in UpdateSource lower it.
	/// </summary>
	int							m_sourceEmissionCount = 0;
	/// <summary>
	/// Parallel to the interval list: entry i is how many objects to emit once m_sourceTimer
	/// reaches interval time i.
	/// </summary>
	List<int>					m_sourceEmissionCountList = new List<int>();
	List<float>					m_sourceEmissionIntervalList = new List<float>();
	float						m_sourceEmissionTimer;
	/// <summary>
	/// Next schedule slot to emit.
	/// </summary>
	int							m_sourceEmissionIdx = 0;
	/// <summary>
	/// Source kept for the end log and for the rescue repair; unlike m_elemSource it survives the
	/// Reset done by Stop, so OnRemove can still use it.
	/// </summary>
	Element						m_logSource = null;
	/// <summary>
	/// True when End came from Rescue; OnRemove reads it to skip rewards and log a RESCUE end.
	/// </summary>
	bool						m_rescue = false;
	/// <summary>
	/// Set by End so that the next OnRemove grants rewards and writes the end log once; cleared
	/// afterwards.
	/// </summary>
	bool						m_applyEnd = false;

	// element breaked reason of this disaster
	Dictionary<Element, int>		m_breakElemList = new Dictionary<Element, int>();

	// disaster element
	protected List<DisasterObject>	m_disasterObjectList = new List<DisasterObject>();

	//--- Accessors -----------------------
	public DISASTER_STATE state { get { return m_state; } }

	public Element elemSource { get { return m_elemSource; } }

	/// <summary>
	/// Objects still owed by the emission schedule, not counting those spawned when the source
	/// starts.
	/// </summary>
	public int emissionRemaining { get { return m_sourceEmissionCount; } }

	public DisasterModel model { get { return m_disasterModel; } }

	/// <summary>
	/// Type name for logs, or None when there is no model.
	/// </summary>
	public string DisasterTypeName
	{
		get
		{
			if (m_disasterModel != null)
			{
				return m_disasterModel.disasterType.ToString();
			}
			return "None";
		}
	}

	/// <summary>
	/// Breaks with the model's default break value, so a model is required.
	/// </summary>
	public void BreakElem(Element elem)
	{
		BreakElem(elem, model.m_breakValue);
	}

	/// <summary>
	/// Only a breakable element that is not yet broken is damaged. The value goes through
	/// DisasterAddUsury, and if that breaks the element, DisasterManager drops it. The value is
	/// summed per element into m_breakElemList, which Start clears and OnRemove sends with the end
	/// log, so two hits of 30 are logged as 60.
	/// </summary>
	public void BreakElem(Element elem, int breakValue)
	{
		if (elem != null && elem.ElemModel != null && elem.itemModel.breakable && !elem.isBroken)
		{
			bool breaked = elem.isBroken;
			elem.DisasterAddUsury(breakValue);
			if (elem.isBroken)
			{
				DisasterManager.instance.RemoveElem(elem);
			}

			if (!m_breakElemList.ContainsKey(elem))
			{
				m_breakElemList.Add(elem, breakValue);
			}
			else
			{
				m_breakElemList[elem] += breakValue;
			}
		}
	}

	/// <summary>
	/// Factory keyed on model.disasterType; each case casts the model to its matching subclass, so
	/// a model whose runtime type differs from its declared type throws InvalidCastException. An
	/// unknown type or a null model logs an error and returns null.
	/// </summary>
	public static Disaster CreateDisaster(DisasterModel disasterModel)
	{
		Disaster disaster = null;
		if(disaster == null && disasterModel != null)
		{
			switch (disasterModel.disasterType)
			{
				case DisasterModel.DISASTER_TYPE.FIRE : disaster = new FireDisaster((FireDisasterModel)disasterModel);	break;
				case DisasterModel.DISASTER_TYPE.FLOOD: disaster = new FloodDisaster((FloodDisasterModel)disasterModel);	break;
				case DisasterModel.DISASTER_TYPE.ROACHS : disaster = new RoachsDisaster((RoachsDisasterModel)disasterModel);	break;
			}
		}

		// if there is some unknown type
		if(disaster == null)
		{
			if (disasterModel != null)
			{
				Log.Error("Missing class for Disaster type : " + disasterModel.disasterType.ToString() + "(" + ((int)disasterModel.disasterType).ToString() + ")");
			}
			else
			{
				Log.Error("Missing disaster, disacter is null");
			}
		}
		return disaster;
	}

	public Disaster(DisasterModel disasterModel)
	{
		m_disasterModel = disasterModel;
	}

	/// <summary>
	/// Returns the disaster to idle: it removes all objects with zero duration, drops the source
	/// through SetSource(null), which also restores it and refills the emission count, and zeroes
	/// the launch counters. m_rescue, m_applyEnd, m_logSource and m_breakElemList are kept, and
	/// OnRemove relies on them after Stop. Always returns false.
	/// </summary>
	public virtual bool Reset()
	{
		RemoveAllDisasters();

		SetSource(null);
		m_state = DISASTER_STATE.INACTIVE;
		m_started = false;
		m_launchTimer = 0;
		m_launchTryCount = 0;

		return false;
	}

	/// <summary>
	/// Asks each object to disappear over the given number of seconds; looping over a copy keeps
	/// the loop valid if the list changes while objects disappear.
	/// </summary>
	protected virtual void RemoveAllDisasters(float duration = 0)
	{
		
		// Copy the list to not loose elants
		List<DisasterObject> disasterList = new List<DisasterObject>(m_disasterObjectList);

		// disapear obj
		foreach (DisasterObject e in disasterList)
		{
			e.Disapear(duration);
		}

		disasterList.Clear();
	}

	/// <summary>
	/// Per-frame step that returns true while the disaster is not INACTIVE. In PLAY it may give the
	/// character an order, advances the source, and calls End once the source is done and no object
	/// is left. In END it only waits for the object list to empty.
	/// </summary>
	public virtual bool Update()
	{
		if (m_state == DISASTER_STATE.PLAY)
		{
			// Decisions are made only when the character has no behaviour or is doing nothing, and
			// is standing still.
			if (Main.Instance.myPerfectMan.aiController.currentBehavior == null || 
			    Main.Instance.myPerfectMan.aiController.currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.DO_NOTHING)
			{
				if(!Main.Instance.myPerfectMan.isMoving)
				{
					m_DecisionTimer += Main.Instance.gameDeltaTime;

					// A disaster object on the character's own quarter triggers a decision at
					// once, without waiting for the timer.
					bool itemOnCurrQuarter = false;
					Quarter currentQuarter = Main.Instance.getQuarterAt(Main.Instance.myPerfectMan.position);
					List<Element> currentQuarterElementList = currentQuarter.ListElementOnQuarter;
					if (currentQuarterElementList != null)
					{
						foreach (Element p_el in currentQuarterElementList)
						{
							if (p_el != null)
							{
								if(p_el is DisasterObject)
								{
									itemOnCurrQuarter = true;
									break;
								}
							}
						}
					}
					if(m_DecisionTimer > GDModel.instance.decisionDuration || itemOnCurrQuarter)
					{
						// The timer restarts only on timed decisions, so while the character
						// stands on a disaster object a decision is made on every idle Update
						// call.
						if(!itemOnCurrQuarter)
							m_DecisionTimer = 0f;
						
						bool isActionAvailableOnCurrQuarter = false;

						if(disasterObjectCount > 0)
						{
							//First we try to get a search in the current quarter
							int doActionRoll = UnityEngine.Random.Range(0, 99);
							// Random.Range(0, 99) gives 0 to 98, so with no object underfoot 50 of
							// 99 rolls act; with one, the +10 means only rolls 0 to 39 act, 40 of
							// 99.
							if(itemOnCurrQuarter)
								doActionRoll += 10;

							if(doActionRoll < 50)
							{
								//There is objects of the disaster in the room
								int disasterObjectIndex = UnityEngine.Random.Range(0, disasterObjectCount);

								// One random object is tried. It must be usable and offer exactly
								// one launchable activity that CanUseElem accepts; that activity
								// is queued as a player command.
								if(m_disasterObjectList[disasterObjectIndex].itemModel.usable == true)
								{
									List<uint> possibleActivityIDs = ActivityModel.getActivityLaunchable(m_disasterObjectList[disasterObjectIndex].ElemModel);

									if(possibleActivityIDs.Count == 1 && ActivityModel.CanUseElem(possibleActivityIDs[0], m_disasterObjectList[disasterObjectIndex]))
									{
										Activity enqueueActivity = new Activity(possibleActivityIDs[0]);
										enqueueActivity.elemUsed = m_disasterObjectList[disasterObjectIndex];
										
										if(Main.Instance.myPerfectMan.aiController.StartBehavior(BehaviorModel.BEHAVIORS.PLAYER_COMMAND, enqueueActivity))
										{
											isActionAvailableOnCurrQuarter = true;
										}
									}
								}
							}
						}

						// Otherwise the character walks to a random reachable quarter in the
						// source's room, or, if there is none, to one from
						// GetRandReachableQuarter(currentQuarter, 3, 10, true).
						if(!isActionAvailableOnCurrQuarter)
						{
							Quarter randQuarter = Main.Instance.grid.GetRandReachableQuarterInRoom(currentQuarter, elemSource.roomId);
							if(randQuarter == null)
								randQuarter = Main.Instance.grid.GetRandReachableQuarter(currentQuarter, 3, 10, true);
							
							Main.Instance.myPerfectMan.GotoGround(randQuarter);
						}
					}
				}
			}

			UpdateSource();

			// End is called only when the source can emit no more and every object is gone; any
			// object still present keeps the disaster in PLAY.
			if(isSourceEnd || m_sourceEmissionCount <= 0)
			{
				if(disasterObjectCount == 0)
				{
					End();
				}
			}
		}
		else if (m_state == DISASTER_STATE.END)
		{
			// End faded the objects over a duration, so the return to INACTIVE waits until they
			// have left the list.
			if (disasterObjectCount == 0)
			{
				m_state = DISASTER_STATE.INACTIVE;
			}
		}

		return m_state != DISASTER_STATE.INACTIVE;
	}

	/// <summary>
	/// Only acts from INACTIVE. The current source is kept if still valid, otherwise FindSource
	/// picks a new one. The state is set to START before StartSource because CreateDisasterObject
	/// refuses to spawn while INACTIVE, so in the other order the first emission would be lost.
	/// Without a source, or when not INACTIVE, it warns and returns false.
	/// </summary>
	public virtual bool Start(bool force)
	{
		bool start = false;
		if (m_state == DISASTER_STATE.INACTIVE)
		{
			if (!haveSource || !IsValidSource(m_elemSource, force))
			{	
				FindSource(force);
			}

			if (haveSource)
			{
				m_launchTryCount = 0;
				m_state = DISASTER_STATE.START;
				m_started = true;
				m_breakElemList.Clear();

				StartSource();

				Log.Print("DISASTER: Start " + DisasterTypeName + "on item " + m_elemSource.itemId + " " + m_elemSource.name);

				return true;
			}
		}

		Log.Warn("DISASTER: Start " + DisasterTypeName + " Failed (no source)");

		return false;
	}

	/// <summary>
	/// Runs only in START. It jumps the camera, at zoom index 0, to the source. It then either
	/// plays the model's start animation with OnStartAnimEnd as the callback plus a sound for the
	/// type, or, when that animation or the character is missing, opens the start popup directly.
	/// </summary>
	public virtual void PlayIntro()
	{
		if (m_state == DISASTER_STATE.START)
		{
			Log.Print("DISASTER: PlayIntro");

			// Go to source
			if(m_elemSource != null)
			{
				CameraBehaviour camera = Camera.main.GetComponent<CameraBehaviour>();
				if (camera != null)
				{
					camera.SetZoomIndex(0);
					camera.GoToQuarterImmediately((int)m_elemSource.position.x, (int)m_elemSource.position.y);
				}
			}

			// play intro animation on perfect man
			AnimTagModel animTagModel = AnimTagModel.GetAnimTag(model.m_animStart);
			if (animTagModel != null && Main.Instance.myPerfectMan != null && Main.Instance.myPerfectMan.aiController != null)
			{
				Log.Print("DISASTER: PlayIntro anim " + model.m_animStart);
				// play animation on pefect man
				Main.Instance.myPerfectMan.aiController.PlayAnimTag(model.m_animStart, false,
					null,
					null,
					OnStartAnimEnd);

				switch (model.disasterType)
				{
					case DisasterModel.DISASTER_TYPE.ROACHS:
						SoundManager.Instance.PlaySFX("event_bugs");
						break;
					case DisasterModel.DISASTER_TYPE.FLOOD:
						SoundManager.Instance.PlaySFX("event_flood");
						break;
					case DisasterModel.DISASTER_TYPE.FIRE:
						SoundManager.Instance.PlaySFX("event_fire");
						break;
				}
			}
			else  // by default open popup at start
			{
				OpenStartPopup();
			}
		}
	}

	/// <summary>
	/// Animation callback; the popup opens only if the disaster is still in START.
	/// </summary>
	public int OnStartAnimEnd(bool isEnding, bool preload)
	{
		OpenStartPopup();

		return -1;
	}

	/// <summary>
	/// The state check stops a late callback from opening the popup after the disaster has moved
	/// on; the disaster itself is passed to the popup.
	/// </summary>
	public void OpenStartPopup(params object[] parameters)
	{
		if (m_state == DISASTER_STATE.START)
		{
			PopupManager.instance.OpenPopup("popup_disaster", this);
		}
	}

	/// <summary>
	/// Moves START to PLAY and shows the HUD rescue button with the model's rescue type and price;
	/// returns false from any other state.
	/// </summary>
	public virtual bool Play()
	{
		if(m_state == DISASTER_STATE.START)
		{
			Log.Print("DISASTER: In Motion");
			m_state = DISASTER_STATE.PLAY;

			// display hud button
			Main.Instance.hud.ShowDisasterButton(model.m_rescueType, model.m_rescuePrice);

			return true;
		}

		return false; 
	}

	/// <summary>
	/// Stops and resets first. Then, if End ran since the last removal, it pays XP and happiness
	/// only for a disaster that ended by itself, and writes the end log. A rescue also sets the
	/// stored source's usury to 0 and logs RESCUE instead of SELF. m_logSource is used here because
	/// Stop has already cleared m_elemSource.
	/// </summary>
	public virtual void OnRemove()
	{
		Stop();

		if (m_applyEnd)
		{
			// display gain
			if (Main.Instance.myPerfectMan != null)
			{
				if(!m_rescue)
				{
					Main.Instance.myPerfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.REMOVE_DISASTER_ALONE, model.getHoneyTrackDisasterName(), String.Empty, String.Empty), CharacterConstants.TYPE_GAINS.XP, model.m_gain_xp);
					Main.Instance.Player.perfectMan.evolveGaugeWithNotification(GDConst.GAUGES.HAPPINESS, model.m_gain_happiness);
				}
			}

			if (m_logSource != null)
			{
				EndDisasterLog.END_TYPE endType = EndDisasterLog.END_TYPE.SELF;
				if (m_rescue)
				{
					m_logSource.SetUsury(0, Main.Instance.UsuryTime);
					endType = EndDisasterLog.END_TYPE.RESCUE;
				}

				ActionLoggerManager.instance.AddAction(new EndDisasterLog(model.disasterID, m_logSource.ElemModel.id, endType, m_breakElemList));
			}
			m_logSource = null;
			m_applyEnd = false;
		}
	}

	/// <summary>
	/// Accepted from START or PLAY only. It flags the result for OnRemove, hides the rescue button
	/// and fades all objects over 0.5 s; the END state then waits in Update until they are gone.
	/// The end animation is played without a callback.
	/// </summary>
	public virtual void End(bool rescue = false)
	{
		if(m_state == DISASTER_STATE.PLAY || m_state == DISASTER_STATE.START)
		{
			Log.Print("DISASTER: Play End");
			m_state = DISASTER_STATE.END;

			m_applyEnd = true;
			m_rescue = rescue;

			Main.Instance.hud.HideDisasterButton();

			RemoveAllDisasters(0.5f);

			//play end animation
			if (model.m_animEnd > 0 && Main.Instance.myPerfectMan != null && Main.Instance.myPerfectMan.aiController != null)
			{
				// play animation on pefect man
				Main.Instance.myPerfectMan.aiController.PlayAnimTag(model.m_animEnd, false,
					null,
					null,
					null);

			}
		}
	}

	/// <summary>
	/// Stops only a disaster started since the last Reset, so repeated calls do nothing.
	/// </summary>
	public void OnEndAnimEnd(params object[] parameters)
	{
		if (m_started)
		{
			Stop();
		}
	}

	public virtual void Stop()
	{
		Log.Print("DISASTER: Stop");

		Main.Instance.hud.HideDisasterButton();
		Reset();
	}

	/// <summary>
	/// Needs a player, a START or PLAY state, and money at least equal to the rescue price. The
	/// price is reported as a negative money gain and End(true) follows. Example: a price of 200
	/// with 150 money fails and logs a warning.
	/// </summary>
	public virtual bool Rescue()
	{
		if (Main.Instance.Player != null)
		{
			if(m_state == DISASTER_STATE.START || m_state == DISASTER_STATE.PLAY)
			{
				int playerMoney = Main.Instance.Player.Money;

				if(model.m_rescuePrice <= playerMoney)
				{
					Log.Print("DISASTER: Rescue");
					
					Main.Instance.myPerfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.DISASTER_RESCUE, model.getHoneyTrackDisasterName(), String.Empty, String.Empty), CharacterConstants.TYPE_GAINS.MONEY, -model.m_rescuePrice);
					End(true);
					return true;
				}
			}
		}

		Log.Warn("DISASTER: Rescue Failed");

		return false;
	}

	public virtual void ResetlaunchTimer()
	{
		m_launchTimer = 0;
	}

	/// <summary>
	/// Accumulates game time and, every model.m_disasterFrequency seconds, finds a source and
	/// rolls. The chance is m_startChanceGrowth times the try count plus the source chance, against
	/// a roll of 0 to 99. Example: growth 5, three earlier tries and a source chance of 20 give 35,
	/// so rolls 0 to 34 launch. The try count rises on every check, including one that launches,
	/// and only Start resets it. A frequency of 0 or less never launches.
	/// </summary>
	public virtual bool CheckForLaunch()
	{
		bool launch = false;
		if(model != null && model.m_disasterFrequency > 0)
		{
			m_launchTimer += Main.Instance.gameDeltaTime;
			if (m_launchTimer > model.m_disasterFrequency)
			{
				m_launchTimer = 0;
				if (FindSource(false))
				{
					int chance = model.m_startChanceGrowth * m_launchTryCount;
					chance += GetSourceLaunchChance(false);
					int roll = UnityEngine.Random.Range(0, 100);
					if (chance > 0 && roll < chance)
					{
						launch = true;

						// equilibrage d'un instant ( reset pour pas que le prochain soit lancé de suite )
						chance =  GetSourceLaunchChance(false);
					}
				}
				m_launchTryCount++;
			}
		}
		return launch;
	}

	/// <summary>
	/// Find a source, correct.
	/// </summary>
    /// <param name="force">if set to <c>true</c> [force] object validity usury dirt check instead of index</param>
	public virtual bool FindSource(bool force)
	{
		// Fails while the game or its grid is not ready.
		if (Main.Instance == null || Main.Instance.grid == null)
		{
			return false;
		}

		// build source element candidate list
		List<Element> candidateList = new List<Element>();

		// Candidates come from the model's item id list and its type list; an element matching
		// both appears twice, which does not change the pick.
		List<uint> sourceList = model.GetSourceIDList();
		foreach (uint itemId in sourceList)
		{
			candidateList.AddRange(Main.Instance.grid.FindElementListByItemId(itemId));
		}

		List<uint> sourceType = model.GetSourceTypeList();
		foreach (uint sourceTypeId in sourceType)
		{
			candidateList.AddRange(Main.Instance.grid.GetElementTypeList(sourceTypeId));
		}

		// nothing to choose
		if (candidateList.Count == 0)
		{
			return false;
		}

		// choose source on candidate list
		SetSource(null);
		// Keeps the first candidate with the highest chance. Only chances above 0 count, so if
		// every candidate scores 0 the disaster has no source. Each new best is passed to
		// SetSource, which restores the previous best through ResetSource.
		int maxChance = 0;
		foreach (Element e in candidateList)
		{
			int chance = GetLaunchOnObjectChance(e, force);
			if (chance > maxChance)
			{
				maxChance = chance;
				SetSource(e);
			}
		}

		return haveSource;
	}

	/// <summary>
	/// Gets source's disaster lauch chance.
	/// </summary>
    /// <param name="force">if set to <c>true</c> [force] object validity usury dirt check instead of index</param>
	public virtual int GetSourceLaunchChance(bool force)
	{
		// Zero when there is no source.
		return GetLaunchOnObjectChance(m_elemSource, force);
	}

	/// <summary>
	/// Gets source's disaster lauch chance.
	/// </summary>
	/// <param name="source">The object wich source.</param>
	/// <param name="force">if set to <c>true</c> [force] object validity usury dirt check instead of index</param>
	public virtual int GetLaunchOnObjectChance(object source, bool force)
	{
		if (source == null)
		{
			return 0;
		}

		Element elem = source as Element;

		int chance = 0;
		// Non-elements, elements without an item model and invalid sources score 0.
		if (elem != null && elem.itemModel != null && IsValidSource(source, force))
		{
			float factor = 0f;
			// The chance grows linearly from m_startChanceMin to m_startChanceMax with how far
			// usury and dirt exceed their minimums, measured against the combined room above them.
			// Example: minimums 60 and 40 give an interval of 100; usury 80 and dirt 70 give (20 +
			// 30) / 100 = 0.5, and a chance range of 10 to 50 gives 10 + 20 = 30. The factor is
			// clamped only below, at 0.
			int interval = (100 - model.m_usuryMin) + (100 - model.m_dirtMin);
			if (interval > 0)
			{
				int usury = elem.GetCurrentUsury();
				// With force, a missing wear or dirt stat is treated as exactly at its minimum, so
				// it adds nothing instead of pulling the factor down.
				if (!elem.itemModel.breakable && force)
				{
					usury = model.m_usuryMin;
				}

				int dirt = elem.GetCurrentDirt();
				if (!elem.itemModel.dirty && force)
				{
					dirt = model.m_dirtMin;
				}

				factor = (usury - model.m_usuryMin) + (dirt - model.m_dirtMin);
				factor /= interval;
				if (factor < 0)
				{
					factor = 0;
				}
			}
			// With an interval of 0 or less the factor stays 0, and the chance is
			// m_startChanceMin.
			chance =  model.m_startChanceMin + (int)(factor * (model.m_startChanceMax - model.m_startChanceMin));
		}

		return chance;
	}

	/// <summary>
	/// return if the object can be disaster source,
	/// usury and dirt need to be valid, and the object needs to be in a room
	/// </summary>
    /// <param name="source">object to test</param>
    /// <param name="force">if set to <c>true</c> [force] object validity usury dirt check instead of index</param>
	public virtual bool IsValidSource(object source, bool force = false)
	{
		if (source == null)
		{
			return false;
		}

		// usury / dirty / stacking / has room
		Element elem = source as Element;
		// Non-elements, elements without an item model and elements whose roomId is uint.MaxValue
		// are rejected.
		if (elem == null || elem.itemModel == null || elem.roomId == uint.MaxValue)
		{
			return false;
		}

		// force accepts any element that passed the room check. Otherwise the item must be both
		// breakable and dirty, with usury and dirt at or above the model minimums.
		if (force || (elem.itemModel.breakable && elem.GetCurrentUsury() >= model.m_usuryMin
			       && elem.itemModel.dirty && elem.GetCurrentDirt() >= model.m_dirtMin))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Sets the source.
	/// </summary>
	/// <param name="source"> object wich source disaster </param>
	public virtual void SetSource(object source)
	{
		// ResetSource runs on both sides of the swap: first it restores the outgoing source, then
		// it restores the incoming one and resets the emission state. A non-Element source becomes
		// null.
		ResetSource();

		m_elemSource = source as Element;

		ResetSource();
	}

	/// <summary>
	/// Stops emission and refills the count from the model without building a schedule; a source
	/// that is an EditableObject is made working and visible again.
	/// </summary>
	public virtual void ResetSource()
	{
		m_isSourceEnd = true;
		m_sourceTimer = 0;

		m_sourceEmissionCount = model.m_sourceEmissionTotalCount;
		m_sourceEmissionCountList.Clear();
		m_sourceEmissionIntervalList.Clear();
		m_sourceEmissionIdx = 0;

		if (m_elemSource != null)
		{
			EditableObject editableObject = m_elemSource as EditableObject;
			if(editableObject != null)
			{
				editableObject.SetOutOfOrder(false);
				editableObject.SetVisible(true);
			}
		}

	}

	/// <summary>
	/// Opens the source: it clears the end flag, refills the count, marks the source out of order,
	/// breaks it with 100 and remembers it for the log. The initial spawn of
	/// m_sourceEmissionOnStart is not subtracted from m_sourceEmissionCount. It then builds the
	/// emission schedule as parallel time and count lists.
	/// </summary>
	public virtual void StartSource()
	{
		// cut off to control source
		m_isSourceEnd = false;
		m_sourceTimer = 0;

		m_sourceEmissionCount = model.m_sourceEmissionTotalCount;
		m_sourceEmissionCountList.Clear();
		m_sourceEmissionIntervalList.Clear();
		m_sourceEmissionIdx = 0;

		// object go out of order, and in storage
		EditableObject editableObject = m_elemSource as EditableObject;
		if(editableObject != null)
		{
			editableObject.SetOutOfOrder(true);
		}

		// breake with max usury
		BreakElem(m_elemSource, 100);
		m_logSource = m_elemSource;

		// first spawn
		SpawnDisastersFromSource(model.m_sourceEmissionOnStart);

		if (m_sourceEmissionCount > 0)
		{
			// create interval list
			// tweak time source to not very close from end, if it's short time-life
			float intervalMinPunch = 1f;
			float intervalMinTime = model.m_sourceDurationMin - intervalMinPunch;
			if(intervalMinTime < 0f)
			{
				intervalMinTime /= 2f;
			}

			// interval time on source
			float intervalPunch = (float)model.m_sourceDurationMin / (float)model.m_sourceEmissionTotalCount;

			// One object per slot, at times 1 + k × (duration / total). Example: duration 10 and
			// total 5 give slots at 1, 3, 5, 7 and 9, one object each. The loop stops when all
			// objects are placed or a time passes the duration, so the last slot can lie past it.
			int countPunch = 1;
			int remainingCount = model.m_sourceEmissionTotalCount;

			int index = 0;
			float time = 0f;
			while (remainingCount > 0 && time <= model.m_sourceDurationMin)
			{
				time = intervalMinPunch + intervalPunch * index;
				m_sourceEmissionIntervalList.Add(time);
				m_sourceEmissionCountList.Add(countPunch);

				remainingCount -= countPunch;
				index++;
			}

			// emission type, control count by emission
			if (model.m_sourceEmmissionType != DisasterModel.EMISSION_TYPE.LINEAIRE  &&  m_sourceEmissionIntervalList.Count > 1)
			{
				// listed emission, equalize count by emission
				// random interval time of the list
				// restart source count for mixing emission
				float lastTime = m_sourceEmissionIntervalList[m_sourceEmissionIntervalList.Count - 1];
				// Non-linear types merge slots: n − floor(sqrt(4n)) slots are removed at random
				// and their counts pooled in countPunch; for example 9 slots give 9 − 6 = 3
				// removals, leaving 6. After each removal, the slot now at that index, or the last
				// one, gets a random time between its neighbours, kept intervalPunch away from
				// each, or between 1 and the old last time at the ends.
				int changeCount = m_sourceEmissionIntervalList.Count - Mathf.FloorToInt(Mathf.Sqrt(m_sourceEmissionIntervalList.Count * 4));
				countPunch = 0;
				while (changeCount > 0)
				{
					int randIdxInterval = UnityEngine.Random.Range(0, m_sourceEmissionIntervalList.Count);
					m_sourceEmissionIntervalList.RemoveAt(randIdxInterval);
					countPunch += m_sourceEmissionCountList[randIdxInterval];
					m_sourceEmissionCountList.RemoveAt(randIdxInterval);
					changeCount--;

					if (randIdxInterval >= m_sourceEmissionIntervalList.Count)
					{
						randIdxInterval = m_sourceEmissionIntervalList.Count - 1;
					}
	
					float min = intervalMinPunch;
					float max = lastTime;

					if (randIdxInterval > 0)
					{
						min = m_sourceEmissionIntervalList[randIdxInterval - 1] + intervalPunch;
					}
					if (randIdxInterval < m_sourceEmissionIntervalList.Count - 1)
					{
						max = m_sourceEmissionIntervalList[randIdxInterval + 1] - intervalPunch;
					}
					m_sourceEmissionIntervalList[randIdxInterval] = min + (max - min) * UnityEngine.Random.value;
				}

				// repartir punchcount restant
				int count = m_sourceEmissionCountList.Count;
				if (count < 2)
				{
					return;
				}
				// ALEATOIRE hands each pooled object to a random slot.
				if (model.m_sourceEmmissionType == DisasterModel.EMISSION_TYPE.ALEATOIRE)
				{
					while (countPunch > 0)
					{
						int randIdxCount = UnityEngine.Random.Range(0, m_sourceEmissionCountList.Count);
						m_sourceEmissionCountList[randIdxCount]++;
						countPunch--;
					}
				}
				else if (model.m_sourceEmmissionType == DisasterModel.EMISSION_TYPE.DECROISSANT)
				{
					// DECROISSANT adds one object to each of the first count − 1 slots, then count
					// − 3, and so on, restarting at width 1 when the width reaches exactly 0, so
					// early slots gain most. A pass always runs its full width: with count 6 and
					// countPunch 2, slots 0 to 4 each get one.
					int step = 0;
					int stepCount = 1;
					while (countPunch > 0)
					{
						int actualCount = count - stepCount;
						if (actualCount == 0)
						{
							stepCount = 1;
							actualCount = 1;
						}
						for (int i = 0; i < actualCount; ++i)
						{
							m_sourceEmissionCountList[i]++;
							countPunch--;
						}

						step++;
						stepCount += 2;
					}
				}
				else if (model.m_sourceEmmissionType == DisasterModel.EMISSION_TYPE.CROISSANT)
				{
					int step = 0;
					int stepCount = 1;
					while (countPunch > 0)
					{
						// CROISSANT uses the same widths as DECROISSANT but fills them from the
						// last slot backward, so late slots grow fastest.
						int actualCount = count - stepCount;
						if (actualCount == 0)
						{
							stepCount = 1;
							actualCount = 1;
						}
						// Example: count 6 and width 5 fill slots 1 to 5.
						for (int i = actualCount - 1; i>=0; --i)
						{
							m_sourceEmissionCountList[count - 1 - i]++;
							countPunch--;
						}

						step++;
						stepCount += 2;
					}
				}
			}
		}
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="Disaster"/> have source.
	/// </summary>
	/// <value><c>true</c> if have source; otherwise, <c>false</c>.</value>
	public virtual bool haveSource { get { return m_elemSource != null; } }

	/// <summary>
	/// Seconds until m_sourceDurationMin is reached, never negative; 0 without a source.
	/// </summary>
	public virtual float sourceTimeLeft
	{
		get
		{
			float timeLeft = 0f;
			if (haveSource)
			{
				timeLeft = model.m_sourceDurationMin - m_sourceTimer;
				if (timeLeft < 0f)
				{
					timeLeft = 0f;
				}
			}
			return timeLeft;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Disaster"/> is source end.
	/// </summary>
	/// <value><c>true</c> if is source end; otherwise, <c>false</c>.</value>
	public virtual bool isSourceEnd { get { return m_isSourceEnd; }}

	/// <summary>
	/// Runs while the source emits. It advances m_sourceTimer and emits, in order, every slot whose
	/// time has passed, as long as the object cap allows. A slot that spawns fewer than its count
	/// keeps the rest and stops the loop, to be retried on the next call. Emission stops at
	/// m_sourceDurationMin.
	/// </summary>
	protected virtual void UpdateSource()
	{
		if (!m_isSourceEnd)
		{	
			m_sourceTimer += Main.Instance.gameDeltaTime;

			if (m_sourceEmissionCount > 0 && m_sourceEmissionIdx < m_sourceEmissionIntervalList.Count && m_sourceEmissionIdx >= 0)
			{
				// bug fix no disaster object on the room
				bool forceSpaw = false;

				// If every object is gone more than 0.3 s after the previous slot's time, the next
				// slot is emitted early, so the disaster does not sit empty; for example, previous
				// slot at 5 and timer at 5.4 with no objects.
				if (disasterObjectCount == 0 && m_sourceEmissionIdx > 0 
				    	&& m_sourceTimer - m_sourceEmissionIntervalList[m_sourceEmissionIdx - 1] > 0.3f) //0.3f magical value to fix bug
				{
					forceSpaw = true;
				}

				// for all the list of emission passed
				while ((m_sourceTimer >= m_sourceEmissionIntervalList[m_sourceEmissionIdx] || forceSpaw)
						&& disasterObjectCount < model.m_maxDisasterObj)
				{
					forceSpaw = false;

					int togo = 0;
					if(m_sourceEmissionIdx < m_sourceEmissionCountList.Count)
					{
						togo = m_sourceEmissionCountList[m_sourceEmissionIdx];
					}
					int spawned = SpawnDisastersFromSource(togo);
					m_sourceEmissionCount -= spawned;
					int remaining = togo - spawned;
					if (remaining > 0)
					{
						m_sourceEmissionCountList[m_sourceEmissionIdx] = remaining;
						break;
					}
					
					m_sourceEmissionIdx++;

					if (m_sourceEmissionCount <= 0 || (m_sourceEmissionIdx >= m_sourceEmissionIntervalList.Count))
					{
						break;
					}
				}
			}

			// we to stop controll for the source
			// to prevent forgive disaster
			if (m_sourceTimer >= model.m_sourceDurationMin)
			{
				// cut off
				m_isSourceEnd = true;
				// not brake another thing
				RemoveAllDisasters(3f);
				// emit remaining disasters
				if(m_sourceEmissionCount>0)
				{
					// At the duration, existing objects fade over 3 s and all objects still owed
					// are spawned in one call that does not lower m_sourceEmissionCount; with
					// m_isSourceEnd now set, Update can end the disaster once the objects are
					// gone.
					SpawnDisastersFromSource(m_sourceEmissionCount);
				}
			}
		}
	}

	/// <summary>
	/// Spawns disasters from source.
	/// </summary>
	/// <returns>The number of spawn disaster.</returns>
	/// <param name="count">Count.</param>
	protected virtual int SpawnDisastersFromSource(int count)
	{

		// Fire and flood aggregate into existing objects; roaches never do, so any roach object
		// makes a source cell full.
		bool aggregate = true;
		int spawned = 0;

		if (model.disasterType == DisasterModel.DISASTER_TYPE.ROACHS)
		{
			aggregate = false;
		}

		// Spreads outward wave by wave: wave 0 is the source footprint, each later wave the ring
		// one cell further out. Free cells of a wave are filled in random order, and the next wave
		// is tried only if this one spawned something. Returns how many spawns succeeded,
		// aggregations included.
		if (count > 0 && haveSource)
		{
			// find empty quarter, wave by wave
			bool filled = true;
			int wave = 0;
			List<Vector2> emptyQuarter = new List<Vector2>();
			while (filled && count > 0)
			{
				filled = false;
				emptyQuarter.Clear();

				if (wave == 0) // wave 0 : source cell
				{
					int objectWidth = (int)m_elemSource.width;
					int objectHeight = (int)m_elemSource.height;

					if (objectWidth <= 0)
					{
						objectWidth = 1;
					}
					if (objectHeight <= 0)
					{
						objectHeight = 1;
					}

					for (int x = 0; x < objectWidth; ++x)
					{
						for (int y = 0; y < objectHeight; ++y)
						{
							Vector2 pos = new Vector2(m_elemSource.position.x + x, m_elemSource.position.y + y);
							Quarter quarter = Main.Instance.getQuarterAt(pos);
							if (quarter != null)
							{
								bool isEmpty = true;

								List<Element> currentQuarterElementList = quarter.ListElementOnQuarter;
								if (currentQuarterElementList != null)
								{
									foreach (Element p_el in currentQuarterElementList)
									{
										if (p_el != null)
										{
											DisasterObject newObject = p_el as DisasterObject;
											if (newObject != null)
											{
												// A cell is full when it holds an object of size at
												// least 100 − m_sourceSizeOnStart; with 30, an
												// object of 70 blocks it, while one of 50 can still
												// grow.
												if ((newObject.disasterSize >= 100 - model.m_sourceSizeOnStart && aggregate)
												    || !aggregate)
												{
													isEmpty = false;
													break;
												}
											}
										}
									}
								}

								if (isEmpty)
								{
									emptyQuarter.Add(pos);
								}
							}
						}
					}
				}
				else
				{
					int objectWidth = (int)m_elemSource.width;
					int objectHeight = (int)m_elemSource.height;

					if (objectWidth <= 0)
					{
						objectWidth = 1;
					}
					if (objectHeight <= 0)
					{
						objectHeight = 1;
					}

					// The ring is the border of a square grown by the wave number on each side.
					// Example: a 1×1 source at (5,5) in wave 1 gives start (4,4) and end (6,6);
					// the rows cover x 4 to 6 at y 4 and 6, the sides x 4 and 6 at y 5, eight
					// cells in all.
					objectWidth = (int)m_elemSource.width + wave * 2 - 1;
					objectHeight = (int)m_elemSource.height + wave * 2 - 1;

					int startPosX = (int)m_elemSource.position.x - wave;
					int startPosY = (int)m_elemSource.position.y - wave;

					int endPosX = startPosX + objectWidth;
					int endPosY = startPosY + objectHeight;

					// first row
					for (int x = 0; x <= objectWidth; ++x)
					{
						// Ring cells use the size test whatever the aggregate flag is.
						Vector2 pos = new Vector2(startPosX + x, startPosY);
						Quarter quarter = Main.Instance.getQuarterAt(pos);
						if (quarter != null)
						{
							bool isEmpty = true;

							List<Element> currentQuarterElementList = quarter.ListElementOnQuarter;
							if (currentQuarterElementList != null)
							{
								foreach (Element p_el in currentQuarterElementList)
								{
									if (p_el != null)
									{
										DisasterObject newObject = p_el as DisasterObject;
										if (newObject != null)
										{
											if (newObject.disasterSize >= 100 - model.m_sourceSizeOnStart)
											{
												isEmpty = false;
												break;
											}
										}
									}
								}
							}

							if (isEmpty)
							{
								emptyQuarter.Add(pos);
							}
						}

						pos = new Vector2(startPosX + x, endPosY);
						quarter = Main.Instance.getQuarterAt(pos);
						if (quarter != null)
						{
							bool isEmpty = true;

							List<Element> currentQuarterElementList = quarter.ListElementOnQuarter;
							if (currentQuarterElementList != null)
							{
								foreach (Element p_el in currentQuarterElementList)
								{
									if (p_el != null)
									{
										DisasterObject newObject = p_el as DisasterObject;
										if (newObject != null)
										{
											if (newObject.disasterSize >= 100 - model.m_sourceSizeOnStart)
											{
												isEmpty = false;
												break;
											}
										}
									}
								}
							}
							if (isEmpty)
							{
								emptyQuarter.Add(pos);
							}
						}

					}

					// second row
					for (int y = 1; y <= objectHeight - 1; ++y)
					{
						Vector2 pos = new Vector2(startPosX, startPosY + y);
						Quarter quarter = Main.Instance.getQuarterAt(pos);
						if (quarter != null)
						{
							bool isEmpty = true;

							List<Element> currentQuarterElementList = quarter.ListElementOnQuarter;
							if (currentQuarterElementList != null)
							{
								foreach (Element p_el in currentQuarterElementList)
								{
									if (p_el != null)
									{
										DisasterObject newObject = p_el as DisasterObject;
										if (newObject != null)
										{
											if (newObject.disasterSize >= 100 - model.m_sourceSizeOnStart)
											{
												isEmpty = false;
												break;
											}

										}
									}
								}
							}
							
							if (isEmpty)
							{
								emptyQuarter.Add(pos);
							}
						}

						pos = new Vector2(endPosX, startPosY + y);
						quarter = Main.Instance.getQuarterAt(pos);
						if (quarter != null)
						{
							bool isEmpty = true;

							List<Element> currentQuarterElementList = quarter.ListElementOnQuarter;
							if (currentQuarterElementList != null)
							{
								foreach (Element p_el in currentQuarterElementList)
								{
									if (p_el != null)
									{
										DisasterObject newObject = p_el as DisasterObject;
										if (newObject != null)
										{
											if (newObject.disasterSize >= 100 - model.m_sourceSizeOnStart)
											{
												isEmpty = false;
												break;
											}

										}
									}
								}
							}

							if (isEmpty)
							{
								emptyQuarter.Add(pos);
							}
						}
					}
				}

				// spawn disaster object on empty quarter
				while (count > 0 && emptyQuarter.Count > 0)
				{
					// A random free cell is taken; a failed creation just removes it from this
					// wave.
					int rand = UnityEngine.Random.Range(0, emptyQuarter.Count);
					Vector2 quarterPos = emptyQuarter[rand];
					emptyQuarter.RemoveAt(rand);

					// The size is passed to the overload that also takes the aggregate flag
					// computed above.
					if (CreateDisasterObject(quarterPos, model.m_sourceSizeOnStart, aggregate))
					{
						filled = true;
						spawned++;
						count--;
					}
				}

				wave++;
			}
		}

		return spawned;
	}

	//--- Disaster Object
	public virtual int disasterObjectCount { get { return m_disasterObjectList.Count; } }

	/// <summary>
	/// Unlinks the object from this disaster and drops it from the list, then destroys it unless
	/// destroy is false.
	/// </summary>
	public virtual void RemoveDisasterObject(DisasterObject disasterObject, bool destroy = true)
	{
		disasterObject.disaster = null;
		m_disasterObjectList.Remove(disasterObject);

		if (destroy)
		{
			GameObject.Destroy(disasterObject);
		}
	}

	/// <summary>
	/// Null is ignored; the object gets a back-reference to this disaster.
	/// </summary>
	public virtual void AddDisasterObject(DisasterObject disasterObject)
	{
		if (disasterObject != null)
		{
			disasterObject.disaster = this;
			m_disasterObjectList.Add(disasterObject);
		}
	}

	/// <summary>
	/// Uses the model's initial size.
	/// </summary>
	public virtual bool CreateDisasterObject(Vector2 spawnPos, bool aggregate = true)
	{
		return CreateDisasterObject(spawnPos, model.m_disasterSizeInit, aggregate);
	}

	/// <summary>
	/// Refuses without a model, in INACTIVE or END, or at the object cap. With aggregate, the first
	/// disaster object on the cell grows by size instead, which counts as success without adding an
	/// object. Otherwise a random item from the model list is placed, provided it is of DISASTER
	/// type, and registered with the given size. A size of 0 becomes 1.
	/// </summary>
	public virtual bool CreateDisasterObject(Vector2 spawnPos, int size, bool aggregate = true)
	{
		if (model == null
			|| state == DISASTER_STATE.INACTIVE
			|| state == DISASTER_STATE.END
			|| disasterObjectCount >= model.m_maxDisasterObj)
		{
			return false;
		}

		if (size == 0)
		{
			size = 1;
		}

		// get the quarter where to spawn
		Quarter quarter = Main.Instance.getQuarterAt(spawnPos);
		if (quarter == null)
		{
			return false;
		}

		// try to evolve
		if (aggregate)
		{
			List<Element> currentQuarterElementList = quarter.ListElementOnQuarter;
			if (currentQuarterElementList != null)
			{
				foreach (Element p_el in currentQuarterElementList)
				{
					if (p_el != null)
					{
						DisasterObject newObject = p_el as DisasterObject;
						if (newObject != null)
						{
							newObject.EvolveSize(size);
							return true;
						}
					}
				}
			}
		}

		// pick disaster element
		List<uint> itemIdList = model.GetDisasterItemIDList();
		if (itemIdList == null || itemIdList.Count == 0)
		{
			return false;
		}

		int rand = UnityEngine.Random.Range(0, itemIdList.Count);
		uint itemId = itemIdList[rand];
		ItemModel preyItemModel = ItemModel.GetItemModel(itemId);
		if (preyItemModel == null || preyItemModel.itemTypeId != (uint)ItemModel.ItemType.DISASTER)
		{
			return false;
		}

		// pick random orientation
		int randRot = UnityEngine.Random.Range(0, 2);
		// Range(0, 2) picks index 0 or 1.
		string orientation = Const.ORIENTATION_STATES[randRot];

		// spawn
		DisasterObject disasterObject = (DisasterObject)Main.Instance.AddItemModel(preyItemModel, orientation, spawnPos, false);
		// A failed AddItemModel returns false; the cast throws if the placed item is not a
		// DisasterObject.
		if(disasterObject != null)
		{
			AddDisasterObject(disasterObject);
			disasterObject.disasterSize = (int)size;
			return true;
		}

		return false;
	}

}
