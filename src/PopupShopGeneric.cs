/*
 * Runs a shop popup that shows purchasable items as buttons in a two-row grid that scrolls
 * horizontally. The popup also has shop tabs, sub-category tabs, previous/next arrows and a
 * character picture loaded at startup. Subclasses register shops and tab layers through the
 * abstract hooks, and InitPopup then builds one button per item for all registered shops; changing
 * shop or sub-category only chooses which of those buttons are enabled and where they sit. Data
 * flows from SetShop, which computes the shop's item list, to ShowSubCatIdx, which filters it and
 * picks the highlighted tab, to UpdateScrollArea, which lays out the buttons and sizes the scroll
 * bar and touch area. Tab highlighting is applied later in Update, and the shop type and bought
 * item id are kept in an array handed to Main so a reopened popup can return to the same item.
 */
using System;
using System.Collections.Generic;
using MelviFen.Unity;
using UnityEngine;
using System.Linq;

public abstract class PopupShopGeneric : PopupShopBase
{
    protected PlayerModel m_playerModel;
    /// <summary>
    /// Set while UpdateScrollArea rebuilds the layout, so Update skips wheel scrolling and
    /// per-button updates until the rebuild is finished.
    /// </summary>
    private bool m_isUpdating = false;
    /// <summary>
    /// Local position of the scroll layer, captured once the buttons exist; MoveLayers offsets from
    /// it, so an offset of 0 always puts the layer back here.
    /// </summary>
    private Vector3 m_originPos = Vector3.zero;
    
    private List<BtnFurnitureShop> m_btnItemList = new List<BtnFurnitureShop>();              //liste des btn furniture en cours
    private List<BtnFurnitureShop> m_displayedBtnItemList = new List<BtnFurnitureShop>();       //liste des btn furniture avec element affichés
    /// <summary>
    /// Item id to the scroll offset of the column that holds it; rebuilt by UpdateScrollArea and
    /// read by ShowItem to bring an item into view.
    /// </summary>
    private Dictionary<uint, int> m_itemIdScrollPosList = new Dictionary<uint, int>();
    private ScrollBar m_scroll;
    private ScrollTouchArea m_scrollTouchArea;
    private UMovieClipLayer m_scrollLayer;
    /// <summary>
    /// Items of every registered shop after the GUIManager filter; ShowItem only accepts ids whose
    /// model is in this list.
    /// </summary>
    private List<ItemModel> m_allItemsList;
    /// <summary>
    /// World position of the template item button; every grid position is computed from this
    /// origin.
    /// </summary>
    private float m_BtnItemOriginY;
    private float m_BtnItemOriginX;
    protected uint m_idToShow;
    /// <summary>
    /// Items of the current shop, or all shops merged for SHOP_NONE; it is null until the first
    /// SetShop, which lets that first call through the early return.
    /// </summary>
    protected List<ItemModel> m_ItemShopList;
    /// <summary>
    /// Subset for the chosen sub-category; UpdateScrollArea enables only the buttons whose item is
    /// in it.
    /// </summary>
    protected List<ItemModel> m_ItemDisplayedList = new List<ItemModel>();
    protected GameObject m_planePnj = null;
    protected ShopModel m_currentShop = null;
    protected ShopModel.TYPE_SHOP2 m_currentShopType = ShopModel.TYPE_SHOP2.SHOP_NONE;
    protected string m_currentBtnLayer = null;
    
    protected List<GUIButton> m_btnTabList = new List<GUIButton>();
    protected GUIButton m_btnAllSubCat = null;
    protected string m_currentBtnTabNameSelected = null;
    /// <summary>
    /// Dirty flag: tab toggles are applied by ManageBtnTabSelection on the next Update rather than
    /// at once.
    /// </summary>
    protected bool m_bUpdateBtnTabSelection = false;
    protected List<GUIButton> m_btnShopArrowList = new List<GUIButton>();
    
    protected List<ShopModel.TYPE_SHOP2> m_ShopList = new List<ShopModel.TYPE_SHOP2>();
    protected Dictionary<ShopModel.TYPE_SHOP2, string> m_ShopBtnLayerDico = new Dictionary<ShopModel.TYPE_SHOP2, string>();
    /// <summary>
    /// Tab layer name to the names of the buttons inside it; ShowSubCatIdx uses it to find the tab
    /// matching a sub-category index.
    /// </summary>
    protected Dictionary<string, List<string>> m_BtnLayerBtnDico = new Dictionary<string, List<string>>();
    
    protected Dictionary<string, int> m_BtnSubCatIdxList = new Dictionary<string, int>();
    protected Dictionary<string, ShopModel.TYPE_SHOP2> m_BtnShopTypeList = new Dictionary<string, ShopModel.TYPE_SHOP2>();
    
    protected UMovieClip m_mcShopDotSelector = null;
    
    protected ItemModel m_selected = null;
    /// <summary>
    /// Slot 0 holds the shop type and slot 1 the bought item id; all slots start at -1 and the
    /// array is handed to Main as the reopen path.
    /// </summary>
    protected int[] m_pathToReopen;
    
    public PopupShopGeneric(GUIManager.GUI_ELEM_TYPE _guiElemType) : base(_guiElemType) {}
    
    protected abstract string GetGameobjectName();
    protected abstract string GetPopupTile();
    protected abstract string GetAssetName();
    protected abstract string GetShopName(ShopModel.TYPE_SHOP2 _shop);
    protected abstract void InitShopLayers();
    protected abstract void InitBtnLayers(GUIButton[] btnsLayer);
    protected abstract string GetPnjAssetName();
    
