/*
 * Places an outside decoration element in the scene and keeps its grid occupancy in step while the
 * user moves it. SetElement passes the five listed decoration types to the base setup, but a
 * ground element (ELEMENT_SOL) builds its own textured quad in CreateGround and requests a texture
 * that OnLoadingTexComplete applies. setEditionMode moves the object between the GUI layer (12)
 * and the scene layer (9) through SwitchToGUIOutsideScene and SwitchToOusideScene. Meanwhile
 * ComputeZone, checkEditionZone, rotate and move keep _currentZonePosition and the zone grids
 * current. The orientation strings front1, front2, back1 and back2 drive both the mirror scale of
 * the graphic and the cell offsets.
 */
using System.Collections.Generic;
using UnityEngine;

public class OutsideObject : EditableObject
{
	/// <summary>
	/// Holds the first ground texture loaded; once it is set, later loads write their pixels into
	/// it instead of replacing the material texture.
	/// </summary>
	private Texture2D _texturePlane=null;
	
	public OutsideObject() : base() {
	
	}
	
	public override void SetElement (uint id, ElementModel model, Transform parent, ResParam bundleLoader, params object[] parameters)
	{
		// Read before the switch so the ground branch can reassign it after CreateGround, which
		// rewrites transform.position.
		Vector3 worldPositionSaved = Utils.getWorldPositionFromQuarter(model.position);
		// Element Outside :
		//DEFINE TYPE decoration
		switch (model.itemModel.decorType){
			// Each of these five types gets the base setup unchanged; an enum value not listed in
			// the switch gets no setup at all.
			case ItemModel.TYPE_DECOR.NO_TYPE:
		        base.SetElement(id, model, parent, bundleLoader); 
		        break;
			case ItemModel.TYPE_DECOR.BARRIERE:
		        base.SetElement(id, model, parent, bundleLoader);
		        break;
			case ItemModel.TYPE_DECOR.SIGNALISATION:
		        base.SetElement(id, model, parent, bundleLoader);
		        break;
			case ItemModel.TYPE_DECOR.VEGETATION:
		        base.SetElement(id, model, parent, bundleLoader); 
		        break;
			case ItemModel.TYPE_DECOR.TEXTURE_SOL:
				base.SetElement(id, model, parent, bundleLoader); 
		        break;
			case ItemModel.TYPE_DECOR.ELEMENT_SOL:
				// Create Plane with Shader :
				m_initialized=false;
				// The ground branch does its own setup instead of base.SetElement: no occupancy
				// zone yet, and _model is stored before CreateGround reads its orientation;
				// m_initialized is then set so ComputeZone will run.
				_occupancyZoneCreated = false;
				_model = model;
				m_initialized = true;
				// Only the y of the first vector is used, to lower the object by half of it
				// (38.9143 / 2 ≈ 19.457); the second is the element size in grid cells.
				CreateGround(new Vector2(-77.81181f, 38.9143f), new Vector2(model.WidthToSave, model.HeightToSave));
				worldPosition = worldPositionSaved;
				name = "ExteriorPlan";
				// The texture arrives later in OnLoadingTexComplete, which needs graphicObject,
				// already set by CreateGround.
				ResUtils.LoadResource(bundleLoader,  gameObject, OnLoadingTexComplete);
		        break;
		}
	}
	
