/*
 * Describes an explicit "win" share of a reached level, with the level number serving as the
 * unique id.
 */
using UnityEngine;
using MelviFen.Unity ;
using static GDConst;



public class OpenGraphWinLevel : OpenGraphObject
{
	public OpenGraphWinLevel(int level, bool  postOnWall=false)
		:base(level.ToString(), postOnWall)
	{
		_explicitShare = true;
		_OGTemplate		="template.php";
		_OGAction		="win";
		_OGObject		="level";
		
		// The level number replaces "[value]" in both texts, so level 5 turns "[value]" into "5".
		_title 		= 	UTextManager.GetText("txt_og_levelup_title").Replace("[value]", level.ToString()) ;
		_description = 	 UTextManager.GetText("txt_og_levelup_description").Replace("[value]", level.ToString()); 
		_image = 	ObjectFactory.instance.GetTexturePngFullPath("pnj/android/", "pnj_chest_tuto_01", false );
	}

	
}
