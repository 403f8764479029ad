/*
 * Builds and textures the mesh for one straight wall segment of a room, and manages the waste-wall
 * elements and outside border tiles along it. SetElement stores the size, orientation, state and
 * room, builds the mesh with no texture yet, and starts a texture load whose callback puts the
 * wallpaper on the wall's first material. setState rebuilds the mesh when the state changes, and
 * changeWalls starts a new texture load that reaches the same callback. _wallSectionPlane holds
 * the current mesh object, and _wallTexture, together with m_bOwnedTexture, holds the loaded
 * texture and whether this object must destroy it. Waste elements are found by grid position
 * between the wall's start and end cells.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using XElement = System.Xml.Linq.XElement;
using XAttribute = System.Xml.Linq.XAttribute;


// This class represents the mesh into the room that is entended to place a wallpaper.
public class WallSection : Element
{
	/// <summary>
	/// These match the message names WallsVisibility sends upward from each wall plane when its
	/// renderer becomes visible or invisible.
	/// </summary>
	public const string OBJECT_VISIBLE = "ObjectVisible";
	public const string OBJECT_INVISIBLE = "ObjectInvisible";
	
	public const int QUARTER_HEIGHT_WALL = 6;

	protected const float _heightMargeWall = 19.45715f;
	/// <summary>
	/// World-unit heights; the mini wall is exactly 5% of the full wall (11.67429 / 233.4858 =
	/// 0.05).
	/// </summary>
	protected const float _heightMiniWall = 11.67429f;
	protected const float _heightWall = 233.4858f;
	protected const float _heightPlainte = 9.728575f;
	protected const float _heightDepth = 9.728575f;
	/// <summary>
	/// Length of the wall in grid cells, measured along x or y depending on the orientation.
	/// </summary>
	protected uint _size;
	protected int _orientation;
	protected string _wallState;

	// Real object in the scene.
	protected Transform _wallSectionPlane;
	protected Vector2  _startPosWallGrid;
	protected Texture2D _wallTexture;
	protected Vector2 _endPosWallGrid;
	/// <summary>
	/// Item model kept so RestoreOldItem can put it back after changeWalls swaps in a new one.
	/// </summary>
	protected ItemModel _oldItemModel;
	/// <summary>
	/// True when this object must destroy _wallTexture itself; it is set from the loader on each
	/// texture load.
	/// </summary>
	protected bool m_bOwnedTexture;
	
	/// <summary>
	/// Parallel lists: the entry at a given index in _listOfTilesTypes is the border type of the
	/// tile index at the same position here.
	/// </summary>
	protected List<int> _listOfTiles;
	protected List<OUTSIDE_BORDER_TYPE> _listOfTilesTypes;
	protected bool _isComplete;
	
	// Accessors
	public bool IsBorderWall
	{
		// A wall counts as a border wall only once AddTile has recorded at least one tile.
		get { return (_listOfTiles != null) && (_listOfTiles.Count > 0); }
	}

	public override Vector2 position
	{
		get
		{
			return base.position;
		}
		// Setting the value writes only to the model; it does not rebuild the mesh that was built
		// from the old position.
		set 
		{ 
			_model.position = value;
		}
	}
	
	// Orientation Accessor
	public int orientation
	{
		get { return _orientation; }
	}

	// Size Accessor
	public uint size
	{
		get { return _size; }
	}

	public Vector2 EndPosWall
	{
		get { return _endPosWallGrid; }
	}

	public Vector2 StartPosWall
	{
		get { return _startPosWallGrid; }
	}

	/// <summary>
	/// Both lists are created in SetElement, so that must run first. A tile index already present
	/// is rejected and the method returns false, which keeps the two lists the same length.
	/// </summary>
	public bool AddTile(int pos, OUTSIDE_BORDER_TYPE borderType)
	{
		if (!_listOfTiles.Contains(pos))
		{
			_listOfTiles.Add(pos);
			_listOfTilesTypes.Add(borderType);
			return true;
		}
		return false;
	}
	
	public void ResetTiles()
	{
		_listOfTiles.Clear();
		_listOfTilesTypes.Clear();
		// Removes the tile objects that CreateOutsideTiles parented under this wall.
		OutsideBorderTile[] strip = this.GetComponentsInChildren<OutsideBorderTile>();
		foreach(OutsideBorderTile o in strip)
		{
			GameObject.Destroy(o.gameObject);
		}
	}

	public float heightMargeWall
	{
		get { return _heightMargeWall; }
	}

	public bool isComplete
	{
		get {return _isComplete;}
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////////
	// Element
	public override void SetElement(uint id, ElementModel model, Transform parent, ResParam bundleLoader, params object[] parameters)
	{
		base.SetElement(id, model, parent, null);

		// The parameters are read in a fixed order: preset name, size, orientation, wall state,
		// room id. Fewer than five entries throws.
		string presetName = Convert.ToString(parameters[0]);
		uint   size = Convert.ToUInt32(parameters[1]);
		int    orientation = Convert.ToInt32(parameters[2]);
		string wallState = Convert.ToString(parameters[3]);
        uint roomId = Convert.ToUInt32(parameters[4]);

		_oldItemModel = model.itemModel;
		_size = size;
		_orientation = orientation;
		_wallState = wallState;
		this.roomId = roomId;
		this.name = presetName;

		_listOfTiles = new List<int>();
		_listOfTilesTypes = new List<OUTSIDE_BORDER_TYPE>();
		_isComplete = false;

		// _wallTexture is normally still null at this point, so the mesh is built untextured and
		// OnLoadingNewWallpaper applies the texture when loading finishes.
		CreateWallMesh();
		
		ResUtils.LoadResource(bundleLoader, gameObject, new CallBackLoad(OnLoadingNewWallpaper));
	}
	
	void Awake()
	{
	}
	
	
	
	/////////////////////////////////////////////////////////////////////////////////////////////
	// Wall Creation

	private void CreateWallMesh(){
		Vector2 quarterSizeWorld = new Vector2(Utils.getWorldPositionFromQuarter(1, 0).x - Utils.getWorldPositionFromQuarter(0, 0).x
											 , Utils.getWorldPositionFromQuarter(0, 1).y - Utils.getWorldPositionFromQuarter(0, 0).y);

		Room r = Main.Instance.GetRoom(roomId);
		
		// Orientations 1 and 2 run along x, and all others run along y. For a wall at (3,5) with
		// size 4, the end cell is (7,5) here and (3,9) in the y branch.
		if(_orientation == 1 || _orientation == 2){
			/*
				v3  v2
				v0  v1
			*/
			_startPosWallGrid = position;
			_endPosWallGrid = new Vector2 ((int)(position.x) + (int)_size, (int)(position.y));
			
			// Both base points are lifted by the top margin, so the wall face starts above the
			// grid line.
			Vector3 v0 = new Vector3(Utils.getWorldPositionFromQuarter((int)position.x, (int)position.y).x,
									Utils.getWorldPositionFromQuarter((int)position.x, (int)position.y).y + _heightMargeWall,
									0);
			
			Vector3 v1 = new Vector3(Utils.getWorldPositionFromQuarter((int)position.x + (int)_size, (int)position.y).x,
									Utils.getWorldPositionFromQuarter((int)position.x + (int)_size, (int)position.y).y + _heightMargeWall,
									0);

			// Only "state1" gives the full height with a depth or bevel side. Any other state
			// gives the mini wall with a bevel. The x-running walls pass v1 before v0 and use the
			// diffuse shader on the face.
			if (_wallState == "state1") {
				if (orientation == 1) {
					CreateWallSection(v1, v0, _size, _heightWall, false, true, false, false, _wallTexture, true);
				} else {
					CreateWallSection(v1, v0, _size, _heightWall, false, false, true, false, _wallTexture, true);
				}
			} else {
				CreateWallSection(v1, v0, _size, _heightMiniWall, false, false, true, false, _wallTexture, true);
			}

		} else {
			/*
			v1
			v0
			
			v3
			v2
			*/
			
			_startPosWallGrid = position;
			_endPosWallGrid = new Vector2 ((int)(position.x), (int)position.y + (int)_size);
			
			Vector3 v0 = new Vector3(Utils.getWorldPositionFromQuarter((int)position.x, (int)position.y).x,
									Utils.getWorldPositionFromQuarter((int)position.x, (int)position.y).y + _heightMargeWall,
									0);
			
			Vector3 v1 = new Vector3(Utils.getWorldPositionFromQuarter((int)position.x, (int)position.y + (int)_size).x,
									Utils.getWorldPositionFromQuarter((int)position.x, (int)position.y + (int)_size).y + _heightMargeWall,
									0);
			
			if (_wallState == "state1") {
				if (_orientation == 0) {
					CreateWallSection(v0, v1, _size, _heightWall, true, false, false, false, _wallTexture, false);
				} else {
					CreateWallSection(v0, v1, _size, _heightWall, false, false, false, true, _wallTexture, false);
				}
			} else {
				CreateWallSection(v0, v1, _size, _heightMiniWall, false, false, false, true, _wallTexture, false);
			}
		}
		Main.Instance.updateWallsTextures();
	}
	
	/// <summary>
	/// Builds a child object with a face quad (vertices 0-3), a cap strip above it (vertices 1, 2,
	/// 4, 5) and, for a depth side, a third strip that uses vertex 6. Each part is its own submesh,
	/// with one material per submesh.
	/// </summary>
	private void CreateWallSection(Vector3 startPos, Vector3 endPos, uint size, float height, bool depthLeft, bool depthRight, bool bevelLeft, bool bevelRight, UnityEngine.Texture texture, bool diffuseWall)
	{
		// The conflict is only logged. Building continues, and depthRight and bevelRight take
		// priority when the vertices are placed.
		if ((depthLeft && depthRight) || (bevelLeft && bevelRight))
		{
			Debug.Log("Impossible to have depth right and left or bevel right and left");
		}
		
		GameObject wallSectionPlane = new GameObject("WallObject");
		
		wallSectionPlane.AddComponent<WallsVisibility>();
		wallSectionPlane.transform.parent = transform;
		
		MeshFilter meshFilter = wallSectionPlane.GetComponent<MeshFilter>();
		if(meshFilter == null)
		{
			meshFilter = wallSectionPlane.AddComponent<MeshFilter>();
		}
		
		Mesh mesh = new Mesh();

		Vector3[] newVertices = new Vector3[6];
		// The seventh vertex is the base of the depth side and exists only when a depth side is
		// requested.
		if (depthLeft || depthRight)
		{
			newVertices = new Vector3[7];
		}

		newVertices[0] = new Vector3(startPos.x, startPos.y, startPos.z);
		newVertices[1] = new Vector3(startPos.x, startPos.y + height, startPos.z);
		newVertices[2] = new Vector3(endPos.x, endPos.y + height, startPos.z);
		newVertices[3] = new Vector3(endPos.x, endPos.y, startPos.z);

		// Depth moves the cap corner toward the wall's inside and bevel moves it outward, both by
		// _heightDepth horizontally and half of it vertically. With neither, the cap rises
		// straight up by _heightPlainte.
		if (depthRight)
		{
			newVertices[4] = new Vector3(startPos.x + _heightDepth, startPos.y + height + _heightDepth / 2f, startPos.z);
		}
		else if (bevelRight)
		{
			newVertices[4] = new Vector3(startPos.x - _heightDepth, startPos.y + height + _heightDepth / 2f, startPos.z);
		}
		else
		{
			newVertices[4] = new Vector3(startPos.x, startPos.y + height + _heightPlainte, startPos.z);
		}

		if (depthLeft)
		{
			newVertices[5] = new Vector3(endPos.x - _heightDepth, endPos.y + height + _heightDepth / 2f, startPos.z);
		}
		else if (bevelLeft)
		{
			newVertices[5] = new Vector3(endPos.x + _heightDepth, endPos.y + height + _heightDepth / 2f, startPos.z);
		}
		else
		{
			newVertices[5] = new Vector3(endPos.x, endPos.y + height + _heightPlainte, startPos.z);
		}

		if (depthLeft)
		{
			newVertices[6] = new Vector3(endPos.x - _heightDepth, endPos.y + _heightDepth / 2f, startPos.z);
		}
		else if (depthRight)
		{
			newVertices[6] = new Vector3(startPos.x + _heightDepth, startPos.y + _heightDepth / 2f, startPos.z);
		}

		mesh.vertices = newVertices;
		
		if (depthLeft || depthRight)
		{
			mesh.subMeshCount = 3;
		}
		else
		{
			mesh.subMeshCount = 2;
		}

		int[] tri = new int[6];

		// Submesh 0 is the wall face, drawn as triangles 0-2-1 and 2-0-3.
		tri[0] = 0;
		tri[1] = 2;
		tri[2] = 1;
		tri[3] = 2;
		tri[4] = 0;
		tri[5] = 3;
		mesh.SetTriangles(tri, 0);
		
		tri = new int[6];
		// Submesh 1 is the cap strip between the face's top edge (1, 2) and the raised corners (4,
		// 5).
		tri[0] = 1;
		tri[1] = 5;
		tri[2] = 4;
		tri[3] = 5;
		tri[4] = 1;
		tri[5] = 2;
		mesh.SetTriangles(tri, 1);

		// Submesh 2 joins the face's side edge to the raised corner and vertex 6, on whichever
		// side has depth.
		if (depthLeft)
		{
			tri = new int[6];
			tri[0] = 2;
			tri[1] = 6;
			tri[2] = 5;
			tri[3] = 6;
			tri[4] = 2;
			tri[5] = 3;
			mesh.SetTriangles(tri, 2);
		}
		else if (depthRight)
		{
			tri = new int[6];
			tri[0] = 1;
			tri[1] = 4;
			tri[2] = 6;
			tri[3] = 6;
			tri[4] = 0;
			tri[5] = 1;
			mesh.SetTriangles(tri, 2);
		}

		Vector3[] normales = new Vector3[6];
		if (depthLeft || depthRight)
		{
			normales = new Vector3[7];
		}
		
		// Every normal faces -z, the same flat direction for the face, cap and depth strip.
		normales[0] = -Vector3.forward;
		normales[1] = -Vector3.forward;
		normales[2] = -Vector3.forward;
		normales[3] = -Vector3.forward;
		normales[4] = -Vector3.forward;
		normales[5] = -Vector3.forward;
		if (depthLeft || depthRight)
		{
			normales[6] = -Vector3.forward;
		}
		mesh.normals = normales;
		
		Vector2[] uv = new Vector2[6];
		if (depthLeft || depthRight)
		{
			uv = new Vector2[7];
		}
		
		uv[0] = new Vector2(0, 0);
		uv[1] = new Vector2(0, 1);
		uv[2] = new Vector2(1, 1);
		uv[3] = new Vector2(1, 0);
		
		// The cap reuses the top row of the texture, with U running backwards from vertex 4 to 5.
		uv[4] = new Vector2(1, 1);
		uv[5] = new Vector2(0, 1);
		if (depthLeft)
		{
			uv[6] = new Vector2(0, 0);
		}
		else if (depthRight)
		{
			uv[6] = new Vector2(1, 0);
		}
		mesh.uv = uv;
		
		mesh.RecalculateBounds();
		
		meshFilter.mesh = mesh;
		
        MeshRenderer renderer = wallSectionPlane.AddComponent<MeshRenderer>();
		renderer.castShadows = false;
		renderer.receiveShadows = false;
		
		int nbFunc = 2;
		if (depthLeft || depthRight)
    	{
			nbFunc = 3;
		}
		Material[] meshMaterials = new Material[nbFunc];
        // The face and the cap repeat the texture once every two cells in U. For example, a size 6
        // wall gets a U scale of 3.
        for (int i = 0; i < meshMaterials.Length; i++)
        {
			Material m = new Material(Shader.Find("Unlit/Texture"));
			
			if(i == 0 && diffuseWall)
				m = new Material(Shader.Find("Diffuse"));
			
			if (i < 2) {
				m.mainTextureScale = new Vector2(size / 2.0f, 1);
			} else {
				// newV0 is the slanted length of the depth edge, sqrt(9.7286² + 4.8643²) ≈ 10.877.
				// On a size 6 wall spanning 120 world units, the U scale is 10.877 × 6 / 120 ≈
				// 0.544.
				float newV0 = Mathf.Sqrt(Mathf.Pow(_heightDepth, 2) + Mathf.Pow(_heightDepth / 2.0f, 2));
				float distGridV0V1 = Vector3.Distance(startPos, endPos);
				m.mainTextureScale = new Vector2(newV0 * size / distGridV0V1, 1);
				if (depthLeft)
				{
					// With a left depth side, this offset makes the sampled U range end at 1
					// (about 0.456 to 1 in the example above).
					m.mainTextureOffset = new Vector2(1 - newV0 * size / distGridV0V1, 0);
				}
			}
			
			meshMaterials[i] = m;
        }
		
		// Only the face material gets the wallpaper; the cap and depth strip keep the shader's
		// default texture until another call replaces them.
		if (texture != null)
		{
            meshMaterials[0].SetTexture("_MainTex", texture);
		}

		// Only the short wall gets a shortened V scale, so the texture is cropped instead
		// of squashed; other heights keep V = 1.
		if (height == _heightMiniWall) 
		{
            // For the mini wall this gives a V scale of 0.05.
            meshMaterials[0].mainTextureScale = new Vector2(meshMaterials[0].mainTextureScale.x, height / _heightWall);
		}

		wallSectionPlane.renderer.materials = meshMaterials;
		
		// A rebuild replaces this reference, so callers destroy the previous plane first, as
		// setState does.
		this._wallSectionPlane = wallSectionPlane.transform;
		this._wallSectionPlane.gameObject.layer = 10;
		this._wallSectionPlane.localPosition = Vector3.zero;
		
		MeshCollider meshCollider = wallSectionPlane.GetComponent<MeshCollider>();
		if(meshCollider == null)
		{
			meshCollider = wallSectionPlane.AddComponent<MeshCollider>();
		}
		// Clearing the collider's mesh before assigning the new one makes the collider rebuild its
		// shape from the fresh mesh.
		meshCollider.sharedMesh = null;
		meshCollider.sharedMesh = mesh;
	}

	/// <summary>
	/// Copies the neighbouring wall's face material into this wall's depth slot while keeping this
	/// strip's own scale and offset, so the depth side shows the neighbour's wallpaper. Only walls
	/// with orientation 0 or 1 that actually have a third material are changed.
	/// </summary>
	public void GetSameTextureForDepth(WallSection wallSection)
	{
		if (wallSection == null || wallSection._wallSectionPlane == null || _wallSectionPlane == null)
		{
			return;
		}

		if (this._orientation != 1 && this.orientation != 0)
		{
			return;
		}

		// Unity returns a copy of the material array, so the changed array has to be assigned
		// back, as the last line does.
		Material[] materials = this._wallSectionPlane.renderer.materials;
		if (materials.Length < 3 || wallSection._wallSectionPlane.renderer.materials.Length == 0)
		{
			return;
		}

		Material newMat = new Material(wallSection._wallSectionPlane.renderer.materials[0]);

		Vector2 offset = materials[2].mainTextureOffset;
		Vector2 size = materials[2].mainTextureScale;

		newMat.mainTextureScale = size;
		newMat.mainTextureOffset = offset;

		materials[2] = newMat;
		this._wallSectionPlane.renderer.materials = materials;
	}

	public void setState(string state) {
		// Nothing is rebuilt when the state is unchanged or the element has no model yet. The
		// rebuild uses whatever texture is currently loaded.
		if (_wallState != state && _model != null) {
			this._wallState = state;
			if (_wallSectionPlane != null && _wallSectionPlane.gameObject != null) {
				UnityEngine.GameObject.Destroy(_wallSectionPlane.gameObject);
				_wallSectionPlane = null;
				CreateWallMesh();
			}
		}
	}

	public void changeWalls(WwwRes loader, ElementModel newElemModel = null) {
		_isComplete = false;
		// Each call attaches another ObjectLoader, and its result arrives in
		// OnLoadingNewWallpaper, which sets _isComplete again.
		ObjectLoader objl = gameObject.AddComponent<ObjectLoader>();
		objl.SetParams(loader, string.Empty, typeof(Texture), new CallBackLoad(OnLoadingNewWallpaper));
		if (newElemModel != null) {
			// The current item is saved before the swap so RestoreOldItem can revert it if the
			// purchase is not confirmed.
			_oldItemModel = _model.itemModel;
			_model.itemModel = newElemModel.itemModel;
		}
		// An item that still has to be bought hides this wall's wastes while Main asks for
		// confirmation.
		if (newElemModel != null && newElemModel.yetToBuy) {
			showWastes(false);
			Main.Instance.AskConfirmBuy(this, newElemModel);
		}
		Main.Instance.InvalidateRoom(roomId);
	}

	public void RestoreOldItem() {
		if (_oldItemModel != null) {
			_model.itemModel = _oldItemModel;
			ObjectFactory.instance.updateWallSection(this, _model);
			showWastes(true);
		}
	}

	private void OnLoadingNewWallpaper(ObjectLoader obj)
	{
		// The previous texture is destroyed only if this object owned it. The ownership flag is
		// then replaced with the new loader's flag.
		if(_wallTexture != null)
		{
			if (m_bOwnedTexture)
			{
				DestroyImmediate(this._wallTexture, true);
			}
		}

		_wallTexture = obj.TextureNonReadable;
		m_bOwnedTexture = obj.IsOwnedAsset;
		
		if(_wallSectionPlane != null)
		{
			// On the first load the plane already exists because SetElement built it before
			// starting the load.
			_wallSectionPlane.renderer.materials[0].SetTexture("_MainTex", this._wallTexture);
		}
		
		// Repeat wrapping is needed because the face's U scale is size / 2, which goes above 1 for
		// walls longer than two cells.
		this._wallTexture.wrapMode = TextureWrapMode.Repeat;
		
		Main.Instance.updateWallsTextures();
		_isComplete = true;
	}

	/// <summary>
	/// Collects the room's waste-wall elements that lie on this wall's grid line between the start
	/// and end cells, both ends included. For example, from (4,2) to (4,8), a waste at (4,8) is
	/// included and one at (4,9) is not. A size 0 wall takes the vertical branch and matches only
	/// its start cell.
	/// </summary>
	public List<Element> getWastes() {
		List<Element> returned = new List<Element>();
		Room r = Main.Instance.GetRoom(roomId);
		List<Element> elems = r.listWallElements;
		foreach(Element e in elems){
            if (e.ElemModel.itemModel.itemTypeId == (uint)ItemModel.ItemType.WASTE_WALL) {
				if (StartPosWall.x == EndPosWall.x) {
					int minY = (int)System.Math.Min(StartPosWall.y, EndPosWall.y);
					int maxY = (int)System.Math.Max(StartPosWall.y, EndPosWall.y);
					if (e.position.x == StartPosWall.x) {
						if (e.position.y >= minY) {
							if (e.position.y <= maxY) {
								returned.Add(e);
							}
						}
					}
				} else {
					int minX = (int)System.Math.Min(StartPosWall.x, EndPosWall.x);
					int maxX = (int)System.Math.Max(StartPosWall.x, EndPosWall.x);
					if (e.position.y == StartPosWall.y) {
						if (e.position.x >= minX) {
							if (e.position.x <= maxX) {
								returned.Add(e);
							}
						}
					}
				}
			}
		}
		return returned;
	}
	
	public void showWastes(bool b = true) {
		List<Element> les = getWastes();
		foreach(Element e in les) {
            e.SetVisible(b);
        }
	}

	public void cleanWastes() {
		// Each waste model is destroyed and then logged, so the action log receives the element's
		// model after its destruction.
		List<Element> les = getWastes();
		foreach(Element e in les) {
            uint id = e.ElemModel.id;
			e.ElemModel.DestroyElemModel(false);
			ActionLoggerManager.instance.AddAction(new CleanWasteLog(e.ElemModel));
		}
	}
	
	protected override void OnDestroy() {
		// Any loader still attached is stopped before the owned texture is released.
		ObjectLoader objl = gameObject.GetComponent<ObjectLoader>();
		if (objl != null) {
			objl.Stop();
		}

		if (m_bOwnedTexture)
		{
			DestroyImmediate(_wallTexture, true);
		}

		base.OnDestroy();
	}

	/// <summary>
	/// Places one OutsideBorderTile child at the centre of each recorded tile index along the wall.
	/// For orientations other than 2 and 3, s and e stay zero, so every tile lands at the origin.
	/// </summary>
	public void CreateOutsideTiles()
	{
		Vector3 s = Vector3.zero;
		Vector3 e = Vector3.zero;
		
		if(orientation == 3)
		{
			/*
			v1
			v0
			
			v3
			v2
			*/
			
			s = new Vector3(Utils.getWorldPositionFromQuarter((int)position.x, (int)position.y).x,
			                Utils.getWorldPositionFromQuarter((int)position.x, (int)position.y).y + _heightMargeWall,
			                0);
			
			e = new Vector3(Utils.getWorldPositionFromQuarter((int)position.x, (int)position.y + (int)_size).x,
			                Utils.getWorldPositionFromQuarter((int)position.x, (int)position.y + (int)_size).y + _heightMargeWall,
			                0);
		}
		else if(orientation == 2)
		{
			/*
				v3  v2
				v0  v1
			*/
			
			s = new Vector3(Utils.getWorldPositionFromQuarter((int)position.x, (int)position.y).x,
			                Utils.getWorldPositionFromQuarter((int)position.x, (int)position.y).y + _heightMargeWall,
			                0);
			
			e = new Vector3(Utils.getWorldPositionFromQuarter((int)position.x + (int)_size, (int)position.y).x,
			                Utils.getWorldPositionFromQuarter((int)position.x + (int)_size, (int)position.y).y + _heightMargeWall,
			                0);
		}
		
		for(int i = 0; i < _listOfTiles.Count; i++)
		{
			GameObject go = new GameObject("OutsideBorderTile");
			OutsideBorderTile obt = (OutsideBorderTile)go.AddComponent(typeof(OutsideBorderTile));
			obt.SetWall(this);
			obt.SetPositionOnWall(_listOfTiles[i]);
			obt.SetType(_listOfTilesTypes[i]);
			go.transform.parent = this.transform;
			// Index i sits (i + 0.5) / size of the way from s to e. For example, index 1 on a size
			// 4 wall sits at 0.375, and index -1 sits half a cell before the start.
			go.transform.position = s + (e-s) * (_listOfTiles[i]+0.5f) / _size;

			// An outer border at index -1 also gets a back tile, shifted one cell step (x kept, y
			// negated) and pushed back by twice OFFSET_3D. Both orientations use this same offset
			// and differ only in which back side is set.
			if (_listOfTilesTypes[i] == OUTSIDE_BORDER_TYPE.BORDER_OUTER && _listOfTiles[i] == -1)
			{
				//AddBack then
				GameObject backGo = new GameObject("OutsideBorderTileBack");
				OutsideBorderTile backObt = (OutsideBorderTile)backGo.AddComponent(typeof(OutsideBorderTile));
				backObt.SetWall(this);
				backObt.SetPositionOnWall(_listOfTiles[i]);

				// Converting to Vector2 drops z, so the step covers only the planar offset between
				// adjacent cells.
				Vector2 offStep = (e-s) / _size;

				backGo.transform.parent = this.transform;
				backGo.transform.position = s + (e-s) * (_listOfTiles[i]+0.5f) / _size;

				if(orientation == 2)
				{
					backGo.transform.position += new Vector3(offStep.x, -offStep.y, OutsideBorderTile.OFFSET_3D * 2.0f);
					backObt.SetBack(OUTSIDE_BACK.BACK_LEFT);
				}
				else
				{
					backGo.transform.position += new Vector3(offStep.x, -offStep.y, OutsideBorderTile.OFFSET_3D * 2.0f);
					backObt.SetBack(OUTSIDE_BACK.BACK_RIGHT);
				}

				backObt.SetType(_listOfTilesTypes[i]);
			}
		}
	}
}
