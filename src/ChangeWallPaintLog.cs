/// <summary>
/// Records a wall covering bought for one wall of a room: the item, the shop, the currency, the
/// wallet afterwards and the mission shop it counts for.
/// </summary>
public class ChangeWallPaintLog : PurchaseLog {
    private uint _roomId;
    private int _orientation;
    private int _shop;
    private uint _instanceId;
    private uint _metaId;

    public ChangeWallPaintLog(uint roomId, int orientation, ElementModel elem, int shop, bool isLovePrice, int money, int lovePoints, bool isMission, uint missionId, ShopModel.TYPE_SHOP2 missionShop)
        : base(isLovePrice, money, lovePoints, isMission, missionId, missionShop) {
        _roomId = roomId;
        _orientation = orientation;
        _shop = shop;
        _instanceId = elem.id;
        _metaId = elem.itemModel.id;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_BUYWALLCUSTOM)
            .Content("roomid", _roomId)
            .Content("orient", _orientation)
            .Content("shop", _shop);
        SerializePayment(outStream)
            .Content("instid", _instanceId)
            .Content("metaid", _metaId);
    }
}
