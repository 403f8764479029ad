/*
 * Runs a circular shop menu popup that hands off to the popup of whichever shop the player picks.
 * InitCirclePopupShop names and parents the object and starts loading its asset; InitPopup (an
 * override of the base popup) then slides the panel in, wires every shop button and loads the
 * character image. SelectShop and DeselectShop write the shared m_SelectedShop field and repaint
 * the buttons, and OnEnterShop reads that field to choose which popup to open. OnBtnClose only
 * sets m_bClosing and plays the slide-out; the real ClosePopup runs from AnimSlideEventClosed. The
 * character texture and the plane showing it are owned here and freed in OnDestroy.
 */
using UnityEngine;

public class PopupCircleShop : PopupShopBase {

	#region Enum

	/// <summary>
	/// Values are handed to buttons through Param and cast back from object in SelectShop and
	/// OnCheckBtn; NONE stands for no selection.
	/// </summary>
	private enum ShopType { 

		NONE,
		FOOD,
		CLOTHES,
		HAIR,
		SURGERY,
		FURNITURES,
		KIT,
		SKILLS,
		WORKS,
		MENINGREY,
		NEW,
		TOTAL_TYPE}
	;

	#endregion Enum

	#region Constants

	private const bool ENABLE_ROLLOVER_NPC_IMAGE = false;		// Enable/Disable to have a different image on rollover anmiation
	private const bool ENABLE_ANIM_SLIDE = true;				// Enable/Disable animation (just for test)
	/// <summary>
	/// Compared with each GUIButton.buttonName in InitButtons to find the close button.
	/// </summary>
	public const string BTN_CLOSE = "btn_close";

	private const string SHOP_DESCRIPTION_NAME = "shopdescription";
	private const string SHOP_DESCRIPTION_GENERIQUE_NAME = "descriptionshop_generique";
	private const string SHOP_NONE_DESC = "txt_shopdescription";
	private const string SHOP_FOOD_DESC = "txt_shopdescription_food";
	private const string SHOP_CLOTHES_DESC = "txt_shopdescription_clothes";
	private const string SHOP_HAIR_DESC = "txt_shopdescription_hair";
	private const string SHOP_SURGERY_DESC = "txt_shopdescription_surgery";
	private const string SHOP_FURNITURE_DESC = "txt_shopdescription_furniture";
	private const string SHOP_KIT_DESC = "txt_shopdescription_kit";
	private const string SHOP_SKILLS_DESC = "txt_shopdescription_skills";
	private const string SHOP_WORKS_DESC = "txt_shopdescription_works";
	private const string SHOP_MENINGREY_DESC = "txt_shopdescription_meningrey";
	private const string SHOP_NEW_DESC = "txt_shopdescription_new";
	private const string SHOP_FOOD_GEN = "txt_descriptionshop_generique_food";
	private const string SHOP_CLOTHES_GEN = "txt_descriptionshop_generique_clothes";
	private const string SHOP_HAIR_GEN = "txt_descriptionshop_generique_hair";
	private const string SHOP_SURGERY_GEN = "txt_descriptionshop_generique_surgery";
	private const string SHOP_FURNITURE_GEN = "txt_descriptionshop_generique_furniture";
	private const string SHOP_KIT_GEN = "txt_descriptionshop_generique_kit";
	private const string SHOP_SKILLS_GEN = "txt_descriptionshop_generique_skills";
	private const string SHOP_WORKS_GEN = "txt_descriptionshop_generique_works";
	private const string SHOP_MENINGREY_GEN = "txt_descriptionshop_generique_meningrey";
	private const string SHOP_NEW_GEN = "txt_descriptionshop_generique_new";

	/// <summary>
	/// Tag of the enter-shop clips that InitPopup finds and hides.
	/// </summary>
	private const string ENTER_SHOP_TAG = "btn_entershop";

	/// <summary>
	/// Passed to CalcSlideOutsidePosLeft to get the off-screen position the panel slides from or
	/// to, over ANIM_SLIDE_DURATION seconds.
	/// </summary>
	private const float ANIM_SLIDE_OFFSET_X = 389;
	private const float ANIM_SLIDE_DURATION = 0.5f;

