using System;
using System.Collections.Generic;
using UnityEngine;
using MelviFen.Unity;

/// <summary>
/// Base of every popup that PopupManager opens. A popup is a component on its own GameObject
/// (ObjectFactory.CreatePopup); its Init method places it under the popup root and calls
/// LoadPopupAsset. The view (a movie-clip prefab) is taken from the embedded resources first
/// ("Models/960x640/" + folder + asset), then, for LoadMode.EmbeddedThenRemote, downloaded as an
/// asset bundle ("interface/android/" + folder + asset) through ResUtils/ObjectLoader. The instance
/// becomes graphicView, a child of the popup at its origin, and its UMovieClip becomes guiMovieClip;
/// then InitPopup and InitShare run and the asset is reported ready. PopupManager calls PrepareShow
/// every frame until IsPopupAssetReady, then Show and OnActivatePopup, or ApplyErrorCallback when the
/// view could not be had.
/// </summary>
public abstract class PopupBase : GUIElemBase
{
	public enum LoadMode
	{
		Embedded,
		EmbeddedThenRemote
	}

	/// <summary>
	/// Scroll axis of a popup list; the callers name the horizontal one Horizontal and the vertical
	/// one Y.
	/// </summary>
	public enum ScrollOrientation
	{
		Horizontal,
		Y
	}

	/// <summary>
	/// Unity layers the popups put their own objects on.
	/// </summary>
	public enum LAYER
	{
		POPUP = 11
	}

	/// <summary>
	/// How the share button of a popup is shown. With INVISIBLE_BTN the story is posted on the wall
	/// without the player pressing anything (it goes out when the popup closes).
	/// </summary>
	public enum ShareMode
	{
		NONE,
		INVISIBLE_BTN
	}

	protected const string BTN_SHARE = "btn_share";

	private const string EMBEDDED_PATH = "Models/960x640/";
	private const string REMOTE_PATH = "interface/android/";
	private const string FX_PATH = "Models/960x640/FX/";
	private const int LAYER_GUI = 11;
	private const int LAYER_SCROLL = 18;

	/// <summary>
	/// Where the popup was opened from ("UIPlus" for the HUD plus buttons); read by the credits
	/// popup for its tracking.
	/// </summary>
	public static string m_SourceFrom = string.Empty;

	private static UMovieClip s_mcLoading = null;
	private static PopupBase s_loadingOwner = null;

	protected string _typePopup = string.Empty;
	protected GameObject graphicView = null;
	protected bool m_bPopupAssetReady = false;
	protected bool m_bPopupAssetFailed = false;
	protected bool m_visible = false;
	protected bool m_isValidateOnClose = false;
	protected OpenGraphObject m_shareOG = null;
	protected ShareMode m_shareMod = ShareMode.NONE;

	private string m_assetFolder = string.Empty;
	private string m_assetName = string.Empty;
	private ObjectLoader m_assetLoader = null;
	private bool m_isRemoteLoading = false;
	private float m_loadStartTime = 0f;
	private float m_loadingAnimTime = -1f;
	private bool m_isInitialized = false;
	private bool m_isClosing = false;
	private bool m_isActive = false;
	private CallBackBtnMethod m_errorCallback = null;
	private bool m_isCustomMaskColor = false;
	private Color32 m_maskColor = PopupConstants.COLOR_GRAY_PLANE;
	private Camera m_scissorCamera = null;
	private Scissor m_scissor = null;
	private Rect m_scissorLocalRect;
	private float m_slideRestX = 0f;
	private bool m_slideRestKnown = false;
	private Dictionary<string, GameObject> m_tagImages = new Dictionary<string, GameObject>();

	protected PopupBase(GUIManager.GUI_ELEM_TYPE _guiElemType) : base(_guiElemType)
	{
	}

	#region Life cycle

	/// <summary>
	/// Called once the view is there (guiMovieClip set). Wires the buttons and fills the texts.
	/// </summary>
	protected abstract void InitPopup();

