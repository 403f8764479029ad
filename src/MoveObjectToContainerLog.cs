/// <summary>
/// Records an element put into a container (cellar, wardrobe, fridge) at a place.
/// </summary>
public class MoveObjectToContainerLog : ActionLog {
    private uint _containerId;
    private int _position;
    private uint _instanceId;

    public MoveObjectToContainerLog(ElementModel elem, uint containerId, int position) {
        _containerId = containerId;
        _position = position;
        _instanceId = elem.id;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_PUTINSTOCKER)
            .Content("stocker_id", _containerId)
            .Content("pos", _position)
            .Content("instid", _instanceId);
    }
}
