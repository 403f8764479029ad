/*
 * Holds the outside scene: a static root object named "Outside", the ground that OutsideGround
 * builds under it, a grid of decor planes and a list of Element objects placed in the scene.
 * GenerateOutside tears everything down and makes a fresh root when there is anything to clear.
 * GenerateDecor requests the season's default ground texture through a callback, then lays out
 * nbScreenX × nbScreenY planes in a diamond sized from the ground returned by
 * Main.Instance.GetOutsideGround. addElement, RemoveElement and ResetDecor edit the element list
 * and raise the flag exposed as Invalidate, which callers can read and reset.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Outside
{
	protected const string ROAD_SIDE_TYPE = "1";
	protected const string ROAD_CENTER_TYPE = "2";
	protected const string TREE_TYPE = "3";
	protected const string SIDEWALK_TYPE = "4";
	protected const string SIDEWALK_CROSSROADS_UP_TYPE = "5";
	protected const string SIDEWALK_CROSSROADS_SIDE_TYPE  = "6";
	protected const string FIRE_HYDRANT_TYPE = "7";
	protected const string BUSH_TYPE = "8";
	protected const string FENCE_TYPE = "9";
	
	int sizeTexture = 512;
	/// <summary>
	/// Grid size for GenerateDecor; 30 × 30 creates 900 planes.
	/// </summary>
	int nbScreenX = 30;
	int nbScreenY = 30;	
	private const int ROAD_LENGTH = 100;
	
	
	private List<Element> _listOutsideElements;	
	private List<Vector2> _occupiedPositions;
	private Dictionary<Vector2, OutsideObject> _sidewalkPosition;
	private List<Vector2> _roadPosition;
	private GameObject _outsideGameObject;
	
	private bool _generated;
	private OutsideGround _outsideGround;
	private bool _invalidate;
	
	public string name;
	
	private uint _textureID;
	
	private float _tileSize;
	private int currentScreenX;
	private int currentScreenY;
	
	private float offsetXByRank;
	private float offsetYByRank;
	private float offsetXStep;
	private float offsetYStep;
	public Texture DefaultTextureGround
	{
		get
		{
			return defaultTextureGround;
		}
	}
	
	public BackgroundTile[] BackgroundTiles
	{
		get
		{
			return _backgroundTiles;
		}
	}

	private Texture defaultTextureGround;

	private Vector3 startPosScreen;
	private BackgroundTile[] _backgroundTiles;

	/// <summary>
	/// The OutsideGround constructor parents its ground and edit-ground objects to the root's
	/// transform, so they are children of the root before Combine runs.
	/// </summary>
	public Outside()
	{
		_listOutsideElements = new List<Element>();
		_occupiedPositions = new List<Vector2>();		
		_sidewalkPosition = new Dictionary<Vector2, OutsideObject>();
		_roadPosition = new List<Vector2>();
		
		_outsideGameObject = new GameObject("Outside");
		_outsideGameObject.isStatic = true;
		
		_generated = false;	
		_invalidate = false;				
		_outsideGround = new OutsideGround (_outsideGameObject.transform);
		
		
		StaticBatchingUtility.Combine(_outsideGameObject);
	}	
	
	public OutsideGround outsideGround 
	{
		get
		{
			return _outsideGround; 
		}				
	}
	
	public void GenerateOutside()
	{		
		// Runs on every call after the first, or whenever elements exist. Destroying the root also
		// destroys its children, including planes and ground objects under it.
		if (_generated || _listOutsideElements.Count > 0) {				
			UnityEngine.Object.Destroy(_outsideGameObject);

			foreach (Element elem in _listOutsideElements) {
				UnityEngine.Object.Destroy(elem.gameObject);
			}
			_listOutsideElements.Clear();
			_occupiedPositions.Clear();
			_sidewalkPosition.Clear();
			_roadPosition.Clear();
			
			_outsideGameObject = new GameObject("Outside");
			
			// Unlike the constructor's root, this one is placed under
			// Main.Instance.parentGameScene and gets no ground of its own.
			_outsideGameObject.transform.parent = Main.Instance.parentGameScene;		}		
				
		StaticBatchingUtility.Combine(_outsideGameObject);		
		_generated = true;
	}
	
	public void GenerateDecor()
	{
		//Chargement background
		
		Vector3 upCornerPosition = Const.DECORS_UP_CORNER;
		
		// Nothing here waits for the texture. defaultTextureGround is only set later, in
		// OnCompleteLoadDefaultTexture.
		LoadDefaultGround();
		GameObject ground = outsideGround.GroundObject;
		
		currentScreenX = 0;
		currentScreenY = 0;
		
		
		//get a reference to the camera for further work with this object
		Camera currentCamera = Camera.main;
		//memorize its position (current screnn position）
		Vector3 oldPosition = currentCamera.transform.position;
		startPosScreen = new Vector3(Main.Instance.GetOutsideGround().GroundObject.transform.position.x, Main.Instance.GetOutsideGround().GroundObject.transform.position.y, currentCamera.transform.position.z);
		currentCamera.transform.position = oldPosition;
		
		float xMax = Main.Instance.GetOutsideGround().GroundObject.renderer.bounds.size.x;
		float yMax = Main.Instance.GetOutsideGround().GroundObject.renderer.bounds.size.y;

		// The ground width split into 59 parts. CreatePlaneDecor recomputes the same value for
		// every plane it builds.
		_tileSize = xMax/59;

		int counter = 0;
		for(int i = 0; i < nbScreenX; i++)
		{
			for(int j = 0; j< nbScreenY; j++)
			{
				Transform t = this.CreatePlaneDecor(counter++, i, j);
				// Each step in i moves one tile left and half a tile down, and each step in j
				// moves one tile right and half a tile down, which forms a diamond. Example: i=2,
				// j=5 gives x = start.x + 3·tile and y = start.y − 3.5·tile, at z 5.
				t.position = new Vector3(-_tileSize * i + _tileSize * j + startPosScreen.x, (-_tileSize*(i+j)/2) + startPosScreen.y, 5);
				t.gameObject.AddComponent<OutsidePlaneTexture>();
	
			}
		}					
	}
	
	/// <summary>
	/// Destroys every child of the current root. On the constructor's root these children include
	/// the ground and edit-ground objects as well as the planes.
	/// </summary>
	public void DestroyDecor()
	{
		foreach(Transform structure in _outsideGameObject.transform)
			UnityEngine.Object.Destroy(structure.gameObject);
	}
	
	private void LoadDefaultGround()
	{
		ResUtils.LoadTexture("background/android/"+((int) Main.Instance.GetSeason()) + "/", "decor_default_texture", Main.Instance.gameObject, this.OnCompleteLoadDefaultTexture, null);
	}

	/// <summary>
	/// On error it logs and keeps the previous texture. A null texture is only logged, and
	/// TextureNonReadable is still stored.
	/// </summary>
	private void OnCompleteLoadDefaultTexture(ObjectLoader obj)
	{
		if (obj.error != null) 
		{
			Debug.Log ("Loader null for "+obj.url + ", error : " + obj.error);
			return;
		}
		
		if (obj.texture == null) 
		{
			Debug.Log ("OnCompleteLoad Error texture == NULL ");
		}
		
		defaultTextureGround = obj.TextureNonReadable;

	}

	private Transform CreatePlaneDecor(int num, int x, int y)
	{
		Transform t = new GameObject().transform;
		// The name uses a fixed 30 rather than nbScreenX. For x and y below 30 this yields unique
		// names decor_0 to decor_899.
		t.name = "decor_" + (x + y * 30).ToString();
		
		// A new GameObject carries only a Transform, so both components are always added here.
		if (t.GetComponent<MeshFilter>() == null)
		{
			t.gameObject.AddComponent<MeshFilter>();
		}
		
		if (t.GetComponent<MeshRenderer>() == null)
		{
			t.gameObject.AddComponent<MeshRenderer>();
		}
		
		t.renderer.castShadows = false;
		t.renderer.receiveShadows = false;
		
		MeshFilter filter = t.GetComponent<MeshFilter>();
		Mesh mesh = new Mesh();
		
		mesh.name = "mush mush mush";
		
		float xMax = Main.Instance.GetOutsideGround().GroundObject.renderer.bounds.size.x;
		float yMax = Main.Instance.GetOutsideGround().GroundObject.renderer.bounds.size.y;

		_tileSize = xMax/59;

//		 * 1.002f / 2f GLITCH a ne pas enlever //
		mesh.vertices = new Vector3[] {
			new Vector3(-_tileSize / 2f, -_tileSize/2, 0),
			new Vector3(-_tileSize / 2f, _tileSize * 1.002f / 2, 0.01f),
			new Vector3( _tileSize * 1.002f / 2, _tileSize * 1.002f / 2, 0.01f),
			new Vector3( _tileSize * 1.002f / 2,-_tileSize/2, 0.01f)
		};
		
		// Two triangles split the quad along the diagonal from vertex 1 to vertex 3.
		mesh.SetTriangles(new int[] { 0, 1, 3, 1, 2, 3 }, 0);     
		
		// The low UVs start at 0.001 instead of 0, so the first texel row and column on the bottom
		// and left are skipped.
		mesh.uv = new Vector2[] {
			new Vector2(0.001f, 0.001f),
			new Vector2(0.001f, 1),
			new Vector2(1, 1),
			new Vector2(1, 0.001f)
		};
		
		mesh.normals = new Vector3[] {
			new Vector3(0, 1, 0),
			new Vector3(0, 1, 0),
			new Vector3(0, 1, 0),
			new Vector3(0, 1, 0)
		};
		
		filter.sharedMesh = mesh;
		
		// Each plane gets its own new Material. No texture is assigned here.
		Material mat = new Material(Shader.Find("Unlit/Texture"));
		t.renderer.material = mat;

		t.parent = _outsideGameObject.transform;
		return t;
	}
		
	
	/// <summary>
	/// Adds the 2×2 block whose lower-left cell is position. Duplicates are not checked, so
	/// overlapping blocks add repeated entries.
	/// </summary>
	private void addOccupiedTile (List<Vector2> occupiedList, Vector2 position)
	{
		occupiedList.Add(position);
		occupiedList.Add(new Vector2(position.x+1, position.y));
		occupiedList.Add(new Vector2(position.x, position.y+1));
		occupiedList.Add(new Vector2(position.x+1, position.y+1));
	}
	
	/// <summary>
	/// Rerolls the int Range, where max is exclusive, until the result is even. Starting x at 1
	/// forces at least one roll. Example: min 3, max 5 can return only 3 or 4, so it loops until 4
	/// comes up. The range must contain an even number for the loop to end.
	/// </summary>
	private int getEvenNumberInRange(int min, int max)
	{
		int x = 1;
		
		while (x % 2 != 0)
			x = UnityEngine.Random.Range(min, max);
		
		return x;
	}
	
	public void addElement (Element element)
	{
		// Duplicates are ignored. The element is parented to the game scene, not to the Outside
		// root.
		if (!_listOutsideElements.Contains(element))
		{
			_listOutsideElements.Add (element);
			
			element.transform.parent = Main.Instance.parentGameScene;
			_invalidate = true;
			
			element.gameObject.isStatic = true;
			StaticBatchingUtility.Combine(_outsideGameObject);			
		}		
	}
	
	public void RemoveElement (Element elem)
	{
		// Removes the element from the list only. Its GameObject is neither destroyed nor
		// reparented.
		if (_listOutsideElements.Contains (elem)) {
			_listOutsideElements.Remove (elem);
			_invalidate = true;
		}
	}
	
	/// <summary>
	/// Destroys element objects and empties the list only. Position lists and decor planes are left
	/// as they are.
	/// </summary>
	public void ResetDecor () {
		this.name = "Reset";
		foreach (Element elem in _listOutsideElements) {			
			UnityEngine.Object.Destroy(elem.gameObject);			
		}
		_listOutsideElements.Clear ();
		_invalidate = true;
				
	}
	
	public List<Element> listOutsideElements {
		get { return	_listOutsideElements; }
	}
	
	public void SetGroundTexture (Texture texture) {
		if (_outsideGround != null)
		{
			_outsideGround.SetGroundTexture ( texture );
		}
	}
	
	public uint textureID {
		get { return _textureID;}
		set { _textureID = value;}
	}
		
	
	public bool Invalidate {
		get { return _invalidate;} 
		set { _invalidate = value;} 
	}
	
}
