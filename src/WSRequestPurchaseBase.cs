/*
 * Shared base for purchase requests: decodes server payloads of transaction status and transaction
 * rows into a dictionary of TransactionStatusData keyed by transaction code, then hands the
 * collected entries to an optional callback. Subclasses parse status data first, which sets each
 * entry's status, then transaction data, which adds TransactionData rows and creates
 * Unknown-status entries for new codes. They then call RequestTransactionDetails, which fetches
 * details for every stored entry before CallResultDelegate runs. Because entries are keyed by code
 * and the first insertion wins, a status set earlier survives later parsing.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Classe Parent des requêtes Purchase
/// </summary>
public abstract class WSRequestPurchaseBase : WSRequestModel
{
    #region Static Methods & Components

    /// <summary>
    /// Liste des TransactionError à envoyer aux serveurs en Hack_Attempt
    /// </summary>
    public static TransactionError[] TransactionErrorHackList = { TransactionError.RES_GPLAY_SIGNATURE_UNKNOWN_ERROR, TransactionError.RES_GPLAY_SIGNATURE_INVALID_ERROR };

    #endregion

    #region Properties
    protected const string JSON_TAG_TRANSACTION_DATA = "transactionData";
    protected const string JSON_TAG_TRANSACTION_RESULTS = "transactionsResults";
    protected const string JSON_TAG_TRANSACTION_STATUS = "transactionsStatusData";

    protected const string JSON_TAG_TRANSACTION_CODE = "transactionCode";
    protected const string JSON_TAG_TRANSACTION_CONSUMED = "transactionConsumed";
    protected const string JSON_TAG_NBTRANSACTIONS_SUCCEEDED = "nbTransactionsSucceeded";
    protected const string JSON_TAG_NBTRANSACTIONS_FAILED = "nbTransactionsFailed";

    // Transaction data
    protected List<KeyValuePair<WSConst.DataTransactionInfo, WSManager.DataSize>> dataTransactionSizes = new List<KeyValuePair<WSConst.DataTransactionInfo, WSManager.DataSize>>();
    /// <summary>
    /// Initial capacity of each TransactionStatusData.data list; the list still grows when more
    /// rows share one code.
    /// </summary>
    protected const int DEFAULT_TRANSACTIONDATA_COUNT = 2;

    // Transaction Status data
    protected List<WSManager.DataSize> dataTransactionStatusSizes = new List<WSManager.DataSize>();

    // delegates
    public delegate void TransactionsDelegate(TransactionStatusData[] data);
    /// <summary>
    /// Optional; when it is null, CallResultDelegate does nothing and the results stay only in
    /// m_transactions.
    /// </summary>
    protected TransactionsDelegate m_dlgtTransactions;

    // dictionnaire des transactions reçus
    protected Dictionary<string, TransactionStatusData> m_transactions = new Dictionary<string, TransactionStatusData>();

    #endregion

    #region Constructor

    public WSRequestPurchaseBase(string url, TransactionsDelegate dlgtTransactions = null)
        : base(url, string.Empty, null, false)
    {
        this.m_dlgtTransactions = dlgtTransactions;
    }

    #endregion

    #region Receive Data
    /// <summary>
    /// Clears first so repeated parses do not duplicate descriptors. The order is the wire order
    /// ConvertByte walks and the positions SetTransactionDataFromRawObjects reads: 0 code, 1 index,
    /// 2 type, 3 value.
    /// </summary>
    void InitDataTransactionSizes()
    {
        dataTransactionSizes.Clear();
        dataTransactionSizes.Add(new KeyValuePair<WSConst.DataTransactionInfo, WSManager.DataSize>(WSConst.DataTransactionInfo.DATA_TRANSACTION_CODE, new WSManager.DataSize(WSConst.DataType.STRING, 36)));
        dataTransactionSizes.Add(new KeyValuePair<WSConst.DataTransactionInfo, WSManager.DataSize>(WSConst.DataTransactionInfo.DATA_TRANSACTION_INDEX, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        dataTransactionSizes.Add(new KeyValuePair<WSConst.DataTransactionInfo, WSManager.DataSize>(WSConst.DataTransactionInfo.DATA_TRANSACTION_TYPE, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        dataTransactionSizes.Add(new KeyValuePair<WSConst.DataTransactionInfo, WSManager.DataSize>(WSConst.DataTransactionInfo.DATA_TRANSACTION_VALUE, new WSManager.DataSize(WSConst.DataType.STRING, 21)));
    }

    /// <summary>
    /// Per-element layout of status data: a 36-byte code string followed by a one-byte status read
    /// as a char.
    /// </summary>
    void InitDataTransactionStatusSizes()
    {
        dataTransactionStatusSizes.Clear();
        dataTransactionStatusSizes.Add(new WSManager.DataSize(WSConst.DataType.STRING, 36));
        dataTransactionStatusSizes.Add(new WSManager.DataSize(WSConst.DataType.CHAR, 0));
    }

    /// <summary>
    /// Reports whatever has been collected without parsing anything; subclasses that parse a
    /// payload override this.
    /// </summary>
    public override void ReceiveResult(string result)
    {
        CallResultDelegate();
    }

    /// <summary>
    /// Errors still fire the callback, so the caller is notified, possibly with an empty array.
    /// </summary>
    public override void ReceiveError(int nErrorType, int nErrorCode, string result)
    {
        CallResultDelegate();
    }

    /// <summary>
    /// Traitement des data TransactionsStatus pour générer des TransactionStatusData avec statut non défini
    /// </summary>
    /// <param name="strData"></param>
    protected void ReceiveTransactionStatusData(string strData)
    {
        // Missing or empty status data leaves m_transactions unchanged.
        if (string.IsNullOrEmpty(strData))
        {
            return;
        }

        InitDataTransactionStatusSizes();

        // récupération des paramètres de la liste
        byte[] api_brut = WSManager.DecodeByte(strData);
        int nbTransactionsSucceeded, nbTransactionsFailed, nElementCount;
        List<WSManager.DataSize> listingTransactionsStatus;
        // The returned list already holds the header descriptors, and nElementCount says how many
        // status pairs follow them.
        WSManager.GetHeaderListInfos(api_brut, out listingTransactionsStatus, out nbTransactionsFailed, out nbTransactionsSucceeded, out nElementCount);

        // construction du listing
        for (int i = 0; i < nElementCount; i++)
        {
            // Adds one code-plus-status pair per element, so ConvertByte yields the header values
            // followed by two objects per element.
            listingTransactionsStatus.AddRange(dataTransactionStatusSizes);
        }

        object[] TransactionsStatus = WSBinaryString.ConvertByte(listingTransactionsStatus, api_brut);

        int offsetDats = 3; // 2 pour la taille des données et le count des éléments + 1
        for (int i = 0; i < nElementCount; i++)
        {
            string strCode = (string)TransactionsStatus[offsetDats + 0];
            // The status byte is unboxed as char and then cast, so byte 1 gives Validated and byte
            // 0 gives Failed; any other byte falls to the default branch.
            TransactionServerStatus nServerStatus = (TransactionServerStatus)(char)TransactionsStatus[offsetDats + 1];
            UnityEngine.Debug.Log(string.Format("Transaction status {0}:{1}", strCode, nServerStatus));

            TransactionStatusData tsdStatus = null;
            // Validated maps to Ready, Failed stays Failed, and anything else becomes ToRemove.
            // The status is applied only if the code is new; an existing entry keeps its earlier
            // status.
            switch (nServerStatus)
            {
                case TransactionServerStatus.Failed:
                    tsdStatus = AddUniqueTransactionCode(strCode, TransactionStatus.Failed);
                    break;
                case TransactionServerStatus.Validated:
                    tsdStatus = AddUniqueTransactionCode(strCode, TransactionStatus.Ready);
                    break;
                default:
                    tsdStatus = AddUniqueTransactionCode(strCode, TransactionStatus.ToRemove);
                    break;
            }
            // Steps over this element's two objects: element 0 sits at 3 and 4, element 1 at 5 and
            // 6.
            offsetDats += dataTransactionStatusSizes.Count;
        }
    }

    /// <summary>
    /// Codes first seen in transaction data get Unknown status.
    /// </summary>
    protected TransactionStatusData AddUniqueTransactionCode(string _strCode)
    {
        return AddUniqueTransactionCode(_strCode, TransactionStatus.Unknown);
    }

    protected TransactionStatusData AddUniqueTransactionCode(string _strCode, TransactionStatus _nStatus)
    {
        TransactionStatusData owner;
        // First insertion wins: later calls for the same code return the stored instance and
        // ignore the passed status.
        if (m_transactions.TryGetValue(_strCode, out owner) == false)
        {
            owner = new TransactionStatusData(_strCode, _nStatus);
            m_transactions.Add(_strCode, owner);
        }
        return owner;
    }

    #endregion

    #region Receive Data / Specific
    /// <summary>
    /// Traitement des data Transactions
    /// </summary>
    /// <param name="stringTransaction"></param>
    protected void ReceiveTransactionData(string stringTransaction, int nbTransactionsSucceeded, int nbTransactionsFailed)
    {
        InitDataTransactionSizes();

        // Onversion en bianire de la valeur
        List<WSManager.DataSize> dataSizes = new List<WSManager.DataSize>();
        // header des dataSizes
        foreach (KeyValuePair<WSConst.DataTransactionInfo, WSManager.DataSize> kvp in dataTransactionSizes)
        {
            dataSizes.Add(kvp.Value);
        }

        // extraction des données
        byte[] api_brut = WSManager.DecodeByte(stringTransaction);

        int nListCount, nListLength, nElementCount;
        List<WSManager.DataSize> TransactionList;
        WSManager.GetHeaderListInfos(api_brut, out TransactionList, out nListCount, out nListLength, out nElementCount);

        // construction du listing
        int nElementRead = 0;
        // The number of rows decoded is capped by both header counts; for example, nListCount 5
        // and nElementCount 3 append three rows of four descriptors.
        for (int i = 0; i < nListCount && nElementRead < nElementCount; i++)
        {
            nElementRead++;
            foreach (KeyValuePair<WSConst.DataTransactionInfo, WSManager.DataSize> kvp in dataTransactionSizes)
            {
                TransactionList.Add(kvp.Value);
            }
        }

        // Conversion en info
        object[] TransactionRawDatas = WSBinaryString.ConvertByte(TransactionList, api_brut);

        // purge des données avant le chargement des nouvelles
        Main.Instance.ResetElemModelsToLocate();

        // Data
        int offsetDats = 3; // 2 pour la taille des données et le count des éléments + 1
        // Reset so this pass visits exactly the rows appended above.
        nElementRead = 0;
        for (int i = 0; i < nListCount && nElementRead < nElementCount; i++)
        {
            nElementRead++;

            // Récupération des élements de la list comme type d'origine
            int nDataNumber = System.Enum.GetValues(typeof(WSConst.DataTransactionInfo)).GetLength(0);
            object[] dataRemap = new object[nDataNumber];

            // With four fields per row, row 2 starts at 3 + 2 * 4 = 11.
            int offsetData = offsetDats + (i * nDataNumber);
            for (int iData = 0; iData < nDataNumber; iData++)
            {
                dataRemap[iData] = TransactionRawDatas[offsetData + iData];
            }

            // Field 0 is the code; rows that share a code append several TransactionData items to
            // one entry.
            TransactionStatusData tsd = AddUniqueTransactionCode((string)dataRemap[0]);
            TransactionData td = new TransactionData();
            tsd.data.Add(td);
            // fill data
            td.nbTransactionSucceeded = nbTransactionsSucceeded;
            td.nbTransactionFailed = nbTransactionsFailed;
            SetTransactionDataFromRawObjects(td, dataRemap);
        }
    }

    /// <summary>
    /// Appelle les requetes de TransactionDetails
    /// </summary>
    /// <param name="dlgtCompletion"></param>
    protected void RequestTransactionDetails(CompletedReceiveTransactionDetailsDelegate dlgtCompletion)
    {
        // Every callback below captures these locals, so all requests share one set of counters
        // and one flag.
        int nRequestDetailsCount = 0;
        int nCompletedDetailsCount = 0;
        bool bAllRequestSent = false;

        foreach (TransactionStatusData tsd in m_transactions.Values)
        {
            nRequestDetailsCount++;
            // Sends one details request per stored entry. Its callback also runs on error, with
            // null details, so failed requests still count as completed.
            WSRequestTransactionDetails wsrd = new WSRequestTransactionDetails(tsd, (WSRequestTransactionDetails.Details details) =>
            {
                nCompletedDetailsCount++;

                // callback sur la fin de la requête
                if (bAllRequestSent && nRequestDetailsCount == nCompletedDetailsCount && dlgtCompletion != null)
                {
                    Log.Print(String.Format("RequestTransactionDetails completed for {0} transaction(s)", nCompletedDetailsCount), 512);
                    dlgtCompletion();
                }
            });
            wsrd.PostRequest();
        }

        // Set only after every request is posted, so the check above cannot fire while the loop is
        // still adding requests.
        bAllRequestSent = true;

        // cas où aucune transaction n'a été récupérée, la callback n'est jamais appelée
        if (nRequestDetailsCount == 0 && dlgtCompletion != null)
        {
            Log.Print("RequestTransactionDetails completed for 0 transaction", 512);
            dlgtCompletion();
        }
    }

    /// <summary>
    /// Rempli la structure TransactionDate à partir des données raw
    /// </summary>
    /// <param name="dt"></param>
    /// <param name="objs"></param>
    protected static void SetTransactionDataFromRawObjects(TransactionData dt, object[] objs)
    {
        // Relies on the InitDataTransactionSizes order: index is a boxed int from a LONG field and
        // type is a boxed char, so a different layout throws InvalidCastException. The value
        // string is already trimmed, so " 150" parses to 150; a non-numeric or empty value throws
        // FormatException.
        dt.index = (int)objs[1];
        dt.type = (WSConst.DataTransactionType)(char)objs[2];
        // value est en string
        dt.value = System.Convert.ToInt32((string)objs[3]);
    }

    #endregion

    #region Errors

    /// <summary>
    /// Liste des erreurs de Transaction
    /// </summary>
    public enum TransactionError
    {
        // Aucune erreur
        None = 0,

        GAS_WithdrawError = 401,
        GAS_MysqlError = 402,
        GAS_CommitError = 403,
        GAS_OrderDetails_NotFound = 404,
        GAS_OrderDetails_Status_NotYetCharged = 405,
        GAS_OrderDetails_Status_Failed = 406,
        GAS_OrderDetails_Status_Unknown = 407,

        RES_GPLAY_PUBLICKEY_MISSING_ERROR = 501,
        RES_GPLAY_PUBLICKEY_INVALID_ERROR = 502,
        /// <summary>
        /// 503 and 504 are the two codes listed in TransactionErrorHackList.
        /// </summary>
        RES_GPLAY_SIGNATURE_UNKNOWN_ERROR = 503,
        RES_GPLAY_SIGNATURE_INVALID_ERROR = 504,
        RES_GPLAY_RECEIPTDATA_INVALID_ERROR = 505,

        RES_IOS_RECEIPTDATA_JSONERROR = 601,
        RES_IOS_RECEIPTDATA_STATUS_NOTFOUND = 602,
        RES_IOS_RECEIPTDATA_RECEIPT_NOTFOUND = 603,
        RES_IOS_RECEIPTDATA_STATUS_ERROR = 604,
    }

    #endregion

    #region Core Content

    /// <summary>
    /// Recupère les transactions validées
    /// </summary>
    protected virtual void CallResultDelegate()
    {
        // The callback receives a new array, so adding to or removing from it does not change
        // m_transactions; the entries themselves are shared objects.
        if (this.m_dlgtTransactions != null)
        {
            this.m_dlgtTransactions(this.GetTransactions());
        }
    }

    protected TransactionStatusData[] GetTransactions()
    {
        Dictionary<string, TransactionStatusData>.ValueCollection values = m_transactions.Values;
        TransactionStatusData[] transactions = new TransactionStatusData[values.Count];
        // Array order is the dictionary's enumeration order.
        values.CopyTo(transactions, 0);
        return transactions;
    }

    #endregion

    #region Inner Class

    /// <summary>
    /// Classe des status des transactions
    /// </summary>
    public class TransactionStatusData
    {
        public string code = string.Empty;
        public TransactionError error;
        public TransactionStatus status;

        public int index = -1;
        public int value = -1;

        public List<TransactionData> data = new List<TransactionData>(DEFAULT_TRANSACTIONDATA_COUNT);

        /// <summary>
        /// Set by WSRequestTransactionDetails when its response parses; stays null if that request
        /// fails.
        /// </summary>
        public WSRequestTransactionDetails.Details details;

        /// <summary>
        /// Leaves status at its default, Unknown (0).
        /// </summary>
        public TransactionStatusData(string strCode)
        {
            this.code = strCode;
        }

        public TransactionStatusData(string strCode, TransactionStatus nStatus)
            : this(strCode)
        {
            status = nStatus;
        }
    }

    /// <summary>
    /// Classe des Etats de transactions
    /// </summary>
    public enum TransactionStatus
    {
        Unknown = 0,
        Ready,
        Delayed,
        Failed,
        ToRemove,
    }

    /// <summary>
    /// Classe des Etats de transactions des serveurs
    /// </summary>
    public enum TransactionServerStatus
    {
        Failed = 0,
        Validated,
    }

    /// <summary>
    /// Classe des données de transactions
    /// </summary>
    public class TransactionData
    {
        public int nbTransactionSucceeded = 0;
        public int nbTransactionFailed = 0;

        public int index = -1;
        /// <summary>
        /// The cast of -1 to the enum marks a row that has not yet been filled from raw data.
        /// </summary>
        public WSConst.DataTransactionType type = (WSConst.DataTransactionType)(-1);
        public int value = -1;

        public TransactionData() { }
    }

    public delegate void CompletedReceiveTransactionDetailsDelegate();
    #endregion
}
