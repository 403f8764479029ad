/*
 * Runs one disaster at a time for the scene. A lazily created singleton component holds one
 * Disaster per DisasterModel.DISASTER_TYPE, polls them each frame for a launch, and keeps a start
 * as pending while the AI is busy or edition mode is on. Starting a disaster switches the UI and
 * AI into disaster mode, then walks outward from the source element's room through doors,
 * recording each room's door distance and its unbroken elements. GetRndElement picks a room with a
 * weight that falls with that distance and returns a random element from it, and AddElem and
 * RemoveElem keep these lists current while the disaster runs.
 */
using UnityEngine;
using System.Collections.Generic;
using static GDConst;

public class DisasterManager : MonoBehaviour {

	/// <summary>
	/// Set by the instance getter, which also runs Init; IsInit reports whether it exists yet.
	/// </summary>
	private static DisasterManager m_instance;
	private Disaster m_currentDisaster;
	/// <summary>
	/// A disaster refused by CanBeStarted waits here, and CheckForNewDisaster retries it each frame
	/// before polling the others.
	/// </summary>
	private Disaster m_nextDisaster;
	/// <summary>
	/// One Disaster per enum value, filled by Init; every entry is Reset when a disaster stops.
	/// </summary>
	private Dictionary<DisasterModel.DISASTER_TYPE, Disaster> m_disasterList = new Dictionary<DisasterModel.DISASTER_TYPE, Disaster>();

    /// <summary>
    /// Reconnection state read by OnReconnexion; a source id of 0 or less skips the damage step
    /// there.
    /// </summary>
    public int reco_SourceID = -1;
    public bool reco_InMotion;
    public DisasterModel.DISASTER_TYPE reco_DisasterType;

    /// <summary>
    /// Makes isDisaster false even while a disaster runs, which pauses element tracking and removes
    /// that block from CanBeStarted.
    /// </summary>
    public bool lockDisaster;

	public Disaster nextDisaster
	{
		get { return m_nextDisaster;  }
		set { m_nextDisaster = value; }
	}

	/// <summary>
	/// Every accepted element in the reached rooms, broken or not; this is the fallback pool for
	/// GetRndElement.
	/// </summary>
	private List<Element> m_elemList = new List<Element>();
	/// <summary>
	/// Set once InitElemList has run for a disaster; AddElem and RemoveElem do nothing before that.
	/// </summary>
	private bool m_isElemListInit = false;
	/// <summary>
	/// Parallel to m_roomWeightList: the candidate rooms that still hold unbroken elements, in the
	/// order their running weight sums were appended.
	/// </summary>
	private List<uint> m_roomIDList = new List<uint>();
	private List<int> m_roomWeightList = new List<int>();
	/// <summary>
	/// Room id to door distance from the source room, which counts as 1; each room one door further
	/// gets one more.
	/// </summary>
	private Dictionary<uint, int> m_roomIDWeightList = new Dictionary<uint, int>();
	/// <summary>
	/// Per room, the unbroken elements a disaster can target.
	/// </summary>
	private Dictionary<uint, List<Element>> m_roomIDBreakableElemList = new Dictionary<uint, List<Element>>();
	/// <summary>
	/// Largest door distance found by InitElemList; ComputeRoomsWeights raises it to 1 when it is
	/// not positive, so it never divides by zero.
	/// </summary>
	private int m_maxRoomWeight;

	public static DisasterManager instance
	{
		get
		{
			// Created on first access as a component of the Main object and initialised at once,
			// so the disaster table is filled before any caller uses it.
			if (m_instance == null)
			{
				GameObject gameObject = Main.Instance.gameObject;
				if (gameObject != null)
				{
					m_instance = gameObject.AddComponent<DisasterManager>();
					m_instance.Init();
				}
				else
				{
					Debug.LogError("Game scene not found in DisasterManager instance");
				}

			}

			return m_instance;
		}

	}

	public static bool IsInit()
	{
		return m_instance != null;
	}


	public void Init()
	{
		m_disasterList.Clear();
		// A second call clears the table first, so entries are replaced rather than added twice.
		foreach (DisasterModel.DISASTER_TYPE type in System.Enum.GetValues(typeof(DisasterModel.DISASTER_TYPE)))
		{
			m_disasterList.Add(type, Disaster.CreateDisaster(DisasterModel.GetPrototype(type)));
		}
	}


