/*
 * Logs the wastes a consequence removed: the constructor keeps the source fields and the id list,
 * and Serialize writes them, followed by a nested wastes list holding one instid object per id.
 */
using System.Collections.Generic;

/// <summary>
/// Records the waste elements a consequence cleaned.
/// </summary>
public class ConsequenceCleanWaste : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    private List<uint> _wasteIds;

    public ConsequenceCleanWaste(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, List<uint> wasteIds) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        // Keeps the caller's list itself, not a copy, so its contents at Serialize time are what
        // get written.
        _wasteIds = wasteIds;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_CLEAN_WASTE)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress);

        outStream.List("wastes");
        // A null list still writes an empty "wastes" list.
        if (_wasteIds != null) {
            // Each id gets its own object, started with an empty name; a duplicate id is written
            // twice.
            foreach (uint id in _wasteIds) {
                outStream.Start(string.Empty).Content("instid", id).End();
            }
        }
        outStream.End();
    }
}
