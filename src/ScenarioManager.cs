/*
 * Keeps at most one running Scenario and drives it from Unity's Update. Each frame the current
 * scenario is updated and released once it stops running; otherwise a new one is started for the
 * player when the launch conditions allow it. Scenarios are picked at random by type, with
 * recently played ones skipped, and each successful player launch uses one count from the player's
 * launch counter. Popup launchers built from the popup rules are also updated each frame and told
 * when a popup closes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ScenarioManager : MonoBehaviour
{
	//
	// popup
	//
	List<ScenarioPopupLauncher> popupLauncherList = new List<ScenarioPopupLauncher>();

	// scenario
	private Scenario m_currentScenario;
	
	// reco
	private int _recoScenarioID = -1;
	/// <summary>
	/// Reconnection values stored by SetWSData and reset by Resynch; -1 means no scenario or
	/// element.
	/// </summary>
	private ScenarioSetStatusLog.SCENARIO_LOG_STATUS _recoScenarioState;
	private int _recoConsequenceBitSet;
	private int _recoScenarioElemID = -1;

	/// <summary>
	/// Single instance, added by InitScenarioManager as a component on Main's GameObject; it stays
	/// null if Main is missing.
	/// </summary>
	private static ScenarioManager m_instance;
	public static ScenarioManager instance
	{
		get { return m_instance; }
	}
	
	// methods
	public static void InitScenarioManager()
	{
		// Only the first call creates the component; later calls keep the existing one.
		if (m_instance == null) {
			GameObject scenarioManagerObject = null;
			if (Main.Instance != null) {
				scenarioManagerObject = Main.Instance.gameObject;
			}
			if (scenarioManagerObject != null) {
				m_instance = scenarioManagerObject.AddComponent<ScenarioManager>();
			}
			else {
				Debug.LogError("Game scene not found in ScenarioManager instance");
			}
		}
	}
	
	public void Init()
	{
		//
		popupLauncherList.Clear();
		// Rebuilds the launchers from the current rule list. Resynch clears them, so Init must run
		// again afterwards for popups to be launched.
		foreach (ScenarioPopupRuleModel popupRule in ScenarioModel.scenarioPopupRuleList) {
			popupLauncherList.Add(new ScenarioPopupLauncher(popupRule));
		}
	}
	
	public void Resynch()
	{
		//
		if (m_currentScenario != null) {
			// Stop moves the scenario to INACTIVE before it is dropped, and then all reconnection
			// values return to their empty defaults.
			m_currentScenario.Stop();
		}
		m_currentScenario = null;

		//
		popupLauncherList.Clear();

		//
		_recoScenarioID = -1;
		_recoScenarioState = ScenarioSetStatusLog.SCENARIO_LOG_STATUS.NONE;
		_recoConsequenceBitSet = 0;
		_recoScenarioElemID = -1;
	}

	//
	// MONOBEHAVIOUR
	//
	void Update()
	{
		// update scenario
		if (m_currentScenario != null)
		{
			// A false result means the scenario reached INACTIVE, so it is released here and a new
			// one can start on a later frame.
			if (!m_currentScenario.Update()) {
				StopScenario();
			}
		}
		// start player scenario
		else {
			// StartPlayerScenario checks its own conditions, so calling it on every idle frame
			// only launches a scenario when they all hold.
			StartPlayerScenario();
		}

		foreach (ScenarioPopupLauncher popupLauncher in popupLauncherList) {
			popupLauncher.Update();
		}
	}

	public bool StartScenario(uint id, int popupRuleID)
	{
		ScenarioModel scenarioModel = ScenarioModel.GetScenarioModelById(id);

		if (scenarioModel != null) {
			Scenario scenario = new Scenario(scenarioModel);
			return StartScenario(scenario, popupRuleID);
		}
		return false;
	}
	
	public int StartScenario(ScenarioModel.SCENARIO_TYPE scenarioType)
	{
		// Working copies let candidates be removed while they are tried, without changing the
		// model's list.
		List<uint> scenarioIDList = new List<uint>(ScenarioModel.GetScenarioIDListByType(scenarioType));
		if (scenarioIDList == null || scenarioIDList.Count == 0) {
			Debug.LogError("There is no scenario of type " + scenarioType + " defined");
		}
		else {
			List<uint> lastScenarioIDList = new List<uint>(Main.Instance.Player.lastScenarioIDTypeList[(int)scenarioType]);

			// Once the history holds as many entries as there are scenarios of this type, it is
			// cleared in both the player data and the copy. For example, with 3 scenarios and 3
			// recent ones, all become eligible again.
			if (lastScenarioIDList.Count >= scenarioIDList.Count) {
				Main.Instance.Player.lastScenarioIDTypeList[(int)scenarioType].Clear();
				lastScenarioIDList.Clear();
			}
			
			// First pass: random candidates that are not in the history. A candidate found in the
			// history is removed from the history copy and skipped; e.g. with ids 1, 2, 3 and
			// history {2}, drawing 2 skips it and drawing 1 tries to start it. A candidate that
			// fails to start is dropped and another is drawn.
			while (scenarioIDList.Count>0) {
				int rndIdx = ScenarioModel.GetRndIndex(scenarioIDList);
				uint scenarioID = scenarioIDList[rndIdx];

				//
				bool result = false;
				if (lastScenarioIDList != null) {
					result = lastScenarioIDList.Remove(scenarioID);
				}

				if (!result && StartScenario(scenarioID, -1)) {
					return (int)scenarioID;
				}

				//
				scenarioIDList.RemoveAt(rndIdx);
			}

			//
			lastScenarioIDList = new List<uint>(Main.Instance.Player.lastScenarioIDTypeList[(int)scenarioType]);
			// Second pass: if no fresh scenario could start, recent ones from the player's stored
			// history are tried at random.
			while (lastScenarioIDList.Count>0) {
				int rndIdx = ScenarioModel.GetRndIndex(lastScenarioIDList);
				uint scenarioID = lastScenarioIDList[rndIdx];
				if (StartScenario(scenarioID, -1)) {
					return (int)scenarioID;
				}
				//
				lastScenarioIDList.RemoveAt(rndIdx);
			}


			Debug.Log("There is no scenario with valid requirement for type " + scenarioType);
		}
		// -1 means nothing started; otherwise the id of the started scenario is returned.
		return -1;
	}

	public bool StartPlayerScenario(bool force = false)
	{
		// scenario is already active
		if (m_currentScenario != null
		    // no main instance
		    || Main.Instance == null
		    // null player
		    || Main.Instance.Player == null
		    // launch count is 0
		    || Main.Instance.Player.scenariosCountToLaunch <= 0
		    // game is in pause
		    || (Main.Instance.isGamePaused && !force)
		    // friend house
		    || Main.Instance.IsFriendPlace
		    // pm is busy
		    || (Main.Instance.myPerfectMan != null && Main.Instance.myPerfectMan.aiController != null && Main.Instance.myPerfectMan.aiController.isBusy)
		    // edition mode
		    || Main.Instance.GetEditionMode())
		{
			return false;
		}

		// A unique scenario is picked with the chance given by the launch rules, a classic one otherwise.
		ScenarioModel.SCENARIO_TYPE scenarioType = (UnityEngine.Random.Range(0, 100) < ScenarioModel.launchRules.chanceForTypeUnique) ? ScenarioModel.SCENARIO_TYPE.UNIQUE : ScenarioModel.SCENARIO_TYPE.CLASSIC;
		// No launch count is used when no scenario of the chosen type could start.
		if (StartScenario(scenarioType) < 0) {
			return false;
		}
		// One launch of the player's count is used.
		AddScenarioCountToLaunch(-1);
		return true;
	}
	
	private bool StartScenario(Scenario scenario, int popupRuleID)
	{
		// Refused while another scenario runs or when the scenario's requirements fail.
		if (m_currentScenario != null || scenario == null || scenario.model == null || !scenario.CheckRequirements()) {
			return false;
		}

		// The scenario is made current before Start so that StopScenario can undo it if the move
		// to INTRO is refused.
		m_currentScenario = scenario;
		m_currentScenario.player = Main.Instance.Player;
		EnableScenarioMod(true);
		if (!m_currentScenario.Start()) {
			StopScenario();
			return false;
		}
		return true;
	}
	
	public void StopScenario()
	{
		if (m_currentScenario == null)
			return;

		//
		m_currentScenario.Stop();
		// Stop is called before the reference is released so the scenario's state ends as
		// INACTIVE.
		EnableScenarioMod(false);
		m_currentScenario = null;
	}

	//
	//
	//
	public bool isScenario
	{
		get { return m_currentScenario != null; }
	}
	public Scenario currentScenario
	{
		get { return m_currentScenario;}
	}
	
	//
	// Popup dispatcher
	//
	public void EnableScenarioMod(bool enable)
	{
	}

	public void OnPopupDestroy(GUIManager.GUI_ELEM_TYPE menuType, bool _isValidate)
	{
		// Every launcher is told which popup closed and whether it was validated.
		foreach (ScenarioPopupLauncher popupLauncher in popupLauncherList) {
			popupLauncher.OnPopupDestroy(menuType, _isValidate);
		}
	}
	
	// public method for gain scenario object
	public ElementModel GainScenarioElem()
	{
		ElementModel elem = null;
		// Returns null when no scenario runs; otherwise the object is created if needed and marked
		// for hand-over at the result step.
		if (m_currentScenario != null) {
			elem = m_currentScenario.GainScenarioElem(true);
		}
		return elem;
	}

	public void AddScenarioCountToLaunch(int countToAdd)
	{
		int countBefore = Main.Instance.Player.scenariosCountToLaunch;
		// Both the old and the new counts are clamped to 0..launchCountMax, and only a real
		// increase is logged. For example, with a max of 5, a count of 4 and an add of 3, the new
		// count is 5 and the logged increase is 1. A negative add never logs.
		countBefore = Mathf.Clamp(countBefore, 0, ScenarioModel.launchRules.launchCountMax);
		Main.Instance.Player.scenariosCountToLaunch += countToAdd;
		Main.Instance.Player.scenariosCountToLaunch = Mathf.Clamp(Main.Instance.Player.scenariosCountToLaunch, 0, ScenarioModel.launchRules.launchCountMax);
		int countTotal = Main.Instance.Player.scenariosCountToLaunch-countBefore;
		if (countTotal>0) {
			ActionLoggerManager.instance.AddAction(new ScenarioAddLog(countTotal));
		}
	}

	// scenario dynamique data
	public void SetWSData(int recoScenarioID, int recoScenarioState,
	                      int recoConsequenceBitSet, int recoScenarioElemID) {
		// Stores the reconnection values, with the status cast to the log status enum; Resynch
		// resets them.
		_recoScenarioID = recoScenarioID;
		_recoScenarioState = (ScenarioSetStatusLog.SCENARIO_LOG_STATUS)recoScenarioState;
		_recoConsequenceBitSet = recoConsequenceBitSet;
		_recoScenarioElemID = recoScenarioElemID;
	}

	/// <summary>
	/// Drops the current scenario reference without calling Stop, so that scenario keeps whatever
	/// state it had.
	/// </summary>
	public void OnReconnexion(bool reset, double timeNotConnectSec) {

		// reset
		m_currentScenario = null;
	}
}