	void Update()
	{
		// While a disaster runs, its Update returning false ends it; otherwise new disasters are
		// looked for only when the player's IADISABLE state is off.
		if (m_currentDisaster != null)
		{
			if (!m_currentDisaster.Update())
			{
				StopDisaster();
			}
		}
		else if (Main.Instance!= null && Main.Instance.Player != null && !Main.Instance.Player.GetState(PMState.TYPE.IADISABLE))
			{
            CheckForNewDisaster();
			}
    }


	/// <summary>
	/// Looks the type up in the table; force and sendWS are passed on unchanged to StartDisaster.
	/// </summary>
	public bool StartDisasterType(DisasterModel.DISASTER_TYPE type, bool force = true, bool sendWS = true)
	{
		if (m_disasterList != null && m_disasterList.ContainsKey(type))
		{
			Log.Print("DISASTER MANAGER: StartDisasterType " + type + "", Log.ErrorLevel.INFO);
			Disaster disaster = m_disasterList[type];
			return StartDisaster(disaster, force, sendWS);
		}

		Log.Error("DISASTER MANAGER: StartDisasterType " + type + " failed (unknown type)", Log.ErrorLevel.INFO);
		return false;
	}

	public bool StartDisaster(Disaster disaster, bool force = true, bool sendWS = true)
	{
		if (disaster == null)
		{
			return false;
		}

		// When refused, the disaster is kept as pending instead of dropped, so it starts once the
		// AI is free.
		if (!CanBeStarted())
		{
			m_nextDisaster = disaster;
			Log.Warn("DISASTER MANAGER: StartDisaster reported (pm is busy)", Log.ErrorLevel.INFO);
			return false;
		}

		// Cleared before Start, so a pending disaster that now fails to start is not retried.
		m_nextDisaster = null;

		if (disaster != null && disaster.Start(force))
		{
			Log.Print("DISASTER MANAGER: StartDisaster " + disaster.DisasterTypeName + " OK", Log.ErrorLevel.INFO);
            EnableDisasterMod(true, disaster);
            disaster.PlayIntro();
            // m_currentDisaster must be set before InitElemList, which returns early without a
            // current disaster, and before AddElem runs, which needs isDisaster true.
            m_currentDisaster = disaster;
            InitElemList();
            // reset des timers des autres disasters
            foreach (KeyValuePair<DisasterModel.DISASTER_TYPE, Disaster> keyValue in m_disasterList)
            {
                // The started disaster's own launch timer is reset too, since the loop does not
                // skip it.
                if (keyValue.Value != null)
                    keyValue.Value.ResetlaunchTimer();
            }

            if (sendWS)
                ActionLoggerManager.instance.AddAction(new StartDisasterLog(currentDisaster.model, m_currentDisaster.elemSource.ElemModel.id));

            // The AI is told the type as its integer value in text form.
            int intPersistentState = (int)disaster.model.disasterType;
            Main.Instance.myPerfectMan.aiController.StartedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.DISASTER, intPersistentState.ToString());
            return true;
		}

