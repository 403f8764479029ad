/// <summary>
/// Records a floor covering bought for a room: the item, how many, the currency, the wallet
/// afterwards and the mission shop it counts for.
/// </summary>
public class ChangeGroundPaintLog : PurchaseLog {
    private uint _roomId;
    private int _count;
    private uint _instanceId;
    private uint _metaId;

    public ChangeGroundPaintLog(uint roomId, ElementModel elem, int count, bool isLovePrice, int money, int lovePoints, bool isMission, uint missionId, ShopModel.TYPE_SHOP2 missionShop)
        : base(isLovePrice, money, lovePoints, isMission, missionId, missionShop) {
        _roomId = roomId;
        _count = count;
        _instanceId = elem.id;
        _metaId = elem.itemModel.id;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_BUYFLOORCUSTOM)
            .Content("roomid", _roomId)
            .Content("count", _count);
        SerializePayment(outStream)
            .Content("instid", _instanceId)
            .Content("metaid", _metaId);
    }
}
