/// <summary>
/// Debug tool: records a skill value forced.
/// </summary>
public class GDForceSkillLog : ActionLog {
    private int _skill;
    private int _value;

    public GDForceSkillLog(int skill, int value) {
        _skill = skill;
        _value = value;
    }

    /// <summary>
    /// The skill goes out under "type" and its new value under "value", after the action type; both
    /// are plain ints taken from the constructor.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_GD_FORCE_SKILL)
            .Content("type", _skill)
            .Content("value", _value);
    }
}