    private const PopupBase.ScrollOrientation SCROLL_ORIENTATION = PopupBase.ScrollOrientation.Horizontal;
    private const bool SCROLL_TOUCH = true;
    private const float SCROLL_MARGIN = 2.0f;
    /// <summary>
    /// The grid is two buttons high; UpdateScrollArea subtracts NB_COLUMNS_VISIBLE columns from the
    /// column count to get the scrollable range.
    /// </summary>
    private const int NB_ROWS_VISIBLE = 2;
    private const int NB_COLUMNS_VISIBLE = 6;
    private const float BTN_ITEM_WIDTH = 114.0f;
    private const float BTN_ITEM_HEIGHT = 135.0f;
    private const float BTN_ITEM_MARGIN = 0.0f;
    private const float SCISSOR_X = -283;
    private const float SCISSOR_Y = -136 + 14;
    private const float SCISSOR_WIDTH = 692.0f;
    private const float SCISSOR_HEIGHT = 272.0f;
    
    private const string TAG_LAYER_SCROLL_ROOT = "layer_btn_item_shop";
    private const string MC_TXT_TITLE = "mc_txt_title_furniture";
    private const string TXT_CATEGORY_NAME = "mc_txt_shop_category";
    private const string MC_CATEGORY_DOTS = "mc_dots_list";
    private const string BTN_SHOP_PREV = "btn_arrow_previous";
    private const string BTN_SHOP_NEXT = "btn_arrow_next";
    
    protected const string MC_DOTS_LIST = "mc_dots_list";
    
    protected const string LAYER_CATEGORY_ZONE = "layer_category_zone";
    protected const string LAYER_DOTS = "layer_dots";
    protected const string LAYER_BTN_ALL = "layer_btn_all";
    protected const string LAYER_BTN_BUILD = "layer_btn_build";
    protected const string LAYER_BTN_HOBBY = "layer_btn_hobby";
    protected const string LAYER_BTN_DECORATION = "layer_btn_decoration";
    protected const string LAYER_BTN_LIVINGROOM = "layer_btn_livingroom";
    protected const string LAYER_BTN_BATHROOM = "layer_btn_bathroom";
    protected const string LAYER_BTN_BEDROOM = "layer_btn_bedroom";
    protected const string LAYER_BTN_KITCHEN = "layer_btn_kitchen";
    
    /// <summary>
    /// Candidate tab layers scanned by InitButtons and SetActiveBtnLayer; layers absent from the
    /// asset are skipped.
    /// </summary>
    public static readonly string[] LAYER_BTN_TAB = new string[] {LAYER_BTN_BUILD, LAYER_BTN_HOBBY, LAYER_BTN_DECORATION, LAYER_BTN_LIVINGROOM, LAYER_BTN_BATHROOM, LAYER_BTN_BEDROOM, LAYER_BTN_KITCHEN};
    
    private const string BTN_SUBCAT_ALL = "btn_all";
    
    private const string BTN_CLOSE = "btn_close";
    
    private const int NUMBER_OF_ITEMS = 15;
    
    private const string BTN_INFO_BASE = "btn_info_";
    private const string BTN_ITEM_NAME = "btn_item_shop";
    
    protected static readonly Color TXT_COLOR = new Color32(255, 255, 255, 255);
    
    private const string LAYER_LOVE_POINT = "layer_love_point";
    private const string LAYER_COINS = "layer_coin_icone";
    private const string LAYER_SKILL = "layer_skill_icon";
    private const string LAYER_XP_ICON = "layer_xp_icon";
    
    private const string LAYER_FREE = "layer_free";
    private const string HOLDER_ITEM = "content_shop";
    private const string MC_LVL_TXT = "txt_nbr_xp";
    private const string PRICE_TXT_TAG = "txt_nbr_price_item";
    #region Interface
    /// <summary>
    /// Reparents the popup and records the item to open on (0 for none). It resets every
    /// reopen-path slot to -1 and starts loading the asset, embedded first and then remote.
    /// </summary>
    public void InitPopupShopGeneric(Transform _parent , uint _idModelToShow = 0)
    {
        gameObject.name = GetGameobjectName();
        
        gameObject.transform.parent = _parent;
        gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;
        m_pathToReopen = new int[3];
        m_idToShow = _idModelToShow;
        for (int i=0; i< m_pathToReopen.Length; i++)
            m_pathToReopen[i] = -1;
        LoadPopupAsset("popup_shop/", GetAssetName(), LoadMode.EmbeddedThenRemote);
    }

    /// <summary>
    /// Shows or hides the category text, arrows, category zone and dots together. It relies on
    /// InitButtons having already collected the arrow buttons. The dots clip is stopped so it holds
    /// the state SetShopDotSelectorIdx gives it.
    /// </summary>
    protected void InitShopSelector()
    {
        var txtCategory = guiMovieClip.FindByTag(TXT_CATEGORY_NAME);
        if(txtCategory != null)
            txtCategory.Visible = IsShopSelectorVisible();
        foreach(var btnArrow in m_btnShopArrowList)
            btnArrow.Visible = IsShopSelectorVisible();
        var layerCategory = guiMovieClip.GetLayer(LAYER_CATEGORY_ZONE);
        if(layerCategory != null)
            layerCategory.Visible = IsShopSelectorVisible();
        var layerDots = guiMovieClip.GetLayer(LAYER_DOTS);
        if(layerDots != null)
            layerDots.Visible = IsShopSelectorVisible();
        m_mcShopDotSelector = guiMovieClip.FindByTag(MC_DOTS_LIST) as UMovieClip;
        if(m_mcShopDotSelector != null)
            m_mcShopDotSelector.Stop();
    }
    
