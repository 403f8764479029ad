/*
 * Shows a preview of an item or an activity as a textured plane under a container object. Either
 * init method parents this object into the container, stores the layer and plane size, and adds an
 * ObjectLoader that loads a texture from the given bundle and reports to OnCompleteLoad.
 * OnCompleteLoad builds a "holder" child with a plane mesh and an unlit transparent material,
 * using a smaller, tilted plane for floor-like items, and applies the layer to the whole
 * hierarchy. When the holder has a UMovieClip, layers are shown or hidden and the object is scaled
 * and moved to fit the container's first mesh; SetNewContainer repeats that fit after reparenting.
 * OnDestroy destroys the loaded texture.
 */
using UnityEngine;

using MelviFen.Unity;

public class ObjectPreview : MonoBehaviour
{
    /// <summary>
    /// Same value as the default plane size of the item overload of InitObjectPreview.
    /// </summary>
    public const float SIZE_PLANE_OBJECT = 40.0f;
    public const float SIZE_PLANE_FOOTER = 32.5f;
    /// <summary>
    /// Plane size for floor decor textures and ground types, used instead of _sizePlane.
    /// </summary>
    private const float SIZE_PLANE_FLOOR = 25.0f;

    public const string SUFFIX_MEDIUM = "b";
    public const string SUFFIX_BAD = "c";

    private static readonly Vector3 POSITION_ASSET = new Vector3(0, 0, 0);
    /// <summary>
    /// Euler angles for the holder of floor-like items, tilting the plane 45 degrees on x and -45
    /// on z.
    /// </summary>
    private static readonly Vector3 ROTATION_FLOOR = new Vector3(45.0f, 0.0f, -45.0f);

    protected int _renderQueue;
    protected UMovieClip _movieClip;
    protected GameObject _container;
    protected Texture2D _texturePreview;
    /// <summary>
    /// Set by getItemMesh to the first mesh under "layer_a" and read by computeScaleAndPosition as
    /// the layer's bounds.
    /// </summary>
    protected Mesh gameObjectMesh;
    protected ElementModel _model;
    protected float _sizePlane;
    protected int _layerIndex;
    protected ActivityModel _activity;

    /// <summary>
    /// Wraps the item in an ElementModel in NORMAL state at Element.DEFAULT_POS, then follows the
    /// ElementModel path.
    /// </summary>
    public void InitObjectPreview(ItemModel model, WwwRes bundleLoader, GameObject container, float sizePlane = 40.0f, int layerIndex = 18)
    {
        ElementModel elemModel = new ElementModel(model, Element.DEFAULT_POS, string.Empty, 0, ElementModel.ElemState.NORMAL);
        this.InitObjectPreview(elemModel, bundleLoader, container, sizePlane, layerIndex);
    }

    /// <summary>
    /// With a null loader it only logs and returns, so nothing is parented and nothing loads; the
    /// log reads model.itemModel, so model must not be null.
    /// </summary>
    public void InitObjectPreview(ElementModel model, WwwRes bundleLoader, GameObject container, float sizePlane, int layerIndex = 18)
    {
        if (bundleLoader == null)
        {
            Debug.Log("loader " + model.itemModel.nameResources + " is null");
            return;
        }
        /// Set Params ///
        _sizePlane = sizePlane;
        _layerIndex = layerIndex;
        _container = container;
        // Only this object gets the layer now; the whole hierarchy gets it in OnCompleteLoad once
        // the holder exists.
        gameObject.layer = layerIndex;

        // Set preview position and / or rotation
        gameObject.transform.parent = container.transform;
        gameObject.transform.localPosition = POSITION_ASSET;
        gameObject.transform.localScale = Vector3.one;
        // The container's scale is reset as well, so the fit in computeScaleAndPosition starts
        // from unit scales.
        container.transform.localScale = Vector3.one;

        _model = model;

        // The loader lives on this object and hands itself back to OnCompleteLoad when loading
        // ends, whether it succeeded or not.
        ObjectLoader objLoader = gameObject.AddComponent<ObjectLoader>();
        objLoader.SetParams(bundleLoader, string.Empty, typeof(Texture), OnCompleteLoad, null);
    }

    /*
    	Init background, popup and GUI 
    */
    public void InitActivityPreview(ActivityModel activity, WwwRes bundleLoader, GameObject container, float sizePlane, int layerIndex = 18)
    {
        // Same setup as InitObjectPreview, but this path stores an ActivityModel and leaves _model
        // as it was, so OnCompleteLoad builds the plain _sizePlane plane unless _model was set
        // earlier.
        if (bundleLoader == null)
        {
            Debug.Log("loader " + activity.namePreview + " is null");
            return;
        }

        /// Set Params ///
        _sizePlane = sizePlane;
        _layerIndex = layerIndex;
        _container = container;
        gameObject.layer = layerIndex;

        // Set preview position and / or rotation
        gameObject.transform.parent = container.transform;
        gameObject.transform.localPosition = POSITION_ASSET;
        gameObject.transform.localScale = Vector3.one;
        container.transform.localScale = Vector3.one;

        _activity = activity;

        // Load texture
        ObjectLoader objLoader = gameObject.AddComponent<ObjectLoader>();
        objLoader.SetParams(bundleLoader, string.Empty, typeof(Texture), OnCompleteLoad, null);
    }

