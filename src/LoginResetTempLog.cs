/// <summary>
/// Records the temporary states reset at login.
/// </summary>
public class LoginResetTempLog : ActionLog {
    public LoginResetTempLog() {
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_LOGIN_RESET_TEMP);
    }
}
