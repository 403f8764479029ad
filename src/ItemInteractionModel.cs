using UnityEngine;

/// <summary>
/// Interaction bits for a single item, identified by itemID. GameInteractionsModel stores these
/// objects, copies them and merges them by id.
/// </summary>
public class ItemInteractionModel: InteractionsModel
{
	//--------------------------------------------------------------
	//
	#region PUBLIC VARIABLES
	public uint					itemID;
	public Texture2D			itemPreview;
	#endregion
	//
	//--------------------------------------------------------------
	
	//--------------------------------------------------------------
	//
	#region CONSTRUCTOR
	public ItemInteractionModel()
	{
	}

	public ItemInteractionModel(ItemInteractionModel configToCopy)
	{
		Copy( configToCopy );
	}

	public ItemInteractionModel(XMLNode node)
	{
		Deserialize( node );
	}
	#endregion
	//
	//--------------------------------------------------------------
	
	//--------------------------------------------------------------
	//
	#region PUBLIC METHODS
	protected void Copy(ItemInteractionModel _configToCopy)
	{
		if(_configToCopy != null)
		{
			// Copies the id and the bits; itemPreview is left unchanged.
			itemID = _configToCopy.itemID;
			base.Copy(_configToCopy);
		}
	}
	
	protected void Merge(ItemInteractionModel _configToCopy)
	{
		// Configs for a different item are ignored, so bits are ANDed only between configs of the
		// same item.
		if(_configToCopy != null && itemID == _configToCopy.itemID)
		{
			base.Merge(_configToCopy);
		}
	}
	
	public override void Deserialize(XMLNode node)
	{
		if(node != null)
		{
			// A missing itemID reads as 0, and GameInteractionsModel.AddItemConfig rejects that
			// id.
			itemID = Utils.GetXMLNodeAttributeUInt( node, "itemID" , 0 ) ;
			base.Deserialize(node);
		}
	}

	public static string GetXmlElementName()
	{
		return "itemConfig";
	}
	#endregion
	//
	//--------------------------------------------------------------
}
