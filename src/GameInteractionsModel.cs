/*
 * Holds the global interaction flags inherited from InteractionsModel, plus overrides per item
 * keyed by item id. IsEnabled walks from Element to ElementModel to ItemModel to id; a null at any
 * step gives id 0. It uses the item's bits when an entry exists and the global bits otherwise.
 * Copy duplicates every item entry, while Merge ANDs both the global bits and the bits of matching
 * items and adds copies of missing ones.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameInteractionsModel: InteractionsModel
{
	//--------------------------------------------------------------
	//
	#region PUBLIC VARIABLES
	
	// List of item interaction
	public Dictionary<uint, ItemInteractionModel> listItemInteractions = new Dictionary<uint, ItemInteractionModel>();
	
	#endregion
	//
	//--------------------------------------------------------------
	
	//--------------------------------------------------------------
	//
	#region CONSTRUCTOR
	public GameInteractionsModel()
	{
	}

	public GameInteractionsModel(GameInteractionsModel _configToCopy)
	{
		// Deep copy: every item entry is rebuilt through the copy constructor, so no entry
		// instance is shared with the source.
		Copy( _configToCopy );
	}

	public GameInteractionsModel(XMLNode node)
	{
		Deserialize( node );
	}
	
	#endregion
	//
	//--------------------------------------------------------------
	
	//--------------------------------------------------------------
	//
	#region PRIVATE & PROTECTED METHODS
	
	protected void Copy(GameInteractionsModel _configToCopy)
	{
		base.Copy(_configToCopy);
		
		if(_configToCopy != null )
		{
			// Copy item config
            listItemInteractions.Clear();
			foreach(KeyValuePair<uint,ItemInteractionModel> pair in _configToCopy.listItemInteractions)
			{
				CopyItemConfig( pair.Value );
			}
		}
	}
	
	public void Merge(GameInteractionsModel _configToCopy)
	{
		if(_configToCopy != null )
		{
			// ANDing keeps an interaction enabled only if both sides enable it.
			base.Merge(_configToCopy);
			
			// Copy item config
			foreach(KeyValuePair<uint,ItemInteractionModel> pair in _configToCopy.listItemInteractions)
			{
				Merge( pair.Value );
			}
		}
	}
	
	protected void Merge(ItemInteractionModel _configToCopy)
	{
		if(_configToCopy != null )
		{
			// An id not present here gets its own copy. An existing id has its bits ANDed with the
			// incoming ones, so 1011 & 0110 becomes 0010.
			if(!listItemInteractions.ContainsKey(_configToCopy.itemID))
			{
				CopyItemConfig(_configToCopy);
			}
			else
			{
				listItemInteractions[_configToCopy.itemID].Merge(_configToCopy);
			}
		}
	}
	
	public override void Reset()
	{
		base.Reset();
		listItemInteractions.Clear();
	}
	
	protected void CopyItemConfig(ItemInteractionModel _itemConfig)
	{
		if(_itemConfig!=null)
		{
			AddItemConfig( new ItemInteractionModel(_itemConfig) );
		}
	}
	
	protected void AddItemConfig(ItemInteractionModel _itemConfig)
	{
		// Entries with itemID 0 are dropped, so a lookup for id 0 (a null item) always falls back
		// to the global bits. A repeated id replaces the earlier entry.
		if(_itemConfig!=null && _itemConfig.itemID>0)
		{
			if(!listItemInteractions.ContainsKey(_itemConfig.itemID))
			{
				listItemInteractions.Add(_itemConfig.itemID, _itemConfig);
			}
			else
			{
				listItemInteractions[_itemConfig.itemID] = _itemConfig;
			}
		}
	}
	
	#endregion
	//
	//--------------------------------------------------------------
	
	//--------------------------------------------------------------
	//
	#region PUBLIC METHODS
	
	public static string GetXmlElementName()
	{
		return "selectionConfig";
	}
	
	public override void Deserialize(XMLNode node)
	{
		base.Deserialize(node);
		
		listItemInteractions.Clear();
		if(node != null)
		{
			// Every child node is read as an item config; children without an itemID attribute
			// read as 0 and are dropped.
			foreach(XMLNode config in node.children)
			{
				AddItemConfig( new ItemInteractionModel(config) );
			}
		}
	}
	
	public bool IsEnabled(Element _element, Type _type)
	{
		ElementModel model = null;
		if(_element != null) model = _element.ElemModel;
		return IsEnabled(model, _type);
	}

	public bool IsEnabled(ElementModel _elemModel, Type _type)
	{
		ItemModel model = null;
		if(_elemModel != null) model = _elemModel.itemModel;
		return IsEnabled(model, _type);
	}
	
	public bool IsEnabled(ItemModel _itemModel, Type _type)
	{
		uint uid = 0;
		if( _itemModel != null ) uid = _itemModel.id;
		return IsEnabled( uid, _type );
	}

	public bool IsEnabled(uint _itemID, Type _type)
	{
		bool bEnabled = true;
		ItemInteractionModel item = GetItemInteraction(_itemID);
		// The item's own bits override the global ones completely; they are not combined.
		if(item != null)
			bEnabled = item.IsEnabled(_type);
		else
			bEnabled = base.IsEnabled(_type);

		return bEnabled;
	}
	
	public ItemInteractionModel GetItemInteraction(uint _itemID)
	{
		ItemInteractionModel config = null;
		if(listItemInteractions.ContainsKey(_itemID))
		{
			config = listItemInteractions[_itemID];
		}
		return config;
	}
	#endregion
	//
	//--------------------------------------------------------------
}