    #endregion
    
    #region Getters

    /// <summary>
    /// Returns the first registered shop; with none registered it returns SHOP_NONE, which SetShop
    /// treats as the merged view of all shops.
    /// </summary>
    protected ShopModel.TYPE_SHOP2 GetDefaultShop()
    {
        if(m_ShopList.Count > 0)
            return m_ShopList[0];
        return ShopModel.TYPE_SHOP2.SHOP_NONE;
    }

    protected virtual bool IsShopSelectorVisible()
    {
        return true;
    }
    #endregion

    /// <summary>
    /// Creates the character plane inactive under the placeholder tag and starts the texture load;
    /// LoadedPnj finishes the mesh and activates the plane.
    /// </summary>
    private void InitPnj()
    {
        m_planePnj = new GameObject("pnj");
        m_planePnj.transform.parent = guiMovieClip.FindByTag(GetPnjPlaceholderTag()).transform;
        m_planePnj.layer = 11;     //on le met sur le layer popup de la gui pour pas avoir d'ombre ni de scale dessus
        m_planePnj.transform.localPosition = Vector3.zero;

        m_planePnj.AddComponent<MeshRenderer>();
        m_planePnj.renderer.material.shader = Shader.Find("Unlit/Transparent");

        m_planePnj.SetActive(false);


        ObjectLoader objLoader = gameObject.AddComponent<ObjectLoader>();
        objLoader.SetParams(ObjectFactory.instance.GetTexturePng("pnj/android/", GetPnjAssetName()), string.Empty, typeof(Texture), new CallBackLoad(LoadedPnj));
    }

    /// <summary>
    /// Builds a square plane whose size is half the larger texture side, then stretches it by the
    /// aspect ratio. For example, a 512×256 texture gives a plane of size 256 scaled to (2,1,1).
    /// The plane stays inactive until this point, so an untextured quad is never drawn.
    /// </summary>
    private void LoadedPnj(ObjectLoader _loader)
    {
        Texture2D pnjTexture = _loader.TextureNonReadable;
        
        MeshFilter meshFilter = m_planePnj.AddComponent<MeshFilter>();
        meshFilter.mesh = ObjectFactory.instance.createPlane(Mathf.Max(pnjTexture.height, pnjTexture.width)/2);

        m_planePnj.renderer.material.SetTexture("_MainTex", pnjTexture);
        float width = pnjTexture.width;
        float height = pnjTexture.height;

        m_planePnj.transform.localScale = new Vector3(width/height, 1, 1);

        m_planePnj.SetActive(true);
    }
    
    public override void Show()
    {
        base.Show();
    }
    
    /// <summary>
    /// Order matters here. m_ShopList must already be filled when PreGenerateAllItemBtn runs, since
    /// buttons are made only for those shops. That call also creates the scroll bar, which
    /// InitFirstDisplay needs through UpdateScrollArea.
    /// </summary>
    protected override void InitPopup()
    {
        m_playerModel = Main.Instance.Player;
        
        Utils.SetLayerRecursively(gameObject, 11);
        
        Utils.SetClipText(guiMovieClip, MC_TXT_TITLE, GetPopupTile());
        
        InitShopLayers();
        InitButtons();
        InitShopSelector();
        
        InitPnj();
        
        InitMoneyInfos();
        
        PreGenerateAllItemBtn();
        
        // Footer buttons for the shops, with this popup's own entry greyed out.
        new PopupShopFooterShower(guiMovieClip) {
            shopsToGreyOut = { GetGameobjectName () }
        }.InitButtons ();
        
        InitFirstDisplay();
    }
    
    /// <summary>
    /// Picks the opening view in priority order: an explicit id, then an id GUIManager proposes for
    /// these shops, then the saved path if Main names this popup for reopening, and finally the
    /// default shop. The path is cleared afterwards, so it applies to one opening only.
    /// </summary>
    protected void InitFirstDisplay()
    {
        if(m_idToShow == 0)
            GUIManager.Instance.GetItemToShowInShop(m_ShopList, ref m_idToShow);
        
        if(m_idToShow > 0)
        {
            ShowItem(m_idToShow);
            m_idToShow = 0;
        }
        else
        {
            if(Main.Instance.popupToReopen == GetGameobjectName() && Main.Instance.popupPath != null)
            {
                // Slot 0 is the shop type and slot 1 the item id, as written by SetShop and
                // BuyItem.
                SetShop((ShopModel.TYPE_SHOP2)Main.Instance.popupPath[0]);
                ShowItem((uint)Main.Instance.popupPath[1]);
            }
            else
            {
                SetShop(GetDefaultShop());
            }
        }
        Main.Instance.popupPath = null;
    }
    
    /// <summary>
    /// GameObject.Destroy takes effect at the end of the frame, so the lookup below still finds the
    /// ObjectLoader and can stop a pending character texture load.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();

