/*
 * Flood disaster built from a FloodDisasterModel; all behaviour comes from Disaster.
 */
using UnityEngine;

public class FloodDisaster : Disaster
{
	//--- Constructor ---
	public FloodDisaster(FloodDisasterModel disasterModel) : base(disasterModel)
	{
	}

}
