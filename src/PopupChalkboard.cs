/*
 * Shows a chalkboard popup with a title and a subtitle, plus optional girl-power and cross layers,
 * and can later swap in a second subtitle. InitPopupChalkboard stores the parameters and callback,
 * then starts loading the asset. Once the asset is loaded, the base class calls InitPopup, which
 * fills the texts, wires the OK button and puts a BoxCollider on the selection layer. Each frame,
 * Update waits for initialization and for the startup animation to end. It then shows subtitle2
 * once, and closes the popup when the OK button or the popup body is clicked, passing m_cbParam to
 * the close callback. DeserializeParam builds the parameters from XML for the current language.
 */
using UnityEngine;
using MelviFen.Unity;

// This popup is used to display an image and a title, using an animation blackboard
// We also threat other type of what are close to it, like girl power, and broken heart. This is to avoid creating a new popup containing mostly the same things;

public class PopupChalkboard : PopupBase
{
	/// <summary>
	/// Tag of the XML child node that DeserializeParam reads; any other children are skipped.
	/// </summary>
	public static readonly string           TAG_XML_NODE = "PopupDialogParams";
    private const string					LAYER_SELECTION = "layer_blackboard";
	private const string					MC_TEXT_TITLE = "mc_txt_blackboard1";
	private const string                    MC_ANIM_GIRL = "mc_girl_power";
    private const string                    LAYER_GIRL = "layer_girl_power";
    private const string                    MC_ANIM_CROSS = "mc_cross";
    private const string                    LAYER_CROSS = "layer_cross";
    private const string					LAYER_SUBTITLE_WHITE = "layer_txt2";
	private const string					MC_TEXT_SUBTITLE_WHITE = "mc_txt_blackboard2";
	private const string					BTN_OK = "btn_ok";
	
	/// <summary>
	/// Set by InitPopupChalkboard and read by InitPopup, Update, IsFreezeGame and IsUseMaskPlane,
	/// so InitPopupChalkboard must run before any of those.
	/// </summary>
	PopupChalkboard.PopupDialogParams		m_popupParams;
	object									m_cbParam;
	GameObject								m_gameObjectSelection;
	/// <summary>
	/// Called after ClosePopup from both close paths (OK button and body click), with m_cbParam as
	/// its argument; null means no callback.
	/// </summary>
	CallBackBtnMethod						m_OnClose = null;
    /// <summary>
    /// Makes the subtitle2 swap in Update happen only once per popup; InitPopupChalkboard resets it
    /// to false.
    /// </summary>
    bool                                    m_isSubtitle2Displayed = false;
	
	// SPECIFIC
    float m_startupAnimationDuration = 1.0f;   // Activate this if we have an animation that need to be played at startup before interacting with the popup
    /// <summary>
    /// Grows only on frames where Update gets past its initialization and closing checks, so
    /// loading time does not count toward the timed wait.
    /// </summary>
    float m_StartupTime = 0.0f;                 // Holder for the elapsed time since the start of this popup. The animation only play at the start
    // END
	
	public PopupChalkboard() : base(GUIManager.GUI_ELEM_TYPE.POPUP_CHALKBOARD) {	}

	// MANDATORY
	public void InitPopupChalkboard(Transform parent, PopupChalkboard.PopupDialogParams popupParams, object cbParam, CallBackBtnMethod OnClose) 
	{
		// _typePopup also becomes the GameObject name.
		_typePopup = "popup_chalkboard";
		name = _typePopup;
		this.gameObject.transform.parent = parent;
		this.gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;
		m_popupParams = popupParams;
		m_OnClose = OnClose;
		m_cbParam = cbParam;
        m_isSubtitle2Displayed = false;
		// Asynchronous load; InitPopup runs only after it completes, so anything that depends on
		// guiMovieClip belongs there and not here.
		LoadPopupAsset("popup_start/", "INTERFACE_POPUP_START_mc_popup_blackboard",LoadMode.EmbeddedThenRemote);
	}
	
	// MANDATORY
	public override bool IsFreezeGame() {
		// Defaults to true both in the constructor and in the XML reader, so popups freeze the
		// game unless told otherwise.
		return m_popupParams.isFreezePM;
	}
	
	// MANDATORY
	public override bool IsUseMaskPlane() {
		return m_popupParams.isGreyPlane;
	}
	
