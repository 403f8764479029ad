/// <summary>
/// Records an element upgraded to another item: the item before, the shop, the currency, the wallet
/// afterwards and the mission shop it counts for.
/// </summary>
public class UpgradeItemLog : ActionLog {
    private uint _previousItemId;
    private int _shop;
    private bool _isLovePrice;
    private int _money;
    private int _lovePoints;
    private bool _isMission;
    private uint _missionId;
    private ShopModel.TYPE_SHOP2 _missionShop;
    private uint _instanceId;
    private uint _metaId;

    public UpgradeItemLog(ElementModel elem, uint previousItemId, int shop, bool isLovePrice, int money, int lovePoints, bool isMission, uint missionId, ShopModel.TYPE_SHOP2 missionShop) {
        _previousItemId = previousItemId;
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
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_UPGRADEITEM)
            .Content("oldMetaid", _previousItemId)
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
