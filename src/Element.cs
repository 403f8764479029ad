/*
 * Base MonoBehaviour for a placed object bound to one ElementModel: it mirrors the model's grid
 * position into world space, loads the object's graphic from an asset bundle, and shows the
 * movie-clip layers that match the model's wear ("usury") and dirt. SetElement binds the model and
 * registers the element in a static id registry. LoadGraph or a state change runs Rebuild, which
 * adds an ObjectLoader component. Its completion callback instantiates the asset, and the
 * graphicObject setter then caches the movie clip and refreshes the dirt and wear layers. The
 * class also builds grid interaction points, lists context actions, keeps room membership and
 * skill bonuses in step with the grid, plays FX, runs a FIFO queue of animation states and handles
 * swapping in an upgraded element.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MelviFen.Unity;

public abstract class Element : MonoBehaviour
{
    private const string KIT_LAYER_INGENIOUS = "layer_ingenious";
    private const string KIT_LAYER_FASHION = "layer_fashion";
    private const string KIT_LAYER_COOK = "layer_cook";
    private const string KIT_LAYER_CLEAN = "layer_clean";
    private const string KIT_LAYER_NATURE = "layer_nature";
    private const string KIT_LAYER_ART = "layer_art";
    private const string KIT_LAYER_SPORT = "layer_sport";
    private const string KIT_LAYER_REPAIR = "layer_repair";
    /// <summary>
    /// Groups the eight layer-name constants above in a fixed order, so an index into this array
    /// picks one of them.
    /// </summary>
    private static readonly string[] KIT_LAYER_TAB_NAME = new string[]{KIT_LAYER_INGENIOUS, KIT_LAYER_FASHION, KIT_LAYER_COOK, KIT_LAYER_CLEAN,
        KIT_LAYER_NATURE, KIT_LAYER_ART, KIT_LAYER_SPORT, KIT_LAYER_REPAIR};

    /// <summary>
    /// Registry shared by every element, keyed by model id. OnInitID fills it and ClearUniqueElem
    /// empties it. OnDestroy removes an entry only when it still points at the instance being
    /// destroyed.
    /// </summary>
    private static Dictionary<uint, Element> m_elementList = new Dictionary<uint, Element>();

    /// <summary>
    /// Wear runs from USURY_MIN to USURY_MAX, and Repair lowers the current value by REPAIR_VALUE;
    /// for example a wear of 70 is passed on to SetUsury as 40.
    /// </summary>
    public const int USURY_MAX = 100;
    public const int REPAIR_VALUE = 30;
    public const int USURY_MIN = 0;

    /// <summary>
    /// Dirt uses the same scheme: Clean lowers the current dirt by CLEAN_VALUE, so a dirt of 45 is
    /// passed on to SetDirt as 15.
    /// </summary>
    public const int DIRT_MAX = 100;
    public const int CLEAN_VALUE = 30;
    public const int DIRT_MIN = 0;

    protected GameObject m_graphicObject = null;
    protected bool _destroyed = false;
    protected Transform _parent;
    protected float _renderQueue;
    protected int _layer;
    /// <summary>
    /// FIFO queue of pending animation states. EnqueueAnimState appends to it, and
    /// CompleteAnimState pops the head once the current state has ended.
    /// </summary>
    protected List<Element.AnimStateParameters> _nextAnimStates = new List<Element.AnimStateParameters>();
    /// <summary>
    /// Backing field for _model; its setter lets it be assigned only once.
    /// </summary>
    private ElementModel _model_real;
    protected Vector2 _originPos;
    protected string _originState;
    protected List<string> _originStateListOn;
    /// <summary>
    /// Name of the layer ShowLayer made visible last time, so that repeating the same request does
    /// nothing. A forced UpdateUsuryGraph empties it so that the layers are reapplied.
    /// </summary>
    protected string _layerFlashVisible;
    protected UMovieClip _movieClip;
    protected bool _isElemVisible;
    protected bool _isDirtShown = false;
    protected bool _isOutOfOrder = false;
    /// <summary>
    /// When true, CalcUsuryState reports Bad and UpdateDirtGraph shows dust whatever the dirt value
    /// is.
    /// </summary>
    protected bool _isOutOfOrderState;
    public bool isOnGrid = false;
    public bool isSkillBonusAdded = false;
    public bool isPreview = false;
    /// <summary>
    /// Set by PlayAppearAnim when the graphic is not loaded yet; the graphicObject setter sees the
    /// flag and plays the appearance animation once the graphic arrives.
    /// </summary>
    private bool m_playAppearAnim;
    protected uint _currentAnimStateID;
    protected bool _completeAnimState;
    protected bool IsOnAnotherObject { get { return _model.isOnAnotherObject; } set { _model.isOnAnotherObject = value; } }
    protected IAnimationState _currentAnimState;
    protected int m_loopAnimTag;
    protected ObjectParameters _parametersObject;
    protected bool _paramsShown;
    /// <summary>
    /// Item id of the replacement asset loaded while the element looks broken; 0 means the item has
    /// no broken look and keeps its normal graphic.
    /// </summary>
    protected uint _brokenObjectID = 0;
    protected bool _brokenAppearence = false;
    /// <summary>
    /// Game time of the last dirt and wear refresh in Update. It is only advanced for breakable
    /// items, so for other items the two-second gate stays open once game time passes 2.
    /// </summary>
    private float _lastUpdateDirtUsusry;

    /// <summary>
    /// Cached interaction points in world space. It is filled lazily by InteractionPointTab and
    /// cleared by ResetInteractionPoints, together with the two caches below.
    /// </summary>
    protected Vector3[] m_interactionPoint;
    /// <summary>
    /// Set when the element has no "layer_behaviour" layer, so its single interaction point is its
    /// own position and GetApproximationQuarter returns that spot unrounded.
    /// </summary>
    protected bool m_isInteractionOverElem;
    public List<Quarter> quarterList = new List<Quarter>();
    protected Vector3[] m_interactionShort;
    protected Vector2[] m_interactionShortGrid;

    /// <summary>
    /// Objects waiting to be placed on this one. UpdateUsuryGraph switches to the broken look only
    /// while this list and the model's list of objects on top are both empty.
    /// </summary>
    protected List<StandardObject> m_objectToPutOnLoad;
    /// <summary>
    /// Split-bundle state: the bundle name, the list of variant asset names read from it, whether
    /// the bundle is split, and the index of the variant that is currently shown (-1 if none
    /// matched).
    /// </summary>
    protected string m_strBundleName;
    protected int m_iCurClipNameIndex;
    protected string[] m_assetNames;
    protected bool m_bIsSplitItem;

    public ElementModel ElemModel { get { return _model; } }
    protected GameObject m_fxObj = null;
    protected string m_strDestroyFX = "FX/FX_FX_GEN_mc_burst_small";
    public Element ElemUnder { get { return (_model.objectThisIsOn != null) ? _model.objectThisIsOn : null; } }
    public static readonly Vector2 DEFAULT_POS = new Vector2(-1, -1);

    public IAnimationState currentAnimState { get { return _currentAnimState; } }

    /// <summary>
    /// Write-once link to the model. Null is rejected, and so is any model other than the one
    /// already held, each with a logged error. Reassigning the same model is allowed. The setter
    /// also points the model's element back at this instance, so the two always refer to each
    /// other.
    /// </summary>
    protected ElementModel _model
    {
        get { return _model_real; }
        set
        {
            if (value == null)
            {
                Debug.LogError("Element ElemModel setter a null dans Element.cs");
                return;
            }
            if (_model_real != null && _model_real != value)
            {
                Debug.LogError("Element: Try to change ElemModel reference");
                return;
            }
            _model_real = value;
            if (_model_real != null && _model_real.element != this)
                _model_real.element = this;
        }
    }

    #region Debug infos

    /// <summary>
    /// Builds a debug label such as "Element id=5 itemId=12 ('name')". When there is no item model,
    /// or its id is 0, the item id prints as 0 and the quoted name is empty.
    /// </summary>
    public override string ToString()
    {
        ItemModel i = itemModel;
        string n;
        if (i != null && i.id != 0)
            n = i.getDebugName();
        else
            n = string.Empty;

        return "Element id=" + id + " itemId=" + (i != null ? i.id : 0) + " ('" + n + "')";
    }

    #endregion

    /// <summary>
    /// Applies any pending selection change each frame. The dirt and wear layers are refreshed at
    /// most once every two seconds of Main's game time instead of every frame.
    /// </summary>
    protected virtual void Update()
    {
        UpdateSelectedState();
        if (_model != null && _model.itemModel != null && Main.Instance.gameTime - _lastUpdateDirtUsusry > 2.0f)
        {
            if (_model.itemModel.dirty && Main.Instance != null && _model != null && _model.itemModel != null)
                UpdateDirtGraph(false);

            if (Main.Instance != null && _model != null && _model.itemModel != null)
                UpdateUsuryGraph(false);

            if (_model.itemModel.breakable)
                _lastUpdateDirtUsusry = Main.Instance.gameTime;
        }
        DebugShowInteractionPoints();
    }

    /// <summary>
    /// Looks an element up in the shared registry by model id and returns null when the id was
    /// never registered or has been removed.
    /// </summary>
    public static Element GetElementByID(uint elemId)
    {
        if (m_elementList.ContainsKey(elemId))
        {
            return m_elementList[elemId];
        }
        return null;
    }

    public static void ClearUniqueElem()
    {
        m_elementList.Clear();
    }

    // Met à jour la liste des éléments uniques, tous sont stocké à l'initialisation, il suffit juste de mettre à jour l'id
    // lors du clone
    public void OnInitID()
    {
        // The first element registered under an id keeps the slot, and later ones with the same id
        // are ignored. Preview elements are never registered, so they cannot replace the element
        // that is really placed.
        if (_model != null && !m_elementList.ContainsKey(_model.id) && !isPreview)
        {
            m_elementList.Add(_model.id, this);
        }
    }

    /// <summary>
    /// Binds the element to its model and prepares it for loading. The model has to be assigned
    /// first, because the position setter and the later fields all read it. The loader list is
    /// created here because UpdateUsuryGraph reads its Count.
    /// </summary>
    public virtual void SetElement(uint id, ElementModel model, Transform parent, ResParam bundleLoader, params object[] parameters)
    {
        _model = model;
        gameObject.name = (model.itemModel != null) ? model.itemModel.nameResources : String.Empty;
        _parent = parent;

        // Writes the model's own grid position back through the setter; this recomputes the world
        // x and y from the quarter and keeps the current z.
        position = _model.position;

        transform.parent = _parent;

        // Layer 9 is stored before any graphic exists, so that the graphicObject setter applies it
        // to the loaded objects. SwitchToGameScene uses the same value.
        _layer = 9;
        m_objectToPutOnLoad = new List<StandardObject>();
        OnInitID();

        _isElemVisible = true;
        IsOnAnotherObject = false;
        _paramsShown = false;
        _brokenAppearence = false;
        _parametersObject = Main.Instance.objectParams;
        _brokenObjectID = (_model.itemModel != null) ? _model.itemModel.idObjectBreak : 0;
        m_fxObj = null;
        if (model != null && model.itemModel != null)
            name = model.itemModel.nameResources;
    }

    protected bool m_isBeingDestroyed = false;
    // Better to understand what has happened...
    public bool isBeingDestroyed { get { return m_isBeingDestroyed; } }
    /// <summary>
    /// Teardown runs in this order: unlink the model if it still points here, withdraw the skill
    /// bonus, destroy the graphic and the FX, unregister the id, and tell Main. The GameObject is
    /// then destroyed, and a pending upgrade is cancelled so the element it replaced becomes
    /// visible again.
    /// </summary>
    protected virtual void OnDestroy()
    {
        _destroyed = true;
        m_isBeingDestroyed = true;
        if (_model != null)
            if (_model.element == this)
                _model.element = null;
        RemoveSkillBonus();
        _movieClip = null;
        StopAllCoroutines();
        if (m_graphicObject != null)
        {
            Destroy(m_graphicObject);
            m_graphicObject = null;
        }
        if (m_fxObj != null)
        {
            Destroy(m_fxObj);
            m_fxObj = null;
        }
        if (m_elementList != null)
        {
            if (_model != null && m_elementList.ContainsKey(_model.id) && m_elementList[_model.id] == this)
            {
                if (!isPreview)
                {
                    m_elementList.Remove(_model.id);
                }
            }
        }

        if (Main.Instance != null)
        {
            Main.Instance.RemoveElement(this);
        }
        Destroy(gameObject);
        ConfirmUpgrade(false);
    }

    /// <summary>
    /// The grid position is stored in the model. Setting it converts the quarter to world space but
    /// keeps the current z, because renderQueue owns the depth.
    /// </summary>
    public virtual Vector2 position
    {
        get { return _model.position; }
        set
        {
            _model.position = value;
            Vector3 newWorldPos = Utils.getWorldPositionFromQuarter(value);
            newWorldPos.z = this.worldPosition.z;
            this.worldPosition = newWorldPos;
        }
    }

    public virtual Vector2 positionMin
    {
        get
        {
            Vector2 position = this._model.position;
            return position;
        }
    }

    /// <summary>
    /// Last cell covered by the footprint. For a position of (3,4) with width 2 and height 3, it is
    /// (3+1, 4+2) = (4,6).
    /// </summary>
    public virtual Vector2 positionMax
    {
        get
        {
            Vector2 position = this.positionMin;
            position.x = position.x + (width - 1);
            position.y = position.y + (height - 1);
            return position;
        }
    }

    public virtual Vector3 worldPosition
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    /// <summary>
    /// A successful load clears the model's error flag and then instantiates the graphic from the
    /// loader's bundle.
    /// </summary>
    protected void OnLoadComplete(ObjectLoader obj)
    {
        if(_model != null)
            _model.ErrorLoading = false;

        InstantiateSplitBundle(obj);
    }

    /// <summary>
    /// Marking the error makes IsAssetLoaded return true, so LoadGraph does not keep starting new
    /// loads for an asset that failed.
    /// </summary>
    protected void OnLoadError(ObjectLoader obj)
    {
        if(_model != null)
            _model.ErrorLoading = true;
    }

    /// <summary>
    /// Replacing the graphic destroys the old one first. It then parents the new object at local
    /// origin and unit scale, caches its movie clip, applies the stored layer and visibility, and
    /// informs the trigger manager. Forced dirt and wear refreshes make the new clip's layers match
    /// the model, and an appearance animation that was waiting is played.
    /// </summary>
    public virtual GameObject graphicObject
    {
        get { return m_graphicObject; }
        set
        {
            Destroy(m_graphicObject);
            m_graphicObject = value;
            if (m_graphicObject != null)
            {
                ResetInteractionPoints();
                m_graphicObject.transform.parent = transform;
                m_graphicObject.transform.localPosition = Vector3.zero;
                m_graphicObject.transform.localScale = Vector3.one;
                _movieClip = m_graphicObject.GetComponent<UMovieClip>();
                Utils.SetLayerRecursively(m_graphicObject, _layer);
                if (_movieClip != null)
                {
                    _movieClip.Visible = _isElemVisible;
                }
                if (TriggerManager.instance != null)
                    TriggerManager.instance.OnElemCreated(this);
                // Items of type 31 are shown at half scale; this overrides the unit scale set just
                // above.
                if (itemModel.itemTypeId == 31)
                    m_graphicObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                UpdateDirtGraph(true);
                UpdateUsuryGraph(true);
                if (m_playAppearAnim)
                    PlayAppearAnim();
            }
            else
                _movieClip = null;
        }
    }

    /// <summary>
    /// Any loader already running on this GameObject is stopped before a new ObjectLoader is added.
    /// Its callbacks are OnLoadComplete and OnLoadError. A null bundle leaves everything unchanged.
    /// </summary>
    private void UpdateObject(WwwRes loader, string nameAsset)
    {
        if (loader == null)
            return;
        ObjectLoader obj = gameObject.GetComponent<ObjectLoader>();
        if (obj != null)
            obj.Stop();
        name = nameAsset;

        obj = gameObject.AddComponent<ObjectLoader>();
        obj.SetParams(loader, nameAsset, typeof(GameObject), OnLoadComplete, OnLoadError);
    }

    protected void addColliders()
    {
        if (_movieClip == null)
            return;
        AddColliderLayer(_movieClip.FindAllByName("layer_item"));
    }

    /// <summary>
    /// Gives every renderer under the "layer_item" sublayers a BoxCollider sized to the renderer's
    /// world bounds, reusing an existing collider. Each one also gets a Rooter component whose
    /// rootElement links that object back to this element.
    /// </summary>
    private void AddColliderLayer(UMovieClipBase[] layerObject)
    {
        foreach (UMovieClipBase go in layerObject)
        {
            if (go != null)
            {
                Renderer[] tList = go.gameObject.GetComponentsInChildren<Renderer>(true);
                foreach (Renderer t in tList)
                {
                    BoxCollider c = t.gameObject.GetComponent<BoxCollider>();
                    if (c == null)
                        c = t.gameObject.AddComponent<BoxCollider>();
                    c.size = t.bounds.size;
                    Rooter r = t.gameObject.AddComponent<Rooter>();
                    r.rootElement = this;
                }
            }
        }
    }

    //Access usury
    private IEnumerator UpdateUsuryRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(2.0f);
            if (Main.Instance != null && _model != null && _model.itemModel != null && !_model.itemModel.isPremium)
                UpdateUsuryGraph(false);
        }
    }

    public int GetCurrentUsury()
    {
        return _model.GetCurrentUsury();
    }

    public int GetCurrentUsuryRatio()
    {
        return _model.UsuryRatioForQuality;
    }

    public int GetMinUsury()
    {
        return _model.usuryMin;
    }


    /// <summary>
    /// Forwards to the model with false as the third argument; setUsuryEvenNobreakable is passed
    /// through as the fourth.
    /// </summary>
    public virtual void SetUsury(int newValue, float lastTimeStamp, bool setUsuryEvenNobreakable = false)
    {
        _model.SetUsury(newValue, lastTimeStamp, false, setUsuryEvenNobreakable);
    }

    /// <summary>
    /// The checks are made in order of precedence: a broken look first, then out-of-order, then the
    /// wear thresholds from GDModel. With a good limit of 40 and a broken limit of 80, a wear of 30
    /// is Good, 60 is Medium, 90 is Bad, and any negative value falls through to Bad.
    /// </summary>
    protected UsuryState CalcUsuryState()
    {
        UsuryState usuryState;
        if (_brokenAppearence)
           usuryState = UsuryState.Broken;
        else
        {
            int usury = GetCurrentUsury();
            if (_isOutOfOrderState)
                usuryState = UsuryState.Bad;
            else if (_model.stateElem == ElementModel.ElemState.OUT_OF_ORDER)
                usuryState = UsuryState.Bad;
            else if (usury >= 0 && usury <= GDModel.instance.m_item_graph_usury_good_limit)
                usuryState = UsuryState.Good;
            else if (usury > GDModel.instance.m_item_graph_usury_good_limit && usury <= GDModel.instance.m_item_graph_usury_broken_limit)
                usuryState = UsuryState.Medium;
            else
                usuryState = UsuryState.Bad;
        }

        return usuryState;
    }

    /// <summary>
    /// UpdateUsuryGraph maps Good, Medium and Bad to the layers "layer_a", "layer_b" and "layer_c",
    /// and getSplitBundleSuffix maps them to "#a", "#b" and "#c"; Broken never selects a layer.
    /// </summary>
    public enum UsuryState : int
    {
        Good = 0,
        Medium = 1,
        Bad = 2,
        Broken = 3
    }


    //Access dirt
    public int GetCurrentDirt()
    {
        return _model.GetCurrentDirt();
    }

    public bool IsDirty()
    {
        return _model.IsDirty();
    }

    public virtual void SetDirt(int newValue, float lastTimeStamp)
    {
        _model.SetDirt(newValue, lastTimeStamp);
    }

    private IEnumerator UpdateDirtRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(2.0f);
            if (Main.Instance != null && _model != null && _model.itemModel != null)
                UpdateDirtGraph(false);
        }
    }

    public bool isOutOfOrder { get { return _isOutOfOrder; } }
    /// <summary>
    /// Stores the flag and refreshes both the wear and dirt graphics at once, without forcing them.
    /// </summary>
    public virtual void SetOutOfOrder(bool enable)
    {
        _isOutOfOrder = enable;
        UpdateUsuryGraph(false);
        UpdateDirtGraph(false);
    }

    /// <summary>
    /// Sends the current wear to the parameters panel while it is shown. On the clip, a broken
    /// model with a broken look switches to the broken asset only when nothing is on top and
    /// nothing is waiting to be placed, and a repaired model switches back. Both branches start a
    /// Rebuild and return, because the new graphic's setter runs this method again. Otherwise one
    /// of layers a, b or c is shown, and the split variant is checked.
    /// </summary>
    public void UpdateUsuryGraph(bool bForce = false)
    {
        int usury = GetCurrentUsury();
        if (_parametersObject != null && _paramsShown)
            _parametersObject.usury = usury;

        if (_movieClip != null && _model.stateElem != ElementModel.ElemState.CARDBOARD_BOX)
        {
            string layer = string.Empty;
            // Cassé
            if (_model.isBroken && !_brokenAppearence && _brokenObjectID != 0) //cassé et modif graphique en cassé
            {
                // S'il n'y a rien dessus
                if (_model.listObjectOnThisObject.Count == 0 && m_objectToPutOnLoad.Count == 0)
                {
                    // This works out to "not out of order, or out of order but not in the
                    // out-of-order state". The broken look is applied in every case except when
                    // both flags are set.
                    if (!isOutOfOrder || isOutOfOrder && !_isOutOfOrderState)
                    {
                        _brokenAppearence = true;
                        StartCoroutine(Rebuild(true));
                        return;
                    }
                }
            }
            else if (_brokenAppearence && !_model.isBroken && _brokenObjectID != 0) //reparé et modif graphique normale
            {
                _brokenAppearence = false;
                StartCoroutine(Rebuild(true));
                return;
            }

            // ETAT: de A à D

            UsuryState usuryState = CalcUsuryState();
            if (usuryState != UsuryState.Broken)
            {
                switch (usuryState)
                {
                    case UsuryState.Bad:
                        layer = "layer_c";
                        break;
                    case UsuryState.Good:
                        layer = "layer_a";
                        break;
                    case UsuryState.Medium:
                        layer = "layer_b";
                        break;
                    default:
                        layer = "layer_c";
                        break;
                }

                // A forced refresh empties the cached layer name, so ShowLayer really reapplies
                // visibility even if the name did not change.
                if (bForce)
                    _layerFlashVisible = string.Empty;
                ShowLayer(layer);
                updateGraphBasedOnStateAndSplit();
            }
        }
    }

    //solution pour ne pas modifier les sauvegardes...
    public ElementModel.ElemState StateElem
    {
        get { return _model.stateElem; }
        set
        {
            if (value != _model.stateElem)
            {
                ElementModel.ElemState lastState = _model.stateElem;
                _model.stateElem = value;
                if (lastState == ElementModel.ElemState.CARDBOARD_BOX || _model.stateElem == ElementModel.ElemState.CARDBOARD_BOX)
                    PlayFx("FX/FX_FX_GEN_mc_burst_sparkle");
                _model.lastInfoDirt = Main.Instance.CurrentPlayerDirt;
                _model.lastInfoUsury = Main.Instance.CurrentPlayerUsury;
                StartCoroutine(Rebuild(true));
            }
        }
    }

    /// <summary>
    /// Does nothing if a graphic exists or its load failed. With reload set, it also does nothing
    /// while any ObjectLoader component is present. Rebuild(false) then still skips a loader that
    /// is running.
    /// </summary>
    public void LoadGraph(bool reload = false)
    {
        if (IsAssetLoaded())
            return;
        if (reload)
        {
            ObjectLoader obj = gameObject.GetComponent<ObjectLoader>();
            if (obj != null)
                return;
        }
        StartCoroutine(Rebuild(false));
    }

    protected bool HasLayer(string layer)
    {
        UMovieClipBase layerClip = _movieClip.FindByName(layer);
        return layerClip != null;
    }

    /// <summary>
    /// The flag is kept even when there is no clip yet; the graphicObject setter applies it when
    /// the graphic arrives.
    /// </summary>
    public virtual void SetVisible(bool b)
    {
        _isElemVisible = b;
        if (_movieClip != null)
        {
            _movieClip.Visible = _isElemVisible;
        }
    }

    public virtual bool IsVisible
    {
        get { return _isElemVisible; }
    }

    /// <summary>
    /// Goes through every name in Const.LAYER_OBJECT, shows the requested layer and its "_over"
    /// twin, and hides every other listed layer with its twin. For example, "layer_b" leaves only
    /// layer_b and layer_b_over visible. A request equal to the cached name returns at once.
    /// </summary>
    protected void ShowLayer(string layer)
    {
        if (_movieClip != null)
        {
            if (layer == _layerFlashVisible)
                return;
            _layerFlashVisible = layer;
            foreach (string l in Const.LAYER_OBJECT)
            {
                if (l != layer)
                {
                    UMovieClipBase[] tList = _movieClip.FindAllByName(l);
                    foreach (UMovieClipBase t in tList)
                    {
                        t.Visible = false;
                    }
                    tList = _movieClip.FindAllByName(l + "_over");
                    foreach (UMovieClipBase t in tList)
                    {
                        t.Visible = false;
                    }
                }
                else
                {
                    UMovieClipBase[] tList = _movieClip.FindAllByName(l);
                    foreach (UMovieClipBase t in tList)
                    {
                        t.Visible = true;
                    }
                    tList = _movieClip.FindAllByName(l + "_over");
                    foreach (UMovieClipBase t in tList)
                    {
                        t.Visible = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends the dirt value to the panel while it is shown. For dirty-capable items, dust is shown
    /// when dirt reaches the GDModel limit (with a limit of 50, a dirt of 49 hides it and 50 shows
    /// it), and always shown when out of order. The clean button is checked again only when
    /// visibility flips. For other items a forced call hides the dust.
    /// </summary>
    public void UpdateDirtGraph(bool bForce)
    {
        if (_parametersObject != null && _paramsShown)
            _parametersObject.dirt = _model.GetCurrentDirt();
        if (_movieClip != null)
        {
            if (_model.itemModel.dirty)
            {
                bool b = _isDirtShown;
                if (_isOutOfOrderState)
                    b = true;
                else if (GetCurrentDirt() < GDModel.instance.m_item_graph_dirt_limit)
                {
                    b = false;
                }
                else if (GetCurrentDirt() >= GDModel.instance.m_item_graph_dirt_limit)
                {
                    b = true;
                }
                if (b != _isDirtShown)
                {
                    Main.Instance.CheckCleanButton();
                }
                if (b != _isDirtShown || bForce)
                    showDust(b);
            }
            else if (bForce)
                showDust(false);
        }
    }


    /// <summary>
    /// Records the new state and sets the visibility of every "layer_dust" and "layer_dust_over"
    /// sublayer. It has no effect until a movie clip exists.
    /// </summary>
    protected virtual void showDust(bool show)
    {
        if (_movieClip == null)
            return;
        _isDirtShown = show;
        UMovieClipBase[] tList = _movieClip.FindAllByName("layer_dust");
        foreach (UMovieClipBase t in tList)
        {
            t.Visible = show;
        }
        tList = _movieClip.FindAllByName("layer_dust_over");
        foreach (UMovieClipBase t in tList)
        {
            t.Visible = show;
        }
    }

    /// <summary>
    /// Only breakable items take disaster wear, stamped with Main's wear clock.
    /// </summary>
    public void DisasterAddUsury(int usury)
    {
        if (_model != null && _model.itemModel != null && _model.itemModel.breakable)
        {
            _model.DisasterAddUsury(usury, Main.Instance.UsuryTime);
        }
    }

    public void Repair()
    {
        SetUsury(GetCurrentUsury() - REPAIR_VALUE, Main.Instance.UsuryTime);
    }

    public void Clean()
    {
        SetDirt(GetCurrentDirt() - CLEAN_VALUE, Main.Instance.DirtTime);
    }

    /// <summary>
    /// Sets the flag that makes the graphic refreshes push values into the parameters panel. It
    /// does nothing if there is no panel or the flag is already set.
    /// </summary>
    protected void showParams()
    {
        if (_parametersObject == null || _paramsShown)
            return;
        _paramsShown = true;
    }

    /// <summary>
    /// Hides the panel and clears the flag, so later refreshes stop writing into it.
    /// </summary>
    protected void hideParams()
    {
        if (_parametersObject == null || !_paramsShown)
            return;
        _parametersObject.Hide();
        _paramsShown = false;
    }

    /// <summary>
    /// Builds the list of action keys for this element's context menu. It is empty when there is no
    /// player. During a disaster only move and rotate are offered, and only outside a friend's
    /// place. Otherwise use actions depend on the item and its single launchable activity, then
    /// clean, repair, move, rotate, storage, sale or trash and gift are added, each gated by
    /// InteractionManager.
    /// </summary>
    public string[] GetPossibilities()
    {
        List<string> possibilities = new List<string>();
        PlayerModel pm = Main.Instance.Player;
        if (pm == null)
            return possibilities.ToArray();

        if (!DisasterManager.instance.isDisaster)
        {
            // Type 101 items outside a friend's place return early with only move and, unless the
            // item is a wall object, wall decoration or type 1, rotate.
            if (_model.itemModel.itemTypeId == 101 && !Main.Instance.IsFriendPlace && InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemMove))
            {
                possibilities.Add("move_item");
                if (!_model.itemModel.wallObject && !_model.itemModel.wallDecoration && _model.itemModel.itemTypeId != 1) // On ne peux pas bouger un plafond
                {
                    possibilities.Add("rotate");
                }
                return possibilities.ToArray();
            }

            // Edible items get drink or eat even when broken. Any other use action requires the
            // element not to be broken.
            if (_model.itemModel.integratedingame && pm.CanUseElem(this) && InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemUse))
            {
                if (_model.itemModel.isEdible)
                {
                    if (_model.itemModel.isDrink)
                    {
                        possibilities.Add("drink");
                    }
                    else
                    {
                        possibilities.Add("eat");
                    }
                }
                else if (!isBroken)
                {

                    if (_model.itemModel.itemTypeId == 6)
                    {
                        possibilities.Add("sleep");
                    }
                    else
                    {
                        // A specific use key is chosen only when exactly one activity can be
                        // launched; containers, unusable items and elements with several
                        // activities get "use_gen" or nothing.
                        List<uint> lActivityLaunchableList = ActivityModel.getActivityLaunchable(_model, true);
                        if (!_model.itemModel.isContainer && _model.itemModel.usable && lActivityLaunchableList.Count > 0)
                        {
                            if (lActivityLaunchableList.Count == 1)
                            {
                                ActivityModel activity = ActivityModel.GetActivityModel(lActivityLaunchableList[0]);
                                uint skillId = activity.skill;
                                if (skillId != 0)
                                {
                                    // Skill ids are one-based here: an activity skill of n maps to
                                    // the GDConst.SKILLS value n-1, and 0 means no skill and gives
                                    // "use_gen".
                                    switch ((GDConst.SKILLS)(skillId - 1))
                                    {
                                        case GDConst.SKILLS.SPORT:
                                            possibilities.Add("use_sport");
                                            break;
                                        case GDConst.SKILLS.ART:
                                            {
                                                ItemModel newItemCreated;
                                                // The first product of the activity decides the
                                                // verb: either the first model of its first product
                                                // type or its first specific product. If it has
                                                // neither, "use_gen" is added and the break leaves
                                                // the switch.
                                                if (activity.lProductsAllofTypes.Count > 0)
                                                {
                                                    uint proposedItemId = activity.lProductsAllofTypes[0];
                                                    newItemCreated = ItemModel.GetItemModelType(proposedItemId)[0];
                                                }
                                                else
                                                {
                                                    List<uint> proposedItemIdList = activity.GetSpecificProductIdList(true);
                                                    if (proposedItemIdList.Count > 0)
                                                    {
                                                        uint proposedItemId = proposedItemIdList[0];
                                                        newItemCreated = ItemModel.GetItemModel(proposedItemId);
                                                    }
                                                    else
                                                    {
                                                        possibilities.Add("use_gen");
                                                        break;
                                                    }
                                                }

                                                if (newItemCreated.IsCloth())
                                                {
                                                    possibilities.Add("use_sew");
                                                }
                                                else if (newItemCreated.isDrawingOrPainting())
                                                {
                                                    possibilities.Add("use_paint");
                                                }
                                                else
                                                {
                                                    possibilities.Add("use_music");
                                                }
                                            }
                                            break;
                                        case GDConst.SKILLS.BRICOLAGE:
                                            if (activity.id == 26)
                                            {
                                                possibilities.Add("craft");
                                            }
                                            else
                                            {
                                                possibilities.Add("use_gen");
                                            }
                                            break;
                                        case GDConst.SKILLS.COOK:
                                            possibilities.Add("use_cook");
                                            break;
                                        case GDConst.SKILLS.FASHION:
                                            {
                                                ItemModel newItemCreated;
                                                if (activity.lProductsAllofTypes.Count > 0)
                                                {
                                                    uint proposedItemId = activity.lProductsAllofTypes[0];
                                                    newItemCreated = ItemModel.GetItemModelType(proposedItemId)[0];
                                                }
                                                else
                                                {
                                                    List<uint> proposedItemIdList = activity.GetSpecificProductIdList(true);
                                                    if (proposedItemIdList.Count > 0)
                                                    {
                                                        uint proposedItemId = proposedItemIdList[0];
                                                        newItemCreated = ItemModel.GetItemModel(proposedItemId);
                                                    }
                                                    else
                                                    {
                                                        possibilities.Add("use_gen");
                                                        break;
                                                    }
                                                }

                                                if (newItemCreated.IsCloth())
                                                {
                                                    possibilities.Add("use_sew");
                                                }
                                                else
                                                {
                                                    possibilities.Add("use_gen");
                                                }
                                            }
                                            break;
                                        case GDConst.SKILLS.INGENOUS:
                                            possibilities.Add("use_gen");
                                            break;
                                        case GDConst.SKILLS.NATURE:
                                            if (_model.itemModel.isPet())
                                            {
                                                possibilities.Add("use_pet");
                                            }
                                            else if (_model.itemModel.isPlant())
                                            {
                                                possibilities.Add("water");
                                            }
                                            else
                                            {
                                                possibilities.Add("use_gen");
                                            }
                                            break;
                                        case GDConst.SKILLS.CLEANNESS:
                                            possibilities.Add("wash");
                                            break;
                                    }
                                }
                                else
                                {
                                    possibilities.Add("use_gen");
                                }
                            }
                            else
                            {
                                possibilities.Add("use_gen");
                            }
                        }
                    }
                }
            }
            if (isCleanable && InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemClean))
            {
                possibilities.Add("clean");
            }
            if (isRepairable && !itemModel.isPlant() && InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemRepear))
            {
                possibilities.Add("repair");
            }

            // Outside a friend's place, items of types 1 and 2 cannot be moved, and wall objects,
            // wall decorations and type 1 cannot be rotated.
            if (!Main.Instance.IsFriendPlace)
            {
                if (_model.itemModel.itemTypeId != 2 && _model.itemModel.itemTypeId != 1 && InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemMove))
                    possibilities.Add("move_item");

                if (!_model.itemModel.wallObject && !_model.itemModel.wallDecoration
                    && _model.itemModel.itemTypeId != 1 && InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemMove))
                // On ne peux pas bouger un plafond
                {
                    possibilities.Add("rotate");
                }
            }
            if (_model.itemModel.itemTypeId == 105)
            {
                possibilities.Add("trash");
                possibilities.Add("duplic");
            }
            if (_model.itemModel.isContainer)
            {
                if (InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemUse))
                    possibilities.Add("open");

                // A container can only be stored, sold or trashed while the player owns more than
                // one of that item. In both branches sale takes precedence over trash, so at most
                // one of the two is added there.
                bool canRemove = Main.Instance.HasMoreThanOne(_model.itemModel);
                if (canRemove)
                {
                    if (_model.itemModel.IsStockable(false) && !_model.itemModel.isEdible && !hasObjectOn())
                    {
                        possibilities.Add("store");
                    }
                    if (_model.IsSellable() && InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemRemove))
                    {
                        possibilities.Add("sell");
                    }
                    else if (_model.IsTrashable() && InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemRemove))
                    {
                        possibilities.Add("trash");
                    }
                }
            }
            else
            {
                // Stockable items that are not edible and have nothing on top go to storage.
                // Edible stockable items are offered the fridge instead.
                if (_model.itemModel.IsStockable(false) && !_model.itemModel.isEdible && !hasObjectOn())
                {
                    possibilities.Add("store");
                }
                else if (_model.itemModel.stockable && _model.itemModel.isEdible && InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemStock))
                {
                    possibilities.Add("fridge");
                }
                if (_model.IsSellable() && InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemRemove))
                {
                    possibilities.Add("sell");
                }
                else if (_model.IsTrashable() && InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemRemove))
                {
                    possibilities.Add("trash");
                }
            }
            if (_model.IsGiftable() && InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemGift))
            {
                possibilities.Add("gift");
            }
        }
        else
        {
            if (!Main.Instance.IsFriendPlace)
            {
                if (InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemMove))
                    possibilities.Add("move_item");
                if (!_model.itemModel.wallObject && !_model.itemModel.wallDecoration && InteractionManager.Instance.IsEnabled(this, InteractionsModel.Type.ItemMove))
                    //On ne tourne pas les murs (autorisé en user room) et les cadres
                {
                    possibilities.Add("rotate");
                }
            }
        }

        return possibilities.ToArray();
    }

    /// <summary>
    /// Puts the element back on game layer 9 under the game-scene parent. It sets the grid
    /// position, which recomputes the world position, and resets the scale. AddElement is sent
    /// after the reparent, so it reaches the game scene's hierarchy.
    /// </summary>
    protected virtual void SwitchToGameScene(Vector2 positionGrid)
    {
        _layer = 9;
        Utils.SetLayerRecursively(this.gameObject, _layer);
        transform.parent = Main.Instance.parentGameScene;
        position = positionGrid;
        Scale = Vector3.one;
        if (graphicObject != null)
        {
            graphicObject.transform.localPosition = Vector3.zero;
        }
        SendMessageUpwards("AddElement", this, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Moves the element to GUI layer 12. RemoveElement is sent before the reparent so that it
    /// still goes up through the game-scene ancestors, and it is sent the same way for each object
    /// resting on this one.
    /// </summary>
    protected void SwitchToGUIScene()
    {
        _layer = 12;
        Utils.SetLayerRecursively(this.gameObject, _layer);
        SendMessageUpwards("RemoveElement", this, SendMessageOptions.DontRequireReceiver);
        _parent = Main.Instance.parentGUI;
        transform.parent = _parent;
        List<StandardObject> listObj = ListObjectOn();
        if (listObj != null)
        {
            foreach (StandardObject obj in listObj)
            {
                SendMessageUpwards("RemoveElement", obj, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// An element holds one FX at a time, so any previous one is destroyed. The prefab is loaded
    /// from Resources under "Models/960x640/". It is placed at this element's position plus the
    /// offsets, one unit lower in z, scaled in x and y, and put on this GameObject's layer. It
    /// returns false for an empty name, a missing prefab or a prefab without an Animation. A
    /// non-looping FX is removed by WaitEndFX; a looping one stays until it is replaced or the
    /// element is destroyed.
    /// </summary>
    public bool PlayFx(string name, float offsetx = 0, float offsety = 0, float offsetz = 0, float scalex = 1, float scaley = 1, bool isLoop = false)
    {
        StopCoroutine("WaitEndFX");
        if (m_fxObj != null)
        {
            Destroy(m_fxObj);
        }
        GameObject fx;
        if (name != String.Empty)
            fx = (GameObject)Resources.Load("Models/960x640/" + name);
        else
            fx = null;
        if (fx != null)
        {
            m_fxObj = (GameObject)Instantiate(fx);
            m_fxObj.transform.parent = gameObject.transform.parent;
            Vector3 pos = new Vector3(transform.position.x + offsetx, transform.position.y + offsety, transform.position.z - 1 + offsetz);
            m_fxObj.transform.position = pos;
            m_fxObj.transform.localScale = new Vector3(scalex, scaley, 1);
            Utils.SetLayerRecursively(m_fxObj, gameObject.layer);
            if (m_fxObj.animation == null)
            {
                Destroy(m_fxObj);
                m_fxObj = null;
            }
            else
            {
                if (isLoop)
                    Utils.SetWrapAnimationRecursively(m_fxObj, WrapMode.Loop);
                m_fxObj.animation.Play();
                if (!isLoop)
                    StartCoroutine(WaitEndFX(m_fxObj));
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Waits for the longest animation in the FX. The cached FX is cleared only if it is still this
    /// one, so a newer FX is left alone. If DestroyElement deferred destroying this component until
    /// the FX ended, that is done here.
    /// </summary>
    protected IEnumerator WaitEndFX(GameObject fx)
    {
        if (fx != null)
        {
            yield return new WaitForSeconds(Utils.GetBiggestAnimationTime(fx));
        }
        if (m_fxObj.Equals(fx))
        {
            m_fxObj = null;
        }
        Destroy(fx);
        if (m_isBeingDestroyed)
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Length of the longest animation in the current FX, or 0 when none is playing.
    /// </summary>
    public float GetTimeFx()
    {
        float max = 0;
        if (m_fxObj != null)
        {
            max = Utils.GetBiggestAnimationTime(m_fxObj);
        }
        return max;
    }

    public virtual Vector3 Scale
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    /// <summary>
    /// The value is the transform's z, used as draw depth. Only a real change moves the transform,
    /// shows the dust again if it was visible, and calls the ElementHasBeenMoved hook that
    /// subclasses may override.
    /// </summary>
    public virtual float renderQueue
    {
        get { return _renderQueue; }
        set
        {
            Vector3 pos = new Vector3(this.transform.position.x, this.transform.position.y, value);
            if (_renderQueue != value || (this.transform.position != pos))
            {
                _renderQueue = value;
                this.transform.position = pos;
                if (_isDirtShown)
                    showDust(true);

                ElementHasBeenMoved();
            }
        }
    }

    protected virtual void ElementHasBeenMoved()
    {
    }

    /// <summary>
    /// A model width or height of 0 is treated as 1, so footprint math always covers at least one
    /// cell.
    /// </summary>
    public virtual uint width
    {
        get { return Math.Max(_model.width, 1); }
    }

    public virtual uint height
    {
        get { return Math.Max(_model.height, 1); }
    }

    /// <summary>
    /// uint.MaxValue stands for "in no room", the value RefreshPositionOnQuarter assigns when no
    /// complete room contains the element.
    /// </summary>
    public virtual uint roomId
    {
        get { return _model.roomId; }
        set { _model.roomId = value; }
    }

    //Special Cases
    public bool isOnAnotherObject
    {
        get { return IsOnAnotherObject; }
    }

    public uint brokenObjectID
    {
        get { return _brokenObjectID; }
        set { _brokenObjectID = value; }
    }
    public bool isBroken
    {
        get { return _model != null ? _model.isBroken : false; }
    }

    public ItemModel itemModel
    {
        get { return _model != null ? _model.itemModel : null; }
    }

    public uint id
    {
        get { return _model.id; }
    }

    public uint itemId
    {
        get
        {
            if (itemModel != null)
                return itemModel.id;
            else
                return 0;
        }
    }

    public string Orientation
    {
        get { return _model.GetOrientation(); }
        set
        {
            SetOrientation(value);
        }
    }

    public string layerVisible
    {
        get { return _layerFlashVisible; }
    }

    /// <summary>
    /// Chooses a clip state for the requested orientation. If the clip lacks it, the first name in
    /// Const.ORIENTATION_STATES that contains the request is taken, and its front/back opposite is
    /// tried: a request for "front1" on a clip that has only "back1" uses "back1". If that also
    /// fails, it falls back to "front1" at index 0. The state is switched only on a match or when
    /// the clip has a single state. The name is normalised, stored in the model, and the cached
    /// interaction points are dropped.
    /// </summary>
    protected virtual void SetOrientation(string state)
    {
        // A clip that has no states at all keeps its graphic, but the orientation is still
        // normalised and saved below.
        if (_movieClip != null && (_movieClip.states == null || _movieClip.states.Length == 0))
        {
            // Si on pose un objet de base sans state lancé
        }
        else
        {
            if (_movieClip != null)
            {
                bool changeState = false;
                int idx = Utils.GetOrientationStateIdx(_movieClip, state);
                if (idx >= 0)
                {
                    changeState = true;
                }

                if (!changeState)
                {
                    foreach (string str in Const.ORIENTATION_STATES)
                    {
                        if (str.Contains(state))
                        {
                            string front_or_back = string.Empty;
                            if (str == "front1")
                                front_or_back = "back1";
                            else if (str == "front2")
                                front_or_back = "back2";
                            else if (str == "back1")
                                front_or_back = "front1";
                            else if (str == "back2")
                                front_or_back = "front2";

                            idx = Utils.GetOrientationStateIdx(_movieClip, front_or_back);
                            if (idx >= 0)
                            {
                                state = front_or_back;
                                changeState = true;
                            }
                            break;
                        }
                    }
                }

                if (idx < 0)
                {
                    state = "front1";
                    idx = 0;
                }

                if (changeState || _movieClip.states.Length == 1)
                    _movieClip.SetState(idx);
            }
        }
        // Reduces the name to the first listed orientation it contains and falls back to "front1",
        // so the model only ever stores one of Const.ORIENTATION_STATES.
        bool isOrientationStateValid = false;
        foreach (string str in Const.ORIENTATION_STATES)
        {
            if (state.Contains(str))
            {
                isOrientationStateValid = true;
                state = str;
                break;
            }
        }

        if (!isOrientationStateValid)
            state = "front1";

        _model.SetOrientation(state);
        ResetInteractionPoints();
    }

    /// <summary>
    /// Turns world-space interaction points into grid cells just outside the footprint. For an
    /// element at (2,3) with width 2 and height 1, a point that floors to (4,3) only searches in x,
    /// and of its 3x3 neighbours only (4,3) lies in the right-hand column beside the footprint, so
    /// that cell is kept if its quarter is in the same room. A point inside the footprint searches
    /// both axes. Duplicates are skipped, and a null list gives an empty array.
    /// </summary>
    private Vector2[] GetApproximationQuarter(Vector3[] listToApproximate)
    {
        List<Vector2> listApproxQuater = new List<Vector2>();
        Vector2[] approxPosition = new Vector2[9];
        if (listToApproximate != null)
        {
            // An element whose interaction happens on top of itself returns its own unrounded
            // ground position as the only entry.
            if (m_isInteractionOverElem)
            {
                Vector2 realPos = Utils.getGroundPositionFromWorldPositionNotRound(worldPosition);
                listApproxQuater.Add(realPos);
                return listApproxQuater.ToArray();
            }
            foreach (Vector3 pos in listToApproximate)
            {
                Vector2 realPos = Utils.getGroundPositionFromWorldPositionNotRound(pos);
                float cornerValue = Mathf.Floor(realPos.x);
                float lE = Mathf.Floor(realPos.y);

                bool searchY = false;
                bool searchX = false;
                if (cornerValue < position.x || cornerValue >= position.x + width)
                {
                    searchX = true;
                }
                if (lE < position.y || lE >= position.y + height)
                {
                    searchY = true;
                }
                if (!searchX && !searchY)
                {
                    searchX = true;
                    searchY = true;
                }

                approxPosition[0] = new Vector2(cornerValue, lE);
                approxPosition[1] = new Vector2(cornerValue + 1, lE);
                approxPosition[2] = new Vector2(cornerValue, lE + 1);
                approxPosition[3] = new Vector2(cornerValue + 1, lE + 1);
                approxPosition[4] = new Vector2(cornerValue - 1, lE);
                approxPosition[5] = new Vector2(cornerValue, lE - 1);
                approxPosition[6] = new Vector2(cornerValue - 1, lE - 1);
                approxPosition[7] = new Vector2(cornerValue + 1, lE - 1);
                approxPosition[8] = new Vector2(cornerValue - 1, lE + 1);

                foreach (Vector2 v in approxPosition)
                {
                    Quarter q = Main.Instance.getQuarterAt(v);
                    if (q != null && q.roomId == roomId)
                    {
                        if (searchX && (v.x == position.x - 1 || v.x == position.x + width) && v.y >= position.y && v.y <= position.y + height - 1 && !listApproxQuater.Contains(v))
                        {
                            listApproxQuater.Add(v);
                        }
                        else if (searchY && (v.y == position.y - 1 || v.y == position.y + height) && v.x >= position.x && v.x <= position.x + width - 1 && !listApproxQuater.Contains(v))
                        {
                            listApproxQuater.Add(v);
                        }
                    }
                }
            }
        }
        return  listApproxQuater.ToArray();
    }

    /// <summary>
    /// Clears all three caches so the next access recomputes them. The graphicObject setter and
    /// SetOrientation call this because new graphics or a new orientation move the points.
    /// </summary>
    public virtual void ResetInteractionPoints()
    {
        m_interactionPoint = null;
        m_interactionShort = null;
        m_interactionShortGrid = null;
    }

    /// <summary>
    /// Not cached: each read rebuilds the cell list from the current interaction points.
    /// </summary>
    public Vector2[] InteractionPointQuarter
    {
        get
        {
            return GetApproximationQuarter(InteractionPointTab);
        }
    }

    /// <summary>
    /// Cached ring of cells around the footprint, minus the cells already used as interaction
    /// quarters.
    /// </summary>
    public Vector2[] InteractionPoufQuarterTab
    {
        get
        {
            if (m_interactionShortGrid == null)
                m_interactionShortGrid = GetPositionGridArroundObjectWithException(InteractionPointQuarter);
            return m_interactionShortGrid;
        }
    }

    /// <summary>
    /// Computed lazily and only once a movie clip exists. Until then it stays null and is retried
    /// on the next read. A visible "layer_behaviour" layer supplies one point per child mesh, or
    /// the ring around the object if it has no meshes. Without that layer, an intact element uses
    /// its own position as the single point. A broken element with no points falls back to the
    /// ring. An element resting on another object has the points lowered, or borrows the supporting
    /// object's points when it has none.
    /// </summary>
    public Vector3[] InteractionPointTab
    {
        get
        {
            if (m_interactionPoint == null && _movieClip != null)
            {
                m_isInteractionOverElem = false;
                UMovieClipLayer layerInteraction = _movieClip.FindVisibleByName("layer_behaviour") as UMovieClipLayer;

                if (layerInteraction != null)
                {
                    MeshFilter[] childsInteractions = layerInteraction.GetComponentsInChildren<MeshFilter>();
                    if (childsInteractions.Length > 0)
                    {
                        m_interactionPoint = new Vector3[childsInteractions.Length];
                        for (int i = 0; i < childsInteractions.Length; i++)
                            m_interactionPoint[i] = childsInteractions[i].transform.position;
                    }
                    else
                    {
                        m_interactionPoint = GetWorldPositionArroundObject();
                    }
                }
                else if (!isBroken)
                {
                    m_isInteractionOverElem = true;
                    m_interactionPoint = new Vector3[1];
                    m_interactionPoint[0] = worldPosition;
                }

                //Using elem with multiple interactif quarter (like Book shelf or Cushion)
                if (isBroken)
                {
                    if (m_interactionPoint == null || m_interactionPoint.Length == 0)
                    {
                        m_interactionPoint = GetWorldPositionArroundObject();
                    }
                }

                if (isOnAnotherObject)
                {
                    if (m_interactionPoint != null)
                    {
                        if (_model.objectThisIsOn != null && _model.objectThisIsOn.LayerPose != null)
                        {
                            int layerNum;
                            float deltaYPos = 87f; //87 pour layer frame, chaise
                            string layerPoseTabFA = _model.objectThisIsOn.LayerPose.name;
                            // The last character of the supporting object's pose layer name gives
                            // the height: a name ending in '3' lowers the points by 3 × 43.5 =
                            // 130.5, and a name that does not end in a digit keeps 87.
                            if (int.TryParse(layerPoseTabFA[layerPoseTabFA.Length - 1].ToString(), out layerNum))
                            {
                                deltaYPos = layerNum * 43.5f;
                            }
                            for (int i = 0; i < m_interactionPoint.Length; i++)
                            {
                                m_interactionPoint[i].y -= deltaYPos;
                            }
                        }
                    }
                    else if (_model.objectThisIsOn != null)
                    {
                        m_interactionPoint = _model.objectThisIsOn.InteractionPointTab;
                    }
                }


            }

            return m_interactionPoint;
        }
    }

    /// <summary>
    /// Maps the ring cells to their quarters' world positions and skips cells that have no quarter.
    /// </summary>
    private Vector3[] GetWorldPositionArroundObject()
    {
        Vector2[] tabPos = GetPositionGridArroundObjectWithException();
        List<Vector3> worldPos = new List<Vector3>(tabPos.Length);
        foreach (Vector2 pos in tabPos)
        {
            Quarter q = Main.Instance.grid.GetQuarterAt(pos);
            if (q != null)
                worldPos.Add(q.worldPosition);
        }
        return worldPos.ToArray();
    }

    /// <summary>
    /// Lists the cells that touch the footprint's sides, without the corners: 2 × (width + height)
    /// cells. For (2,3) with width 2 and height 1 it gives (2,2), (2,4), (3,2), (3,4), (1,3) and
    /// (4,3). Each exception removes the first cell that matches it.
    /// </summary>
    private Vector2[] GetPositionGridArroundObjectWithException(Vector2[] exception = null)
    {
        List<Vector2> col = new List<Vector2>();
        float w = width - 1;
        float h = height - 1;
        if (w < 0)
            w = 0;
        if (h < 0)
            h = 0;

        int minX = (int)position.x;
        int maxX = (int)(position.x + w);
        int minY = (int)position.y;
        int maxY = (int)(position.y + h);

        for (int x = minX; x <= maxX; ++x)
        {
            col.Add(new Vector2(x, minY - 1));
            col.Add(new Vector2(x, maxY + 1));
        }
        for (int y = minY; y <= maxY; ++y)
        {
            col.Add(new Vector2(minX - 1, y));
            col.Add(new Vector2(maxX + 1, y));
        }
        if (exception != null)
        {
            foreach (Vector2 ex in exception)
            {
                int idExp = col.FindIndex(delegate(Vector2 obj) { return obj.x == ex.x && obj.y == ex.y; });
                if (idExp != -1)
                    col.RemoveAt(idExp);
            }
        }
        return col.ToArray();
    }

    private Vector3[] GetPositionArroundObject()
    {
        Vector2[] tabPos = InteractionPoufQuarterTab;
        List<Vector3> worldPos = new List<Vector3>(tabPos.Length);
        foreach (Vector2 pos in tabPos)
        {
            Quarter q = Main.Instance.grid.GetQuarterAt(pos);
            if (q != null)
                worldPos.Add(q.worldPosition);
        }
        return worldPos.ToArray();
    }

    /// <summary>
    /// Cached. The lowering for an element resting on another object is the same as in
    /// InteractionPointTab, applied once when the cache is filled.
    /// </summary>
    public Vector3[] InteractionPouf
    {
        get
        {
            if (m_interactionShort == null)
            {
                m_interactionShort = GetPositionArroundObject();
                if (isOnAnotherObject)
                {
                    if (m_interactionShort != null)
                    {
                        if (_model.objectThisIsOn != null && _model.objectThisIsOn.LayerPose != null)
                        {
                            int layerNum;
                            float deltaYPos = 87f; //87 pour layer frame, chaise
                            string layerPoseTabFA = _model.objectThisIsOn.LayerPose.name;
                            if (int.TryParse(layerPoseTabFA[layerPoseTabFA.Length - 1].ToString(), out layerNum))
                            {
                                deltaYPos = layerNum * 43.5f;
                            }
                            for (int i = 0; i < m_interactionShort.Length; i++)
                            {
                                m_interactionShort[i].y -= deltaYPos;
                            }
                        }
                    }
                    else if (_model.objectThisIsOn != null)
                    {
                        m_interactionShort = _model.objectThisIsOn.InteractionPouf;
                    }
                }
            }

            return m_interactionShort;
        }
    }

    /// <summary>
    /// Only a real change of visibility hides or shows the element, and each one plays the small
    /// burst FX.
    /// </summary>
    public void Hide()
    {
        if (IsVisible)
        {
            SetVisible(false);
            PlayFx("FX/FX_FX_GEN_mc_burst_small");
        }
    }

    public void Show()
    {
        if (!IsVisible)
        {
            SetVisible(true);
            PlayFx("FX/FX_FX_GEN_mc_burst_small");
        }
    }

    public void PlayPopFX()
    {
        PlayFx("FX/FX_FX_GEN_mc_burst_small");
    }

    public void SetDestroyFX(string name)
    {
        m_strDestroyFX = name;
    }

    public bool PlayDestroyFX()
    {
        return PlayFx(m_strDestroyFX);
    }

    /// <summary>
    /// The first matching test wins. For an element at (5,5) with width 2, a target at (3,9) gives
    /// back1, (6,2) gives back2, (6,9) gives front2, and (8,9) gives front1.
    /// </summary>
    public void LookAt(Vector2 posToLookAt)
    {
        if (posToLookAt.x < position.x)
        {
            Orientation = "back1";
            return;
        }
        if (posToLookAt.y < position.y)
        {
            Orientation = "back2";
            return;
        }
        if (posToLookAt.x < position.x + width)
        {
            Orientation = "front2";
            return;
        }
        Orientation = "front1";
    }
    /// <summary>
    /// Two elements face each other only if they are apart along one axis with matching
    /// orientations: front1 on the lower-x one and back1 on the other for x, or front2 and back2
    /// for y. The gap on the other axis must also be 0 or smaller than the gap on the facing axis.
    /// The x test is tried first.
    /// </summary>
    public bool IsFacing(Element _elem)
    {
        bool bIsFacing = false;
        if (_elem != null)
        {
            Vector2 A = positionMin;
            Vector2 B = positionMax;
            Vector2 P = _elem.positionMin;
            Vector2 Q = _elem.positionMax;
            if (B.x < P.x)
            {
                if (Orientation == "front1"
                    && _elem.Orientation == "back1")
                {
                    float minDistY = GetMinDistanceYToElem(_elem);
                    float minDistX = GetMinDistanceXToElem(_elem);
                    if (minDistY == 0 || minDistY < minDistX)
                    {
                        bIsFacing = true;
                    }
                }
            }
            else if (Q.x < A.x)
            {
                if (_elem.Orientation == "front1"
                    && Orientation == "back1")
                {
                    float minDistY = GetMinDistanceYToElem(_elem);
                    float minDistX = GetMinDistanceXToElem(_elem);
                    if (minDistY == 0 || minDistY < minDistX)
                    {
                        bIsFacing = true;
                    }
                }
            }
            if (!bIsFacing)
            {
                if (B.y < P.y)
                {
                    if (Orientation == "front2"
                        && _elem.Orientation == "back2")
                    {
                        float minDistX = GetMinDistanceXToElem(_elem);
                        float minDistY = GetMinDistanceYToElem(_elem);
                        if (minDistX == 0 || minDistX < minDistY)
                        {
                            bIsFacing = true;
                        }
                    }
                }
                else if (Q.y < A.y)
                {
                    if (_elem.Orientation == "front2"
                        && Orientation == "back2")
                    {
                        float minDistX = GetMinDistanceXToElem(_elem);
                        float minDistY = GetMinDistanceYToElem(_elem);
                        if (minDistX == 0 || minDistX < minDistY)
                        {
                            bIsFacing = true;
                        }
                    }
                }
            }
        }
        return bIsFacing;
    }
    /// <summary>
    /// Rounds down the Euclidean length of the two cell gaps: gaps of 3 and 4 give 5, and gaps of 1
    /// and 1 give floor(1.414) = 1.
    /// </summary>
    public int GetMinDistanceToElem(Element _elem)
    {
        float minDistX = GetMinDistanceXToElem(_elem);
        float minDistY = GetMinDistanceYToElem(_elem);
        int minDist = Mathf.FloorToInt(Mathf.Sqrt((minDistX*minDistX) + (minDistY*minDistY)));

        return minDist;
    }
    /// <summary>
    /// Counts the empty columns between the footprints: a right edge at 3 and a left edge at 6 give
    /// 2 (columns 4 and 5). Overlapping or touching footprints, or a null element, give 0. The Y
    /// version below works the same way on rows.
    /// </summary>
    public float GetMinDistanceXToElem(Element _elem)
    {
        float minDistX = 0;
        if (_elem != null)
        {
            Vector2 A = positionMin;
            Vector2 B = positionMax;
            Vector2 P = _elem.positionMin;
            Vector2 Q = _elem.positionMax;
            if (B.x < P.x)
            {
                minDistX = P.x - B.x - 1;
            }
            else if (Q.x < A.x)
            {
                minDistX = A.x - Q.x - 1;
            }
        }
        return minDistX;
    }
    public float GetMinDistanceYToElem(Element _elem)
    {
        float minDistY = 0;
        if (_elem != null)
        {
            Vector2 A = positionMin;
            Vector2 B = positionMax;
            Vector2 P = _elem.positionMin;
            Vector2 Q = _elem.positionMax;
            if (B.y < P.y)
            {
                minDistY = P.y - B.y - 1;
            }
            else if (Q.y < A.y)
            {
                minDistY = A.y - Q.y - 1;
            }
        }
        return minDistY;
    }

    /// <summary>
    /// Runs only once. It notifies the parents and leaves edition mode if this element was being
    /// edited. With FX requested and a graphic present, it hides the graphic and plays the destroy
    /// FX; if that starts, destroying the component waits for WaitEndFX. Otherwise the component is
    /// destroyed now, and OnDestroy then destroys the GameObject.
    /// </summary>
    public virtual void DestroyElement(bool playFX = false )
    {
        if (!m_isBeingDestroyed)
        {
            SendMessageUpwards("RemoveElement", this, SendMessageOptions.DontRequireReceiver);
            m_isBeingDestroyed = true;
            EditableObject eo = this as EditableObject;
            if(eo != null && eo.editionMode)
            {
                Main.Instance.SetEditionMode(false);
            }

            if (playFX && graphicObject != null)
            {
                graphicObject.SetActive(false);
                playFX = PlayDestroyFX();
                TriggerManager.instance.OnElemDestroy(this);
            }

            if (!playFX)
                Destroy(this);
        }
    }

    public MelviFen.Unity.UMovieClipBase FindByName(string toFind)
    {
        UMovieClipBase obj = null;
        if (_movieClip != null)
            obj = _movieClip.FindByName(toFind);
        return obj;
    }

    public void SetLayerObject(int layer)
    {
        _layer = layer;
        Utils.SetLayerRecursively(this.gameObject, _layer);
    }

    /// <summary>
    /// The request is stored and applied on the next Update unless updateNow is set. The debug
    /// drawing of interaction points follows the request.
    /// </summary>
    public void SetSelected(bool selected, bool updateNow = false)
    {
        m_nextSelectedState = selected;
        if (updateNow)
            UpdateSelectedState();
        DebugEnable(selected);
    }

    public bool isUsed { get { return m_isSelected; } }

    protected bool m_isSelected = false;
    protected bool m_nextSelectedState = false;

    /// <summary>
    /// Applies the pending selection and notifies the trigger manager only when the state really
    /// changes.
    /// </summary>
    protected virtual void UpdateSelectedState()
    {
        if (m_nextSelectedState != m_isSelected)
        {
            m_isSelected = m_nextSelectedState;
            TriggerManager.instance.OnElemSelected(this);
        }
    }


    protected bool m_initialized = false;
    private Element m_elemToUpgrade = null;

    /// <summary>
    /// Only breakable items with wear above their minimum can be repaired; with a minimum of 0, a
    /// wear of 0 gives false.
    /// </summary>
    public bool isRepairable {
        get
        {
            if (itemModel == null)
                return false;
            if (!itemModel.breakable)
                return false;
            int usury = GetCurrentUsury();
            if (usury <= GetMinUsury())
                return false;

            return true;
        }
    }
    /// <summary>
    /// Requires an item that can get dirty, is not broken and has at least GDModel's minimum dirt
    /// to clean.
    /// </summary>
    public bool isCleanable
    {
        get
        {
            return (itemModel != null && itemModel.dirty && !isBroken && GetCurrentDirt() >= GDModel.instance.dirtMinToClean);
        }
    }

    /// <summary>
    /// Lets this element take the place of an existing one while the purchase is confirmed. Any
    /// earlier pending swap is cancelled first. The old element is hidden and removed from Main,
    /// its orientation and position are copied, and the camera jumps to that quarter.
    /// ConfirmUpgrade later ends the swap.
    /// </summary>
    public void AskForUpgrade(Element elemToUpgrade)
    {
        ConfirmUpgrade(false);
        m_elemToUpgrade = elemToUpgrade;
        Main.Instance.RemoveElement(m_elemToUpgrade);
        m_elemToUpgrade.SetVisible(false);
        Orientation = m_elemToUpgrade.Orientation;
        SwitchToGameScene(m_elemToUpgrade.position);
        //Send current model of item so that special cases - giftbox ...  - can be handled
        Main.Instance.AskConfirmBuy(this, ElemModel);
        CameraBehaviour cb = (CameraBehaviour)Camera.main.GetComponent("CameraBehaviour");
        cb.GoToQuarterImmediately((int)position.x, (int)position.y);
    }

    /// <summary>
    /// With confirmation, the old element's model is destroyed and true is returned. Without it,
    /// the old element is shown again and put back at its position. Either way the pending
    /// reference is dropped, so a second call returns false.
    /// </summary>
    public bool ConfirmUpgrade(bool bConfirm)
    {
        bool upgrading = false;
        if (m_elemToUpgrade != null)
        {
            if (bConfirm)
            {
                m_elemToUpgrade.ElemModel.DestroyElemModel(false);
                upgrading = true;
            }
            else
            {
                m_elemToUpgrade.SetVisible(true);
                m_elemToUpgrade.SwitchToGameScene(m_elemToUpgrade.position);
            }
            m_elemToUpgrade = null;
        }
        return upgrading;
    }

    public ElementModel upgradingElemModel
    {
        get { return (m_elemToUpgrade != null) ? m_elemToUpgrade.ElemModel : null; }
    }

    public bool isUpgrading
    {
        get
        {
            return (m_elemToUpgrade != null);
        }
    }    

    /// <summary>
    /// Duplicate quarters are ignored, but OnChange runs on every call.
    /// </summary>
    public virtual void OnQuarterAdd(Quarter quarter)
    {
        if (quarter != null && !quarterList.Contains(quarter))
        {
            quarterList.Add(quarter);
            DisasterManager.instance.UpdateQuarterInfo(quarter);
        }
        OnChange();
    }
    /// <summary>
    /// OnChange is skipped while the application is closing.
    /// </summary>
    public virtual void OnQuarterRemove(Quarter quarter)
    {
        if (quarter != null && quarterList.Contains(quarter))
        {
            quarterList.Remove(quarter);
            DisasterManager.instance.UpdateQuarterInfo(quarter);
        }
        if (!Main.isApplicationClosing)
            OnChange();
    }
    public virtual void OnQuarterChange(Quarter quarter)
    {
    }

    public virtual void LoadOrUnloadAsset(bool load)
    {
    }

    /// <summary>
    /// A failed load counts as loaded, so callers do not try again.
    /// </summary>
    public bool IsAssetLoaded()
    {
        if (_model != null && _model.ErrorLoading)
            return true;
        return (graphicObject != null);
    }

    /// <summary>
    /// True while any ObjectLoader component exists, even one that has been stopped.
    /// </summary>
    public bool IsLoadingView()
    {
        return (gameObject.GetComponent<ObjectLoader>() != null);
    }

    public virtual bool CanBeSeeByCamera(Plane[] camPlanes)
    {
        return true;
    }

    public void RefreshQuarterOccupancy()
    {
        foreach (Quarter quarter in quarterList)
        {
            quarter.CalculateOccupancy();
        }
    }

    /// <summary>
    /// Placing the element on the grid grants its skill bonus, plays the appearance animation and
    /// updates the clean button.
    /// </summary>
    public void OnGridAdd()
    {
        isOnGrid = true;
        AddSkillBonus();
        //Play anim at apparition
        PlayAppearAnim();

        Main.Instance.CheckCleanButton();
    }

    public void OnGridRemove()
    {
        isOnGrid = false;
        RemoveSkillBonus();
        OnChange();
        Main.Instance.CheckCleanButton();
    }

    /// <summary>
    /// The flag makes sure the bonus is added at most once. It is never added in a friend's place
    /// or for a model id of 0.
    /// </summary>
    public void AddSkillBonus()
    {
        if (!isSkillBonusAdded && isOnGrid && Main.Instance != null && !Main.Instance.IsFriendPlace && Main.Instance.Player != null && ElemModel != null && ElemModel.id > 0)
        {
            isSkillBonusAdded = true;
            Main.Instance.Player.AddItemSkillBonus(itemModel);
        }
    }

    /// <summary>
    /// Takes back only a bonus this element added, and only outside a friend's place.
    /// </summary>
    public void RemoveSkillBonus()
    {
        if (isSkillBonusAdded && Main.Instance != null && !Main.Instance.IsFriendPlace && Main.Instance.Player != null)
        {
            isSkillBonusAdded = false;
            Main.Instance.Player.RemoveItemSkillBonus(itemModel);
        }
    }

    public bool hasObjectOn()
    {
        if (_model != null && _model.listObjectOnThisObject != null && _model.listObjectOnThisObject.Count > 0)
        {
            return true;
        }
        return false;
    }

    public List<StandardObject> ListObjectOn()
    {
        if (_model != null)
        {
            return _model.listObjectOnThisObject;
        }
        return null;
    }

    // Refresh everything, you might use it when an element has changed. For example, if item state has changed
    // and a missal is now on it. (Since missal stay on the last data save)
    public void OnChange()
    {
        UpdateUsuryGraph(true);
        UpdateDirtGraph(true);
        if(ElemModel != null)
        {
            ElemModel.OnChange();
        }
    }

    /// <summary>
    /// Keeps the exact world position and derives the grid cell from it, passing false so the
    /// element is not snapped to the quarter's centre.
    /// </summary>
    public void SetWorldPositionOnQuarter(Vector3 worldPos)
    {
        worldPosition = worldPos;
        Quarter q = Main.Instance.getQuarterAt(Utils.getGroundPositionFromWorldPosition(worldPos));
        SetOnQuarter(q, false);
    }

    /// <summary>
    /// A quarter is valid only if it exists, is visible, and belongs to a room whose status is
    /// COMPLETE.
    /// </summary>
    public virtual bool IsQuarterValidForElem(Quarter quarter)
    {
        if (quarter != null && quarter.IsVisible)
        {
            Room r = null;
            if (Main.Instance != null)
                r = Main.Instance.GetRoom(quarter.roomId);
            if (r != null)
                return r.Status == Room.RoomStatus.COMPLETE;
            else
                return false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// On an invalid quarter the element stays where it is in the world, and room membership is
    /// rebuilt from that position. On a valid one it is optionally snapped to the quarter and takes
    /// its grid position.
    /// </summary>
    public virtual void SetOnQuarter(Quarter quarter, bool updateWorldPos = true)
    {
        if (!IsQuarterValidForElem(quarter))
        {
            RefreshPositionOnQuarter(updateWorldPos);
        }
        else
        {
            if (updateWorldPos)
                worldPosition = quarter.worldPosition;
            SetPosition(quarter.position, false);
        }
    }

    /// <summary>
    /// Room membership is rebuilt only when the grid position actually changes or forceRefresh is
    /// set. With updateWorldPos, the grid position is then re-derived from the snapped world
    /// position.
    /// </summary>
    public void SetPosition(Vector2 newPosition, bool updateWorldPos = true, bool forceRefresh = false)
    {
        if (updateWorldPos)
        {
            Quarter q = Main.Instance.getQuarterAt(newPosition);
            if (q != null)
                worldPosition = q.worldPosition;
        }
        if (_model != null)
        {
            if (newPosition != _model.position || forceRefresh)
            {
                _model.position = newPosition;
                RefreshPositionOnQuarter(updateWorldPos);
            }
        }
    }

    /// <summary>
    /// Leaves the current room, optionally re-derives the grid cell from the world position, and
    /// joins the first complete room that contains that cell. If none does, roomId becomes
    /// uint.MaxValue and the element joins that room if the grid has one.
    /// </summary>
    public virtual void RefreshPositionOnQuarter(bool updateFromWorldPos = true)
    {
        bool bIsInRoom = false;
        if (Main.Instance != null && Main.Instance.grid != null)
        {
            Grid grid = Main.Instance.grid;

            // Retirer l'objet de sa room actuelle
            Room actualRoom = grid.GetRoom(roomId);
            if (actualRoom != null)
                actualRoom.RemoveElement(this);

            // On met à jour la position de l'élément, depuis sa position monde
            if (_model != null && updateFromWorldPos)
            {
                Vector2 newPos = Utils.getGroundPositionFromWorldPosition(worldPosition);
                _model.position = newPos;
            }

            // On test sa nouvelle position sur les rooms
            foreach (Room r in grid.listRooms)
            {
                if (r.Status == Room.RoomStatus.COMPLETE && r.contain(position))
                {
                    r.AddElement(this);
                    bIsInRoom = true;
                    break;
                }
            }


            // Si l'objet n'est dans aucune room, on le place dans la room -1
            if (!bIsInRoom)
            {
                roomId = uint.MaxValue;
                if (grid != null)
                {
                    Room roomNull = grid.GetRoom(uint.MaxValue);
                    if (roomNull != null)
                    {
                        roomNull.AddElement(this);
                    }
                }
            }

        }
    }
    /// <summary>
    /// Forces the object to reload its 3D
    /// </summary>
    /// <param name="force">If set to <c>true</c> reload everything.</param>
    protected IEnumerator Rebuild(bool force)
    {
        // Without force, a loader that is still running is left to finish. With force, it is
        // stopped and the asset is chosen again.
        ObjectLoader obj = gameObject.GetComponent<ObjectLoader>();
        if (obj != null && !obj.IsStoped && !force)
            yield break;
        if (obj != null)
            obj.Stop();

        string nameToLoad;
        ElementModel.ElemState stateElem = _model.stateElem;
        if (stateElem == ElementModel.ElemState.CARDBOARD_BOX)
        {
            // A cardboard box picks a random variant from Const.ASSET_CARDBOARD_BOX. Otherwise the
            // broken replacement item or the item itself gives the resource name.
            nameToLoad = Const.ASSET_CARDBOARD_BOX[UnityEngine.Random.Range(0, Const.ASSET_CARDBOARD_BOX.Length)];
        }
        else
        {
            if (_brokenAppearence && _brokenObjectID != 0)
            {
                ItemModel modelBroken = ItemModel.GetItemModel(_brokenObjectID);
                nameToLoad = modelBroken.nameResources;
            }
            else
                nameToLoad = itemModel.nameResources;
        }
        WwwRes bundle = ObjectFactory.instance.GetSceneElementBundle("objects/android/", nameToLoad);
        UpdateObject(bundle, nameToLoad);
        yield return true;
    }

    /// <summary>
    /// Reachable when PathFinder returns a path with at least one step from the character to this
    /// element.
    /// </summary>
    public bool IsReachableByPM(Character _perfectMan, bool _useMagicPoof = false)
    {
        if (_perfectMan != null)
        {
            List<GroundElement> path = PathFinder.GetPath(_perfectMan.position, this, _useMagicPoof);
            if (path != null && path.Count >= 1)
            {
                return true;
            }
        }
        return false;
    }

    public enum ELEM_SORT_TYPE
    {
        CLASSIC,
        SLEEP,
        STUPIDITY
    }

    /// <summary>
    /// Sorts the list in place. CLASSIC uses ElementModel.SortBest. SLEEP and STUPIDITY compute
    /// each key once and sort copies, SLEEP by ascending sleep frequency at the player's level and
    /// STUPIDITY by descending target level. List.Sort is not stable, so elements with equal keys
    /// may change order.
    /// </summary>
    public static void SortBestElem(ref List<Element> _listElem, ELEM_SORT_TYPE _sortType = ELEM_SORT_TYPE.CLASSIC)
    {
        if (_sortType == ELEM_SORT_TYPE.CLASSIC)
        {
            _listElem.Sort(delegate (Element _elem1, Element _elem2)
            {
                return ElementModel.SortBest(_elem1.ElemModel, _elem2.ElemModel);
            }
            );
        }
        else if (_sortType == ELEM_SORT_TYPE.SLEEP)
        {
            int PM_Level = Main.Instance.Player.level;
            List<ElemSortInfoStruct> tmpListElem = new List<ElemSortInfoStruct>(_listElem.Count);
            foreach (Element elem in _listElem)
            {
                ElemSortInfoStruct tmpInfo = new ElemSortInfoStruct();
                tmpInfo.element = elem;
                tmpInfo.fSortInfo = SleepConsequenceModel.GetSleepFrequency(elem, PM_Level);
                tmpListElem.Add(tmpInfo);
            }

            tmpListElem.Sort(delegate (ElemSortInfoStruct _elem1, ElemSortInfoStruct _elem2)
            {
                // Sorts by ascending sleep frequency.
                return _elem1.fSortInfo.CompareTo(_elem2.fSortInfo);
            }
            );

            _listElem.Clear();
            foreach (ElemSortInfoStruct elemSortInfo in tmpListElem)
            {
                _listElem.Add(elemSortInfo.element);
            }
        }
        else if (_sortType == ELEM_SORT_TYPE.STUPIDITY)
        {
            List<ElemSortInfoStruct> tmpListElem = new List<ElemSortInfoStruct>(_listElem.Count);
            foreach (Element elem in _listElem)
            {
                ElemSortInfoStruct tmpInfo = new ElemSortInfoStruct();
                tmpInfo.element = elem;
                tmpInfo.fSortInfo = elem.GetStupidityTargetLevel();
                tmpListElem.Add(tmpInfo);
            }
            tmpListElem.Sort(delegate (ElemSortInfoStruct _elem1, ElemSortInfoStruct _elem2)
            {
                // Sorts by descending stupidity level.
                return _elem2.fSortInfo.CompareTo(_elem1.fSortInfo);
            }
            );
            _listElem.Clear();
            foreach (ElemSortInfoStruct elemSortInfo in tmpListElem)
            {
                _listElem.Add(elemSortInfo.element);
            }
        }
    }

    private struct ElemSortInfoStruct
    {
        public Element element;
        public float fSortInfo;
    }

    /// <summary>
    /// Acts only when the state being destroyed is the current one: it is ended with force, its
    /// component destroyed, and the slot cleared.
    /// </summary>
    public void OnDestroyAnimState(IAnimationState animState)
    {
        if (!active)
            return;
        if (_currentAnimState == animState)
        {
            _currentAnimState.AskEnd(true);
            Destroy(_currentAnimState as MonoBehaviour);
            _currentAnimState = null;

        }
    }    

    /// <summary>
    /// With no current state, an ElemAnimState component is added whatever the ID, because the
    /// switch only has a default branch. Otherwise the request is queued and the current state is
    /// completed, so the queue head, not necessarily this request, starts next.
    /// </summary>
    protected virtual void SetAnimState(uint newStateID, params object[] parameters)
    {
        if (m_isBeingDestroyed)
            return;
        if (_currentAnimState == null)
        {
            switch ((CharacterConstants.ANIMATION_STATES)(newStateID))
            {
                default:
                    //Anim par défaut pour objet
                    {
                        _currentAnimState = base.gameObject.AddComponent<ElemAnimState>();
                    }
                    break;
            }

            if (_currentAnimState != null)
            {
                _currentAnimState.SetParams(parameters);
            }
        }
        else
        {
            EnqueueAnimState((CharacterConstants.ANIMATION_STATES)newStateID, parameters);
            CompleteAnimState();
        }
    }

    /// <summary>
    /// The flag blocks re-entry while the current state is forcibly ended. It is cleared before the
    /// queue head is popped, so the SetAnimState call that follows can complete states again.
    /// </summary>
    public virtual void CompleteAnimState()
    {
        if (_completeAnimState)
        {
            return;
        }

        _completeAnimState = true;
        if (_currentAnimState != null)
        {
            _currentAnimState.AskEnd(true);
            _currentAnimState = null;
        }

        _completeAnimState = false;
        if (_nextAnimStates == null || _nextAnimStates.Count == 0)
        {
            return;
        }

        Element.AnimStateParameters animParam = _nextAnimStates[0];
        _nextAnimStates.RemoveAt(0);
        SetAnimState((uint)animParam.stateId, animParam.parameters);
    }

    public void ClearAnimStateQueue()
    {
        if (_nextAnimStates != null)
        {
            _nextAnimStates.Clear();
        }
    }

    public void EnqueueAnimState(CharacterConstants.ANIMATION_STATES newStateID, params object[] parameters)
    {
        Element.AnimStateParameters item = new Element.AnimStateParameters();
        item.stateId = newStateID;
        item.parameters = parameters;
        _nextAnimStates.Add(item);
    }

    /// <summary>
    /// With no current state the queue advances at once. Otherwise the current state is only asked
    /// to end without force, and the queue is not advanced here.
    /// </summary>
    public void FinishCurrentAnimState()
    {
        if (_currentAnimState == null)
        {
            CompleteAnimState();
        }
        else
        {
            _currentAnimState.AskEnd(false);
        }
    }

    public void StopAnim()
    {
        ClearAnimStateQueue();
        FinishCurrentAnimState();
    }

    protected struct AnimStateParameters
    {
        public CharacterConstants.ANIMATION_STATES stateId;
        public object[] parameters;
    }

    /// <summary>
    /// An unknown tag is still played if an end callback is given. The queue is cleared, a
    /// PLAY_ANIM_TAG state is queued with {tag, null, start, end}, and the current state is
    /// finished.
    /// </summary>
    public virtual bool PlayAnimTag(int animTag, DelegateStartSequence OnAnimStart = null, DelegateAnimStateEnd OnAnimEnd = null)
    {
        AnimTagModel animTagModel = AnimTagModel.GetAnimTag(animTag);
        //On peut quand même jouer une anim no tag au contraire de Perfect Man pour les bais
        if (animTagModel == null && OnAnimEnd == null)
        {
            return false;
        }

        ClearAnimStateQueue();

        EnqueueAnimState(CharacterConstants.ANIMATION_STATES.PLAY_ANIM_TAG,
            new object[] { animTag, null, OnAnimStart, OnAnimEnd });
        FinishCurrentAnimState();
        return true;
    }

    /// <summary>
    /// A loop is built from callbacks: the start callback always returns the stored tag and the end
    /// callback returns -1. The method returns true even when PlayAnimTag refuses the tag.
    /// </summary>
    public virtual bool PlayTag(int animTag, bool _loop = false)
    {
        DelegateStartSequence onAnimStartCB = null;
        DelegateAnimStateEnd onAnimEndCB = null;
        if (_loop)
        {
            m_loopAnimTag = animTag;
            onAnimStartCB = new DelegateStartSequence(OnAnimLoopStart);
            onAnimEndCB = new DelegateAnimStateEnd(OnAnimLoopEnd);
        }
        PlayAnimTag(animTag, onAnimStartCB, onAnimEndCB);
        return true;
    }

    int OnAnimLoopStart(int lastAnimTagPlayed, bool preload)
    {
        return m_loopAnimTag;
    }

    int OnAnimLoopEnd(bool isEnding, bool isPreloading)
    {
        return -1;
    }

    public bool isForcingEnd { get { return _completeAnimState; } }



    /// <summary>
    /// A tag of -1 means no appearance animation. Before the graphic exists, the element is hidden
    /// and the flag is set so that the graphicObject setter calls this again. Once the graphic
    /// exists, the element is shown, the tag is played and then reset to -1, so the animation plays
    /// only once.
    /// </summary>
    public void PlayAppearAnim()
    {
        if (ElemModel != null && ElemModel.GetAppearAnimTag() != -1)
        {
            m_playAppearAnim = true;
            SetVisible(false);
            if (m_graphicObject != null)
            {
                SetVisible(true);
                PlayAnimTag(ElemModel.GetAppearAnimTag());
                ElemModel.SetAppearAnimTag(-1);
                m_playAppearAnim = false;
            }
        }
    }

    /// <summary>
    /// Enabling has an effect only while Main's debug grid is on; disabling always works.
    /// </summary>
    public virtual void DebugEnable(bool _enable = true)
    {
        if (_enable && !Main.Instance.IsDebugGridEnable())
            return;
        m_isDebugEnable = _enable;
    }

    public virtual void DebugShowInteractionPoints()
    {
        if (!m_isDebugEnable)
            return;
        if (m_interactionPoint != null)
        {
            foreach (Vector3 vPoint in m_interactionPoint)
            {
                Vector3 P0 = vPoint;
                Vector3 P1 = vPoint;
                P1.y = P1.y + 100;

                Debug.DrawLine(P0, P1, Color.blue);
            }
        }
    }

    protected bool m_isDebugEnable = false;

    public virtual bool highlight
    {
        get { return false; }
        set { }
    }

    /// <summary>Déclenche l'utilisation de cet élément par l'utilisateur.
    /// Cette méthode compte le nombre d'utilisation de cet élément et fait usager l'élément si nécessaire.</summary>
    /// <returns>Retourne true si l'élément a pu être utilisé, false sinon.</returns>
    public bool Use()
    {
        if (_model != null)
            return _model.Use();
        return false;
    }

    ///<summary>Retourne true si l'élément a atteint sa limite d'utilisation, false sinon.</summary>
	public bool IsUseLimitReached()
    {
        if (_model != null)
            return _model.IsUseLimitReached();
        return false;
    }

    ///<summary>Retourne le nombre d'utilisation de cet objet.</summary>
    public int GetUseCount()
    {
        if (_model != null)
            return _model.GetUseCount();
        return 0;
    }

    ///<summary>Retourne la limite d'utilisation de cet objet.</summary>
    public int GetUseLimit()
    {
        if (_model != null)
            return _model.GetUseLimit();
        return 0;
    }

    public bool IsWaste()
    {
        if (ElemModel != null)
            return ElemModel.IsWaste();
        return false;
    }

    /// <summary>Retourne True si l'objet est un accessoire. (qui se met sur/dans un autre objet)</summary>
    public bool IsAccessory()
    {
        if (ElemModel != null)
            return ElemModel.IsAccessory();
        return false;
    }

    /// <summary>Retourne True si l'objet est un vêtement.</summary>
    public bool IsCloth()
    {
        if (ElemModel != null)
            return ElemModel.IsCloth();
        return false;
    }


    /// <summary>Retourne le niveau stupide de PM à attendre lorsqu'on utilise l'élément.</summary>
    public float GetStupidityTargetLevel()
    {
        float fStupid = 0f;
        if (ElemModel != null)
            fStupid = ElemModel.GetStupidityTargetLevel();
        return fStupid;
    }

    //Open API to prevent element removal
    public bool IsRemovable()
    {
        // Without a model the element counts as removable.
        bool canBeRemoved = true;
        if (ElemModel != null)
        {
            canBeRemoved = ElemModel.IsRemovable();
        }

        return canBeRemoved;
    }

    /// <summary>
    /// A split bundle contains an "objects_names" holder that lists its variant assets; the variant
    /// matching the current orientation and wear is chosen before instantiation. Other bundles keep
    /// index -1 and use their main asset.
    /// </summary>
    protected void InstantiateSplitBundle(ObjectLoader obj)
    {
        AssetBundle assetbundle = obj.bundle;
        m_iCurClipNameIndex = -1;
        m_strBundleName = obj.nameToLoad;
        if (assetbundle.Contains("objects_names"))
        {
            m_bIsSplitItem = true;
            StringHolder str = obj.bundle.Load("objects_names") as StringHolder;
            m_assetNames = str.content;
            m_iCurClipNameIndex = CalcSplitAssetIndex();
        }
        InstantiateSplitBundle(assetbundle);
    }

    /// <summary>
    /// Concatenates the orientation and wear parts. For example, back2 with Medium wear gives
    /// "#back#b". Good wear and a broken look both give "#a", and an orientation outside the four
    /// names adds no orientation part.
    /// </summary>
    protected string getSplitBundleSuffix(bool hasFrontBack, bool hasLayers)
    {
        string suffix = string.Empty;
        if (hasFrontBack)
        {
            switch (Orientation)
            {
                case "front1":
                case "front2":
                    suffix = "#front";
                    break;
                case "back1":
                case "back2":
                    suffix = "#back";
                    break;
            }
        }
        if (hasLayers)
        {
            switch (CalcUsuryState())
            {
                case UsuryState.Medium:
                    suffix += "#b";
                    break;
                case UsuryState.Bad:
                    suffix += "#c";
                    break;
                default:
                    suffix += "#a";
                    break;
            }
        }

        return suffix;
    }

    /// <summary>
    /// Returns the first asset whose name contains the suffix as a substring, or -1 if none does.
    /// </summary>
    protected int getSplitAssetIndex(string name)
    {
        for (int i = 0; i < m_assetNames.Length; i++)
        {
            if (m_assetNames[i].Contains(name))
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Tries the full suffix first, then orientation only, then wear only. For example, "#front#c"
    /// is followed by "#front" and then "#c". -1 means no variant matched.
    /// </summary>
    protected int CalcSplitAssetIndex()
    {
        // fallback intelligent
        string suffix = getSplitBundleSuffix(true, true);
        int id = getSplitAssetIndex(suffix);
        if (id == -1)
        {
            suffix = getSplitBundleSuffix(true, false);
            id = getSplitAssetIndex(suffix);
        }
        if (id == -1)
        {
            suffix = getSplitBundleSuffix(false, true);
            id = getSplitAssetIndex(suffix);
        }
        return id;
    }

    /// <summary>
    /// Uses the chosen variant when there is one, otherwise the bundle's main asset. If neither can
    /// be loaded, an error is logged and the current graphic is kept.
    /// </summary>
    protected void InstantiateSplitBundle(AssetBundle assetbundle)
    {
        UnityEngine.Object go = null;
        if (m_bIsSplitItem && m_iCurClipNameIndex != -1)
            go = assetbundle.Load(m_assetNames[m_iCurClipNameIndex]) as GameObject;
        if (go == null)
            go = assetbundle.mainAsset;

        if (go)
        {
            if (graphicObject)
                Destroy(graphicObject);
            graphicObject = ((GameObject)Instantiate(go));
        }
        else
        {
            Debug.LogError("Object " + gameObject.name + " doesn't exist in " + assetbundle.name);
            return;
        }
    }

    /// <summary>
    /// Called after each wear-layer update. A new download starts only when the orientation or wear
    /// now selects a different variant index.
    /// </summary>
    protected void updateGraphBasedOnStateAndSplit()
    {
        if (m_bIsSplitItem)
        {
            int newAssetIdx = CalcSplitAssetIndex();
            if (newAssetIdx != -1 && newAssetIdx != m_iCurClipNameIndex)
            {
                m_iCurClipNameIndex = newAssetIdx;
                WwwRes bundle = ObjectFactory.instance.GetSceneElementBundle("objects/android/", m_strBundleName);
                StartCoroutine(waitForSplitBundleDownLoad(bundle));
            }
        }
    }

    /// <summary>
    /// Polls every frame until the bundle is downloaded, then instantiates the selected variant.
    /// The bundle is handed back to the factory, and Unload(false) keeps the objects that were
    /// already instantiated from it.
    /// </summary>
    private IEnumerator waitForSplitBundleDownLoad(WwwRes bundle)
    {
        while (!bundle.isDone)
            yield return null;

        AssetBundle assetbundle = bundle.assetBundle;
        if (m_bIsSplitItem && m_iCurClipNameIndex != -1)
            InstantiateSplitBundle(assetbundle);

        ObjectFactory.instance.SaveBundle(bundle);
        assetbundle.Unload(false);
        GameObject.Destroy(assetbundle);
        yield break;
    }
}
