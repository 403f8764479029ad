/*
 * Describes one purchasable credits pack read from a back-office JSON object. ParseJson fills the
 * id, the localization keys for name and description, and the status. From the numbered children
 * of "data" it reads the love and coin counts, the promotion fields, the packet id and the store
 * product ids. ToString turns the pack into a purchase summary with localized texts.
 * sPendingItemData describes a pending item and decodes its origin data into a cached CGiftParam.
 */
using UnityEngine;

public class PackCreditsDescriptions
{
    public int id;                  // Related to PriceData id (field for packets list on Back office)
    public string code;
    public string name;
    public string description;
    public int status;
    public string nbLove;           // Stock or return love count read by backoffice
    public string nbCoins;          // Stock or return coins count read by backoffice
    public string packetId;
    public string iosProductId;
    public string androidProductId;

    public string currency;
    public string formattedPrice;
    public double price;
    public bool actif;
    public int promoPercent;
    public int bannerType;

    public PackCreditsDescriptions(string result)
    {
        // Parses at once; the stream overload called with null skips parsing and leaves every
        // field at its default.
        ParseJson(new JSONInStream(result));
    }

    public PackCreditsDescriptions(JSONInStream json = null)
    {
        if (json != null)
            ParseJson(json);
    }

    private void ParseJson(JSONInStream json)
    {
        // Reset the promotion value
        promoPercent = 0;
        // Both values are set before reading, so a missing or unparsable key leaves promoPercent
        // at 0 and bannerType at -1.
        bannerType = -1;

        json.Content("id", out this.id);
        json.Content("i18nName", out this.name);
        json.Content("i18nDescription", out this.description);

        json.Content("status", out this.status);
        // Any nonzero status marks the pack active; status 2 gives actif true.
        this.actif = (this.status != 0);

        // Every read up to the final End happens inside "data", and each Start on a numbered child
        // is closed by its own End before the next Has check.
        json.Start("data");

        if (json.Has("0"))
        {
            json.Start("0");

            json.Content("imsoinlove", out this.nbLove);
			json.Content("money", out this.nbCoins);

            if (json.Has("promoPercent"))
            {
                string tmp = string.Empty;
                json.Content("promoPercent", out tmp);

                this.promoPercent = Utils.GetInt32(tmp, 0);
            }
			if (json.Has("bannerType"))
			{
				string tmp = string.Empty;
				json.Content("bannerType", out tmp);
				
				this.bannerType = Utils.GetInt32(tmp, -1);
			}
			json.End();
        }
        else
        {
            // Without child "0", both counts become the string "0" and the promotion fields keep
            // their reset values.
            this.nbLove = "0";
            this.nbCoins = "0";
        }

        // Child "1" is only logged and sets no field.
        if (json.Has("1"))
            Debug.Log("Debug information pack credits : " + json.node.Serialize()); 

        if (json.Has("2"))
        {
            json.Start("2");
            json.Content("packetId", out this.packetId);
            json.End();
        }

        if (json.Has("3"))
        {
            json.Start("3");
            // Child "3" fills iosProductId and child "4" fills androidProductId; if a child is
            // missing, its id stays null on a new instance.
            json.Content("productId", out this.iosProductId);
            json.End();
        }

        if (json.Has("4"))
        {
            json.Start("4");
            json.Content("productId", out this.androidProductId);
            json.End();
        }

        json.End();

        // price is not read here, so ToString reports whatever price holds at the time of the
        // call.
        this.currency = string.Empty;
    }

    public override string ToString()
    {
        JSONOutStream json = new JSONOutStream();

		json.Content("itemId", packetId);
		json.Content("paidPrice", price);
		json.Content("paidPriceCurrency", currency);

        // If the lookup returns an empty string, the raw name key is shown; the description below
        // is handled the same way.
        string itemLabel = TextEditorScript.Instance.GetTextByLanguage(this.name, Const.CURRENT_LANG);
        if (itemLabel == string.Empty)
            itemLabel = this.name;

        string itemDescription = TextEditorScript.Instance.GetTextByLanguage(this.description, Const.CURRENT_LANG);
        if (itemDescription == string.Empty)
            itemDescription = this.description;

        json.Content("title", itemLabel);
        json.Content("description", itemDescription);

        return json.Serialize();
    }

    public string PlatformProductId
    {
        get
        {
			// Returns the Android id read from data child "4", whatever platform is running.
			return this.androidProductId;
        }
    }
}

public struct sPendingItemData
{
	/// <summary>
	/// Single-letter keys that start each chunk of encoded origin data; the rest of the chunk is
	/// its value.
	/// </summary>
	public const char	CHUNK_ID = 'A';
	public const char	CHUNK_DATE = 'B';
	public const char	CHUNK_SENDER_FBID = 'C';
	public const char   CHUNK_ITEMMODELID = 'D';
	public const char	CHUNK_USURY = 'E';
	public const char	CHUNK_QUALITY = 'F';
	public const char	CHUNK_DIRT = 'G';
	public const char	CHUNK_IS_LOVEBOX = 'H';
	public const char	CHUNK_IS_GIFTBACK = 'I';
	public const char	CHUNK_IS_LOVEBOX_OPENED = 'J';
	public const char	CHUNK_OVERRIDE_QUANTITY = 'K';

