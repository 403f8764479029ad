/// <summary>
/// Records a boost item used: from which shop, the currency and the wallet afterwards.
/// </summary>
public class UseBoostLog : ActionLog {
    private uint _itemId;
    private int _shop;
    private bool _isLovePrice;
    private int _money;
    private int _lovePoints;

    public UseBoostLog(uint itemId, int shop, bool isLovePrice, int money, int lovePoints) {
        _itemId = itemId;
        _shop = shop;
        _isLovePrice = isLovePrice;
        _money = money;
        _lovePoints = lovePoints;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_BUY_BOOST)
            .Content("metaid", _itemId)
            .Content("shop", _shop)
            .Content("isLove", _isLovePrice)
            .Content("money", _money)
            .Content("love", _lovePoints);
    }
}
