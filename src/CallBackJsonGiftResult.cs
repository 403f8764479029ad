/// <summary>
/// The game server's verdict on a gift to one friend, read from its "facebookIds" answer.
/// </summary>
public delegate void CallBackJsonGiftResult(string friendFbId, WSConst.GIFT_REQUESTCODE code);