	public const string DATE_FORMAT = "yyMMdd";

	public enum OriginType : int
	{
		PROMOCODE = 1,
		INVITE = 2,
		GIFT = 3,
		BACKOFFICEGIFT = 4
	}

    public uint			itemID;
    public string		uuid;			// Unique ID of Item instance
    public sPendingItemData.OriginType originType;
    public string		originData;		// Depending on origin type, this string contains some data
	public CGiftParam	giftParam;	// same as originData but already decoded

    public sPendingItemData(uint _itemID, string _uuid, sPendingItemData.OriginType _originType, string _originData)
    {
        this.itemID = _itemID;
        this.uuid = _uuid;
        this.originType = _originType;
        this.originData = _originData;
		this.giftParam = null;
    }

	public override string ToString()
    {
        return "Pending item itemId=" + this.itemID + " uuid=" + this.uuid + " origin type=" + this.originType.ToString() + " data=" + this.originData;
    }
	
	public static string EncodeInviteOriginData(string _senderFBId, bool _isLoveBox, bool _isLoveBoxOpened = false)
	{
		// With sender "42", a love box and not opened, the result is "B" plus today as yyMMdd,
		// then Const.CHUNK_SEP, "C42", a separator, "H1", a separator and "J0".
		string sRet =  CHUNK_DATE + System.DateTime.Today.ToString(DATE_FORMAT) 
								+ Const.CHUNK_SEP + CHUNK_SENDER_FBID + _senderFBId 
								+ Const.CHUNK_SEP + CHUNK_IS_LOVEBOX + (_isLoveBox ? "1":"0")
								+ Const.CHUNK_SEP + CHUNK_IS_LOVEBOX_OPENED + (_isLoveBoxOpened ? "1":"0");
		return sRet;
	}

	public CGiftParam	GetGiftParam()
	{
		// The decode runs once and is cached in giftParam; a failed decode leaves null, so the
		// next call decodes again. Because this is a struct, the cache is stored only in the copy
		// the call runs on.
		if ( giftParam == null )
		{
		    // Any other originType value returns null.
		    if (this.originType == OriginType.GIFT || this.originType == OriginType.INVITE || this.originType == OriginType.BACKOFFICEGIFT || this.originType == OriginType.PROMOCODE)
		    {
		        this.giftParam = new CGiftParam();

		        if (this.originType == OriginType.GIFT)
		        {
		            if (!this.giftParam.Decode(this.originData))
		            {
		                Log.Error("PopPendingItem: Invalid Gift Pending item : " + ToString());
		                this.giftParam = null;
		            }
		        }
		        else if (this.originType == OriginType.INVITE)
		        {
					if (!string.IsNullOrEmpty(this.originData))
					{
						// If the first chunk starts with CHUNK_DATE, every chunk is read as a key
						// followed by a value, and empty chunks and unknown keys are skipped;
						// otherwise the first chunk alone is taken as the sender id.
						string[] tabs = this.originData.Split(new char[] { Const.CHUNK_SEP});
						int i = 0;
						if ( tabs != null && tabs.Length > 0 )
						{
							if ( tabs[0][0] == CHUNK_DATE)
							{
								for ( i = 0; i < tabs.Length; i++ )
								{
									if (string.IsNullOrEmpty(tabs[i]))
										continue;

									char cKey = tabs[i][0];
									string sData = tabs[i].Substring(1);
									switch(cKey)
									{
									case CHUNK_DATE: giftParam.m_date = sData; break;
									case CHUNK_SENDER_FBID: giftParam.m_giftSenderFBId = sData; break;
									case CHUNK_IS_LOVEBOX: giftParam.m_isLoveBox = (Utils.GetInt32(sData, 0) != 0); break;
									case CHUNK_IS_LOVEBOX_OPENED: giftParam.m_isLoveBoxOpened = (Utils.GetInt32(sData,0) != 0); break;
									}
								}
							}
							else
							{
								// splitted data is senderFBId
								giftParam.m_giftSenderFBId = (tabs.Length > i) ? tabs[i] : string.Empty;
								i++;
							}
						}
					}

                    // An invite always gets the item model id, even when originData is empty and
                    // nothing else was decoded.
                    giftParam.m_giftItemModelId = this.itemID;
		        }
		        else if (this.originType == OriginType.BACKOFFICEGIFT || this.originType == OriginType.PROMOCODE)
		        {
		            // Back-office gifts and promo codes get the item model id only after a
		            // successful Decode; a GIFT keeps whatever Decode produced.
		            if (!this.giftParam.Decode(this.originData))
		            {
		                Log.Error("PopPendingItem: failed to decode Pending item : " + ToString());
		                giftParam = null;
		            }
		            else
		                giftParam.m_giftItemModelId = this.itemID;
		        }
		    }
		}
	    return giftParam;
	}
}
