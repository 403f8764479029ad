/*
 * Shows a purchase popup for a sickness, injury or hunger event, with its buttons, texts and
 * prices chosen from the purchase type passed to InitPopupPurchase. InitPopupPurchase loads the
 * popup asset, or closes at once in a friend's place. InitPopup reads guiMovieClip, so it needs
 * that asset in place; it sets layers, wires buttons, fills texts and starts a coroutine. The
 * coroutine waits for the character model, then shows its popup camera's render texture on a child
 * plane, which Show and Hide toggle through _isShown. The button handlers either spend money to
 * clear a state or redirect to cooking or the feeding popup, and all of them can close the popup.
 */
using UnityEngine;
using System.Collections;
using MelviFen.Unity;

public class PopupPurchase : PopupBase {

	/// <summary>
	/// Hides the base constant and becomes the GameObject's name in InitPopupPurchase.
	/// </summary>
	protected new const string POPUP_NAME = "PopupPurchase";

	private const string BTN_CLOSE = "btn_close";
	
	private const string BTN_FIX = "btn_fix";
	private const string BTN_DOCTOR = "btn_doctor";

	private const string TXT_BUBBLE = "mc_txt_event_talk1";
	private const string TXT_PRICE_DOC = "txt_nbr_gain_icon";
	private const string PM_HOLDER = "pm";

	private const string LAYER_BTN_MARKET = "layer_btn_market";
	private const string LAYER_BTN_DOCTOR = "layer_btn_doctor";
	private const string LAYER_BTN_FIX = "layer_btn_fix";
	private const string LAYER_BTN_COOK = "layer_btn_cook";
	private const string LAYER_BTN_CLOSE = "layer_btn_close";

	private const string BTN_COOK = "btn_fix_cook";
	private const string BTN_MARKET = "btn_market";

	private const string LAYER_ICON_FIRE = "layer_cursor_fix_fire";
	private const string LAYER_ICON_FLOOD = "layer_cursor_fix_flood";
	private const string LAYER_ICON_ROACH = "layer_cursor_fix_roach";

	private UMovieClipText _title;
	private UMovieClipText _levelTxt;

	/// <summary>
	/// Drives the asset, guiType, title text, price display and which button layers are visible.
	/// </summary>
	private PopupConstants.PurchaseType _purchaseType;

	private Character3D _modelPerfectMan;
	private Camera _editCamera;
	private GameObject _plane;

	private bool _toSendOnClose;
	private bool _isShown;

	/// <summary> Constructor </summary>
	public PopupPurchase():base(GUIManager.GUI_ELEM_TYPE.NONE){}

	/// <summary>
	/// Every type currently loads the same asset; HURT and any unlisted value both fall through to
	/// the HURT guiType.
	/// </summary>
	public void InitPopupPurchase(Transform parent, PopupConstants.PurchaseType typePurchase){
		name = "popup_purchase";
		_typePopup = "popup_purchase";
		_purchaseType = typePurchase;

		gameObject.name = POPUP_NAME;
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = Vector3.zero;

		string asset = string.Empty;
		switch(_purchaseType){
		case PopupConstants.PurchaseType.SICK:
			asset = "INTERFACE_POPUP_EVENT_mc_sickness_popup";
			guiType = GUIManager.GUI_ELEM_TYPE.POPUP_PURCHASE_SICK;
			break;
		case PopupConstants.PurchaseType.FOOD:
			asset = "INTERFACE_POPUP_EVENT_mc_sickness_popup";
			guiType = GUIManager.GUI_ELEM_TYPE.POPUP_PURCHASE_FOOD;
			break;
		case PopupConstants.PurchaseType.HURT:
		default:
			asset = "INTERFACE_POPUP_EVENT_mc_sickness_popup";
			guiType = GUIManager.GUI_ELEM_TYPE.POPUP_PURCHASE_HURT;
			break;
		}

		// guiType is already assigned when this early close runs; no asset is loaded in this case.
		if(Main.Instance.IsFriendPlace){
			ClosePopup();
			return;
		}

		LoadPopupAsset("popup_event/", asset, LoadMode.EmbeddedThenRemote);
	}

