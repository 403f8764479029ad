/// <summary>
/// One Facebook request to one friend, checked by the game server (WSRequestFBFriendRequest): the
/// Facebook request id, the friend's Facebook id, the item it carries and where it comes from. The
/// state follows the request while WSManager links the friend and sends the gift.
/// </summary>
public class cFACEBOOKFriendRequest
{
	public enum STATE
	{
		LINKING_FRIEND,
		SENDING_GIFT,
		RESENDING_GIFT,
		SUCCESS,
		ERROR_UNKNOWN_FRIEND,
		ERROR_UNABLE_TO_LINK,
		ERROR_SEND_GIFT,
		ERROR_UNABLE_TO_GIFT,
		ERROR_LOCK,
		ERROR_DATA_LOST
	}

	// How many times a gift to a friend whose account is locked is sent again before giving up.
	public const int MAX_RESENT_COUNT = 3;

	public string m_requestID;
	public string m_to;
	public uint m_giftItemID;
	public sPendingItemData.OriginType m_originType;
	public string m_originData;
	public STATE m_state = STATE.SENDING_GIFT;
	public int m_resentCount = MAX_RESENT_COUNT;

	public cFACEBOOKFriendRequest(string _requestID, string _to, uint _giftItemID, sPendingItemData.OriginType _originType, string _originData)
	{
		m_requestID = _requestID;
		m_to = _to;
		m_giftItemID = _giftItemID;
		m_originType = _originType;
		m_originData = _originData;
	}
}
