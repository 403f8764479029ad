/*
 * Builds scene content and caches remote resources. Loader URLs get a revision suffix from tables
 * that InitRevisionList fills, so it must run first or names carry no revision. Loaders are shared
 * through three caches keyed by revision name, with a count of users: the Get*Loader methods add a
 * use, SaveBundle releases one, Retry swaps a failed loader for a new one, and FixedUpdate
 * disposes loaders idle for 30 seconds. The create* methods pick folder, resource kind and
 * component from the item model and hand a ResParam or loader to the new component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Added as a component by the instance getter, so FixedUpdate runs every physics step and sweeps
/// idle loaders for as long as the host object lives.
/// </summary>
public class ObjectFactory : MonoBehaviour
{
	/// <summary>
	/// One cached loader. It is a struct, so every method reads a copy, changes it and writes it
	/// back under the same key; changing the copy alone would not reach the cache.
	/// </summary>
	private struct WWWCount
	{
		public WwwRes loader;

		/// <summary>
		/// Holds the Time.time of the last request or release, not a count. GetKeyToDelete compares
		/// it with the current time to find entries idle for over 30 seconds.
		/// </summary>
		public float count;

		/// <summary>
		/// Number of callers holding the loader. Each Get*Loader hit adds one, and SaveBundle or
		/// Retry remove one, never below zero.
		/// </summary>
		public int nbUse;
	}

	private const string HUD_HEADER = "hud_header";

	private const string HUD_FOOTER = "huf_footer";

	/// <summary>
	/// Extension for which GetRevisionName looks up revisions when bundles, textures, sounds and
	/// previews are requested.
	/// </summary>
	public const string ASSET_BUNDLE_EXTENSION = ".unity3d";

	public const string PNG_EXTENSION = ".png";

	/// <summary>
	/// Loaders for bundles, textures and XML or zip files, keyed by the revision name (name,
	/// optional _r suffix, extension). The folder is not part of the key, so one name requested
	/// under two folders returns the loader that was created first.
	/// </summary>
	private Dictionary<string, ObjectFactory.WWWCount> _gameObjectsList;

	/// <summary>
	/// Preview loaders from GetPreviewPng; kept apart from _gameObjectsList so the same revision
	/// name can live in both.
	/// </summary>
	private Dictionary<string, ObjectFactory.WWWCount> _previewList;

	/// <summary>
	/// Sound loaders from GetSoundLoader, keyed the same way.
	/// </summary>
	private Dictionary<string, ObjectFactory.WWWCount> _soundList;

	/// <summary>
	/// Revision numbers keyed by the file name plus extension without any folder, for every type
	/// not matched by a more specific table.
	/// </summary>
	private Dictionary<string, int> _revisionGameObject;

	/// <summary>
	/// Revisions for the "objects-low" type, which GetSceneElementBundle uses on devices with low
	/// memory.
	/// </summary>
	private Dictionary<string, int> _revisionGameObjectLow;

	/// <summary>
	/// Revisions for the "preview" type.
	/// </summary>
	private Dictionary<string, int> _revisionPreview;

	/// <summary>
	/// Revisions shared by the "audio_sounds" and "audio_musics" types.
	/// </summary>
	private Dictionary<string, int> _revisionSound;

	/// <summary>
	/// Old loaders that Retry replaced while other callers still held them. Each stays until
	/// SaveBundle or Retry brings its count to zero and disposes it; FixedUpdate does not sweep
	/// this table.
	/// </summary>
	private Dictionary<string, ObjectFactory.WWWCount> _retryList;

	/// <summary>
	/// Number of character models placed so far; it only grows and sets the x offset of the next
	/// model.
	/// </summary>
	private int _CharacterModelsCount;

	private static ObjectFactory _instance;

    /// <summary>
    /// Created lazily as a component on Main.Instance's GameObject. Returns null while
    /// Main.Instance or its GameObject is missing; a later call then tries again.
    /// </summary>
    public static ObjectFactory instance
	{
		get
		{
			if (ObjectFactory._instance == null && Main.Instance != null && Main.Instance.gameObject != null)
			{
				ObjectFactory._instance = Main.Instance.gameObject.AddComponent<ObjectFactory>();
			}
			return ObjectFactory._instance;
		}
	}

	/// <summary>
	/// Unity builds the component through AddComponent, which runs this constructor, so the caches
	/// exist before any loader is requested.
	/// </summary>
	public ObjectFactory()
	{
		this._gameObjectsList = new Dictionary<string, ObjectFactory.WWWCount>();
		this._previewList = new Dictionary<string, ObjectFactory.WWWCount>();
		this._soundList = new Dictionary<string, ObjectFactory.WWWCount>();
		this._retryList = new Dictionary<string, ObjectFactory.WWWCount>();
		this._revisionGameObject = new Dictionary<string, int>();
		this._revisionGameObjectLow = new Dictionary<string, int>();
		this._revisionPreview = new Dictionary<string, int>();
		this._revisionSound = new Dictionary<string, int>();
	}

	/// <summary>
	/// Each child gives a name, a rev number and a type. The type picks one of four tables, with
	/// the same rules as GetRevisionName. int.Parse throws on a rev that is not a whole number and
	/// stops the loop there.
	/// </summary>
	public void InitRevisionList(XMLNode xml)
	{
		string resName = string.Empty;
		int revision = 0;
		string resType = string.Empty;
		foreach (XMLNode child in xml.children)
		{
			resName = child.attributes["name"];
			revision = int.Parse(child.attributes["rev"]);
			resType = child.attributes["type"];
			Dictionary<string, int> revisions;
			if (resType == "preview")
			{
				revisions = this._revisionPreview;
			}
			else if (resType == "audio_sounds" || resType == "audio_musics")
			{
				revisions = this._revisionSound;
			}
			else if (resType == "objects-low")
			{
				revisions = this._revisionGameObjectLow;
			}
			else
			{
				revisions = this._revisionGameObject;
			}
			// A name listed twice for one table is logged as an error, and the higher revision is
			// kept. With rev 3 and then rev 5 the entry holds 5; with 5 and then 3 it stays 5.
			if (revisions.ContainsKey(resName))
			{
				Debug.LogError("Name " + resName + " twice in " + resType);
				if (revisions[resName] < revision)
				{
					revisions[resName] = revision;
				}
			}
			else
			{
				revisions.Add(resName, revision);
			}
		}
	}

	/// <summary>
	/// Passes true as startPlay, so every loader in this class is created the same way.
	/// </summary>
	private WwwRes GetLoader(string path)
	{
		bool startPlay = true;
		return WwwRes.Load(path, startPlay);
	}

	/// <summary>
	/// Builds the file name that is requested. The revision is looked up by the part after the last
	/// slash plus the extension, but the returned name keeps the folder prefix. Example: key
	/// "perso/hair_02", ".unity3d", table entry "hair_02.unity3d" = 5 gives
	/// "perso/hair_02_r5.unity3d"; with no entry it gives "perso/hair_02.unity3d".
	/// </summary>
	public string GetRevisionName(string key, string extension, string type = "")
	{
		Dictionary<string, int> revisions;
		// Unknown types, including empty and "3d", fall through to the general object table.
		if (type == "preview")
		{
			revisions = this._revisionPreview;
		}
		else if (type == "audio_sounds" || type == "audio_musics")
		{
			revisions = this._revisionSound;
		}
		else if (type == "objects-low")
		{
			revisions = this._revisionGameObjectLow;
		}
		else
		{
			revisions = this._revisionGameObject;
		}
		string revisionName = key;
		if (key.LastIndexOf("/") != -1)
		{
			// revisionName still holds the full key here, so the slash position measured on it is
			// also valid for key.
			key = key.Substring(revisionName.LastIndexOf("/") + 1);
		}
		key += extension;
		if (revisions.ContainsKey(key))
		{
			revisionName = string.Concat(new string[]
			{
				revisionName,
				"_r",
				revisions[key].ToString()
			});
		}
		revisionName += extension;
		return revisionName;
	}

	/// <summary>
	/// Sends the request to the loader method for its resource type. An unknown type is logged and
	/// gives null.
	/// </summary>
	public WwwRes GetResLoader(ResParam resConfig)
	{
		WwwRes result = null;
		switch (resConfig.Type)
		{
		case ResType.GameObject:
			result = this.GetBundleLoader(resConfig.Path, resConfig.Name, string.Empty);
			break;
		case ResType.SceneElement:
			result = this.GetSceneElementBundle(resConfig.Path, resConfig.Name);
			break;
		case ResType.TexturePng:
			result = this.GetTexturePng(resConfig.Path, resConfig.Name);
			break;
		case ResType.PreviewPng:
			result = this.GetPreviewPng(resConfig.Path, resConfig.Name, resConfig.PreviewType);
			break;
		case ResType.Sound:
			result = this.GetSoundLoader(resConfig.Path, resConfig.Name);
			break;
		default:
			Log.Error(string.Format("Unknown resource type \"{0}\" with path=\"{1}\" and name=\"{2}\"", resConfig.Type, resConfig.Path, resConfig.Name), -1);
			break;
		}
		return result;
	}

	/// <summary>
	/// The type only picks the revision table. Only a new entry is logged. A hit adds a user and
	/// refreshes its time, and the caller must later give the loader back with SaveBundle.
	/// </summary>
	public WwwRes GetBundleLoader(string path, string name, string type = "")
	{
		string revisionName = this.GetRevisionName(name, ".unity3d", type);
		WwwRes wwwRes;
		if (this._gameObjectsList.ContainsKey(revisionName))
		{
			ObjectFactory.WWWCount value = this._gameObjectsList[revisionName];
			value.count = Time.time;
			value.nbUse++;
			wwwRes = value.loader;
			this._gameObjectsList[revisionName] = value;
		}
		else
		{
			// The URL is base address + folder + revision name. For example, folder
			// "objects/android/" and name "chair" with revision 2 gives
			// ".../objects/android/chair_r2.unity3d".
			wwwRes = this.GetLoader(Const.WEB_ADRESS + path + revisionName);
			ObjectFactory.WWWCount entry = default(ObjectFactory.WWWCount);
			entry.count = Time.time;
			entry.loader = wwwRes;
			entry.nbUse = 1;
			this._gameObjectsList.Add(revisionName, entry);
			Log.Print("GetBundleLoader : " + wwwRes.url, 128);
		}
		return wwwRes;
	}

	/// <summary>
	/// On low-memory devices, both the folder and the revision table are swapped for the
	/// "objects-low" versions. The caller's path is then ignored, and the bundle cache is shared
	/// with GetBundleLoader.
	/// </summary>
	public WwwRes GetSceneElementBundle(string path, string name)
	{
		string type = string.Empty;
		if (MobileCapabilities.HasLowMemory)
		{
			type = "objects-low";
			path = "objects-low/android/";
		}
		return this.GetBundleLoader(path, name, type);
	}

	/// <summary>
	/// Despite its name, this requests the ".unity3d" name and caches in _gameObjectsList. A folder
	/// containing "preview/" only switches the revision lookup to the preview table.
	/// </summary>
	public WwwRes GetTexturePng(string path, string nameTex)
	{
		WwwRes result = null;
		string type = string.Empty;
		if (path.Contains("preview/"))
		{
			type = "preview";
		}
		string revisionName = this.GetRevisionName(nameTex, ".unity3d", type);
		ObjectFactory.WWWCount value;
		if (this._gameObjectsList.ContainsKey(revisionName))
		{
			value = this._gameObjectsList[revisionName];
			result = value.loader;
			value.count = Time.time;
			value.nbUse++;
			this._gameObjectsList[revisionName] = value;
		}
		else
		{
			result = this.GetLoader(Const.WEB_ADRESS + path + revisionName);
			value = default(ObjectFactory.WWWCount);
			value.count = Time.time;
			value.nbUse = 1;
			value.loader = result;
			this._gameObjectsList.Add(revisionName, value);
			Log.Print("GetTexturePng : " + result.url, 128);
		}
		return result;
	}

	/// <summary>
	/// The lookup always uses the sound revision table. Loaders are cached in _soundList, which
	/// Retry also picks for URLs containing "audio/android/".
	/// </summary>
	public WwwRes GetSoundLoader(string path, string name)
	{
		string revisionName = this.GetRevisionName(name, ".unity3d", "audio_sounds");
		Dictionary<string, ObjectFactory.WWWCount> soundList = this._soundList;
		WwwRes wwwRes;
		if (soundList.ContainsKey(revisionName))
		{
			ObjectFactory.WWWCount value = soundList[revisionName];
			wwwRes = value.loader;
			value.count = Time.time;
			value.nbUse++;
			soundList[revisionName] = value;
		}
		else
		{
			wwwRes = this.GetLoader(Const.WEB_ADRESS + path + revisionName);
			ObjectFactory.WWWCount entry = default(ObjectFactory.WWWCount);
			entry.count = Time.time;
			entry.loader = wwwRes;
			entry.nbUse = 1;
			soundList.Add(revisionName, entry);
			Log.Print("GetSoundLoader : " + wwwRes.url, 128);
		}
		return wwwRes;
	}

	/// <summary>
	/// The type comes from the caller, so "3d" textures used as previews read the object revision
	/// table. All loaders go to _previewList.
	/// </summary>
	public WwwRes GetPreviewPng(string path, string name, string type)
	{
		string revisionName = this.GetRevisionName(name, ".unity3d", type);
		WwwRes wwwRes;
		if (this._previewList.ContainsKey(revisionName))
		{
			ObjectFactory.WWWCount value = this._previewList[revisionName];
			wwwRes = value.loader;
			value.count = Time.time;
			value.nbUse++;
			this._previewList[revisionName] = value;
		}
		else
		{
			wwwRes = this.GetLoader(Const.WEB_ADRESS + path + revisionName);
			ObjectFactory.WWWCount entry = default(ObjectFactory.WWWCount);
			entry.count = Time.time;
			entry.loader = wwwRes;
			entry.nbUse = 1;
			this._previewList.Add(revisionName, entry);
			Log.Print("GetPreviewPng : " + wwwRes.url, 128);
		}
		return wwwRes;
	}

	/// <summary>
	/// XML resources are fetched as zip files and go through the same cache as any other file.
	/// </summary>
	public WwwRes GetXmlLoader(string name, bool forceReload = false)
	{
		return this.GetFileLoader(name, ".zip", forceReload);
	}

	/// <summary>
	/// forceReload disposes and drops the cached loader before the lookup, so a new request is
	/// made. The cache hit below then cannot match, and a fresh loader is created.
	/// </summary>
	public WwwRes GetFileLoader(string name, string extension, bool forceReload = false)
	{
		string revisionName = this.GetRevisionName(name, extension, string.Empty);
		if (forceReload && this._gameObjectsList.ContainsKey(revisionName))
		{
			if (this._gameObjectsList[revisionName].loader != null)
			{
				this._gameObjectsList[revisionName].loader.Dispose();
			}
			this._gameObjectsList.Remove(revisionName);
		}
		WwwRes wwwRes;
		if (this._gameObjectsList.ContainsKey(revisionName))
		{
			ObjectFactory.WWWCount value = this._gameObjectsList[revisionName];
			wwwRes = value.loader;
			value.count = Time.time;
			value.nbUse++;
			this._gameObjectsList[revisionName] = value;
		}
		else
		{
			// Files come from Const.XML_WEB_PATH, not the asset base address.
			wwwRes = this.GetLoader(Const.XML_WEB_PATH + revisionName);
			// Loaders for the revision list itself are not cached. Each call makes a new one that
			// only the caller holds, and FixedUpdate never disposes it.
			if (name != "resrevisions" && name != "android/resrevisions")
			{
				ObjectFactory.WWWCount entry = default(ObjectFactory.WWWCount);
				entry.loader = wwwRes;
				entry.count = Time.time;
				entry.nbUse = 1;
				this._gameObjectsList.Add(revisionName, entry);
				Log.Print("GetFileLoader : " + wwwRes.url, 128);
			}
		}
		return wwwRes;
	}

	/// <summary>
	/// Type 1 gives a Tile whose item model takes the path as its resource name and item type 1.
	/// Type 2 gives a Quarter. Any other type returns null.
	/// </summary>
	public Element createGround(uint type, Vector2 pos, Transform parent, string path = "texture_item_floor_011")
	{
		Element element = null;
		GameObject gameObject = new GameObject();
		XMLNode itemNode = null;
		// The item model is built from a null XML node, and the fields needed below are then set
		// by hand.
		ElementModel elemModel = new ElementModel(0u, new ItemModel(itemNode), pos, string.Empty, 0, ElementModel.ElemState.NORMAL);
		switch (type)
		{
		case 1u:
			elemModel.itemModel.nameResources = path;
			elemModel.itemModel.itemTypeId = 1u;
			element = gameObject.AddComponent<Tile>();
			(element as Tile).SetElement(0u, elemModel, parent, null, new object[0]);
			break;
		case 2u:
			element = gameObject.AddComponent<Quarter>();
			(element as Quarter).SetElement(0u, elemModel, parent, null, new object[0]);
			break;
		}
		return element;
	}

	/// <summary>
	/// The element model carries roomId, and the floor texture is requested as a PNG-type resource
	/// from the textures folder. SetGroundValue runs after SetElement, so the ground bounds are
	/// given to an element that is already set up.
	/// </summary>
	public Element createGroundPlane(string name, ItemModel model, Transform parent, Vector3 minPositionX, Vector3 minPositionY, Vector3 maxPositionX, Vector3 maxPositionY, Vector2 sizeTile, Vector2 roomSize, uint roomId)
	{
		Element element = null;
		ResParam resConfig = new ResParam(ResType.TexturePng, "3d/android/textures/", model.nameResources, string.Empty);
		GameObject gameObject = new GameObject(name);
		ElementModel elemModel = new ElementModel(0u, model, Vector2.zero, "front1", 0, ElementModel.ElemState.NORMAL);
		elemModel.roomId = roomId;
		element = gameObject.AddComponent<GroundPlane>();
		(element as GroundPlane).SetElement(elemModel.id, elemModel, parent, resConfig, new object[0]);
		(element as GroundPlane).SetGroundValue(minPositionX, minPositionY, maxPositionX, maxPositionY, sizeTile, roomSize);
		return element;
	}

	/// <summary>
	/// Adds three cameras. The game and popup cameras hang from the root, and the portrait camera
	/// hangs from the child named "Model". Without that child the method throws, after the first
	/// two cameras and the portrait object have already been made.
	/// </summary>
	public void InitCharacterCamera(GameObject modelObject)
	{
		GameObject gameCamera = new GameObject("CameraGame");
		gameCamera.AddComponent<Camera>();
		gameCamera.transform.parent = modelObject.transform;
		gameCamera.transform.localPosition = CharacterConstants.CAMERA_GAME_POSITION;
		gameCamera.transform.localEulerAngles = CharacterConstants.CAMERA_GAME_ROTATION;
		GameObject popupCamera = new GameObject("CameraPopup");
		popupCamera.AddComponent<Camera>();
		popupCamera.transform.parent = modelObject.transform;
		popupCamera.transform.localPosition = CharacterConstants.CAMERA_POPUP_POSITION;
		popupCamera.transform.localEulerAngles = CharacterConstants.CAMERA_POPUP_ROTATION;
		GameObject portraitCamera = new GameObject("CameraPortrait");
		portraitCamera.AddComponent<Camera>();
		Transform model = modelObject.transform.Find("Model");
		if (model == null)
		{
			throw new Exception("Model null in InitCharacter Camera");
		}
		portraitCamera.transform.parent = model;
		portraitCamera.transform.localPosition = CharacterConstants.CAMERA_PORTRAIT_POSITION;
		portraitCamera.transform.localEulerAngles = CharacterConstants.CAMERA_PORTRAIT_ROTATION;
	}

	/// <summary>
	/// Every character uses this same base bundle.
	/// </summary>
	public ResParam getCharacterBundle()
	{
		return new ResParam(ResType.GameObject, "3d/android/perso/", "perso_01_mpm_setup", string.Empty);
	}

	/// <summary>
	/// The face morph bundle is named by the item's resource name in the character folder.
	/// </summary>
	public ResParam GetVisageMorph(ItemModel model)
	{
		string resName = model.nameResources;
		return new ResParam(ResType.GameObject, "3d/android/perso/", resName, string.Empty);
	}

	/// <summary>
	/// A player that already has a perfectMan element gets it back unchanged; pos and parent are
	/// then ignored. Otherwise a new Character is built with the shared character bundle.
	/// </summary>
	public Element CreateCharacterElement(PlayerModel player, Vector2 pos, Transform parent)
	{
		if (player.perfectMan != null)
		{
			return player.perfectMan;
		}
		GameObject gameObject = new GameObject();
		Character character = gameObject.AddComponent<Character>();
		ResParam resParam = this.getCharacterBundle();
		character.SetCharacter(player, pos, resParam, parent);
		return character;
	}

    /// <summary>
    /// Needs an object tagged "CharacterModelsScene"; without one FindGameObjectWithTag returns
    /// null and the parenting throws. Each model is raised 50 units and moved 4 more units along
    /// its own x axis than the one before. The third model (count 2) sits 8 units along.
    /// </summary>
    public void InitCharacterModel(GameObject characterModelObject)
	{
		GameObject gameObject = GameObject.FindGameObjectWithTag("CharacterModelsScene");
		// Zeroing happens before parenting, so the model keeps its world origin when it is
		// attached. The 50-unit lift and the x step are then added on top.
		characterModelObject.transform.position = Vector3.zero;
		characterModelObject.transform.localPosition = Vector3.zero;
		characterModelObject.transform.parent = gameObject.transform;
		characterModelObject.transform.position += Vector3.up * 50f;
		characterModelObject.transform.Translate((float)(this._CharacterModelsCount * 4), 0f, 0f);
		this._CharacterModelsCount++;
	}

	/// <summary>
	/// createPlane uses width and height as half sizes, so the plane is 2×width by 2×height. The
	/// MeshCollider picks up the mesh that is already on the MeshFilter.
	/// </summary>
	public GameObject CreateGameObjectPlane(float width, float height, string name = "Plane")
	{
		GameObject gameObject = new GameObject(name);
		MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
		meshFilter.mesh = this.createPlane(width, height);
		gameObject.AddComponent<MeshRenderer>();
		// Reading renderer.material gives the object its own material instance, so the shader
		// change touches only this plane.
		gameObject.renderer.material.shader = Shader.Find("Unlit/Transparent");
		gameObject.AddComponent<MeshCollider>();
		return gameObject;
	}

	/// <summary>
	/// A 672-unit square (half size 336) that shows the render texture through an unlit transparent
	/// shader.
	/// </summary>
	public GameObject createCharacterGamePlane(RenderTexture renderTex)
	{
		GameObject gameObject = new GameObject("CharacterPlane");
		MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
		meshFilter.mesh = this.createPlane(336f);
		gameObject.AddComponent<MeshRenderer>();
		gameObject.renderer.material.SetTexture("_MainTex", renderTex);
		gameObject.renderer.material.shader = Shader.Find("Unlit/Transparent");
		gameObject.AddComponent<MeshCollider>();
		return gameObject;
	}

	/// <summary>
	/// The FX object is parented to the character's graphic object and placed 50 units below its
	/// origin.
	/// </summary>
	public CharacterFX createCharacterFX(Character character)
	{
		GameObject graphicObject = character.graphicObject.gameObject;
		GameObject gameObject = new GameObject("FX");
		CharacterFX characterFX = gameObject.AddComponent<CharacterFX>();
		characterFX.Character = character;
		gameObject.transform.parent = graphicObject.transform;
		gameObject.transform.localPosition = new Vector3(0f, -50f, 0f);
		return characterFX;
	}

	/// <summary>
	/// 512×512 with a 16-bit depth buffer, no mipmaps, clamped edges and bilinear filtering; the
	/// popup texture below has the same settings.
	/// </summary>
	public RenderTexture createCharacGameRenderTexture()
	{
		RenderTexture renderTexture = new RenderTexture(512, 512, 16, RenderTextureFormat.ARGB32);
		renderTexture.anisoLevel = 0;
		renderTexture.useMipMap = false;
		renderTexture.wrapMode = TextureWrapMode.Clamp;
		renderTexture.filterMode = FilterMode.Bilinear;
		return renderTexture;
	}

	public RenderTexture createCharacPopupRenderTexture()
	{
		RenderTexture renderTexture = new RenderTexture(512, 512, 16, RenderTextureFormat.ARGB32);
		renderTexture.anisoLevel = 0;
		renderTexture.useMipMap = false;
		renderTexture.wrapMode = TextureWrapMode.Clamp;
		renderTexture.filterMode = FilterMode.Bilinear;
		return renderTexture;
	}

	/// <summary>
	/// Same settings as the game and popup textures, at 128×128.
	/// </summary>
	public RenderTexture createCharacPortraitRenderTexture()
	{
		RenderTexture renderTexture = new RenderTexture(128, 128, 16, RenderTextureFormat.ARGB32);
		renderTexture.anisoLevel = 0;
		renderTexture.useMipMap = false;
		renderTexture.wrapMode = TextureWrapMode.Clamp;
		renderTexture.filterMode = FilterMode.Bilinear;
		return renderTexture;
	}

	/// <summary>
	/// The corners are (±width, ±height) in the z = 0 plane, in the order bottom-left, top-left,
	/// top-right, bottom-right that createPlaneMeshFromVertices needs.
	/// </summary>
	public Mesh createPlane(float width, float height)
	{
		Vector3[] vertices = new Vector3[4];
		vertices[0] = new Vector3(-width, -height, 0f);
		vertices[1] = new Vector3(-width, height, 0f);
		vertices[2] = new Vector3(width, height, 0f);
		vertices[3] = new Vector3(width, -height, 0f);
		return this.createPlaneMeshFromVertices(vertices);
	}

	public Mesh createPlane(float size)
	{
		return this.createPlane(size, size);
	}

	/// <summary>
	/// Any vertex count other than 4 is logged but still used, and the fixed triangle and UV arrays
	/// below assume four corners.
	/// </summary>
	private Mesh createPlaneMeshFromVertices(Vector3[] vertices)
	{
		if (vertices.Length != 4)
		{
			Debug.LogError("Nb vertices incorrect");
		}
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		// Triangles 0-1-2 and 2-3-0 split the quad along its diagonal. With the corner order from
		// createPlane they wind clockwise when seen from -z, which is the side Unity renders.
		mesh.triangles = new int[]
		{
			0,
			1,
			2,
			2,
			3,
			0
		};
		mesh.normals = new Vector3[]
		{
			-Vector3.forward,
			-Vector3.forward,
			-Vector3.forward,
			-Vector3.forward
		};
		// UVs map each corner to the matching corner of the texture: bottom-left to (0,0) and
		// top-right to (1,1).
		mesh.uv = new Vector2[]
		{
			new Vector2(0f, 0f),
			new Vector2(0f, 1f),
			new Vector2(1f, 1f),
			new Vector2(1f, 0f)
		};
		// Recalculating replaces the normals set above with ones taken from the triangles.
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		mesh.Optimize();
		return mesh;
	}

    /// <summary>
    /// Splits a gain into between 0 and 10 pop effects that each carry a share of the value, with
    /// the sign kept. Each effect starts 0.1 s after the one before it.
    /// </summary>
    public List<PopObject> createPopObject(CharacterConstants.TYPE_GAINS type, Character charac, int totalPopValue, Vector3 startPos, bool isBoost)
	{
		double popCount = 0.0;
		GameObject popContainer;
		GameObject popModel;
		PopObject popObject;
		int sign = (totalPopValue >= 0) ? 1 : -1;
		int absValue = Mathf.Abs(totalPopValue);
		// Five or fewer gives one pop per unit. Larger values give a tenth of the value, with
		// integer division, at least 5 and at most 10. For 37: 37/10 = 3, raised to 5. For 250:
		// 25, cut to 10.
		if (absValue <= 5)
		{
			popCount = (double)absValue;
		}
		else
		{
			popCount = (double)Mathf.CeilToInt((float)(absValue / 10));
			popCount = (double)Mathf.Max((float)popCount, 5f);
		}
		popCount = (double)Mathf.Min((float)popCount, 10f);
		int popValue = 0;
		if (popCount > 0.0)
		{
			// Integer division again. For 37 with 5 pops, 37/5 = 7 each. For 0, popCount is 0 and
			// no pop is made, so the list comes back empty.
			popValue = Mathf.CeilToInt((float)(absValue / (int)popCount));
		}
		List<int> values = new List<int>();
		for (long index = 0L; index < (long)popCount; index += 1L)
		{
			values.Add(popValue * sign);
		}
		// What integer division left over goes onto the first pop. For 37: 37 − 35 = 2, so the
		// values are 9, 7, 7, 7, 7. For −37 they are −9, −7, −7, −7, −7.
		int remainder = absValue - popValue * (int)popCount;
		if (remainder > 0)
		{
			if (values.Count > 0)
			{
				values[0] += remainder * sign;
			}
			else
			{
				popCount += 1.0;
				values.Add(remainder * sign);
			}
		}
		List<PopObject> popObjects = new List<PopObject>();
		uint delayIndex = 0u;
		bool useGoTo = false;
		// Shared through ref with InstantiatePopObjectModel, so the prefab is loaded once and
		// later pops are clones of the first.
		GameObject sharedModel = null;
		for (int i = 0; i < (long)popCount; i++)
		{
			popContainer = new GameObject("FX/FX_FX_pop_mc_fx_pop");
			popModel = this.InstantiatePopObjectModel(type, isBoost, "Models/960x640/FX/FX_FX_pop_mc_fx_pop", ref sharedModel);
			popObject = popContainer.AddComponent<PopObject>();
			popObject.SetParamsGrid(type, charac, popModel, values[i], (float)delayIndex * 0.1f, startPos, isBoost, useGoTo);
			delayIndex += 1u;
			popObjects.Add(popObject);
		}
		return popObjects;
	}

    /// <summary>
    /// With setID the ElementModel constructor without an id is used; otherwise id 0 is passed. The
    /// result is built as a normal element, never as a preview.
    /// </summary>
    public Element createObject(ItemModel itemModel, Vector2 pos, string state, Transform parent = null, bool setID = true)
	{
		ElementModel elemModel;
		if (setID)
		{
			elemModel = new ElementModel(itemModel, pos, state, 0, ElementModel.ElemState.NORMAL);
		}
		else
		{
			elemModel = new ElementModel(0u, itemModel, pos, state, 0, ElementModel.ElemState.NORMAL);
		}
		return this.createObject(elemModel, parent, false);
	}

	/// <summary>
	/// A null model gives null. The GameObject is named after the resource and parented before the
	/// component is chosen by item type id. Each branch builds a ResParam telling the element which
	/// resource to load.
	/// </summary>
	public Element createObject(ElementModel elemModel, Transform parent, bool isPreview = false)
	{
		if (elemModel == null)
		{
			return null;
		}
		ItemModel itemModel = elemModel.itemModel;
		uint id = elemModel.id;
		GameObject gameObject = new GameObject(itemModel.nameResources);
		gameObject.transform.parent = parent;
		Element element = null;
		ResParam resConfig = null;
		switch (itemModel.itemTypeId)
		{
		// Type 105 uses a floor texture for ELEMENT_SOL decor and a scene bundle otherwise. Both
		// go to OutsideObject.
		case 105u:
			if (elemModel.itemModel.decorType == ItemModel.TYPE_DECOR.ELEMENT_SOL)
			{
				resConfig = new ResParam(ResType.TexturePng, "3d/android/textures/", itemModel.nameResources, string.Empty);
			}
			else
			{
				resConfig = new ResParam(ResType.SceneElement, "objects/android/", itemModel.nameResources, string.Empty);
			}
			element = gameObject.AddComponent<OutsideObject>();
			element.isPreview = isPreview;
			(element as OutsideObject).SetElement(id, elemModel, parent, resConfig, new object[0]);
			break;
		// Type 101 builds a RoomEdition with no resource.
		case 101u:
			element = gameObject.AddComponent<RoomEdition>();
			element.isPreview = isPreview;
			(element as RoomEdition).SetElement(id, elemModel, parent, null, new object[0]);
			break;
		case 34u:
			resConfig = new ResParam(ResType.SceneElement, "objects/android/", itemModel.nameResources, string.Empty);
			element = gameObject.AddComponent<DisasterObject>();
			element.isPreview = isPreview;
			(element as DisasterObject).SetElement(id, elemModel, parent, resConfig, new object[0]);
			break;
		default:
			// Wall objects and wall decorations are checked before the box state, so they always
			// load their own bundle.
			if (itemModel.wallObject || itemModel.wallDecoration)
			{
				resConfig = new ResParam(ResType.SceneElement, "objects/android/", itemModel.nameResources, string.Empty);
				element = gameObject.AddComponent<WallObject>();
				element.isPreview = isPreview;
				(element as WallObject).SetElement(id, elemModel, parent, resConfig, new object[0]);
				break;
			}
			ElementModel.ElemState stateElem = elemModel.stateElem;
			if (stateElem != ElementModel.ElemState.CARDBOARD_BOX)
			{
				resConfig = new ResParam(ResType.SceneElement, "objects/android/", itemModel.nameResources, string.Empty);
			}
			else
			{
				// Elements in the box state show a random box asset instead of their own.
				// Random.Range with ints leaves out the upper bound, so any index of the array can
				// be picked.
				resConfig = new ResParam(ResType.SceneElement, "objects/android/", Const.ASSET_CARDBOARD_BOX[UnityEngine.Random.Range(0, Const.ASSET_CARDBOARD_BOX.Length)], string.Empty);
			}
			if (itemModel.isContainer)
			{
				string popupName;
				// The container's option name picks the popup: "Frigo" gives the fridge popup,
				// "Penderie" the wardrobe, and any other value the cave. The capacity and popup
				// name are passed, in that order, as extra SetElement parameters.
				if (ItemModel.optionsContainer[itemModel.indexContainer] == "Frigo")
				{
					popupName = "popup_fridge";
				}
				else if (ItemModel.optionsContainer[itemModel.indexContainer] == "Penderie")
				{
					popupName = "popup_wardrobe";
				}
				else
				{
					popupName = "popup_cave";
				}
				element = gameObject.AddComponent<ContainerObject>();
				element.isPreview = isPreview;
				(element as ContainerObject).SetElement(id, elemModel, parent, resConfig, new object[]
				{
					itemModel.nbContainer,
					popupName
				});
			}
			else
			{
				element = gameObject.AddComponent<StandardObject>();
				element.isPreview = isPreview;
				(element as StandardObject).SetElement(id, elemModel, parent, resConfig, new object[0]);
			}
			break;
		}
		return element;
	}

	/// <summary>
	/// Builds the URL only; no loader is made or cached. The revision comes from the object table,
	/// for the bundle name or the PNG name.
	/// </summary>
	public string GetTexturePngFullPath(string path, string nameTex, bool canUseCompressedAsset = false)
	{
		string revisionName = this.GetRevisionName(nameTex, canUseCompressedAsset ? ".unity3d" : ".png", string.Empty);
		return Const.WEB_ADRESS + path + revisionName;
	}

	/// <summary>
	/// Same path as the ElementModel overload, with no usury suffix.
	/// </summary>
	public string getObjectPreviewFullPath(ItemModel item, bool canUseCompressedAsset = false)
	{
		return this.getObjectPreviewFullPathAndUsurySuffix(item, canUseCompressedAsset, string.Empty);
	}

	public string getObjectPreviewFullPath(ElementModel elemModel, bool showUsury = true, bool canUseCompressedAsset = false)
	{
		return this.getObjectPreviewFullPathAndUsurySuffix(elemModel.itemModel, canUseCompressedAsset, showUsury ? elemModel.SuffixPreviewUsury() : string.Empty);
	}

    /// <summary>
    /// Returns the full preview URL without loading it. A null item gives null. The name is taken
    /// from namePreview, then nameResources, then "item_rubbish_001".
    /// </summary>
    private string getObjectPreviewFullPathAndUsurySuffix(ItemModel item, bool canUseCompressedAsset = false, string usurySuffix = "")
	{
		if (item == null)
		{
			return null;
		}
		string previewName;
		if (item.namePreview != string.Empty)
		{
			previewName = item.namePreview;
		}
		else if (item.nameResources != string.Empty)
		{
			previewName = item.nameResources;
		}
		else
		{
			previewName = "item_rubbish_001";
		}
		// An item has its own preview only when namePreview is set and differs from nameResources.
		// Floor tiles (1) and type 2 items without one use their texture, and "3d" sends the
		// revision lookup to the object table.
		bool hasOwnPreview = item.namePreview != string.Empty && item.namePreview != item.nameResources;
		string folder = "preview/android/";
		string type = "preview";
		switch (item.itemTypeId)
		{
		case 105u:
			if (item.decorType == ItemModel.TYPE_DECOR.ELEMENT_SOL || item.decorType == ItemModel.TYPE_DECOR.TEXTURE_SOL)
			{
				folder = "3d/android/textures/";
			}
			else
			{
				folder = "preview/android/";
			}
			break;
		case 1u:
			if (!hasOwnPreview)
			{
				folder = "3d/android/textures/";
				type = "3d";
			}
			break;
		case 2u:
			if (!hasOwnPreview)
			{
				folder = "3d/android/textures/";
				type = "3d";
			}
			break;
		default:
			folder = "preview/android/";
			break;
		}
		// The suffix is added before the revision lookup, so the revision entry must name the
		// suffixed file.
		previewName += usurySuffix;
		// Example: type 1 item, nameResources "texture_item_floor_011", no own preview, no suffix,
		// PNG gives base + "3d/android/textures/texture_item_floor_011.png", plus _rN if the
		// object table lists that file.
		string revisionName = this.GetRevisionName(previewName, canUseCompressedAsset ? ".unity3d" : ".png", type);
		return Const.WEB_ADRESS + folder + revisionName;
	}

	/// <summary>
	/// Uses the same name and folder rules as getObjectPreviewFullPathAndUsurySuffix, but loads
	/// through GetPreviewPng. That always asks for the ".unity3d" name and counts a use in
	/// _previewList.
	/// </summary>
	public ObjectPreview createObjectPreview(ElementModel elemModel, GameObject container, bool showUsury = true, float sizePlane = 40f, int layerIndex = 11)
	{
		if (elemModel == null || elemModel.itemModel == null)
		{
			return null;
		}
		string previewName;
		if (elemModel.itemModel.namePreview != string.Empty)
		{
			previewName = elemModel.itemModel.namePreview;
		}
		else if (elemModel.itemModel.nameResources != string.Empty)
		{
			previewName = elemModel.itemModel.nameResources;
		}
		else
		{
			previewName = "item_rubbish_001";
			// The fallback preview is shared, so it never gets the usury suffix.
			showUsury = false;
		}
		bool hasOwnPreview = elemModel.itemModel.namePreview != string.Empty && elemModel.itemModel.namePreview != elemModel.itemModel.nameResources;
		string folder = "preview/android/";
		string type = "preview";
		switch (elemModel.itemModel.itemTypeId)
		{
		case 105u:
			if (elemModel.itemModel.decorType == ItemModel.TYPE_DECOR.ELEMENT_SOL || elemModel.itemModel.decorType == ItemModel.TYPE_DECOR.TEXTURE_SOL)
			{
				folder = "3d/android/textures/";
			}
			else
			{
				folder = "preview/android/";
			}
			break;
		case 1u:
			if (!hasOwnPreview)
			{
				folder = "3d/android/textures/";
				type = "3d";
			}
			break;
		case 2u:
			if (!hasOwnPreview)
			{
				folder = "3d/android/textures/";
				type = "3d";
			}
			break;
		default:
			folder = "preview/android/";
			break;
		}
		if (showUsury)
		{
			previewName += elemModel.SuffixPreviewUsury();
		}
		WwwRes previewPng = this.GetPreviewPng(folder, previewName, type);
		GameObject gameObject = new GameObject(previewName);
		ObjectPreview objectPreview = gameObject.AddComponent<ObjectPreview>();
		objectPreview.InitObjectPreview(elemModel, previewPng, container, sizePlane, layerIndex);
		return objectPreview;
	}

	/// <summary>
	/// Wraps the item in a model with id 0 and never shows the usury suffix.
	/// </summary>
	public ObjectPreview createObjectPreview(ItemModel itemModel, GameObject container, float sizePlane = 40f, int layerIndex = 11)
	{
		ElementModel elemModel = new ElementModel(0u, itemModel, Element.DEFAULT_POS, string.Empty, 0, ElementModel.ElemState.NORMAL);
		return this.createObjectPreview(elemModel, container, false, sizePlane, layerIndex);
	}

	/// <summary>
	/// Returns null when there is no model or no preview name.
	/// </summary>
	public ObjectPreview createActivityPreview(ActivityModel model, GameObject container, float sizePlane = 40f, int layerIndex = 11)
	{
		if (model == null || model.namePreview == string.Empty)
		{
			return null;
		}
		string namePreview = model.namePreview;
		string path = "preview/android/";
		string type = "preview";
		WwwRes previewPng = this.GetPreviewPng(path, namePreview, type);
		GameObject gameObject = new GameObject(namePreview);
		ObjectPreview objectPreview = gameObject.AddComponent<ObjectPreview>();
		objectPreview.InitActivityPreview(model, previewPng, container, sizePlane, layerIndex);
		return objectPreview;
	}

    /// <summary>
    /// The extra parameters go to WallSection in the order name, size, orientation, state, roomId,
    /// with the wall texture as a PNG-type resource.
    /// </summary>
    public Element createWallSection(string name, ItemModel model, Transform parent, Vector2 position, uint size, int orientation, string state, uint roomId)
	{
		GameObject gameObject = new GameObject(name);
		WallSection wallSection = gameObject.AddComponent<WallSection>();
		object[] parameters = new object[]
		{
			name,
			size,
			orientation,
			state,
			roomId
		};
		ResParam resConfig = new ResParam(ResType.TexturePng, "3d/android/textures/", model.nameResources, string.Empty);
		ElementModel elemModel = new ElementModel(0u, model, position, string.Empty, 0, ElementModel.ElemState.NORMAL);
		wallSection.SetElement(0u, elemModel, parent, resConfig, parameters);
		return wallSection;
	}

	/// <summary>
	/// A null model falls back to a default wallpaper. Orientation 0 to 3 picks which corner field
	/// of the room stores the item id. Any other value leaves the room unchanged, but the texture
	/// is still applied. Main.Instance must know the room.
	/// </summary>
	public void updateWallSection(WallSection section, ElementModel model)
	{
		if (model == null)
		{
			model = new ElementModel(0u, new ItemModel((XMLNode)null), Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);
			model.itemModel.nameResources = "texture_item_wallpaper_008";
		}
		Room room = Main.Instance.GetRoom(section.roomId);
		switch (section.orientation)
		{
		case 0:
			room.upLeft = model.itemModel.id;
			break;
		case 1:
			room.upRight = model.itemModel.id;
			break;
		case 2:
			room.downLeft = model.itemModel.id;
			break;
		case 3:
			room.downRight = model.itemModel.id;
			break;
		}
		WwwRes texturePng = this.GetTexturePng("3d/android/textures/", model.itemModel.nameResources);
		section.changeWalls(texturePng, model);
	}

	/// <summary>
	/// Creates the popup component chosen by name and runs its init with values taken from
	/// parameters by position. Only some cases check the count first. The others index and cast
	/// directly, so a missing entry throws IndexOutOfRangeException and a wrong type throws
	/// InvalidCastException. A name with no case returns null without a log.
	/// </summary>
	public PopupBase CreatePopup(string name, Transform parent, params object[] parameters)
	{
		PopupBase popupBase = null;
		GameObject gameObject = new GameObject();
		bool paramsValid = true;
		switch (name)
		{
		case "popup_gen":
			// The assignment inside the condition records whether enough parameters were given.
			// When there are too few, no component is added and the error is logged after the
			// switch.
			if (paramsValid = (parameters.Length > 3))
			{
				popupBase = gameObject.AddComponent<PopupGen>();
				(popupBase as PopupGen).InitPopupGen(parent, parameters[0] as string, parameters[1], parameters[2] as CallBackBtnMethod, parameters[3] as CallBackBtnMethod);
			}
			break;
		case "popup_ok":
			if (paramsValid = (parameters.Length > 2))
			{
				popupBase = gameObject.AddComponent<PopupOK>();
				(popupBase as PopupOK).InitPopupOK(parent, parameters[0] as string, parameters[1], parameters[2] as CallBackBtnMethod);
			}
			break;
		case "popup_intro_start":
			popupBase = gameObject.AddComponent<PopupIntroStart>();
			(popupBase as PopupIntroStart).InitPopupIntroStart(parent, parameters[0] as CallBackBtnMethod);
			break;
		case "popup_apearence":
			popupBase = gameObject.AddComponent<PopupAppearance>();
			(popupBase as PopupAppearance).InitPopupAppearance(parent, (PopupAppearance.PopupDialogParams)parameters[0], parameters[1] as Character, (bool)parameters[2], (parameters.Length <= 3) ? null : (parameters[3] as CallBackBtnMethod), (parameters.Length <= 4) ? null : (parameters[4] as CallBackBtnMethod));
			break;
		case "popup_name":
			popupBase = gameObject.AddComponent<PopupName>();
			(popupBase as PopupName).InitPopupName(parent, (PopupName.PopupDialogParams)parameters[0], parameters[1] as PlayerModel, (parameters.Length <= 2) ? null : (parameters[2] as CallBackBtnMethod), (parameters.Length <= 3) ? null : (parameters[3] as CallBackBtnMethod));
			break;
		case "popup_energy":
			popupBase = gameObject.AddComponent<PopupEnergy>();
			(popupBase as PopupEnergy).InitPopupEnergy(null, parent, "INTERFACE_POPUP_EVENT_mc_no_energy_popup");
			break;
		case "popup_eat_energy":
			popupBase = gameObject.AddComponent<PopupEatEnergy>();
			(popupBase as PopupEatEnergy).InitPopupEatEnergy(null, parent, "INTERFACE_POPUP_EVENT_mc_item_energy", parameters[0] as ElementModel);
			break;
		case "popup_abilities":
			popupBase = gameObject.AddComponent<PopupAbilities>();
			(popupBase as PopupAbilities).InitPopupAbilities(null, parent, (parameters.Length <= 1) ? null : (parameters[1] as PopupAbilities.CONFIG));
			break;
		case "popup_profile":
			popupBase = gameObject.AddComponent<PopupProfile>();
			(popupBase as PopupProfile).InitPopupProfile(null, parent, "INTERFACE_POPUP_GAME_mc_profile_popup", parameters[0] as PlayerModel);
			break;
		case "popup_wardrobe":
			if (paramsValid = (parameters.Length != 0))
			{
				popupBase = gameObject.AddComponent<PopupWardrobe>();
				(popupBase as PopupWardrobe).InitPopupWardrobe(parent, parameters[0] as ContainerObject, (parameters.Length <= 1) ? false : ((bool)parameters[1]));
			}
			break;
		case "popup_fridge":
			// The fridge and cave popups share PopupCaveFridge and differ only by the interface
			// asset name.
			popupBase = gameObject.AddComponent<PopupCaveFridge>();
			(popupBase as PopupCaveFridge).InitPopupCaveFridge(null, parent, "INTERFACE_POPUP_GAME_mc_fridge_popup", parameters[0] as ContainerObject, (parameters.Length <= 1) ? false : ((bool)parameters[1]));
			break;
		case "popup_cave":
			popupBase = gameObject.AddComponent<PopupCaveFridge>();
			(popupBase as PopupCaveFridge).InitPopupCaveFridge(null, parent, "INTERFACE_POPUP_GAME_mc_cave_popup", parameters[0] as ContainerObject, (parameters.Length <= 1) ? false : ((bool)parameters[1]));
			break;
		case "popup_skills":
			popupBase = gameObject.AddComponent<PopupSkills>();
			(popupBase as PopupSkills).InitPopupSkills(parent, "INTERFACE_POPUP_START_mc_skills_popup", parameters[0] as PlayerModel);
			break;
		case "popup_buy_wardrobe":
			popupBase = gameObject.AddComponent<PopupBuyCloth>();
			(popupBase as PopupBuyCloth).InitPopupBuy(null, parent, "INTERFACE_POPUP_SHOP_mc_clothes_popup", "wardrobe", (parameters.Length <= 0) ? 0u : ((uint)parameters[0]));
			break;
		case "popup_buy_surgery":
			popupBase = gameObject.AddComponent<PopupBuyAppearance>();
			(popupBase as PopupBuyAppearance).InitPopupBuyAppearance(null, parent, "INTERFACE_POPUP_SHOP_mc_surgery_popup", PopupBuyAppearance.BUY_APPEARENCE_TYPE.SURGERY);
			break;
		case "popup_buy_hair":
			popupBase = gameObject.AddComponent<PopupBuyAppearance>();
			(popupBase as PopupBuyAppearance).InitPopupBuyAppearance(null, parent, "INTERFACE_POPUP_SHOP_mc_surgery_popup", PopupBuyAppearance.BUY_APPEARENCE_TYPE.HAIR);
			break;
		case "popup_level_up":
		{
			popupBase = gameObject.AddComponent<PopUpLevelUp>();
			Character charac = parameters[0] as Character;
			int newLevel = (int)parameters[1];
			(popupBase as PopUpLevelUp).InitPopupLevelUp(parent, charac, newLevel);
			break;
		}
		case "popup_purchase":
			popupBase = gameObject.AddComponent<PopupPurchase>();
			(popupBase as PopupPurchase).InitPopupPurchase(parent, (PopupConstants.PurchaseType)((int)parameters[0]));
			break;
		case "popup_disaster":
			popupBase = gameObject.AddComponent<PopupDisaster>();
			(popupBase as PopupDisaster).InitPopupDisaster(parent, (Disaster)parameters[0]);
			break;
		case "popup_feeding":
			popupBase = gameObject.AddComponent<PopupFeeding>();
			(popupBase as PopupFeeding).InitPopupFeeding(parent, (parameters.Length <= 0) ? 0u : ((uint)parameters[0]), (PopupConstants.TypeFood)((parameters.Length <= 1) ? 0 : ((int)parameters[1])));
			break;
		case "popup_furnitures_shop":
			popupBase = gameObject.AddComponent<PopupShopFurnitures>();
			(popupBase as PopupShopFurnitures).InitPopupShopGeneric(parent, (parameters.Length <= 0) ? 0u : ((uint)parameters[0]));
			break;
		case "popup_build_shop":
			popupBase = gameObject.AddComponent<PopupShopBuild>();
			(popupBase as PopupShopBuild).InitPopupShopGeneric(parent, (parameters.Length <= 0) ? 0u : ((uint)parameters[0]));
			break;
		case "popup_pm_purchase":
			popupBase = gameObject.AddComponent<PopupPmPurchase>();
			(popupBase as PopupPmPurchase).InitPopupPmPurchase(parent);
			break;
		case "popup_postit":
			popupBase = gameObject.AddComponent<PopupPostIt>();
			(popupBase as PopupPostIt).InitPopupPostIt(parent);
			break;
		case "popup_circle_shop":
			popupBase = gameObject.AddComponent<PopupCircleShop>();
			(popupBase as PopupCircleShop).InitCirclePopupShop(parent);
			break;
		case "popup_mission":
			popupBase = gameObject.AddComponent<PopupMission>();
			(popupBase as PopupMission).InitPopupMission(parent, (MissionPlayerInfo)parameters[0]);
			break;
		case "popup_estimate":
			popupBase = gameObject.AddComponent<PopupEstimate>();
			(popupBase as PopupEstimate).InitPopupEstimate(null, parent, "INTERFACE_POPUP_EVENT_mc_pm_resquest_popup", parameters[0] as ItemModel, parameters[1] as ElementModel);
			break;
		case "popup_item_outofroom":
			popupBase = gameObject.AddComponent<PopupItemCreated>();
			(popupBase as PopupItemCreated).InitPopupItemCreated(parent, parameters[0] as ElementModel, true);
			break;
		case "popup_item_created":
			popupBase = gameObject.AddComponent<PopupItemCreated>();
			(popupBase as PopupItemCreated).InitPopupItemCreated(parent, parameters[0] as ElementModel, false);
			break;
		case "popup_item_gift":
			popupBase = gameObject.AddComponent<PopupItemGift>();
            (popupBase as PopupItemGift).InitPopupItemGift(parent, parameters[0] as ElementModel, (bool)parameters[1], parameters.Length > 2 ? parameters[2] as AvatarDesc : null, parameters.Length > 3 ? parameters[3] as CallBackItemUseResultMethod : null, parameters.Length > 4 ? parameters[4] as CallBackItemUseMethod : null);
			break;
		case "popup_earn_currency":
			popupBase = gameObject.AddComponent<PopupEarnCurrency>();
			(popupBase as PopupEarnCurrency).InitPopupEarnCurrency(parent, (int)parameters[0], (string)parameters[1], (Const.TYPE_CURRENCY)((int)parameters[2]), (bool)parameters[3], (bool)parameters[4], (parameters.Length <= 5) ? null : parameters[5] as AvatarDesc, (parameters.Length <= 6) ? null : (parameters[6] as CallBackItemUseResultMethod), (parameters.Length <= 7) ? null : (parameters[7] as CallBackItemUseMethod));
			break;
		case "popup_mail_box":
			popupBase = gameObject.AddComponent<PopupMailBox>();
			(popupBase as PopupMailBox).InitPopupMailBox(parent, parameters[0] as PlayerModel);
			break;
		case "popup_no_money":
			popupBase = gameObject.AddComponent<PopupNoMoney>();
			(popupBase as PopupNoMoney).InitPopupNoMoney(parent, (PopupNoMoney.MODE)((int)parameters[0]), (bool)parameters[1], (bool)parameters[2], (parameters.Length <= 3) ? null : (parameters[3] as PopupNoMoney.CallBackPopupNoMoney), (parameters.Length <= 4) ? null : parameters[4]);
			break;
		case "popup_no_energy":
			popupBase = gameObject.AddComponent<PopupNoEnergy>();
			(popupBase as PopupNoEnergy).InitPopupNoEnergy(parent);
			break;
		case "popup_service_error":
			popupBase = gameObject.AddComponent<PopupServiceError>();
			(popupBase as PopupServiceError).InitPopupServiceError(parent, (parameters.Length <= 0) ? null : ((string)parameters[0]), (parameters.Length <= 1) ? null : (parameters[1] as CallBackBtnMethod));
			break;
		case "popup_error":
			popupBase = gameObject.AddComponent<PopupError>();
			(popupBase as PopupError).InitPopupError(parent, parameters[0] as string, parameters[1] as string, parameters[2] as System.Action, (parameters.Length <= 3) ? -1 : ((int)parameters[3]));
			break;
		case "popup_restart":
			if (paramsValid = (parameters.Length > 3))
			{
				popupBase = gameObject.AddComponent<PopupRestart>();
				(popupBase as PopupRestart).InitPopupRestart(parent, parameters[0] as string, parameters[1] as string, parameters[2], parameters[3] as CallBackBtnMethod);
			}
			break;
		case "popup_internet_error":
			if (paramsValid = (parameters.Length > 2))
			{
				popupBase = gameObject.AddComponent<PopupInternetError>();
				(popupBase as PopupInternetError).InitPopupInternetError(parent, parameters[0] as string, parameters[1], parameters[2] as CallBackBtnMethod);
			}
			break;
		case "popup_promo_code":
			popupBase = gameObject.AddComponent<PopupPromoCode>();
			(popupBase as PopupPromoCode).InitPopupPromoCode(parent, (parameters.Length <= 0) ? null : parameters[0], (parameters.Length <= 1) ? null : (parameters[1] as PopupPromoCode.OnPopupPromoCode));
			break;
		case "popup_add_friend":
			popupBase = gameObject.AddComponent<PopupAddFriend>();
			(popupBase as PopupAddFriend).InitPopupAddFriend(parent);
			break;
		case "popup_credits":
			popupBase = gameObject.AddComponent<PopupBuyCredits>();
			(popupBase as PopupBuyCredits).InitPopupBuyCredits(parent, parameters[0] as PlayerModel, (PopupBuyCredits.FILTER)((int)parameters[1]), (parameters.Length <= 2) ? null : parameters[2], (parameters.Length <= 3) ? null : (parameters[3] as CallBackBtnMethod));
			break;
		case "popup_ask_friend_help":
			if (paramsValid = (parameters.Length > 1))
			{
				popupBase = gameObject.AddComponent<PopupAskFriendHelp>();
				(popupBase as PopupAskFriendHelp).InitPopupAskFriendHelp(parent, parameters[0] as PlayerModel, parameters[1], (parameters.Length <= 2) ? null : (parameters[2] as Main.CallBackFriend), (parameters.Length <= 3) ? 0 : ((int)parameters[3]), (List<uint>)((parameters.Length <= 4) ? null : parameters[4]), (List<uint>)((parameters.Length <= 5) ? null : parameters[5]));
			}
			break;
		case "popup_loading":
			popupBase = gameObject.AddComponent<PopupLoading>();
			(popupBase as PopupLoading).InitPopupLoading(parent);
			break;
		case "popup_wait":
			if (paramsValid = (parameters.Length > 1))
			{
				popupBase = gameObject.AddComponent<PopupWait>();
				(popupBase as PopupWait).InitPopupWait(parent, (float)parameters[0], parameters[1] as string);
			}
			break;
		case "popup_wait_transaction":
			if (paramsValid = (parameters.Length > 1))
			{
				popupBase = gameObject.AddComponent<PopupWaitTransaction>();
				(popupBase as PopupWaitTransaction).InitPopupWaitTransaction(parent, parameters[0] as PackCreditsDescriptions, parameters[1] as string, (parameters.Length <= 2) ? null : (parameters[2] as MobileTransaction.ReceiptData));
			}
			break;
		case "popup_confirm_buy_sell":
			popupBase = gameObject.AddComponent<PopupConfirmBuySell>();
			(popupBase as PopupConfirmBuySell).InitPopupConfirmBuySell(parent, parameters);
			break;
		case "popup_full_authentification":
			popupBase = gameObject.AddComponent<PopupFullAuthentification>();
			(popupBase as PopupFullAuthentification).InitPopupFullAuthentification(parent);
			break;
		case "popup_share_screen_shot":
			popupBase = gameObject.AddComponent<PopupShareScreenShot>();
			(popupBase as PopupShareScreenShot).InitPopupShareScreenShot(parent, parameters);
			break;
		case "popup_actions_list":
			if (paramsValid = (parameters.Length > 0))
			{
				bool showFooter = false;
				// The footer flag is optional and means false without a second entry.
				if (parameters.Length > 1)
				{
					showFooter = (bool)parameters[1];
				}
				popupBase = gameObject.AddComponent<PopupActionsList>();
				(popupBase as PopupActionsList).InitPopupActionsList(parent, parameters[0] as Element, showFooter);
			}
			break;
		case "popup_product_list":
			if (paramsValid = (parameters.Length > 2))
			{
				bool showFooter2 = false;
				if (parameters.Length > 1)
				{
					showFooter2 = (bool)parameters[1];
				}
				popupBase = gameObject.AddComponent<PopupProductList>();
				(popupBase as PopupProductList).InitPopupProductList(parent, parameters[0] as Element, showFooter2, parameters[2] as ActivityModel);
			}
			break;
		case "popup_info_skill":
			popupBase = gameObject.AddComponent<PopupNewSkill>();
			(popupBase as PopupNewSkill).InitPopupNewSkill(parent, (GDConst.SKILLS)((int)parameters[0]), (parameters.Length <= 1) ? false : ((bool)parameters[1]));
			break;
		case "popup_test_version":
			popupBase = gameObject.AddComponent<PopupTestVersion>();
			(popupBase as PopupTestVersion).InitPopupTestVersion(parent, (parameters.Length <= 0) ? null : parameters[0] as CallBackBtnMethod);
			break;
		case "popup_welcome_back":
			popupBase = gameObject.AddComponent<PopupWelcomeBack>();
			(popupBase as PopupWelcomeBack).InitPopupWelcomeBack(parent, (parameters.Length <= 0) ? null : parameters[0] as CallBackBtnMethod);
			break;
		case "popup_like":
			popupBase = gameObject.AddComponent<PopupLike>();
			(popupBase as PopupLike).InitPopupLike(parent, (parameters.Length <= 0) ? null : parameters[0] as CallBackBtnMethod);
			break;
		case "popup_get_friend_list":
			popupBase = gameObject.AddComponent<PopupSelectFriend>();
			(popupBase as PopupSelectFriend).InitPopupSelectFriend(parent, (PopupSelectFriend.MODE)((int)parameters[0]), (PopupSelectFriend.OnSelectFriendResult)parameters[1], (parameters.Length <= 2) ? null : parameters[2], (parameters.Length <= 3) ? null : (parameters[3] as string), (parameters.Length <= 4) ? null : (parameters[4] as string), parameters.Length <= 5 || (bool)parameters[5], (parameters.Length <= 6) ? 50 : ((int)parameters[6]), (parameters.Length <= 7) ? null : (parameters[7] as List<PlayerModel>));
			break;
		case "popup_daily_reward":
			popupBase = gameObject.AddComponent<PopupDailyReward>();
			(popupBase as PopupDailyReward).InitPopupDailyReward(parent, (PopupDailyReward.sDailyRewardConfig)parameters[0], (parameters.Length <= 1) ? null : (parameters[1] as CallBackBtnMethod), (parameters.Length <= 2) ? null : parameters[2]);
			break;
		case "popup_share_visit":
			popupBase = gameObject.AddComponent<PopupShareVisit>();
			(popupBase as PopupShareVisit).InitPopupShareVisit(parent, parameters[0] as PlayerModel, (int)parameters[1]);
			break;
		case "popup_dialog":
			popupBase = gameObject.AddComponent<PopupDialog>();
			(popupBase as PopupDialog).InitPopupDialog(parent, (PopupDialog.PopupDialogParams)parameters[0], (parameters.Length <= 1) ? null : parameters[1], (parameters.Length <= 2) ? null : (parameters[2] as CallBackBtnMethod));
			break;
		case "popup_chalkboard":
			popupBase = gameObject.AddComponent<PopupChalkboard>();
			(popupBase as PopupChalkboard).InitPopupChalkboard(parent, (PopupChalkboard.PopupDialogParams)parameters[0], (parameters.Length <= 1) ? null : parameters[1], (parameters.Length <= 2) ? null : (parameters[2] as CallBackBtnMethod));
			break;
		case "popup_flyer":
			popupBase = gameObject.AddComponent<PopupFlyer>();
			(popupBase as PopupFlyer).InitPopupFlyer(parent, (PopupFlyer.PopupDialogParams)parameters[0], (parameters.Length <= 1) ? null : parameters[1], (parameters.Length <= 2) ? null : (parameters[2] as CallBackBtnMethod));
			break;
		case "popup_mobile_buddies_state":
			popupBase = gameObject.AddComponent<PopupMobileBuddiesState>();
			(popupBase as PopupMobileBuddiesState).InitPopupMobileFriends(parent);
			break;
		case "popup_playconnect":
			popupBase = gameObject.AddComponent<PopupMobilePlayConnect>();
			(popupBase as PopupMobilePlayConnect).InitPopupPlayConnect(parent);
			break;
		case "popup_app_info":
			popupBase = gameObject.AddComponent<PopupMobileAppInfo>();
			(popupBase as PopupMobileAppInfo).InitPopupMobileAppInfo(parent);
			break;
		case "popup_logo_fenvidor":
			popupBase = gameObject.AddComponent<PopupLogoFenvidor>();
			(popupBase as PopupLogoFenvidor).InitPopupLogoFenvidor(parent, (parameters.Length <= 0) ? null : (parameters[0] as PopupLogo.LogoFinishDelegate));
			break;
		}
		if (!paramsValid)
		{
			Log.Error(string.Format("CreatePopup failed: Invalid parameters to open popup \"{0}\"", name), -1);
		}
		return popupBase;
	}

	/// <summary>
	/// HUD is built with new, not added as a component, so the factory keeps no reference to it.
	/// </summary>
	public HUD CreateHUD(Transform parent, PlayerModel playerModel)
	{
		HUD result = new HUD(parent, playerModel);
		return result;
	}

	/// <summary>
	/// Replaces a loader whose request failed with a fresh one for the same URL. The key is the
	/// URL's last segment. If the key is in neither the chosen table nor _retryList, null is
	/// returned.
	/// </summary>
	public WwwRes Retry(WwwRes bundleLoader, string url)
	{
		string key = url.Substring(url.LastIndexOf("/") + 1);
		WwwRes result = null;
		Dictionary<string, ObjectFactory.WWWCount> loaders;
		// Previews are found by folder, or by the loader already being the cached or parked
		// preview entry. Sounds are found by folder, and everything else goes to the general
		// table.
		if (url.Contains("preview/android/") || (this._previewList.ContainsKey(key) && (this._previewList[key].loader == bundleLoader || (this._retryList.ContainsKey(key) && this._retryList[key].loader == bundleLoader))))
		{
			loaders = this._previewList;
		}
		else if (url.Contains("audio/android/"))
		{
			loaders = this._soundList;
		}
		else
		{
			loaders = this._gameObjectsList;
		}
		ObjectFactory.WWWCount value;
		// A caller still holding a parked old loader drops its use here. The last one disposes it.
		// The new loader in the table then gains this caller below.
		if (this._retryList.ContainsKey(key))
		{
			value = this._retryList[key];
			value.nbUse = Mathf.Max(value.nbUse - 1, 0);
			if (value.nbUse == 0)
			{
				this._retryList.Remove(key);
				value.loader.Dispose();
				value.loader = null;
			}
			else
			{
				this._retryList[key] = value;
			}
		}
		else if (loaders.ContainsKey(key))
		{
			value = loaders[key];
			value.nbUse = Mathf.Max(value.nbUse - 1, 0);
			// If other callers still hold the old loader, it is parked in _retryList for them to
			// release. Otherwise it is disposed at once. A new loader then takes the key with no
			// users.
			if (value.nbUse > 0)
			{
				this._retryList.Add(key, value);
			}
			else
			{
				value.loader.Dispose();
				value.loader = null;
			}
			loaders.Remove(key);
			value = default(ObjectFactory.WWWCount);
			value.nbUse = 0;
			value.count = Time.time;
			value.loader = this.GetLoader(url);
			loaders.Add(key, value);
		}
		// The caller is counted on the current loader. Example: old loader with 3 users. The first
		// retry parks it with 2, and the new loader gets 1. The second retry makes the parked
		// entry 1 and the new loader 2. The third disposes the old loader, and the new one has 3.
		if (loaders.ContainsKey(key))
		{
			value = loaders[key];
			value.nbUse++;
			value.count = Time.time;
			loaders[key] = value;
			result = value.loader;
		}
		return result;
	}

	/// <summary>
	/// Removes the entry before disposing its loader. A missing key is only logged.
	/// </summary>
	private void DeleteBundle(Dictionary<string, ObjectFactory.WWWCount> dictionnary, string keyBundle)
	{
		if (dictionnary.ContainsKey(keyBundle))
		{
			ObjectFactory.WWWCount value = dictionnary[keyBundle];
			dictionnary.Remove(keyBundle);
			value.loader.Dispose();
		}
		else
		{
			Debug.LogError(keyBundle + " has no key.");
		}
	}

	/// <summary>
	/// On the first call it loads the prefab from the scene resources, or from Resources if absent,
	/// and builds a model with the gain type and boost. That model goes back through goModel and is
	/// used as the first pop. Later calls clone it, so they copy the first call's type and boost.
	/// </summary>
	private GameObject InstantiatePopObjectModel(CharacterConstants.TYPE_GAINS nType, bool isBoost, string strResName, ref GameObject goModel)
	{
		GameObject result;
		if (goModel == null)
		{
			GameObject prefab = ResUtils.FindSceneResourcesPrefab(strResName);
			if (prefab != null)
			{
				goModel = PopObject.InstantiatePopObject(prefab, nType, isBoost);
			}
			else
			{
				goModel = PopObject.InstantiatePopObject(Resources.Load(strResName) as GameObject, nType, isBoost);
			}
			result = goModel;
		}
		else
		{
			result = (UnityEngine.Object.Instantiate(goModel) as GameObject);
		}
		return result;
	}

	/// <summary>
	/// An entry is released only once nothing uses it (nbUse is 0) and it has not been touched for
	/// more than 30 s of game time. Entries still in use are never collected here.
	/// </summary>
	/// <summary>
	/// A user of a loader is done with it: one use is released and the last-use time refreshed, so
	/// an unused loader is deleted 30 s later (FixedUpdate). A replaced loader kept for a retry is
	/// disposed with its last use. A loader that is in no table is left alone.
	/// </summary>
	public void SaveBundle(WwwRes loader)
	{
		// A null loader is ignored.
		if (loader == null)
		{
			return;
		}
		Dictionary<string, ObjectFactory.WWWCount>[] tables = new Dictionary<string, ObjectFactory.WWWCount>[] { this._gameObjectsList, this._previewList, this._soundList };
		foreach (Dictionary<string, ObjectFactory.WWWCount> table in tables)
		{
			foreach (KeyValuePair<string, ObjectFactory.WWWCount> pair in table)
			{
				// The search stops at the first table holding the loader, preferring objects, then
				// previews, then sounds. The entry is rewritten and the method returns at once, so
				// the enumeration does not go on after the table was changed.
				if (pair.Value.loader == loader)
				{
					ObjectFactory.WWWCount value = pair.Value;
					value.nbUse = Mathf.Max(value.nbUse - 1, 0);
					value.count = Time.time;
					table[pair.Key] = value;
					return;
				}
			}
		}
		// Only when the loader is in none of the tables is it looked for among the parked old
		// loaders. It is disposed there when its last user lets go.
		foreach (KeyValuePair<string, ObjectFactory.WWWCount> pair in this._retryList)
		{
			if (pair.Value.loader == loader)
			{
				ObjectFactory.WWWCount value = pair.Value;
				value.nbUse = Mathf.Max(value.nbUse - 1, 0);
				if (value.nbUse == 0)
				{
					this._retryList.Remove(pair.Key);
					value.loader.Dispose();
				}
				else
				{
					this._retryList[pair.Key] = value;
				}
				return;
			}
		}
	}

	/// <summary>
	/// Builds a list of keys instead of deleting while iterating, because a Dictionary cannot be
	/// changed during a foreach over it.
	/// </summary>
	private List<string> GetKeyToDelete(Dictionary<string, ObjectFactory.WWWCount> dictionnary)
	{
		List<string> keys = new List<string>();
		foreach (KeyValuePair<string, ObjectFactory.WWWCount> pair in dictionnary)
		{
			if (pair.Value.nbUse == 0)
			{
				if (Time.time - pair.Value.count > 30f)
				{
					keys.Add(pair.Key);
				}
			}
		}
		return keys;
	}

	/// <summary>
	/// Runs on every physics step and sweeps previews, then objects, then sounds, each after its
	/// key list is complete. Parked loaders in _retryList are not swept here.
	/// </summary>
	private void FixedUpdate()
	{
		List<string> keyToDelete = this.GetKeyToDelete(this._previewList);
		foreach (string previewKey in keyToDelete)
		{
			this.DeleteBundle(this._previewList, previewKey);
		}
		keyToDelete.Clear();
		keyToDelete = this.GetKeyToDelete(this._gameObjectsList);
		foreach (string objectKey in keyToDelete)
		{
			this.DeleteBundle(this._gameObjectsList, objectKey);
		}
		keyToDelete.Clear();
		keyToDelete = this.GetKeyToDelete(this._soundList);
		foreach (string soundKey in keyToDelete)
		{
			this.DeleteBundle(this._soundList, soundKey);
		}
		keyToDelete.Clear();
	}
}
