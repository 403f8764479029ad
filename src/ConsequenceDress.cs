/*
 * Logs a dress consequence that carries a map from clothing positions to wardrobe entries. The
 * constructor reports each non-zero entry to the missions manager as an object-use objective and
 * keeps the results through AddObjectivesInfoList. Serialize writes the shared header plus a
 * "clothes" list of pos/id pairs.
 */
using System.Collections.Generic;

public class ConsequenceDress : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    private Dictionary<uint, uint> _arrayClothes;

    public ConsequenceDress(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, ref Dictionary<uint, uint> listClothes) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        // The dictionary is kept, not copied, so any change the caller makes before Serialize
        // shows up in the output.
        _arrayClothes = listClothes;

        // update progression mission
        if (_arrayClothes != null) {
            foreach(KeyValuePair<uint, uint> pair in _arrayClothes)
            {
                // verif that dress != 0
                if(pair.Value != 0)
                {
                    // The value is turned into a wardrobe element id before the event is raised.
                    // Zero values raise no event.
                    AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_USE, Main.Instance.Player.GetWardrobeElemId(pair.Value)));
                }
            }
        }
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_DRESS)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress);

        // tableau
        outStream.List("clothes");
        // Zero entries are still written. For example, {3: 0} produces an entry with pos 3 and id
        // 0.
        foreach (uint pos in _arrayClothes.Keys) {
            outStream.Start(string.Empty)
            .Content("pos", (int)pos)
            .Content("id", (int)_arrayClothes[pos])
            .End();
        }

        outStream.End();
    }
}
