/// <summary>
/// Records an invitation to a friend forgotten.
/// </summary>
public class FriendDeleteInvitationLog : ActionLog {
    private string _friendPlatformId;

    public FriendDeleteInvitationLog(string friendPlatformId) {
        _friendPlatformId = friendPlatformId;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_INVITATION_DELETE)
            .Content("friendId", _friendPlatformId);
    }
}
