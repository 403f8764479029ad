using System.Globalization;
using UnityEngine;

/// <summary>
/// Waiting box shown while a credit pack bought in the store is checked by the game server. It
/// sends the purchase (Google Play with the store receipt, Facebook payments without one), closes
/// when the server answers and hands the returned transactions to Main.ConsumeTransactions, which
/// credits the ready ones.
/// </summary>
public class PopupWaitTransaction : PopupBase
{
	private const string MC_TEXT_POPUP = "mc_txt_event_talk6";

	private PackCreditsDescriptions m_pack;
	private string m_orderId;
	private MobileTransaction.ReceiptData m_receipt;
	private bool m_requestSent = false;
	private bool m_resultReceived = false;

	public PopupWaitTransaction() : base(GUIManager.GUI_ELEM_TYPE.NONE)
	{
	}

	public void InitPopupWaitTransaction(Transform parent, PackCreditsDescriptions pack, string orderId, MobileTransaction.ReceiptData receipt)
	{
		_typePopup = "popup_wait_transaction";
		transform.parent = parent;
		transform.localPosition = PopupConstants.POPUP_POSITION;
		gameObject.name = _typePopup;
		m_pack = pack;
		m_orderId = orderId;
		m_receipt = receipt;

		LoadPopupAsset("popup_event_embedded/", PopupConstants.POPUP_WAIT_ASSET, LoadMode.EmbeddedThenRemote);
	}

	protected override void InitPopup()
	{
		Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Loop);
		Utils.SetClipText(guiMovieClip, MC_TEXT_POPUP, TextKey.POPUP_WAIT_TRANSACTION, Utils.TextFlag.UseTextID | Utils.TextFlag.VerticalCenter);
	}

	public override void Show()
	{
		base.Show();
		SendPurchase();
	}

	private void SendPurchase()
	{
		if (m_requestSent)
		{
			return;
		}
		m_requestSent = true;
		if (m_pack == null)
		{
			Log.Error("PopupWaitTransaction: no pack for order " + m_orderId, Log.LOGTYPE_CURRENCY);
			ClosePopup();
			return;
		}

		string price = m_pack.price.ToString(CultureInfo.InvariantCulture);
		WSRequestPurchase request;
		if (m_receipt != null)
		{
			request = new WSRequestPurchaseAndroid(m_pack.code, price, m_pack.currency, m_orderId, m_receipt.main, m_receipt.signature, OnPurchaseResult);
		}
		else
		{
			request = new WSRequestPurchaseGAS(m_pack.code, price, m_pack.currency, m_orderId, OnPurchaseResult);
		}
		request.PostRequest();
	}

	private void OnPurchaseResult(string strTransactionCode, WSRequestPurchaseBase.TransactionStatusData[] data)
	{
		// Only the first reported result counts.
		if (m_resultReceived)
		{
			return;
		}
		m_resultReceived = true;
		Log.Print("PopupWaitTransaction: order " + m_orderId + " -> transaction " + strTransactionCode, Log.LOGTYPE_CURRENCY);
		ClosePopup();
		if (data != null && Main.Instance != null)
		{
			Main.Instance.ConsumeTransactions(data);
		}
	}
}
