// Part of the stand-in for the Unity engine (UnityEngine.AddComponentMenu): the editor's menu entry for a script; unused here.
namespace UnityEngine {
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public sealed class AddComponentMenu : System.Attribute {
		public AddComponentMenu(string menuName) { componentMenu = menuName; }
		public string componentMenu { get; private set; }
	}
}
