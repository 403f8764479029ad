using System.Collections.Generic;

/// <summary>
/// Catalogue of the credit packs a store platform sells. Subclasses fill m_listPack from the game
/// server and their store, and tell through OnCurrencyData when everything has arrived.
/// </summary>
public abstract class CurrencyDataBase
{
	public delegate void OnCurrencyData(bool success, string error);

	protected List<PackCreditsDescriptions> m_listPack;
	// Set once the store prices have been merged into the packs.
	protected bool m_fusionDone;

	public abstract bool isAllDataReceived();

	public int GetPackCount()
	{
		return (m_listPack != null) ? m_listPack.Count : 0;
	}

	/// <summary>
	/// Null outside the list.
	/// </summary>
	public PackCreditsDescriptions GetPack(int _index)
	{
		if (m_listPack == null || _index < 0 || _index >= m_listPack.Count)
		{
			return null;
		}
		return m_listPack[_index];
	}

	public PackCreditsDescriptions FindFromPlatformProductId(string _productId)
	{
		if (m_listPack == null || string.IsNullOrEmpty(_productId))
		{
			return null;
		}
		return m_listPack.Find(delegate(PackCreditsDescriptions pack) { return pack != null && pack.PlatformProductId == _productId; });
	}

	/// <summary>
	/// Whether an active pack of coins is on promotion.
	/// </summary>
	public bool HasPromoCoin()
	{
		if (m_listPack != null)
		{
			foreach (PackCreditsDescriptions pack in m_listPack)
			{
				if (pack != null && pack.actif && pack.promoPercent > 0 && Utils.GetInt32(pack.nbCoins, 0) > 0)
				{
					return true;
				}
			}
		}
		return false;
	}
}
