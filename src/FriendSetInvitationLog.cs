/// <summary>
/// Records a friend invited.
/// </summary>
public class FriendSetInvitationLog : ActionLog {
    private string _friendPlatformId;

    public FriendSetInvitationLog(string friendPlatformId) {
        _friendPlatformId = friendPlatformId;
    }

    /// <summary>
    /// Same shape as the invitation delete log but with the set action type; the platform id goes
    /// out as a string under "friendId".
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_INVITATION_SET)
            .Content("friendId", _friendPlatformId);
    }
}
