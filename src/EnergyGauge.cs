/*
 * Drives an on-screen energy gauge for one player from gauge events, using one clip for each of
 * three states: idle, appear and upgrade. Init finds the clips under a parent clip, then asks for
 * the appear state. SetState shows the clip of the current state, and any non-idle state locks
 * further changes until a coroutine waits out that clip's longest animation and returns to idle.
 * Each frame, Update scrubs the idle clip's animation time to the ratio of current value to
 * displayed max, and writes "value/max" into every text collected from the state clips. Raising
 * the max counts the displayed max up during the upgrade animation.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using MelviFen.Unity;

public class EnergyGauge : MonoBehaviour
{
	private const float WIDTH_TOOLTIP_ENERGY = 80f;
	
	protected const string ENERGY_GAUGE			= "energy_gauge";
	protected const string ENERGY_WIN			= "energy_win";
	protected const string ENERGY_MAX_UPGRADE	= "mc_energy_increase_animation";
	protected const string ENERGY_APPEAR_ANIM	= "mc_energy_appear_animation";
	protected const string ENERGY_TEXT			= "txt_nbr_energy";
	public const string BTN_MORE_ENERGY			= "btn_more_energy";
	
	
	public enum GAUGE_STATE
	{
		IDLE = 0,
		APPEAR = 1,
		UPGRADE = 2,
	}
	
	private PlayerModel m_playerModel;
	private UMovieClip m_mcParent;
	private GUIManager.GUI_ELEM_TYPE m_guiType;
	
	private GAUGE_STATE m_state;
	
	/// <summary>
	/// Indexed by (int)GAUGE_STATE; created lazily in SetStateClip with one slot for each enum
	/// name.
	/// </summary>
	protected UMovieClip[] m_tabMcGaugeState;
	protected float[] m_tabGaugeStateAnimDuration;
	private bool m_isAppeared;
	private bool m_isStateLock;
	
	/// <summary>
	/// Texts from all state clips, so every state's label shows the same numbers.
	/// </summary>
	protected List<UMovieClipText> m_listMcText;
	
	protected uint m_iGaugeDisplayedMax;
	protected uint m_iGaugeRealMax;
	
	protected uint m_iGaugePreviousValue;
	protected uint m_iGaugeCurrentValue;
	
	protected float m_fGaugeAnimationTime;
	/// <summary>
	/// Forces UpdateGaugeAnim to re-seek the idle clip on the next frame even when the ratio is
	/// unchanged, after a state switch changed visibility.
	/// </summary>
	private bool m_UpdateGaugeAnim;
	
	protected UMovieClip m_mcGainFx;
	protected float m_fGainAnimDuration;
	protected float m_fGainTimer;
	
	void OnDestroy()
	{
		EventManager.Instance.RemoveListener<EventSetGaugeMax>(OnSetGaugeMax);
		EventManager.Instance.RemoveListener<EventSetGaugeValue>(OnSetGaugeValue);
	}
	
	void Awake()
	{
		EventManager.Instance.AddListener<EventSetGaugeMax>(OnSetGaugeMax);
		EventManager.Instance.AddListener<EventSetGaugeValue>(OnSetGaugeValue);
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	public void Init( PlayerModel _playerModel, UMovieClip _parentMClip, GUIManager.GUI_ELEM_TYPE _guiType)
	{
		m_playerModel = _playerModel;
		m_mcParent = _parentMClip;
		m_guiType = _guiType;
		
		// Fields are assigned before this check, so a failed Init still leaves them set.
		if(m_playerModel == null || m_mcParent == null)
		{
			Debug.LogError("EnergyGauge.Init error: m_playerModel == null || m_mcParent == null");
			return;
		}
		
		SetStateClip(GAUGE_STATE.IDLE, m_mcParent.FindByTag(ENERGY_GAUGE) as UMovieClip);
		SetStateClip(GAUGE_STATE.APPEAR, m_mcParent.FindByTag(ENERGY_APPEAR_ANIM) as UMovieClip);
		SetStateClip(GAUGE_STATE.UPGRADE, m_mcParent.FindByTag(ENERGY_MAX_UPGRADE) as UMovieClip);
		
		m_mcGainFx = m_mcParent.FindVisibleByTag(ENERGY_WIN) as UMovieClip;
		
		if(m_mcGainFx == null)
		{
			Debug.LogError("EnergyGauge.Init error: m_mcWin == null ");
			return;
		}
		
		m_fGainAnimDuration = Utils.GetBiggestAnimationTime(m_mcGainFx.gameObject);
    	Utils.SetWrapAnimationRecursively(m_mcGainFx.gameObject, WrapMode.Once);
		
		UMovieClipBase[] tabBtn = m_mcParent.FindAllByTag(BTN_MORE_ENERGY);
		
		foreach(UMovieClipBase btn in tabBtn)
		{
			GUIButton pBtn = btn.GetComponent<GUIButton>();
			pBtn.SetCallBack(_guiType,OnMoreEnergy,null,null,null,null,null);
		}
		
		
		ToolTipLauncher launcher = GetStateClip(GAUGE_STATE.IDLE).gameObject.AddComponent<ToolTipLauncher>();
		launcher.SetParameters(GUIManager.TOOLTIP.ToolTip2Bottom, -1, WIDTH_TOOLTIP_ENERGY, new ToolTip.ToolTipParameters("txt_tooltip_header_energy"), null, null);
		
		
		// On a first Init m_isAppeared is false, so SetState(UPGRADE) inside SetGaugeMax is
		// refused and the displayed max takes the real max at once, with no count-up.
		SetGaugeValue(0);
		SetGaugeMax(m_playerModel.GetGaugeMax(GDConst.GAUGES.ENERGY));
		m_isAppeared = false;
		SetState(GAUGE_STATE.APPEAR);
	}
	
	/// <summary>
	/// Stores the clip even when it is null, in which case GetStateClip returns null for that state
	/// and SetState skips it. Returns whether a clip was found.
	/// </summary>
	private bool SetStateClip(GAUGE_STATE _state, UMovieClip _mcState)
	{
		if(_mcState == null)
		{
			Log.Warn("EnergyGauge.SetStateClip error: UMovieClip State"+_state+" == null ");
		}
		
		if( m_tabMcGaugeState == null )
		{
			m_tabMcGaugeState = new UMovieClip[Enum.GetNames(typeof(GAUGE_STATE)).Length];
		}
		if( m_tabGaugeStateAnimDuration == null )
		{
			m_tabGaugeStateAnimDuration = new float[Enum.GetNames(typeof(GAUGE_STATE)).Length];
		}
		if(m_listMcText == null)
		{
			m_listMcText = new List<UMovieClipText>();
		}
		
		
		m_tabMcGaugeState[(int) _state] = _mcState;
		
		if(_mcState != null)
		{
			Utils.SetWrapAnimationRecursively(_mcState.gameObject, WrapMode.Once);
			m_tabGaugeStateAnimDuration[(int) _state] = Utils.GetBiggestAnimationTime(_mcState.gameObject);
			
			UMovieClipBase[] tabMcText = _mcState.FindAllByTag(ENERGY_TEXT);
			
			if(tabMcText != null)
			{
				foreach(UMovieClipBase mc in tabMcText)
				{
					mc.SetOutlineText(true);
				}
				foreach(UMovieClipBase mcText in tabMcText)
				{
					// Appending means a second call for the same state adds its texts again.
					m_listMcText.AddRange( mcText.GetComponentsInChildren<UMovieClipText>(true) );
				}
			}
		}
		
		return (_mcState != null);
	}
	
	/// <summary>
	/// Yields 0 for an out-of-range state, so the state coroutine then only waits until the next
	/// frame.
	/// </summary>
	private float GetStateAnimDuration(GAUGE_STATE _state)
	{
		float duration = 0;
		if( m_tabGaugeStateAnimDuration != null 
		&& m_tabGaugeStateAnimDuration.Length > (int) _state )
		{
			duration = m_tabGaugeStateAnimDuration[(int) _state];
		}
		
		return duration;
	}
	
	private UMovieClip GetStateClip(GAUGE_STATE _state)
	{
		UMovieClip stateClip = null;
		if( m_tabMcGaugeState != null 
		&& m_tabMcGaugeState.Length > (int) _state )
		{
			stateClip = m_tabMcGaugeState[(int) _state];
		}
		
		return  stateClip;
	}
	
	private GAUGE_STATE GetCurrentState()
	{
		return m_state;
	}
	
	private bool SetState(GAUGE_STATE _State)
	{
		bool v = true;
		
		// Refused until the appear animation has finished, or while a non-idle state's animation
		// is running. A refused UPGRADE makes SetGaugeMax set the max directly.
		if( (!m_isAppeared && _State != GAUGE_STATE.APPEAR)
		|| m_isStateLock)
		{
			return false;
		}
		
		m_state = _State;
		
		bool isGaugeVisible = IsGaugeVisible();
		
		foreach( GAUGE_STATE stateCheck in Enum.GetValues(typeof(GAUGE_STATE)) )
		{
			UMovieClip mcState = GetStateClip(stateCheck);
			if(mcState != null)
			{
				// Only the current state's clip is shown, and only while the idle clip is on layer
				// 11. Otherwise every state clip is hidden.
				bool isVisible = ( m_state == stateCheck && isGaugeVisible == v );
				mcState.Visible = isVisible;
			}
		}
		
		if(m_mcGainFx != null)
		{
			m_mcGainFx.Visible = (m_state == GAUGE_STATE.IDLE && isGaugeVisible == v);
		}
		
		// Non-idle states hold the lock until GaugeStateAnimCoroutine unlocks and calls
		// SetState(IDLE).
		if(m_state != GAUGE_STATE.IDLE)
		{
			m_isStateLock = true;
			StartCoroutine(GaugeStateAnimCoroutine());
		}
		else
		{
			m_isStateLock = false;
		}
		
		m_UpdateGaugeAnim = true;
		return true;
	}
	
	private void UpdateGainFx()
	{
		if(m_fGainTimer > 0)
		{
			m_fGainTimer -= Time.deltaTime;
		}
	}
	
	private bool IsGaugeVisible()
	{
		bool isVisible = false;
		
		UMovieClip gauge = GetStateClip(GAUGE_STATE.IDLE);
		
		if(gauge != null)
		{
			// Visibility is judged by the idle clip's layer alone, not by its Visible flag.
			isVisible = gauge.gameObject.layer == 11;
		}
		
		return isVisible;
	}

	// Update is called once per frame
	void Update () 
	{
		UpdateGainFx();
		
		bool isVisible = IsGaugeVisible();
		if(!isVisible)
		{
			// Leaving layer 11 resets the appeared flag, so the appear animation replays the next
			// time the gauge returns to that layer.
			m_isAppeared = false;
		}
		else if(!m_isAppeared && GetCurrentState() != GAUGE_STATE.APPEAR)
		{
			SetState(GAUGE_STATE.APPEAR);
		}
		
		UpdateGaugeInfos();
	}
	
	public void SetGaugeValue(uint _gaugeValue)
	{
		uint previousValue = m_iGaugeCurrentValue;
		m_iGaugeCurrentValue = _gaugeValue;
		
		// The gain effect plays only on an increase, and only once the previous run's timer,
		// counted down in UpdateGainFx, has run out.
		if(m_iGaugeCurrentValue > previousValue && m_fGainTimer <= 0)
		{
			m_fGainTimer = m_fGainAnimDuration;
			m_mcGainFx.Play();
		}
	}
	
	public void SetGaugeMax(uint _gaugeMax)
	{
		m_iGaugeRealMax = _gaugeMax;
		
		if( SetState(GAUGE_STATE.UPGRADE) )
		{
			StartCoroutine(GaugeMaxTextAnimCoroutine());
		}
		else
		{
			m_iGaugeDisplayedMax = m_iGaugeRealMax;
		}
	}
	
	public void UpdateGaugeInfos()
	{
		UpdateGaugeAnim();
		UpdateGaugeText();
	}
	
	public void UpdateGaugeAnim()
	{
		float fMax = 1.0f;
		// A displayed max of 0 divides by 1 instead. For example, a value of 30 gives 30, which is
		// clamped to 1, a full gauge.
		if(m_iGaugeDisplayedMax > 0)
		{
			fMax = (float) m_iGaugeDisplayedMax;
		}
		// Example: value 30 with displayed max 120 gives 0.25, and the idle clip plays from the
		// previous ratio towards time 0.25.
		float gaugeRatio = (float) m_iGaugeCurrentValue / fMax;
		
		gaugeRatio = Mathf.Clamp01(gaugeRatio);
		
		UMovieClip gauge = GetStateClip(GAUGE_STATE.IDLE);
		
		if(gauge != null)
		{
			if( gaugeRatio != m_fGaugeAnimationTime || m_UpdateGaugeAnim)
			{
				gauge.Play();
				gauge.SetAnimationTime(m_fGaugeAnimationTime);
				gauge.SetTimeTarget(gaugeRatio);
				m_UpdateGaugeAnim = false;
			}
		}
		
		m_fGaugeAnimationTime = gaugeRatio;
	}
	
	public void UpdateGaugeText()
	{
		if(m_listMcText != null)
		{
			// The value is capped at the displayed max. For example, 130 with max 120 shows
			// "120/120".
			uint txtValue = Math.Min(m_iGaugeCurrentValue, m_iGaugeDisplayedMax);
			foreach(UMovieClipText text in m_listMcText)
			{
				text.SetText(txtValue+"/"+m_iGaugeDisplayedMax);
			}
		}
	}
	
	public Vector3 GetPosPop()
	{
		Vector3 pos = Vector3.zero;
		UMovieClip gauge = GetStateClip(GAUGE_STATE.IDLE);
		if(gauge != null)
		{
			pos = gauge.transform.position;
		}
		return pos;
	}
	
	private bool OnMoreEnergy(object _param)
	{
		HoneyTracksUtil.UIPlusEnergy("Click");
		PopupManager.instance.OpenPopup("popup_feeding", new object[] { 0u, PopupConstants.TypeFood.Special });
		return true;
	}
	
	public void OnSetGaugeValue(EventSetGaugeValue _event)
	{
		// Handles only energy events for this gauge's own player. The value is read again from the
		// model rather than taken from the event.
		if(m_playerModel != null && m_playerModel == _event.player && _event.gaugeType == GDConst.GAUGES.ENERGY)
		{
			SetGaugeValue( (uint) m_playerModel.GetVisualGauge(GDConst.GAUGES.ENERGY));
		}
	}
	
	private IEnumerator GaugeStateAnimCoroutine()
	{
		// The state is captured when the coroutine starts, so m_isAppeared is set only if that
		// state was APPEAR.
		GAUGE_STATE state = GetCurrentState();
		float duration = GetStateAnimDuration(state);
		
		m_isStateLock = true;
		yield return new WaitForSeconds(duration);
		
		if(state == GAUGE_STATE.APPEAR)
		{
			m_isAppeared = true;
		}
		
		m_isStateLock = false;
		
		// The lock is cleared first, because SetState refuses any change while it is held.
		SetState(GAUGE_STATE.IDLE);
		yield return null;
	}
	
	private IEnumerator GaugeMaxTextAnimCoroutine()
	{
		// Counts over half the upgrade animation. Example: an upgrade clip of 2 s, with max going
		// from 100 to 150: at 0.4 s the ratio is 0.4, floor(50 × 0.4) = 20, so 120 is shown.
		float duration = GetStateAnimDuration(GAUGE_STATE.UPGRADE) / 2;
		uint startMax = m_iGaugeDisplayedMax;
		float startTime = Time.time;
		float endTime = startTime + duration;
		
		while(Time.time < endTime)
		{
			float timeRatio = 1.0f;
			if(duration > 0)
			{
				timeRatio = (Time.time - startTime) / duration;
			}
			float fDisplayedValue = (int)(m_iGaugeRealMax - startMax) * timeRatio;
			int displayedValue = Mathf.FloorToInt(fDisplayedValue);
			
			m_iGaugeDisplayedMax = (uint)displayedValue + startMax;
			
			yield return null;
		}
		
		// Sets the exact max, because the loop's last frame can fall short through flooring.
		m_iGaugeDisplayedMax = m_iGaugeRealMax;
	}
	
	public void OnSetGaugeMax(EventSetGaugeMax _event)
	{
		if(m_playerModel != null && m_playerModel == _event.player && _event.gaugeType == GDConst.GAUGES.ENERGY)
		{
			StartCoroutine(OnSetGaugeMaxCoroutine());
		}
	}
	
	IEnumerator OnSetGaugeMaxCoroutine()
	{
		// Waits 0.5 s of unpaused time before reading the new max. Any paused frame restarts the
		// full 0.5 s, and a missing Main.Instance ends the wait at once.
		float durationInit = 0.5f;
		float duration = durationInit;
		
		while(duration > 0 && Main.Instance != null)
		{
			if(!Main.Instance.isGamePaused)
			{
				duration -= Time.deltaTime;
			}
			else
			{
				duration = durationInit;
			}
			yield return null;
		}
		SetGaugeMax(m_playerModel.GetGaugeMax(GDConst.GAUGES.ENERGY));
		yield return null;
	}
}
