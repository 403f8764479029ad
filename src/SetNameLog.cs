/// <summary>
/// Records the character's name.
/// </summary>
public class SetNameLog : ActionLog {
    /// <summary>
    /// The name is kept exactly as passed, with no trimming or empty check before it is written
    /// under "name".
    /// </summary>
    private string _name;

    public SetNameLog(string name) {
        _name = name;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SETNAME)
            .Content("name", _name);
    }
}