	/// <summary>
	/// Runs every frame like Unity's Update; popups that need it override it.
	/// </summary>
	public virtual void Update()
	{
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// The scenario launchers count the popups of their menu closed without being validated.
		if (ScenarioManager.instance != null)
		{
			ScenarioManager.instance.OnPopupDestroy(guiType, m_isValidateOnClose);
		}
		// A popup destroyed while its view loads must not be waited for, nor be reported as failed.
		m_isClosing = true;
		m_bPopupAssetReady = true;
		m_bPopupAssetFailed = true;
		if (m_assetLoader != null)
		{
			m_assetLoader.Stop();
			m_assetLoader = null;
		}
		HideLoadingAnim();
	}

	public string TypePopup
	{
		get { return _typePopup; }
	}

	public bool isInitialized()
	{
		return m_isInitialized;
	}

	public bool isClosing()
	{
		return m_isClosing;
	}

	#endregion

	#region Asset loading

	/// <summary>
	/// Loads the view of the popup; InitPopup runs when it is there. The embedded view is
	/// Resources "Models/960x640/" + folder + asset (or a scene asset of that name); the remote one
	/// the bundle "interface/android/" + folder + asset + ".unity3d" under Const.WEB_ADRESS.
	/// </summary>
	protected void LoadPopupAsset(string _folder, string _asset, LoadMode _mode = LoadMode.EmbeddedThenRemote)
	{
		m_assetFolder = (_folder != null) ? _folder : string.Empty;
		m_assetName = (_asset != null) ? _asset : string.Empty;
		m_bPopupAssetReady = false;
		m_bPopupAssetFailed = false;
		m_isRemoteLoading = false;
		m_loadStartTime = Time.time;

		GameObject view = InstantiateEmbeddedView(m_assetFolder, m_assetName);
		if (view != null)
		{
			OnViewLoaded(view);
			return;
		}

		if (_mode == LoadMode.EmbeddedThenRemote && ObjectFactory.instance != null)
		{
			Log.Print("Popup " + _typePopup + ": loading " + REMOTE_PATH + m_assetFolder + m_assetName, Log.LOGTYPE_LOAD);
			m_isRemoteLoading = true;
			m_assetLoader = ResUtils.LoadGameObject(REMOTE_PATH + m_assetFolder, m_assetName, gameObject, OnRemoteViewLoaded, OnRemoteViewError);
			return;
		}

		OnViewFailed("no embedded view " + EMBEDDED_PATH + m_assetFolder + m_assetName);
	}

	/// <summary>
	/// True once the view is there or failed; a popup closed before that (even before PopupManager
	/// listed it, from its Init) is reported ready and failed, so PopupManager removes it.
	/// </summary>
	public bool IsPopupAssetReady
	{
		get
		{
			if (!m_bPopupAssetReady && !m_isClosing)
			{
				return false;
			}
			// Once shown, the loading animation stays for its minimum duration.
			return m_loadingAnimTime < 0f || Time.time - m_loadingAnimTime >= PopupConstants.REMOTE_ASSET_ANIM_LOADING_DURATION_MIN;
		}
	}

	public bool IsPopupAssetFailed
	{
		get { return m_bPopupAssetFailed || m_isClosing; }
	}

	/// <summary>
	/// Called every frame while the asset is not ready: a remote load that takes longer than
	/// REMOTE_ASSET_ANIM_LOADING_DELAY shows the loading animation.
	/// </summary>
	public void PrepareShow()
	{
		if (m_isRemoteLoading && !m_bPopupAssetReady && m_loadingAnimTime < 0f
			&& Time.time - m_loadStartTime >= PopupConstants.REMOTE_ASSET_ANIM_LOADING_DELAY)
		{
			ShowLoadingAnim();
		}
	}

