/*
 * Runs a clothing shop popup in which the player picks items by category, tries them on a
 * character and buys them for themself or as a gift. InitPopupBuy stores the context and starts
 * loading the popup asset. InitPopup then sets up the character, the buttons and money display,
 * and builds one button per clothing item before opening a sheet or jumping to a given item. Each
 * sheet change filters m_itemShowList and lays the matching buttons out in a two-row grid that
 * scrolls horizontally, recording each item's scroll offset. Item clicks go to the nested
 * CClothToTryManager, which dresses the character, totals prices for the bill and performs the
 * purchase or gift after a confirm popup.
 */
using MelviFen.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupBuyCloth : PopupShopBase
{
    #region Constantes
    private const ScrollOrientation SCROLL_ORIENTATION = ScrollOrientation.Horizontal;
    private const bool SCROLL_TOUCH = true;
    /// <summary>
    /// Added on top of the total column span when UpdateScrollArea sizes the touch scroll area.
    /// </summary>
    private const float SCROLL_MARGIN = 20.0f;

    /// <summary>
    /// Grid shape used by UpdateScrollArea: visible items fill two rows top to bottom before moving
    /// to the next column, and three columns fit in the window, so the scroll range counts only the
    /// columns beyond those three.
    /// </summary>
    private const int NB_ROWS_VISIBLE = 2;
    private const int NB_COLUMNS_VISIBLE = 3;
    /// <summary>
    /// Width is the horizontal step from one column to the next; height plus margin is the vertical
    /// step from one row to the next.
    /// </summary>
    private const float BTN_ITEM_WIDTH = 130.0f;
    private const float BTN_ITEM_HEIGHT = 150.0f;
    private const float BTN_ITEM_MARGIN = 0.0f;

    /// <summary>
    /// Clip rectangle in popup-local coordinates, converted to world space for the item buttons'
    /// visibility limit and used as the bounds of the touch scroll area; the same four numbers are
    /// also passed as literals to InitScissor in PreGenerateAllItemBtn.
    /// </summary>
    private const float SCISSOR_X = -224.0f;
    private const float SCISSOR_Y = -130.0f;
    private const float SCISSOR_WIDTH = 428.0f;
    private const float SCISSOR_HEIGHT = 313.0f;

    /// <summary>
    /// Tag of the layer that holds every item button; MoveLayers shifts this layer sideways to
    /// scroll.
    /// </summary>
    const string TAG_LAYER_SCROLL_ROOT = "layer_item";

    public const string POPUP_NAME = "popup_magasin";

    private const string PRICE_TXT_TAG = "mc_txt_nbr_price_item";
    private const string TXT_MARKET_PRICE_COINS = "market_prix";
    private const string TXT_MARKET_PRICE_LOVE = "market_prix_2";

    private const string TXT_NUMBER_ITEMS = "nombre_item";
    private const string LAYER_LOVE_HIDE = "layer_heart_1";

    private const string MC_LVL_TXT = "txt_nbr_xp";

    /// <summary>
    /// Values for the _type argument of InitPopupBuy; only TYPE_WARDROBE changes behaviour here, by
    /// building the 3D character preview in InitPopup.
    /// </summary>
    public const string TYPE_FRIGE = "frige";
    public const string TYPE_WARDROBE = "wardrobe";
    public const string TYPE_APPEARANCE = "appearance";

    private const string LAYER_LOVE_POINT = "layer_love_point";
    private const string LAYER_COINS = "layer_coin_icon";

    /// <summary>
    /// Tag of the holder under which InitCharacterView parents the preview plane.
    /// </summary>
    private const string HOLDER_PM = "pm";

    /// <summary>
    /// Matched against GUIButton.buttonName in InitButtons to attach each button's callbacks.
    /// </summary>
    public const string BTN_CLOSE = "btn_close";
    public const string BTN_HAT = "btn_hat";
    public const string BTN_GLASSES = "btn_glasses";
    public const string BTN_TOP = "btn_top";
    public const string BTN_PANTS = "btn_pants";
    public const string BTN_SHOES = "btn_shoes";
    /// <summary>
    /// Prefix of the item button template; with "00" formatting the tag searched for is
    /// "btn_skin_item_01".
    /// </summary>
    public const string BTN_ITEM = "btn_skin_item_";
    public const string BTN_ROTATE_LEFT = "btn_rotate_left";
    public const string BTN_ROTATE_RIGHT = "btn_rotate_right";

    public const string BTN_WEAR = "btn_wear";
    public const string BTN_BUY = "btn_buy";
    public const string BTN_GIFT = "btn_gift";

    /// <summary>
    /// Used both as the texture file name loaded by InitPnj and as the tag of the holder the
    /// textured plane is parented to.
    /// </summary>
    private const string PNJ_PARENT = "pnj_chest_clothes_01";
    #endregion
    #region Vars

    /// <summary>
    /// Set in InitPopupBuy; InitPopup reads the character from it, so InitPopupBuy must run first.
    /// </summary>
    Main m_mainClass;

    Character m_character;
    string m_type;
    /// <summary>
    /// Current shop and sheet, replaced together by OnChangeShop whenever a category is chosen.
    /// </summary>
    ShopModel m_currentShop;
    ShopModel.SHOP_CLOTHES_SHEET m_currentSheet;
    /// <summary>
    /// Items of the current sheet; UpdateScrollArea enables and positions only the pre-built
    /// buttons whose item is in this list.
    /// </summary>
    List<ItemModel> m_itemShowList;
    /// <summary>
    /// Full item list collected once by PreGenerateAllItemBtn; m_btnItemList holds one button per
    /// entry in the same order.
    /// </summary>
    List<ItemModel> m_allItemsList;
    /// <summary>
    /// Maps an item id to the scroll offset of its column in the current layout; cleared and
    /// rebuilt on every sheet change and read by ShowItem.
    /// </summary>
    Dictionary<uint, int> m_itemIdScrollPosList = new Dictionary<uint, int>();

    /// <summary>
    /// Item to reveal when the popup opens; 0 means none, and InitPopup clears it once used.
    /// </summary>
    uint m_idToShow;
    int m_itemIndex;
    uint m_capacity;

    /// <summary>
    /// ItemType value of the active sheet; OnLockBtnClothType compares each category button's type
    /// against it.
    /// </summary>
    uint m_itemTypeIndex = (uint)ItemModel.ItemType.CLOTH_OBJECT_TOP;
    /// <summary>
    /// Set once a purchase or gift is confirmed; ClosePopup then calls LearnCurrentClothesSets.
    /// </summary>
    bool m_hasBuyedCloth = false;
    Character3D m_modelInterface;
    /// <summary>
    /// Degrees added per Update frame around the up axis: +2 or -2 while a rotate button is held, 0
    /// otherwise.
    /// </summary>
    float m_modelRotationSpeed = 0.0f;
    GameObject m_plane;
    /// <summary>
    /// Local position of the scroll layer captured after the buttons are built; MoveLayers always
    /// offsets from this point.
    /// </summary>
    Vector3 m_originPos = Vector3.zero;
    Camera m_editCamera;
    GameObject m_planePnj;
    List<BtnItemShop> m_btnItemList = new List<BtnItemShop>();
    ScrollBar m_scroll;
    ScrollTouchArea m_scrollTouchArea;
    UMovieClipLayer m_scrollLayer;

    /// <summary>
    /// True while UpdateScrollArea relays the grid; Update returns early while it is set.
    /// </summary>
    bool m_isUpdating;
    /// <summary>
    /// World position of the template button, used as the first grid cell.
    /// </summary>
    float m_BtnItemOriginY, m_BtnItemOriginX;
    CClothToTryManager m_clothToTryManager;
    #endregion

    public PopupBuyCloth()
        : base(GUIManager.GUI_ELEM_TYPE.POPUP_BUY_CLOTH_SHOP)
    {
        // The manager gets a back reference to this popup now; its character is only assigned
        // later by Init in InitPopup.
        m_clothToTryManager = new CClothToTryManager(this);
    }

    /// <summary>
    /// Maps a clothes sheet to the item type worn in that slot; _shopType is not read. Sheets
    /// outside the five known ones yield UNKNOWN_TYPE and false, which OnRemoveCloth uses to skip
    /// restoring a default.
    /// </summary>
    public static bool GetClothItemTypeFromShop(ShopModel.TYPE_SHOP2 _shopType, ShopModel.SHOP_CLOTHES_SHEET _sheet, out ItemModel.ItemType _itemType)
    {
        switch (_sheet)
        {
            case ShopModel.SHOP_CLOTHES_SHEET.SHEET_TOP:
                _itemType = ItemModel.ItemType.CLOTH_OBJECT_TOP;
                break;
            case ShopModel.SHOP_CLOTHES_SHEET.SHEET_PANT:
                _itemType = ItemModel.ItemType.CLOTH_OBJECT_PANTS;
                break;
            case ShopModel.SHOP_CLOTHES_SHEET.SHEET_SHOES:
                _itemType = ItemModel.ItemType.CLOTH_OBJECT_SHOES;
                break;
            case ShopModel.SHOP_CLOTHES_SHEET.SHEET_HAT:
                _itemType = ItemModel.ItemType.HAT_TYPE;
                break;
            case ShopModel.SHOP_CLOTHES_SHEET.SHEET_OTHER:
                _itemType = ItemModel.ItemType.ACCESSORY_HEAD;
                break;
            default:
                _itemType = ItemModel.ItemType.UNKNOWN_TYPE;
                return false;
        }

        return true;
    }

    #region PopupBase overrides
    /// <summary>
    /// Stores the opening context, places the popup under _parent and starts loading its asset from
    /// the "popup_shop/" folder. _typePopup set here is the entry InitPopup gives to the footer's
    /// shopsToGreyOut.
    /// </summary>
    public void InitPopupBuy(WWW _bundle, Transform _parent, string _nameAsset, string _type, uint _idModelToShow)
    {
        m_mainClass = Main.Instance;
        m_type = _type;
        _typePopup = "popup_buy_wardrobe";

        m_currentShop = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_CLOTHES);
        m_currentSheet = ShopModel.SHOP_CLOTHES_SHEET.SHEET_TOP;

        gameObject.name = POPUP_NAME;
        gameObject.transform.parent = _parent;
        gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;

        m_idToShow = _idModelToShow;
        LoadPopupAsset("popup_shop/", _nameAsset, LoadMode.EmbeddedThenRemote);
    }

    /// <summary>
    /// Destroys the popup object and the preview plane, then drops the references to the character,
    /// model and camera.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();

        // destruction du gameobject
        Destroy(gameObject);
        if (m_plane != null)
        {
            Destroy(m_plane);
        }

        GUIManager.Instance.ShowToolTip(GUIManager.TOOLTIP.TotalToolTip, null, 0f, 0f, null);

        // on libere
        m_character = null;
        m_modelInterface = null;
        m_editCamera = null;
    }

    /// <summary>
    /// Order matters here: m_character must be set before InitCharacterView and the manager's Init,
    /// and PreGenerateAllItemBtn must run before any sheet change or ShowItem, because those use
    /// m_scroll and m_btnItemList.
    /// </summary>
    protected override void InitPopup()
    {
        new PopupShopFooterShower(guiMovieClip)
        {
            shopsToGreyOut = { _typePopup }
        }.InitButtons();

        m_hasBuyedCloth = false;

        m_itemIndex = 0;

        m_character = m_mainClass.myPerfectMan;

        // Only the wardrobe type gets the 3D preview; otherwise m_modelInterface stays null unless
        // set elsewhere, and the rotate handlers leave the rotation speed at 0.
        if (m_type == TYPE_WARDROBE)
        {
            InitCharacterView();
            m_character.InitTempPlayer(true);
        }

        // Puts the character in try-on mode and dresses it in its current sets before the manager
        // starts tracking tried items.
        m_character.isTryingCloth = true;
        m_character.WearCurrentClothesSets(false, false);

        m_clothToTryManager.Init(m_character);

        // Applies the popup-character layer to the whole hierarchy; objects created later set
        // their layer themselves, and PreGenerateAllItemBtn later moves the scroll layer to the
        // shop-button layer.
        Utils.SetLayerRecursively(gameObject, (int)Character.CHARACTER_LAYER.POPUP_CHARACTER);

        InitPnj();
        InitButtons();
        InitMoneyInfos();

        PreGenerateAllItemBtn();

        UMovieClipBase item = guiMovieClip.GetLayer(LAYER_LOVE_HIDE);
        if (item != null)
        {
            item.Visible = false;
        }

        // An id of 0 means no item was requested, so the top sheet is opened.
        if (m_idToShow == 0)
        {
            // scroll to top
            OnBtnClothTypeTop(null);
        }
        else
        {
            // scroll to _idToShow
            ShowItem(m_idToShow);
            // Cleared so a later InitPopup on this instance does not jump to the same item again.
            m_idToShow = 0;
        }
    }

    /// <summary>
    /// Shut has an empty body; the character is rebuilt from the player, which drops any tried-on
    /// clothes, and the worn sets are learned only if something was bought. The item buttons are
    /// then destroyed and the shared BtnItemShopBase setup is released.
    /// </summary>
    public override void ClosePopup()
    {
        m_clothToTryManager.Shut();

        m_character.ResetCharacterFromPlayer(false);
        if (m_hasBuyedCloth)
        {
            m_character.PlayerInfo.LearnCurrentClothesSets();
        }

        if (m_btnItemList != null)
        {
            foreach (BtnItemShop itemShop in m_btnItemList)
            {
                itemShop.DestroyBtnItemShop();
            }
            m_btnItemList.Clear();
        }

        BtnItemShopBase.Release();

        base.ClosePopup();
    }

    public override void Show()
    {
        base.Show();
    }

    /// <summary>
    /// Does nothing while another popup is on top or while the grid is being relaid.
    /// </summary>
    public override void Update()
    {
        base.Update();

        // case _isFront == false (in stack)
        if (PopupManager.instance.currentPopup != this)
        {
            return;
        }

        if (m_isUpdating)
        {
            return;
        }

        // The speed is non-zero only when a rotate handler saw a non-null model, so
        // m_modelInterface is set whenever this line runs.
        if (m_modelRotationSpeed != 0.0f)
        {
            m_modelInterface.transform.Rotate(Vector3.up, m_modelRotationSpeed);
        }

        // handle mouse wheel input
        if (m_scroll != null && Main.Instance.cursor.isMouseOnScreen && !Main.Instance.isCameraInputLocked)
        {
            float wheel = Input.GetAxis("Mouse ScrollWheel");

            if (wheel != 0.0f)
            {
                // Half the scrollbar increment per wheel notch, at least 1: an increment of 65
                // gives 32, and 0 or 1 still move by 1. A negative wheel value scrolls forward by
                // +inc.
                int inc = Math.Max(1, m_scroll.getScrollIncrement() /2);
                m_scroll.doScroll((wheel < 0.0f) ? inc : -inc);
            }
        }

        // btn update
        foreach (BtnItemShop itemShop in m_btnItemList)
        {
            itemShop.Update();
        }
    }

    /// <summary>
    /// Adds a loader component for the character texture; LoadedPnj is the success callback that
    /// builds the textured plane.
    /// </summary>
    private void InitPnj()
    {
        ObjectLoader oLoader = gameObject.AddComponent<ObjectLoader>();
        oLoader.SetParams(
            _path: ObjectFactory.instance.GetTexturePng("pnj/android/", PNJ_PARENT),
            _pathInGame: string.Empty,
            _type: typeof(Texture),
            _onSuccess: LoadedPnj,
            _onComplete: null
            );
    }

    /// <summary>
    /// Builds a textured quad under the PNJ_PARENT holder. The plane size is max(width, height) / 2
    /// using integer division, and the x scale width / height keeps the aspect: a 256 x 512 texture
    /// gives size 256 and x scale 0.5.
    /// </summary>
    private void LoadedPnj(ObjectLoader _loader)
    {
        Texture2D textureNonReadable = _loader.TextureNonReadable;

        m_planePnj = new GameObject("pnj");
        m_planePnj.transform.parent = guiMovieClip.FindByTag(PNJ_PARENT).transform;
        m_planePnj.layer = (int)Character.CHARACTER_LAYER.POPUP_CHARACTER;
        MeshFilter meshFilter = m_planePnj.AddComponent<MeshFilter>();
        meshFilter.mesh = ObjectFactory.instance.createPlane(Mathf.Max(textureNonReadable.width, textureNonReadable.height) / 2);
        m_planePnj.transform.localPosition = Vector3.zero;

        MeshRenderer meshRender = m_planePnj.AddComponent<MeshRenderer>();
        // Accessing material on the renderer gives this object its own material instance, so
        // setting the shader and texture affects only this plane.
        m_planePnj.GetComponent<Renderer>().material.shader = Shader.Find("Unlit/Transparent");
        m_planePnj.GetComponent<Renderer>().material.SetTexture("_MainTex", textureNonReadable);

        float width = (float)textureNonReadable.width;
        float height = (float)textureNonReadable.height;
        m_planePnj.transform.localScale = new Vector3(width / height, 1, 1);

        m_planePnj.SetActive(true);
    }

    private void InitButtons()
    {
        // Walks every GUIButton under the popup and binds callbacks by buttonName; buttons with
        // other names keep only the rootMovieClip assignment.
        GUIButton[] buttonList = gameObject.GetComponentsInChildren<GUIButton>();
        if (buttonList == null)
        {
            return;
        }

        for (int i = 0; i < buttonList.Length; i++)
        {
            GUIButton btn = buttonList[i];
            btn.rootMovieClip = guiMovieClip;
            switch (btn.buttonName)
            {
                case BTN_CLOSE:
                    btn.SetCallBack(guiType, OnBtnClose, null, null, null);
                    break;
                case BTN_ROTATE_LEFT:
                    // The stop handler sits in both the first and last callback slots and the spin
                    // handler in the third, so the model turns only between those events.
                    btn.SetCallBack(guiType, OnBtnUpOutRotate, null, OnBtnRotateLeft, OnBtnUpOutRotate);
                    break;
                case BTN_ROTATE_RIGHT:
                    btn.SetCallBack(guiType, OnBtnUpOutRotate, null, OnBtnRotateRight, OnBtnUpOutRotate);
                    break;
                case BTN_HAT:
                    // The item type stored as the button parameter is what OnLockBtnClothType
                    // reads back to compare with the active sheet.
                    btn.Param((object)ItemModel.ItemType.HAT_TYPE);
                    btn.LockState = "on";
                    btn.SetCallBack(guiType, OnBtnClothTypeHat, OnLockBtnClothType, null, null);
                    break;
                case BTN_GLASSES:
                    btn.Param((object)ItemModel.ItemType.ACCESSORY_HEAD);
                    btn.LockState = "on";
                    btn.SetCallBack(guiType, OnBtnClothTypeGlasses, OnLockBtnClothType, null, null);
                    break;
                case BTN_TOP:
                    btn.Param((object)ItemModel.ItemType.CLOTH_OBJECT_TOP);
                    btn.LockState = "on";
                    btn.SetCallBack(guiType, OnBtnClothTypeTop, OnLockBtnClothType, null, null);
                    break;
                case BTN_PANTS:
                    btn.Param((object)ItemModel.ItemType.CLOTH_OBJECT_PANTS);
                    btn.LockState = "on";
                    btn.SetCallBack(guiType, OnBtnClothTypePants, OnLockBtnClothType, null, null);
                    break;
                case BTN_SHOES:
                    btn.Param((object)ItemModel.ItemType.CLOTH_OBJECT_SHOES);
                    btn.LockState = "on";
                    btn.SetCallBack(guiType, OnBtnClothTypeShoes, OnLockBtnClothType, null, null);
                    break;
                case BTN_WEAR:
                    btn.SetCallBack(guiType, OnBtnWearClothes, null, null, null);
                    // The wear button's movie clip is hidden, although its callback is still
                    // bound.
                    btn.GetComponentInChildren<UMovieClip>().Visible = false;
                    break;
                case BTN_BUY:
                    btn.SetCallBack(guiType, OnBtnBuy, OnLockBuy, null, null);
                    break;
                case BTN_GIFT:
                    btn.SetCallBack(guiType, OnBtnGift, OnLockGift, null, null);
                    break;
            }
        }
    }

    /// <summary>
    /// Shows the character through a render texture: the model's popup camera renders into
    /// targetTexture, which is drawn on a 200-unit plane placed 60 units below the "pm" holder.
    /// Dragging on the plane rotates the model through DragRotateInterface.
    /// </summary>
    private void InitCharacterView()
    {
        if(m_character != null && m_character.modelInterface != null)
        {
            m_modelInterface = m_character.modelInterface;
            // The model's rotation is reset so each opening starts from the same facing.
            m_modelInterface.transform.rotation = Quaternion.identity;
            m_editCamera = m_modelInterface.cameraPopup;
            m_editCamera.enabled = true;

            m_plane = new GameObject("plane_apparence");
            m_plane.transform.parent = guiMovieClip.FindByTag(HOLDER_PM).transform;
            m_plane.transform.localPosition = new Vector3(0, -60, 0);
            m_plane.layer = (int)Character.CHARACTER_LAYER.POPUP_CHARACTER;
            MeshFilter meshFilter = m_plane.AddComponent<MeshFilter>();
            meshFilter.mesh = ObjectFactory.instance.createPlane(200);
            MeshRenderer meshRender = m_plane.AddComponent<MeshRenderer>();

            m_plane.GetComponent<Renderer>().material.SetTexture("_MainTex", m_editCamera.targetTexture);
            m_plane.GetComponent<Renderer>().material.shader = Shader.Find("Unlit/Transparent");

            DragRotateInterface drag = m_plane.AddComponent<DragRotateInterface>();
            drag.modelToRotate = m_modelInterface;

            BoxCollider collider = m_plane.AddComponent<BoxCollider>();
            // Raises the collider's centre by 50 units (200 / 4) and gives it a 100 x 200 box for
            // the drag input.
            collider.center = collider.center + Vector3.up * 200 / 4.0f;
            collider.size = new Vector3(100, 200, 1);
        }
    }


    /// <summary>
    /// Opens the confirm popup with the callbacks, message key, the tried items and the gift flag;
    /// GetCloths returns a new array, so later changes to the try list do not alter what the
    /// confirm popup received.
    /// </summary>
    private void AskConfirm(CallBackBtnMethod _OnConfirm, CallBackBtnMethod _OnRefuse, string _message, bool _isGift)
    {
        PopupManager.instance.OpenPopup("popup_confirm_buy_sell", 
            new object[] {_OnConfirm, _OnRefuse, _message, true, m_clothToTryManager.GetCloths(), _isGift, true});
    }

    /// <summary>
    /// Each rotate handler returns true and changes the speed only when a model exists.
    /// </summary>
    private bool OnBtnRotateLeft(object _obj)
    {
        if (m_modelInterface != null)
        {
            m_modelRotationSpeed = 2.0f;
        }
        return true;
    }
    private bool OnBtnRotateRight(object _obj)
    {
        if (m_modelInterface != null)
        {
            m_modelRotationSpeed = -2.0f;
        }
        return true;
    }
    private bool OnBtnUpOutRotate(object _obj)
    {
        if (m_modelInterface != null)
        {
            m_modelRotationSpeed = 0.0f;
        }
        return true;
    }

    /// <summary>
    /// Refreshes every button's marks. An item counts as possessed when the element worn in its
    /// item type slot, looked up through the player's wardrobe, has the same item id; it counts as
    /// selected when it is in the try list. For example, if the top slot holds an element whose
    /// item id is 40, only the button for item 40 among the tops shows possessed.
    /// </summary>
    private void CheckAllBtn()
    {
        foreach(BtnItemShop itemShop in m_btnItemList)
        {
            if (itemShop == null)
            {
                continue;
            }

            uint itemTypeId = itemShop.GetItemModel().itemTypeId;
            uint itemId = itemShop.GetItemModelId();

            bool bPossess = false;

            if (m_character.PlayerInfo.currentClothesSets.ContainsKey(itemTypeId))
            {
                uint elemId = m_character.PlayerInfo.currentClothesSets[itemTypeId];
                ElementModel element = m_character.PlayerInfo.GetWardrobeElemId(elemId);
                if (element != null)
                {
                    bPossess = element.itemModel.id == itemId;
                }
            }

            itemShop.SetPossess(bPossess);

            bool bSelected = m_clothToTryManager.IsClothTried(itemShop.GetItemModel());
            itemShop.SetSelected(bSelected);
        }
    }

    private bool OnBtnClose(object _obj)
    {
        ClosePopup();
        return true;
    }

    /// <summary>
    /// Saves the current try-on state to the temporary player and refreshes the possessed marks.
    /// </summary>
    private bool OnBtnWearClothes(object _obj)
    {
        m_character.SaveTempPlayer();
        CheckAllBtn();
        return true;
    }

    /// <summary>
    /// Toggles the clicked item in the try list. A null or non-ItemModel parameter becomes null,
    /// which is not tried, and InsertItem rejects it, so only the button marks and bill are
    /// refreshed.
    /// </summary>
    private bool OnBtnItem(object _obj)
    {
        // l'objet est un ItemModel avec un id correspondant
        ItemModel itemModel = _obj as ItemModel;
        if (!m_clothToTryManager.IsClothTried(itemModel))
        {
            m_clothToTryManager.InsertItem(itemModel);
        }
        else
        {
            m_clothToTryManager.RemoveItem(itemModel);
        }

        CheckAllBtn();
        UpdateBill();
        return true;
    }

    /// <summary>
    /// Returns false only for the button whose type matches the active sheet, and true for every
    /// other category button.
    /// </summary>
    private bool OnLockBtnClothType(object _obj)
    {
        ItemModel.ItemType btnType = (ItemModel.ItemType)(int)_obj;
        return m_itemTypeIndex != (uint)btnType;
    }
    private bool OnBtnClothTypeHat(object _obj)
    {
        OnChangeShop(ShopModel.TYPE_SHOP2.SHOP_CLOTHES, ShopModel.SHOP_CLOTHES_SHEET.SHEET_HAT);
        return true;
    }
    private bool OnBtnClothTypeGlasses(object _obj)
    {
        OnChangeShop(ShopModel.TYPE_SHOP2.SHOP_CLOTHES, ShopModel.SHOP_CLOTHES_SHEET.SHEET_OTHER);
        return true;
    }
    private bool OnBtnClothTypeTop(object _obj)
    {
        OnChangeShop(ShopModel.TYPE_SHOP2.SHOP_CLOTHES, ShopModel.SHOP_CLOTHES_SHEET.SHEET_TOP);
        return true;
    }
    private bool OnBtnClothTypePants(object _obj)
    {
        OnChangeShop(ShopModel.TYPE_SHOP2.SHOP_CLOTHES, ShopModel.SHOP_CLOTHES_SHEET.SHEET_PANT);
        return true;
    }
    private bool OnBtnClothTypeShoes(object _obj)
    {
        OnChangeShop(ShopModel.TYPE_SHOP2.SHOP_CLOTHES, ShopModel.SHOP_CLOTHES_SHEET.SHEET_SHOES);
        return true;
    }

    /// <summary>
    /// Switches to a sheet, recomputes which buttons are shown and refreshes the layout, marks and
    /// bill. A sheet missing from the switch leaves the type index at 0. m_scroll must exist, since
    /// UpdateScrollArea uses it.
    /// </summary>
    private void OnChangeShop(ShopModel.TYPE_SHOP2 _newShopType, ShopModel.SHOP_CLOTHES_SHEET _newSheet)
    {
        string txtType = string.Empty;
        uint itemTypeIndex = 0;

        m_currentSheet = _newSheet;
        m_currentShop = ShopModel.GetShop(_newShopType);

        switch (m_currentSheet)
        {
            case ShopModel.SHOP_CLOTHES_SHEET.SHEET_HAT:
                txtType = "txt_hats_category";
                itemTypeIndex = (uint)ItemModel.ItemType.HAT_TYPE;
                break;
            case ShopModel.SHOP_CLOTHES_SHEET.SHEET_OTHER:
                txtType = "txt_glasses_category";
                itemTypeIndex = (uint)ItemModel.ItemType.ACCESSORY_HEAD;
                break;
            case ShopModel.SHOP_CLOTHES_SHEET.SHEET_TOP:
                txtType = "txt_top_category";
                itemTypeIndex = (uint)ItemModel.ItemType.CLOTH_OBJECT_TOP;
                break;
            case ShopModel.SHOP_CLOTHES_SHEET.SHEET_PANT:
                txtType = "txt_pants_category";
                itemTypeIndex = (uint)ItemModel.ItemType.CLOTH_OBJECT_PANTS;
                break;
            case ShopModel.SHOP_CLOTHES_SHEET.SHEET_SHOES:
                txtType = "txt_shoes_category";
                itemTypeIndex = (uint)ItemModel.ItemType.CLOTH_OBJECT_SHOES;
                break;
        }

        m_itemTypeIndex = itemTypeIndex;
        m_itemIndex = 0;

        // The sheet index picks this sheet's items from the shop, and the GUI manager filters the
        // result before it becomes the visible list.
        m_itemShowList = GUIManager.Instance.CheckShopListItem(
            m_currentShop.GetItemsSort(false, (int)m_currentSheet, true, 0, true),
            m_currentShop.TypeShop);

        UpdateScrollArea();
        CheckAllBtn();
        UpdateBill();
    }

    /// <summary>
    /// Returns true when at least one item is being tried.
    /// </summary>
    private bool OnLockBuy(object _obj)
    {
        return m_clothToTryManager.HasClothsTried();
    }

    /// <summary>
    /// IsBuyable is false both when the player lacks coins or love points and when the try list is
    /// empty, so both cases open the no-money popup.
    /// </summary>
    private bool OnBtnBuy(object _obj)
    {
        if (m_clothToTryManager.IsBuyable(true))
        {
            AskConfirm(OnConfirmBuy, OnRefuseBuy, "txt_popup_buy_item_confirm", false);
        }
        else
        {
            PopupManager.instance.OpenPopup("popup_no_money", new object[] { PopupNoMoney.MODE.ADD, true, true });
        }
        return true;
    }

    private bool OnRefuseBuy(object _param)
    {
        return true;
    }

    /// <summary>
    /// Buys every tried item and refreshes the marks; the flag makes ClosePopup learn the new sets.
    /// BuyCloths may itself close the popup when a wanted item is bought.
    /// </summary>
    private bool OnConfirmBuy(object _param)
    {
        SoundManager.Instance.PlaySFX("buy_food", false);

        m_clothToTryManager.BuyCloths(false);

        CheckAllBtn();
        m_hasBuyedCloth = true;
        return true;
    }

    private bool OnLockGift(object _obj)
    {
        return m_clothToTryManager.IsGiftable();
    }

    /// <summary>
    /// Does nothing unless every tried item is giftable; otherwise the full price must also be
    /// affordable before the confirm popup opens.
    /// </summary>
    private bool OnBtnGift(object _obj)
    {
        if (m_clothToTryManager.IsGiftable())
        {
            if (m_clothToTryManager.IsBuyable(true))
            {
                AskConfirm(OnConfirmGift, OnRefuseGift, "txt_popup_buy_and_gift_item_confirm", true);
            }
            else
            {
                PopupManager.instance.OpenPopup("popup_no_money", new object[] { PopupNoMoney.MODE.ADD, true, true });
            }
        }

        return true;
    }

    private bool OnRefuseGift(object _param)
    {
        return true;
    }

    /// <summary>
    /// Sends one gift per tried item; the try list is left as it was in this path.
    /// </summary>
    private bool OnConfirmGift(object _obj)
    {
        SoundManager.Instance.PlaySFX("buy_food", false);

        m_clothToTryManager.BuyCloths(true);

        m_hasBuyedCloth = true;
        return true;
    }

    /// <summary>
    /// Writes the promo-inclusive coin and love totals and the tried item count into their text
    /// fields; an empty try list shows 0, 0 and 0.
    /// </summary>
    private void UpdateBill()
    {
        int totalPriceCoins = m_clothToTryManager.GetCoinPriceTotal(true);
        int totalPriceLove = m_clothToTryManager.GetLovePriceTotal(true);
        int clothCount = m_clothToTryManager.GetClothCount();

        UMovieClipBase item;
        UMovieClipText label;

        item = guiMovieClip.FindByTag(TXT_MARKET_PRICE_COINS);
        label = item.GetComponentInChildren<UMovieClipText>();
        label.text = totalPriceCoins.ToString();

        item = guiMovieClip.FindByTag(TXT_MARKET_PRICE_LOVE);
        label = item.GetComponentInChildren<UMovieClipText>();
        label.text = totalPriceLove.ToString();

        item = guiMovieClip.FindByTag(TXT_NUMBER_ITEMS);
        label = item.GetComponentInChildren<UMovieClipText>();
        label.text = clothCount.ToString();
    }

    /// <summary>
    /// The scrollbar passes its offset as a boxed int, which is forwarded to MoveLayers.
    /// </summary>
    private bool OnCallBackScroll(object param)
    {
        int dy = (int)param;
        MoveLayers(dy);
        return true;
    }

    /// <summary>
    /// Sets the layer's x position absolutely from the captured origin rather than adding to it: an
    /// origin x of 10 and an offset of 130 give 140. Both the scrollbar and the touch area call it.
    /// </summary>
    private void MoveLayers(float _dy)
    {
        UMovieClipLayer layer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
        Vector3 pos = layer.gameObject.transform.localPosition;
        pos.x = m_originPos.x + _dy;
        layer.gameObject.transform.localPosition = pos;
    }

    /// <summary>
    /// Builds one button per clothing item once, so a sheet change only enables, disables and
    /// repositions existing buttons instead of creating new ones.
    /// </summary>
    private void PreGenerateAllItemBtn()
    {

        List<ShopModel.TYPE_SHOP2> shopTypes = new List<ShopModel.TYPE_SHOP2>()
        {
            ShopModel.TYPE_SHOP2.SHOP_CLOTHES
        };

        m_allItemsList = new List<ItemModel>();
        foreach (ShopModel.TYPE_SHOP2 type in shopTypes)
        {
            ShopModel shop = ShopModel.GetShop(type);
            m_allItemsList.AddRange(GUIManager.Instance.CheckShopListItem(
                shop.GetItemsSort(true, 0, true, 0, true), shop.TypeShop));
        }

        // Destroys any earlier buttons so a second call does not leave duplicates behind.
        if (m_btnItemList != null)
        {
            foreach (BtnItemShop itemShop in m_btnItemList)
            {
                itemShop.DestroyBtnItemShop();
            }
            m_btnItemList.Clear();
        }

        //template
        UMovieClipBase btnItemTpl = guiMovieClip.FindByTag(BTN_ITEM + (1).ToString("00"));
        if (btnItemTpl == null)
        {
            Debug.LogError("Button not found : '" + BTN_ITEM + (1).ToString("00") + "'");
            return;
        }

		m_scrollLayer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);

        // on cache les btn
        GUIButton[] btnList = m_scrollLayer.GetComponentsInChildren<GUIButton>(true);
        foreach(GUIButton guiBtn in btnList)
        {
            guiBtn.Visible = false;
        }

        m_BtnItemOriginX = btnItemTpl.transform.position.x;
        m_BtnItemOriginY = btnItemTpl.transform.position.y;


        Rect scissorRect = new Rect(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);

        // on prepare le "moule" a bouton
        BtnItemShopBase.SetPopupParent(this);
        BtnItemShopBase.SetBtnParent(m_scrollLayer.transform);
        BtnItemShopBase.SetMCBtnPrototype(btnItemTpl);
        BtnItemShopBase.SetCallBackBtnUp(OnBtnItem);
        BtnItemShopBase.SetVisibleLimit(
            m_BtnItemOriginX, m_BtnItemOriginY,
            BTN_ITEM_WIDTH, BTN_ITEM_HEIGHT,
            LocalToWorldRect(scissorRect));

        for (int i = 0; i < m_allItemsList.Count; ++i)
        {
            ItemModel itemModel = m_allItemsList[i];
            BtnItemShop btnItemShop = new BtnItemShop(itemModel);
            m_btnItemList.Add(btnItemShop);
        }

        UMovieClipLayer layer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);

        // on cache le btn prototype
        layer.Visible = false;

        // Captured after the buttons are parented, so every scroll offset given to MoveLayers is
        // relative to this position.
        m_originPos = m_scrollLayer.gameObject.transform.localPosition;

        // The layer was just hidden; it is shown again only if at least one item button exists.
        m_scrollLayer.Visible = m_btnItemList.Count > 0;
        // Moves the scroll layer subtree from the popup-character layer set in InitPopup to the
        // shop-button layer.
        Utils.SetLayerRecursively(m_scrollLayer.gameObject, (int)Character.CHARACTER_LAYER.POPUP_SHOP_BUTTON);

        InitScissor(-224f, -130f, 428f, 313f);

        // The scrollbar reports offsets through OnCallBackScroll, which shifts the layer via
        // MoveLayers.
        m_scroll = new ScrollBar(guiMovieClip, guiType, "scrollbar", "btn_arrow_up", "btn_arrow_down", "slider", 0, 0, 150, OnCallBackScroll, true, 0.5f);

        m_scrollTouchArea = ScrollTouchArea.Create(m_scrollLayer.gameObject, scissorRect, false, MoveLayers, -0.5f);
    }

    private void UpdateScrollArea()
    {
        // The line step (0, -150) moves down one row and the scroll step (130, 0) moves right one
        // column.
        UpdateScrollArea(NB_ROWS_VISIBLE, NB_COLUMNS_VISIBLE,
            new Vector2(0.0f, - (BTN_ITEM_HEIGHT + BTN_ITEM_MARGIN)),
            new Vector2(BTN_ITEM_WIDTH, 0.0f));
    }

    /// <summary>
    /// Lays the visible buttons out column by column. With 7 visible items and 2 rows, items 0 and
    /// 1 get offset 0, items 2 and 3 get 130, items 4 and 5 get 260 and item 6 gets 390. That makes
    /// 4 columns, a touch area size of 20 + 4 * 130 = 540, and a scrollbar range of (4 - 3) * 130 =
    /// 130 with an increment of 65.
    /// </summary>
    private void UpdateScrollArea(
        int iLineItemVisibleCount, int iScrollItemVisibleCount,
        Vector2 vItemLineNext, Vector2 vItemScrollNext
    )
    {
        // Returns the scrollbar and layer to the start before the grid is recomputed.
        m_scroll.Show(0);
        MoveLayers(0.0f);

        m_isUpdating = true;

        // local
        float fItemScrollNext = (int)Mathf.Abs(vItemScrollNext.x != 0 ? vItemScrollNext.x : vItemScrollNext.y);

        int iNbScrollItem      = 0; // number dev scroll to be visible
        Vector2 vPosition = new Vector2(m_BtnItemOriginX, m_BtnItemOriginY);
        int iLineItemIndex = 0; // number of items clipped
        m_itemIdScrollPosList.Clear();

        foreach (BtnItemShop btnItemShop in m_btnItemList)
        {
            // Buttons whose item is not in the current sheet's list are disabled and take no grid
            // cell.
            bool bIsVisible = m_itemShowList.IndexOf(btnItemShop.GetItemModel()) >= 0;
            btnItemShop.EnableBtn(bIsVisible);

            if (bIsVisible)
            {
                btnItemShop.SetPosition(vPosition + (iLineItemIndex * vItemLineNext));

                int iPosNeeded = (int)(iNbScrollItem * fItemScrollNext);

                // Dictionary.Add throws if two visible buttons carry the same item id.
                m_itemIdScrollPosList.Add(btnItemShop.GetItemModel().id, iPosNeeded);

                iLineItemIndex++;
                if (iLineItemIndex >= iLineItemVisibleCount)
                {
					vPosition += vItemScrollNext;

                    iNbScrollItem++;

                    iLineItemIndex = 0;
                }
            }
        }

        // on considere la cas ou il reste un item non visible
        if (iLineItemIndex > 0)
        {
            // ca va afficher la derniere fenetre partielle
            iNbScrollItem++;
        }

        if (m_scrollTouchArea != null)
        {
            m_scrollTouchArea.SetSize(SCROLL_MARGIN + iNbScrollItem * fItemScrollNext);
            m_scrollTouchArea.SetPos(0f);
        }

        // Removes the columns already visible; with three or fewer columns the range becomes 0, so
        // nothing scrolls.
        iNbScrollItem -= iScrollItemVisibleCount;
        if (iNbScrollItem < 0)
        {
            iNbScrollItem = 0;
        }

        m_scroll.SetNbElems(0, (int)(iNbScrollItem * fItemScrollNext), (int)(fItemScrollNext / 2), 0);

        m_isUpdating = false;
    }

    /// <summary>
    /// Opens the sheet that sells the given item, tries it on and scrolls to its column. Unknown
    /// ids, and items missing from the full list, are ignored. Items whose sheet index matches none
    /// of the five sheets open the top sheet, and they are then tried on and scrolled to only if
    /// that sheet laid them out.
    /// </summary>
    private void ShowItem(uint _idToShow)
    {
        ItemModel itemModel = ItemModel.GetItemModel(_idToShow);
        if (itemModel == null || !m_allItemsList.Contains(itemModel))
        {
            // nothing to do
            return;
        }

        ShopModel shop = ShopModel.GetShopItem(_idToShow);
        int iSheetIdx = shop.getSheetIdx(_idToShow);
        switch (iSheetIdx)
        {
            case (int)ShopModel.SHOP_CLOTHES_SHEET.SHEET_TOP:
                OnBtnClothTypeTop(null);
                break;
            case (int)ShopModel.SHOP_CLOTHES_SHEET.SHEET_PANT:
                OnBtnClothTypePants(null);
                break;
            case (int)ShopModel.SHOP_CLOTHES_SHEET.SHEET_SHOES:
                OnBtnClothTypeShoes(null);
                break;
            case (int)ShopModel.SHOP_CLOTHES_SHEET.SHEET_HAT:
                OnBtnClothTypeHat(null);
                break;
            case (int)ShopModel.SHOP_CLOTHES_SHEET.SHEET_OTHER:
                OnBtnClothTypeGlasses(null);
                break;

            default:
                // cas des items non accessible au shop
                OnBtnClothTypeTop(null);
                break;
        }

        if (m_itemIdScrollPosList.ContainsKey(_idToShow))
        {
            // Goes through the toggle, so the item is inserted only if it is not already tried; at
            // opening, the try list has just been reset by the manager's Init.
            OnBtnItem(itemModel);

            int offsetPos = m_itemIdScrollPosList[_idToShow];
            m_scroll.Show(offsetPos);
            if (m_scrollTouchArea != null)
            {
                m_scrollTouchArea.SetPos(offsetPos);
            }
        }
    }

    /// <summary>
    /// Shows or hides the item grid, if it has been built.
    /// </summary>
    public override void ShowScrollArea(bool _visible)
    {
        if (m_scrollLayer != null)
        {
            m_scrollLayer.Visible = _visible;
        }
    }
    #endregion

    #region CClothToTry
    /// <summary>
    /// Keeps the items being tried, at most one per clothes sheet, because InsertItem first removes
    /// any entry of the same sheet. It dresses the character as entries are added, restores default
    /// clothes as they are removed, and performs the final purchase or gifts.
    /// </summary>
    class CClothToTryManager
    {
        /// <summary>
        /// Entries are compared with the default struct equality, field by field, so RemoveItem can
        /// rebuild an entry and find it with Contains and Remove.
        /// </summary>
        struct SClothToTry
        {
            public ItemModel itemModel;
            public ShopModel.TYPE_SHOP2 shop;
            public ShopModel.SHOP_CLOTHES_SHEET sheet;

            public SClothToTry(ItemModel _itemModel, ShopModel.TYPE_SHOP2 _shop, ShopModel.SHOP_CLOTHES_SHEET _sheet)
            {
                itemModel = _itemModel;
                shop = _shop;
                sheet = _sheet;
            }
        }

        List<SClothToTry> m_clothToTryList = new List<SClothToTry>();
        PopupBuyCloth m_PopupBuyCloth;
        public Character m_character;
        
        public CClothToTryManager(PopupBuyCloth _PopupBuyCloth)
        {
            m_PopupBuyCloth = _PopupBuyCloth;
        }

        /// <summary>
        /// Must be called before items are tried; it also empties the try list left from an earlier
        /// session.
        /// </summary>
        public void Init(Character _character)
        {
            m_character = _character;
            Reset();
        }

        public void Shut()
        {

        }

        public void Reset()
        {
            m_clothToTryList.Clear();
        }
    
        /// <summary>
        /// Adds an item to the try list, always under the clothes shop. Items with a negative sheet
        /// index are rejected. If top A is tried and top B is inserted, A is removed and its
        /// default top restored before B is added and put on.
        /// </summary>
        public bool InsertItem(ItemModel _itemModel)
        {
            if (_itemModel == null)
            {
                return false;
            }

            // recuperation du shop
            ShopModel.TYPE_SHOP2 shop = ShopModel.TYPE_SHOP2.SHOP_CLOTHES;
            int sheetIdx = ShopModel.GetShop(shop).getSheetIdx(_itemModel.id);

            if (sheetIdx < 0)
            {
                return false;
            }

            for (int i = 0; i < m_clothToTryList.Count; i++)
            {
                if ((int)m_clothToTryList[i].sheet == sheetIdx)
                {
                    OnRemoveCloth(m_clothToTryList[i]);
                    m_clothToTryList.Remove(m_clothToTryList[i]);
                    // Steps back after a removal so the entry that moved into this index is not
                    // skipped.
                    --i;
                }
            }

            SClothToTry clothToTry = new SClothToTry(_itemModel, shop, (ShopModel.SHOP_CLOTHES_SHEET)sheetIdx);
            m_clothToTryList.Add(clothToTry);

            OnAddCloth(clothToTry);
            Dump();
            return true;
        }
        
        /// <summary>
        /// supprime un item
        /// </summary>
        /// <param name="_itemModel"></param>
        /// <returns>
        /// true si l'operation a reussie - false si l'operation a echouee
        /// </returns>
        public bool RemoveItem(ItemModel _itemModel)
        {
            if (_itemModel == null)
            {
                return false;
            }

            // recuperation du shop
            ShopModel.TYPE_SHOP2 shop = ShopModel.TYPE_SHOP2.SHOP_CLOTHES;
            int sheetIdx = ShopModel.GetShop(shop).getSheetIdx(_itemModel.id);

            if (sheetIdx < 0)
            {
                return false;
            }

            SClothToTry tryItem = new SClothToTry(_itemModel, shop, (ShopModel.SHOP_CLOTHES_SHEET)sheetIdx);
            
            if (!m_clothToTryList.Contains(tryItem))
            {
                return false;
            }

            OnRemoveCloth(tryItem);
            m_clothToTryList.Remove(tryItem);
            Dump();
            return true;
        }
    
        /// <summary>
        /// Matches on the item's own shop type and the same ItemModel reference; an item whose shop
        /// type cannot be found is never considered tried.
        /// </summary>
        public bool IsClothTried(ItemModel _itemModel)
        {
            if (_itemModel == null)
            {
                return false;
            }

            ShopModel.TYPE_SHOP2 shopType;
            if (_itemModel.GetShopType(out shopType))
            {
                for (int i = 0; i < m_clothToTryList.Count; i++)
                {
                    if (m_clothToTryList[i].shop == shopType)
                    {
                        if (m_clothToTryList[i].itemModel == _itemModel)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool HasClothsTried()
        {
            return m_clothToTryList.Count > 0;
        }
       
        public ItemModel[] GetCloths()
        {
            ItemModel[] cloths = new ItemModel[m_clothToTryList.Count];
            for (int i = 0; i < m_clothToTryList.Count; i++)
            {
                cloths[i] = m_clothToTryList[i].itemModel;
            }
            return cloths;
        }

        public int GetClothCount()
        {
            return m_clothToTryList.Count;
        }
       
        /// <summary>
        /// Sums each tried item's love price in the shop it was added from; an empty list gives 0.
        /// </summary>
        public int GetLovePriceTotal(bool _includePromo = true)
        {
            int price = 0;
            for (int i = 0; i < m_clothToTryList.Count; i++)
            {
                price += m_clothToTryList[i].itemModel.GetLovePrice(_includePromo, m_clothToTryList[i].shop);
            }
            return price;
        }

        /// <summary>
        /// Same as the love total, but for coin prices.
        /// </summary>
        public int GetCoinPriceTotal(bool _includePromo = true)
        {
            int price = 0;
            for (int i = 0; i < m_clothToTryList.Count; i++)
            {
                price += m_clothToTryList[i].itemModel.GetCoinPrice(_includePromo, m_clothToTryList[i].shop);
            }
            return price;
        }
   
        /// <summary>
        /// An empty list is never buyable; otherwise both totals are checked together against the
        /// player's money.
        /// </summary>
        public bool IsBuyable(bool _includePromo = true)
        {
            if (m_clothToTryList.Count == 0)
            {
                return false;
            }
            int totalCoinPrice = GetCoinPriceTotal(_includePromo);
            int totalLovePrice = GetLovePriceTotal(_includePromo);

            return Main.Instance.CheckEnoughMoney(Main.Instance.Player, totalCoinPrice, totalLovePrice, false);
        }

        /// <summary>
        /// True only when the list is non-empty and every item reports itself giftable.
        /// </summary>
        public bool IsGiftable()
        {
            if (m_clothToTryList.Count == 0)
            {
                return false;
            }

            for (int i = 0; i < m_clothToTryList.Count; i++)
            {
                if (!m_clothToTryList[i].itemModel.IsGiftable(true))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// In gift mode, sends one shop gift per tried item and leaves the list unchanged.
        /// Otherwise it buys each item, wears and logs the resulting elements, saves the temporary
        /// player and empties the list.
        /// </summary>
        public void BuyCloths(bool _isGift)
        {
            if (_isGift)
            {
                for (int i = 0; i < m_clothToTryList.Count; i++)
                {
                    WSManager.Instance.SendGift(Const.TYPE_GIFT.FROM_SHOP, false, false, m_clothToTryList[i].itemModel, m_clothToTryList[i].shop, null, null);
                }
            }
            else
            {
                ElementModel[] elementModelList = new ElementModel[m_clothToTryList.Count];

		        bool bItemAsked = false;
		        uint iIdItemAsked = 0;

		        // Id of the item the character's AI currently wants; 0 when there is none, which
		        // disables the match below.
		        if(Main.Instance.myPerfectMan.aiController.ItemWanted != null)
                {
			        iIdItemAsked = Main.Instance.myPerfectMan.aiController.ItemWanted.id;
		        }

                for (int i = 0; i < m_clothToTryList.Count; i++)
                {
                    if (Main.Instance.BuyItem(m_clothToTryList[i].itemModel, m_clothToTryList[i].shop, out elementModelList[i], false))
                    {
				        if (iIdItemAsked > 0)
                        {
					        if (m_clothToTryList[i].itemModel != null)
                            {
						        if (iIdItemAsked == m_clothToTryList[i].itemModel.id)
                                {
							        bItemAsked = true;
						        }
					        }
				        }
                    }
                    else
                    {
                        // achat mis en echec
				        iIdItemAsked = 0;
				        bItemAsked = false;
                    }
			    }

                // Maps each bought element's item type to its element id for the change log;
                // Dictionary.Add throws if two bought elements share an item type.
                Dictionary<uint, uint> changedClothes = new Dictionary<uint,uint>();
			    foreach (ElementModel elementModel in elementModelList)
			    {
				    if (elementModel != null)
                    {
					    changedClothes.Add(elementModel.itemModel.itemTypeId, elementModel.id);
					    m_character.WearCloth(elementModel, true, true);
				    }
			    }
			
                m_character.SaveTempPlayer();

			    ActionLoggerManager.instance.AddAction(new ChangeClothesLog(changedClothes));

			    Reset();
                // When the wanted item was bought, the popup is closed and the AI ends its
                // behaviour and plays its happy animation.
                if (bItemAsked && m_PopupBuyCloth != null)
                {
                    // close shop
					m_PopupBuyCloth.ClosePopup();
					m_character.aiController.EndBehavior(true);
					m_character.aiController.PlayAnimTag(GDModel.instance.animHappy_Tag, false, null, null, null);
				} 
            }
        }

        /// <summary>
        /// The truth test on m_character skips dressing when no character is set.
        /// </summary>
        private void OnAddCloth(SClothToTry _cloth)
        {
            if (m_character)
            {
                m_character.TryCloth(_cloth.itemModel);
            }
        }

        /// <summary>
        /// Restores the default cloth for the entry's slot; entries whose sheet has no mapped item
        /// type leave the character unchanged.
        /// </summary>
        private void OnRemoveCloth(SClothToTry cloth)
        {
            ItemModel.ItemType clothTypeId;
            if (m_character && GetClothItemTypeFromShop(cloth.shop, cloth.sheet, out clothTypeId))
            {
                m_character.RestoreDefaultCloth(clothTypeId);
            }
        }

        public void Dump()
        {
        }
    }
    #endregion
}
