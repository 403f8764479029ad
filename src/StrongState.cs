using UnityEngine;

/// <summary>
/// The PM is muscular: on while its shape is STRONG. While on, the muscles melt over time
/// (PlayerModel.SetShapeForGameTime counts from the state's start time).
/// </summary>
public class StrongState : PMState
{
    public StrongState(PlayerModel _player)
        : base(PMState.TYPE.STRONG, _player)
    {
    }

    private bool IsStrong()
    {
        return m_player.shapeType == CharacterConstants.SHAPE_TYPE.STRONG;
    }

    protected override void UpdateEnableState()
    {
        if (!IsStrong())
        {
            Activate(false, true);
        }
    }

    protected override void UpdateDisableState()
    {
        if (IsStrong())
        {
            Activate(true, true);
        }
    }

    protected override void OnEnable()
    {
        m_lastStateTime = Main.Instance.gameTime;
    }

    protected override void OnReset()
    {
        m_lastStateTime = Main.Instance.gameTime;
    }
}
