/*
 * Asks the player to rate something with three buttons (dislike, like, kiss), each changing the
 * character's happiness gauge by a gain from GDModel before closing the popup. Two modes share one
 * asset. Mode 1, when an ItemModel is given, previews the item and records the rating against its
 * id. Mode 2, without one, rates the outfit and records nothing. InitPopupEstimate stores the
 * models and loads the asset; InitPopup then picks the mode's layers and texts, builds the item
 * preview and starts InitPMView, which waits for the character model and shows it on a plane
 * textured by the character's popup camera. Show, Hide and _isShown keep that plane's visibility
 * in step with the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelviFen.Unity;

public class PopupEstimate : PopupBase {

	// --------------------------------------------------------------------------
	// consts
	private const 		string		POPUP_NAME					= "PopupEstimate";

	private const string ENTER_NAME 							= "enter_name";

	private const string BTN_CLOSE 								= "btn_close";

	private const string BTN_DISLIKE 							= "btn_dont_agree";
	private const string BTN_LIKE 								= "btn_agree";
	private const string BTN_WONDERFULL 						= "btn_kiss";

	protected static readonly string 	LAYER_MOOD_MORE 		= "layer_mood_more";
	protected static readonly string 	LAYER_MOOD_LESS 		= "layer_mood_less";
	protected static readonly string 	LAYER_ENERGY 			= "layer_energy";
	protected static readonly string 	LAYER_HUNGRY 			= "layer_hungry";
	protected static readonly string 	LAYER_COIN 				= "layer_coin";

	/// <summary>
	/// Gain icon layers checked by SetButtonGain; only the one matching the sign of the gain is
	/// left visible.
	/// </summary>
	protected static readonly string[] 	LAYER_GAIN =  {
		LAYER_COIN,
		LAYER_HUNGRY,
		LAYER_ENERGY,
		LAYER_MOOD_LESS,
		LAYER_MOOD_MORE
	};

	protected static readonly string   LAYER_TITLE 					= "layer_event_talk";
	protected static readonly string   LAYER_BTN_KISS 				= "layer_btn_kiss";
	protected static readonly string   LAYER_BTN_AGREE 				= "layer_btn_agree";
	protected static readonly string   LAYER_BTN_DISAGREE 			= "layer_btn_dont_agree";
	protected static readonly string   LAYER_CIRCLE 				= "layer_circle" ;

	/// <summary>
	/// Base names of layers that exist twice in the asset, suffixed 1 for mode 1 and 2 for mode 2;
	/// InitPopup hides the copy belonging to the other mode.
	/// </summary>
	protected static readonly string[]   LAYER_MOD = {
		LAYER_TITLE,
		LAYER_BTN_KISS,
		LAYER_BTN_AGREE,
		LAYER_BTN_DISAGREE,
		LAYER_CIRCLE
	};

	// --------------------------------------------------------------------------
	// members

	private ElementModel 	_productElemModel 				= null;
	private ItemModel 		_productModel 					= null;

	private Element 		_elemPreview 					= null;
	private ObjectPreview 	_previewItem 					= null;

	private int				_productQuality					= 0;
	/// <summary>
	/// 1 with a product to rate, 2 without; it selects layers, title text, and the character's
	/// position and scale.
	/// </summary>
	private int				_popupMod						= 1;

	public PopupEstimate() : base(GUIManager.GUI_ELEM_TYPE.POPUP_ESTIMATE) {
	}
	
	private UMovieClipText	_title;

	// ------------------------------------------------------------------------
	// initialisation
	private Character3D	_modelPerfectMan;
	private Camera 		_editCamera;
	private GameObject  _plane;
	/// <summary>
	/// Set by Show and cleared by Hide, so InitPMView, which may finish later, can give the plane
	/// the right visibility.
	/// </summary>
	private bool        _isShown = false;

	public void InitPopupEstimate( WWW bundle,  Transform parent , string nameAsset , ItemModel itemModel , ElementModel productElemModel ){

		_typePopup = "popup_estimate";
		
		gameObject.name = POPUP_NAME;
		gameObject.transform.parent = parent;
		
		gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;

		_productModel = itemModel;
		_productElemModel = productElemModel;

		LoadPopupAsset ("popup_event/", nameAsset , LoadMode.EmbeddedThenRemote);
	}
	
    protected override void InitPopup() {

		graphicView.transform.parent = gameObject.transform;
		graphicView.transform.localPosition = Vector3.zero;
		
		Utils.SetLayerRecursively(gameObject, 11);
		Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);
		
		guiMovieClip = graphicView.GetComponent<UMovieClip>();

		// mod
		if(_productModel == null){
			// Without an item the popup runs in outfit mode.
			_popupMod = 2;
		}

		foreach(string name in LAYER_MOD){
			// In mode 2, for example, layer_event_talk1 is hidden and layer_event_talk2 is left as
			// it is; layers missing from the asset are ignored.
			UMovieClipLayer notAvailableLayer = guiMovieClip.GetLayer(name + "1");
			UMovieClipLayer availableLayer = guiMovieClip.GetLayer(name + "2");
			if((_popupMod == 1) && ( availableLayer != null )){
				availableLayer.Visible = false;
			}
			else if( (_popupMod == 2) && ( notAvailableLayer != null )){
				notAvailableLayer.Visible = false;
			}
		}

		// textes
		if(_productModel != null){
			// Sets a text id, not a literal text, on every text under the mc_txt_event_talk5 tag.
			this.SetTextByTag(guiMovieClip, "mc_txt_event_talk5" , "txt_estimate_prestation");
			InitProductView();
		}
		else{
			_popupMod = 2;
			this.SetTextByTag(guiMovieClip, "mc_txt_event_talk5" , "txt_estimate_tenue");
		}
		
		// The coroutine can span several frames; InitButton and the rest of the popup do not wait
		// for it.
		StartCoroutine(InitPMView());
		InitButton();
    }
	
	
	public override void ClosePopup() {
        // Only the ObjectPreview built for wearable and food elements is held here; _elemPreview
        // is destroyed in OnDestroy instead.
        if(_previewItem != null)
            Destroy(_previewItem);

        base.ClosePopup();
	}
	
	protected void InitButton(){
		GUIButton[] buttons = graphicView.GetComponentsInChildren<GUIButton>(true);
		foreach(GUIButton b in buttons){
			b.rootMovieClip = guiMovieClip;
			
			switch(b.buttonName) {

			case BTN_DISLIKE:
				b.SetCallBack(guiType, new CallBackBtnMethod(OnBtnDislike));
				// The button shows the same gain that OnBtnDislike applies, since both read
				// estimationDislikeGain.
				SetGain(b.GetMovieClip(), GDModel.instance.estimationDislikeGain);
				break;
			case BTN_LIKE:
				b.SetCallBack(guiType, new CallBackBtnMethod(OnBtnLike));
				SetGain(b.GetMovieClip(), GDModel.instance.estimationLikeGain);
				break;
			case BTN_WONDERFULL:
				b.SetCallBack(guiType, new CallBackBtnMethod(OnBtnWonderfull));
				SetGain(b.GetMovieClip(), GDModel.instance.estimationWonderfullGain);
				break;
			}
		}
	}
	
	private bool OnBtnClosePopup(object obj){
		ClosePopup();
		return true;
	}

	private bool OnBtnDislike(object obj){
		// Happiness changes first, then the rating is recorded, then the popup closes; the other
		// two buttons keep the same order.
		Main.Instance.Player.perfectMan.evolveGaugeWithNotification( GDConst.GAUGES.HAPPINESS ,  GDModel.instance.estimationDislikeGain);
		EvaluateActivity( GDConst.EVALUATION.DISLIKE);
		return OnBtnClosePopup(obj);
	}

	private bool OnBtnLike(object obj){
		Main.Instance.Player.perfectMan.evolveGaugeWithNotification( GDConst.GAUGES.HAPPINESS ,  GDModel.instance.estimationLikeGain );
		EvaluateActivity( GDConst.EVALUATION.LIKE);
		return OnBtnClosePopup(obj);
	}

	private bool OnBtnWonderfull(object obj){
		Main.Instance.Player.perfectMan.evolveGaugeWithNotification( GDConst.GAUGES.HAPPINESS ,  GDModel.instance.estimationWonderfullGain);
		EvaluateActivity( GDConst.EVALUATION.WONDERFULL);
		return OnBtnClosePopup(obj);
	}

	private void EvaluateActivity( GDConst.EVALUATION evaluation){
		// get productPopupModel opened
		if(_productModel != null){			
			Main.Instance.Player.perfectMan.SetEvaluationForItem(_productModel.id , evaluation);
		}
	}
	
	protected void Update(){
	}
	
	// clean all the element and items here
	public override void OnDestroy(){
		base.OnDestroy();
		
		// _elemPreview and _plane are destroyed with their GameObjects; the character model is
		// kept, but its popup camera is reset through ReinitPopupCamera.
		if(_elemPreview != null){
			Destroy(_elemPreview.gameObject);
			_elemPreview = null;
		}
		if(_plane != null){
			Destroy(_plane);
		}
		
		if(_modelPerfectMan != null){
			_modelPerfectMan.ReinitPopupCamera();
			_modelPerfectMan                = null;
		}
		_editCamera                     = null;
	}
	
	private void SetLayerVisible(string layerToShow , bool bVisible){
		UMovieClipLayer layer =  this.guiMovieClip.GetLayer(layerToShow);
		
		if (layer != null){
			layer.Visible = bVisible;
		}
	}

	/// <summary>
	/// Assigns textId on active UMovieClipText children only, because GetComponentsInChildren is
	/// called without includeInactive.
	/// </summary>
	private void SetTextByTag(UMovieClip clip, string textTag , string textId){
		if(clip == null){
			return;
		}

		UMovieClipBase[] listMovieClipInGFX = clip.FindAllByTag ( textTag );
		if(listMovieClipInGFX != null){
			foreach( UMovieClipBase mc in listMovieClipInGFX){
				UMovieClipText[] Txts = mc.GetComponentsInChildren<UMovieClipText> ();
				if (Txts != null){
					foreach( UMovieClipText currTxt in Txts){
						if(currTxt != null){
							currTxt.textId = textId;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets literal text on texts found by object name rather than by tag; SetButtonGain uses it
	/// for the gain number.
	/// </summary>
	private void SetTextByName(UMovieClip clip, string textName , string text){
		if(clip == null){
			return;
		}

		UMovieClipBase[] listMovieClipInGFX = clip.FindAllByName ( textName );
		if(listMovieClipInGFX != null){
			foreach( UMovieClipBase mc in listMovieClipInGFX){
				UMovieClipText[] Txts = mc.GetComponentsInChildren<UMovieClipText>();
				foreach( UMovieClipText currTxt in Txts){
					currTxt.SetText(text);
				}
			}
		}
	}
	
	protected IEnumerator InitPMView() {
		// Polls once per frame until the game is initialized and the character model is loaded and
		// initialized; the short-circuit order reads IsInit only after modelInterface is known to
		// be non-null.
		while( (!Main.Instance.IsGameInitialized) || (!Main.Instance.myPerfectMan.isLoaded || Main.Instance.myPerfectMan.modelInterface == null || !Main.Instance.myPerfectMan.modelInterface.IsInit) ) {
			yield return false;
		}
		
		_modelPerfectMan = Main.Instance.myPerfectMan.modelInterface;
		_modelPerfectMan.transform.rotation = Quaternion.identity;
		// The plane shows what the character's popup camera renders into its target texture, so
		// the camera is enabled here and reset in OnDestroy.
		_editCamera = _modelPerfectMan.cameraPopup;
		_editCamera.enabled = true;

		_plane = new GameObject("plane_apparence");
		_plane.transform.parent = gameObject.transform;
		UMovieClipBase pmHolder = guiMovieClip.FindByTag ("pm");
		Vector3 pmPosition = new Vector3(-220f, 30f, 0f);
		// Mode 2 has no item preview, so the character sits at (-100, 8) at scale 1 instead of
		// (-220, 30) at 1.3.
		if(_popupMod == 2){
			pmPosition = new Vector3(-100f, 8f, 0f);
		}
		_plane.transform.localPosition = pmPosition;
		float scalePM = 1.3f;
		if(_popupMod == 2){
			scalePM = 1f;
		}
		_plane.transform.localScale = new Vector3(scalePM , scalePM ,scalePM);
		_plane.layer = 11;
		MeshFilter meshFil = _plane.AddComponent<MeshFilter>();
		meshFil.mesh = ObjectFactory.instance.createPlane(200);
		_plane.AddComponent<MeshRenderer>();
		_plane.renderer.material.SetTexture("_MainTex" , _editCamera.targetTexture);
		// The unlit transparent shader shows the camera image without scene lighting and keeps its
		// transparency.
		_plane.renderer.material.shader = Shader.Find ("Unlit/Transparent");
		// Visible only if Show already ran, since the coroutine may finish while the popup is not yet visible.
		_plane.renderer.enabled= _isShown;
	}

	public override void Show () {
		_isShown = true;
		// The plane may not exist yet while InitPMView is still waiting; the coroutine then
		// applies _isShown when it creates the plane.
		if( (_plane != null) && (_plane.renderer != null) ){
			_plane.renderer.enabled = true;
		}
		base.Show();
	}

	public override void Hide () {
		_isShown = false;
		if( (_plane != null) && (_plane.renderer != null) ){
			_plane.renderer.enabled = false;
		}
		base.Hide();
	}

	/// <summary>
	/// Builds the item preview under the holder_item clip and does nothing when the asset has no
	/// such tag.
	/// </summary>
	private void InitProductView(){
		if (_productModel != null){
			UMovieClipBase holderItem = guiMovieClip.FindByTag ("holder_item");
			ItemModel item = _productModel;
			if(item != null && holderItem != null){

				GameObject newGameObject = new GameObject ( item.namePreview);
				newGameObject.name = "Preview";
				
				newGameObject.transform.parent = holderItem.transform;
				newGameObject.transform.localPosition = Vector3.zero;

				// Without an ElementModel, the ItemModel is previewed directly and parented to the
				// new Preview object.
				if(_productElemModel == null){
					ObjectPreview previewItem = ObjectFactory.instance.createObjectPreview(item , newGameObject , 40.0f , 11);
					if(previewItem != null){
						previewItem.transform.localScale = Vector3.one;
					}
				}
				else{
					// Wearables and food use an ObjectPreview at scale 2; every other type is
					// built as a full Element, moved to layer 11 and asked to load its asset. Both
					// are parented to graphicView, placed at the holder's world position and then
					// set to local position (0, 0, -10).
					switch((ItemModel.ItemType)_productElemModel.itemModel.itemTypeId) {
					case ItemModel.ItemType.CLOTH_OBJECT_TOP:
					case ItemModel.ItemType.CLOTH_OBJECT_PANTS:
					case ItemModel.ItemType.CLOTH_OBJECT_SHOES:
					case ItemModel.ItemType.ACCESSORY_HEAD:
					case ItemModel.ItemType.HAT_TYPE:
					case ItemModel.ItemType.FOOD:
						_previewItem = ObjectFactory.instance.createObjectPreview( _productElemModel , graphicView , true, 40.0f, 11);
                        _previewItem.transform.position = newGameObject.transform.position;
						_previewItem.transform.localPosition = new Vector3(0, 0, -10);
						_previewItem.transform.localScale = new Vector3 (2, 2, 2);
						break;
					default:
                        _elemPreview = ObjectFactory.instance.createObject( _productElemModel, graphicView.transform, true);
                        _elemPreview.transform.position = newGameObject.transform.position;
						_elemPreview.transform.localPosition = new Vector3(0, 0, -10);
						_elemPreview.transform.localScale = Vector3.one;
                        _elemPreview.SetLayerObject(11);
                        _elemPreview.LoadOrUnloadAsset(true);
						break;
					}

				}
				newGameObject.transform.localScale = Vector3.one;
			}
		}
	}

	/// <summary>
	/// Hides the button's clip, writes the gain into txt_nbr_gain_icon texts (empty for 0), and in
	/// every gain_icon clip shows only the layer matching the gain's sign: layer_mood_more for 3,
	/// layer_mood_less for -3, none for 0.
	/// </summary>
	private void SetButtonGain(GUIButton button , int gain){
		UMovieClip clip = button.GetMovieClip();

		if(clip != null){
			clip.Visible = false;

			string layerMod = string.Empty;
			if(gain > 0)
				layerMod = LAYER_MOOD_MORE;
			else if(gain < 0 )
				layerMod = LAYER_MOOD_LESS;

			if(gain != 0)
				SetTextByName(clip,"txt_nbr_gain_icon" ,gain.ToString());
			else
				SetTextByName(clip,"txt_nbr_gain_icon" ,string.Empty);

			UMovieClipBase[] listBtnGainIcon = clip.FindAllByTag("gain_icon");
			foreach( UMovieClipBase mc in listBtnGainIcon){
				UMovieClip gainIcon = mc.GetComponent<UMovieClip>();

				foreach(string layerName in LAYER_GAIN){
					UMovieClipLayer currLayer = gainIcon.GetLayer(layerName);

					if(currLayer != null){
						bool active = layerName == layerMod;
						currLayer.Visible = active;
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows the gain under mc_txt_nbr_gain, or hides those texts when the gain is 0. Coin, hunger,
	/// energy and love point clips are always hidden, and the mood clips follow the sign: -5 shows
	/// the text -5 and layer_mood_less.
	/// </summary>
	private void SetGain(UMovieClip clip , int gain){

		if(clip == null){
			return;
		}

		UMovieClipBase[] listMovieClipInGFX = clip.FindAllByTag ( "mc_txt_nbr_gain" );
		if(listMovieClipInGFX != null){
			foreach( UMovieClipBase mc in listMovieClipInGFX){
				UMovieClipText[] Txts = mc.GetComponentsInChildren<UMovieClipText> (true);
				if (Txts != null){
					foreach( UMovieClipText currTxt in Txts){
						if(currTxt != null){
							if(gain != 0){
								currTxt.SetText(gain.ToString());
							}
							else{
								currTxt.Visible = false;
							}
						}
					}
				}
			}
		}

		// init all layer
		listMovieClipInGFX = clip.FindAllByName ( "layer_coin" );
		foreach( UMovieClipBase mc in listMovieClipInGFX){
					mc.Visible = false;
		}

		listMovieClipInGFX = clip.FindAllByName ( "layer_hungry" );
		foreach( UMovieClipBase mc in listMovieClipInGFX){
			mc.Visible = false;
		}

		listMovieClipInGFX = clip.FindAllByName ( "layer_energy" );
		foreach( UMovieClipBase mc in listMovieClipInGFX){
			mc.Visible = false;
		}

		// check gains
		listMovieClipInGFX = clip.FindAllByName ( "layer_mood_less" );
		foreach( UMovieClipBase mc in listMovieClipInGFX){
			if(gain < 0){
				mc.Visible = true;
			}
			else{
				mc.Visible = false;
			}
		}

		listMovieClipInGFX = clip.FindAllByName ( "layer_mood_more" );
		foreach( UMovieClipBase mc in listMovieClipInGFX){
			if(gain > 0){
				mc.Visible = true;
			}
			else{
				mc.Visible = false;
			}
		}


		listMovieClipInGFX = clip.FindAllByName ( "layer_love_point" );
		foreach( UMovieClipBase mc in listMovieClipInGFX){
			mc.Visible = false;
		}
	}

}
