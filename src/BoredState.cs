/*
 * While the happiness state is ORANGE and no disaster is running, the bored state takes one
 * happiness point for each bored_happinnessLossFrequency of counted game time. Otherwise it
 * switches itself off, and while off it switches back on as soon as the state is ORANGE again.
 * m_lastStateTime marks the start of the period being counted: it is set on enable and moved to
 * now when loss is applied or counting pauses.
 */
using UnityEngine;

public class BoredState : PMState
{
    public BoredState(PlayerModel _player)
        : base(PMState.TYPE.BORED, _player)
    {
    }

    protected override void UpdateEnableState()
    {
        if(m_player.GetHappinessState() == GDConst.HAPPINESS_STATE.ORANGE
			&& !DisasterManager.instance.isDisaster)
		{
			int happinessLossValue = 0;
			float affectedTime = 0.0f;
			if(Main.Instance.gdModel.bored_happinnessLossFrequency > 0)
			{
				if(!m_player.IsTutorial())
				{
					// Time counts only when no looping activity runs and the current behaviour
					// exists and is not GRAB. Otherwise the start is moved to now, so paused time
					// never adds up.
					if((m_player.perfectMan == null 
						|| m_player.perfectMan.activityController == null
						|| !m_player.perfectMan.activityController.isActivityOnLoop)
						&& (m_player.perfectMan == null
						|| m_player.perfectMan.aiController == null 
						|| (m_player.perfectMan.aiController.currentBehavior != null
						&& m_player.perfectMan.aiController.currentBehavior.behaviorID != BehaviorModel.BEHAVIORS.GRAB)))
					{
						affectedTime = Main.Instance.gameTime - m_lastStateTime;
					}
					else
					{
						this.m_lastStateTime = Main.Instance.gameTime;
					}
				}
				else
				{
					this.m_lastStateTime = Main.Instance.gameTime;
				}

				// Example: frequency 10 and 25 seconds counted give a loss of -2; the 5 leftover
				// seconds are not carried over, since the start is reset below.
				while(affectedTime >= Main.Instance.gdModel.bored_happinnessLossFrequency)
				{
					affectedTime -= Main.Instance.gdModel.bored_happinnessLossFrequency;
					happinessLossValue--;
				}
			}

			if(happinessLossValue != 0)
			{
				m_lastStateTime = Main.Instance.gameTime;
				m_player.perfectMan.evolveGaugeWithNotification(GDConst.GAUGES.HAPPINESS, happinessLossValue, true, false);
			}
		}
		else
		{
			Activate(false, true);
		}
    }

    protected override void UpdateDisableState()
    {
        if (m_player.GetHappinessState() == GDConst.HAPPINESS_STATE.ORANGE)
        {
            this.Activate(true, true);
        }
    }

    protected override void OnActivationChange()
    {
    }

    protected override void OnInit()
    {
    }

    protected override void OnEnable()
    {
        m_lastStateTime = Main.Instance.gameTime;
        m_player.perfectMan.aiController.StartedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.STATE, TYPE.BORED.ToString());
    }

    protected override void OnReset()
    {
        m_lastStateTime = m_player.GameTime;
    }

    protected override void OnDisable()
    {
        m_player.perfectMan.aiController.StoppedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.STATE, TYPE.BORED.ToString());
    }
}
