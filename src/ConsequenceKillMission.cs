/// <summary>
/// Logs a consequence that ends a mission. Serialize writes the shared header plus the mission id,
/// and ToString gives a short readable form for debug output.
/// </summary>
public class ConsequenceKillMission : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;
    private int _missionId;

    /// <summary>
    /// The mission id comes second, before fromId, unlike most other consequence constructors, so
    /// callers must order arguments with care.
    /// </summary>
    public ConsequenceKillMission(ConsequenceModel.CONSEQUENCE_CATEGORY from, int missionid, uint fromId, int indiceConsequence, int progress) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _missionId = missionid;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_KILL_MISSION)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("mission", _missionId);
    }

    /// <summary>
    /// Shows the mission id and the source category.
    /// </summary>
    public override string ToString() {
        return "ConsequenceKillMission idMission=" + _missionId + " from " + _from.ToString();
    }
}
