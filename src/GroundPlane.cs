/*
 * Builds a room's floor as one textured quad and swaps its texture. SetGroundValue creates the
 * mesh, renderer, material and collider, then loads the texture through the stored loader;
 * OnLoadingComplete applies it and sets isComplete. ChangeTexture and RestoreOldItem load a
 * texture through an ObjectLoader and swap the item model. The previous model is kept in
 * _oldItemModel so it can be restored.
 */
using UnityEngine;

public class GroundPlane : Element
{
	protected Transform _groundPlane;
	protected ResParam _loader;
	protected Texture2D	_texturePlane;
	protected ItemModel _oldItemModel;
	protected bool _isComplete = false;
	
	public GroundPlane()
	{
	}

	public override void SetElement(uint id, ElementModel model, Transform parent, ResParam bundleLoader, params object[] parameters)
	{
		// The base setup gets no loader; the loader is kept so SetGroundValue can fetch the
		// texture after the mesh exists.
		base.SetElement(id, model, parent, null);
		_loader = bundleLoader;
		_oldItemModel = model.itemModel;
	}
	
	public void SetGroundValue(Vector3 minPositionX, Vector3 minPositionY, Vector3 maxPositionX, Vector3 maxPositionY, Vector2 sizeTile,Vector2 roomSize)
	{
		_isComplete = false;
		// The mesh and material must exist before loading, since OnLoadingComplete writes into the
		// renderer's material.
		CreateGround(minPositionX, minPositionY, maxPositionX, maxPositionY, sizeTile, roomSize);
		ResUtils.LoadResource(_loader, gameObject, OnLoadingComplete);
	}
	
	// create a ground plane for this room
	private void CreateGround(Vector3 minPositionX, Vector3 minPositionY, Vector3 maxPositionX, Vector3 maxPositionY, Vector2 sizeTile,Vector2 roomSize)
	{
		// create plane
		GameObject planeObject = gameObject;
		
		MeshFilter meshFilter = planeObject.AddComponent<MeshFilter>();
		
		Mesh mesh = new Mesh();
		
		// Vertices
		Vector3[] vertices = new Vector3[4];
		// Each corner comes from one extreme room position, shifted by one tile size along one
		// axis: the min X point moves right, max Y up, max X left and min Y down.
		vertices[0] = new Vector3(minPositionX.x + sizeTile.x, minPositionX.y, 0.0f);
		vertices[1] = new Vector3(maxPositionY.x, maxPositionY.y + sizeTile.y, 0.0f);
		vertices[2] = new Vector3(maxPositionX.x - sizeTile.x, maxPositionX.y, 0.0f);
		vertices[3] = new Vector3(minPositionY.x, minPositionY.y - sizeTile.y, 0.0f);
		mesh.vertices = vertices;
		
		// Triangles
		int[] triangles = new int[6];
		// Two triangles, 0-1-2 and 2-3-0, cover the quad.
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
			     
		triangles[3] = 2;
		triangles[4] = 3;
		triangles[5] = 0;
		mesh.triangles = triangles;
		
		// Normal
		Vector3[] normals = new Vector3[4];
		normals[0] = -Vector3.forward;
		normals[1] = -Vector3.forward;
		normals[2] = -Vector3.forward;
		normals[3] = -Vector3.forward;
		mesh.normals = normals;
		
		// UV Mapping
		Vector2[] uv = new Vector2[4];
		uv[0] = new Vector2(0.0f, 0.0f);
		uv[1] = new Vector2(0.0f, 1.0f);
		uv[2] = new Vector2(1.0f, 1.0f);
		uv[3] = new Vector2(1.0f, 0.0f);
		mesh.uv = uv;

		// recalculate bound		
		mesh.RecalculateBounds();
		
		meshFilter.mesh = mesh;
		
		planeObject.AddComponent<MeshRenderer>();
		
		Material mat = new Material(Shader.Find("Unlit/Texture"));
		// The texture repeats once per two room units on each axis, truncated: a room size of 7 by
		// 4 gives a scale of 3 by 2.
		mat.mainTextureScale = new Vector2((int)(roomSize.x/2),(int)(roomSize.y/2));

		planeObject.renderer.material = mat;
		
		MeshCollider collider = planeObject.AddComponent("MeshCollider") as MeshCollider;
		// Cleared before the assignment so the collider picks up the newly built mesh.
		collider.sharedMesh = null;
		collider.sharedMesh = mesh;
		
		planeObject.gameObject.layer = 8;
		
		_groundPlane = planeObject.transform;
		// Lowers the plane by half a tile and sets its depth to 3.
		_groundPlane.position = new Vector3(_groundPlane.transform.position.x, _groundPlane.transform.position.y - sizeTile.y / 2.0f, 3.0f);
	}
	
	// callback called when the mc of the plane is charged
	private void OnLoadingComplete(ObjectLoader loader)
    {
        _texturePlane = (Texture2D)loader.texture;
		// Repeat wrapping works with the texture scale set in CreateGround, so the texture tiles
		// across the floor.
		_texturePlane.wrapMode = TextureWrapMode.Repeat;
		transform.renderer.material.SetTexture("_MainTex", _texturePlane);
		// Removes the loader component once its texture has been taken.
		Destroy(loader);
		_isComplete = true;
    }
	
	public void RestoreOldItem()
	{
		if (_oldItemModel != null)
		{	
			_isComplete = false;
			ObjectLoader objLoader = gameObject.GetComponent<ObjectLoader>();
        	// Any loader already attached is stopped before a new one is added for the old
        	// texture.
        	if (objLoader != null)objLoader.Stop();
			
			WwwRes res =ObjectFactory.instance.GetTexturePng("3d/android/textures/", _oldItemModel.nameResources);
			objLoader = gameObject.AddComponent<ObjectLoader>();
       		objLoader.SetParams(res, string.Empty, typeof(Texture), OnLoadingComplete, null, null);
			
			_model.itemModel = _oldItemModel;
			// The room's floor item id follows the restored model.
			Main.Instance.GetRoom(roomId).floorItemId = _model.itemModel.id;
		}
	}
	
	public void ChangeTexture(WwwRes loader, ElementModel newElemModel)
	{
		_isComplete = false;
        ObjectLoader objLoader = gameObject.AddComponent<ObjectLoader>();
        objLoader.SetParams(loader, string.Empty, typeof(Texture), OnLoadingComplete, null, null);
		// The current model is kept so RestoreOldItem can go back to it.
		_oldItemModel = _model.itemModel;
		
		// set new itemModel
		_model.itemModel = newElemModel.itemModel;
		
		// Items still to be bought go to purchase confirmation; otherwise the change is logged as
		// an action.
		if(newElemModel.yetToBuy)
		{
			Main.Instance.AskConfirmBuy(this, newElemModel);
		}

		else {
			// send action to server
			ActionLoggerManager.instance.AddAction(new ChangeGroundPaintLog(roomId, _model,1, newElemModel.itemModel.isLovePrice,
			                                                                          Main.Instance.Player.Money, Main.Instance.Player.LovePoints, false, 0, ShopModel.TYPE_SHOP2.SHOP_NONE));
		}
	}
	
	public bool isComplete
	{
		get{
			return _isComplete;
		}
	}
}
