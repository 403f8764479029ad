using MelviFen.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

// -----------------------------------------------
// Display a list  of action that can be done with a precise element
// -----------------------------------------------
public class PopupProductList : PopupBase {

	/// <summary>
	/// parameters to use scroll popup
	/// </summary>
	const ScrollOrientation SCROLL_ORIENTATION = ScrollOrientation.Horizontal;
	/// <summary>
	/// The scissor rectangle is the visible window of the item grid, in the popup's local units;
	/// the touch area uses the same rectangle.
	/// </summary>
	const bool SCROLL_TOUCH = true;
	const float SCISSOR_X = -203;
	const float SCISSOR_Y = -150;
	const float SCISSOR_WIDTH = 406;
	const float SCISSOR_HEIGHT = 340;

	const string TAG_LAYER_SCROLL_ROOT = "layer_item";
	/// <summary>
	/// Extra length added to the touch scroll so the last column is not flush with the edge.
	/// </summary>
	const int	MARGIN_TOUCH_SCROLL_END = 15; // (10 TO 20 pix

	const string BTN_CLOSE				 = "btn_close";
	const string TITLE_TXT_TAG			 = "mc_txt_action_list";
	const string BTN_ACTION				 = "btn_item";

	// dynamic naming gameobject and skeleton in the swf
	const string HOLDER_ITEM = "skin_item";
	const string NAME_ACTION = "mc_txt_appearance";

	/// <summary>
	/// The SWF grid has 3 columns by 2 rows, matching the six slots in TAB_FLASH_ITEM_LAYER.
	/// </summary>
	const int NB_COLUMN = 3;
	const int NB_ROW = 2;

	// Class to SAVE ROOT layer position
	struct FLASH_ITEM_LAYER
	{
		public FLASH_ITEM_LAYER(string l, string m)
		{
			Layer = l;
			MovieClip = m;
			originPosY = 0;
			originPosX = 0;
		}

		public string Layer;
		public string MovieClip;
		public float originPosY;
		public float originPosX;
	}

	// data management for product list
	private class ProductItem
	{
		public ProductItem(ItemModel _model, GUIButton _guiBtn, ObjectPreview _preview)
		{
			product = _model;
			Btn  = _guiBtn;
			preview = _preview;
		}

		public ItemModel product;
		public GUIButton Btn;
		public ObjectPreview preview;
	}

	/// <summary>
	/// originPosX and originPosY are filled in InitPopup; moveLayers offsets the layer from them,
	/// so they must be set before any scroll.
	/// </summary>
	FLASH_ITEM_LAYER FLASH_ITEM_LAYER_ROOT	 = new FLASH_ITEM_LAYER("layer_item", "btn_item");

	/// <summary>
	/// The six buttons that already exist in the SWF, in layout order; items beyond the sixth get
	/// clones of the first.
	/// </summary>
	FLASH_ITEM_LAYER[] TAB_FLASH_ITEM_LAYER = new FLASH_ITEM_LAYER[]
		{
			new FLASH_ITEM_LAYER("layer_item_1", "btn_item_1"),
			new FLASH_ITEM_LAYER("layer_item_2", "btn_item_2"),
			new FLASH_ITEM_LAYER("layer_item_3", "btn_item_3"),
			new FLASH_ITEM_LAYER("layer_item_4", "btn_item_4"),
			new FLASH_ITEM_LAYER("layer_item_5", "btn_item_5"),
			new FLASH_ITEM_LAYER("layer_item_6", "btn_item_6"),
		};

	#region class variables

	// data
	private ActivityModel	m_activity = null;
	private Element			m_element = null;
	private ElementModel	m_elementModel = null;

	//Flag Activity
	private bool			m_isActionOnGrab = false;

	// Scroll popup moving
	private ScrollBar m_scroll = null;

	// touch scrolling
	private ScrollTouchArea m_scrollTouchArea = null;

	// Tab data
	private UMovieClipLayer m_scrollLayer;
	private List<ProductItem> m_productItemList;

