/*
 * Shows a scenario's object offer: the scenario's popup model supplies the bubble text, which of
 * the accept and refuse buttons appear, and the price of each. InitPopupPmPurchase requests the
 * graphic only when the current scenario has a popup model of type OBJECT, and otherwise closes at
 * once. InitPopup sets the texts, buttons and item preview synchronously, then starts a coroutine
 * that waits for the character model before building the render plane; that plane's visibility
 * follows Show and Hide. Close, refuse and accept notify the scenario before closing.
 */
using System.Collections;
using MelviFen.Unity;
using UnityEngine;


public class PopupPmPurchase : PopupBase
{
	protected const string POPUP_NAME = "PmPurchase";	//nom de l'objet

    private const string BTN_CLOSE = "btn_close";
    private const string BTN_BILL = "btn_bill";
    private const string BTN_REFUND = "btn_refund";

	private const string LAYER_BTN_CLOSE = "layer_btn_close";
	private const string LAYER_BTN_BILL = "layer_btn_bill";
	private const string LAYER_BTN_REFOUND = "layer_btn_refund";
	protected readonly static string LAYER_MOOD_MORE = "layer_mood_more";
	protected readonly static string LAYER_MOOD_LESS = "layer_mood_less";
	protected readonly static string LAYER_ENERGY = "layer_energy";
	protected readonly static string LAYER_HUNGRY = "layer_hungry";
	protected readonly static string LAYER_LOVE = "layer_love_point";
	protected readonly static string LAYER_MONEY = "layer_coin";
	/// <summary>
	/// These are all the gain icon layers SetPrice can toggle; it shows at most one of them per
	/// button clip and hides the rest.
	/// </summary>
	protected readonly static string[] LAYER_GAIN = {LAYER_MONEY, LAYER_LOVE,
														   LAYER_MOOD_LESS, LAYER_MOOD_MORE,
														   LAYER_ENERGY, LAYER_HUNGRY};
	protected readonly static string LAYER_ITEM = "layer_item";
	private const string PM_HOLDER = "pm";
	private const string ITEM_HOLDER = "item";
    private const string TXT_BUBBLE = "mc_txt_event_talk1";
    private const string TXT_PRICE_DOC = "txt_nbr_gain_icon";

    private Character3D _modelPerfectMan;
    private Camera _editCamera;
    private GameObject _plane;
    private bool _isShown;

    private bool _toSendOnClose;

    private Element _elemPreview;

    private Scenario _scenario;
    private ScenarioPopupModel _scenarioPopup;
	

    public PopupPmPurchase() : base(GUIManager.GUI_ELEM_TYPE.POPUP_PM_PURCHASE)
    {}


    public void InitPopupPmPurchase(Transform parent)
    {
        _typePopup = "popup_pm_purchase";
        name = POPUP_NAME;
        gameObject.transform.parent = parent;
        // Unlike the other two popups, this one sits at the parent's origin rather than at the
        // shared popup position.
        gameObject.transform.localPosition = Vector3.zero;


		string graphicName = "INTERFACE_POPUP_EVENT_mc_pm_purchase_popup";


		_scenario = ScenarioManager.instance.currentScenario;
        // Any missing link in this chain, or a popup type other than OBJECT, closes the popup
        // before any asset is requested and leaves _scenarioPopup null.
        if(_scenario == null || _scenario.model == null || _scenario.model.scenarioPopup == null
            || _scenario.model.scenarioPopup.popupType != ScenarioPopupModel.POPUP_TYPE.OBJECT)
        {
            ClosePopup();
            return;
        }

        _scenarioPopup = _scenario.model.scenarioPopup;

		LoadPopupAsset("popup_event/", graphicName, PopupBase.LoadMode.EmbeddedThenRemote);
    }

    public override void OnDestroy()
    {
        // The preview is destroyed and the camera reset before base.OnDestroy runs;
        // ReinitPopupCamera is called only if the coroutine got far enough to assign the model.
        guiMovieClip = null;
        if (_elemPreview != null) Destroy(_elemPreview.gameObject);
		if (_modelPerfectMan != null) _modelPerfectMan.ReinitPopupCamera();
		_modelPerfectMan = null;
        _editCamera = null;

        base.OnDestroy();
    }

    protected override void InitPopup()
    {
        Utils.SetLayerRecursively(gameObject, (int)LAYER.POPUP);
        Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);

        _toSendOnClose = false;
        
        InitButton();
        SetTexts(); 
        InitItemView();

