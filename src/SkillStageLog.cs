/// <summary>
/// Records a skill reaching a stage, with its value.
/// </summary>
public class SkillStageLog : ActionLog {
    /// <summary>
    /// The skill is written under the key "type", beside stage and value.
    /// </summary>
    private GDConst.SKILLS _skill;
    private int _stage;
    private int _value;

    public SkillStageLog(GDConst.SKILLS skill, int stage, int value) {
        _skill = skill;
        _stage = stage;
        _value = value;
    }

    public override void Serialize(JSONOutStream outStream) {
        // The action type is cast to int before writing, while the skill enum is handed to Content
        // uncast.
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_STAGESKILL)
            .Content("type", _skill)
            .Content("stage", _stage)
            .Content("value", _value);
    }
}
