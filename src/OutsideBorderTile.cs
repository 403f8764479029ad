/*
 * Draws one textured diamond quad for a border tile next to a WallSection, picking one of eight
 * textures. Textures, materials and loading flags are static and indexed by texture type, so all
 * tiles share them. SetWall, and when needed SetPositionOnWall and SetBack, must come before
 * SetType, because ChooseTexture reads the wall orientation, the position and the back setting.
 * SetType builds the mesh at once if the shared material exists. Otherwise it makes sure one load
 * is running for that texture, and Update builds the mesh when the material appears.
 */
using System;
using UnityEngine;

public class OutsideBorderTile : MonoBehaviour
{
	private const int ORIENTATION_BACK = 2;
	private const int ORIENTATION_FRONT = 3;

	/// <summary>
	/// Shared by every tile, so each texture is loaded and wrapped in a material only once.
	/// </summary>
	private static Texture2D[] _texturesTab = new Texture2D[8];
	private static Material[] _materialsTab = new Material[8];
	private static Boolean[] _loadingTab = new Boolean[8];
	
	private OUTSIDE_BORDER_TYPE _type;
	private int _textureType;
	private Boolean _waitingForTexture;
	private MeshFilter _meshFilter;
	private WallSection _relatedWall;
	private int _positionOnWall;
	private OUTSIDE_BACK _back = OUTSIDE_BACK.BACK_NONE;
	
    /// <summary>
    /// The z coordinate given to every vertex, as −150.
    /// </summary>
    public static float OFFSET_3D = 150;
	
	public void SetType(OUTSIDE_BORDER_TYPE type)
	{
		_type = type;
		ChooseTexture ();
		// A tile that finds a load already running only waits. If that load fails, _loadingTab
		// stays true and every waiting tile keeps polling without building a mesh.
		if (_texturesTab [_textureType] != null && _materialsTab [_textureType] != null) 
		{
			CreateMesh ();
			renderer.sharedMaterial = _materialsTab [_textureType];
		} else 
		{
			if (!_loadingTab [_textureType]) 
			{
				_loadingTab [_textureType] = true;
				LoadTexture ();
			}
			_waitingForTexture = true;
		}
		this.gameObject.isStatic = true;
	}
		
