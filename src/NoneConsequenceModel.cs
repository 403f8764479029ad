/*
 * A parameterless NONE consequence whose hooks keep the base defaults, so it has no effect.
 */
using UnityEngine;

public class NoneConsequenceModel : ConsequenceModel
{
	public NoneConsequenceModel()
		: base(ConsequenceModel.CONSEQUENCE_TYPE.NONE, 0)
	{
	
	}

}
