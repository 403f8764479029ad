/*
 * While in love the character shows the IN_LOVE effect and cannot be bored, and the state ends
 * itself after inLoveDuration, measured from the player's loveStart. Enabling fills the happiness
 * gauge to its maximum and starts that timer. OnActivationChange runs as soon as a change is
 * requested, before it is applied; it toggles the HUD love animation and interrupts what the
 * character is doing.
 */
using UnityEngine;

public class InLoveState : PMState
{
    public InLoveState(PlayerModel _player)
        : base(PMState.TYPE.IN_LOVE, _player)
    {
    }

    protected override void UpdateEnableState()
    {
        if (!m_player.perfectMan.fx.IsFxPlaying())
        {
            m_player.perfectMan.fx.StartFX(CharacterFX.FX.IN_LOVE);
        }
        if (m_player.GetState(TYPE.BORED))
        {
            m_player.SetState(TYPE.BORED, false);
        }

        // stoper l'état love en fonction du temps
        float loveTime = (Main.Instance.gameTime - m_player.loveStart);
        if (loveTime >= Main.Instance.gdModel.inLoveDuration)
        {
			// loveStart moves to the end of the period: start 100 and duration 30, checked at 131,
			// set it to 161, so the check cannot fire again before 191.
			m_player.loveStart = Main.Instance.gameTime + (float)Main.Instance.gdModel.inLoveDuration;
			if (m_player.GetState(TYPE.IN_LOVE))
			{
                ActionLoggerManager.instance.AddAction(new StopInLoveLog());
				this.Activate(false, false);
			} 
		}
    }

    protected override void OnActivationChange()
    {
        if (m_bNextActivity)
        {
			
			Main.Instance.hud.EnableLoveAnim(true);

            m_player.SetBitState(TYPE.IN_LOVE, false);

			// A character that is idle and not grabbing, or only walking around, gets its
			// behaviour reset. Otherwise a running activity is finished with a consequence-stop
			// break, unless the behaviour is walk-around.
			if ((!m_player.perfectMan.activityController.isActivityRunning
				&& m_player.perfectMan.aiController.currentBehavior.behaviorID != BehaviorModel.BEHAVIORS.GRAB)
				|| m_player.perfectMan.activityController.isWalkingArround)
				
			{
				m_player.perfectMan.aiController.ResetBehavior();
	    		m_player.perfectMan.FinishCurrentAnimState();
			}
			else
			{
				if (m_player.perfectMan.aiController.currentBehavior.behaviorID != BehaviorModel.BEHAVIORS.WALK_AROUND)
				{
					m_player.perfectMan.activityController.FinishActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CONSEQUENCE_STOP);
				}
			}
        }
        else
        {
			Main.Instance.hud.EnableLoveAnim(false);
            m_player.SetBitState(TYPE.IN_LOVE, false, false);
        }
    }

    protected override void OnInit()
    {
    }

    protected override void OnEnable()
    {
        m_player.SetGauge(GDConst.GAUGES.HAPPINESS, (int)m_player.GetGaugeMax(GDConst.GAUGES.HAPPINESS), 0, false);
        m_player.loveStart = Main.Instance.gameTime;
		m_player.perfectMan.aiController.StartedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.STATE, TYPE.IN_LOVE.ToString());
    }

    protected override void OnReset()
    {
        m_player.loveStart = Main.Instance.gameTime;
    }

    protected override void OnDisable()
    {
		if (m_player.perfectMan != null && m_player.perfectMan.fx.IsFxPlaying(CharacterFX.FX.IN_LOVE))
        {
            m_player.perfectMan.fx.StopFX();
        }
		m_player.perfectMan.aiController.StoppedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.STATE, TYPE.IN_LOVE.ToString());
    }
}
