/*
 * Drives one character in the scene. It loads the 3D model and its shadow asynchronously, places
 * the character relative to editable objects, runs one animation-state component at a time with a
 * queue of pending states, and turns element use into player commands for the AI controller.
 * Appearance changes start pairs of ObjectLoader requests keyed by item type in
 * _loaderDictionnary; their callbacks pass finished meshes and textures to Character3D, and the
 * m_previous* caches skip reloads when nothing changed. Most appearance setters take a temp flag
 * that picks either the saved PlayerModel or a cloned working copy used for try-ons, which
 * SaveTempPlayer copies back. Gains and gauge changes are shown as pop objects or FX and credited
 * to the PlayerModel, optionally held back until the running activity ends. SetCharacter must run
 * first, and most members assume InitCharac has set _modelCharac and the controllers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Store the whole model parameters as well as its appearance.  It implements functions for changing some appearance parameters and so on.
/// </summary>

public class Character : Element
{
    #region Attribut
    /// <summary>
    /// Key to LoadResource for the 3D model
    /// </summary>
    private const uint CHARACTER_LOADER_KEY = 0;
    /// <summary>
    /// Invalid "previous" value for optimization purposes.
    /// Forces the setter to as if it never got a value before.
    /// </summary>
    private const uint PREVIOUS_VALUE_NONE = uint.MaxValue;
    /// <summary>
    /// Invalid "previous" value for optimization purposes.
    /// Forces the setter to always apply the value and never cache it.
    /// </summary>
    private const uint PREVIOUS_VALUE_DIRTY = uint.MaxValue - 1;
    private Renderer[] _renderers;

    /// <summary>
    /// Reference facing used by LookAt to measure angles. InitCharac sets it to (0,1,0), and each
    /// RotateModel call rotates it by the same angle it applies to the model.
    /// </summary>
    private Vector3 _rotationReference;
    /// <summary>
    /// Last angle given to RotateModel. InitCharac passes it to RotateModel again once the model
    /// transform exists, so an angle requested before the model loaded still reaches the model.
    /// </summary>
    private float m_targetAngle;

    //references  elements
    private Character3D _modelCharac;
    
    /// <summary>
    /// Rigidbody slot kept public for scene access. The grab physics itself goes through the
    /// Rigidbody that SelectMpm adds to the Character3D object.
    /// </summary>
    public Rigidbody _grabRigidBody;
    /// <summary>
    /// Hinge added to the grab anchor in InitCharac. SelectMpm connects the model's rigidbody to it
    /// and DeselectMpm sets connectedBody back to null.
    /// </summary>
    public HingeJoint _grabJoint;
    /// <summary>
    /// Created in InitCharac as a sibling of the model under the same parent. It carries a
    /// Rigidbody, a FixedJoint and the hinge, at a fixed local offset.
    /// </summary>
    private GameObject _grabAnchorObject;

    /// <summary>
    /// Game time of each recorded strong grab force. It stays in lockstep with _grabForcesQueue:
    /// UpdateGrab enqueues and dequeues both together, so index i of each queue describes the same
    /// event.
    /// </summary>
    private Queue<float> _grabForcesTimeQueue = new Queue<float>();
    /// <summary>
    /// Magnitudes of grab forces above 45, one per frame at most. UpdateGrab drops entries older
    /// than 3 time units, and their count decides whether the character panics.
    /// </summary>
    private Queue<float> _grabForcesQueue = new Queue<float>();

    /// <summary>
    /// Set through the isGrabSick property, which recolors the skin and restarts _grabSickTimer.
    /// Writing the field directly skips both effects.
    /// </summary>
    public bool _isGrabSick = false;
    /// <summary>
    /// Remaining sick time. The isGrabSick setter sets it to grabSickDuration, and UpdateGrab
    /// counts it down with gameDeltaTime while the character is selected.
    /// </summary>
    private float _grabSickTimer;
    /// <summary>
    /// Time spent in grab panic. UpdateGrab adds gameDeltaTime to it while panicking and sets it
    /// back to zero when fewer than 10 recent forces remain.
    /// </summary>
    private float _grabPanicTimer;
    /// <summary>
    /// Magnitude of the force from the last AddGrabForce call, after clamping to 100. UpdateGrab
    /// reads it once per frame and then sets it to zero.
    /// </summary>
    private float _lastGrabForce;

    /// <summary>
    /// Animation controller added to the interface clone by CreateModelInterface. It stays null
    /// until that coroutine has run.
    /// </summary>
    private CharacInterfaceAnimController _characInterfaceAnimController;

    /// <summary>
    /// Pop objects created by PopGainsVisual. Update starts them one by one and sends them toward
    /// the player; OnPopObjectEnd removes each one when it arrives.
    /// </summary>
    private List<PopObject> _currentListToPop = new List<PopObject>();

    /// <summary>
    /// Cached from Character3D in InitCharac. Each stays null when the model failed to load.
    /// </summary>
    private GameObject _modelScene;
    private Transform _modelTransform;
    private Animation _modelAnimation;

    /// <summary>
    /// Created in InitCharac. Several callers check it for null because it does not exist before
    /// the model has loaded.
    /// </summary>
    public CharacterFX fx;

    private ActivityController _activityController;
    private AIController _aiController;
    /// <summary>
    /// Design values taken from Main in SetCharacter. Dirt, weight, grab and default-cloth
    /// thresholds all come from here, so most methods need it to be non-null.
    /// </summary>
    public GDModel gdModel;

    /// <summary>
    /// Saved appearance and gauges of the player. Setters called with temp false write here.
    /// </summary>
    private PlayerModel _playerInfo;
    /// <summary>
    /// Working clone of _playerInfo for try-ons and the appearance editor. InitTempPlayer rebuilds
    /// it, setters called with temp true write here, and SaveTempPlayer copies it back.
    /// </summary>
    private PlayerModel _tempPlayerInfo;

    private AnimationModel _animModel;
    /// <summary>
    /// Actual time when the last pop object was started. Update uses it to space pop starts and to
    /// decide when pop objects leave.
    /// </summary>
    private double _lastTimePop;
    /// <summary>
    /// Actual time of the last departure toward the player. Update waits at least 0.03 after it
    /// before sending the next pop object.
    /// </summary>
    private double _lastTimeGo;

    /// <summary>
    /// Position to return to when leaving an object. The three SetCharac* placement methods store
    /// it only when the character was OUTSIDE before the call.
    /// </summary>
    private Vector3 _posOutsideObject;
    /// <summary>
    /// Object the character is currently placed relative to. It is null while the character is
    /// OUTSIDE.
    /// </summary>
    private EditableObject _elemInside;
    /// <summary>
    /// Target passed to the last placement call. UpdatePosCharacterInsideObject passes it again
    /// every time it runs.
    /// </summary>
    private Vector3 _targetInside;
    /// <summary>
    /// Current placement mode. OUTSIDE means no object, and FRONT, MIDDLE and BEHIND each select a
    /// different depth rule.
    /// </summary>
    private CharacterConstants.TypeInsideObject _typeInsideObject;
    private Vector3 _headPos;

    /// <summary>
    /// Becomes true only at the end of InitCharac. It stays false when the model load fails.
    /// </summary>
    private bool _isLoaded;
    public bool _isSelected = false;
    /// <summary>
    /// Element to use once the grab animation ends. EndGrab sets it, OnGrabAnimEnd uses it and then
    /// clears it.
    /// </summary>
    private Element _endGrabUseElem = null;

    /// <summary>
    /// Material slot to texture name for the cloth being loaded. WearCloth fills it, ApplyCloth
    /// reads it, and ResetLoader clears it for cloth types.
    /// </summary>
    private Dictionary<CharacterConstants.MATERIAL_TYPE, string> _clothMaterialTextureNameList = new Dictionary<CharacterConstants.MATERIAL_TYPE, string>();
    /// <summary>
    /// Texture name to loaded texture. A null value means the texture is still loading; WearCloth
    /// starts one loader for each null entry.
    /// </summary>
    private Dictionary<string, Texture2D> _clothTextureList = new Dictionary<string, Texture2D>();

    //array to know what cloth type enable/disable
    private bool[] _clothTypeEnableArray = new bool[System.Enum.GetValues(typeof(CharacterConstants.CLOTH_TYPE)).Length];

    /// <summary>
    /// Accessory mesh and texture arrive through two separate callbacks. OnAccessoryLoaded waits
    /// until both are set.
    /// </summary>
    private Texture2D _texAccessory;
    private GameObject _meshAccessory;
    /// <summary>
    /// Hat assets, filled by OnHatMeshLoaded and OnHatTexLoaded. OnHatLoaded applies them once both
    /// are set.
    /// </summary>
    private Texture2D _texHat;
    private GameObject _meshHat;
    /// <summary>
    /// Hair assets, filled by their own callbacks and set back to null by ResetLoader for
    /// HAIR_TYPE.
    /// </summary>
    private Texture2D _texHair;
    private GameObject _meshHair;
    /// <summary>
    /// Beard assets. Unlike hair, the beard may finish with only a texture, so two flags track
    /// which parts have arrived.
    /// </summary>
    private Texture2D _texBeard;
    private GameObject _meshBeard;
    /// <summary>
    /// True while the dirty hair and beard are shown. SetHair with temp true clears it, so try-ons
    /// show clean hair.
    /// </summary>
    private bool _dirtyHair;
    /// <summary>
    /// Dirt strength from 0 upward, computed as (threshold - cleanness) / threshold.
    /// SetDirtyHairBeard sets it to -1 when the character becomes clean, so the next dirty value
    /// always counts as a change.
    /// </summary>
    private float _dirtyHairRatio;

    /// <summary>
    /// True while a cloth's textures are loading. Further WearCloth calls go to _clothesToLoadlist
    /// until ApplyCloth clears it.
    /// </summary>
    private bool _clothLoading;
    /// <summary>
    /// Number of cloth texture loads still pending. ApplyCloth only applies the textures when it
    /// reaches zero.
    /// </summary>
    private int _clothTextureLoadingCount;
    /// <summary>
    /// Clothes waiting for the current cloth load to finish. It holds at most one entry per item
    /// type; ApplyCloth removes the finished item and starts the first remaining one.
    /// </summary>
    private List<ItemModel> _clothesToLoadlist = new List<ItemModel>();
    /// <summary>
    /// Locks any further GainsChanges while this is true
    /// Done to avoid spamming honeytracks
    /// Becomes true at the some point of the elem selection
    /// Becomes false when the selection is canceled or the elem is dropped
    /// </summary>
    public bool isTryingCloth = false;

    /// <summary>
    /// Used by perfeman anims when the perfeman wear a hat/glasses in order to match anim with rendering
    /// </summary>
    public bool isChangeVisibleClothFX = false;

    //
    //Applied when the perfeman is selected and has a huge gauge
    //
    private bool _bSick;
    //
    //Applied when the perfeman uses jeux or bricolage and the sanitary gauge is empty
    //
    private bool _bHurt;

    /// <summary>
    /// Active loaders per key, where a key is an item type or CHARACTER_LOADER_KEY. Registering a
    /// new set under a key first stops and destroys the old set.
    /// </summary>
    private Dictionary<uint, ObjectLoader[]> _loaderDictionnary = null;

    //Beard MUST be loaded after
    private bool beardMeshLoaded = false;
    /// <summary>
    /// Set together with beardMeshLoaded by the beard callbacks. OnBeardLoaded only applies the
    /// beard once both flags are true.
    /// </summary>
    private bool beardTextureLoaded = false;

    /// <summary>
    /// Offset added to the shadow's local position while selected. DeselectMpm subtracts the same
    /// value to put the shadow back.
    /// </summary>
    private Vector3 _previousShadowDelta;
    /// <summary>
    /// Built in OnLoadShadowFinish. It is null until the shadow texture has loaded, and showShadow
    /// does nothing until then.
    /// </summary>
    private GameObject shadowPlane;

    /// <summary>
    /// Set true only while SetOnQuarter runs its fallback branch for an invalid quarter.
    /// </summary>
    public bool test;
    /// <summary>
    /// Set by UpdateGrab when more than 10 strong grab forces happened in the last 3 time units.
    /// </summary>
    public bool isGrabPanic;

    /// <summary>
    /// Food queued by PrepareToEat. Update eats each entry and then clears the list.
    /// </summary>
    private List<ToEatElement> m_listToEat = new List<ToEatElement>();
    #endregion

    #region Getter and Setter
    /// <summary>
    /// Null until OnLoadModelFinish has run; it stays null when the model failed to load.
    /// </summary>
    public Character3D ModelCharac
    {
        get { return _modelCharac; }
    }

    public CharacInterfaceAnimController characInterfaceAnimController
    {
        get { return _characInterfaceAnimController; }
    }

    /// <summary>
    /// Current placement mode relative to an object, OUTSIDE when there is none.
    /// </summary>
    public CharacterConstants.TypeInsideObject InsideObject
    {
        get { return _typeInsideObject; }
    }

    public Vector3 HeadPos
    {
        get { return _headPos; }
    }

    public GameObject ShadowPlane
    {
        get { return shadowPlane; }
    }

    public ActivityController activityController
    {
        get { return _activityController; }
    }

    public AIController aiController
    {
        get { return _aiController; }
    }
	#endregion

	#region Load
    /// <summary>
    /// Entry point: it must run before anything else. It binds the player, registers the element,
    /// starts the model and shadow loads, and returns before either has finished.
    /// </summary>
    public void SetCharacter(PlayerModel _player, Vector2 pos, ResParam loaderModel, Transform parent)
    {
        // The PlayerModel gets a back-reference to this character; OnDestroy clears it only if it
        // still points here.
        PlayerInfo = _player;
        PlayerInfo.perfectMan = this;
        gdModel = Main.Instance.gdModel;
        // A missing design model is only logged; setup goes on, and later code that reads gdModel
        // depends on it.
        if (gdModel == null)
        {
            UnityEngine.Debug.LogError("You can't create a character without gdData");
        }

        // A fresh dictionary for each call, so loaders from an earlier setup are no longer
        // tracked.
        _loaderDictionnary = new Dictionary<uint, ObjectLoader[]>();

        // Registers this character as an element of item type PERFECT_MAN, with zero ids, empty
        // strings and NORMAL state at pos.
        ElementModel elemModel = new ElementModel(0, new ItemModel(0, string.Empty, string.Empty, (uint)ItemModel.ItemType.PERFECT_MAN), pos, string.Empty, 0, ElementModel.ElemState.NORMAL);
        this.SetElement(0, elemModel, parent, null);
        // Stays false until InitCharac finishes, so isLoaded reports whether the model is usable.
        _isLoaded = false;

        _clothLoading = false;
        _dirtyHair = false;
        _dirtyHairRatio = 0f;

        // Deferred notification lists are created here, so evolveGaugeWithNotification and
        // PopGains must not run before SetCharacter.
        m_listGaugeNotificationWaiting = new List<GaugeNotificationWait>();
        m_listGainWaiting = new List<GainWait>();

        // Marks every cloth type visible. _modelCharac is still null at this point, so
        // ShowClothType only sets the flags and changes no mesh.
        foreach (CharacterConstants.CLOTH_TYPE enumAE in System.Enum.GetValues(typeof(CharacterConstants.CLOTH_TYPE)))
        {
            ShowClothType(enumAE, true);
        }

        // Starts the model load; OnLoadModelFinish or OnLoadModelError finishes setup. The loader
        // is stored under CHARACTER_LOADER_KEY so it can be stopped.
        ObjectLoader loaderTemp = ResUtils.LoadResource(loaderModel, base.gameObject, new CallBackLoad(OnLoadModelFinish), new CallBackLoad(OnLoadModelError));
        AddLoaders(CHARACTER_LOADER_KEY, loaderTemp);

        // The shadow texture loads on its own; its callback does not wait for the model.
        ResUtils.LoadTexture("3d/android/textures/", "texture_mpm_ombre", base.gameObject, new CallBackLoad(OnLoadShadowFinish), null);
    }

    /// <summary>
    /// Builds the scene hierarchy: a named root, the instantiated asset as its child "Model", a
    /// Character3D on that child, and cameras. Then it releases the loader and runs InitCharac.
    /// </summary>
    private void OnLoadModelFinish(ObjectLoader obj)
    {
        // Create model character
        string modelName = "MyPerfectMan";
        // Name example: a perfectManName of "X" gives "MyPerfectMan_X", and an empty name keeps
        // "MyPerfectMan".
        if (_playerInfo != null)
        {
            if (_playerInfo.perfectManName != string.Empty)
                modelName += "_" + _playerInfo.perfectManName;
        }

        GameObject perfectMan = new GameObject(modelName);

        // The loaded asset is copied into the scene; the copy, not the asset, becomes the model.
        GameObject _remController = Object.Instantiate(obj.asset) as GameObject;
        ObjectFactory.instance.InitCharacterModel(perfectMan);
        _remController.name = "Model";
        _remController.transform.parent = perfectMan.transform;
        _remController.transform.localPosition = Vector3.zero;

        // All later appearance calls go through this component, so nothing appearance-related can
        // be applied before this line.
        _modelCharac = _remController.AddComponent<Character3D>();

        ObjectFactory.instance.InitCharacterCamera(perfectMan);

        // The load is complete, so its loader is stopped and destroyed before initialization
        // continues.
        ResetLoader(CHARACTER_LOADER_KEY);

        _modelCharac.Init();
        
        InitCharac();
    }

    /// <summary>
    /// On failure only the named root object is created. No Character3D is added and InitCharac
    /// never runs, so _modelCharac stays null and _isLoaded stays false.
    /// </summary>
    private void OnLoadModelError(ObjectLoader obj)
    {
        // Create model character
        string modelName = "MyPerfectMan";
        if (_playerInfo != null)
        {
            if (_playerInfo.perfectManName != string.Empty)
                modelName += "_" + _playerInfo.perfectManName;
        }

        ResetLoader(CHARACTER_LOADER_KEY);

        GameObject perfectMan = new GameObject(modelName);
        ObjectFactory.instance.InitCharacterModel(perfectMan);
    }

    /// <summary>
    /// Does nothing until OnLoadShadowFinish has created the plane.
    /// </summary>
    public void showShadow(bool b)
    {
        if (shadowPlane)
        {
            shadowPlane.GetComponent<Renderer>().enabled = b;
        }
    }

    /// <summary>
    /// Builds a textured quad from the loaded shadow texture and parents it to this transform below
    /// and behind the character. It uses the Transparent/Diffuse shader at 40% opacity.
    /// </summary>
    private void OnLoadShadowFinish(ObjectLoader obj)
    {
        Texture _shadowTexture = obj.texture;

        shadowPlane = new GameObject("ShadowPlane");
        MeshFilter filter = shadowPlane.AddComponent<MeshFilter>();
        // createPlane receives 42; the plane's shape depends on that unshown helper.
        filter.mesh = ObjectFactory.instance.createPlane(42);
        MeshRenderer re = shadowPlane.AddComponent<MeshRenderer>();
        re.GetComponent<Renderer>().material.SetTexture("_MainTex", _shadowTexture);
        re.GetComponent<Renderer>().material.shader = Shader.Find("Transparent/Diffuse");
        re.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0.4f);
        shadowPlane.transform.parent = this.transform;
        // Fixed local offset from the character's transform: 60 down and 70 deeper in z.
        shadowPlane.transform.localPosition = new Vector3(0, -60, 70);
        shadowPlane.transform.RotateAround(new Vector3(1, 0, 0), 5.4105206f);
        // The loader component is no longer needed once the texture has been taken from it.
        UnityEngine.Object.Destroy(obj);
        showShadow(true);
    }

    /// <summary>
    /// Second stage of setup, run once the model exists. It caches model parts, creates the game
    /// plane and grab anchor, adds the controllers, starts STAND and applies the saved appearance.
    /// </summary>
    void InitCharac()
    {
        // Everything in this block needs the loaded model. The steps after it run even without
        // one.
        if (_modelCharac != null)
        {
            _modelScene = _modelCharac.modelScene;
            _modelTransform = _modelCharac.transform;
            _modelAnimation = _modelCharac.animation;

            // Only the game camera renders; the popup and portrait cameras stay off for the
            // in-scene model.
            _modelCharac.cameraPopup.enabled = false;
            _modelCharac.cameraPortrait.enabled = false;
            _modelCharac.cameraGame.enabled = true;

            // graphicObject goes through the overridden setter, which also calls SetAnimState with
            // the current state id.
            graphicObject = ObjectFactory.instance.createCharacterGamePlane(_modelCharac.cameraGame.targetTexture);
            graphicObject.name = "CharacterPlane";

            // The anchor shares the model's parent, so its local offset is measured in the same
            // space as the model.
            _grabAnchorObject = new GameObject("Grab_Anchor");
            _grabAnchorObject.transform.parent = _modelCharac.gameObject.transform.parent;
            _grabAnchorObject.transform.position = Vector3.zero;
            Vector3 anchorPos = Vector3.zero;
            anchorPos.y = 0.8011719f;
            anchorPos.x = 0.01757813f;
            anchorPos.z = -0.06738281f;
            _grabAnchorObject.transform.localPosition = anchorPos;

            // The hinge joint receives the model's rigidbody when the character is grabbed; its y
            // axis lets the body swing around the anchor.
            _grabAnchorObject.AddComponent<Rigidbody>();
            _grabAnchorObject.AddComponent<FixedJoint>();
            _grabJoint = _grabAnchorObject.AddComponent<HingeJoint>();
            _grabJoint.axis = new Vector3(0f, 1f, 0f);
            // Reapplies any angle requested before the model transform existed.
            RotateModel(m_targetAngle);
        }

        name = "Character";
        
        // Puts the whole hierarchy on the characters layer, including children created above.
        Utils.SetLayerRecursively(gameObject, (int)WSConst.LAYER.LAYER_CHARACTERS);

        // Both controllers are added here, so activityController and aiController are null before
        // InitCharac.
        _activityController = this.gameObject.AddComponent<ActivityController>();
        _aiController = this.gameObject.AddComponent<AIController>();
        _aiController.enabled = false;//ne pas démarrer l'IA si Mpm instancié en tant que "remote"
        // FX are created after the controllers and before the first appearance pass, because
        // ResetCharacterFromPlayer and the flies check below may use fx.
        fx = ObjectFactory.instance.createCharacterFX(this);

        // The id is set before SetAnimState, so the state id matches even if a state already
        // exists and STAND is queued instead.
        _currentAnimStateID = (uint)CharacterConstants.ANIMATION_STATES.STAND;
        _rotationReference = new Vector3(0, 1, 0);
        SetAnimState((uint)CharacterConstants.ANIMATION_STATES.STAND);

        // Applies the full saved appearance; with temp false it also rebuilds _tempPlayerInfo as a
        // fresh clone.
        ResetCharacterFromPlayer(false);

        // if dirty, than show flies
        if(_playerInfo.GetGauge(GDConst.GAUGES.CLEANNESS) <= gdModel.flies_cleanGaugeValue)
            fx.PlayFlies();
        
        // Only now does isLoaded report true.
        _isLoaded = true;
    }

    /// <summary>
    /// Turns the AI on or off. It is only logged when InitCharac has not run yet.
    /// </summary>
    public void ActivateIAController(bool active)
    {
        if (_aiController != null)
        {
            _aiController.enabled = active;
        }
        else
        {
            Debug.LogError("AIController null, cannot activate/desactivate");
        }
    }

    /// <summary>
    /// Methode qui permet de savoir si le  Character est visible aka son renderer
    /// </summary>
    /// <returns>True si le character est visible, false sinon</returns>
    public bool isVisible()
    {
        // Reads the enabled state of the game plane's renderer; before InitCharac there is no
        // plane and the result is false.
        if (graphicObject != null)
        {
            return graphicObject.GetComponent<Renderer>().enabled;
        }
        return false;
    }

    /// <summary>
    /// This method set the  Character to visible/invisible  aka his renderer
    /// </summary>
    /// <param name="bVisible">If true the  Character is visible , otherwise it is invisible</param>
    public override void SetVisible(bool bVisible)
    {
        // The one-argument form always stops animations when hiding.
        SetVisible(bVisible, true);
    }

    /// <summary>
    /// This method set the  Character to visible/invisible  aka his renderer
    /// </summary>
    /// <param name="bVisible">If true the  Character is visible , otherwise it is invisible</param>
    /// <param name="bStopAnims">If true the  Character stops anims</param>
    public void SetVisible(bool bVisible, bool bStopAnims)
    {
        // Acts only on a real change, so repeated calls with the same value leave the FX and
        // activity controller alone.
        if (bVisible != _isElemVisible)
        {
            _isElemVisible = bVisible;

            if (_movieClip != null)
            {
                _movieClip.Visible = bVisible;
            }

            if (graphicObject != null)
            {
                graphicObject.GetComponent<Renderer>().enabled = bVisible;
            }
            // The shadow follows visibility; showShadow does nothing if the shadow has not loaded
            // yet.
            showShadow(bVisible);
            if (fx != null)
            {
                fx.SetVisible(bVisible);
            }
            if (activityController != null)
            {
                activityController.SetVisible(bVisible);
            }

            // Animations stop only when hiding and when bStopAnims asks for it; showing never
            // restarts them here.
            if (bStopAnims && !_isElemVisible)
            {
                StopAnim();
            }
        }
    }
    #endregion

    #region Update

    /// <summary>
    /// Per-frame work in a fixed order: start and send pop objects, eat queued food, update
    /// selection, then process grab forces.
    /// </summary>
    protected override void Update()
    {
        //Il verrouille le changeVisibleFx quand on essaye un item jusqu'a ce que l'on pose l'item
        isChangeVisibleClothFX = false;

        //update pop des informations un à un dés que la liste n'est plus vide
        if ((_currentListToPop.Count > 0) && (!Main.Instance.isGamePaused))
        {
            // Pop objects start at most once every 0.1 time units, and the break below starts only
            // one per frame. For example, three waiting pops start about 0.1 apart.
            if (Main.Instance.ActualTime - _lastTimePop > 0.1f)
            {
                foreach (PopObject po in _currentListToPop)
                {
                    if (!po.Started)
                    {
                        _lastTimePop = Main.Instance.ActualTime;
                        po.StartPopGrid();
                        break;
                    }
                }
            }
        }

        //Puis on decopfe les info popée à TimeBeforeGo
        foreach (PopObject po in _currentListToPop)
        {
            // An object departs once its TimeBeforeGo has passed since the latest pop start, and
            // departures stay at least 0.03 apart; the break sends at most one per frame.
            if ((Main.Instance.ActualTime - _lastTimePop > po.TimeBeforeGo) && (!Main.Instance.isGamePaused) && (!po.MoveInterface) && (Main.Instance.ActualTime - _lastTimeGo > 0.03f))
            {
                _lastTimeGo = Main.Instance.ActualTime;
                po.BeginDepartureToPlayer();
                break;
            }
        }

        // Food queued by PrepareToEat is eaten here with no animation. Eat never adds to
        // m_listToEat, so the list does not change during the loop.
        foreach (var toEat in m_listToEat)
        {
            Eat(toEat.foodToEat, toEat.sendAction, false);
        }
        // Cleared after the loop so each queued food is eaten exactly once.
        m_listToEat.Clear();

        UpdateSelectedState();
        // Grab processing runs last, after the selection state for this frame has been updated.
        UpdateGrab();
    }
    /// <summary>
    /// Method call at each frame to update character 3D position in EditableObject
    /// (force ou middle)
    /// </summary>
    public void UpdatePosCharacterInsideObject()
    {
        // Calls the placement method for the current mode again with force set, so the character's
        // depth follows the object every frame.
        if(InsideObject != CharacterConstants.TypeInsideObject.OUTSIDE)
        {
            switch (InsideObject)
            {
                case CharacterConstants.TypeInsideObject.BEHIND:
                    SetCharacBehindObject(_elemInside, _targetInside, true);
                    break;

                case CharacterConstants.TypeInsideObject.FRONT:
                    SetCharacInFrontOfObject(_elemInside, _targetInside, true);
                    break;

                case CharacterConstants.TypeInsideObject.MIDDLE:
                    SetCharacInMiddleOfObject(_elemInside, _targetInside, true);
                    break;
            }
        }
    }

    #endregion

    #region Inside

	/// <summary>
	/// Picks the z depth for a MIDDLE placement. Wall objects give their interactionZ_ value; other
	/// objects give their own z (or the z of the object under them), shifted by the side the target
	/// quarter is on.
	/// </summary>
	private float getZPosElemMiddleForInterraction(EditableObject elemToUse, Vector3 target)
	{
		// The current z is the fallback when no rule below applies.
		float zNewPos = this.transform.position.z;

		// Wall objects and wall decorations keep the current z unless the cast to WallObject
		// succeeds.
		if(elemToUse.itemModel.wallObject || elemToUse.itemModel.wallDecoration)
		{
			WallObject elem2 = elemToUse as WallObject;
			if (elem2 != null)
			{
				zNewPos = elem2.interractionZ_;
			}
		}
		else
		{
			// Without a quarter at the target position the depth is left unchanged.
			Quarter q = Main.Instance.getQuarterFromWorldPosition(target);
			if(q != null)
			{
				zNewPos = elemToUse.transform.position.z;

				// For a stacked object the object underneath sets the base depth.
				if(elemToUse.ElemUnder != null)
				{
					zNewPos = elemToUse.ElemUnder.transform.position.z;
				}

				// Front side moves 4 toward the camera, back side moves 1 away. With a base z of
				// 20, the front gives 16 and the back gives 21.
				if(elemToUse.IsGridPosInFront(q.position))
				{
					zNewPos += -5 + 1;
				}
				else
				{
					zNewPos +=1;
				}
			}
		}

		// Ground objects and waste override everything above and keep the character's own depth.
		if(elemToUse.itemModel.posableOnGround || elemToUse.itemModel.IsWaste())
		{
			zNewPos = this.transform.position.z;
		}
		
		return zNewPos;
	}

    /// <summary>
    /// Places the character in front of an object. It moves x and y to the target and puts z 4 in
    /// front of the object unless the object can be walked on or stands on the ground.
    /// </summary>
    public void SetCharacInFrontOfObject(EditableObject elemToUse, Vector3 target, bool force = false)
    {
        if (elemToUse != null)
        {
            // Repeated calls in the same mode are ignored unless force is set;
            // UpdatePosCharacterInsideObject passes force every time.
            if ((InsideObject != CharacterConstants.TypeInsideObject.FRONT) || force)
            {
                // The outside position is saved only when leaving OUTSIDE, so moving from FRONT to
                // MIDDLE keeps the original spot to return to.
                if (InsideObject == CharacterConstants.TypeInsideObject.OUTSIDE)
                    _posOutsideObject = transform.position;

                _typeInsideObject = CharacterConstants.TypeInsideObject.FRONT;
                _elemInside = elemToUse;
                _targetInside = target;
                // The worldPosition setter changes x and y and keeps the current z; the depth is
                // handled separately below.
                worldPosition = target;

                if (_elemInside != null)
                    elemToUse.ReinitZ();

                if (_elemInside != null && !elemToUse.itemModel.canBeWalkOn && !elemToUse.itemModel.posableOnGround)
                {
                    // The object's z minus 4; an object at z 30 puts the character at 26.
                    float zNewPos = elemToUse.transform.position.z - 5f + 1f;

                    this.transform.position = new Vector3(transform.position.x, transform.position.y, zNewPos);
                }
            }
        }
    }

    /// <summary>
    /// Middle placement follows the same steps as the front one, but takes its depth from
    /// getZPosElemMiddleForInterraction and registers the character on the object through
    /// SetArround.
    /// </summary>
    public void SetCharacInMiddleOfObject(EditableObject elemToUse, Vector3 target, bool force = false)
    {
        if (elemToUse != null)
        {
            if ((InsideObject != CharacterConstants.TypeInsideObject.MIDDLE) || force)
            {
                if (InsideObject == CharacterConstants.TypeInsideObject.OUTSIDE)
                    _posOutsideObject = transform.position;

                _typeInsideObject = CharacterConstants.TypeInsideObject.MIDDLE;
                _elemInside = elemToUse;
                _targetInside = target;
                worldPosition = target;
                
                if (_elemInside != null)
                    elemToUse.ReinitZ();

                if (_elemInside != null && !_elemInside.itemModel.canBeWalkOn && !_elemInside.itemModel.posableOnGround)
                {
                    // This helper may also leave z unchanged, for example for wall objects whose
                    // cast fails.
                    float zNewPos = getZPosElemMiddleForInterraction(_elemInside, target);

                    this.transform.position = new Vector3(transform.position.x, transform.position.y, zNewPos);
                }

                // Runs on every forced refresh as well, not only on the first placement.
                elemToUse.SetArround(this);
            }
        }
    }

    /// <summary>
    /// Behind placement: the same steps as the front one, but z is the object's z plus 1.
    /// </summary>
    public void SetCharacBehindObject(EditableObject elemToUse, Vector3 target, bool force = false)
    {
        if (elemToUse != null)
        {
            if ((InsideObject != CharacterConstants.TypeInsideObject.BEHIND) || force)
            {
                if (InsideObject == CharacterConstants.TypeInsideObject.OUTSIDE)
                    _posOutsideObject = transform.position;

                _typeInsideObject = CharacterConstants.TypeInsideObject.BEHIND;
                _elemInside = elemToUse;
                _targetInside = target;
                worldPosition = target;

                if (_elemInside != null)
                    elemToUse.ReinitZ();

                if (_elemInside != null && !_elemInside.itemModel.canBeWalkOn && !_elemInside.itemModel.posableOnGround) {
                    float zNewPos = elemToUse.transform.position.z + 1f;

                    this.transform.position = new Vector3(transform.position.x, transform.position.y, zNewPos);
                }
            }
        }
    }

    /// <summary>
    /// Leaves any object placement: resets the object's depth, restores the saved outside position,
    /// and snaps to a quarter if that position has none.
    /// </summary>
    public void SetCharacOutObject()
    {
        // Already outside means there is nothing to restore.
        if (InsideObject != CharacterConstants.TypeInsideObject.OUTSIDE)
        {
            _typeInsideObject = CharacterConstants.TypeInsideObject.OUTSIDE;
            if (_elemInside != null)
                _elemInside.ReinitZ();
            _elemInside = null;
            _targetInside = Vector3.zero;
            transform.position = _posOutsideObject;

            // If no quarter lies under the restored position, it uses the first known quarter or
            // places the character on a quarter near the saved world position.
            if (Main.Instance.getQuarterAt(Utils.getGroundPositionFromWorldPosition(_posOutsideObject)) == null)
            {
                if (quarterList.Count > 0)
                {
                    SetOnQuarter(quarterList[0]);
                }
                else
                {
                    this.SetWorldPositionOnQuarter(_posOutsideObject);
                }
            }
        }
    }
	#endregion

    /// <summary>
    /// Creates the animation-state component for a state id when none is running. Otherwise it
    /// queues the request and ends the running state, and the end of that state starts the next
    /// queued one.
    /// </summary>
    protected override void SetAnimState(uint newStateID, params object[] parameters)
    {
        // No new states while OnDestroy runs, so components are not added to an object being
        // destroyed.
        if (m_isBeingDestroyed) {
            return;
        }

        // si on est d'accord à changer d'état
        if (_currentAnimState == null)
        {
            // The id is recorded before the component exists, so currentState and isMoving see the
            // new state at once.
            _currentAnimStateID = newStateID;

            switch (newStateID)
            {
                case (uint)CharacterConstants.ANIMATION_STATES.STAND:
                    _currentAnimState = this.gameObject.AddComponent<StandAnimState>();
                    break;

                case (uint)CharacterConstants.ANIMATION_STATES.MOVE:
                    _currentAnimState = this.gameObject.AddComponent<MoveAnimState>();
                    break;

                case (uint)CharacterConstants.ANIMATION_STATES.ACTIVITY:
                    _currentAnimState = this.gameObject.AddComponent<ActivityAnimState>();
                    break;

                case (uint)CharacterConstants.ANIMATION_STATES.GRAB:
                    _currentAnimState = this.gameObject.AddComponent<GrabAnimState>();
                    break;

                case (uint)CharacterConstants.ANIMATION_STATES.PREVIEWANIM:
                    _currentAnimState = this.gameObject.AddComponent<PreviewAnimState>();
                    break;

                case (uint)CharacterConstants.ANIMATION_STATES.PLAY_ANIM_TAG:
                    _currentAnimState = this.gameObject.AddComponent<AnimState>();
                    break;

                default:
                    // Ids outside the six cases throw instead of leaving the character with no
                    // state.
                    throw new System.Exception("State " + newStateID + " unknown");
            }

            if (_currentAnimState != null)
            {
                // The parameters go to the new component once; for MOVE they are (inHurry, list of
                // ground targets), as GotoGround builds them.
                _currentAnimState.SetParams(parameters);
            }
        }
        else
        {
            // envoi l'état en attente
            EnqueueAnimState((CharacterConstants.ANIMATION_STATES)newStateID, parameters);
            // on demande à l'état de la stopper le plus proprement
            CompleteAnimState();
        }
    }

    /// <summary>
    /// Ends the current state and chooses the next one: the front of the queue if there is one,
    /// otherwise STAND while visible. The guard flag stops calls made from inside AskEnd from
    /// ending the state a second time.
    /// </summary>
    public override void CompleteAnimState()
    {
        if (_completeAnimState)
        {
            return;
        }

        // Set during AskEnd, so a call back into this method from the ending state returns at
        // once.
        _completeAnimState = true;
        if (_currentAnimState != null)
        {
            _currentAnimState.AskEnd(true);
            // Cleared before the queue is read, so the SetAnimState calls below take the create
            // branch instead of queueing again.
            _currentAnimState = null;
        }
        _completeAnimState = false;

        // Change animation into queue
        if ((_nextAnimStates == null) || (_nextAnimStates.Count == 0))
        {
            // Back to base => stand
            if (_isElemVisible)
            {
                // A finished preview does not start STAND; only the id is reset, so a later
                // SetVisible or state change starts it.
                if(_currentAnimStateID != (uint)CharacterConstants.ANIMATION_STATES.PREVIEWANIM)
                {
                    SetAnimState((uint)CharacterConstants.ANIMATION_STATES.STAND);
                }
                else
                {
                    //We have to prevent the SetAnimation from setting the stand animation
                    //Free up AniState so the stand can be triggered later with a SetVisible()
                    _currentAnimStateID = (uint)CharacterConstants.ANIMATION_STATES.STAND;
                }
            }
        }
        else
        {
            // First in, first out: the oldest queued request starts next.
            AnimStateParameters anim = _nextAnimStates[0];
            _nextAnimStates.RemoveAt(0);
            SetAnimState((uint)anim.stateId, anim.parameters);
        }
    }
    /// <summary>
    /// Plays an animation tag as the next state, dropping other queued states. It returns false
    /// only when the tag is unknown and no end callback was given.
    /// </summary>
    public bool PlayAnimTag(int animTag, Element elem, DelegateStartSequence OnAnimStart, DelegateAnimStateEnd OnAnimEnd)
    {
        AnimTagModel model = AnimTagModel.GetAnimTag(animTag);
        // With an unknown tag but an end callback, it still goes ahead so the callback can fire.
        if (model == null && OnAnimEnd == null)
        {
            return false;
        }

        // Clearing before enqueueing makes the tag the only pending state.
        ClearAnimStateQueue();
        EnqueueAnimState(CharacterConstants.ANIMATION_STATES.PLAY_ANIM_TAG, animTag, elem, OnAnimStart, OnAnimEnd);
        FinishCurrentAnimState();
        // The AI modifier is started, the interface animation is forced, and the modifier is
        // stopped right away, in that order.
        aiController.StartedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.ANIMATION, animTag.ToString());
        aiController.ForceInterfaceAnim();
        aiController.StoppedModifier(GDModel.INTERFACE_ANIMS_MODIFIER_TYPE.ANIMATION, animTag.ToString());

        return true;
    }

    /// <summary>
    /// Sends the character to one ground quarter, replacing any queued states with a single MOVE.
    /// </summary>
    public void GotoGround(Quarter ground, bool inHurry = false)
    {
        if (ground != null)
        {
            // Earlier queued states are dropped, so the move to the quarter runs next.
            _nextAnimStates.Clear();

            // Force go to ground position
            AnimStateParameters param = new AnimStateParameters();
            param.stateId = CharacterConstants.ANIMATION_STATES.MOVE;
            List<GroundElement> subTarget = new List<GroundElement>();
            subTarget.Add(ground);
            // MOVE parameters are (inHurry, list of ground targets); here the list holds only the
            // given quarter.
            param.parameters = new object[2] { inHurry, subTarget };
            _nextAnimStates.Add(param);

            // Without a running state the move starts at once; otherwise the running state is
            // asked to end, and its completion starts the move.
            if (_currentAnimState == null)
                CompleteAnimState();
            else
                _currentAnimState.AskEnd(false);
        }
    }

    #region Gestion du mouvement utiliser lorsque le joueur selectionne un objet ...
    /// <summary>
    /// Called when a new element has been bought from shop or fridge and is in hand
    /// </summary>
    /// <param name="elem">The Element</param>
    public void NewBuyedElement(Element elem)
    {
        // Starts the one possible activity on a newly bought element right away, or otherwise
        // walks to it happily.
        bool bExecuted = false;

        List<uint> activitiesId = ActivityModel.getActivityLaunchable(elem.ElemModel, true);
        // An immediate start needs a usable item with exactly one launchable activity that needs
        // no product and accepts this element.
        if (elem.itemModel.usable == true && activitiesId.Count == 1)
        {
            ActivityModel activitymodel = ActivityModel.GetActivityModel(activitiesId[0]);
            if (activitymodel != null && !activitymodel.isProductNeeded && activitymodel.CanUseElem(elem))
            {
                bExecuted = true;
                // Runs toward the element and tags the break as caused by a purchase.
                UseElement(elem, 0, 0, true, false, WSConst.ActivityBreakType.ACTIVITY_BREAK_BUYITEM);
            }
        }

        if (!bExecuted)
        {
            GoHappyToElement(elem);
        }
    }

    /// <summary>
    /// Turns "use this element" into a player command. In order: a disaster or unintegrated item
    /// blocks it, a broken item is repaired, an explicit activity is used, edible items are eaten,
    /// easels are painted, usable items launch their activity or a choice popup, and otherwise it
    /// cleans or repairs.
    /// </summary>
    public void UseElement(Element _elem, uint _activityId = 0, uint _productId = 0, bool _run = false, bool _isOnGrab = false, WSConst.ActivityBreakType _breakType = WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN)
    {
        if (_elem == null)
        {
            return;
        }

        // During a disaster only a sick-friend item can be used, and only when no activity is
        // running.
        if (DisasterManager.instance.isDisaster)
        {
            if (_elem.itemModel == null || _elem.itemModel.itemTypeId != (uint)ItemModel.ItemType.SICK_FRIEND || activityController.currentActivity != null)
            {
                return;
            }
        }

        if (_elem.itemModel == null || _elem.itemModel.integratedingame == false)
        {
            return;
        }

        // Broken elements are repaired before anything else, even when an activity id was given.
        if (_elem.isBroken)
        {//repair broken element
            RepairElement(_elem, _run, _isOnGrab, _breakType);
            return;
        }
        
        // An explicit activity is checked first, and also its product when one is given; a failed
        // check is logged and the use is dropped.
        if (_activityId != 0)
        {
            if (!CanUseElem(_activityId, _elem))
            {
                ActivityModel activitymodel = ActivityModel.GetActivityModel(_activityId);
                Debug.LogError("Can't use elem " + _elem.itemId + " with activity " + activitymodel.name);
                return;
            }

            if (_productId != 0)
            {
                ActivityModel activitymodel = ActivityModel.GetActivityModel(_activityId);
                if (!(activitymodel.CanBeProductByUsedElem(_elem, _productId)))
                {
                    Debug.LogError("Can't product item " + _productId + " with elem " + _elem.itemId + " with activity " + activitymodel.name);
                    return;
                }
            }
            aiController.SetPlayerCommand(new DoSomethingCommand(_activityId, _elem, _productId, _run, _isOnGrab, _breakType, null));
            return;
        }

        if (_elem.itemModel.isEdible)
        {//eat
            aiController.SetPlayerCommand(new DoSomethingCommand((int)WSConst.ACTIVITY.ACTIVITY_EAT, _elem, 0, _run, _isOnGrab, _breakType, null));
            return;
        }

        if (_elem.itemModel.itemTypeId == (uint)ItemModel.ItemType.EASEL)
        {
            aiController.SetPlayerCommand(new DoSomethingCommand((int)WSConst.ACTIVITY.ACTIVITY_PAINT, _elem, 0, _run, _isOnGrab, _breakType, null));
            return;
        }

        // Exactly one launchable activity runs directly, or opens a product list when it can make
        // more than one product; two or more open the action list popup.
        if (_elem.itemModel.usable)
        {//launch an activity ?
            List<uint> activities = ActivityModel.getActivityLaunchable(_elem.ElemModel, true);
            // With one activity that this element cannot be used for, or none at all, the code
            // falls through to the clean and repair rules below.
            if (activities.Count == 1)
            {
                if (CanUseElem(activities[0], _elem))
                {
                    ActivityModel activitymodel = ActivityModel.GetActivityModel(activities[0]);
                    List<uint> canbeproduct = ActivityModel.getProductIdListFromActivityElement(activitymodel, _elem);

                    if (canbeproduct != null && canbeproduct.Count > 1)
                    {
                        PopupManager.instance.OpenPopup("popup_product_list", _elem, _isOnGrab, activitymodel);
                    }
                    else
                    {
                        aiController.SetPlayerCommand(new DoSomethingCommand(activities[0], _elem, 0, _run, _isOnGrab, _breakType, null));
                    }
                    return;
                }
            }
            else if (activities.Count >= 2)
            {
                PopupManager.instance.OpenPopup("popup_actions_list", _elem, _isOnGrab);
                return;
            }
        }

        // For elements that are both cleanable and repairable, the larger of dirt and wear wins:
        // dirt 30 with wear 50 is repaired, while dirt 50 with wear 50 is cleaned.
        if(_elem.isCleanable)
        {
            if(_elem.isRepairable)
            {
                //if _elem is breaking then repair
                if(_elem.GetCurrentDirt() < _elem.GetCurrentUsury())
                {
                    RepairElement(_elem, _run, _isOnGrab, _breakType);
                }
                else
                {
                    CleanElement(_elem, _run, _isOnGrab, _breakType);
                }
            }
            else
            {
                CleanElement(_elem, _run, _isOnGrab, _breakType);
            }
        }
        else if (_elem.isRepairable)
        {
            // This branch is reached only when the element is not cleanable, so repairable-only
            // elements are repaired.
            if (_elem.isCleanable)
            {
                //if _elem is dirty then clean 
                if (_elem.GetCurrentDirt() > _elem.GetCurrentUsury())
                {
                    CleanElement(_elem, _run, _isOnGrab, _breakType);
                }
                else
                {
                    RepairElement(_elem, _run, _isOnGrab, _breakType);
                }
            }
            else
            {
                RepairElement(_elem, _run, _isOnGrab, _breakType);
            }
        }
        else
        {
            Debug.LogWarning("You try to use an item not usable. Item ID: " + _elem.itemModel.id);
        }
    }

    /// <summary>
    /// Sends the character roaming toward the element only when it is free: no activity running,
    /// walking around, or no current activity. It returns true in every case.
    /// </summary>
    public bool GoHappyToElement(Element elem)
    {
        if (!activityController.isActivityRunning || activityController.isWalkingArround || activityController.currentActivity == null)
        {
            aiController.SetPlayerCommand(new DoSomethingCommand((int)WSConst.ACTIVITY.ACTIVITY_ROAM, elem, 0, true, false, WSConst.ActivityBreakType.ACTIVITY_BREAK_BUYITEM, null));
        }

        return true;
    }

    /// <summary>
    /// Issues a repair command only for breakable elements with wear above zero, using the literal
    /// activity id 2; otherwise it logs and returns false.
    /// </summary>
    public bool RepairElement(Element elem, bool run = false, bool _isOnGrab = false, WSConst.ActivityBreakType breakType = WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN)
    {
        Log.Print("RepairElement " + elem.ToString() + " isRepairable=" + elem.isRepairable +" usury="+ elem.GetCurrentUsury() + " minUsury="+elem.GetMinUsury(), Log.NETWORK | Log.INPUT | Log.BREAKDOWN);

        if (elem.itemModel.breakable && elem.GetCurrentUsury() > 0)
        {
            aiController.SetPlayerCommand(new DoSomethingCommand(2, elem, 0, run, _isOnGrab, breakType, null));
            return true;
        }
        else
        {
            Debug.LogError("You try to repair an item not breakable. Item ID: " + elem.itemModel.id);
        }

        return false;
    }

    /// <summary>
    /// Issues a clean command only for elements whose model can get dirty and whose dirt is above
    /// zero, using the literal activity id 25; otherwise it logs and returns false.
    /// </summary>
    public bool CleanElement(Element elem, bool run = false, bool _isOnGrab = false,WSConst.ActivityBreakType breakType = WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN)
    {
        if (elem.itemModel.dirty && elem.GetCurrentDirt() > 0)
        {
            aiController.SetPlayerCommand(new DoSomethingCommand(25, elem, 0, run, _isOnGrab, breakType, null));
            return true;
        }
        else
        {
            Debug.LogError("You try to clean an item not dirtable. Item ID: " + elem.itemModel.id);
        }

        return false;
    }
    #endregion
    #region animations
    /// <summary>
    /// Waits one frame at a time until the model exists, then runs the model's own preload
    /// coroutine; callers may start it before loading finishes.
    /// </summary>
    public IEnumerator PreloadAnimation(AnimationModel.AnimElem elem, string tex)
    {
        while (_modelCharac == null)
        {
            yield return null;
        }
        yield return _modelCharac.StartCoroutine(_modelCharac.PreloadAnimation(elem, tex));
    }

    /// <summary>
    /// Unlike PreloadAnimation it does not wait, so the model must already exist.
    /// </summary>
    public IEnumerator PlayAnimation(AnimationModel.AnimElem elem, string texture3d = "")
    {
        yield return _modelCharac.StartCoroutine(_modelCharac.PlayAnimation(elem, texture3d));
    }

    public void Pause(bool pause)
    {
        if (_modelCharac != null)
        {
            _modelCharac.Pause(pause);
        }
    }
    #endregion

    /// <summary>
    /// Change outline color and width 
    /// (also for 3dclone if exist)
    /// </summary>
    public void ChangeOutlineColor(Color outlineColor,float outlineWidth = 0.011f, float selfIlum = 0.6f)
    {
        // The optional width and illumination take their defaults when omitted, so passing only a
        // color also resets width to 0.011 and illumination to 0.6.
        _modelCharac.ChangeOutlineColor(outlineColor, outlineWidth, selfIlum);
        //if there is a clone, must also change its outline color
        if (_modelCharac.modelClone != null)
        {
            _modelCharac.modelClone.ChangeOutlineColor(outlineColor, outlineWidth, selfIlum);
        }
    }

    #region player accessors

    /// <summary>
    /// Registers the loaders for one key. An older set under the same key is stopped and destroyed
    /// first, and that key's cached parts are cleared, so only the latest request can finish.
    /// </summary>
    private void AddLoaders(uint key, params ObjectLoader[] loaderList)
    {
        if (_loaderDictionnary.ContainsKey(key)) 
        {
            ResetLoader(key);
        }
        _loaderDictionnary.Add(key, loaderList);
    }

    /// <summary>
    /// Stops and destroys the loaders under a key, then clears the cached assets for that item
    /// type. The clearing runs even when no loaders were registered.
    /// </summary>
    private void ResetLoader(uint key)
    {
        if (_loaderDictionnary.ContainsKey(key))
        {
            ObjectLoader[] lList = _loaderDictionnary[key];
            foreach (ObjectLoader l in lList)
            {
                // The arrays may contain nulls, for example the unused hat slot from SetHair or
                // the unfilled cloth slots.
                if (l != null)
                {
                    l.Stop();
                    Destroy(l);
                }
            }
            _loaderDictionnary.Remove(key);
        } 

        // Callbacks use this after applying an asset, so the cached mesh and texture go back to
        // null and the next load waits for both new parts.
        switch ((ItemModel.ItemType)key)
        {
            case ItemModel.ItemType.CLOTH_OBJECT_TOP:
            case ItemModel.ItemType.CLOTH_OBJECT_PANTS:
            case ItemModel.ItemType.CLOTH_OBJECT_SHOES:
                // For clothes this empties the slot map, texture map and pending count, so each
                // WearCloth starts from a clean set.
                _clothTextureLoadingCount = 0;
                _clothMaterialTextureNameList.Clear();
                _clothTextureList.Clear();
                break;

            case ItemModel.ItemType.ACCESSORY_HEAD:
                _texAccessory = null;
                _meshAccessory = null;
                break;

            case ItemModel.ItemType.HAT_TYPE:
                _texHat = null;
                _meshHat = null;
                break;

            case ItemModel.ItemType.HAIR_TYPE:
                _texHair = null;
                _meshHair = null;
                break;

            case ItemModel.ItemType.BEARD_TYPE:
                _texBeard = null;
                _meshBeard = null;
                beardMeshLoaded = false;
                beardTextureLoaded = false;
                break;

            default :
                break;
        }
    }
	#endregion
	#region player accessors
    /// <summary>
    /// Caches of what the 3D model currently shows. They are shared by the temp and the saved
    /// player, so they track the model, not either PlayerModel; -1 and uint.MaxValue mean that
    /// nothing has been applied yet.
    /// </summary>
    private int m_previousSkinColor = -1;
    private uint m_previousSkinHeadTexture = uint.MaxValue;
    private Dictionary<uint, uint> m_previousClothesSets = new Dictionary<uint,uint>();
    private Dictionary<uint,uint> m_previousHead = new Dictionary<uint,uint>();
    private uint m_previousHairs = uint.MaxValue;
    private int m_previousHairsColors = -1;
    private uint m_previousBeard = uint.MaxValue;
    private uint m_previousEyes = uint.MaxValue;
    private int m_previousEyesColors = -1;
    private uint m_previousMouth = uint.MaxValue;

    /// <summary>
    /// cache les valeurs précédents pour garder un 3d synchronisé
    /// </summary>
    private void ResetCachePreviousAppearance()
    {
        // Setting every cache to its "nothing applied" value makes the next setter calls reload
        // and reapply each part.
        m_previousSkinColor = -1;
        m_previousSkinHeadTexture = uint.MaxValue;
        m_previousClothesSets.Clear();
        // The dictionaries get a single sentinel entry instead of staying empty, so they differ
        // from a real set of clothes or head parts and the next comparison reapplies them.
        m_previousClothesSets[uint.MaxValue] = uint.MaxValue;
        m_previousHead.Clear();
        m_previousHead[uint.MaxValue] = uint.MaxValue;
        m_previousHairs = uint.MaxValue;
        m_previousHairsColors = -1;
        m_previousBeard = uint.MaxValue;
        m_previousEyes = uint.MaxValue;
        m_previousEyesColors = -1;
        m_previousMouth = uint.MaxValue;
    }

    public void InitTempPlayer(bool reboot = true)
    {
        // With reboot false an existing working copy is kept, with its try-on changes; otherwise
        // it is replaced by a new clone.
        if (reboot || _tempPlayerInfo == null)
		{
			_tempPlayerInfo = _playerInfo.Clone();
		}
    }

    /// <summary>
    /// Applique la temp player info
    /// </summary>
    public void SaveTempPlayer()
    {
        // Dictionaries are refilled entry by entry rather than replaced, so _playerInfo keeps its
        // own dictionary objects while copying the temp values.
        _playerInfo.currentClothesSets.Clear();
        foreach (var currentC in _tempPlayerInfo.currentClothesSets)
        {
            _playerInfo.currentClothesSets.Add(currentC.Key, currentC.Value);
        }

        _playerInfo.currentHead.Clear();
        foreach (var currentH in _tempPlayerInfo.currentHead)
        {
            _playerInfo.currentHead.Add(currentH.Key, currentH.Value);
        }

        // Try-on entries in tryClothesItem are not copied; only the chosen appearance fields are.
        _playerInfo.currentEyes = _tempPlayerInfo.currentEyes;
        _playerInfo.currentEyesColors = _tempPlayerInfo.currentEyesColors;
        _playerInfo.currentMouth = _tempPlayerInfo.currentMouth;
        _playerInfo.currentHairs = _tempPlayerInfo.currentHairs;
        _playerInfo.currentHairsColors = _tempPlayerInfo.currentHairsColors;
        _playerInfo.currentBeard = _tempPlayerInfo.currentBeard;
        _playerInfo.currentSkinColor = _tempPlayerInfo.currentSkinColor;
        _playerInfo.currentSkinHeadTexture = _tempPlayerInfo.currentSkinHeadTexture;

        // The second argument false is the same flag UpdatePlayerShape passes as sendWs, so the
        // shape is copied without sending it.
        _playerInfo.SetShapeType(_tempPlayerInfo.shapeType, false);
        _playerInfo.SetShapeValue(_tempPlayerInfo.ShapeValue, false);
    }

    /// <summary>
    /// Instancie les vêtements du try pour les mettre dans le wardrobe
    /// </summary>
    public ItemModel[] InstanciateTry()
    {
        // One slot per tried cloth, filled in the order of the dictionary's values.
        ItemModel[] itemTry = new ItemModel[_tempPlayerInfo.tryClothesItem.Count];

        ItemModel itemModel;
        int indexItemTry = 0;
        foreach (uint itemTypeTry in _tempPlayerInfo.tryClothesItem.Values)
        {
            itemModel = ItemModel.GetItemModel(itemTypeTry);
            itemTry[indexItemTry] = itemModel;
            indexItemTry++;
        }
        //nettoie le try
        _tempPlayerInfo.tryClothesItem.Clear();
        return itemTry;
    }

    /// <summary>
    /// Reset le character en relisant les appearances courants du player
    /// </summary>
    public void ResetCharacterFromPlayer(bool temp = false)
    {
        // Clearing the caches first makes every setter below reload its part, even when the value
        // matches what was shown before.
        ResetCachePreviousAppearance();

        PlayerModel playerToApply;
        // With temp false the working copy is replaced by a fresh clone first, so any unsaved
        // try-on changes are lost.
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            InitTempPlayer(true);
            playerToApply = _playerInfo;
        }

        if (_modelCharac != null)
        {
            // The body skin texture is loaded only once; later resets keep the texture already on
            // the model.
            if(_modelCharac.SkinBody == null)
                SetSkinBody();
            SetSkinHeadTexture(ItemModel.GetItemModel(playerToApply.currentSkinHeadTexture), temp);
            SetEyesTexture(ItemModel.GetItemModel(playerToApply.currentEyes), playerToApply.currentEyesColors, temp);
            SetMouthTexture(ItemModel.GetItemModel(playerToApply.currentMouth), temp);
            // Above the cleanness threshold normal hair and beard are loaded; at or below it the
            // dirty versions are used.
            if (playerToApply.GetGauge(GDConst.GAUGES.CLEANNESS) > gdModel.dirtyHairBeard_cleanGaugeValue)
            {
                SetHair(ItemModel.GetItemModel(playerToApply.currentHairs), temp, true);
                if (playerToApply.currentBeard != 0)
                {
                    SetBeard(ItemModel.GetItemModel(playerToApply.currentBeard), temp, true);
                }
                else
                {
                    SetBeard(null, temp, true);
                }
            }
            else
            {
                float maxClean = _playerInfo.GetGaugeMax(GDConst.GAUGES.CLEANNESS);
                // Dirt ratio example: a threshold of 40 and cleanness of 10 give (40 - 10) / 40 =
                // 0.75. The gauge is read from _playerInfo even in temp mode.
                float sickValue = gdModel.dirtyHairBeard_cleanGaugeValue - _playerInfo.GetGauge(GDConst.GAUGES.CLEANNESS);
                float cleanDirtyHairRatio = gdModel.dirtyHairBeard_cleanGaugeValue;
                _dirtyHair = true;
                _dirtyHairRatio = sickValue / cleanDirtyHairRatio;
                SetDirtyHair();
                SetDirtyBeard();
            }
            SetHairColor(playerToApply.currentHairsColors, temp);
            SetSkinColor(playerToApply.currentSkinColor, temp);
            // SetVisage receives the whole dictionary each time; after the first call the cache
            // matches, so the later iterations do not change the head again, and an empty head
            // makes no call at all.
            Dictionary<uint, uint> currentHead = new Dictionary<uint, uint>(playerToApply.currentHead);
            foreach (uint uiItemID in currentHead.Values)
            {
                SetVisage(currentHead, temp);
            }
            SetShape(playerToApply.shapeType, playerToApply.ShapeValue);

            // Reapplies the model's current outline color, which also resets width and
            // illumination to the defaults.
            ChangeOutlineColor(_modelCharac.CurrentOutlineColor);

            //avoid trying cloth to be true after a reboot or a cloth fx preview. (antirace conditions case)
            isTryingCloth = false;

            // Clothes come last, so cloth loads start after the other parts have been requested.
            WearCurrentClothesSets(temp);
        }
    }

    #region eyes
    /// <summary>
    /// Sets the eye shape and color on the target player and reloads the eye texture only when
    /// either differs from what the model shows.
    /// </summary>
    public void SetEyesTexture(ItemModel model, int color, bool temp = false)
    {
        if (model == null)
        {
            UnityEngine.Debug.LogError("SetEyesTexture ItemModel == null");
            return;
        }

        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        // An out-of-range color, such as the -1 sent by SetAppearence, keeps the target player's
        // current color.
        if (color < 0 || CharacterConstants.EYES_COLOR_NAME.Length <= color)
            color = playerToApply.currentEyesColors;

        Log.Print("SetEyesTexture Eyes cur=" + playerToApply.currentEyes + " new=" + model.id + " color cur=" + playerToApply.currentEyesColors + " new=" + color, 16384);
        // The target player is updated before the cache check, so it changes even when nothing
        // reloads.
        playerToApply.currentEyes = model.id;
        playerToApply.currentEyesColors = color;
        if (playerToApply.currentEyes != m_previousEyes || playerToApply.currentEyesColors != m_previousEyesColors)
        {
            m_previousEyes = playerToApply.currentEyes;
            m_previousEyesColors = playerToApply.currentEyesColors;

            Log.Print("SetEyesTexture nameTex=" + model.nameResources + CharacterConstants.EYES_COLOR_NAME[color], 16384);
            // The texture name is the model's resource name with the color's name suffix appended.
            WwwRes eyesTexWwwRes = ObjectFactory.instance.GetTexturePng("3d/android/textures/", model.nameResources + CharacterConstants.EYES_COLOR_NAME[color]);
            ObjectLoader eyesTexLoader = base.gameObject.AddComponent<ObjectLoader>();
            // Registered under EYES_TYPE, so a newer eye request cancels one that is still
            // loading.
            AddLoaders((uint)ItemModel.ItemType.EYES_TYPE, eyesTexLoader);
            // The texture name travels as Params[0] so OnEyesLoaded can name the result.
            eyesTexLoader.SetParams(eyesTexWwwRes, string.Empty, typeof(Texture), new CallBackLoad(OnEyesLoaded), null, model.nameResources + CharacterConstants.EYES_COLOR_NAME[color]);
        }
    }

    public void SetEyesColor(int eyesColor, bool temp = false)
    {
        // Invalid indices are ignored silently, leaving the eyes unchanged.
        if (eyesColor < 0 || CharacterConstants.EYES_COLOR_NAME.Length <= eyesColor)
            return;

        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        // Keeps the current eye shape and changes only the color.
        ItemModel modelEyes = ItemModel.GetItemModel(playerToApply.currentEyes);

        SetEyesTexture(modelEyes, eyesColor, temp);
    }

    private void OnEyesLoaded(ObjectLoader obj)
    {
        Texture2D tex = obj.texture;
        // Naming the texture lets it be identified on the model later.
        tex.name = (string)obj.Params[0];

        // Releasing the loader also clears the EYES_TYPE entry before the texture is handed over.
        ResetLoader((uint)ItemModel.ItemType.EYES_TYPE);
        _modelCharac.SetEyes(tex);
    }
    #endregion

    #region mouth
    /// <summary>
    /// Same pattern as the eyes without a color: it updates the target player and reloads only when
    /// the cache differs.
    /// </summary>
    public void SetMouthTexture(ItemModel model, bool temp = false)
    {
        if (model == null)
        {
            UnityEngine.Debug.LogError("SetMouthTexture ItemModel == null");
            return;
        }

        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        Log.Print("SetMouthTexture Mouth cur=" + playerToApply.currentMouth + " new=" + model.id, 16384);
        playerToApply.currentMouth = model.id;
        if (m_previousMouth != playerToApply.currentMouth)
        {
            m_previousMouth = model.id;

            Log.Print("SetMouthTexture nameTex=" + model.nameResources, 16384);
            WwwRes mouthTexWwwRes = ObjectFactory.instance.GetTexturePng("3d/android/textures/", model.nameResources);
            ObjectLoader mouthTexLoader = base.gameObject.AddComponent<ObjectLoader>();
            AddLoaders((uint)ItemModel.ItemType.MOUTH_TYPE, mouthTexLoader);
            mouthTexLoader.SetParams(mouthTexWwwRes, string.Empty, typeof(Texture), new CallBackLoad(OnMouthLoaded), null, model.nameResources);
        }
    }

    private void OnMouthLoaded(ObjectLoader obj)
    {
        Texture2D tex = obj.texture;
        tex.name = (string)obj.Params[0];

        ResetLoader((uint)ItemModel.ItemType.MOUTH_TYPE);
        _modelCharac.SetMouth(tex);
    }
    #endregion

    #region skin

    /// <summary>
    /// Only TATOO items count as a head texture. Anything else, including null, stores 0 and loads
    /// the default plain texture; a non-null wrong item is also logged.
    /// </summary>
    public void SetSkinHeadTexture(ItemModel itemModel, bool temp = false)
    {
        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        if (itemModel != null && itemModel.itemTypeId == (uint)ItemModel.ItemType.TATOO)
        {
            Log.Print("SetSkinHeadTexture skinHead cur=" + playerToApply.currentSkinHeadTexture + " new=" + itemModel.id, 16384);
            playerToApply.currentSkinHeadTexture = itemModel.id;
            // Reloads only when the shown head texture differs from the new one.
            if (playerToApply.currentSkinHeadTexture != m_previousSkinHeadTexture)
            {
                m_previousSkinHeadTexture = playerToApply.currentSkinHeadTexture;
                SetSkinHeadTexture(itemModel.nameResources);
            }
        }
        else
        {
            Log.Print("SetSkinHeadTexture skinHead cur=" + playerToApply.currentSkinHeadTexture + " new=0", 16384);
            playerToApply.currentSkinHeadTexture = 0;
            if (playerToApply.currentSkinHeadTexture != m_previousSkinHeadTexture)
            {
                m_previousSkinHeadTexture = 0;
                SetSkinHeadTexture();
            }
            if (itemModel != null)
            {
                Debug.LogError("SetSkinHeadTexture Item id " + (itemModel != null ? itemModel.id : (uint)0) + " is not a tatoo");
            }
        }
    }

    /// <summary>
    /// This loader is not added to _loaderDictionnary, so ResetLoader never cancels it; OnDestroy
    /// stops it with the other ObjectLoader components.
    /// </summary>
    private void SetSkinHeadTexture(string nameTex = "texture_mpm_no_text")
    {
        Log.Print("SetSkinHeadTexture nameTex=" + nameTex, 16384);
        WwwRes skinTexWwwRes = ObjectFactory.instance.GetTexturePng("3d/android/textures/", nameTex);
        ObjectLoader skinTexLoader = base.gameObject.AddComponent<ObjectLoader>();
        skinTexLoader.SetParams(skinTexWwwRes, string.Empty, typeof(Texture), new CallBackLoad(OnSkinHeadLoaded), null, nameTex);
    }

    private void OnSkinHeadLoaded(ObjectLoader obj)
    {
        // The loader itself is passed on, with the texture name from Params[0].
        _modelCharac.SetSkinHead(obj, obj.Params[0] as string);
    }

    /// <summary>
    /// Like the head texture, this load is not tracked in _loaderDictionnary.
    /// </summary>
    private void SetSkinBody(string nameTex = "texture_mpm_no_text")
    {
        Log.Print("SetSkinBody nameTex=" + nameTex, 16384);
        WwwRes skinTexWwwRes = ObjectFactory.instance.GetTexturePng("3d/android/textures/", nameTex);
        ObjectLoader skinTexLoader = base.gameObject.AddComponent<ObjectLoader>();
        skinTexLoader.SetParams(skinTexWwwRes, string.Empty, typeof(Texture), new CallBackLoad(OnSkinBodyLoaded), null, nameTex);
    }

    private void OnSkinBodyLoaded(ObjectLoader obj)
    {
        _modelCharac.SetSkinBody(obj,  obj.Params[0] as string);
    }

    public void SetSkinColor(int skinColor, bool temp = false)
    {
        // Indices outside SKIN_COLOR are ignored.
        if (skinColor < 0 || CharacterConstants.SKIN_COLOR.Length <= skinColor)
            return;

        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        Log.Print("SetSkinColor SkinColor cur=" + playerToApply.currentSkinColor + " new=" + skinColor, 16384);
        playerToApply.currentSkinColor = skinColor;
        // The cache is updated even when the recolor is skipped below, so UpdateSickSkinColor can
        // later restore the stored color.
        if (playerToApply.currentSkinColor != m_previousSkinColor)
        {
            m_previousSkinColor = playerToApply.currentSkinColor;
            // While sick, the saved player's color is stored but not shown, so the sick tint
            // stays; temp changes are always shown.
            if (temp || !_bSick)
            {
                _modelCharac.changeMeshColor(CharacterConstants.SKIN_COLOR[skinColor]);
            }
        }
    }

    #endregion skin
    #region visage

    /// <summary>
    /// Les visages sont eyes, mouth, skinhead et skinbody
    /// </summary>
    public void SetVisage(Dictionary<uint, uint> newValues, bool temp = false)
    {
        // Merges the given head parts into the target player and changes the model head only if
        // the merged set differs from what is shown.
        if (newValues == null)
        {
            return;
        }

        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        // The logging loop runs only when the 16384 bit is set in Log.TypeLevel.
        if ((Log.TypeLevel & 16384) != 0)
        {
            foreach (KeyValuePair<uint, uint> newval in newValues)
            {
                uint cur;
                if(playerToApply.currentHead.TryGetValue(newval.Key, out cur))
                {
                    Log.Print(string.Format("SetVisage[{0}] cur={1} new={2}", newval.Key, cur, newval.Value), 16384);
                }
                else
                {
                    Log.Print(string.Format("SetVisage[{0}] cur=<none> new={1}", newval.Key, newval.Value), 16384);
                }
            }
        }

        // Missing keys are added and changed values are overwritten; keys absent from newValues
        // keep their old values.
        foreach (KeyValuePair<uint, uint> kvp in newValues)
        {
            uint iValue;
            if (playerToApply.currentHead.TryGetValue(kvp.Key, out iValue))
            {
                if (iValue != kvp.Value)
                {
                    playerToApply.currentHead[kvp.Key] = kvp.Value;
                }
            }
            else
            {
                playerToApply.currentHead.Add(kvp.Key, kvp.Value);
            }
        }

        // The whole merged set is compared, and when it differs the whole set is passed to
        // ChangeHead.
        if (!Utils.DictionaryEquals(playerToApply.currentHead, m_previousHead))
        {
            m_previousHead = new Dictionary<uint, uint>(playerToApply.currentHead);
            _modelCharac.ChangeHead(playerToApply.currentHead);
        }
    }

    /// <summary>
    /// Les visages sont eyes, mouth, skinhead et skinbody
    /// </summary>
    public void SetVisage(ItemModel modelVisage, bool temp = false)
    {
        // Sets one head part, keyed by the item's type id, and changes the model head only when
        // that part differs from the cache.
        if (modelVisage == null)
        {
            return;
        }

        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        if ((Log.TypeLevel & 16384) != 0)
        {
            uint cur;
            if(playerToApply.currentHead.TryGetValue(modelVisage.itemTypeId, out cur))
            {
                Log.Print(string.Format("SetVisage[{0}] cur={1} new={2}", modelVisage.itemTypeId, cur, modelVisage.id), 16384);
            }
            else
            {
                Log.Print(string.Format("SetVisage[{0}] cur=<none> new={1}", modelVisage.itemTypeId, modelVisage.id), 16384);
            }
        }

        // The indexer adds the key if it is missing, so a new part type needs no separate Add.
        playerToApply.currentHead[modelVisage.itemTypeId] = modelVisage.id;
        uint previous;
        if (!m_previousHead.TryGetValue(modelVisage.itemTypeId, out previous) || modelVisage.id != previous)
        {
            m_previousHead[modelVisage.itemTypeId] = modelVisage.id;
            _modelCharac.ChangeHead(playerToApply.currentHead);
        }
    }
    #endregion visage

    #region HAIR_BEARD
    public void SetDirtyHairBeard(float realgaugeValue, float maxValue)
	{
		// At or below the threshold the dirt ratio is recomputed, and the dirty assets load only
		// when the ratio changed. For example, a threshold of 50 and a gauge of 20 give (50 - 20)
		// / 50 = 0.6.
		if(realgaugeValue <= gdModel.dirtyHairBeard_cleanGaugeValue)
		{
			float transit;

			float sickValue = gdModel.dirtyHairBeard_cleanGaugeValue - realgaugeValue;
			float cleanDirtyHairRatio = gdModel.dirtyHairBeard_cleanGaugeValue;
			transit = sickValue / cleanDirtyHairRatio;

			if(transit != _dirtyHairRatio)
			{
				_dirtyHair = true;
				_dirtyHairRatio = transit;
				SetDirtyHair();
                SetDirtyBeard();
			}
		}
		else if(realgaugeValue > gdModel.dirtyHairBeard_cleanGaugeValue && _dirtyHair)
		{
			_dirtyHair = false;
			// -1 never equals a computed ratio, so the next dirty state is always applied.
			_dirtyHairRatio = -1f;
            SetHair(ItemModel.GetItemModel(_playerInfo.currentHairs), false, false);
            if (_playerInfo.currentBeard != 0)
            {
                SetBeard(ItemModel.GetItemModel(_playerInfo.currentBeard), false, false);
            }
            else
            {
                SetBeard(null, false, false);
            }
		}
	}

    private void SetDirtyHair()
    {
        // With a hat recorded in either player's clothes set, the dirty hair is not loaded.
        if(_playerInfo.currentClothesSets.ContainsKey((uint)ItemModel.ItemType.HAT_TYPE) && _playerInfo.currentClothesSets[(uint)ItemModel.ItemType.HAT_TYPE] != 0)
        {
            return;
        }
        if(_tempPlayerInfo != null && _tempPlayerInfo.currentClothesSets.ContainsKey((uint)ItemModel.ItemType.HAT_TYPE) && _tempPlayerInfo.currentClothesSets[(uint)ItemModel.ItemType.HAT_TYPE] != 0)
        {
            return;
        }
        Log.Print("SetDirtyHair", 16384);
        // The dirty marker in the cache makes this load happen once until clean hair is set again.
        if (m_previousHairs != PREVIOUS_VALUE_DIRTY)
        {
            m_previousHairs = PREVIOUS_VALUE_DIRTY;
            // Clears pending hair loads and cached hair parts, so OnHairLoaded waits for both
            // dirty parts.
            ResetLoader((uint)ItemModel.ItemType.HAIR_TYPE);

            WwwRes meshHairWwwRes = ObjectFactory.instance.GetBundleLoader("3d/android/objects/", "perso_01_mpm_hair_dirty");
            ObjectLoader meshHairLoader = base.gameObject.AddComponent<ObjectLoader>();
            // These loaders are not added to _loaderDictionnary. Params false makes OnHairLoaded
            // use _playerInfo's hair color.
            meshHairLoader.SetParams(meshHairWwwRes, string.Empty, typeof(GameObject), new CallBackLoad(OnMeshHairLoaded), new CallBackLoad(OnErrorMeshHair), false);

            WwwRes texHairWwwRes = ObjectFactory.instance.GetTexturePng("3d/android/textures/", "texture_mpm_hair_006");
            ObjectLoader texHairLoader = base.gameObject.AddComponent<ObjectLoader>();
            texHairLoader.SetParams(texHairWwwRes, string.Empty, typeof(Texture2D), new CallBackLoad(OnTexHairLoaded), new CallBackLoad(OnErrorTexHair), false);
        }
    }

    private void SetDirtyBeard()
    {
		// Both flags are cleared before the cache check, even when no new load starts below.
		beardMeshLoaded = false;
		beardTextureLoaded = false;
		Log.Print("SetDirtyBeard", 16384);
		if (m_previousBeard != PREVIOUS_VALUE_DIRTY)
		{
			m_previousBeard = PREVIOUS_VALUE_DIRTY;
			ResetLoader((uint)ItemModel.ItemType.BEARD_TYPE);

			// The dirty beard always loads both a mesh and a fixed texture, with OnErrorBeard on
			// failure.
			WwwRes meshBeardWwwRes = ObjectFactory.instance.GetBundleLoader("3d/android/objects/", "perso_01_mpm_beard_dirty");
			ObjectLoader meshBeardLoader = base.gameObject.AddComponent<ObjectLoader>();
			meshBeardLoader.SetParams(meshBeardWwwRes, string.Empty, typeof(GameObject), new CallBackLoad(OnMeshBeardLoaded), new CallBackLoad(OnErrorBeard), false);

			WwwRes texBeardWwwRes = ObjectFactory.instance.GetTexturePng("3d/android/textures/", "texture_mpm_beard_002");
			ObjectLoader texBeardLoader = base.gameObject.AddComponent<ObjectLoader>();
			texBeardLoader.SetParams(texBeardWwwRes, string.Empty, typeof(Texture2D), new CallBackLoad(OnTexBeardLoaded), new CallBackLoad(OnErrorBeard), false);
		}
    }

    /// <summary>
    /// Sets or removes the beard on the target player and reloads when the id differs from the
    /// shown one. In try-on mode, choosing the beard already worn removes it.
    /// </summary>
    public void SetBeard(ItemModel modelBeard, bool temp = false, bool isResetPlayer = false)
    {
        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        if (playerToApply != null)
        {
            //Si le item est nul ou un item identique à celui porté (en essai), on le retire 
			if (modelBeard == null || (modelBeard.id == playerToApply.currentBeard && temp && !isResetPlayer))
            {
                // Example: trying beard 12 while the temp player already has 12 sets it to 0 and
                // removes it; isResetPlayer turns this toggle off.
                playerToApply.currentBeard = 0;
                modelBeard = null;
            }
            //sinon si l'id est elle non nulle on le met à jour ... 
            else if (modelBeard.id != 0)
            {
                // An item with id 0 leaves the stored beard unchanged.
                playerToApply.currentBeard = modelBeard.id;
            }
        }

        if (m_previousBeard != playerToApply.currentBeard)
        {
            m_previousBeard = playerToApply.currentBeard;
            // Cancels pending beard loads and clears the cached beard parts before starting new
            // ones.
            ResetLoader((uint)ItemModel.ItemType.BEARD_TYPE);
            if (modelBeard != null)
            {
				beardMeshLoaded = false;
				beardTextureLoaded = false;

                // A beard with no mesh name loads only a texture; the mesh flag is preset to true
                // so OnBeardLoaded does not wait for a mesh.
                if (modelBeard.nameResources == string.Empty)
                {
                    Log.Print("SetBeard nameTex=" + modelBeard.nameTex, 16384);
					beardMeshLoaded = true;
					WwwRes texBeardWwwRes = ObjectFactory.instance.GetTexturePng("3d/android/textures/", modelBeard.nameTex);
					ObjectLoader texBeardLoader = base.gameObject.AddComponent<ObjectLoader>();
                    AddLoaders((uint)ItemModel.ItemType.BEARD_TYPE, texBeardLoader);
					// Params[0] carries temp, so the callback knows which player's hair color to
					// apply.
					texBeardLoader.SetParams(texBeardWwwRes, string.Empty, typeof(Texture), new CallBackLoad(OnTexBeardLoaded), null, temp);
                }
                else
                {
                    Log.Print("SetBeard nameMesh=" + modelBeard.nameResources + " nameTex=" + modelBeard.nameTex, 16384);
					WwwRes meshBeardWwwRes = ObjectFactory.instance.GetBundleLoader("3d/android/objects/", modelBeard.nameResources);
					WwwRes texBeardWwwRes = ObjectFactory.instance.GetTexturePng("3d/android/textures/", modelBeard.nameTex);
					ObjectLoader meshBeardLoader = base.gameObject.AddComponent<ObjectLoader>();
					ObjectLoader texBeardLoader = base.gameObject.AddComponent<ObjectLoader>();
                    AddLoaders((uint)ItemModel.ItemType.BEARD_TYPE, meshBeardLoader, texBeardLoader);
					meshBeardLoader.SetParams(meshBeardWwwRes, string.Empty, typeof(GameObject), new CallBackLoad(OnMeshBeardLoaded), null, temp);
					texBeardLoader.SetParams(texBeardWwwRes, string.Empty, typeof(Texture), new CallBackLoad(OnTexBeardLoaded), null, temp);
                }
            }
            else
            {
                // No beard clears the beard on the model directly.
                _modelCharac.SetBeard(null, null, false,0);
            }
        }
    }

    void OnMeshBeardLoaded(ObjectLoader obj)
    {
		beardMeshLoaded = true;
		_meshBeard = obj.asset as GameObject;
		OnBeardLoaded((bool)obj.Params[0]);
    }

    void OnTexBeardLoaded(ObjectLoader obj)
    {
		beardTextureLoaded = true;
		// A failed texture load is replaced by a blank 2x2 texture, so the beard is still applied.
		if(obj.error == null)
		{
			_texBeard = obj.texture;
		}
		else
		{ 
			_texBeard = new Texture2D(2, 2, TextureFormat.ARGB32, false);
		}
		OnBeardLoaded((bool)obj.Params[0]);
    }
	private void OnBeardLoaded(bool temp)
	{
		// Waits until both the mesh and texture flags are set; a mesh-less beard sets the mesh
		// flag itself.
		if (!beardMeshLoaded || !beardTextureLoaded)
			return;
		// Applies when at least one part exists, so a texture-only beard is applied with a null
		// mesh.
		if (_meshBeard != null || _texBeard != null)
		{
			PlayerModel playerToApply;
			if (temp)
			{
				playerToApply = _tempPlayerInfo;
			}
			else
			{
				playerToApply = _playerInfo;
			}

            // Dirt state and ratio go along with the parts, so a dirty beard is drawn with its
            // strength.
            _modelCharac.SetBeard(_meshBeard, _texBeard, _dirtyHair, _dirtyHairRatio);
			_modelCharac.SetHairColor(playerToApply.currentHairsColors);
			// Clears the cached parts and flags, so the next beard waits for its own parts.
			ResetLoader((uint)ItemModel.ItemType.BEARD_TYPE);
		}
	}
    void OnErrorBeard(ObjectLoader obj)
    {
        // On failure the parts loaded so far are destroyed and the loaders released.
        Destroy(_meshBeard);
        Destroy(_texBeard);
        ResetLoader((uint)ItemModel.ItemType.BEARD_TYPE);
    }

    public void RefreshHair()
    {
        // Both calls pass temp false and saveChange false, so neither PlayerModel changes; hair
        // reloads only when m_previousHairs differs from _playerInfo's hair.
        if (_playerInfo != null)
        {
            SetHair(_playerInfo.currentHairs, false, false);
        }

        if (_tempPlayerInfo != null)
        {
            SetHair(_tempPlayerInfo.currentHairs, false, false);
        }     
    }

    public void SetHair(uint itemHairID, bool temp, bool saveChange = true)
    {
        ItemModel itemHair = ItemModel.GetItemModel(itemHairID);
        SetHair(itemHair, temp, saveChange);
    }

    /// <summary>
    /// Sets the hair on the target player and reloads its mesh and texture when the id differs from
    /// the shown one. It picks a fixed hair when a hat hides a "_nohat" style.
    /// </summary>
    public void SetHair(ItemModel itemHair, bool temp, bool saveChange = true)
    {
        // A non-hair item counts as no hair.
        if (itemHair != null && itemHair.GetItemType() != ItemModel.ItemType.HAIR_TYPE)
        {
            itemHair = null;
        }

        ObjectLoader loaderHat = null;

        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
            // A try-on shows clean hair, so the dirty state is dropped.
            _dirtyHair = false;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        uint id = 0;
        if (itemHair != null)
        {
            id = itemHair.id;
        }

        Log.Print("SetHair cur=" + playerToApply.currentHairs + " new=" + id, 16384);
        // With saveChange false the stored id is kept, and the load below only uses the given
        // item.
        if (playerToApply != null && saveChange)
        {
            //Si le item est nul, on le retire 
            if (itemHair == null)
            {
                playerToApply.currentHairs = 0;
            }
            //sinon si l'id est elle non nulle on le met à jour ... 
            else if (itemHair.id != 0)
            {
                playerToApply.currentHairs = itemHair.id;
            }
        }

        if (m_previousHairs != playerToApply.currentHairs)
        {
            m_previousHairs = playerToApply.currentHairs;
            ResetLoader((uint)ItemModel.ItemType.HAIR_TYPE);
            if (itemHair != null && itemHair.nameResources != string.Empty)
            {
                string nameResourceHair = itemHair.nameResources;
                // An empty texture name means the texture has the same name as the mesh resource.
                string nameTextureHair = itemHair.nameTex == string.Empty ? itemHair.nameResources : itemHair.nameTex;

                //rules : if the cloth bandana or baseball is worn, then wear the hair equivalent ending with underscore _nohat (ex: perso_01_mpm_none_hair_001_nohat)
				if ((_clothTypeEnableArray[(int)CharacterConstants.CLOTH_TYPE.HAT] || isTryingCloth)
					&& (playerToApply.currentClothesSets.ContainsKey((uint)ItemModel.ItemType.HAT_TYPE) || playerToApply.tryClothesItem.ContainsKey((uint)ItemModel.ItemType.HAT_TYPE))
				   && itemHair.nameResources.LastIndexOf("_nohat") != -1)
				{
					// The suffix after the last underscore picks the replacement: "x_nohat_h2"
					// gives "h2" and the 002 hair, while "x_nohat" gives "nohat" and the 001 hair.
					string hairIdentifier = itemHair.nameResources.Substring(itemHair.nameResources.LastIndexOf("_") + 1);
					switch(hairIdentifier)
					{
						case "h2":
							nameResourceHair = "perso_01_mpm_hair_002";
							nameTextureHair = "texture_mpm_hair_002";
							break;
						default:
							nameResourceHair = "perso_01_mpm_hair_001";
							nameTextureHair = "texture_mpm_hair_001";
							break;
					}
				}

                Log.Print("SetHair nameMesh=" + nameResourceHair + " nameTex=" + nameTextureHair, 16384);
                WwwRes meshHairWwwRes = ObjectFactory.instance.GetBundleLoader("3d/android/objects/", nameResourceHair);
                WwwRes texHairWwwRes = ObjectFactory.instance.GetTexturePng("3d/android/textures/", nameTextureHair);
                ObjectLoader meshHairLoader = base.gameObject.AddComponent<ObjectLoader>();
                ObjectLoader texHairLoader = base.gameObject.AddComponent<ObjectLoader>();
                // The hat slot is null, so only the two hair loaders are tracked.
                AddLoaders((uint)ItemModel.ItemType.HAIR_TYPE, meshHairLoader, texHairLoader, loaderHat);
                meshHairLoader.SetParams(meshHairWwwRes, string.Empty, typeof(GameObject), new CallBackLoad(OnMeshHairLoaded), new CallBackLoad(OnErrorMeshHair), temp);
                texHairLoader.SetParams(texHairWwwRes, string.Empty, typeof(Texture), new CallBackLoad(OnTexHairLoaded), new CallBackLoad(OnErrorTexHair), temp);
            }
            else
            {
                // No hair, or hair without a mesh name, clears the hair on the model.
                _modelCharac.SetHair(null, null, false,0);
            }
        }
    }

    void OnMeshHairLoaded(ObjectLoader obj)
    {
        _meshHair = obj.asset as GameObject;
        OnHairLoaded((bool)obj.Params[0]);
    }
    void OnTexHairLoaded(ObjectLoader obj)
    {
        _texHair = obj.texture;
        OnHairLoaded((bool)obj.Params[0]);
    }
    /// <summary>
    /// Runs after each half arrives and applies the hair only once both are set. The outline is
    /// reapplied on every call.
    /// </summary>
    private void OnHairLoaded(bool temp)
    {
        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        // Releasing the loaders afterwards clears both cached parts, so the next hair waits for
        // its own pair.
        if (_meshHair != null && _texHair != null)
        {
            _modelCharac.SetHair(_meshHair, _texHair, _dirtyHair, _dirtyHairRatio);
            _modelCharac.SetHairColor(playerToApply.currentHairsColors);
            ResetLoader((uint)ItemModel.ItemType.HAIR_TYPE);
        }

        ChangeOutlineColor(_modelCharac.CurrentOutlineColor);
    }
    void OnErrorMeshHair(ObjectLoader obj)
    {
        // A failed mesh destroys the texture that may already have arrived, and the reverse is
        // done below.
        Destroy(_texHair);
        ResetLoader((uint)ItemModel.ItemType.HAIR_TYPE);
    }
    void OnErrorTexHair(ObjectLoader obj)
    {
        Destroy(_meshHair);
        ResetLoader((uint)ItemModel.ItemType.HAIR_TYPE);
    }

    /// <summary>
    /// Ignores out-of-range indices, stores the color, and sends it to the model only when it
    /// differs from the cache.
    /// </summary>
    public void SetHairColor(int iColor, bool temp = false)
    {
        if(iColor < 0 || CharacterConstants.HAIR_COLOR.Length <= iColor)
            return;

        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        Log.Print("SetHairColor cur="+playerToApply.currentHairsColors+" new="+iColor, 16384);
        playerToApply.currentHairsColors = iColor;
        if (m_previousHairsColors != playerToApply.currentHairsColors)
        {
            m_previousHairsColors = playerToApply.currentHairsColors;
            _modelCharac.SetHairColor(iColor);
        }
    }

    #endregion HAIR_BEARD

    #region rndmizer

    public int RandomEyesColor(bool temp = false)
    {
        // Picks a random eye color different from the current one; a match moves to the next index
        // and wraps. With 5 colors, current 4 and a roll of 4, it becomes 5 and then wraps to 0.
        int newColor = UnityEngine.Random.Range(0, CharacterConstants.EYES_COLOR.Length);
        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        if (playerToApply.currentEyesColors == newColor)
        {
            newColor+=1;
            if (newColor >= CharacterConstants.EYES_COLOR.Length)
            {
                newColor = 0;
            }
        }
        SetEyesColor(newColor, temp);

        return newColor;
    }

    public int RandomEyes(bool temp = false)
    {
        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        // The current shape is removed from the list so a different one is picked; at least one
        // other eye model must exist.
        ItemModel modelEyes = ItemModel.GetItemModel(playerToApply.currentEyes);
        List<ItemModel> newModelEyesList = ItemModel.GetItemModelType(ItemModel.ItemType.EYES_TYPE);
        newModelEyesList.Remove(modelEyes);
        ItemModel newModelEyes = newModelEyesList[UnityEngine.Random.Range(0, newModelEyesList.Count)];

        // The color is rolled separately and may equal the current one.
        int newEyesColor = UnityEngine.Random.Range(0, CharacterConstants.EYES_COLOR.Length);

        SetEyesTexture(newModelEyes, newEyesColor, temp);

        return (int)newModelEyes.id;
    }

    public int RandomMouth(bool temp = false)
    {
        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        ItemModel modelMouth = ItemModel.GetItemModel(playerToApply.currentMouth);
        List<ItemModel> newModelMouthList = ItemModel.GetItemModelType(ItemModel.ItemType.MOUTH_TYPE);
        newModelMouthList.Remove(modelMouth);
        ItemModel newModelMouth = newModelMouthList[UnityEngine.Random.Range(0, newModelMouthList.Count)];

        SetMouthTexture(newModelMouth, temp);

        return (int)newModelMouth.id;
    }

    public int RandomBeard(bool temp = false)
    {
        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        // Half the time an existing beard is removed; without a beard, rnd is forced to 1 so a new
        // one is always chosen.
        ItemModel modelBeard = ItemModel.GetItemModel(playerToApply.currentBeard);
        int rnd = UnityEngine.Random.Range(0, 2);
        
        // Si le joueur n'a pas de barbe...
        if (modelBeard == null)
            rnd = 1;
        
        // On genere une barbe que si rnd est egal à 1...
        ItemModel newModelBeard = null;
        // A beard is picked from all beard models except the current one; SetBeard(null) removes
        // the beard when none is chosen.
        if (rnd > 0) 
        {
            List<ItemModel> newModelBeardList = ItemModel.GetItemModelType(ItemModel.ItemType.BEARD_TYPE);
            newModelBeardList.Remove(modelBeard);
            newModelBeard = newModelBeardList[UnityEngine.Random.Range(0, newModelBeardList.Count)];
        }

        SetBeard(newModelBeard, temp, false);

        // Returns 0 when the beard was removed.
        return newModelBeard != null ? (int)newModelBeard.id : 0;
    }

    public int RandomSkinColor(bool temp = false)
    {
        // Same rule as the eye color: the roll is moved by one, with wrapping, when it matches the
        // current skin color.
        int newColor = UnityEngine.Random.Range(0, CharacterConstants.SKIN_COLOR.Length);
        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        if (playerToApply.currentSkinColor == newColor)
        {
            newColor+=1;
            if (newColor >= CharacterConstants.SKIN_COLOR.Length)
            {
                newColor = 0;
            }
        }
        SetSkinColor(newColor, temp);

        return newColor;
    }

    public int RandomSkinHead(bool temp = false)
    {
        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        // Picks a random head texture among the TATOO items, excluding the current one.
        ItemModel modelSkinHead = ItemModel.GetItemModel(playerToApply.currentSkinHeadTexture);
        List<ItemModel> newModelSkinHeadList = ItemModel.GetItemModelType(ItemModel.ItemType.TATOO);
        newModelSkinHeadList.Remove(modelSkinHead);
        ItemModel newModelSkinHead = newModelSkinHeadList[UnityEngine.Random.Range(0, newModelSkinHeadList.Count)];

        SetSkinHeadTexture(newModelSkinHead, temp);

        return (int)newModelSkinHead.id;
    }

    /// <summary>
    /// On le distingue pas on le met à oldVisage si on en trouve un pour pas redecharger celui la 
    /// </summary>
    public int RandomFace(bool temp = false)
    {
        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        // With no face recorded, modelVisage stays null and removing it from the list changes
        // nothing.
        ItemModel modelVisage = null;
        if (playerToApply.currentHead.ContainsKey((uint)ItemModel.ItemType.MORPH_FACE_TYPE))
        {
            modelVisage = ItemModel.GetItemModel(playerToApply.currentHead[(uint)ItemModel.ItemType.MORPH_FACE_TYPE]);
        }

        List<ItemModel> newModelVisageList = ItemModel.GetItemModelType(ItemModel.ItemType.MORPH_FACE_TYPE);
        newModelVisageList.Remove(modelVisage);
        // At least one other face model must exist, otherwise the index below is out of range.
        ItemModel newModelVisage = newModelVisageList[UnityEngine.Random.Range(0, newModelVisageList.Count)];

        SetVisage(newModelVisage, temp);

        return (int)newModelVisage.id;
    }

    public int RandomNose(bool temp = false)
    {
        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        // Nose choice follows the same rule as the face, using the MORPH_NOSE_TYPE entry.
        ItemModel modelVisage = null;
        if (playerToApply.currentHead.ContainsKey((uint)ItemModel.ItemType.MORPH_NOSE_TYPE))
        {
            modelVisage = ItemModel.GetItemModel(playerToApply.currentHead[(uint)ItemModel.ItemType.MORPH_NOSE_TYPE]);
        }

        List<ItemModel> newModelVisageList = ItemModel.GetItemModelType(ItemModel.ItemType.MORPH_NOSE_TYPE);
        newModelVisageList.Remove(modelVisage);
        ItemModel newModelVisage = newModelVisageList[UnityEngine.Random.Range(0, newModelVisageList.Count)];

        SetVisage(newModelVisage, temp);

        return (int)newModelVisage.id;
    }

    public int RandomEars(bool temp = false)
    {
        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        // Ear choice follows the same rule, using the MORPH_EARS_TYPE entry.
        ItemModel modelVisage = null;
        if (playerToApply.currentHead.ContainsKey((uint)ItemModel.ItemType.MORPH_EARS_TYPE))
        {
            modelVisage = ItemModel.GetItemModel(playerToApply.currentHead[(uint)ItemModel.ItemType.MORPH_EARS_TYPE]);
        }

        List<ItemModel> newModelVisageList = ItemModel.GetItemModelType(ItemModel.ItemType.MORPH_EARS_TYPE);
        newModelVisageList.Remove(modelVisage);
        ItemModel newModelVisage = newModelVisageList[UnityEngine.Random.Range(0, newModelVisageList.Count)];

        SetVisage(newModelVisage, temp);

        return (int)newModelVisage.id;
    }

    public int RandomHair(bool temp = false)
    {
        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        // A new hair is picked from all hair models except the current one, and is saved on the
        // target player.
        ItemModel modelHair = ItemModel.GetItemModel(playerToApply.currentHairs);
        List<ItemModel> newModelHairList = ItemModel.GetItemModelType(ItemModel.ItemType.HAIR_TYPE);
        newModelHairList.Remove(modelHair);
        ItemModel newModelHair = newModelHairList[UnityEngine.Random.Range(0, newModelHairList.Count)];

        SetHair(newModelHair, temp);

        return (int)newModelHair.id;
    }

    public int RandomHairColor(bool temp = false)
    {
        // Hair color follows the same "next index if unchanged" rule as skin and eye colors.
        int newColor = UnityEngine.Random.Range(0, CharacterConstants.HAIR_COLOR.Length);
        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        if (playerToApply.currentHairsColors == newColor)
        {
            newColor+=1;
            if (newColor >= CharacterConstants.HAIR_COLOR.Length)
            {
                newColor = 0;
            }
        }
        SetHairColor(newColor, temp);
        return newColor;
    }
    #endregion

    public int SetAppearence(WSConst.AppearanceChange typeAppearanceChange, int _changeID = -1, bool temp = false)
    {
		// A negative _changeID means a random pick, whose value is returned; otherwise _changeID
		// is applied and returned. The item lookup runs for every case but is only used by the
		// shape cases.
		ItemModel itemModel = ItemModel.GetItemModel(_changeID);
        switch (typeAppearanceChange)
        {
            case WSConst.AppearanceChange.PHYSIC_COLOR_SKIN:
                if (_changeID < 0)
                {
                    _changeID = RandomSkinColor(temp);
                }
                else
                {
                    SetSkinColor(_changeID, temp);
                }
                break;
            case WSConst.AppearanceChange.PHYSIC_COLOR_EYES:
                if (_changeID < 0)
                {
                    _changeID = RandomEyesColor(temp);
                }
                else
                {
                    SetEyesColor(_changeID, temp);
                }
                break;
            case WSConst.AppearanceChange.PHYSIC_COLOR_HAIR:
                if (_changeID < 0)
                {
                    _changeID = RandomHairColor(temp);
                }
                else
                {
                    SetHairColor(_changeID, temp);
                }
                break;
            case WSConst.AppearanceChange.PHYSIC_SHAPE_EYES:
                if (_changeID < 0)
                {
                    _changeID = RandomEyes(temp);
                }
                else
                {
                    // Color -1 keeps the current eye color and changes only the shape.
                    SetEyesTexture(itemModel, -1, temp);
                }
                break;
            case WSConst.AppearanceChange.PHYSIC_SHAPE_HAIR:
                if (_changeID < 0)
                {
                    _changeID = RandomHair(temp);
                }
                else
                {
                    SetHair(itemModel ,temp);
                }
                break;
            case WSConst.AppearanceChange.PHYSIC_SHAPE_FACE:
                if (_changeID < 0)
                {
                    _changeID = RandomFace(temp);
                }
                else
                {
                    // Face, nose and ears all use SetVisage, which files the item under its own
                    // type id.
                    SetVisage(itemModel, temp);
                }
                break;
            case WSConst.AppearanceChange.PHYSIC_SHAPE_FACEHAIR:
                if (_changeID < 0)
                {
                    _changeID = RandomBeard(temp);
                }
                else
                {
                    SetBeard(itemModel, temp);
                }
                break;
            case WSConst.AppearanceChange.PHYSIC_SHAPE_NOSE:
                if (_changeID < 0)
                {
                    _changeID = RandomNose(temp);
                }
                else
                {
                    SetVisage(itemModel, temp);
                }
                break;
            case WSConst.AppearanceChange.PHYSIC_SHAPE_MOUTH:
                if (_changeID < 0)
                {
                    _changeID = RandomMouth(temp);
                }
                else
                {
                    SetMouthTexture(itemModel, temp);
                }
                break;
            case WSConst.AppearanceChange.PHYSIC_SHAPE_EARS:
                if (_changeID < 0)
                {
                    _changeID = RandomEars(temp);
                }
                else
                {
                    SetVisage(itemModel, temp);
                }
                break;
            case WSConst.AppearanceChange.PHYSIC_SKIN_HEAD:
                if (_changeID < 0)
                {
                    _changeID = RandomSkinHead(temp);
                }
                else
                {
                    SetSkinHeadTexture(itemModel, temp);
                }
                break;
        }

        return _changeID;
    }
	#region SEND WEBSERVICE
    public Dictionary<int, int> GetChangeInAppearance()
    {
        // Compares the saved player with the working copy and returns change type to new value.
        // For item-based changes it also moves the skill bonus from the old item to the new one on
        // _playerInfo, so each call has that side effect.
        Dictionary<int, int> newR = new Dictionary<int, int>();

        if (_playerInfo.currentHairs != TempPlayerInfo.currentHairs)
        {
            ItemModel OldItem = ItemModel.GetItemModel(_playerInfo.currentHairs);
            ItemModel newItem = ItemModel.GetItemModel(TempPlayerInfo.currentHairs);

            SetBonusItemAppearance(OldItem, newItem);

            newR.Add((int)WSConst.AppearanceChange.PHYSIC_SHAPE_HAIR, (int)TempPlayerInfo.currentHairs);
        }
        if (_playerInfo.currentHairsColors != TempPlayerInfo.currentHairsColors)
        {
            newR.Add((int)WSConst.AppearanceChange.PHYSIC_COLOR_HAIR, TempPlayerInfo.currentHairsColors);
        }
        if (_playerInfo.currentEyes != TempPlayerInfo.currentEyes)
        {
            ItemModel OldItem = ItemModel.GetItemModel(_playerInfo.currentEyes);
            ItemModel newItem = ItemModel.GetItemModel(TempPlayerInfo.currentEyes);

            SetBonusItemAppearance(OldItem, newItem);

            newR.Add((int)WSConst.AppearanceChange.PHYSIC_SHAPE_EYES, (int)TempPlayerInfo.currentEyes);
        }
        if (_playerInfo.currentEyesColors != TempPlayerInfo.currentEyesColors)
        {
            newR.Add((int)WSConst.AppearanceChange.PHYSIC_COLOR_EYES, TempPlayerInfo.currentEyesColors);
        }
        // The indexer throws if either player's head lacks the nose, ears or face key, so both
        // head dictionaries must hold all three.
        if (_playerInfo.currentHead[(uint)ItemModel.ItemType.MORPH_NOSE_TYPE] != TempPlayerInfo.currentHead[(uint)ItemModel.ItemType.MORPH_NOSE_TYPE])
        {
            ItemModel OldItem = ItemModel.GetItemModel(_playerInfo.currentHead[(uint)ItemModel.ItemType.MORPH_NOSE_TYPE]);
            ItemModel newItem = ItemModel.GetItemModel(TempPlayerInfo.currentHead[(uint)ItemModel.ItemType.MORPH_NOSE_TYPE]);

            SetBonusItemAppearance(OldItem, newItem);

            newR.Add((int)WSConst.AppearanceChange.PHYSIC_SHAPE_NOSE, (int)TempPlayerInfo.currentHead[(uint)ItemModel.ItemType.MORPH_NOSE_TYPE]);
        }
        if (_playerInfo.currentHead[(uint)ItemModel.ItemType.MORPH_EARS_TYPE] != TempPlayerInfo.currentHead[(uint)ItemModel.ItemType.MORPH_EARS_TYPE])
        {
            ItemModel OldItem = ItemModel.GetItemModel(_playerInfo.currentHead[(uint)ItemModel.ItemType.MORPH_EARS_TYPE]);
            ItemModel newItem = ItemModel.GetItemModel(TempPlayerInfo.currentHead[(uint)ItemModel.ItemType.MORPH_EARS_TYPE]);

            SetBonusItemAppearance(OldItem, newItem);

            newR.Add((int)WSConst.AppearanceChange.PHYSIC_SHAPE_EARS, (int)TempPlayerInfo.currentHead[(uint)ItemModel.ItemType.MORPH_EARS_TYPE]);
        }
        if (_playerInfo.currentHead[(uint)ItemModel.ItemType.MORPH_FACE_TYPE] != TempPlayerInfo.currentHead[(uint)ItemModel.ItemType.MORPH_FACE_TYPE])
        {
            ItemModel OldItem = ItemModel.GetItemModel(_playerInfo.currentHead[(uint)ItemModel.ItemType.MORPH_FACE_TYPE]);
            ItemModel newItem = ItemModel.GetItemModel(TempPlayerInfo.currentHead[(uint)ItemModel.ItemType.MORPH_FACE_TYPE]);

            SetBonusItemAppearance(OldItem, newItem);

            newR.Add((int)WSConst.AppearanceChange.PHYSIC_SHAPE_FACE, (int)TempPlayerInfo.currentHead[(uint)ItemModel.ItemType.MORPH_FACE_TYPE]);
        }
        if (_playerInfo.currentSkinColor != TempPlayerInfo.currentSkinColor)
        {
            newR.Add((int)WSConst.AppearanceChange.PHYSIC_COLOR_SKIN, TempPlayerInfo.currentSkinColor);
        }
        if (_playerInfo.currentSkinHeadTexture != TempPlayerInfo.currentSkinHeadTexture)
        {
            newR.Add((int)WSConst.AppearanceChange.PHYSIC_SKIN_HEAD, (int)TempPlayerInfo.currentSkinHeadTexture);
        }
        if (_playerInfo.currentMouth != TempPlayerInfo.currentMouth)
        {
            ItemModel OldItem = ItemModel.GetItemModel(_playerInfo.currentMouth);
            ItemModel newItem = ItemModel.GetItemModel(TempPlayerInfo.currentMouth);

            SetBonusItemAppearance(OldItem, newItem);

            newR.Add((int)WSConst.AppearanceChange.PHYSIC_SHAPE_MOUTH, (int)TempPlayerInfo.currentMouth);
        }
        // With a beard saved, any difference is reported, including removal to 0. Without one,
        // only a newly added beard is reported, with a null old item.
        if (_playerInfo.currentBeard != 0)
        {
            if (TempPlayerInfo.currentBeard != _playerInfo.currentBeard)
            {
                ItemModel OldItem = ItemModel.GetItemModel(_playerInfo.currentBeard);
                ItemModel newItem = ItemModel.GetItemModel(TempPlayerInfo.currentBeard);

                SetBonusItemAppearance(OldItem, newItem);

                newR.Add((int)WSConst.AppearanceChange.PHYSIC_SHAPE_FACEHAIR, (int)TempPlayerInfo.currentBeard);
            }
        }
        else
        {
            if (TempPlayerInfo.currentBeard != 0)
            {
                ItemModel OldItem = null;
                ItemModel newItem = ItemModel.GetItemModel(TempPlayerInfo.currentBeard);

                SetBonusItemAppearance(OldItem, newItem);

                newR.Add((int)WSConst.AppearanceChange.PHYSIC_SHAPE_FACEHAIR, (int)TempPlayerInfo.currentBeard);
            }
        }
        return newR;
    }

    public void SendAppearanceToWS()
    {
        // Logs the changes, with current money and love points, only when at least one change
        // exists.
        Dictionary<int, int> newR = GetChangeInAppearance();

        if (newR.Count > 0)
        {
            ActionLoggerManager.instance.AddAction(new ChangeAppearanceLog(ref newR, _playerInfo.Money, _playerInfo.LovePoints));
        }
    }

    public void SendInitApparenceToWS()
    {
        // Unlike SendAppearanceToWS, this logs even an empty change map.
        Dictionary<int, int> newR = GetChangeInAppearance();

        ActionLoggerManager.instance.AddAction(new InitApparenceLog(ref newR));
    }

    /// <summary>
    /// Correctif pour redonner les bonus associés aux items portés lors d'une modification d'apparence
    /// </summary>
    /// <param name="oldItem"></param>
    /// <param name="newItem"></param>
    public void SetBonusItemAppearance(ItemModel oldItem, ItemModel newItem)
    {
        // Removal runs before addition, so swapping to the same item leaves the bonus in place.
        _playerInfo.RemoveItemSkillBonus(oldItem);
        _playerInfo.AddItemSkillBonus(newItem);
    }
    #endregion
    #region visu : chapeau, accessoire
    /// <summary>
    /// Essaye le chapeau.
    /// Si il ne faut pas l'essayer alors essaye d'enlever le chapeau.
    /// </summary>
    /// <param name="modelHat">Le chapeau a essayer/enlever</param>
    public void TryHat(ItemModel modelHat)
    {
        // Cancels pending hat loads before deciding, so a hat still loading from an earlier call
        // cannot appear.
        ResetLoader((uint)ItemModel.ItemType.HAT_TYPE);

        bool bRemoveHat = false;
        // A non-hat item counts as none.
        if (modelHat != null && modelHat.itemTypeId != (uint)ItemModel.ItemType.HAT_TYPE)
        {
            modelHat = null;
        }

        //si il n'y a pas de chapeau, on retire le chapeau en cours.
        if (modelHat == null)
        {
            bRemoveHat = true;
        }
        else
        {
            // Trying the hat already being tried acts as a toggle and removes it.
            bRemoveHat = (_tempPlayerInfo.tryClothesItem.ContainsKey((uint)ItemModel.ItemType.HAT_TYPE) && _tempPlayerInfo.tryClothesItem[(uint)ItemModel.ItemType.HAT_TYPE] == modelHat.id);
        }

        //Si c'est le même chapeau on l'enleve ()
        if (bRemoveHat)
        {
            // Removal only affects the model when a hat try exists; it then goes back to the worn
            // hat from the temp clothes set, or to no hat.
            if (_tempPlayerInfo.tryClothesItem.ContainsKey((uint)ItemModel.ItemType.HAT_TYPE))
            {
                _tempPlayerInfo.tryClothesItem.Remove((uint)ItemModel.ItemType.HAT_TYPE);
                if (_tempPlayerInfo.currentClothesSets.ContainsKey((uint)ItemModel.ItemType.HAT_TYPE))
                {
                    WearHat(_tempPlayerInfo.GetWardrobeElemId(_tempPlayerInfo.currentClothesSets[(uint)ItemModel.ItemType.HAT_TYPE]), true, true);
                }
                else
                {
                    WearHat((ElementModel)null, true, true);
                }
            }
        }
        else
        {
            if (_tempPlayerInfo.tryClothesItem.ContainsKey((uint)ItemModel.ItemType.HAT_TYPE))
            {
                // Records the try on the working copy only; the clothes set keeps the real hat.
                _tempPlayerInfo.tryClothesItem[(uint)ItemModel.ItemType.HAT_TYPE] = modelHat.id;
            }
            else
            {
                _tempPlayerInfo.tryClothesItem.Add((uint)ItemModel.ItemType.HAT_TYPE, modelHat.id);
            }
            WwwRes meshHatWwwRes = ObjectFactory.instance.GetBundleLoader("3d/android/objects/", modelHat.nameResources);
            WwwRes texHatWwwRes = ObjectFactory.instance.GetTexturePng("3d/android/textures/", modelHat.nameTex);
            ObjectLoader meshHatLoader = base.gameObject.AddComponent<ObjectLoader>();
            ObjectLoader texHatLoader = base.gameObject.AddComponent<ObjectLoader>();
            AddLoaders((uint)ItemModel.ItemType.HAT_TYPE, meshHatLoader, texHatLoader);
            meshHatLoader.SetParams(meshHatWwwRes, string.Empty, typeof(GameObject), new CallBackLoad(OnHatMeshLoaded));
            texHatLoader.SetParams(texHatWwwRes, string.Empty, typeof(Texture), new CallBackLoad(OnHatTexLoaded));
        }

		// Runs the temp player's hair through SetHair again, which reloads only if m_previousHairs
		// differs; with no hair it only reapplies the outline.
		if(_tempPlayerInfo.currentHairs != 0)
		{
			SetHair(ItemModel.GetItemModel(_tempPlayerInfo.currentHairs), true);
		}
		else
        {
            ChangeOutlineColor(_modelCharac.CurrentOutlineColor);
        }
    }

    public void RemoveTryHat()
    {
        // Drops a hat try and goes back to the hat in the temp clothes set, or to none; it does
        // nothing when no hat is being tried.
        if (_tempPlayerInfo.tryClothesItem.ContainsKey((uint)ItemModel.ItemType.HAT_TYPE))
        {
            _tempPlayerInfo.tryClothesItem.Remove((uint)ItemModel.ItemType.HAT_TYPE);
            if (_tempPlayerInfo.currentClothesSets.ContainsKey((uint)ItemModel.ItemType.HAT_TYPE))
            {
                WearHat(_tempPlayerInfo.GetWardrobeElemId(_tempPlayerInfo.currentClothesSets[(uint)ItemModel.ItemType.HAT_TYPE]), true, true);
            }
            else
            {
                WearHat((ElementModel)null, true, true);
            }
        }
    }
    public void WearHat(ElementModel modelHat, bool temp, bool saveClothSet = true)
    {
        // While bandaged the hat cannot change, so the bandage hat stays.
        if(_bHurt)
        {
            return;
        }
        ItemModel hatItem = null;
        if (modelHat != null)
        {
            hatItem = modelHat.itemModel;
        }
        // A null or non-hat element removes the hat entry from the clothes set; a real hat is
        // recorded. Nothing is saved when saveClothSet is false.
        if (!WearHat(hatItem) && saveClothSet)
        {
            RemoveClothSetType((uint)ItemModel.ItemType.HAT_TYPE, temp, true);
        }
        else if (saveClothSet)
        {
            SetClothSetElem(modelHat, temp);
        }
    }

    /// <summary>
    /// Met un chapeau sur mpm
    /// </summary>
    /// <param name="itemID">l'Id de l'itemHat</param>
    /// <returns>Retourne si un item de type hat a été équipé</returns>
    public bool WearHat(uint itemID)
    {
        // The hat is looked up by item id; unknown ids load nothing and clear the hat.
        ItemModel hat = ItemModel.GetItemModel(itemID);
        return WearHat(hat);
    }
    /// <summary>
    /// Met un chapeau sur mpm
    /// </summary>
    /// <param name="itemHat">L'itemHat</param>
    /// <returns>Retourne si un item de type hat a été équipé</returns>
    public bool WearHat(ItemModel itemHat)
    {
        // Returns false while bandaged, without touching the model.
        if (_bHurt)
        {
            return false;
        }
        if (itemHat != null && itemHat.itemTypeId != (uint)ItemModel.ItemType.HAT_TYPE)
        {
            itemHat = null;
        }

        // Cancels any hat still loading, so only this request's parts can be applied.
        ResetLoader((uint)ItemModel.ItemType.HAT_TYPE);
        if (itemHat != null)
        {
            WwwRes meshHatWwwRes = ObjectFactory.instance.GetBundleLoader("3d/android/objects/", itemHat.nameResources);
            WwwRes texHatWwwRes = ObjectFactory.instance.GetTexturePng("3d/android/textures/", itemHat.nameTex);
            ObjectLoader meshHatLoader = base.gameObject.AddComponent<ObjectLoader>();
            ObjectLoader texHatLoader = base.gameObject.AddComponent<ObjectLoader>();
            AddLoaders((uint)ItemModel.ItemType.HAT_TYPE, meshHatLoader, texHatLoader);
            meshHatLoader.SetParams(meshHatWwwRes, string.Empty, typeof(GameObject), new CallBackLoad(OnHatMeshLoaded));
            texHatLoader.SetParams(texHatWwwRes, string.Empty, typeof(Texture), new CallBackLoad(OnHatTexLoaded));
        }
        else
        {
            _modelCharac.SetHat(null, null);
        }
        
        // Reapplies hair after every hat change.
        RefreshHair();
       
        ChangeOutlineColor(_modelCharac.CurrentOutlineColor);

        // True only when a real hat item was requested; the load itself finishes later.
        return (itemHat != null);
    }

    void OnHatMeshLoaded(ObjectLoader obj)
    {
        _meshHat = obj.asset as GameObject;
        OnHatLoaded();
    }

    void OnHatTexLoaded(ObjectLoader obj)
    {
        _texHat = obj.texture;
        OnHatLoaded();
    }

    private void OnHatLoaded()
    {
        // Applies only once both parts are set; releasing the loaders then clears both cached
        // parts.
        if (_texHat != null && _meshHat != null)
        {
            _modelCharac.SetHat(_meshHat, _texHat);
            ResetLoader((uint)ItemModel.ItemType.HAT_TYPE);
        }
    }

    /// <summary>
    /// Met à jour les clotchType pour ne pas faire planter le "TryXXX remove"
    /// </summary>
    private void SetClothSetElem(ElementModel elemCloth, bool temp)
    {
        // Stores the element id, not the item id, under the element's item type, which is the key
        // GetWardrobeElemId later reads.
        if (elemCloth != null && !elemCloth.IsCloth())
        {
            // Non-cloth elements are ignored.
            elemCloth = null;
        }

        PlayerModel playerToApply;
        if (temp)
        {
            playerToApply = _tempPlayerInfo;
        }
        else
        {
            playerToApply = _playerInfo;
        }

        if (playerToApply != null && elemCloth != null)
        {
            uint itemTypeId = elemCloth.GetItemTypeId();
            if (!playerToApply.currentClothesSets.ContainsKey(itemTypeId))
            {
                playerToApply.currentClothesSets.Add(itemTypeId, elemCloth.id);
            }
            else
            {
                playerToApply.currentClothesSets[itemTypeId] = elemCloth.id;
            }
        }
    }
    #endregion

    /// <summary>
    /// Met des lunnettes sur mpm
    /// </summary>
    /// <param name="modelGlasses">L'itemGlasses </param>
	public void WearGlasses(ElementModel modelGlasses, bool temp, bool saveClothSet = true)
	{
		// Glasses follow the same pattern as hats but are not blocked while bandaged.
		ItemModel glassesItem = null;
		if(modelGlasses != null) {
			glassesItem = modelGlasses.itemModel;
		}
		// RemoveClothSetType for accessories clears the glasses again with saving off and then
		// removes the set entry.
		if(!WearGlasses(glassesItem) && saveClothSet)
		{
			RemoveClothSetType((uint)ItemModel.ItemType.ACCESSORY_HEAD, temp, saveClothSet);
		}
		else if (saveClothSet) 
		{
			SetClothSetElem(modelGlasses, temp);
		}
	}

    /// <summary>
    /// Met des lunnettes sur mpm
    /// </summary>
    /// <param name="itemGlassesID">L'Id de l'itemGlasses</param>
    /// <returns>False si le item n'était pas un item de type Glasses ou si il n'y avait pas d'item</returns>
    public bool WearGlasses(uint itemGlassesID)
    {
        // The glasses item is looked up by item id; unknown ids clear the glasses.
        ItemModel glasses = ItemModel.GetItemModel(itemGlassesID);
        return WearGlasses(glasses);
    }
    /// <summary>
    /// Met des lunnettes sur mpm
    /// </summary>
    /// <param name="itemGlasses">L'itemGlasses</param>
    /// <returns>False si le item n'était pas un item de type Glasses ou si il n'y avait pas d'item</returns>
    public bool WearGlasses(ItemModel itemGlasses)
    {
        // Pending accessory loads are cancelled before the type check, so even an invalid item
        // stops them.
        ResetLoader((uint)ItemModel.ItemType.ACCESSORY_HEAD);
        if (itemGlasses != null && itemGlasses.itemTypeId != (uint)ItemModel.ItemType.ACCESSORY_HEAD)
        {
            itemGlasses = null;
        }

        if (itemGlasses != null)
        {
            WwwRes meshAccessoryWwwRes = ObjectFactory.instance.GetBundleLoader("3d/android/objects/", itemGlasses.nameResources);
            WwwRes texAccessoryWwwRes = ObjectFactory.instance.GetTexturePng("3d/android/textures/", itemGlasses.nameTex);
            ObjectLoader meshAccessoryLoader = base.gameObject.AddComponent<ObjectLoader>();
            ObjectLoader texAccessoryLoader = base.gameObject.AddComponent<ObjectLoader>();
            AddLoaders((uint)ItemModel.ItemType.ACCESSORY_HEAD, meshAccessoryLoader, texAccessoryLoader);
            meshAccessoryLoader.SetParams(meshAccessoryWwwRes, string.Empty, typeof(GameObject), new CallBackLoad(OnMeshesAccessoryLoaded));
            texAccessoryLoader.SetParams(texAccessoryWwwRes, string.Empty, typeof(Texture), new CallBackLoad(OnTexAccessoryLoaded));
        }
        else
        {
            _modelCharac.SetGlasses(null, null);
        }

        // True only when real glasses were requested; their parts arrive later through
        // OnAccessoryLoaded.
        return (itemGlasses != null);
    }

    /// <summary>
    /// Essaye une paire de lunettes
    /// Si les lunettes tryé sont déjâ équipé alors il l'enleve
    /// </summary>
    /// <param name="modelGlasses">Les lunnette à essayer, si null alors il enleve les lunettes</param>
    public void TryGlasses(ItemModel modelGlasses = null)
    {
        // Same toggle logic as TryHat: the same glasses twice, or null, remove the try and restore
        // the worn glasses.
        ResetLoader((uint)ItemModel.ItemType.ACCESSORY_HEAD);

        bool bRemoveGlasses = false;
        if (modelGlasses != null && modelGlasses.itemTypeId != (uint)ItemModel.ItemType.ACCESSORY_HEAD)
        {
            modelGlasses = null;
        }
        //si il n'y a pas de lunettes, on retire les lunettes en cours.
        if (modelGlasses == null)
        {
            bRemoveGlasses = true;
        }
        else
        {
            bRemoveGlasses = (_tempPlayerInfo.tryClothesItem.ContainsKey((uint)ItemModel.ItemType.ACCESSORY_HEAD) && _tempPlayerInfo.tryClothesItem[(uint)ItemModel.ItemType.ACCESSORY_HEAD] == modelGlasses.id);
        }
        //Si ce sont les mêmes lunettes on les enleve
        if (bRemoveGlasses)
        {
            if (_tempPlayerInfo.tryClothesItem.ContainsKey((uint)ItemModel.ItemType.ACCESSORY_HEAD))
            {
                _tempPlayerInfo.tryClothesItem.Remove((uint)ItemModel.ItemType.ACCESSORY_HEAD);
                if (_tempPlayerInfo.currentClothesSets.ContainsKey((uint)ItemModel.ItemType.ACCESSORY_HEAD))
                {
                    WearGlasses(_tempPlayerInfo.GetWardrobeElemId(_tempPlayerInfo.currentClothesSets[(uint)ItemModel.ItemType.ACCESSORY_HEAD]), true, true);
                }
                else
                {
                    WearGlasses((ElementModel)null, true, true);
                }
            }
        }
        else
        {
            // The try is recorded on the working copy only.
            if (_tempPlayerInfo.tryClothesItem.ContainsKey((uint)ItemModel.ItemType.ACCESSORY_HEAD))
            {
                _tempPlayerInfo.tryClothesItem[(uint)ItemModel.ItemType.ACCESSORY_HEAD] = modelGlasses.id;
            }
            else
            {
                _tempPlayerInfo.tryClothesItem.Add((uint)ItemModel.ItemType.ACCESSORY_HEAD, modelGlasses.id);
            }

            WwwRes meshAccessoryWwwRes = ObjectFactory.instance.GetBundleLoader("3d/android/objects/", modelGlasses.nameResources);
            WwwRes texAccessoryWwwRes = ObjectFactory.instance.GetTexturePng("3d/android/textures/", modelGlasses.nameTex);
            ObjectLoader meshAccessoryLoader = base.gameObject.AddComponent<ObjectLoader>();
            ObjectLoader texAccessoryLoader = base.gameObject.AddComponent<ObjectLoader>();
            AddLoaders((uint)ItemModel.ItemType.ACCESSORY_HEAD, meshAccessoryLoader, texAccessoryLoader);
            meshAccessoryLoader.SetParams(meshAccessoryWwwRes, string.Empty, typeof(GameObject), new CallBackLoad(OnMeshesAccessoryLoaded));
            texAccessoryLoader.SetParams(texAccessoryWwwRes, string.Empty, typeof(Texture), new CallBackLoad(OnTexAccessoryLoaded));
        }
    }

    public void RemoveTryGlasses()
    {
        // Drops a glasses try and goes back to the glasses in the temp clothes set, or to none; it
        // does nothing when no glasses are being tried.
        if (_tempPlayerInfo.tryClothesItem.ContainsKey((uint)ItemModel.ItemType.ACCESSORY_HEAD))
        {
            _tempPlayerInfo.tryClothesItem.Remove((uint)ItemModel.ItemType.ACCESSORY_HEAD);
            if (_tempPlayerInfo.currentClothesSets.ContainsKey((uint)ItemModel.ItemType.ACCESSORY_HEAD))
            {
                WearGlasses(_tempPlayerInfo.GetWardrobeElemId(_tempPlayerInfo.currentClothesSets[(uint)ItemModel.ItemType.ACCESSORY_HEAD]), true,true);
            }
            else
            {
                WearGlasses((ElementModel)null, true,true);
            }
        }
    }

    void OnMeshesAccessoryLoaded(ObjectLoader obj)
    {
        _meshAccessory = obj.asset as GameObject;
        OnAccessoryLoaded();
    }
    void OnTexAccessoryLoaded(ObjectLoader obj)
    {
        _texAccessory = obj.texture;
        OnAccessoryLoaded();
    }

    private void OnAccessoryLoaded()
    {
        // Applies only once both the mesh and texture are set; the release afterwards clears them.
        if (_texAccessory != null && _meshAccessory != null)
        {
            _modelCharac.SetGlasses(_meshAccessory, _texAccessory);
            ResetLoader((uint)ItemModel.ItemType.ACCESSORY_HEAD);
        }
    }
    #region cloths
	public void WearStartClothes()
	{
		// If the top starts loading, the pants and shoes arrive while _clothLoading is true and
		// are queued, then loaded one after another by ApplyCloth.
		WearCloth(GDModel.instance.startTop);
		WearCloth(GDModel.instance.startPants); 
		WearCloth(GDModel.instance.startShoes);
	}
    /// <summary>
    /// Met les vêtements de basics
    /// </summary>
    public void WearInitClothes()
    {
        // Each type goes back to its default cloth on the working copy, with the change saved.
        RemoveClothSetType((uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS, true, true);
        RemoveClothSetType((uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES, true, true);
        RemoveClothSetType((uint)ItemModel.ItemType.CLOTH_OBJECT_TOP, true, true);
    }

    public bool WearCloth(uint clothModelID)
    {
        return WearCloth(ItemModel.GetItemModel(clothModelID));
    }

    /// <summary>
    /// Loads the textures of one cloth into its material slots; only one cloth loads at a time.
    /// While a load is running, the request is queued instead, replacing a queued item of the same
    /// type or skipped if that same item is already queued.
    /// </summary>
    public bool WearCloth(ItemModel clothModel)
    {
        if (clothModel != null && !clothModel.IsCloth())
        {//il n'y a pas de vetement
            clothModel = null;
        }

        if (clothModel != null && clothModel.IsCloth())
        {
            if (!_clothLoading)
            {
                // Set before loading so calls made during the callbacks go to the queue.
                _clothLoading = true;

                // For cloth types this empties both texture maps and the counter, so only this
                // cloth's slots are applied.
                ResetLoader(clothModel.itemTypeId);

                string nameRessource = clothModel.nameResources;
                // The cloth type chooses which material slots get textures.
                CharacterConstants.CLOTH_TYPE clothtype = FindClothType(clothModel.itemTypeId, clothModel.nameResources);

                switch (clothtype)
                {
                    case CharacterConstants.CLOTH_TYPE.TOP:
                        //les cleanner peuvent etre à 0 les deduxieme condition ne sera pas forcement vrai si il change de cositue
                        if (_playerInfo.GetGauge(GDConst.GAUGES.CLEANNESS) <= gdModel.dirtyClothValue_cleanGaugeValue && clothModel.id == gdModel.defaultTop)
                        {
                            // The dirty texture replaces the default top only when cleanness is at
                            // or below the cloth-dirt threshold and the default top is worn.
                            _clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.top, gdModel.dirtyTop);
                        }
                        else
                        {
                            _clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.top, nameRessource);
                        }
                        break;

                    case CharacterConstants.CLOTH_TYPE.SHOES:
                        //les cleanner peuvent etre à 0 les deduxieme condition ne sera pas forcement vrai si il change de cositue
                        if (_playerInfo.GetGauge(GDConst.GAUGES.CLEANNESS) <= gdModel.dirtyClothValue_cleanGaugeValue && clothModel.id == gdModel.defaultShoes)
                        {
                            _clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.shoes, gdModel.dirtyShoes);
                        }
                        else
                        {
                            _clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.shoes, nameRessource);
                        }

                        break;

                    case CharacterConstants.CLOTH_TYPE.HAND:
                        _clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.hand, nameRessource);
                        break;

                    case CharacterConstants.CLOTH_TYPE.UNDERWEAR:
                        //les cleanner peuvent etre à 0 les deduxieme condition ne sera pas forcement vrai si il change de cositue
                        if (_playerInfo.GetGauge(GDConst.GAUGES.CLEANNESS) <= gdModel.dirtyClothValue_cleanGaugeValue && clothModel.id == gdModel.defaultPants)
                        {
                            _clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.slip, gdModel.dirtySlip);
                            _clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.legs, gdModel.dirtyLegs);
                        }
                        else
                        {
                            _clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.slip, nameRessource);
                            /*
                            * Textures footballeur ne contiennent pas les jambes
                            * On met donc la skinbody si nameTex == empty, sinon c'est le nameTex qui a été rempli dans le gd
                            */
                            if (clothModel.nameTex != string.Empty)
                            {
                                // Legs use the item's own texture when it has one, otherwise the
                                // already loaded body skin, which needs no download.
                                _clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.legs, clothModel.nameTex);
                            }
                            else if (_modelCharac.SkinBody != null)
                            {
                                _clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.legs, _modelCharac.SkinBody.name);
                                _clothTextureList.Add(_modelCharac.SkinBody.name, _modelCharac.SkinBody);
                            }
                        }
                        break;

                    case CharacterConstants.CLOTH_TYPE.PANTS:
                        _clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.pants, nameRessource);
                        break;

                    case CharacterConstants.CLOTH_TYPE.SHORT:
                        _clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.shorts, nameRessource);
                        // Shorts show bare legs through the plain texture.
                        _clothMaterialTextureNameList.Add(CharacterConstants.MATERIAL_TYPE.legs, "texture_mpm_no_text");
                        break;

                    // Types with no case here, such as hats, add no slots.
                    default:
                        break;
                }

                // Every texture name gets a null entry; several slots can share a name, which is
                // why ContainsKey is checked.
                foreach (KeyValuePair<CharacterConstants.MATERIAL_TYPE, string> item in _clothMaterialTextureNameList)
                {
                    if (!_clothTextureList.ContainsKey(item.Value))
                    {
                        _clothTextureList.Add(item.Value, null);
                    }
                }

                //on load les textures de materiaux a part si elles ne sont pas deja loade
                ObjectLoader[] loaderListToAdd = new ObjectLoader[_clothTextureList.Count];
                uint i = 0;
                // Loops over a copy, so the callbacks may change _clothTextureList without
                // breaking this loop.
                Dictionary<string, Texture2D> listTempTex = new Dictionary<string, Texture2D>(_clothTextureList);
                foreach (KeyValuePair<string, Texture2D> texItem in listTempTex)
                {
                    // Only textures not yet present are loaded; the body skin entry keeps its slot
                    // in the array empty.
                    if (texItem.Value == null)
                    {
                        WwwRes _remWwwResource = ObjectFactory.instance.GetTexturePng("3d/android/textures/", texItem.Key);
                        ObjectLoader _remLoader = base.gameObject.AddComponent<ObjectLoader>();
                        loaderListToAdd[i++] = _remLoader;
                        _clothTextureLoadingCount++;

                        // The cloth item travels as Params[0], so the callbacks know which type
                        // they finish.
                        _remLoader.SetParams(_remWwwResource, texItem.Key, typeof(Texture), new CallBackLoad(OnCompleteClothLoad), new CallBackLoad(OnErrorClothLoad), clothModel);
                    }
                }

                // Length is the number of texture names; an empty slot map leaves nothing to load
                // and releases the flag at once.
                if (loaderListToAdd.Length > 0)
                {
                    AddLoaders(clothModel.itemTypeId, loaderListToAdd);
                }
                else
                {
                    _clothLoading = false;
                }
            }
            else
            {//il y a deja un chargement en cours
                //le menage dans la liste
                bool bAdd = true;
                // The queue keeps one entry per type, so the newest request of a type wins; the
                // break right after Remove ends the loop before the list is enumerated again.
                foreach (ItemModel item in _clothesToLoadlist)
                {
                    if (item.itemTypeId == clothModel.itemTypeId)
                    {
                        if (item.id != clothModel.id)
                        {
                            _clothesToLoadlist.Remove(item);
                        }
                        else
                        {//l'un deja rajouté est le meme on ne rajoute rien
                            bAdd = false;
                        }
                        break;
                    }
                }

                if (bAdd)
                {
                    _clothesToLoadlist.Add(clothModel);
                }
            }
        }

        return (clothModel != null);
    }

    /// <summary>
    /// Maps an item type to a cloth type. Pants items are split by their resource name, and TOP is
    /// the fallback for everything unmatched.
    /// </summary>
    private CharacterConstants.CLOTH_TYPE FindClothType(uint typeItem, string nameResources = "")
    {
        CharacterConstants.CLOTH_TYPE eTypeClothes = CharacterConstants.CLOTH_TYPE.TOP;

        switch (typeItem)
        {
            case (uint)ItemModel.ItemType.CLOTH_OBJECT_TOP:
                eTypeClothes = CharacterConstants.CLOTH_TYPE.TOP;
                break;
            case (uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES:
                eTypeClothes = CharacterConstants.CLOTH_TYPE.SHOES;
                break;
            case (uint)ItemModel.ItemType.HAT_TYPE:
                eTypeClothes = CharacterConstants.CLOTH_TYPE.HAT;
                break;
            case (uint)ItemModel.ItemType.ACCESSORY_HEAD:
                eTypeClothes = CharacterConstants.CLOTH_TYPE.GLASSES;
                break;
            case (uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS:
                // The tests run in order against the lowercase enum names, so a name containing
                // "pants" wins over "short"; for example "cloth_short_03" gives SHORT.
                if(nameResources.Contains(CharacterConstants.CLOTH_TYPE.PANTS.ToString().ToLower()))
                {
                    eTypeClothes = CharacterConstants.CLOTH_TYPE.PANTS;
                }
                else if(nameResources.Contains(CharacterConstants.CLOTH_TYPE.SHORT.ToString().ToLower()))
                {
                    eTypeClothes = CharacterConstants.CLOTH_TYPE.SHORT;
                }
                else if(nameResources.Contains(CharacterConstants.CLOTH_TYPE.UNDERWEAR.ToString().ToLower()))
                {
                    eTypeClothes = CharacterConstants.CLOTH_TYPE.UNDERWEAR;
                }
                break;
            default:
                break;
        }
        return eTypeClothes;
    }

    /// <summary>
    /// A failed texture is removed from the map and counted as done, so the cloth is applied
    /// without it.
    /// </summary>
    private void OnErrorClothLoad(ObjectLoader obj)
    {
        ItemModel itemLoad = obj.Params[0] as ItemModel;
        if (_clothTextureList.ContainsKey(obj.nameToLoad))
        {
            _clothTextureList.Remove(obj.nameToLoad);
        }
        _clothTextureLoadingCount--;
        ApplyCloth(itemLoad); 
    }

    /// <summary>
    /// Stores the loaded texture under its name and counts it as done; a null texture throws.
    /// </summary>
    private void OnCompleteClothLoad(ObjectLoader obj)
    {
        ItemModel itemLoad = obj.Params[0] as ItemModel;
        Texture2D tmpTexture = obj.texture;

        if (tmpTexture == null)
        {
            throw new System.Exception("Texture is null in Character WearCloth");
        }
        if (!_clothTextureList.ContainsKey(obj.nameToLoad))
        {
            _clothTextureList.Add(obj.nameToLoad, tmpTexture);
        }
        else
        {
            _clothTextureList[obj.nameToLoad] = tmpTexture;
        }
        
        _clothTextureLoadingCount--;
        ApplyCloth(itemLoad);
    }

    /// <summary>
    /// Applies the cloth once the last texture has arrived. Each slot's texture is renamed after
    /// its key, which SetDirtyCloth later uses to detect dirty clothes; then the next queued cloth
    /// starts.
    /// </summary>
    private void ApplyCloth(ItemModel itemLoad)
    {
        if (_clothTextureLoadingCount == 0)
        {
            _modelCharac.setClothType(FindClothType(itemLoad.itemTypeId, itemLoad.nameResources));
            
            foreach (KeyValuePair<CharacterConstants.MATERIAL_TYPE, string> item in _clothMaterialTextureNameList)
            {
                string material = item.Key.ToString();
                Texture2D tex = null;
                if (_clothTextureList.ContainsKey(item.Value))
                {
                    tex = _clothTextureList[item.Value];
                }
                // Slots whose texture failed or is missing are skipped and keep their previous
                // texture.
                if (tex != null)
                {
                    tex.name = item.Value;
                    _modelCharac.ChangeClothTexture(material, tex);
                }
            }

            ResetLoader(itemLoad.itemTypeId);

            // Cleared before WearCloth below, so the queued cloth starts loading instead of being
            // queued again.
            _clothLoading = false;
            if (_clothesToLoadlist.Count > 0)
            {
                // Example with top, pants, shoes: removing the top finds nothing and starts the
                // pants; removing the pants starts the shoes; removing the shoes empties the
                // queue.
                _clothesToLoadlist.Remove(itemLoad);
                if (_clothesToLoadlist.Count > 0)
                {
                    WearCloth(_clothesToLoadlist[0]);
                }
            }
        }
    }

    public void TryCloth(ItemModel model)
    {
        ShopModel.TYPE_SHOP2 shopType;
        // Items with no shop type are ignored.
        if (!model.GetShopType(out shopType))
        {
            return;
        }
        // Accessories and hats use their toggle methods; clothes are loaded directly, with no try
        // entry recorded.
        if (model.IsAccessory())
        {
            TryGlasses(model);
        }
        else if (model.itemTypeId == (uint)ItemModel.ItemType.HAT_TYPE)
        {
            TryHat(model);
        }
        else
        {
            WearCloth(model);
        }
    }

    public void DumpCurrentCloths()
    {
        UnityEngine.Debug.Log("DumpCurrentCloths");
        foreach(var kvp in _playerInfo.currentClothesSets)
        {
            UnityEngine.Debug.Log("\ttype=" + ((ItemModel.ItemType)kvp.Key) + " elemItemId=" + kvp.Value);
        }
    }

    /// <summary>
    /// Applies back the clothes thatr the character is wearing
    /// </summary>
    /// <param name="clothType">cloth type.</param>
    public void RestoreDefaultCloth(ItemModel.ItemType clothType)
    {
        // Restores the worn piece of one type on the working copy. The presence test uses
        // _playerInfo's set while the element id is read from _tempPlayerInfo's set, so both must
        // hold the key.
        ElementModel elemCloth = null;
        if (_playerInfo.currentClothesSets.ContainsKey((uint)clothType))
        {
            elemCloth = _playerInfo.GetWardrobeElemId(_tempPlayerInfo.currentClothesSets[(uint)clothType]);
        }
        if (clothType == ItemModel.ItemType.ACCESSORY_HEAD)
        {
            if (elemCloth != null)
            {
                WearGlasses(elemCloth, true, true);
            }
            else
            {
                //retire un "try"
                RemoveTryGlasses();
                WearGlasses((ElementModel)null, true, true);
            }
        }
        else if (clothType == ItemModel.ItemType.HAT_TYPE)
        {
            if (elemCloth != null)
            {
                WearHat(elemCloth, true, true);
            }
            else
            {
                RemoveTryHat();
                WearHat((ElementModel)null, true, true);
            }
        }
        else
        {
            if (elemCloth != null)
            {
                WearCloth(elemCloth.itemModel);
            }
            else
            {
                // No worn cloth of this type falls back to the type's default.
                RemoveClothSetType((uint)clothType, true, true);
            }
        }
    }

    public void RemoveTryCloth(ItemModel model)
    {
        // Acts only when this exact item is the one being tried for its type.
        ItemModel elemToWear = null;
        ElementModel elem = null;
        bool removed = false;
        if (_tempPlayerInfo.tryClothesItem.ContainsKey(model.itemTypeId) && _tempPlayerInfo.tryClothesItem[model.itemTypeId] == model.id)
        {
            _tempPlayerInfo.tryClothesItem.Remove(model.itemTypeId);
            removed = true;
            if (_tempPlayerInfo.currentClothesSets.ContainsKey(model.itemTypeId))
            {
                elem = _tempPlayerInfo.GetWardrobeElemId(_tempPlayerInfo.currentClothesSets[model.itemTypeId]);
                if (elem != null)
                {
                    elemToWear = elem.itemModel;
                }
            }
        }

        // The worn piece comes back if the wardrobe still has it; otherwise the type falls back to
        // its default.
        if (elemToWear != null)
        {
            WearCloth(elemToWear);
        }
        else if (model != null && removed)
        {
            RemoveClothSetType(model.itemTypeId, true, true);
        }
    }

    /// <summary>
    /// Applies the element's item and updates the clothes set; a failed non-null element resets its
    /// type to default.
    /// </summary>
    public void WearCloth(ElementModel modelCloth, bool temp, bool saveClothSet = true)
    {
        ItemModel clothItem = null;
        if (modelCloth != null)
        {
            clothItem = modelCloth.itemModel;
        }
        if (!WearCloth(clothItem) && modelCloth != null)
        {
            RemoveClothSetType(modelCloth.GetItemTypeId(), temp, saveClothSet);
        }
        else if (saveClothSet) 
        {
            SetClothSetElem(modelCloth, temp);
        }        
    }

	/// <summary>
	/// Replaces a type with its default. Top and shoes use the configured default, or a blank
	/// texture when none is set; pants change only when a default exists; hats and glasses are
	/// cleared.
	/// </summary>
	public void RemoveClothSetType(uint type, bool temp, bool saveChange = true)
	{
		PlayerModel playerToApply;
		if (temp)
		{
			playerToApply = _tempPlayerInfo;
		}
		else
		{
			playerToApply = _playerInfo;
		}

		// Replace cloth type necked by defaults clothes
        switch ((ItemModel.ItemType)type)
        {
			case ItemModel.ItemType.CLOTH_OBJECT_TOP:
				ElementModel elemModel = null;
				if (gdModel.defaultTop > 0)
				{
					// Prefers the player's own default element; otherwise a temporary element with
					// id 0 is built from the default item.
					elemModel = playerToApply.GetWardrobeClothbyItemId((uint)gdModel.defaultTop);
                    if (elemModel == null)
                    {
                        elemModel = new ElementModel(0, ItemModel.GetItemModel((uint)gdModel.defaultTop), Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);
                    }
                    WearCloth(elemModel, temp, saveChange);
                }
                else
                {
                    if (saveChange)
                    {
                        // With no default top, the entry is removed only when saving, but the
                        // model always shows the blank texture.
                        playerToApply.currentClothesSets.Remove(type);
                    }
                    _modelCharac.setClothType(FindClothType((uint)ItemModel.ItemType.CLOTH_OBJECT_TOP));
                    _modelCharac.ChangeClothTexture(CharacterConstants.CLOTH_TYPE.TOP.ToString().ToLower(), _modelCharac.EmptyTex);
                }
                break;

            case ItemModel.ItemType.CLOTH_OBJECT_PANTS:
                // Pants have no blank fallback, so without a default nothing changes.
                if (gdModel.defaultPants > 0)
                {
                    elemModel = playerToApply.GetWardrobeClothbyItemId((uint)gdModel.defaultPants);
                    if (elemModel == null)
                    {
                        elemModel = new ElementModel(0, ItemModel.GetItemModel((uint)gdModel.defaultPants), Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);
                    }
                    WearCloth(elemModel, temp, saveChange);
				}
				break;

			case ItemModel.ItemType.CLOTH_OBJECT_SHOES:
				if (gdModel.defaultShoes > 0)
				{
					elemModel = playerToApply.GetWardrobeClothbyItemId((uint)gdModel.defaultShoes);
                    if (elemModel == null)
                    {
                        elemModel = new ElementModel(0, ItemModel.GetItemModel((uint)gdModel.defaultShoes), Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);
                    }
                    WearCloth(elemModel, temp, saveChange);
                }
                else
                {
                    if (saveChange)
                    {
                        playerToApply.currentClothesSets.Remove(type);
                    }
                    _modelCharac.setClothType(FindClothType((uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES));
                    _modelCharac.ChangeClothTexture(CharacterConstants.CLOTH_TYPE.SHOES.ToString().ToLower(), _modelCharac.EmptyTex);
                }
                break;

			case ItemModel.ItemType.HAT_TYPE:
				// The hat is cleared without saving here, and the entry is removed below only when
				// saveChange is true.
				WearHat(null, temp, false);
				if (saveChange)
				{
					playerToApply.currentClothesSets.Remove(type);
				}
				break;
			case ItemModel.ItemType.ACCESSORY_HEAD:
				WearGlasses(null, temp, false);
				if (saveChange)
				{
					playerToApply.currentClothesSets.Remove(type);
				}
				break;
			default:
				break;
		}
    }

    /// <summary>
    /// Pants, shoes and top go back to defaults; glasses and hat are cleared and the clothes set
    /// updated.
    /// </summary>
    public void RemoveAllClothes(bool temp = false)
    {
        RemoveClothSetType((uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS, temp, true);
        RemoveClothSetType((uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES, temp, true);
        RemoveClothSetType((uint)ItemModel.ItemType.CLOTH_OBJECT_TOP, temp, true);
        WearGlasses(null, temp, true);
        WearHat(null, temp, true);
    }
	#endregion
    
    /// <summary>
    /// REMET L'ELEMENT DANS LE WARDROBE
    /// </summary>
    public void WearElem(ElementModel elemToWear, bool temp = false)
    {
		// Routes a wardrobe element to the matching wear method, saving it in the clothes set;
		// other types are ignored.
		if (elemToWear != null)
        {
            switch ((ItemModel.ItemType)elemToWear.itemModel.itemTypeId)
            {
                case ItemModel.ItemType.HAT_TYPE:
                    WearHat(elemToWear, temp, true);
                    break;

                case ItemModel.ItemType.ACCESSORY_HEAD:
                    WearGlasses(elemToWear, temp, true);
                    break;

                case ItemModel.ItemType.CLOTH_OBJECT_TOP:
                case ItemModel.ItemType.CLOTH_OBJECT_PANTS:
                case ItemModel.ItemType.CLOTH_OBJECT_SHOES:
                    WearCloth(elemToWear, temp, true);
                    break;
                default:
                    break;
            }
		}
	}

    public void WearItem(uint itemIdToWear, bool temp = false)
    {
        // Item-level wearing changes only the model, not the clothes set.
        ItemModel itemToWear = ItemModel.GetItemModel(itemIdToWear);
        WearItem(itemToWear, temp);
    }

    public void WearItem(ItemModel itemToWear, bool temp = false)
    {
		if (itemToWear != null)
        {
			switch ((ItemModel.ItemType)itemToWear.itemTypeId)
            {
                case ItemModel.ItemType.HAT_TYPE:
                    WearHat(itemToWear);
                    break;

                case ItemModel.ItemType.ACCESSORY_HEAD:
                    WearGlasses(itemToWear);
                    break;

                case ItemModel.ItemType.CLOTH_OBJECT_TOP:
                case ItemModel.ItemType.CLOTH_OBJECT_PANTS:
                case ItemModel.ItemType.CLOTH_OBJECT_SHOES:
                    WearCloth(itemToWear);
                    break;
                default:
                    break;
            }
        }
    }

    public bool IsDressed()
    {
        return _playerInfo.IsDressed();
    }

    public bool IsDressedWithClothType(ItemModel.ItemType typeCloth)
    {
        return _playerInfo.IsDressedWithClothType(typeCloth);
    }

    public void UpdateFromState(PMState.TYPE type)
    {
        // The state type is not read; every state change reapplies the whole saved appearance.
        ResetCharacterFromPlayer(false);
    }
    #endregion

    #region Appliquer skill Action Bonus ...
    public int getSkill(GDConst.SKILLS skillIndex)
    {
        // Skill reads pass through to the PlayerModel.
        return _playerInfo.getSkillTotal(skillIndex);
    }

    public int getOldSkillPlayer(GDConst.SKILLS skillIndex)
    {
        return _playerInfo.GetOldSkillPlayer(skillIndex);
    }

    public int getSkillPlayer(GDConst.SKILLS skillIndex)
    {
        return _playerInfo.GetSkillPlayer(skillIndex);
    }

    public int getOldSkillBonusItem(GDConst.SKILLS skillIndex)
    {
        return _playerInfo.GetOldSkillBonusItem(skillIndex);
    }

    public int getSkillBonusItem(GDConst.SKILLS skillIndex)
    {
        return _playerInfo.GetSkillBonusItem(skillIndex);
    }
    #endregion

    #region Getter and Setter
    public override Vector3 worldPosition
    {
        get
        {
            // The transform sits 67.2 above the world position, and the getter always reports z 0.
            // A transform at (10, 100, 5) reads as (10, 32.8, 0).
            Vector3 pos = new Vector3(base.transform.position.x, base.transform.position.y - 67.2f, 0);

            return pos;
        }
        set
        {
            // Setting adds the same 67.2 back and keeps the current z, so placement methods set
            // depth separately.
            Vector3 pos = new Vector3(value.x, value.y + 67.2f, base.transform.position.z);
            base.transform.position = pos;
        }
    }

    public override GameObject graphicObject
    {
        get
        {
            return base.graphicObject;
        }
        set
        {
            // Assigning a new plane restarts the current state id, which queues it when a state is
            // already running.
            base.graphicObject = value;
            SetAnimState(_currentAnimStateID);
        }
    }

    public bool isLoaded
    {
        get { return _isLoaded; }
    }

    public Color currentOutlineColor
    {
        get {
            return _modelCharac.CurrentOutlineColor;
        }
    }

    public bool isMoving
    {
        get
        {
            // True only while the current state id is MOVE.
            return (_currentAnimStateID == (uint)CharacterConstants.ANIMATION_STATES.MOVE);
        }
    }

    public bool isSelected
    {
        get
        {
            return _isSelected;
        }
    }

    public uint currentState
    {
        get
        {
            return _currentAnimStateID;
        }
    }

    public Vector3 rotationReference
    {
        get
        {
            return _rotationReference;
        }
    }

    public void RotateModel(float targetAngle)
    {
        // Kept for InitCharac when the model is not loaded yet.
        m_targetAngle = targetAngle;
        if (_modelTransform != null)
        {
            // Rotate adds to the current rotation, so angles accumulate rather than replace.
            _modelTransform.Rotate(Vector3.up, targetAngle, Space.World);
        }

        // The reference is turned by the same angle even when the model transform is missing.
        _rotationReference = Utils.GetVector(_rotationReference, targetAngle);
    }

    public void LookAt(Vector3 targetEye)
    {
        Vector3 sourceEye = worldPosition;

        // The direction from the character's world position to the target gives the extra angle to
        // turn.
        Vector3 relativeEye = targetEye - sourceEye;

        float targetAngle = Utils.getAngle(rotationReference, relativeEye);
        RotateModel(targetAngle);
    }

    public Transform modelTransform
    {
        get
        {
            return _modelTransform;
        }
    }

    public GameObject modelScene
    {
        get
        {
            return _modelScene;
        }
    }

    public float AnimationLength(string name)
    {
		// Zero when there is no model or no clip with that name.
		float toReturn = 0;
        if (_modelCharac != null)
        {
			AnimationClip clip = _modelCharac.animation.GetClip(name);
			if(clip != null)
			{
				toReturn = clip.length;
			}
        }
		return toReturn;
    }

    public Animation modelAnimation
    {
        get
        {
            return _modelAnimation;
        }
    }

    public Character3D modelInterface
    {
        get
        {
            // The interface clone exists only after CreateModelInterface has run.
            if (_modelCharac != null)
            {
                return _modelCharac.modelClone;
            }
            return null;
        }
    }

    public Camera CameraGame
    {
        get
        {
            return _modelCharac.cameraGame;
        }
    }

    public PlayerModel PlayerInfo
    {
        get { return _playerInfo; }
        set { _playerInfo = value; }
    }

    public override uint width
    {
        // Width and height are fixed at 1 for Element.
        get { return 1; }
    }

    public override uint height
    {
        get { return 1; }
    }

    public PlayerModel TempPlayerInfo
    {
        get { return _tempPlayerInfo; }
    }

    public AnimationModel AnimModel
    {
        // Comes from a static on Character3D, so every character shares it.
        get { return Character3D.animationModel; }
    }

    #endregion

    #region Interface avec les accesseurs
    #region personnalisation : apparence
    public IEnumerator CreateModelInterface()
    {
        // Runs once: skipped without a model or when the clone already exists.
        if (_modelCharac != null && _modelCharac.modelClone == null)
        {
			_modelCharac.CreateModelClone();
            int count = 0;

            // Waits frame by frame until the clone exists, because CreateModelClone finishes
            // later.
            while (_modelCharac.modelClone == null)
            {
                yield return null;
            }

            // The clone uses only the portrait camera.
            _modelCharac.modelClone.cameraPopup.enabled = false;
            _modelCharac.modelClone.cameraPortrait.enabled = true;
            _modelCharac.modelClone.cameraGame.enabled = false;

            _modelCharac.modelClone.modelScene.name = modelScene.name + "_Interface";

            AnimationModel.AnimElem elem = new AnimationModel.AnimElem();
            elem.name = "perso_idle01";
            elem.mode = WrapMode.Loop;
            
			_characInterfaceAnimController = _modelCharac.modelClone.gameObject.AddComponent<CharacInterfaceAnimController>();
            characInterfaceAnimController.SetDefaultAnimTag(GDModel.instance.animStand_Tag);
            // EAT is listed twice, so it holds two of the six entries in the random list.
            characInterfaceAnimController.rndAnimTagList.Add((int)WSConst.AnimTagID.ANIM_TAG_EAT);
            characInterfaceAnimController.rndAnimTagList.Add((int)WSConst.AnimTagID.ANIM_TAG_EAT);
            characInterfaceAnimController.rndAnimTagList.Add((int)WSConst.AnimTagID.ANIM_TAG_BOREDOM);
            characInterfaceAnimController.rndAnimTagList.Add((int)WSConst.AnimTagID.ANIM_TAG_SLEEP_START);
            characInterfaceAnimController.rndAnimTagList.Add((int)WSConst.AnimTagID.ANIM_TAG_SLEEP_PROCESS);

            characInterfaceAnimController.rndAnimTagList.Add(65);//ANIM_TAG_APPREHENSION_USE_ELEM
        }
    }

    public int weight
	{
		get
		{
			// Weight is the design base weight plus a shape delta. With base 70, minimum 50 and
			// maximum 120, SKINNY at ratio 0.5 gives 70 - round(0.5 * 20) = 60, and FAT or STRONG
			// at 0.5 gives 70 + round(0.5 * 50) = 95.
			int currentWeight = 0;
			
			int calcWeight = 0;
			
			if((int)_modelCharac.shapeType == (int)CharacterConstants.SHAPE_TYPE.SKINNY)
			{
				calcWeight = -Mathf.RoundToInt(_modelCharac.shapeRatio * (gdModel.weightBase - gdModel.weigthMin));
			}
			else if(_modelCharac.shapeType == CharacterConstants.SHAPE_TYPE.FAT)
			{
				calcWeight = Mathf.RoundToInt(_modelCharac.shapeRatio * (gdModel.weigthMax - gdModel.weightBase));
			}
			else if(_modelCharac.shapeType == CharacterConstants.SHAPE_TYPE.STRONG)
			{
				calcWeight = Mathf.RoundToInt(_modelCharac.shapeRatio * (gdModel.weigthMax - gdModel.weightBase));
			}
			
			currentWeight = gdModel.weightBase + calcWeight;
			
			return currentWeight;
		}
	}

    public int GetWeight(Const.WEIGHT_UNIT unit)
    {
        int currentWeight = weight;

        // Pounds are the kilograms divided by 0.4535 and truncated: 60 gives 132.
        if (unit == Const.WEIGHT_UNIT.LBS)
            currentWeight = (int)(currentWeight / 0.4535f);

        return currentWeight;
    }

    public void SetWeight(int newValue, bool temp = false)
    {
		PlayerModel playerToApply;
		if (temp)
		{
			playerToApply = _tempPlayerInfo;
		}
		else
		{
			playerToApply = _playerInfo;
		}

		// Turns a weight into a shape: it clamps to the min/max range, uses SKINNY at or below
		// base and FAT above. With base 70, minimum 50 and maximum 120, 60 gives 100 * 10 / 20 =
		// 50 and 95 gives 100 * 25 / 50 = 50.
		int modifier = newValue;

        modifier = Mathf.Clamp(modifier, gdModel.weigthMin, gdModel.weigthMax);
        if (modifier <= gdModel.weightBase)
        {
			playerToApply.SetShapeType(CharacterConstants.SHAPE_TYPE.SKINNY, false);
			playerToApply.SetShapeValue((int)(100 * (-(modifier - gdModel.weightBase)) / (gdModel.weightBase - gdModel.weigthMin)), false);
		}
        else
        {
			playerToApply.SetShapeType(CharacterConstants.SHAPE_TYPE.FAT, false);
			playerToApply.SetShapeValue((int)(100 * (modifier - gdModel.weightBase)) / (gdModel.weigthMax - gdModel.weightBase), false);
		}
		// The stored value is a percentage, so the model receives value / 100.
		_modelCharac.SetShape(playerToApply.shapeType, playerToApply.ShapeValue / 100f);
    }

    public int GetStrenghtRatio()
    {
        // Strength percentage: STRONG gives 50 + 50 * ratio, any other shape gives 50 - 50 *
        // ratio. A ratio of 0.4 gives 70 or 30.
        int ratio = 0;
        if (_modelCharac.shapeType == CharacterConstants.SHAPE_TYPE.STRONG)
        {
            ratio = (int)((0.5f + _modelCharac.shapeRatio * 0.5f) * 100);
        }
        else
        {
            ratio = (int)((0.5f - _modelCharac.shapeRatio * 0.5f) * 100);
        }
        return ratio;
    }

    public void SetShape(CharacterConstants.SHAPE_TYPE shapeType, float shapeRatio)
	{
		// Callers pass a percentage between 0 and 100; the model takes a ratio between 0 and 1.
		_modelCharac.SetShape(shapeType, shapeRatio / 100f);
	}

	public void UpdatePlayerShape(bool sendWs)
	{
        // Writes the model's current shape back to the player, with the ratio turned into a
        // truncated percentage.
        if(PlayerInfo != null)
		{
			PlayerInfo.SetShapeType(_modelCharac.shapeType, sendWs);
			PlayerInfo.SetShapeValue((int)(_modelCharac.shapeRatio * 100), sendWs);
		}
	}
    #endregion

    /// <summary>
    /// Pré test si le personnage a suffisement d'energie et la déduit si oui
    /// </summary>
    /// <param name="energieCost">le token minmum</param>
    /// <returns>false si le joueur n'a pas asser d'energie</returns>
    public bool ManageEnergyCost(uint energieCost)
    {
        int playerEnergy = _playerInfo.GetGauge(GDConst.GAUGES.ENERGY);
        Debug.Log("energy = " + playerEnergy);
        // The int gauge is compared to the uint cost in a wider type, so a large cost does not
        // wrap; on success the cost is subtracted.
        if (playerEnergy >= energieCost)
        {
            _playerInfo.evolveGauge(GDConst.GAUGES.ENERGY, -(int)energieCost);
            return true;
        }
        else
        {
            // On too little energy nothing is subtracted and the energy popup opens.
            PopupManager.instance.OpenPopup("popup_energy");
        }
        return false;
    }
    #endregion

    #region Gauge
    private void ShowGaugesNotifications(GDConst.GAUGES gaugeIndex, int gaugeValue)
    {
        // Energy gains pop as collectable objects and energy losses show FX; hunger always shows
        // FX; happiness shows FX only when not in love. Other gauges show nothing.
        if (gaugeIndex == GDConst.GAUGES.ENERGY)
        {
            if (gaugeValue > 0)
            {
                PopGainsVisual(CharacterConstants.TYPE_GAINS.ENERGY, gaugeValue, worldPosition);
            }
            else if (fx != null)
            {
                fx.SetGain(CharacterFX.GAIN.ENERGY, gaugeValue);
            }
        }
        else if (gaugeIndex == GDConst.GAUGES.HUNGER)
        {
            if (fx != null)
            {
                fx.SetGain(CharacterFX.GAIN.HUNGRY, gaugeValue);
            }
        }
        else if (gaugeIndex == GDConst.GAUGES.HAPPINESS && fx != null && !_playerInfo.GetState(PMState.TYPE.IN_LOVE))
        {
            if (gaugeValue < 0)
            {
                fx.SetGain(CharacterFX.GAIN.MOOD_LESS, gaugeValue);
            }
            else if (gaugeValue > 0)
            {
                fx.SetGain(CharacterFX.GAIN.MOOD_MORE, gaugeValue);
            }
        }
    }

    /// <summary>
    /// Evolve the gauge with explicite popup notification
    /// </summary>
    /// <param name="gaugeIndex">Index of the gauge (GDConst.GAUGES)</param>
    /// <param name="gaugeValue">Value to add or substract</param>
    public void evolveGaugeWithNotification(GDConst.GAUGES gaugeIndex, int gaugeValue, bool sendWS = true, bool waitEndActivity = false)
    {
        // A zero change is ignored entirely.
        if (gaugeValue == 0)
        {
            return;
        }

        // While an activity runs, the notification can wait until the end, but the gauge itself
        // changes at once below.
        if (waitEndActivity && activityController != null && activityController.isActivityRunning)
        {
            GaugeNotificationWait gaugeNotificationWaiting;
            gaugeNotificationWaiting = new GaugeNotificationWait();
            gaugeNotificationWaiting.gaugeIndex = gaugeIndex;
            gaugeNotificationWaiting.gaugeValue = gaugeValue;
            gaugeNotificationWaiting.sendWs = sendWS;
            m_listGaugeNotificationWaiting.Add(gaugeNotificationWaiting);
        }
        else
        {
            ShowGaugesNotifications(gaugeIndex, gaugeValue);
        }

        PlayerInfo.evolveGauge(gaugeIndex, gaugeValue, sendWS);
    }

    /// <summary>
    /// Releases everything held back while an activity ran: gain pops first, then gauge
    /// notifications.
    /// </summary>
    public void ShowStandByNotificationAndPop()
    {
        // Affichage gain/perte
        foreach (GainWait gain in m_listGainWaiting)
        {
            PopGainsVisual(gain.gainsIndex, gain.gainValue, gain.position);
        }
        // Cleared after showing, so each deferred entry is shown once.
        m_listGainWaiting.Clear();

        // Frame ou panel disparaissent lorsque la jauge change
        foreach (GaugeNotificationWait gaugeNotification in m_listGaugeNotificationWaiting)
        {
            ShowGaugesNotifications(gaugeNotification.gaugeIndex, gaugeNotification.gaugeValue);
        }
        m_listGaugeNotificationWaiting.Clear();
    }

    public string GetWalkAnimName()
    {
        // Being in love overrides boredom and sickness, so the normal walk is used.
        string animName = "perso_walk";
        if (PlayerInfo != null && !PlayerInfo.GetState(PMState.TYPE.IN_LOVE))
        {
            if (PlayerInfo.GetState(PMState.TYPE.BORED) ||
                PlayerInfo.GetState(PMState.TYPE.SICK))
            {
                animName = "perso_walk_sad";
            }
        }

        return animName;
    }

    public float GetWalkSpeed()
    {
        // The same rule as the walk animation: 60 when bored or sick and not in love, otherwise
        // 100.
        float walkSpeed = 100f;
        if (PlayerInfo != null && !PlayerInfo.GetState(PMState.TYPE.IN_LOVE))
        {
            if (PlayerInfo.GetState(PMState.TYPE.BORED) ||
                PlayerInfo.GetState(PMState.TYPE.SICK))
            {
                walkSpeed = 60f;
            }
        }

        return walkSpeed;
    }

    public void ApplySkinSick(bool bSick)
    {
        // Only a real change recolors the skin.
        if (bSick == _bSick)
        {
            return;
        }
        _bSick = bSick;

        UpdateSickSkinColor();
    }
    public void UpdateSickSkinColor()
    {
        // Either sickness or grab sickness shows the sick tint; otherwise the stored skin color
        // returns.
        if (_bSick || _isGrabSick)
        {
            _modelCharac.changeMeshColor(CharacterConstants.SICK_SKIN_COLOR);
        }
        else
        {
            _modelCharac.changeMeshColor(CharacterConstants.SKIN_COLOR[_playerInfo.currentSkinColor]);
        }
    }

	public void ApplyBandage(bool bHurt)
	{
        // Nothing happens when the state is unchanged.
        if (bHurt == _bHurt)
        {
            return;
        }


        // The hat is put on before _bHurt becomes true, because WearHat refuses to change hats
        // while hurt.
        if (bHurt)
        {
            PlayerInfo.currentClothesSets.Remove((uint)ItemModel.ItemType.HAT_TYPE);
            WearHat(new ElementModel(0, ItemModel.GetItemModel((uint)gdModel.hatHurtItemId), Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL), false, true);
        }
        else
        {
            // The flag is cleared first so WearHat is allowed to remove the bandage hat.
            _bHurt = bHurt;
            WearHat(null, false, true);
        }
        _bHurt = bHurt;
	}

    public bool PrepareToEat(ElementModel foodElem, bool sendAction = true)
    {
        bool bEaten = false;
        // Only FROND_DIRT items are queued for the next Update; anything else is not eaten and
        // false is returned.
        if (foodElem.itemModel.itemTypeId == (uint)ItemModel.ItemType.FROND_DIRT)
        {
            m_listToEat.Add(new ToEatElement(foodElem, sendAction));
            bEaten = true;
        }
        return bEaten;
    }

    /// <summary>
    /// Fait manger au "joueur" un aliment seulement si l'aliment a des qualités nutritives
    /// </summary>
    /// <returns></returns>
    public bool Eat(ElementModel foodElemModel, bool sendAction, bool _playAnim, AdditionalInfo _info = default(AdditionalInfo))
    {
        // Applies a food's effects scaled by its quality, then removes the food from the fridge
        // and the scene. Players other than the main one only remove the food.
        bool bEaten = false;
        if (foodElemModel != null && foodElemModel.itemModel != null && foodElemModel.itemModel.isEdible)
        {
            if (PlayerInfo.isMainPlayer)
            {
                ItemModel itemEaten = foodElemModel.itemModel;
                aiController.ManageItemWanted(ref foodElemModel, false);

                PlayerInfo.LearnItem(itemEaten.id);

                //Ratio de qualité (0 à 1)
                float qualityRatio = foodElemModel.GetCurrentQualityRatio();

                //malus fonction de la qualité
                int malusSick = 0;
                // A negative disease value is scaled by quality, a positive one by lack of
                // quality. For 20 at quality 0.75 the malus is 5; for -20 it is -15.
                if (itemEaten.diseasePercent < 0)
                {
                    malusSick = (int)(itemEaten.diseasePercent * qualityRatio);
                }
                else
                {
                    malusSick = (int)(itemEaten.diseasePercent * (1f - qualityRatio));
                }

                int maxEnergy = (int)PlayerInfo.GetGaugeMax(GDConst.GAUGES.ENERGY);
                // Energy is a percentage of the maximum scaled by quality: 30% at quality 0.5 with
                // a maximum of 200 gives 30.
                int energieGauge = (int)(itemEaten.energyPercent * qualityRatio * maxEnergy / 100f);

                //d'abord monter la faim pour que le test sur l'energie ne soit pas affecté
                PlayerInfo.evolveGauge(GDConst.GAUGES.HUNGER, (int)(itemEaten.hungryPercent * qualityRatio), false);

                // Ne doit pas retirer de vie le joueur pendant le tuto.
                if (!PlayerInfo.IsTutorial())
                {
                    PlayerInfo.evolveGauge(GDConst.GAUGES.SICKNESS, malusSick, false);
                }

                PlayerInfo.evolveGauge(GDConst.GAUGES.HAPPINESS, (int)(itemEaten.happinessPercent * qualityRatio), false);

                // The shape moves in the food's direction by its percentage, independent of
                // quality.
                PlayerInfo.EvolveShape((CharacterConstants.SHAPE_TYPE)itemEaten.dirShape, itemEaten.pershapePercent);

                PopGains(new Const.SGainInfo(Const.GAINFROM.EAT, HoneyTracksUtil.GetHoneyTrackItemName(itemEaten.id), string.Empty, string.Empty), CharacterConstants.TYPE_GAINS.ENERGY, energieGauge);

                // The analytics call runs only when the food gave energy.
                if (energieGauge > 0)
                {
                    HoneyTracksUtil.UsePotion(HoneyTracksUtil.category_Energy, HoneyTracksUtil.GetHoneyTrackItemName(itemEaten.id), HoneyTracksUtil.PARAM_PLAYER_LEVEL, 1);
                }

                // A love boost and a skill boost exclude each other; the love boost wins.
                if (itemEaten.boost_inlove)
                {
                    PlayerInfo.setBoostInLove();
                    HoneyTracksUtil.UsePotion(HoneyTracksUtil.category_LovePotion, HoneyTracksUtil.GetHoneyTrackItemName(itemEaten.id), HoneyTracksUtil.PARAM_PLAYER_LEVEL, 1);
                }
                else if (itemEaten.boost_factor > 1)
                {
                    PlayerInfo.setBoostSkill(itemEaten, _info.fromShop, _info.isUseLove);
                    HoneyTracksUtil.UsePotion(HoneyTracksUtil.category_SkillBoosts, HoneyTracksUtil.GetHoneyTrackItemName(itemEaten.id), HoneyTracksUtil.PARAM_PLAYER_LEVEL, 1);
                }

                // Crée la saleté sur le sol
                if (!_playerInfo.GetState(PMState.TYPE.IADISABLE))
                {
                    List <ElementModel> _wasteFood = Main.Instance.SpawnItemsType(ItemModel.ItemType.WASTE_FOOD, (uint)itemEaten.wasteCreate, position, 1, false);
                    if (_wasteFood != null)
                    {
                        foreach (ElementModel eWaste in _wasteFood)
                        {
                            if (eWaste != null)
                            {
                                ActionLoggerManager.instance.AddAction(new CreateWasteLog(eWaste));
                            }
                        }
                    }
                }

                if (sendAction)
                {
                    //On envoi l'action de manger a WS
                    ActionLoggerManager.instance.AddAction(new EatLog(foodElemModel));
                }

                // The element is released from the activity before its model is released and
                // removed from the fridge.
                activityController.ReleaseElemUsed(foodElemModel);
                ElementModel.ReleaseElem(foodElemModel);
                //on nettoie dans le model
                PlayerInfo.RemoveItemFromFridge(foodElemModel);

                // The scene object exists only for food placed in the world; fridge food has no
                // element.
                if (foodElemModel.element != null)
                {
                    Main.Instance.RemoveElement(foodElemModel.element);
                    Destroy(foodElemModel.element.gameObject);
                }
                
                bEaten = true;

            }
            else
            {
                // Other players only have the food removed, without gauges or logs.
                activityController.ReleaseElemUsed(foodElemModel);
                ElementModel.ReleaseElem(foodElemModel);
                //on nettoie dans le model
                PlayerInfo.RemoveItemFromFridge(foodElemModel);
                if (foodElemModel.element != null)
                {
                    Main.Instance.RemoveElement(foodElemModel.element);
                    Destroy(foodElemModel.element.gameObject);
                }
                bEaten = true;
            }
        }

        // The eat animation is played by the main character's AI, not necessarily by this one.
        if (bEaten && _playAnim)
        {
            Main.Instance.myPerfectMan.aiController.PlayAnimTag(GDModel.instance.animEat_Tag, false);
        }

        return bEaten;
    }

    /// <summary>
    /// Fait manger au "joueur" un aliment seulement si l'aliment a des qualités nutritives
    /// </summary>
    /// <returns></returns>
    public bool Eat(Element foodElement, bool sendAction = true)
    {
        // A null element counts as not eaten.
        if (foodElement != null)
        {
            return Eat(foodElement.ElemModel, sendAction, false);
        }

        return false;
    }
    #endregion

    #region Player Gauge
    /// <summary>
    /// Shows and credits one gain. Unknown types and zero amounts are ignored; the pop can wait for
    /// the end of the activity, and the model is updated at once.
    /// </summary>
    public void PopGains(Const.SGainInfo from, CharacterConstants.TYPE_GAINS type, int toAdd, bool waitEndActivity = false, bool isBoost = false, bool usePos = false, Vector3 pos = new Vector3())
    {
        //Type unknow !
        if (type == CharacterConstants.TYPE_GAINS.UNKNOWN)
        {
            return;
        }
        //On pop 0 ?!
        if (toAdd == 0)
        {
            return;
        }

        // Can be used to popGains from another source (ex: Fireworks)
        Vector3 popPosition = (usePos ? pos : this.worldPosition);

        //Envoi analytique
        HoneyTracksUtil.PopGains(from, type, toAdd, isBoost);

        // Held-back pops keep their position so they appear where they were earned.
        if (waitEndActivity && activityController != null && activityController.isActivityRunning)
        {
            GainWait popGainWaiting;
            popGainWaiting = new GainWait();
            popGainWaiting.gainsIndex = type;
            popGainWaiting.gainValue = toAdd;
            popGainWaiting.position = popPosition;
            m_listGainWaiting.Add(popGainWaiting);
        }
        else
        {
            PopGainsVisual(type, toAdd, popPosition, isBoost);
        }

        //On ajoute au model, brut si on n'enleve pas de point true si on pop en negatif
        if (toAdd < 0 || CharacterConstants.IsSkillGain(type))
            AddGains(type, toAdd, false);
        else
            AddToModelAndNegate(type, toAdd);
    }

    //Popup PerfectMan gain
    private void PopGainsVisual(CharacterConstants.TYPE_GAINS type, int toAdd, Vector3 startPos, bool isBoost = false)
    {
        // Losses only show FX for money, love and energy; other negative types show nothing but
        // are still credited.
        if (toAdd < 0)
        {
            if (type == CharacterConstants.TYPE_GAINS.MONEY)
            {
                fx.SetGain(CharacterFX.GAIN.MONEY, toAdd);
            }
            else if (type == CharacterConstants.TYPE_GAINS.LOVE_POINTS)
            {
                fx.SetGain(CharacterFX.GAIN.LOVE, toAdd);
            }
            else if (type == CharacterConstants.TYPE_GAINS.ENERGY)
            {
                fx.SetGain(CharacterFX.GAIN.ENERGY, toAdd);
            }
        }
        else
        {
            // Gains create pop objects that Update starts and sends to the player.
            _currentListToPop.AddRange(ObjectFactory.instance.createPopObject(type, this, toAdd, new Vector3(startPos.x, startPos.y, startPos.z), isBoost));
        }
    }
    public void ObtainPopedGainsNow()
    {
        // Sends every pop object toward the player at once, ignoring Update's timing.
        foreach (PopObject po in _currentListToPop)
        {
            po.BeginDepartureToPlayer();
        }
    }

    /// <summary>
    /// Positive non-skill gains go to the AndNegate calls with the amount as both arguments;
    /// AddGains later collects them with the FromScene calls when each pop object arrives.
    /// </summary>
    private void AddToModelAndNegate(CharacterConstants.TYPE_GAINS type, int toAdd)
    {
        switch (type)
        {
            case CharacterConstants.TYPE_GAINS.XP:
                _playerInfo.AddXpAndNegate(toAdd, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.LOVE_POINTS:
                _playerInfo.AddLoveAndNegate(toAdd, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.MONEY:
                _playerInfo.AddMoneyAndNegate(toAdd, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.ENERGY:
                _playerInfo.addGaugeAndNegate(GDConst.GAUGES.ENERGY, toAdd, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_ART:
                AddSkillGains(GDConst.SKILLS.ART, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_REPAIR:
                AddSkillGains(GDConst.SKILLS.BRICOLAGE, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_CLEAN:
                AddSkillGains(GDConst.SKILLS.CLEANNESS, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_COOK:
                AddSkillGains(GDConst.SKILLS.COOK, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_FASHION:
                AddSkillGains(GDConst.SKILLS.FASHION, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_INGENOUS:
                AddSkillGains(GDConst.SKILLS.INGENOUS, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_NATURE:
                AddSkillGains(GDConst.SKILLS.NATURE, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_SPORT:
                AddSkillGains(GDConst.SKILLS.SPORT, toAdd);
                break;
        }
    }

    public void OnPopObjectEnd(PopObject popObject, CharacterConstants.TYPE_GAINS type, int toAdd)
    {
        // The pop object is no longer tracked once it arrives.
        if (_currentListToPop.Contains(popObject))
        {
            _currentListToPop.Remove(popObject);
        }
        
        // Skill gains were already credited in PopGains, so they are not credited again here.
        if(!CharacterConstants.IsSkillGain(type))
        {
            AddGains(type, toAdd, true);
        }
    }

    /// <summary>
    /// Met à jour le modele
    /// </summary>
    /// <param name="toAdd"></param>
    public void AddGains(CharacterConstants.TYPE_GAINS type, int toAdd, bool fromScene = true, bool waitEndActivity = false)
    {
        // Credits a gain. The fromScene choice picks the FromScene or the direct call, except
        // energy, which always uses the FromScene call.
        switch (type)
        {
            case CharacterConstants.TYPE_GAINS.XP:
                // One level-up popup per level gained: going from level 3 to 5 opens popups for 4
                // and 5.
                int oldLevel = _playerInfo.level;
                if (fromScene)
                    _playerInfo.RecupXPFromScene(toAdd);
                else
                    _playerInfo.AddXpAndNegate(toAdd, 0);
                while (oldLevel < _playerInfo.level)
                    PopupManager.instance.OpenPopup("popup_level_up", this, ++oldLevel);
                break;
            case CharacterConstants.TYPE_GAINS.LOVE_POINTS:
                if (fromScene)
                    _playerInfo.RecupLoveFromScene(toAdd);
                else
                    _playerInfo.AddLoveAndNegate(toAdd, 0);
                break;
            case CharacterConstants.TYPE_GAINS.MONEY:
                if (fromScene)
                    _playerInfo.RecupMoneyFromScene(toAdd);
                else
                    _playerInfo.AddMoneyAndNegate(toAdd, 0);
                break;
            case CharacterConstants.TYPE_GAINS.ENERGY:
                _playerInfo.RecupGaugeFromScene(GDConst.GAUGES.ENERGY, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_ART:
                AddSkillGains(GDConst.SKILLS.ART, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_REPAIR:
                AddSkillGains(GDConst.SKILLS.BRICOLAGE, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_CLEAN:
                AddSkillGains(GDConst.SKILLS.CLEANNESS, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_COOK:
                AddSkillGains(GDConst.SKILLS.COOK, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_FASHION:
                AddSkillGains(GDConst.SKILLS.FASHION, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_INGENOUS:
                AddSkillGains(GDConst.SKILLS.INGENOUS, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_NATURE:
                AddSkillGains(GDConst.SKILLS.NATURE, toAdd);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_SPORT:
                AddSkillGains(GDConst.SKILLS.SPORT, toAdd);
                break;
            default:
                break;
        }
    }

    private void AddSkillGains(GDConst.SKILLS nSkill, int nToAdd)
    {
        // Level and stage are read before and after adding, to find the moment a popup is due.
        int iLevelBefAdd = _playerInfo.GetSkillPlayer(nSkill);
        int iStageBefAdd = _playerInfo.getSkillStage(nSkill);
        _playerInfo.AddSkill(nSkill, nToAdd);
        int iStageAfterAdd = _playerInfo.getSkillStage(nSkill);
        // The skill popup opens when a skill other than index 0 gets its first points, or when its
        // stage changes.
        if ((iLevelBefAdd == 0 && (int)nSkill > 0) || iStageBefAdd != iStageAfterAdd)
        {
            PopupManager.instance.OpenPopupWhenPossible(0d, "popup_info_skill", nSkill, false);
        }
    }

    public void ImproveSkillPlayer(bool fromMission, GDConst.SKILLS skills, int skillValue, bool waitEndActivity = false)
    {
        // Unmapped skills stay UNKNOWN, which PopGains ignores.
        CharacterConstants.TYPE_GAINS type = CharacterConstants.TYPE_GAINS.UNKNOWN;
        switch (skills)
        {
            case GDConst.SKILLS.ART:
                type = CharacterConstants.TYPE_GAINS.SKILL_ART;
                break;
            case GDConst.SKILLS.BRICOLAGE:
                type = CharacterConstants.TYPE_GAINS.SKILL_REPAIR;
                break;
            case GDConst.SKILLS.CLEANNESS:
                type = CharacterConstants.TYPE_GAINS.SKILL_CLEAN;
                break;
            case GDConst.SKILLS.COOK:
                type = CharacterConstants.TYPE_GAINS.SKILL_COOK;
                break;
            case GDConst.SKILLS.FASHION:
                type = CharacterConstants.TYPE_GAINS.SKILL_FASHION;
                break;
            case GDConst.SKILLS.INGENOUS:
                type = CharacterConstants.TYPE_GAINS.SKILL_INGENOUS;
                break;
            case GDConst.SKILLS.NATURE:
                type = CharacterConstants.TYPE_GAINS.SKILL_NATURE;
                break;
            case GDConst.SKILLS.SPORT:
                type = CharacterConstants.TYPE_GAINS.SKILL_SPORT;
                break;
        }

        // Under a boost the extra part pops separately, flagged as boost: a value of 10 with a
        // factor of 3 pops 20 as boost plus 10 as normal.
        if (_playerInfo.isBoost())
        {
            int boostedValue = skillValue * _playerInfo.getBoost();
            int boostBonus = boostedValue - skillValue;
            PopGains(
                new Const.SGainInfo(
                    Const.GAINFROM.IMPROVE_SKILL_BOOST,
                    HoneyTracksUtil.GetHoneyTrackSkillName(skills),
                    fromMission.ToString(),
                    string.Empty
                ),
                type,
                boostBonus
                , waitEndActivity
                , true
                );
            PopGains(
                new Const.SGainInfo(
                    Const.GAINFROM.IMPROVE_SKILL_NORMAL,
                    HoneyTracksUtil.GetHoneyTrackSkillName(skills),
                    fromMission.ToString(),
                    string.Empty
                ),
                type,
                skillValue
                , waitEndActivity
                );
        }
        else
        {
            PopGains(
                new Const.SGainInfo(
                    Const.GAINFROM.IMPROVE_SKILL_NORMAL,
                    HoneyTracksUtil.GetHoneyTrackSkillName(skills),
                    fromMission.ToString(),
                    string.Empty
                ),
                type,
                skillValue
                , waitEndActivity
                );
        }
    }

    public void SetEvaluationForItem(uint ItemID, GDConst.EVALUATION evaluation)
	{
		// Ignored when no player is bound.
		if(_playerInfo != null)
		{
			_playerInfo.SetEvaluationForItem(ItemID, evaluation);
		}
	}

    /// <summary>
    /// Rend le personnage sale ou propre en verifiant si il est pas déja sale
    /// </summary>
    /// <param name="dirty"></param>
    public void SetDirtyCloth(bool dirty)
    {
        // Makes the clothes look dirty or clean. Dirty: a player wearing clothes other than the
        // owned defaults is sent to get dressed, otherwise the appearance is reset so the dirty
        // textures apply. Clean: a reset happens only when dirty textures are shown.
        bool dClean = false;
    
        if (dirty)
        {
            ElementModel clothXYZ = _playerInfo.GetWardrobeClothbyItemId((uint)gdModel.defaultTop);
            ElementModel clothShoe = _playerInfo.GetWardrobeClothbyItemId((uint)gdModel.defaultShoes);
            ElementModel clothPants = _playerInfo.GetWardrobeClothbyItemId((uint)gdModel.defaultPants);
            bool wearOtherClothes = false;

            // The dressing command needs the three default pieces in the wardrobe and a worn top,
            // pants and shoes.
            if (clothXYZ != null
                && clothShoe != null
                && clothPants != null
                && _playerInfo.currentClothesSets.ContainsKey((uint)ItemModel.ItemType.CLOTH_OBJECT_TOP)
                && _playerInfo.currentClothesSets.ContainsKey((uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS)
                && _playerInfo.currentClothesSets.ContainsKey((uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES))
            {
                if (_playerInfo.currentClothesSets[(uint)ItemModel.ItemType.CLOTH_OBJECT_TOP] != clothXYZ.id
                    || _playerInfo.currentClothesSets[(uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES] != clothShoe.id
                    || _playerInfo.currentClothesSets[(uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS] != clothPants.id)
                {//il ne porte pas ses habits de base : il va se changer
                    wearOtherClothes = true;
                    // The AI gets the dressing command only when enabled and idle or doing
                    // nothing.
                    if (aiController != null && aiController.isAIEnabled)
                    {
                        if (aiController.currentBehavior == null || aiController.currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.DO_NOTHING)
                        {
                            aiController.EndBehavior(true);
                            Activity activity = new Activity((uint)WSConst.ACTIVITY.ACTIVITY_GET_DRESSED);
                            aiController.SetNextBehavior(BehaviorModel.BEHAVIORS.PLAYER_COMMAND, activity);
                        }
                    }
                }
            }

            if (!wearOtherClothes && _modelCharac != null)
            {
                // Verifie si il n'est pas déjà sale ...
                Dictionary<string, Texture2D> clotheTmp = _modelCharac.GetCurrentCloth();

                // Texture names come from ApplyCloth's renaming, so any non-dirty name means the
                // clothes still look clean.
                foreach (KeyValuePair<string, Texture2D> item in clotheTmp)
                {
                    string nametmp = item.Value.name;
                    if (nametmp != gdModel.dirtyTop
                        && nametmp != gdModel.dirtySlip
                        && nametmp != gdModel.dirtyLegs
                        && nametmp != gdModel.dirtyShoes)
                    {
                        // Oui, il doit etre changé ...
                        dClean = true;
                        break;
                    }
                }
            }
        }
        else if (_modelCharac != null)
        {
            Dictionary<string, Texture2D> clotheTmp = _modelCharac.GetCurrentCloth();

            foreach (KeyValuePair<string, Texture2D> item in clotheTmp)
            {
                string nametmp = item.Value.name;
                if (nametmp == gdModel.dirtyTop
                    || nametmp == gdModel.dirtySlip
                    || nametmp == gdModel.dirtyLegs
                    || nametmp == gdModel.dirtyShoes)
                {
                    dClean = true;
                    break;
                }
            }
        }

        // The reset reapplies the saved appearance with temp false, which also rebuilds the
        // working copy.
        if (dClean)
        {//nettoie les vetements uniquement si sale ou remet les anciens vetements
            ResetCharacterFromPlayer();
        }
    }

    /// <summary>
    /// Applique les options de vetements courants
    /// </summary>
    public void WearCurrentClothesSets(bool temp = false, bool refreshVisible = true)
    {
		// Applies the target player's clothes set when it differs from the cached one: pants,
		// shoes, top, glasses, then hat. Missing or unknown pieces fall back to defaults or are
		// removed.
		PlayerModel playerToApply;
		if (temp)
		{
			playerToApply = _tempPlayerInfo;
		}
		else
		{
			playerToApply = _playerInfo;
		}

        // An unchanged set skips all loading; ResetCachePreviousAppearance forces this path to
        // run.
        if (!Utils.DictionaryEquals(m_previousClothesSets, playerToApply.currentClothesSets))
        {
            m_previousClothesSets = new Dictionary<uint,uint>(playerToApply.currentClothesSets);

            ElementModel elemCloth = null;
            if (playerToApply.currentClothesSets.ContainsKey((uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS))
            {
                elemCloth = playerToApply.GetWardrobeElemId(playerToApply.currentClothesSets[(uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS]);
                if (elemCloth != null && elemCloth.itemModel != null)
                {
                    WearCloth(elemCloth.itemModel);
                }
            }
            // Covers both a missing key and an element id the wardrobe no longer has.
            if (elemCloth == null)
            {
                RemoveClothSetType((uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS, temp);
            }

            elemCloth = null;
            if (playerToApply.currentClothesSets.ContainsKey((uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES))
            {
                elemCloth = playerToApply.GetWardrobeElemId(playerToApply.currentClothesSets[(uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES]);
                if (elemCloth != null && elemCloth.itemModel != null)
                {
                    WearCloth(elemCloth.itemModel);
                }
            }
            if (elemCloth == null)
            {
                RemoveClothSetType((uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES, temp);
            }

            elemCloth = null;
            if (playerToApply.currentClothesSets.ContainsKey((uint)ItemModel.ItemType.CLOTH_OBJECT_TOP))
            {
                elemCloth = playerToApply.GetWardrobeElemId(playerToApply.currentClothesSets[(uint)ItemModel.ItemType.CLOTH_OBJECT_TOP]);
                if (elemCloth != null && elemCloth.itemModel != null)
                {
                    WearCloth(elemCloth.itemModel);
                }
            }
            if (elemCloth == null)
            {
                RemoveClothSetType((uint)ItemModel.ItemType.CLOTH_OBJECT_TOP, temp);
            }
            
            if (playerToApply.currentClothesSets.ContainsKey((uint)ItemModel.ItemType.ACCESSORY_HEAD))
            {
                WearGlasses(playerToApply.GetWardrobeElemId(playerToApply.currentClothesSets[(uint)ItemModel.ItemType.ACCESSORY_HEAD]), temp, true);
            }
            else
            {
                WearGlasses(null, temp, true);
            }
            if (playerToApply.currentClothesSets.ContainsKey((uint)ItemModel.ItemType.HAT_TYPE))
            {
                WearHat(playerToApply.GetWardrobeElemId(playerToApply.currentClothesSets[(uint)ItemModel.ItemType.HAT_TYPE]), temp, true);
            }
            else
            {
                WearHat(null, temp, true);
            }
            // Cloth visibility flags are reapplied after dressing unless the caller turns this
            // off.
            if (refreshVisible)
            {
                RefreshClothTypeVisible();
            }
        }
    }

    /// <summary>
    /// Met les nouveaux habits au player
    /// </summary>
    public bool GetDressed(GDConst.GET_DRESSED_RESULT dressedResult)
    {
        // Uses Main's player, not this character's, to pick clothes for the current set. A failed
        // dressing, or no favorite, dresses at random.
        PlayerModel player = Main.Instance.Player;

        string AHashCode = player.GetCurrentClothesSetsHashCode();

        string favoriteAHasCode = string.Empty;

        if (dressedResult == GDConst.GET_DRESSED_RESULT.SUCCESS)
        {
            favoriteAHasCode = player.GetFavoriteClothesSets(AHashCode);
        }

        if (favoriteAHasCode == null || favoriteAHasCode == string.Empty)
        {
            WearClothesSets(null);
        }
        else if (!WearClothesSets(player.GetClothesSets(favoriteAHasCode)))
        {
            player.RemoveClothesSets(favoriteAHasCode);
        }

        return IsDressed();
    }

    public bool WearClothesSetsByCode(string strClothesSetsHashCode)
    {
        return WearClothesSets(_playerInfo.GetClothesSets(strClothesSetsHashCode));
    }

    /// <summary>
    /// The values here are item ids, unlike the element ids in currentClothesSets. Unowned pieces
    /// are replaced by a random owned piece of the same type, and the result reports whether all
    /// were owned.
    /// </summary>
    public bool WearClothesSets(Dictionary<uint, uint> clothesSets)
    {
        ElementModel ElemClothes = null;
        ElementModel ElemClothesShoe = null;
        ElementModel ElemClothesPants = null;
        ElementModel ElemClothesHat = null;
        ElementModel ElemClothesAccessories = null;
        bool bHaveAllElems = true;

        if (clothesSets != null)
        {
            foreach (var clothes in clothesSets)
            {
                if (clothes.Value > 0)
                {
                    ItemModel item = ItemModel.GetItemModel(clothes.Value);
                    if (item != null)
                    {
                        ElementModel tmpCloth = null;
                        tmpCloth = PlayerInfo.GetWardrobeClothbyItemId(item.id);

                        if (tmpCloth == null)
                        {
                            bHaveAllElems = false;
                            tmpCloth = GetRdnClothTypeFromWardrobe(item.itemTypeId);
                        }

                        if (tmpCloth != null)
                        {
                            switch ((ItemModel.ItemType)tmpCloth.itemModel.itemTypeId)
                            {
                                case ItemModel.ItemType.CLOTH_OBJECT_TOP:
                                    ElemClothes = tmpCloth;
                                    break;
                                case ItemModel.ItemType.CLOTH_OBJECT_SHOES:
                                    ElemClothesShoe = tmpCloth;
                                    break;
                                case ItemModel.ItemType.CLOTH_OBJECT_PANTS:
                                    ElemClothesPants = tmpCloth;
                                    break;
                                case ItemModel.ItemType.HAT_TYPE:
                                    ElemClothesHat = tmpCloth;
                                    break;
                                case ItemModel.ItemType.ACCESSORY_HEAD:
                                    ElemClothesAccessories = tmpCloth;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // No set means a random piece of each type; each draw may also return none.
            ElemClothesPants = GetRdnClothTypeFromWardrobe((uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS);
            ElemClothesShoe = GetRdnClothTypeFromWardrobe((uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES);
            ElemClothes = GetRdnClothTypeFromWardrobe((uint)ItemModel.ItemType.CLOTH_OBJECT_TOP);
            ElemClothesHat = GetRdnClothTypeFromWardrobe((uint)ItemModel.ItemType.HAT_TYPE);
            ElemClothesAccessories = GetRdnClothTypeFromWardrobe((uint)ItemModel.ItemType.ACCESSORY_HEAD);
        }
        
        //NB: MUST do it in this order (CLOTH -> SHOES -> PANTS)
        if (ElemClothes != null)
        {
            WearCloth(ElemClothes, false, true);
        }
        else
        {
            RemoveClothSetType((uint)ItemModel.ItemType.CLOTH_OBJECT_TOP, false);
        }
        if (ElemClothesShoe != null)
        {
            WearCloth(ElemClothesShoe, false, true);
        }
        else
        {
            RemoveClothSetType((uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES, false);
        }
        if (ElemClothesPants != null)
        {
            WearCloth(ElemClothesPants, false, true);
        }
        else
        {
            RemoveClothSetType((uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS, false);
        }


        // Hat and glasses are always applied, so null clears them.
        WearHat(ElemClothesHat, false, true);
        WearGlasses(ElemClothesAccessories, false, true);

        return bHaveAllElems;
    }
    
    private ElementModel GetRdnClothTypeFromWardrobe(uint itemType)
    {
        List<ElementModel> list = PlayerInfo.GetWardrobeType(itemType);
        return GetRndElemModel(list);
    }

    /// <summary>
    /// Adds a null entry before drawing, so "nothing" is one possible result: with 3 elements, one
    /// draw in 4 returns null.
    /// </summary>
    private ElementModel GetRndElemModel(List<ElementModel> _listElem)
    {
        ElementModel elemReturn = null;
        if (_listElem != null)
        {
            _listElem.Add(null);

            int rdnIndex = UnityEngine.Random.Range(0, _listElem.Count);

            elemReturn = _listElem[rdnIndex];
        }

        return elemReturn;
    }
    #endregion

    #region Select element
    /// <summary>
    /// Starts a grab: the character faces down, the shadow moves back, the model gets a rigidbody
    /// hung on the hinge, and the AI switches to the GRAB behavior. Non-grabbable characters are
    /// refused.
    /// </summary>
    public bool SelectMpm()
    {
        bool returnValue = true;
        if (!_isSelected)
        {

            TriggerManager.instance.OnPressed(gameObject);

            if (aiController != null && aiController.isGrabbable)
            {
                if (activityController != null)
                {
                    activityController.FxTimer.Stop(true);
                }

                // AngleAxis(0) is the identity, so the look target is straight down in world y.
                Vector3 lookOffset = Quaternion.AngleAxis(0f, Vector3.back) * new Vector3(0f, -43.5f, 0f);
                LookAt(worldPosition + lookOffset);

                // The shadow moves 4100 units backward from the camera, and DeselectMpm subtracts
                // the same offset.
                Vector3 cameraBack = Camera.main.transform.rotation * Vector3.back;
                _previousShadowDelta = cameraBack * 4100f;
                shadowPlane.transform.localPosition += _previousShadowDelta;
                graphicObject.transform.Translate(CharacterConstants.SELECTED_TRANSLATE);

                aiController.EndBehavior(true);
                aiController.SetNextBehavior(BehaviorModel.BEHAVIORS.GRAB, null);
                _endGrabUseElem = null;

                _isSelected = true;
                
                _modelTransform.localEulerAngles = new Vector3(0f, 180f, 0f);
                _modelTransform.localPosition = Vector3.zero;

                // A new Rigidbody on each selection; DeselectMpm destroys it.
                _modelCharac.gameObject.AddComponent<Rigidbody>();
                _modelCharac.rigidbody.mass = 10;
                _modelCharac.rigidbody.drag = 0.0f;
                _modelCharac.rigidbody.angularDrag = 5.0f;
                _modelCharac.rigidbody.useGravity = true;
                _modelCharac.rigidbody.rotation = new Quaternion(0.0f, 180f, 0f, 1);
                // The collision capsule shrinks for the grab and DeselectMpm restores height 1.2
                // and radius 0.3.
                ModelCharac.capsule.height = 0;
                ModelCharac.capsule.radius = 0.25f;
                ModelCharac.capsule.center = CharacterConstants.CAPSULE_GRAB_CENTER;

                _grabJoint.connectedBody = ModelCharac.rigidbody;

                // Old force history is cleared so a new grab starts calm.
                _grabForcesQueue.Clear();
                _grabForcesTimeQueue.Clear();
            }
            else
            {
                returnValue = false;
                _isSelected = false;
            }
        }
        return returnValue;
    }
    
    public void DeselectMpm(EditableObject objectToUse)
    {
        // Undoes SelectMpm in reverse order, then ends the grab and reports the grab objective.
        if (_isSelected)
        {
            // The joint is disconnected before the rigidbody is destroyed.
            _grabJoint.connectedBody = null;
            Destroy(_modelCharac.rigidbody);

            _modelTransform.localEulerAngles = new Vector3(0f, 180f, 0f);
            _modelTransform.localPosition = Vector3.zero;

            Vector3 lookOffset = Quaternion.AngleAxis(0f, Vector3.back) * new Vector3(0f, -43.5f, 0f);
            LookAt(worldPosition + lookOffset);
            
            ModelCharac.capsule.height = 1.2f;
            ModelCharac.capsule.radius = 0.3f;
            ModelCharac.capsule.center = CharacterConstants.CAPSULE_CENTER;

            shadowPlane.transform.localPosition -= _previousShadowDelta;
            graphicObject.transform.Translate(-CharacterConstants.SELECTED_TRANSLATE);
            
            // because of the interraction raycast behaviour (to decide wich direction the character must interract with the element), we need to update the position just before launching EndGrab => which makes an attempt to interact 
            worldPosition = Utils.getWorldPositionFromQuarter((int)_model.position.x, (int)_model.position.y);

            _isSelected = false;
            // The selection flag is cleared before EndGrab.
            EndGrab(objectToUse);

            List<MissionsManager.ObjectiveInfo> objectivesInfo = MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.GRAB_PM);
            if (objectivesInfo != null && objectivesInfo.Count > 0)
            {
                SimpleLog log = new SimpleLog();
                log.AddObjectivesInfoList(objectivesInfo);
                ActionLoggerManager.instance.AddAction(log);
            }
		}
    }

    private void EndGrab(EditableObject elemToUse)
    {
        // The element is remembered only when not grab-sick; ending the animation state then leads
        // to the grab-end handling.
        aiController.EndBehavior(true);
        if (!isGrabSick)
        {
            _endGrabUseElem = elemToUse;
        }
        else
        {
            _endGrabUseElem = null;
        }
        FinishCurrentAnimState();
    }

    /// <summary>
    /// Internal. Triggered when the grab anim ends.
    /// </summary>
    public void OnGrabAnimEnd()
    {
        // The remembered element is used only if item-use interaction is enabled for it, and it is
        // always cleared afterwards along with grab sickness.
        bool eAvailable = InteractionManager.Instance.IsEnabled(_endGrabUseElem, InteractionsModel.Type.ItemUse);
        if (eAvailable)
        {
            UseElement(_endGrabUseElem, _isOnGrab: true);
        }
        _endGrabUseElem = null;
        isGrabSick = false;
    }

    #endregion

    #region PlayerDestroy
    protected override void OnDestroy()
    {
        // Set first so SetAnimState refuses to add new components during teardown.
        m_isBeingDestroyed = true;
        // sinon il y aura un appel sur destroy de ce Player
        if (PlayerInfo != null && PlayerInfo.perfectMan == this)
        {
            PlayerInfo.perfectMan = null;
        }

        // Every loader component on this object is stopped, including untracked ones such as the
        // skin loaders.
        ObjectLoader[] ol = GetComponents<ObjectLoader>();
        foreach (ObjectLoader item in ol)
        {
            item.Stop();
        }

        Destroy(_modelCharac);
        Destroy(_modelScene);

        Destroy(_meshAccessory);
        // Hair and the textures are destroyed with asset destruction allowed.
        DestroyImmediate(_meshHair, true);
        Destroy(_meshHat);

        DestroyImmediate(_texHat, true);
        DestroyImmediate(_texHair, true);
        DestroyImmediate(_texAccessory, true);

        if (_currentAnimState != null)
        {
            _currentAnimState.AskEnd(true);
            _currentAnimState = null;
        }

        foreach (PopObject po in _currentListToPop)
        {
            if (po != null)
            {
                Destroy(po.gameObject);
            }
        }


        // The base cleanup runs last, after this class's resources are released.
        base.OnDestroy();
    }
    #endregion

    #region sick actions 
    #region clean

    public void CompleteClean(bool bSendWs = true)
    { 
        // Fills cleanness to its maximum.
        _playerInfo.SetGauge(GDConst.GAUGES.CLEANNESS, (int)_playerInfo.GetGaugeMax(GDConst.GAUGES.CLEANNESS), 0, bSendWs);
    }

    public void PartialClean(bool bSendWs = true)
    { 
        //on ne passe juste au dessus de la valeur limite
        if (_playerInfo.GetGauge(GDConst.GAUGES.CLEANNESS) <= gdModel.dirtyHairBeard_cleanGaugeValue)
        {
            // Sets cleanness just above the hair threshold, and only when at or below it: a
            // threshold of 40 gives 41, which SetDirtyHairBeard's greater-than test treats as
            // clean.
            _playerInfo.SetGauge(GDConst.GAUGES.CLEANNESS, gdModel.dirtyHairBeard_cleanGaugeValue + 1, 0, bSendWs);
        }
    }
    #endregion
    #endregion sick actions
    #region Apparence update functions

    public RenderTexture GetRenderTexture()
    {
        // The cast gives null if the plane's main texture is not a RenderTexture.
        return graphicObject.GetComponent<Renderer>().material.GetTexture("_MainTex") as RenderTexture;
    }

    public void GoOut()
    {

    }

    public void BackHome()
    {

    }
    #endregion

    public void StabilizeShadow()
    {
        // The first call adds the stabilizer, and later calls freeze the shadow at its current
        // place.
        ShadowStabilizer s = shadowPlane.GetComponent<ShadowStabilizer>();
        if (s == null)
        {
            shadowPlane.AddComponent<ShadowStabilizer>();
        }
        else
        {
            s.StabilizeAtCurrent();
        }
    }
	#region Interface avec R@B
	public bool CanUseElem(uint activityId, Element elem)
	{
		// Every use check returns false when no player is bound, and otherwise delegates to the
		// PlayerModel.
		if (_playerInfo == null)
		{
			return false;
		}
		
		return _playerInfo.CanUseElem(activityId, elem);
	}
	
    public bool CanUseElem(Element elem)
    {
        if (_playerInfo == null)
        {
            return false;
        }

        return _playerInfo.CanUseElem(elem);
    }

	public bool CanUseItem(ItemModel itemModel)
	{
		// This overload does not check the item; any bound player gets true.
		if (_playerInfo == null)
		{
			return false;
		}
		
		return true;
	}
	
	public bool CanUseItemId(uint _itemId)
	{
		if (_playerInfo == null)
		{
			return false;
		}
		
		return _playerInfo.CanUseItemId(_itemId);
	}

	public bool CanUseItem(uint activityId, ItemModel itemModel)
	{
		if (_playerInfo == null)
		{
			return false;
		}
		
		return _playerInfo.CanUseItem(activityId, itemModel);
	}
	
	public bool CanUseItemId(uint activityId, uint _itemId)
	{
		if (_playerInfo == null)
		{
			return false;
		}
		
		return _playerInfo.CanUseItemId(activityId, _itemId);
	}
	#endregion

	#region QUARTER
	public override void OnQuarterChange(Quarter quarter)
	{
		// check is on visible quarter
		if (isVisible())
		{
			// check if character is on a cliff => just lift him up but do not walk to him
			if (quarter != null && quarter != null && (quarter.walkable != true))
			{
                // On a non-walkable quarter the character is lifted to the closest walkable one
                // and plays the angry tag; the AI is interrupted only when not grabbed.
                Quarter q = Main.Instance.grid.GetClosestWalkableQuarter(position);

				if (aiController != null && !_isSelected)
				{
					aiController.EndBehavior(true);
				}

				if (q != null)
				{
                    SetOnQuarter(q);
				}

				if (aiController != null && !_isSelected)
				{
                    aiController.PlayAnimTag(GDModel.instance.animAngry_Tag, true);
                }
			}
		}
	}
	
	public override void OnQuarterAdd(Quarter quarter)
	{
        // Each quarter is added once and then triggers the quarter check.
        if (quarter != null && !quarterList.Contains(quarter))
        {
			quarterList.Add(quarter);
			OnQuarterChange(quarter);
		} 
	}
	
	public override void OnQuarterRemove(Quarter quarter)
	{
		if (quarter != null && quarterList.Contains(quarter))
		{
			quarterList.Remove(quarter);
        }
    }

    public GroundElement GetGroundTarget()
    {
        // The target is only read while moving under a player command; the running state is then a
        // MoveAnimState.
        if (_currentAnimState != null && isMoving && aiController != null && aiController.currentBehavior != null && aiController.currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.PLAYER_COMMAND)
        {
            return ((MoveAnimState)_currentAnimState).getTargetGround();
        }
		return null;
    }
    
    public bool SetInHurry()
    {
        // Hurry is set only on a command-driven move and reports whether it was applied.
        if (_currentAnimState != null && isMoving && aiController != null && aiController.currentBehavior != null && aiController.currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.PLAYER_COMMAND)
        {
            ((MoveAnimState)_currentAnimState).isInHurry = true;
            return true;
        }
        return false;
    }

    public override bool IsQuarterValidForElem(Quarter quarter)
    {
		// A quarter is valid when visible, walkable and in a room whose status is COMPLETE; a
		// missing room counts as invalid.
		if (quarter != null && quarter.IsVisible && quarter.walkable)
		{
            Room r = null;
            if (Main.Instance != null)
            {
                r = Main.Instance.GetRoom(quarter.roomId);
                    
            }
            if (r != null)
            {
                return r.Status == Room.RoomStatus.COMPLETE;
            }
            
            return false;
        }
		return false;
    }

    public override void SetOnQuarter(Quarter quarter, bool updateWorldPos = true)
    {
        // An invalid quarter keeps the element on its current grid position; when grabbed over
        // nothing or a hidden quarter, the world position is refreshed and the start position is
        // kept if still valid.
        if (!IsQuarterValidForElem(quarter))
        {
            if (_model != null)
            {
                test = true;
                Vector2 initposition = _model.position;

                if (_isSelected)
                {
                    if ((quarter == null) || (!(quarter.IsVisible)))
                    {
                        updateWorldPos = true;
                    }
                }

                RefreshPositionOnQuarter(updateWorldPos);

                if (_isSelected)
                {
                    if ((quarter == null) || (!(quarter.IsVisible)))
                    {
                        Quarter _q = Main.Instance.grid.GetQuarterAt(initposition);
                        if (IsQuarterValidForElem(_q))
                        {
                            _model.position = initposition;
                        }
                        else
                        {
                            _q = null;
                        }

                    }
                }
                test = false;
            }
        }
        else
        {
            if (updateWorldPos)
            {
                worldPosition = quarter.worldPosition;
            }
            // A valid quarter moves the world position, unless told not to, and the grid position.
            SetPosition(quarter.position, false, false);
        }
    }
	#endregion

    public void ManageChangeElem()
    {
        // Forwards element changes to the running activity.
        if (activityController != null && activityController.currentActivity != null && activityController.OnChangeElem())
        {
            return;
        }
    }

    /// <summary>
    /// One queued meal from PrepareToEat with its send flag.
    /// </summary>
    private struct ToEatElement
    {
        public ElementModel foodToEat;
        public bool sendAction;

        public ToEatElement(ElementModel food, bool toSend)
        {
            foodToEat = food;
            sendAction = toSend;
        }
    }

    public struct AdditionalInfo
    {
        /// <summary>
        /// Passed to setBoostSkill together with isUseLove.
        /// </summary>
        public int fromShop;
        public bool isUseLove;
        // Id of the catch the food came from (0 = none).
        public int catchId;
    }

    /// <summary>
    /// A gain pop held back until the activity ends, with its original position.
    /// </summary>
    private struct GainWait
    {
        public CharacterConstants.TYPE_GAINS gainsIndex;
        public int gainValue;
        public Vector3 position;
    }

    /// <summary>
    /// Created in SetCharacter and emptied by ShowStandByNotificationAndPop.
    /// </summary>
    private List<GainWait> m_listGainWaiting;

    /// <summary>
    /// A gauge notification held back until the activity ends.
    /// </summary>
    private struct GaugeNotificationWait
    {
        public GDConst.GAUGES gaugeIndex;
        public int gaugeValue;
        public bool sendWs;
    }
    private List<GaugeNotificationWait> m_listGaugeNotificationWaiting;

    /// <summary>
    /// Layers of popups showing the character: the GUI popup layer (11), and the scissored scroll layer
    /// (18) of shop buttons; the GUI pick ray tests both.
    /// </summary>
    public enum CHARACTER_LAYER
    {
        POPUP_CHARACTER = 11,
        POPUP_SHOP_BUTTON = 18,
    }

    public enum InterfaceAnimState
    {
        Default = 0,
        SICK = 1,
        DISASTER = 2,
    }

    /// <summary>
    /// Gestion du "grab"
    /// </summary>
    #region Grab
	public bool isGrabSick
	{
		// Reads the grab-sick flag directly.
		get {
			return _isGrabSick;
		}

		set {
			// The skin is recolored only on a real change, but the timer restarts on every true
			// assignment, even when already sick.
			if(value != _isGrabSick)
			{
				_isGrabSick = value;
                UpdateSickSkinColor();
            }
			if(_isGrabSick)
			{
				_grabSickTimer = GDModel.instance.grabSickDuration;
			}
		}
	}

	public void AddGrabForce(Vector3 force)
	{
		if(_modelCharac.rigidbody != null && _isSelected)
		{
            // Forces longer than 100 (squared above 10000) are scaled to length 100: (300, 400, 0)
            // becomes (60, 80, 0).
            if (force.sqrMagnitude > 10000)
            {
                force.Normalize();
                force *= 100;
            }
			// The reversed force, times 130, is applied at world point (0, -1, 0).
			_modelCharac.rigidbody.AddForceAtPosition(-force*130, new Vector3(0, -1, 0));

            // The recorded magnitude is after clamping, so at most 100 when clamping happened.
            _lastGrabForce = force.magnitude;
		}
	}

	public void UpdateGrab()
	{
		// Force history, panic and sickness are only tracked while grabbed.
		if(_isSelected)
		{
			// We use the game time because grab can interfere with game time but not with game delta time.
			float currentTime = Main.Instance.gameTime;

            // Only forces above 45 count as shaking.
            if(_lastGrabForce > 45)
            {
                _grabForcesQueue.Enqueue(_lastGrabForce);
                _grabForcesTimeQueue.Enqueue(currentTime);
            }
            _lastGrabForce = 0;

            // Then we drop too old force behaviour
            bool bPerform = true;
            // Entries are in time order, so dropping stops at the first one within 3 time units.
            while (bPerform && _grabForcesTimeQueue.Count > 0)
            {
                bPerform = false;
                float behaviourTime = _grabForcesTimeQueue.Peek();
                if (currentTime - behaviourTime > 3)
                {
                    _grabForcesTimeQueue.Dequeue();
                    _grabForcesQueue.Dequeue();
                    bPerform = true;
                }
            }

			// More than 10 recent forces panic; fewer than 10 calm down and reset the panic timer;
			// exactly 10 keeps the previous state.
			if(_grabForcesQueue.Count > 10)
			{
				isGrabPanic = true;
			}
			else if(_grabForcesQueue.Count < 10)
			{
				isGrabPanic = false;
				_grabPanicTimer = 0;
			}

			// Manage sick state changes for MPM.
			if(isGrabSick)
			{
				// Sickness wears off with game delta time while grabbed.
				_grabSickTimer -= Main.Instance.gameDeltaTime;
				if(_grabSickTimer <= 0)
				{
					isGrabSick = false;
				}
			}

			if(isGrabPanic)
			{
				// Panic lasting grabSickTime makes the character sick, and the setter restarts the
				// sick timer each frame while panic continues.
				_grabPanicTimer += Main.Instance.gameDeltaTime;
				if(_grabPanicTimer >= gdModel.grabSickTime)
				{
					isGrabSick = true;
				}
			}
		}
	}
	#endregion

	#region hide perfectclothes
	/// <summary>
	/// REM pour les activitées qui demandent d'enlever le cloth needed
	/// </summary>   
    public void ShowClothType(CharacterConstants.CLOTH_TYPE clothType, bool show)
	{
		// Shows or hides one cloth type. Hats and glasses are worn or removed without saving; top,
		// pants and shoes are hidden only when they are not the owned default. One burst FX plays
		// per frame when something visible changed.
		bool bModelModif = false;
		bool bDirty = false;
		bool bCheckType = false;
        // While bandaged the hat flag stays frozen.
        if(clothType != CharacterConstants.CLOTH_TYPE.HAT || !_bHurt) {
		    if (_clothTypeEnableArray[(int)clothType] != show)
		    {
			    _clothTypeEnableArray[(int)clothType] = show;
                bDirty = true;
		    }
		}

		uint ItemId = 0;
		ElementModel elemCloth =null;
		// Without a model only the flag changes.
		if (_modelCharac != null)
        {
			switch (clothType)
			{
				case CharacterConstants.CLOTH_TYPE.HAT:
                if(!_bHurt) {
				    ItemId = (uint)ItemModel.ItemType.HAT_TYPE;
				    if (_playerInfo.currentClothesSets.ContainsKey(ItemId))
				    {
					    if (show)
					    {
						    WearHat(_playerInfo.GetWardrobeElemId(_playerInfo.currentClothesSets[ItemId]), false, false);
					    }
					    else 
					    {
						    WearHat(null, false, false);
					    }
					    bModelModif = true;
				    }
				}
				    break;
				case CharacterConstants.CLOTH_TYPE.GLASSES:
				    ItemId = (uint)ItemModel.ItemType.ACCESSORY_HEAD;
				    if (_playerInfo.currentClothesSets.ContainsKey(ItemId))
				    {
					    if (show)
					    {
						WearGlasses(_playerInfo.GetWardrobeElemId(_playerInfo.currentClothesSets[ItemId]), false, false);
					    }
					    else 
					    {
						    WearGlasses(null, false, false);
						}
					    bModelModif = true;
				    }
				    break;
				case CharacterConstants.CLOTH_TYPE.TOP:
					ItemId = (uint)ItemModel.ItemType.CLOTH_OBJECT_TOP;
					elemCloth = _playerInfo.GetWardrobeClothbyItemId((uint)gdModel.defaultTop);
					bCheckType = true;
					break;
				case CharacterConstants.CLOTH_TYPE.PANTS:
				case CharacterConstants.CLOTH_TYPE.SHORT:
					ItemId = (uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS;
					elemCloth = _playerInfo.GetWardrobeClothbyItemId((uint)gdModel.defaultPants);
					bCheckType = true;
					break;
				case CharacterConstants.CLOTH_TYPE.SHOES:
				    ItemId = (uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES;
					elemCloth = _playerInfo.GetWardrobeClothbyItemId((uint)gdModel.defaultShoes);
					bCheckType = true;
					break;
			}
        }

		if (bCheckType && _playerInfo.currentClothesSets.ContainsKey(ItemId))
		{
			ElementModel currentElemCloth = _playerInfo.GetWardrobeElemId(_playerInfo.currentClothesSets[ItemId]);
			if (currentElemCloth != null)
			{
				// Default clothes are never hidden; only pieces other than the owned default are
				// swapped out.
				if (elemCloth == null || currentElemCloth.id != elemCloth.id)
				{
					if (show)
					{
						WearCloth(_playerInfo.GetWardrobeElemId(_playerInfo.currentClothesSets[ItemId]), false, false);
					}
					else
					{
						RemoveClothSetType(ItemId, false, false);
					}
					bModelModif = true;
				}
			}
		}
		
		// The flag is cleared at the start of each Update, so ShowAllClothType changing several
		// types in one frame plays a single burst.
		if(bDirty && bModelModif 
		   && !isChangeVisibleClothFX	//is not in an other FX already created (see isChangeVisibleClothFX implementation to know why)
		   && fx != null				//on a le fx
        )
		{
			isChangeVisibleClothFX = true;
			Vector3 position = Vector3.zero;
			// A selected character is offset, so the burst follows the shifted plane, 10 closer in
			// z.
			if(isSelected)
			{
				position = CharacterConstants.SELECTED_TRANSLATE;
			}
			position.z += -10;
            Main.Instance.PlayFxOnElem("FX/FX_FX_GEN_mc_burst", this, position.x, position.y, position.z);
		}
	}

    /// <summary>
    /// Montre ou cache tous les vetements suivant la valeur du parametre 
    /// </summary> 
    /// <param name="show"></param>
	public void ShowAllClothType(bool show)
	{
		// Skipped without a model or during destruction.
		if (_modelCharac == null || m_isBeingDestroyed)
		{
			return;
		}
		foreach (CharacterConstants.CLOTH_TYPE type in System.Enum.GetValues(typeof(CharacterConstants.CLOTH_TYPE)))
		{
			ShowClothType(type, show);
		}
	}

    /// <summary>
    /// Rafraichie les vetements suivant le userData::ClothTypeVisible
    /// </summary>
	public void RefreshClothTypeVisible()
	{
		if (_modelCharac == null)
		{
			return;
		}
		// Reapplies the stored flags, for example after WearCurrentClothesSets.
		foreach (CharacterConstants.CLOTH_TYPE type in System.Enum.GetValues(typeof(CharacterConstants.CLOTH_TYPE)))
		{
			ShowClothType(type, _clothTypeEnableArray[(int)type]);
		}
	}
	#endregion
	#region Energy
	public void AskForEnergy()
	{
		// Only the main player is checked; the coroutine waits 3 seconds before looking.
		if(_playerInfo != null && _playerInfo.isMainPlayer)
		{
			StopCoroutine("AskForEnergyCoroutine");
			StartCoroutine(AskForEnergyCoroutine());
		}
	}
	
	private IEnumerator AskForEnergyCoroutine()
	{
		yield return new WaitForSeconds(3);
		// Opens the popup only when energy is exactly 0 and the tutorial is not running.
		if(_playerInfo.GetGauge(GDConst.GAUGES.ENERGY) == 0 && !_playerInfo.IsTutorial())
		{
			PopupManager.instance.OpenPopup("popup_no_energy");
		}
	}

    public void LookForEatFood(ItemModel _itemFood)
    {
        // Edible items at home only: the AI gets an eat activity carrying the wanted item.
        if (_itemFood != null && _itemFood.isEdible && !Main.Instance.IsFriendPlace)
        {
            //on recherche la bouffe JUSQU A CE QU'UN ELEMENT COMMUN AVEC CE TYPE SOIT TROUVE
            List<ActivityConsequenceParam> activityEatParams = new List<ActivityConsequenceParam>();
            FoodInfosActivityParam foodinfo = new FoodInfosActivityParam();
            foodinfo.m_itemWanted = _itemFood;
            activityEatParams.Add(foodinfo);
            Activity activity = new Activity((uint)WSConst.ACTIVITY.ACTIVITY_EAT);
            activity.isPMAction = true;
            activity.usePM = true;
            activity.productID = 0;
            activity.AddParamList(activityEatParams);
            activity.breakType = WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN;
            // The next behavior is set before ending the current one, so the eat activity follows.
            aiController.SetNextBehavior(BehaviorModel.BEHAVIORS.DO_SOMETHING, activity);
            aiController.EndBehavior(true);
        }
    }
	#endregion

	#region Utilitaire de SceneMpm
    /// <summary>
    /// Est-il grabbé ?
    /// </summary>
    /// <returns></returns>
    public bool IsGrabbed()
	{
        // False when there is no AI controller.
        bool isGrab = false;
		if (aiController != null)
		{
            isGrab = aiController.IsGrabbed();
        }

		return isGrab;
	}

	//GETTER : position du fx au niveau de la bouche 
	public Vector3 GetCurrentFXOffset(bool _isInFront = false)
	{
		// Starts at the head dummy; in-front callers get z -1. The y offset is -50 while painting
		// and -130 otherwise.
		Vector3 offset = _modelCharac.GetDummyHeadPosition();
		if (_isInFront)
        {
            offset.z = -1;
        }

        //décalage en y différent pour l'activité peinture
        if (activityController != null && activityController.currentActivity != null && activityController.currentActivity.Id == (uint)WSConst.ACTIVITY.ACTIVITY_PAINT)
        {
			offset.y += -50f;
		}
		else
		{
			offset.y += -130f;
		}

		return offset;
	}
	#endregion
}
