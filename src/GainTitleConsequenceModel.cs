/*
 * Only stores a title key from its single parameter and writes it back unchanged; applying it
 * changes nothing and returns false.
 */
using UnityEngine;

public class GainTitleConsequenceModel : ConsequenceModel
{
	private string TitleKey;

	public GainTitleConsequenceModel () : base (CONSEQUENCE_TYPE.GAIN_TITLE, 1)
	{
	}
	
	protected override bool SpecificInitParams (string[] _strParamsList)
	{
		TitleKey = _strParamsList[0];
		return true;
	}
	
	public override string GetStringParams ()
	{
		return TitleKey;
	}
	
	protected override bool SpecificApplyConsequence (Character perfectman, float percent = 1.0f)
	{
		return false;
	}
}
