/*
 * Handles a grid-placed object that the player can select, move and rotate. SetElement sizes the
 * zone arrays, works out the footprint and starts loading the graphic. Assigning graphicObject
 * then runs Init, which caches the over and under layer clips by quality and dust, and keeps a
 * copy of their local positions. In edition mode, a container of tinted diamond tiles follows the
 * footprint, and checkEditionZone colours each tile by room, free space and storage. The z-layer
 * methods shift the cached clips in depth and ReinitZ puts them back. Most layer methods expect
 * Init to have filled the arrays first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MelviFen.Unity;

public abstract class EditableObject: Element {

    /// <summary>
    /// Added with transform.Translate in the worldPosition setter while in edition mode, lifting
    /// the object 60 units on y above its cell.
    /// </summary>
    protected Vector3 ELEVATION_EDITION = new Vector3(0f, 60f, 0f);
    
    protected const int MAX_OBJECT_SIZE = 10;
    public const float DECAL_LAYER = 0.5f;
    public const float DECAL_OFFSETMULTIPLY = 2f;

    /// <summary>
    /// Added to the graphic object in Init. While it is null, highlight reads false and ignores
    /// writes.
    /// </summary>
    ObjectHighlighter _objectHighlighter;
    /// <summary>
    /// The UMovieClip found under the "layer_item" layer, or null when there is none. Inner state
    /// queries and the out-of-order switch go through it.
    /// </summary>
    UMovieClip _innerMovieClip;

    /// <summary>
    /// Read through editionMode. It decides which position IsOutGrid checks, whether worldPosition
    /// lifts the object and whether UpdateZoneObject rebuilds the tiles.
    /// </summary>
    protected bool m_editionMode;
    protected bool _rotationMode;	// true if we are rotating (not in edition mode -> because we need to create the edition zone)
    protected float _posZ;
    protected GameObject _occupancyObject;
    /// <summary>
    /// Quarter coordinates covered by the footprint; cell [i,j] holds _currentZonePosition + (i,j).
    /// Allocated as a square of the larger side in SetElement.
    /// </summary>
    protected Vector2[,] _occupancyZone;
    /// <summary>
    /// True only between CreateOccupancyZone and DestroyOccupancyZone; checkEditionZone returns
    /// false while it is false.
    /// </summary>
    protected bool _occupancyZoneCreated = false;
    /// <summary>
    /// Origin cell of the footprint, as given to the last ComputeZone call.
    /// </summary>
    protected Vector2 _currentZonePosition;
    /// <summary>
    /// Set inside checkEditionZone when a cell touches the fridge or cave; every completed pass
    /// clears it again.
    /// </summary>
    protected bool _readyToStore;
    protected bool _externalReadyToStore;

    /// <summary>
    /// Inner state name saved on entering out-of-order, to be restored on leaving.
    /// </summary>
    protected string _outOfOrderPreviousState = string.Empty;
    
    /// <summary>
    /// Per cell, the tile GameObject and its quarter coordinates. Keys stay null until
    /// CreateOccupancyZone builds the tiles.
    /// </summary>
    protected KeyValuePair<GameObject, Vector2>[,] _editionZone;

    protected UMovieClipBase[] _overLayerGood;      // base elements (always visible)
    protected UMovieClipBase[] _overLayerMedium;    // element of medium quality
    protected UMovieClipBase[] _overLayerBad;       // element of bad quality
    protected UMovieClipBase[] _overLayerDust;      // element of dust

    protected Vector3[] _posOverLayerGood;      // base elements (always visible)
    protected Vector3[] _posOverLayerMedium;    // element of medium quality
    protected Vector3[] _posOverLayerBad;       // element of bad quality
    protected Vector3[] _posOverLayerDust;      // element of dust

    protected UMovieClipBase[] _underLayerGood;      // base elements (always visible)
    protected UMovieClipBase[] _underLayerMedium;    // element of medium quality
    protected UMovieClipBase[] _underLayerBad;       // element of bad quality
    protected UMovieClipBase[] _underLayerDust;      // element of dust

    protected Vector3[] _posUnderLayerGood;      // base elements (always visible)
    protected Vector3[] _posUnderLayerMedium;    // element of medium quality
    protected Vector3[] _posUnderLayerBad;       // element of bad quality
    protected Vector3[] _posUnderLayerDust;      // element of dust

    /// <summary>
    /// Reentrancy flag shared by SetArround, SetBehind, SetFrontOf and ReinitZ. ReinitZ calls
    /// linked objects that may call back into this one.
    /// </summary>
    protected bool _isZLayerChange = false;

    /// <summary>
    /// True only right after checkEditionZone found the storage element under the footprint, and
    /// only for a stockable item that has already been bought.
    /// </summary>
    public bool externalReadyToStore { get { return _externalReadyToStore && itemModel.stockable && !_model.yetToBuy; } }
    /// <summary>
    /// Resets the edit flags, allocates the zone arrays, lets the base class set up the element,
    /// computes the footprint, then asks ResUtils to load the graphic.
    /// </summary>
    public override void SetElement(uint id, ElementModel model, Transform parent, ResParam bundleLoader, params object[] parameters)
    {
        // Stays false until Init finishes, so showDust does nothing before the layers are cached.
        m_initialized = false;

        _occupancyZoneCreated = false;
        _rotationMode = false;

        // Square edge of at least 1: width 2 and height 3 give a 3×3 array, and width 0 and height
        // 0 give 1×1. A later rotation can swap width and height and still fit inside.
        int EDGE = (int)Mathf.Max(new float[] {(float)model.width, (float) model.height, 1f});
        _editionZone = new KeyValuePair<GameObject, Vector2>[EDGE, EDGE ];
        _occupancyZone = new Vector2[EDGE, EDGE];

        // Call parent
        base.SetElement(id, model, parent, bundleLoader, parameters);

        // A model still at DEFAULT_POS has no placement, so the footprint starts at (0,0).
        ComputeZone(model.position == DEFAULT_POS ? new Vector2() : model.position);

        // manage loading
        CallBackLoad loadCompleteCB = null;
        CallBackLoad loadErrorCB = null;

        // Callbacks are attached only when the default bounding box at worldPosition is inside the
        // main camera frustum; otherwise LoadResource gets null for both.
        if (CanBeSeeByCamera(GeometryUtility.CalculateFrustumPlanes(Camera.main)))
        {
            loadErrorCB = new CallBackLoad(OnLoadError);
            loadCompleteCB = new CallBackLoad(OnLoadComplete);
        }
		// With no bundle loader, nothing is requested here.
		if (bundleLoader != null)
        {
            ResUtils.LoadResource(bundleLoader, gameObject, loadCompleteCB, loadErrorCB);
        }
    }

    protected override void OnDestroy()
    {
        // Unregisters from Main before the zone tiles and the base object go away.
        if (Main.Instance != null)
            Main.Instance.RemoveElement(this);

        if (_occupancyZone != null)
            _occupancyZone.Initialize();

        DestroyOccupancyZone();
        base.OnDestroy();
    }

    /// <summary>
    /// Every assignment runs Init again, so a new graphic object gets its layer caches and
    /// highlighter rebuilt.
    /// </summary>
    public override GameObject graphicObject
    {
        get
        {
            return base.graphicObject;
        }
        set
        {
            base.graphicObject = value;
            Init();
        }
    }

    /// <summary>
    /// Returns at once without a movie clip. Otherwise it hides helper layers, applies the model
    /// orientation, sets the render layer, adds colliders, and caches the eight layer groups with
    /// their positions.
    /// </summary>
    void Init()
    {
        if (_movieClip == null)
            return;
        
        hideUnnecessaryLayers();
        SetOrientation(_model.GetOrientation());
        Utils.SetLayerRecursively(gameObject, _layer);
        addColliders();

        // AddComponent runs on each Init, so each new graphic gets its own highlighter.
        _objectHighlighter = graphicObject.AddComponent<ObjectHighlighter>();
        
        _overLayerGood = _movieClip.FindAllByName("layer_a_over");
        _overLayerMedium = _movieClip.FindAllByName("layer_b_over");
        _overLayerBad = _movieClip.FindAllByName("layer_c_over");
        _overLayerDust = _movieClip.FindAllByName("layer_dust_over");

        _underLayerGood = _movieClip.FindAllByName("layer_a");
        _underLayerMedium = _movieClip.FindAllByName("layer_b");
        _underLayerBad = _movieClip.FindAllByName("layer_c");
        _underLayerDust = _movieClip.FindAllByName("layer_dust");

        InitPosLayer(_overLayerGood, out _posOverLayerGood);
        InitPosLayer(_overLayerMedium, out _posOverLayerMedium);
        InitPosLayer(_overLayerBad, out _posOverLayerBad);
        InitPosLayer(_overLayerDust, out _posOverLayerDust);

        InitPosLayer(_underLayerGood, out _posUnderLayerGood);
        InitPosLayer(_underLayerMedium, out _posUnderLayerMedium);
        InitPosLayer(_underLayerBad, out _posUnderLayerBad);
        InitPosLayer(_underLayerDust, out _posUnderLayerDust);

        // A clip with no named quality or dust layers is treated as one "good" under layer. Its
        // own position is stored, so z changes and ReinitZ still act on it.
        if (getNbLayers() == 0)
        {
            _underLayerGood = new UMovieClipBase[1];
            _underLayerGood[0] = _movieClip;

            _posUnderLayerGood = new Vector3[1];
            _posUnderLayerGood[0] = _movieClip.transform.localPosition;
        }
        m_initialized = true;
        // GetLayer result is checked here, as in InitInnerClip; a clip with no
        // "layer_item" layer gets no inner clip.
        UMovieClipLayer layerInnerClip = _movieClip.GetLayer("layer_item");
        _innerMovieClip = layerInnerClip != null ? layerInnerClip.GetComponentInChildren<UMovieClip>() : null;
                
        UpdateUsuryGraph(true);
        UpdateDirtGraph(true);
        Vector3[] points = InteractionPouf;
        Vector2[] pointsQTab = InteractionPoufQuarterTab;
    }

    /// <summary>
    /// Sum of the eight cached arrays. It needs all of them non-null, which Init guarantees.
    /// </summary>
    protected int getNbLayers()
    {
        return _overLayerGood.Length + 
               _overLayerMedium.Length + 
               _overLayerBad.Length + 
               _overLayerDust.Length +
               _underLayerGood.Length +
               _underLayerMedium.Length +
               _underLayerBad.Length +
               _underLayerDust.Length;
    }
    /// <summary>
    /// Copies each clip's local position at Init time. ReinitLayer later restores these values by
    /// index.
    /// </summary>
    protected void InitPosLayer(UMovieClipBase[] layers, out Vector3[] pos)
    {
        pos = new Vector3[layers.Length];
        for (int i = 0; i < layers.Length; ++i)
        {
            Vector3 p = layers[i].transform.localPosition;
            pos[i] = new Vector3(p.x, p.y, p.z);
        }
    }
    /// <summary>
    /// Turns off the renderers of editor-only layers: layer_pose, layer_pose_h1 to layer_pose_h4 (i
    /// runs 1 to 4), layer_zone, layer_behaviour and layer_pouf.
    /// </summary>
    void hideUnnecessaryLayers()
    {
        Utils.SetClipLayerRendererEnabled(_movieClip, "layer_pose", false);
        for (int i = 1; i < 5 ; ++i)
            Utils.SetClipLayerRendererEnabled(_movieClip, "layer_pose_h" + i, false);
        Utils.SetClipLayerRendererEnabled(_movieClip, "layer_zone", false);
        Utils.SetClipLayerRendererEnabled(_movieClip, "layer_behaviour", false);
        Utils.SetClipLayerRendererEnabled(_movieClip, "layer_pouf", false);
    }
    
    
    
    /// <summary>
    /// Always highlights; the parameters panel opens only outside edition mode.
    /// </summary>
    public void selectObject( bool editionMode )
    {
        highlight = true;
        //	set visual effect folowing mode
        if (!editionMode)
        {
            showParams();
        }
    }
    
    public void deselectObject()
    {
        highlight = false;
        hideParams();
    }
    
    /// <summary>
    /// The setter rebuilds the outline on true and removes it on false. Containers get an extra z
    /// of 3 on the highlighter.
    /// </summary>
    public override bool highlight
    {
        get
        {
            bool bRet = false;
            if (_objectHighlighter != null)
                bRet = _objectHighlighter.highlighted;
            return bRet;
        }
        set
        {
            if (_objectHighlighter != null)
            {
                if (value) 
                {
                    _objectHighlighter.createHighlight();
                    if (itemModel.isContainer)
                        _objectHighlighter._hackExtraZ = 3f;
                }
                else _objectHighlighter.destroyHighlight();
            }
        }
    }

    /// <summary>
    /// Entering edition mode for a bought object reports a MOVE_ELEMENT objective and logs any
    /// missions it completes. It then selects the object and loads the asset if it is unloaded.
    /// Every path returns false.
    /// </summary>
    public virtual bool setEditionMode( bool _editionMode)
    {
        if (_editionMode && !m_editionMode && !_model.yetToBuy)
        {
            var missions = MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.MOVE_ELEMENT, _model);
            if (missions != null && missions.Count > 0)
            {
                var moveLog = new SimpleLog();
                moveLog.AddObjectivesInfoList(missions);
                ActionLoggerManager.instance.AddAction(moveLog);
            }
        }

        SetSelected(_editionMode,false);
		
        if(!IsAssetLoaded())
            LoadOrUnloadAsset(true);
        return false;
    }

    /// <summary>
    /// Checks each cell of the width × height footprint. It starts from the current zone position
    /// in edition mode, else from the placed position. For example, width 2 and height 1 at (5,5)
    /// checks (5,5) and (6,5). Any cell without a quarter makes the result true.
    /// </summary>
    public bool IsOutGrid()
    {
        Vector2 posZone;
        bool isOutGrid = false;

		if (m_editionMode)
			posZone = _currentZonePosition;
		else
			posZone = position;
		
		for (int i = 0; i < width; ++i)
		{
			for (int j = 0; j < height; ++j)
			{
            	// if one of the quarter doesn't exist, i'll be out of the grid (in any direction)
            	Quarter quarter = Main.Instance.getQuarterAt(posZone + new Vector2(i, j));
            	if (quarter == null)
            	{
                	isOutGrid = true;
                	break;
            	}
			}
		}

        return isOutGrid;
    }
    
    // move object, return value tells if the position is valide
    public virtual bool move( Vector2 newGroundPosition )
    {
        if (!editionMode)
            return false;

        bool bRet = checkEditionZone(newGroundPosition);
        Vector3 newDstWorldPosition = Utils.getWorldPositionFromQuarter(newGroundPosition);
        Vector3 screenPos = Main.Instance.mainCamera.WorldToScreenPoint(newDstWorldPosition);
        Vector3 pos = GUIManager.Instance.GUICamera.ScreenToWorldPoint(screenPos);

        // The render queue is read before and written back after, so setting worldPosition leaves
        // it as it was.
        float tmpRenderQueue = renderQueue;
        worldPosition = pos;
        renderQueue = tmpRenderQueue;
        Vector3 stateposition = transform.localPosition;
        // The local z is forced to 820 after every move, whatever the conversion produced.
        stateposition.z = 820;
        transform.localPosition = stateposition;
        ResetInteractionPoints();
        return bRet;
    }

    /// <summary>
    /// The getter reads the field directly; the setter goes through the base class.
    /// </summary>
    public override float renderQueue
    {
        get { return _renderQueue; }
        set
        {
            base.renderQueue = value;
        }
    }

    /// <summary>
    /// Turning the highlight off and on rebuilds the outline at the new position.
    /// </summary>
    protected override void ElementHasBeenMoved()
    {
        if(highlight)
        {
            highlight = false;
            highlight = true;
        }

    }

    // return bool -> if it try to go back
    protected virtual bool checkEditionZone(Vector2 checkPosition)
    {
        ComputeZone(checkPosition);
        
        Element otherElementToIntegrate = null;

        // Edible stockable items go to the fridge and other stockable items to the cave; anything
        // else has no storage target.
        if (itemModel.IsStockable() && itemModel.isEdible)
        {
            otherElementToIntegrate = Main.Instance.grid.Fridge;
        }
        else if (itemModel.IsStockable())
        {
            otherElementToIntegrate = Main.Instance.grid.Cave;
        }

        if(!_occupancyZoneCreated)
            return false;

        bool valid = true;

        // uint.MaxValue means no room seen yet. The first cell with a quarter sets the room, and
        // any later cell in a different room turns red (room 4, then room 7, is invalid).
        uint roomID = uint.MaxValue;
        bool objectFreeOnQuarter = false;

        Quarter quarter = null;
        for (int i = 0; i < width; ++i)
        {
            for (int j = 0; j < height; ++j)
            {
                KeyValuePair<GameObject, Vector2> kp = _editionZone[i, j];
                quarter = null;

                // Cells without a tile are skipped.
                if (kp.Key == null)
                    continue;

                if (Main.Instance != null)
                    quarter = Main.Instance.getQuarterAt(kp.Value);
                
                if (quarter != null && roomID == uint.MaxValue)
                {
                    roomID = quarter.roomId;
                }

                if (quarter != null)
                {
                    // Ground-posable items need the quarter's ground-deco space free; other items
                    // need its normal object space free.
                    if (_model.itemModel.posableOnGround)
                    {
                        objectFreeOnQuarter = quarter.GroundDecoObjectFree;
                    }
                    else
                    {
                        objectFreeOnQuarter = quarter.NormalObjectFree;
                    }
                }

                // The first time a bought stockable item overlaps its storage element, it sets
                // _readyToStore and calls itself again. The inner pass paints every tile in store
                // colour and then clears both flags. Because of that, _externalReadyToStore is set
                // after the recursive call, and false is returned.
                if (itemModel.IsStockable() && !_model.yetToBuy)
                if (!_readyToStore && otherElementToIntegrate != null && quarter != null && quarter.ListElementOnQuarter.Contains(otherElementToIntegrate))
                {
                    // if we just arrived on the storecontroller zone, reload all zones to set the string zone color
                    _readyToStore = true;
                    checkEditionZone(checkPosition);
                    _externalReadyToStore = true;
                    return false;
                }

                if (_readyToStore)
                {
                    kp.Key.renderer.material.color = Const.STORE_ZONE_COLOR;
                    valid = false;
                }
                else if (quarter == null || ((roomID != uint.MaxValue && roomID != quarter.roomId) || !(IsPositionInCompleteRoom(kp.Value) && objectFreeOnQuarter)))
                {
                    kp.Key.renderer.material.color = Const.WRONG_ZONE_COLOR;
                    valid = false;
                }
                else
                {
                    kp.Key.renderer.material.color = Const.GOOD_ZONE_COLOR;
                }
            }
        }
        // Cleared at the end so the next call starts without store state. Only the early return
        // above leaves _externalReadyToStore true.
        _readyToStore = false;
        _externalReadyToStore = false;
        return valid;
    }

    /// <summary>
    /// Paints every footprint tile in store colour and does nothing when passed false. The tiles
    /// must exist, since each Key is dereferenced.
    /// </summary>
    protected void SetStoreZone(bool storeZone = true)
    {
        if (!storeZone)
            return;

        for (int i = 0; i < width; ++i)
        {
            for (int j = 0; j < height; ++j)
            {
                KeyValuePair<GameObject, Vector2> kp = _editionZone[i, j];
                kp.Key.renderer.material.color = Const.STORE_ZONE_COLOR;
            }
        }
    }

    /// <summary>
    /// Moves the footprint origin and rewrites both arrays with origin + (i,j), keeping any
    /// existing tiles. For example, position (3,4), width 2 and height 1 give cells (3,4) and
    /// (4,4). Entries outside width × height are left as they were.
    /// </summary>
    public virtual void ComputeZone(Vector2 position)
    {
        _currentZonePosition = position;
        for (int i = 0; i < width; ++i)
        {
            for (int j = 0; j < height; ++j)
            {
                _occupancyZone[i, j] = _currentZonePosition + new Vector2(i, j);
                GameObject go = _editionZone[i, j].Key;
                _editionZone[i, j] = new KeyValuePair<GameObject, Vector2>(go, _currentZonePosition + new Vector2(i, j));
            }
        }
    }

    /// <summary>
    /// Rebuilds the tile container from scratch at _currentZonePosition: one diamond per footprint
    /// cell, parented under the game scene.
    /// </summary>
    protected void CreateOccupancyZone()
    {     
        DestroyOccupancyZone();
        ComputeZone(_currentZonePosition);

        _occupancyObject = new GameObject("Occupation Zone");
        _occupancyObject.transform.parent = Main.Instance.parentGameScene;

        // The container still sits at the world origin here. So these world positions act as
        // offsets from the first cell, and setOccupationZonePosition later moves the whole group.
        Vector3 origin = new Vector3();

        bool isOrigin = true;

        int sqr = 0;

        for (int i = 0; i < width; ++i)
        {
            for (int j = 0; j < height; ++j)
            {
                Vector2 pos = _occupancyZone[i, j];
                Vector3 pos3 = Utils.getWorldPositionFromQuarter(pos);
                ++sqr;
                GameObject zone = CreateQuarterZone(pos3);

                if (isOrigin)
                {
                    origin = pos3;
                    zone.transform.parent = _occupancyObject.transform;
                    Vector3 newPos = Vector3.zero;
                    newPos.z = 0.0f;
				
                    zone.transform.position = newPos;
                    isOrigin = false;
                }
                else
                {
                    zone.transform.parent = _occupancyObject.transform;
                    Vector3 dpos = pos3 - origin;
                    dpos.z = 0;
                    zone.transform.position = dpos;
                }
			
                _editionZone[i, j] = new KeyValuePair<GameObject, Vector2>(zone, pos);
            }
        }            
        Utils.SetLayerRecursively(_occupancyObject, 9);
        setOccupationZonePosition(_currentZonePosition);
        _occupancyZoneCreated = true;
    }

    /// <summary>
    /// Does nothing before the container exists. Otherwise it moves the container to the world
    /// position of the given cell, with z fixed at -20000.
    /// </summary>
    public void setOccupationZonePosition(Vector2 zonePosition )
    {
        if (_occupancyObject == null)
            return;

        Vector3 dpos = Utils.getWorldPositionFromQuarter(zonePosition);
        dpos.z = -20000f;
        _occupancyObject.transform.position = dpos;
    }

    /// <summary>
    /// Builds a flat diamond mesh. The left and right points are at ±43.5 on x and the bottom and
    /// top points at ±21.75 on y, so it is 87 wide and 43.5 high. Triangles 0-1-2 and 0-3-1 share
    /// the horizontal diagonal, and the normals face -z.
    /// </summary>
    protected GameObject CreateQuarterZone(Vector3 position)
    {
        Mesh mesh = new Mesh();
        Vector3[] vertices = new Vector3[4];
        vertices[0] = new Vector3(-43.5f, 0, 0);
        vertices[1] = new Vector3(43.5f, 0, 0);
        vertices[2] = new Vector3(0, -21.75f, 0);
        vertices[3] = new Vector3(0, 21.75f, 0);
    
        mesh.vertices = vertices;

        int[] triangles = new int[6];
        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;
        triangles[3] = 0;
        triangles[4] = 3;
        triangles[5] = 1;
        mesh.triangles = triangles;

        Vector3[] normals = new Vector3[4];
        normals[0] = -Vector3.forward;
        normals[1] = -Vector3.forward;
        normals[2] = -Vector3.forward;
        normals[3] = -Vector3.forward;
        mesh.normals = normals;

        Vector2[] uv = new Vector2[4];
        uv[0] = new Vector2(0, 0);
        uv[1] = new Vector2(1, 0);
        uv[2] = new Vector2(0, 1);
        uv[3] = new Vector2(1, 1);
        mesh.uv = uv;

        mesh.RecalculateBounds();

        GameObject zoneObject = new GameObject("zoneQuarter");
        zoneObject.tag = "Zone";
        MeshFilter filter = zoneObject.AddComponent<MeshFilter>();
        filter.mesh = mesh;

        MeshRenderer meshRenderer = zoneObject.AddComponent<MeshRenderer>();
        // Each tile gets its own material, so checkEditionZone can tint tiles one by one; it
        // starts as the good colour.
        meshRenderer.material = new Material(Shader.Find("MovieClip/MCDefault"));
        meshRenderer.material.color = Const.GOOD_ZONE_COLOR;

        return zoneObject;
    }
    
    /// <summary>
    /// Destroys the container, and its tiles with it, then clears the created flag so
    /// checkEditionZone returns false until the zone is rebuilt.
    /// </summary>
    protected void DestroyOccupancyZone()
    {
        if (_occupancyObject != null)
        {
            GameObject.Destroy(_occupancyObject);
        }
        _occupancyZoneCreated = false;
    }

    /// <summary>
    /// Does nothing unless the clip has more than one state. It reports a TURN_ELEMENT objective,
    /// then steps to the next state with wrap-around. With 4 states and current state 3, Repeat(4,
    /// 4) gives 0.
    /// </summary>
    public virtual void rotate()
    {
        if (_movieClip != null && _movieClip.states.Length > 1)
        {
            var missions = MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.TURN_ELEMENT, _model);
            if (missions != null && missions.Count > 0)
            {
                var rotateLog = new SimpleLog();
                rotateLog.AddObjectivesInfoList(missions);
                ActionLoggerManager.instance.AddAction(rotateLog);
            }
            
                int nextState = 0;
            
                nextState = (int)Mathf.Repeat((float)(_movieClip.CurrentState + 1), (float)_movieClip.states.Length);
            
                SetOrientation(_movieClip.states[nextState]);
                UpdateZoneObject();
            
                OnChange();



        }
    }

    // this function is called by the state controller
    public virtual void UpdateZoneObject()
    {
        if (m_editionMode || _rotationMode)
        {
            DestroyOccupancyZone();
            CreateOccupancyZone();
            checkEditionZone(_currentZonePosition);
        }
        ResetInteractionPoints();
        highlight = false;
        highlight = true;

        ShowLayer(_layerFlashVisible);
    }

    /// <summary>
    /// Only after Init. It sets Visible on the under and over dust clips, skipping null entries,
    /// and records the result in _isDirtShown.
    /// </summary>
    protected override void showDust(bool show)
    {
        if (m_initialized)
        {
            foreach (UMovieClipBase mc in _underLayerDust)
            {
                if (mc != null)
                {
                    mc.Visible = show;
                }
            }
            foreach (UMovieClipBase mc in _overLayerDust)
            {
                if (mc != null)
                {
                    mc.Visible = show;
                }
            }
            _isDirtShown = show;
        }
    }

    /// <summary>
    /// A null element is never in front.
    /// </summary>
    private bool IsElemInFront(Element elem)
    {
        if (elem == null)
            return false;

        return IsGridPosInFront(elem.position);
    }

    /// <summary>
    /// True when pos is at or past this footprint's far edge on x, or else on y. With position
    /// (2,3), width 2 and height 1: (4,0) is in front since 2+2≤4, (3,4) is in front since 3+1≤4,
    /// and (3,3) is not.
    /// </summary>
    public bool IsGridPosInFront(Vector2 pos)
    {
        bool ret = false;

        Vector2 gridPos = position;

        if (gridPos.x + width <= pos.x)
            ret = true;
        else if (gridPos.y + height <= pos.y)
            ret = true;
            
        return ret;
    }

    /// <summary>
    /// Uses the other element's world z and grid cell.
    /// </summary>
    public virtual void SetArround(Element elem)
    {
        if (elem == null)
            return;

        SetArround(elem.transform.position.z, elem.position);
    }

    /// <summary>
    /// Moves one group of four layer arrays to posZ - zDiff. zDiff is +0.5 when the cell is in
    /// front and -0.5 otherwise, so posZ 10 gives 9.5 or 10.5. InvertlayerArround decides whether
    /// the under group or the over group moves.
    /// </summary>
    public virtual void SetArround(float posZ, Vector2 gridPos)
    {
        if (_isZLayerChange)
            return;

        _isZLayerChange = true;

        bool elemIsInFront = IsGridPosInFront(gridPos);

        float zDiff = 0.5f;
        
        if (!elemIsInFront) zDiff = -zDiff;
        
        if (InvertlayerArround())
        {
            SetZLayer(_underLayerGood, posZ - zDiff);
            SetZLayer(_underLayerMedium, posZ - zDiff);
            SetZLayer(_underLayerBad, posZ - zDiff);
            SetZLayer(_underLayerDust, posZ - zDiff);
        }
        else
        {
            SetZLayer(_overLayerGood, posZ - zDiff);
            SetZLayer(_overLayerMedium, posZ - zDiff);
            SetZLayer(_overLayerBad, posZ - zDiff);
            SetZLayer(_overLayerDust, posZ - zDiff);
        }
        _isZLayerChange = false;
    }

    /// <summary>
    /// Moves all eight groups to posZ - 1; posZ 10 gives 9.
    /// </summary>
    public virtual void SetBehind(float posZ)
    {
        if (_isZLayerChange)
            return;

        _isZLayerChange = true;

        float zDiff = 1.0f;

        SetZLayer(_overLayerGood, posZ - zDiff);
        SetZLayer(_overLayerMedium, posZ - zDiff);
        SetZLayer(_overLayerBad, posZ - zDiff);
        SetZLayer(_overLayerDust, posZ - zDiff);
        
        SetZLayer(_underLayerGood, posZ - zDiff);
        SetZLayer(_underLayerMedium, posZ - zDiff);
        SetZLayer(_underLayerBad, posZ - zDiff);
        SetZLayer(_underLayerDust, posZ - zDiff);

        _isZLayerChange = false;
    }

    /// <summary>
    /// Moves all eight groups to posZ + 1; posZ 10 gives 11.
    /// </summary>
    public virtual void SetFrontOf(float posZ)
    {
        if (_isZLayerChange)
            return;

        _isZLayerChange = true;

        float zDiff = 1.0f;
        
        SetZLayer(_overLayerGood, posZ + zDiff);
        SetZLayer(_overLayerMedium, posZ + zDiff);
        SetZLayer(_overLayerBad, posZ + zDiff);
        SetZLayer(_overLayerDust, posZ + zDiff);
        
        SetZLayer(_underLayerGood, posZ + zDiff);
        SetZLayer(_underLayerMedium, posZ + zDiff);
        SetZLayer(_underLayerBad, posZ + zDiff);
        SetZLayer(_underLayerDust, posZ + zDiff);

        _isZLayerChange = false;
    }

    /// <summary>
    /// The inner clip is looked up again after each orientation change, so it matches the clip now
    /// shown.
    /// </summary>
    protected override void SetOrientation(string state)
    {
        base.SetOrientation(state);
        InitInnerClip();
    }

    void InitInnerClip()
    {
        if (_movieClip != null) 
        {
            UMovieClipLayer movieClipInner = _movieClip.GetLayer("layer_item");
            if (movieClipInner != null) 
            {
                _innerMovieClip = movieClipInner.GetComponentInChildren<UMovieClip>();
            }
            else
            {
                _innerMovieClip = null;
            }
        }
        else
        {
            _innerMovieClip = null;
        }
    }

    /// <summary>
    /// Returns 0 when there is no inner clip, the same value as state 0.
    /// </summary>
    public int InnerState
    {
        get { return (_innerMovieClip == null ? 0 : _innerMovieClip.CurrentState); }
    }

    public string InnerStateName
    {
        get { return (_innerMovieClip == null ? string.Empty : _innerMovieClip.CurrentStateName); }
    }

    /// <summary>
    /// Acts only when the requested flag differs from isOutOfOrder and an inner clip exists.
    /// Enabling saves the current state name and marks out-of-order only if an "out_of_order" state
    /// was found. Disabling restores the saved name only if that switch happened. The base class is
    /// called in every case.
    /// </summary>
    public override void SetOutOfOrder(bool enable)
    {
        Debug.Log("----------------------:");
        Debug.Log("SetOutOfOrder :");
        Debug.Log("enable "+ enable.ToString());
        Debug.Log("isOutOfOrder " + isOutOfOrder.ToString());
        bool t = (_innerMovieClip != null);
        Debug.Log("_innerMovieClip != null :" + t.ToString());
        if (isOutOfOrder != enable && _innerMovieClip != null)
        {
            if (enable)
            {
                _outOfOrderPreviousState = _innerMovieClip.CurrentStateName;
                Debug.Log("Save state _outOfOrderPreviousState :" + _outOfOrderPreviousState.ToString());

                if (SetInnerState("out_of_order"))
                {
                    _isOutOfOrderState = true;
                }
            }
            else if (_isOutOfOrderState)
            {
                Debug.Log("Set state _outOfOrderPreviousState :" + _outOfOrderPreviousState.ToString());
                // Cleared before SetInnerState so that the call applies the saved state instead of
                // just storing it again.
                _isOutOfOrderState = false;
                SetInnerState(_outOfOrderPreviousState);
            }
        }

        base.SetOutOfOrder(enable);
    }

    /// <summary>
    /// Returns false when no state name contains the given text. While out-of-order, a matching
    /// name is only stored as the state to restore on leaving; otherwise it is applied at once.
    /// </summary>
    public bool SetInnerState(string state)
    {
        if (HasInnerState(state))
        {
            if (_isOutOfOrderState)
            {
                _outOfOrderPreviousState = state;
            } else {
                _innerMovieClip.SetState(state);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Applies the index only when an inner clip exists and the index is below NbStates. It
    /// bypasses the out-of-order bookkeeping.
    /// </summary>
    public void SetInnerState(int state)
    {
        if (_innerMovieClip != null && _innerMovieClip.states != null && _innerMovieClip.NbStates > state)
        {
            _innerMovieClip.SetState(state);
        }
    }

    /// <summary>
    /// Substring match: any state name containing the text counts, and the scan stops at the first
    /// hit. It is false without an inner clip.
    /// </summary>
    public bool HasInnerState(string name)
    {
        bool ret = false;

        if (_innerMovieClip != null)
        {
            string[] states = _innerMovieClip.states;
            foreach (string state in states)
            {
                if (state.Contains(name))
                {
                    ret = true;
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Replaces only the world z of each clip and keeps x and y.
    /// </summary>
    protected void SetZLayer(UMovieClipBase[] layers, float z)
    {
        foreach (UMovieClipBase mc in layers)
        {
            mc.transform.position = new Vector3(mc.transform.position.x, mc.transform.position.y, z);
        }
    }

    /// <summary>
    /// Restores every cached clip to its Init-time local position and to unit scale. It then does
    /// the same for the object this one sits on and the objects on it. The flag makes a linked
    /// object's call back into this one return at once, which ends the cycle.
    /// </summary>
    public virtual void ReinitZ()
    {
        if (_isZLayerChange)
            return;

        _isZLayerChange = true;

        ReinitLayer(_overLayerGood, _posOverLayerGood);
        ReinitLayer(_overLayerMedium, _posOverLayerMedium);
        ReinitLayer(_overLayerBad, _posOverLayerBad);
        ReinitLayer(_overLayerDust, _posOverLayerDust);
        
        ReinitLayer(_underLayerGood, _posUnderLayerGood);
        ReinitLayer(_underLayerMedium, _posUnderLayerMedium);
        ReinitLayer(_underLayerBad, _posUnderLayerBad);
        ReinitLayer(_underLayerDust, _posUnderLayerDust);

        if (_model != null)
        {
            if (_model.isOnAnotherObject && _model.objectThisIsOn != null)
            {
                _model.objectThisIsOn.ReinitZ();
            }

            if (_model.listObjectOnThisObject != null)
            {
                foreach (StandardObject element in _model.listObjectOnThisObject)
                {
                    element.ReinitZ();
                }
            }
        }
        _isZLayerChange = false;
    }

    /// <summary>
    /// A null array is ignored and null entries are skipped. An index with no stored position logs
    /// an error and is left where it is.
    /// </summary>
    protected void ReinitLayer(UMovieClipBase[] layer, Vector3[] pos)
    {
        if (layer == null)
            return;

        for(int i = 0; i < layer.Length ; ++i)
        {
            if (layer[i] == null)
                continue;
						
			if(i < pos.Length)
			{
            	Vector3 p = pos[i];
            	layer[i].transform.localPosition = new Vector3(p.x, p.y, p.z);
            	layer[i].transform.localScale = Vector3.one;
			}
			else
			{
				Debug.LogError("Reinit layer Fail !");
			}
        }
    }

    public override Vector3 worldPosition
    {
        // In edition mode the object is also lifted by ELEVATION_EDITION in its local space, and
        // the tile container is moved to the current footprint cell.
        set
        {
            base.worldPosition = value;
            if (editionMode)
            {
                transform.Translate(ELEVATION_EDITION);
                setOccupationZonePosition(_currentZonePosition);
            }
        }
    }


    /// <summary>
    /// The last room in the list that contains pos decides the result. It is false when no room
    /// contains pos or Main is missing.
    /// </summary>
    protected bool IsPositionInCompleteRoom (Vector2 pos) 
	{
		List<Room> listRooms = null;
        
		bool bRet = false;
		
		if (Main.Instance != null) {
			listRooms = Main.Instance.listRooms;
			foreach (Room room in listRooms) {
				if (room.contain(pos)) {
					bRet = room.Status == Room.RoomStatus.COMPLETE;
				}
			}
		}
		return bRet;
	}

    public bool editionMode
    {
        get { return m_editionMode; }
    }

    /// <summary>
    /// Tests a box of size DEFAULT_BOUNDING_BOX centred on worldPosition against the given frustum
    /// planes.
    /// </summary>
    public override bool CanBeSeeByCamera(Plane[] camPlanes)
    {
        return GeometryUtility.TestPlanesAABB(camPlanes, new Bounds(worldPosition, Const.DEFAULT_BOUNDING_BOX));
    }

    /// <summary>
    /// Visible with no graphic starts a Rebuild coroutine. Hidden with a graphic destroys it, drops
    /// the clip references and clears m_initialized, so dust and layer updates wait for the next
    /// Init. Hidden with no graphic stops any ObjectLoader on this object. Visible with a graphic
    /// does nothing.
    /// </summary>
    public override void LoadOrUnloadAsset(bool camVisible)
    {
        if (camVisible && graphicObject == null) //load asset
        {
            StartCoroutine(Rebuild(false));
        }
        else if (!camVisible && graphicObject != null) // unload asset
        {
            Destroy(graphicObject);
            _overLayerBad.Initialize();
            _overLayerDust.Initialize();
            _overLayerGood.Initialize();
            _overLayerMedium.Initialize();
            _underLayerBad.Initialize();
            _underLayerDust.Initialize();
            _underLayerGood.Initialize();
            _underLayerMedium.Initialize();
            _movieClip = null;
            m_graphicObject = null;

            m_initialized = false;
        }
        else if (!camVisible)
        {
            ObjectLoader l = gameObject.GetComponent<ObjectLoader>();
            if (l != null) l.Stop();
        }

    }

    /*
     * Reversed drawn layer due to backside are visible
     * test visibility directly on the layer on both side
     */ 
    private bool InvertlayerArround()
    {
        // Only back1 and back2 orientations can return true. The result is true when any of the
        // visible over layers a, b or c has children under its first match; SetArround then moves
        // the under layers instead.
        if (_model.GetOrientation().Contains("back1") ||
            _model.GetOrientation().Contains("back2"))
        {
            bool haveSprite = false;
            UMovieClipBase[] visibleLayers;
            visibleLayers = _movieClip.FindAllVisibleByName("layer_a_over");
            if (visibleLayers == null || visibleLayers.Length<1 || visibleLayers[0].gameObject.transform.childCount ==0 )
            {
                //do nothing
            }
            else 
            {
                haveSprite = true;
            }
            visibleLayers = _movieClip.FindAllVisibleByName("layer_b_over");
            if (visibleLayers == null || visibleLayers.Length < 1 || visibleLayers[0].gameObject.transform.childCount == 0)
            {
                //do nothing
            }
            else
            {
                haveSprite = true;
            }
            visibleLayers = _movieClip.FindAllVisibleByName("layer_c_over");
            if (visibleLayers == null || visibleLayers.Length < 1 || visibleLayers[0].gameObject.transform.childCount == 0)
            {
                //do nothing
            }
            else
            {
                haveSprite = true;
            }
            return haveSprite;
        }
        return false;
    }
}
