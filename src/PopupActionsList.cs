/*
 * Shows a scrollable popup of the activities that can be launched on one element and runs the one
 * the player picks. InitPopupActionsList stores the element and the grab flag, then loads the
 * asset. InitPopup then works on the loaded movie clip: it fills six template buttons, clones more
 * for any extra activities, and lays them out two per column, with columns stepping sideways. A
 * scroll bar, the mouse wheel and a touch area all pass offsets to moveLayers, which shifts the
 * item layer from its recorded origin. Clicking a button closes the popup and hands its activity
 * to executeActivity.
 */
using MelviFen.Unity;
using System.Collections.Generic;
using UnityEngine;

//=========================================================
public class PopupActionsList : PopupBase
{
	/// <summary>
	/// Pairs a layer name with a movie clip tag and keeps the layer's starting local position, so
	/// scrolling can be applied as an absolute offset.
	/// </summary>
	struct FLASH_ITEM_LAYER
	{
		public string Layer;
		public string MovieClip;
		public float originPosY;
		public float originPosX;

		/// <summary>
		/// Origins start at zero; only FLASH_ITEM_LAYER_ROOT gets them filled in, from the real
		/// layer position in InitPopup.
		/// </summary>
		public FLASH_ITEM_LAYER(string l, string m)
		{
			Layer = l;
			MovieClip = m;
			originPosY = 0;
			originPosX = 0;
		}
	}

	//---------------------------------------------
	// capture form : 405x340
	const ScrollOrientation		SCROLL_ORIENTATION	= ScrollOrientation.Y ;
	const bool					SCROLL_TOUCH 		= true ;
	const float					SCISSOR_X			= -203f ;
	const float					SCISSOR_Y			= -150f ;
	const float					SCISSOR_WIDTH		= 406 ;
	const float					SCISSOR_HEIGHT		= 340 ;

	// Movie element name list
	const string TAG_LAYER_SCROLL_ROOT			= "layer_item";
	/// <summary>
	/// Extra length added to the touch area's scroll size.
	/// </summary>
	const int MARGIN_TOUCH_SCROLL_END = 15;

	const string BTN_CLOSE						= "btn_close" ;
	const string MC_TXT_TITLE					= "mc_txt_action_list";
	const string MC_SCROLLBAR					= "scrollbar" ;
	const string BTN_ACTION						= "btn_item" ;
	const string HOLDER_ITEM					= "skin_item";
	const string NAME_ACTION					= "mc_txt_appearance";

	const int NB_COLUMN = 3;
	/// <summary>
	/// Number of buttons stacked along y before the layout moves to the next column by dx.
	/// </summary>
	const int NB_ROW = 2;

	/// <summary>
	/// A plain field, not readonly, so InitPopup can write its origin members in place.
	/// </summary>
	FLASH_ITEM_LAYER FLASH_ITEM_LAYER_ROOT = new FLASH_ITEM_LAYER(TAG_LAYER_SCROLL_ROOT, BTN_ACTION);
	/// <summary>
	/// The six template buttons authored in the asset; only their MovieClip tags are looked up.
	/// </summary>
	FLASH_ITEM_LAYER[] TAB_FLASH_ITEM_LAYER = {
							   new FLASH_ITEM_LAYER("layer_item_1", "btn_item_1"),
							   new FLASH_ITEM_LAYER("layer_item_2", "btn_item_2"),
							   new FLASH_ITEM_LAYER("layer_item_3", "btn_item_3"),
							   new FLASH_ITEM_LAYER("layer_item_4", "btn_item_4"),
							   new FLASH_ITEM_LAYER("layer_item_5", "btn_item_5"),
							   new FLASH_ITEM_LAYER("layer_item_6", "btn_item_6")
						   };

	//---------------------------------------------
	private Element m_element;
	private ElementModel m_elementModel;
	private List<ActivityModel> m_possibleActivity = null;
	private bool m_isActionOnGrab;
	private ScrollBar m_scroll;
	private ScrollTouchArea m_scrollTouchArea;
	private UMovieClipLayer m_scrollLayer;

