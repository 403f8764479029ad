/// <summary>
/// Records a waste created, with its place on the floor.
/// </summary>
public class CreateWasteLog : ActionLog {
    private uint _instanceId;
    private uint _metaId;
    private int _x;
    private int _y;
    private int _orient;
    private uint _roomId;

    /// <summary>
    /// Copies the waste's values when the log is made, so later changes to the element don't alter
    /// what is sent; the casts drop any fraction of the position, e.g. x 3.7 becomes 3.
    /// </summary>
    public CreateWasteLog(ElementModel waste) {
        _instanceId = waste.id;
        _metaId = waste.itemModel.id;
        _x = (int)waste.position.x;
        _y = (int)waste.position.y;
        // Index in Const.ORIENTATION_STATES; an unknown orientation name is written as the index
        // of "front1".
        _orient = waste.GetOrientationValue();
        _roomId = waste.roomId;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ADDWASTE)
            .Content("instid", _instanceId)
            .Content("metaid", _metaId)
            .Content("qx", _x)
            .Content("qy", _y)
            .Content("orient", _orient)
            .Content("roomid", _roomId);
    }
}
