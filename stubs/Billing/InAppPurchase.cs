// Stand-in for the maker's MelviFen.InApp store library (MelviFen.InApp.InAppPurchase): the product and
// transaction records the store hands back. It is compiled into the game (src/Game.csproj takes stubs/Billing), not into stubs/Sdk, because it derives from
// InAppPurchaseBase (src/MelviFen/InApp/InApp.cs). The store itself is InAppPurchaseAndroid, which answers
// unpaid.
// TEST-ONLY: SetPaidForTest(productId) lets the next payment of that product succeed. Only a test calls it;
// the game never does.
using System;
using System.Collections.Generic;

namespace MelviFen.InApp
{
	public class InAppPurchase
	{
		public class Product : InAppPurchaseBase.ProductBase
		{
			public Product(string strId, string strTitle, string strDescription, double fPrice, string strCurrencyCode, string strFormattedPrice)
				: base(strId, strTitle, strDescription, fPrice, strCurrencyCode, strFormattedPrice)
			{
			}
		}

		public class Transaction : InAppPurchaseBase.TransactionBase
		{
			protected string m_strOriginalJson;
			protected string m_strSignature;

			public Transaction(string strTransactionId, bool bSuccessPurchased, string strProductId, int nQuantity, DateTime date, string strOriginalJson, string strSignature)
				: base(strTransactionId, bSuccessPurchased, strProductId, nQuantity, date)
			{
				m_strOriginalJson = strOriginalJson;
				m_strSignature = strSignature;
			}

			/// <summary>The store's purchase record (Google Play JSON); empty for a payment that did not go through.</summary>
			public string OriginalJson { get { return m_strOriginalJson; } }
			/// <summary>The store's signature of OriginalJson; always empty here, no key is made.</summary>
			public string Signature { get { return m_strSignature; } }
		}

		private static readonly List<string> m_paidForTest = new List<string>();

		/// <summary>
		/// TEST-ONLY. The next payment of this product is reported as paid (once). Without it every payment is
		/// refused.
		/// </summary>
		public static void SetPaidForTest(string strProductId)
		{
			m_paidForTest.Add(strProductId);
		}

		/// <summary>Uses up a SetPaidForTest mark for this product; false when there is none.</summary>
		internal static bool TakePaidForTest(string strProductId)
		{
			return m_paidForTest.Remove(strProductId);
		}
	}
}
