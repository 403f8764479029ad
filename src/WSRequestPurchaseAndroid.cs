/// <summary>
/// Sends a Google Play purchase to "game/transaction/purchase/gplay/" with product id, price,
/// currency, order id, the base64 original JSON as receiptData, and its signature.
/// WSRequestPurchase handles the reply.
/// </summary>
public class WSRequestPurchaseAndroid : WSRequestPurchase
{
	public WSRequestPurchaseAndroid(string _productId, string _price, string _currency, string _oriderid, string _strOriginalJsonBase64, string _strSignature, WSRequestPurchase.TransactionPurchaseDelegate _dlgtPurchase) : base("game/transaction/purchase/gplay/", _dlgtPurchase)
	{
		JSONOutStream jSONOutStream = new JSONOutStream();
		jSONOutStream.Content("mpmProductId", _productId).Content("mpmPrice", _price).Content("mpmCurrency", _currency).Content("orderId", _oriderid).Content("receiptData", _strOriginalJsonBase64).Content("signature", _strSignature).End();
		json = jSONOutStream.Serialize();
	}
}
