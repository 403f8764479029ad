using System.Collections.Generic;

/// <summary>
/// Records the clothes worn, as item type to element instance id.
/// </summary>
public class ChangeClothesLog : ActionLog {
    private Dictionary<uint, uint> _clothes;

    public ChangeClothesLog(Dictionary<uint, uint> clothes) {
        _clothes = clothes;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_SETCLOTHES);

        outStream.List("clothes");
        foreach (KeyValuePair<uint, uint> cloth in _clothes) {
            outStream.Start(string.Empty).Content("type", cloth.Key).Content("instid", cloth.Value).End();
        }
        outStream.End();
    }
}