	#endregion

	// --------------------------------------------
	// CONSTRUCTOR
	// -------------------------------------------
	public PopupProductList()
	: base (GUIManager.GUI_ELEM_TYPE.POPUP_PRODUCT_LIST)
	{
		m_productItemList = new List<ProductItem>();
	}


	// --------------------------------------------
	// INITIALISER
	// -------------------------------------------
	public void InitPopupProductList (Transform parent, Element elemToActOn, bool _isActionOnGrab, ActivityModel _activity)
	{
		name = "popup_actions_list";
		_typePopup = "popup_product_list";

		// initialisation : position
		this.transform.parent 		 = parent;
		this.transform.localPosition = Vector3.zero;

		// data storage
		m_activity		= _activity;
		m_element		= elemToActOn;
		// elemToActOn must not be null, since its model is read here.
		m_elementModel	= m_element.ElemModel;
		m_isActionOnGrab = _isActionOnGrab;

		LoadPopupAsset("popup_game/", "INTERFACE_POPUP_GAME_mc_action_list");
	}



	// --------------------------------------------
	// METHOD
	// -------------------------------------------
	#region method
	protected override void InitPopup ()
	{
		// set button close behaviour
		UMovieClipBase btnClose = guiMovieClip.FindByTag(BTN_CLOSE);
		if(btnClose != null)
		{
			GUIButton guiBtn = btnClose.GetComponent<GUIButton>();
			guiBtn.SetCallBack(this.guiType, OnClose,null,null,null,null,null);
		}

		//-------------------------------------
		// Set title of the popup
		//-------------------------------------
		guiMovieClip.SetWrapMode(WrapMode.Once,true);
		UMovieClipText titleText = guiMovieClip.FindByTag(TITLE_TXT_TAG).GetComponentInChildren<UMovieClipText>();
		titleText.SetText(m_activity.name);

		// Get the list of items that can be used
		List<uint> listItem = ActivityModel.getProductIdListFromActivityElement(m_activity, m_element);

		//----------------------------
		// positioning
		// we will use the first button to get the "Position '0" and Size of the ScrollView
		// we duplicate this button when required for more than 6 objects
		//----------------------------
		int nItem = 0;
		float currPosX;
		float currPosY;
		float stepX;
		float stepY;
		float originPosX;
		float originPosY;
		float originPosZ;
		int xRow = 0;
		int yCol = 0;

		// Slot 1 sits one step across from slot 0 and slot 4 one step down, so the two differences
		// give the grid spacing.
		UMovieClipBase btnOrigin = guiMovieClip.FindByTag(TAB_FLASH_ITEM_LAYER[0].MovieClip);
		UMovieClipBase btnRow1Col2 = guiMovieClip.FindByTag(TAB_FLASH_ITEM_LAYER[1].MovieClip);
		UMovieClipBase btnCol2Row1 = guiMovieClip.FindByTag(TAB_FLASH_ITEM_LAYER[4].MovieClip); // 3 collones * 2 lignes

		// deal "Relative" Position // + shift x4 (value of the 4th item (0 based))
		stepX = (btnRow1Col2.transform.position.x - btnOrigin.transform.position.x);
		stepY = (btnCol2Row1.transform.position.y - btnOrigin.transform.position.y);
		originPosX = (btnOrigin.transform.position.x);
		originPosY = (btnOrigin.transform.position.y);
		originPosZ = (btnOrigin.transform.position.z);

		currPosY = originPosY;
		currPosX = originPosX;

		//--------------------------------------
		// Hide every tab until we required
		//-------------------------------------
		for(int i = 0, l = TAB_FLASH_ITEM_LAYER.Length; i < l; i++)
		{
			GUIButton guiBtn = (guiMovieClip.FindByTag(TAB_FLASH_ITEM_LAYER[i].MovieClip)).GetComponent<GUIButton>();
			guiBtn.Visible=false;
		}

		// A single hidden template is cloned up front, so later clones start from the untouched
		// first button and not from one already filled in.
		UMovieClipBase cloner = UnityEngine.Object.Instantiate(btnOrigin)as UMovieClipBase;

		// -------------------------------------
		// Go through every items
		// -------------------------------------
		if(listItem != null)
		{
			foreach (uint val in listItem)
			{
				GUIButton guiBtn;

				// parse btnItems "flash garbage collector preventer"
				if(nItem < TAB_FLASH_ITEM_LAYER.Length)
				{
					 // Reuses the SWF buttons first so those existing clips are filled in instead
					 // of being duplicated.
					 guiBtn = (guiMovieClip.FindByTag(TAB_FLASH_ITEM_LAYER[nItem].MovieClip)).GetComponent<GUIButton>();
				}
				else
				{
					// create a button by cloning the first one (random naming))
					UMovieClipBase addBtn = UnityEngine.Object.Instantiate(cloner)as UMovieClipBase;
					guiBtn = addBtn.GetComponent<GUIButton>();

					// set parent correctly !
					guiBtn.transform.parent = btnOrigin.transform.parent;
					guiBtn.transform.localScale = btnOrigin.transform.localScale;

					// Cloned buttons are placed down each column: for example the 7th item goes at
					// originX + 3*stepX, originY, and the 8th at originX + 3*stepX, originY +
					// stepY.
					Vector3 tempPos = new Vector3( currPosX, currPosY, originPosZ);
					guiBtn.transform.position = tempPos;

					guiBtn.name = "btn_item_" + (nItem + 1);
				}

				ItemModel itemModel = ItemModel.GetItemModel(val);

				guiBtn.Visible=true;
				guiBtn.SetCallBack(this.guiType, OnActionClick,null,null,null,null,null);

				// Invalid products stay listed but locked, so the player sees them and cannot pick
				// them.
				if(!m_activity.IsProductValid(itemModel))
				{
					guiBtn.LockButton();
				}
				else
				{
					guiBtn.UnlockButton();
				}

				// Big icon
				ObjectPreview pvc = null;

				UMovieClip mcBtnItem = guiBtn.GetComponent<UMovieClip>();
				pvc = ObjectFactory.instance.createObjectPreview(itemModel, mcBtnItem.gameObject, 40f, 18);
				//place preview from control point in skeleton
				if(pvc != null)
				pvc.transform.position = mcBtnItem.FindByTag(HOLDER_ITEM).transform.position;

				// affichage du texte
				Utils.SetClipText(guiBtn.GetMovieClip(), 		"mc_txt_appearance",
										itemModel.getDisplayName(), Utils.TextFlag.None);

				ProductItem productItem = new ProductItem(itemModel, guiBtn, pvc);

				m_productItemList.Add(productItem);

				// update
				guiBtn.Param(productItem);

				TriggerManager.instance.OnItemPreviewCreated(productItem.product, guiBtn.gameObject, TriggerManager.ItemContextFlag.Craft);

				// Increment Row & Column value
				yCol++;
				currPosY += stepY;

				// check yCol to set or not next row
				if(yCol >= NB_ROW)
				{
					yCol = 0;
					xRow++;
					currPosY = originPosY;
					currPosX += stepX;
				}

				nItem++;
			}
		}

		//---------------------------------------------
		// Init use of the ScrollView
		//---------------------------------------------
		m_scrollLayer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
		FLASH_ITEM_LAYER_ROOT.originPosY = m_scrollLayer.gameObject.transform.localPosition.y;
		FLASH_ITEM_LAYER_ROOT.originPosX = m_scrollLayer.gameObject.transform.localPosition.x;
		m_scrollLayer.Visible = false;

		InitScissor(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);
		// set layers
		Utils.SetLayerRecursively(m_scrollLayer.gameObject, 18);

		//---------------------------------
		// Set move incrementation
		//---------------------------------
		int maxBar = ((nItem + NB_ROW - 1) / NB_ROW);
		maxBar -= NB_COLUMN; // 3 because view matrix is 3X2 size ( we substract visible columns )
		if(maxBar < 0)
			maxBar = 0;

		// define the incrementation on X
		int tileBar = Math.Abs((int)stepX);

		// create the scroll bar
		m_scroll = new ScrollBar(guiMovieClip, this.guiType, "scrollbar", "btn_arrow_up", "btn_arrow_down", "slider", 0, maxBar * tileBar, tileBar / 2, new CallBackBtnMethod(OnCallBackScroll));

		Rect scrollArea = new Rect(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);
		m_scrollTouchArea = ScrollTouchArea.Create(m_scrollLayer.gameObject, scrollArea, false, moveLayers, -0.5f);
		// The width covers the used columns, a partial one included, rounded up to an even count;
		// for example 7 columns give 15 + 8*stepX.
		int nbCol = xRow + (yCol > 0 ? 1 : 0);
		m_scrollTouchArea.SetSize(MARGIN_TOUCH_SCROLL_END + (stepX * (nbCol + (nbCol % 2 == 0 ? 0 : 1))));
		m_scrollTouchArea.SetPos(0);

	}

