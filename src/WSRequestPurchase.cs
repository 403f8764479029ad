/// <summary>
/// Base class for store purchases whose reply reports a transaction. ReceiveResult reads the
/// transaction code. When the consumed flag is nonzero, it passes the optional data and the
/// succeeded and failed counts to ReceiveTransactionData and marks that code's tracked entry Ready
/// if one exists. In every case it then requests transaction details, and in their completion
/// callback CallResultDelegate hands the code and GetTransactions() to the purchase delegate.
/// ReceiveError also reads the code, so m_strTransactionCode becomes empty or the reply's code each
/// time.
/// </summary>
public abstract class WSRequestPurchase : WSRequestPurchaseBase
{
	public delegate void TransactionPurchaseDelegate(string strTransactionCode, TransactionStatusData[] data);
	protected TransactionPurchaseDelegate m_dlgtPurchase;
	protected string m_strTransactionCode;
	public WSRequestPurchase(string _url, TransactionPurchaseDelegate dlgtPurchase) : base(_url, null)
	{
		m_dlgtPurchase = dlgtPurchase;
	}
	public override void ReceiveResult(string result)
	{
		JSONInStream jis = new JSONInStream(result);
		InitTransactionCode(jis);
		int num = 0;
		jis.Content(JSON_TAG_TRANSACTION_CONSUMED, out num);
		bool flag = num != 0;
		if (flag)
		{
			int nbSucceeded = 0;
			jis.ContentOptional(JSON_TAG_NBTRANSACTIONS_SUCCEEDED, ref nbSucceeded);
			int nbFailed = 0;
			jis.ContentOptional(JSON_TAG_NBTRANSACTIONS_FAILED, ref nbFailed);
			string transactionData = string.Empty;
			jis.ContentOptional(JSON_TAG_TRANSACTION_DATA, ref transactionData);
			ReceiveTransactionData(transactionData, nbSucceeded, nbFailed);
			TransactionStatusData value;
			if (!string.IsNullOrEmpty(m_strTransactionCode) && m_transactions.TryGetValue(m_strTransactionCode, out value))
			{
				value.status = TransactionStatus.Ready;
			}
		}
		RequestTransactionDetails(delegate
		{
			CallResultDelegate();
		});
	}
	public override void ReceiveError(int nErrorType, int nErrorCode, string result)
	{
		JSONInStream jis = new JSONInStream(result);
		InitTransactionCode(jis);
		base.ReceiveError(nErrorType, nErrorCode, result);
	}
	protected void InitTransactionCode(JSONInStream jis)
	{
		m_strTransactionCode = string.Empty;
		jis.ContentOptional(JSON_TAG_TRANSACTION_CODE, ref m_strTransactionCode);
	}
	protected override void CallResultDelegate()
	{
		if (m_dlgtPurchase != null)
		{
			m_dlgtPurchase(m_strTransactionCode, GetTransactions());
		}
	}
}