	/// <summary>
	/// Builds a quad whose corners are the world positions of grid cells (0,0), (w,0), (w,h) and
	/// (0,h), covered by triangles 0-1-2 and 2-3-0; e.g. a 4x2 element spans cells (0,0) to (4,2).
	/// </summary>
	private void CreateGround(Vector2 sizeTile, Vector2 elemSize)
	{
		// 3D Plane
		GameObject _plane = new GameObject("DecorPlane");
		MeshFilter mf = _plane.AddComponent<MeshFilter>();
		
		Mesh mesh = new Mesh();
		Vector3[] newVertices = new Vector3[4];
		// The int casts truncate fractional sizes, so a width of 3.7 spans 3 cells.
		newVertices[1] = Utils.getWorldPositionFromQuarter(0, 0);
		newVertices[2] = Utils.getWorldPositionFromQuarter((int)elemSize.x, 0);
		newVertices[3] = Utils.getWorldPositionFromQuarter((int)elemSize.x, (int)elemSize.y);
		newVertices[0] = Utils.getWorldPositionFromQuarter(0, (int)elemSize.y);
		mesh.vertices = newVertices;
		
		int[] newTriangles = new int[6];
		newTriangles[0] = 0;
		newTriangles[1] = 1;
		newTriangles[2] = 2;
		newTriangles[3] = 2;
		newTriangles[4] = 3;
		newTriangles[5] = 0;
		mesh.triangles = newTriangles;
		
		Vector3[] newNormals = new Vector3[4];
		newNormals[0] = -Vector3.forward;
		newNormals[1] = -Vector3.forward;
		newNormals[2] = -Vector3.forward;
		newNormals[3] = -Vector3.forward;
		mesh.normals = newNormals;
		
		Vector2[] newUv = new Vector2[4];
		newUv[0] = new Vector2(0f,0f);
		newUv[1] = new Vector2(0f,1f);
		newUv[2] = new Vector2(1f,1f);
		newUv[3] = new Vector2(1f,0f);
		mesh.uv = newUv; 
		
		mesh.RecalculateBounds();
		mf.mesh = mesh;
		_plane.AddComponent<MeshRenderer>();
		
		// Material with Unlit Texture + Same Scale
		Material mat = new Material(Shader.Find("Unlit/Texture"));
		// Tiling is half the cell count per axis, so a 4x2 element repeats the 0..1 UVs 2 by 1
		// times.
		mat.mainTextureScale = new Vector2(elemSize.x/2, elemSize.y/2);
		_plane.renderer.material = mat;
		
		// With the value passed from SetElement, y drops by about 19.457 units.
		transform.position = new Vector3(transform.position.x, transform.position.y - (sizeTile.y/2.0f), -1000.0f); // align on bottom of both entrance door
		
		graphicObject = _plane;
		
		// Each renderer gets a MeshCollider and a Rooter pointing back to this element; the new
		// plane has no children, so only its own renderer is found.
		Renderer[] rendererComponents = graphicObject.GetComponentsInChildren<Renderer>(true);
		foreach(Renderer component in rendererComponents)
		{
			MeshCollider mesh_collider = component.gameObject.AddComponent<MeshCollider>();
			component.gameObject.AddComponent<Rooter>().rootElement = this;
		}
		
		// Orientation is applied as a mirror by sign of local scale, keeping magnitudes: front2
		// flips y, back1 flips x, back2 flips both, front1 flips neither; an unknown string leaves
		// the scale as is.
		switch(_model.GetOrientation()){
		    case "front2":
			     graphicObject.transform.localScale = new Vector3(Mathf.Abs(graphicObject.transform.localScale.x), -Mathf.Abs(graphicObject.transform.localScale.y), graphicObject.transform.localScale.z);
				break;
			case "back1":
				 graphicObject.transform.localScale = new Vector3(-Mathf.Abs(graphicObject.transform.localScale.x), Mathf.Abs(graphicObject.transform.localScale.y), graphicObject.transform.localScale.z);
				break;
			case "back2":
				 graphicObject.transform.localScale = new Vector3(-Mathf.Abs(graphicObject.transform.localScale.x), -Mathf.Abs(graphicObject.transform.localScale.y), graphicObject.transform.localScale.z);
				break;
			case "front1":
				 graphicObject.transform.localScale = new Vector3(Mathf.Abs(graphicObject.transform.localScale.x), Mathf.Abs(graphicObject.transform.localScale.y), graphicObject.transform.localScale.z);
			   break;
		}
		// Layer 9 is the scene layer that SwitchToOusideScene also sets.
		Utils.SetLayerRecursively(this.gameObject, 9);
	}
	