	#endregion Constants

	#region Members

	private HUD							m_hud				= null;
	private float						m_fAnimSlideTimeBegin = -1.0f;
	/// <summary>
	/// Shop under the selection, written by SelectShop and DeselectShop and read by OnEnterShop and
	/// UpdateCheckBtn.
	/// </summary>
	private ShopType					m_SelectedShop;
	private GUIButton[]					m_buttons;										// Differents buttons which can be zoomed
	/// <summary>
	/// Starts empty, so the first UpdatePnj call always sees a change and loads the image.
	/// </summary>
	private string						m_currentPnj;									// PNJ image name
	/// <summary>
	/// Plane that shows m_pnjTex. It is created in OnTextureLoaded, replaced on each load and
	/// destroyed in OnDestroy, together with the texture.
	/// </summary>
	private GameObject					m_planePnj;
	private Texture2D					m_pnjTex;
	private float						m_fAnimSlidePosBegin;
	private float						m_fAnimSlidePosEnd;
	private bool						m_bAnimSlideIn;
	/// <summary>
	/// Latch set by OnBtnClose that makes later close and enter clicks return at once while the
	/// slide-out plays.
	/// </summary>
	private bool						m_bClosing;

	#endregion Members

	#region MonoBehaviour

	public PopupCircleShop () : base (GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP) {
	}

	#endregion MonoBehaviour

	#region Init

	/// <summary>
	/// Initializes the circle popup shop.
	/// </summary>
	/// <param name='parent'>
	/// Where to instantiate the popup.
	/// </param>
	public void InitCirclePopupShop (Transform parent) {

		_typePopup = "popup_circle_shop";

		// m_hud stays null when Main.Instance is missing, while ClosePopup and the slide events
		// read Main.Instance.hud directly.
		if (Main.Instance != null) {
			m_hud = Main.Instance.hud;
		}

		gameObject.name = "popup_circle_shop";
		gameObject.transform.parent = parent;
		// Set after the parent so the position is relative to the parent transform.
		gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;

		m_SelectedShop = ShopType.NONE;
		// Resetting the name makes the next UpdateDescriptions reload the character image.
		m_currentPnj = string.Empty;

		LoadPopupAsset ("popup_shop/", "INTERFACE_POPUP_SHOP_mc_circleshop_popup", LoadMode.EmbeddedThenRemote);
	}

	/// <summary>
	/// The base call comes first so the popup's events are unregistered before its objects are torn
	/// down.
	/// </summary>
	public override void OnDestroy () {

		// Unregister events as standard popup loading
		base.OnDestroy ();
	
		Destroy (gameObject);

		m_hud = null;

		StopAllCoroutines ();

		if (gameObject != null) {
			// LoadPnj adds an ObjectLoader that may still be waiting for its texture, so it is
			// stopped here.
			ObjectLoader loader = gameObject.GetComponent<ObjectLoader>(); 
			if (loader != null) {
				loader.Stop();
			}
		}

		Destroy (m_planePnj);
		m_planePnj = null;
		// The texture is freed at once, with asset destruction allowed, rather than waiting for
		// the garbage collector.
		DestroyImmediate (m_pnjTex, true);
		m_pnjTex = null;
	}

	public override void ClosePopup () {

		base.ClosePopup ();
		// Restores the HUD shop button that AnimSlideEventOpening hid, so every path that closes
		// this popup brings it back.
		Main.Instance.hud.ShowShopButton ();
	}

	protected override void InitPopup () {
	
		// Start animation
		StartAnimSlide (true);

		// Buttons initialization
		InitButtons ();

		// Hide "enter shop" buttons
		MelviFen.Unity.UMovieClipBase[] enterShopUMCBase = guiMovieClip.FindAllByTag (ENTER_SHOP_TAG);
		foreach (MelviFen.Unity.UMovieClipBase emc in enterShopUMCBase) {
			emc.Visible = false;
		}

		// Starts with no selection, and because m_currentPnj is still empty, UpdateDescriptions
		// triggers the first image load.
		m_SelectedShop = ShopType.NONE;
		UpdateDescriptions ();

		// Apply shader to this gameobject and children
		Utils.SetLayerRecursively (gameObject, 11);
	}

