/*
 * Stores item models in a container with a fixed capacity and opens a named popup for it.
 * SetElement reads the capacity and popup name from the first two parameters and resets the item
 * lists before the base setup runs. Assigning graphicObject then runs InitContainer: when the
 * container option is "Penderie", it fills both lists with the items of the five wardrobe types.
 * addItem keeps _itemList and the per-type dictionary in step, so getSpecificItemTypeList returns
 * the same models grouped by type id.
 */
using UnityEngine;
using System.Collections.Generic;

// class used to manage an object container able to stock items
public class ContainerObject : StandardObject
{
	protected uint _capacity;
    protected string _popupName;
    protected PopupBase _popup;
    protected List<ItemModel> _itemList;
	/// <summary>
	/// Maps an item type id to the models of that type held here; an entry is created the first
	/// time an item of that type is added.
	/// </summary>
	private Dictionary<uint, List<ItemModel>> _ItemsTypeLists = new Dictionary<uint, List<ItemModel>>();
	
	public static readonly ItemModel.ItemType[] TYPE_WARDROBE = new ItemModel.ItemType[] { ItemModel.ItemType.HAT_TYPE, ItemModel.ItemType.ACCESSORY_HEAD, 
		 ItemModel.ItemType.CLOTH_OBJECT_TOP, ItemModel.ItemType.CLOTH_OBJECT_PANTS, ItemModel.ItemType.CLOTH_OBJECT_SHOES};
	
	public bool isCleaningMod = false;
	
	
	protected bool m_init = false;
	
	public override void SetElement(uint id, ElementModel model, Transform parent, ResParam bundleLoader, params object[] parameters)
	{	
		// Reset so the wardrobe fill in InitContainer runs again for the new element.
		m_init = false;
		
		// parameters[0] must convert to uint and parameters[1] to string.
		uint capacity = System.Convert.ToUInt32(parameters[0]);
        string popupName = System.Convert.ToString(parameters[1]);
		
		_capacity = capacity;
        _popupName = popupName;
		
		_itemList = new List<ItemModel>((int)capacity);
		_ItemsTypeLists.Clear();
		
		base.SetElement(id, model, parent, bundleLoader, parameters);
	}
	
	public override GameObject graphicObject
	{
		get
	   	{
	 		return base.graphicObject;	
	 	}
		
		set
		{
			base.graphicObject = value;
			InitContainer();
		}
	}
	
	private void InitContainer()
	{
		// m_init stops the fill from repeating when graphicObject is assigned again.
		if(!m_init && ItemModel.optionsContainer[_model.itemModel.indexContainer] == "Penderie")
		{
			foreach(ItemModel.ItemType type in TYPE_WARDROBE)
			{
				_ItemsTypeLists.Add((uint)type, new List<ItemModel>());
				_ItemsTypeLists[(uint)type].AddRange( ItemModel.GetItemModelType((uint)type, true) );
				_itemList.AddRange(ItemModel.GetItemModelType((uint)type, true));
			}
			m_init = true;
		}
		
		showDust(false);
	}

    private void InstantiatePopup()
    {
        PopupManager.instance.OpenPopup(_popupName, this);
    }

	public bool addItem(Element elem)
	{
		return addItem(elem.itemModel);
	}
	
	public bool addItem(uint idItem)
	{
		return addItem(ItemModel.GetItemModel(idItem));
	}
	
	public bool addItem(ItemModel model)
    {
		// A null model or a full container returns false; a model already present returns true
		// without being added again.
		if(model == null || _itemList.Count >= _capacity)
		{
			return false;
		}
		
		if(!_itemList.Contains(model))
		{
			_itemList.Add(model);
			if(!_ItemsTypeLists.ContainsKey(model.itemTypeId))
			{
				_ItemsTypeLists.Add(model.itemTypeId, new List<ItemModel>());
			}
			_ItemsTypeLists[model.itemTypeId].Add(model);
		}

		return true;
    }

	public bool showPopup()
    {
        InstantiatePopup();
        return true;
    }

    public uint capacity
    {
        get
        {
            return _capacity;
        }
    }

    public List<ItemModel> itemList
    {
        get
        {
            return _itemList;
        }
    }

	public List<ItemModel> getSpecificItemTypeList(uint itemType)
	{
		if(_ItemsTypeLists.ContainsKey(itemType))
		{
			return _ItemsTypeLists[itemType];
		}
		return null;
	}
	
}
