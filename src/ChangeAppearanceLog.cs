/*
 * Sends appearance changes: the wallet first, then a "changes" list holding one {"type","value"}
 * object for each dictionary entry.
 */
using System.Collections.Generic;

/// <summary>
/// Records appearance changes (WSConst.AppearanceChange to value) and the wallet after paying them.
/// </summary>
public class ChangeAppearanceLog : ActionLog {
    private Dictionary<int, int> _changes;
    private int _money;
    private int _lovePoints;

    public ChangeAppearanceLog(ref Dictionary<int, int> changes, int money, int lovePoints) {
        // The dictionary is kept by reference, so any entries changed before Serialize runs are
        // the ones sent.
        _changes = changes;
        _money = money;
        _lovePoints = lovePoints;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SETPHYSICATTR)
            .Content("money", _money)
            .Content("love", _lovePoints);

        outStream.List("changes");
        foreach (KeyValuePair<int, int> change in _changes) {
            // Each entry opens an unnamed object and closes it; the End after the loop closes the
            // list.
            outStream.Start(string.Empty).Content("type", change.Key).Content("value", change.Value).End();
        }
        outStream.End();
    }
}
