/// <summary>
/// Records an element sold or thrown away (or given), with the wallet afterwards.
/// </summary>
public class TrashSellLog : ActionLog {
    /// <summary>
    /// Money and love points are stored exactly as the caller passes them.
    /// </summary>
    private int _money;
    private int _lovePoints;
    private bool _sell;
    private bool _isGift;
    private uint _instanceId;
    private uint _metaId;

    /// <summary>
    /// Both elem and elem.itemModel are dereferenced here, so neither may be null.
    /// </summary>
    public TrashSellLog(ElementModel elem, int money, int lovePoints, bool sell, bool isGift) {
        _money = money;
        _lovePoints = lovePoints;
        _sell = sell;
        _isGift = isGift;
        _instanceId = elem.id;
        _metaId = elem.itemModel.id;
    }

    public override void Serialize(JSONOutStream outStream) {
        // One log serves two actions: _sell picks TYPE_SELLITEM, otherwise TYPE_TRASHITEM. The
        // isGift flag is written in both cases and does not change the action type.
        outStream.Content("actionType", (int)(_sell ? WSConst.ActionType.TYPE_SELLITEM : WSConst.ActionType.TYPE_TRASHITEM))
            .Content("money", _money)
            .Content("love", _lovePoints)
            .Content("isGift", _isGift)
            .Content("instid", _instanceId)
            .Content("metaid", _metaId);
    }
}
