/// <summary>
/// Records an item bought: what, from which shop, the price paid and in which currency, the wallet
/// afterwards, and the mission shop it counts for.
/// </summary>
public class BuyItemLog : PurchaseLog {
    private int _shop;
    private int _price;
    private bool _isGift;
    private uint _instanceId;
    private uint _metaId;

    public BuyItemLog(ElementModel elem, int shop, int price, bool isLovePrice, int money, int lovePoints, bool isMission, uint missionId, ShopModel.TYPE_SHOP2 missionShop, bool isGift = false)
        : base(isLovePrice, money, lovePoints, isMission, missionId, missionShop) {
        _shop = shop;
        _price = price;
        _isGift = isGift;
        _instanceId = elem.id;
        _metaId = elem.itemModel.id;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_BUYITEM)
            .Content("shop", _shop)
            .Content("price", _price);
        SerializePayment(outStream)
            .Content("isGift", _isGift)
            .Content("instid", _instanceId)
            .Content("metaid", _metaId);
    }
}
