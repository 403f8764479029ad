/// <summary>
/// Records a waste cleaned.
/// </summary>
public class CleanWasteLog : ActionLog {
    /// <summary>
    /// Only the waste's id is kept, read when the log is built, so a null waste throws
    /// NullReferenceException here.
    /// </summary>
    private uint _instanceId;

    public CleanWasteLog(ElementModel waste) {
        _instanceId = waste.id;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_CLEANWASTE)
            .Content("instid", _instanceId);
    }
}
