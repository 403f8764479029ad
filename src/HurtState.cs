/*
 * While hurt the character wears a bandage, and the state switches itself off once hurt_duration
 * of game time has passed, unless the player is in love or a requested change is still pending.
 * The first enabled update after each enable plays a random hurt animation and opens the HURT
 * purchase popup when it ends.
 */
using UnityEngine;

public class HurtState : PMState
{
    /// <summary>
    /// Set by OnEnable and cleared on the next enabled update, so the animation and popup happen
    /// once per enable.
    /// </summary>
    private bool _showPopup = false;

    public HurtState(PlayerModel _player)
        : base(PMState.TYPE.HURT, _player)
    {

    }

    protected override void UpdateEnableState()
    {
        if (!m_player.GetState(TYPE.IN_LOVE))
        {
            float hurtTime = (Main.Instance.gameTime - m_lastStateTime);
            if (hurtTime >= Main.Instance.gdModel.hurt_duration && !m_bChangeActivity)
            {
                this.Activate(false, true);
            }
        }

        if (_showPopup)
        {
            _showPopup = false;

            // play darma idle anim
            int tagAnim = GDModel.instance.GetRndHurtAnimTag();
            if (tagAnim >= 0)
            {
                this.m_player.perfectMan.activityController.StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
                this.m_player.perfectMan.aiController.PlayAnimTag(tagAnim, false, null, null, this.OnPlayAnimEnd);
            }
            else
            {
                // With no hurt animation tag the popup opens at once, as if the animation had
                // ended.
                this.OnPlayAnimEnd(true, false);
            }
        }
    }

    int OnPlayAnimEnd(bool isEnding, bool preload)
    {
        object[] param = new object[] { PopupConstants.PurchaseType.HURT };
        PopupManager.instance.OpenPopupWhenPossible(1d, "popup_purchase", param);
        return -1;
    }

    protected override void OnActivationChange()
    {
    }

    protected override void OnInit()
    {
        // Init sets m_bEnable before OnInit, so a state loaded as active gets its bandage without
        // going through OnEnable.
        if (m_bEnable)
        {
            m_player.perfectMan.ApplyBandage(true);
        }
    }

    protected override void OnEnable()
    {
        m_lastStateTime = Main.Instance.gameTime;
        m_player.perfectMan.ApplyBandage(true);
        _showPopup = true;
        m_player.perfectMan.aiController.StartedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.STATE, TYPE.HURT.ToString());
    }

    protected override void OnReset()
    {
        m_lastStateTime = Main.Instance.gameTime;
    }

    protected override void OnDisable()
    {
        m_player.perfectMan.ApplyBandage(false);
        m_player.perfectMan.aiController.StoppedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.STATE, TYPE.HURT.ToString());
    }
}
