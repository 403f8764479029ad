/*
 * Asks the GAS coordinator for a player's preferred currency on their social platform. The full
 * query URL is built into complementUrl, with the platform type lower-cased, for example FACEBOOK
 * becoming "facebook". PostRequest sends it through PostOutsideRequest instead of the base path
 * and marks it WAITING. The raw reply string reaches the success callback after base handling.
 */
using System;
using UnityEngine;

public class WSRequestInfoCurrency : WSRequestModel
{
	public delegate void WSRequestInfoCurrencyCallBack(string result);
	private WSRequestInfoCurrencyCallBack m_onSuccess;
	private Main.CallBackFriendError m_onError;
	public WSRequestInfoCurrency(PlayerModel playerToAsk, WSRequestInfoCurrencyCallBack _onSuccess, Main.CallBackFriendError _onError) : base(string.Empty, string.Empty, null, true)
	{
		complementUrl = WSConst.GAS_BASE_URL + "coordinator/services/users/_getSocialPreferredCurrency?playerURI=" + AccountConfig.GAS_PLAYERURI + "&token=" + AccountConfig.GAS_TOKEN + "&socialProviderId=" + playerToAsk.idPlateform + "&socialProvider=" + playerToAsk.plateformType.ToString().ToLower();
		m_onSuccess = _onSuccess;
		m_onError = _onError;
	}
	public override void PostRequest()
	{
		WSManager.Instance.PostOutsideRequest(this);
		stateRequest = WSManager.StateRequest.WAITING;
	}
	public override void ReceiveResult(string _result)
	{
		base.ReceiveResult(_result);
		if (m_onSuccess != null)
		{
			m_onSuccess(_result);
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
