// Part of the stand-in for the Unity engine: a font asset (a name, nothing is drawn).
namespace UnityEngine {
	public class Font : Object {
	}
}
