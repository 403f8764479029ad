/// <summary>
/// Handles the purchase-retry response. It reads status data first, so entries get Failed, Ready or
/// ToRemove, then reads the succeeded and failed counts and the transaction rows, which attach to
/// those same entries. It then requests details for every stored entry and reports all entries
/// through the inherited callback once those requests finish.
/// </summary>
public class WSRequestPurchaseRetry : WSRequestPurchaseBase
{
    public WSRequestPurchaseRetry(TransactionsDelegate dlgtTransactions = null)
        : base("game/transaction/purchaseretry/", dlgtTransactions)
    { }

    public override void ReceiveResult(string result)
    {
        JSONInStream json = new JSONInStream(result);

        string strTransactionStatus = string.Empty;
        json.ContentOptional(JSON_TAG_TRANSACTION_STATUS, ref strTransactionStatus);
        ReceiveTransactionStatusData(strTransactionStatus);

        int nbTransactionsSucceeded = 0;
        json.ContentOptional(JSON_TAG_NBTRANSACTIONS_SUCCEEDED, ref nbTransactionsSucceeded);
        int nbTransactionsFailed = 0;
        json.ContentOptional(JSON_TAG_NBTRANSACTIONS_FAILED, ref nbTransactionsFailed);
        strTransactionStatus = string.Empty;
        json.ContentOptional(JSON_TAG_TRANSACTION_DATA, ref strTransactionStatus);
        ReceiveTransactionData(strTransactionStatus, nbTransactionsSucceeded, nbTransactionsFailed);

        RequestTransactionDetails(() =>
        {
            CallResultDelegate();
        });
    }

    void ts()
    {
        CallResultDelegate();
    }
}
