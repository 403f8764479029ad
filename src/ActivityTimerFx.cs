/*
 * Drives a movie-clip effect shown over a running activity. Awake instantiates the effect prefab
 * under this object and caches its child clips by tag. Each frame, Update hides the effect by zero
 * scale when it is switched off or the game is paused, fills the timer gauge and moves a pointer.
 * OnLoop shows either an energy countdown (activity Id 3) or a success gauge whose fail, success
 * and premium bands and pointer target come from SetSuccessGauges. The pointer bounces across 0..1
 * until the loop nears its end, then slows and snaps onto the target. OnResult and Stop then let
 * the effect linger for RESULT_DURATION before hiding.
 */
using UnityEngine;

/// <summary>
/// ActivityTimerFx.
/// FX for activity timer.
/// </summary>
public class ActivityTimerFx : MonoBehaviour 
{
    /// <summary>
    /// Seconds of game time the effect stays up after the activity stops while a result is shown.
    /// </summary>
    private const float RESULT_DURATION = 1.5f;
    /// <summary>
    /// Pointer speeds are in gauge units per second, where the full gauge spans 0..1.
    /// </summary>
    private const float POINTER_SPEED_MAX = 3f;
    private const float POINTER_SPEED_MIN = 0.4f;
    private const float POINTER_DECELERATE_DISTANCE = 1f;
    /// <summary>
    /// Deceleration starts once the controller estimates this many seconds or fewer remain before
    /// the loop animation ends.
    /// </summary>
    private const float POINTER_DECELERATE_DURATION = 1.7f;

    private const string TAG_STATE_TIMER = "timer_gauge";            // Energy activement
    private const string TAG_STATE_ENERGY = "energy_time";           // Energy
    private const string TAG_STATE_SUCCESS = "success_gauge";        // Success gauge


    private const string TAG_GAUGE_TIMER = "gauge";
    private const string TAG_GAUGE_PREMIUM = "mc_premium_gauge";
    private const string TAG_GAUGE_SUCCESS = "mc_success_gauge";
    private const string TAG_GAUGE_FAIL = "mc_fail_gauge";
    private const string TAG_POINTER = "mc_pointer";
    
    private const string SLEEP_TIMER_TAG = "energy_time";

    /// <summary>
    /// Cast to int and passed to m_mcFX.SetState; only ENERGY and SUCCESS are set by this class.
    /// </summary>
    public enum STATE
    {
        TIMER = 0,
        ENERGY = 1,
        SUCCESS = 2
    }

    #region private: attributes
    private ActivityController m_activityController = null;

    private GameObject          m_gameObjFX                 = null;
    private MelviFen.Unity.UMovieClip         m_mcFX                      = null;

    /// <summary>
    /// Every text under the energy_time clip gets the same string from SetEnergyTimer.
    /// </summary>
    private MelviFen.Unity.UMovieClipText[] m_tSleepTimerTexts    = null;
    private bool                m_isFxVisible               = false;

    private MelviFen.Unity.UMovieClip         m_mcTimerGaugeFx            = null;
    private MelviFen.Unity.UMovieClip         m_mcGaugePremium            = null;
    private MelviFen.Unity.UMovieClip         m_mcGaugeSuccess            = null;
    private MelviFen.Unity.UMovieClip         m_mcGaugeFail               = null;
    private MelviFen.Unity.UMovieClip         m_mcPointer                 = null;

    private bool m_isActivityPlaying;
    private double m_activityStart;
    private bool m_isShowResult;
    private bool m_isPointerOnResult;
    /// <summary>
    /// Pointer state: position and target lie in 0..1, the sign is +1 or -1 and flips on each
    /// bounce, and the factor is the deceleration used in UpdatePointer.
    /// </summary>
    private float m_resultTimer;
    private float m_pointerAnimTimeResult;
    private float m_pointerAnimationTime;
    private float m_pointerAnimationSpeed;
    private float m_pointerAnimationSpeedSign = 1;
    private float m_pointerDecelerateTimer;
    private float m_pointerDecelerateFactor;
    private bool m_isPointerDecelerate;
    /// <summary>
    /// True when only one outcome is possible; the pointer is then hidden and its target is fixed
    /// at 1.
    /// </summary>
    private bool m_isOneSuccessChoice;
    #endregion