	private void InitButtons () {

		// Get all buttons gui
		m_buttons = gameObject.GetComponentsInChildren<GUIButton> ();

		if (m_buttons == null)
			return;

		foreach (GUIButton btn in m_buttons) {

			// Each button needs the popup's root clip before its callbacks can drive its states.
			btn.rootMovieClip = guiMovieClip;

			// Buttons are matched by name, and any name not listed here is left with no callback.
			switch (btn.buttonName) {
			
			case BTN_CLOSE:
				btn.SetCallBack (GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP, OnBtnClose, null);
				break;
			
			// Every shop button gets OnEnterShop plus DeselectShop and SelectShop, and the
			// ShopType given to Param is the value SelectShop casts back from its argument.
			case "btn_feeding":
				btn.SetCallBack (GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP,
				                 OnEnterShop, null, null, DeselectShop, SelectShop);
				btn.Param (ShopType.FOOD);
				// The tooltip local is declared in this case and reused by the later cases, so
				// removing this case means moving the declaration.
				ToolTipLauncher tooltip = btn.gameObject.AddComponent<ToolTipLauncher>();
				tooltip.SetParameters(GUIManager.TOOLTIP.ToolTip1Right, -1f, -1f,
				                      new ToolTip.ToolTipParameters("txt_tooltip_btn_shop_feeding", -1f), null);
				break;
			
			case "btn_furnitures":
				btn.SetCallBack (GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP,
				                 OnEnterShop, null, null, DeselectShop, SelectShop);
				btn.Param (ShopType.FURNITURES);
				tooltip = btn.gameObject.AddComponent<ToolTipLauncher>();
				tooltip.SetParameters(GUIManager.TOOLTIP.ToolTip1Left, -1f, -1f,
				                      new ToolTip.ToolTipParameters("txt_tooltip_btn_shop_furniture", -1f), null);
				break;
			
			case "btn_meningrey":
				btn.SetCallBack (GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP,
				                 OnEnterShop, null, null, DeselectShop, SelectShop);
				btn.Param (ShopType.MENINGREY);
				tooltip = btn.gameObject.AddComponent<ToolTipLauncher>();
				tooltip.SetParameters(GUIManager.TOOLTIP.ToolTip1Right, -1f, -1f,
				                      new ToolTip.ToolTipParameters("txt_tooltip_btn_shop_meningrey", -1f), null);
				break;
			
			case "btn_kit":
				btn.SetCallBack (GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP,
				                 OnEnterShop, null, null, DeselectShop, SelectShop);
				btn.Param (ShopType.KIT);
				tooltip = btn.gameObject.AddComponent<ToolTipLauncher>();
				tooltip.SetParameters(GUIManager.TOOLTIP.ToolTip1Left, -1f, -1f,
				                      new ToolTip.ToolTipParameters("txt_tooltip_btn_shop_kit", -1f), null);
				break;
			
			case "btn_new":
				btn.SetCallBack (GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP,
				                 OnEnterShop, null, null, DeselectShop, SelectShop);
				btn.Param (ShopType.NEW);
				tooltip = btn.gameObject.AddComponent<ToolTipLauncher>();
				tooltip.SetParameters(GUIManager.TOOLTIP.ToolTip1Right, -1f, -1f,
				                      new ToolTip.ToolTipParameters("txt_tooltip_btn_shop_new", -1f), null);
				break;
			
			case "btn_skills":
				btn.SetCallBack (GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP,
				                 OnEnterShop, null, null, DeselectShop, SelectShop);
				btn.Param (ShopType.SKILLS);
				tooltip = btn.gameObject.AddComponent<ToolTipLauncher>();
				tooltip.SetParameters(GUIManager.TOOLTIP.ToolTip1Bottom, -1f, -1f,
				                      new ToolTip.ToolTipParameters("txt_tooltip_btn_shop_skills", -1f), null);
				break;

			case "btn_surgery":
				btn.SetCallBack (GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP,
				                 OnEnterShop, null, null, DeselectShop, SelectShop);
				btn.Param (ShopType.SURGERY);
				tooltip = btn.gameObject.AddComponent<ToolTipLauncher>();
				tooltip.SetParameters(GUIManager.TOOLTIP.ToolTip1Left, -1f, -1f,
				                      new ToolTip.ToolTipParameters("txt_tooltip_btn_shop_surgery", -1f), null);
				break;
			
			// Button names do not always match the enum (btn_build is WORKS, btn_hairstyle is
			// HAIR, btn_feeding is FOOD), and UpdateCheckBtn must use the same pairs.
			case "btn_build":        
				btn.SetCallBack (GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP,
				                 OnEnterShop, null, null, DeselectShop, SelectShop);
				btn.Param (ShopType.WORKS);
				tooltip = btn.gameObject.AddComponent<ToolTipLauncher>();
				tooltip.SetParameters(GUIManager.TOOLTIP.ToolTip1Bottom, -1f, -1f,
				                      new ToolTip.ToolTipParameters("txt_tooltip_btn_shop_works", -1f), null);
				break;
			
			case "btn_hairstyle":
				btn.SetCallBack (GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP,
				                 OnEnterShop, null, null, DeselectShop, SelectShop);
				btn.Param (ShopType.HAIR);
				tooltip = btn.gameObject.AddComponent<ToolTipLauncher>();
				tooltip.SetParameters(GUIManager.TOOLTIP.ToolTip1Left, -1f, -1f,
				                      new ToolTip.ToolTipParameters("txt_tooltip_btn_shop_hairstyle", -1f), null);
				break;
			
			case "btn_clothes":
				btn.SetCallBack (GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP,
				                 OnEnterShop, null, null, DeselectShop, SelectShop);
				btn.Param (ShopType.CLOTHES);
				tooltip = btn.gameObject.AddComponent<ToolTipLauncher>();
				tooltip.SetParameters(GUIManager.TOOLTIP.ToolTip1Top, -1f, -1f,
				                      new ToolTip.ToolTipParameters("txt_tooltip_btn_shop_clothes", -1f), null);
				break;
			}
		}
	}

