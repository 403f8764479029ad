using System.Collections.Generic;

/// <summary>
/// Records a disaster ended, how, and the elements it damaged with the damage done.
/// </summary>
public class EndDisasterLog : ActionLog {
    public enum END_TYPE {
        SELF,
        RESCUE,
        RECO
    }

    private int _disasterType;
    private uint _sourceId;
    private END_TYPE _endType;
    private List<KeyValuePair<uint, int>> _broken = new List<KeyValuePair<uint, int>>();

    public EndDisasterLog(int disasterType, uint sourceId, END_TYPE endType, Dictionary<Element, int> brokenElements) {
        _disasterType = disasterType;
        _sourceId = sourceId;
        _endType = endType;
        // Element ids are read now: the elements may be gone when the log is sent.
        if (brokenElements != null) {
            foreach (KeyValuePair<Element, int> broken in brokenElements) {
                if (broken.Key != null) {
                    _broken.Add(new KeyValuePair<uint, int>(broken.Key.id, broken.Value));
                }
            }
        }
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_DISASTER_STOP)
            .Content("type", _disasterType)
            .Content("sourceId", _sourceId)
            .Content("endType", _endType);

        outStream.List("items");
        foreach (KeyValuePair<uint, int> broken in _broken) {
            outStream.Start(string.Empty).Content("instid", broken.Key).Content("value", broken.Value).End();
        }
        outStream.End();
    }
}
