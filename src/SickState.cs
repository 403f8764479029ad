/*
 * While the player is not in love, the sick state keeps the sick skin on and ends itself once
 * sick_duration of game time has passed; being in love ends it at once. Until then a small step
 * machine runs: START starts the vomit activity under the SICK behaviour, VOMIT waits for the AI
 * to become free, POPUP opens the SICK purchase popup, and IDLE waits. Disabling clears the
 * sickness gauge and skin, stops the activity of a running SICK behaviour, turns aborts back on
 * and removes the matching purchase popups.
 */
using UnityEngine;

public class SickState : PMState
{

    /// <summary>
    /// Activity id both started for vomiting and checked to see whether it is already running.
    /// </summary>
    uint _vomitActivityID = 80;
    enum SICK_STATE
    {
        START,
        VOMIT,
        POPUP,
        IDLE
    }
    SICK_STATE _state = SICK_STATE.START;

    public SickState(PlayerModel _player)
        : base(PMState.TYPE.SICK, _player)
    {

    }

    protected override void UpdateEnableState()
    {
        if (!m_player.GetState(TYPE.IN_LOVE))
        {
            if (!Main.Instance.isGamePaused)
            {
                m_player.perfectMan.ApplySkinSick(true);
            }

            bool feelWellAgain = false;
            float SickTime = (Main.Instance.gameTime - m_lastStateTime);
            if (SickTime >= Main.Instance.gdModel.sick_duration)
            {
                feelWellAgain = true;
            }
            if (feelWellAgain)
            {
                // Activate alone defers while an activity runs, so the change is applied at once
                // here.
                this.Activate(false, true);
                this.ApplyActivationChange();
            }
            else
            {
                switch (_state)
                {
                    case SICK_STATE.START:
                        // START moves to VOMIT only once the vomit activity is running and the AI
                        // is busy. Until then it starts that activity when the AI is idle, and
                        // waits otherwise.
                        if (m_player.perfectMan.activityController.IsActivity(_vomitActivityID)
                            && m_player.perfectMan.aiController.isBusy)
                        {
                            // Aborts stay off during VOMIT and are turned back on when the AI is
                            // free, or in OnDisable.
                            m_player.perfectMan.aiController.isAbortEnabled = false;
                            _state = SICK_STATE.VOMIT;
                        }
                        else if (!m_player.perfectMan.aiController.isBusy
                                && !m_player.perfectMan.activityController.IsActivity(_vomitActivityID))
                        {
                            Activity a = new Activity(_vomitActivityID);
                            m_player.perfectMan.aiController.StartBehavior(BehaviorModel.BEHAVIORS.SICK, a);
                        }
                        break;
                    case SICK_STATE.VOMIT:
                        if (!m_player.perfectMan.aiController.isBusy)
                        {
                            m_player.perfectMan.aiController.isAbortEnabled = true;
                            _state = SICK_STATE.POPUP;
                        }
                        break;
                    case SICK_STATE.POPUP:
                        // After this step the machine sits in IDLE until the state ends, so the
                        // popup opens once per enable.
                        if (m_player.perfectMan != null && m_player.perfectMan.aiController != null && !m_player.perfectMan.aiController.isBusy)
                        {
                            object[] param = new object[] { PopupConstants.PurchaseType.SICK };
                            PopupManager.instance.OpenPopupWhenPossible(2d, "popup_purchase", param);
                            _state = SICK_STATE.IDLE;
                        }
                        break;
                    case SICK_STATE.IDLE:
                        break;
                }
            }
        }
        else
        {
            this.Activate(false, true);
            this.ApplyActivationChange();
        }
    }

    protected override void OnActivationChange()
    {
    }

    protected override void OnInit()
    {
        if (m_bEnable)
        {
            m_player.perfectMan.ApplySkinSick(true);
        }
    }

    protected override void OnEnable()
    {
        m_lastStateTime = m_player.GameTime;
        m_player.perfectMan.ApplySkinSick(true);

        m_player.perfectMan.fx.ForceEmoticon(CharacterFX.EMOTICON.SICK);

        _state = SICK_STATE.START;
        m_player.perfectMan.aiController.StartedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.STATE, TYPE.SICK.ToString());
    }

    protected override void OnReset()
    {
    }

    protected override void OnDisable()
    {
        _state = SICK_STATE.START;
        m_player.SetGauge(GDConst.GAUGES.SICKNESS, 0, 0, false);
        m_player.perfectMan.ApplySkinSick(false);
        if (m_player.perfectMan.aiController.IsBehavior(BehaviorModel.BEHAVIORS.SICK))
        {
            m_player.perfectMan.activityController.StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
        }
        m_player.perfectMan.aiController.isAbortEnabled = true;

        // Parameters are built as in the POPUP step, so the call names the same popup that step
        // opened.
        object[] param = new object[] { PopupConstants.PurchaseType.SICK };
        PopupManager.instance.RemoveAllSamePopup(
			"popup_purchase", param);
        m_player.perfectMan.aiController.StoppedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.STATE, TYPE.SICK.ToString());
    }

}
