/*
 * Base behaviour for a paged shop panel: a derived class fills _listCompleteShop and the category
 * data in Init, which Awake calls after caching the Main player and game-data models. Show finds
 * the movie clip's buttons by buttonName and wires their handlers, and Hide hides them again.
 * Sub-category tabs call OnSubCategory, which builds _listShow from the complete list and resets
 * paging. ShowItemToShow is the one renderer: it maps each item button to _listShow[button index +
 * _displayIndex] and rebuilds previews, prices, names, levels and kit skill icons. The navigation,
 * buy and mall handlers skip their action while Freeze has cleared _notFreeze.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MelviFen.Unity;

public abstract class ShopBase : GUIElemBase, IFooterState {
    
    #region static layer const
    
    /// <summary>
    /// Tab layers toggled by ShowLayer; SHOP_NEW and SHOP_FOOD are not in this array, so passing
    /// either of them to ShowLayer hides all four tabs.
    /// </summary>
    protected static readonly string[] LAYER_SHOP = new string[] { SHOP_BUILD, SHOP_FURNITURE, SHOP_SKILL, SHOP_KIT };
    
    #endregion
    
    #region static color const
    
    /// <summary>
    /// Default tint for item buttons, copied into _colorBtn.
    /// </summary>
    protected static readonly Color BASE_COLOR = new Color32(255, 125, 0, 255);
    protected static readonly Color PREMIUM_BTN_COLOR = new Color32(255, 205, 0, 255);
    /// <summary>
    /// The four kit colors also act as tier keys: GetColorBtn returns one of these instances and
    /// SetBtnLayout compares against them to pick the gold, silver, bronze or plain panel layer, so
    /// a value change affects both the tint and which layer shows.
    /// </summary>
    protected static readonly Color KIT_COLOR = new Color32(75, 205, 0, 255);
    protected static readonly Color KIT_COLOR_BRONZE = new Color32(205, 125, 0, 255);
    protected static readonly Color KIT_COLOR_SILVER = new Color32(125, 125, 125, 255);
    protected static readonly Color KIT_COLOR_GOLD = new Color32(225, 185, 0, 255);
    protected static readonly Color NEW_COLOR = new Color32(55, 210, 210, 255);
    protected static readonly Color TXT_COLOR = new Color32(255, 255, 255, 255);

    /// <summary>
    /// Tint used by GetColorBtn for ordinary items, by InitBaseButtons for the first layout pass,
    /// and as the text color of category tabs in SetCategoryBtn; a derived class must change it
    /// before Show for the change to reach the first layout.
    /// </summary>
    protected Color _colorBtn = BASE_COLOR;
    /// <summary>
    /// Text color applied to the category title by SetCategoryShop.
    /// </summary>
    protected Color _colorTxt = TXT_COLOR;

    #endregion
    
    #region member
    // informations sur la map
    protected PlayerModel _playerInfo;
    /// <summary>
    /// Supplies the kit tier thresholds read by GetColorBtn.
    /// </summary>
    protected GDModel _gdModel;

    //PopUp pour achat des kits
    protected UMovieClipBase _kitPopUp;
    
    // nom de la catégorie en cours
    protected string _nameShop = string.Empty;
    /// <summary>
    /// Filled by OnSubCategory with the items the player can use first, followed by up to one page
    /// of higher-level items; ShowItemToShow reads it starting at _displayIndex.
    /// </summary>
    protected List<ItemModel> _listShow;        // List des Items en vente pour la catégorie
    protected List<ItemModel> _listCompleteShop;   // la liste de tous les Items en vente (sans les catégories)
    /// <summary>
    /// Distinct category ids in first-seen order, built by InitCategory; position n here is shown
    /// on sub-category button n.
    /// </summary>
    protected List<uint> _listCategory;
    /// <summary>
    /// Holds an itemTypeId or a kit subcategory value, whichever InitCategory collected;
    /// OnVerifCategory compares each tab's parameter against it.
    /// </summary>
    protected uint _currentCategory;
    /// <summary>
    /// Id lists read by FindSpecificTypeItems and FindSpecificShopTypeItems; both lists are matched
    /// against itemTypeId, and they must be assigned before either predicate runs.
    /// </summary>
    protected int[] _itemTypeToFind;
    protected int[] _itemShopTypeToFind;

    // Structure pour les boutons de la shop
    protected List<GUIButton> _btnItemShop;
    /// <summary>
    /// Sorted by the trailing digit of each button's GameObject name at the end of InitBaseButtons.
    /// </summary>
    protected List<GUIButton> _btnSubCategory;
    
    /// <summary>
    /// Preview objects created by ShowItemToShow and destroyed by DestroyItemShow before each
    /// redraw.
    /// </summary>
    protected List<ObjectPreview> _objectPreview;

    /// <summary>
    /// The navigation handlers keep it between 0 and max(0, _listShow.Count - _btnItemShop.Count);
    /// OnSubCategory resets it to 0.
    /// </summary>
    protected int _displayIndex;       // index dans _listShow du premier item affiché (pour les pages suivantes et précédentes)
    protected Main _mainClass;

    // kit shop
    protected bool _kit = false;
    /// <summary>
    /// May be null. When set, it supplies promo percentages for prices, marks a kit shop (skill
    /// display instead of XP, clicks do not buy), and gives the shop type passed to Main.BuyItem;
    /// while it is null, price texts are not rewritten.
    /// </summary>
    protected ShopModel _currentShop;
    /// <summary>
    /// True after Awake and UnFreeze, false after Freeze; the paging, buying and mall handlers test
    /// it, while OnSubCategory does not.
    /// </summary>
    protected bool _notFreeze;
    
    #endregion
    
    #region register tag
    
    // layer
    protected const string SHOP_BUILD = "layer_tab_build_shop";
    protected const string SHOP_FURNITURE = "layer_tab_furniture_shop";
    protected const string SHOP_SKILL = "layer_tab_skill_shop";
    protected const string SHOP_KIT = "layer_tab_kit_shop";
    protected const string SHOP_NEW = "layer_tab_new_shop";
    protected const string SHOP_FOOD = "layer_tab_food_shop";
    protected const string SHOP_DECOR = "layer_tab_kit_shop";
    private const string TXT_CATEGORY_NAME = "mc_txt_shop_category";

    protected const string REPAIR_TXT_KEY = "txt_object_kit_repair";
    protected const string SPORT_TXT_KEY = "txt_object_kit_sport";
    protected const string ART_TXT_KEY = "txt_object_kit_art";
    protected const string NATURE_TXT_KEY = "txt_object_kit_nature";
    protected const string CLEAN_TXT_KEY = "txt_object_kit_clean";

    protected const string COOK_TXT_KEY = "txt_object_kit_cook";
    protected const string FASHION_TXT_KEY = "txt_object_kit_fashion";
    protected const string INGENIOUS_TXT_KEY = "txt_object_kit_ingenious";

    protected const string COLOR_BTN_PANEL = "color_panel_item";
    protected const string LAYER_KIT_ELEMENT = "layer_kit_elements";
    protected const string LAYER_GOLD = "layer_panel_gold";
    protected const string LAYER_SILVER = "layer_panel_silver";
    protected const string LAYER_BRONZE = "layer_panel_bronze";
    protected const string LAYER_ITEM = "layer_panel_item";
    protected const string LAYER_SKILL_ICON = "layer_skill_icon";
    protected const string LAYER_XP_ICON = "layer_xp_icon";
    protected const string LAYER_PRICE_COIN = "layer_coin_icone";
    protected const string LAYER_PRICE_LOVE = "layer_love_point";

    // tag_
    protected const string CONTENT_TAG = "content_shop";
    protected const string PRICE_TXT_TAG = "txt_nbr_price_item";
    protected const string NAME_TXT_TAG = "txt_item_name";
    protected const string LVL_TXT_TAG = "txt_nbr_xp";
    /// <summary>
    /// InitBaseButtons and DestroyBaseButtons compare these values with GUIButton.buttonName, so
    /// the string value, not the constant's name, must match the button in the movie clip.
    /// </summary>
    protected const string BTN_PREVIOUS = "btn_previous";
    protected const string BTN_NEXT = "btn_next";
    protected const string BTN_NEXT_PAGE = "btn_end";
    protected const string BTN_PREVIOUS_PAGE = "btn_begin";
    protected const string BTN_END = "btn_next_page";
    protected const string BTN_BEGIN = "btn_previous_page";
    /// <summary>
    /// Matched with Contains, so any button whose buttonName includes this prefix becomes a tab;
    /// the GameObject names must also end in a digit for the sort in InitBaseButtons.
    /// </summary>
    protected const string BTN_SUBCATEGORY = "btn_subcategory_";
    /// <summary>
    /// InitCategory loops over indexes 0 through this value inclusive.
    /// </summary>
    protected const int NB_BTN_SUBCATEGORY = 5;
    protected const string BTN_ITEM_SHOP = "btn_item_shop";
    protected const string BTN_MALL = "btn_mall";

    /// <summary>
    /// Sub-clip inside each item button whose skill icons SetIconSkillLayer updates in kit shops.
    /// </summary>
    protected const string MC_SKILL_REQUIRED = "mc_skill_required";
    protected const string MC_TXT_NBR_SKILL_REQUIRED = "mc_txt_nbr_skill";

    // icons 
    protected const string BONUS_ICON_REPAIR = "layer_repair";
    protected const string BONUS_ICON_ART = "layer_art";
    protected const string BONUS_ICON_COOK = "layer_cook";
    protected const string BONUS_ICON_SPORT = "layer_sport";
    protected const string BONUS_ICON_FASHION = "layer_fashion";
    protected const string BONUS_ICON_NATURE = "layer_nature";
    protected const string BONUS_ICON_CLEANNESS = "layer_clean";
    protected const string BONUS_ICON_GENIOUS = "layer_ingenious";
    
    #endregion
    
    /// <summary>
    /// Registers the element with GUI element type NONE.
    /// </summary>
    public ShopBase() : base(GUIManager.GUI_ELEM_TYPE.NONE) { }

    /// <summary>
    /// Assigns the given value as textId on every text element under the category-title tag,
    /// including inactive ones, and tints each with _colorTxt.
    /// </summary>
    protected void SetCategoryShop(string name)
    {
        UMovieClipBase catName = guiMovieClip.FindByTag(TXT_CATEGORY_NAME);
        UMovieClipText[] all = catName.GetComponentsInChildren<UMovieClipText>(true);
        foreach(UMovieClipText i in all)
        {
            i.textId = name;
            i.color = _colorTxt;
        }
    }

    /// <summary>
    /// Init shop referring to the kind of the shop
    /// init categories, hide not used layers
    /// should be call in form calling popup.
    /// </summary>
	protected abstract void Init();
	
    /// <summary>
    /// Order matters: the Main models, the preview and category lists and _notFreeze are ready
    /// before Init runs, but _btnItemShop and _btnSubCategory do not exist until Show calls
    /// InitBaseButtons.
    /// </summary>
    protected virtual void Awake()
    {
        guiMovieClip = GetComponent<UMovieClip>();

        _mainClass = Main.Instance;
        _playerInfo = _mainClass.Player;
        _gdModel = _mainClass.gdModel;

        _objectPreview = new List<ObjectPreview>();
        _listCategory = new List<uint>();

        this._notFreeze = true;
        Init();
    }

    /// <summary>
    /// Rebuilds both button lists on every Show, scanning all GUIButtons under the movie clip and
    /// routing each to its handlers by buttonName.
    /// </summary>
    private void InitBaseButtons()
    {
        // list of item's btn in shop, to use buyItem
        _btnItemShop = new List<GUIButton>();

        // list of subcategory's btn in shop, to have access to the different item 
        _btnSubCategory = new List<GUIButton>();
        // init btn back to footer & init btn item (some item may not be displayed)
        GUIButton[] all = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
        // The true flag includes inactive buttons, so hidden buttons are wired too.
        foreach(GUIButton i in all)
        {
            switch(i.buttonName)
            {
                case BTN_ITEM_SHOP:
                    // Item buttons buy on click, use OnCheckItem as their check delegate and
                    // OutItem on exit; the ToolTipLauncher added here is the one ShowItemToShow
                    // later configures.
                    i.SetCallBack(guiType, ClickItem, OnCheckItem, null, OutItem, null, null);
                    i.gameObject.AddComponent<ToolTipLauncher>();
                    _btnItemShop.Add(i);
                    i.Visible = true;
                    // ClampForever keeps each animation on its last frame after it ends.
                    Utils.SetWrapAnimationRecursively(i.gameObject, WrapMode.ClampForever);
                    break;
                // Every forward-moving button gets OnCheckNext and every backward-moving one gets
                // OnCheckPrevious as its check delegate.
                case BTN_NEXT:
                    i.SetCallBack(guiType, OnBtnNext, OnCheckNext, null, null, null, null);
                    i.Visible = true;
                    break;
                case BTN_PREVIOUS:
                    i.SetCallBack(guiType, OnBtnPrevious, OnCheckPrevious, null, null, null, null);
                    i.Visible = true;
                    break;
                case BTN_END:
                    i.SetCallBack(guiType, OnEnd, OnCheckNext, null, null, null, null);
                    i.Visible = true;
                    break;
                case BTN_BEGIN:
                    i.SetCallBack(guiType, OnBegin, OnCheckPrevious, null, null, null, null);
                    i.Visible = true;
                    break;
                case BTN_NEXT_PAGE:
                    i.SetCallBack(guiType, OnNextPage, OnCheckNext, null, null, null, null);
                    i.Visible = true;
                    break;
                case BTN_PREVIOUS_PAGE:
                    i.SetCallBack(guiType, OnPreviousPage, OnCheckPrevious, null, null, null, null);
                    i.Visible = true;
                    break;
                case BTN_MALL:
                    i.SetCallBack(guiType, OnMall, null, null, null, null, null);
                    i.Visible = true;
                    break;
                default:
                    // Tabs start with LockState "on"; their parameter (the category id) is set
                    // later by SetCategoryBtn.
                    if (i.buttonName.Contains(BTN_SUBCATEGORY))
                    {
                        _btnSubCategory.Add(i);
                        i.SetCallBack(guiType, OnSubCategory, OnVerifCategory, null, null, null, null);
                        i.LockState = "on";
                    }
                    break;
            }
            
        }

        // Orders item buttons left to right so that button index i shows item i + _displayIndex;
        // the x difference is truncated to int, so buttons less than one unit apart compare as
        // equal.
        _btnItemShop.Sort(delegate (GUIButton b1, GUIButton b2) { return (int)(b1.transform.position.x - b2.transform.position.x); });
        foreach (var btt in _btnItemShop)
        {
            // First layout pass with _colorBtn and the current _kit flag, before any item is
            // assigned.
            SetBtnLayout(btt.GetMovieClip(),_colorBtn,_kit);
        }

        // Sorts by the last character of the GameObject name (b.name, not buttonName) parsed as a
        // digit, so only one digit is read and a name ending in a non-digit makes int.Parse throw
        // a FormatException.
        _btnSubCategory.Sort(delegate (GUIButton b1, GUIButton b2) { return (int.Parse(b1.name[b1.name.Length - 1]+"")) - (int.Parse(b2.name[b2.name.Length - 1] + "")); });
    }

    /// <summary>
    /// Hides item and navigation buttons and removes their colliders; the mall and tab buttons are
    /// left as they are, and _btnSubCategory keeps its entries while _btnItemShop is emptied.
    /// </summary>
    private void DestroyBaseButtons()
    {
        GUIButton[] all = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
        foreach (GUIButton i in all)
        {
            switch (i.buttonName)
            {
                case BTN_ITEM_SHOP:
                case BTN_NEXT:
                case BTN_PREVIOUS:
                case BTN_END:
                case BTN_BEGIN:
                case BTN_PREVIOUS_PAGE:
                case BTN_NEXT_PAGE:
                    i.Visible = false;
                    i.DestroyCollider();
                    break;
                default:
                    break;
            }
        }
        _btnItemShop.Clear();
    }

    /// <summary>
    /// _btnItemShop and _btnSubCategory exist only after this runs, so InitCategory and
    /// ShowItemToShow depend on it; an override should call it before using either list.
    /// </summary>
    public virtual void Show(object param=null)
    {
        InitBaseButtons();
    }

    public void UpdateScreen(float width) { }      // nothing to do

    public virtual void Hide()
    {
        DestroyBaseButtons();
    }

    /// <summary>
    /// Suspends paging, buying and the mall button until UnFreeze.
    /// </summary>
    public void Freeze()
    {
        _notFreeze = false;
    }

    public void UnFreeze()
    {
        _notFreeze = true;
    }

    /// <summary>
    /// Shows only the named tab layer among LAYER_SHOP and hides the other three.
    /// </summary>
    protected void ShowLayer(string layerToShow)
    {
        UMovieClipLayer layer;
        foreach(string layerName in LAYER_SHOP)
        {
            layer = this.guiMovieClip.GetLayer(layerName);
            layer.Visible = (layerName == layerToShow);
        }
    }

    /// <summary>
    /// donne la bonne couleur à un btn d'item en fonction du layour d'aucun ou de kit
    /// </summary>
    protected void SetBtnLayout(UMovieClip btnMoviClip, Color color, bool kit)
    {
        // Tints the parent UMovieClipElement of each clip tagged as a color panel, not the tagged
        // clip itself.
        UMovieClipBase[] all = btnMoviClip.FindAllByTag(COLOR_BTN_PANEL);
        foreach(UMovieClipBase i in all)
        {
            UMovieClipElement c = i.transform.parent.GetComponent<UMovieClipElement>();
            c.Color = color;
        }
        // The kit elements layer follows the kit flag, whatever the color.
        btnMoviClip.GetLayer(LAYER_KIT_ELEMENT).Visible = kit;
        if (kit)
        {
            // In kit mode the tier layer is chosen by color equality, so a color that matches none
            // of the four kit colors, such as the premium color, leaves all four layers hidden.
            btnMoviClip.GetLayer(LAYER_GOLD).Visible = (color == KIT_COLOR_GOLD);
            btnMoviClip.GetLayer(LAYER_SILVER).Visible = (color == KIT_COLOR_SILVER);
            btnMoviClip.GetLayer(LAYER_BRONZE).Visible = (color == KIT_COLOR_BRONZE);
            btnMoviClip.GetLayer(LAYER_ITEM).Visible = (color == KIT_COLOR);
        }
        else
        {
            // Outside kit mode only the plain item layer is shown.
            btnMoviClip.GetLayer(LAYER_GOLD).Visible = false;
            btnMoviClip.GetLayer(LAYER_SILVER).Visible = false;
            btnMoviClip.GetLayer(LAYER_BRONZE).Visible = false;
            btnMoviClip.GetLayer(LAYER_ITEM).Visible = true;
        }
    }
    
    /// <summary>
    /// Kit items in kit mode get a tier color from bonusSuccess; for example, with thresholds
    /// bronze 20, silver 50 and gold 80, a bonus of 10 gives KIT_COLOR, 55 gives silver and 80 or
    /// more gives gold.
    /// </summary>
    protected Color GetColorBtn(ItemModel item, bool kit)
    {
        Color color;
        if (kit && item.itemTypeId == (uint)ItemModel.ItemType.KIT)
        {
            if(item.bonusSuccess < _gdModel.kitLevelBronze)
                color = KIT_COLOR;
            else if(item.bonusSuccess < _gdModel.kitLevelSilver)
                color = KIT_COLOR_BRONZE;
            else if (item.bonusSuccess < _gdModel.kitLevelGold)
                color = KIT_COLOR_SILVER;
            else
                color = KIT_COLOR_GOLD;
        }
        else if (item.isPremium)
        {
            // Premium applies only when the kit tier branch did not match.
            color = PREMIUM_BTN_COLOR;
        }
        else
        {
            color = _colorBtn;
        }
        return color;
    }

    /// <summary>
    /// permet d'afficher les items d'une catégorie en remplacement des items déjà chargés
    /// </summary>
    protected void ShowItemToShow()
    {
        // Because love is always true, the love-price layer below shows exactly when isLovePrice
        // is true, the opposite of the coin layer.
        bool love = true;
        // Removes the previous page's previews first; otherwise each redraw would stack new
        // preview objects over the old ones.
        DestroyItemShow();

        for (int i = 0; i < _btnItemShop.Count; i ++)
        {
            GUIButton currBtn = _btnItemShop[i];
            UMovieClip clip = currBtn.GetMovieClip();

            // Buttons past the end of the list are hidden; for example, with 4 buttons,
            // _displayIndex 4 and 6 items, buttons 0 and 1 show items 4 and 5 and buttons 2 and 3
            // are hidden.
            if (_listShow == null || i + _displayIndex >= _listShow.Count)
            {
                currBtn.Visible = false;
            }
            else
            {
                currBtn.Visible = true;
                // set tooltip launcher
                ToolTipLauncher launcher = clip.GetComponent<ToolTipLauncher>();

                // Without a content_shop clip the button is left visible but its item, texts and
                // preview are not updated.
                UMovieClipBase[] content = clip.FindAllByTag(CONTENT_TAG);
                if (content == null)
                {
                    Debug.Log("Panel " + i + " n'a pas de content_shop dans " + this);
                    continue;
                }
            
                ItemModel item = _listShow[i + _displayIndex];

                // Stores the item on the button so ClickItem and OnCheckItem receive it as their
                // parameter.
                currBtn.Param(item);

                if (launcher != null)
                {
                    // The tooltip launcher added in InitBaseButtons gets the item-description
                    // tooltip for this item.
                    launcher.SetParameters(GUIManager.TOOLTIP.ToolTipItemDesc, -1, -1, new ToolTip.ToolTipParameters(item, -1));
                }

                // Reapplies tier, premium or base tint each redraw, since a button may have shown
                // another item before.
                SetBtnLayout(clip, GetColorBtn(item, _kit), _kit);

                ItemModel itemPreview = null;
                ObjectPreview tmp = null;

                // creation de l'itm present dans le panel
                UMovieClipBase panel = content[0];

                // A preview is built only when the content panel has a grandparent transform to
                // hold it.
                if (panel.transform.parent != null && panel.transform.parent.parent != null)
                {
                    panel.Visible = true;
                    // The preview holder sits under the panel's grandparent at the panel's
                    // position, so it is not a child of the panel itself.
                    GameObject objectPrev = new GameObject(item.namePreview);
                    objectPrev.transform.parent = panel.transform.parent.parent;
                    objectPrev.transform.position = panel.transform.position;

                    tmp = null;
                    // A kit with a product id previews the product it contains rather than the kit
                    // item.
                    if (_kit && item.kitProductID != 0)
                    {
                        itemPreview = ItemModel.GetItemModel(item.kitProductID);
                    }
                    else
                    {
                        itemPreview = item;
                    }

                    // A preview is created only if at least one of the preview, texture or
                    // resource names is non-empty.
                    if (!string.Equals(itemPreview.namePreview, string.Empty) || !string.Equals(itemPreview.nameTex, string.Empty) || !string.Equals(itemPreview.nameResources, string.Empty))
                    {
                        tmp = ObjectFactory.instance.createObjectPreview(itemPreview, objectPrev, 32.5f);
                    }

                    // Only created previews are tracked, so DestroyItemShow removes exactly these.
                    if (tmp != null)
                        _objectPreview.Add(tmp);
                }

                // Pour corriger bug item et items en vente
                HideContentPanels(content);

                // update price
                UMovieClipBase[] price = clip.FindAllByTag(PRICE_TXT_TAG);
                // Base price; the displayed value is scaled by the shop promo percentage below.
                int priceInt = item.GetPrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE);
                clip.GetLayer(LAYER_PRICE_COIN).Visible = !item.isLovePrice;
                clip.GetLayer(LAYER_PRICE_LOVE).Visible = (item.isLovePrice == love);
                
                #region PROMO STUFF
                foreach (UMovieClipBase j in price)
                {
                    UMovieClipText[] texts = j.GetComponentsInChildren<UMovieClipText>(true);
                    foreach (UMovieClipText k in texts)
                    {
                        if (k != null && _currentShop != null)
                        {
                            k.SetOutlineText(true, Const.DEFAULT_TEXT_OUTLINE_COLOR, 1f);
                            float purcentPromo = _currentShop.GetItemPromo(item);
                                
                            // For example, a base price of 200 with a promo value of 75 gives
                            // round(200 * 75 / 100) = 150.
                            int priceWithPromo = Mathf.RoundToInt(priceInt * purcentPromo / 100f);
                            k.SetText(priceWithPromo.ToString());
                            
                        }
                    }
                }
                #endregion
                
                UMovieClipBase[] name = clip.FindAllByTag(NAME_TXT_TAG);
                foreach (UMovieClipBase j in name)
                {
                    UMovieClipText[] texts = j.GetComponentsInChildren<UMovieClipText>(true);
                    foreach (UMovieClipText k in texts)
                    {
                        if (k != null)
                        {
                            // Only the first entry of names is displayed.
                            k.SetText(item.names[0]);
                        }
                    }
                }

                UMovieClipBase[] lvl = clip.FindAllByTag(LVL_TXT_TAG);
                foreach (UMovieClipBase j in lvl)
                {
                    UMovieClipText[] texts = j.GetComponentsInChildren<UMovieClipText>(true);
                    foreach (UMovieClipText k in texts)
                    {
                        if (k != null)
                        {
                            k.SetText(item.level.ToString());
                        }
                    }
                }

                // Kit shops show the shop's skill icon, the minimum skill and the bonus count
                // instead of the XP level icon.
                if (_currentShop != null && ShopModel.IsKitShop(_currentShop))
                {
                    SetIconSkillLayer(string.Empty, clip, ShopModel.SkillForShop(_currentShop));
                    // The same skill icon is also set inside the required-skill sub-clip of the
                    // button.
                    SetIconSkillLayer(string.Empty, clip.FindByTag(MC_SKILL_REQUIRED) as UMovieClip, ShopModel.SkillForShop(_currentShop));
                    UMovieClipBase[] requ = clip.FindAllByTag(MC_TXT_NBR_SKILL_REQUIRED);
                    foreach (UMovieClipBase j in requ)
                    {
                        UMovieClipText[] texts = j.GetComponentsInChildren<UMovieClipText>(true);
                        foreach (UMovieClipText k in texts)
                        {
                            if (k != null)
                            {
                                k.SetText(item.kitSkillMin.ToString());
                            }
                        }
                    }

                    UMovieClipBase[] subSkill = clip.FindAllByTag("mc_txt_nbr_bonus_kit");
                    
                    clip.GetLayer(LAYER_SKILL_ICON).Visible = true;
                    clip.GetLayer(LAYER_XP_ICON).Visible = false;
                    foreach (UMovieClipBase j in subSkill)
                    {
                        UMovieClipText[] texts = j.GetComponentsInChildren<UMovieClipText>(true);
                        foreach (UMovieClipText k in texts)
                        {
                            if (k != null)
                            {
                                // Bonus count is bonusSuccess in steps of 20, rounded down; for
                                // example, 45 gives 2 and 19 gives 0.
                                int val = Mathf.FloorToInt(item.bonusSuccess / 20f);
                                k.SetText(val.ToString());
                            }

                        }
                    }
                }
                else
                {
                    // Non-kit shops show the XP icon layer and hide the skill icon layer.
                    clip.GetLayer(LAYER_SKILL_ICON).Visible = false;
                    clip.GetLayer(LAYER_XP_ICON).Visible = true;
                }
            }
        }
    }

    /// <summary>
    /// Init subCategory(tab) List of the current item's shop(_currentList)
    /// This method should be called in Init() overrided method of child class
    /// </summary>
    /// <param name="listToSearch">List to point ou the item's categories in it</param>
    protected void InitCategory(List<ItemModel> listToSearch)
    {
        // Rebuilds categories from scratch; needs _btnSubCategory already filled by Show.
        _listCategory.Clear();

        foreach (ItemModel i in listToSearch)
        {
            // Items not integrated in game add no category, matching the integratedingame filter
            // in OnSubCategory.
            if (!i.integratedingame)
                continue;

            // si item non kit
            if (i.itemTypeId != (uint)ItemModel.ItemType.KIT)
            {
                if (!_listCategory.Contains(i.itemTypeId))
                    _listCategory.Add(i.itemTypeId);
            }
            // si item kit, on ne met pas les kits premiums
            else if (i.kitSubcategory != 8u)
            {
                if (!_listCategory.Contains(i.kitSubcategory))
                    _listCategory.Add(i.kitSubcategory);
            }
        }

        // Tabs with an index below the category count are shown and configured, the rest are
        // hidden; for example, 3 categories show tabs 0 to 2 and hide the remaining tabs;
        // afterwards the first category becomes current.
        for (int cntCategory = 0; cntCategory <= NB_BTN_SUBCATEGORY; cntCategory++)
        {
            if (_listCategory.Count > cntCategory)
            {
                _btnSubCategory[cntCategory].Visible = true;

                SetCategoryBtn(_btnSubCategory[cntCategory], _listCategory[cntCategory]);
            }
            else
            {
                _btnSubCategory[cntCategory].Visible = false;
            }
        }
        // on met ds le shop1 la catégory 1
        if (_listCategory.Count != 0)
            _currentCategory = _listCategory[0];
    }

    /// <summary>
    /// Stores the category id as the tab's parameter and sets its label from
    /// TextKey.ItemTypeTextIdType, which is looked up by the category's position in the ItemType
    /// enum's value order.
    /// </summary>
    protected virtual void SetCategoryBtn(GUIButton btnToConfigure, uint itemCategory)
    {
        btnToConfigure.Param(itemCategory);
        UMovieClipText[] txtType = btnToConfigure.GetComponentsInChildren<UMovieClipText>(true);

        // Casting a category id that is not a defined ItemType value gives an index of -1, which
        // takes the error branch below.
        ItemModel.ItemType[] itemTypeArray = (ItemModel.ItemType[])Enum.GetValues(typeof(ItemModel.ItemType));
        int itemTypeTextIndex = Array.IndexOf(itemTypeArray, (ItemModel.ItemType)itemCategory);
        foreach (UMovieClipText i in txtType)
        {
            // An out-of-range index is logged once per text element, and that label keeps its
            // previous text id.
            if (itemTypeTextIndex >= TextKey.ItemTypeTextIdType.Length || itemTypeTextIndex < 0)
            {
                Debug.LogError("Index " + itemTypeTextIndex + " inconnue => " + (ItemModel.ItemType)itemCategory);
                continue;
            }
            else
            {
                i.textId = TextKey.ItemTypeTextIdType[itemTypeTextIndex];
                i.color = _colorBtn;
            }
        }
    }

    /// <summary>
    /// Main fn : Display the tab category parameter in the shop 
    /// Use param(_currentCategory) to recover the item's cat to display
    /// </summary>
    /// <returns>true if action has to be done</returns>
    /// <param name="obj"></param>
    protected virtual bool OnSubCategory(object parameter = null)
    {
        // A null parameter keeps the current category, so the same category is rebuilt and paging
        // restarts.
        if (parameter != null)
        {
            this._currentCategory = (uint)parameter;
        }

        // recherche l'itm ds la liste des tous les items du shop
        List<ItemModel> itemToShow = new List<ItemModel>();
        this._listShow = new List<ItemModel>();
        // Matches on itemTypeId only, and keeps integrated items only.
        itemToShow = _listCompleteShop.FindAll(delegate (ItemModel obj) { return this._currentCategory == obj.itemTypeId && obj.integratedingame; });

        
        // recherche le nombre d'item ayant un niveau supérieur au niveau du joueurs
        int cntSuperiorLevelItem = 0;
        // Items at or below the player's level go in first; higher-level ones are only counted
        // here.
        foreach (ItemModel i in itemToShow)
        {
            if (i.level > Main.Instance.myPerfectMan.PlayerInfo.level) { 
                cntSuperiorLevelItem++;
            } else { 
                _listShow.Add(i); 
            }
        }
        
        // compte le nb d'item à ajouter pour retombé sur un multiple du nb d'item affiché
        int cntItemToShow = itemToShow.Count - cntSuperiorLevelItem;
        // Pads with higher-level items so the list ends on a full page; for example, 4 buttons and
        // 6 usable items give 4 - 2 = 2 locked items, 8 in all, while 8 usable items give 4 - 0 =
        // 4 more. If fewer locked items exist, all of them are appended.
        int nbLastItemToAdd = _btnItemShop.Count - (cntItemToShow % _btnItemShop.Count);
        int newAddedItem = 0;
        foreach (ItemModel i in itemToShow)
        {
            if(i.level > Main.Instance.myPerfectMan.PlayerInfo.level)
            {
                newAddedItem++;
                _listShow.Add(i);
            }
            if(newAddedItem == nbLastItemToAdd)
            {
                break;
            }
        }

        // A new category always starts on its first page.
        _displayIndex = 0;
        ShowItemToShow();
        
        return true;
    }

    /// <summary>
    /// verifie que la catégorie peut être affichée (vrai si elle n'est pas déjà affichée)
    /// </summary>
    /// <returns></returns>
    protected bool OnVerifCategory(object parameter)
    {
        // Returns true only for a non-null tab parameter that differs from the current category,
        // so the tab already shown reports false.
        if (parameter == null)
        {
            return false;
        }
        if (this._currentCategory != (uint)parameter)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Show the icon of the kit's skill in the 2 layers
    /// </summary>
    /// <param name="layer">the layer with the 8 icons</param>
    /// <param name="clip">the clip used when no layer is given</param>
    private void SetIconSkillLayer(string layer = "", UMovieClip clip = null, GDConst.SKILLS skill = 0)
    {
        // With an empty layer name the given clip is searched, which is the case for both calls in
        // ShowItemToShow; otherwise the tagged clip under guiMovieClip is used.
        UMovieClip layerBase = null;
        if (!layer.Equals(string.Empty))
            layerBase = (guiMovieClip.FindByTag(layer) as UMovieClip);
        else
            layerBase = clip;

        // disable all icons
        UMovieClipBase[] repIcon = layerBase.FindAllByName(BONUS_ICON_REPAIR);
        // All eight icon groups are hidden first so that at most one group stays visible.
        foreach (UMovieClipBase i in repIcon)
            i.Visible = false;

        UMovieClipBase[] cookIcon = layerBase.FindAllByName(BONUS_ICON_COOK);
        foreach (UMovieClipBase i in cookIcon)
            i.Visible = false;

        UMovieClipBase[] cleanIcon = layerBase.FindAllByName(BONUS_ICON_CLEANNESS);
        foreach (UMovieClipBase i in cleanIcon)
            i.Visible = false;

        UMovieClipBase[] sportIcon = layerBase.FindAllByName(BONUS_ICON_SPORT);
        foreach (UMovieClipBase i in sportIcon)
            i.Visible = false;

        UMovieClipBase[] natureIcon = layerBase.FindAllByName(BONUS_ICON_NATURE);
        foreach (UMovieClipBase i in natureIcon)
            i.Visible = false;

        UMovieClipBase[] fashIcon = layerBase.FindAllByName(BONUS_ICON_FASHION);
        foreach (UMovieClipBase i in fashIcon)
            i.Visible = false;

        UMovieClipBase[] geniousIcon = layerBase.FindAllByName(BONUS_ICON_GENIOUS);
        foreach (UMovieClipBase i in geniousIcon)
            i.Visible = false;

        UMovieClipBase[] artIcon = layerBase.FindAllByName(BONUS_ICON_ART);
        foreach (UMovieClipBase i in artIcon)
            i.Visible = false;

        // A skill value matching none of these cases, including the default 0, leaves every icon
        // hidden.
        switch (skill)
        {
            case GDConst.SKILLS.ART:
                foreach (UMovieClipBase i in artIcon)
                    i.Visible = true;
                break;
            case GDConst.SKILLS.CLEANNESS:
                foreach (UMovieClipBase i in cleanIcon)
                    i.Visible = true;
                break;
            case GDConst.SKILLS.COOK:
                foreach (UMovieClipBase i in cookIcon)
                    i.Visible = true;
                break;
            case GDConst.SKILLS.FASHION:
                foreach (UMovieClipBase i in fashIcon)
                    i.Visible = true;
                break;
            case GDConst.SKILLS.INGENOUS:
                foreach (UMovieClipBase i in geniousIcon)
                    i.Visible = true;
                break;
            case GDConst.SKILLS.NATURE:
                foreach (UMovieClipBase i in natureIcon)
                    i.Visible = true;
                break;
            case GDConst.SKILLS.BRICOLAGE:
                foreach (UMovieClipBase i in repIcon)
                    i.Visible = true;
                break;
            case GDConst.SKILLS.SPORT:
                foreach (UMovieClipBase i in sportIcon)
                    i.Visible = true;
                break;
        }
    }

    /// <summary>
    /// mets à jour les boutons en fonction de l'index et de la liste des itm affichés
    /// </summary>
    protected void SetListItemByShop()
    {
        // Replaces _listShow with an empty list, so a following ShowItemToShow hides every item
        // button.
        _listShow = new List<ItemModel>();
    }

    protected void DestroyItemShow()
    {
        // Destroys each tracked preview's GameObject and empties the list; a null or empty list
        // returns at once.
        if (_objectPreview == null || _objectPreview.Count <= 0)
            return;
        
        foreach (ObjectPreview obj in _objectPreview)
        {
            Destroy(obj.gameObject);
        }
        _objectPreview.Clear();
    }

    /// <summary>
    /// Predicate for list searches: true when the item's itemTypeId is in _itemTypeToFind.
    /// </summary>
    protected bool FindSpecificTypeItems(ItemModel item)
    {
        foreach (int idToFind in _itemTypeToFind)
        {
            if (idToFind == item.itemTypeId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same test as FindSpecificTypeItems, but against the _itemShopTypeToFind list, still
    /// comparing itemTypeId.
    /// </summary>
    protected bool FindSpecificShopTypeItems(ItemModel item)
    {
        foreach (int idToFind in _itemShopTypeToFind)
        {
            if (idToFind == item.itemTypeId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Scrolls back by one item, never below 0, and redraws even when already at 0.
    /// </summary>
    protected bool OnBtnPrevious(object obj)
    {
        if (this._notFreeze)
        {
            if (this._displayIndex > 0)
            {
                this._displayIndex--;
            }
            ShowItemToShow();
        }
        return true;
    }

    protected bool OnBtnNext(object obj)
    {
        if (this._notFreeze)
        {
            // Moves one item forward only while a further item exists; for example, 10 items on 4
            // buttons allow indexes up to 6.
            if (this._displayIndex < this._listShow.Count - this._btnItemShop.Count)
            {
                this._displayIndex++;
            }
            ShowItemToShow();
        }
        return true;
    }
        
    protected bool OnEnd(object obj)
    {
        if (this._notFreeze)
        {
            // Jumps to the last full page; for example, 10 items on 4 buttons give index 6, and 3
            // items give max(0, -1) = 0.
            _displayIndex = Mathf.Max(0, this._listShow.Count - this._btnItemShop.Count);

            ShowItemToShow();
        }
        return true;
    }

    protected bool OnBegin(object obj)
    {
        if (this._notFreeze)
        {
            _displayIndex = 0;

            ShowItemToShow();
        }
        return true;
    }

    protected bool OnNextPage(object obj)
    {
        if (this._notFreeze)
        {
            // Advances a full page but stops at the last full page; for example, 10 items on 4
            // buttons at index 4 give min(8, 6) = 6.
            _displayIndex = Mathf.Max(0, Mathf.Min(_displayIndex + _btnItemShop.Count, this._listShow.Count - this._btnItemShop.Count));
            ShowItemToShow();
        }
        return true;
    }

    protected bool OnPreviousPage(object obj)
    {
        if (this._notFreeze)
        {
            // Goes back a full page, clamped at 0; for example, from index 2 on 4 buttons it goes
            // to 0.
            _displayIndex = Mathf.Max(0, _displayIndex - _btnItemShop.Count);
            ShowItemToShow();
        }
        return true;
    }

    protected bool OnCheckNext(object obj)
    {
        // Same bound as OnBtnNext; reads _listShow and _btnItemShop, so both must exist when it is
        // called.
        return this._displayIndex < this._listShow.Count - this._btnItemShop.Count;
    }

    protected bool OnCheckPrevious(object obj)
    {
        // Shared check for all backward buttons: true unless already at the first item.
        return this._displayIndex > 0;
    }
    
    /// <summary>
    /// Turns off every Renderer under the content clips, including inactive ones, so the panel
    /// placeholders are not drawn; the preview holder built above is not a child of content[0].
    /// </summary>
    private void HideContentPanels(UMovieClipBase[] item)
    {
        foreach(UMovieClipBase curr in item)
        {
            Renderer[] all = curr.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer i in all)
            {
                i.enabled = false;
            }
        }
    }

    /// <summary>
    /// function called when a player clicking btn item in shop. this one call BuyItem
    /// and open popup
    /// </summary>
    /// <returns>true, if btn action has to be done</returns>
    /// <param name="obj">obj form btn</param>
    protected virtual bool ClickItem(object obj)
    {
        // Overridable click entry point; the base version only forwards to BuyItem.
        return BuyItem(obj);
    }

    /// <summary>
    /// calls FinalBuyItem of main class if the user doesn't move so much
    /// </summary>
    /// <returns>true, if btn functionnality has to be done</returns>
    /// <param name="obj">item object from params shop</param>
    protected bool BuyItem(object obj)
    {
        if (this._notFreeze)
        {
            // Clicks in a kit shop return true without buying anything.
            if (_currentShop != null && ShopModel.IsKitShop(_currentShop))
            {
                return true;
            }

            // A parameter that is not an ItemModel is passed on as null.
            ItemModel toAdd = obj as ItemModel;

            // Uses the current shop's type, or SHOP_NONE when no shop model is set; the last
            // argument marks the purchase as not from a personal shop.
            _mainClass.BuyItem(toAdd, (this._currentShop != null ? this._currentShop.TypeShop : ShopModel.TYPE_SHOP2.SHOP_NONE), false);  // personnal shop = false
        }
        return true;
    }

    /// <summary>
    /// Check item's level to lock all btn which have a superior item level
    ///  => prevent cheat
    /// </summary>
    /// <returns></returns>
    protected virtual bool OnCheckItem(object obj)
    {
        ItemModel item = obj as ItemModel;
        if (item == null) return false;
        // Compares against _playerInfo cached in Awake; a missing or non-item parameter gives
        // false.
        return item.level <= _playerInfo.level;
    }
    
    /// <summary>
    /// Called on pointerexit to hide tool tip
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    protected virtual bool OutItem(object obj)
    {
        // Base version does nothing on pointer exit and reports true.
        return true;
    }

    /// <summary>
    /// open the popup shop
    /// </summary>
    /// <returns></returns>
    private bool OnMall(object obj)
    {
        if (this._notFreeze)
        {
            // Opens the shop popup by its id; a frozen shop skips it but still returns true.
            PopupManager.instance.OpenPopup("popup_circle_shop");
        }

        return true;
    }

    /// <summary>
    /// check the actual shoplist item base on sphere config 
    /// </summary>
    protected void CheckGUIManager(ShopModel.TYPE_SHOP2 typeShop)
    {
        // Replaces the complete list with GUIManager's result for the given shop type; call it
        // before OnSubCategory so the filtered list is the one displayed.
        _listCompleteShop = GUIManager.Instance.CheckShopListItem(_listCompleteShop, typeShop);
    }
}