	/// <summary>
	/// Attached to each button through Param, so the click handler gets the activity back.
	/// </summary>
	private class ActionItem
	{
		public ActivityModel Activity;
		public GUIButton Btn;
		public ObjectPreview preview;

		public ActionItem(ActivityModel _model, GUIButton _guiBtn, ObjectPreview _preview)
		{
			this.Activity = _model;
			this.Btn = _guiBtn;
			this.preview = _preview;
		}
	}

	//=========================================================
	public PopupActionsList() : base(GUIManager.GUI_ELEM_TYPE.POPUP_ACTIONS_LIST)
	{
	}
	//=========================================================
	public void InitPopupActionsList(Transform parent, Element elemToActOn, bool _isActionOnGrab)
	{
		name = "popup_actions_list";
		_typePopup = "popup_actions_list";
		transform.parent		= parent;
		transform.localPosition = Vector3.zero ;

		// Set before loading because InitPopup reads m_elementModel, and the click handler reads
		// the element and the grab flag.
		m_element = elemToActOn;
		m_elementModel = m_element.ElemModel;
		m_isActionOnGrab = _isActionOnGrab;

		LoadPopupAsset("popup_game/", "INTERFACE_POPUP_GAME_mc_action_list", PopupBase.LoadMode.EmbeddedThenRemote) ;
	}

