/*
 * Loads item models from a zipped XML resource into a list and answers lookups by id or by type.
 * The comparer classes order ItemModel lists, or uint ids, by id, type, price, level, kit data or
 * premium state. LoadItems is a coroutine and must finish before the lookups can find anything.
 * The list is never cleared, so a second load appends.
 */
using System.Collections;
using System.Collections.Generic;

public class ItemModel_SortByIdDescendingOrder : IComparer<uint>
{

	#region IComparer[int] implementation
	/// <summary>
	/// Returns 1 when one is smaller, so larger ids sort first: 7, 3, 5 becomes 7, 5, 3.
	/// </summary>
	public int Compare (uint one, uint other)
	{
		if (one < other)
			return 1;
		if (one>other)
			return -1;
		return 0;	
	}

	#endregion

}
public class ItemModel_SortByTypeAscendingOrder : IComparer<ItemModel>
{
	#region IComparer[ItemModel] implementation
	/// <summary>
	/// A smaller itemTypeId yields 1, so larger type ids sort first.
	/// </summary>
	public int Compare (ItemModel one, ItemModel other)
	{
		if (one.itemTypeId < other.itemTypeId)
			return 1;
		if (one.itemTypeId > other.itemTypeId)
			return -1;
		return 0;	
	}
	#endregion

}
public class ItemModel_SortByIdAscendingOrder : IComparer<ItemModel>
{
	
	#region IComparer[ItemModel] implementation
	/// <summary>
	/// A smaller id yields 1, so larger ids sort first.
	/// </summary>
	public int Compare (ItemModel one, ItemModel other)
	{
		if (one.id < other.id)
			return 1;
		if (one.id > other.id)
			return -1;
		return 0;	
	}
	#endregion
	
}

public class ItemModel_SortInstByIdDescendingOrder : IComparer<ItemModel>
{
	
	#region IComparer[ItemModel] implementation
	/// <summary>
	/// A larger id yields 1, so smaller ids sort first: 7, 3, 5 becomes 3, 5, 7.
	/// </summary>
	public int Compare (ItemModel one, ItemModel other)
	{
		if (one.id > other.id)
			return 1;
		if (one.id < other.id)
			return -1;
		return 0;	
	}
	#endregion
	
}

