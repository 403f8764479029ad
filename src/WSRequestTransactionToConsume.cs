/// <summary>
/// Handles the transaction-list response. It reads the succeeded and failed counts and the
/// transaction rows, creating Unknown-status entries keyed by code. It skips status data, so no
/// entry gets a server status here. After details are fetched for every entry, the inherited
/// callback receives them all.
/// </summary>
public class WSRequestTransactionToConsume : WSRequestPurchaseBase
{
    public WSRequestTransactionToConsume(TransactionsDelegate dlgtTransactions = null)
        : base("facebook/rest/transaction/transactionList/", dlgtTransactions)
    { }

    public override void ReceiveResult(string result)
    {
        JSONInStream json = new JSONInStream(result);

        int nbTransactionsSucceeded = 0;
        json.ContentOptional(JSON_TAG_NBTRANSACTIONS_SUCCEEDED, ref nbTransactionsSucceeded);
        int nbTransactionsFailed = 0;
        json.ContentOptional(JSON_TAG_NBTRANSACTIONS_FAILED, ref nbTransactionsFailed);
        string strTransactionData = string.Empty;
        json.ContentOptional(JSON_TAG_TRANSACTION_DATA, ref strTransactionData);
        ReceiveTransactionData(strTransactionData, nbTransactionsSucceeded, nbTransactionsFailed);

        RequestTransactionDetails(() =>
        {
            CallResultDelegate();
        });
    }

    void tt()
    {
        CallResultDelegate();
    }
}
