/*
 * Describes a "sell" share of an inventory item, using its current-language name and description
 * and its full preview image.
 */
using UnityEngine;
using MelviFen.Unity ;
using static GDConst;



public class OpenGraphSellObject : OpenGraphObject
{
	public OpenGraphSellObject(ElementModel elem, bool  postOnWall=false)
		:base((elem.itemModel.id).ToString()+elem.SuffixPreviewUsury(), postOnWall)
	{
		_OGAction	="sell";
		_OGObject	="object";
		_OGTemplate	="template.php";
		
		_title 			= 	elem.itemModel.names[(int)Const.CURRENT_LANG] ;
		_description 	= 	elem.itemModel.descriptions[(int) Const.CURRENT_LANG];
		_image 			= 	ObjectFactory.instance.getObjectPreviewFullPath(elem, true, false);
	}
	
	
}
