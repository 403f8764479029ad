/// <summary>
/// Records an element upgraded to another item: the item before, the shop, the currency, the wallet
/// afterwards and the mission shop it counts for.
/// </summary>
public class UpgradeItemLog : PurchaseLog {
    private uint _previousItemId;
    private int _shop;
    private uint _instanceId;
    private uint _metaId;

    public UpgradeItemLog(ElementModel elem, uint previousItemId, int shop, bool isLovePrice, int money, int lovePoints, bool isMission, uint missionId, ShopModel.TYPE_SHOP2 missionShop)
        : base(isLovePrice, money, lovePoints, isMission, missionId, missionShop) {
        _previousItemId = previousItemId;
        _shop = shop;
        _instanceId = elem.id;
        _metaId = elem.itemModel.id;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_UPGRADEITEM)
            .Content("oldMetaid", _previousItemId)
            .Content("shop", _shop);
        SerializePayment(outStream)
            .Content("instid", _instanceId)
            .Content("metaid", _metaId);
    }
}