	private bool OnBtnClose (object  obj) {

		// Ignores repeat clicks once the slide-out has begun.
		if (m_bClosing) {
			return true;
		}

		HoneyTracksUtil.UIShop ("Cancel");

		m_bClosing = true;

		// The popup is not closed here, because ClosePopup runs when the slide-out ends, in
		// AnimSlideEventClosed.
		StartAnimSlide (false);

		return true;
	}

	private bool DeselectShop (object obj) {

		// Runs the repaint even if nothing was selected, which sets every button back to its off
		// states.
		m_SelectedShop = ShopType.NONE;
		UpdateDescriptions ();
		UpdateCheckBtn ();

		return true;
	}

	private bool SelectShop (object obj) {

		// The argument is the ShopType set with Param in InitButtons, and any other value would
		// make the cast fail.
		ShopType type = (ShopType)obj;

		// Selecting the shop that is already selected skips the image update and button repaint.
		if (type != m_SelectedShop) {

			m_SelectedShop = type;
			UpdateDescriptions ();
			UpdateCheckBtn ();

		}

		return true;
	}

	private bool OnCheckBtn (object obj) {

		ShopType type = (ShopType)obj;

		// Returns true for every shop except the selected one.
		return m_SelectedShop != type;
	}

	private bool OnEnterShop (object  obj) {

		// Clicks made during the slide-out do nothing.
		if (m_bClosing) {
			return true;
		}

		// Acts on the stored selection and not on obj, so a shop must be selected first. With
		// NONE, KIT or SKILLS no case matches and nothing opens.
		switch (m_SelectedShop) {

		case ShopType.CLOTHES:

			// Each of these cases closes at once, without the slide-out, before opening the target
			// popup.
			ClosePopup ();
			PopupManager.instance.OpenPopup("popup_buy_wardrobe");
			break;
		
		case ShopType.FOOD:

			ClosePopup ();
			PopupManager.instance.OpenPopup("popup_feeding");
			break;
		
		case ShopType.HAIR:
			
			ClosePopup ();
			PopupManager.instance.OpenPopup("popup_buy_hair");
			break;
		
		case ShopType.WORKS:

			ClosePopup ();
			PopupManager.instance.OpenPopup("popup_build_shop");
			break;
		
		case ShopType.NEW:

			ClosePopup ();
			// The filter depends on the player's currency: with a promo coin, only the love offers are
			// listed, otherwise all offers.
			PopupManager.instance.OpenPopup("popup_credits", Main.Instance.Player, Main.Instance.Player.GetCurrencyData().HasPromoCoin() ? PopupBuyCredits.FILTER.FILTER_LOVE : PopupBuyCredits.FILTER.FILTER_ALL, null, null);
			break;
		
		case ShopType.SURGERY:

			ClosePopup ();
			PopupManager.instance.OpenPopup("popup_buy_surgery");
			break;

		case ShopType.MENINGREY:

			// This case keeps the circle popup open behind a confirmation, and both answers then
			// close it.
			PopupManager.instance.OpenPopup("popup_gen", "txt_men_in_grey_confirm", null, new CallBackBtnMethod(OnConfirmMenInGrey), new CallBackBtnMethod(OnAnnulMenInGrey));
			break;

		case ShopType.FURNITURES:

			ClosePopup ();
			PopupManager.instance.OpenPopup("popup_furnitures_shop");
			break;
		}

		return true;
	}

