/*
 * Loads purchasable credit packs from "game/transaction/products/", building each one from a
 * "productList" entry through the stream constructor of PackCreditsDescriptions. An empty, non-'{'
 * or unparseable reply yields an empty list, which still goes to the success callback. m_onError
 * is reached only through ReceiveError.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WSRequestPackCredit : WSRequestModel
{
	public delegate void WSRequestPackCreditsCallBack(List<PackCreditsDescriptions> result);
	private WSRequestPackCreditsCallBack m_onSuccess;
	private Main.CallBackFriendError m_onError;
	public WSRequestPackCredit(WSRequestPackCreditsCallBack _onSuccess, Main.CallBackFriendError _onError) : base(string.Empty, string.Empty, null, true)
	{
		// Init replaces the empty URL passed to the base constructor.
		Init("game/transaction/products/", string.Empty, null, true);
		m_callOffline = true;
		m_onSuccess = _onSuccess;
		m_onError = _onError;
	}
	public override void ReceiveResult(string _result)
	{
		base.ReceiveResult(_result);
		List<PackCreditsDescriptions> listPack = new List<PackCreditsDescriptions>();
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
			jSONInStream.List("productList", delegate(int index, JSONInStream elementStream)
			{
				// Each entry is read between Start("0") and End, the same way the catalog request
				// reads its packets.
				elementStream.Start("0");
				PackCreditsDescriptions item = new PackCreditsDescriptions(elementStream);
				elementStream.End();
				listPack.Add(item);
			});
		}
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
