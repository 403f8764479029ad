/*
 * A debug window inspects and edits missions: it adds a mission by id, toggles obsolete and random
 * missions, and lists current, waiting, invalid-requirement and random candidate missions. OnGUI
 * draws the window through ViewAddPlane, which handles the add-by-id row and then calls
 * GUIManageMissions. There a toolbar selects one of four list views through the private enum.
 * Every change goes straight to the MissionsManager singleton, and adding a mission or pressing X
 * destroys this component.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GUIMissionAdd : MonoBehaviour
{
	public static GUIMissionAdd instance = null;
	private Rect m_windowsRect;
	private uint m_idMission = 0u;
	private uint m_idScenario = 0u;
	private GUIStyle m_guiStyle;
	private uint m_idForceMission;
	/// <summary>
	/// The selected tab's int value indexes the tab names, so the enum order must match the label
	/// order.
	/// </summary>
	private GUIMISSION_TYPE m_GUIMissionsType= GUIMISSION_TYPE.CURRENT;

	public static readonly string[] descriptionMissionType = {"Current", "Waiting", "Invalid requirement", "Random"};

	private Vector2 m_scrollPosition = Vector2.zero;

	#region Unity Methods
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		if (instance != null)
		{
			Destroy(instance);
		}
		instance = this;
		// The window height is set once from the screen height minus 100 pixels; later resizes are
		// not tracked.
		m_windowsRect = new Rect(0f, 0f, 600f, Screen.height - 100);

		m_guiStyle = new GUIStyle();
		m_guiStyle.normal.textColor = Color.blue;
	}

	/// <summary>
	/// Raises the GU event.
	/// </summary>
	void OnGUI()
	{
		// Ten empty boxes are stacked on the window rectangle before the window itself, layering
		// the backdrop behind it.
		for (int i = 0; i < 10; i++)
			GUI.Box(m_windowsRect, "");
		
		m_windowsRect = GUI.Window(1, m_windowsRect, ViewAddPlane, "Missions (P - R)");
	}


	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		Screen.showCursor = isMouseOver();
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Gets the mission label.
	/// </summary>
	/// <returns>The mission label.</returns>
	/// <param name="missionModel">Mission model.</param>
	protected string GetMissionLabel(MissionModel missionModel)
	{
		// Prefers the popup title, falls back to debugName when the title is empty, and wraps the
		// result in quotes; a null model yields ''.
		string result = string.Empty;
		if (missionModel != null)
		{
			result = missionModel.BasePopup.title;
			if (result == string.Empty)
			{
				result = missionModel.debugName;
			}
		}
		return "'" + result + "'";
	}

	#endregion

	/// <summary>
	/// Views the add plane.
	/// </summary>
	/// <param name="windowsId">Windows identifier.</param>
	protected void ViewAddPlane(int windowsId)
	{
		Screen.showCursor = isMouseOver();

		// Close button
		if (GUILayout.Button("X", GUILayout.Height(20), GUILayout.Width(50)))
		{
			Destroy(this);
		}

		GUILayout.Space(10);

		// The red tint covers the toggle and the warning while obsolete missions are allowed;
		// resetting to white afterwards keeps later controls unaffected.
		if (MissionsManager.Instance.IsObsoleteMissionsAllowed())
			GUI.color = Color.red;
		
		// The toggle reads the manager's setting on each pass and writes the result back, so the
		// manager holds the only copy of the value.
		MissionsManager.Instance.AllowObsoleteMissions(GUILayout.Toggle(MissionsManager.Instance.IsObsoleteMissionsAllowed(), "Allow obsolete missions"));

		if (MissionsManager.Instance.IsObsoleteMissionsAllowed())
			GUILayout.Label("Warning: Allowing obsolete missions is not recommended and should be used for specifics tests only");
		
		GUI.color = Color.white;
		
		// Add mission by Id
		GUILayout.BeginHorizontal();

		GUILayout.Label("Mission ID to add : ", GUILayout.Width(150));

		// Id 0 shows as an empty field; a failed parse also sets the id to 0, so non-numeric input
		// clears the field.
		string value = m_idMission == 0u ? string.Empty : m_idMission.ToString();
		uint.TryParse(GUILayout.TextArea(value, GUILayout.Width(50)), out m_idMission);

		GUILayout.EndHorizontal();

		MissionModel mission = MissionModel.GetMissionById(m_idMission);

		if (mission != null)
		{
			if (mission.m_isObsoleteMission)
			{
				GUI.color = Color.red;
				GUILayout.Label("Mission " + m_idMission + " is flagged as obsolete");
				MissionModel missionWithoutObsolete = MissionModel.GetMissionModelWithoutObsoleteMission(mission);
				
				if (missionWithoutObsolete != null)
					GUILayout.Label("Mission " + m_idMission + " is replaced by mission " + missionWithoutObsolete.id);
				else
					GUILayout.Label("Mission " + m_idMission + " is replaced by nothing");
				
				GUI.color = Color.white;
				
				// With obsolete missions disallowed, the shown mission becomes its replacement;
				// with no replacement, mission is null and the Add row is hidden.
				if (!MissionsManager.Instance.IsObsoleteMissionsAllowed())
					mission = missionWithoutObsolete;
			}
		}
		else
		{
			GUILayout.Label("Mission " + m_idMission + " doesn't exist");
		}
		
		if (mission != null)
		{
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("Add", GUILayout.Height(20), GUILayout.Width(50)))
			{
				// OnValid adds the id held in m_idMission and then closes the window.
				OnValid();
			}
			GUILayout.Label("ID " + mission.id + ": " + GetMissionLabel(mission), GUILayout.Width(280));

			GUILayout.EndHorizontal();
		}
		
		GUILayout.Space(20);
		
		GUIManageMissions();
		
	}

	private void OnValid()
	{
		MissionsManager.Instance.AddMission(m_idMission, true);
		Destroy(this);
	}

	#region Public Methods

	public static bool isMouseOver()
	{
		bool result = false;
		if (instance != null)
		{
			Vector3 mousePosition = Input.mousePosition;
			mousePosition.y = Screen.height - mousePosition.y;
			if (instance.m_windowsRect.Contains(mousePosition))
				result = true;
		}

		return result;
	}
	#endregion
	
	#region GUI
	
	public void GUIManageMissions()
	{ 
		// The names are rebuilt on each call, so the counts appended below never pile up across
		// frames; three current missions give "Current (3)", and disabled random missions give
		// "Random(Disabled)".
		string[] missionsGUINames = {"Current",
			"Waiting",
			"Invalid requirement",
			"Random"
		};

		int currentMissionsCount = 0, waitingMissionsCount = 0, invalidReqMissionsCount = 0;

		if (MissionsManager.Instance != null)
		{
			currentMissionsCount = MissionsManager.Instance.GetCurrentMissionsList().Count;
			waitingMissionsCount = MissionsManager.Instance.GetWaitingMissionsList().Count;
			invalidReqMissionsCount = MissionsManager.Instance.GetInvalidRequirementMissionsList().Count;

			missionsGUINames[(int)GUIMISSION_TYPE.CURRENT] += " (" + currentMissionsCount + ")";
			missionsGUINames[(int)GUIMISSION_TYPE.WAITING] += " (" + waitingMissionsCount + ")";
			missionsGUINames[(int)GUIMISSION_TYPE.INVALID] += " (" + invalidReqMissionsCount + ")";
			if (!MissionsManager.Instance.IsRandomMissionsEnabled())
				missionsGUINames[(int)GUIMISSION_TYPE.RANDOM] += "(Disabled)" ;
		}
		GUIMISSION_TYPE temp = m_GUIMissionsType;
		m_GUIMissionsType = (GUIMISSION_TYPE) GUILayout.Toolbar ((int)m_GUIMissionsType, missionsGUINames, GUILayout.ExpandWidth (false));
		
		// Reset scrollbar position when types is changed
		if (m_GUIMissionsType != temp)
		{
			m_scrollPosition = Vector2.zero;
			GUI.FocusControl(string.Empty);
		}

		m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition);
		
		GUIMISSION_TYPE missionGUIType =  (GUIMISSION_TYPE)m_GUIMissionsType;
		switch (missionGUIType)
		{
			case GUIMISSION_TYPE.CURRENT :
				GUICurrentMissions();
				break;
			case GUIMISSION_TYPE.WAITING :
				GUIWaitingMissions();
				break;
			case GUIMISSION_TYPE.INVALID :
				GUIInvalidMissions();
				break;
			case GUIMISSION_TYPE.RANDOM :
				GUIRandomMissions();
				break;
		}
		GUILayout.EndScrollView();
	} 
	
	public void GUIRandomMissions()
	{
		// Returns early without a player, because the requirement lines below read the player's
		// current mission list.
		if (Main.Instance.Player == null)
		{
			GUILayout.Label("Player == null");
			return;
		}
				
		MissionsManager.Instance.EnableRandomMissions(GUILayout.Toggle(MissionsManager.Instance.IsRandomMissionsEnabled(), "Enable random missions"));

		if (MissionsManager.Instance.IsRandomMissionsEnabled())
		{
			GUILayout.Label("Random Missions Enabled: Next check for adding Rnd mission in : " + Utils.SecondsToDateString(MissionsManager.Instance.GetTimeBeforeNewRndMissionPossible(), false));
			
		}
		else
		{
			GUILayout.Label("Random Missions Disabled");
		}
		GUILayout.Space(10);
		
		GUILayout.Label("Requirements for adding new Rnd missions:");
		string strRequirementName = string.Empty;
		
		strRequirementName = "No disaster";
		// Each requirement is only displayed here as OK, or NOK in red; nothing is enforced by
		// this window.
		if (DisasterManager.instance.isDisaster)
		{
			GUI.color = Color.red;
			GUILayout.Label(strRequirementName + ": NOK");
			GUI.color = Color.white;
		}
		else
		{
			GUILayout.Label(strRequirementName + ": OK");
		}
		
		strRequirementName = "No tutorial";
		if (Main.Instance.IsTutorial())
		{
			GUI.color = Color.red;
			GUILayout.Label(strRequirementName + ": NOK");
			GUI.color = Color.white;
		}
		else
		{
			GUILayout.Label(strRequirementName + ": OK");
		}
		
		strRequirementName = "Current mission count(" + Main.Instance.Player.listCurrentMissions.Count + ") <" + GDModel.instance.rndMission_vignetteCountMinForNew;
		// NOK once the count reaches the minimum: with a minimum of 5, five current missions fail
		// the check.
		if (Main.Instance.Player != null && Main.Instance.Player.listCurrentMissions.Count >= GDModel.instance.rndMission_vignetteCountMinForNew)
		{
			GUI.color = Color.red;
			GUILayout.Label(strRequirementName + ": NOK");
			GUI.color = Color.white;
		}
		else
		{
			GUILayout.Label(strRequirementName + ": OK");
		}
		
		strRequirementName = "Current Rnd missions vignettes(" + MissionsManager.Instance.GetCurrentVignettesCount(MissionsConstants.MissionType.RANDOM) + ") <" + GDModel.instance.missionTypeMaxCountList[2];
		string templ = string.Empty;
		// The message filled through the ref argument is discarded; only the boolean result
		// chooses OK or NOK.
		if (!MissionsManager.Instance.CheckVignettesCountRequirement(MissionsConstants.MissionType.RANDOM, ref templ))
		{
			GUI.color = Color.red;
			GUILayout.Label(strRequirementName + ": NOK");
			GUI.color = Color.white;
		}
		else
		{
			GUILayout.Label(strRequirementName + ": OK");
		}
		
		GUILayout.Space(20);
		
		GUILayout.Label("Current possible Rnd missions to add with valid requirements:");
		
		// The returned list may be null, which DisplayRndMissionList treats as nothing to show.
		List<MissionModel> rndMissionList = MissionsManager.Instance.GetBestPossibleNewRandomMissionList(true);
		DisplayRndMissionList(rndMissionList);
	}
	
	private void DisplayRndMissionList(List<MissionModel> _rndMissionList)
	{
		if (_rndMissionList == null)
			return;
		
		foreach(MissionModel mission in _rndMissionList)
		{			
			GUILayout.BeginHorizontal();
			GUILayout.Label(" Id: " + mission.id + " " + GetMissionLabel(mission) + "  Last status: " + mission.GetStatusInfo());
			GUILayout.EndHorizontal();
			GUILayout.Space(10);
		}
	}
	
	public void GUIWaitingMissions()
	{					
		if (MissionsManager.Instance.GetWaitingMissionsList().Count > 0)
		{		
			foreach(MissionsManager.MissionAdd mission in MissionsManager.Instance.GetWaitingMissionsList())
			{			
				GUILayout.BeginHorizontal();
				GUILayout.Label(mission.waitingMission.Type + "  Id: " + mission.waitingMission.modelId + " " + GetMissionLabel(mission.waitingMission.model), GUILayout.Width(300));
				GUILayout.Label(" RemainingTime : \n" + mission.GetRemainingTime(), GUILayout.Width(150));				
				
				if (GUILayout.Button("Force launch", GUILayout.ExpandWidth(false)))
				{
					// Sets this entry's launch time to zero; the break stops drawing the remaining
					// rows for this pass.
					mission.timeLaunch = 0;
					break;
				}
				GUILayout.EndHorizontal();
				GUILayout.Space(10);
			}
		}
		else
		{
			GUILayout.Label("No missions", GUILayout.Width(150));		
		}
	}
	
	public void GUIInvalidMissions()
	{					
		if (MissionsManager.Instance.GetInvalidRequirementMissionsList().Count > 0)
		{		
			foreach(MissionsManager.MissionAdd mission in MissionsManager.Instance.GetInvalidRequirementMissionsList())
			{			
				GUILayout.Label(mission.waitingMission.Type + "  Id: " + mission.waitingMission.modelId + " " + GetMissionLabel(mission.waitingMission.model));
				// Shows the manager's verbose requirement check text under each entry.
				GUILayout.Label(MissionsManager.Instance.CheckRequirementMissionVerbose(mission.waitingMission));
				GUILayout.Space(20);
			}
		}
		else
		{
			GUILayout.Label("No missions", GUILayout.Width(150));		
		}
	}
	
	public void GUICurrentMissions()
	{
		if (Main.Instance != null && Main.Instance.Player != null)
		{
			if (MissionsManager.Instance.GetCurrentMissionsList().Count > 0)
			{
				MissionPlayerInfo currentMission = null;
				bool isRemoveMissionOk = false;
				bool isSuccessMissionOk = false;
				bool isFailMissionOk = false;

				// Could not iterate over currentMissions as authorization calls could lead to removal of missions
				foreach (MissionPlayerInfo mission in MissionsManager.Instance.GetCurrentMissionsList()) 
				{
					currentMission = mission;
					GUILayout.BeginHorizontal();
					GUILayout.Label(mission.Status.ToString() + " " + mission.Type + " Id : " + mission.modelId + " " + GetMissionLabel(mission.model), GUILayout.Width(300));
					if (GUILayout.Button("X", GUILayout.ExpandWidth(false)))
					{
						Main.SetMouseOverGUI();
						isRemoveMissionOk = true;
						break;
					}

					if (mission.Status == MissionsConstants.MissionStatus.IN_MOTION)
					{
						if (GUILayout.Button("Success", GUILayout.ExpandWidth(false)))
						{
							Main.SetMouseOverGUI();
							isSuccessMissionOk = true;
							break;
						}

						// Success appears for any mission in motion; Fail appears only when the
						// mission also has a fail list, is daily, or is timed.
						if (mission.IsFailList() || mission.Type == MissionsConstants.MissionType.DAILY || mission.IsTimedMission())
						{
							if (GUILayout.Button("Fail", GUILayout.ExpandWidth(false)))
							{
								Main.SetMouseOverGUI();
								isFailMissionOk = true;
								break;
							}
						}
					}

					GUILayout.EndHorizontal();
					GUILayout.Space(10);
				}

				if (isRemoveMissionOk)
				{
					MissionsManager.Instance.RemoveMission(currentMission, true, true);
				}
				else if (isSuccessMissionOk)
				{
					MissionsManager.Instance.GDForceSuccessMission(currentMission);
				}
				else if (isFailMissionOk)
				{
					MissionsManager.Instance.GDForceFailMission(currentMission);
				}
			}
			else
			{
				GUILayout.Label("No missions", GUILayout.Width(150));
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Values 0 to 3 index the toolbar names in GUIManageMissions, in the same order as
	/// descriptionMissionType.
	/// </summary>
	private enum GUIMISSION_TYPE
	{
		CURRENT = 0,
		WAITING,
		INVALID,
		RANDOM
	}

}
