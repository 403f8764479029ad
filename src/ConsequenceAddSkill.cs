/// <summary>
/// Records a skill changed by a consequence, with its value afterwards.
/// </summary>
public class ConsequenceAddSkill : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    /// <summary>
    /// The skill is kept as a plain int and written under type; its value afterwards goes under
    /// value.
    /// </summary>
    private int _skill;
    private int _value;

    /// <summary>
    /// Stores all six arguments as given; no range check ties skill to a known skill index.
    /// </summary>
    public ConsequenceAddSkill(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, int skill, int value) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _skill = skill;
        _value = value;
    }

    /// <summary>
    /// The keys match the gauge log except that no time is written: source keys, then type and
    /// value, with the category and source id cast to int.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_ADDSKILL)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("type", _skill)
            .Content("value", _value);
    }
}
