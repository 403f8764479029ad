/// <summary>
/// Sends a purchase to "game/transaction/purchase/gas/" with product id, price and currency, the
/// GAS player URI and token from AccountConfig, and the order id under "facebookOrderId".
/// </summary>
public class WSRequestPurchaseGAS : WSRequestPurchase
{
	public WSRequestPurchaseGAS(string _productId, string _price, string _currency, string _oriderid, WSRequestPurchase.TransactionPurchaseDelegate _dlgtPurchase) : base("game/transaction/purchase/gas/", _dlgtPurchase)
	{
		JSONOutStream jSONOutStream = new JSONOutStream();
		jSONOutStream.Content("mpmProductId", _productId).Content("mpmPrice", _price).Content("mpmCurrency", _currency).Content("gasPlayerURI", AccountConfig.GAS_PLAYERURI).Content("gasToken", AccountConfig.GAS_TOKEN).Content("facebookOrderId", _oriderid).End();
		json = jSONOutStream.Serialize();
	}
}
