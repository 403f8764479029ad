/*
 * Runs Google Play in-app purchases of currency packs and reconciles them with the game server's
 * transaction records. A purchase or a pending-purchase check reports each store transaction to
 * StorePaymentTransactionResult. Purchased transactions are matched to server transactions by
 * order id: a Ready match is consumed, and no match leads to a new server transaction through the
 * wait popup with a receipt. Consumption records the transaction in m_mpmConsumeTransaction,
 * consumes it at the store, then credits the currency through Main and tracks the sale.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MobileTransaction
{
	protected string m_strAuthenticatedUserIdHash;
	
	protected bool m_bAndroidPublicKeyDone;
	
	// Server products description
	protected CurrencyData m_currencyDataPacks;
	protected bool m_bCurrencyDataPacksValid;

	// Singleton
	protected static MobileTransaction m_instance = new MobileTransaction();

	/// <summary>
	/// Server transactions being consumed, keyed by store transaction id. This lets
	/// StoreConsumedTransactionResult find the server record from the store's callback, and it
	/// keeps one store transaction from being consumed twice.
	/// </summary>
	protected Dictionary<string, WSRequestPurchaseBase.TransactionStatusData> m_mpmConsumeTransaction = new Dictionary<string, WSRequestPurchaseBase.TransactionStatusData>();

	protected MobileTransaction() { }
	
	#region INIT
	
	public static void Init() { m_instance._Init(); }
	
	#endregion

	#region BUYPRODUCT
	
	public static void BuyProduct(PackCreditsDescriptions pack) { m_instance._BuyProduct(pack); }

	#endregion

	#region CHECKPENDINGS
	
	public static void CheckPendingTransactions() { m_instance._CheckPendingTransactions(); }
	
	#endregion

	#region CONSUMPTION

	public static bool ConsumeTransaction(WSRequestPurchaseBase.TransactionStatusData _mpmTransaction) { return m_instance.MpmConsumeTransaction(_mpmTransaction); }

	#endregion

	#region INIT

	protected void _Init()
	{
		SetAndroidPublicKey();
	}

	/// <summary>
	/// The flag makes repeated Init calls set the key only once per process.
	/// </summary>
	protected void SetAndroidPublicKey()
	{
		if (m_bAndroidPublicKeyDone) { return; }
		m_bAndroidPublicKeyDone = true;
		MelviFen.InApp.InAppPurchaseAndroid.SetPublicKey(
            "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY");
	}
	
	#endregion
    
	#region BUYPRODUCT
	
	protected void _BuyProduct(PackCreditsDescriptions pack)
	{
        string strDevPayload = String.Empty;
        // An empty developer payload is sent; if the store refuses to start the payment, the
        // failure popup is shown right away.
        if (!MelviFen.InApp.InAppPurchaseAndroid.AddPayment(pack.PlatformProductId, strDevPayload, StorePaymentTransactionResult)) { PaymentFailed(); }
	}

	#endregion

	#region CHECKPENDINGS
	
	/// <summary>
	/// Pending store transactions go through the same handler as fresh purchases, so an interrupted
	/// purchase is completed the same way.
	/// </summary>
	protected void _CheckPendingTransactions()
	{
		MelviFen.InApp.InAppPurchaseAndroid.CheckPaymentTransactions(StorePaymentTransactionResult);
	}
	
	#endregion
	
	#region HELPERS
	
	/// <summary>
	/// Builds the uppercase hex SHA-256 of the UTF-8 user id, two digits per byte, which gives 64
	/// characters; for example, byte 0x0A adds "0A". The result is cached, and an empty cache means
	/// the hash is recomputed.
	/// </summary>
	protected string CalcAuthenticatedUserIdHash()
	{
		if (String.IsNullOrEmpty(m_strAuthenticatedUserIdHash))
		{
			m_strAuthenticatedUserIdHash = String.Empty;
			using (System.Security.Cryptography.SHA256Managed sha256 = new System.Security.Cryptography.SHA256Managed())
			{
				byte[] hash = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Main.Instance.AuthenticatedUserId));
				foreach (byte x in hash) { m_strAuthenticatedUserIdHash += String.Format("{0:X2}", x); }
			}
		}
		return m_strAuthenticatedUserIdHash;
	}
	
	#endregion
	
	#region PURCHASESUCCESS
	
	protected void StorePaymentTransactionResult(MelviFen.InApp.InAppPurchase.Transaction transaction)
	{
		Log.Print(String.Format("StorePaymentTransactionsResult {0} ({1})", transaction.TransactionId, transaction.Purchased), Log.Levels.PURCHASES);
		// A transaction that was not purchased is consumed at the store without a callback, and
		// the failure popup is shown.
		if (transaction.Purchased) { MpmServerCreateTransaction(transaction); }
		else
		{
			string strTransactionId = transaction.TransactionId;
			MelviFen.InApp.InAppPurchaseAndroid.ConsumeTransaction(strTransactionId, null);
			PaymentFailed();
		}
	}

	protected void MpmServerCreateTransaction(MelviFen.InApp.InAppPurchase.Transaction storeTransaction)
	{
		Log.Print("MpmServerCreateTransaction " + storeTransaction.TransactionId, Log.Levels.PURCHASES);
		
		// The retry request returns the server's transactions, and those whose details carry this
		// store order id are candidates. If any match, only the first Ready one is consumed; if
		// none is Ready, nothing more happens. With no match at all, a new server transaction is
		// created.
		WSRequestPurchaseRetry request = new WSRequestPurchaseRetry(
                (mpmTransactions) =>
                {
			        // Find pending transactions
			        WSRequestPurchaseBase.TransactionStatusData[] mpmOrderedTransactions = Array.FindAll(mpmTransactions, t => ((t.details != null) && (storeTransaction.TransactionId == t.details.PlatformOrderId)));
			        Log.Print("mpmOrderedTransactions.Length: " + mpmOrderedTransactions.Length, Log.Levels.PURCHASES);
			        if (mpmOrderedTransactions.Length > 0)
			        {
				        // The predicate logs each transaction it checks, so the log stops at the
				        // first Ready one.
				        WSRequestPurchaseBase.TransactionStatusData mpmTransaction = Array.Find(mpmOrderedTransactions, t => { Log.Print("mpmTransaction " + t.code + " " + t.status, Log.Levels.PURCHASES); return t.status == WSRequestPurchaseBase.TransactionStatus.Ready; });
				        if (mpmTransaction != null) { MpmConsumeTransaction(mpmTransaction); }
			        }
			        else { MmpServerCreateNewTransaction(storeTransaction); }
		        });
		request.PostRequest();
	}
	
	/// <summary>
	/// Receipt for a new server transaction: main is the store's original JSON as UTF-8 Base64, and
	/// signature is the store's signature unchanged.
	/// </summary>
	public class ReceiptData
	{
		public string main = String.Empty;
		public string signature = String.Empty;
	}
	protected void MmpServerCreateNewTransaction(MelviFen.InApp.InAppPurchase.Transaction storeTransaction)
	{
		Log.Print("MmpServerCreateNewTransaction " + storeTransaction.TransactionId, Log.Levels.PURCHASES);
		// Products are needed to map the store product id to a pack; if the fetch fails or no pack
		// matches, no popup opens.
		GetProducts(
				(_bSuccess, _strError) =>
				{
			        bool bNoError = true;
			        if (_bSuccess) // else Processing should be aborted
			        {
				        PackCreditsDescriptions storePackProduct = m_currencyDataPacks.FindFromPlatformProductId(storeTransaction.ProductId);
				        if (storePackProduct != null)
				        {
					        bNoError = true;
					        ReceiptData receipt = new ReceiptData();
					        receipt.main = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(storeTransaction.OriginalJson));
					        receipt.signature = storeTransaction.Signature;
					        // The wait popup receives the pack, the store order id and the
					        // receipt, in that order.
					        PopupManager.instance.OpenPopup("popup_wait_transaction", new object[] { storePackProduct, storeTransaction.TransactionId, receipt });
				        }
			        }
			        if (!bNoError) { PaymentFailed(); }
		        });
	}
    
	/// <summary>
	/// Returns false and shows the delayed popup in three cases: the server record or its details
	/// are missing, the store has no purchased transaction with that order id, or the store refuses
	/// to consume. Returns true without consuming again if the store transaction is already being
	/// consumed.
	/// </summary>
	protected bool MpmConsumeTransaction(WSRequestPurchaseBase.TransactionStatusData _mpmTransaction)
	{
		Log.Print("MpmConsumeTransaction: " + (_mpmTransaction != null ? _mpmTransaction.code : "(null)"), Log.Levels.PURCHASES);
		if (_mpmTransaction == null || _mpmTransaction.details == null)
		{
			ConsumeFailed(null, _mpmTransaction);
			return false;
		}
		MelviFen.InApp.InAppPurchaseBase.DumpTransactions();
		MelviFen.InApp.InAppPurchase.Transaction storeTransaction = MelviFen.InApp.InAppPurchaseBase.FindTransaction(_mpmTransaction.details.PlatformOrderId);
		if (storeTransaction == null || !storeTransaction.Purchased)
		{
			Log.Print("Purchased StoreTransaction NOT FOUND: " + _mpmTransaction.details.PlatformOrderId, Log.Levels.PURCHASES);
			Log.Print("StoreTransaction: " + (storeTransaction != null ? storeTransaction.TransactionId : "(null)"), Log.Levels.PURCHASES);
			ConsumeFailed(storeTransaction, _mpmTransaction);
			return false;
		}
		if (m_mpmConsumeTransaction.ContainsKey(storeTransaction.TransactionId)) { return true; }
		// Recorded before the store call so the consume callback can find it, and removed again if
		// the store refuses.
		m_mpmConsumeTransaction[storeTransaction.TransactionId] = _mpmTransaction;
		if (!MelviFen.InApp.InAppPurchaseAndroid.ConsumeTransaction(storeTransaction.TransactionId, StoreConsumedTransactionResult))
		{
			Log.Error("InAppPurchase.ConsumeTransaction() FAILED", Log.Levels.PURCHASES);
			m_mpmConsumeTransaction.Remove(storeTransaction.TransactionId);
			ConsumeFailed(storeTransaction, _mpmTransaction);
			return false;
		}
		return true;
	}

	/// <summary>
	/// An unknown store id, or a transaction the store did not mark consumed, shows the delayed
	/// popup. Otherwise the currency is credited at once, while tracking the sale waits for the
	/// product list, which may arrive later.
	/// </summary>
	protected void StoreConsumedTransactionResult(MelviFen.InApp.InAppPurchase.Transaction transaction)
	{
		Log.Print("StoreConsumedTransactionResult STORE: " + transaction.TransactionId, Log.Levels.PURCHASES);
		DumpConsumingTransaction();
		WSRequestPurchaseBase.TransactionStatusData mpmTransaction;
		if (!m_mpmConsumeTransaction.TryGetValue(transaction.TransactionId, out mpmTransaction)) { ConsumeFailed(transaction, mpmTransaction); return; }
		Log.Print("StoreConsumedTransactionResult MPM: " + mpmTransaction.code, Log.Levels.PURCHASES);
		if (!transaction.Consumed) { ConsumeFailed(transaction, mpmTransaction); return; }
		
		GetProducts(
				(bool _bSuccess, string _strError) =>
				{
			        MelviFen.InApp.InAppPurchase.Product product = MelviFen.InApp.InAppPurchaseBase.FindProduct(transaction.ProductId);
			        Log.Print("Track product: " + (product != null ? product.Id : "(null)"), Log.Levels.PURCHASES);
			        if (product != null) { AppsFlyerUtil.trackIAP(product.Id, (float)product.Price, product.Currency); }
		        });
		
		Main.Instance.ConsumeTransactionCurrency(mpmTransaction);
	}
	
	protected void PaymentFailed() { PopupManager.instance.OpenPopup("popup_ok", new object[] { MelviFen.Unity.UTextManager.GetText("txt_purchase_failed"), null, null }); }
	
	/// <summary>
	/// Tells the player the purchase is delayed rather than failed; either argument may be null and
	/// is logged as &lt;unknown&gt;.
	/// </summary>
	protected void ConsumeFailed(MelviFen.InApp.InAppPurchase.Transaction _storeTransaction, WSRequestPurchaseBase.TransactionStatusData _mpmTransaction)
	{
		Log.Error(String.Format("Consumption failed for transaction with store-transaction-id \"{0}\" & mpm-transaction-id \"{1}\"", (_storeTransaction != null) ? _storeTransaction.TransactionId : "<unknown>", (_mpmTransaction != null) ? _mpmTransaction.code : "<unknown>"), Log.Levels.PURCHASES);
		PopupManager.instance.OpenPopup("popup_ok", new object[] { MelviFen.Unity.UTextManager.GetText("txt_purchase_delayed"), null, null });
	}

	/// <summary>
	/// Calls dlgt at once when a valid product list is cached. Otherwise a fresh CurrencyData
	/// replaces the old one and the flag follows the fetch result, so a failed fetch is retried on
	/// the next call.
	/// </summary>
	protected void GetProducts(CurrencyDataBase.OnCurrencyData dlgt)
	{
		if (m_bCurrencyDataPacksValid && m_currencyDataPacks != null)
		{
			dlgt.Invoke(true, String.Empty);
			return;
		}

        // Ask for products
        m_currencyDataPacks = new CurrencyData();
		m_currencyDataPacks.GetInfos(Main.Instance.Player, (_success, _error) =>
        {
		        m_bCurrencyDataPacksValid = _success;
		        dlgt.Invoke(_success, _error);
	        });
	}

	/// <summary>
	/// Logs every pending consumption with its server code, index, value, status and order id, with
	/// the lengths of the code and order id.
	/// </summary>
	protected void DumpConsumingTransaction()
	{
		Log.Print("consumeTransaction.Count: " + m_mpmConsumeTransaction.Count, Log.Levels.PURCHASES);
		foreach (KeyValuePair<string, WSRequestPurchaseBase.TransactionStatusData> kv in m_mpmConsumeTransaction)
		{
			WSRequestPurchaseBase.TransactionStatusData mpmTransaction = kv.Value;
			WSRequestTransactionDetails.Details details = mpmTransaction.details;
			string strId = (details != null) ? details.PlatformOrderId : String.Empty;
			Log.Print(String.Format("consumeTransaction[{0}]", kv.Key), Log.Levels.PURCHASES);
			Log.Print(String.Format("    Code            : {0} ({1})", mpmTransaction.code, mpmTransaction.code.Length), Log.Levels.PURCHASES);
			Log.Print(String.Format("    Index           : {0}", mpmTransaction.index), Log.Levels.PURCHASES);
			Log.Print(String.Format("    Value           : {0}", mpmTransaction.value), Log.Levels.PURCHASES);
			Log.Print(String.Format("    Status          : {0}", mpmTransaction.status), Log.Levels.PURCHASES);
			Log.Print(String.Format("    PlatformOrderId : {0} ({1})", strId, strId.Length), Log.Levels.PURCHASES);
		}
	}
	
	#endregion
}