    private void OnCompleteLoad(ObjectLoader obj)
    {
        // A null error means success; on failure only the url and error are logged and no holder
        // is built.
        if (obj.error == null)
        {
            //texture
            _texturePreview = obj.TextureNonReadable;
            if (_texturePreview == null)
                Debug.Log("OnCompleteLoad Error texture == NULL ");
            // Clamp keeps texels at one edge of the plane from wrapping over to the opposite edge.
            _texturePreview.anisoLevel = 0;
            _texturePreview.filterMode = FilterMode.Bilinear;
            _texturePreview.wrapMode = TextureWrapMode.Clamp;

            // The plane sits on its own child, so its floor rotation stays apart from the scale
            // and position that computeScaleAndPosition gives this object.
            GameObject holder = new GameObject("holder");
            holder.transform.parent = gameObject.transform;
            MeshFilter meshFilter = holder.AddComponent<MeshFilter>();

            holder.transform.localPosition = Vector3.zero;
            holder.transform.localScale = Vector3.one;

            // Floor decor textures and ground types both get the SIZE_PLANE_FLOOR plane tilted by
            // ROTATION_FLOOR; every other item, and any activity preview, gets a flat plane of
            // _sizePlane.
            if (_model != null)
            {
                // for pretty visual preview
                if (_model.itemModel.itemTypeId == (uint)ItemModel.ItemType.DECOR && _model.itemModel.decorType == ItemModel.TYPE_DECOR.TEXTURE_SOL)
                {
                    meshFilter.mesh = ObjectFactory.instance.createPlane(SIZE_PLANE_FLOOR);
                    holder.transform.localEulerAngles = ROTATION_FLOOR;
                }
                else if (_model.itemModel.itemTypeId == (uint)ItemModel.ItemType.GROUND_TYPE)
                {
                    meshFilter.mesh = ObjectFactory.instance.createPlane(SIZE_PLANE_FLOOR);
                    holder.transform.localEulerAngles = ROTATION_FLOOR;
                }
                else
                {
                    meshFilter.mesh = ObjectFactory.instance.createPlane(_sizePlane);
                }
            }
            else
            {
                meshFilter.mesh = ObjectFactory.instance.createPlane(_sizePlane);
            }

            holder.AddComponent<MeshRenderer>();

            // The texture goes into _MainTex, and the Unlit/Transparent shader draws it without
            // lighting, using its alpha.
            holder.renderer.material.SetTexture("_MainTex", _texturePreview);
            holder.renderer.material.shader = Shader.Find("Unlit/Transparent");

            // The layer and fit steps below run only when the holder carries a UMovieClip.
            _movieClip = holder.GetComponent<UMovieClip>();

            // Applied after the holder exists so the new child also ends up on _layerIndex.
            Utils.SetLayerRecursively(gameObject, _layerIndex);

            if (_movieClip != null)
            {
                // Order matters: dust is turned off, layer_a is shown, helper layers are hidden,
                // and only then is the fit measured on the mesh under layer_a.
                showDust(false);
                showLayer("layer_a");

                hideUnnecessaryLayers();
                computeScaleAndPosition();
            }
        }
        else
        {
            Debug.Log("Loader null for " + obj.url + ", error : " + obj.error);
        }
    }

    /// <summary>
    /// Reparents under the new container, resets position and scale, and refits when a movie clip
    /// exists; newContainer must not be null.
    /// </summary>
    public void SetNewContainer(GameObject newContainer)
    {
        _container = newContainer;
        gameObject.transform.parent = _container.transform;
        gameObject.transform.localPosition = POSITION_ASSET;
        gameObject.transform.localScale = Vector3.one;

        if (_movieClip != null)
        {
            computeScaleAndPosition();
        }
    }

    /// <summary>
    /// Each of layer_behaviour, layer_pose and layer_zone is hidden only when FindByName finds it.
    /// </summary>
    private void hideUnnecessaryLayers()
    {
        UMovieClipBase layerBehaviour = _movieClip.FindByName("layer_behaviour");
        if (layerBehaviour != null)
        {
            layerBehaviour.Visible = false;
        }

        layerBehaviour = _movieClip.FindByName("layer_pose");
        if (layerBehaviour != null)
        {
            layerBehaviour.Visible = false;
        }

        layerBehaviour = _movieClip.FindByName("layer_zone");
        if (layerBehaviour != null)
        {
            layerBehaviour.Visible = false;
        }
    }

