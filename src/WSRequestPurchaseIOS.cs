/// <summary>
/// Sends an iOS purchase to "game/transaction/purchase/ios/" with product id, price, currency,
/// order id and receipt data. WSRequestPurchase handles the reply and transaction tracking.
/// </summary>
public class WSRequestPurchaseIOS : WSRequestPurchase
{
	public WSRequestPurchaseIOS(string _productId, string _price, string _currency, string _oriderid, string _receiptData, WSRequestPurchase.TransactionPurchaseDelegate _dlgtPurchase) : base("game/transaction/purchase/ios/", _dlgtPurchase)
	{
		JSONOutStream jSONOutStream = new JSONOutStream();
		jSONOutStream.Content("mpmProductId", _productId).Content("mpmPrice", _price).Content("mpmCurrency", _currency).Content("orderId", _oriderid).Content("receiptData", _receiptData).End();
		json = jSONOutStream.Serialize();
	}
}
