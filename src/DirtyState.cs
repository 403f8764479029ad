using UnityEngine;

/// <summary>
/// The PM's body is dirty: on while the cleanness gauge is at or below the design's dirty
/// hair/beard value, off above it. While on, the PM grows sick over time (PlayerModel).
/// </summary>
public class DirtyState : PMState
{
    public DirtyState(PlayerModel _player)
        : base(PMState.TYPE.DIRTY, _player)
    {
    }

    private bool IsDirty()
    {
        return m_player.GetGauge(GDConst.GAUGES.CLEANNESS) <= Main.Instance.gdModel.dirtyHairBeard_cleanGaugeValue;
    }

    protected override void UpdateEnableState()
    {
        if (!IsDirty())
        {
            Activate(false, true);
        }
    }

    protected override void UpdateDisableState()
    {
        if (IsDirty() && !m_player.IsTutorial())
        {
            Activate(true, true);
        }
    }

    protected override void OnEnable()
    {
        m_lastStateTime = Main.Instance.gameTime;
        if (m_player.perfectMan != null)
        {
            m_player.perfectMan.aiController.StartedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.STATE, TYPE.DIRTY.ToString());
        }
    }

    protected override void OnReset()
    {
        m_lastStateTime = Main.Instance.gameTime;
    }

    protected override void OnDisable()
    {
        if (m_player.perfectMan != null)
        {
            m_player.perfectMan.aiController.StoppedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.STATE, TYPE.DIRTY.ToString());
        }
    }
}
