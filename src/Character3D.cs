using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Character3D : MonoBehaviour
{
    /// <summary>
    /// Added by Init: 1.2 units high, 0.3 in radius, along the Y axis. It is null before Init.
    /// </summary>
    public CapsuleCollider capsule;

    /// <summary>
    /// The parent object that holds CameraGame and CameraPopup. OnDestroy destroys it, and that
    /// also destroys this model.
    /// </summary>
    private GameObject _modelScene;
    private bool _init;
    /// <summary>
    /// Two prop slots: index 0 is filled from AnimElem.object3d and index 1 from object3d2.
    /// _textures3d holds each slot's texture at the same index. Both are named after their source,
    /// so LoadObjectAsset can skip reloading an unchanged prop or texture.
    /// </summary>
    private GameObject[] _assets3d = new GameObject[2];
    private Texture2D[] _textures3d = new Texture2D[2];
    /// <summary>
    /// The player registered as current. PlayAnimTag sets it only when none is set, OnAnimStart
    /// replaces it, and StopAnim and OnDestroyAnimPplayer clear it.
    /// </summary>
    public Charac3DAnimPlayer _currentAnimPlayer;
    public static AnimationModel animationModel;

    /// <summary>Layer of a popup showing the character: the GUI popup layer, seen and picked by the GUI camera.</summary>
    public enum CAMERA_MASK
    {
        POPUP = 11,
    }

	/// <summary>
	/// Clip time of the character's current clip and of the first prop's clip. Pause(true) captures
	/// them and Pause(false) passes them back to PlayAnimation as forced start times.
	/// </summary>
	private float _onPauseAnimationTime;
    private float _onPauseAsset3dAnimationTime;
    private bool _isPaused;
    /// <summary>
    /// True when Pause(true) captured at least one time; only then does Pause(false) restart the
    /// animation.
    /// </summary>
    private bool _isPausedAnim;
    /// <summary>
    /// The last element and first-prop texture given to PlayAnimation, kept so that a resume can
    /// replay them.
    /// </summary>
    private AnimationModel.AnimElem _currentAnimElem;
    private string _currentAnimTexture3D = string.Empty;
    /// <summary>
    /// Name of the character clip last set up by PlayAnimation; Pause reads its time through this
    /// name.
    /// </summary>
    private string _currentClipAnimName = string.Empty;
    /// <summary>
    /// Each StartAnimation call that finds a prop clip overwrites this, so after PlayAnimation it
    /// names the clip of the last prop that had one.
    /// </summary>
    private string _currentAsset3DClipAnimName = string.Empty;
	
	
	
    // Simple Range cameras
    private Camera _CameraGame;
    private Camera _CameraPopup;
    private Camera _CameraPortrait;

    /// <summary>
    /// Added by InitMorpher, on the head and on five body meshes. UpdateShapeMorph drives the five
    /// body ones together.
    /// </summary>
    private MorpherHead _morpherHead;
	
    private Morpher _morpherBody;
    private Morpher _morpherCalf;
    private Morpher _morpherPant;
    private Morpher _morpherShort;
    private Morpher _morpherThighs;

    //Objects linked at body for the moment only hair and hat
    private GameObject _currentBeard;
    private GameObject _currentHair;
	/// <summary>
	/// Dirty flags and ratios of the last SetHair and SetBeard calls, stored so that InitModelClone
	/// can dress the clone the same way.
	/// </summary>
	private bool _dirtyHair;
    private bool _dirtyBeard;
	private float _dirtyHairRatio;
    private float _dirtyBeardRatio;
	
    /// <summary>
    /// Accessory instances owned by this model, plus the textures applied to them. Each Set method
    /// destroys the old instance and its textures before it creates a new one.
    /// </summary>
    private GameObject _currentHat;
    private GameObject _currentGlasses;
    /// <summary>
    /// Index into CharacterConstants.HAIR_COLOR last accepted by SetHairColor.
    /// </summary>
    private int _currentHairColor;
    private Texture2D _currentTextHat;
    private Texture2D _currentTexHair;
    private Texture2D _currentTexBeard;
    private Texture2D _currentTexAccessory;

    //Color at skin and other parts
    private Color _currentSkinColor;

    //Cloths texture at body clothes
    private Dictionary<string, Texture2D> _currentClothes;

    //Cloth type to be show
    private CharacterConstants.CLOTH_TYPE _currentClothType;

    //Texture for eyes and mouth
    private Texture2D _eyeTexture;

    private Texture2D _mouthTexture;
    /// <summary>
    /// Composite of eyes over mouth. CreateHeadTexture creates it with the eye texture's size and
    /// binds it as _SecondTex of this head and of the clone's head, so pixel updates reach both.
    /// </summary>
    private Texture2D _headTexture;

    /// <summary>
    /// Becomes true once CreateHeadTexture has made the composite, which needs an eye texture
    /// first.
    /// </summary>
    public bool HasHeadTex{
        get{return _headTexture != null;}
    }

    //Skin tonality for head and body skin
    private Texture2D _skinHeadTexture;
    /// <summary>
    /// Owned by this model: the ObjectLoader overloads of SetSkinHead and SetSkinBody destroy the
    /// previous texture before they take a new one.
    /// </summary>
    private Texture2D _skinBodyTexture;

    private Texture2D _emptyTex;

    public Texture2D EmptyTex {
        get { 
            // Created on first use, with the body skin's size; it stays null while no body skin is
            // set. A Color32 array starts at all zero, so every pixel is black with zero alpha.
            if (_emptyTex == null && _skinBodyTexture != null) {
                _emptyTex = new Texture2D (_skinBodyTexture.width, _skinBodyTexture.height, TextureFormat.ARGB32, false);
                Color32[] black = new Color32[_emptyTex.width * _emptyTex.height];
                black.Initialize ();
                _emptyTex.SetPixels32 (black);
                _emptyTex.Apply (false);
                // ChangeClothTexture checks for this name and does not destroy this texture when a
                // cloth replaces it.
                _emptyTex.name = "NoTexCloth";
            }
            return _emptyTex;
        }
    }
    //Skin color
    private Color _color;

    //Head no update
    private bool _updateHead;

    /// <summary>
    /// Public fields, but SetShape and EvolveShape keep _shapeRatio within 0 to 1.
    /// </summary>
    public CharacterConstants.SHAPE_TYPE _shapeType;
    public float _shapeRatio;

    /// <summary>
    /// The mirrored copy that CreateModelClone builds. It stays null until its bundle has loaded,
    /// and forwarding calls made before then are skipped.
    /// </summary>
    private Character3D _modelClone;
    /// <summary>
    /// Empty holder that CreateModelClone creates as the clone's scene root; the clone model is
    /// placed under it.
    /// </summary>
    private GameObject _modelCloneGameObject;

    //Color of the Outline
    private Color _currentOutlineColor;

    //Strength of the outline
    private float _outlineThickness;

    //Self Illumination (brightness)
    private float _selfIllum;

	/// <summary>
	/// Maps a clip name to the Time.time of its last use, for clips added to this model's
	/// Animation. UseAnimationLRU removes the oldest clips so that adding a new name keeps the
	/// count at or below m_maxAttachedAnimation.
	/// </summary>
	private Dictionary<string, float> m_dicAnimationLRU = new Dictionary<string, float>();
	/// <summary>
	/// Init lowers this to 5 on low-memory devices. A value of zero or less turns eviction off.
	/// </summary>
	private int                       m_maxAttachedAnimation = 20;		// How many anim file can be lock at once without any detach

    public bool isPaused
    {
        get { return _isPaused; }
    }

    public delegate int OnAnimEndCallBack(Character3D model, bool isAnimEnd);

	/// <summary>
	/// Shared by all instances of this class.
	/// </summary>
	static private Light[]             m_allLights = null;
	/// <summary>
	/// Returns the lights below the object tagged CharacterModelsScene, inactive ones included, or
	/// null when no such object exists. A cullingMask of 16384 is 1 &lt;&lt; 14, so it lights only
	/// layer 14; those lights are switched off here, and OnLoadClone enables copies of them under
	/// each clone instead.
	/// </summary>
	static private Light[] GetLights()
	{
		// A scene reload (ResynchGame) destroys the cached lights with the scene: they are looked up again.
		if (m_allLights == null || System.Array.Exists(m_allLights, light => light == null))
		{
			GameObject gameScene = GameObject.FindGameObjectWithTag("CharacterModelsScene");
			if (gameScene != null)
			{
				m_allLights = gameScene.GetComponentsInChildren<Light>(true);
				if (m_allLights != null)
				{
					int iCount = m_allLights.Length;
					for (int i = 0; i < iCount; ++i)
					{
						if(m_allLights[i].cullingMask == 16384)
						{
							m_allLights[i].enabled = false;
						}
					}
				}
			}
		}

		return m_allLights;
	}

    // Use this for initialization
    public Character3D()
    {
        _init = false;
    }

    /// <summary>
    /// Must be called once, after the model is parented under its scene object and before any other
    /// method. If CameraPortrait is missing, it logs and returns early, leaving shaders, morphers,
    /// outline, collider and IsInit unset.
    /// </summary>
    public void Init()
    {
        _modelClone = null;
        _eyeTexture = null;
        _mouthTexture = null;
        _headTexture = null;
        _updateHead = false;

        _modelScene = transform.parent.gameObject;

        _currentClothes = new Dictionary<string, Texture2D>();
        // CameraGame and CameraPopup are looked up under the parent scene object, CameraPortrait
        // under the model itself. A missing CameraGame or CameraPopup makes these lines throw,
        // while a missing CameraPortrait is handled below.
        _CameraGame = _modelScene.transform.Find("CameraGame").camera;
        _CameraPopup = _modelScene.transform.Find("CameraPopup").camera;

        Transform portrait = transform.Find("CameraPortrait");
        if(portrait == null)
        {
            Debug.LogError("Error initilizing Camera CharacterModel");
            return;
        }
        else _CameraPortrait = portrait.camera;
        // cullingMask is a layer bitmask. 32768 is 1 << 15, the layer Init gives this model, and
        // 16384 is 1 << 14, the layer of the clone. The game camera therefore sees this model,
        // while the popup and portrait cameras see a clone.
        _CameraGame.cullingMask = 32768;
        _CameraPopup.cullingMask = 16384;
        _CameraPortrait.cullingMask = 16384;

        _CameraGame.isOrthoGraphic = true;
        _CameraPortrait.isOrthoGraphic = true;
        _CameraPopup.isOrthoGraphic = true;

        // Orthographic size is half the visible height in world units: the game camera shows 4
        // units, the popup 1.76 and the portrait 0.9.
        _CameraGame.orthographicSize = 2.0f; 
        _CameraGame.nearClipPlane = 0.3f; 
        _CameraGame.farClipPlane = 10.0f;

        _CameraPopup.orthographicSize = 0.88f;
        _CameraPopup.nearClipPlane = 0.3f; 
        _CameraPopup.farClipPlane = 3.0f;

        _CameraPortrait.orthographicSize = 0.45f;
        _CameraPortrait.nearClipPlane = 0.3f;
        _CameraPortrait.farClipPlane = 3.0f;

        // Clearing to Color.clear leaves the background of each render texture transparent.
        _CameraGame.clearFlags = CameraClearFlags.Color;
        _CameraPopup.clearFlags = CameraClearFlags.Color;
        _CameraPortrait.clearFlags = CameraClearFlags.Color;

        _CameraGame.backgroundColor = Color.clear;
        _CameraPopup.backgroundColor = Color.clear;
        _CameraPortrait.backgroundColor = Color.clear;

        _CameraGame.targetTexture = ObjectFactory.instance.createCharacGameRenderTexture();
        _CameraPopup.targetTexture = ObjectFactory.instance.createCharacPopupRenderTexture();
        _CameraPortrait.targetTexture = ObjectFactory.instance.createCharacPortraitRenderTexture();

        // Disabled cameras do not render automatically every frame.
        _CameraGame.enabled = false;
        _CameraPopup.enabled = false;
        _CameraPortrait.enabled = false;

        // Pant and short meshes get Custom/CharacterPants and every other skinned mesh gets
        // Custom/Character. The head is a plain Renderer under the skeleton and is set separately
        // below. Reading .materials gives each renderer its own material instances.
        SkinnedMeshRenderer[] renders = GetComponentsInChildren<SkinnedMeshRenderer>(true);
        Shader normal = Shader.Find("Custom/Character");
        Shader pant = Shader.Find("Custom/CharacterPants");
        Shader obj;
        foreach (SkinnedMeshRenderer render in renders)
        {
            if (render.gameObject.name == CharacterConstants.MESH_PART.MPM_MESH_pant.ToString() || render.gameObject.name == CharacterConstants.MESH_PART.MPM_MESH_short.ToString())
            {
                obj = pant;
            }
            else
            {
                obj = normal;
            }

            foreach (Material mat in render.materials)
            {
                mat.shader = obj;
            }
        }
        Material[] mats = transform.Find("MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/MPM_BIP_ Neck" +
                                         "/MPM_BIP_ Head/MPM_MESH_head").gameObject.GetComponent<Renderer>().materials;
        foreach (Material mat in mats)
        {
            mat.shader = normal;
        }
        //Add Morph at each parts of the body
        InitMorpher();

        // InitMorpher runs first, so the MORPH source objects are already inactive;
        // GetComponentsInChildren skips inactive objects by default, so those sources get no
        // outline values.
        InitOutline();
		
        //Add a Capsule collider
        capsule = gameObject.AddComponent<CapsuleCollider>();
        capsule.height = 1.2f;
        capsule.radius = 0.3f;
        capsule.center = CharacterConstants.CAPSULE_CENTER;
        // Direction 1 is the Y axis.
        capsule.direction = 1;
        // Layer 15 matches CameraGame's mask 32768. Props and accessories added later copy
        // gameObject.layer, so they land on the same layer.
        Utils.SetLayerRecursively(this.gameObject, 15);

        _currentBeard = null;
        _currentHair = null;
        _currentHat = null;

        for(int i =0;i< _assets3d.Length ;i++)
        {
            _assets3d[i] = null;
            _textures3d[i] = null;
        }
		// With little memory, fewer clips stay attached before UseAnimationLRU starts removing
		// them.
		if( MobileCapabilities.HasLowMemory)
		{
			m_maxAttachedAnimation = 5;
		}
        _init = true;
    }

    public bool IsInit
    {
        get { return _init; }
    }
    /// <summary>
    /// 0.45 is the portrait camera's size, so the popup frames the same close view from
    /// CAMERA_POPUP_POSITION_PORTRAIT. ReinitPopupCamera restores Init's 0.88 and the default
    /// position. Both do nothing before Init.
    /// </summary>
    public void SetPopupPortrait()
    {
        if (_CameraPopup != null)
        {
            _CameraPopup.orthographicSize = 0.45f;
            _CameraPopup.transform.localPosition = CharacterConstants.CAMERA_POPUP_POSITION_PORTRAIT;
        }
    }

    public void ReinitPopupCamera()
    {
        if (_CameraPopup != null)
        {
            _CameraPopup.orthographicSize = 0.88f;
            _CameraPopup.transform.localPosition = CharacterConstants.CAMERA_POPUP_POSITION;
        }
    }

    /// <summary>
    /// Adds a MorpherHead to the head mesh and a Morpher to each of the five body meshes. It then
    /// sorts every direct child whose name contains MORPH into them and deactivates that child so
    /// it is not drawn. Matching is case-sensitive and the first hit wins, in the order head, nose,
    /// ear, BODY, CALF, PANT, SHORT, THIGHS. A child that matches none is only hidden, and meshes
    /// are added in child order.
    /// </summary>
    private void InitMorpher()
    {
        List<Mesh> mshNoses = new List<Mesh>();
        List<Mesh> mshHeads = new List<Mesh>();
        List<Mesh> mshEars = new List<Mesh>();


        _morpherHead = transform.Find("MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/MPM_BIP_ Neck/MPM_BIP_ Head/MPM_MESH_head")
            .gameObject.AddComponent<MorpherHead>();
        _morpherBody = transform.Find(CharacterConstants.MESH_PART.MPM_MESH_body.ToString()).gameObject.AddComponent<Morpher>();
        _morpherCalf = transform.Find(CharacterConstants.MESH_PART.MPM_MESH_calf.ToString()).gameObject.AddComponent<Morpher>();
        _morpherPant = transform.Find(CharacterConstants.MESH_PART.MPM_MESH_pant.ToString()).gameObject.AddComponent<Morpher>();
        _morpherShort = transform.Find(CharacterConstants.MESH_PART.MPM_MESH_short.ToString()).gameObject.AddComponent<Morpher>();
        _morpherThighs = transform.Find(CharacterConstants.MESH_PART.MPM_MESH_thighs.ToString()).gameObject.AddComponent<Morpher>();

        foreach (Transform morph in transform)
        {
            if (morph.name.Contains("MORPH"))
            {
                morph.gameObject.active = false;
                if (morph.name.Contains("head"))
                {
                    mshHeads.Add(morph.gameObject.GetComponent<MeshFilter>().mesh);
                }
                else if (morph.name.Contains("nose"))
                {
                    mshNoses.Add(morph.gameObject.GetComponent<MeshFilter>().mesh);
                }
                else if (morph.name.Contains("ear"))
                {
                    mshEars.Add(morph.gameObject.GetComponent<MeshFilter>().mesh);
                }
                else if (morph.name.Contains("BODY"))
                {
                    _morpherBody.AddMorph(morph.GetComponent<MeshFilter>().mesh);
                }
                else if (morph.name.Contains("CALF"))
                {
                    _morpherCalf.AddMorph(morph.GetComponent<MeshFilter>().mesh);
                }
                else if (morph.name.Contains("PANT"))
                {
                    _morpherPant.AddMorph(morph.GetComponent<MeshFilter>().mesh);
                }
                else if (morph.name.Contains("SHORT"))
                {
                    _morpherShort.AddMorph(morph.GetComponent<MeshFilter>().mesh);
                }
                else if (morph.name.Contains("THIGHS"))
                {
                    _morpherThighs.AddMorph(morph.GetComponent<MeshFilter>().mesh);
                }
            }
        }

        // The head morpher receives its three mesh lists in one step, after the scan has collected
        // them all.
        _morpherHead.m_MeshesHead = mshHeads.ToArray();
        _morpherHead.m_MeshesNoses = mshNoses.ToArray();
        _morpherHead.m_MeshesEars = mshEars.ToArray();
    }

    /// <summary>
    /// Sets the default outline (CharacterConstants.OUTLINE_COLOR, width 0.011, self-illumination
    /// 0.6) on the renderers that exist at Init time.
    /// </summary>
    private void InitOutline()
    {
        _currentOutlineColor = CharacterConstants.OUTLINE_COLOR;
        _outlineThickness = 0.011f;
        _selfIllum = 0.6f;

        ChangeOutlineColor(_currentOutlineColor, _outlineThickness, _selfIllum);
    }

    // Use this for initialization
    void Start()
    {
    }

    public Color CurrentOutlineColor
    {
        get { return _currentOutlineColor; }
    }

    void Update()
    {
        // Recomposes the face once SetEyes or SetMouth has flagged a change.
        if (_updateHead)
            RecalculateHeadTex();

        //temp start character pump
        if (rigidbody != null)
        {
            // The torque pulls the Y angle back toward 180 degrees. For example, an angle of 200
            // gives rotateY 2 and a torque of -2 about Y, and an angle of 170 gives a torque of
            // +1.
            float rotateY = (transform.localEulerAngles.y - 180f) * 0.1f;
            rigidbody.AddTorque(Vector3.up * -rotateY);
        }
    }

    /// <summary>
    /// Stops every ObjectLoader below the model, frees the three render textures created in Init,
    /// and destroys the clone holder and the parent scene object. It assumes Init assigned all
    /// three cameras.
    /// </summary>
    void OnDestroy()
    {
        ObjectLoader[] loaders = GetComponentsInChildren<ObjectLoader>();

        foreach (ObjectLoader loader in loaders)
        {
            loader.Stop();
        }

        if (_CameraGame.targetTexture != null) { Destroy(_CameraGame.targetTexture); }
        if (_CameraPopup.targetTexture != null) { Destroy(_CameraPopup.targetTexture); }
        if (_CameraPortrait.targetTexture != null) { Destroy(_CameraPortrait.targetTexture); }

        if (_modelCloneGameObject != null)
        {
            Destroy(_modelCloneGameObject);
        }
        _modelCloneGameObject = null;
        _modelClone = null;

        if (_modelScene != null)
        {
            // Unity destroys children with their parent, so this also removes this model and its
            // cameras.
            Destroy(_modelScene);
        }
        _modelScene = null;
    }

    /// <summary>
    /// Coroutine that fetches what an element needs without showing anything. It adds the clip if
    /// missing, then downloads the element's two prop bundles, the texture given as tex and
    /// elem.texture3d2, and hands each loader to ObjectFactory.SaveBundle. Nothing is instantiated,
    /// and null or empty names are skipped.
    /// </summary>
    public IEnumerator PreloadAnimation(AnimationModel.AnimElem elem, string tex)
    {
        string name       = elem.name;
        string objects3d  = elem.object3d;
        string texture3dName = tex;
        string objects3d2 = elem.object3d2;
        string texture3d2Name = elem.texture3d2;
        WrapMode mode = elem.mode;

        if (animation.GetClip(name) == null)
        {
            yield return StartCoroutine(LoadAnim(name, mode));
        }

        WwwRes wwwloader;
        if (!string.IsNullOrEmpty(objects3d))
        {
            wwwloader = ObjectFactory.instance.GetBundleLoader("3d/android/objects_anim/", objects3d, string.Empty);
            yield return wwwloader.Wait();
            ObjectFactory.instance.SaveBundle(wwwloader);
        }
        if (!string.IsNullOrEmpty(objects3d2))
        {
            wwwloader = ObjectFactory.instance.GetBundleLoader("3d/android/objects_anim/", objects3d2, string.Empty);
            yield return wwwloader.Wait();
            ObjectFactory.instance.SaveBundle(wwwloader);
        }
        if (!string.IsNullOrEmpty(texture3dName))
        {
            wwwloader = ObjectFactory.instance.GetTexturePng("3d/android/textures/", texture3dName);
            yield return wwwloader.Wait();
            ObjectFactory.instance.SaveBundle(wwwloader);
        }
        if (!string.IsNullOrEmpty(texture3d2Name))
        {
            wwwloader = ObjectFactory.instance.GetTexturePng("3d/android/textures/", texture3d2Name);
            yield return wwwloader.Wait();
            ObjectFactory.instance.SaveBundle(wwwloader);
        }
    }

    /// <summary>
    /// Coroutine that stores elem and texture3d for a later resume, loads the clip and both prop
    /// slots, then sets up and cross-fades the clip over 0.1 seconds and starts the props with the
    /// same speed and wrap mode. With forceTime, the clip starts at animTime and each prop at its
    /// own time, instead of the start or end picked from the sign of the speed.
    /// </summary>
    public IEnumerator PlayAnimation(AnimationModel.AnimElem elem, string texture3d = "",
        bool forceTime = false, float animTime = 0f, float asset3DTime = 0f, float asset3D2Time = 0f)
    {
        _currentAnimElem = elem;
        _currentAnimTexture3D = texture3d;

        string name = elem.name;
        string objects3d = elem.object3d;
        string texture3dName = texture3d;
        string objects3d2 = elem.object3d2;
        string texture3d2Name = elem.texture3d2;
        WrapMode mode = elem.mode;
        float speed = elem.speedAnim;

        if (animation.GetClip(name) == null)
        {
            yield return StartCoroutine(LoadAnim(name, mode));
        }

        // Slot 0 takes the element's first prop with the texture argument, and slot 1 takes the
        // second prop with elem.texture3d2. An empty prop name clears its slot.
        yield return StartCoroutine(LoadObjectAsset(objects3d, texture3dName, 0, mode));
        yield return StartCoroutine(LoadObjectAsset(objects3d2, texture3d2Name, 1, mode));

        bool applyPause = false;

        // If the model was paused, it is unpaused for the setup and paused again at the end. Time
        // and speed then apply to an enabled Animation, and the paused state is kept. The clip saved
        // by the pause is dropped first, so unpausing here does not replay it over this one.
        if (isPaused)
        {
            applyPause = true;
            _isPausedAnim = false;
            Pause(false);
        }

        //Si la vitesse est negative, mettre le time a la fin au lieu du debut
        if (speed < 0)
        {
            // Example: a speed of -1 on a 2-second clip starts at 2 s and runs back toward 0. A
            // positive speed rewinds to 0 instead.
            if (animation[name] != null)
            {
                animation[name].speed = speed;
                animation[name].time = animation[name].length;
            }
        }
        else
        {
            if (animation[name] != null)
            {
                animation[name].speed = speed;
                animation.Rewind(name);
            }
        }

        // This is recorded even when no clip could be loaded; Pause then finds no state under this
        // name and saves no character time.
        _currentClipAnimName = name;
        if (animation[name] != null)
        {
            if (forceTime)
            {
                animation[name].time = animTime;
            }

            animation[name].wrapMode = mode;
        }

		// Refreshes this clip's last-use time. A clip that LoadAnim has just added is already in
		// the table, so this call removes nothing.
		UseAnimationLRU(name);
        animation.CrossFade(name, 0.1f);

        // Start Objects anim
        StartAnimation(_assets3d[0], forceTime, mode, speed, asset3DTime, elem.billboard);
        StartAnimation(_assets3d[1], forceTime, mode, speed, asset3D2Time, elem.billboard2);

        if (applyPause)
        {
            Pause(true);
        }
    }

    /// <summary>
    /// Coroutine that adds a clip called name to this model's Animation. It first asks ResUtils for
    /// a clip already in the scene; otherwise it downloads the bundle from 3d/android/perso_anim/,
    /// instantiates its main asset as a clip and renames it to match what PlayAnimation looks up. A
    /// missing bundle or a main asset that is not a clip ends it without adding anything.
    /// </summary>
    private IEnumerator LoadAnim(string name, WrapMode mode)
    {
        AnimationClip clipAnim = ResUtils.FindSceneAssetsAnimationClip(name);

        if (clipAnim == null)
        {
            WwwRes animBundle = ObjectFactory.instance.GetBundleLoader("3d/android/perso_anim/", name, string.Empty);
            yield return animBundle.Wait();

            var bundle = animBundle.assetBundle;
            if (bundle != null)
            {
                clipAnim = Instantiate(bundle.mainAsset) as AnimationClip;
                if (clipAnim == null)
                {
                    Debug.LogError("Asset not an AnimationClip : " + bundle.mainAsset.name);
                    yield break;
                }

                clipAnim.name = name;
                // Unload(true) frees the bundle and everything loaded from it; the instantiated
                // clip is a separate object and survives.
                bundle.Unload(true);
                bundle = null;
            }
            ObjectFactory.instance.SaveBundle(animBundle);
            if (clipAnim == null)
            {
                yield break;
            }
        }

		clipAnim.wrapMode = mode;

        // The name is registered before AddClip, so any clip removed to make room is gone before
        // the new one is attached.
        UseAnimationLRU(name);
        animation.AddClip(clipAnim, name);
    }

    /// <summary>
    /// Starts a prop's default clip in step with the character: same speed, the same reverse-start
    /// rule, an optional forced time, and the same wrap mode. billboard adds a BillboardObject
    /// holding the main camera's current rotation; otherwise any existing one is removed. A null
    /// prop, or one without an Animation clip, is ignored.
    /// </summary>
    private void StartAnimation(GameObject asset, bool forceTime, WrapMode mode, float speed, float time, bool billboard)
    {
        if (asset != null)
        {
            if (asset.animation != null && asset.animation.clip != null)
            {
                if (speed < 0)
                {
                    asset.animation[asset.animation.clip.name].speed = speed;
                    asset.animation[asset.animation.clip.name].time = asset.animation[asset.animation.clip.name].length;
                }
                else
                {
                    asset.animation[asset.animation.clip.name].speed = speed;
                    asset.animation.Rewind();
                }

                _currentAsset3DClipAnimName = asset.animation.clip.name;
                if (forceTime)
                    asset.animation[asset.animation.clip.name].time = time;
                asset.animation[asset.animation.clip.name].wrapMode = mode;
                if (billboard)
                {
                    BillboardObject billboardAsset = asset.AddComponent<BillboardObject>();
                    billboardAsset.Init();
                    billboardAsset.SetRotationToKeep(Camera.main.transform.rotation);
                }
                else
                {
                    Destroy(asset.GetComponent<BillboardObject>());
                }

                asset.animation.Play();
            }
        }
    }

	/// <summary>
	/// Marks _strName as used now. When the table is full and the name is new, it first removes
	/// least-recently-used clips from both the table and the Animation until there is room.
	/// Example: with the limit at 20 and 20 entries, a new name removes the oldest entry, leaving
	/// 19, and is then added as the 20th. A name already in the table never causes a removal.
	/// </summary>
	private void UseAnimationLRU(string _strName)
	{
		if( m_maxAttachedAnimation > 0 )
		{
			if( m_dicAnimationLRU.Count >= m_maxAttachedAnimation
			 && m_dicAnimationLRU.ContainsKey(_strName) == false )
			{
				bool clipDetachable = true;
				while( clipDetachable == true
				    && m_dicAnimationLRU.Count >= m_maxAttachedAnimation)
				{
					string animToDetachFromMe = FindAnimationLRU();
					// FindAnimationLRU returns an empty string for an empty table, and that ends
					// the loop.
					if( string.IsNullOrEmpty(animToDetachFromMe) == false)
					{
						Log.Print(string.Format("Detach animation clip \"{0}\" from Character \"{1}\""
						                      , animToDetachFromMe
						                      , transform.parent != null ? transform.parent.name : name)
						          , Log.NetworkDebugLevel.NONE);
						m_dicAnimationLRU.Remove(animToDetachFromMe);
						animation.RemoveClip(animToDetachFromMe);
					}
					else
					{
						clipDetachable = false;
					}
				} // while
			}
		}
			
		m_dicAnimationLRU[_strName] = Time.time;
	}

	/// <summary>
	/// Linear scan for the smallest timestamp; on a tie, the first entry met in dictionary order is
	/// kept. It starts from float.MaxValue so that any real time wins, and it returns string.Empty
	/// when there are no entries.
	/// </summary>
	private string FindAnimationLRU()
	{
		KeyValuePair<string, float> LetDeath = new KeyValuePair<string,float>(string.Empty, float.MaxValue);
		foreach( KeyValuePair<string, float> prev in m_dicAnimationLRU)
		{
			if( prev.Value < LetDeath.Value)
			{
				LetDeath = prev;
			}
		}
		
		return LetDeath.Key;
	}

    /// <summary>
    /// Coroutine that brings prop slot index in line with object3d and texture3dName. A prop or
    /// texture that already carries the requested name is kept; a different one is destroyed and
    /// replaced from 3d/android/objects_anim/ or 3d/android/textures/. An empty object3d clears the
    /// slot and its texture, and the texture is only looked at when a prop name is given.
    /// </summary>
    private IEnumerator LoadObjectAsset(string object3d, string texture3dName, int index, WrapMode mode)
    {
        if (object3d != string.Empty)
        {
            if (_assets3d[index] == null || _assets3d[index].name != object3d)
            {
                if (_assets3d[index] != null)
                {
                    Destroy(_assets3d[index]);
                }

                WwwRes objectAnimBundle = ObjectFactory.instance.GetBundleLoader("3d/android/objects_anim/", object3d, string.Empty);
                yield return objectAnimBundle.Wait();

                if (objectAnimBundle.error == null)
                {
                    var bundle = objectAnimBundle.assetBundle;
                    if (bundle != null)
                    {
                        _assets3d[index] = Instantiate(bundle.mainAsset) as GameObject;
                        _assets3d[index].name = object3d;
                        // The local values are read before parenting because assigning
                        // transform.parent keeps the world pose and rewrites the local one.
                        // Reapplying them places the prop relative to its bone as authored.
                        Vector3 localEulerAngles = _assets3d[index].transform.localEulerAngles;
                        Vector3 localPosition = _assets3d[index].transform.localPosition;
                        Vector3 localScale = _assets3d[index].transform.localScale;
                        bool resetLocalOrientation = false;
                        _assets3d[index].transform.parent = FindParent(object3d, ref resetLocalOrientation);
                        if (resetLocalOrientation)
						{
							// For belly and hand anchors, 270 is taken off the X angle: an X of 0
							// becomes -270, which is the same rotation as 90.
							localEulerAngles.x = localEulerAngles.x - 270;
                        }
						_assets3d[index].transform.localPosition = localPosition;
						_assets3d[index].transform.localEulerAngles = localEulerAngles;
                        _assets3d[index].transform.localScale = localScale;
                        if (_assets3d[index].animation != null)
                        {
                            _assets3d[index].animation.wrapMode = mode;
                        }

                        Utils.SetLayerRecursively(_assets3d[index], gameObject.layer);

                        // Unload(false) frees the bundle but keeps the prop instantiated from it.
                        bundle.Unload(false);
                        bundle = null;

                        // The root's own MeshRenderer is removed; the texture below goes on the
                        // first child's renderer.
                        Destroy(_assets3d[index].GetComponent<MeshRenderer>());
                    }
                }

                ObjectFactory.instance.SaveBundle(objectAnimBundle);

            }

            if (texture3dName != string.Empty)
            {
                if (_textures3d[index] == null || _textures3d[index].name != texture3dName)
                {
                    if (_textures3d[index] != null)
                    {
                        // The true argument lets Unity destroy the texture even when it is an
                        // asset.
                        DestroyImmediate(_textures3d[index], true);
                    }

                    WwwRes textureAnimBundle = ObjectFactory.instance.GetTexturePng("3d/android/textures/", texture3dName);
                    yield return textureAnimBundle.Wait();

                    if (textureAnimBundle.error == null)
                    {
                        var bundle = textureAnimBundle.assetBundle;

                        if (bundle != null)
                        {
                            _textures3d[index] = bundle.mainAsset as Texture2D;

                            bundle.Unload(false);
                            Destroy(bundle);
                            bundle = null;
                        }

                        if (_textures3d[index] != null)
						{
							_textures3d[index].name = texture3dName;
						}
                    }

                    ObjectFactory.instance.SaveBundle(textureAnimBundle);
                }
            }


            if (_textures3d[index] != null && _assets3d[index] != null)
            {
                // The material read through .material is this renderer's own copy. It gets the
                // Unlit/Transparent shader and the slot texture; without a texture, the prop keeps
                // its bundled material.
                Material mat = _assets3d[index].transform.GetChild(0).GetComponent<Renderer>().material;
                mat.shader = Shader.Find("Unlit/Transparent");
                mat.SetTexture("_MainTex", _textures3d[index]);
            }
        }
        else
        {
            if (_assets3d[index] != null)
            {
                Destroy(_assets3d[index]);
            }

            if (_textures3d[index] != null)
            {
                DestroyImmediate(_textures3d[index], true);
            }

            _assets3d[index] = null;
            _textures3d[index] = null;
        }
    }

    /// <summary>
    /// Picks an attachment bone by substring of the prop name, checked in the order belly, handl,
    /// handr, sol, with the first hit winning. Belly and hand anchors also set the flag that makes
    /// the caller turn the X angle. sol and unmatched names leave the path empty, and whenever Find
    /// returns null the model root is used.
    /// </summary>
    private Transform FindParent(string nameObj, ref bool _resetLocalOrientation)
    {
        _resetLocalOrientation = false;
        string parentTarget = string.Empty;
        if (nameObj.Contains("belly"))
        {
            _resetLocalOrientation = true;
              parentTarget = "MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/Dummy_belly";
        }
        else if (nameObj.Contains("handl"))
        {
            _resetLocalOrientation = true;
            parentTarget = "MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/MPM_BIP_ Neck/MPM_BIP_ L Clavicle" +
                "/MPM_BIP_ L UpperArm/MPM_BIP_ L Forearm/MPM_BIP_ L Hand/Dummy_handL";
        }
        else if (nameObj.Contains("handr"))
        {
            _resetLocalOrientation = true;
            parentTarget = "MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/MPM_BIP_ Neck/MPM_BIP_ R Clavicle" +
                "/MPM_BIP_ R UpperArm/MPM_BIP_ R Forearm/MPM_BIP_ R Hand/Dummy_handR";
        }
        else if (nameObj.Contains("sol"))
        {
            parentTarget = string.Empty;
        }

        Transform tsf = transform.Find(parentTarget);
        if (tsf != null) return tsf;
        else return transform;
    }

    /// <summary>
    /// Sets _Color to skinColor on every material of each skinned part named in MESH_PART and on
    /// the head material, stores the color for later reapplication, and forwards it to the clone.
    /// Each MESH_PART name must be a direct child with a SkinnedMeshRenderer, or this throws.
    /// </summary>
    public void changeMeshColor(Color skinColor)
    {
        SkinnedMeshRenderer render;
        foreach (CharacterConstants.MESH_PART value in Enum.GetValues(typeof(CharacterConstants.MESH_PART)))
        {
            render = transform.Find(value.ToString()).gameObject.GetComponent<SkinnedMeshRenderer>();
            foreach (Material mat in render.materials)
            {
                mat.SetColor("_Color", skinColor);
            }

            Material headmaterial = transform.Find("MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/MPM_BIP_ Neck" +
                                                       "/MPM_BIP_ Head/MPM_MESH_head").GetComponent<Renderer>().material;
            headmaterial.SetColor("_Color", skinColor);
        }
        _currentSkinColor = skinColor;

        if (_modelClone)
        {
            _modelClone.changeMeshColor(skinColor);
        }
    }


    /// <summary>
    /// Makes the composite head texture once, sized from the eye texture, and binds it on this head
    /// and on the clone's. It does nothing while the composite exists or while no eye texture is
    /// set.
    /// </summary>
    void CreateHeadTexture()
    {
        if (_headTexture == null && _eyeTexture != null)
        {
            _headTexture = new Texture2D(_eyeTexture.width, _eyeTexture.height, TextureFormat.ARGB32, false);
            setHeadTexture(_headTexture);
            if(_modelClone != null)
            {
                _modelClone.setHeadTexture(_headTexture);
            }
            _updateHead = false;
        }
    }

    /// <summary>
    /// Binds texHead as _SecondTex on every head material. It only affects this model; callers pass
    /// the same texture to the clone themselves.
    /// </summary>
    public void setHeadTexture(Texture2D texHead)
    {
        Material[] headmaterials = transform.Find("MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ " +
            "Spine2/MPM_BIP_ Neck/MPM_BIP_ Head/MPM_MESH_head").GetComponent<Renderer>().materials;
        foreach (Material mat in headmaterials)
        {
            mat.SetTexture("_SecondTex", texHead);
        }
    }

    /// <summary>
    /// A texture named like the current mouth is ignored, and the current one is kept. Otherwise
    /// the current one is destroyed, asset data included, and replaced, and the head is flagged so
    /// the next Update recomposes it. The clone sees the result through the shared composite
    /// texture. SetEyes follows the same rules.
    /// </summary>
    public void SetMouth(Texture2D texMouth)
    {
        if (_mouthTexture != null)
        {
            if (texMouth.name == _mouthTexture.name)
            {
                return;
            }
            DestroyImmediate(_mouthTexture, true);
            _mouthTexture = null;
        }
        _mouthTexture = texMouth;
        _mouthTexture.name = texMouth.name;
        _updateHead = true;
    }

    public void SetEyes(Texture2D texEyes)
    {
        if (_eyeTexture != null)
        {
            if (_eyeTexture.name == texEyes.name)
            {
                return;
            }
            DestroyImmediate(_eyeTexture, true);
            _eyeTexture = null;
        }
        _eyeTexture = texEyes;
        _eyeTexture.name = texEyes.name;
        _updateHead = true;
    }

    /// <summary>
    /// For each pixel, an eye pixel with any alpha wins; otherwise the mouth pixel is copied, alpha
    /// included. Example: eye (0,0,0,0) with mouth (200,50,50,255) gives the mouth pixel, while eye
    /// (10,10,10,1) gives the eye pixel. The mouth and eye textures need at least as many pixels as
    /// the composite, which takes its size from the eyes.
    /// </summary>
    void RecalculateHeadTex()
    {
        if (!_updateHead)
            return;

        CreateHeadTexture();

        // With only the mouth set, the flag stays on and this runs again every frame. With only
        // the eyes set, CreateHeadTexture has already cleared the flag, and the blank composite
        // waits for the next SetMouth or SetEyes.
        if (_eyeTexture != null && _mouthTexture != null)
        {
            int idTex, iMaxTex;
            iMaxTex = _headTexture.width * _headTexture.height;

            Color32[] mouthColors = _mouthTexture.GetPixels32();
            Color32[] eyesColor = _eyeTexture.GetPixels32();
            Color32[] headColors = _headTexture.GetPixels32();

            for (idTex = 0; idTex < iMaxTex; idTex++)
            {
                if (eyesColor[idTex].a != 0)
                {
                    headColors[idTex] = eyesColor[idTex];
                }
                else
                {
                    headColors[idTex] = mouthColors[idTex];
                }
            }

            _headTexture.SetPixels32(headColors);
            _headTexture.Apply(false);
            _updateHead = false;
        }
    }

    /// <summary>
    /// Takes the loader's texture as the new head skin, destroying the previous one immediately,
    /// and renames it nameSkin.
    /// </summary>
    public void SetSkinHead(ObjectLoader obj, string nameSkin)
    {
        if (_skinHeadTexture != null)
        {
            DestroyImmediate(_skinHeadTexture, true);
        }

        _skinHeadTexture = obj.texture;
        _skinHeadTexture.name = nameSkin;
        SetSkinHead(_skinHeadTexture);
    }

    /// <summary>
    /// Binds skinTex as _MainTex on the head, reapplies the stored skin color, and forwards the
    /// same texture to the clone. The clone can use this private overload because it is the same
    /// class.
    /// </summary>
    private void SetSkinHead(Texture2D skinTex)
    {
        _skinHeadTexture = skinTex;

        Material[] headmaterials = transform.Find("MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/MPM_BIP_ Neck" +
                                                   "/MPM_BIP_ Head/MPM_MESH_head").GetComponent<Renderer>().materials;
        foreach (Material mat in headmaterials)
        {
            mat.SetTexture("_MainTex", _skinHeadTexture);
        }

        changeMeshColor(_currentSkinColor);

        if (_modelClone != null)
        {
            _modelClone.SetSkinHead(_skinHeadTexture);
        }
    }

    /// <summary>
    /// Takes the loader's texture as the new body skin, destroying the previous one. The name
    /// nameSkin matters: ChangeClothTexture compares texture names with it to avoid destroying the
    /// skin.
    /// </summary>
    public void SetSkinBody(ObjectLoader obj, string nameSkin)
    {
        if (_skinBodyTexture != null)
        {
            DestroyImmediate(_skinBodyTexture, true);
        }

        _skinBodyTexture = obj.texture;
        _skinBodyTexture.name = nameSkin;
        SetSkinBody(_skinBodyTexture);
    }

    /// <summary>
    /// Binds skinTex as _MainTex on every skinned part except pant and short, then runs the legs
    /// cloth step, reapplies the skin color and forwards to the clone.
    /// </summary>
    private void SetSkinBody(Texture2D skinTex)
    {
        _skinBodyTexture = skinTex;

        foreach (CharacterConstants.MESH_PART value in Enum.GetValues(typeof(CharacterConstants.MESH_PART)))
        {
            if (value == CharacterConstants.MESH_PART.MPM_MESH_pant || value == CharacterConstants.MESH_PART.MPM_MESH_short)
            {
                continue;
            }
            else
            {
                SkinnedMeshRenderer render = transform.Find(value.ToString()).gameObject.GetComponent<SkinnedMeshRenderer>();
                foreach (Material mat in render.materials)
                {
                    mat.SetTexture("_MainTex", _skinBodyTexture);
                    // Materials whose names contain hand, shoes or top also get the skin in
                    // _SecondTex, the slot that ChangeClothTexture uses on these meshes. A later
                    // cloth change then recognizes it by name and does not destroy it.
                    if (mat.name.Contains(Enum.GetName(typeof(CharacterConstants.CLOTH_TYPE), CharacterConstants.CLOTH_TYPE.HAND).ToLower()))
                    {
                        mat.SetTexture("_SecondTex", _skinBodyTexture);
                    }
                    if (mat.name.Contains(Enum.GetName(typeof(CharacterConstants.CLOTH_TYPE), CharacterConstants.CLOTH_TYPE.SHOES).ToLower()))
                    {
                        mat.SetTexture("_SecondTex", _skinBodyTexture);
                    }
                    if (mat.name.Contains(Enum.GetName(typeof(CharacterConstants.CLOTH_TYPE), CharacterConstants.CLOTH_TYPE.TOP).ToLower()))
                    {
                        mat.SetTexture("_SecondTex", _skinBodyTexture);
                    }
                }
            }
        }


        // Legs materials get the skin as their cloth texture. Going through ChangeClothTexture
        // also records it in _currentClothes.
        ChangeClothTexture(CharacterConstants.MATERIAL_TYPE.legs.ToString(), skinTex);
        changeMeshColor(_currentSkinColor);

        if (_modelClone != null)
        {
            _modelClone.SetSkinBody(skinTex);
        }
    }

    public Texture2D SkinHead
    {
        get { return _skinHeadTexture; }
    }

    public Texture2D SkinBody
    {
        get { return _skinBodyTexture; }
    }

    /// <summary>
    /// Only UNDERWEAR, PANTS and SHORT change anything: UNDERWEAR shows calf and thighs, PANTS
    /// shows only the pant mesh, and SHORT shows calf and short. HAND, SHOES and TOP leave the
    /// renderers and _currentClothType unchanged, but are still forwarded to the clone.
    /// </summary>
    public void setClothType(CharacterConstants.CLOTH_TYPE clothType)
    {
        switch (clothType)
        {
            case CharacterConstants.CLOTH_TYPE.HAND:
                break;
            case CharacterConstants.CLOTH_TYPE.SHOES:
                break;
            case CharacterConstants.CLOTH_TYPE.TOP:
                break;
            case CharacterConstants.CLOTH_TYPE.UNDERWEAR:
                _currentClothType = clothType;
                transform.Find(CharacterConstants.MESH_PART.MPM_MESH_calf.ToString()).gameObject.GetComponent<SkinnedMeshRenderer>().enabled = true;
                transform.Find(CharacterConstants.MESH_PART.MPM_MESH_thighs.ToString()).gameObject.GetComponent<SkinnedMeshRenderer>().enabled = true;
                transform.Find(CharacterConstants.MESH_PART.MPM_MESH_pant.ToString()).gameObject.GetComponent<SkinnedMeshRenderer>().enabled = false;
                transform.Find(CharacterConstants.MESH_PART.MPM_MESH_short.ToString()).gameObject.GetComponent<SkinnedMeshRenderer>().enabled = false;
                break;
            case CharacterConstants.CLOTH_TYPE.PANTS:
                _currentClothType = clothType;
                transform.Find(CharacterConstants.MESH_PART.MPM_MESH_calf.ToString()).gameObject.GetComponent<SkinnedMeshRenderer>().enabled = false;
                transform.Find(CharacterConstants.MESH_PART.MPM_MESH_thighs.ToString()).gameObject.GetComponent<SkinnedMeshRenderer>().enabled = false;
                transform.Find(CharacterConstants.MESH_PART.MPM_MESH_pant.ToString()).gameObject.GetComponent<SkinnedMeshRenderer>().enabled = true;
                transform.Find(CharacterConstants.MESH_PART.MPM_MESH_short.ToString()).gameObject.GetComponent<SkinnedMeshRenderer>().enabled = false;
                break;
            case CharacterConstants.CLOTH_TYPE.SHORT:
                _currentClothType = clothType;
                transform.Find(CharacterConstants.MESH_PART.MPM_MESH_calf.ToString()).gameObject.GetComponent<SkinnedMeshRenderer>().enabled = true;
                transform.Find(CharacterConstants.MESH_PART.MPM_MESH_thighs.ToString()).gameObject.GetComponent<SkinnedMeshRenderer>().enabled = false;
                transform.Find(CharacterConstants.MESH_PART.MPM_MESH_pant.ToString()).gameObject.GetComponent<SkinnedMeshRenderer>().enabled = false;
                transform.Find(CharacterConstants.MESH_PART.MPM_MESH_short.ToString()).gameObject.GetComponent<SkinnedMeshRenderer>().enabled = true;
                break;
            default:
                break;
        }

        if (_modelClone)
        {
            _modelClone.setClothType(clothType);
        }
    }

    /// <summary>
    /// Puts texture on every material whose name contains strMaterial, across all MESH_PART meshes.
    /// Pant and short use _MainTex; the other meshes use _SecondTex. A null texture does nothing at
    /// all. The texture is recorded so the clone can be given it again later.
    /// </summary>
    public void ChangeClothTexture(string strMaterial, Texture2D texture)
    {
        if (texture == null)
        {
            return;
        }

        foreach (CharacterConstants.MESH_PART value in Enum.GetValues(typeof(CharacterConstants.MESH_PART)))
        {
            Material material = null;
            SkinnedMeshRenderer render = transform.Find(value.ToString()).gameObject.GetComponent<SkinnedMeshRenderer>();
            foreach (Material mat in render.materials)
            {
                if (mat.name.Contains(strMaterial))
                {
                    material = mat;
                    string shaderName = "_SecondTex";

                    if (value == CharacterConstants.MESH_PART.MPM_MESH_pant || value == CharacterConstants.MESH_PART.MPM_MESH_short)
                    {
                        shaderName = "_MainTex";
                    }

                    Texture texOld = material.GetTexture(shaderName);
                    // The replaced texture is destroyed only when a body skin is set and the old
                    // texture is neither the skin, compared by name, nor EmptyTex. For example,
                    // replacing the skin in a legs slot keeps the skin alive, while replacing an
                    // earlier cloth destroys that cloth.
                    if (texOld != null && _skinBodyTexture != null && 
                        texOld.name != _skinBodyTexture.name && texOld.name != "NoTexCloth")
                    {
                        DestroyImmediate(texOld, true);
                    }

                    material.SetTexture(shaderName, texture);

                    texOld = null;
                }
            }
        }

        // Keyed by the material name fragment, so the last texture for a fragment wins.
        // InitModelClone replays every entry.
        if (_currentClothes.ContainsKey(strMaterial))
        {
            _currentClothes[strMaterial] = texture;
        }
        else
        {
            _currentClothes.Add(strMaterial, texture);
        }

        if (_modelClone)
        {
            _modelClone.ChangeClothTexture(strMaterial, texture);
        }
    }

    public GameObject modelScene
    {
        get { return _modelScene; }
    }

    public Camera cameraGame
    {
        get { return _CameraGame; }
    }

    public Camera cameraPopup
    {
        get { return _CameraPopup; }
    }

    public Camera cameraPortrait
    {
        get { return _CameraPortrait; }
    }

    public void ChangeHead(Dictionary<uint, uint> listMesh)
    {
        // Logging runs only when Log.TypeLevel shares a bit with Log.NetworkDebugLevel.NONE.
        if (( Log.TypeLevel & Log.NetworkDebugLevel.NONE) != 0)
        {
            foreach(KeyValuePair<uint, uint> key in listMesh)
            {
                uint valueFind;
                if(listMesh.TryGetValue(key.Key, out valueFind))
                {
                    Log.Print(string.Format("ChangeHead[{0}] cur={1} new={2}", key.Key, valueFind, key.Value), Log.NetworkDebugLevel.NONE);
                }
                else
                {
                    Log.Print(string.Format("ChangeHead[{0}] cur=<none> new={1}", key.Key, key.Value), Log.NetworkDebugLevel.NONE);
                }
            }
        }
        // The mapping goes to the head morpher; the clone gets the same mapping and is put back on
        // layer 14.
        _morpherHead.SetMorph(listMesh);
        if (_modelClone != null)
        {
            _modelClone.ChangeHead(listMesh);
            Utils.SetLayerRecursively(_modelClone.gameObject, 14);
        }
    }

    /// <summary>
    /// Returns the head anchor's position in a 512 by 512 frame centered on the game camera's view,
    /// with z kept as the distance from that camera. Example: viewport (0.75, 0.5) becomes (128,
    /// 0).
    /// </summary>
    public Vector3 GetDummyHeadPosition()
    {
        Transform targetTm = transform.Find(@"MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/MPM_BIP_ Neck/MPM_BIP_ Head/Dummy_head");
        Vector3 locationPosition = _CameraGame.WorldToViewportPoint(targetTm.position);
        float width = 512.0f;
        float height = 512.0f;

        locationPosition.x = (locationPosition.x * width) - (width * 0.5f);
        locationPosition.y = (locationPosition.y * height) - (height * 0.5f);

        return locationPosition;
    }

    /// <summary>
    /// Records the dirty settings, removes the current beard together with its main texture, then
    /// handles three cases: a beard mesh with a texture, a texture alone painted onto the head, or
    /// neither. The same arguments are then forwarded to the clone.
    /// </summary>
    public void SetBeard(GameObject beard, Texture2D texBeard, bool dirtyBeard = false, float dirtyratio = 0f)
    {
        _dirtyBeard = dirtyBeard;
        _dirtyBeardRatio = dirtyratio;
		
        Material mat;
        if (_currentBeard != null)
        {
            mat = _currentBeard.transform.GetChild(0).GetComponent<Renderer>().material;
            DestroyImmediate(mat.GetTexture("_MainTex"), true);
            Destroy(_currentBeard);
            _currentBeard = null;
            _currentTexBeard = null;
        }
		
        // With a mesh, the beard hangs at the origin of the head anchor and the head goes back to
        // its skin. With only a texture, the texture replaces the head's _MainTex. With neither,
        // the head gets the skin again.
        if (beard != null && texBeard != null)
        {
            Transform tsf = transform.Find(@"MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/MPM_BIP_ Neck/MPM_BIP_ Head/Dummy_head");
            _currentBeard = Instantiate(beard) as GameObject;
            _currentBeard.transform.parent = tsf;
            _currentBeard.transform.localPosition = Vector3.zero;
            _currentBeard.transform.localEulerAngles = Vector3.zero;

            Utils.SetLayerRecursively(_currentBeard, gameObject.layer);
            // A beard without the dirty meshes is dressed as a clean one.
            Transform tsfMorph = _currentBeard.transform.Find("MPM_MESH_beard_morph_dirty");
            Transform tsfMain = _currentBeard.transform.Find("Dummy_head_obj/MPM_MESH_beard_dirty");
            if (_dirtyBeard && tsfMain != null && tsfMorph != null)
            {
                // The blend goes into this beard's own copy of the mesh, so the source asset and
                // its other instances (the clone's) keep their mesh.
                Mesh mshMain = tsfMain.GetComponent<MeshFilter>().mesh;
                Mesh mshMorph = tsfMorph.GetComponent<MeshFilter>().sharedMesh;

                // Each vertex moves from the clean shape toward the dirty one by the ratio.
                // Example: a ratio of 0.25 puts a vertex at 0 and its target at 4 at 1. When the
                // vertex counts differ, no blend is done, but the morph source is still removed.
                if (mshMain.vertices.Length == mshMorph.vertices.Length)
                {
                    int iMaxVtx = mshMain.vertices.Length;
                    Vector3[] vertices = new Vector3[iMaxVtx];
                    for (int iVtx = 0; iVtx < iMaxVtx; ++iVtx)
                    {
                        vertices[iVtx] = Vector3.Lerp(mshMain.vertices[iVtx], mshMorph.vertices[iVtx], _dirtyBeardRatio);
                    }

                    mshMain.vertices = vertices;
                    mshMain.RecalculateBounds();
                }

                // The morph source object is removed so that only the blended mesh is drawn.
                Destroy(tsfMorph.gameObject);
                mat = tsfMain.GetComponent<Renderer>().material;
            }
            else
            {
                mat = _currentBeard.transform.GetChild(0).GetComponent<Renderer>().material;
            }

            _currentTexBeard = texBeard;
            mat.shader = Shader.Find("Custom/CharacterHair");
            mat.SetTexture("_MainTex", texBeard);

            Material[] matParent = transform.Find(@"MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/" +
                                                  "MPM_BIP_ Neck/MPM_BIP_ Head/MPM_MESH_head").GetComponent<Renderer>().materials;
            foreach (Material mt in matParent)
            {
                mt.SetTexture("_MainTex", _skinHeadTexture);
            }
        }
        else if (texBeard != null)
        {
            Material[] matParent = transform.Find(@"MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/" +
                                                  "MPM_BIP_ Neck/MPM_BIP_ Head/MPM_MESH_head").GetComponent<Renderer>().materials;
            foreach (Material mt in matParent)
            {
                mt.SetTexture("_MainTex", texBeard);
            }
			
            _currentTexBeard = texBeard;
        }
        else
        {
            Material[] matParent = transform.Find(@"MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/" +
                                                  "MPM_BIP_ Neck/MPM_BIP_ Head/MPM_MESH_head").GetComponent<Renderer>().materials;
            foreach (Material mt in matParent)
            {
                mt.SetTexture("_MainTex", _skinHeadTexture);
            }
        }
		
        if (_modelClone != null)
        {
            _modelClone.SetBeard(beard, texBeard, _dirtyBeard, _dirtyBeardRatio);
            Utils.SetLayerRecursively(_modelClone.gameObject, 14);
        }
    }

    /// <summary>
    /// Records the dirty settings, moves any hat out of the old hair, removes the old hair and its
    /// main texture, then attaches and textures the new hair and puts the hat back onto it. The
    /// same arguments are forwarded to the clone.
    /// </summary>
    public void SetHair(GameObject hair, Texture2D texture, bool dirtyHair = false, float dirtyratio = 0f)
    {
        Material mat = null;
        _dirtyHair = dirtyHair;
        _dirtyHairRatio = dirtyratio;
		
        // The hat may sit on an anchor inside the current hair, and Destroy removes children with
        // their parent, so the hat moves to the head anchor first.
        if (_currentHat != null)
        {
            _currentHat.transform.parent = transform.Find(@"MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/" +
                                                          "MPM_BIP_ Neck/MPM_BIP_ Head/Dummy_head");
            _currentHat.transform.localPosition = Vector3.zero;
        }
		
        if (_currentHair != null)
        {
            mat = _currentHair.transform.GetChild(0).GetComponent<Renderer>().material;
            DestroyImmediate(mat.GetTexture("_MainTex"), true);
            Destroy(_currentHair);
            _currentHair = null;
            _currentTexHair = null;
        }
		
        if (hair != null && texture != null)
        {
            Transform tsf = transform.Find(@"MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/MPM_BIP_ Neck/MPM_BIP_ Head/Dummy_head");
            _currentHair = Instantiate(hair) as GameObject;
            // The name is copied back because Instantiate appends "(Clone)" to it.
            _currentHair.name = hair.name;
            _currentHair.transform.parent = tsf;
            _currentHair.transform.localPosition = Vector3.zero;
            _currentHair.transform.localEulerAngles = Vector3.zero;
            Utils.SetLayerRecursively(_currentHair, gameObject.layer);
			
            if (dirtyHair)
            {
                Transform tsfMorph = _currentHair.transform.Find("Dummy_head_obj001/MPM_MESH_hair_morph_dirty");
                Transform tsfMain = _currentHair.transform.Find("Dummy_head_obj/MPM_MESH_hair_dirty");
                if (tsfMain != null && tsfMorph != null)
                {
                    GameObject trsfMorph = tsfMorph.gameObject;
                    GameObject trsfMain = tsfMain.gameObject;


                    if (trsfMain != null)
                    {
                        Mesh mshMain = trsfMain.GetComponent<MeshFilter>().mesh;
                        Mesh mshMorph = trsfMorph.GetComponent<MeshFilter>().sharedMesh;

                        if (mshMain.vertices.Length == mshMorph.vertices.Length)
                        {
                            int iMaxVtx = mshMain.vertices.Length;
                            Vector3[] vertices = new Vector3[iMaxVtx];
                            for (int iVtx = 0; iVtx < iMaxVtx; ++iVtx)
                            {
                                // Same blend as for the beard: ratio 0 keeps the clean shape and
                                // ratio 1 takes the dirty one.
                                vertices[iVtx] = Vector3.Lerp(mshMain.vertices[iVtx], mshMorph.vertices[iVtx], dirtyratio);
                            }

                            mshMain.vertices = vertices;
                            mshMain.RecalculateBounds();
                        }
                        else
                        {
                            Debug.LogError("Error morph dirty hair : " + mshMain.vertices.Length + " short and " + mshMorph.vertices.Length + " long");
                        }

                        // The whole parent branch that holds the morph source is removed,
                        // including when the vertex counts did not match.
                        Destroy(trsfMorph.transform.parent.gameObject);
                        mat = trsfMain.GetComponent<Renderer>().material;
                    }
                }
                else
                {
                    // A hair without the dirty meshes is dressed as a clean one.
                    mat = _currentHair.transform.GetChild(0).GetComponent<Renderer>().material;
                }
            }
            else
            {
                mat = _currentHair.transform.GetChild(0).GetComponent<Renderer>().material;
            }
			
            _currentTexHair = texture;
            if (mat != null)
            {
                mat.shader = Shader.Find("Custom/CharacterHair");
                mat.SetTexture("_MainTex", texture);
            }

			// Move the hat among the instantiate hair
            if (_currentHat != null)
            {
                // The hat moves onto the new hair's own hat anchor, found under the hair's first
                // child.
                _currentHat.transform.parent = _currentHair.transform.GetChild(0).Find("Dummy_head_obj_hat");
                _currentHat.transform.localPosition = Vector3.zero;
            }
        }

        if (_modelClone != null)
        {
            _modelClone.SetHair(hair, texture, dirtyHair, dirtyratio);
            Utils.SetLayerRecursively(_modelClone.gameObject, 14);
        }
    }

    /// <summary>
    /// Tints every renderer of the hair and beard with HAIR_COLOR[iColor] and stores the index for
    /// the clone. An index outside the table, such as -1 or HAIR_COLOR.Length, is ignored without
    /// changing anything.
    /// </summary>
    public void SetHairColor(int iColor)
    {
        if (iColor < 0 || CharacterConstants.HAIR_COLOR.Length <= iColor)
        {
            return;
        }

        Material mat;
        if (_currentHair != null)
        {
            Renderer[] list = _currentHair.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in list)
            {
                mat = r.material;
                mat.SetColor("_Color", CharacterConstants.HAIR_COLOR[iColor]);
            }
        }

        if (_currentBeard != null)
        {
            Renderer[] list = _currentBeard.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in list)
            {
                mat = r.material;
                mat.SetColor("_Color", CharacterConstants.HAIR_COLOR[iColor]);
            }
        }

        _currentHairColor = iColor;

        if (_modelClone != null)
        {
            _modelClone.SetHairColor(iColor);
            Utils.SetLayerRecursively(_modelClone.gameObject, 14);
        }
    }

    /// <summary>
    /// Removes the current hat and destroys each of its main textures, then, if hat is given,
    /// places a copy at the hair's hat anchor, or at the head anchor when there is no hair or no
    /// anchor. Each material gets the accessory shader and texHat. Calling it with no arguments
    /// only removes the hat.
    /// </summary>
    public void SetHat(GameObject hat = null, Texture2D texHat = null)
    {
        Transform trsf = null;
        Renderer ren;

        //Remove old Hat
        if (_currentHat != null)
        {
            foreach (Transform child in _currentHat.transform)
            {
                ren = child.GetComponent<Renderer>();
                foreach (Material mat in ren.materials)
                {
                    DestroyImmediate(mat.GetTexture("_MainTex"), true);
                }
            }
            Destroy(_currentHat);
            _currentHat = null;
            _currentTextHat = null;
        }

        if (hat != null)
        {
            if (_currentHair != null)
            {
                trsf = _currentHair.transform.GetChild(0).Find("Dummy_head_obj_hat");
            }

            if (trsf == null)
            {
                trsf = transform.Find(@"MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/MPM_BIP_ Neck/MPM_BIP_ Head/Dummy_head");
            }

            _currentHat = Instantiate(hat) as GameObject;
            _currentHat.name = hat.name;
            _currentHat.transform.parent = trsf;
            _currentHat.transform.localPosition = Vector3.zero;
            _currentHat.transform.localEulerAngles = Vector3.zero;
            Utils.SetLayerRecursively(_currentHat, gameObject.layer);
            _currentTextHat = texHat;
            foreach (Transform child in _currentHat.transform)
            {
                ren = child.GetComponent<Renderer>();
                foreach (Material mat in ren.materials)
                {
                    mat.shader = Shader.Find("Custom/CharacterAcessory");
                    mat.SetTexture("_MainTex", texHat);
                }
            }
        }

        if (_modelClone != null)
        {
            _modelClone.SetHat(hat, texHat);
            Utils.SetLayerRecursively(_modelClone.gameObject, 14);
        }
    }

    /// <summary>
    /// Works like SetHat, but glasses always hang at the head anchor, and materials are set before
    /// parenting.
    /// </summary>
    public void SetGlasses(GameObject glasses = null, Texture2D texGlasses = null)
    {
        Renderer ren;

        //Remove old Glasses
        if (_currentGlasses != null)
        {
            foreach (Transform child in _currentGlasses.transform)
            {
                ren = child.GetComponent<Renderer>();
                foreach (Material mat in ren.materials)
                {
                    DestroyImmediate(mat.GetTexture("_MainTex"), true);
                }
            }
            Destroy(_currentGlasses);
            _currentGlasses = null;
            _currentTexAccessory = null;
        }

        if (glasses != null)
        {
            Transform trsf = transform.Find(@"MPM_BIP_/MPM_BIP_ Pelvis/MPM_BIP_ Spine/MPM_BIP_ Spine1/MPM_BIP_ Spine2/MPM_BIP_ Neck/MPM_BIP_ Head/Dummy_head");

            _currentGlasses = Instantiate(glasses) as GameObject;
            _currentTexAccessory = texGlasses;
            foreach (Transform child in _currentGlasses.transform)
            {
                ren = child.GetComponent<Renderer>();
                foreach (Material mat in ren.materials)
                {
                    mat.shader = Shader.Find("Custom/CharacterAcessory");
                    mat.SetTexture("_MainTex", texGlasses);
                }
            }
            _currentGlasses.transform.parent = trsf;
            _currentGlasses.transform.localPosition = Vector3.zero;
            _currentGlasses.transform.localEulerAngles = Vector3.zero;
            Utils.SetLayerRecursively(_currentGlasses, gameObject.layer);
        }

        if (_modelClone != null)
        {
            _modelClone.SetGlasses(glasses, texGlasses);
            Utils.SetLayerRecursively(_modelClone.gameObject, 14);
        }
    }

    public CharacterConstants.SHAPE_TYPE shapeType
    {
        get { return _shapeType; }
    }

    public float shapeRatio
    {
        get { return _shapeRatio; }
    }

    /// <summary>
    /// Stores the type and the ratio clamped to 0 to 1, so 1.4 becomes 1, and updates the morphers.
    /// The clone clamps the same raw ratio itself.
    /// </summary>
    public void SetShape(CharacterConstants.SHAPE_TYPE type, float ratio)
    {
        _shapeType = type;
        _shapeRatio = Mathf.Clamp(ratio, 0, 1);
        UpdateShapeMorph(true);

        if (_modelClone != null)
        {
            _modelClone.SetShape(type, ratio);
        }
    }

    /// <summary>
    /// Moves the shape toward evolveType by evolveRatio, with negative input treated as 0. The same
    /// type adds to the ratio; another type subtracts from it, and crossing or reaching 0 switches
    /// to the new type with the leftover amount. Example: type A at 0.3 evolving toward B by 0.5
    /// gives -0.2, so the shape becomes B at 0.2. A at 0.8 toward A by 0.5 gives 1.3, clamped to 1.
    /// </summary>
    public void EvolveShape(CharacterConstants.SHAPE_TYPE evolveType, float evolveRatio)
    {
        evolveRatio = Mathf.Max(0, evolveRatio);

        if (_shapeType != evolveType)
        {
            evolveRatio = -evolveRatio;
        }

        _shapeRatio += evolveRatio;

        if (_shapeRatio <= 0)
        {
            _shapeType = evolveType;
            _shapeRatio = -_shapeRatio;
        }

        _shapeRatio = Mathf.Clamp(_shapeRatio, 0, 1);
        UpdateShapeMorph(false);

        if (_modelClone != null)
        {
            _modelClone.SetShape(_shapeType, _shapeRatio);
        }
    }

    /// <summary>
    /// Sets every body morpher to the current shape index and ratio; it does nothing before
    /// InitMorpher has run. The head is only touched for FAT: it is fattened when the ratio is
    /// above GDModel.instance.fatHeadRatio and made normal otherwise.
    /// </summary>
    void UpdateShapeMorph(bool bInstant)
    {
        if (_morpherBody != null && _morpherCalf != null && _morpherThighs != null &&
            _morpherPant != null && _morpherShort != null && _morpherHead != null)
        {
            _morpherBody.SetMorph((int)shapeType, shapeRatio);
            _morpherCalf.SetMorph((int)shapeType, shapeRatio);
            _morpherThighs.SetMorph((int)shapeType, shapeRatio);
            _morpherPant.SetMorph((int)shapeType, shapeRatio);
            _morpherShort.SetMorph((int)shapeType, shapeRatio);

            if (shapeType == CharacterConstants.SHAPE_TYPE.FAT)
            {
                if (shapeRatio > GDModel.instance.fatHeadRatio)
                {
                    _morpherHead.FatHead(true);
                }
                else
                {
                    _morpherHead.FatHead(false);
                }
            }
        }
    }

    public Character3D modelClone
    {
        get { return _modelClone; }
    }

    /// <summary>
    /// Starts building the clone: it creates an empty holder and loads the character bundle, which
    /// calls OnLoadClone when the bundle is ready. Until then _modelClone is still null, so this
    /// guard does not stop a second call from starting another load.
    /// </summary>
    public void CreateModelClone()
    {
        if (_modelClone == null)
        {
            _modelCloneGameObject = new GameObject();
            ResUtils.LoadResource(ObjectFactory.instance.getCharacterBundle(), gameObject, OnLoadClone);
            ObjectFactory.instance.InitCharacterModel(_modelCloneGameObject);
        }
    }

    /// <summary>
    /// Builds the clone under its holder, gives it cameras and runs its Init, then adds enabled
    /// copies of the layer-14 lights under it. It puts the whole clone on layer 14 and copies this
    /// model's appearance to it.
    /// </summary>
    private void OnLoadClone(ObjectLoader obj)
    {
        GameObject model = Instantiate(obj.asset) as GameObject;

        model.transform.parent = _modelCloneGameObject.transform;
        model.transform.localPosition = Vector3.zero;
        model.name = "Model";
        _modelClone = model.AddComponent<Character3D>();

        //Create les cameras
        ObjectFactory.instance.InitCharacterCamera(_modelCloneGameObject);
        // InitCharacterCamera runs before Init because Init looks up the cameras it creates.
        _modelClone.Init();
        _modelClone.SetShape(shapeType, shapeRatio);

		Light[] allLight = GetLights(); 
		if( allLight != null )
		{
			foreach( Light light in allLight )
			{
				if( light.cullingMask == 16384 )
				{
					Light newLight = Instantiate(light) as Light;
					newLight.transform.parent = _modelClone.transform;
					newLight.enabled = true;
				}
			}
		}

        // Init put the clone on layer 15; moving it to 14 hides it from the game cameras and shows
        // it to the popup and portrait cameras and to the copied lights.
        Utils.SetLayerRecursively(_modelClone.gameObject, 14);

        InitModelClone();
    }

    /// <summary>
    /// Replays the stored appearance onto the clone. The hat is set before the hair so that SetHair
    /// can move it onto the hair's anchor, and the body skin comes first so that the recorded cloth
    /// textures, replayed last, are applied over it. The accessory arguments are this model's live
    /// instances, which the clone instantiates again.
    /// </summary>
    private void InitModelClone()
    {
        _modelClone.SetSkinBody(_skinBodyTexture);
        _modelClone.SetSkinHead(_skinHeadTexture);
        _modelClone.SetHat(_currentHat, _currentTextHat);
        _modelClone.setHeadTexture(_headTexture);
        _modelClone.SetGlasses(_currentGlasses, _currentTexAccessory);
        _modelClone.SetHair(_currentHair, _currentTexHair, _dirtyHair, _dirtyHairRatio);
        _modelClone.SetBeard(_currentBeard, _currentTexBeard, _dirtyBeard, _dirtyBeardRatio);
        _modelClone.SetHairColor(_currentHairColor);
        _modelClone.SetShape(_shapeType, _shapeRatio);
        _modelClone.changeMeshColor(_currentSkinColor);
        _modelClone.ChangeHead(_morpherHead.CurrentListItem);
        _modelClone.setClothType(_currentClothType);

        foreach (KeyValuePair<string, Texture2D> kv in _currentClothes)
        {
            _modelClone.ChangeClothTexture(kv.Key, kv.Value);
        }
    }

    /// <summary>
    /// Writes the outline color, width and self-illumination into every material of the active
    /// renderers found now. A color with any component above 1 is read as a 0 to 255 scale and
    /// divided by 256: for example, (255, 128, 0) becomes about (0.996, 0.5, 0).
    /// </summary>
    public void ChangeOutlineColor(Color outlineColor, float outlineWidth, float selfIlum)
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        if (outlineColor.r > 1.0f || outlineColor.g > 1.0f || outlineColor.b > 1.0f)
        {
            outlineColor = new Color(outlineColor.r / 256.0f, outlineColor.g / 256.0f, outlineColor.b / 256.0f);
        }

        foreach (Renderer r in renderers)
        {
            foreach (Material mat in r.materials)
            {
                mat.SetColor("_OutlineColor", outlineColor);
                mat.SetFloat("_EmissionSI", selfIlum);
                mat.SetFloat("_Outline", outlineWidth);
            }
        }
    }

    /// <summary>
    /// True while any player is registered as current, whether or not a clip is actually playing.
    /// </summary>
    public bool isAnimPlaying
    {
        get
        {
            return _currentAnimPlayer != null;
        }
    }
    
	/// <summary>
	/// False when the model has no Animation component.
	/// </summary>
	public bool isAnimationPlaying(string name)
    {
        if (animation != null)
        {
           return animation.IsPlaying(name);
        }

        return false;
    }

    /// <summary>
    /// Returns 0 when there is no Animation or no clip with that name.
    /// </summary>
    public float AnimationLength(string name)
    {
        float length = 0;
        if (animation != null)
        {
            AnimationClip clip = animation.GetClip(name);
            if (clip != null)
            {
                length = clip.length;
            }
        }

        return length;
    }

    public void OnDestroyAnimPplayer(Charac3DAnimPlayer animPlayer)
    {
        // Only the current player clears the slot; any other player going away changes nothing.
        if (_currentAnimPlayer == animPlayer)
        {
            _currentAnimPlayer = null;
        }
    }

    /// <summary>
    /// Retourne l'anim player
    /// </summary>
    public Charac3DAnimPlayer PlayAnimTag(int animTag, Charac3DAnimPlayer.DelegateStartAnim onStartAnim = null, Charac3DAnimPlayer.DelegateEndAnim onEndAnim = null)
    {
        // Each call adds a new player component. It becomes current only when no player is
        // registered; otherwise OnAnimStart decides when it takes over.
        Charac3DAnimPlayer animPlayer = gameObject.AddComponent<Charac3DAnimPlayer>();
        if (_currentAnimPlayer == null)
        {
            _currentAnimPlayer = animPlayer;
        }

        animPlayer.PlayAnimTag(animTag, onStartAnim, onEndAnim);

        return animPlayer;
    }

    public void OnAnimStart(Charac3DAnimPlayer animPlayer)
    {
        // A different player starting stops the current one, so only one player drives the model
        // at a time.
        if (_currentAnimPlayer != animPlayer)
        {
            StopAnim();
        }

        _currentAnimPlayer = animPlayer;
    }

    /// <summary>
    /// Stops the current player, if any, with a false argument, and clears the slot.
    /// </summary>
    public void StopAnim()
    {
        if (_currentAnimPlayer != null)
        {
            _currentAnimPlayer.StopAnim(false);
        }

        _currentAnimPlayer = null;
    }

    public Dictionary<string, Texture2D> GetCurrentCloth()
    {
        // The live dictionary is returned, so changes made through it also change what
        // InitModelClone replays.
        return _currentClothes;
    }

    /// <summary>
    /// Does nothing when the state already matches. Pausing saves the clip times if the model is
    /// playing an element, then disables the Animation component, which freezes every clip.
    /// Resuming enables it again and, if times were saved, stops everything and restarts the
    /// current element from those times through PlayAnimation.
    /// </summary>
    public void Pause(bool pause)
    {
        if (pause != _isPaused)
        {
            if (pause)
            {
                if (animation != null && _currentAnimElem != null && animation.isPlaying)
                {
                    if (_currentClipAnimName != string.Empty &&
                       animation[_currentClipAnimName] != null)
                    {
                        _isPausedAnim = true;
                        _onPauseAnimationTime = animation[_currentClipAnimName].time;
                    }

                    // The prop's time is read from the first prop's own Animation, which unpausing
                    // gives back to it.
                    if (_currentAsset3DClipAnimName != string.Empty && _assets3d[0] != null &&
                       _assets3d[0].animation != null && _assets3d[0].animation[_currentAsset3DClipAnimName] != null)
                    {
                        _isPausedAnim = true;
                        _onPauseAsset3dAnimationTime = _assets3d[0].animation[_currentAsset3DClipAnimName].time;
                    }
                }
                else
                {
                    _isPausedAnim = false;
                }

                //Pause
                animation.enabled = false;                    
                _isPaused = true;
            }
            else
            {
                //Play
                animation.enabled = true;
                _isPaused = false;
                if (_isPausedAnim)
                {
                    _isPausedAnim = false;
                    animation.Stop();
                    // The restart is a coroutine, so the clip and props resume once any loading
                    // has finished. No time is passed for the second prop, so with forceTime set
                    // it restarts at 0.
                    StartCoroutine(PlayAnimation(_currentAnimElem, _currentAnimTexture3D,
                        true,
                        _onPauseAnimationTime,
                        _onPauseAsset3dAnimationTime));
                }
            }
        }
    }
}
