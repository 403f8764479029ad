/*
 * At start, creates a GameObject that carries a generated square mesh and a material loaded from
 * Resources; createPlane builds the mesh.
 */
using UnityEngine;

public class CreateMesh : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		GameObject obj = new GameObject("yo");
		
		MeshFilter mf = obj.AddComponent<MeshFilter>() as MeshFilter;
		mf.mesh = createPlane(100);
		MeshRenderer mr = obj.AddComponent<MeshRenderer>() as MeshRenderer;
		mr.renderer.material = Resources.Load("Shaders/UV2Test") as Material;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public Mesh createPlane(float size)
	{
		Mesh mesh = new Mesh();
		
		Vector3[] vertices = new Vector3[4];
		// Corners span -size to size in the XY plane, so size 100 gives a 200-unit square at z =
		// 0.
		vertices[0] = new Vector3(-size,-size,0);
		vertices[1] = new Vector3(-size, size,0);
		vertices[2] = new Vector3( size, size,0);
		vertices[3] = new Vector3( size,-size,0);
		mesh.vertices = vertices;
		
		// Both triangles wind clockwise when seen from -Z, which matches the -forward normals, so
		// the face points toward -Z.
		int[] tri = new int[6];
		//normal front
		tri[0] = 0;
		tri[1] = 1;
		tri[2] = 2;
		
		tri[3] = 2;
		tri[4] = 3;
		tri[5] = 0;
		
		mesh.triangles = tri;
		
		Vector3[] normals = new Vector3[4];
		normals[0] = -Vector3.forward;
		normals[1] = -Vector3.forward;
		normals[2] = -Vector3.forward;
		normals[3] = -Vector3.forward;
		mesh.normals = normals;
		
		Vector2[] uv1 = new Vector2[4];
		uv1[0] = new Vector2(0,0);
		uv1[1] = new Vector2(0,1);
		uv1[2] = new Vector2(1,1);
		uv1[3] = new Vector2(1,0);
		mesh.uv = uv1;
		
		// The second UV set repeats the first set's corner mapping from 0 to 1.
		Vector2[] uv2 = new Vector2[4];
		uv2[0] = new Vector2(0,0);
		uv2[1] = new Vector2(0,1);
		uv2[2] = new Vector2(1,1);
		uv2[3] = new Vector2(1,0);
		mesh.uv2 = uv2;
		
		mesh.RecalculateBounds();
		return mesh;
	}
}