	//---------------------------------------------
	protected override void InitPopup()
	{
		guiMovieClip.SetWrapMode(WrapMode.Once, true);

		UMovieClipBase btnCloseTemp = guiMovieClip.FindByTag(BTN_CLOSE);
		if (btnCloseTemp != null)
		{
			GUIButton btnClose = btnCloseTemp.GetComponent<GUIButton>();
			btnClose.SetCallBack(this.guiType, this.OnClose, null, null, null, null, null);
		}

		m_possibleActivity = new List<ActivityModel>();
		// Launchable activity ids are mapped to models; the length of this list decides how many
		// buttons are shown and how many are cloned.
		List<uint> possibleActivity = ActivityModel.getActivityLaunchable(m_elementModel, false);
		foreach(uint id in possibleActivity)
		{
			m_possibleActivity.Add(ActivityModel.GetActivityModel(id));
		}

		// Create possible Actions
		int i = 0;
		float x, y, dy, dx, originX, originY, originZ;
		int col = 0;
		int line = 0;

		// dx is the gap between the first two templates and dy the gap from the first to the
		// fifth, so the asset must hold at least five templates; these steps place clones and size
		// the scrolling.
		UMovieClipBase itemTempOrigin = guiMovieClip.FindByTag(TAB_FLASH_ITEM_LAYER[0].MovieClip);
		UMovieClipBase itemTempNext = guiMovieClip.FindByTag(TAB_FLASH_ITEM_LAYER[1].MovieClip);
		UMovieClipBase itemTemp6 = guiMovieClip.FindByTag(TAB_FLASH_ITEM_LAYER[4].MovieClip);
		dx = itemTempNext.transform.position.x - itemTempOrigin.transform.position.x;
		dy = itemTemp6.transform.position.y - itemTempOrigin.transform.position.y;

		originX = itemTempOrigin.transform.position.x;
		originY = itemTempOrigin.transform.position.y;
		originZ = itemTempOrigin.transform.position.z;
		x = originX;
		y = originY;

		// All templates are hidden first, so slots beyond the activity count stay hidden.
		for(int j = 0; j < TAB_FLASH_ITEM_LAYER.Length; j++)
		{
			UMovieClipBase itemTemp = guiMovieClip.FindByTag(TAB_FLASH_ITEM_LAYER[j].MovieClip);
			GUIButton action = itemTemp.GetComponent<GUIButton>();			
			action.Visible = false;
		}

		// Copied after hiding but before any template gets a label, callback or preview, so every
		// clone starts from a bare, hidden template.
		UMovieClipBase itemClone = Instantiate(itemTempOrigin) as UMovieClipBase;

		foreach(ActivityModel actionModel in m_possibleActivity)
		{
			GUIButton btn;
			// Get or Create UI buttons
			if (i < TAB_FLASH_ITEM_LAYER.Length)
			{
				UMovieClipBase itemTemp = guiMovieClip.FindByTag(TAB_FLASH_ITEM_LAYER[i].MovieClip);
				btn = itemTemp.GetComponent<GUIButton>();			
			}
			else
			{
				UMovieClipBase itemTemp = Instantiate(itemClone) as UMovieClipBase;
				btn = itemTemp.GetComponent<GUIButton>();
				btn.transform.parent = itemTempOrigin.transform.parent;
				btn.transform.localScale = itemTempOrigin.transform.localScale;

				Vector3 pos = new Vector3(x, y, originZ);
				btn.transform.position = pos;
				btn.buttonName = "btn_item_" + (i + 1);
			}

			btn.Visible = true;
			btn.SetCallBack(guiType, this.OnActionClick, null, null, null, null, null);

			Utils.SetClipText(btn.GetMovieClip(), NAME_ACTION, actionModel.name, Utils.TextFlag.None);

			if (Main.Instance.Player.IsActivitySkillSliceValid(actionModel) == false)
			{
				btn.LockButton();
			}
			else
			{
				btn.UnlockButton();
			}

			ObjectPreview objPreview = null;
			MelviFen.Unity.UMovieClip mc = btn.GetComponent<MelviFen.Unity.UMovieClip>();
			// The preview is created under the button's clip and moved onto its skin_item holder;
			// a null result leaves the button without a preview.
			objPreview = ObjectFactory.instance.createActivityPreview(actionModel, mc.gameObject, 40.0f, 18);
			if (objPreview != null)
			{
				objPreview.transform.position = mc.FindByTag(HOLDER_ITEM).transform.position;
			}

			PopupActionsList.ActionItem actionTmp = new PopupActionsList.ActionItem(actionModel, btn, objPreview);
			btn.Param(actionTmp);

			i++;

			// Trace with seven activities: after each pair, y resets and x grows by dx, so the
			// seventh (the first clone) lands at originX + 3*dx, originY, and line ends at 3.
			y += dy;

			if (++col >= NB_ROW)
			{
				col = 0;
				line++;
				y = originY;
				x += dx;
			}
		}

		// Get Scroll Layer
		m_scrollLayer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
		// The origin is recorded once here, so moveLayers sets the position as origin plus offset
		// instead of adding up moves.
		FLASH_ITEM_LAYER_ROOT.originPosY = m_scrollLayer.gameObject.transform.localPosition.y;
		FLASH_ITEM_LAYER_ROOT.originPosX = m_scrollLayer.gameObject.transform.localPosition.x;
		m_scrollLayer.Visible = false; // Do this correctness of pos before make it visible

		// Prepare 3D layer
		Utils.SetLayerRecursively(m_scrollLayer.gameObject, 18);

		// Init Scissor area to display only the item list and move layers
		InitScissor(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);

		// Rounds the item count up to groups of three, then subtracts NB_ROW; seven items give
		// (7+2)/3 = 3, minus 2 = 1, so max = 2*|dy|; six or fewer items, including none, give max
		// 0.
		int nbLine = (i + 3 - 1) / 3;
		nbLine -= NB_ROW;
		if (nbLine < 0)
			nbLine = 0;
		int max = nbLine * 2 * Mathf.Abs((int) dy);
		// The step argument works out to |dy|.
		m_scroll = new ScrollBar(guiMovieClip, this.guiType, MC_SCROLLBAR, "btn_arrow_up", "btn_arrow_down", "slider",
			                    0, max, 2 * Mathf.Abs((int) dy) / 2, new CallBackBtnMethod(OnCallBackScroll), true, 1);

		// Init scroll touch area
		Rect rect = new Rect(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);
		m_scrollTouchArea = ScrollTouchArea.Create(m_scrollLayer.gameObject, // Object touchable for scroll
												   rect, // Rect of touch zone
												   false, // Scroll X is active ?
												   moveLayers, // callback to scroll - dx/dy
												   -0.5f); // z-pos of touch zone
		m_scrollTouchArea.SetSize(MARGIN_TOUCH_SCROLL_END + dx * (line + (line % 2 == 0 ? 0 : 1))); // +15 = marge scroll touch
		m_scrollTouchArea.SetPos(0);
	}

