// Part of the stand-in for the Unity engine: the renderer of a MeshFilter's mesh.
namespace UnityEngine {
	public class MeshRenderer : Renderer {
	}
}
