using UnityEngine;

/// <summary>
/// The PM has gone out (go-out consequence): it plays the out animation and disappears, the HUD
/// shows the seconds left (outTimer) instead of its portrait, and after GDModel.outDuration
/// seconds of game time it comes back with the back animation. The come-back consequence can end
/// it earlier. Its AI is off meanwhile (AIController, PlayerModel check the state).
/// </summary>
public class OutState : PMState
{
    // Seconds left before the PM comes back.
    public int outTimer;

    public OutState(PlayerModel _player)
        : base(PMState.TYPE.OUT, _player)
    {
    }

    private HUDFooter2 Footer()
    {
        if (!m_player.isMainPlayer || Main.Instance == null || Main.Instance.hud == null)
            return null;
        return Main.Instance.hud.hudFooter;
    }

    private void ComputeTimer()
    {
        int duration = Main.Instance.gdModel != null ? Main.Instance.gdModel.outDuration : 0;
        outTimer = Mathf.Max(0, Mathf.CeilToInt(duration - (Main.Instance.gameTime - m_lastStateTime)));
    }

    protected override void UpdateEnableState()
    {
        ComputeTimer();
        if (outTimer <= 0)
        {
            Activate(false, true);
            ApplyActivationChange();
        }
    }

    private int OnOutAnimEnd(bool _isEnding, bool _preload)
    {
        // The PM is gone once the out animation has played.
        if (!_preload && m_bEnable && m_player.perfectMan != null)
            m_player.perfectMan.SetVisible(false, false);
        return -1;
    }

    private void GoOut(bool _playAnim)
    {
        HUDFooter2 footer = Footer();
        if (footer != null)
            footer.SetOutState(true);
        Character pm = m_player.perfectMan;
        if (pm == null)
            return;
        int animTag = Main.Instance.gdModel != null ? Main.Instance.gdModel.animTagOut : -1;
        if (_playAnim && animTag >= 0)
            pm.PlayAnimTag(animTag, null, null, new DelegateAnimStateEnd(OnOutAnimEnd));
        else
            pm.SetVisible(false, false);
    }

    protected override void OnInit()
    {
        if (m_bEnable)
        {
            ComputeTimer();
            GoOut(false);
        }
    }

    protected override void OnEnable()
    {
        m_lastStateTime = Main.Instance.gameTime;
        ComputeTimer();
        GoOut(true);
    }

    protected override void OnReset()
    {
        // Going out again restarts the time away.
        m_lastStateTime = Main.Instance.gameTime;
        ComputeTimer();
    }

    protected override void OnDisable()
    {
        outTimer = 0;
        HUDFooter2 footer = Footer();
        if (footer != null)
            footer.SetOutState(false);
        Character pm = m_player.perfectMan;
        if (pm == null)
            return;
        pm.SetVisible(true, false);
        int animTag = Main.Instance.gdModel != null ? Main.Instance.gdModel.animTagBack : -1;
        if (animTag >= 0)
            pm.PlayAnimTag(animTag, null, null, null);
    }
}
