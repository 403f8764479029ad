/*
 * Hungry state with no per-frame work: enabling or resetting restarts its two timers from the game
 * clock, and enabling and disabling start and stop the animation modifier keyed by the HUNGRY
 * state name.
 */
using UnityEngine;

public class HungryState : PMState
{

    /// <summary>
    /// Game time of the last enable or reset, set together with m_lastStateTime.
    /// </summary>
    private float m_lastShapeTime;

    public HungryState(PlayerModel _player)
        : base(PMState.TYPE.HUNGRY, _player)
    {
    }

    protected override void UpdateEnableState()
    {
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
        m_lastShapeTime = Main.Instance.gameTime;
        m_player.perfectMan.aiController.StartedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.STATE, TYPE.HUNGRY.ToString());
    }

    protected override void OnReset()
    {
        m_lastStateTime = Main.Instance.gameTime;
        m_lastShapeTime = Main.Instance.gameTime;
    }

    protected override void OnDisable()
    {
        m_player.perfectMan.aiController.StoppedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.STATE, TYPE.HUNGRY.ToString());
    }
}
