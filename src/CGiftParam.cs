using System;

/// <summary>
/// What a Facebook gift carries: the item and its wear, who sends it, whether it is a love box (and
/// whether that box was opened), whether it answers another gift, and an id that finds the sender's
/// pending gift again when Facebook answers. It travels as the request data in the chunk format of
/// sPendingItemData: a key letter and its value, joined by Const.CHUNK_SEP, e.g.
/// "A5f3c1;B250314;C1000;D42;E0;F100;G0;H0;I0;J0;K0".
/// </summary>
public class CGiftParam
{
	private static int s_uniqueCounter = 0;

	private string m_uniqueID = string.Empty;
	public string m_date = string.Empty;
	public string m_giftSenderFBId = string.Empty;
	public uint m_giftItemModelId;
	public int m_giftUsury;
	public int m_giftQuality = 100;
	public int m_giftDirt;
	public bool m_isLoveBox;
	public bool m_isGiftBack;
	public bool m_isLoveBoxOpened;
	// A gain quantity that replaces the item's own when above zero.
	public int m_overrideQuantity;

	public CGiftParam()
	{
	}

	/// <summary>
	/// A gift of an element the player owns, sent with its current wear.
	/// </summary>
	public CGiftParam(string _senderFBId, bool _isLoveBox, bool _isGiftBack, ElementModel _elementModel)
		: this(_senderFBId, _isLoveBox, _isGiftBack, _elementModel.itemModel.id, _elementModel.GetCurrentUsury(), (int)_elementModel.GetQualityMax(), _elementModel.GetCurrentDirt())
	{
	}

	public CGiftParam(string _senderFBId, bool _isLoveBox, bool _isGiftBack, uint _itemModelId, int _usury, int _quality, int _dirt)
	{
		m_uniqueID = DateTime.UtcNow.Ticks.ToString("x") + (s_uniqueCounter++).ToString("x");
		m_date = DateTime.Today.ToString(sPendingItemData.DATE_FORMAT);
		m_giftSenderFBId = (_senderFBId != null) ? _senderFBId : string.Empty;
		m_isLoveBox = _isLoveBox;
		m_isGiftBack = _isGiftBack;
		m_giftItemModelId = _itemModelId;
		m_giftUsury = _usury;
		m_giftQuality = _quality;
		m_giftDirt = _dirt;
	}

	public string GetUniqueID()
	{
		return m_uniqueID;
	}

	public void Encode(out string _data)
	{
		_data = sPendingItemData.CHUNK_ID + m_uniqueID
			+ Const.CHUNK_SEP + sPendingItemData.CHUNK_DATE + m_date
			+ Const.CHUNK_SEP + sPendingItemData.CHUNK_SENDER_FBID + m_giftSenderFBId
			+ Const.CHUNK_SEP + sPendingItemData.CHUNK_ITEMMODELID + m_giftItemModelId
			+ Const.CHUNK_SEP + sPendingItemData.CHUNK_USURY + m_giftUsury
			+ Const.CHUNK_SEP + sPendingItemData.CHUNK_QUALITY + m_giftQuality
			+ Const.CHUNK_SEP + sPendingItemData.CHUNK_DIRT + m_giftDirt
			+ Const.CHUNK_SEP + sPendingItemData.CHUNK_IS_LOVEBOX + (m_isLoveBox ? "1" : "0")
			+ Const.CHUNK_SEP + sPendingItemData.CHUNK_IS_GIFTBACK + (m_isGiftBack ? "1" : "0")
			+ Const.CHUNK_SEP + sPendingItemData.CHUNK_IS_LOVEBOX_OPENED + (m_isLoveBoxOpened ? "1" : "0")
			+ Const.CHUNK_SEP + sPendingItemData.CHUNK_OVERRIDE_QUANTITY + m_overrideQuantity;
	}

	/// <summary>
	/// Reads the chunks present and keeps the current values of the others; unknown keys and empty
	/// pieces are skipped. Returns false when no known chunk was found, e.g. for an empty string.
	/// </summary>
	public bool Decode(string _data)
	{
		if (string.IsNullOrEmpty(_data))
		{
			return false;
		}
		bool found = false;
		foreach (string chunk in _data.Split(Const.CHUNK_SEP))
		{
			if (string.IsNullOrEmpty(chunk))
			{
				continue;
			}
			string value = chunk.Substring(1);
			switch (chunk[0])
			{
				case sPendingItemData.CHUNK_ID: m_uniqueID = value; break;
				case sPendingItemData.CHUNK_DATE: m_date = value; break;
				case sPendingItemData.CHUNK_SENDER_FBID: m_giftSenderFBId = value; break;
				case sPendingItemData.CHUNK_ITEMMODELID: m_giftItemModelId = ParseItemId(value); break;
				case sPendingItemData.CHUNK_USURY: m_giftUsury = Utils.GetInt32(value, 0); break;
				case sPendingItemData.CHUNK_QUALITY: m_giftQuality = Utils.GetInt32(value, 100); break;
				case sPendingItemData.CHUNK_DIRT: m_giftDirt = Utils.GetInt32(value, 0); break;
				case sPendingItemData.CHUNK_IS_LOVEBOX: m_isLoveBox = Utils.GetInt32(value, 0) != 0; break;
				case sPendingItemData.CHUNK_IS_GIFTBACK: m_isGiftBack = Utils.GetInt32(value, 0) != 0; break;
				case sPendingItemData.CHUNK_IS_LOVEBOX_OPENED: m_isLoveBoxOpened = Utils.GetInt32(value, 0) != 0; break;
				case sPendingItemData.CHUNK_OVERRIDE_QUANTITY: m_overrideQuantity = Utils.GetInt32(value, 0); break;
				default: continue;
			}
			found = true;
		}
		return found;
	}

	private static uint ParseItemId(string _value)
	{
		uint id;
		return uint.TryParse(_value, out id) ? id : 0u;
	}
}
