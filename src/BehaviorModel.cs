/*
 * Builds one BehaviorModel per BEHAVIORS value and attaches the gauge and skill rule assets and
 * the parameter assets found under Resources. GetBehaviorModel triggers the load on first use.
 * Later calls reuse the shared static dictionary unless LoadBehaviorsSettings is forced.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;
using UnityEngine;



public class BehaviorModel {
	

	
	public enum RULE_TYPE{
		GAUGE,
		SKILL,
	}
	
	public enum BEHAVIORS {
		DO_NOTHING,
		MAIN,
		PLAYER_COMMAND,
		SLEEP,
		EAT,
		WALK_AROUND,
		REST,
		DO_SOMETHING,
		FUN,
		SPORT,
		BRICOLAGE,
		ART,
		NATURE,
		CLEAN,
		COOK,
		FASHION,
		GRAB,
		PLAY_ANIM,
		FUN_BETISE,
		FUN_SAMUSER,
		MAIN_OTHER,
		SICK,
	}
	
	[SerializeField]
	public BEHAVIORS behaviorID;
	
	public BehaviorParameters parameters;
	/// <summary>
	/// With no parameters asset, this falls back to 5, the same as DefaultSleepDurationFail.
	/// </summary>
	public float sleepDurationFail{
		get{
			if (parameters != null)
				return parameters.sleepDurationFail;
			return 5;
		}
	}
	public float sleepDurationSuccess{
		get{
			if (parameters != null)
				return parameters.sleepDurationSuccess;
			return 0;
		}
	}
	
	public const float DefaultSleepDurationFail = 5f;
	public const float DefaultSleepDurationSuccess = 0f;
	
	public Dictionary<GDConst.GAUGES,BehaviorRule> gaugesRules = new Dictionary<GDConst.GAUGES, BehaviorRule>();
	public Dictionary<GDConst.SKILLS,BehaviorRule> skillsRules = new Dictionary<GDConst.SKILLS, BehaviorRule>();
	
	public static Dictionary<BEHAVIORS, BehaviorModel> behaviorModels = new Dictionary<BehaviorModel.BEHAVIORS, BehaviorModel>();

	private static bool isLoaded = false;
	/// <summary>
	/// Clears and refills the shared dictionary every time it runs, so a forced reload replaces the
	/// models that callers already hold.
	/// </summary>
	public static void LoadBehaviorsSettings(bool _force = false)
	{
		if (isLoaded && !_force)
			return;
		
		isLoaded = false;
		behaviorModels.Clear();
		// An entry is created for every enum value, so models exist even for behaviors without any
		// asset.
		foreach( BEHAVIORS behaviorID in Enum.GetValues(typeof(BEHAVIORS)))
		{
			BehaviorModel newModel = new BehaviorModel();
			newModel.behaviorID = behaviorID;
			behaviorModels.Add(behaviorID, newModel);
		}
		string directory = "GameDesign/BehaviorsSettings/rules";
		System.Object[] objectsGD = Resources.LoadAll(directory);
		
		if (objectsGD != null){
			
			foreach(System.Object curRule in objectsGD)
			{
				BehaviorRule rule = curRule as BehaviorRule;
				
				if (!behaviorModels.ContainsKey(rule.behaviorID))
				{
					Debug.LogError("Invalid Behavior ID");
					continue;
				}
				
				// Missing curves 1 to 4 are replaced with empty curves. ruleCurve itself is left
				// as loaded.
				if (rule.ruleCurve1 == null)
					rule.ruleCurve1 = new AnimationCurve();
				if (rule.ruleCurve2 == null)
					rule.ruleCurve2 = new AnimationCurve();
				if (rule.ruleCurve3 == null)
					rule.ruleCurve3 = new AnimationCurve();
				if (rule.ruleCurve4 == null)
					rule.ruleCurve4 = new AnimationCurve();
				
				// ruleID is cast to GAUGES or SKILLS depending on ruleType. A second gauge rule
				// with the same ID makes Dictionary.Add throw. A duplicate skill rule is logged
				// and skipped instead.
				if (rule.ruleType == BehaviorModel.RULE_TYPE.GAUGE)
				{
					behaviorModels[rule.behaviorID].gaugesRules.Add((GDConst.GAUGES) rule.ruleID, rule);							
				}
				else //RULE_TYPE.SKILL
				{
					int iid = (int)rule.behaviorID;
					if (behaviorModels[rule.behaviorID].skillsRules.ContainsKey((GDConst.SKILLS) rule.ruleID))
						Debug.LogError("Error rules already defined Behavior ID: " + iid + "  SKILLS: " + rule.ruleID);
					else
						behaviorModels[rule.behaviorID].skillsRules.Add((GDConst.SKILLS) rule.ruleID, rule);
				}
			}
		}
		
		
		string directory2 = "GameDesign/BehaviorsSettings/params";
		System.Object[] objectsGD2 = Resources.LoadAll(directory2);
		
		if (objectsGD2 != null){

			foreach(System.Object curRule in objectsGD2)
			{
				BehaviorParameters param = curRule as BehaviorParameters;
				
				if (!behaviorModels.ContainsKey(param.behaviorID))
				{
					Debug.LogError("Invalid Behavior ID");
					continue;
				}	
				
				// If several parameter assets share a behaviorID, the last one loaded wins.
				behaviorModels[param.behaviorID].parameters = param;
			}
		}
		
		isLoaded = true;
	}
	
	
	/// <summary>
	/// Reverses the enum order. For example, SLEEP against EAT returns 1, so sorting with it puts
	/// higher behavior IDs first.
	/// </summary>
	public int CompareTo(BehaviorModel other)
	{
		if (behaviorID < other.behaviorID) 
			return 1;
		else if (behaviorID > other.behaviorID) 
			return -1;
		else 
			return 0;
	}
	
	/// <summary>
	/// Returns null only for an ID that is not one of the enum's members, since loading adds every
	/// member.
	/// </summary>
	public static BehaviorModel GetBehaviorModel(BEHAVIORS behaviorID)
	{
		LoadBehaviorsSettings();
		
		if (behaviorModels.ContainsKey(behaviorID))
			return behaviorModels[behaviorID];
		else
			return null;
	}
}
