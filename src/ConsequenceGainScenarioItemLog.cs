/// <summary>
/// Logs a scenario item gained through a consequence. Serialize writes the shared header plus the
/// instance id of the element.
/// </summary>
public class ConsequenceGainScenarioItemLog : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    private uint _idInst;

    public ConsequenceGainScenarioItemLog(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, ElementModel elem) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;

        // A null element leaves the id at 0, and "instId" is still written with that 0, whereas
        // the gain-object log omits its details in that case.
        _idInst = 0;
        if (elem != null) {
            _idInst = elem.id;
        }
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_GAIN_SCENARIO_ITEM)
			 .Content("from", (int)_from)
			 .Content("from_id", (int)_fromId)
			 .Content("consequence_pos", _indiceConsequence)
			 .Content("progress", _progress)
			 .Content("instId", (int)_idInst);
    }
}
