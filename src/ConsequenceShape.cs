/// <summary>
/// Logs a shape consequence made of a type and a value. The constructor also raises a corpulence
/// objective event and keeps its results through AddObjectivesInfoList. Serialize writes the type
/// and value after the shared header.
/// </summary>
public class ConsequenceShape : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    private int _type;
    private int _value;

    public ConsequenceShape(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, int type, int valShape) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;

        _type = type;
        _value = valShape;

        // The event fires when the log is built, not when it is sent.
        AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.CORPULENCE));
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_SHAPE)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)

            .Content("type", _type)
            .Content("value", _value);
    }
}
