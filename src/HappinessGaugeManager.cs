/*
 * Puts three HappinessGauge components on its own GameObject, one per GAUGE_LVL. Each is bound to
 * a different tagged clip and fill cap, and only the one matching the player's level is enabled.
 * Levels 1 and below show the small gauge, level 2 the medium gauge, and higher levels the full
 * gauge. When EventLevelUp arrives for its player, it waits 0.5 s of unpaused time and applies the
 * level again.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using MelviFen.Unity;


public class HappinessGaugeManager : MonoBehaviour
{
	/// <summary>
	/// The ordinal of each value indexes both TAB_MC_GAUGE_NAME and TAB_GAUGE_LVL_MAX, so the three
	/// must stay aligned.
	/// </summary>
	public enum GAUGE_LVL
	{
		LVL_1,
		LVL_2,
		LVL_MAX
	}

	private const string MC_GAUBE_NAME_LVL_1	= "mood_small";
	private const string MC_GAUBE_NAME_LVL_2	= "mood_medium";
	private const string MC_GAUBE_NAME_LVL_MAX	= "mood";

	private static readonly string[] TAB_MC_GAUGE_NAME = {	MC_GAUBE_NAME_LVL_1
															,	MC_GAUBE_NAME_LVL_2
															,	MC_GAUBE_NAME_LVL_MAX
															};
		
	/// <summary>
	/// Fill caps passed to each gauge as _fGaugeMaxRatio; for example, the small gauge fills at
	/// most 45% of its clip.
	/// </summary>
	private static readonly float[] TAB_GAUGE_LVL_MAX = { 	0.45f
														,	0.65f
														,	1f
														};
	private HappinessGauge[] m_tabHappinessGauge;
	
	private PlayerModel m_playerModel;
	
	private UMovieClip m_mcParent;

	void OnDestroy()
	{
		EventManager.Instance.RemoveListener<EventLevelUp>(OnLevelUp);
	}
	
	// Use this for initialization
	void Awake()
	{	
		EventManager.Instance.AddListener<EventLevelUp>(OnLevelUp);
	}

	void Start ()
	{	 
	}

	/// <summary>
	/// Each gauge is initialised and then disabled, and SetGaugeLevel enables the right one;
	/// _playerModel must not be null because its level is read.
	/// </summary>
	public void Init(PlayerModel _playerModel, UMovieClip _parentMClip)
	{
		m_playerModel = _playerModel;
		m_mcParent = _parentMClip;
		
		if(m_tabHappinessGauge == null)
		{
			m_tabHappinessGauge = new HappinessGauge[System.Enum.GetNames(typeof(GAUGE_LVL)).Length];
		}
		
		foreach(GAUGE_LVL gg in System.Enum.GetValues(typeof(GAUGE_LVL)))
		{
			m_tabHappinessGauge[(int)gg] = gameObject.AddComponent<HappinessGauge>();
			m_tabHappinessGauge[(int)gg].Init(_playerModel, _parentMClip, TAB_MC_GAUGE_NAME[(int)gg], TAB_GAUGE_LVL_MAX[(int)gg]);
			m_tabHappinessGauge[(int)gg].EnableGauge(false); 
		}
		
		SetGaugeLevel(m_playerModel.level);
	}

	public void SetGaugeLevel(int _level)
	{
		// Example: level 0 or 1 becomes index 0, which is LVL_1; level 2 becomes LVL_2; level 3 or
		// higher stays LVL_MAX.
		_level = Mathf.Max(_level, 1);
		--_level;
		GAUGE_LVL curLevel = GAUGE_LVL.LVL_MAX;
		if(_level < (int)GAUGE_LVL.LVL_MAX)
		{
			curLevel = (GAUGE_LVL)_level;
		}
		
		if(m_tabHappinessGauge != null)
		{
			foreach(GAUGE_LVL gg in System.Enum.GetValues(typeof(GAUGE_LVL)))
			{
				m_tabHappinessGauge[(int)gg].EnableGauge((gg == curLevel)); 
			}
		}
	}
	
	/// <summary>
	/// Always reads from the LVL_MAX gauge, whichever gauge is currently enabled.
	/// </summary>
	public Vector3 GetPosPop()
	{
		Vector3 pos = Vector3.zero;
		
		if(m_tabHappinessGauge != null && m_tabHappinessGauge[(int)GAUGE_LVL.LVL_MAX] != null)
		{
			pos = m_tabHappinessGauge[(int)GAUGE_LVL.LVL_MAX].GetPosPop();
		}
		
		return pos;
	}	

	public void OnLevelUp(EventLevelUp _event)
	{
		if (m_playerModel != null && m_playerModel == _event.player)
			StartCoroutine(OnLevelUpCoroutine());
	}	
	/// <summary>
	/// Pausing restarts the 0.5 s wait.
	/// </summary>
	IEnumerator OnLevelUpCoroutine()
	{
		float durationInit = 0.5f;
		float duration = durationInit;
		while ((duration > 0) && (Main.Instance != null))
		{
			if (!Main.Instance.isGamePaused)
				duration -= Time.deltaTime;
			else
				duration = durationInit;
			yield return null;
		}
		if (m_playerModel != null)
			SetGaugeLevel(m_playerModel.level);
		yield return null;
	}	
	
	/// <summary>
	/// Disabled gauges are repositioned as well.
	/// </summary>
	public void UpdateScreen(Vector3 vAnchor)
	{
		if(m_tabHappinessGauge != null)
		{
			foreach(HappinessGauge tmp in m_tabHappinessGauge)
			{
				tmp.UpdateScreen(vAnchor);
			}	
		}
	}
}
