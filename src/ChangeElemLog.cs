/// <summary>
/// Records the size an element takes on the grid.
/// </summary>
public class ChangeElemLog : ActionLog {
    private uint _instanceId;
    private uint _width;
    private uint _height;

    public ChangeElemLog(ElementModel elem) {
        _instanceId = elem.id;
        // The size is read here when the log is built, so a later resize needs a new log.
        _width = elem.QuarterWidth;
        _height = elem.QuarterHeight;
    }

    public override void Serialize(JSONOutStream outStream) {
        // The element is identified by its instance id under "instid", as in the other element
        // logs.
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_CHANGEELEMSIZE)
            .Content("instid", _instanceId)
            .Content("width", _width)
            .Content("height", _height);
    }
}
