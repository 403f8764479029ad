/// <summary>
/// Fetches details for one transaction code by appending the code to the request path. It parses
/// the JSON reply into a Details object, stores it on the linked TransactionStatusData when one was
/// given, and passes it to the callback. On error the callback receives null, so callers counting
/// completions still see each request finish. ParseJson reads nested objects with Start/End pairs:
/// "product" is opened while "transaction" is still open, "data" is opened after product closes,
/// and the two final End calls close data and then transaction. Within data, keys "2", "3" and "4"
/// set store in that order, so the last one present wins.
/// </summary>
public class WSRequestTransactionDetails : WSRequestModel
{
    public delegate void TransactionDetailsDelegate(Details details);
    protected TransactionDetailsDelegate m_dlgtDetails;
    protected WSRequestPurchaseBase.TransactionStatusData m_transaction;

    public WSRequestTransactionDetails(string _strTransactionCode, TransactionDetailsDelegate _dlgtDetails = null)
        : base("game/transaction/transactiondetails/" + _strTransactionCode, string.Empty, null, true)
    {
        this.m_dlgtDetails = _dlgtDetails;
    }

    public WSRequestTransactionDetails(WSRequestPurchaseBase.TransactionStatusData transaction, TransactionDetailsDelegate _dlgtDetails = null)
        : this(transaction.code, _dlgtDetails)
    {
        this.m_transaction = transaction;
        this.m_dlgtDetails = _dlgtDetails;
    }

    #region Receive
    public override void ReceiveResult(string result)
    {
        base.ReceiveResult(result);
        JSONInStream json = new JSONInStream(result);
        Details details = new Details();
        details.ParseJson(json);
        if (this.m_transaction != null)
        {
            this.m_transaction.details = details;
        }
        if (this.m_dlgtDetails != null)
        {
            this.m_dlgtDetails(details);
        }
    }

    public override void ReceiveError(int _errorType, int _errorCode, string _result)
    {
        base.ReceiveError(_errorType, _errorCode, _result);
        if (this.m_dlgtDetails != null)
        {
            this.m_dlgtDetails(null);
        }
    }
    #endregion

    #region JsonClass
    /// <summary>
    /// 
    //     'success': true,
    //     'error': None,
    //     'transaction': {
    //         'code': code,
    //         'status': status,
    //         'creationDate': creationDate,
    //         'modificationDate': modificationDate,
    //     },
    //     'product': {
    //         'id': id,
    //         'code': code,
    //         'i18nName': i18nName,
    //         'i18nDescription': i18nDescription,
    //     },
    //     'data': {
    //         '0': {
    //             'imsoinlove': sil,
    //         },
    //         '2': {
    //             'orderId': gasOrderId,
    //             'packetId': gasPacketId,
    //         },
    //     },
    /// </summary>
    public class Details
    {
        public int type;
        public string transactionCode;
        public int status;
        public string creationDate;
        public string modificationDate;
        public int mpmProductId;
        public string mpmProductCode;
        public string mpmProductName;
        public string mpmProductDescription;
        public int bannerType;
        public string sil;
        public string coins;
        public int promoPercent;
        public string gasOrderId;
        public string gasPacketId;
        public string iosOrderId;
        public string iosProductId;
        public string androidOrderId;
        public string androidProductId;
        public PlatformStore store;
        public float price;
        public string currency;
        public int platformid;

        public void ParseJson(JSONInStream json)
        {
            json.Content("type", out this.type);

            json.Start("transaction");
            json.Content("code", out this.transactionCode);
            json.Content("status", out this.status);
            json.Content("creationDate", out this.creationDate);
            json.Content("modificationDate", out this.modificationDate);
            if (json.Has("price"))
            {
                json.Content("price", ref this.price);
            }
            if (json.Has("currency"))
            {
                json.Content("currency", out this.currency);
            }
            if (json.Has("platform"))
            {
                json.Content("platform", out this.platformid);
            }
            json.Start("product");
            json.Content("id", out this.mpmProductId);
            json.Content("code", out this.mpmProductCode);
            json.Content("i18nName", out this.mpmProductName);
            json.Content("i18nDescription", out this.mpmProductDescription);
            json.End();
            json.Start("data");
            if (json.Has("0"))
            {
                json.Start("0");
                json.Content("imsoinlove", out this.sil);
                json.Content("money", out this.coins);
                if (json.Has("promoPercent"))
                {
                    string strPromoPercent = string.Empty;
                    json.Content("promoPercent", out strPromoPercent);
                    this.promoPercent = Utils.GetInt32(strPromoPercent, 0);
                }
                if (json.Has("bannerType"))
                {
                    string strBannerType = string.Empty;
                    json.Content("bannerType", out strBannerType);
                    this.bannerType = Utils.GetInt32(strBannerType, -1);
                }
                json.End();
            }
            if (json.Has("2"))
            {
                this.store = PlatformStore.GAS;
                json.Start("2");
                json.Content("orderId", out this.gasOrderId);
                json.Content("packetId", out this.gasPacketId);
                json.End();
            }
            if (json.Has("3"))
            {
                this.store = PlatformStore.AppStore;
                json.Start("3");
                json.Content("orderId", out this.iosOrderId);
                json.Content("productId", out this.iosProductId);
                json.End();
            }
            if (json.Has("4"))
            {
                this.store = PlatformStore.GooglePlay;
                json.Start("4");
                json.Content("orderId", out this.androidOrderId);
                json.Content("productId", out this.androidProductId);
                json.End();
            }
            json.End();
            json.End();
        }

        public string PlatformOrderId
        {
            get
            {
                return this.androidOrderId;
            }
        }

        public string PlatformProductId
        {
            get
            {
                return this.androidProductId;
            }
        }

        public bool IsPlatformStoreCompatible
        {
            get { return this.store == PlatformStore.GooglePlay; }
        }
    }

    public enum PlatformStore
    {
        GAS = 0,
        AppStore = 1,
        GooglePlay = 2
    }
    #endregion
}