	#endregion Init

	#region Update GUI

	/// <summary>
	/// Updates the PNJ image.
	/// </summary>
	private void UpdateDescriptions () {

		// The name is the same for every selection, so after the first load UpdatePnj sees no
		// change and the image stays as it is.
		string newPnj = string.Empty;

		newPnj = "pnj_popup_shop_01";

		UpdatePnj (newPnj);
	}

	/// <summary>
	/// Updates the check button, the check mark is set just on the selected skin.
	/// Call it when user unzoom/zoom skin.
	/// </summary>
	private void UpdateCheckBtn () {

		// Stays empty for NONE, so no button matches and all of them are reset to off.
		string btnName = string.Empty;
		if (m_buttons != null) {

			// Find which button to select
			switch (m_SelectedShop) {
				
			case ShopType.NONE:
				btnName = string.Empty;
				break;
			
			case ShopType.CLOTHES:
				btnName = "btn_clothes";
				break;
			
			case ShopType.FOOD:
				btnName = "btn_feeding";
				break;

			case ShopType.FURNITURES:
				btnName = "btn_furnitures";
			break;
			
			case ShopType.HAIR:
				btnName = "btn_hairstyle";
				break;
			
			case ShopType.KIT:
				btnName = "btn_kit";
				break;
			
			case ShopType.SKILLS:
				btnName = "btn_skills";
				break;
			
			case ShopType.WORKS:        
				btnName = "btn_build";
				break;
			
			case ShopType.NEW:
				btnName = "btn_new";
				break;
			
			case ShopType.SURGERY:
				btnName = "btn_surgery";
				break;

			case ShopType.MENINGREY:
				btnName = "btn_meningrey";
				break;
			}

			// Select it
			foreach (GUIButton btn in m_buttons) {

				// For example, with HAIR selected, btn_hairstyle gets "on" for its off, roll-out
				// and roll-over states, so it stays lit when the pointer leaves it.
				if (btn.buttonName == btnName) {

					// Highlight selected one
					btn.RollOutName = "on";
					btn.OffName = "on";
					btn.RollOverName = "on";

				} else {
					
					btn.RollOutName = "off";
					btn.OffName = "off";
					btn.RollOverName = "rollover";
				}
				
				btn.Off ();				// Force refresh GUI button
			}
		}
	}