		// This is started as a coroutine because the model may not be ready yet, while everything
		// before it needs only the loaded graphic.
		StartCoroutine(InitPerfectManView());
    }

    private void SetTexts()
    {
        UMovieClipText[] clips = guiMovieClip.FindByTag("mc_txt_event_talk4").GetComponentsInChildren<UMovieClipText>(true);
        UMovieClipText[] clipsPrix = guiMovieClip.FindByTag(TXT_PRICE_DOC).GetComponentsInChildren<UMovieClipText>(true);
        UMovieClipBase[] icons = guiMovieClip.FindAllByName("layer_gain_icon");

        if (_scenarioPopup != null)
        {
            // Every bubble tagged "mc_txt_event_talk4", and every text inside it, receives the
            // scenario's text, so bubbles repeated across layers read the same.
            UMovieClipBase[] allTxtBubble = guiMovieClip.FindAllByTag("mc_txt_event_talk4");
            if(allTxtBubble != null)
            {
                foreach(UMovieClipBase mc in allTxtBubble)
                {
                    UMovieClipText[] clip = mc.GetComponentsInChildren<UMovieClipText>(true);

                    if(clip != null)
                    {
                        foreach (UMovieClipText tex in clip)
                        {
                            if (tex != null)
                            {
                                tex.SetText(_scenarioPopup.texte);
                            }
                        }
                    }
                }
            }
        }
    }

	protected IEnumerator InitPerfectManView()
    {
        // This yields once per frame until the game is initialized, the model is loaded and its
        // interface exists and reports IsInit; the checks run left to right, so modelInterface is
        // never dereferenced while null.
        while (!Main.Instance.IsGameInitialized || !Main.Instance.myPerfectMan.isLoaded || Main.Instance.myPerfectMan.modelInterface == null || !Main.Instance.myPerfectMan.modelInterface.IsInit)
        {
            yield return false;
        }

		_modelPerfectMan = Main.Instance.myPerfectMan.modelInterface;
        _modelPerfectMan.transform.rotation = Quaternion.identity;

        _editCamera = _modelPerfectMan.cameraPopup;
        _editCamera.enabled = true;

        UMovieClipBase pmHolder = guiMovieClip.FindByTag(PM_HOLDER);

        _plane = new GameObject("plane_apparence");
        _plane.transform.parent = pmHolder.transform;
        _plane.transform.localPosition = Vector3.zero;
		float scalePM = 1.15f;
        // The render is scaled to 1.15 here, against 1 in the energy and money popups, with the
        // same plane size of 200.
        _plane.transform.localScale = new Vector3(scalePM, scalePM, scalePM); 
        _plane.layer = (int)LAYER.POPUP;

        MeshFilter meshFil = _plane.AddComponent<MeshFilter>();
        meshFil.mesh = ObjectFactory.instance.createPlane(200f);
        _plane.AddComponent<MeshRenderer>();
        _plane.renderer.material.SetTexture("_MainTex", _editCamera.targetTexture);
        _plane.renderer.material.shader = Shader.Find("Unlit/Transparent");
        // The plane stays hidden until Show has run, so the render does not appear before the
        // popup.
        _plane.renderer.enabled = _isShown;
    }


    /// <summary>
    /// If the coroutine has not built the plane yet, only _isShown is set, and the coroutine
    /// applies it once the plane exists.
    /// </summary>
    public override void Show()
    {
        _isShown = true;
        if (_plane != null && _plane.renderer != null)
            _plane.renderer.enabled = true;
        base.Show();
    }


    /// <summary>
    /// As in Show, the flag covers a plane that does not exist yet.
    /// </summary>
    public override void Hide()
    {
        _isShown = false;
        if (_plane != null && _plane.renderer != null)
            _plane.renderer.enabled = false;
        base.Hide();
    }
    
	
	// boutons

	protected void InitButton()
    {
        GUIButton[] buttons = graphicView.GetComponentsInChildren<GUIButton>();
		// Accept visibility comes straight from the model; the refuse layer is checked for null
		// first, so a graphic without that layer still opens.
		if(_scenarioPopup != null)
        {
			UMovieClipLayer idLayer = guiMovieClip.GetLayer(LAYER_BTN_BILL);
			idLayer.Visible = _scenarioPopup.isAcceptButton;

			UMovieClipLayer refuseLayer = guiMovieClip.GetLayer(LAYER_BTN_REFOUND);
			if (refuseLayer != null)
				refuseLayer.Visible = _scenarioPopup.isRefuseButton;
		}

        foreach (GUIButton button in buttons)
        {
            button.rootMovieClip = guiMovieClip;
            switch (button.buttonName)
            {
                case BTN_CLOSE:
                    button.SetCallBack(base.guiType, OnBtnClosePopup, null, null, null, null, null);
                    break;
                case BTN_REFUND:
					// The price goes into the clip tagged like the button; the "as" cast yields
					// null for any other clip type, and SetPrice then returns early.
					SetPrice(guiMovieClip.FindByTag(BTN_REFUND) as UMovieClip, _scenarioPopup.refusePrice, _scenarioPopup.refusePriceType);
                    button.SetCallBack(base.guiType, OnBtnRefound, null, null, null, null, null);
                    break;
                case BTN_BILL:
					SetPrice(guiMovieClip.FindByTag(BTN_BILL) as UMovieClip, _scenarioPopup.acceptPrice, _scenarioPopup.acceptPriceType);
                    button.SetCallBack(base.guiType, OnBtnBill, null, null, null, null, null);
                    break;

                default:
                    break;

            }
        }
    }


	// CallBack sur boutons


	private bool OnBtnClosePopup(object obj)
    {
        // Closing without choosing still notifies the scenario through DoNothing before the popup
        // goes away.
        _scenario.DoNothing();
        _toSendOnClose = false;
        ClosePopup();
        

        return true;
    }

    private bool OnBtnRefound(object obj)
    {
        _toSendOnClose = true;
        _scenario.Refuse();
        ClosePopup();

        return true;
    }

    private bool OnBtnBill(object obj)
    {
		_toSendOnClose = true;
		_scenario.Accept();
        ClosePopup();

        return true;
    }

    private void SetPrice(UMovieClip clip, int price, ScenarioPopupModel.PRICE_TYPE priceType)
    {
        if (clip == null)
            return;

		// A zero price hides every price text rather than printing 0, and the first text of each
		// tag also gets the default outline.
		UMovieClipBase[] tags = clip.FindAllByTag("mc_txt_nbr_gain");
        foreach (UMovieClipBase tag in tags)
        {
            UMovieClipText[] priceClips = tag.GetComponentsInChildren<UMovieClipText>(true);
            priceClips[0].SetOutlineText(true, Const.DEFAULT_TEXT_OUTLINE_COLOR, 1);
            foreach (UMovieClipText pricClip in priceClips)
            {
                if (pricClip != null)
                {
                    if (price != 0)
                    {
                        pricClip.SetText(price.ToString());
                    }
                    else
                    {
                        pricClip.Visible = false;
                    }
                }
            }
        }

        string currentLayer = string.Empty;


        // With a zero price, currentLayer stays empty, so the loop below hides every gain icon.
        if (price != 0)
        {
            switch (priceType)
            {
                case ScenarioPopupModel.PRICE_TYPE.ENERGY:
                    currentLayer = LAYER_ENERGY;
                    break;
                case ScenarioPopupModel.PRICE_TYPE.MONEY:
                    currentLayer = LAYER_MONEY;
                    break;
                case ScenarioPopupModel.PRICE_TYPE.HUNGRY:
                    currentLayer = LAYER_HUNGRY;
                    break;
                case ScenarioPopupModel.PRICE_TYPE.LOVE:
                    currentLayer = LAYER_LOVE;
                    break;
                case ScenarioPopupModel.PRICE_TYPE.HAPINESS:
                    // Happiness picks its icon by sign: a price of -5 shows layer_mood_less with
                    // the text -5, while 5 shows layer_mood_more.
                    if (price < 0)
                        currentLayer = LAYER_MOOD_LESS;
                    else
                        currentLayer = LAYER_MOOD_MORE;
                    break;
                default:
                    break;
            }
        }

        // Only the layer name matching currentLayer is made visible, and every other gain layer is
        // hidden, across all clips with that name inside this button.
        foreach (string gainLayer in LAYER_GAIN)
        {
            bool visibility = false;
            if (gainLayer == currentLayer)
            {
                visibility = true;
            }

			UMovieClipBase[] tab = clip.FindAllByName(gainLayer);
            foreach (UMovieClipBase layer in tab)
            {
                layer.Visible = visibility;
            }

        }
    }

    private void InitItemPreview()
    {
    }

	// Pour l'instant on n'affiche q'un seul cadeau
	private void InitItemView()
	{
        if(_scenario != null && _scenario.objectElemModel != null)
		{
			UMovieClipBase cadeauLayer = guiMovieClip.GetLayer(LAYER_ITEM);
			// The preview goes to the item layer's world position with z replaced by -10.
			Vector3 itemPos = cadeauLayer.transform.position;
			itemPos.z = -10f;

			// The preview is created under graphicView and kept in _elemPreview so that OnDestroy
			// can destroy it.
			_elemPreview = ObjectFactory.instance.createObject(_scenario.objectElemModel, graphicView.transform, true);
			_elemPreview.transform.position = itemPos;
			_elemPreview.LoadOrUnloadAsset(true);

            // The listed item type ids get a double-size preview; every other type stays at unit
            // scale.
            if (_scenario.objectElemModel.itemModel.itemTypeId == 58u
    || _scenario.objectElemModel.itemModel.itemTypeId == 57u
    || _scenario.objectElemModel.itemModel.itemTypeId == 59u
    || _scenario.objectElemModel.itemModel.itemTypeId == 61u
    || _scenario.objectElemModel.itemModel.itemTypeId == 60u
    || _scenario.objectElemModel.itemModel.itemTypeId == 31u)
            {
                _elemPreview.transform.localScale = new Vector3(2, 2, 2);
            }
            else
            {
                _elemPreview.transform.localScale = new Vector3(1, 1, 1);
            }

            // The layer is set here because SetLayerRecursively in InitPopup ran before this
            // object existed.
            _elemPreview.SetLayerObject((int)LAYER.POPUP);
		}
	}

}
