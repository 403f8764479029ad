/*
 * RoachsDisaster only passes its RoachsDisasterModel to the Disaster base constructor.
 */
using UnityEngine;


public class RoachsDisaster : Disaster
{
	public RoachsDisaster(RoachsDisasterModel disasterModel) : base(disasterModel)
	{

	}
}
