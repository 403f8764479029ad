/// <summary>
/// Records a level reached, with the skills at that time.
/// </summary>
public class LevelUpLog : ActionLog {
    private int _level;
    private int[] _skills;

    /// <summary>
    /// The skills array is kept by reference; a null array still writes an empty "skills" list.
    /// </summary>
    public LevelUpLog(int level, int[] skills) {
        _level = level;
        _skills = skills;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_LEVELUP)
            .Content("level", _level);

        outStream.List("skills");
        if (_skills != null) {
            for (int i = 0; i < _skills.Length; i++) {
                // type is the skill's index in the array.
                outStream.Start(string.Empty).Content("type", i).Content("value", _skills[i]).End();
            }
        }
        outStream.End();
    }
}