	// MANDATORY : This is called by the parent class after the asset have been loaded
	protected override void InitPopup () {	
		
		// Each of the girl-power and cross layers is shown only when its flag is set; these flags
		// also decide how isStartupAnimationFinished measures the end of the intro.
		Utils.SetClipLayerVisible(this.guiMovieClip, LAYER_GIRL, m_popupParams.isGirlPower);
        Utils.SetClipLayerVisible(this.guiMovieClip, LAYER_CROSS, m_popupParams.isCross);
		Utils.SetClipText(this.guiMovieClip, MC_TEXT_TITLE, m_popupParams.textTitle, Utils.TextFlag.VerticalCenter);
		// The first subtitle goes into the white subtitle clip; Update may later overwrite this
		// same clip with textSubTitle2.
		Utils.SetClipText(this.guiMovieClip, MC_TEXT_SUBTITLE_WHITE, m_popupParams.textSubTitle, Utils.TextFlag.VerticalCenter);
		
		InitButtons();

		// MANDATORY, create a box on top of the layer selection making the whole popup clickable
		UMovieClipLayer layerShape = this.guiMovieClip.GetLayer(LAYER_SELECTION);
		// Passing true includes inactive children. Only the first renderer gets the collider. If
		// there is none, m_gameObjectSelection stays null and is passed to IsClick as it is.
		MeshRenderer[] rendererShape = layerShape.gameObject.GetComponentsInChildren<MeshRenderer>(true);
		if (rendererShape != null && rendererShape.Length > 0) 
		{
			m_gameObjectSelection = rendererShape[0].gameObject;
			m_gameObjectSelection.AddComponent<BoxCollider>(); 
		}
        
		// END
	}
    
    // if the popup has an startup animation, it mostly display it at the start of the popup.
    bool isStartupAnimationFinished() 
    {
        // Adds the frame time on every call, so this must be called once per frame; Update is its
        // only caller.
        m_StartupTime += Time.deltaTime;
        // With a girl-power or cross animation, the intro is over when nothing under this
        // GameObject is still playing.
        if (m_popupParams.isCross || m_popupParams.isGirlPower)
            return (Utils.isPlayingRecursively(gameObject) == false);
        
        // SPECIAL CASE handled here. For an unknown reason, this animation isnt marked as playing, dont know why.
        return (m_StartupTime > m_startupAnimationDuration);
    }
	
	/// <summary>
	/// Only the button named btn_ok gets a callback; any other GUIButton in the clip is left as it
	/// is.
	/// </summary>
	void InitButtons() {
		GUIButton[] buttons = this.guiMovieClip.GetComponentsInChildren<GUIButton>(true);
		foreach (GUIButton b in buttons) {
			switch (b.buttonName) {
			case BTN_OK:
                b.SetCallBack(this.guiType, new CallBackBtnMethod(OnBtnClose), null, null, null, null, null);
				break;
			}
		}
	}
	
	/// <summary>
	/// Closes first, then notifies the caller; returns true to the button system.
	/// </summary>
	bool OnBtnClose(object param) {
		ClosePopup();
        if (m_OnClose != null) {
            m_OnClose(m_cbParam);
        }
		return true;
	}
	
