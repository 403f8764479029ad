// Part of the stand-in for the Unity engine: one mesh and its placement, for Mesh.CombineMeshes.
namespace UnityEngine {
	public struct CombineInstance {
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}
}