	public void CreateMesh()
	{
		if (_relatedWall == null) 
		{
			Debug.LogError ("Outside tile without a wall!");
			return;
		}
		if (_meshFilter == null)
		{
			_meshFilter = GetComponent<MeshFilter>();
			if (_meshFilter == null)
			{
				_meshFilter = gameObject.AddComponent<MeshFilter>();
			}
		}
		
		// The wall's two ends come from quarter positions, raised by heightMargeWall. They are
		// used only to derive the scale factor; the vertices stay relative to this tile's
		// transform.
		Vector3 startPos = new Vector3 (Utils.getWorldPositionFromQuarter ((int)_relatedWall.position.x, (int)_relatedWall.position.y).x, 
			Utils.getWorldPositionFromQuarter ((int)_relatedWall.position.x, (int)_relatedWall.position.y).y + _relatedWall.heightMargeWall, 0);

		Vector3 endPos = new Vector3 (Utils.getWorldPositionFromQuarter ((int)_relatedWall.position.x + (int)_relatedWall.size, (int)_relatedWall.position.y).x,
			Utils.getWorldPositionFromQuarter ((int)_relatedWall.position.x + (int)_relatedWall.size, (int)_relatedWall.position.y).y + _relatedWall.heightMargeWall, 0);

		Vector3[] vertices = new Vector3[4];
		// Vertical drop per unit of wall length, doubled. Example: a wall of size 4 whose ends
		// differ by 8 in y gives 8 / 4 × 2 = 4.
		float heightMargeWallFactor = Mathf.Abs ((startPos - endPos).y) / (float)_relatedWall.size * 2;

		// Both branches build the same 2:1 diamond, 1 × factor wide and 0.5 × factor tall. The
		// back one is centred at (−0.5, −0.25) × factor and the front one at (0.5, −0.25) ×
		// factor.
		if(_relatedWall.orientation == ORIENTATION_BACK) {//back
		// 	  3*-- -- ---  -*2       3*-- --*2
		//     |   back    |  ------->  |   |
		//   0*-- -- ---  -*1       0*-- --*1
		vertices[0] = new Vector3 (-1.5f * heightMargeWallFactor, -0.25f * heightMargeWallFactor, -(OFFSET_3D));
		vertices[1] = new Vector3 (-0.5f * heightMargeWallFactor,  0.25f * heightMargeWallFactor, -(OFFSET_3D));
		vertices[2] = new Vector3 ( 0.5f * heightMargeWallFactor, -0.25f * heightMargeWallFactor, -(OFFSET_3D));
		vertices[3] = new Vector3 (-0.5f * heightMargeWallFactor, -0.75f * heightMargeWallFactor, -(OFFSET_3D));

		} 
		else 
		{//front
		//    *--- ---- --*      *--- ---- --*
		//.   |   front    |  <-------  |   |
		//    *--- ---- --*      *--- ---- --*
		vertices[0] = new Vector3 (-0.5f * heightMargeWallFactor, -0.25f * heightMargeWallFactor, -(OFFSET_3D));
		vertices[1] = new Vector3 (0.5f * heightMargeWallFactor,  0.25f * heightMargeWallFactor, -(OFFSET_3D));
		vertices[2] = new Vector3 (1.5f * heightMargeWallFactor, -0.25f * heightMargeWallFactor, -(OFFSET_3D));
		vertices[3] = new Vector3 ( 0.5f * heightMargeWallFactor, -0.75f * heightMargeWallFactor, -(OFFSET_3D));
		}

		Mesh mesh = new Mesh ();
		mesh.vertices = vertices;
		mesh.subMeshCount = 1;
		mesh.SetTriangles (new int[6] {0, 1, 2, 0, 2, 3}, 0);
		mesh.normals = new Vector3[4] {Vector3.back, Vector3.back, Vector3.back, Vector3.back};
		// Only the 0.2–0.98 region of the texture is mapped onto the quad.
		mesh.uv = new Vector2[4] { new Vector2(0.2f,0.2f), new Vector2(0.2f,0.98f), new Vector2(0.98f,0.98f), new Vector2(0.98f,0.2f) };
		mesh.RecalculateBounds ();
		_meshFilter.mesh = mesh;				
		// Runs on every CreateMesh call, so the tile must not already carry a MeshRenderer.
		MeshRenderer renderer = gameObject.AddComponent<MeshRenderer> ();		
		renderer.castShadows = false;
		renderer.receiveShadows = false;
	}
	
	public void SetWall(WallSection wall)
	{
		_relatedWall = wall;
	}
	
	private void LoadTexture()
	{
		string url;
		
		// Any unlisted type falls back to the same asset as RIGHT_TEX.
		switch (_textureType)
		{
		case (int)OUTSIDE_BORDER_TEXTURES.INNER_TEX:
			url = "texture_item_floor_039";
			break;
		case (int)OUTSIDE_BORDER_TEXTURES.LEFT_TEX:
			url = "texture_item_floor_030";
			break;
		case (int)OUTSIDE_BORDER_TEXTURES.BACK_LEFT_TEX:
			url = "texture_item_floor_031";
			break;
		case (int)OUTSIDE_BORDER_TEXTURES.BACK_RIGHT_TEX:
			url = "texture_item_floor_029";
			break;
		case (int)OUTSIDE_BORDER_TEXTURES.OUTER_TEX1:
			url = "texture_item_floor_036";
			break;
		case (int)OUTSIDE_BORDER_TEXTURES.OUTER_TEX2:
			url = "texture_item_floor_034";
			break;
		case (int)OUTSIDE_BORDER_TEXTURES.OUTER_TEX3:
			url = "texture_item_floor_035";
			break;
		case (int)OUTSIDE_BORDER_TEXTURES.RIGHT_TEX:
			url = "texture_item_floor_032";
			break;
		default:
			url = "texture_item_floor_032";
			break;
		}


		ResUtils.LoadTexture("3d/android/textures/", url, gameObject, OnTextureLoaded, OnErrorTextureLoad);
	}

