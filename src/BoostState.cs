using UnityEngine;

/// <summary>
/// A boost food is active: skill gains are multiplied (PlayerModel.getBoost) for the food's boost
/// duration from the moment the state turns on, then the state turns itself off.
/// </summary>
public class BoostState : PMState
{
    public BoostState(PlayerModel _player)
        : base(PMState.TYPE.BOOST, _player)
    {
    }

    protected override void UpdateEnableState()
    {
        if (Main.Instance.gameTime - m_player.m_boostStartTime >= m_player.m_boostDuration)
        {
            Activate(false, true);
        }
    }

    protected override void OnInit()
    {
        if (m_bEnable)
        {
            m_player.m_boostStartTime = m_lastStateTime;
        }
    }

    protected override void OnEnable()
    {
        m_lastStateTime = Main.Instance.gameTime;
        m_player.m_boostStartTime = m_lastStateTime;
    }

    protected override void OnReset()
    {
        // A new boost food restarts the duration.
        m_lastStateTime = Main.Instance.gameTime;
        m_player.m_boostStartTime = m_lastStateTime;
    }

    protected override void OnDisable()
    {
        m_player.m_boostValue = 1;
    }
}
