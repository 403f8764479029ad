/// <summary>
/// Records a floor covering bought for a room: the item, how many, the currency, the wallet
/// afterwards and the mission shop it counts for.
/// </summary>
public class ChangeGroundPaintLog : ActionLog {
    private uint _roomId;
    private int _count;
    private bool _isLovePrice;
    private int _money;
    private int _lovePoints;
    private bool _isMission;
    private uint _missionId;
    private ShopModel.TYPE_SHOP2 _missionShop;
    private uint _instanceId;
    private uint _metaId;

    public ChangeGroundPaintLog(uint roomId, ElementModel elem, int count, bool isLovePrice, int money, int lovePoints, bool isMission, uint missionId, ShopModel.TYPE_SHOP2 missionShop) {
        _roomId = roomId;
        _count = count;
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
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_BUYFLOORCUSTOM)
            .Content("roomid", _roomId)
            .Content("count", _count)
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
