/*
 * Keeps the in-app store's product list and transaction list for one active store object and
 * exposes them through static accessors. The protected constructor stores each new instance in a
 * static field. As a result, Products, Transactions, FindProduct, FindTransaction and
 * DumpTransactions all act on the most recently constructed instance, and one must exist before
 * they are called. Products and transactions are held in dictionaries keyed by id strings and are
 * handed out as array snapshots. A notifier component, found or created on a GameObject with a
 * fixed name, is reached by method name and forwards each notification to the matching static
 * method on InAppPurchaseAndroid.
 */
using MelviFen.InApp;
using MelviFen.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelviFen.InApp
{
	public abstract class InAppPurchaseBase
	{
		/// <summary>
		/// Callback types for the static store requests: the first receives the whole product
		/// array, the other two receive a single transaction each.
		/// </summary>
		public delegate void ReceivedProductsDelegate(InAppPurchase.Product[] products);
		public delegate void PaymentTransactionDelegate(InAppPurchase.Transaction transactions);
		public delegate void ConsumedTransactionDelegate(InAppPurchase.Transaction transaction);

		/// <summary>
		/// Read-only product record: every field is set once in the constructor and exposed only
		/// through getters, with Currency holding the value passed as the currency code.
		/// </summary>
		public class ProductBase
		{
			protected string m_strId;
			protected string m_strTitle;
			protected string m_strDescription;
			protected double m_fPrice;
			protected string m_strCurrency;
			protected string m_strFormattedPrice;

			public ProductBase(string strId, string strTitle, string strDescription, double fPrice, string strCurrencyCode, string strFormattedPrice)
			{
				m_strId = strId;
				m_strTitle = strTitle;
				m_strDescription = strDescription;
				m_fPrice = fPrice;
				m_strCurrency = strCurrencyCode;
				m_strFormattedPrice = strFormattedPrice;
			}

			public string Id { get { return m_strId; } }
			public string Title { get { return m_strTitle; } }
			public string Description { get { return m_strDescription; } }
			public double Price { get { return m_fPrice; } }
			public string Currency { get { return m_strCurrency; } }
			public string FormattedPrice { get { return m_strFormattedPrice; } }
		}

		/// <summary>
		/// Transaction record whose fields are all set by the constructor except Consumed, which
		/// starts false and is the only property with a setter, so it can be flipped later.
		/// </summary>
		public class TransactionBase
		{
			protected string m_strTransactionId;
			protected bool m_bPurchased;
			protected bool m_bConsumed;
			protected string m_strProductId;
			protected int m_nQuantity;
			protected DateTime m_date;

			public TransactionBase(string strTransactionId, bool bSuccessPurchased, string strProductId, int nQuantity, DateTime date)
			{
				m_strTransactionId = strTransactionId;
				m_bPurchased = bSuccessPurchased;
				m_strProductId = strProductId;
				m_nQuantity = nQuantity;
				m_date = date;
			}

			public string TransactionId { get { return m_strTransactionId; } }
			public bool Purchased { get { return m_bPurchased; } }

			public bool Consumed
			{
				get { return m_bConsumed; }
				set { m_bConsumed = value; }
			}

			public string ProductId { get { return m_strProductId; } }
			public int Quantity { get { return m_nQuantity; } }
			public DateTime Date { get { return m_date; } }
		}

		/// <summary>
		/// Assigned by the base constructor, so the last-built instance wins; every static accessor
		/// below reads through it.
		/// </summary>
		protected static InAppPurchaseBase m_instance;

		/// <summary>
		/// Keyed by product id and transaction id respectively; the lookup helpers return null for
		/// a missing key instead of throwing.
		/// </summary>
		protected Dictionary<string, InAppPurchase.Product> m_products = new Dictionary<string, InAppPurchase.Product>();
		protected Dictionary<string, InAppPurchase.Transaction> m_transactions = new Dictionary<string, InAppPurchase.Transaction>();

		protected InAppPurchaseBase()
		{
			m_instance = this;
		}

		public static InAppPurchase.Product[] Products { get { return m_instance.GetProducts(); } }
		public static InAppPurchase.Transaction[] Transactions { get { return m_instance.GetTransactions(); } }

		public static void Init()
		{
		}

		public static void RequestProducts(string[] strProductIdentifiers, ReceivedProductsDelegate dlgtReceivedProducts)
		{
		}

		public static bool AddPayment(string strProductIdentifier, string strExtraData, PaymentTransactionDelegate dlgPaymentTransaction)
		{
			return false;
		}

		public static void CheckPaymentTransactions(PaymentTransactionDelegate dlgtReceivedTransaction)
		{
		}

		public static bool ConsumeTransaction(string strTransactionIdentifier, ConsumedTransactionDelegate dlgConsumedTransaction)
		{
			return false;
		}

		public static void NotificationReceivedProducts()
		{
		}

		public static void NotificationPaymentTransactions()
		{
		}

		public static void NotificationConsumedTransactions()
		{
		}

		public static InAppPurchase.Product FindProduct(string _strProductId)
		{
			return m_instance._FindProduct(_strProductId);
		}

		public static InAppPurchase.Transaction FindTransaction(string _strTransactionId)
		{
			return m_instance._FindTransaction(_strTransactionId);
		}

		public static void DumpTransactions()
		{
			m_instance._DumpTransactions();
		}

		/// <summary>
		/// Copies the dictionary values into a fresh array, so callers get a snapshot that later
		/// dictionary changes do not alter; the order follows dictionary enumeration.
		/// </summary>
		protected InAppPurchase.Product[] GetProducts()
		{
			Dictionary<string, InAppPurchase.Product>.ValueCollection values = m_products.Values;
			InAppPurchase.Product[] products = new InAppPurchase.Product[values.Count];
			values.CopyTo(products, 0);
			return products;
		}

		protected InAppPurchase.Transaction[] GetTransactions()
		{
			Dictionary<string, InAppPurchase.Transaction>.ValueCollection values = m_transactions.Values;
			InAppPurchase.Transaction[] transactions = new InAppPurchase.Transaction[values.Count];
			values.CopyTo(transactions, 0);
			return transactions;
		}

		/// <summary>
		/// TryGetValue leaves the out value at null when the id is absent, so an unknown id returns
		/// null.
		/// </summary>
		protected InAppPurchase.Product _FindProduct(string _strProductId)
		{
			InAppPurchase.Product product;
			m_products.TryGetValue(_strProductId, out product);
			return product;
		}

		protected InAppPurchase.Transaction _FindTransaction(string _strTransactionId)
		{
			InAppPurchase.Transaction transaction;
			m_transactions.TryGetValue(_strTransactionId, out transaction);
			return transaction;
		}

		/// <summary>
		/// Null input gives an empty array; null and empty entries are dropped and the order is
		/// kept, so {"a", "", null, "b"} becomes {"a", "b"}.
		/// </summary>
		protected string[] FilterValidProductIdentifiers(string[] strProductIdentifiers)
		{
			if (strProductIdentifiers == null)
			{
				return new string[0];
			}

			List<string> liValid = new List<string>(strProductIdentifiers.Length);
			foreach (string strId in strProductIdentifiers)
			{
				if (!String.IsNullOrEmpty(strId))
				{
					liValid.Add(strId);
				}
			}

			return liValid.ToArray();
		}

		/// <summary>
		/// Returns true at the first id that is not a key of m_products; an empty array returns
		/// false because the loop never runs.
		/// </summary>
		protected bool ContainsUnknownProduct(string[] strProductIdentifiers)
		{
			foreach (string strId in strProductIdentifiers)
			{
				if (!m_products.ContainsKey(strId))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Logs a header line per dictionary entry followed by each field, with the lengths of the
		/// transaction id and product id in parentheses.
		/// </summary>
		protected void _DumpTransactions()
		{
			foreach (KeyValuePair<string, InAppPurchase.Transaction> entry in m_transactions)
			{
				InAppPurchase.Transaction transaction = entry.Value;
				Log.Print(String.Format("transaction[{0}]", entry.Key), -1);
				Log.Print(String.Format("    TransactionId : {0} ({1})", transaction.TransactionId, transaction.TransactionId.Length), 512);
				Log.Print(String.Format("    Purchased     : {0}", transaction.Purchased), 512);
				Log.Print(String.Format("    Consumed      : {0}", transaction.Consumed), 512);
				Log.Print(String.Format("    ProductId     : {0} ({1})", transaction.ProductId, transaction.ProductId.Length), 512);
				Log.Print(String.Format("    Quantity      : {0}", transaction.Quantity), 512);
				Log.Print(String.Format("    Date          : {0}", transaction.Date), 512);
			}
		}
	}

	/// <summary>
	/// Adds nothing; constructing one still runs the base constructor and so registers it as the
	/// static instance.
	/// </summary>
	public class InAppPurchaseDummy : InAppPurchaseBase
	{
	}

	/// <summary>
	/// Lives on a GameObject with a fixed name; its private handlers are reached by name, and each
	/// ignores its string argument and forwards to the matching static notification on
	/// InAppPurchaseAndroid.
	/// </summary>
	internal class InAppPurchaseNotifier : MonoBehaviour
	{
		protected const string GAMEOBJECT_NAME = "MelviFen.InAppPurchaseNotifier";

		protected static GameObject m_go;
		protected static InAppPurchaseNotifier m_iapNotifier;

		/// <summary>
		/// Returns the cached notifier and rebuilds the cache when either static reference is null,
		/// as Unity reports for destroyed objects. It reuses an existing GameObject with the fixed
		/// name before creating one, and an attached component before adding one, so repeated calls
		/// reuse what exists.
		/// </summary>
		public static InAppPurchaseNotifier CreateOnce()
		{
			if (m_go == null || m_iapNotifier == null)
			{
				m_go = GameObject.Find(GAMEOBJECT_NAME);
				if (m_go == null)
				{
					m_go = new GameObject(GAMEOBJECT_NAME);
				}

				m_iapNotifier = m_go.GetComponent<InAppPurchaseNotifier>();
				if (m_iapNotifier == null)
				{
					m_iapNotifier = m_go.AddComponent<InAppPurchaseNotifier>();
				}
			}
			return m_iapNotifier;
		}

		private void NotificationReceivedProducts(string param)
		{
			Debug.Log("Notification received from native code: ReceivedProducts");
			InAppPurchaseAndroid.NotificationReceivedProducts();
		}

		private void NotificationPaymentTransactions(string param)
		{
			Debug.Log("Notification received from native code: PaymentTransactions");
			InAppPurchaseAndroid.NotificationPaymentTransactions();
		}

		private void NotificationConsumedTransactions(string param)
		{
			Debug.Log("Notification received from native code: ConsumedTransactions");
			InAppPurchaseAndroid.NotificationConsumedTransactions();
		}
	}
}
