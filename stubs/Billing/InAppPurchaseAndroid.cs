// Stand-in for the maker's MelviFen.InApp store library (MelviFen.InApp.InAppPurchaseAndroid, its Google Play
// binding). It is compiled into the game (src/Game.csproj takes stubs/Billing), not into stubs/Sdk, because it derives from InAppPurchaseBase (InApp.cs). No store is
// reached: it answers UNPAID.
// - Products: a small fixed catalogue (credits_pack_1..4, EUR); a requested id outside it is not listed.
// - AddPayment ends refused (Purchased == false) through the callback the caller gave, unless a test called
//   InAppPurchase.SetPaidForTest(productId) first (TEST-ONLY); then that one payment is paid.
// - SetPublicKey keeps nothing and checks nothing; no key is made and Signature stays empty.
// Results are delivered at once through the Notification* methods, as the native side would notify them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelviFen.InApp
{
	public class InAppPurchaseAndroid : InAppPurchaseBase
	{
		protected static readonly InAppPurchase.Product[] CATALOGUE = new InAppPurchase.Product[]
		{
			new InAppPurchase.Product("credits_pack_1", "Credits pack 1", "A pack of credits", 0.99, "EUR", "0.99 €"),
			new InAppPurchase.Product("credits_pack_2", "Credits pack 2", "A pack of credits", 4.99, "EUR", "4.99 €"),
			new InAppPurchase.Product("credits_pack_3", "Credits pack 3", "A pack of credits", 9.99, "EUR", "9.99 €"),
			new InAppPurchase.Product("credits_pack_4", "Credits pack 4", "A pack of credits", 19.99, "EUR", "19.99 €"),
		};

		protected int m_nTransactionCount;

		protected List<KeyValuePair<string[], ReceivedProductsDelegate>> m_pendingProducts = new List<KeyValuePair<string[], ReceivedProductsDelegate>>();
		protected List<KeyValuePair<InAppPurchase.Transaction, PaymentTransactionDelegate>> m_pendingPayments = new List<KeyValuePair<InAppPurchase.Transaction, PaymentTransactionDelegate>>();
		protected List<KeyValuePair<InAppPurchase.Transaction, ConsumedTransactionDelegate>> m_pendingConsumed = new List<KeyValuePair<InAppPurchase.Transaction, ConsumedTransactionDelegate>>();

		protected InAppPurchaseAndroid()
		{
		}

		protected static InAppPurchaseAndroid Store
		{
			get
			{
				if (!(m_instance is InAppPurchaseAndroid))
				{
					new InAppPurchaseAndroid();
				}
				return (InAppPurchaseAndroid)m_instance;
			}
		}

		public new static void Init()
		{
			Debug.Log("InAppPurchaseAndroid (stand-in): Init, " + Store.m_transactions.Count + " transaction(s) known");
		}

		public static void SetPublicKey(string strPublicKey)
		{
			Debug.Log("InAppPurchaseAndroid (stand-in): public key given (not checked)");
		}

		public new static void RequestProducts(string[] strProductIdentifiers, ReceivedProductsDelegate dlgtReceivedProducts)
		{
			InAppPurchaseAndroid store = Store;
			string[] strIds = store.FilterValidProductIdentifiers(strProductIdentifiers);
			foreach (InAppPurchase.Product product in CATALOGUE)
			{
				if (Array.IndexOf(strIds, product.Id) >= 0)
				{
					store.m_products[product.Id] = product;
				}
			}
			store.m_pendingProducts.Add(new KeyValuePair<string[], ReceivedProductsDelegate>(strIds, dlgtReceivedProducts));
			NotificationReceivedProducts();
		}

		public new static bool AddPayment(string strProductIdentifier, string strExtraData, PaymentTransactionDelegate dlgPaymentTransaction)
		{
			if (String.IsNullOrEmpty(strProductIdentifier))
			{
				return false;
			}

			InAppPurchaseAndroid store = Store;
			store.m_nTransactionCount++;
			bool bPaid = InAppPurchase.TakePaidForTest(strProductIdentifier);
			DateTime now = DateTime.Now;
			InAppPurchase.Transaction transaction;
			if (bPaid)
			{
				string strOrderId = "GPA.local." + store.m_nTransactionCount;
				string strJson = String.Format("{{\"orderId\":\"{0}\",\"productId\":\"{1}\",\"purchaseTime\":{2},\"purchaseState\":0,\"developerPayload\":\"{3}\",\"purchaseToken\":\"local-purchase-{4}\"}}",
					strOrderId, strProductIdentifier, (long)(now.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds, strExtraData ?? String.Empty, store.m_nTransactionCount);
				transaction = new InAppPurchase.Transaction(strOrderId, true, strProductIdentifier, 1, now, strJson, String.Empty);
			}
			else
			{
				transaction = new InAppPurchase.Transaction("refused." + store.m_nTransactionCount, false, strProductIdentifier, 1, now, String.Empty, String.Empty);
			}
			store.m_transactions[transaction.TransactionId] = transaction;
			Debug.Log("InAppPurchaseAndroid (stand-in): payment of " + strProductIdentifier + (bPaid ? " PAID (test)" : " refused") + ", transaction " + transaction.TransactionId);

			store.m_pendingPayments.Add(new KeyValuePair<InAppPurchase.Transaction, PaymentTransactionDelegate>(transaction, dlgPaymentTransaction));
			NotificationPaymentTransactions();
			return true;
		}

		/// <summary>Reports again every paid transaction not consumed yet.</summary>
		public new static void CheckPaymentTransactions(PaymentTransactionDelegate dlgtReceivedTransaction)
		{
			InAppPurchaseAndroid store = Store;
			foreach (InAppPurchase.Transaction transaction in store.GetTransactions())
			{
				if (transaction.Purchased && !transaction.Consumed)
				{
					store.m_pendingPayments.Add(new KeyValuePair<InAppPurchase.Transaction, PaymentTransactionDelegate>(transaction, dlgtReceivedTransaction));
				}
			}
			NotificationPaymentTransactions();
		}

		/// <summary>Only a paid transaction not consumed yet can be consumed; false otherwise.</summary>
		public new static bool ConsumeTransaction(string strTransactionIdentifier, ConsumedTransactionDelegate dlgConsumedTransaction)
		{
			if (String.IsNullOrEmpty(strTransactionIdentifier))
			{
				return false;
			}

			InAppPurchaseAndroid store = Store;
			InAppPurchase.Transaction transaction = store._FindTransaction(strTransactionIdentifier);
			if (transaction == null || !transaction.Purchased || transaction.Consumed)
			{
				Debug.Log("InAppPurchaseAndroid (stand-in): nothing to consume for " + strTransactionIdentifier);
				return false;
			}

			transaction.Consumed = true;
			Debug.Log("InAppPurchaseAndroid (stand-in): consumed " + strTransactionIdentifier);
			store.m_pendingConsumed.Add(new KeyValuePair<InAppPurchase.Transaction, ConsumedTransactionDelegate>(transaction, dlgConsumedTransaction));
			NotificationConsumedTransactions();
			return true;
		}

		public new static void NotificationReceivedProducts()
		{
			InAppPurchaseAndroid store = Store;
			List<KeyValuePair<string[], ReceivedProductsDelegate>> pending = store.m_pendingProducts;
			store.m_pendingProducts = new List<KeyValuePair<string[], ReceivedProductsDelegate>>();
			foreach (KeyValuePair<string[], ReceivedProductsDelegate> request in pending)
			{
				List<InAppPurchase.Product> products = new List<InAppPurchase.Product>();
				foreach (string strId in request.Key)
				{
					InAppPurchase.Product product = store._FindProduct(strId);
					if (product != null)
					{
						products.Add(product);
					}
				}
				Debug.Log("InAppPurchaseAndroid (stand-in): " + products.Count + " of " + request.Key.Length + " product(s) listed");
				if (request.Value != null)
				{
					request.Value(products.ToArray());
				}
			}
		}

		public new static void NotificationPaymentTransactions()
		{
			InAppPurchaseAndroid store = Store;
			List<KeyValuePair<InAppPurchase.Transaction, PaymentTransactionDelegate>> pending = store.m_pendingPayments;
			store.m_pendingPayments = new List<KeyValuePair<InAppPurchase.Transaction, PaymentTransactionDelegate>>();
			foreach (KeyValuePair<InAppPurchase.Transaction, PaymentTransactionDelegate> payment in pending)
			{
				if (payment.Value != null)
				{
					payment.Value(payment.Key);
				}
			}
		}

		public new static void NotificationConsumedTransactions()
		{
			InAppPurchaseAndroid store = Store;
			List<KeyValuePair<InAppPurchase.Transaction, ConsumedTransactionDelegate>> pending = store.m_pendingConsumed;
			store.m_pendingConsumed = new List<KeyValuePair<InAppPurchase.Transaction, ConsumedTransactionDelegate>>();
			foreach (KeyValuePair<InAppPurchase.Transaction, ConsumedTransactionDelegate> consumed in pending)
			{
				if (consumed.Value != null)
				{
					consumed.Value(consumed.Key);
				}
			}
		}
	}
}
