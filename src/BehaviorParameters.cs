/*
 * Asset holding per-behavior settings. LoadBehaviorsSettings attaches it to the model matching its
 * behaviorID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BehaviorParameters : ScriptableObject
{
	[SerializeField]
	public BehaviorModel.BEHAVIORS behaviorID;
	public float sleepDurationSuccess;
	
	
	public List<BehaviorModel.BEHAVIORS> behaviorList = new List<BehaviorModel.BEHAVIORS>();	
	/// <summary>
	/// Defaults to the same 5 that BehaviorModel uses when no asset exists.
	/// </summary>
	public float sleepDurationFail = BehaviorModel.DefaultSleepDurationFail;
}