        GameObject.Destroy(gameObject);
        StopAllCoroutines();
        if (gameObject != null)
        {
            ObjectLoader loader = gameObject.GetComponent<ObjectLoader>();
            if (loader != null)
            {
                loader.Stop();
            }
        }
    }
    
    protected virtual bool IsBtnAllVisible()
    {
        return true;
    }
    
    /// <summary>
    /// For each tab layer present, records its button names and hands the buttons to the subclass.
    /// It then wires the close button, the two shop arrows and btn_all, found by name anywhere in
    /// the popup.
    /// </summary>
    private void InitButtons()
    {
        foreach(var btnLayerName in LAYER_BTN_TAB)
        {
            var btnLayer = guiMovieClip.GetLayer(btnLayerName);
            if(btnLayer != null)
            {
                m_BtnLayerBtnDico.Add(btnLayerName, new List<string>());
                var btnsLayer = btnLayer.GetComponentsInChildren<GUIButton>(true);
                foreach(var layerBtn in btnsLayer)
                    m_BtnLayerBtnDico[btnLayerName].Add(layerBtn.buttonName);
                InitBtnLayers(btnsLayer);
            }
        }
        var btnList =  guiMovieClip.GetComponentsInChildren<GUIButton>(true);
        foreach(var btn in btnList)
        {
            switch(btn.buttonName)
            {
                case (BTN_CLOSE):
                    btn.SetCallBack(guiType, OnClose);
                    break;
                    
                case (BTN_SHOP_PREV):
                    m_btnShopArrowList.Add(btn);
                    btn.SetCallBack(guiType, OnChangeShop);
                    // The arrow's parameter is the step OnChangeShop receives: -1 for previous, 1
                    // for next.
                    btn.Param(-1);
                    break;
                    
                case (BTN_SHOP_NEXT):
                    m_btnShopArrowList.Add(btn);
                    btn.SetCallBack(guiType, OnChangeShop);
                    btn.Param(1);
                    break;
                case (BTN_SUBCAT_ALL) :
                    m_btnAllSubCat = btn;
                    InitSubCatBtn(btn);
                    m_btnAllSubCat.Visible = IsBtnAllVisible();
                    break;
                default :
                    break;
            }
        }
        
        var layerInfoItem = guiMovieClip.GetLayer("layer_btn_info_item");
        if(layerInfoItem != null)
            layerInfoItem.Visible = false;
    }
    
    /// <summary>
    /// Clearing the reopen target and path makes the next opening start from the default view
    /// instead of the last purchase.
    /// </summary>
    private bool OnClose(object obj)
    {
        Main.Instance.SetPopupToReopen(string.Empty);
        Main.Instance.popupPath = null;
        ClosePopup();
        return (true);
    }
    
    /// <summary>
    /// Destroys every pre-generated item button and releases the shared BtnItemShopBase setup
    /// before the base close. The list is cleared, so a second call has no buttons left to destroy.
    /// </summary>
    public override void ClosePopup()
    {
        if(m_btnItemList != null)
        {
            foreach(BtnFurnitureShop _btnShop in m_btnItemList)
            {
                _btnShop.DestroyBtnItemShop();
            }
            m_btnItemList.Clear();
        }
        BtnItemShopBase.Release();
        base.ClosePopup();
    }

    #region BtnTabclick

    /// <summary>
    /// Only records the name and raises the dirty flag. Choosing btn_all is ignored while that
    /// button is hidden, which keeps the previous selection.
    /// </summary>
    protected void SetBtnTabSelected(string _btnName)
    {
        if(_btnName != BTN_SUBCAT_ALL || IsBtnAllVisible())
        {
            m_currentBtnTabNameSelected = _btnName;
            m_bUpdateBtnTabSelection = true;
        }
    }
    
    /// <summary>
    /// The parameter is the button's own name, set in InitShopBtn. Names not mapped to a shop
    /// change only the highlighted tab.
    /// </summary>
    protected bool OnBtnShowShop(object _obj)
    {
        string _btnName = (string)_obj;
        SetBtnTabSelected(_btnName);
        if(m_BtnShopTypeList.ContainsKey(_btnName))
            SetShop(m_BtnShopTypeList[_btnName]);
        return (false);
    }
    
    protected void SetShop(ShopModel.TYPE_SHOP2 _typeShop)
    {
        // Skipped when this shop is already shown, except before the first call: m_ItemShopList is
        // still null then, so an initial SetShop(SHOP_NONE) still builds the view.
        if(m_currentShopType == _typeShop && m_ItemShopList != null)
            return;
        m_currentShopType = _typeShop;
        
        // Highlights the first tab button mapped to this shop type.
        foreach(var _btnNameToTabBtn in m_BtnShopTypeList)
        {
            if(_btnNameToTabBtn.Value == m_currentShopType)
            {
                SetBtnTabSelected(_btnNameToTabBtn.Key);
                break;
            }
        }
        if(m_ShopBtnLayerDico.ContainsKey(m_currentShopType))
            SetActiveBtnLayer(m_ShopBtnLayerDico[m_currentShopType]);
        
        //Save the current selected path
        m_pathToReopen[0] = (int)m_currentShopType;
        
        
        ShopModel _curShopModel = null;
        // SHOP_NONE has no ShopModel, so m_currentShop stays null and ShowSubCatIdx falls back to
        // the merged list.
        if(_typeShop != ShopModel.TYPE_SHOP2.SHOP_NONE)
            _curShopModel = ShopModel.GetShop(_typeShop);
        
        m_currentShop = _curShopModel;
        
        m_ItemShopList = ComputeItemShopList(m_currentShopType);
        
        SetShopTxt(GetShopName(m_currentShopType));
        
        // Resets to sub-category 0, which also rebuilds the scroll area, then moves the dots to
        // the shop's index.
        ShowSubCatIdx(0);
        
        SetShopDotSelectorIdx(GetCurrentShopIdx());
    }


    /// <summary>
    /// For a real shop, returns its sorted items filtered by GUIManager. For SHOP_NONE,
    /// concatenates that result for every registered shop and sorts it again. Inner calls pass
    /// false, so a SHOP_NONE entry in m_ShopList cannot recurse, and an unknown shop yields an
    /// empty list.
    /// </summary>
    List<ItemModel> ComputeItemShopList(ShopModel.TYPE_SHOP2 _shopType, bool _manageAllShops = true)
    {
        List<ItemModel> computedList = new List<ItemModel>();
        ShopModel _curShopModel = ShopModel.GetShop(_shopType);
        if(_curShopModel != null && _shopType != ShopModel.TYPE_SHOP2.SHOP_NONE)
        {
            computedList = _curShopModel.GetItemsSort();
            computedList = GUIManager.Instance.CheckShopListItem(computedList, _shopType);
        }
        else if(_manageAllShops && _shopType == ShopModel.TYPE_SHOP2.SHOP_NONE)
        {
            foreach(var _shop in m_ShopList)
            {
                computedList.AddRange(ComputeItemShopList(_shop, false));
            }
            computedList = ShopModel.sortItems(computedList);
        }
        return (computedList);
    }
    
    /// <summary>
    /// Writes the name as the text id of every text clip under the category tag and forces them to
    /// TXT_COLOR.
    /// </summary>
    protected void SetShopTxt(string _name)
    {
        var txtCategory = guiMovieClip.FindByTag(TXT_CATEGORY_NAME);
        var textsTxt = txtCategory.GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true);
        foreach(var _txt in textsTxt)
        {
            _txt.textId = _name;
            _txt.color = TXT_COLOR;
        }
    }
    #endregion
    
    #region ButtonBehavior
    protected virtual bool OnClickItem(object _obj)
    {
        return (BuyItem(_obj));
    }

    /// <summary>
    /// Hovering fills the name and description fields; a non-item parameter leaves them unchanged.
    /// </summary>
    private bool OnOverItem(object obj)
    {
        ItemModel _item = obj as ItemModel;
        if(_item != null)
        {
            Utils.SetClipText(guiMovieClip, "mc_txt_item_name", _item.getDisplayName());
            Utils.SetClipText(guiMovieClip, "mc_txt_item_desc", _item.getDisplayDescription());
        }
        return (true);
    }

    protected bool BuyItem(object _obj)
    {
        ItemModel _item = _obj as ItemModel;
        m_pathToReopen[1] = (int)(_item.id);
        // Main keeps this array itself, so slot 0 set by SetShop and slot 1 set here form the path
        // InitFirstDisplay reads back.
        Main.Instance.popupPath = m_pathToReopen;
        ShopModel.TYPE_SHOP2 _type = m_currentShopType;
        // In the merged view the type comes from the shop owning the item; if no shop is found,
        // SHOP_NONE is passed on.
        if(_type == ShopModel.TYPE_SHOP2.SHOP_NONE)
        {
            var shopOfItem = ShopModel.GetShopItem(_item.id);
            if(shopOfItem != null)
                _type = shopOfItem.TypeShop;
        }
        Main.Instance.BuyItem(_item, _type);
        ClosePopup();
        return (true);
    }
    #endregion
    
    private void UpdateBtnTabSelection(bool _updateNow= false)
    {
        m_bUpdateBtnTabSelection = true;
        if(_updateNow)
            ManageBtnTabSelection();
    }
    
    /// <summary>
    /// Turns on only the tab whose name matches the recorded selection and turns all the others
    /// off, then clears the flag.
    /// </summary>
    private void ManageBtnTabSelection()
    {
        if(m_bUpdateBtnTabSelection && m_btnTabList != null)
        {
            foreach(var _btn in m_btnTabList)
            {
                if(_btn.buttonName != m_currentBtnTabNameSelected)
                    _btn.ToggleOff();
                else
                    _btn.ToggleOn();
            }
            m_bUpdateBtnTabSelection = false;
        }
    }
    
    #region Update
    public override void Update()
    {
        base.Update();
        
        // Tab toggles are applied even when another popup is on top; wheel scrolling and button
        // updates below run only for the current popup.
        ManageBtnTabSelection();
        
        if(PopupManager.instance.currentPopup != this)
            return;
        
        if (m_isUpdating)
            return;
        
        if (m_scroll != null && Main.Instance.cursor.isMouseOnScreen && !Main.Instance.isCameraInputLocked)
        {
            float delta = Input.GetAxis("Mouse ScrollWheel");
            if(delta != 0)
            {
                // A wheel notch moves half the scroll increment, at least 1; a negative delta
                // (wheel down) scrolls forward.
                int increment = System.Math.Max(1, m_scroll.getScrollIncrement() / 2);
                m_scroll.doScroll(delta < 0 ? increment : -increment);
            }
        }
        
        for (int i = 0, c = m_displayedBtnItemList.Count; i < c; i++)
            m_displayedBtnItemList[i].Update();
    }

    #endregion
    
    /// <summary>
    /// Makes only the named tab layer visible; HideBtnLayers passes an empty name, which matches no
    /// layer and hides them all.
    /// </summary>
    protected void SetActiveBtnLayer(string _btnLayer)
    {
        if(m_currentBtnLayer == _btnLayer)
            return;
        m_currentBtnLayer = _btnLayer;
        foreach(var btnLayerName in LAYER_BTN_TAB)
        {
            var btnLayer = guiMovieClip.GetLayer(btnLayerName);
            if(btnLayer != null)
                btnLayer.Visible = (m_currentBtnLayer == btnLayerName);
        }
    }
    
    protected void HideBtnLayers()
    {
        SetActiveBtnLayer(string.Empty);
    }
    
    protected string GetPnjPlaceholderTag()
    {
        return "pnj_popup_furniture_01";
    }

    /// <summary>
    /// Registers a shop tab: the button becomes togglable, joins the tab list, and its clicks pass
    /// its name to OnBtnShowShop. A duplicate button name throws, because Dictionary.Add rejects an
    /// existing key.
    /// </summary>
    protected void InitShopBtn(GUIButton _shopBtn, ShopModel.TYPE_SHOP2 _shopType)
    {
        if(_shopBtn == null)
            return;
        
        m_btnTabList.Add(_shopBtn);
        m_BtnShopTypeList.Add(_shopBtn.buttonName, _shopType);
        _shopBtn.SetCallBack(guiType, OnBtnShowShop);
        _shopBtn.Param(_shopBtn.buttonName);
        _shopBtn.togglable = true;
    }
    
    /// <summary>
    /// Same as InitShopBtn, but a click goes to OnShowSubCat and no shop type is stored.
    /// </summary>
    protected void InitSubCatBtn(GUIButton _subCatBtn)
    {
        if(_subCatBtn == null)
            return;
        
        m_btnTabList.Add(_subCatBtn);
        _subCatBtn.SetCallBack(guiType, OnShowSubCat);
        _subCatBtn.Param(_subCatBtn.buttonName);
        _subCatBtn.togglable = true;
    }

    /// <summary>
    /// Inserts or overwrites, so re-registering a name updates its index.
    /// </summary>
    protected void AddBtnSubCatIdx(string _subCatBtnName, int _catIdx)
    {
        if(!m_BtnSubCatIdxList.ContainsKey(_subCatBtnName))
            m_BtnSubCatIdxList.Add(_subCatBtnName, _catIdx);
        else
            m_BtnSubCatIdxList[_subCatBtnName] = _catIdx;
    }
    
    /// <summary>
    /// A null parameter means btn_all; a name with no registered index shows the whole current shop
    /// (index -1).
    /// </summary>
    protected bool OnShowSubCat(object _btnNameparam = null)
    {
        string _btnName = BTN_SUBCAT_ALL;
        if(_btnNameparam != null)
            _btnName = (string)_btnNameparam;
        
        SetBtnTabSelected(_btnName);
        
        if(m_BtnSubCatIdxList.ContainsKey(_btnName))
            ShowSubCatIdx(m_BtnSubCatIdxList[_btnName]);
        else
            ShowSubCatIdx(-1);
        
        return true;
    }
    
    /// <summary>
    /// The dots clip's state is the shop index, stopped so it does not animate past it.
    /// </summary>
    protected void SetShopDotSelectorIdx(int _dotIdx)
    {
        if(m_mcShopDotSelector != null)
        {
            m_mcShopDotSelector.SetState(_dotIdx);
            m_mcShopDotSelector.Stop();
        }
    }
    
    /// <summary>
    /// With a ShopModel, an index of 0 or more filters by sheet and -1 takes everything. Without
    /// one (SHOP_NONE), the merged list is copied.
    /// </summary>
    protected void ShowSubCatIdx(int _subCatIdx)
    {
        if(m_currentShop != null)
        {
            if(_subCatIdx >= 0)
                m_ItemDisplayedList = m_currentShop.GetItemsSort(false, _subCatIdx);
            else
                m_ItemDisplayedList = m_currentShop.GetItemsSort();
        }
        else
        {
            m_ItemDisplayedList = new List<ItemModel>(m_ItemShopList);
        }

        // Searches the visible tab layer for a button bound to this index. If no button matches,
        // or no layer is active, btn_all is highlighted instead.
        if(m_currentBtnLayer != null && m_BtnLayerBtnDico.ContainsKey(m_currentBtnLayer))
        {
            string newSelection = string.Empty;
            List<string> btnNamesInLayer = m_BtnLayerBtnDico[m_currentBtnLayer];
            bool bFound = false;
            foreach(var btnNameInLayer in btnNamesInLayer)
            {
                if(m_BtnSubCatIdxList.ContainsKey(btnNameInLayer) && m_BtnSubCatIdxList[btnNameInLayer] == _subCatIdx)
                {
                    bFound = true;
                    SetBtnTabSelected(btnNameInLayer);
                    break;
                }
            }
            if(!bFound)
                SetBtnTabSelected(BTN_SUBCAT_ALL);
        }
        else
        {
            SetBtnTabSelected(BTN_SUBCAT_ALL);
        }
        
        UpdateScrollArea();
    }

    /// <summary>
    /// Call order fixes the order of the arrow cycle, the dots and the default shop; each type may
    /// be added only once, or Dictionary.Add throws.
    /// </summary>
    protected void AddShop(ShopModel.TYPE_SHOP2 _shopType, string _layerBtn)
    {
        m_ShopBtnLayerDico.Add(_shopType, _layerBtn);
        m_ShopList.Add(_shopType);
    }

    /// <summary>
    /// Steps through m_ShopList and wraps at both ends. If the current type is not registered, it
    /// jumps to the first shop whatever the step.
    /// </summary>
    protected bool OnChangeShop(object _param)
    {
        if(m_ShopList.Count == 0)
            return true;
        int increment = 0;
        if(_param != null)
            increment = (int)_param;
        int curIdx = GetCurrentShopIdx();
        int newIdx = 0;
        if(curIdx >= 0)
            newIdx = curIdx + increment;
        // With 3 shops, index 0 and step -1 gives -1, which wraps to 2; index 2 and step 1 gives
        // 3, which wraps to 0.
        if(newIdx < 0)
            newIdx = m_ShopList.Count - 1;
        else if(newIdx >= m_ShopList.Count)
            newIdx = 0;
        
        SetShop(m_ShopList[newIdx]);
        return true;
    }
    
    /// <summary>
    /// Returns 0 when no shop is registered, and -1 when the current type, such as SHOP_NONE, is
    /// not in the list.
    /// </summary>
    protected int GetCurrentShopIdx()
    {
        int idx = 0;
        if(m_ShopList.Count > 0)
            idx = m_ShopList.IndexOf(m_currentShopType);
        return idx;
    }

    /// <summary>
    /// Builds every item button once, for all registered shops, and then sets up scissoring, the
    /// scroll bar and the touch drag area. Later shop or sub-category changes only enable, disable
    /// and move these buttons.
    /// </summary>
    private void PreGenerateAllItemBtn()
    {
        m_allItemsList = new List<ItemModel>();
        foreach(var shop in m_ShopList)
        {
            ShopModel shopModel = ShopModel.GetShop(shop);
            if(shopModel != null)
                m_allItemsList.AddRange(GUIManager.Instance.CheckShopListItem(shopModel.GetItemsSort(), shop));
        }
        SleepConsequenceModel.ComputeSleepFrequencyStageGap (m_allItemsList, Main.Instance.Player.level);
        
        //destroy de tous les boutons dans la liste
        if(m_btnItemList != null)
        {
            foreach(BtnFurnitureShop btn in m_btnItemList)
            {
                btn.DestroyBtnItemShop();
            }
            m_btnItemList.Clear();
        }

        UMovieClipBase buttonPrototype = guiMovieClip.FindByTag(BTN_ITEM_NAME);
        if(buttonPrototype == null)
        {
            Debug.LogError("Button not found : 'btn_item_shop'");
            return;
        }

        m_scrollLayer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
        // Template buttons already in the scroll layer are hidden, so only generated buttons
        // appear.
        GUIButton[] btnsInLayer = m_scrollLayer.GetComponentsInChildren<GUIButton>(true);
        foreach(GUIButton b in btnsInLayer)
            b.Visible = false;
        
        m_BtnItemOriginX = buttonPrototype.transform.position.x;
        m_BtnItemOriginY = buttonPrototype.transform.position.y;
        
        Rect r = new Rect(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);
        
        // All shared BtnItemShopBase settings are set before any BtnFurnitureShop is constructed.
        BtnItemShopBase.SetPopupParent(this);
        BtnItemShopBase.SetBtnParent(m_scrollLayer.transform);
        BtnItemShopBase.SetMCBtnPrototype(buttonPrototype);
        BtnItemShopBase.SetCallBackBtnUp(OnClickItem);
        BtnItemShopBase.SetCallBackBtnOver(OnOverItem);
        // Visible limits use the template origin and button size plus the scissor rectangle
        // converted to world space.
        BtnItemShopBase.SetVisibleLimit(m_BtnItemOriginX, m_BtnItemOriginY,
                                        BTN_ITEM_WIDTH, BTN_ITEM_HEIGHT,
                                        LocalToWorldRect(new Rect(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT)));
        
        // One button per list entry; an item listed by two shops gets two buttons.
        for(int i=0; i < m_allItemsList.Count; ++i)
        {
            ItemModel item = m_allItemsList[i];
            BtnFurnitureShop btn = new BtnFurnitureShop(item);
            m_btnItemList.Add(btn);
        }
        
        var buttonLayer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
        buttonLayer.Visible = false;
        m_originPos = m_scrollLayer.gameObject.transform.localPosition;
        // The layer ends up visible only when at least one button was created.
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
                                 new CallBackBtnMethod(OnCallBackScroll),
                                 true,
                                 0.5f);
        // Dragging the touch area calls MoveLayers with a factor of -0.5.
        m_scrollTouchArea = ScrollTouchArea.Create(m_scrollLayer.gameObject, r, false, MoveLayers, -0.5f);
    }
    
    /// <summary>
    /// The scroll bar reports a horizontal offset in pixels, passed straight to MoveLayers.
    /// </summary>
    private bool OnCallBackScroll(object param)
    {
        int dy = (int)param;
        MoveLayers(dy);
        return (true);
    }

    /// <summary>
    /// Sets x to origin plus the offset rather than adding to the current position, so repeated
    /// calls with the same value do not drift.
    /// </summary>
    private void MoveLayers(float _dy)
    {
        var buttonLayer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
        Vector3 vPosLayer = buttonLayer.gameObject.transform.localPosition;
        vPosLayer.x = m_originPos.x + _dy;
        buttonLayer.gameObject.transform.localPosition = vPosLayer;
    }

    private void UpdateScrollArea()
    {
        // Two rows per column; each next row is 135 lower and each next column 114 to the right.
        UpdateScrollArea(NB_ROWS_VISIBLE, NB_COLUMNS_VISIBLE, new Vector2(0.0f, -BTN_ITEM_HEIGHT), new Vector2(BTN_ITEM_WIDTH, 0.0f));
    }

    /// <summary>
    /// Matches displayed items to buttons, disables the rest, places the matches column by column,
    /// records each item's scroll offset, then sizes the touch area and scroll bar. The layer is
    /// reset to offset 0 first, so positions are computed from the origin.
    /// </summary>
    private void UpdateScrollArea(int iLineItemVisibleCount, int iScrollItemVisibleCount,
                                  Vector2 vItemLineNext, Vector2 vItemScrollNext)
    {
        m_isUpdating = true;
        
        MoveLayers(0.0f);
        
        m_displayedBtnItemList.Clear();
        
        List<BtnFurnitureShop> listTmp = new List<BtnFurnitureShop>();
        listTmp.AddRange(m_btnItemList);
        
        if(m_ItemDisplayedList != null)
        {
            // Distinct keeps each model once, so an item listed twice does not claim two buttons.
            m_ItemDisplayedList = m_ItemDisplayedList.Distinct().ToList();
            foreach(ItemModel _toShow in m_ItemDisplayedList)
            {
                if(_toShow != null)
                {
                    // A matched button leaves the pool, so one button serves one item; buttons
                    // still in the pool are disabled below.
                    for(int i=listTmp.Count, j=0; j<i; ++j)
                    {
                        BtnFurnitureShop _btn = listTmp[j];
                        if(_btn != null && _btn.GetItemModel() != null
                           && _toShow.id == _btn.GetItemModel().id)
                        {
                            m_displayedBtnItemList.Add(_btn);
                            listTmp.RemoveAt(j);
                            break;
                        }
                    }
                }
            }
        }
        
        for(int j=0, i=listTmp.Count; j<i; ++j)
        {
            BtnFurnitureShop btn = listTmp[j];
            btn.EnableBtn(false);
        }
        
        // With the default arguments the step is 114, one column width.
        float iBlocVisibleCount = (int)Mathf.Abs (vItemScrollNext.x == 0 ? vItemScrollNext.y : vItemScrollNext.x);
        int iBlocCount = 0;
        Vector2 vItemPos = new Vector2(m_BtnItemOriginX, m_BtnItemOriginY);
        int iNbColItem = 0;
        
        m_itemIdScrollPosList.Clear ();
        
        foreach(BtnFurnitureShop btn in m_displayedBtnItemList)
        {
            btn.EnableBtn(true);
            btn.SetPosition(vItemPos + iNbColItem * vItemLineNext);
            
            // Offset of the previous column: items in the first column map to -114, in the second
            // to 0, in the third to 114.
            int enableTouchPosX = (int)((iBlocCount - 1) * iBlocVisibleCount);
            
            m_itemIdScrollPosList.Add (btn.GetItemModel ().id, enableTouchPosX);
            
            // After two rows the next item starts a new column 114 further right.
            if(++iNbColItem >= iLineItemVisibleCount)
            {
                vItemPos += vItemScrollNext;
                ++iBlocCount;
                iNbColItem = 0;
            }
        }
        // A partly filled last column still counts as a column.
        if(iNbColItem > 0)
            ++iBlocCount;
        
        if(m_scrollTouchArea != null)
        {
            // Touch length is the margin plus all columns; for example, 5 items fill 3 columns,
            // giving 2 + 3 × 114 = 344.
            m_scrollTouchArea.SetSize(SCROLL_MARGIN + iBlocCount * iBlocVisibleCount);
            m_scrollTouchArea.SetPos(0);
        }
        
        // Scrollable columns are the ones beyond the 6 visible; 15 items make 8 columns, so the
        // range is 2 × 114 = 228, and 5 items give 0.
        iBlocCount -= iScrollItemVisibleCount;
        if(iBlocCount < 0)
            iBlocCount = 0;
        
        m_scroll.SetNbElems(0, (int)(iBlocCount * iBlocVisibleCount), (int)iBlocVisibleCount);
        
        m_isUpdating = false;
        m_scroll.Show(0);
    }
    
    /// <summary>
    /// Accepts only items belonging to a registered shop and switches to the item's shop when it is
    /// not in the current layout. It then selects its sub-category and scrolls both the bar and the
    /// touch area to its column. Any other id falls back to the default shop.
    /// </summary>
    private void ShowItem(uint _idToShow)
    {
        ItemModel itemToShow = ItemModel.GetItemModel(_idToShow);
        if(itemToShow != null && m_allItemsList.Contains(itemToShow))
        {
            ItemModel _item = ItemModel.GetItemModel(_idToShow);
            //If items model isn't in the list of current shop, change tabulation
            if(!m_itemIdScrollPosList.ContainsKey(_idToShow))
                SetShop(ShopModel.GetShopItem(_idToShow).TypeShop);

            //display the sub cat of item
            if(m_currentShop != null)
                ShowSubCatIdx(m_currentShop.getSheetIdx(_idToShow));
            
            if(m_itemIdScrollPosList.ContainsKey (_idToShow))
            {
                int enableTouchPosX = m_itemIdScrollPosList[_idToShow];
                m_scroll.Show(enableTouchPosX);
                if(m_scrollTouchArea != null)
                    m_scrollTouchArea.SetPos(enableTouchPosX);
            }
        }
        else
            SetShop(GetDefaultShop());
    }
    
    /// <summary>
    /// Toggles the generated item layer only; the rest of the popup is unaffected.
    /// </summary>
    public override void ShowScrollArea(bool _visible)
    {
        if(m_scrollLayer != null)
            m_scrollLayer.Visible = _visible;
    }
}