	/// <summary>
	/// Builds an upright transparent quad between two grid cells, parented under this transform at
	/// z -1500 and tiled size times across; it also becomes graphicObject. Its height is height ×
	/// 38.9143 × 1.5, so height 2 gives about 116.74 units.
	/// </summary>
	private void CreateFence(Vector2 startPosFence, Vector2 endPosFence, uint size, float height, Texture texture)
	{
		// Subtracting -19.452953 adds that amount to x; each cell position is looked up twice.
		Vector3 localPositionStart = new Vector3(Utils.getWorldPositionFromQuarter((int)startPosFence.x, (int)startPosFence.y).x - -19.452953f, Utils.getWorldPositionFromQuarter((int)startPosFence.x, (int)startPosFence.y).y - 29.185724f, -1500.0f);
		Vector3 localPositionEnd = new Vector3(Utils.getWorldPositionFromQuarter((int)endPosFence.x, (int)endPosFence.y).x - -19.452953f, Utils.getWorldPositionFromQuarter((int)endPosFence.x, (int)endPosFence.y).y - 29.185724f, -1500.0f);
		
		// 3D Plane
		GameObject _plane = new GameObject("Fences");
		_plane.transform.parent = transform;
		MeshFilter mf = _plane.AddComponent<MeshFilter>();
		
		Mesh mesh = new Mesh();
		Vector3[] newVertices = new Vector3[4];
		newVertices[0] = new Vector3(localPositionStart.x, localPositionStart.y, localPositionStart.z);
		newVertices[1] = new Vector3(localPositionStart.x, localPositionStart.y + (height * 38.9143f * 1.5f), localPositionStart.z);
		// All four vertices take the start z, so the quad stays flat in z.
		newVertices[2] = new Vector3(localPositionEnd.x, localPositionEnd.y + (height * 38.9143f * 1.5f), localPositionStart.z);
		newVertices[3] = new Vector3(localPositionEnd.x, localPositionEnd.y, localPositionStart.z);
		mesh.vertices = newVertices;
		
		int[] newTriangles = new int[6];
		mesh.subMeshCount = 1;
		newTriangles[0] = 2;
		newTriangles[1] = 0;
		newTriangles[2] = 1;
		newTriangles[3] = 0;
		newTriangles[4] = 2;
		newTriangles[5] = 3;
		mesh.SetTriangles(newTriangles, 0);
		
		Vector3[] newNormals = new Vector3[4];
		newNormals[0] = Vector3.left;
		newNormals[1] = Vector3.left;
		newNormals[2] = Vector3.left;
		newNormals[3] = Vector3.left;
		mesh.normals = newNormals;
		
		Vector2[] newUv = new Vector2[4];
		newUv[0] = new Vector2(0f,0f);
		newUv[1] = new Vector2(0f,1f);
		newUv[2] = new Vector2(1f,1f);
		newUv[3] = new Vector2(1f,0f);
		mesh.uv = newUv; 
		
		mesh.RecalculateBounds();
		mf.mesh = mesh;
		_plane.AddComponent<MeshRenderer>();
		
		// Material with Unlit Texture + Same Scale
		Material mat = new Material(Shader.Find("Unlit/Transparent"));
		mat.mainTextureScale = new Vector2(size, 1);
		_plane.renderer.material = mat;
		
		graphicObject = _plane;
		
		Renderer[] rendererComponents = graphicObject.GetComponentsInChildren<Renderer>(true);
		foreach(Renderer component in rendererComponents)
		{
			MeshCollider mesh_collider = component.gameObject.AddComponent<MeshCollider>();
			component.gameObject.AddComponent<Rooter>().rootElement = this;
		}
		
		Utils.SetLayerRecursively(this.gameObject, 9);
		
	}
	