	/// <summary>
	/// Builds the loading animation shown while a popup view downloads (PopupManager keeps it under
	/// the popup root). Hidden until a popup needs it.
	/// </summary>
	public static UMovieClip InitAnimAssetLoading()
	{
		GameObject go = null;
		UnityEngine.Object prefab = Resources.Load(FX_PATH + PopupConstants.REMOTE_ASSET_ANIM_LOADING_NAME, typeof(GameObject));
		if (prefab != null)
		{
			go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		}
		if (go == null)
		{
			go = new GameObject(PopupConstants.REMOTE_ASSET_ANIM_LOADING_NAME);
		}
		UMovieClip mc = go.GetComponent<UMovieClip>();
		if (mc == null)
		{
			mc = go.AddComponent<UMovieClip>();
		}
		GameObject root = PopupManager.instance.PopupRoot;
		if (root != null)
		{
			go.transform.parent = root.transform;
		}
		go.transform.localPosition = PopupConstants.REMOTE_ASSET_ANIM_LOADING_POSITION;
		Utils.SetLayerRecursively(go, LAYER_GUI);
		go.SetActive(false);
		s_mcLoading = mc;
		return mc;
	}

	private GameObject InstantiateEmbeddedView(string _folder, string _asset)
	{
		GameObject prefab = ResUtils.FindSceneAssetsPrefab(_asset);
		// The resources level is asked only once loaded (popup_loading opens while it loads).
		if (prefab == null && !Application.isLoadingLevel)
		{
			prefab = ResUtils.FindSceneResourcesPrefab(_asset);
		}
		if (prefab == null)
		{
			prefab = Resources.Load(EMBEDDED_PATH + _folder + _asset, typeof(GameObject)) as GameObject;
		}
		// A resource without a movie clip at its root is no popup view (a blank placeholder).
		if (prefab == null || prefab.GetComponent<UMovieClip>() == null)
		{
			return null;
		}
		GameObject view = Instantiate(prefab) as GameObject;
		// The hidden resources level keeps its objects inactive.
		if (view != null)
		{
			view.SetActive(true);
		}
		return view;
	}

	private void OnRemoteViewLoaded(ObjectLoader _loader)
	{
		m_assetLoader = null;
		GameObject prefab = _loader.asset as GameObject;
		string url = _loader.url;
		Destroy(_loader);
		if (m_isClosing)
		{
			return;
		}
		if (prefab == null || prefab.GetComponent<UMovieClip>() == null)
		{
			OnViewFailed("no movie clip in bundle " + url);
			return;
		}
		OnViewLoaded(Instantiate(prefab) as GameObject);
	}

	private void OnRemoteViewError(ObjectLoader _loader)
	{
		m_assetLoader = null;
		string error = _loader.error;
		Destroy(_loader);
		if (m_isClosing)
		{
			return;
		}
		OnViewFailed(error);
	}

	private void OnViewLoaded(GameObject _view)
	{
		graphicView = _view;
		graphicView.name = m_assetName;
		graphicView.transform.parent = transform;
		graphicView.transform.localPosition = Vector3.zero;
		// Layer 11 is the GUI layer: drawn by the GUI camera and picked by the GUI raycast.
		Utils.SetLayerRecursively(graphicView, LAYER_GUI);
		guiMovieClip = graphicView.GetComponent<UMovieClip>();

		try
		{
			InitPopup();
			InitShare();
			m_isInitialized = true;
		}
		catch (Exception e)
		{
			Log.Error("Popup " + _typePopup + " (" + m_assetName + "): InitPopup failed: " + e, Log.LOGTYPE_GAMEPLAY);
			m_bPopupAssetFailed = true;
		}
		m_bPopupAssetReady = true;
	}

	private void OnViewFailed(string _reason)
	{
		Log.Error("Popup " + _typePopup + ": view " + m_assetFolder + m_assetName + " failed: " + _reason, Log.LOGTYPE_LOAD);
		m_bPopupAssetFailed = true;
		m_bPopupAssetReady = true;
	}

	private void ShowLoadingAnim()
	{
		m_loadingAnimTime = Time.time;
		if (s_mcLoading != null)
		{
			s_loadingOwner = this;
			s_mcLoading.gameObject.SetActive(true);
		}
	}

	private void HideLoadingAnim()
	{
		if (s_loadingOwner == this)
		{
			s_loadingOwner = null;
			if (s_mcLoading != null)
			{
				s_mcLoading.gameObject.SetActive(false);
			}
		}
	}

	#endregion

	#region Show / hide / close

	public virtual void Show()
	{
		HideLoadingAnim();
		m_visible = true;
		if (graphicView != null)
		{
			graphicView.SetActive(true);
		}
	}

