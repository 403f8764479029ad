/*
 * Asset describing one gauge or skill rule for a behavior. LoadBehaviorsSettings reads these from
 * Resources into the matching model.
 */
using UnityEngine;
using System;


[System.Serializable]
public class BehaviorRule : ScriptableObject {
	
	public BehaviorModel.BEHAVIORS behaviorID;
	public BehaviorModel.RULE_TYPE ruleType;
	/// <summary>
	/// Interpreted as a GDConst.GAUGES or GDConst.SKILLS value depending on ruleType.
	/// </summary>
	public int ruleID;
	public bool isRequired;
	public AnimationCurve ruleCurve;
	public AnimationCurve ruleCurve1;
	public AnimationCurve ruleCurve2;
	public AnimationCurve ruleCurve3;
	public AnimationCurve ruleCurve4;
	public float factor = 1f;
	

}
