/// <summary>
/// Base of the purchase records (BuyItemLog, BuyRoomLog, ChangeGroundPaintLog, ChangeWallPaintLog,
/// UpgradeItemLog): the currency paid in, the wallet afterwards and the mission shop it counts for.
/// </summary>
public abstract class PurchaseLog : ActionLog {
    private bool _isLovePrice;
    private int _money;
    private int _lovePoints;
    private bool _isMission;
    private uint _missionId;
    private ShopModel.TYPE_SHOP2 _missionShop;

    protected PurchaseLog(bool isLovePrice, int money, int lovePoints, bool isMission, uint missionId, ShopModel.TYPE_SHOP2 missionShop) {
        _isLovePrice = isLovePrice;
        _money = money;
        _lovePoints = lovePoints;
        _isMission = isMission;
        _missionId = missionId;
        _missionShop = missionShop;
    }

    /// <summary>
    /// Writes the payment's fields after the record's own and hands the stream on for the rest.
    /// </summary>
    protected JSONOutStream SerializePayment(JSONOutStream outStream) {
        return outStream.Content("isLove", _isLovePrice)
            .Content("money", _money)
            .Content("love", _lovePoints)
            .Content("isMission", _isMission)
            .Content("missionId", _missionId)
            .Content("missionShop", _missionShop);
    }
}
