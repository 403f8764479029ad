/// <summary>
/// Holds the inputs and outcome of one gift send: the love-box and gift-back flags, a callback, and
/// either an element model or a shop item id with its source shop. Both constructors start the
/// result at ERROR.
/// </summary>
public struct SGiftResultData
{
    public string giftParamUniqueId;
    public bool isLoveBox;
    public bool isGiftBack;
    public ElementModel elementModel;
    public int itemID;
    public ShopModel.TYPE_SHOP2 fromShop;
    public CallBackFacebookGiftResult callBack;
    public GIFT_RESULT giftResult;


    public enum GIFT_RESULT : int
    {
        SUCCESS = 0,
        ABORT = 1,
        ERROR = 2,
    }


    /// <summary>
    /// Builds the element-based form; the item fields get SHOP_NONE and -1 as their empty markers.
    /// </summary>
    public SGiftResultData(string _giftParamUniqueId, bool _isLoveBox, bool _isGiftBack, ElementModel _elementModel, CallBackFacebookGiftResult _callBack)
    {
        isLoveBox = _isLoveBox;
        isGiftBack = _isGiftBack;
        giftParamUniqueId = _giftParamUniqueId;
        elementModel = _elementModel;
        fromShop = ShopModel.TYPE_SHOP2.SHOP_NONE;
        itemID = -1;
        callBack = _callBack;
        // Starts at ERROR rather than SUCCESS, so a result that is never set reads as failure.
        giftResult = GIFT_RESULT.ERROR;
    }


    /// <summary>
    /// Builds the shop-item form; elementModel is null here, unlike the element-based form.
    /// </summary>
    public SGiftResultData(string _giftParamUniqueId, bool _isLoveBox, bool _isGiftBack, int _itemID, ShopModel.TYPE_SHOP2 _fromShop, CallBackFacebookGiftResult _callBack)
    {
        isLoveBox = _isLoveBox;
        isGiftBack = _isGiftBack;
        giftParamUniqueId = _giftParamUniqueId;
        elementModel = null;
        fromShop = _fromShop;
        itemID = _itemID;
        callBack = _callBack;
        giftResult = GIFT_RESULT.ERROR;
    }
}