    #region public: properties
    public ActivityController activityController
    {
        get { return m_activityController; }
        set { m_activityController = value; }
    }
    #endregion

    #region public: methods
    private void Awake()
    {
        m_isActivityPlaying = false;

        m_gameObjFX         = Instantiate(Resources.Load( "Models/960x640/FX/FX_FX_anim_pm_mc_fx_pm2" )) as GameObject;
        m_gameObjFX.name    = "ActivityFxTimer";
        m_gameObjFX.transform.parent    = gameObject.transform;
        m_gameObjFX.transform.localPosition = new Vector3( 0f, 0f, 0f );
        m_mcFX          = m_gameObjFX.GetComponent<MelviFen.Unity.UMovieClip>();

        // Loop is applied to the whole tree first, so the three gauges below must be switched to
        // Once after this call, not before.
        Utils.SetWrapAnimationRecursively( m_mcFX.gameObject, WrapMode.Loop );
        m_mcFX.Visible  = false;

        // Passing true also collects texts on inactive children.
        m_tSleepTimerTexts = ((MelviFen.Unity.UMovieClip)m_mcFX.FindByTag(SLEEP_TIMER_TAG)).GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true);

        // All five clips are looked up inside the success_gauge state clip.
        m_mcTimerGaugeFx = ((MelviFen.Unity.UMovieClip)m_mcFX.FindByTag(TAG_STATE_SUCCESS)).FindByTag(TAG_GAUGE_TIMER) as MelviFen.Unity.UMovieClip;
        m_mcPointer = ((MelviFen.Unity.UMovieClip)m_mcFX.FindByTag(TAG_STATE_SUCCESS)).FindByTag(TAG_POINTER) as MelviFen.Unity.UMovieClip;
        m_mcGaugePremium = ((MelviFen.Unity.UMovieClip)m_mcFX.FindByTag(TAG_STATE_SUCCESS)).FindByTag(TAG_GAUGE_PREMIUM) as MelviFen.Unity.UMovieClip;
        m_mcGaugeSuccess = ((MelviFen.Unity.UMovieClip)m_mcFX.FindByTag(TAG_STATE_SUCCESS)).FindByTag(TAG_GAUGE_SUCCESS) as MelviFen.Unity.UMovieClip;
        m_mcGaugeFail = ((MelviFen.Unity.UMovieClip)m_mcFX.FindByTag(TAG_STATE_SUCCESS)).FindByTag(TAG_GAUGE_FAIL) as MelviFen.Unity.UMovieClip;

        Utils.SetWrapAnimationRecursively( m_mcGaugePremium.gameObject, WrapMode.Once );
        Utils.SetWrapAnimationRecursively( m_mcGaugeSuccess.gameObject, WrapMode.Once );
        Utils.SetWrapAnimationRecursively( m_mcGaugeFail.gameObject, WrapMode.Once );