	void Update()
	{
		// Nothing runs before InitPopup has been called or once closing has started, which also
		// keeps clicks from closing the popup twice.
		if (isInitialized() == false || isClosing()) return;
		if (isStartupAnimationFinished() == false) return;

        // Runs once, and only after the intro has ended, when subtitle2 is non-empty. Example:
        // subtitle "A" and subtitle2 "B" show "A" during the intro, then "B" in the same clip.
        if (string.IsNullOrEmpty(m_popupParams.textSubTitle2) == false && m_isSubtitle2Displayed == false)
        {
            m_isSubtitle2Displayed = true;
            Utils.SetClipText(this.guiMovieClip, MC_TEXT_SUBTITLE_WHITE, m_popupParams.textSubTitle2, Utils.TextFlag.VerticalCenter);
            if (m_popupParams.isRed)
            {
                // Opaque pure red; without isRed the clip keeps its current colour.
                Utils.SetClipColor(this.guiMovieClip, MC_TEXT_SUBTITLE_WHITE, Utils.RGBA(255, 0, 0, 255));
            }
            // The cross layer is hidden as soon as subtitle2 appears, whatever isCross was.
            Utils.SetClipLayerVisible(this.guiMovieClip, LAYER_CROSS, false);
        }

        // A click anywhere on the collider added in InitPopup closes the popup, like the OK button
        // does, but first plays the validation sound.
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
        // Uses only the first child with the matching tag (break below). If no child matches,
        // consequence.m_extraParams is left untouched.
        foreach (XMLNode child in xmlNode.children)
        {
            if (child.tag == PopupChalkboard.TAG_XML_NODE)
            {                
                // Missing attributes default to true for freeze and grey plane, and to false for
                // isRed, isGirlPower and isCross below.
                bool isFreezePM = Utils.GetXMLNodeAttributeBool(child, "isFreezePM", true);
                bool isGreyPlane = Utils.GetXMLNodeAttributeBool(child, "isGreyPlane", true);

                string title_static = string.Empty;
                string[] title_locale_arr = new string[Const.languagesArr.Length];
                // Gives the static text, and an array of texts indexed by language.
                Utils.LoadLocalizedTextInXML(child, "title", out title_static, out title_locale_arr);

                string subtitle_static = string.Empty;
                string[] subtitle_locale_arr = new string[Const.languagesArr.Length];
                Utils.LoadLocalizedTextInXML(child, "subtitle", out subtitle_static, out subtitle_locale_arr);

                string subtitle2_static = string.Empty;
                string[] subtitle2_locale_arr = new string[Const.languagesArr.Length];
                Utils.LoadLocalizedTextInXML(child, "subtitle2", out subtitle2_static, out subtitle2_locale_arr);

                bool isRed = Utils.GetXMLNodeAttributeBool(child, "isRed", false);
                bool isGirlPower = Utils.GetXMLNodeAttributeBool(child, "isGirlPower", false);
                bool isCross = Utils.GetXMLNodeAttributeBool(child, "isCross", false);

                // The static text fills each key field, and the entry for Const.CURRENT_LANG fills
                // the displayed text; the argument order matches the constructor's parameter list.
                consequence.m_extraParams = new PopupChalkboard.PopupDialogParams(title_static, title_locale_arr[(int)Const.CURRENT_LANG],
                                                                                  subtitle_static, subtitle_locale_arr[(int)Const.CURRENT_LANG],
                                                                                  subtitle2_static, subtitle2_locale_arr[(int)Const.CURRENT_LANG],
                                                                                  isRed, isGirlPower, isCross,
                                                                                  isGreyPlane, isFreezePM);
                break;
            }
        }
    }

    // DATA STRUCTURE FOR LOADING THE DATAS
    public class PopupDialogParams
	{
	    public string                   textTitleKey;
		public string					textTitle;
		public string                   textSubTitleKey;
		public string					textSubTitle;
        public string                   textSubTitleKey2;
        public string                   textSubTitle2;
		public bool						isGreyPlane;
		public bool						isFreezePM;
		public bool						isRed;
        public bool                     isGirlPower;
        public bool                     isCross;
		
		/// <summary>
		/// With no arguments, every text is empty, isRed, isGirlPower and isCross are false, and
		/// isGreyPlane and isFreezePM are true.
		/// </summary>
		public PopupDialogParams(string _textTitleKey = "", string _textTitle = "", string _textSubTitleKey = "", string _textSubTitle = "", string _textSubTitleKey2 = "", string _textSubTitle2 = "", bool _isRed = false, bool _isGirlPower = false, bool _isCross = false, bool _isGreyPlane = true, bool _isFreezePM = true) 
		{
		    textTitleKey = _textTitleKey;
			textTitle = _textTitle;
		    textSubTitleKey = _textSubTitleKey;
			textSubTitle = _textSubTitle;
            textSubTitleKey2 = _textSubTitleKey2;
            textSubTitle2 = _textSubTitle2;
			isRed = _isRed;
            isGirlPower = _isGirlPower;
            isCross = _isCross;
			isGreyPlane = _isGreyPlane;
			isFreezePM = _isFreezePM;            
		}

		/// <summary>
		/// Gives the same values as the parameterless constructor, set field by field.
		/// </summary>
		public static PopupDialogParams GetDefault()
		{
			PopupDialogParams result = new PopupChalkboard.PopupDialogParams();
		    result.textTitleKey = string.Empty;
			result.textTitle = string.Empty;
		    result.textSubTitleKey = string.Empty;
			result.textSubTitle = string.Empty;
            result.textSubTitleKey2 = string.Empty;
            result.textSubTitle2 = string.Empty;
			result.isRed = false;
            result.isGirlPower = false;
            result.isCross = false;            
			result.isGreyPlane = true;
			result.isFreezePM = true;

			return result;
		}
	}
	
}