	public virtual void Hide()
	{
		m_visible = false;
		if (graphicView != null)
		{
			graphicView.SetActive(false);
		}
		EnableScissor(false);
	}

	/// <summary>
	/// Shows or hides the scrolled part of the popup (drawn by the scissor camera, above the other
	/// popups), so it goes away while another popup covers this one.
	/// </summary>
	public virtual void ShowScrollArea(bool _visible)
	{
	}

	/// <summary>
	/// Closes the popup through PopupManager. The share story still set (m_shareOG) is posted
	/// first; popups that must not share clear it before calling the base.
	/// </summary>
	public virtual void ClosePopup()
	{
		if (m_shareOG != null)
		{
			PostShareStory();
		}
		CloseInternal();
	}

	private void CloseInternal()
	{
		m_isClosing = true;
		HideLoadingAnim();
		PopupManager.instance.ClosePopup(this);
	}

	public void SetErrorCallback(CallBackBtnMethod _callback)
	{
		m_errorCallback = _callback;
	}

	/// <summary>
	/// Called by PopupManager when the view could not be loaded: the popup closes and the error
	/// callback runs, so the flow that opened it goes on. Nothing is called for a popup that was
	/// closed on purpose.
	/// </summary>
	public void ApplyErrorCallback()
	{
		HideLoadingAnim();
		if (m_isClosing)
		{
			// Closed before it could be shown: removed now if PopupManager still lists it.
			PopupManager.instance.ClosePopup(this);
			return;
		}
		m_shareOG = null;
		CloseInternal();
		if (m_errorCallback != null)
		{
			m_errorCallback(null);
		}
	}

	public void OnActivatePopup()
	{
		m_isActive = true;
		if (m_isInitialized)
		{
			EnableScissor(true);
			ShowScrollArea(true);
		}
	}

	public void OnDeactivatePopup()
	{
		m_isActive = false;
		if (m_isInitialized)
		{
			EnableScissor(false);
			ShowScrollArea(false);
		}
	}

	/// <summary>
	/// The screen size changed: the scissor rectangle is computed again.
	/// </summary>
	public void OnScreenChange(bool _isCurrent)
	{
		if (m_scissorCamera != null)
		{
			UpdateScissor();
			EnableScissor(_isCurrent);
		}
	}

	#endregion

	#region Mask plane

	public virtual bool IsFreezeGame()
	{
		return true;
	}

	public virtual bool IsUseMaskPlane()
	{
		return true;
	}

	public virtual bool EnabledMaskPlane()
	{
		return true;
	}

	public bool IsCustomMaskColor()
	{
		return m_isCustomMaskColor;
	}

	public Color32 GetMaskColor()
	{
		return m_maskColor;
	}

	protected void SetMaskColor(Color32 _color)
	{
		m_isCustomMaskColor = true;
		m_maskColor = _color;
	}

	#endregion

	#region Share

	/// <summary>
	/// Sets the share story up once the view is there; the base starts with none.
	/// </summary>
	protected virtual void InitShare()
	{
		m_shareOG = null;
		m_shareMod = ShareMode.NONE;
		// The view's share buttons go to OnBtnShare (a popup's own InitShare may bind them again).
		foreach (UMovieClipBase clip in guiMovieClip.FindAllByTag(BTN_SHARE))
		{
			GUIButton button = clip.GetComponent<GUIButton>();
			if (button != null)
			{
				button.SetCallBack(guiType, OnBtnShare, OnCheckShare, null, null, null, null);
			}
		}
	}

	/// <summary>
	/// The share button posts the story at once (it is then not posted again on close).
	/// </summary>
	protected virtual bool OnBtnShare(object obj)
	{
		if (m_shareOG != null)
		{
			PostShareStory();
		}
		return true;
	}

	protected virtual bool OnCheckShare(object obj)
	{
		return m_shareOG != null;
	}

	private void PostShareStory()
	{
		OpenGraphObject story = m_shareOG;
		m_shareOG = null;
		// Stories are only posted for a player signed in with Facebook.
		if (MobileSession.ActiveSessionType == MobileSessionType.FacebookConnect)
		{
			FacebookUtilSDK.PostOpenGraphOnWall(story);
		}
	}

