/*
 * Base class for the player's states, driven by Update each frame, which calls UpdateEnableState
 * while enabled and UpdateDisableState otherwise. A change of activation takes two steps. Activate
 * records the requested value and runs OnActivationChange at once. ApplyActivationChange then runs
 * OnEnable, OnReset, OnDisable or OnResetDisable by comparing the current and requested values,
 * commits the new value and writes it to the player's bit state. Activate applies the change
 * itself only when perfectMan exists and no activity is running; otherwise it stays pending, as
 * GetNextActivation reports, until ApplyActivationChange is called. CreatePMState builds the
 * subclass for each type.
 */
using UnityEngine;

public class PMState
{
    /// <summary>
    /// Values are cast to int to index the player's lastStateTime array, so their order must match
    /// that array.
    /// </summary>
    public enum TYPE
	{
        IN_LOVE,
        HURT,
        SICK,
        DIRTY,
        CLOTHES_DIRTY,
		BORED,
		HUNGRY,
		STRONG,
        IADISABLE,
        OUT,
        TUTORIAL,
		BOOST,
        INITIALIZED,
        MEN_IN_GREY
	}

    
    protected bool              m_bEnable = false;
    protected bool              m_bChangeActivity = false;
    protected bool              m_sendWS = false;
    /// <summary>
    /// Requested activation; m_bChangeActivity marks that such a request still awaits
    /// ApplyActivationChange.
    /// </summary>
    protected bool              m_bNextActivity = false;
    protected TYPE              m_stateType;
    protected float             m_lastStateTime;
	protected PlayerModel		m_player;

    protected PMState(TYPE _stateType, PlayerModel _player)
    {
        m_stateType = _stateType;
        m_player = _player;
        m_lastStateTime = _player.lastStateTime[(int)_stateType];
    }

    public bool IsEnabled
    {
        get { return m_bEnable; }
    }

    public bool GetNextActivation()
    {
        bool tmp = m_bEnable;
        if (m_bChangeActivity)
        {
            tmp = m_bNextActivity;
        }

        return tmp;
    }

    /// <summary>
    /// Returns null when Const disables the type; types with no subclass here get a plain PMState
    /// whose hooks do nothing.
    /// </summary>
    public static PMState CreatePMState(TYPE _stateType, PlayerModel _player)
    {
        PMState tmp = null;
        if (Const.IsPMStateEnabled(_stateType))
        {
            switch (_stateType)
            {
                case TYPE.IN_LOVE:
                    tmp = new InLoveState(_player);
                    break;
                case TYPE.HURT:
                    tmp = new HurtState(_player);
                    break;
                case TYPE.SICK:
                    tmp = new SickState(_player);
                    break;
                case TYPE.DIRTY:
                    tmp = new DirtyState(_player);
                    break;
                case TYPE.CLOTHES_DIRTY:
                    tmp = new ClothesDirtyState(_player);
                    break;
                case TYPE.BORED:
                    tmp = new BoredState(_player);
                    break;
                case TYPE.HUNGRY:
                    tmp = new HungryState(_player);
                    break;
                case TYPE.STRONG:
                    tmp = new StrongState(_player);
                    break;
                case TYPE.OUT:
                    tmp = new OutState(_player);
                    break;
				case TYPE.BOOST:
					tmp = new BoostState(_player);
					break;
                case TYPE.TUTORIAL:
					tmp = new TutorialState(_player);
					break;
				default:
					tmp = new PMState(_stateType, _player);
                    break;
            }
        }
        return tmp;
    }

    public void Update()
    {
        if (m_bEnable)
        {
            UpdateEnableState();
        }
        else
        {
            UpdateDisableState();
        }

    }

    protected virtual void UpdateEnableState()
    {
    }

    protected virtual void UpdateDisableState()
    {
    }

    /// <summary>
    /// Sets the activation directly, without OnEnable or a bit-state write; during
    /// OnActivationChange and OnInit, m_bNextActivity reads true whatever _bActivation is.
    /// </summary>
    public void Init(bool _bActivation)
    {
        m_bEnable = _bActivation;
        m_bNextActivity = true;
        OnActivationChange();
        OnInit();
        m_bNextActivity = false;
    }

    /// <summary>
    /// Applies the change right away, even when Activate deferred it because an activity was
    /// running.
    /// </summary>
    public virtual void SetState(bool _stateActivation, bool _sendWS = true)
	{
		this.Activate(_stateActivation, _sendWS);
        ApplyActivationChange(_sendWS);
    }

    public  void Activate(bool _bActivation, bool sendWS = true)
    {
        m_bNextActivity = _bActivation;
        OnActivationChange();
        m_bChangeActivity = true;
        this.m_sendWS = sendWS;

		if(m_player.perfectMan!=null && !m_player.perfectMan.activityController.isActivityRunning){
			ApplyActivationChange ();
		}
    }
    
    public void ApplyActivationChange()
    {
        ApplyActivationChange(this.m_sendWS);
    }

    public void ApplyActivationChange(bool sendWS)
    {
        if (m_bChangeActivity)
        {
            m_bChangeActivity = false;
            // The four branches compare current and requested activation: on to off disables, off
            // to off runs OnResetDisable, on to on resets, and off to on enables.
            if (!m_bNextActivity && m_bEnable)
            {
                OnDisable();
            }
            else if (!m_bNextActivity && !m_bEnable)
            {
                OnResetDisable();
            }
            else if (m_bNextActivity && m_bEnable)
            {
                OnReset();
            }
            else if (m_bNextActivity && !m_bEnable)
            {
                OnEnable();
            }
            m_bEnable = m_bNextActivity;
            m_bNextActivity = false;
            sendWS = this.SendInfoToWS(m_bEnable, sendWS);
            m_player.SetBitState(m_stateType, m_bEnable, sendWS);
            // Restored so a later deferred apply sends by default unless Activate says otherwise.
            this.m_sendWS = true;
        }
    }

    protected virtual bool SendInfoToWS(bool enable, bool sendWS)
    {
        return sendWS;
    }

    protected virtual void OnActivationChange()
    {
    }

    protected virtual void OnInit()
    {
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnReset()
    {
    }

    protected virtual void OnResetDisable()
    {
		
    }

    protected virtual void OnDisable()
    {
    }

	
   
	
}
