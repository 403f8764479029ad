/*
 * Logs the player state bits as one action: the constructor keeps the bitset, and Serialize writes
 * the action type and the bitset's raw integer.
 */
using System.Collections.Specialized;

/// <summary>
/// Records the player state bitset.
/// </summary>
public class PMStateLog : ActionLog {
    private BitVector32 _states;

    public PMStateLog(BitVector32 states) {
        _states = states;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SETSTATES)
            .Content("bitset", _states.Data);
    }
}
