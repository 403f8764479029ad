/// <summary>
/// Records an achievement closed.
/// </summary>
public class AchievementEndLog : ActionLog {
    private uint _achievementId;

    /// <summary>
    /// Takes the id directly, whereas AchievementSuccessLog reads it from a MissionPlayerInfo.
    /// </summary>
    public AchievementEndLog(uint achievementId) {
        _achievementId = achievementId;
    }

    public override void Serialize(JSONOutStream outStream) {
        // The enum is cast so that the action type is sent as a number.
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ENDACHIEVEMENT)
            .Content("id", _achievementId);
    }
}