	/// <summary>
	/// Updates the pnj image.
	/// </summary>
	/// <param name='newPnj'>
	/// New pnj name
	/// </param>
	private void UpdatePnj (string newPnj) {

		// The image is reloaded only when the name changes.
		if (newPnj != m_currentPnj) {

			m_currentPnj = newPnj;

			if (m_currentPnj != string.Empty) {
				LoadPnj ();
			}
			else {
				m_planePnj.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Loads the pnj picture.
	/// </summary>
	private void LoadPnj () {

		WwwRes res = null;
		ObjectLoader ol = null;

		// The texture is requested as a PNG from the pnj/android/ folder under the current name.
		res = ObjectFactory.instance.GetTexturePng("pnj/android/", m_currentPnj);

		// A new loader component is added for each load, and OnTextureLoaded removes it once the
		// texture has arrived.
		ol = gameObject.AddComponent<ObjectLoader>();
		ol.SetParams(res, string.Empty, typeof(Texture2D), OnTextureLoaded, null);
	}

	private void OnTextureLoaded (ObjectLoader loader) {

		// The old texture and plane are freed before they are replaced, so repeated loads do not
		// pile up.
		if (m_pnjTex != null) { 
			DestroyImmediate (m_pnjTex, true);
			m_pnjTex = null;
		}

		if (m_planePnj != null) {
			Destroy (m_planePnj);
		}
		
		m_pnjTex = loader.TextureNonReadable;

		float width = m_pnjTex.width;
		float height = m_pnjTex.height;
		
		// Taille du plane en tenant en compte le ratio pour que la texture d'origine ne soit pas déformé.
		// La texture d'origine est mis en 512 par 512 pendant l'édition
		CreatePlanePnj (Mathf.Min (width, height) / 2f);

		// The texture goes on the material that CreatePlanePnj set up with the unlit transparent
		// shader.
		m_planePnj.renderer.material.SetTexture("_MainTex", m_pnjTex);
		m_planePnj.transform.localScale = new Vector3 (width / height , 1f, 1f);

		// The plane is shown only now that it has its texture, since CreatePlanePnj leaves it
		// inactive.
		m_planePnj.SetActive (true);

		// Remove loader component
		Destroy (loader);
	}

	private void CreatePlanePnj (float size) {
	
		// The popup asset must contain a clip tagged pnj_place_holder, because the plane is
		// centred on it.
		MelviFen.Unity.UMovieClipBase place_holder = guiMovieClip.FindByTag ("pnj_place_holder");

		m_planePnj = new GameObject ("pnj");
		m_planePnj.transform.parent = place_holder.transform;
		// Uses the popup's own layer, so the plane is drawn together with the rest of the popup.
		m_planePnj.layer = gameObject.layer;
		
		// Ajout des components necessaire
		MeshFilter mf = m_planePnj.AddComponent<MeshFilter>(); 
		
		// Création du plane
		mf.mesh = ObjectFactory.instance.createPlane(size); 
		
		// Centrage par rapport au place_holder_character
		m_planePnj.transform.localPosition = Vector3.zero;
		
		m_planePnj.AddComponent<MeshRenderer>();
		m_planePnj.renderer.material.shader = Shader.Find("Unlit/Transparent");

		// Kept hidden until OnTextureLoaded has assigned the texture.
		m_planePnj.SetActive(false);
	}

	#endregion Update GUI

	#region Pop Up Meningrey

	private bool OnConfirmMenInGrey (object param) {

		HoneyTracksUtil.UIShop ("Men in Grey");

		// The men in grey are called before the popup closes.
		Main.Instance.CallMenInGrey();
		ClosePopup ();

		return true;
	}

	private bool OnAnnulMenInGrey (object param) {

		ClosePopup ();

		return true;
	}

	#endregion Pop Up Meningrey

	#region Anim slide

	/// <summary>
	/// Shows when bShow is true and hides when it is false. In both cases the panel slides from or
	/// to ANIM_SLIDE_OFFSET_X off the left edge over ANIM_SLIDE_DURATION.
	/// </summary>
	private void StartAnimSlide (bool bShow) {

		StartAnimSlide (bShow, ANIM_SLIDE_DURATION, CalcSlideOutsidePosLeft (ANIM_SLIDE_OFFSET_X));
	}

	protected override void AnimSlideEventOpening () {

		// Hides the HUD shop button while this popup is open, and ClosePopup shows it again.
		Main.Instance.hud.HideShopButton ();
	}
	
	protected override void AnimSlideEventClosed () {
		
		// The end of the slide-out started by OnBtnClose is where the popup really closes.
		ClosePopup ();
	}

	#endregion Anim slide
}