public class ItemModel_SortByPriceAscendingOrder:IComparer<ItemModel>
{
	public int Compare (ItemModel one, ItemModel other)
	{
		// Cheaper coin price first; love price only breaks coin ties, so (10 coins, 5 love) comes
		// before (10 coins, 8 love).
		if (one.GetCoinPrice() > other.GetCoinPrice())
		    return 1;
		if(one.GetCoinPrice() < other.GetCoinPrice())
			return -1;
		if (one.GetLovePrice() > other.GetLovePrice())
			return 1;
		if (one.GetLovePrice()<other.GetLovePrice())
			return -1;
		return 0;
	}
}
public class ItemModel_SortByLevelAscendingOrder:IComparer<ItemModel>
{
	public int Compare (ItemModel one, ItemModel other)
	{
		// Lower level first, then lower skillStage within one level.
		if (one.level > other.level)
			return 1;
		if (one.level < other.level)
			return -1;
		
		if (one.skillStage > other.skillStage)
			return 1;
		if (one.skillStage < other.skillStage)
			return -1;
		return 0;
	}
}
public class ItemModel_SortByLevelPriceAndIdAscendingOrder:IComparer<ItemModel>
{
    public int Compare(ItemModel one, ItemModel other)
    {
        if (one.level > other.level)
            return 1;
        if (one.level < other.level)
            return -1;

        if (one.skillStage > other.skillStage)
            return 1;
        if (one.skillStage < other.skillStage)
            return -1;

        // Ties on level and skillStage fall through to coin price, love price and then id, so two
        // models with different ids never compare equal.
        if (one.GetCoinPrice() > other.GetCoinPrice())
            return 1;
        if (one.GetCoinPrice() < other.GetCoinPrice())
            return -1;
        if (one.GetLovePrice() > other.GetLovePrice())
            return 1;
        if (one.GetLovePrice() < other.GetLovePrice())
            return -1;

        if (one.id < other.id)
            return -1;

        if (one.id > other.id)
            return 1;

        return 0;
    }

}
public class ItemModel_SortKitAscendingOrder:IComparer<ItemModel>
{
	public int Compare (ItemModel one, ItemModel other)
	{
		// Only pairs of KIT items are ordered: higher kitProductID first, then higher
		// kitUsedItemID, then lower bonusSuccess; any pair that includes a non-kit item compares
		// equal.
		if (one.itemTypeId == (uint)ItemModel.ItemType.KIT && other.itemTypeId == (uint)ItemModel.ItemType.KIT)
		{ 
			if (one.kitProductID > other.kitProductID)
				return -1;
			if (one.kitProductID < other.kitProductID)
				return 1;
			if (one.kitUsedItemID > other.kitUsedItemID)
				return -1;
			if (one.kitUsedItemID < other.kitUsedItemID)
				return 1;
			if (one.bonusSuccess < other.bonusSuccess)
				return -1;
			if(one.bonusSuccess > other.bonusSuccess)
				return 1;
			return 0;
		}
		return 0;
	}
}
public class ItemModel_SortByPremiumAndPriceDescendingOrder:IComparer<ItemModel>
{
	public int Compare (ItemModel one, ItemModel other)
	{
		// Premium items first, then higher love price, then higher coin price.
		if (one.isPremium && !other.isPremium)
				return -1;
		if (!one.isPremium && other.isPremium)
				return 1;
		if (one.GetLovePrice() > other.GetLovePrice())
			return -1;
		if (one.GetLovePrice() < other.GetLovePrice())
			return 1;
		if (one.GetCoinPrice() > other.GetCoinPrice())
			return -1;
		if (one.GetCoinPrice() < other.GetCoinPrice())
			return 1;
		return 0;
	}
}

public class ItemsReader
{
	private XMLNode _xmlDoc;
	private List<ItemModel> _listItemsModel;

    public ItemsReader()
	{
		_listItemsModel = new List<ItemModel>();
		_xmlDoc = null;
    }

	public IEnumerator LoadItems( string name)
	{
		WwwRes	loader = ObjectFactory.instance.GetXmlLoader(name, false);
		yield return loader.Wait();

		// A null or empty text ends the coroutine and leaves the list unchanged.
		if (loader.text != null && loader.text != string.Empty)
		{
			XMLParser xmlParser = new XMLParser();
			// The file is shipped zipped, as every file of GetXmlLoader.
			_xmlDoc = xmlParser.Parse(ZipUtils.UnzipFileFromByteArray(loader.bytes));
			//WARNING : the item XML is not used at all anymore
			UnityEngine.Debug.LogError(" !! Should not happen !!!");
		}
		else
		{
			yield break;
		}
		// Each child of the root node becomes one ItemModel, appended in document order.
		foreach (XMLNode nodeItem in _xmlDoc.children)
		{
			ItemModel itemModel = new ItemModel(nodeItem);
			_listItemsModel.Add(itemModel);
		}
	}

	public ItemModel getItemModel(uint itemID)
	{
		// A linear search that returns the first model with this id, or the default value when
		// none matches.
		ItemModel model = _listItemsModel.Find(delegate(ItemModel obj){ return obj.id == itemID; });			
		return model;
	}

	public List<ItemModel> getItemModelType( uint typeItem )
	{
		return _listItemsModel.FindAll(delegate(ItemModel obj){ return obj.itemTypeId == typeItem; });
	}

	public List<ItemModel> listItemModel
	{
		// Returns the live list itself, so changes made through it affect every later lookup.
		get { return _listItemsModel; }
	}
}
