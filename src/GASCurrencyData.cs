/*
 * Fetches a pack catalogue and a credit-pack list, merges them and converts each active pack's
 * price into a currency. GetInfos posts two web requests whose callbacks store their lists, and
 * builds the currency data at once from a fixed JSON string. Whichever callback finds all three
 * pieces present runs FusionneInfo and reports success, while a shared error handler reports
 * failure. FusionneInfo first copies catalogue fields onto matching packs, then rescales prices,
 * and sets m_fusionDone so later calls do nothing.
 */
using System;
using System.Collections.Generic;

public class GASCurrencyData : CurrencyDataBase
{
	private class CurrencyInformation
	{
		public string Symbol;

		public string Code;

		public float Offset;

		public bool isValid;

		public float CurrencyToCreditsExchange;

		public float CreditsToCurrencyExchange;

		public CurrencyInformation(string _result)
		{
			Symbol = string.Empty;
			Code = string.Empty;
			// Offset scales prices before flooring, so the default of 100 keeps two decimals.
			Offset = 100f;
			isValid = false;
			// Parsing is tried only on text starting with '{'. If it throws, isValid stays false,
			// but fields read before the throw keep their values.
			if (!string.IsNullOrEmpty(_result) && _result[0] == '{')
			{
				try
				{
					JSONInStream jSONInStream = new JSONInStream(_result);
					jSONInStream.Content("code", out Code);
					jSONInStream.Content("symbol", out Symbol);
					jSONInStream.Content("currencyToCreditsExchange", ref CurrencyToCreditsExchange);
					jSONInStream.Content("creditsToCurrencyExchange", ref CreditsToCurrencyExchange);
					jSONInStream.Content("offset", ref Offset);
					isValid = true;
				}
				catch (Exception)
				{
				}
			}
		}
	}

	private List<PackCreditsDescriptions> m_listCatalog;

	private CurrencyInformation m_currencyInfo;

	public GASCurrencyData()
	{
		m_listCatalog = null;
		m_currencyInfo = null;
	}

	public void GetInfos(PlayerModel _player, CurrencyDataBase.OnCurrencyData _oncurrencyDataResult)
	{
		// Both requests share this handler, so a failure in either one reaches the caller.
		Main.CallBackFriendError a_CallBackFriendError = delegate(int _errorType, int _errorCode, object _result)
		{
			Log.Error("Failed to get currency info : " + Utils.GetErrorString(_errorType, _errorCode, _result), 512);
			if (_oncurrencyDataResult != null)
			{
				_oncurrencyDataResult(false, Utils.GetErrorString(_errorType, _errorCode, _result));
			}
		};
		WSRequestInfoCatalog.WSRequestInfoCatalogCallBack _onCatalogReceive = delegate(List<PackCreditsDescriptions> _result)
		{
			Log.Print("[1/3] OnCatalogReceive: size=" + ((_result != null) ? _result.Count : 0), 512);
			// A null result becomes an empty list, so a missing catalogue still counts as
			// received.
			m_listCatalog = ((_result != null) ? _result : new List<PackCreditsDescriptions>());
			if (isAllDataReceived() && _oncurrencyDataResult != null)
			{
				FusionneInfo();
				_oncurrencyDataResult(true, string.Empty);
			}
		};
		WSRequestInfoCatalog wSRequestInfoCatalog = new WSRequestInfoCatalog(_onCatalogReceive, a_CallBackFriendError);
		wSRequestInfoCatalog.PostRequest();
		WSRequestPackCredit.WSRequestPackCreditsCallBack _onPackCreditsReceive = delegate(List<PackCreditsDescriptions> _result)
		{
			Log.Print("[2/3] OnPackCreditsReceive: size=" + ((_result != null) ? _result.Count : 0), 512);
			m_listPack = ((_result != null) ? _result : new List<PackCreditsDescriptions>());
			if (isAllDataReceived() && _oncurrencyDataResult != null)
			{
				FusionneInfo();
				_oncurrencyDataResult(true, string.Empty);
			}
		};
		WSRequestPackCredit wSRequestPackCredit = new WSRequestPackCredit(_onPackCreditsReceive, a_CallBackFriendError);
		wSRequestPackCredit.PostRequest();
		Log.Print("[3/3] fake OnCurrencyReceive", 512);
		// The currency data is set before the check below, so completion then hinges only on the
		// two request callbacks.
		m_currencyInfo = new CurrencyInformation("{\"code\":\"EUR\",\"symbol\":\"EUR\",\"currencyToCreditsExchange\":12.92742,\"creditsToCurrencyExchange\":0.07735,\"offset\":100}");
		if (isAllDataReceived() && _oncurrencyDataResult != null)
		{
			_oncurrencyDataResult(true, string.Empty);
		}
	}

	public string GetCurrencySymbol()
	{
		if (m_currencyInfo != null && m_currencyInfo.isValid)
		{
			return m_currencyInfo.Symbol;
		}
		return string.Empty;
	}

	public override bool isAllDataReceived()
	{
		// All three must be non-null. The callbacks never store null, so this turns true once both
		// have run.
		return m_listCatalog != null && m_listPack != null && m_currencyInfo != null;
	}

	private void FusionneInfo()
	{
		if (!m_fusionDone)
		{
			// For each active pack, a catalogue entry with the same packetId overwrites actif,
			// currency and price. A catalogue entry marked inactive drops the pack from the
			// conversion pass.
			foreach (PackCreditsDescriptions packMPM in m_listPack)
			{
				if (packMPM == null || !packMPM.actif)
				{
					continue;
				}
				PackCreditsDescriptions packCreditsDescriptions = m_listCatalog.Find((PackCreditsDescriptions obj) => obj.packetId == packMPM.packetId);
				if (packCreditsDescriptions != null)
				{
					packMPM.actif = packCreditsDescriptions.actif;
					packMPM.currency = packCreditsDescriptions.currency;
					packMPM.price = packCreditsDescriptions.price;
				}
			}
			if (m_currencyInfo != null)
			{
				// Counts only converted packs, and serves only to label the log lines.
				int convertedIndex = 0;
				foreach (PackCreditsDescriptions mPPack in m_listPack)
				{
					if (mPPack == null || !mPPack.actif)
					{
						continue;
					}
					float originalPrice = (float)mPPack.price;
					float convertedPrice = originalPrice;
					convertedPrice /= 10f;
					convertedPrice *= m_currencyInfo.CreditsToCurrencyExchange;
					// For example, with a rate of 0.08 and an offset of 100, a price of 123
					// becomes 12.3, then 0.984, then 98.4 after scaling, 98 after flooring and
					// 0.98 after dividing back.
					mPPack.price = (double)(float)Math.Floor(convertedPrice * m_currencyInfo.Offset) / (double)m_currencyInfo.Offset;
					mPPack.currency = m_currencyInfo.Code;
					Log.Print("Pack[" + convertedIndex + "] " + mPPack.name + " price=" + mPPack.price + " (original price=" + originalPrice + "  currency coef=" + m_currencyInfo.CreditsToCurrencyExchange + " symbol=" + m_currencyInfo.Code + ")", 512);
					convertedIndex++;
				}
			}
			m_fusionDone = true;
		}
	}
}
