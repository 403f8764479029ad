using System.Collections.Generic;

/// <summary>
/// Records the appearance chosen when the character is made (WSConst.AppearanceChange to value).
/// </summary>
public class InitApparenceLog : ActionLog {
    private Dictionary<int, int> _appearance;

    public InitApparenceLog(ref Dictionary<int, int> appearance) {
        _appearance = appearance;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_INITPHYSICALATTR);

        outStream.List("changes");
        foreach (KeyValuePair<int, int> change in _appearance) {
            outStream.Start(string.Empty).Content("type", change.Key).Content("value", change.Value).End();
        }
        outStream.End();
    }
}
