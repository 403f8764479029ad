/// <summary>
/// Records a pending item taken: the item and, when it became an element (-1 otherwise), that
/// element's id, wear, quality and dirt.
/// </summary>
public class UsePendingItemLog : ActionLog {
    private string _uuid;
    private uint _itemId;
    private int _instanceId;
    private int _usury;
    private int _quality;
    private int _dirt;

    public UsePendingItemLog(string uuid, uint itemId, int instanceId, int usury, int quality, int dirt) {
        _uuid = uuid;
        _itemId = itemId;
        _instanceId = instanceId;
        _usury = usury;
        _quality = quality;
        _dirt = dirt;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_USEPENDINGITEM)
            .Content("uuid", _uuid)
            .Content("metaid", _itemId)
            .Content("instid", _instanceId)
            .Content("usury", _usury)
            .Content("quality", _quality)
            .Content("dirt", _dirt);
    }
}
