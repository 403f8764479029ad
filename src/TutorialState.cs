/// <summary>
/// The player is in the tutorial (PlayerModel.IsTutorial): wear, dirt and gauge losses are held
/// back while it is on. The state is only a flag: it is turned off by the stop-tutorial
/// consequence and never turns itself on or off.
/// </summary>
public class TutorialState : PMState
{
    public TutorialState(PlayerModel _player)
        : base(PMState.TYPE.TUTORIAL, _player)
    {
    }

    protected override void OnEnable()
    {
        m_lastStateTime = Main.Instance.gameTime;
    }
}
