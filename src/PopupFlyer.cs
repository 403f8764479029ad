/*
 * Shows a flyer popup that closes on a click on either its picture or its next button.
 * InitPopupFlyer stores the display options and close callback, then starts loading the asset.
 * InitPopup prepares the loaded clip by hiding the next button, clearing the outline text, setting
 * the checkmark layer and adding a collider to the flyer picture. Update waits until
 * initialization and the startup animation are done, then reveals and wires the next button once.
 * Both close paths invoke OnClose with the stored cbParam. DeserializeParam builds the same
 * options from XML for a popup-opening consequence.
 */
using UnityEngine;
using MelviFen.Unity;

public class PopupFlyer : PopupBase
{
	/// <summary>
	/// Tag of the child XML node that DeserializeParam reads the options from.
	/// </summary>
	public static readonly string TAG_XML_NODE = "PopupDialogParams";

	// Layer Name of GUI MovieClip
	private const string LAYER_SELECTION = "layer_flyer";
	private const string BTN_NEXT = "btn_next";
	private const string LAYER_BTN_NEXT = "layer_btn_next";
	private const string MC_TXT_OUTLINE = "mc_txt_flyer_02";
	private const string LAYER_CHECKMARK = "layer_ring_anim";

	private PopupDialogParams m_popupParams;
	private object m_cbParam;
	private GameObject m_gameObjectSelection;
	private CallBackBtnMethod m_OnClose;
	/// <summary>
	/// Set once the startup animation has finished and the next button has been revealed and wired,
	/// so that setup runs only once.
	/// </summary>
	bool m_isReady;
	/// <summary>
	/// Set at the end of InitPopup; until then Update does nothing.
	/// </summary>
	bool m_isInitialized;


	//-------------------------------------------------
	public PopupFlyer ()
		:base( GUIManager.GUI_ELEM_TYPE.POPUP_FLYER )
	{
	}

	//-------------------------------------------------
	public class PopupDialogParams
	{
		public bool isGreyPlane;
		public bool isFreezePM;
		public bool isShowCheckmark;
		
		//-------------------------------------------------
		public PopupDialogParams(bool _isGreyPlane = true, bool _isFreezePM = true, bool _isShowCheckmark = false)
		{
			isGreyPlane = _isGreyPlane;
			isFreezePM = _isFreezePM;
			isShowCheckmark = _isShowCheckmark;
		}
		
		//-------------------------------------------------
		public static PopupDialogParams GetDefault()
		{
			// Produces the same values as the parameterless constructor.
			PopupDialogParams popupParams = new PopupDialogParams();
			popupParams.isGreyPlane = true;
			popupParams.isFreezePM = true;
			popupParams.isShowCheckmark = false;

			return popupParams;
		}
	}

	//-------------------------------------------------
	public void InitPopupFlyer(Transform parent, PopupDialogParams popupParams, object cbParam, CallBackBtnMethod OnClose)
	{
		_typePopup = "popup_flyer";

		name = _typePopup;

		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;

		m_popupParams = popupParams;
		m_OnClose = OnClose;
		m_cbParam = cbParam;
		// Resets both flags so Update stays idle until InitPopup runs for this setup.
		m_isReady = false;
		m_isInitialized = false;

		LoadPopupAsset("popup_start/",
		               "INTERFACE_POPUP_START_mc_flyer_popup", LoadMode.EmbeddedThenRemote);
	}

	public override bool IsFreezeGame() {
		// m_popupParams is read without a null check, so InitPopupFlyer needs a non-null params
		// object.
		return m_popupParams.isFreezePM;
	}
	
	public override bool IsUseMaskPlane() {
		return m_popupParams.isGreyPlane;
	}


	//-------------------------------------------------
	protected override void InitPopup()
	{
		// The next button stays hidden until Update finds the startup animation finished.
		Utils.SetClipLayerVisible(guiMovieClip, LAYER_BTN_NEXT, false);
		Utils.SetClipText(guiMovieClip, MC_TXT_OUTLINE, string.Empty, Utils.TextFlag.OnlyAttribute | Utils.TextFlag.OutlineWhite);
		Utils.SetClipLayerVisible(guiMovieClip, LAYER_CHECKMARK, m_popupParams.isShowCheckmark);
		UMovieClipLayer l_Layer = guiMovieClip.GetLayer(LAYER_SELECTION);
		// Inactive children are included. If the layer has no mesh, m_gameObjectSelection stays
		// null and no collider is added.
		MeshRenderer[] renderers = l_Layer.gameObject.GetComponentsInChildren<MeshRenderer>(true);
		if (renderers != null && renderers.Length > 0) {
			m_gameObjectSelection = renderers[0].gameObject;
			// Gives the flyer mesh a collider so Update can detect clicks on it.
			m_gameObjectSelection.AddComponent<BoxCollider>();
		}
		m_isInitialized = true;
	}

	//-------------------------------------------------
	private bool isStartupAnimationFinished()
	{
		return !Utils.isPlayingRecursively( gameObject );
	}

	//-------------------------------------------------
	private void InitButtons()
	{
		// Inactive buttons are searched too; only the one named btn_next gets a callback.
		GUIButton[] buttons = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
		foreach (GUIButton btn in buttons) {
			switch (btn.buttonName) {
			case BTN_NEXT:
				btn.SetCallBack(guiType, OnBtnClose);
				break;
			}
		}
	}

	
	bool OnBtnClose(object param)
	{
		// The popup is closed before the caller's callback runs.
		ClosePopup ();
		if (m_OnClose != null)
			m_OnClose(m_cbParam);
		return true;

	}


	//-------------------------------------------------
	private void Update ()
	{
		if ( !m_isInitialized || isClosing() ) {
			return;
		}

		// Input is ignored while any animation under this object is still playing.
		if ( !isStartupAnimationFinished() ) {
			return;
		}
		
		// Runs on the first frame after the animation ends: it shows the next button and attaches
		// its callback.
		if ( !m_isReady ) {
			m_isReady = true;
			Utils.SetClipLayerVisible(guiMovieClip, LAYER_BTN_NEXT, true);
			InitButtons();
		}
		
		// A click on the flyer picture closes the popup the same way the next button does, plus a
		// validation sound.
		if (IsClick(m_gameObjectSelection)) {
			GUIButton.PlaySoundValidate();
			ClosePopup ();
			if (m_OnClose != null)
				m_OnClose(m_cbParam);
		}
	}


	//
	//
	// 	Deserialization
	//=====================================================
	public static void DeserializeParam(XMLNode xmlNode, OpenPopupConsequenceModel consequence)
	{
		// Only the first matching child is used because of the break. If none matches,
		// m_extraParams is left unchanged.
		foreach (var child in xmlNode.children)
		{
			if (child.tag == TAG_XML_NODE)
			{
				// Missing attributes fall back to the constructor defaults: freeze and grey plane
				// on, checkmark off.
				bool isFreezePM	= Utils.GetXMLNodeAttributeBool( child, "isFreezePM", true );
				bool isGreyPlane	= Utils.GetXMLNodeAttributeBool( child, "isGreyPlane", true );
				bool isShowCheckmark	= Utils.GetXMLNodeAttributeBool( child, "isShowCheckmark", false );

				consequence.m_extraParams = new PopupDialogParams(isGreyPlane, isFreezePM, isShowCheckmark);
				break;
			}
		}
	}
}
