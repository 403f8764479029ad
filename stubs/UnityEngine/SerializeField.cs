// Part of the stand-in for the Unity engine (UnityEngine.SerializeField): marks a private field as saved with the object.
namespace UnityEngine {
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class SerializeField : System.Attribute { }
}
