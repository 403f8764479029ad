/*
 * Runs one popup in two modes: a storage cave of furniture and a fridge of food.
 * InitPopupCaveFridge picks the mode from the container's option string and stores it in
 * _typePopup, which every later branch tests. InitPopup reads the container set there, prepares
 * the mode's lists, then hands over to InitButtons. InitButtons wires callbacks, measures button
 * spacing from placed clips, clones a hidden prototype and draws the first view. Each redraw
 * destroys the previous item buttons and previews, fetches elements through GetListToShow
 * (filtered by cave category or by food type), lays clones out in columns of two and resizes the
 * horizontal scroll area. Clicking an item stores it in _selectedElem, which the use, eat, trash,
 * sell and give checks read, and confirmed trash, sell or gift redraws the list and clears the
 * selection.
 */
using UnityEngine;
using System.Collections.Generic;
using MelviFen.Unity;

public class PopupCaveFridge : PopupBase {

	#region CONSTANTES

	private const PopupBase.ScrollOrientation SCROLL_ORIENTATION = PopupBase.ScrollOrientation.Horizontal;

	private const bool SCROLL_TOUCH = true;

	/// <summary>
	/// Tags of the first, second and sixth fridge item buttons: InitButtons clones the first as the
	/// prototype and measures column and row spacing from the other two; the BTN_ITEM_CAVE_* tags
	/// below play the same roles in cave mode.
	/// </summary>
	private const string BTN_ITEM_1 = "btn_item_fastfood_1";
	private const string BTN_ITEM_2 = "btn_item_fastfood_2";
	private const string BTN_ITEM_6 = "btn_item_fastfood_6";

	// Cave
	private const string BTN_ITEM_CAVE_1 = "btn_item_1";
	private const string BTN_ITEM_CAVE_2 = "btn_item_2";
	private const string BTN_ITEM_CAVE_6 = "btn_item_6";

	/// <summary>
	/// Layer tags that hold the scrolled item buttons in fridge and cave mode; the scroll touch
	/// area and the prototype are attached to this layer.
	/// </summary>
	private const string TAG_LAYER_SCROLL_ROOT		= "layer_dishes";
	private const string TAG_LAYER_SCROLL_ROOT_CAVE = "layer_item";
	// Frigo
	private const float SCISSOR_X_FRIDGE = -360;
	/// <summary>
	/// Clip and touch rectangle for the fridge, in popup coordinates: x spans -360 to 360 and y
	/// spans -154 to 180.
	/// </summary>
	private const float SCISSOR_Y_FRIDGE = -154;
	private const float SCISSOR_WIDTH_FRIDGE = 720;
	private const float SCISSOR_HEIGHT_FRIDGE = 334;
	// Cave
	private const float SCISSOR_X_CAVE = -337;
	/// <summary>
	/// Cave rectangle: x spans -337 to 337 and y spans -134 to 184, slightly inside the fridge one.
	/// </summary>
	private const float SCISSOR_Y_CAVE = -134;
	private const float SCISSOR_WIDTH_CAVE = 674;
	private const float SCISSOR_HEIGHT_CAVE = 318;

	/// <summary>
	/// Extra width added to the cave scroll length after the last column; the fridge scroll length
	/// has no such margin.
	/// </summary>
	private const int MARGIN_ITEM = 20;
	
	/// <summary>
	/// Number of items stacked in each column before the layout moves one column to the right.
	/// </summary>
	private const int NB_ROWS = 2;
	/// <summary>
	/// Only the starting capacity of _itemBtn; the list grows past it when more elements are drawn.
	/// </summary>
	private const int NB_BTN = 10;

	/// <summary>
	/// Marks cave mode: _typePopup equals this value in the cave and "popup_fridge" in the fridge.
	/// </summary>
	private const string POPUP_NAME = "popup_cave";

	private const string PRICE_TXT_TAG = "txt_nbr_price_item";

	public const int MAX_HOLDERS = 100;
	
	#endregion
	
	#region STRING_GUI

	/// <summary>
	/// Button names matched in InitButtons; item buttons with numbered suffixes are first collapsed
	/// to BTN_ITEM_FAST_FOOD or BTN_ITEM.
	/// </summary>
	private const string BTN_CLOSE		= "btn_close";
	private const string BTN_ITEM		= "btn_item";
	private const string BTN_ITEM_FAST_FOOD = "btn_item_fastfood";
	private const string BTN_ITEM_LIGHT	= "btn_item_light";
	private const string BTN_ITEM_ENERGY	= "btn_item_energy";
	private const string BTN_NEXT		= "btn_next";
	private const string BTN_PREVIOUS	= "btn_previous";
	/// <summary>
	/// Per-tab scroll buttons of the fridge; the next ones carry +1 and the previous ones -1 as
	/// their parameter, read as a direction by the scroll and check handlers.
	/// </summary>
	private const string BTN_NEXT_FAST_FOOD	= "btn_next_1";
	private const string BTN_PREVIOUS_FAST_FOOD	= "btn_previous_1";
	private const string BTN_NEXT_LIGHT	= "btn_next_2";
	private const string BTN_PREVIOUS_LIGHT	= "btn_previous_2";
	private const string BTN_NEXT_ENERGY	= "btn_next_3";
	private const string BTN_PREVIOUS_ENERGY	= "btn_previous_3";


	/// <summary>
	/// Cave category filter buttons; each carries its TypeCave value as parameter and is togglable.
	/// </summary>
	private const string BTN_BEDROOM	= "btn_bedroom";
	private const string BTN_LIVING_ROOM	= "btn_livingroom";
	private const string BTN_KITCHEN	= "btn_kitchen";
	private const string BTN_DINING_ROOM	= "btn_diningroom";
	private const string BTN_SANITARY	= "btn_sanitary";
	private const string BTN_OFFICE		= "btn_office";
	private const string BTN_DECORATION	= "btn_decoration";
	private const string BTN_HIGHTECH	= "btn_hightech";
	private const string BTN_USE		= "btn_use";
	private const string BTN_EAT		= "btn_eat";
	private const string BTN_TRASH		= "btn_trash";
	private const string BTN_SELL		= "btn_sell";
	private const string BTN_GIVE		= "btn_gift";
	
	private const string LAYER_CHECK	= "layer_check";

	/// <summary>
	/// Tag of the child clip inside an item button where a fridge preview is placed.
	/// </summary>
	private const string HOLDER_ITEM	= "dish";

	/// <summary>
	/// Tags of the category caption text in the cave asset and in the fridge asset.
	/// </summary>
	private const string CATEGORY_TXT_TAG = "txt_cave_category";
	private const string CATEGORY_TXT_FRIDGE_TAG = "txt_category_fridge";
	
	#endregion
	
	#region VARIABLES_GUI
	
	private float _xBtn 					= 0.0f;	// Position X des boutons
	private float _yBtn						= 0.0f;	// Position Y des boutons
	private float _zBtn						= 0.0f;	// Position Z des boutons
	
	/// <summary>
	/// Item buttons on screen. Each redraw destroys and rebuilds them, and CheckAllBtn scans them
	/// to mark the selected one.
	/// </summary>
	private List<GUIButton> _itemBtn 		= null;	// Toutes les UMovieClip correspondant a un objet
	/// <summary>
	/// Hidden clone of the first item button; its position is the origin of the whole item layout.
	/// </summary>
	private UMovieClipBase _clipBtnPrototype = null;	/// Prototype de l'UMovieClip dont on se servira pour creer le bouton

	/// <summary>
	/// Set in InitButtons as the distance from button 1 to button 2 on x and from button 1 to
	/// button 6 on y.
	/// </summary>
	private float _xWidthAndMargin			= 0.0f;	// Position x d'un bouton + son margin
	private float _yHeightAndMargin			= 0.0f;	// Position y d'un bouton + son margin
	
	/// <summary>
	/// Touch drag area over the scroll layer; its length is reset on each redraw and it calls
	/// moveLayers while dragging.
	/// </summary>
	private ScrollTouchArea _scrollTouchArea		= null;
	private UMovieClipLayer _scrollLayer			= null;

