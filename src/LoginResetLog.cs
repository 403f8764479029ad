using System.Collections.Generic;

/// <summary>
/// Records the wastes removed at login after a long absence.
/// </summary>
public class LoginResetLog : ActionLog {
    private List<uint> _wasteIds;

    public LoginResetLog(List<uint> wasteIds) {
        _wasteIds = wasteIds;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_RESET);

        outStream.List("wastes");
        if (_wasteIds != null) {
            foreach (uint id in _wasteIds) {
                outStream.Start(string.Empty).Content("instid", id).End();
            }
        }
        outStream.End();
    }
}