	/// <summary>
	/// The first load assigns loader.texture to _MainTex and keeps it; later loads, such as from
	/// SetTexture, copy image data into that same Texture2D, so the material is not reassigned.
	/// </summary>
	private void OnLoadingTexComplete(ObjectLoader loader)
	{
		if(_texturePlane == null)
		{
			_texturePlane = loader.texture;
			graphicObject.renderer.material.SetTexture("_MainTex", _texturePlane);
		}
		else
		{
			loader.LoadImageIntoTexture (_texturePlane);
		}
	}
	
	/// <summary>
	/// Returns true only when the mode actually changes. Leaving edit mode fails, and the element
	/// stays in edit mode, if checkEditionZone rejects _currentZonePosition.
	/// </summary>
	public override bool setEditionMode(bool p_editionMode)
	{
		bool res = false;
		if(p_editionMode == true && editionMode == false)//turn on mode edition
		{
			_originPos = _model.position;
			// With no _movieClip the saved state is an empty string.
			_originState = _movieClip != null ? _movieClip.CurrentStateName : string.Empty;
			
			int maxSize = (int)Mathf.Max(width, height);
			// Both grids are square with side max(width, height), e.g. 3x5 gives 5x5, so the
			// [ki,kj] indexes used in ComputeZone stay in range.
			_editionZone = new KeyValuePair<GameObject, Vector2>[maxSize, maxSize];
			_occupancyZone = new Vector2[maxSize, maxSize];
			
			CreateOccupancyZone();
			
			m_editionMode = p_editionMode;
			res = true;
			
			SwitchToGUIOutsideScene();
			
			//keep same position
			Vector3 newPosition = GUIManager.Instance.GUICamera.ScreenToWorldPoint(Main.Instance.cursor.GetScreenPosition());
			newPosition.z = worldPosition.z;
			worldPosition = newPosition;
			
		}
		else if(p_editionMode == false && editionMode == true)//turn off mode edition
		{
			// Ground elements always pass this check, so they can be dropped anywhere.
			if( checkEditionZone(_currentZonePosition) == true)
			{
				//updating model
				if (_currentZonePosition != _model.position)
				{
					_model.position = _currentZonePosition;
				}
				
				
				DestroyOccupancyZone();
				m_editionMode = p_editionMode;
				// Runs after the occupancy zone is destroyed and the flag is cleared, placing the
				// element at the saved model position.
				SwitchToOusideScene(_model.position);
				res = true;
				
				//reset position
				Scale = Vector3.one;
				graphicObject.transform.localPosition = Vector3.zero;
				_originPos = DEFAULT_POS;
				_originState = _model.GetOrientation();
				
				//log action
				if (itemModel.itemTypeId != 101)//UNDERGROUND
				{
					// Item type 101 skips this log; every other type records the drop position and
					// orientation.
					ActionLoggerManager.instance.AddAction(new PutOnFloorLog(ElemModel, new Vector2(_model.position.x, _model.position.y), Orientation));
				}
			}
			else
			{
				res = false;
			}
		}
		return res;
	}
	
