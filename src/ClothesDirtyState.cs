using UnityEngine;

/// <summary>
/// The PM has worn the same clothes too long: on once sick_unChangeLimitTime game seconds have
/// passed since the last change of clothes, off when the PM changes. While on, the PM grows sick
/// over time (PlayerModel).
/// </summary>
public class ClothesDirtyState : PMState
{
    public ClothesDirtyState(PlayerModel _player)
        : base(PMState.TYPE.CLOTHES_DIRTY, _player)
    {
    }

    private bool IsClothesDirty()
    {
        int limit = Main.Instance.gdModel.sick_unChangeLimitTime;
        return limit > 0 && (Main.Instance.gameTime - m_player.lastChangeClothTime) >= limit;
    }

    protected override void UpdateEnableState()
    {
        if (!IsClothesDirty())
        {
            Activate(false, true);
        }
    }

    protected override void UpdateDisableState()
    {
        if (IsClothesDirty() && !m_player.IsTutorial())
        {
            Activate(true, true);
        }
    }

    protected override void OnEnable()
    {
        m_lastStateTime = Main.Instance.gameTime;
        if (m_player.perfectMan != null)
        {
            m_player.perfectMan.aiController.StartedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.STATE, TYPE.CLOTHES_DIRTY.ToString());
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
            m_player.perfectMan.aiController.StoppedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.STATE, TYPE.CLOTHES_DIRTY.ToString());
        }
    }
}
