/*
 * Describes an explicit "win" share of a skill segment. The skill chooses both the text keys,
 * through a suffix, and the chest image. The zero-based segment goes into the unique id and is
 * shown one-based in the texts.
 */
using UnityEngine;
using MelviFen.Unity ;
using static GDConst;



public class OpenGraphWinSkill : OpenGraphObject
{
	public OpenGraphWinSkill(GDConst.SKILLS skillIndex, int segment0, bool  postOnWall=false)
		:base(skillIndex.ToString()+"_"+segment0.ToString(), postOnWall )
	{
		
		_explicitShare = true;
		
		_OGAction	="win";
		_OGObject	="skill";
		_OGTemplate	="template.php";
		
		// Adding 1 makes the displayed segment one-based, so segment 2 shows as "3".
		_title 			= 	UTextManager.GetText("txt_og_title"+getTxtSuffix(skillIndex)).Replace("[value]", (segment0+1).ToString()) ;
		_description 	= 	 UTextManager.GetText("txt_og_descript"+getTxtSuffix(skillIndex)).Replace("[value]", (segment0+1).ToString());
		_image 			= 	ObjectFactory.instance.GetTexturePngFullPath("pnj/android/", getPnj(skillIndex), false );
	}
	/// <summary>
	/// Maps a skill to its text-key suffix. INGENOUS maps to "_ingenious" and BRICOLAGE to
	/// "_repair". Any other value gives an empty suffix, which leaves the bare keys "txt_og_title"
	/// and "txt_og_descript".
	/// </summary>
	private string getTxtSuffix(GDConst.SKILLS skillIndex)
	{
		switch (skillIndex)
		{
			case GDConst.SKILLS.ART : 			return "_art" ;
			case GDConst.SKILLS.SPORT : 		return "_sport" ;
			case GDConst.SKILLS.NATURE : 		return "_nature" ;
			case GDConst.SKILLS.INGENOUS : 		return "_ingenious" ;
			case GDConst.SKILLS.COOK : 			return "_cook" ;
			case GDConst.SKILLS.FASHION : 		return "_fashion" ;
			case GDConst.SKILLS.CLEANNESS : 	return "_clean" ;
			case GDConst.SKILLS.BRICOLAGE : 	return "_repair" ;
		}
		return string.Empty ;
	}
	/// <summary>
	/// Picks the chest image for each skill. An unlisted skill falls back to "pnj_chest_tuto_01",
	/// the same image the level share uses.
	/// </summary>
	private string getPnj(GDConst.SKILLS skillIndex)
	{
		switch (skillIndex)
		{
			case GDConst.SKILLS.ART : 			return "pnj_chest_art_01" ;
			case GDConst.SKILLS.SPORT : 		return "pnj_chest_sport_01" ;
			case GDConst.SKILLS.NATURE : 		return "pnj_chest_nature_01" ;
			case GDConst.SKILLS.INGENOUS : 		return "pnj_chest_ingenious_01" ;
			case GDConst.SKILLS.COOK : 			return "pnj_chest_cook_01" ;
			case GDConst.SKILLS.FASHION : 		return "pnj_chest_fashion_01" ;
			case GDConst.SKILLS.CLEANNESS : 	return "pnj_chest_clean_01" ;
			case GDConst.SKILLS.BRICOLAGE : 	return "pnj_chest_repair_01" ;
		}
		return "pnj_chest_tuto_01" ;
	}
}