	// ///////////////////////////////////
	// MonoBehaviour
	// ///////////////////////////////////
	#region MonoBehaviour
	void Update()
	{
		if( m_scroll != null && Main.Instance.cursor.isMouseOnScreen && !Main.Instance.isCameraInputLocked )
		{
			// get mouse Scroll
			float wheelDelta = Input.GetAxis("Mouse ScrollWheel");
			if(wheelDelta!=0)
			{
				// move the bar of the scroll
				int wheel = Math.Max(1, m_scroll.getScrollIncrement() / 2);
				// Scrolling the wheel down (negative delta) moves forward.
				m_scroll.doScroll(wheelDelta < 0 ? wheel: -wheel);
			}
		}
	}
	#endregion
	#endregion

	// ///////////////////////////////////
	// Call Backs
	// ///////////////////////////////////
	#region call back

	// 1)  scroll intialisation
	//-----------------------------------------------
	// scroll bar behaviour
	// Do not forget to move the object !!
	//-----------------------------------------------
	private bool OnCallBackScroll(System.Object param)
	{
		// The scroll bar passes its offset as a boxed int; another type here would throw on the
		// cast.
		int  _dy = (int)param;
		moveLayers(_dy);
		return true;
	}

	private bool OnActionClick(System.Object param)
	{
		ProductItem productItem = (ProductItem)param;

		Main.Instance.myPerfectMan.UseElement(m_element, m_activity.id, productItem.product.id, false, m_isActionOnGrab, WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN);

		ClosePopup();
		return true;
	}

	private bool OnClose(System.Object param)
	{
		ClosePopup();
		return true;
	}
	#endregion

	//---------------------------------------
	// Move Flash layers
	//---------------------------------------
	private void moveLayers(float _dy)
	{
		//----------------------------------------------
		// deal with mask movie clip
		//----------------------------------------------
		UMovieClipLayer clip = guiMovieClip.GetLayer(FLASH_ITEM_LAYER_ROOT.Layer);
		Vector3 tempPosition = new Vector3(clip.gameObject.transform.localPosition.x,
										   clip.gameObject.transform.localPosition.y,
											clip.gameObject.transform.localPosition.z);
		// Only X moves, because the grid scrolls horizontally; the offset is applied to the saved
		// origin, not added to the current position, so repeated calls do not add up.
		tempPosition.x = FLASH_ITEM_LAYER_ROOT.originPosX + _dy;
		clip.gameObject.transform.localPosition = tempPosition;
	}

	public override void ShowScrollArea (bool _visible)
	{
		UMovieClipLayer clip = guiMovieClip.GetLayer(FLASH_ITEM_LAYER_ROOT.Layer);
		clip.Visible = _visible;
	}
}