	/// <summary>
	/// Moves the element into the game scene. The message is sent after reparenting, so it travels
	/// up the scene hierarchy; no receiver is required.
	/// </summary>
	protected void SwitchToOusideScene(Vector2 positionGrid)
	{
		_layer = 9;
		Utils.SetLayerRecursively(gameObject, _layer);
		transform.parent = Main.Instance.parentGameScene;
		position = positionGrid;
		SendMessageUpwards("AddOutside", this, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Moves the element under the GUI parent. "RemoveOutside" is sent before reparenting, so it
	/// still reaches scene-side ancestors. The position is offset by the main camera x and y; e.g.
	/// (500,300,-1000) with the camera at (200,100) gives (300,200,-1000).
	/// </summary>
	protected void SwitchToGUIOutsideScene()
	{
		_layer = 12;
		Utils.SetLayerRecursively(this.gameObject, _layer);
		SendMessageUpwards ( "RemoveOutside",this , SendMessageOptions.DontRequireReceiver );
		
		Vector3 tempPosition = transform.localPosition;
		Vector3 cameraPos = new Vector3(Main.Instance.mainCamera.transform.position.x, Main.Instance.mainCamera.transform.position.y, 0);
		Vector3 res = tempPosition - cameraPos;
		
		_parent = Main.Instance.parentGUI;
		transform.parent = _parent;
		worldPosition = res;
	}
	
	
	/// <summary>
	/// Writes orientation-adjusted cells into _occupancyZone and unrotated cells into _editionZone,
	/// keeping each marker object. Before initialization it returns without updating
	/// _currentZonePosition.
	/// </summary>
	public override void ComputeZone(Vector2 position)
	{
		if( !m_initialized )
		{
			return;
		}
		
		_currentZonePosition = position;//cool because it will always be the top left corner!
		
		for(int ki=0; ki<(int)width; ++ki)
		{
			for(int kj=0; kj<(int)height; ++kj)
			{
				Vector2 computration = new Vector2(ki,kj);
				
				// Only ground elements remap offsets. Cell (2,1) becomes (-2,-1) for front2,
				// (-1,-2) for back2 and (1,2) for back1; front1 keeps it.
				if (itemModel.decorType == ItemModel.TYPE_DECOR.ELEMENT_SOL)
				{
					if (Orientation == "front2")	//SYMETRIC +X
					{
						computration = -computration;
					}
					else if (Orientation == "back2")//SYMETRIC +X +OX
					{
						float tmp = computration.x;
						computration.x = -computration.y;
						computration.y = -tmp;
					}
					else if (Orientation == "back1")//SYMETRIC -OX
					{
						float tmp = computration.x;
						computration.x = computration.y;
						computration.y = tmp;
					}
				}
				
				_occupancyZone[ki,kj] = _currentZonePosition + computration;
				//update edition zone
				GameObject temp = _editionZone[ki, kj].Key;
				_editionZone[ki, kj] = new KeyValuePair<GameObject, Vector2>(temp, _currentZonePosition + new Vector2(ki, kj));
			}
		}
	}
	
	/// <summary>
	/// Ground elements pass without recomputing the zone. Otherwise each marker cell is free only
	/// if no quarter is found there.
	/// </summary>
	protected override bool checkEditionZone(Vector2 checkPosition)
	{
		if (itemModel.decorType == ItemModel.TYPE_DECOR.ELEMENT_SOL)
		{
			return true;
		}
		
		ComputeZone(checkPosition);
		
		if (!m_initialized || !_occupancyZoneCreated)
		{
			return false;
		}
		
		bool res = true;
		Quarter quarter = null;
		
		for(int ki=0; ki<(int)width; ++ki)
		{
			for(int kj=0; kj<(int)height; ++kj)
			{
				KeyValuePair<GameObject, Vector2> quarterPos = _editionZone[ki, kj];
				
				quarter = null;
				
				// Cells without a marker object are skipped and count as free.
				if (quarterPos.Key == null)
				{
					continue;
				}
				
				if (Main.Instance != null)
				{
					// With no Main.Instance, quarter stays null and the cell counts as free.
					quarter = Main.Instance.getQuarterAt(quarterPos.Value);
				}
				
				// The loop does not stop on the first clash, so every marker is still recolored.
				res = res && quarter == null;
				
				if (quarter == null)
				{
					quarterPos.Key.renderer.material.color = Const.GOOD_ZONE_COLOR;
				}
				else
				{
					quarterPos.Key.renderer.material.color = Const.WRONG_ZONE_COLOR;
				}
			}
		}
		
		return res;
	}
	
	/// <summary>
	/// Ground elements cycle front1 → front2 → back1 → back2 → front1, with the same mirror mapping
	/// as CreateGround; an unknown orientation changes nothing. In edit mode the zone is rebuilt
	/// and rechecked so marker colors follow the new shape.
	/// </summary>
	public override void rotate()
	{
		if (_model.itemModel.decorType == ItemModel.TYPE_DECOR.ELEMENT_SOL)
		{
			switch (_model.GetOrientation())
			{
			case "front1":
				_model.SetOrientation("front2");
				graphicObject.transform.localScale = new Vector3(Mathf.Abs(graphicObject.transform.localScale.x), -Mathf.Abs(graphicObject.transform.localScale.y), graphicObject.transform.localScale.z);
				break;
			case "front2":
				_model.SetOrientation("back1");
				graphicObject.transform.localScale = new Vector3(-Mathf.Abs(graphicObject.transform.localScale.x), Mathf.Abs(graphicObject.transform.localScale.y), graphicObject.transform.localScale.z);
				break;
			case "back1":
				_model.SetOrientation("back2");
				graphicObject.transform.localScale = new Vector3(-Mathf.Abs(graphicObject.transform.localScale.x), -Mathf.Abs(graphicObject.transform.localScale.y), graphicObject.transform.localScale.z);
				break;
			case "back2":
				_model.SetOrientation("front1");
				graphicObject.transform.localScale = new Vector3(Mathf.Abs(graphicObject.transform.localScale.x), Mathf.Abs(graphicObject.transform.localScale.y), graphicObject.transform.localScale.z);
				break;
			}
			
			if (m_editionMode)
			{
				DestroyOccupancyZone();
				CreateOccupancyZone();
				checkEditionZone(_currentZonePosition);
			}
		}
		else
		{
			base.rotate();
		}
	}
	
	public override bool move(Vector2 newGroundPosition)
	{
		// Stored before the base move so a later rotate or setEditionMode checks the latest spot.
		_currentZonePosition = newGroundPosition;
		return base.move(newGroundPosition);
	}
	
	#region Public Functions
	
	public void SetTexture(ItemModel item)
	{
		// The check uses itemModel as it is before _model.itemModel is replaced by item.
		if (itemModel.itemTypeId == 105 &&
			itemModel.decorType == ItemModel.TYPE_DECOR.ELEMENT_SOL)
		{
			_model.itemModel = item;
			// Each call adds another ObjectLoader, whose result reaches OnLoadingTexComplete.
			ObjectLoader loader = gameObject.AddComponent<ObjectLoader>();
			WwwRes www = ObjectFactory.instance.GetTexturePng("3d/android/textures/", itemModel.nameResources);
			loader.SetParams(www, string.Empty, typeof(Texture), OnLoadingTexComplete, null);
		}

	}
	
	/// <summary>
	/// Uses the same orientation mapping as ComputeZone but anchors at position, not
	/// _currentZonePosition; e.g. a 2x1 front2 element at (10,10) gives (10,10) and (9,10).
	/// </summary>
	public List<Vector2> PositionInsideElement()
	{
		List<Vector2> listPositions = new List<Vector2>();
		Vector2 computration;
		for(int ki=0; ki<(int)width; ++ki)
		{
			for(int kj=0; kj<(int)height; ++kj)
			{
				computration = new Vector2(ki,kj);
				
				if (itemModel.decorType == ItemModel.TYPE_DECOR.ELEMENT_SOL)
				{
					if (Orientation == "front2")	//SYMETRIC +X
					{
						computration = -computration;
					}
					else if (Orientation == "back2")//SYMETRIC +X +OX
					{
						float tmp = computration.x;
						computration.x = -computration.y;
						computration.y = -tmp;
					}
					else if (Orientation == "back1")//SYMETRIC -OX
					{
						float tmp = computration.x;
						computration.x = computration.y;
						computration.y = tmp;
					}
				}
				
				listPositions.Add(position + computration);
			}
		}
		return listPositions;
	}
	
	public Vector2 GetOccupationZonePosition()
	{
		// Last value set by ComputeZone or move.
		return _currentZonePosition;
	}
	#endregion
	
}