	/// <summary>
	/// Only the tile that started the load receives this callback. Other waiting tiles pick the
	/// material up in Update. The slot is taken from this tile's current _textureType.
	/// </summary>
	private void OnTextureLoaded(ObjectLoader obj)
	{
		_texturesTab[_textureType] = obj.TextureNonReadable;
		_materialsTab [_textureType] = new Material(Shader.Find("Unlit/Texture"));
		_materialsTab [_textureType].SetTexture ("_MainTex", _texturesTab [_textureType]);
		_loadingTab[_textureType] = false;

	}

	private void OnErrorTextureLoad(ObjectLoader pbj)
	{
		// The loading flag stays set, so no further load is attempted for this type.
		Debug.Log ("Outside texture " + _textureType + " not loaded correctly");
	}

	private void Update()
	{
		// Checked every frame until the shared material exists, then the tile builds its mesh
		// once.
		if (_waitingForTexture && _materialsTab [_textureType] != null) 
		{
			CreateMesh ();
			renderer.sharedMaterial = _materialsTab [_textureType];
			_waitingForTexture = false;
		}
	}

	/// <summary>
	/// Checked in priority order: the back setting, then the inner type, then the outer type by
	/// wall orientation, with position −1 on a front wall taking OUTER_TEX3. Any other tile gets
	/// LEFT_TEX on a back wall and RIGHT_TEX otherwise. _relatedWall must be set unless a back is
	/// given or the type is inner.
	/// </summary>
	private void ChooseTexture()
	{
		if (_back == OUTSIDE_BACK.BACK_LEFT)
		{
			_textureType = (int)OUTSIDE_BORDER_TEXTURES.BACK_LEFT_TEX;
		}
		else if (_back == OUTSIDE_BACK.BACK_RIGHT)
		{
			_textureType = (int)OUTSIDE_BORDER_TEXTURES.BACK_RIGHT_TEX;
		}
		else if (_type == OUTSIDE_BORDER_TYPE.BORDER_INNER)
		{
			_textureType = (int)OUTSIDE_BORDER_TEXTURES.INNER_TEX;
		}
		else if (_relatedWall.orientation == ORIENTATION_FRONT && _type == OUTSIDE_BORDER_TYPE.BORDER_OUTER && _positionOnWall == -1)
		{
			_textureType = (int)OUTSIDE_BORDER_TEXTURES.OUTER_TEX3;
		}
		else if (_relatedWall.orientation == ORIENTATION_FRONT && _type == OUTSIDE_BORDER_TYPE.BORDER_OUTER)
		{
			_textureType = (int)OUTSIDE_BORDER_TEXTURES.OUTER_TEX2;
		}
		else if (_relatedWall.orientation == ORIENTATION_BACK && _type == OUTSIDE_BORDER_TYPE.BORDER_OUTER)
		{
			_textureType = (int)OUTSIDE_BORDER_TEXTURES.OUTER_TEX1;
		}
		else if (_relatedWall.orientation == ORIENTATION_BACK)
		{
			_textureType = (int)OUTSIDE_BORDER_TEXTURES.LEFT_TEX;
		}
		else
		{
			_textureType = (int)OUTSIDE_BORDER_TEXTURES.RIGHT_TEX;
		}
	}

	public void SetPositionOnWall(int positionOnWall)
	{
		_positionOnWall = positionOnWall;
	}

	public void SetBack(OUTSIDE_BACK back = OUTSIDE_BACK.BACK_NONE)
	{
		_back = back;
	}
}