	#endregion

	#region Clicks, images, rectangles

	/// <summary>
	/// True on the frame the pointer is released over the collider of _go (seen by the GUI camera).
	/// </summary>
	protected bool IsClick(GameObject _go)
	{
		if (_go == null || GUIManager.Instance == null || GUIManager.Instance.GUICamera == null)
		{
			return false;
		}
		bool released = false;
		Vector3 screenPos = Input.mousePosition;
		if (Input.touchCount == 1)
		{
			Touch t = Input.GetTouch(0);
			released = t.phase == TouchPhase.Ended;
			screenPos = t.position;
		}
		else
		{
			released = Input.GetButtonUp("Action");
		}
		if (!released)
		{
			return false;
		}
		Collider col = _go.GetComponent<Collider>();
		if (col == null)
		{
			return false;
		}
		RaycastHit hit;
		Ray ray = GUIManager.Instance.GUICamera.ScreenPointToRay(screenPos);
		return col.Raycast(ray, out hit, float.MaxValue);
	}

	/// <summary>
	/// Loads the texture _image from _path (e.g. a pnj portrait in "pnj/android/") and shows it on a
	/// plane put on the clip tagged _tagHolder. A second call for the same holder replaces it.
	/// </summary>
	protected void LoadAndAttachImageToTagHolder(string _tagHolder, string _path, string _image)
	{
		if (guiMovieClip == null || string.IsNullOrEmpty(_image))
		{
			return;
		}
		UMovieClipBase holder = guiMovieClip.FindByTag(_tagHolder);
		if (holder == null)
		{
			Log.Warn("Popup " + _typePopup + ": no holder " + _tagHolder + " for " + _image, Log.LOGTYPE_LOAD);
			return;
		}

		GameObject old;
		if (m_tagImages.TryGetValue(_tagHolder, out old) && old != null)
		{
			Destroy(old);
		}

		GameObject plane = new GameObject(PopupConstants.PLANE_PNJ_NAME);
		plane.transform.parent = holder.transform;
		plane.transform.localPosition = Vector3.zero;
		plane.layer = holder.gameObject.layer;
		plane.AddComponent<MeshRenderer>();
		plane.renderer.material.shader = Shader.Find("Unlit/Transparent");
		// Shown once its texture is set.
		plane.SetActive(false);
		m_tagImages[_tagHolder] = plane;

		ObjectLoader loader = gameObject.AddComponent<ObjectLoader>();
		loader.SetParams(ObjectFactory.instance.GetTexturePng(_path, _image), _image, typeof(Texture), OnTagImageLoaded, OnTagImageError, plane);
	}

	private void OnTagImageLoaded(ObjectLoader _loader)
	{
		GameObject plane = (_loader.Params != null && _loader.Params.Length > 0) ? _loader.Params[0] as GameObject : null;
		Texture2D texture = _loader.TextureNonReadable;
		Destroy(_loader);
		if (plane == null || texture == null)
		{
			return;
		}
		MeshFilter mf = plane.AddComponent<MeshFilter>();
		// Half the larger side, x scaled by the aspect ratio, as the other pnj planes.
		mf.mesh = ObjectFactory.instance.createPlane(Mathf.Max(texture.height, texture.width) / 2);
		plane.renderer.material.SetTexture("_MainTex", texture);
		plane.transform.localScale = new Vector3((float)texture.width / texture.height, 1f, 1f);
		plane.SetActive(true);
	}

	private void OnTagImageError(ObjectLoader _loader)
	{
		Log.Warn("Popup " + _typePopup + ": image " + _loader.nameToLoad + " not loaded: " + _loader.error, Log.LOGTYPE_LOAD);
		Destroy(_loader);
	}

	/// <summary>
	/// Converts a rectangle given in the popup view's coordinates to world coordinates.
	/// </summary>
	protected Rect LocalToWorldRect(Rect _localRect)
	{
		Transform t = (graphicView != null) ? graphicView.transform : transform;
		Vector3 a = t.TransformPoint(new Vector3(_localRect.x, _localRect.y, 0f));
		Vector3 b = t.TransformPoint(new Vector3(_localRect.x + _localRect.width, _localRect.y + _localRect.height, 0f));
		return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
	}

