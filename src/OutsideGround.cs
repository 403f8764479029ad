/*
 * Builds two quads under the given parent: a main ground tiled with a groundTexture resource, and
 * an edit ground that is shown only in edit mode. Both come from createMesh, which places the
 * corners with Utils.getWorldPositionFromQuarter so the quads follow the quarter grid. SetEditMod
 * and SetSaveDecorMode tint the main ground grey and toggle the edit ground. SetGroundTexture puts
 * one texture on both.
 */
using UnityEngine;

public class OutsideGround
{
	private GameObject _groundObject;
	protected MeshRenderer _renderer;

	public int decorMarge;
	protected GameObject _editGroundObject;
	protected MeshRenderer _editRenderer;
	
	public OutsideGround (Transform parent)
	{
		CreateGround (parent);
		CreateEditGround (parent);
	}
	
	public GameObject GroundObject 
	{
		get { return _groundObject;}
	}
		
	public void SetEditMod (bool enable)
	{
		// Does nothing until both objects exist.
		if (_editGroundObject != null && _renderer!= null) {
			if (enable) {
				_renderer.material.color = new Color(0.8f,0.8f,0.8f,1f);
				_editGroundObject.SetActive(true);
			} else {
				_renderer.material.color = Color.white;
				_editGroundObject.SetActive(false);
			}
		}
	}

	public void SetSaveDecorMode(bool activate = false)
	{
		// Has the same effect as SetEditMod, but without the null checks.
		_renderer.material.color = activate?new Color(0.8f,0.8f,0.8f,1f):new Color(1f,1f,1f,1f);
		_editGroundObject.SetActive(activate);
	}

	/// <summary>
	/// Corners are quarters (0,n), (0,0), (n,0) and (n,n), split into triangles 0-1-2 and 2-3-0.
	/// The UVs cover 0 to 1 once, and mainTextureScale sets how often the texture repeats.
	/// </summary>
	private Mesh createMesh(int groundQuartersWidthCount)
	{
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[4] {
			Utils.getWorldPositionFromQuarter(0, groundQuartersWidthCount),
			Utils.getWorldPositionFromQuarter(0, 0),
			Utils.getWorldPositionFromQuarter(groundQuartersWidthCount, 0),
			Utils.getWorldPositionFromQuarter(groundQuartersWidthCount, groundQuartersWidthCount)
		};
		mesh.triangles = new int[6] {0, 1, 2, 2, 3, 0};
		mesh.normals = new Vector3[4] {-Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward};
		mesh.uv = new Vector2[4] {new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0)};
	
		mesh.RecalculateBounds();
		return mesh;
	}
	
	public void SetGroundTexture(Texture texture)
	{
		_renderer.material.SetTexture("_MainTex", texture );
		if (_editGroundObject != null) {
			_editRenderer.material.SetTexture("_MainTex", texture );
			
		}
	}
	
	/// <summary>
	/// 15 + floor(10.281216) = 25, and 25 + 5 = 30.
	/// </summary>
	public static int GetOutsideTilesMarge()
	{
		int extX = 15 + Mathf.FloorToInt(Mathf.Abs(-10.281216f));
		
		int groundMarge = 5 + extX;
		
		
		return groundMarge;
	}
	
	private void CreateGround(Transform parent)
	{
		//Nombre de quarter occupé par le terrain Outside (par rapport a son centre)
		int marge = 15 + Mathf.FloorToInt(Mathf.Abs(-10.281216f));
		// 30 + 7 = 37 margin quarters, so tilesCount is 237 and the mesh is 474 quarters wide.
		int tilesMarge = GetOutsideTilesMarge () + 7;
		int tilesCount = 200 + tilesMarge;
		//Instanciation du terrain (GameObjet + MeshFilter + MeshRenderer)
		_groundObject = new GameObject("Ground");
		_groundObject.isStatic = true;
		_groundObject.transform.parent = parent;
		_groundObject.AddComponent<MeshFilter>().mesh = createMesh(tilesCount * 2);
		
		Texture2D texture = Resources.Load("Models/960x640/item_outside/_Tex/groundTexture", typeof(Texture2D)) as Texture2D;
		_renderer = _groundObject.AddComponent<MeshRenderer>();
		_renderer.material.mainTexture = texture;
		_renderer.castShadows = false;
		_renderer.receiveShadows = false;
		_renderer.material.shader = Shader.Find ("MovieClip/MCDefault");
		_renderer.material.color = Color.white;

		// 237 repeats across 474 quarters places one texture copy on each 2 × 2 quarter block.
		_renderer.material.mainTextureScale = new Vector2(tilesCount , tilesCount);
		//Positionnement du terrain
		Vector3 defaultGroundPos = Utils.getWorldPositionFromQuarter(-tilesMarge, -tilesMarge) - Utils.getWorldPositionFromQuarter(0, 0);
		Vector3 decorsCorrection = Utils.getWorldPositionFromQuarter(1, 1);
		defaultGroundPos -= decorsCorrection;
		defaultGroundPos.z = 900;

		_groundObject.transform.position = defaultGroundPos;
	}
	
	private void CreateEditGround(Transform parent)
	{		
		//Instanciation du terrain (GameObjet + MeshFilter + MeshRenderer)
		_editGroundObject = new GameObject("EditGround");
		_editGroundObject.isStatic = true;
		_editGroundObject.transform.parent = parent;
		// 400 quarters wide. A scale of (−200, 200) repeats the texture once per 2 quarters and
		// mirrors it horizontally.
		_editGroundObject.AddComponent<MeshFilter>().mesh = createMesh(400);
		
		Texture2D texture = Resources.Load("Models/756x752/item_outside/_Tex/groundTexture", typeof(Texture2D)) as Texture2D;
		_editRenderer = _editGroundObject.AddComponent<MeshRenderer>();
		_editRenderer.material.mainTexture = texture;
		_editRenderer.castShadows = false;
		_editRenderer.receiveShadows = false;
		_editRenderer.material.shader = Shader.Find ("MovieClip/MCDefault");
		_editRenderer.material.color = Color.white;
		_editRenderer.material.mainTextureScale = new Vector2(-200, 200);
		
		//Positionnement du terrain
		Vector3 editGroundPos = new Vector3(0,0,0);
		Vector3 decorCorrection = Utils.getWorldPositionFromQuarter(1, 1);
		editGroundPos -= decorCorrection;
		editGroundPos.z = 400;
		_editGroundObject.transform.position = editGroundPos;
		
		
		// The edit ground starts hidden and the main ground starts untinted.
		SetEditMod (false);
	}

	
}
