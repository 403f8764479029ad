/*
 * Shows the market shop as a horizontally scrolling grid of food items filtered by category, where
 * the player toggles items into a selection and then buys or gifts them together. InitPopupFeeding
 * stores the item id or category to open on and loads the asset, and InitPopup then wires the
 * buttons, builds one BtnItemShop per market item in PreGenerateAllItemBtn and opens a view
 * through ShowShop or ShowItem. ShowShop narrows m_itemToShowList, and UpdateScrollArea enables
 * and places only the matching buttons, two per column, then sizes the scrollbar and touch area.
 * The selection in m_selected is kept across category changes, and CheckAllBtn and UpdateBill
 * redraw highlights and totals after every change to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using MelviFen.Unity;

public class PopupFeeding : PopupShopBase
{
	#region CONST
	private const ScrollOrientation SCROLL_ORIENTATION = ScrollOrientation.Horizontal;
    private const bool  SCROLL_TOUCH = true;
    private const float SCROLL_MARGIN = 0.0f;
    /// <summary>
    /// Rows per column: UpdateScrollArea starts a new column after this many items.
    /// </summary>
    private const int NB_ROWS_VISIBLE = 2;
    /// <summary>
    /// Columns that fit in view; UpdateScrollArea subtracts this from the column count to get the
    /// scroll range, so with four or fewer columns the scrollbar range is zero.
    /// </summary>
    private const int NB_COLUMNS_VISIBLE = 4;
    private const float BTN_ITEM_WIDTH = 130f;
    private const float BTN_ITEM_HEIGHT = 150f;
    private const float BTN_ITEM_MARGIN = 0f;
    /// <summary>
    /// Clip rectangle in popup-local coordinates, used for the scissor, for the touch area and,
    /// converted with LocalToWorldRect, as the visible limit for the item buttons.
    /// </summary>
    private const float SCISSOR_X = -314.0f;
    private const float SCISSOR_Y = -178.0f;
    private const float SCISSOR_WIDTH = 527.0f;
    private const float SCISSOR_HEIGHT = 302.0f;
	
	public const string BTN_FAST_FOOD = "btn_category_fastfood";
	public const string BTN_ENERGY = "btn_category_energy";
	public const string BTN_LIGHT = "btn_category_light";
    public const string BTN_CLOSE = "btn_close";
	public const string BTN_BUY = "btn_buy";
	public const string BTN_GIFT = "btn_gift";
	public const string BTN_INFO_BASE = "btn_info_";
    /// <summary>
    /// The clip tagged with this prefix plus "01" is the prototype that every item button is built
    /// from.
    /// </summary>
    public const string BTN_FOOD_BASE = "btn_skin_item_";
	
	private const string PARENT_PNJ = "pnj_popup_feeding_01";
	private const string LAYER_LOVE_HIDE = "layer_heart_1";
	private const string TXT_MARKET_PRICE_COINS = "market_prix";
	private const string TXT_MARKET_PRICE_LOVE = "market_prix_2";
	private const string TXT_NUMBER_ITEMS = "nombre_item";
    private const string TAG_LAYER_SCROLL_ROOT = "layer_item";
	#endregion
	
	// Attributes
	private GUIButton m_fast_food_btn;
	private GUIButton m_light_food_btn;
	private GUIButton m_energy_btn;
	private GUIButton m_close_btn;
	private GUIButton m_buy_btn;
	private GUIButton m_gift_btn;
    
	private ShopModel m_currentShop = null;
	/// <summary>
	/// Category currently listed; OnCheckShop compares clicks against it.
	/// </summary>
	private PopupConstants.TypeFood m_currentFoodType;
	private PopupConstants.TypeFood m_initFoodType;
	
	private List<ItemModel> m_itemToShowList = null;
    private List<BtnItemShop> m_btnItemList = new List<BtnItemShop>();
	
	/// <summary>
	/// Zero means no specific item was requested.
	/// </summary>
	private uint m_idToShow = 0;
	
	/// <summary>
	/// Items picked for purchase or gift; OnBtnClick toggles entries, so an item is added at most
	/// once through clicks.
	/// </summary>
	private List<ItemModel> m_selected;
	
	private GameObject m_planePnj;
	private PlayerModel m_playerModel;
	
	/// <summary>
	/// Both totals are rebuilt from m_selected in UpdateBill and checked against the player in
	/// HaveEnoughtMoney.
	/// </summary>
	private int m_priceTotal;
	private int m_lovePriceTotal;
	
	private ScrollBar m_scroll; //The scrollbar component of this popup.
    private ScrollTouchArea m_scrollTouchArea;
    
	/// <summary>
	/// Filled by UpdateScrollArea with the scroll offset of each shown item's column and read by
	/// ShowItem; it also lets UpdateScrollArea skip a second button for an id it has already
	/// placed.
	/// </summary>
	private Dictionary<uint, int> m_itemIdScrollPosList = new Dictionary<uint, int>();   //Maps item model id to popup scroll position dy.
	
	private UMovieClipLayer m_scrollLayer;    //The scissor layer parent used with the scrollbar.
    /// <summary>
    /// Local position of the scroll layer after generation; MoveLayers offsets x from it rather
    /// than from the current position, so offsets never accumulate.
    /// </summary>
    private Vector3 m_originPos = Vector3.zero;
    
    /// <summary>
    /// Set while UpdateScrollArea relays the grid so that Update does not apply wheel scrolling in
    /// between.
    /// </summary>
    private bool	m_isUpdating=false;

	/// <summary>
	/// Whole market list, not filtered by category; ShowItem only accepts ids found here.
	/// </summary>
	private List<ItemModel> m_allItemsList = null;
    
    //Popup initial button position (to be replaced by other btns).
    private float   m_BtnItemOriginY;
    /// <summary>
    /// World position of the prototype button, the top-left slot of the grid.
    /// </summary>
    private float   m_BtnItemOriginX;
    
	
	public PopupFeeding() : base(GUIManager.GUI_ELEM_TYPE.POPUP_FEEDING_SHOP)
	{
        
    }
	
	/// <summary>
	/// Only records parameters and starts the asset load; InitPopup later reads m_idToShow and
	/// m_initFoodType to choose the first view.
	/// </summary>
	public void InitPopupFeeding(Transform parent, uint idModelToShow = 0, PopupConstants.TypeFood typeFood = PopupConstants.TypeFood.None)
	{
        m_isValidateOnClose = false;
		_typePopup = "popup_feeding";

		gameObject.name = "popup_feeding";
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;
        
		m_selected = new List<ItemModel>();
		m_idToShow = idModelToShow;
		m_initFoodType = typeFood;
		LoadPopupAsset("popup_shop/", "INTERFACE_POPUP_SHOP_mc_feeding_popup", PopupBase.LoadMode.EmbeddedThenRemote);
	}

    /// <summary>
    /// Runs base cleanup first, then drops the clip reference, removes the category button
    /// colliders and destroys the character plane made in LoadedPnj.
    /// </summary>
    override public void OnDestroy()
    {
        base.OnDestroy();
        
        this.guiMovieClip = null;        

		if(m_fast_food_btn != null) m_fast_food_btn.DestroyCollider();
		m_energy_btn.DestroyCollider();
		m_light_food_btn.DestroyCollider();
		
		UnityEngine.Object.Destroy(m_planePnj);
    }
	
	// Overrides
	protected override void InitPopup()
	{
        var popupShopFooterShower = new PopupShopFooterShower(guiMovieClip);        
        // Greys out this popup's own entry in the shared shop footer.
        popupShopFooterShower.shopsToGreyOut.Add(_typePopup);
        popupShopFooterShower.InitButtons();
        
		Utils.SetLayerRecursively(gameObject, 11);
		
		InitButton();
		InitPnj();
		InitMoneyInfos();
		
		m_playerModel = Main.Instance.Player;
        
        PreGenerateAllItemBtn();

		// A requested item wins over a requested category, and FastFood is the default; if the
		// item is not in the market list, ShowItem opens no category at all.
		if(m_idToShow != 0)	ShowItem(m_idToShow);
		else if (m_initFoodType != PopupConstants.TypeFood.None)
		{
			ShowShop(m_initFoodType);
		}
		else ShowShop(PopupConstants.TypeFood.FastFood);
		
		MelviFen.Unity.UMovieClipBase layerLoveHide = guiMovieClip.GetLayer(LAYER_LOVE_HIDE);
		if(layerLoveHide != null)
		{
			layerLoveHide.Visible = false;
		}
	}
	
	/// <summary>
	/// Loads the character texture asynchronously; LoadedPnj builds the plane when it arrives.
	/// </summary>
	void InitPnj()
	{
		ObjectLoader objectLoader = gameObject.AddComponent<ObjectLoader>();
		objectLoader.SetParams(ObjectFactory.instance.GetTexturePng("pnj/android/", PARENT_PNJ), string.Empty, typeof(Texture), LoadedPnj);
	}
	
	void LoadedPnj(ObjectLoader obj)
	{
		Texture2D tex = obj.TextureNonReadable;
		m_planePnj = new GameObject("pnj");
		m_planePnj.transform.parent = guiMovieClip.FindByTag(PARENT_PNJ).transform;
        // Same layer 11 that InitPopup gives the rest of the popup.
        m_planePnj.layer = 11;
		m_planePnj.transform.localPosition = Vector3.zero;
		
		m_planePnj.AddComponent<MeshRenderer>();
		m_planePnj.renderer.material.shader = Shader.Find("Unlit/Transparent");
		
		MeshFilter filter = m_planePnj.AddComponent<MeshFilter>();
		// The plane size is half the larger texture side, and the x scale below restores the
		// aspect ratio, e.g. a 200 by 400 texture gets x scale 0.5.
		filter.mesh = ObjectFactory.instance.createPlane(Mathf.Max(tex.width, tex.height) / 2);
			
		m_planePnj.renderer.material.SetTexture("_MainTex", tex);
		
		float ratio_x = tex.width;
		float ratio_y = tex.height;
		m_planePnj.transform.localScale = new Vector3(ratio_x/ratio_y, 1.0f, 1.0f);
			
		m_planePnj.SetActive(true);
	}
	
	protected void InitButton()
	{
		MelviFen.Unity.UMovieClipLayer l = guiMovieClip.GetLayer("layer_btn_info_item");
		if(l != null)
		{
			l.Visible = false;
		}

        m_fast_food_btn = guiMovieClip.FindByTag(BTN_FAST_FOOD).GetComponent<GUIButton>();
		m_light_food_btn = guiMovieClip.FindByTag(BTN_LIGHT).GetComponent<GUIButton>();
		m_energy_btn = guiMovieClip.FindByTag(BTN_ENERGY).GetComponent<GUIButton>();    
		m_close_btn = guiMovieClip.FindByTag(BTN_CLOSE).GetComponent<GUIButton>();
		m_gift_btn = guiMovieClip.FindByTag(BTN_GIFT).GetComponent<GUIButton>();
		m_buy_btn = guiMovieClip.FindByTag(BTN_BUY).GetComponent<GUIButton>();
		
		// Each category button carries its food type as the parameter that ShowShopBtn and
		// OnCheckShop later cast back.
		if(m_fast_food_btn != null) m_fast_food_btn.Param(PopupConstants.TypeFood.FastFood);
		
		m_energy_btn.Param(PopupConstants.TypeFood.Special);
		m_light_food_btn.Param(PopupConstants.TypeFood.Light);
		
		if(m_fast_food_btn != null) m_fast_food_btn.SetCallBack(guiType, ShowShopBtn, OnCheckShop);
		m_energy_btn.SetCallBack(guiType, ShowShopBtn, OnCheckShop);
		m_light_food_btn.SetCallBack(guiType, ShowShopBtn, OnCheckShop);
		
		m_close_btn.SetCallBack(guiType, OnClose, null, null, null, null);
		
		if(m_fast_food_btn != null) m_fast_food_btn.LockState = "on";
		m_energy_btn.LockState = "on";
		m_light_food_btn.LockState = "on";
		
		// The second callbacks, OnLockGift and OnLockBuy, answer from the current selection: buy
		// needs at least one item, gift needs every selected item to be giftable.
		m_gift_btn.SetCallBack(guiType, OnBtnGift, OnLockGift);
		m_buy_btn.SetCallBack(guiType, OnBuy, OnLockBuy);
	}

    /// <summary>
    /// Item buttons are destroyed before BtnItemShopBase.Release clears the static setup done in
    /// PreGenerateAllItemBtn, and only then does the base close.
    /// </summary>
    override public void ClosePopup()
    {
        if(m_btnItemList != null)
        {
            foreach(BtnItemShop btn in m_btnItemList)
            {
                btn.DestroyBtnItemShop();
            }
    
            m_btnItemList.Clear();
        }
        
        BtnItemShopBase.Release();
        
        base.ClosePopup();
    }
    
	private bool ShowShopBtn(object obj)
	{
		return ShowShop(obj);
	}
	
	/// <summary>
	/// obj must be a boxed TypeFood or the cast throws. The market list is sorted, narrowed to the
	/// food type, then passed through CheckShopListItem; the selection is not cleared, so the bill
	/// can still hold items from other categories.
	/// </summary>
	private bool ShowShop(object obj)
	{
		m_currentShop = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_MARKET);
		m_currentFoodType = (PopupConstants.TypeFood) obj;
        
		m_itemToShowList = m_currentShop.GetItemsSort(true, 0, true, 0, true);
		m_itemToShowList = Utils.GetFoodTypeFromListItem(m_itemToShowList, m_currentFoodType);
		m_itemToShowList = GUIManager.Instance.CheckShopListItem(m_itemToShowList, m_currentShop.TypeShop);
        
        CheckAllBtn();
        UpdateBill();
        
        UpdateScrollArea();
        
		return true;
	}
	
	private bool OnClose(object obj)
	{
		HoneyTracksUtil.UIBoost("Cancel");
		
        m_isValidateOnClose = false;
		ClosePopup();
		return true;
	}
	
	/// <summary>
	/// Returns false for the category already shown, e.g. clicking FastFood while FastFood is
	/// listed.
	/// </summary>
	private bool OnCheckShop(object obj)
	{
		PopupConstants.TypeFood foodType = (PopupConstants.TypeFood) obj;
		return m_currentFoodType != foodType;
	}
	
	//Looks at which items are to be highlighted and which are not, and updates the btn.
	private void CheckAllBtn()
	{
        foreach(BtnItemShop btnItem in m_btnItemList)
        {
            if(btnItem == null)
            {
                continue;
            }
            
            // Matches by model id, so every button for a selected model is highlighted.
            var itemModelId = btnItem.GetItemModelId();
            bool isSelected = false;
            
            foreach(ItemModel model in m_selected)
            {
                if(model.id == itemModelId)
                {
                    isSelected = true;
                    break;
                }
            }
            
            btnItem.SetSelected(isSelected);
            btnItem.SetPossess(isSelected);
        }
	}
    
	/// <summary>
	/// Toggles the clicked item in or out of the selection, then redraws highlights and totals.
	/// </summary>
	private bool OnBtnClick(object obj)
	{
		ItemModel foodItem = (ItemModel)obj;
		if(m_selected.Contains(foodItem))
		{
			m_selected.Remove(foodItem);
		} else {
			m_selected.Add(foodItem);
		}
		
		CheckAllBtn();
		UpdateBill();
		
		return true;
	}

	/// <summary>
	/// Items with level 0, a missing player or a non-ItemModel parameter count as unlocked;
	/// otherwise the player's level must reach the item's, e.g. item level 5 with player level 4 is
	/// locked.
	/// </summary>
	private bool OnLockBtn(object obj)
	{
		bool bisUnlock = true;
		ItemModel item = obj as ItemModel;
		if(item != null && m_playerModel != null && item.level != 0)
		{
			bisUnlock = item.level <= m_playerModel.level;
		}
		
		return bisUnlock;
	}
	
	/// <summary>
	/// Always returns true. When funds are short, HaveEnoughtMoney has already opened
	/// popup_no_money with its own flags before this else branch opens it again with both flags
	/// true.
	/// </summary>
	private bool OnBtnGift(object _obj)
	{
		if(IsGiftable())
		{
			if(HaveEnoughtMoney())
				AskConfirm(OnConfirmGift, OnRefuseGift, "txt_popup_buy_and_gift_item_confirm", true);
			else
				PopupManager.instance.OpenPopup("popup_no_money", new object[] { PopupNoMoney.MODE.ADD, true, true });
		}
		
		return true;
	}
	
	private void AskConfirm(CallBackBtnMethod _OnConfirm, CallBackBtnMethod _OnRefuse, string _message, bool _isGift)
	{
		// The selection is passed as an array copy together with the message key and the gift
		// flag.
		PopupManager.instance.OpenPopup("popup_confirm_buy_sell", new object[] { _OnConfirm, _OnRefuse, _message, true, m_selected.ToArray(), _isGift, true });
	}
	
	private bool OnConfirmGift(object _obj)
	{
		// One gift request per selected item; OnFacebookGiftValidation removes each item from the
		// selection as its result comes back.
		for(int i = 0 ; i < m_selected.Count ; i++)
		{
			WSManager.Instance.SendGift(Const.TYPE_GIFT.FROM_SHOP, false, false, m_selected[i], m_currentShop.TypeShop, OnFacebookGiftValidation);
		}
		return true;
	}
    
    private void OnFacebookGiftValidation(SGiftResultData _giftResultData)
    {
        if(_giftResultData.elementModel != null)
        {
            m_selected.Remove(_giftResultData.elementModel.itemModel);
            CheckAllBtn();
            UpdateBill();
        }
    }
	
	private bool OnRefuseGift(object obj)
	{
		return true;
	}

	/// <summary>
	/// Buying skips the confirmation popup and goes straight to OnConfirmBuy.
	/// </summary>
	private bool OnBuy(object obj)
	{
		OnConfirmBuy(obj);
		
		return true;
	}
	
	private bool HaveEnoughtMoney()
	{
		// Both currencies must cover their totals, e.g. 120 coins against 100 money opens
		// popup_no_money with the coin flag true and the love flag false.
		if(m_lovePriceTotal <= m_playerModel.LovePoints && m_priceTotal <= m_playerModel.Money)
		{
			return true;
		}
		else PopupManager.instance.OpenPopup("popup_no_money", new object[] { PopupNoMoney.MODE.ADD, m_playerModel.Money < m_priceTotal, m_playerModel.LovePoints < m_lovePriceTotal });
		
		return false;
	}
	
	private bool OnConfirmBuy(object obj)
	{
		if(!HaveEnoughtMoney()) return false;
		
		foreach(ItemModel item in m_selected)
		{
			// Stops at the first item BuyItem rejects and returns without clearing the selection
			// or closing, so the items bought before it stay selected.
			if(!Main.Instance.BuyItem(item, m_currentShop.TypeShop, false))
			{
				return true;
			}
		}
		m_selected.Clear();
		CheckAllBtn();
		
		ClosePopup();
		
		return true;
	}
	
	private bool OnRefuseBuy(object obj)
	{
		return true;
	}
	
	private bool OnLockBuy(object obj)
	{
		return (m_selected.Count != 0);
	}
	
	public bool IsGiftable()
	{
		if(m_selected.Count == 0) return false;
		
		for(int i = 0 ; i < m_selected.Count ; i++)
		{
			if(!m_selected[i].IsGiftable(true))
				return false;
		}
		
		return true;
	}
	
	private bool OnLockGift(object _obj)
	{
		return IsGiftable();
	}
	
	private void UpdateBill()
	{
		// m_currentShop is only read inside the loop, so an empty selection redraws zeros even
		// before any shop is shown.
		m_priceTotal = 0;
		m_lovePriceTotal = 0;
		foreach(ItemModel item in m_selected)
		{
			m_priceTotal += item.GetCoinPrice(true, m_currentShop.TypeShop);
			m_lovePriceTotal += item.GetLovePrice(true, m_currentShop.TypeShop);
		}
        
		MelviFen.Unity.UMovieClipBase clip = guiMovieClip.FindByTag(TXT_MARKET_PRICE_COINS);
		MelviFen.Unity.UMovieClipText text = clip.GetComponentInChildren<MelviFen.Unity.UMovieClipText>();
		text.text = m_priceTotal.ToString();

		clip = guiMovieClip.FindByTag(TXT_MARKET_PRICE_LOVE);
		text = clip.GetComponentInChildren<MelviFen.Unity.UMovieClipText>();
		text.text = m_lovePriceTotal.ToString();

		clip = guiMovieClip.FindByTag(TXT_NUMBER_ITEMS);
		text = clip.GetComponentInChildren<MelviFen.Unity.UMovieClipText>();
		text.text = m_selected.Count.ToString();
	}

	private bool OnOverItem(object obj)
	{
		ItemModel item = obj as ItemModel;
		if(item != null)
		{
			Utils.SetClipText(guiMovieClip, "mc_txt_item_name", item.getDisplayName());
			Utils.SetClipText(guiMovieClip, "mc_txt_item_desc", item.getDisplayDescription());
		}

		return true;
	}
    
    //Generate buttons beforehand, and only show and consider visible those that we need.
    private void PreGenerateAllItemBtn()
    {
		ShopModel shop = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_MARKET);
        
		m_allItemsList = shop.GetItemsSort(true, 0, true, 0, true);
		m_allItemsList = GUIManager.Instance.CheckShopListItem(m_allItemsList, shop.TypeShop);

        if(m_btnItemList != null)
        {
            foreach(BtnItemShop btn in m_btnItemList)
            {
                btn.DestroyBtnItemShop();
            }
    
            m_btnItemList.Clear();
        }

        // The prototype must exist; without it nothing below runs, so m_scroll and the touch area
        // stay unset.
        MelviFen.Unity.UMovieClipBase mc_item_btn = guiMovieClip.FindByTag(BTN_FOOD_BASE + "01");
        if(mc_item_btn == null)
        {
            Debug.LogError("Button not found : '"+BTN_FOOD_BASE + "01'");
            return;
        }
        
        m_scrollLayer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
        
        //Must hide, or we'll possibly get ghost buttons when regeneranting.
        var guiBtns = m_scrollLayer.gameObject.GetComponentsInChildren<GUIButton>(true);
        foreach(var guiBtn in guiBtns)
        {
            guiBtn.Visible = false;
        }
        
        
        m_BtnItemOriginX = mc_item_btn.transform.position.x;
        m_BtnItemOriginY = mc_item_btn.transform.position.y;
        var refRect = new Rect(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);
                
        
        // The static BtnItemShopBase setup is filled in before any BtnItemShop is constructed.
        BtnItemShopBase.SetPopupParent(this);
        BtnItemShopBase.SetBtnParent(m_scrollLayer.transform);
        BtnItemShopBase.SetMCBtnPrototype(mc_item_btn);
        BtnItemShopBase.SetCallBackBtnUp(OnBtnClick);
        BtnItemShopBase.SetCallBackBtnOver(OnOverItem);
        BtnItemShopBase.SetVisibleLimit(m_BtnItemOriginX,m_BtnItemOriginY,BTN_ITEM_WIDTH, BTN_ITEM_HEIGHT, LocalToWorldRect(refRect));
        
        foreach(var iterItemModel in m_allItemsList)
        {
            var btnItemShop = new BtnItemShop(iterItemModel);
            m_btnItemList.Add(btnItemShop);
        }
        
        //Must hide the prototype btn.
        MelviFen.Unity.UMovieClipLayer uc = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
        uc.Visible = false;

		m_originPos = m_scrollLayer.gameObject.transform.localPosition;
        m_scrollLayer.Visible = (m_btnItemList.Count > 0);

		Utils.SetLayerRecursively(m_scrollLayer.gameObject, 18);
		
		InitScissor(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);
		
		m_scroll = new ScrollBar(
			guiMovieClip,
			guiType,
			"scrollbar",
			"btn_arrow_up",
			"btn_arrow_down",
			"slider",
			0,
			0,
			(int)BTN_ITEM_HEIGHT,
			OnCallBackScroll,
            true,
            0.5f);
            
        // Dragging calls MoveLayers directly with a factor of -0.5.
        m_scrollTouchArea = ScrollTouchArea.Create(m_scrollLayer.gameObject, refRect, false, MoveLayers, -0.5f);
    }
    
    private bool OnCallBackScroll(object param)
    {
        int pos = (int) param;

        MoveLayers(pos);

        return true;
    }

    /// <summary>
    /// Despite the parameter name, only x changes: e.g. 260 places the layer 260 units right of
    /// m_originPos.
    /// </summary>
    private void MoveLayers(float _dy)
    {
        MelviFen.Unity.UMovieClipLayer l = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
        Vector3 pos = l.gameObject.transform.localPosition; 
		pos.x = m_originPos.x + _dy;
        l.gameObject.transform.localPosition = pos;
    }

    public override void Update()
    {
		base.Update();
		
        // Only the top popup reacts, and not while the grid is being relaid.
        if (PopupManager.instance.currentPopup != this)
            return;
			
		if (m_isUpdating)
		{
			return;
		}
		
		if(m_scroll != null && Main.Instance.cursor.isMouseOnScreen && !Main.Instance.isCameraInputLocked)
		{
			float dir = Input.GetAxis("Mouse ScrollWheel");
			if (dir != 0.0f)
			{
				// Each wheel notch moves half the scroll increment, at least 1, e.g. an increment
				// of 75 gives 37; scrolling down moves forward.
				int maxScrollOffset = Math.Max(1, m_scroll.getScrollIncrement() / 2);
				m_scroll.doScroll(dir < 0.0f ? maxScrollOffset : -maxScrollOffset);
			}
		}

        foreach(var iterBtnItemShop in m_btnItemList)
        {
            iterBtnItemShop.Update();
        }
    }
    
    
    private void UpdateScrollArea()
    {
        UpdateScrollArea(NB_ROWS_VISIBLE, NB_COLUMNS_VISIBLE, new Vector2(0, -BTN_ITEM_HEIGHT), new Vector2(BTN_ITEM_WIDTH, 0));
    }
	
	private void UpdateScrollArea(int iLineItemVisibleCount, int iScrollItemVisibleCount, Vector2 vItemLineNext, Vector2 vItemScrollNext)
	{
		m_isUpdating = true;
		// The current position is saved and the layer reset to offset 0, so buttons are placed
		// from the origin and the scrollbar is shown at the saved position afterward.
		int iSelectedScrollPos = m_scroll.GetCurrentScrollPos();
		MoveLayers(0);

        // The column step, 130 here, turns column indexes into scroll offsets.
        float fScrollRatio = Mathf.Abs((vItemScrollNext.x!=0)? vItemScrollNext.x: vItemScrollNext.y); //We need the abs.

        int iItemScrollCount = 0;
		Vector2 vItemPos = new Vector2(m_BtnItemOriginX, m_BtnItemOriginY);
		int iItemLineCount = 0;

		m_itemIdScrollPosList.Clear();
        foreach(var iterBtnItemShop in m_btnItemList)
        {
            var encounteredItemModel = iterBtnItemShop.GetItemModel();
			// A second button for an already placed id is skipped before EnableBtn, so its enabled
			// state is left as it was.
			if(m_itemIdScrollPosList.ContainsKey(encounteredItemModel.id))
			{
				continue;
			}
            bool isItemToShow = m_itemToShowList.IndexOf(encounteredItemModel) >=0;
            iterBtnItemShop.EnableBtn(isItemToShow);
            if(!isItemToShow)
            {
                continue;
            }
            
			iterBtnItemShop.SetPosition(vItemPos + ((float)iItemLineCount) * vItemLineNext);
			int popupScrollpos = (int)(iItemScrollCount * fScrollRatio);
			
			m_itemIdScrollPosList.Add(encounteredItemModel.id, popupScrollpos);
			
			iItemLineCount++;
			// With 5 shown items the columns are 0, 0, 1, 1, 2 and their offsets are 0, 0, 130,
			// 130, 260.
			if(iItemLineCount>=iLineItemVisibleCount)
			{
				vItemPos += vItemScrollNext;
				iItemScrollCount++;
				iItemLineCount = 0;
			}
        }
        
        // A partly filled last column still counts, so 5 items make 3 columns and the touch area
        // is 390 wide.
        if(iItemLineCount > 0)
        {
            iItemScrollCount++;                
        }

		if(m_scrollTouchArea != null)
		{
			m_scrollTouchArea.SetSize(iItemScrollCount * fScrollRatio);
			m_scrollTouchArea.SetPos(0);
		}
		
		// Columns beyond the four visible ones give the scroll range, e.g. 6 columns give a range
		// of 260 with a step of 65, and 3 columns clamp to 0.
		iItemScrollCount -= iScrollItemVisibleCount;

		if(iItemScrollCount < 0) iItemScrollCount = 0;
		m_scroll.SetNbElems(0, (int)(iItemScrollCount * fScrollRatio), (int)(fScrollRatio/2), 0);
		
		// Cleared before Show so that Update resumes wheel handling.
		m_isUpdating = false;
		m_scroll.Show(iSelectedScrollPos);
	}
    
    
    /// <summary>
    /// Opens the category of an item from the market list. If the item ends up shown, it becomes
    /// the only selection and the view scrolls to its column, e.g. 260 for the third column.
    /// </summary>
    private void ShowItem(uint _idToShow)
    {
        ItemModel item = ItemModel.GetItemModel(_idToShow);
        if(item != null &&
            m_allItemsList.Contains(item))
        {
            PopupConstants.TypeFood foodType = item.GetFoodType();
            
		    if(foodType == PopupConstants.TypeFood.Special)
		    {
                ShopModel shop = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_MARKET);
                List<ItemModel> itemsToShow = shop.GetItemsSort(true, 0, true, 0, true);
                itemsToShow = Utils.GetFoodTypeFromListItem(itemsToShow, foodType);
			    if(m_itemToShowList == null || !m_itemToShowList.Contains(item))
			    {
				    foodType = item.GetFoodType();
			    }
		    }
            
            ShowShop(foodType);
            
            if(m_itemIdScrollPosList.ContainsKey(_idToShow))
            {
                m_selected.Clear();
                m_selected.Add(item);
                CheckAllBtn();
                UpdateBill();

                int itemScrollVal = m_itemIdScrollPosList[_idToShow];
                m_scroll.Show(itemScrollVal);
				if(m_scrollTouchArea != null)
				{
					m_scrollTouchArea.SetPos(itemScrollVal);
				}
            }
        }
    }
    ///Called when touched, show/hide the scroll.
    public override void ShowScrollArea(bool _visible)
    {
        // Does nothing until PreGenerateAllItemBtn has found the scroll layer.
        if(m_scrollLayer != null)
        {
            m_scrollLayer.Visible = _visible;
        }
    }
}
