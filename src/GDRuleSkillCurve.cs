/*
 * Keeps one animation curve as a Unity asset.
 */
using UnityEngine;

[System.Serializable]
public class GDRuleSkillCurve : ScriptableObject
{
	public AnimationCurve skillCurve;
}
