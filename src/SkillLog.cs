/*
 * Sends a set of skill values to the server as a list of type and value pairs.
 */
using System.Collections.Generic;

/// <summary>
/// Records skill values.
/// </summary>
public class SkillLog : ActionLog {
    private Dictionary<GDConst.SKILLS, int> _skills;

    public SkillLog(Dictionary<GDConst.SKILLS, int> skills) {
        _skills = skills;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SETSKILL);

        // Each skill becomes an unnamed object inside the "skills" list, and the last End closes
        // the list; an empty dictionary gives an empty list.
        outStream.List("skills");
        foreach (KeyValuePair<GDConst.SKILLS, int> skill in _skills) {
            outStream.Start(string.Empty).Content("type", skill.Key).Content("value", skill.Value).End();
        }
        outStream.End();
    }
}