	//---------------------------------------------
	private void Update()
	{
		if (Main.Instance.cursor.isMouseOnScreen && !Main.Instance.isCameraInputLocked)
		{
			float scroll = Input.GetAxis("Mouse ScrollWheel");
			if (scroll != 0.0f)
			{
				// Half of the bar's increment, never below 1; scrolling the wheel down gives a
				// positive step.
				int increment = System.Math.Max(1, m_scroll.getScrollIncrement() / 2);
				m_scroll.doScroll((scroll < 0.0f) ? increment : -increment);
			}
		}
	}

	//---------------------------------------------
	private bool	OnCallBackScroll(object param)
	{
		// The scroll bar value is used as the offset from the layer origin.
		int scroll = (int) param;
		moveLayers (scroll) ;
		return true;
	}

	//---------------------------------------------
	private bool	OnActionClick(object param)
	{
		PopupActionsList.ActionItem actionItem = (PopupActionsList.ActionItem)param;
		UnityEngine.Debug.Log(actionItem);

		// The popup closes first, then the activity runs, and its result is returned to the
		// button.
		ClosePopup();

		return executeActivity(m_element, actionItem.Activity, m_isActionOnGrab);
	}

	//---------------------------------------------
	public static bool executeActivity(Element _element, ActivityModel _activity, bool _isActionOnGrab)
	{
		// With exactly one product the action is sent directly. With several, the player picks one.
		// With none, nothing is sent, yet the method still returns true.
		if (_activity.isProductNeeded)
		{
			// Open popup product/slice list
			List<uint> productIdList = ActivityModel.getProductIdListFromActivityElement(_activity, _element, true, false);
			if (productIdList.Count == 1)
			{
				// Send action
				Main.Instance.myPerfectMan.UseElement(_element, _activity.id, productIdList[0], false, _isActionOnGrab, WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN);
			}
			else if (productIdList.Count > 0)
			{
				// The product list popup receives the element, the grab flag and the activity, in
				// that order, in one object array.
				PopupManager.instance.OpenPopup("popup_product_list", new object[] {_element,
					_isActionOnGrab, _activity});
			}
		}
		else
		{
			// No product needed for action

			// Send action
			Main.Instance.myPerfectMan.UseElement(_element, _activity.id, 0, false, _isActionOnGrab, WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN);
		}

		return true;
	}

	//---------------------------------------------
	private bool	OnClose(object param)
	{
		ClosePopup();
		return true;
	}

	//---------------------------------------------
	// Private functions
	private void moveLayers(float _dy)
	{
		// move layer_item
		UMovieClipLayer layerItem = guiMovieClip.GetLayer(FLASH_ITEM_LAYER_ROOT.Layer);
		Vector3 curLayerItem = new Vector3(layerItem.gameObject.transform.localPosition.x,
										   layerItem.gameObject.transform.localPosition.y,
										   layerItem.gameObject.transform.localPosition.z);
		// Only x changes: the offset is added to the recorded origin x, and y and z keep their
		// current values, matching the columns that step by dx.
		curLayerItem.x = FLASH_ITEM_LAYER_ROOT.originPosX + _dy;
		layerItem.gameObject.transform.localPosition = curLayerItem;
	}

	public override void ShowScrollArea(bool _visible)
	{
		// Shows or hides the item layer that InitPopup hid before positioning it.
		UMovieClipLayer layerItem = guiMovieClip.GetLayer(FLASH_ITEM_LAYER_ROOT.Layer);
		layerItem.Visible = _visible;
	}
}
