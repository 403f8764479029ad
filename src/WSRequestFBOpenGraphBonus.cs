/*
 * Claims an open-graph bonus by action id. If the reply is JSON carrying pending-item data, it
 * replaces the player's pending items with that data. Empty, non-'{' or unparseable replies end
 * silently. Neither override calls the base handler, and errors are only logged.
 */
using System;

public class WSRequestFBOpenGraphBonus : WSRequestModel
{
	private PlayerModel m_modelToFill;
	public WSRequestFBOpenGraphBonus(PlayerModel modelToFill, int idAct) : base("game/facebook/ogbonus/" + idAct, string.Empty, null, true)
	{
		this.m_modelToFill = modelToFill;
	}
	public override void ReceiveResult(string response)
	{
		if (response == null || response.Length == 0)
		{
			return;
		}
		Log.Print("WSRequestFBOpenGraphBonus result:" + response, Log.Filter.BONUS);
		if (response[0] != '{')
		{
			return;
		}
		JSONInStream jSONInStream = null;
		try
		{
			jSONInStream = new JSONInStream(response);
		}
		catch (Exception)
		{
			return;
		}
		if (jSONInStream == null)
		{
			return;
		}
		string pendingItemsData;
		jSONInStream.Content("pendingItemsData", out pendingItemsData);
		if (pendingItemsData != null && pendingItemsData != string.Empty)
		{
			// The list is reset first, so afterwards it holds only the server's items.
			this.m_modelToFill.ResetPendingItemList();
			this.m_modelToFill.DecodePendingItem(pendingItemsData, true);
		}
	}
	public override void ReceiveError(int typeError, int errorCode, string result)
	{
		Log.Error("WSRequestFBOpenGraphBonus typeError=" + typeError + " errorCode=" + errorCode, Log.Filter.BONUS);
	}
}