	// FRIDGE
	private PopupConstants.TypeFood _selectedFridgeType;

	// CAVE
	private TypeCave _defaultCave = TypeCave.Decoration;

	#endregion

	#region VARIABLES_COMMUNES

	private Main _mainClass = null;
	
	private ContainerObject _container = null; 							// Le container logique
	/// <summary>
	/// Cave only: clips tagged btn_item found in the asset; their count is the page step used by
	/// NextCave and PreviousCave.
	/// </summary>
	private List<UMovieClipBase> _holdersCaves			= null;	// les holders des elements

	// Liste des objets presentement affiches, triee par ordre alphabetique
	private List<ObjectPreview> _displayedObjectsCave	= null;	
	
	private int _itemIndexCave = 0;							// L'index du premier item du container presentement affiche
	private uint _capacity = 0;								// La capacité max du container
	
	private Character _character = null;				// le character
	
	private GUIButton _btnSell = null;							// le boutons vendre
	
	/// <summary>
	/// Backing field; assign through _selectedElem so the sell button follows the selection.
	/// </summary>
	private ElementModel _selectedElement = null;				// l'element selectionne par le joueur

	/// <summary>
	/// Setting a non-null element shows the sell button only when that element is sellable; setting
	/// null leaves the button as it was.
	/// </summary>
	private ElementModel _selectedElem
	{
		get 
		{ 
			return _selectedElement;
		}
		set 
		{
			_selectedElement = value;	
			if(_btnSell != null && _selectedElement != null)
			{
				if(_selectedElement.IsSellable())
					_btnSell.GetMovieClip().Visible = true;
				else
					_btnSell.GetMovieClip().Visible = false;
			}
		}
	}

	/// <summary>
	/// Both layer descriptors start with origin 0; moveLayers reads the layer tag from the one that
	/// matches the current mode.
	/// </summary>
	private FLASH_ITEM_LAYER FLASH_ITEM_LAYER_ROOT = new FLASH_ITEM_LAYER(TAG_LAYER_SCROLL_ROOT, BTN_ITEM_FAST_FOOD);
	private FLASH_ITEM_LAYER FLASH_ITEM_LAYER_ROOT_CAVE = new FLASH_ITEM_LAYER(TAG_LAYER_SCROLL_ROOT_CAVE, BTN_ITEM);

	/// <summary>
	/// None means no filter: GetListToShow then returns every cave furniture element.
	/// </summary>
	private TypeCave _selectedCaveType	= TypeCave.None;

	//les types d'objets par rapport aux index
	private uint[,] _sortTable = null;
	/// <summary>
	/// Caption text whose text id each redraw sets for the current category or tab.
	/// </summary>
	private UMovieClipText _categoryName = null;
	

	//fridge indexes
	private int _indexFastFood = 0;
	/// <summary>
	/// Index of the first shown element in each fridge tab, stepped by that tab's holder count and
	/// never below 0.
	/// </summary>
	private int _indexLight = 0;
	private int _indexEnergy = 0;

	/// <summary>
	/// Fridge holder clips per tab, sorted left to right by InitHolders; their counts give the
	/// scroll step and the page size of each tab.
	/// </summary>
	private List<UMovieClipBase> _holderFastFood		= null;
	private List<UMovieClipBase> _holderLight			= null;
	private List<UMovieClipBase> _holderEnergy			= null;
	
	// Liste des objets presentement affiches, triee par ordre alphabetique
	private List<ObjectPreview> _displayedObjectsFastFood = null;
	private List<ObjectPreview> _displayedObjectsLight = null;
	private List<ObjectPreview> _displayedObjectsEnergy = null;

	private bool _shouldUpdateItems = false;

	/// <summary>
	/// Fixed at init; it disables trash, use and eat, and only giftable items stay clickable.
	/// </summary>
	private bool _giveMode = false;

	#endregion

	/// <summary>
	/// Starts with GUI type NONE; InitPopupCaveFridge sets the real type from the container.
	/// </summary>
	public PopupCaveFridge() : base(GUIManager.GUI_ELEM_TYPE.NONE)
	{
	}

	public void InitPopupCaveFridge(WWW bundle, Transform parent, string nameAsset, ContainerObject container, bool giveMode)
	{
		_mainClass = Main.Instance;

		_container = container;

		// The container's option string decides the mode. Any value other than Cave or Frigo
		// throws before the mode, parent or asset are set.
		if(ItemModel.optionsContainer[container.itemModel.indexContainer] == "Cave")
		{
			_typePopup = POPUP_NAME;
			guiType = GUIManager.GUI_ELEM_TYPE.POPUP_CAVE;
		}
		else if(ItemModel.optionsContainer[container.itemModel.indexContainer] == "Frigo")
		{
			_typePopup = "popup_fridge";
			guiType = GUIManager.GUI_ELEM_TYPE.POPUP_FRIDGE;
		}
		else
			throw new System.Exception("PopupCaveFridge erreur, mauvais container : "+ItemModel.optionsContainer[container.itemModel.indexContainer]);

		_giveMode = giveMode;

		gameObject.name = POPUP_NAME;
		
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;

		// Loads the asset from popup_game/, trying the embedded copy before the remote one.
		LoadPopupAsset("popup_game/", nameAsset, LoadMode.EmbeddedThenRemote);
	}
	
	
	// Use this for destruction
	public override void OnDestroy()
	{
		base.OnDestroy();

		DestroyObject(gameObject);
		DestroyItemsDisplayed();
		// Each mode filled only its own holder lists, so only those are cleared here.
		if(_typePopup == POPUP_NAME)
		{
			_holdersCaves.Clear();
			
		}
		else
		{
			_holderEnergy.Clear();
			_holderFastFood.Clear();
			_holderLight.Clear();
		}

		// Clears the container's cleaning flag, which OnCheckBtnUse reads to disable use and eat.
		if(_container != null)
			_container.isCleaningMod = false;

		_container = null;
		_character = null;
	}

	private void LateUpdate()
	{
	}
	
	
	public override void Show() 
	{
		base.Show();

		Element frigeCave = null;
		// Cave mode is recognised by guiType here; InitPopupCaveFridge set it together with
		// _typePopup.
		if(guiType == GUIManager.GUI_ELEM_TYPE.POPUP_CAVE)
		{
			frigeCave = Main.Instance.Player.GetCurrentContainer(PlayerModel.CONTAINER_TYPE.CAVE);
			SoundManager.Instance.PlaySFX("open_cave");
		}
		else
		{
			frigeCave = Main.Instance.Player.GetCurrentContainer(PlayerModel.CONTAINER_TYPE.FRIDGE);
			SoundManager.Instance.PlaySFX("open_fridge");
		}

		List<MissionsManager.ObjectiveInfo> list = null;
		// The player's current cave or fridge element is passed as the subject of an OBJECT_USE
		// objective; any objective info that comes back is logged as one action.
		list = MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_USE, new object[]{frigeCave});

		if(list != null && list.Count > 0)
		{
			SimpleLog log = new SimpleLog();
			log.AddObjectivesInfoList(list);
			ActionLoggerManager.instance.AddAction(log);
		}

