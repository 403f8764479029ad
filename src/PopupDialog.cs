/*
 * Shows a dialog popup with a character portrait and one localized text, in a left or right
 * layout. InitPopupDialog stores the parameters and picks which asset to load. After loading,
 * InitPopup hides the unused panels, sets the text, attaches the portrait and makes the panel
 * clickable. Update waits for the intro animation to stop, then shows and wires the next button
 * once. It closes the popup on a panel click or on the next button, calling the close callback
 * with the stored parameter. DeserializeParam builds the parameters from XML.
 */
using UnityEngine;
using MelviFen.Unity;

public class PopupDialog : PopupBase
	{
	public static readonly string TAG_XML_NODE = "PopupDialogParams";	
    private const string				LAYER_SELECTION = "layer_panel_mission";
	private const string				MC_TEXT_POPUP = "mc_txt_pnj_request";
	private const string 				TAG_PNJ_HOLDER = "mc_pnj";
	private const string				BTN_NEXT = "btn_next";
	private const string				LAYER_BTN_NEXT = "layer_btn_next";
	
	object						m_cbParam;
	CallBackBtnMethod			m_OnClose;
	GameObject					m_gameObjectSelection;
	PopupDialog.PopupDialogParams	m_popupParams;
	/// <summary>
	/// Becomes true once the next button has been shown and wired, which happens after the first
	/// animation stops.
	/// </summary>
	bool m_isReady = false;
	/// <summary>
	/// Own initialization flag, set at the very end of InitPopup; Update does nothing until then.
	/// </summary>
	bool m_isInitialized = false;
	
	// MANDATORY
	public PopupDialog() : base(GUIManager.GUI_ELEM_TYPE.POPUP_DIALOG) {	}

	// MANDATORY
	public void InitPopupDialog(Transform parent, PopupDialog.PopupDialogParams popupParams, object cbparam, CallBackBtnMethod OnClose) 
	{
		_typePopup = "popup_dialog";
		name = _typePopup;
		this.gameObject.transform.parent = parent;
		this.gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;
		m_popupParams = popupParams;
		m_OnClose = OnClose;
		m_cbParam = cbparam;
		m_isReady = false;
		m_isInitialized = false;
		// isRight chooses between the two asset layouts.
		LoadPopupAsset("popup_start/", (m_popupParams.isRight) ?("INTERFACE_POPUP_START_mc_tuto_step0_2"):("INTERFACE_POPUP_START_mc_tuto_step0_1"), LoadMode.EmbeddedThenRemote);
	}
	
	// MANDATORY : This is called by the parent class after the asset have been loaded
	protected override void InitPopup () {	
		// The next button stays hidden and unwired until Update sees the intro animation end.
		Utils.SetClipLayerVisible(this.guiMovieClip, LAYER_BTN_NEXT, false);
		Utils.SetClipText(this.guiMovieClip, MC_TEXT_POPUP, m_popupParams.text, Utils.TextFlag.VerticalCenter);

        Utils.SetClipLayerVisible(this.guiMovieClip, "layer_panel_event", false);                   // We dont want this accept - refuse thingy
        Utils.SetClipLayerVisible(this.guiMovieClip, "layer_mission_name", false);                  // Or this error prevention message
        Utils.SetClipLayerVisible(this.guiMovieClip, "layer_panel_event_title", false);             // Or this bad title
        Utils.SetClipLayerVisible(this.guiMovieClip, "layer_btn_accept1", false);                    // Or this dreadful accept button
        Utils.SetClipLayerVisible(this.guiMovieClip, "layer_btn_refuse", false);                    // Or this terrible refuse button
        Utils.SetClipLayerVisible(this.guiMovieClip, "layer_btn_accept2", false);                   // another accept button
        Utils.SetClipLayerVisible(this.guiMovieClip, "layer_total_gain", false);                    // get rid of the gain text component

        // The portrait name comes from the pnj XML attribute and is loaded into the clip tagged
        // mc_pnj.
        LoadAndAttachImageToTagHolder(TAG_PNJ_HOLDER, "pnj/android/", m_popupParams.pnj.portrait);
		
		
		// MANDATORY, create a box on top of the layer selection making the whole popup clickable
		UMovieClipLayer layerShape = this.guiMovieClip.GetLayer(LAYER_SELECTION);
		// Only the first renderer, active or not, gets the collider; with none,
		// m_gameObjectSelection stays null.
		MeshRenderer[] rendererShape = layerShape.gameObject.GetComponentsInChildren<MeshRenderer>(true);
		if (rendererShape != null && rendererShape.Length > 0) 
		{
			m_gameObjectSelection = rendererShape[0].gameObject;
			m_gameObjectSelection.AddComponent<BoxCollider>(); 
		}
		// END
		m_isInitialized = true;
	}
	
    // MANDATORY
	public override bool IsFreezeGame() {
		return m_popupParams.isFreezePM;
	}
	
    // MANDATORY
	public override bool IsUseMaskPlane() {
		return m_popupParams.isGreyPlane;
	}
	
	/// <summary>
	/// Called only from Update after the intro, so the next button cannot close the popup before it
	/// is visible.
	/// </summary>
	void InitButtons() {
		GUIButton[] buttons = this.guiMovieClip.GetComponentsInChildren<GUIButton>(true);
		foreach (GUIButton b in buttons) {
			switch (b.buttonName) {
			case BTN_NEXT:
                b.SetCallBack(this.guiType, new CallBackBtnMethod(OnBtnClose), null, null, null, null, null);
				break;
			}
		}
	}
	
	bool OnBtnClose(object param) {
		ClosePopup();
        if (m_OnClose != null)
        {
			m_OnClose(m_cbParam);
		}
		return true;
	}
	
    // MANDATORY ( Your wait for the animation to end for the first time before doing stuff. Not required
	bool isStartupAnimationFinished() 
	{
		// Finished when nothing under this GameObject is still playing; this is checked every
		// frame from Update.
		return (Utils.isPlayingRecursively(gameObject) == false);
	}
	
	
	
    // MANDATORY, for detecting clicks on the background
	void Update()
	{
		if (m_isInitialized == false || isClosing()) return;
		if (isStartupAnimationFinished() == false) return;
		// One-time step: reveal and wire the next button on the first frame after the animation.
		if (m_isReady == false)
		{
			m_isReady = true;
			Utils.SetClipLayerVisible(this.guiMovieClip, LAYER_BTN_NEXT, true);
			InitButtons();
		}
		// A click on the panel closes the popup like the next button, with the validation sound
		// first.
		if (IsClick(m_gameObjectSelection)) 
		{ 
			GUIButton.PlaySoundValidate();
			ClosePopup(); 
			if (m_OnClose != null) {
				m_OnClose(m_cbParam);
			}
		} 
    }
    
    // For serialization from MCE
    public static void DeserializeParam(XMLNode xmlNode, OpenPopupConsequenceModel consequence)
	{
		// Reads only the first child with the matching tag; if none matches, the consequence is
		// left as it is.
		foreach (XMLNode child in xmlNode.children)
		{
			if (child.tag == PopupDialog.TAG_XML_NODE)
			{
				bool isFreezePM = Utils.GetXMLNodeAttributeBool(child, "isFreezePM", true);
				bool isGreyPlane = Utils.GetXMLNodeAttributeBool(child, "isGreyPlane", true);
			
				// texts
				string text_static = string.Empty;
				string[] text_locale_arr = new string[Const.languagesArr.Length];
				sPNJPortrait pnj_portrait;
				pnj_portrait = new sPNJPortrait();
				// A missing pnj attribute gives an empty portrait name, and a missing isRight
				// attribute gives the left layout.
				pnj_portrait.portrait = Utils.GetXMLNodeAttribute(child, "pnj", string.Empty);
                bool isRight = Utils.GetXMLNodeAttributeBool(child, "isRight", false);
				Utils.LoadLocalizedTextInXML(child, "text", out text_static, out text_locale_arr);
				
				// The static text becomes textKey, and the current-language entry becomes the
				// displayed text.
				consequence.m_extraParams = new PopupDialog.PopupDialogParams(text_static, text_locale_arr[(int)Const.CURRENT_LANG],
                    pnj_portrait, isRight,
                    isGreyPlane, isFreezePM);
				break;
			}
		}
	}
	
    // EXTRA DATA STRUCTURE
    public class PopupDialogParams
	{
		public string textKey;
		public string text;
		public sPNJPortrait pnj;
	    public bool isRight;
		public bool isGreyPlane;
		public bool isFreezePM;
         
		/// <summary>
		/// With no arguments, grey plane and freeze are true and isRight is false.
		/// </summary>
		public PopupDialogParams(string _textKey = "", string _text = "", sPNJPortrait _pnj = default(sPNJPortrait), bool _isRight = false, bool _isGreyPlane = true, bool _isFreezePM = true) 
		{
		    textKey = _textKey;
			text = _text;
			pnj = _pnj;
		    isRight = _isRight;
			isGreyPlane = _isGreyPlane;
			isFreezePM = _isFreezePM;            
		}

		/// <summary>
		/// Unlike the parameterless constructor, this sets isGreyPlane and isFreezePM to false.
		/// </summary>
		public static PopupDialog.PopupDialogParams GetDefault()
		{
			PopupDialog.PopupDialogParams result = new PopupDialogParams();
		    result.textKey = string.Empty;
			result.text = string.Empty;
			result.pnj = default(sPNJPortrait);
		    result.isRight = false;
			result.isGreyPlane = false;
			result.isFreezePM = false;

			return result;
		}
	}
	
	
}