    /// <summary>
    /// Scales uniformly so the layer mesh matches the container's first mesh along the layer's
    /// larger side, then moves this object so that the two mesh centers line up.
    /// </summary>
    private void computeScaleAndPosition()
    {
        Transform meshObject;
        Mesh layerMesh = getItemMesh(out meshObject);

        // Border case when the objectLoader is destroy before end of loading	
        if (layerMesh == null)
        {
            return;
        }

        // The container's first MeshFilter, inactive ones included, serves as the reference box;
        // this object is parented under the container, so its own meshes are part of the search
        // too.
        MeshFilter[] mf = _container.GetComponentsInChildren<MeshFilter>(true);
        Mesh mItem = mf[0].mesh;

        float sizeWidthBox = mItem.bounds.size.x;
        float sizeHeightBox = mItem.bounds.size.y;
        float sizeWidthLayer = gameObjectMesh.bounds.size.x;
        float sizeHeightLayer = gameObjectMesh.bounds.size.y;

        // here we use BBOX from the internal scale. The new scale will influence the real girl scale (but not her BBOX)
        Vector3 localScale = gameObject.transform.localScale;
        // Verif for bad sized texture
        float scaleValue;
        // The new scale is the box size times the current scale divided by the layer size: a
        // 100x80 box, a 200x50 layer and a scale of 1 pick the width and give 100*1/200 = 0.5.
        if (sizeHeightLayer < sizeWidthLayer)
        {
            scaleValue = (sizeWidthBox * localScale.x) / sizeWidthLayer;
        }
        else
        {
            scaleValue = (sizeHeightBox * localScale.y) / sizeHeightLayer;
        }
        gameObject.transform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);

        // World-space distance from the layer mesh center to the container mesh center.
        Vector3 offset = _container.transform.TransformPoint(mItem.bounds.center) - meshObject.transform.TransformPoint(gameObjectMesh.bounds.center);
        Vector3 localPosition = POSITION_ASSET;
        gameObject.transform.localPosition = localPosition;
        // Translate with no space argument moves along this object's local axes, starting from
        // POSITION_ASSET.
        gameObject.transform.Translate(offset);
    }

    /// <summary>
    /// Returns the first mesh under layer_a and its transform through meshObject, and caches the
    /// mesh in gameObjectMesh; both are null when layer_a is not found.
    /// </summary>
    private Mesh getItemMesh(out Transform meshObject)
    {
        UMovieClipBase globalShopContainer = _movieClip.FindByName("layer_a");

        // Border case when the objectLoader is destroy before end of loading	
        if (globalShopContainer == null)
        {
            meshObject = null;
            return null;
        }

        MeshFilter meshLayer = globalShopContainer.GetComponentInChildren<MeshFilter>();
        meshObject = meshLayer.transform;
        gameObjectMesh = meshLayer.mesh;

        return gameObjectMesh;
    }

    /// <summary>
    /// Goes through every name in Const.LAYER_OBJECT, showing the clips named layer and hiding the
    /// rest, each together with its "_over" clip. A name missing from that list leaves every listed
    /// layer hidden.
    /// </summary>
    protected void showLayer(string layer)
    {
        if (_movieClip != null)
        {
            foreach (string layerIt in Const.LAYER_OBJECT)
            {
                // Hiding looks only at visible clips, while showing below uses FindAllByName so
                // that hidden clips are found too.
                if (layerIt != layer)
                {
                    UMovieClipBase[] layers = _movieClip.FindAllVisibleByName(layerIt);
                    foreach (UMovieClipBase oneLayer in layers)
                    {
                        oneLayer.Visible = false;
                    }
                    layers = _movieClip.FindAllVisibleByName(layerIt + "_over");
                    foreach (UMovieClipBase oneLayer in layers)
                    {
                        oneLayer.Visible = false;
                    }
                }
                else
                {
                    UMovieClipBase[] layers = _movieClip.FindAllByName(layerIt);
                    foreach (UMovieClipBase oneLayer in layers)
                    {
                        oneLayer.Visible = true;
                    }
                    layers = _movieClip.FindAllByName(layerIt + "_over");
                    foreach (UMovieClipBase oneLayer in layers)
                    {
                        oneLayer.Visible = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Dust and its "_over" clips always switch together.
    /// </summary>
    protected void showDust(bool show)
    {
        if (_movieClip != null)
        {
            UMovieClipBase[] layersDust = _movieClip.FindAllByName("layer_dust");
            foreach (UMovieClipBase oneLayer in layersDust)
            {
                oneLayer.Visible = show;
            }
            layersDust = _movieClip.FindAllByName("layer_dust_over");
            foreach (UMovieClipBase oneLayer in layersDust)
            {
                oneLayer.Visible = show;
            }
        }
    }

    public void OnDestroy()
    {
        _movieClip = null;
        if (_texturePreview != null)
        {
            // Passing true lets DestroyImmediate destroy the texture even when it is an asset.
            DestroyImmediate(_texturePreview, true);
        }
    }

    public Vector3 position
    {
        set { gameObject.transform.position = value; }
        get { return gameObject.transform.position; }
    }

    /// <summary>
    /// Needs _model, which only InitObjectPreview sets; after an activity-only init, _model is null
    /// and this getter throws.
    /// </summary>
    public ItemModel itemModel
    {
        get { return _model.itemModel; }
    }

    public ElementModel elemModel
    {
        get { return _model; }
    }

    public ActivityModel activityModel
    {
        get { return _activity; }
    }
}