		return false;
	}

	private void ShareDisaster(DisasterModel.DISASTER_TYPE disasterType)
	{
	}
    
    public void StopDisaster()
	{
		if (m_currentDisaster == null)
		{
			return;
		}

        // The AI is told first, while m_currentDisaster is still readable.
        int intPersistentState = (int)m_currentDisaster.model.disasterType;
        Main.Instance.myPerfectMan.aiController.StoppedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.DISASTER, intPersistentState.ToString());

        Log.Print("DISASTER MANAGER: StopDisaster " + m_currentDisaster.DisasterTypeName, Log.ErrorLevel.INFO);
		// Only these three types have a sound to stop; other types stop none.
		switch (m_currentDisaster.model.disasterType)
		{
			case DisasterModel.DISASTER_TYPE.ROACHS: SoundManager.Instance.StopSFX("event_bugs"); break;
			case DisasterModel.DISASTER_TYPE.FLOOD: SoundManager.Instance.StopSFX("event_flood"); break;
			case DisasterModel.DISASTER_TYPE.FIRE: SoundManager.Instance.StopSFX("event_fire"); break;
		}
		ShareDisaster(m_currentDisaster.model.disasterType);

        Main.Instance.myPerfectMan.aiController.StoppedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.DISASTER, m_currentDisaster.model.disasterType.ToString());
        
        // Order: the disaster cleans up, disaster mode is switched off, the slot is cleared, and
        // then every disaster, including this one, is Reset.
        m_currentDisaster.OnRemove();
        EnableDisasterMod(false, null);
        m_currentDisaster = null;

        ResetDisasters();
    }

	public bool isDisaster
	{
		get { return m_currentDisaster != null && !lockDisaster; }
	}

	/// <summary>
	/// Zero when no disaster runs.
	/// </summary>
	public int CutDownRadius
	{
		get
		{
			int radius = 0;
			if (m_currentDisaster != null)
			{
				radius = m_currentDisaster.model.m_cutDownRadius;
			}
			return radius;
		}
	}

	/// <summary>
	/// One when no disaster runs.
	/// </summary>
	public int CutDownCountMax
	{
		get
		{
			int cutDownCountMax = 1;
			if (m_currentDisaster != null)
			{
				cutDownCountMax = m_currentDisaster.model.m_cutDownCountMax;
			}
			return cutDownCountMax;
		}
	}

	public Disaster currentDisaster
	{
		get { return m_currentDisaster; }
	}

	private void ResetDisasters()
	{
		foreach (KeyValuePair<DisasterModel.DISASTER_TYPE, Disaster> keyValue in m_disasterList)
		{
			if (keyValue.Value != null)
				keyValue.Value.Reset();
		}
	}

	/// <summary>
	/// Skipped in a friend's place. The pending disaster is tried first, and StartDisaster returns
	/// false on null; failing that, the first disaster whose CheckForLaunch is true and that starts
	/// wins. Each candidate refused by CanBeStarted overwrites m_nextDisaster, so the last one
	/// refused becomes pending.
	/// </summary>
	private void CheckForNewDisaster()
	{
		if (!Main.Instance.IsFriendPlace && !StartDisaster(m_nextDisaster))
		{
			foreach (KeyValuePair<DisasterModel.DISASTER_TYPE, Disaster> keyValue in m_disasterList)
			{
				if (keyValue.Value != null)
				{
					if (keyValue.Value.CheckForLaunch())
					{
						if (StartDisaster(keyValue.Value, false))
						{
							break;
						}
					}

				}
			}
		}
	}
    /// <summary>
    /// With enable true, disaster mode starts: IADISABLE is set, the disaster GUI config is added
    /// and the wanted item cleared. With false the cursor and HUD are restored, the config removed
    /// and, at ORANGE happiness with no wanted item, a new one computed. Both paths close the
    /// choice circle and refresh the mission GUI.
    /// </summary>
    public void EnableDisasterMod(bool enable, Disaster nextDisaster = null)
    {
        Log.Print("DISASTER MANAGER: EnableDisasterMod " + enable, Log.ErrorLevel.INFO);
        if (Main.Instance.myPerfectMan != null && Main.Instance.myPerfectMan.aiController != null)
        {
            Main.Instance.myPerfectMan.PlayerInfo.SetBitState(PMState.TYPE.IADISABLE, enable);
        }

        Main.Instance.cursor.CloseChoiceCircle();
        if (!enable)
        {
		    // reset des cursors
		    Main.Instance.cursor.SetRegularCursor();
		    Main.Instance.cursor.LockAnimState(false);
		    Main.Instance.hud.HideDisasterButton();

		    GUIManager.Instance.RemoveGuiConfig(GetGUIConfig());
		    Main.Instance.hud.Freeze(false);

			var playerPersoData = Main.Instance.myPerfectMan.PlayerInfo;
			if (playerPersoData.GetHappinessState() == HAPPINESS_STATE.ORANGE
				&& Main.Instance.myPerfectMan.aiController.ItemWanted == null)
			{
				Main.Instance.myPerfectMan.aiController.SetItemWanted(Main.Instance.myPerfectMan.aiController.ComputeItemWanted(), false);
			}
        }
        else
        {
            GUIManager.Instance.AddGuiConfig(GetGUIConfig());
            Main.Instance.myPerfectMan.aiController.SetItemWanted(null, false);
        }
		Main.Instance.hud.UpdateGUIMission();
	}

	/// <summary>
	/// While a disaster is active, calls ResetElemUnder on each DisasterObject in the quarter's
	/// element list.
	/// </summary>
	public void UpdateQuarterInfo(Quarter quarter)
	{
		if (isDisaster)
		{
			if(quarter != null)
			{
				List<Element> elements = quarter.ListElementOnQuarter;
				if(elements != null)
				{
					foreach (Element elem in elements)
					{
						if (elem != null && elem is DisasterObject)
						{
							DisasterObject disasterObject = elem as DisasterObject;
							disasterObject.ResetElemUnder();
						}
					}
				}

			}
		}
	}

	/// <summary>
	/// Ignored unless a disaster is active, the lists are built and InitElemList reached the
	/// element's room; a room id of uint.MaxValue means the element has no room.
	/// </summary>
	public void RemoveElem(Element elem)
	{
		if (isDisaster && IsElementAccepted(elem))
		{
			uint room = elem.roomId;
            if (room == uint.MaxValue)
            {
                return;
            }
            // si on l'avait deja pas dans la liste...
            if (m_isElemListInit == false)
                return;
			if (m_roomIDWeightList.ContainsKey(room)) // si on avait bien ajoute la room au computing
				{
				m_elemList.Remove(elem);
                // on le supprime de la liste des elemeents cassables de sa piece (si il etait dedans)
                if (m_roomIDBreakableElemList.ContainsKey(room) && m_roomIDBreakableElemList[room] != null && m_roomIDBreakableElemList[room].Remove(elem))
                {
                    // Only a room whose last unbroken element left triggers a recompute, which
                    // drops it from the weighted draw.
                    if (m_roomIDBreakableElemList[room].Count == 0)
                        ComputeRoomsWeights(); // maj des poids
				}
			}
		}
	}

	/// <summary>
	/// Same gates as RemoveElem; the Contains check skips duplicates, so InitElemList can feed the
	/// same room many times.
	/// </summary>
	public void AddElem(Element elem)
	{
		if (isDisaster && IsElementAccepted(elem))
		{
			uint room = elem.roomId;
            if (room == uint.MaxValue)
            {
                return;
            }

            if (m_isElemListInit == false)
                return;
			if (m_roomIDWeightList.ContainsKey(room))
				if (!m_elemList.Contains(elem))
					{
					m_elemList.Add(elem);

                    if (!elem.isBroken) // on ajoute que les objets cassables aux cles room/ element
                    {
                        if (!m_roomIDBreakableElemList.ContainsKey(room))
                        {
                            m_roomIDBreakableElemList.Add(room, new List<Element>());
                        }
                        bool computingIsNeeded = true; // si la liste des elem cassables de la room est vide
                        // l'ajout de cet element permet de remettre les pieces sans elements (a 0) EN COMPUTING
                        if (m_roomIDBreakableElemList[room].Count == 0)
                            computingIsNeeded = true;
                        m_roomIDBreakableElemList[room].Add(elem);

                        if (computingIsNeeded)
                            ComputeRoomsWeights(); // maj des poids
                    }
                }
		}
	}

	/// <summary>
	/// Rebuilds the draw: each room with unbroken elements gets (100 * (max - distance)) / max,
	/// truncated then squared, and m_roomWeightList holds the running sum. With max 3: distance 1
	/// gives 66, squared 4356; distance 2 gives 33, squared 1089; distance 3 gives 0; the sums are
	/// 4356, 5445, 5445.
	/// </summary>
	private void ComputeRoomsWeights()
	{
		m_roomIDList.Clear();
		m_roomWeightList.Clear();
		int weightSum = 0;
		if (m_maxRoomWeight <= 0)
			m_maxRoomWeight = 1;

		foreach (var aRoom in m_roomIDWeightList)
		{
            if (m_roomIDBreakableElemList.ContainsKey(aRoom.Key) && m_roomIDBreakableElemList[aRoom.Key] != null && m_roomIDBreakableElemList[aRoom.Key].Count > 0)
            {
                m_roomIDList.Add (aRoom.Key);
			// A room at the largest distance gets weight 0, so when it follows another room its
			// running sum equals the previous one and FindIndex in GetRndElement stops at the
			// earlier room.
			int weight = (int)((100 * (((float)m_maxRoomWeight - aRoom.Value)) / m_maxRoomWeight));
			weight = weight * weight;
			weightSum += weight;
			m_roomWeightList.Add(weightSum);
		}
	}
	}

	/// <summary>
	/// Builds the lists on first use. With breakable true it draws a room by weight, then an
	/// element uniformly from it; if that yields nothing, or breakable is false, it picks uniformly
	/// from m_elemList. Returns null when both are empty.
	/// </summary>
	public Element GetRndElement(bool breakable = true)
	{
        if (m_isElemListInit == false)
        {
            InitElemList();
        }

		Element returnedElem = null;
		if (breakable)
		{
			int count = m_roomIDList.Count;
			if (count != 0)
			{
				uint theRoom = uint.MaxValue;
				if (breakable)
				{
					// Random.Range with ints excludes the upper bound, so the value lies in [0,
					// total - 1] and FindIndex, taking the first running sum not below it, always
					// finds a room. With sums 4356 and 5445, values 0 to 4356 give the first room
					// and 4357 to 5444 the second.
					float randDecider = UnityEngine.Random.Range(0, m_roomWeightList[count - 1]);
					int index = m_roomWeightList.FindIndex( (weightChoice) => {
						return randDecider <= weightChoice;
					});
					theRoom = m_roomIDList[index];
				}
				List<Element> listElement = null;
					if (m_roomIDBreakableElemList.ContainsKey(theRoom))
					{
						listElement = m_roomIDBreakableElemList[theRoom];
				}
				if (listElement != null)
				{
					int elementIdx = UnityEngine.Random.Range(0, listElement.Count);
					returnedElem = listElement[elementIdx];
				}
			}
		}

		if(returnedElem == null && m_elemList != null && m_elemList.Count > 0)
		{
			int elementIdx = UnityEngine.Random.Range(0, m_elemList.Count);
			returnedElem = m_elemList[elementIdx];
		}
		return returnedElem;
	}

	/// <summary>
	/// Breadth-first walk over rooms from the source element's room through doors, recording door
	/// distances and m_maxRoomWeight, then building the draw. Does nothing without a current
	/// disaster that has a source element.
	/// </summary>
	void InitElemList(bool breakable = true)
	{
        if (currentDisaster == null || currentDisaster.elemSource == null)
            return;

        // Set before the walk because AddElem ignores elements until it is true.
        m_isElemListInit = true;

        m_roomIDWeightList.Clear();
		m_roomIDBreakableElemList.Clear();
		this.m_roomIDList.Clear();
		this.m_roomWeightList.Clear();
		m_elemList.Clear();
		m_maxRoomWeight = 0;

		List<uint> newRoomIDList = new List<uint>();
		newRoomIDList.Add(this.currentDisaster.elemSource.roomId);

		while (newRoomIDList.Count > 0)
		{
			// Distance of the room being expanded; a room already recorded keeps its stored
			// distance.
			int weightDoor = 1;
            uint roomId = newRoomIDList[0];
            newRoomIDList.RemoveAt(0);
			Room currentRoom = Main.Instance.GetRoom(roomId);
			if(currentRoom != null)
			{
				if (m_roomIDWeightList.ContainsKey(roomId))
				{
					weightDoor = m_roomIDWeightList[roomId];
				}
				else
				{
					m_roomIDWeightList.Add(this.currentDisaster.elemSource.roomId, weightDoor);
				}

				int nextRoomWeight = weightDoor + 1;
				bool hasListRoomWeightChanged = false;
				// Each door joins two rooms, and the side that is not the current room is the
				// neighbour. A newly seen neighbour gets distance + 1 and is queued; a known one
				// is lowered if this path is shorter.
				foreach (WallObject door in currentRoom.Doors)
				{
					uint roomIDToCheck = uint.MaxValue;
					if (door.Room1 != roomId)
					{
						roomIDToCheck = door.Room1;
					}
					else if (door.Room2 != roomId)
					{
						roomIDToCheck = door.Room2;
					}

					if(roomIDToCheck != uint.MaxValue)
					{
						if (!m_roomIDWeightList.ContainsKey(roomIDToCheck))
						{
							m_roomIDWeightList.Add(roomIDToCheck, nextRoomWeight);
							newRoomIDList.Add(roomIDToCheck);
							hasListRoomWeightChanged = true;
						}
						else if (m_roomIDWeightList[roomIDToCheck] > nextRoomWeight)
						{
                            m_roomIDWeightList[roomIDToCheck] = nextRoomWeight;
						}
					}
				}
				// m_maxRoomWeight only grows when this room added new rooms.
				if(hasListRoomWeightChanged)
				{
					if (m_maxRoomWeight < nextRoomWeight)
						m_maxRoomWeight = nextRoomWeight;
				}

				// After each expansion, elements of every room known so far go through AddElem,
				// which filters repeats.
				foreach (var roomWeightIDpair in m_roomIDWeightList)
				{
					Room room = Main.Instance.GetRoom(roomWeightIDpair.Key);
                    if (room != null)
                    {
                        List<Element> listElements = room.listElements;
                        if (listElements != null)
                        {
                            foreach (Element elem in listElements)
                            {
                                AddElem(elem);
                            }
                        }
                    }
				}
			}
        }

		// Final rebuild once all distances are known.
		ComputeRoomsWeights();
    }

	/// <summary>
	/// Accepts only elements with an item model, and never disaster objects, walls or characters.
	/// </summary>
	public bool IsElementAccepted(Element _element)
	{
		bool bAccept = false;
		if (_element != null && _element.itemModel != null && !(_element is DisasterObject) && !(_element is WallObject) && !(_element is Character))
		{
			bAccept = true;
		}

		return bAccept;
	}

	/// <summary>
	/// False while a disaster is active, while the AI exists and is busy, or in edition mode; a
	/// missing AI or controller counts as free.
	/// </summary>
	public bool CanBeStarted()
	{
		if (isDisaster)
		{
			return false;
		}

		if ((Main.Instance.myPerfectMan == null || Main.Instance.myPerfectMan.aiController == null || Main.Instance.myPerfectMan.aiController.isBusy == false) && !Main.Instance.GetEditionMode())
		{
			// Peut etre rien car ia libre
		}
		else
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Also needs the type in the table and its FindSource(false) to succeed.
	/// </summary>
	public bool CanBeStarted(DisasterModel.DISASTER_TYPE disasterType)
	{
		if (m_disasterList != null && m_disasterList.ContainsKey(disasterType))
		{
			Disaster disaster = m_disasterList[disasterType];
			if (disaster != null && CanBeStarted() && disaster.FindSource(false))
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Ends a disaster that was in motion at reconnection. Unless reset is true, breakable elements
    /// within reco_disasterDistance of the source get 100 usury each, recorded for the log.
    /// IADISABLE is cleared and an EndDisasterLog of type RECO is sent with those elements,
    /// possibly none; reco_InMotion is cleared in every case.
    /// </summary>
    public void OnReconnexion(bool reset)
    {
        Log.Print("DISASTER MANAGER: OnReconnexion " + reco_InMotion, Log.ErrorLevel.INFO);
        // Si un disaster etait en cours
        if (reco_InMotion)
        {
            // Si on doit le reprendre on fait l'affect de degats
            Dictionary<Element, int> elementList = new Dictionary<Element, int>();
            if (!reset && reco_SourceID > 0)
            {
                // Recuperation des objets autour
                List<Element> elementsAround = null;
                Element source = Main.Instance.FindElementInGridByElemModelId((uint)reco_SourceID);
                if (source != null)
                {
                    elementsAround = Main.Instance.FindElementsArround(source.position, GDModel.instance.reco_disasterDistance);
                }

                if (elementsAround != null)
                {
                    foreach (Element element in elementsAround)
                    {
                        if (element.itemModel.breakable)
                        {
                            // Ajout degats
                            int NewUsury = 100;
                            element.DisasterAddUsury(NewUsury);

                            // Sauvegarde pour log
                            elementList.Add(element, NewUsury);
                        }
                    }
                }

            }
            Main.Instance.Player.SetBitState(PMState.TYPE.IADISABLE, false);

            // Notification WS
            ActionLoggerManager.instance.AddAction(new EndDisasterLog((int)reco_DisasterType, (uint)reco_SourceID, EndDisasterLog.END_TYPE.RECO, elementList));
        }

        // Reset
        reco_InMotion = false;
    }

    /// <summary>
    /// Every disaster type shares this one config, added and removed by EnableDisasterMod.
    /// </summary>
    public GUIConfig GetGUIConfig()
    {
        GUIConfig config = DisasterModel.disasterGuiConfig;
        return config;
    }
}