		_shouldUpdateItems = true;
	}
	
	/// <summary>
	/// Initialise le popupd
	/// </summary>
	protected override void InitPopup()
	{
		// Reads _container, so InitPopupCaveFridge must have run first.
		_itemIndexCave = 0;
		
		_capacity = _container.capacity;

		_character = _mainClass.myPerfectMan;

		Utils.SetLayerRecursively(gameObject, 11);

		if(_typePopup == POPUP_NAME)
		{
			// The cave list is sized to the container capacity. The cave starts unfiltered, and it
			// builds the category table that GetListToShow needs.
			_displayedObjectsCave		= new List<ObjectPreview>((int)_capacity);
			_selectedCaveType			= TypeCave.None;
			_categoryName				= guiMovieClip.FindByTag(CATEGORY_TXT_TAG).GetComponentInChildren<UMovieClipText>();
			InitSortTable();
		}
		else
		{
			_categoryName				= guiMovieClip.FindByTag(CATEGORY_TXT_FRIDGE_TAG).GetComponentInChildren<UMovieClipText>();
			// The fridge opens on the fast food tab with three empty preview lists.
			_selectedFridgeType			= PopupConstants.TypeFood.FastFood;

			_displayedObjectsEnergy		= new List<ObjectPreview>();
			_displayedObjectsFastFood	= new List<ObjectPreview>();
			_displayedObjectsLight		= new List<ObjectPreview>();
		}
		
		// Runs last because InitButtons draws the first view, which needs the lists, caption and
		// table set above.
		InitButtons();
	}
	
	
	/// <summary>
	/// Initialise les boutons du popup
	/// </summary>
	private void InitButtons()
	{
		// Includes inactive buttons. Only the names matched below get callbacks; any other name is
		// logged as an error.
		GUIButton[] btn_list = gameObject.GetComponentsInChildren<GUIButton>(true);
		
		_itemBtn = new List<GUIButton>(NB_BTN);

		if(btn_list == null)
			return;
		
		string name;
		foreach(GUIButton btn in btn_list)
		{
			name = btn.buttonName;
			// Numbered item names are collapsed to one case. The fast food prefix is tested first
			// because those names also start with btn_item. Example: btn_item_fastfood_3 becomes
			// btn_item_fastfood and btn_item_4 becomes btn_item.
			if(name.Length > BTN_ITEM_FAST_FOOD.Length && name.Substring(0, BTN_ITEM_FAST_FOOD.Length) == BTN_ITEM_FAST_FOOD)
			{
				name = BTN_ITEM_FAST_FOOD;
			}
			else if(name.Length > BTN_ITEM.Length && name.Substring(0, BTN_ITEM.Length) == BTN_ITEM)
			{
				name = BTN_ITEM;
			}
			btn.rootMovieClip = guiMovieClip;
			switch(name)
			{
			case BTN_CLOSE:
				btn.SetCallBack(guiType, OnBtnClose, null, null, null, null);
				break;
				
			// The asset's own item buttons get the same callbacks as the clones and start in
			// _itemBtn; the first redraw destroys them.
			case BTN_ITEM:
			case BTN_ITEM_ENERGY:
			case BTN_ITEM_FAST_FOOD:
			case BTN_ITEM_LIGHT:
				btn.SetCallBack(guiType, OnBtnItem, OnCheckItem, null, null, null);
				_itemBtn.Add(btn);
				break;
				
			// Next and previous step the cave category together with its page index, or step the
			// fridge tab.
			case BTN_NEXT:
				btn.SetCallBack(guiType, NextCave, CheckNextStateCave, null, null, null);
				break;
				
			case BTN_PREVIOUS:
				btn.SetCallBack(guiType, PreviousCave, CheckPreviousStateCave, null, null, null);
				break;

			case BTN_USE:
				btn.SetCallBack(guiType, OnBtnUse, OnCheckBtnUse, null, null, null);
				break;
				
			case BTN_EAT:
				btn.SetCallBack(guiType, OnBtnEat, OnCheckBtnUse, null, null, null);
				break;
				
			case BTN_TRASH:
				btn.SetCallBack(guiType, OnTrash, OnCheckTrash, null, null, null);
				break;

			case BTN_GIVE:
				btn.SetCallBack(guiType, OnGive, OnCheckGive, null, null, null);
				break;
				
			// Kept so the _selectedElem setter can show or hide it.
			case BTN_SELL:
				_btnSell = btn;
				btn.SetCallBack(guiType, OnSell, OnCheckSell, null, null, null);
				break;
				
			case BTN_NEXT_FAST_FOOD:
				btn.SetCallBack(guiType, OnScrollFastFood, OnCheckFastFood, null, null, null);
				btn.Param(1);
				break;
				
			case BTN_NEXT_ENERGY:
				btn.SetCallBack(guiType, OnScrollEnergy, OnCheckEnergy, null, null, null);
				btn.Param(1);
				break;
				
			case BTN_NEXT_LIGHT:
				btn.SetCallBack(guiType, OnScrollLight, OnCheckLight, null, null, null);
				btn.Param(1);
				break;
				
			case BTN_PREVIOUS_FAST_FOOD:
				btn.SetCallBack(guiType, OnScrollFastFood, OnCheckFastFood, null, null, null);
				btn.Param(-1);
				break;
				
			case BTN_PREVIOUS_LIGHT:
				btn.SetCallBack(guiType, OnScrollLight, OnCheckLight, null, null, null);
				btn.Param(-1);
				break;
				
			case BTN_PREVIOUS_ENERGY:
				btn.SetCallBack(guiType, OnScrollEnergy, OnCheckEnergy, null, null, null);
				btn.Param(-1);
				break;

			// Param holds the category; OnSort selects it, or clears the filter when it is pressed
			// again.
			case BTN_LIVING_ROOM:
				btn.SetCallBack(guiType, OnSort, OnCheckSort, null, null, null);
				btn.Param(TypeCave.LivingRoom);
				btn.togglable = true;
				break;
				
			case BTN_KITCHEN:
				btn.SetCallBack(guiType, OnSort, OnCheckSort, null, null, null);
				btn.Param(TypeCave.Kitchen);
				btn.togglable = true;
				break;
				
			case BTN_SANITARY:
				btn.SetCallBack(guiType, OnSort, OnCheckSort, null, null, null);
				btn.Param(TypeCave.Sanitary);
				btn.togglable = true;
				break;
				
			case BTN_DINING_ROOM:
				btn.SetCallBack(guiType, OnSort, OnCheckSort, null, null, null);
				btn.Param(TypeCave.Diningroom);
				btn.togglable = true;
				break;
				
			case BTN_OFFICE:
				btn.SetCallBack(guiType, OnSort, OnCheckSort, null, null, null);
				btn.Param(TypeCave.Office);
				btn.togglable = true;
				break;
				
			case BTN_DECORATION:
				btn.SetCallBack(guiType, OnSort, OnCheckSort, null, null, null);
				btn.Param(TypeCave.Decoration);
				btn.togglable = true;
				break;
				
			case BTN_HIGHTECH:
				btn.SetCallBack(guiType, OnSort, OnCheckSort, null, null, null);
				btn.Param(TypeCave.Hightech);
				btn.togglable = true;
				break;
				
			case BTN_BEDROOM:
				btn.SetCallBack(guiType, OnSort, OnCheckSort, null, null, null);
				btn.Param(TypeCave.BedRoom);
				btn.togglable = true;
				break;

			default :
				Debug.LogError("Unknow btn name : "+btn.buttonName);
				break;
			}
		}

		// In each mode the same rectangle bounds both the scissor clip and the touch area;
		// moveLayers receives the drag offset.
		if(_typePopup == POPUP_NAME)
		{
			_scrollLayer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT_CAVE);
			InitScissor(SCISSOR_X_CAVE, SCISSOR_Y_CAVE, SCISSOR_WIDTH_CAVE, SCISSOR_HEIGHT_CAVE);
			_scrollTouchArea = ScrollTouchArea.Create(_scrollLayer.gameObject, new Rect(SCISSOR_X_CAVE, SCISSOR_Y_CAVE, SCISSOR_WIDTH_CAVE, SCISSOR_HEIGHT_CAVE), false, moveLayers, -0.5f);
		}
		else
		{
			_scrollLayer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
			InitScissor(SCISSOR_X_FRIDGE, SCISSOR_Y_FRIDGE, SCISSOR_WIDTH_FRIDGE, SCISSOR_HEIGHT_FRIDGE);
			_scrollTouchArea = ScrollTouchArea.Create(_scrollLayer.gameObject, new Rect(SCISSOR_X_FRIDGE, SCISSOR_Y_FRIDGE, SCISSOR_WIDTH_FRIDGE, SCISSOR_HEIGHT_FRIDGE), false, moveLayers, -0.5f);
		}


		UMovieClipBase firstBtnClip;
		if(_typePopup == POPUP_NAME)
			firstBtnClip = guiMovieClip.FindByTag(BTN_ITEM_CAVE_1);
		else
			firstBtnClip = guiMovieClip.FindByTag(BTN_ITEM_1);
		
		// Clone the button UMovieClip to create a prototype
		_clipBtnPrototype = Instantiate(firstBtnClip, firstBtnClip.transform.position, firstBtnClip.transform.rotation) as UMovieClipBase;
		// Parented to the scroll layer and hidden, so it moves with the items but never shows;
		// each clone made from it is set visible.
		_clipBtnPrototype.transform.parent = _scrollLayer.transform;
		_clipBtnPrototype.gameObject.name = "btn_item_proto";
		_clipBtnPrototype.Visible = false;
		
		// Trouve la taille des boutons (largeur et longueur avec leur marge)
		UMovieClipBase secondBtnClip;
		UMovieClipBase sixthBtnClip;
		if(_typePopup == POPUP_NAME)
		{
			secondBtnClip = guiMovieClip.FindByTag(BTN_ITEM_CAVE_2);
			sixthBtnClip = guiMovieClip.FindByTag(BTN_ITEM_CAVE_6);
		}
		else
		{
			secondBtnClip = guiMovieClip.FindByTag(BTN_ITEM_2);
			sixthBtnClip = guiMovieClip.FindByTag(BTN_ITEM_6);
		}
		// Spacing is taken from the placed clips. Example: button 1 at x -300 and button 2 at x
		// -160 give 140 per column. A sixth button 150 units below the first gives -150, so adding
		// it moves one slot down.
		_xWidthAndMargin = secondBtnClip.transform.position.x - firstBtnClip.transform.position.x;
		_yHeightAndMargin = sixthBtnClip.transform.position.y - firstBtnClip.transform.position.y;


		// Holders must exist before the first display, as DisplayCaveItems returns early without
		// them.
		InitHolders(); // Init les holders d'item
		DisplayItems(); // Afficher les premiers items
	}
	
	/// <summary>
	/// Touch area callback. The offset is applied to x from originPosX, which stays 0, because the
	/// list scrolls horizontally; a drag offset of -120 puts the layer at x -120.
	/// </summary>
	private void moveLayers(float _dy)
	{
		UMovieClipLayer scrollLayer;
		if(_typePopup == POPUP_NAME)
			scrollLayer = guiMovieClip.GetLayer(FLASH_ITEM_LAYER_ROOT_CAVE.Layer);
		else
			scrollLayer = guiMovieClip.GetLayer(FLASH_ITEM_LAYER_ROOT.Layer);
		
		Vector3 v3 = new Vector3(scrollLayer.gameObject.transform.localPosition.x, scrollLayer.gameObject.transform.localPosition.y, scrollLayer.gameObject.transform.localPosition.z);
		v3.x = FLASH_ITEM_LAYER_ROOT.originPosX + _dy;
		scrollLayer.gameObject.transform.localPosition = v3;
		
	}

	/// <summary>
	/// Inits the holders.
	/// </summary>
	private void InitHolders()
	{		
		if(guiMovieClip == null)
			return;

		if(_typePopup == POPUP_NAME)
		{
			// Cave holders from the index equal to the capacity onward are hidden; when the
			// capacity exceeds the holder count, none are hidden. Example: capacity 8 with 10
			// holders hides holders 8 and 9.
			_holdersCaves = new List<UMovieClipBase>(guiMovieClip.FindAllByTag(BTN_ITEM));

			int nbholder = _holdersCaves.Count;
			if(_capacity > nbholder)
				return;
			
			for(int i = (int)_capacity; i < nbholder; i++ )
			{
				_holdersCaves[i].Visible = false;
			}
		}
		else if(_typePopup == "popup_fridge")
		{
			// Each fridge tab's holders are sorted by x so that index 0 is the leftmost.
			_holderFastFood = new List<UMovieClipBase>(guiMovieClip.FindAllByTag(BTN_ITEM_FAST_FOOD));
			_holderLight = new List<UMovieClipBase>(guiMovieClip.FindAllByTag(BTN_ITEM_LIGHT));
			_holderEnergy = new List<UMovieClipBase>(guiMovieClip.FindAllByTag(BTN_ITEM_ENERGY));

			_holderFastFood.Sort(
				(UMovieClipBase x, UMovieClipBase y) => {
					if(x.transform.position.x < y.transform.position.x)
						return -1;
					return 1;
				}
			);
			
			_holderLight.Sort(
				(UMovieClipBase x, UMovieClipBase y) => {
					if(x.transform.position.x < y.transform.position.x)
						return -1;
					return 1;
				}
			);
			
			_holderEnergy.Sort(
				(UMovieClipBase x, UMovieClipBase y) => {
					if(x.transform.position.x < y.transform.position.x)
						return -1;
					return 1;
				}
			);
		}
	}
	
	/// <summary>
	/// Displays the items.
	/// </summary>
	private void DisplayItems()
	{
		if(_typePopup == POPUP_NAME)
			DisplayCaveItems();
		else
			DisplayFridge(_selectedFridgeType);
	}

	/// <summary>
	/// Inits the sort table.
	/// </summary>
	/// 
	private void InitSortTable()
	{
		// GetValues counts every enum value, SIZE included, so the table has one row per TypeCave
		// value and one column slot per item type. New cells start at 0, which marks an empty
		// slot.
		int nbTypes = System.Enum.GetValues(typeof(TypeCave)).Length;
		int nbItems = System.Enum.GetValues(typeof(ItemModel.ItemType)).Length;

		_sortTable = new uint[nbTypes, nbItems];
		_sortTable.Initialize();
		// Each row lists the item type ids of one category; the column is only a slot. Type 15 is
		// listed under both Kitchen and Sanitary, so such items pass both filters.
		_sortTable[(int)TypeCave.BedRoom, 0] = 6;	// lit simple
		_sortTable[(int)TypeCave.BedRoom, 1] = 7;	// lit ddouble
		_sortTable[(int)TypeCave.LivingRoom, 0] = 10;// canape
		_sortTable[(int)TypeCave.Kitchen, 0] = 14;	// evier
		_sortTable[(int)TypeCave.Kitchen, 1] = 15;	// frigo
		_sortTable[(int)TypeCave.Kitchen, 2] = 16;	// cuisiniere
		_sortTable[(int)TypeCave.Kitchen, 3] = 17;	// four mirco ond
		_sortTable[(int)TypeCave.Diningroom, 0] = 8;	// table a manger
		_sortTable[(int)TypeCave.Diningroom, 1] = 11;	// chaise de cuis
		_sortTable[(int)TypeCave.Diningroom, 2] = 9;	// machine cafe
		_sortTable[(int)TypeCave.Sanitary, 0] = 18;	// toilette
		_sortTable[(int)TypeCave.Sanitary, 1] = 19;	// lave main
		_sortTable[(int)TypeCave.Sanitary, 2] = 20;	// douche
		_sortTable[(int)TypeCave.Sanitary, 3] = 15;
		_sortTable[(int)TypeCave.Sanitary, 4] = 21;	// baignoire
		_sortTable[(int)TypeCave.Office, 0] = 12;	// ordi
		_sortTable[(int)TypeCave.Office, 1] = 13;	// bureau
		_sortTable[(int)TypeCave.Decoration, 0] = 22;	// tableau
		_sortTable[(int)TypeCave.Decoration, 1] = 23;	// vase
		_sortTable[(int)TypeCave.Decoration, 2] = 24;	// meuble tele
		_sortTable[(int)TypeCave.Decoration, 3] = 27;	// plante
		_sortTable[(int)TypeCave.Decoration, 4] = 25;	// miroir simple
		_sortTable[(int)TypeCave.Decoration, 5] = 26;	// miroir avec eclairage
		_sortTable[(int)TypeCave.Decoration, 6] = 3;	// rideaux
		_sortTable[(int)TypeCave.Decoration, 7] = 5;	// tapis
		_sortTable[(int)TypeCave.Hightech, 0] = 28;
		_sortTable[(int)TypeCave.Hightech, 1] = 29;
		_sortTable[(int)TypeCave.Hightech, 2] = 30;
	}

	/// <summary>
	/// Builds one button for every element of the current cave filter in a single pass; horizontal
	/// scrolling then brings later columns into view.
	/// </summary>
	private void DisplayCaveItems()
	{
		if(_holdersCaves == null)
			return;

		int nbholder = _holdersCaves.Count;

		GUIButton btn = null;
		UMovieClip subMovieclip;
		int count = 0;

		ElementModel elem;
		ObjectPreview newPreview;

		List<ElementModel> elemToShow = GetListToShow();

		int nbElements = 0;
		float xpos = 0.0f;
		float ypos = 0.0f;
		float zpos = 0.0f;
		
		float ypos_ini = 0.0f;
		float xpos_ini = 0.0f;
		
		int row = 0;
		int col = 0;

		// Set de la position du premier bouton (où l'on repart pour chaque bouton)
		xpos = _clipBtnPrototype.transform.position.x;
		ypos = _clipBtnPrototype.transform.position.y;
		zpos = _clipBtnPrototype.transform.position.z;
		
		ypos_ini = ypos;
		xpos_ini = xpos;
		
		row = 0;	// Reset de la ligne
		col = 0;	// Reset de la colonne
		
		// Destroy les items btn pour éviter de les laisser dans la scissors zone lors d'un drag.
		foreach(GUIButton BTN in _itemBtn)
		{
			Destroy(BTN.gameObject);
		}
		_itemBtn.Clear();

		if(elemToShow != null)
		{
			nbElements = elemToShow.Count;
			for(int i = 0 ; i < nbElements; i++)
			{
				if(i < nbElements)
				{
					ElementModel elem2 = elemToShow[i];
					if(elem2 != null)
						if(elem2.itemModel.id == 350)
						{
							Debug.Log("Cave item balais 350");
						}
				}
				elem = elemToShow[i];
				subMovieclip = null;

				// Create a clone of the prototype
				UMovieClipBase newBtn = Instantiate(_clipBtnPrototype) as UMovieClipBase;
				btn = newBtn.GetComponent<GUIButton>();
				
				// Update the new button position and name
				btn.transform.parent = _scrollLayer.transform;
				btn.transform.position = new Vector3(xpos, ypos, zpos);
				btn.gameObject.name = "btn_item_" + (i + 1);
				btn.SetCallBack(guiType, OnBtnItem, OnCheckItem, null, null, null);
				btn.Param(elemToShow[i]);
				btn.Visible = true; // the prototype is hidden: its clone is shown, as in DisplayItemFridge
				Utils.SetLayerRecursively(btn.gameObject, 18);
				// Add the button to the list of already created ones
				_itemBtn.Add(btn);	// btn est un GUIButton

				subMovieclip = btn.GetMovieClip().FindByTag(HOLDER_ITEM) as UMovieClip;
				
				// Each preview is tracked in _displayedObjectsCave so DestroyItemsDisplayed can
				// remove it before the next draw.
				newPreview = ObjectFactory.instance.createObjectPreview(elem, btn.gameObject, true, 40, 18);
				_displayedObjectsCave.Add(newPreview);
				TriggerManager.instance.OnItemPreviewCreated(elem.itemModel, btn.gameObject, TriggerManager.ItemContextFlag.Cave|TriggerManager.ItemContextFlag.Fridge);
				
				// Update des coo du prochain item à crée en x et en y
				col++;
				// Column-major layout with two items per column: items 0 and 1 share the first x,
				// items 2 and 3 the next. Example with 5 items: columns at x0, x0+dx and x0+2dx,
				// the last holding one item.
				ypos += _yHeightAndMargin;
				if(col >= NB_ROWS)
				{
					col = 0;
					row++;
					ypos = ypos_ini;
					xpos += _xWidthAndMargin;
				}
				
				count ++;
			}

			// The length is the column count, rounded up, times the column width, plus the margin.
			// Example: 5 items give 5/2+1 = 3 columns, so 3*dx+20. SetPos(0) returns the view to
			// the start.
			_scrollTouchArea.SetSize(_xWidthAndMargin * (nbElements / NB_ROWS + (nbElements%NB_ROWS==0?0:1)) + MARGIN_ITEM);
			_scrollTouchArea.SetPos(0);
		}
		
		// With the index at 0 this always holds, and it hides the holders from nbElements on.
		// Example: 3 elements and 10 holders hide holders 3 to 9, and a null list hides all of
		// them.
		if(count + _itemIndexCave == nbElements)
		{
			for(int j = nbElements - _itemIndexCave; j < nbholder; j++)
			{
				_holdersCaves[j].Visible = false; // disable btn
			}
		}
		// None shows the "all" caption; each category has its own text id.
		switch(_selectedCaveType)
		{
		case TypeCave.None:
			_categoryName.textId = "txt_category_all";
			break;
		case TypeCave.BedRoom:
			_categoryName.textId = "txt_category_bed";
			break;
		case TypeCave.Decoration:
			_categoryName.textId = "txt_category_decoration";
			break;
		case TypeCave.Diningroom:
			_categoryName.textId = "txt_category_dinning";
			break;
		case TypeCave.Hightech:
			_categoryName.textId = "txt_category_hightech";
			break;
		case TypeCave.Kitchen:
			_categoryName.textId = "txt_category_kitchen";
			break;
		case TypeCave.LivingRoom:
			_categoryName.textId = "txt_category_sofa";
			break;
		case TypeCave.Office:
			_categoryName.textId = "txt_category_office";
			break;
		case TypeCave.Sanitary:
			_categoryName.textId = "txt_category_sanitary";
			break;
		}
		// Reapplies the selected look to the freshly created buttons.
		CheckAllBtn();
	}

	/// <summary>
	/// Filters the fridge list down to one food type, draws that tab and sets its caption; Special
	/// uses the energy lists and caption.
	/// </summary>
	private void DisplayFridge(PopupConstants.TypeFood type)
	{
		List<ElementModel> elemToShow = GetListToShow();
		switch(type)
		{
		case PopupConstants.TypeFood.Light:
			List<ElementModel> elemList = Utils.GetFoodTypeFromListElement(elemToShow, PopupConstants.TypeFood.Light);
			DisplayItemFridge(elemList, _displayedObjectsLight, _holderLight, _indexLight);
			_categoryName.textId = "txt_category_light";
			break;
			
		case PopupConstants.TypeFood.Special:
			elemList = Utils.GetFoodTypeFromListElement(elemToShow, PopupConstants.TypeFood.Special);
			DisplayItemFridge(elemList, _displayedObjectsEnergy, _holderEnergy, _indexEnergy);
			_categoryName.textId = "txt_category_energy";
			break;
			
		case PopupConstants.TypeFood.FastFood:
			elemList = Utils.GetFoodTypeFromListElement(elemToShow, PopupConstants.TypeFood.FastFood);
			DisplayItemFridge(elemList, _displayedObjectsFastFood, _holderFastFood, _indexFastFood);
			_categoryName.textId = "txt_category_fastfood";
			break;
		}
		CheckAllBtn();
	}

	/// <summary>
	/// Uses the same column layout as the cave and draws every element of the tab. Each preview is
	/// moved onto the button's dish child clip, and the scroll length has no extra margin.
	/// </summary>
	private void DisplayItemFridge(List<ElementModel> elemToShow, List<ObjectPreview> previewList, List<UMovieClipBase> holderList, int currentIndexShow)
	{
		int count;
		int nbElements;
		int nbHolders;
		UMovieClip subMovieclip;

		ObjectPreview newPreview;
		ElementModel elem;
		GUIButton btn = null;


		nbElements = elemToShow.Count;

		count = 0;
		nbHolders = holderList.Count;
		
		float xpos = 0.0f;
		float ypos = 0.0f;
		float zpos = 0.0f;
		
		float ypos_ini = 0.0f;
		float xpos_ini = 0.0f;
		
		int row = 0;
		int col = 0;
		
		// Set de la position du premier bouton (où l'on repart pour chaque bouton)
		xpos = _clipBtnPrototype.transform.position.x;
		ypos = _clipBtnPrototype.transform.position.y;
		zpos = _clipBtnPrototype.transform.position.z;
		
		ypos_ini = ypos;
		xpos_ini = xpos;
		
		row = 0;	// Reset de la ligne
		col = 0;	// Reset de la colonne
		
		// Destroy les items btn pour éviter de les laisser dans la scissors zone lors d'un drag.
		foreach(GUIButton BTN in _itemBtn)
		{
			Destroy(BTN.gameObject);
		}
		_itemBtn.Clear();
		
		if(elemToShow != null)
		{
			for(int i = 0 ; i < nbElements ; i++)
			{
				elem = elemToShow[i];
				
				// Create a clone of the prototype
				UMovieClipBase newBtn = Instantiate(_clipBtnPrototype) as UMovieClipBase;
				btn = newBtn.GetComponent<GUIButton>();
				
				// Update the new button position and name
				btn.transform.parent = _scrollLayer.transform;
				btn.transform.position = new Vector3(xpos, ypos, zpos);
				btn.gameObject.name = "btn_item_" + (i + 1);
				btn.SetCallBack(guiType, OnBtnItem, OnCheckItem, null, null, null);
				btn.Param(elemToShow[i]);
				btn.Visible = true; // makes button visible
				
				Utils.SetLayerRecursively(btn.gameObject, 18);

				// Add the button to the list of already created ones
				_itemBtn.Add(btn);	// btn est un GUIButton
				
				if(btn.Visible)
				{
					newPreview = ObjectFactory.instance.createObjectPreview(elem, btn.gameObject, true, 40, 18);
					newPreview.transform.position = btn.GetMovieClip().FindByTag(HOLDER_ITEM).transform.position;
					
					previewList.Add(newPreview);
					TriggerManager.instance.OnItemPreviewCreated(elem.itemModel, btn.gameObject, TriggerManager.ItemContextFlag.Cave|TriggerManager.ItemContextFlag.Fridge);
				}
				
				// Update des coo du prochain item à crée en x et en y
				col++;
				ypos += _yHeightAndMargin;
				if(col >= NB_ROWS)
				{
					col = 0;
					row++;
					ypos = ypos_ini;
					xpos += _xWidthAndMargin;
				}
			}
			
			// Example: 7 items give 7/2+1 = 4 columns, so the length is 4*dx.
			_scrollTouchArea.SetSize(_xWidthAndMargin * (nbElements / NB_ROWS + (nbElements%NB_ROWS==0?0:1)));
			_scrollTouchArea.SetPos(0);
		}
	}

	/// <summary>
	/// Cave mode ignores type and clears all cave previews. Fridge mode clears only the list of the
	/// given tab; a type outside the three tabs clears nothing.
	/// </summary>
	private void DestroyItemsDisplayed(PopupConstants.TypeFood type = 0)
	{
		if(_typePopup == POPUP_NAME)
		{
			foreach(ObjectPreview prev in _displayedObjectsCave)
			{
				if(prev != null)
				{
					DestroyObject(prev.gameObject);
				}
			}
			_displayedObjectsCave.Clear();
		}
		else
		{
			switch(type)
			{
			case PopupConstants.TypeFood.Special:
				foreach(ObjectPreview prev in _displayedObjectsEnergy)
				{
					if(prev != null)
					{
						DestroyObject(prev.gameObject);
					}
				}
				_displayedObjectsEnergy.Clear();
				break;
				
			case PopupConstants.TypeFood.FastFood:
				foreach(ObjectPreview prev in _displayedObjectsFastFood)
				{
					if(prev != null)
					{
						DestroyObject(prev.gameObject);
					}
				}
				_displayedObjectsFastFood.Clear();
				break;
				
			case PopupConstants.TypeFood.Light:
				foreach(ObjectPreview prev in _displayedObjectsLight)
				{
					if(prev != null)
					{
						DestroyObject(prev.gameObject);
					}
				}
				_displayedObjectsLight.Clear();
				break;
			}
		}
	}

	/// <summary>
	/// In the cave this moves the page index by one holder page and the category by one, up to
	/// Hightech. In the fridge it moves to the next food type, up to the last described one.
	/// Returns whether next stays enabled.
	/// </summary>
	private bool NextCave(object obj)
	{
		if(_typePopup == POPUP_NAME)
		{
			_itemIndexCave += _holdersCaves.Count;
			if(_selectedCaveType < TypeCave.SIZE - 1)
				_selectedCaveType++;
		}
		else
		{
			if(_selectedFridgeType < (PopupConstants.TypeFood)(PopupConstants.descriptionTypeFood.Length - 1))
				_selectedFridgeType++;
		}

		DestroyItemsDisplayed();
		DisplayItems();
		
		return CheckNextStateCave(obj);
	}

	/// <summary>
	/// Mirror of NextCave: the cave category stops at None and the fridge type stops at value 1.
	/// </summary>
	private bool PreviousCave(object obj)
	{
		if(_typePopup == POPUP_NAME)
		{
			_itemIndexCave -= _holdersCaves.Count;
			if(_selectedCaveType > 0)
				_selectedCaveType--;
		}
		else
		{
			if(_selectedFridgeType > (PopupConstants.TypeFood)1)
				_selectedFridgeType--;
		}

		DestroyItemsDisplayed();
		DisplayItems();
		
		return CheckPreviousStateCave(obj);
	}
	
	/// <summary>
	/// Cave next is disabled at the last category, when anything it needs is null, when capacity is
	/// below the holder count, or when fewer than one holder page of elements remains past the
	/// index. Example: 10 holders, index 0 and 7 elements give 7 &lt; 10, so it is disabled.
	/// </summary>
	private bool CheckNextStateCave(object obj)
	{
		
		List<ElementModel> elemToShow = GetListToShow();

		if((_typePopup == POPUP_NAME && (_selectedCaveType >= TypeCave.SIZE - 1
			|| _container == null || _holdersCaves == null || elemToShow == null || _capacity < _holdersCaves.Count
			|| elemToShow.Count - _itemIndexCave < _holdersCaves.Count)
		|| (_typePopup == "popup_fridge" && _selectedFridgeType >= (PopupConstants.TypeFood)(PopupConstants.descriptionTypeFood.Length - 1))))
			return false;
		
		return true;
	}
	
	private bool CheckPreviousStateCave(object obj)
	{
		if((_typePopup == POPUP_NAME && _selectedCaveType <= 0)
			|| (_typePopup == "popup_fridge" && _selectedFridgeType <= (PopupConstants.TypeFood)1))
			return false;
		
		return true;
	}

	/// <summary>
	/// Param is +1 or -1. Example: with 4 holders and index 4, previous gives max(0, 0) = 0, and
	/// pressing previous again stays at 0.
	/// </summary>
	private bool OnScrollFastFood(object obj)
	{
		int i = (int)obj;
		
		_indexFastFood = Mathf.Max(0, _indexFastFood + _holderFastFood.Count * i);
		DestroyItemsDisplayed(PopupConstants.TypeFood.FastFood);
		DisplayFridge(PopupConstants.TypeFood.FastFood);

		return OnCheckFastFood(obj);
	}

	/// <summary>
	/// Previous is enabled while the index is above 0; next is enabled while more than one holder
	/// page remains. Example: 9 fast food items and 4 holders: at index 4, 9-4 = 5 &gt; 4, so it is
	/// enabled; at index 8, 1 is not, so it is disabled.
	/// </summary>
	private bool OnCheckFastFood(object obj)
	{
		List<ElementModel> elemToShow;
		int i = (int)obj;
		elemToShow = GetListToShow();
		elemToShow = Utils.GetFoodTypeFromListElement(elemToShow, PopupConstants.TypeFood.FastFood);
			if (i < 0)
			{
				if (_indexFastFood <= 0)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			
			if (_container == null || _holderFastFood == null || elemToShow == null || (elemToShow.Count - _indexFastFood <= _holderFastFood.Count))
			{
				return false;
			}
			else
			{
				return true;
			}
	}

	/// <summary>
	/// Same stepping and checks as the fast food handlers, for the light tab.
	/// </summary>
	private bool OnScrollLight(object obj)
	{
		int i = (int)obj;
		
		_indexLight = Mathf.Max(0, _indexLight + _holderLight.Count * i);
		DestroyItemsDisplayed(PopupConstants.TypeFood.Light);
		DisplayFridge(PopupConstants.TypeFood.Light);

		return OnCheckLight(obj);
	}
	private bool OnCheckLight(object obj)
	{
		List<ElementModel> elemToShow;
		int i = (int)obj;
			elemToShow = GetListToShow();
			elemToShow = Utils.GetFoodTypeFromListElement(elemToShow, PopupConstants.TypeFood.Light);
			if (i < 0)
			{
				if (_indexLight <= 0)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			
			if (_container == null || _holderLight == null || elemToShow == null || (elemToShow.Count - _indexLight <= _holderLight.Count))
			{
				return false;
			}
			else
			{
				return true;
			}
	}

	/// <summary>
	/// Same again for the energy tab, which maps to TypeFood.Special.
	/// </summary>
	private bool OnScrollEnergy(object obj)
	{
		int i = (int)obj;
		
		_indexEnergy = Mathf.Max(0, _indexEnergy + _holderEnergy.Count * i);
		DestroyItemsDisplayed(PopupConstants.TypeFood.Special);
		DisplayFridge(PopupConstants.TypeFood.Special);

		return OnCheckEnergy(obj);
	}
	private bool OnCheckEnergy(object obj)
	{
		List<ElementModel> elemToShow;
		int i = (int)obj;
		elemToShow = GetListToShow();
		elemToShow = Utils.GetFoodTypeFromListElement(elemToShow, PopupConstants.TypeFood.Special);
			if (i < 0)
			{
				if (_indexEnergy <= 0)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			if (_container == null || _holderEnergy == null || elemToShow == null || (elemToShow.Count - _indexEnergy <= _holderEnergy.Count))
			{
				return false;
			}
			else
			{
				return true;
			}
	}
	
	/// <summary>
	/// Buttons callbacks
	/// </summary>
	
	private bool OnBtnItem(object obj)
	{
		
		// Selection toggles by element id: clicking the element that is already selected clears
		// the selection. CheckAllBtn then refreshes every button's look.
		ElementModel elem = obj as ElementModel;
		if(_selectedElem != null && _selectedElem.id == elem.id)		// Si j'ai rappuié sur le même élément
		{
			_selectedElem = null;
		}
		else
		{
			_selectedElem = obj as ElementModel;
		}
		
		CheckAllBtn();
		
		return true;
	}
	
	/// <summary>
	/// Enable check for items: in give mode only giftable elements are clickable, otherwise every
	/// item is.
	/// </summary>
	private bool OnCheckItem(object obj)
	{
		if(_giveMode)
		{
			ElementModel elemModel = obj as ElementModel;
			if(elemModel != null)
				return (elemModel.IsGiftable());
		}
		return true;
	}
	
	/// <summary>
	/// A button whose element id matches the selection shows the on frame for both rollover and
	/// rollout; others use off and rollover. RollOut applies the frame at once.
	/// </summary>
	private void CheckAllBtn()
	{
		foreach(GUIButton btn in _itemBtn)
		{
			int elemId = -1;
			
			if((ElementModel)btn.GetParam() != null)
			{
				elemId = (int)((ElementModel)btn.GetParam()).id;
			}
			if((_selectedElem != null) && (elemId == _selectedElem.id))
			{
				btn.RollOverName = "on";
				btn.RollOutName = "on";
			}
			else
			{
				btn.RollOutName = "off";
				btn.RollOverName = "rollover";
			}
			btn.RollOut();
		}
	}
	
	/// <summary>
	/// Same marking for holder clips, paired with previews by index; stops when the holders run
	/// out.
	/// </summary>
	private void CheckAllBtnList(List<ObjectPreview> listPreview, List<UMovieClipBase> holders)
	{
		bool okAff;

		GUIButton _btn = null;
		int index = 0;

		foreach(ObjectPreview previewObj in listPreview)
		{
			okAff = false;
			
			if(holders.Count > index)
				_btn = holders[index].GetComponent<GUIButton>();
			else 
				break;
			
			if(_selectedElem != null && previewObj.elemModel.id == _selectedElem.id)
				okAff = true;
			
			if(okAff)
			{
				_btn.RollOverName = "on";
				_btn.RollOutName = "on";
			}
			else
			{
				_btn.RollOutName = "off";
				_btn.RollOverName = "rollover";
			}
			
			_btn.RollOut();
			index ++;
		}
	}

	private bool OnBtnClose(object obj)
	{		
		ClosePopup();

		return true;
	}

	/// <summary>
	/// Pressing a new category selects it and toggles off the other togglable buttons; pressing the
	/// selected one resets the filter to None. Either way the page index returns to 0 before the
	/// redraw.
	/// </summary>
	private bool OnSort(object obj)
	{
		// Set the new value of the element type selected
		if(_selectedCaveType != (TypeCave)obj)
		{
			_selectedCaveType = (TypeCave)obj;

			// Toggle off the others button
			GUIButton[] btn_list = gameObject.GetComponentsInChildren<GUIButton>(true);
			if(btn_list != null)
				foreach(GUIButton btn in btn_list)
					if(btn.togglable && btn.GetParam() != obj)
						btn.ToggleOff();
		}
		else
		{
			_selectedCaveType = TypeCave.None;
		}
		
		_itemIndexCave = 0;
		DestroyItemsDisplayed();
		DisplayItems();
		
		return OnCheckSort(obj);
	}
	
	/// <summary>
	/// Disables only the button of the category already selected.
	/// </summary>
	private bool OnCheckSort(object obj)
	{
		return (((TypeCave)obj) != _selectedCaveType);
	}
	
	/// <summary>
	/// Closes the popup before using the selected element; OnCheckBtnUse keeps this button disabled
	/// without a selection.
	/// </summary>
	private bool OnBtnUse(object obj)
	{
		ClosePopup();

		_selectedElem.UseElement();
	
		return true;
	}

	/// <summary>
	/// Elements with positive energy are eaten by the character; on success the selection is
	/// cleared and the popup closes, on failure it stays open. Other elements close the popup and
	/// are used as in OnBtnUse.
	/// </summary>
	private bool OnBtnEat(object obj)
	{
		if(_selectedElem != null && _selectedElem.itemModel.energyPercent > 0)
		{
			bool eat_success = _mainClass.myPerfectMan.Eat(_selectedElem, true, true);
			if(eat_success)
			{
				_selectedElem = null;			
				ClosePopup();
			}
		}
		else
		{
			ClosePopup();
			
			_selectedElem.UseElement();
		}

		return true;
	}

	/// <summary>
	/// Trash and sell share OnConfirmTrashSell and the no-op OnAnnulTrash; only the message text
	/// differs.
	/// </summary>
	private bool OnTrash(object obj)
	{
		PopupManager.instance.OpenPopup("popup_gen", "txt_popup_trah_item_confirm", obj, new CallBackBtnMethod(OnConfirmTrashSell), new CallBackBtnMethod(OnAnnulTrash));
		return true;
	}

	private bool OnSell(object obj)
	{
		PopupManager.instance.OpenPopup("popup_gen", "txt_popup_sell_item_confirm", obj, new CallBackBtnMethod(OnConfirmTrashSell), new CallBackBtnMethod(OnAnnulTrash));
		return true;
	}

	/// <summary>
	/// Acts on _selectedElem, not on the popup parameter. On success it redraws the element's
	/// fridge tab or the whole cave; the selection is cleared even when the call fails.
	/// </summary>
	private bool OnConfirmTrashSell(object obj)
	{
		if(_selectedElem != null)
		{
			if(_mainClass.TrashSellObject(_selectedElem, true, true))
			{
				PopupConstants.TypeFood type = GetTypeFoodFromElem(_selectedElem);
				DestroyItemsDisplayed(type);
				if(_typePopup == "popup_fridge")
				{
					DisplayFridge(type);
				}
				else
				{
					DisplayCaveItems();
				}
			}
			_selectedElem = null;
		}
		
		return true;
	}

	private bool OnAnnulTrash(object obj)
	{
		return true;
	}

	/// <summary>
	/// Disabled without a selection; the confirmation goes through AskConfirm as a gift without
	/// showing a gain.
	/// </summary>
	private bool OnGive(object obj)
	{
		if(_selectedElem == null)
			return false;

		AskConfirm(_selectedElem, OnConfirmGift, OnRefuseGift, "txt_popup_gift_item_confirm", true, false);
		return true;
	}
	
	/// <summary>
	/// Gift confirmations pass the element itself; other confirmations pass an array holding its
	/// item model.
	/// </summary>
	private void AskConfirm(ElementModel elementModel, CallBackBtnMethod OnConfirm, CallBackBtnMethod OnRefuse, string message, bool isGift, bool isShowGain){
		if(isGift){
			PopupManager.instance.OpenPopup("popup_confirm_buy_sell", OnConfirm, OnRefuse, message, false, elementModel, isGift, isShowGain);
		}else{
			PopupManager.instance.OpenPopup("popup_confirm_buy_sell", OnConfirm, OnRefuse, message,true, new ItemModel[]{elementModel.itemModel}, isGift, isShowGain);
		}
	}

	/// <summary>
	/// Sends the selected element as a gift from the container; OnFacebookGiftValidation runs with
	/// the result.
	/// </summary>
	private bool OnConfirmGift(object obj)
	{
		WSManager.Instance.SendGift(Const.TYPE_GIFT.FROM_CONTAINER, false, false, _selectedElem, OnFacebookGiftValidation);

		return true;
	}

	/// <summary>
	/// Redraws the same way as OnConfirmTrashSell, then clears the selection, when one is still
	/// set.
	/// </summary>
	private void OnFacebookGiftValidation(SGiftResultData _giftResultData)
	{
		if(_selectedElem != null)
		{
			PopupConstants.TypeFood type = GetTypeFoodFromElem(_selectedElem);
			DestroyItemsDisplayed(type);
			if(_typePopup == "popup_fridge")
			{
				DisplayFridge(type);
			}
			else
			{
				DisplayCaveItems();
			}
			_selectedElem = null;
		}
	}
	

	private bool OnRefuseGift(object obj)
	{
		return true;
	}

	/// <summary>
	/// Sell needs a sellable selection, trash needs a trashable one outside give mode, and give
	/// needs a giftable one.
	/// </summary>
	private bool OnCheckSell(object obj)
	{
		return (_selectedElem != null && _selectedElem.IsSellable());
	}
	
	private bool OnCheckTrash(object obj)
	{
		return (_selectedElem != null && _selectedElem.IsTrashable() && !_giveMode);
	}
	
	private bool OnCheckGive(object obj)
	{
		return (_selectedElem != null && _selectedElem.IsGiftable());
	}
	
	/// <summary>
	/// Use and eat are off in cleaning or give mode, and food also needs the interaction manager to
	/// allow ItemUse; otherwise they need only a selection.
	/// </summary>
	private bool OnCheckBtnUse(object obj)
	{
		if(_container != null)
		{
			if(_container.isCleaningMod
			   || _giveMode)
				return false;
		}

		if(_selectedElem != null && _selectedElem.itemModel.IsFood() && !InteractionManager.Instance.IsEnabled(_selectedElem, InteractionsModel.Type.ItemUse))
		{
			return false;
		}
		
		return (_selectedElem != null);
	}
	
	private bool OnLockState(object obj)
	{
		return true;
	}
	
	/// <summary>
	/// Renvoie la liste des elements a afficher pour le container et la categorie selectionnee
	/// </summary>
	/// 
	private List<ElementModel> GetListToShow()
	{
		// The fridge returns its full list, which is split by food type later. The cave returns
		// its furniture list, filtered when a category is set: an element passes if its item type
		// is in that category's row. Decoration, the default category, also takes every element
		// whose type appears nowhere in the table, so unlisted furniture still shows under it.
		List<ElementModel> result = null;
		if(_typePopup == "popup_fridge")
		{
			result = _character.PlayerInfo.FridgeElemModelList;
		}
		else if(_typePopup == POPUP_NAME)
		{
			result = _character.PlayerInfo.FurnituresCave;
		
			if(_selectedCaveType != TypeCave.None)
				result = result.FindAll((ElementModel elem) => {
					// Recherche par type spécifique
					for(int i = 0; i < System.Enum.GetValues(typeof(ItemModel.ItemType)).Length; i++)
					{
						uint type = _sortTable[(int)_selectedCaveType, i]; 
						if(type != 0 && elem.itemModel.itemTypeId == type)
							return true;
					}
					
					// Recherche hors specifique. Si _defaultCave correspond, l'element ne sera ni spécifique à une catégorie, ni spécifique a la categorie par défaut.
					if(_selectedCaveType != _defaultCave)
						return false;
					for(int i = 0; i < System.Enum.GetValues(typeof(TypeCave)).Length; i++)
					{
						for(int j = 0; j < System.Enum.GetValues(typeof(ItemModel.ItemType)).Length; j++)
						{
							if(_sortTable[i, j] == elem.itemModel.itemTypeId)
								return false;
						}
					}
					return true;
				});
			}
		return result;
	}
	
	/// <summary>
	/// Food elements map by dirShape: 1 is fast food, 0 is light, and any other value with nonzero
	/// energy is special. Everything else, non-food included, is None.
	/// </summary>
	private PopupConstants.TypeFood GetTypeFoodFromElem(ElementModel elem)
	{
		PopupConstants.TypeFood result = PopupConstants.TypeFood.None;
		if(elem.itemModel.itemTypeId == (uint)ItemModel.ItemType.FOOD)	// l'element est dans la categorie bouffe
		{
			if(elem.itemModel.dirShape == 1)
			{
				result = PopupConstants.TypeFood.FastFood;
			}
			else if(elem.itemModel.dirShape == 0)
			{
				result = PopupConstants.TypeFood.Light;
			}
			else if(elem.itemModel.energyPercent != 0)
			{
				result = PopupConstants.TypeFood.Special;
			}
		}
		
		return result;
	}
	
	// ===========================================================
	// SCROLLING SYSTEM
	// ===========================================================
	public override void ShowScrollArea(bool _visible) {
		// Hides or shows the whole scroll layer of items, once the buttons have been set up.
		if(_scrollLayer != null) _scrollLayer.Visible = _visible;
	}

	/// <summary>
	/// Describes one scrolled layer: its tag, the item clip name prefix and the origin that
	/// moveLayers adds the drag offset to.
	/// </summary>
	private struct FLASH_ITEM_LAYER
	{
		public string Layer;
		public string MovieClip;
		public float originPosY;
		public float originPosX;

		public FLASH_ITEM_LAYER(string layer, string movieClip)
		{
			Layer = layer;
			MovieClip = movieClip;
			originPosY = 0.0f;
			originPosX = 0.0f;
		}
	}

	/// <summary>
	/// Cave categories: the values index _sortTable rows, None means no filter, and SIZE bounds
	/// NextCave and its check.
	/// </summary>
	private enum TypeCave
	{
		None = 0,
		BedRoom = 1,
		LivingRoom = 2,
		Kitchen = 3,
		Diningroom = 4,
		Sanitary = 5,
		Office = 6,
		Decoration = 7,
		Hightech = 8,
		SIZE = 9,
	}
}