        SetVisible( true );
    }

    private void Start()
	{
        
	}
    
	private void Update()
	{
        UpdateVisible();
        // Cancels any rotation inherited from the parent so the effect stays upright.
        gameObject.transform.rotation = Quaternion.identity;

        UpdateTimer();
        UpdatePointer();
	}

    public void SetEnergyTimer( float _delay )
    {
        float delayClamp    = Mathf.Max( _delay, 0 );
        // Formats as MM:SS; 125.7 becomes 2 and 5.7, giving "02:05", and negative delays show
        // "00:00".
        string sTimer       = Mathf.FloorToInt( delayClamp / 60 ).ToString( "00" ) + ":" + Mathf.FloorToInt( delayClamp % 60 ).ToString( "00" );

        foreach( MelviFen.Unity.UMovieClipText tSleepTimerText in m_tSleepTimerTexts )
        {
            tSleepTimerText.SetText( sTimer );
        }
    }
    
    public void UpdateTimer()
    {
        if (m_isActivityPlaying)
        {
            // Fills the timer gauge from the controller's estimated progress, clamped to 0..1.
            float time = Mathf.Clamp(activityController.GetActivityEstimatedTimerRatio(), 0f, 1f);
            m_mcTimerGaugeFx.SetAnimationTime(time);

            if (!m_isPointerDecelerate)
            {
                float estimatedTimeBeforeLoop = activityController.GetEstimatedTimeBeforeLoopAnimEnd();
                // Runs once per loop because m_isPointerDecelerate is only cleared in OnLoop; a
                // one-choice gauge starts slowing at once.
                if (estimatedTimeBeforeLoop <= POINTER_DECELERATE_DURATION || m_isOneSuccessChoice)
                {
                    m_isPointerDecelerate = true;
                    m_pointerDecelerateTimer = 0f;
                    m_pointerDecelerateFactor = 0f;

                    // Distance is measured along the bouncing path. Forward from 0.8 to a target
                    // of 0.3 goes up to 1 and back: 0.2 + 0.7 = 0.9. Backward from 0.2 to 0.5 goes
                    // down to 0 and back: 0.5 + 0.2 = 0.7.
                    float pointerDistance = m_pointerAnimTimeResult;
                    if (m_pointerAnimationSpeedSign > 0) //Moving forward: take account of the relative position between pointer end position and current position
                    {
                        if (m_pointerAnimationTime <= m_pointerAnimTimeResult)
                        {
                            pointerDistance = m_pointerAnimTimeResult - m_pointerAnimationTime;
                        }
                        else
                        {
                            pointerDistance = (1f - m_pointerAnimTimeResult) + (1f - m_pointerAnimationTime);
                        }
                    }
                    else //Moving backward: take account of the relative position between pointer end position and current position
                    {
                        if (m_pointerAnimationTime >= m_pointerAnimTimeResult)
                        {
                            pointerDistance = m_pointerAnimationTime - m_pointerAnimTimeResult;
                        }
                        else
                        {
                            pointerDistance = m_pointerAnimTimeResult + m_pointerAnimationTime;
                        }
                    }
                    // Adds one extra full sweep, so the distance is never below 1.
                    pointerDistance += 1;

                    float a = 8.84f;
                    // For a distance of 1.9 the factor is 8.84 / 3.8 ≈ 2.33. Speed 3 - 0.5 × 2.33
                    // × t² then falls to 0.4 after about 1.5 seconds.
                    m_pointerDecelerateFactor = a / (2f * pointerDistance);
                }
            }
        }
        else if (m_isShowResult && m_mcFX.Visible)
        {
            // Counts from the last OnResult, so the effect hides RESULT_DURATION after that call
            // once playing has stopped.
            m_resultTimer += Main.Instance.gameDeltaTime;
            if (m_resultTimer > RESULT_DURATION)
            {
                m_mcFX.Visible = false;
                m_isShowResult = false;
            }
        }
    }

    public void UpdatePointer()
    {
        // The pointer keeps moving after Stop while a result is still shown.
        if (m_isActivityPlaying || m_isShowResult)
        {
            if (m_isPointerOnResult)
            {
                m_pointerAnimationSpeed = 0f;
            }
            else if (m_isPointerDecelerate)
            {
                m_pointerDecelerateTimer += Main.Instance.gameDeltaTime;

                if (m_pointerDecelerateFactor > 0f)
                {
                    // Speed falls with the square of the time spent decelerating.
                    m_pointerAnimationSpeed = POINTER_SPEED_MAX - 0.5f * m_pointerDecelerateFactor * m_pointerDecelerateTimer * m_pointerDecelerateTimer;
                }
                else
                {
                    m_pointerAnimationSpeed = POINTER_SPEED_MIN;
                }

                // Reaching the minimum speed marks the result as shown, which enables the snap
                // check below.
                m_pointerAnimationSpeed = Mathf.Max(m_pointerAnimationSpeed, POINTER_SPEED_MIN);

                if (m_pointerAnimationSpeed == POINTER_SPEED_MIN)
                {
                    m_isShowResult = true;
                }
            }
            else
            {
                m_pointerAnimationSpeed = POINTER_SPEED_MAX;
            }

            // The previous position is kept so the snap check can see whether this step crossed
            // the target.
            float animationTimeBefore = m_pointerAnimationTime;
            m_pointerAnimationTime += m_pointerAnimationSpeed * Main.Instance.gameDeltaTime * m_pointerAnimationSpeedSign;

            if (m_isShowResult || m_isOneSuccessChoice)
            {
                if (!m_isPointerOnResult)
                {
                    // Snaps when the target lies strictly between the old and new positions in
                    // either direction; afterwards speed stays 0.
                    if ((animationTimeBefore < m_pointerAnimTimeResult && m_pointerAnimTimeResult < m_pointerAnimationTime) ||
                        (animationTimeBefore > m_pointerAnimTimeResult && m_pointerAnimTimeResult > m_pointerAnimationTime))
                    {
                        m_isPointerOnResult = true;
                        m_pointerAnimationTime = m_pointerAnimTimeResult;
                    }
                }
            }

            // Reflects overshoot at the ends: 1.1 becomes 0.9 and the direction flips. The clamp
            // then handles any step longer than a full gauge.
            if (m_pointerAnimationTime > 1f)
            {
                float overflow = m_pointerAnimationTime - 1f;
                m_pointerAnimationTime = 1f - overflow;
                m_pointerAnimationSpeedSign = -m_pointerAnimationSpeedSign;
            }
            else if (m_pointerAnimationTime < 0f)
            {
                float overflow = -m_pointerAnimationTime;
                m_pointerAnimationTime = overflow;
                m_pointerAnimationSpeedSign = -m_pointerAnimationSpeedSign;
            }
            m_pointerAnimationTime = Mathf.Clamp01(m_pointerAnimationTime);

            SetPointerAnimTime(m_pointerAnimationTime);
        }
    }

    public void OnLoop()
    {
        // Only the main player's current activity shows the effect.
        if (activityController == null || activityController.currentActivity == null || !activityController.PerfectMan.PlayerInfo.isMainPlayer)
        {
            return;
        }
        // When the effect is already visible from a previous loop, the pointer keeps its position
        // instead of being reset.
        bool initTime = true;
        if (m_mcFX.Visible)
        {
            initTime = false;
        }
        m_mcFX.Visible  = true;

        m_gameObjFX.transform.localPosition = activityController.PerfectMan.GetCurrentFXOffset(true);
        // Activity Id 3 shows the energy countdown instead of the success gauge.
        if (activityController.currentActivity.Id == 3)
        {
            m_mcFX.SetState( (int)STATE.ENERGY );
        }
        else
        {
            m_mcFX.SetState( (int)STATE.SUCCESS );
            m_mcTimerGaugeFx.Stop();
            m_mcTimerGaugeFx.SetAnimationTime(0f);
            m_mcPointer.Stop();

            // Gauge bands and the pointer target are recomputed every loop from the controller's
            // result type and chances.
            SetSuccessGauges(activityController.GetResultType(), activityController.GetSuccessChance(), activityController.GetPremiumChance());
            m_pointerAnimationSpeed = POINTER_SPEED_MAX;

            if (initTime)
            {
                if (m_isOneSuccessChoice)
                {
                    m_pointerAnimationTime = 0f;
                    SetPointerAnimTime(m_pointerAnimationTime);
                }
                else
                {
                    // In the normal case each fresh showing starts the pointer at a random
                    // position.
                    m_pointerAnimationTime = Random.value;
                    SetPointerAnimTime(m_pointerAnimationTime);
                }
            }

            m_isPointerDecelerate = false;
            // A single possible outcome needs no pointer.
            m_mcPointer.Visible = !m_isOneSuccessChoice;
        }

        m_isPointerOnResult = false;
        m_isShowResult = false;
        m_isActivityPlaying = true;
    }

    /// <summary>
    /// Starts the result display. UpdateTimer only counts it down once m_isActivityPlaying is
    /// false.
    /// </summary>
    public void OnResult()
    {
        m_isShowResult = true;
        m_resultTimer = 0f;
    }

    /// <summary>
    /// Unless forced, the effect stays visible while a result is shown, and the RESULT_DURATION
    /// countdown hides it later.
    /// </summary>
    public void Stop( bool _force = false )
    {
        m_isActivityPlaying = false;
        if (!m_isShowResult || _force)
        {
            m_mcFX.Visible = false;
        }
    }
    #endregion

    #region public: methods
    public void SetVisible( bool _bVisible )
    {
        m_isFxVisible = _bVisible;
    }

    /// <summary>
    /// Hides by scaling to zero rather than deactivating, so the clips keep their state.
    /// </summary>
    public void UpdateVisible()
    {
        if ( m_gameObjFX != null )
        {
            float fScale = 1f;

            if( ( !m_isFxVisible ) || ( Main.Instance.isGamePaused ) )
            {
                fScale  = 0f;            
            }            

            m_gameObjFX.transform.localScale   = new Vector3( fScale, fScale, fScale );
        }
    }
    #endregion

    #region private: methods
    /// <summary>
    /// Lays the gauge out as fail on [0, failureRate), success up to rAmbitionRate, and premium up
    /// to 1. With success 0.6 and premium 0.2: rAmbitionRate is 0.8 and failureRate is 0.4 × 0.8 =
    /// 0.32.
    /// </summary>
    private void SetSuccessGauges(ActivityModel.RESULT_TYPE resultType, float _successChance, float _premiumChance)
    {
        _successChance = Mathf.Clamp01( _successChance );
        _premiumChance = Mathf.Clamp01( _premiumChance );

        if (m_mcPointer != null)
        {
            bool oneSuccessChoice = false;
            // There is one choice when premium is certain, or when there is no premium and success
            // is either certain or impossible.
            if (_premiumChance == 1.0f)
            {
                oneSuccessChoice = true;
            }
            else if (_premiumChance == 0f)
            {
                if (_successChance == 1.0f || _successChance == 0f)
                {
                    oneSuccessChoice = true;
                }
            }

            m_isOneSuccessChoice = oneSuccessChoice;
        }

        // Bands that are not empty are widened to at least 0.15 so they stay visible; empty bands
        // stay at 0.
        if (_premiumChance > 0f && _premiumChance < 0.15f)
        {
            _premiumChance = 0.15f;
        }
        float rAmbitionRate = 1f - _premiumChance;

        if (_successChance > 0f && _successChance < 0.15f)
        {
            _successChance = 0.15f;
        }
        float failureRate = (1f - _successChance) * rAmbitionRate;
        if (failureRate > 0f && failureRate < 0.15f)
        {
            failureRate = 0.15f;
        }

        if (m_isOneSuccessChoice)
        {
            m_pointerAnimTimeResult = 1f;
        }
        else
        {

            // The target falls within the middle 60% of the band for the chosen result. A SUCCESS
            // with the numbers above gets 0.32 + 0.096 + up to 0.288, which gives 0.416..0.704.
            float randomRange = 0f;
            float baseValue = 0f;
            if (resultType == ActivityModel.RESULT_TYPE.FAILURE)
            {
                baseValue = 0;
                randomRange = failureRate;
            }
            else if (resultType == ActivityModel.RESULT_TYPE.SUCCESS)
            {
                baseValue = failureRate;
                randomRange = (rAmbitionRate - failureRate);
            }
            else if (resultType == ActivityModel.RESULT_TYPE.PREMIUM)
            {
                baseValue = rAmbitionRate;
                randomRange = (1 - rAmbitionRate);
            }

            m_pointerAnimTimeResult = baseValue + randomRange*0.2f + randomRange*0.6f*Random.value;
        }

        // Each gauge clip is stopped and parked on the frame that matches its band's upper edge.
        if (m_mcGaugeFail != null)
        {
            m_mcGaugeFail.Stop();
            m_mcGaugeFail.SetAnimationTime( failureRate );
        }

        if (m_mcGaugeSuccess != null)
        {
            m_mcGaugeSuccess.Stop();
            m_mcGaugeSuccess.SetAnimationTime( rAmbitionRate );
        }

        if (m_mcGaugePremium != null)
        {
            m_mcGaugePremium.Stop();
            m_mcGaugePremium.SetAnimationTime( 1f );
        }
    }

    private void SetPointerAnimTime(float _pointerAnimationTime, bool _force = false)
    {
        if (m_mcPointer != null)
        {
            _pointerAnimationTime = Mathf.Clamp01(_pointerAnimationTime);            
            m_mcPointer.SetAnimationTime(_pointerAnimationTime);
        }
    }
    #endregion

}
