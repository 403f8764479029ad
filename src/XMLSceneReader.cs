using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads an outdoor decor scene (the XML of "android/decor_<name>_<season>", decor editor mode) into the
/// element models to place and the id of the ground texture item. Its shape:
///   <decor mapTextureID="383">
///     <element itemId="1234" x="10" y="12" state="front1"/>
///   </decor>
/// An element whose item is unknown is skipped; a missing state is "front1"; a missing or zero
/// mapTextureID leaves the default ground.
/// </summary>
public class XMLSceneReader
{
	public List<ElementModel> elements = new List<ElementModel>();
	public uint mapTextureID;

	public void LoadConfig(XMLNode root)
	{
		elements.Clear();
		mapTextureID = 0;
		if (root == null)
		{
			return;
		}

		mapTextureID = Utils.GetXMLNodeAttributeUInt(root, "mapTextureID", 0);

		foreach (XMLNode node in root.children)
		{
			if (node.tag != "element")
			{
				continue;
			}

			uint itemId = Utils.GetXMLNodeAttributeUInt(node, "itemId", 0);
			ItemModel itemModel = ItemModel.GetItemModel(itemId);
			if (itemModel == null)
			{
				Debug.LogWarning("XMLSceneReader: unknown item " + itemId);
				continue;
			}

			Vector2 position = new Vector2(Utils.GetXMLNodeAttributeFloat(node, "x", 0f), Utils.GetXMLNodeAttributeFloat(node, "y", 0f));
			string state = Utils.GetXMLNodeAttribute(node, "state", "front1");
			elements.Add(new ElementModel(0u, itemModel, position, state, 0, ElementModel.ElemState.NORMAL));
		}
	}
}
