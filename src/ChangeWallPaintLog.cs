/// <summary>
/// Records a wall covering bought for one wall of a room: the item, the shop, the currency, the
/// wallet afterwards and the mission shop it counts for.
/// </summary>
public class ChangeWallPaintLog : ActionLog {
    private uint _roomId;
    private int _orientation;
    private int _shop;
    private bool _isLovePrice;
    private int _money;
    private int _lovePoints;
    private bool _isMission;
    private uint _missionId;
    private ShopModel.TYPE_SHOP2 _missionShop;
    private uint _instanceId;
    private uint _metaId;

    public ChangeWallPaintLog(uint roomId, int orientation, ElementModel elem, int shop, bool isLovePrice, int money, int lovePoints, bool isMission, uint missionId, ShopModel.TYPE_SHOP2 missionShop) {
        _roomId = roomId;
        _orientation = orientation;
        _shop = shop;
        _isLovePrice = isLovePrice;
        _money = money;
        _lovePoints = lovePoints;
        _isMission = isMission;
        _missionId = missionId;
        _missionShop = missionShop;
        _instanceId = elem.id;
        _metaId = elem.itemModel.id;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_BUYWALLCUSTOM)
            .Content("roomid", _roomId)
            .Content("orient", _orientation)
            .Content("shop", _shop)
            .Content("isLove", _isLovePrice)
            .Content("money", _money)
            .Content("love", _lovePoints)
            .Content("isMission", _isMission)
            .Content("missionId", _missionId)
            .Content("missionShop", _missionShop)
            .Content("instid", _instanceId)
            .Content("metaid", _metaId);
    }
}
