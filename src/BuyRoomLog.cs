using UnityEngine;

/// <summary>
/// Records a room bought: where, its model and size, the shop, the currency, the wallet afterwards
/// and the mission shop it counts for.
/// </summary>
public class BuyRoomLog : PurchaseLog {
    private Vector2 _position;
    private int _roomId;
    private int _shop;
    private uint _metaId;
    private uint _sizeX;
    private uint _sizeY;

    public BuyRoomLog(Vector2 position, RoomInformation room, int roomId, int shop, bool isLovePrice, int money, int lovePoints, bool isMission, uint missionId, ShopModel.TYPE_SHOP2 missionShop)
        : base(isLovePrice, money, lovePoints, isMission, missionId, missionShop) {
        _position = position;
        _roomId = roomId;
        _shop = shop;
        _metaId = (room.Model != null) ? room.Model.id : 0;
        _sizeX = room.SizeX;
        _sizeY = room.SizeY;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_BUYROOM)
            .Content("roomid", _roomId)
            .Content("shop", _shop);
        SerializePayment(outStream)
            .Content("qx", (int)_position.x)
            .Content("qy", (int)_position.y)
            .Content("metaid", _metaId)
            .Content("sizeX", _sizeX)
            .Content("sizeY", _sizeY);
    }
}
