/// <summary>
/// First action of a session: the clocks the server needs to replay what happened while the player
/// was away, and whether the game starts anew.
/// </summary>
public class LoginFirstActionLog : ActionLog {
    private float _dirtTime;
    private float _usuryTime;
    private bool _start;
    private float _playerGameTime;

    public LoginFirstActionLog(PlayerModel player, float dirtTime, float usuryTime, bool start) {
        _dirtTime = dirtTime;
        _usuryTime = usuryTime;
        _start = start;
        _playerGameTime = player.GameTime;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_LOGIN_FIRST_ACTION)
            .Content("dirtTime", _dirtTime)
            .Content("usuryTime", _usuryTime)
            .Content("start", _start)
            .Content("playerGameTime", _playerGameTime);
        _firstActionLogSent = true;
    }
}
