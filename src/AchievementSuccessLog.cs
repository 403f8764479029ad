/// <summary>
/// Records an achievement succeeded.
/// </summary>
public class AchievementSuccessLog : ActionLog {
    private uint _achievementId;

    public AchievementSuccessLog(MissionPlayerInfo achievement) {
        // Only the model id is kept, so later changes to the MissionPlayerInfo do not change this
        // log.
        _achievementId = achievement.modelId;
    }

    public override void Serialize(JSONOutStream outStream) {
        // Uses the same "id" key as AchievementEndLog; only the action type tells success from
        // closing.
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SUCCESSDACHIEVEMENT)
            .Content("id", _achievementId);
    }
}
