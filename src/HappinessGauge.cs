/*
 * Drives one mood gauge movie clip for one player. Init finds the tagged clip under the parent
 * and, for each MOOD_STATE, collects the green, orange and red gauge clips; from GEN it also takes
 * the sparkle clips and adds a tooltip. Every frame, UpdateMood first picks the clip state: the
 * one-time appear animation, in love, the full-gauge FINAL animation, or general. Then, once the
 * throttle time m_timeMoodUpdate has passed, it moves every gauge clip from the last happiness
 * ratio to the new one, scaled by m_fGaugeMaxRatio. It also toggles the sparkles and shows the
 * red, orange or green smiley layers. EnableGauge and MoodGaugeAppearing share a visibility
 * convention through the GameObject layer, 11 for shown and 17 for hidden.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using MelviFen.Unity;


public class HappinessGauge : MonoBehaviour
{
	/// <summary>
	/// Each value is both a state index of the main clip and an index into m_mcMoodStateList, so
	/// the order here must match the clip's states.
	/// </summary>
	public enum MOOD_STATE
	{
		GEN,
		APPEAR,
		FINAL,
		INLOVE
	}

	private const float WIDTH_MOOD_TOOLTIP = 100;
	private const float HEIGHT_MOOD_TOOLTIP = 100;

	
	// Constants
	protected const int NB_STATE_MAX = 7;

	/// <summary>
	/// These sparkle tags are searched for only inside the GEN state.
	/// </summary>
	protected const string MOOD_GAUGE_SPARK1_TAG = "mood_sparkling1_gen"; 
	protected const string MOOD_GAUGE_SPARK2_TAG = "mood_sparkling2_gen"; 
	protected const string LAYER_RED_GAUGE = "layer_red_gauge";
	protected const string LAYER_ORANGE_GAUGE = "layer_orange_gauge";
	protected const string LAYER_GREEN_GAUGE = "layer_green_gauge";
	/// <summary>
	/// Index 0 is the gauge layer and index 1 is the smiley layer; GetPosPop depends on that order
	/// for LAYER_GREENS.
	/// </summary>
	protected static readonly string[] LAYER_REDS = {  LAYER_RED_GAUGE, "layer_smiley_red"   };
	protected static readonly string[] LAYER_ORANGES = {  LAYER_ORANGE_GAUGE, "layer_smiley_orange"  };
	protected static readonly string[] LAYER_GREENS = {  LAYER_GREEN_GAUGE, "layer_smiley_green"  };
	
	protected const string MOOD_GAUGE_IN_LOVE_TAG = "mc_mood_inlove";
	protected const string MC_RED_GAUGE = "mc_red_gauge";
	protected const string MC_ORANGE_GAUGE = "mc_orange_gauge";
	protected const string MC_GREEN_GAUGE = "mc_green_gauge";
	protected const string MOOD_GAUGE_APPEAR_TAG = "mood_appear";

	//Members
	private float m_lastMoodValue;
	/// <summary>
	/// Game time before which UpdateMood skips refreshing the gauge, so that a running fill
	/// animation can finish.
	/// </summary>
	private float m_timeMoodUpdate;

	private PlayerModel m_playerModel;

	private UMovieClip m_mcMoodMain;

    private List<UMovieClip> m_mcMoodStateList;
	
    private List<UMovieClip> m_mcGaugesGreenList;
    private List<UMovieClip> m_mcGaugesOrangeList;
    private List<UMovieClip> m_mcGaugesRedList;
    private List<UMovieClip> m_mcGaugesSparklingList;
    private List<UMovieClip> m_mcAppearGaugesList;
	
    /// <summary>
    /// Limited to the range 0 to 1 in Init. It multiplies every animation time, so the clip is
    /// filled only up to this fraction of its length.
    /// </summary>
    private float m_fGaugeMaxRatio = 1f;

	private bool m_moodSparklingOn;

	public float m_lastGameTime;

	/// <summary>
	/// Ratio that each colour list was last moved to, which becomes the start point of the next
	/// move.
	/// </summary>
	float m_currentGreenTime, m_currentOrangeTime, m_currentRedTime;

	private bool m_enableGauge;

	private bool m_moodAppeared;

	private bool m_moodAppearing;

	/// <summary>
	/// Set by MaxMoodCoroutine once the FINAL animation has had time to play, which lets UpdateMood
	/// switch back to GEN.
	/// </summary>
	private bool m_isMaxMoodEnd;

	private UMovieClip m_parentMClip;

	private string m_gaugeName;

	/// <summary>
	/// Removes the listener that Awake registered.
	/// </summary>
	void OnDestroy()
	{
		EventManager.Instance.RemoveListener<EventSetGaugeMax>(OnSetGaugeMax);
	}
	
	// Use this for initialization
	void Awake()
	{	
		EventManager.Instance.AddListener<EventSetGaugeMax>(OnSetGaugeMax);
	}
	
	void Start ()
	{	
	}
	
	/// <summary>
	/// UpdateMood returns at once until Init has found the clip and EnableGauge(true) has been
	/// called.
	/// </summary>
	void Update()
	{
			UpdateMood();
	}

	/// <summary>
	/// Turning the gauge off clears both appear flags, so the appear animation plays again the next
	/// time the gauge is turned on.
	/// </summary>
	public void EnableGauge(bool _enable)
	{
		m_enableGauge = _enable;
		if(m_mcMoodMain != null)
		{
			m_mcMoodMain.Visible = m_enableGauge;
		}

		if(!m_enableGauge)
		{
			m_moodAppeared = false;

			m_moodAppearing = false;

			// Layer 17 marks the gauge as hidden and layer 11 as shown. MoodGaugeAppearing tests
			// these same numbers, so they must stay in step.
			if(m_mcMoodMain != null)
				Utils.SetLayerRecursively(m_mcMoodMain.gameObject, 17);
		}
		else
		{
			if(m_mcMoodMain != null)
				Utils.SetLayerRecursively(m_mcMoodMain.gameObject, 11);

			PlaySpark();
		}
	}

	/// <summary>
	/// Example: a _fGaugeMaxRatio of 1.5 is stored as 1.
	/// </summary>
	public void Init(PlayerModel _playerModel, UMovieClip _parentMClip, string _gaugeName, float _fGaugeMaxRatio = 1f)
	{
		m_playerModel = _playerModel;
		m_parentMClip = _parentMClip;
		m_gaugeName = _gaugeName;
		m_fGaugeMaxRatio = Mathf.Clamp01(_fGaugeMaxRatio);
		InitGauge();
	}

	/// <summary>
	/// The lists are recreated on every call. With no parent clip the method returns here and
	/// leaves the lists empty.
	/// </summary>
	private void InitGauge()
	{
	
		m_mcMoodStateList = new List<UMovieClip>();

		m_mcGaugesGreenList = new List<UMovieClip>();
		m_mcGaugesOrangeList = new List<UMovieClip>();
		m_mcGaugesRedList = new List<UMovieClip>();
		m_mcGaugesSparklingList = new List<UMovieClip>(NB_STATE_MAX);

		m_mcAppearGaugesList = new List<UMovieClip>(NB_STATE_MAX);

		m_currentGreenTime = 0;
		m_currentOrangeTime = 0;
		m_currentRedTime = 0;

		if (m_parentMClip == null)
		{
			return;
		}

		m_mcMoodMain = m_parentMClip.FindByTag(m_gaugeName) as UMovieClip;

		foreach (MOOD_STATE t in System.Enum.GetValues(typeof(MOOD_STATE)))
		{
			// One entry is added per enum value, in enum order, so that GetMoodStateClip can index
			// by (int)state.
			m_mcMoodStateList.Add( Utils.GetMCStateAndSetStateInt(m_mcMoodMain, (int)t) );

			// The main clip is switched to each state in turn while that state's gauges are
			// gathered.
			SetMoodState( t );

			UMovieClip mcState = GetMoodStateClip( t );
			if(mcState != null)
			{
				UMovieClipBase[] tabMCBase = mcState.FindAllByTag(MC_GREEN_GAUGE);
				if(tabMCBase != null)
				{
					foreach (UMovieClipBase mcBase in tabMCBase)
					{
						// Green entries that are not a UMovieClip are skipped.
						UMovieClip mcGauge = mcBase as UMovieClip;
						
						if(mcGauge != null)
						{
							// Clamp makes the clip stop at its end rather than loop.
							Utils.SetWrapAnimationRecursively(mcGauge.gameObject, WrapMode.Clamp);
							m_mcGaugesGreenList.Add(mcGauge);
						}
					}
				}
				
				tabMCBase = mcState.FindAllByTag(MC_ORANGE_GAUGE);
				if(tabMCBase != null)
				{
					foreach (UMovieClip mcGauge in tabMCBase)
					{
						Utils.SetWrapAnimationRecursively(mcGauge.gameObject, WrapMode.Clamp);
						m_mcGaugesOrangeList.Add(mcGauge);
					}
				}
				
				tabMCBase = mcState.FindAllByTag(MC_RED_GAUGE);
				if(tabMCBase != null)
				{
					foreach (UMovieClip mcGauge in tabMCBase)
					{
						Utils.SetWrapAnimationRecursively(mcGauge.gameObject, WrapMode.Clamp);
						m_mcGaugesRedList.Add(mcGauge);
					}
				}		

				// The tooltip and the sparkle clips are set up only from the GEN state; the
				// tooltip goes on the first green gauge only.
				if (t == MOOD_STATE.GEN)
				{
					if (m_mcGaugesGreenList.Count > 0)
					{
						ToolTipLauncher toolTipLauncher = m_mcGaugesGreenList[0].gameObject.AddComponent<ToolTipLauncher>();
						toolTipLauncher.SetParameters(GUIManager.TOOLTIP.ToolTip2Top, WIDTH_MOOD_TOOLTIP, HEIGHT_MOOD_TOOLTIP, 
						                              new ToolTip.ToolTipParameters("txt_tooltip_gauge_mood", -1f), 
						                              CallBackMoodTooltipLauncher, null);
					}

					tabMCBase = mcState.FindAllByTag(MOOD_GAUGE_SPARK1_TAG);
					if(tabMCBase != null)
					{
						foreach (UMovieClipBase mcBase in tabMCBase)
						{
							// Sparkles loop but stay hidden until PlaySpark runs.
							Utils.SetWrapAnimationRecursively(mcBase.gameObject, WrapMode.Loop);
							m_mcGaugesSparklingList.Add(mcBase as UMovieClip);
							mcBase.Visible = false;
						}
					}
					tabMCBase = mcState.FindAllByTag(MOOD_GAUGE_SPARK2_TAG);
					if(tabMCBase != null)
					{
						foreach (UMovieClipBase mcBase in tabMCBase)
						{
							Utils.SetWrapAnimationRecursively(mcBase.gameObject, WrapMode.Loop);
							m_mcGaugesSparklingList.Add(mcBase as UMovieClip);
							mcBase.Visible = false;
						}
					}
				}
			}

		}

		// force animation to appear
		SetMoodState( MOOD_STATE.APPEAR );
	}

	/// <summary>
	/// Valid only after InitGauge has filled the list; callers check the returned entry for null.
	/// </summary>
	private UMovieClip GetMoodStateClip(MOOD_STATE _state)
	{
		return m_mcMoodStateList[(int)_state];
	}

	/// <summary>
	/// Falls back to GEN when there is no main clip.
	/// </summary>
	private MOOD_STATE GetCurrentMoodState()
	{
		if(m_mcMoodMain != null)
		{
			return (MOOD_STATE)m_mcMoodMain.CurrentState;
		}

		return MOOD_STATE.GEN;
	}

	/// <summary>
	/// Skips SetState when the clip is already in that state, so calling it every frame does not
	/// restart the state.
	/// </summary>
	private void SetMoodState(MOOD_STATE _moodState)
	{
		if(m_mcMoodMain != null && m_mcMoodMain.CurrentState != (int)_moodState)
		{
			m_mcMoodMain.SetState((int)_moodState);
		}
	}

	/// <summary>
	/// Builds the tooltip text from the visual gauge value and the gauge maximum, for example "
	/// 40/100".
	/// </summary>
	private bool CallBackMoodTooltipLauncher(ToolTipLauncher obj) 
	{
		if (obj)
		{
			obj.GetParameters().customTxt = " " + m_playerModel.GetVisualGauge(GDConst.GAUGES.HAPPINESS) + "/" + m_playerModel.GetGaugeMax(GDConst.GAUGES.HAPPINESS);
		}
		return true;
	}

	/// <summary>
	/// Returns true while the appear animation is unfinished. On the first frame at layer 11, the
	/// APPEAR state plays once and AppearingCoroutine marks it done after its longest animation
	/// time; if that time is 0, it counts as done at once. At layer 17 both flags are cleared.
	/// </summary>
	private bool MoodGaugeAppearing()
	{
		if(m_mcMoodMain != null && m_mcMoodMain.gameObject.layer == 11 && !m_moodAppearing && !m_moodAppeared)
		{
			
			m_moodAppearing = true;
			SetMoodState(MOOD_STATE.APPEAR);

			float fTime = 0f;
			
			UMovieClip mcMoodState = GetMoodStateClip(MOOD_STATE.APPEAR);
			if(mcMoodState != null)
			{
				fTime = Utils.GetBiggestAnimationTime(mcMoodState.gameObject);
			}
			
			if(fTime > 0f)
			{
				// Once mode makes the appear animation play a single time.
				Utils.SetWrapAnimationRecursively(mcMoodState.gameObject, WrapMode.Once);
				mcMoodState.Play();

				StartCoroutine(AppearingCoroutine(fTime));
			}
			else
			{
				m_moodAppeared = true;
			}
		}
		else if (m_mcMoodMain != null && m_mcMoodMain.gameObject.layer == 17)
		{
			if (m_moodAppeared || m_moodAppearing)
			{
				m_moodAppeared = false;
				m_moodAppearing = false;
			}
		}
		
		return ! m_moodAppeared;
	}	


	void UpdateMood( )
	{
		if(m_mcMoodMain == null || !m_enableGauge)
		{
			return;
		}
		
		bool isInLove = false;
		if(m_playerModel != null)
		{
			isInLove = m_playerModel.GetState(PMState.TYPE.IN_LOVE);	
			
			if	( m_mcMoodMain.gameObject.layer == 17)
			{
				isInLove = m_playerModel.GetState( PMState.TYPE.IN_LOVE );
			}
		}

		// While the gauge is appearing, the clip state is left alone, but the fill refresh below
		// still runs.
		if (MoodGaugeAppearing())
		{
		}
		else
		{
			if(isInLove)
			{
				if(GetCurrentMoodState() != MOOD_STATE.INLOVE)
				{
					SetMoodState(MOOD_STATE.INLOVE);
				}
			}
			else
			{
				// Stays in FINAL until m_isMaxMoodEnd is set, then returns to GEN.
				if(GetCurrentMoodState() != MOOD_STATE.FINAL || m_isMaxMoodEnd)
				{	
					SetMoodState(MOOD_STATE.GEN);
				}
			}
		}	
		
		float currentMood = 0;
		if(m_playerModel != null) 
		{
			currentMood = m_playerModel.getGaugeRatio(GDConst.GAUGES.HAPPINESS);
		}

		// The fill refresh is throttled, while the state selection above runs every frame.
		if(m_timeMoodUpdate > Main.Instance.gameTime)
		{
			return;
		}
		
		float timeToSet = currentMood;

		// The value has not changed and sparkles are on, so they stop. If the gauge is full while
		// in GEN, the FINAL animation plays for its longest animation time; with a zero time the
		// state goes straight back to GEN.
		if(timeToSet == m_lastMoodValue && m_moodSparklingOn)
		{
			StopSpark(); 
			
			if(timeToSet == 1f && GetCurrentMoodState() == MOOD_STATE.GEN)
			{
				SetMoodState(MOOD_STATE.FINAL);

				float fTime = 0f;

				UMovieClip mcMoodState = GetMoodStateClip(MOOD_STATE.FINAL);
				if(mcMoodState != null)
				{
					fTime = Utils.GetBiggestAnimationTime(mcMoodState.gameObject);
				}
				
				if(fTime > 0f)
				{
					m_isMaxMoodEnd = false;
					StartCoroutine(MaxMoodCoroutine(fTime));
				}
				else
				{
					SetMoodState(MOOD_STATE.GEN);
				}
			}
		}
		// start spark when gauge is incress more than X% from last update
		else if(timeToSet > m_lastMoodValue && timeToSet - m_lastMoodValue > GDModel.instance.gaugesSparkThreshold[(int)GDConst.GAUGES.HAPPINESS]/100f)
		{
			// Example: a threshold of 10 gives 0.1, so a rise from 0.30 to 0.45 starts the
			// sparkles and a rise to 0.35 does not.
			PlaySpark();
		}
		
		float currentGreenFrame = timeToSet;
		float currentOrangeFrame = timeToSet;
		float currentRedFrame= timeToSet;

		// Each list moves from its previous value to the new ratio and returns its longest clip
		// length.
		float timeForGreen = SetAllGaugeInList(m_currentGreenTime, currentGreenFrame, m_mcGaugesGreenList);
		float timeForOrange = SetAllGaugeInList(m_currentOrangeTime, currentOrangeFrame, m_mcGaugesOrangeList);
		float timeForRed = SetAllGaugeInList(m_currentRedTime, currentRedFrame, m_mcGaugesRedList);

		m_currentGreenTime = currentGreenFrame;
		m_currentOrangeTime = currentOrangeFrame;
		m_currentRedTime = currentRedFrame;

		float timeForAnim = Mathf.Max(new float[]{timeForGreen, timeForOrange, timeForRed});
		// Example: a 2 s clip and a change from 0.5 to 0.75 give 0.5 s, plus one frame's
		// deltaTime, before the next refresh.
		float timeBeforeNextUpdate =   timeForAnim * Mathf.Abs(timeToSet - m_lastMoodValue);  
		m_timeMoodUpdate = Main.Instance.gameTime + timeBeforeNextUpdate + Time.deltaTime ;

		m_lastMoodValue 	= timeToSet;
		m_lastGameTime 		= Main.Instance.gameTime;
		
		ShowMoodIcone(timeToSet);
	}

	/// <summary>
	/// Thresholds default to the GDModel values and are replaced by the player's own when a player
	/// is set. Example with orange 0.6 and red 0.3: at 0.25 the red and orange layers show, at 0.5
	/// only orange shows, and at 0.7 only green shows.
	/// </summary>
	void ShowMoodIcone(float timeTarget)
	{
		float ratioOrange = GDModel.instance.gaugeMoodOrangeMax;
		float ratioRed = GDModel.instance.gaugeMoodRedMax;
		
		if(m_playerModel != null)
		{
			ratioOrange = m_playerModel.GetHappinessStateGaugeRatioMax(GDConst.HAPPINESS_STATE.ORANGE);
			ratioRed = m_playerModel.GetHappinessStateGaugeRatioMax(GDConst.HAPPINESS_STATE.RED);
		}

		UMovieClip mcMoodStateGen = GetMoodStateClip(MOOD_STATE.GEN);
		if(mcMoodStateGen != null)
		{
			UMovieClipLayer mcLayer = null;

			foreach	(string s in LAYER_REDS)
			{
				mcLayer = mcMoodStateGen.GetLayer(s);
				if(mcLayer != null)
				{
					mcLayer.Visible = timeTarget <= ratioRed;
				}
			}
			
			foreach	(string s in LAYER_ORANGES)
			{
				mcLayer = mcMoodStateGen.GetLayer(s);
				if(mcLayer != null)
				{
					mcLayer.Visible = timeTarget <= ratioOrange;
				}
			}
			
			foreach	(string s in LAYER_GREENS)
			{
				mcLayer = mcMoodStateGen.GetLayer(s);
				if(mcLayer != null)
				{
					mcLayer.Visible = timeTarget > ratioOrange;
				}
			}
		}
	}


	/// <summary>
	/// Sets all three colour lists to one time with no animation span, and records it as their
	/// current time.
	/// </summary>
	void SetAllGaugeTime(float _time)
	{
		SetAllGaugeInList(_time, _time, m_mcGaugesGreenList);
		SetAllGaugeInList(_time, _time, m_mcGaugesOrangeList);
		SetAllGaugeInList(_time, _time, m_mcGaugesRedList);
		
		m_currentGreenTime = _time;
		m_currentOrangeTime = _time;
		m_currentRedTime = _time;
	}

	/// <summary>
	/// Both times are scaled by m_fGaugeMaxRatio; for example, a ratio of 0.45 with mood 0.5
	/// targets 0.225. Returns the longest clip length, or 0 for a null or empty list.
	/// </summary>
	float SetAllGaugeInList(float timeToStart, float timeToSet, IEnumerable<UMovieClip> toSet)
	{
		float timeForAnim = 0;
		if(toSet != null)
		{
			foreach(var uMovieClip in toSet)
			{
				if(uMovieClip != null)
				{
					uMovieClip.Play();
					uMovieClip.SetAnimationTime(timeToStart * m_fGaugeMaxRatio);
					uMovieClip.SetTimeTarget(timeToSet * m_fGaugeMaxRatio);
					if(uMovieClip.animation.clip.length >= timeForAnim)
					{
						timeForAnim = uMovieClip.animation.clip.length;
					}
				}
			}
		}
		return timeForAnim;
	}

	/// <summary>
	/// Gives the world position of the green smiley layer in the GEN state, or Vector3.zero when
	/// that clip or layer is missing.
	/// </summary>
	public Vector3 GetPosPop()
	{
		Vector3 pos = Vector3.zero;
		UMovieClip moodStateGenGauge = GetMoodStateClip(MOOD_STATE.GEN);

		if(moodStateGenGauge != null)
		{
			UMovieClipLayer layerGauge = moodStateGenGauge.GetLayer(LAYER_GREENS[1]);
			if (layerGauge != null)
			{
				pos = layerGauge.transform.position;
			}
		}
		return pos;
	}
	
	public void UpdateScreen(Vector3 vAnchor)
	{
		if(m_mcMoodMain != null)
		{
			// Moves the parent transform of the main clip, not the clip itself.
			m_mcMoodMain.transform.parent.localPosition = vAnchor;
		}
	}

	IEnumerator AppearingCoroutine(float time)
	{
		yield return new WaitForSeconds(time);

		// If the gauge was hidden during the wait, the flags have been cleared and the result is
		// dropped.
		if	( m_moodAppearing )
		{
			m_moodAppeared = true;
		}
		
		yield return null;
	}

	IEnumerator MaxMoodCoroutine(float time)
	{
		yield return new WaitForSeconds(time);
		m_isMaxMoodEnd = true;
		yield return null;
	}

	/// <summary>
	/// Hidden sparkle clips are shown and started only when sparkles are off; the flag is set
	/// either way.
	/// </summary>
	private void PlaySpark()
	{
		if(m_mcGaugesSparklingList != null && ! m_moodSparklingOn)
		{
			foreach(UMovieClip mcClip in m_mcGaugesSparklingList)
			{
				if(! mcClip.Visible)
				{
					mcClip.Visible = true;
					mcClip.Play();
				}
			}

		}
		
		m_moodSparklingOn = true;
	}

	private void StopSpark()
	{
		if(m_mcGaugesSparklingList != null)
		{
			foreach(UMovieClip mcClip in m_mcGaugesSparklingList)
			{	
				mcClip.Visible = false;
				mcClip.Stop();
			}
		}
		
		m_moodSparklingOn = false;
	}	

	/// <summary>
	/// Reacts only when this gauge is enabled and has appeared, and only for its own player's
	/// happiness gauge.
	/// </summary>
	public void OnSetGaugeMax(EventSetGaugeMax _event)
	{
		if (m_enableGauge && m_moodAppeared && m_playerModel != null &&
		    m_playerModel == _event.player && 
		    _event.gaugeType == GDConst.GAUGES.HAPPINESS)
			StartCoroutine(OnSetGaugeMaxCoroutine());
	}	
	/// <summary>
	/// Waits 0.5 s of unpaused time, restarting the full countdown whenever the game is paused; if
	/// Main.Instance disappears, the wait ends early.
	/// </summary>
	IEnumerator OnSetGaugeMaxCoroutine()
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
		PlaySpark();
		yield return null;
	}
}
