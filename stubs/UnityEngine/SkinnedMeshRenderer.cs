// Part of the stand-in for the Unity engine: a skinned mesh renderer (its mesh; no skinning is done).
namespace UnityEngine {
	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh { get; set; }

		internal override Mesh BoundsMesh { get { return sharedMesh; } }
	}
}
