/*
 * Fetches the pack catalog from the GAS coordinator, with player URI and token in the query
 * string, and returns the packs through the success callback. A reply that is empty, does not
 * start with '{' or fails to parse is logged as bad JSON. In that case the callback still receives
 * an empty list. m_onError fires only from ReceiveError.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WSRequestInfoCatalog : WSRequestModel
{
	public delegate void WSRequestInfoCatalogCallBack(List<PackCreditsDescriptions> result);
	private WSRequestInfoCatalogCallBack m_onSuccess;
	private Main.CallBackFriendError m_onError;
	public WSRequestInfoCatalog(WSRequestInfoCatalogCallBack _onSuccess, Main.CallBackFriendError _onError) : base(string.Empty, string.Empty, null, true)
	{
		// Init replaces the empty URL given to the base constructor with the absolute catalog URL.
		Init(WSConst.GAS_BASE_URL + "coordinator/services/store/catalog/_detailed?playerURI=" + AccountConfig.GAS_PLAYERURI + "&token=" + AccountConfig.GAS_TOKEN + "&catalogCode=Catalog.Pack", string.Empty, null, true);
		m_callOffline = true;
		m_onSuccess = _onSuccess;
		m_onError = _onError;
	}

	public override void ReceiveResult(string _result)
	{
		List<PackCreditsDescriptions> listPack = new List<PackCreditsDescriptions>();
		base.ReceiveResult(_result);
		// listPack2 refers to the same list as listPack, so entries the delegate adds are the ones
		// passed to m_onSuccess.
		List<PackCreditsDescriptions> listPack2 = listPack;
		JSONInStream jSONInStream = null;
		if (!string.IsNullOrEmpty(_result) && _result[0] == '{')
		{
			try
			{
				jSONInStream = new JSONInStream(_result);
			}
			catch (Exception)
			{
				jSONInStream = null;
			}
		}
		if (jSONInStream != null)
		{
			Log.Print("Resultat catalog : " + _result, Log.Filter.NET);
			if (jSONInStream.Has("packets"))
			{
				jSONInStream.List("packets", delegate(int index, JSONInStream elementStream)
				{
					int num = 0;
					PackCreditsDescriptions packCreditsDescriptions = new PackCreditsDescriptions();
					// Each packet's fields are read between Start("0") and End.
					elementStream.Start("0");
					elementStream.Content("id", out num);
					elementStream.Content("currency", out packCreditsDescriptions.currency);
					elementStream.Content("price", out packCreditsDescriptions.price);
					elementStream.Content("enabled", out packCreditsDescriptions.actif);
					elementStream.End();
					// The numeric id is stored as text; an id of 12 becomes "12".
					packCreditsDescriptions.packetId = num.ToString();
					listPack2.Add(packCreditsDescriptions);
				});
			}
		}
		else
		{
			Log.Error("Resultat catalog : bad json", Log.Filter.NET);
		}
		// This runs on every successful reply, including bad JSON, in which case the list is
		// empty.
		if (m_onSuccess != null)
		{
			m_onSuccess(listPack);
		}
	}

	public override void ReceiveError(int _errorType, int _errorCode, string _result)
	{
		base.ReceiveError(_errorType, _errorCode, _result);
		if (m_onError != null)
		{
			m_onError(_errorType, _errorCode, _result);
		}
	}
}
