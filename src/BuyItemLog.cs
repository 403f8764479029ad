/// <summary>
/// Records an item bought: what, from which shop, the price paid and in which currency, the wallet
/// afterwards, and the mission shop it counts for.
/// </summary>
public class BuyItemLog : ActionLog {
    private int _shop;
    private int _price;
    private bool _isLovePrice;
    private int _money;
    private int _lovePoints;
    private bool _isMission;
    private uint _missionId;
    private ShopModel.TYPE_SHOP2 _missionShop;
    private bool _isGift;
    private uint _instanceId;
    private uint _metaId;

    public BuyItemLog(ElementModel elem, int shop, int price, bool isLovePrice, int money, int lovePoints, bool isMission, uint missionId, ShopModel.TYPE_SHOP2 missionShop, bool isGift = false) {
        _shop = shop;
        _price = price;
        _isLovePrice = isLovePrice;
        _money = money;
        _lovePoints = lovePoints;
        _isMission = isMission;
        _missionId = missionId;
        _missionShop = missionShop;
        _isGift = isGift;
        _instanceId = elem.id;
        _metaId = elem.itemModel.id;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_BUYITEM)
            .Content("shop", _shop)
            .Content("price", _price)
            .Content("isLove", _isLovePrice)
            .Content("money", _money)
            .Content("love", _lovePoints)
            .Content("isMission", _isMission)
            .Content("missionId", _missionId)
            .Content("missionShop", _missionShop)
            .Content("isGift", _isGift)
            .Content("instid", _instanceId)
            .Content("metaid", _metaId);
    }
}
