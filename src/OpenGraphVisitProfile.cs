/*
 * Describes an explicit "visit" share of a friend's profile, with fixed localized texts and a
 * fixed chest image.
 */
using UnityEngine;
using MelviFen.Unity ;
using static GDConst;



public class OpenGraphVisitProfile : OpenGraphObject
{
	public OpenGraphVisitProfile(string fbId, string fbName, bool  postOnWall=false)
		:base(fbId.ToString(), postOnWall )
	{
		_explicitShare = true;

		_OGAction	="visit";
		_OGObject	="profile";
		_OGTemplate	="template.php";
		
		_title 			= 	UTextManager.GetText("txt_og_CleanFriendHouse_title") ;
		_description 	= 	 UTextManager.GetText("txt_og_CleanFriendHouse_description");
		_image 			= 	ObjectFactory.instance.GetTexturePngFullPath("pnj/android/", "pnj_chest_clean_01", false );
		// Among the shares shown, only this one sets profile_id. It reuses the id already passed
		// as the unique id.
		_profile_id		=	fbId;
	}
	
	
}
