/// <summary>
/// Records a disaster started from an element.
/// </summary>
public class StartDisasterLog : ActionLog {
    /// <summary>
    /// Carried unchanged to the "sourceId" field.
    /// </summary>
    private uint _sourceId;
    private int _disasterType;

    public StartDisasterLog(DisasterModel disaster, uint sourceId) {
        _sourceId = sourceId;
        // Only the disaster's numeric id is kept, not the model, and it is written as "type".
        _disasterType = disaster.disasterID;
    }

    /// <summary>
    /// Chained Content calls write the action type first, then the source id and the disaster id.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_DISASTER_START)
            .Content("sourceId", _sourceId)
            .Content("type", _disasterType);
    }
}
