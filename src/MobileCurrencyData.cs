/*
 * Loads purchasable credit packs in two asynchronous steps and reports the outcome once through
 * the stored callback. GetInfos posts a web request for pack descriptions. Its callback collects
 * each pack's platform product id and asks the store for those products. The store callback then
 * matches products back to packs, marks each pack active or not and copies its prices. Success is
 * reported only when at least one pack ends up active, and a failed web request reports false with
 * the error text.
 */
using System;
using System.Collections.Generic;
using MelviFen.InApp;

public class MobileCurrencyData : CurrencyDataBase
{
	protected MelviFen.InApp.InAppPurchase.Product[] m_inAppProducts;
	protected OnCurrencyData m_dlgtCurrencyDataResult;

	public void GetInfos(PlayerModel _player, OnCurrencyData _oncurrencyDataResult)
	{
		m_dlgtCurrencyDataResult = _oncurrencyDataResult;

		Main.CallBackFriendError friendError = delegate(int _errorType, int _errorCode, object _result)
		{
			Log.Error("Failed to get currency info : " + Utils.GetErrorString(_errorType, _errorCode, _result), 512);
			if (m_dlgtCurrencyDataResult != null)
			{
				m_dlgtCurrencyDataResult.Invoke(false, Utils.GetErrorString(_errorType, _errorCode, _result));
			}
		};

		WSRequestPackCredit request = new WSRequestPackCredit(ReceivedPackCreditsCallBack, friendError);
		request.PostRequest();
	}

	/// <summary>
	/// Returns the first store product's Currency, or an empty string before products arrive or
	/// when none came back.
	/// </summary>
	public string GetCurrencySymbol()
	{
		if (m_inAppProducts == null || m_inAppProducts.Length == 0)
		{
			return String.Empty;
		}

		return m_inAppProducts[0].Currency;
	}

	public override bool isAllDataReceived()
	{
		return m_inAppProducts != null && m_listPack != null;
	}

	protected void ReceivedPackCreditsCallBack(List<PackCreditsDescriptions> _packs)
	{
		// The null fallback runs first, so the count below is read from a non-null list.
		m_listPack = (_packs != null) ? _packs : new List<PackCreditsDescriptions>();
		Log.Print("[1/2] OnPackCreditsReceive: size=" + m_listPack.Count, 512);

		// One SKU per pack, in list order; the array is sized from the list, so the index stays
		// within bounds.
		string[] productSkus = new string[m_listPack.Count];

		int nCount = 0;
		foreach(PackCreditsDescriptions pack in m_listPack)
		{
			productSkus[nCount++] = pack.PlatformProductId;
		}

		InAppPurchaseAndroid.RequestProducts(productSkus, ReceivedInAppProductsCallBack);
	}

	protected void ReceivedInAppProductsCallBack(InAppPurchase.Product[] _products)
	{
		Log.Print("[2/2] OnInAppProductsReceive: size=" + _products.Length, 512);
		m_inAppProducts = _products;

		int nValidProducts = 0;

		foreach(PackCreditsDescriptions pack in m_listPack)
		{
			string strProductId = pack.PlatformProductId;
			InAppPurchase.Product inAppProduct = Array.Find(m_inAppProducts, p => (strProductId == p.Id));

			if(inAppProduct != null)
			{
				Log.Print("Enable product: " + strProductId, 512);
				// Active only with a non-zero status and a usable store price: status 1 with Price
				// 0.99 is active, status 1 with Price 0 and an empty FormattedPrice is not, and
				// status 0 never is.
				pack.actif = (pack.status != 0) && (inAppProduct.Price > 0 || !String.IsNullOrEmpty(inAppProduct.FormattedPrice));
				pack.currency = inAppProduct.Currency;
				pack.price = inAppProduct.Price;
				pack.formattedPrice = inAppProduct.FormattedPrice;

				if(pack.actif)
				{
					++nValidProducts;
				}
			}
			else
			{
				// A pack whose id the store did not return is switched off and its price fields
				// are left unchanged.
				Log.Print("Disable product: " + strProductId, 512);
				pack.actif = false;
			}
		}

		if(m_dlgtCurrencyDataResult != null)
		{
			if(nValidProducts > 0)
			{
				m_dlgtCurrencyDataResult.Invoke(true, String.Empty);
			}
			else
			{
				m_dlgtCurrencyDataResult.Invoke(false, "No available products");
			}
		}
	}
}

public class CurrencyData : MobileCurrencyData
{
}