	/// <summary>
	/// _modelPerfectMan is set only once the coroutine has finished waiting, so the popup camera is
	/// handed back only if this popup actually took it.
	/// </summary>
	public override void OnDestroy(){
		guiMovieClip = null;

		if(_modelPerfectMan != null){
			_modelPerfectMan.ReinitPopupCamera();
		}
		_modelPerfectMan = null;
		_editCamera = null;
		base.OnDestroy();
	}
	
	protected override void InitPopup() {
		// Puts the whole loaded hierarchy on the POPUP camera layer and makes its animations play
		// a single time.
		Utils.SetLayerRecursively(gameObject, (int) Character3D.CAMERA_MASK.POPUP);
		Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);

		InitButton();

		_toSendOnClose = false;

		SetTexts();
		// Runs as a coroutine so the popup can initialise before the character is ready.
		StartCoroutine(InitPerfectManView());
	}

	private void SetTexts(){
		UMovieClipText[] title;
		// Falls back to the second talk bubble tag when the first is absent from the asset.
		if(guiMovieClip.FindByTag(TXT_BUBBLE) != null){
			title = guiMovieClip.FindByTag(TXT_BUBBLE).GetComponentsInChildren<UMovieClipText>(true);
		}else{
			title = guiMovieClip.FindByTag("mc_txt_event_talk2").GetComponentsInChildren<UMovieClipText>(true);
		}
		UMovieClipText[] price = guiMovieClip.FindByTag(TXT_PRICE_DOC).GetComponentsInChildren<UMovieClipText>();
		UMovieClipBase[] gainIcon = guiMovieClip.FindAllByName("layer_gain_icon");
		string txtId = string.Empty;
		string txtPrice = string.Empty;

		// SICK and HURT share a title and a "0" price. FOOD leaves txtPrice empty, which hides the
		// price texts and gain icons below. An unlisted type keeps the asset's own title text ids.
		switch(_purchaseType){
		case PopupConstants.PurchaseType.SICK:
		case PopupConstants.PurchaseType.HURT:
			txtId = "txt_title_sick";
			txtPrice = "0";
			break;
		case PopupConstants.PurchaseType.FOOD:
			txtId = "txt_need_food_hunger";
			break;
		}

		if(txtId != string.Empty){
			foreach(UMovieClipText txt in title){
				txt.textId = txtId;
			}
		}

		foreach(UMovieClipText txt in price){
			if(txtPrice != string.Empty){
				txt.SetText("0");
			}else{
				txt.Visible = false;
			}
		}

		foreach(UMovieClipBase clip in gainIcon){
			if(txtPrice == string.Empty){
				clip.Visible = false;
			}
		}
	}

	/// <summary>
	/// Checks run left to right and short-circuit, so modelInterface is tested for null before
	/// IsInit is read. Yielding a plain value resumes the loop on the next frame.
	/// </summary>
	protected IEnumerator InitPerfectManView() {
		while(!Main.Instance.IsGameInitialized || !Main.Instance.myPerfectMan.isLoaded || Main.Instance.myPerfectMan.modelInterface == null || !Main.Instance.myPerfectMan.modelInterface.IsInit){
			yield return false;
		}

		_modelPerfectMan = Main.Instance.myPerfectMan.modelInterface;
		// Resets the model's rotation so the popup camera sees it from a fixed orientation.
		_modelPerfectMan.transform.rotation = Quaternion.identity;
		_editCamera = _modelPerfectMan.cameraPopup;
		_editCamera.enabled = true;
	
		_plane = new GameObject("plane_apparence");
		_plane.transform.parent = gameObject.transform;
		
		UMovieClipBase pmHolder = guiMovieClip.FindByTag(PM_HOLDER);
		
		// The plane sits at a fixed local offset inside the popup and is scaled uniformly by 1.3.
		Vector3 pmPosition = new Vector3(-220, 10, 0);
		_plane.transform.localPosition = pmPosition;
		float scalePM = 1.3f;
		_plane.transform.localScale = new Vector3(scalePM,scalePM,scalePM);
		
		// Set explicitly because the plane is created after InitPopup's recursive layer pass,
		// which therefore missed it.
		_plane.layer = (int) Character3D.CAMERA_MASK.POPUP;
		
		MeshFilter meshFil = _plane.AddComponent<MeshFilter>();
		meshFil.mesh = ObjectFactory.instance.createPlane(200f);
		
		_plane.AddComponent<MeshRenderer>();
		// The texture is the popup camera's render target, so the plane shows what that camera
		// draws.
		_plane.renderer.material.SetTexture("_MainTex", _editCamera.targetTexture);
		_plane.renderer.material.shader = Shader.Find("Unlit/Transparent");
		// Hidden unless Show has already run, so the character view only appears while the popup is visible.
		_plane.renderer.enabled = _isShown;
	}

	/// <summary>
	/// Only the SICK type checks whether its state still holds before showing; if the player is no
	/// longer sick, the popup closes instead of appearing.
	/// </summary>
	public override void Show() {
		if(_purchaseType == PopupConstants.PurchaseType.SICK){
			if(!Main.Instance.Player.GetState(PMState.TYPE.SICK)){
				ClosePopup();
				return;
			}
		}

		// The plane is created by the coroutine and may not exist yet when Show runs; it is then
		// built with its renderer enabled.
		_isShown = true;
		if(_plane != null && _plane.renderer != null){
			_plane.renderer.enabled = true;
		}
		
		base.Show();
	}
	
	public override void Hide() {
		_isShown = false;
		if(_plane != null && _plane.renderer != null){
			_plane.renderer.enabled = false;
		}
		
		base.Hide();
	}

	/// <summary>
	/// SICK and HURT get the same layout: doctor and fix buttons with no close button, so the
	/// player must pick one of them. FOOD shows cook, market and close. The search includes
	/// inactive buttons; buttons with other names get no callback here.
	/// </summary>
	protected void InitButton(){
		GUIButton[] buttonList = graphicView.GetComponentsInChildren<GUIButton>(true);
		if(_purchaseType == PopupConstants.PurchaseType.SICK){
			guiMovieClip.GetLayer(LAYER_BTN_COOK).Visible = false;
			guiMovieClip.GetLayer(LAYER_BTN_DOCTOR).Visible = true;
			guiMovieClip.GetLayer(LAYER_BTN_FIX).Visible = true;
			guiMovieClip.GetLayer(LAYER_BTN_MARKET).Visible = false;
			guiMovieClip.GetLayer(LAYER_BTN_CLOSE).Visible = false;
		}else if(_purchaseType == PopupConstants.PurchaseType.FOOD){
			guiMovieClip.GetLayer(LAYER_BTN_COOK).Visible = true;
			guiMovieClip.GetLayer(LAYER_BTN_DOCTOR).Visible = false;
			guiMovieClip.GetLayer(LAYER_BTN_FIX).Visible = false;
			guiMovieClip.GetLayer(LAYER_BTN_MARKET).Visible = true;
			guiMovieClip.GetLayer(LAYER_BTN_CLOSE).Visible = true;
		}else if(_purchaseType == PopupConstants.PurchaseType.HURT){
			guiMovieClip.GetLayer(LAYER_BTN_COOK).Visible = false;
			guiMovieClip.GetLayer(LAYER_BTN_DOCTOR).Visible = true;
			guiMovieClip.GetLayer(LAYER_BTN_FIX).Visible = true;
			guiMovieClip.GetLayer(LAYER_BTN_MARKET).Visible = false;
			guiMovieClip.GetLayer(LAYER_BTN_CLOSE).Visible = false;
		}

		foreach(GUIButton btn in buttonList){
			btn.rootMovieClip = guiMovieClip;

			switch(btn.buttonName){
			case BTN_CLOSE:
				btn.SetCallBack(guiType, OnBtnClosePopup, null, null, null, null, null);
				break;
			case BTN_FIX:
				btn.SetCallBack(guiType, OnBtnRefound, null, null, null, null, null);
				// A price of 0 hides the fix button's price text and coin layer.
				SetPrice(btn.GetMovieClip(), 0);
				UMovieClip wrench = btn.GetMovieClip();
				if(wrench != null){
					// The fire icons are searched only inside the button's clip, while the flood
					// and roach icons below are searched across the whole popup.
					UMovieClipBase[] iconWrenchList = wrench.FindAllByName(LAYER_ICON_FIRE);
					foreach(UMovieClipBase icon in iconWrenchList){
						icon.Visible = false;
					}

					iconWrenchList = guiMovieClip.FindAllByName(LAYER_ICON_FLOOD);
					foreach(UMovieClipBase icon in iconWrenchList){
						icon.Visible = false;
					}

					iconWrenchList = guiMovieClip.FindAllByName(LAYER_ICON_ROACH);
					foreach(UMovieClipBase icon in iconWrenchList){
						icon.Visible = false;
					}
				}
				break;
			case BTN_DOCTOR:
				btn.SetCallBack(guiType, OnBtnBill, null, null, null, null, null);
				// The price follows the player's current state, not the popup type, and SICK is
				// tested first. A player who is both sick and hurt sees sick_doctorPrice.
				if(Main.Instance.Player != null){
					if(Main.Instance.Player.GetState(PMState.TYPE.SICK)){
						SetPrice(btn.GetMovieClip(), GDModel.instance.sick_doctorPrice);
					}else if(Main.Instance.Player.GetState(PMState.TYPE.HURT)){
						SetPrice(btn.GetMovieClip(), GDModel.instance.hurt_ambulancePrice);
					}else{
						SetPrice(btn.GetMovieClip(), 0);
					}
				}else{
					SetPrice(btn.GetMovieClip(), 0);
				}
				break;
			case BTN_MARKET:
				btn.SetCallBack(guiType, OnBtnMarket, null, null, null, null, null);
				SetPrice(btn.GetMovieClip(), 0);
				break;
			case BTN_COOK:
				btn.SetCallBack(guiType, OnBtnCook, null, null, null, null, null);
				SetPrice(btn.GetMovieClip(), 0);
				break;
			}
		}
	}

	private bool OnBtnClosePopup(object obj){
		_toSendOnClose = false;
		ClosePopup();
		return true;
	}

	/// <summary>
	/// Closes for the SICK and HURT types only and changes no money; with the FOOD type the click
	/// does nothing further.
	/// </summary>
	private bool OnBtnRefound(object obj){

		_toSendOnClose = true;
		if(guiType == GUIManager.GUI_ELEM_TYPE.POPUP_PURCHASE_SICK){
			ClosePopup();
		}else if(guiType == GUIManager.GUI_ELEM_TYPE.POPUP_PURCHASE_HURT){
			ClosePopup();
		}

		return true;
	}

	/// <summary>
	/// Dispatches on guiType; with the FOOD type nothing is paid and the popup stays open.
	/// </summary>
	private bool OnBtnBill(object obj){
		_toSendOnClose = true;
		if(guiType == GUIManager.GUI_ELEM_TYPE.POPUP_PURCHASE_SICK){
			PayDoctor();
		}else if(guiType == GUIManager.GUI_ELEM_TYPE.POPUP_PURCHASE_HURT){
			PayAmbulance();
		}
		return true;
	}
	
	/// <summary>
	/// Pays only if the price does not exceed the player's money: with a price of 50, money of 50
	/// pays and money of 49 opens the no-money popup while this one stays open. If there is no
	/// player or they are not hurt, the popup just closes.
	/// </summary>
	private void PayAmbulance(){
		if(Main.Instance.Player != null){
			if(Main.Instance.Player.GetState(PMState.TYPE.HURT)){
				int totalMoney = Main.Instance.Player.Money; 
				if(GDModel.instance.hurt_ambulancePrice <= totalMoney){
					m_isValidateOnClose = true;
					
					Main.Instance.myPerfectMan.aiController.SetPMState(PMState.TYPE.HURT, false);
					Main.Instance.myPerfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.AMBULANCE,"","",""), CharacterConstants.TYPE_GAINS.MONEY, -GDModel.instance.hurt_ambulancePrice, false);
					
					// The logged money value is read after PopGains has been called.
					ActionLoggerManager.instance.AddAction(new AmbulanceLog(Main.Instance.Player.Money));
					
					ClosePopup();
				}else{
					PopupManager.instance.OpenPopup("popup_no_money", new object[]{PopupNoMoney.MODE.ADD, true, false});
				}
			}else{
				ClosePopup();
			}
		}else{
			ClosePopup();
		}
	}

	/// <summary>
	/// Mirrors PayAmbulance, using the SICK state, sick_doctorPrice, the DOCTOR gain source and
	/// DoctorLog.
	/// </summary>
	private void PayDoctor(){
		if(Main.Instance.Player != null){
			if(Main.Instance.Player.GetState(PMState.TYPE.SICK)){
				int totalMoney = Main.Instance.Player.Money; 
				if(GDModel.instance.sick_doctorPrice <= totalMoney){
					m_isValidateOnClose = true;
					
					Main.Instance.myPerfectMan.aiController.SetPMState(PMState.TYPE.SICK, false);
					Main.Instance.myPerfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.DOCTOR,"","",""), CharacterConstants.TYPE_GAINS.MONEY, -GDModel.instance.sick_doctorPrice, false);
					
					ActionLoggerManager.instance.AddAction(new DoctorLog(Main.Instance.Player.Money));

					ClosePopup();
				}else{
					PopupManager.instance.OpenPopup("popup_no_money", new object[]{PopupNoMoney.MODE.ADD, true, false});
				}
			}else{
				ClosePopup();
			}
		}else{
			ClosePopup();
		}
	}

	/// <summary>
	/// Ends the character's current behavior, then queues COOK as the next one.
	/// </summary>
	private bool OnBtnCook(object obj){
		_toSendOnClose = true;

		Main.Instance.myPerfectMan.aiController.EndBehavior(true);
		Main.Instance.myPerfectMan.aiController.SetNextBehavior(BehaviorModel.BEHAVIORS.COOK);
		m_isValidateOnClose = true;
		ClosePopup();
		return true;
	}

	/// <summary>
	/// Opens the feeding popup before closing this one.
	/// </summary>
	private bool OnBtnMarket(object obj){
		_toSendOnClose = true;
		PopupManager.instance.OpenPopup("popup_feeding", new object[0]);
		m_isValidateOnClose = true;
		ClosePopup();
		return true;
	}

	/// <summary>
	/// A null clip is ignored. A non-zero price is written into every text under the gain-number
	/// tags and shows the coin layers; zero hides both. Texts hidden by a zero price are never made
	/// visible again by a later non-zero call, because only the coin layers are set both ways.
	/// </summary>
	private void SetPrice(UMovieClip clip, int price){
		if(clip == null){
			return;
		}
		UMovieClipBase[] moneyMc = clip.FindAllByTag("mc_txt_nbr_gain");
		foreach(UMovieClipBase mc in moneyMc){
			UMovieClipText[] txts = mc.GetComponentsInChildren<UMovieClipText>(true);
			foreach(UMovieClipText txt in txts){
				if(txt != null){
					if(price != 0){
						txt.SetText(price.ToString());
					}else{
						txt.Visible = false;
					}
				}
			}
		}
		UMovieClipBase[] moneyLayers = clip.FindAllByName("layer_coin");
		foreach(UMovieClipBase mc in moneyLayers){
			mc.Visible = price != 0;
		}
		// The hunger, energy, mood and love point layers are hidden at any price, so a button
		// shows at most a coin cost.
		UMovieClipBase[] hungerLayers = clip.FindAllByName("layer_hungry");
		foreach(UMovieClipBase mc in hungerLayers){
			mc.Visible = false;
		}
		UMovieClipBase[] energyLayers = clip.FindAllByName("layer_energy");
		foreach(UMovieClipBase mc in energyLayers){
			mc.Visible = false;
		}
		
		UMovieClipBase[] moodlessLayers = clip.FindAllByName("layer_mood_less");
		foreach(UMovieClipBase mc in moodlessLayers){
			mc.Visible = false;
		}
		
		UMovieClipBase[] moodmoreLayers = clip.FindAllByName("layer_mood_more");
		foreach(UMovieClipBase mc in moodmoreLayers){
			mc.Visible = false;
		}
		UMovieClipBase[] lovePointLayers = clip.FindAllByName("layer_love_point");
		foreach(UMovieClipBase mc in lovePointLayers){
			mc.Visible = false;
		}
	}
}