	#endregion

	#region Scissor

	/// <summary>
	/// Sets the area (in the view's coordinates) where the scrolled content is drawn: a camera
	/// limited to that part of the screen draws layer 18, where the popups put their lists.
	/// </summary>
	protected void InitScissor(float _x, float _y, float _width, float _height)
	{
		m_scissorLocalRect = new Rect(_x, _y, _width, _height);
		if (m_scissorCamera == null)
		{
			GameObject go = new GameObject("ScissorCamera");
			go.transform.parent = transform;
			m_scissorCamera = go.AddComponent<Camera>();
			m_scissor = go.AddComponent<Scissor>();
		}
		UpdateScissor();
		EnableScissor(m_isActive || !m_isInitialized);
	}

	private void UpdateScissor()
	{
		Camera guiCamera = (GUIManager.Instance != null) ? GUIManager.Instance.GUICamera : null;
		if (m_scissorCamera == null || guiCamera == null)
		{
			return;
		}
		m_scissorCamera.transform.position = guiCamera.transform.position;
		m_scissorCamera.transform.rotation = guiCamera.transform.rotation;
		m_scissorCamera.orthographic = guiCamera.orthographic;
		m_scissorCamera.orthographicSize = guiCamera.orthographicSize;
		m_scissorCamera.nearClipPlane = guiCamera.nearClipPlane;
		m_scissorCamera.farClipPlane = guiCamera.farClipPlane;
		m_scissorCamera.depth = guiCamera.depth + 1;
		m_scissorCamera.clearFlags = CameraClearFlags.Depth;
		m_scissorCamera.cullingMask = 1 << LAYER_SCROLL;

		Rect world = LocalToWorldRect(m_scissorLocalRect);
		Vector3 min = guiCamera.WorldToViewportPoint(new Vector3(world.x, world.y, 0f));
		Vector3 max = guiCamera.WorldToViewportPoint(new Vector3(world.x + world.width, world.y + world.height, 0f));
		m_scissor.scissorRect = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
	}

	private void EnableScissor(bool _enable)
	{
		if (m_scissorCamera != null)
		{
			m_scissorCamera.enabled = _enable;
		}
	}

	#endregion

	#region Slide animation

	/// <summary>
	/// Local x where the view is out of sight on the left: _offsetX units left of its rest place.
	/// </summary>
	protected float CalcSlideOutsidePosLeft(float _offsetX)
	{
		return GetSlideRestX() - _offsetX;
	}

	/// <summary>
	/// Slides the view in from (or out to) _outsideX. Opening calls AnimSlideEventOpening at the start
	/// and AnimSlideEventOpened at the end; closing calls AnimSlideEventClosed at the end.
	/// </summary>
	protected Motion StartAnimSlide(bool _show, float _duration, float _outsideX)
	{
		GameObject target = (graphicView != null) ? graphicView : gameObject;
		float restX = GetSlideRestX();
		Motion.Data data;
		Motion.FinishedDelegate onFinished;
		if (_show)
		{
			AnimSlideEventOpening();
			data = new Motion.Data(Motion.Attribute.PositionX, Motion.Smooth.EaseOut, _outsideX, restX);
			onFinished = AnimSlideEventOpened;
		}
		else
		{
			data = new Motion.Data(Motion.Attribute.PositionX, Motion.Smooth.EaseIn, target.transform.localPosition.x, _outsideX);
			onFinished = AnimSlideEventClosed;
		}
		return Motion.Play(target, data, _duration, onFinished);
	}

	private float GetSlideRestX()
	{
		if (!m_slideRestKnown)
		{
			GameObject target = (graphicView != null) ? graphicView : gameObject;
			m_slideRestX = target.transform.localPosition.x;
			m_slideRestKnown = true;
		}
		return m_slideRestX;
	}

	protected virtual void AnimSlideEventOpening()
	{
	}

	protected virtual void AnimSlideEventOpened()
	{
	}

	protected virtual void AnimSlideEventClosed()
	{
	}

	#endregion
}
