/*
 * Produces a player's picture as a Texture2D kept on the PlayerModel. It either downloads a
 * platform profile image or builds the 3D character offscreen and reads its camera's render
 * target. SetParameters picks the path: a cached texture completes at once, a FACEBOOK player
 * downloads through StartLoadingImage and OnImageLoaded, and an MPM player loads the character
 * bundle into LoadCharac. InitSnapShopFromPlayerModel then starts ObjectLoader components for
 * textures, meshes and clothes; requests raise m_nbElemToLoad and finished callbacks raise
 * m_nbElemLoad, while clothes load one item at a time through m_clothLoading and the
 * m_clothesToLoadlist queue. LateUpdate waits until the two counters match and the idle animation
 * runs, then copies the pixels into the snapshot and moves m_state to Completed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.GZip;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;


public class CharacterSnapShot : MonoBehaviour {
	public const float DEFAULT_SIZE_PLANE = 30;
	
	/// <summary>
	/// Complete reports true only for Completed; SetParameters resets to Init, and loading paths
	/// move to Loading before their callbacks run.
	/// </summary>
	protected enum State{
		Init,
		Loading,
		Completed,
	};
	
    /// <summary>
    /// These are the six ASCII bytes that open a GIF file; OnImageLoaded compares the start of a
    /// download against both.
    /// </summary>
    protected const string GIF_HEADER_87A = "GIF87a";
    protected const string GIF_HEADER_89A = "GIF89a";

	protected PlayerModel m_infoPlayer = null;
	/// <summary>
	/// Loader components are kept per item type id, so a new cloth of the same type can stop and
	/// destroy the loaders of the previous one.
	/// </summary>
	protected Dictionary<uint,ObjectLoader[]> m_loaderDictionnary = new Dictionary<uint, ObjectLoader[]>();
    protected Character3D m_characModel = null;
    protected GameObject m_perfectManObject = null;
	protected GameObject m_texturePlaneObject = null;
	protected bool m_headShot = true;
	protected float m_sizePlane = 0;
	protected Texture2D m_hairTex = null;
	protected GameObject m_hairMesh = null;
	protected Texture2D m_beardTex = null;
	protected GameObject m_beardMesh = null;
	
	/// <summary>
	/// m_nbElemToLoad counts requested elements and m_nbElemLoad counts finished ones, including
	/// failed cloth textures; capture needs them equal and above zero.
	/// </summary>
	protected int m_nbElemLoad = 0;
	protected int m_nbElemToLoad = 0;
	/// <summary>
	/// This is the capture gate; InitSnapShopFromPlayerModel resets it for each new model.
	/// </summary>
	protected bool m_canDestroy = false;
	protected bool m_destroyPerfectMan = false;
	
	/// <summary>
	/// Cloth items wait here while another loads, with at most one queued item per item type id.
	/// </summary>
	protected List<ItemModel> m_clothesToLoadlist = new List<ItemModel>();
	protected bool m_clothLoading = false;
	/// <summary>
	/// Maps each material slot of the cloth being loaded to the name of its texture.
	/// </summary>
	private Dictionary<CharacterConstants.MATERIAL_TYPE,string> m_clothMaterialTextureNameList=new Dictionary<CharacterConstants.MATERIAL_TYPE, string>();
	/// <summary>
	/// Maps a texture name to its texture; a null value means not yet loaded, and a name shared by
	/// two slots is loaded once.
	/// </summary>
	private Dictionary<string,Texture2D> m_clothTextureList = new Dictionary<string, Texture2D>();
	/// <summary>
	/// Counts outstanding cloth texture loaders; ApplyCloth acts only when it reaches zero.
	/// </summary>
	private int m_clothTextureLoadingCount;
	private  State m_state = State.Init;
	private bool m_localResource = false;
	/// <summary>
	/// Seconds accumulated by LateUpdate while the capture conditions hold.
	/// </summary>
	protected float timeDelay = 0;
    /// <summary>
    /// True when the beard item has no mesh resource, so OnBeardLoaded proceeds with the texture
    /// alone.
    /// </summary>
    protected bool bhasNoBeardMesh = false;

	public bool Complete {
		get{
			return m_state == State.Completed;
		}
	}
	
	/// <summary>
	/// Reads and writes the texture on the PlayerModel, using the head slot or the complete slot
	/// depending on m_headShot. A snapshot made once is therefore reused by any later component
	/// given the same player and shot type.
	/// </summary>
	public Texture2D Snapshot{
		get{
			if(m_infoPlayer!=null){
				if(m_headShot){
					return m_infoPlayer.headtextureImage;
				}else{
					return m_infoPlayer.completeTextureImage;
				}
			}else{
				return null;
			}
		}
		set{
			if(m_infoPlayer!=null){
				if(m_headShot){
					m_infoPlayer.headtextureImage = value;	
				}else{
					m_infoPlayer.completeTextureImage = value;
				}
			}else{
				Debug.LogError("Try to set texture snapshot player with player null");	
			}
		}
	}
	
	/// <summary>
	/// Resets the state to Init and starts the load. widthTexture and heightTexture only size a new
	/// blank texture, which the capture later fills, and they are ignored when the player already
	/// holds a snapshot. A sizePlane of zero or less shows no plane, and destroyPerfectMan false
	/// keeps the model after capture.
	/// </summary>
	public void SetParameters(PlayerModel playerToSnapShot,int widthTexture,int heightTexture, float sizePlane,bool headShot = true,bool destroyPerfectMan = true){
		m_infoPlayer = playerToSnapShot;
		m_headShot = headShot;
		m_sizePlane = sizePlane;
		m_destroyPerfectMan = destroyPerfectMan;
		m_state = State.Init; 
		if(m_infoPlayer==null){
			Debug.LogError("Try to create player snapshot with player null");
			return;	
		}
		
		if(Snapshot!=null){
            SetTexturePlane();
			m_state = State.Completed;
		}else{
			// The blank texture is assigned before loading so later steps, including the plane
			// material, refer to this same object that ReadPixels fills.
			Snapshot = new Texture2D(widthTexture,heightTexture,TextureFormat.ARGB32,false);
			
			switch(m_infoPlayer.plateformType){
			case PlayerModel.PlateformFromType.FACEBOOK:
				// Without a URL the request goes to the SDK, and the download waits for a call to
				// SetUrl; the state stays Init meanwhile.
				if(string.IsNullOrEmpty(m_infoPlayer.urlImage)){
					FacebookUtilSDK.GetFriendPicture(m_infoPlayer.idPlateform);
				}else{
					StartLoadingImage();
				}
				break;
			case PlayerModel.PlateformFromType.MPM:
				m_state = State.Loading;
			    // Releases assets that are no longer referenced before the character bundle loads.
			    Resources.UnloadUnusedAssets();
				ResUtils.LoadResource(ObjectFactory.instance.getCharacterBundle(),gameObject,new CallBackLoad(LoadCharac),new CallBackLoad(OnError));
				break;
			}
		}
	}
	
	public void SetUrl(string url){
		// Reloads when the URL changed, or when nothing has started yet, so a first call with the
		// same URL still loads. An empty URL is stored but starts no download.
		if(m_infoPlayer.urlImage!=url || m_state == State.Init){
			m_infoPlayer.urlImage = url;
			if(!string.IsNullOrEmpty(m_infoPlayer.urlImage)){
				StartLoadingImage();
			}
		}
	}
	
	protected void LateUpdate(){
		// Capture runs in LateUpdate of the frame after m_canDestroy turns true, so the camera has
		// rendered the posed model into its target texture at least once. A model kept after
		// capture is captured once; a destroyed one is captured even if a downloaded picture
		// completed first.
		if(m_canDestroy && m_perfectManObject!=null && (m_destroyPerfectMan || m_state != State.Completed)){
			if(Snapshot != null){
				m_characModel.SetPopupPortrait();
				
				// The head shot reads the whole portrait target. The full shot reads a strip of
				// the popup target that starts a third of the way across and is half its width:
				// for a 768-pixel-wide target it reads x 256 to 640. Pixels land at the snapshot's
				// origin.
				if(m_headShot){
					RenderTexture.active = m_characModel.cameraPortrait.targetTexture;
					if(RenderTexture.active!=null)
						Snapshot.ReadPixels(new Rect(0, 0, RenderTexture.active.width, RenderTexture.active.height), 0, 0,false);
				}else{
					RenderTexture.active = m_characModel.cameraPopup.targetTexture;
					if(RenderTexture.active!=null)
						Snapshot.ReadPixels(new Rect(RenderTexture.active.width/3, 0, RenderTexture.active.width/2, RenderTexture.active.height), 0, 0,false);
				}
				// Restores the screen as the active render target once reading ends.
				RenderTexture.active = null;
				// Apply(false, true) uploads the pixels without mipmaps and drops the CPU-side
				// copy, so the texture is no longer readable by script afterwards.
				Snapshot.Apply(false,true);
				m_characModel.ReinitPopupCamera();
				if(m_headShot){
					m_characModel.cameraPortrait.enabled = false;
				}else{
					m_characModel.cameraPopup.enabled = false;
				}
				// With destroyPerfectMan false the model and its loaders stay; the Completed state
				// set next then blocks further captures.
				if(m_destroyPerfectMan){
					Destroy(m_perfectManObject);
					Destroy(m_characModel);
					Destroy(m_hairTex);
					Destroy(m_beardTex);
					Destroy(m_hairMesh);
					Destroy(m_beardMesh);
					// Stops every loader still attached, including cloth loaders, since the model
					// they would feed is gone.
					ObjectLoader[] objTo = GetComponents<ObjectLoader>();
					foreach(ObjectLoader obj in objTo){
						obj.Stop();
					}
					m_perfectManObject = null;
					m_characModel = null;
				}
				m_state = State.Completed;
			}
		}
		// Arms the capture only when every counted element has reported, the head texture is on
		// the model and the idle loop is playing past its start. timeDelay must also exceed 0.2 s,
		// about 13 frames at 60 fps. Requiring m_nbElemToLoad above zero keeps a model whose loads
		// were not yet counted from passing.
		if(m_perfectManObject!=null && !m_canDestroy && m_nbElemToLoad>0 && m_nbElemToLoad == m_nbElemLoad && m_characModel!=null && m_characModel.HasHeadTex && m_characModel.isAnimationPlaying("perso_idle01")){
			timeDelay += Time.deltaTime;
			AnimationState state = m_characModel.animation["perso_idle01"];
			if(state!=null && state.normalizedTime>0 && timeDelay>0.2f){
				m_canDestroy = true;	
			}
		}
	}
	
	/// <summary>
	/// Aborts the first ObjectLoader component found on this object; any other loaders are left as
	/// they are.
	/// </summary>
	protected void OnDestroy(){
        ObjectLoader obj = GetComponent<ObjectLoader>();
        if (obj != null)
        {
            obj.Abort();
        }
	}
	
	/// <summary>
	/// Stops the first existing loader before starting a new image request, so only one picture
	/// download is tracked by this component.
	/// </summary>
	protected void StartLoadingImage(){
		ObjectLoader obj = GetComponent<ObjectLoader>();
		if(obj!=null)
			obj.Stop();
		if(m_infoPlayer!=null && m_infoPlayer.urlImage!=null ){
			m_state = State.Loading;
			if(m_infoPlayer.urlImage.EndsWith(".gif")){
				string mpath = "Facebook/defaultFacebook";
                // A URL ending in .gif is not downloaded; the bundled default resource replaces
                // the snapshot texture on the player model.
                Snapshot = Resources.Load(mpath) as Texture2D;
				Snapshot.name = m_infoPlayer.idPlateform+"|"+m_infoPlayer.perfectManName;
				m_localResource = true;
				Log.Print("CharacterSnapshot load GIF: "+mpath+" url="+m_infoPlayer.urlImage, eLOG.FACEBOOK);
				SetTexturePlane();
			} else {
				// For example, a URL ending in /picture is requested as /picture?width=100.
				WwwRes www = WwwRes.Load(m_infoPlayer.urlImage+"?width=100",false);
				
				Log.Print("CharacterSnapshot load url="+m_infoPlayer.urlImage, eLOG.FACEBOOK);
				obj = gameObject.AddComponent<ObjectLoader>();
				obj.SetParams(www,string.Empty,typeof(Texture2D),new CallBackLoad(OnImageLoaded));
			}
	        
		}
	}
	
	/// <summary>
	/// Runs when the download finishes. A body starting with a GIF signature is replaced by the
	/// default resource instead of being decoded, and any other body is loaded into the existing
	/// snapshot texture.
	/// </summary>
	protected void OnImageLoaded(ObjectLoader obj){
		bool keepGo = true;

        byte[] bytes = obj.Bytes;
        // Calculate if GIF
        if( bytes != null && bytes.Length >= GIF_HEADER_87A.Length ) {
            // Both signatures are six characters, so the length check above keeps this read in
            // range.
            string header = System.Text.Encoding.ASCII.GetString( bytes, 0, GIF_HEADER_87A.Length);
            if( header == GIF_HEADER_87A || header == GIF_HEADER_89A) {
                Snapshot = Resources.Load("Facebook/defaultFacebook") as Texture2D;
                keepGo = false;
            }
        }
        if( keepGo )
            obj.LoadImageIntoTexture(Snapshot);

		// The name joins the platform id and the character name with a bar: for example, id 42 and
		// name hero give 42|hero.
		Snapshot.name = m_infoPlayer.idPlateform+"|"+m_infoPlayer.perfectManName;
		SetTexturePlane();
		m_state = State.Completed;
	}
	
	protected void SetTexturePlane(){
		// Callers pass a size of zero or less to skip the plane.
		if(m_sizePlane<=0){
			return;
		}
		// Builds a centered, unscaled child plane on this object's layer, whose unlit transparent
		// material shows the snapshot. Because the material holds the texture object itself,
		// pixels written later by LateUpdate appear on it.
		m_texturePlaneObject = new GameObject("Plane");
		m_texturePlaneObject.transform.parent = transform;
		m_texturePlaneObject.transform.localPosition = Vector3.zero;
		m_texturePlaneObject.transform.localScale = Vector3.one;
		m_texturePlaneObject.layer = gameObject.layer;
		
		MeshFilter filter = m_texturePlaneObject.AddComponent<MeshFilter>();
		filter.mesh = ObjectFactory.instance.createPlane(m_sizePlane);
		
		m_texturePlaneObject.AddComponent<MeshRenderer>();
		m_texturePlaneObject.renderer.material.SetTexture("_MainTex",Snapshot);
		m_texturePlaneObject.renderer.material.shader = Shader.Find("Unlit/Transparent");
	}
	
	/// <summary>
	/// Bundle callback for the MPM path: it builds the SnapShot root with the instantiated model
	/// and character camera, adds Character3D, and starts the looping idle animation that
	/// LateUpdate waits for.
	/// </summary>
	protected void LoadCharac(ObjectLoader loader){
		m_perfectManObject= new GameObject("SnapShot");
		if(m_perfectManObject==null){
			Debug.Log("m_perfectManObject = null !");
		}
		ObjectFactory.instance.InitCharacterModel(m_perfectManObject);

		GameObject model = GameObject.Instantiate (loader.asset) as GameObject;
		model.name = "Model";
        model.transform.parent = m_perfectManObject.transform;
		
		model.transform.localPosition = Vector3.zero;
		
		ObjectFactory.instance.InitCharacterCamera(m_perfectManObject);

		m_characModel = model.AddComponent<Character3D>();
		m_characModel.Init();
        Utils.SetLayerRecursively(model, 14);
		
		AnimationModel.AnimElem animIdle = new AnimationModel.AnimElem();
		animIdle.name = "perso_idle01";
		animIdle.mode = WrapMode.Loop;
		m_characModel.StartCoroutine (m_characModel.PlayAnimation(animIdle,"",false,0));
		
		// Starts every texture, mesh and cloth loader; it must follow Init so m_characModel is
		// ready for the callbacks.
		InitSnapShopFromPlayerModel();
		
		// Only the camera matching the shot type renders; LateUpdate reads that camera's target
		// and disables it again.
		if(m_headShot){
			m_characModel.cameraPortrait.enabled = true;
		}else{
			m_characModel.cameraPopup.enabled = true;
		}
		
		SetTexturePlane();
	}
	
	protected void InitSnapShopFromPlayerModel(){
		// Resets the counters and the gate for this model; each element below raises
		// m_nbElemToLoad once, and its callback raises m_nbElemLoad once.
		m_nbElemLoad = 0;
		m_nbElemToLoad = 0;
		m_canDestroy = false;
	
		WwwRes wwwLoad;
		ObjectLoader obj;
		ItemModel item;
		// A head skin item is used only when it is a tattoo; any other item, or none, falls back
		// to the default texture name.
		if(m_infoPlayer.currentSkinHeadTexture!=0){
			item =  ItemModel.GetItemModel(m_infoPlayer.currentSkinHeadTexture);
			if(item.itemTypeId == (uint)ItemModel.ItemType.TATOO){
				SetSkinHead( item.nameResources );
			}else{
				SetSkinHead( "texture_mpm_no_text" );
			}
		}else{	
			SetSkinHead( "texture_mpm_no_text" );
		}
		m_nbElemToLoad++;
		
		SetSkinBody( "texture_mpm_no_text" );
		m_nbElemToLoad++;
		
		// The skin color index picks from SKIN_COLOR and must be within that array's range.
		m_characModel.changeMeshColor(CharacterConstants.SKIN_COLOR[m_infoPlayer.currentSkinColor]);
		m_characModel.ChangeHead(m_infoPlayer.currentHead);
		
		if(m_infoPlayer.currentEyes!=0){ 
			item = ItemModel.GetItemModel(m_infoPlayer.currentEyes);
			wwwLoad = ObjectFactory.instance.GetTexturePng("3d/android/textures/",item.nameResources+CharacterConstants.EYES_COLOR_NAME[m_infoPlayer.currentEyesColors]);
			obj = gameObject.AddComponent<ObjectLoader>();
			obj.SetParams(wwwLoad,string.Empty,typeof(Texture),new CallBackLoad(OnEyesLoaded),null,item.nameResources+CharacterConstants.EYES_COLOR_NAME[m_infoPlayer.currentEyesColors]);
			m_nbElemToLoad++;
		}else{
			m_canDestroy = true;	
		}
		if(m_infoPlayer.currentMouth!=0){
			item = ItemModel.GetItemModel(m_infoPlayer.currentMouth);
			wwwLoad = ObjectFactory.instance.GetTexturePng("3d/android/textures/",item.nameResources);
			obj = gameObject.AddComponent<ObjectLoader>();
			obj.SetParams(wwwLoad,string.Empty,typeof(Texture),new CallBackLoad(OnMouthLoaded),null,item.nameResources);
			m_nbElemToLoad++;
		}else{
			m_canDestroy = true;	
		}
		// Hair needs a mesh and a texture but counts as one element, so OnHairLoaded raises
		// m_nbElemLoad when the second of the two arrives. The texture name is nameTex, or
		// nameResources when nameTex is empty.
		if(m_infoPlayer.currentHairs!=0){
			item =  ItemModel.GetItemModel(m_infoPlayer.currentHairs);
			wwwLoad = ObjectFactory.instance.GetBundleLoader("3d/android/objects/",item.nameResources,string.Empty);
			
			obj = gameObject.AddComponent<ObjectLoader>();
			obj.SetParams(wwwLoad,string.Empty,typeof(GameObject),new CallBackLoad(OnHairMeshLoaded));
			
			wwwLoad = ObjectFactory.instance.GetTexturePng("3d/android/textures/",(item.nameTex == string.Empty)?item.nameResources:item.nameTex);
			
			obj = gameObject.AddComponent<ObjectLoader>();
			obj.SetParams(wwwLoad,string.Empty,typeof(Texture),new CallBackLoad(OnHairTexLoaded),null,(item.nameTex == string.Empty)?item.nameResources:item.nameTex);
			m_nbElemToLoad++;
		}
		
		// The beard also counts as one element. An item with no resource name loads no mesh, and
		// bhasNoBeardMesh lets OnBeardLoaded go ahead with the texture alone.
		if(m_infoPlayer.currentBeard!=0){
			item =  ItemModel.GetItemModel(m_infoPlayer.currentBeard);
			if(item.nameResources!=string.Empty ){ 
				wwwLoad = ObjectFactory.instance.GetBundleLoader("3d/android/objects/",item.nameResources,string.Empty);
				obj = gameObject.AddComponent<ObjectLoader>();
				obj.SetParams(wwwLoad,string.Empty,typeof(GameObject),new CallBackLoad(OnBeardMeshLoaded));
                bhasNoBeardMesh = false;
			} 
            else { 
                bhasNoBeardMesh = true; 
            }
			wwwLoad = ObjectFactory.instance.GetTexturePng("3d/android/textures/",(item.nameTex == string.Empty)?item.nameResources:item.nameTex);
			obj = gameObject.AddComponent<ObjectLoader>();
			obj.SetParams(wwwLoad,string.Empty,typeof(Texture),new CallBackLoad(OnBeardTexLoaded),null,(item.nameTex == string.Empty)?item.nameResources:item.nameTex);
			m_nbElemToLoad++;
		}
		// Each entry is looked up as a wardrobe element, and missing elements are skipped.
		// WearCloth queues every cloth but the first while one is loading, and each cloth texture
		// adds to the counters, so capture waits for the clothes too.
		foreach(KeyValuePair<uint, uint> kvp in m_infoPlayer.currentClothesSets){ // description of elements
			ElementModel informationElement = m_infoPlayer.GetWardrobeElemId(kvp.Value);
			if(informationElement!=null){
				WearCloth(informationElement.itemModel);
			}
		}
	}

	/// <summary>
	/// Starts loading one cloth, or queues it if another is loading. Loading maps each material
	/// slot the cloth covers to a texture name, then starts a loader for each name not yet loaded;
	/// ApplyCloth finishes the job when the last of them reports.
	/// </summary>
	protected void WearCloth(ItemModel clothModel){ 
		if(clothModel!=null){
            if (!m_clothLoading)
            {
                m_clothLoading = true;
				
				GDModel gdm = GDModel.instance;
				// Stops the loaders of the previous cloth of this item type. For top, pants and
				// shoes types it also empties both maps, which the Add calls below rely on, since
				// Dictionary.Add throws on a key already present.
				ResetLoader(clothModel.itemTypeId);
				string clothNameTex = clothModel.nameResources;
				CharacterConstants.CLOTH_TYPE clothType = FindClothType(clothModel.itemTypeId,clothModel.nameResources);
				switch(clothType){
					case CharacterConstants.CLOTH_TYPE.TOP:
						// A default top worn while the cleanness gauge is at or under the dirty
						// threshold shows the dirty texture instead; shoes and underwear follow
						// the same rule.
						if(m_infoPlayer.GetGauge(GDConst.GAUGES.CLEANNESS)<=gdm.dirtyClothValue_cleanGaugeValue && clothModel.id==gdm.defaultTop){
							m_clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.top,gdm.dirtyTop);
						}else{
							m_clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.top,clothNameTex);
						}
						break;
					case CharacterConstants.CLOTH_TYPE.SHOES:
						if(m_infoPlayer.GetGauge(GDConst.GAUGES.CLEANNESS)<=gdm.dirtyClothValue_cleanGaugeValue && clothModel.id==gdm.defaultShoes){
							m_clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.shoes,gdm.dirtyShoes);
						}else{
							m_clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.shoes,clothNameTex);
						}
						break;
					case CharacterConstants.CLOTH_TYPE.HAND:
						m_clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.hand,clothNameTex);
						break;
					case CharacterConstants.CLOTH_TYPE.UNDERWEAR:
						if(m_infoPlayer.GetGauge(GDConst.GAUGES.CLEANNESS)<=gdm.dirtyClothValue_cleanGaugeValue && clothModel.id==gdm.defaultPants){
							m_clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.slip,gdm.dirtySlip);
							m_clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.legs,gdm.dirtyLegs);
						}else{
							m_clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.slip,clothNameTex);
							if(clothModel.nameTex!=string.Empty){
								m_clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.legs,clothModel.nameTex);
							}else{
								// With no leg texture named, the legs keep the model's current
								// body skin, entered as already loaded so that no loader is
								// started for it.
								if(m_characModel.SkinBody!=null){
									m_clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.legs,m_characModel.SkinBody.name);
									m_clothTextureList.Add(m_characModel.SkinBody.name,m_characModel.SkinBody);
								}
							}
						}
						break;
					case CharacterConstants.CLOTH_TYPE.PANTS:
						m_clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.pants,clothNameTex);
						break;
					case CharacterConstants.CLOTH_TYPE.SHORT:
						m_clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.shorts,clothNameTex);
						// Shorts leave the legs with the default texture name.
						m_clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.legs,"texture_mpm_no_text");
						break;
				}
				
				
				// Adds a null entry for each new texture name; two slots naming the same texture
				// share one entry and one load.
				foreach(KeyValuePair<CharacterConstants.MATERIAL_TYPE,string> kvp in m_clothMaterialTextureNameList){
					if((!m_clothTextureList.ContainsKey(kvp.Value))){
						m_clothTextureList.Add(kvp.Value,null);
					}
				}
				// The array is sized to the whole map, so slots for textures already loaded stay
				// null; ResetLoader skips null entries.
				ObjectLoader[] loaderList = new ObjectLoader[m_clothTextureList.Count];
				uint nbLoader = 0;
				Dictionary<string,Texture2D> tempList = new Dictionary<string, Texture2D>(m_clothTextureList);
				// Walks a copy, leaving m_clothTextureList free to change without breaking the
				// enumeration.
				foreach(KeyValuePair<string,Texture2D> kvp in tempList){
					
					if(kvp.Value==null){
						m_nbElemToLoad ++;
						WwwRes wwwLoad = ObjectFactory.instance.GetTexturePng("3d/android/textures/",kvp.Key);
						ObjectLoader obj = gameObject.AddComponent<ObjectLoader>();
						loaderList[nbLoader] = obj;
						nbLoader++;
						m_clothTextureLoadingCount++;
						
						obj.SetParams(wwwLoad,kvp.Key,typeof(Texture),new CallBackLoad(OnCompleteClothLoad),new CallBackLoad(OnErrorClothLoad),clothModel);
					}
				}
				// Length is the map size, not the number of loaders started; an empty map, as when
				// the cloth type adds no slot, clears the busy flag at once.
				if(loaderList.Length>0){
					AddLoaders(clothModel.itemTypeId,loaderList);
				}else{
					m_clothLoading = false;	
				}
				
			}else{
				// While busy, keeps one queued item per item type: a different item of the same
				// type replaces the queued one, and the same item is not added twice. The break
				// right after Remove ends the enumeration before the modified list is read again.
				bool canAdd = true;
				foreach(ItemModel item in m_clothesToLoadlist){
					if(item.itemTypeId == clothModel.itemTypeId){
						if(item.id != clothModel.id){ 	
							m_clothesToLoadlist.Remove(item);
						}else{
							canAdd = false;	
						}
						break;
					}
				}
				if(canAdd){	
					m_clothesToLoadlist.Add(clothModel);
				}
			}
		}
	}
	
	/// <summary>
	/// Maps an item type to a cloth type, defaulting to TOP, including for a pants item whose name
	/// matches nothing. A pants item is told apart by its resource name, tested for pants, short,
	/// then underwear in that order, so a name containing pants_short gives PANTS.
	/// </summary>
	protected CharacterConstants.CLOTH_TYPE FindClothType(uint typeItem,string nameResources = ""){
		CharacterConstants.CLOTH_TYPE clothType = CharacterConstants.CLOTH_TYPE.TOP;
		switch((ItemModel.ItemType)typeItem){
			case ItemModel.ItemType.CLOTH_OBJECT_TOP:
				clothType = CharacterConstants.CLOTH_TYPE.TOP;
				break;
			case ItemModel.ItemType.CLOTH_OBJECT_SHOES:
				clothType = CharacterConstants.CLOTH_TYPE.SHOES;
				break;
			case ItemModel.ItemType.HAT_TYPE:
				clothType = CharacterConstants.CLOTH_TYPE.HAT;
				break;
			case ItemModel.ItemType.ACCESSORY_HEAD:
				clothType = CharacterConstants.CLOTH_TYPE.GLASSES;
				break;
			case ItemModel.ItemType.CLOTH_OBJECT_PANTS:
				if(nameResources.Contains(CharacterConstants.CLOTH_TYPE.PANTS.ToString().ToLower())){
					clothType = CharacterConstants.CLOTH_TYPE.PANTS;
				}else if(nameResources.Contains(CharacterConstants.CLOTH_TYPE.SHORT.ToString().ToLower())){
					clothType = CharacterConstants.CLOTH_TYPE.SHORT;
				}else if(nameResources.Contains(CharacterConstants.CLOTH_TYPE.UNDERWEAR.ToString().ToLower())){
					clothType = CharacterConstants.CLOTH_TYPE.UNDERWEAR;
				}
				break;
		}
		return clothType;
	}
	
	/// <summary>
	/// A failed texture is dropped from the map so ApplyCloth skips its slot, yet it still counts
	/// as loaded so capture is not held back.
	/// </summary>
	protected void OnErrorClothLoad(ObjectLoader obj){
		ItemModel modelItem = obj.Params[0] as ItemModel;
		if(m_clothTextureList.ContainsKey(obj.nameToLoad)){
			m_clothTextureList.Remove(obj.nameToLoad);	
		}
		m_clothTextureLoadingCount--;
		m_nbElemLoad++;
		ApplyCloth(modelItem);
	}
	/// <summary>
	/// Stores the texture under the name it was requested with; a result that is not a Texture2D
	/// throws.
	/// </summary>
	protected void OnCompleteClothLoad(ObjectLoader obj){
		ItemModel modelItem = obj.Params[0] as ItemModel;
		Texture2D text = (obj.texture as Texture2D);
		if(text==null)
			throw new Exception("Texture is null in Character WearCloth");
		if(!m_clothTextureList.ContainsKey(obj.nameToLoad)){
			m_clothTextureList.Add(obj.nameToLoad,text);
		}else{
			m_clothTextureList[obj.nameToLoad] = text;	
		}
		m_nbElemLoad++;
		m_clothTextureLoadingCount--;
		ApplyCloth(modelItem);
	}
	
	/// <summary>
	/// Each material name is the slot enum's name string. After applying, it frees the loaders and
	/// maps, clears the busy flag and starts the next queued item. With A loading and B and C
	/// queued, A's completion starts B, B's completion removes B and starts C, and C's completion
	/// empties the queue.
	/// </summary>
	protected void ApplyCloth(ItemModel itemLoad){
		if(m_clothTextureLoadingCount==0){ //When texture are loaded for this wear cloth, we fix cloth in the right place
			m_characModel.setClothType(FindClothType(itemLoad.itemTypeId,itemLoad.nameResources));
			
			foreach(KeyValuePair<CharacterConstants.MATERIAL_TYPE,string> kvp in m_clothMaterialTextureNameList){
				string materialName = kvp.Key.ToString();
				Texture2D tempTex = null;
				if(m_clothTextureList.ContainsKey(kvp.Value)){
					tempTex = m_clothTextureList[kvp.Value];
				}
				if(tempTex!=null){
					tempTex.name = kvp.Value;
					m_characModel.ChangeClothTexture(materialName,tempTex);
				}
			}
			ResetLoader(itemLoad.itemTypeId);
			m_clothLoading = false;
			if(m_clothesToLoadlist.Count>0){
				m_clothesToLoadlist.Remove(itemLoad);
				if(m_clothesToLoadlist.Count>0){
					WearCloth(m_clothesToLoadlist[0]);
				}
			}
		}
	}
	
	/// <summary>
	/// Names the eyes texture with the resource name passed in Params, then hands it to the model.
	/// </summary>
	protected void OnEyesLoaded(ObjectLoader loader){
		Texture2D text = loader.texture as Texture2D;
		text.name = (string)loader.Params[0];
		m_characModel.SetEyes(text);
		m_nbElemLoad++;
	}
	/// <summary>
	/// The hair mesh and texture arrive in either order; each callback stores its half, and
	/// OnHairLoaded applies them once both exist.
	/// </summary>
	protected void OnHairMeshLoaded(ObjectLoader loader){
        m_hairMesh = loader.asset as GameObject;
		OnHairLoaded();
	} 
	protected void OnHairTexLoaded(ObjectLoader loader){
        m_hairTex = loader.TextureNonReadable;
		OnHairLoaded();
	} 
	
	protected void OnHairLoaded(){
		// The fields are cleared after the handover, so the model holds the pair and the pair
		// counts only once.
		if(m_hairTex!=null && m_hairMesh!=null){
			m_characModel.SetHair(m_hairMesh,m_hairTex);
			m_characModel.SetHairColor(m_infoPlayer.currentHairsColors);
			m_hairTex = null;
			m_hairMesh = null;
			m_nbElemLoad++;
		}
	} 
	
	protected void OnMouthLoaded(ObjectLoader loader){
		Texture2D text = loader.texture as Texture2D;
		text.name = (string)loader.Params[0];
		m_characModel.SetMouth(text);
		m_nbElemLoad++;
	} 
	
	protected void OnBeardMeshLoaded(ObjectLoader loader){
        m_beardMesh = loader.asset as GameObject;
		OnBeardLoaded();
	} 
	protected void OnBeardTexLoaded(ObjectLoader loader){
		m_beardTex = loader.TextureNonReadable;
		OnBeardLoaded();
	} 
	
	protected void OnBeardLoaded(){
		// Needs the texture, and also the mesh unless the item has none, in which case SetBeard
		// receives a null mesh.
		if(m_beardTex!=null && (bhasNoBeardMesh || (!bhasNoBeardMesh && m_beardMesh!=null))){
            m_characModel.SetBeard(m_beardMesh,m_beardTex);
			m_characModel.SetHairColor(m_infoPlayer.currentHairsColors);
			m_beardMesh = null;
			m_beardTex = null;
			m_nbElemLoad++;
		}
	}
	
	/// <summary>
	/// Uses one loader per skin texture; the name travels in Params so the callback can pass it to
	/// the model.
	/// </summary>
	protected void SetSkinHead(string nameTex = "texture_mpm_no_text"){
		WwwRes wwwLoad = ObjectFactory.instance.GetTexturePng("3d/android/textures/",nameTex);
		
		ObjectLoader obj = gameObject.AddComponent<ObjectLoader>();
		obj.SetParams(wwwLoad,string.Empty,typeof(Texture),new CallBackLoad(OnSkinHeadLoaded),null,nameTex);
	}
	
	protected void OnSkinHeadLoaded(ObjectLoader obj){
		m_characModel.SetSkinHead(obj,obj.Params[0] as string);
		m_nbElemLoad++;
	}
	
	protected void SetSkinBody(string nameTex = "texture_mpm_no_text"){
		WwwRes wwwLoad = ObjectFactory.instance.GetTexturePng("3d/android/textures/",nameTex);
		
		ObjectLoader obj = gameObject.AddComponent<ObjectLoader>();
		obj.SetParams(wwwLoad,string.Empty,typeof(Texture),new CallBackLoad(OnSkinBodyLoaded),null,nameTex);
	}
	
	protected void OnSkinBodyLoaded(ObjectLoader obj){
		m_characModel.SetSkinBody(obj,obj.Params[0] as string);
		m_nbElemLoad++;
	}
	
	/// <summary>
	/// Only logs; the state stays Loading and no capture happens.
	/// </summary>
	protected void OnError(ObjectLoader loader){
		Debug.LogError("Error loading character snapshot : "+loader.error);
	}

	public PlayerModel PlayerInfo {
		get {
			return m_infoPlayer;
		}
	}

	/// <summary>
	/// Replaces the loaders recorded for an item type, stopping the old ones first so that Add does
	/// not meet an existing key.
	/// </summary>
	protected void AddLoaders(uint key,params ObjectLoader[] loaderList){
		if(m_loaderDictionnary.ContainsKey(key)){
			ResetLoader(key);
		}
		m_loaderDictionnary.Add(key,loaderList);
	}
	
	/// <summary>
	/// Stops and destroys the loaders of one item type. Only top, pants and shoes item types also
	/// clear the outstanding count and both cloth maps.
	/// </summary>
	protected void ResetLoader(uint key){
		if(m_loaderDictionnary.ContainsKey(key)){
			ObjectLoader[] toDelete = m_loaderDictionnary[key];
			foreach(ObjectLoader loaToDelte in toDelete){
				if(loaToDelte!=null){
					loaToDelte.Stop();
					Destroy(loaToDelte);
				}
			}
			m_loaderDictionnary.Remove(key);
		}
		
		switch((ItemModel.ItemType)key){
		case ItemModel.ItemType.CLOTH_OBJECT_TOP:
		case ItemModel.ItemType.CLOTH_OBJECT_PANTS:
		case ItemModel.ItemType.CLOTH_OBJECT_SHOES:
			m_clothTextureLoadingCount = 0;
			m_clothMaterialTextureNameList.Clear();
			m_clothTextureList.Clear();
			break;		
		}
	}
	
	
}
