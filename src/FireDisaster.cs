/*
 * FireDisaster only passes its FireDisasterModel to the Disaster base constructor.
 */
using UnityEngine;

public class FireDisaster : Disaster
{
	public FireDisaster(FireDisasterModel disasterModel) : base(disasterModel)
	{

	}
}
