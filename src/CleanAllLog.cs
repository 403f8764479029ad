using System.Collections.Generic;

/// <summary>
/// Records every waste cleaned at once, with the money left after paying for it.
/// </summary>
public class CleanAllLog : ActionLog {
    private List<uint> _wasteIds;
    private int _money;

    public CleanAllLog(List<uint> wasteIds, int money) {
        _wasteIds = wasteIds;
        _money = money;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_CLEANALL)
            .Content("money", _money);

        outStream.List("wastes");
        foreach (uint id in _wasteIds) {
            outStream.Start(string.Empty).Content("instid", id).End();
        }
        outStream.End();
    }
}
