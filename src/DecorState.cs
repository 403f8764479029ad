/*
 * Runs a kit shop screen, built on ShopBase, that lists decor items by category. Init gathers the
 * tab buttons once, and Show must come after it: Show reveals the tab layer, binds each known tab
 * to a decor type, then opens the NO_TYPE category. Picking a tab filters the item models down to
 * that decor type, sets the category label and restarts the display at index zero. Clicking an
 * item applies it as the outside ground texture when the current category is TEXTURE_SOL, and buys
 * it in every other category. Hide leaves decor mode, then removes the shown items and the tab
 * colliders.
 */
using System.Collections.Generic;
using UnityEngine;

public class DecorState : ShopBase
{
    private const string NAME_KIT_SHOP = "txt_Kit_Shop";

    private const string BTN_REPAIR = "btn_kit_repair";
    private const string BTN_ART = "btn_kit_art";
    private const string BTN_CLEAN = "btn_kit_clean";
    private const string BTN_COOK = "btn_kit_cook";
    private const string BTN_SPORT = "btn_kit_sport";
    private const string BTN_FASHION = "btn_kit_fashion";
    private const string BTN_NATURE = "btn_kit_nature";
    private const string BTN_GENIOUS = "btn_kit_ingenious";

    //icons
    private const string LAYER_KIT_ICON = "layer_kit_icon";
    private const string ICON_ART = "layer_art";
    private const string ICON_REPAIR = "layer_repair";
    private const string ICON_CLEAN = "layer_clean";
    private const string ICON_COOK = "layer_cook";
    private const string ICON_SPORT = "layer_sport";
    private const string ICON_FASHION = "layer_fashion";
    private const string ICON_NATURE = "layer_nature";
    private const string ICON_GENIOUS = "layer_ingenious";

    private GUIButton[] _buttons;
    /// <summary>
    /// Set by ShowDecor; it picks both the category label and which branch ClickItem takes.
    /// </summary>
    private ItemModel.TYPE_DECOR _currentDecorType;
    private static Dictionary<string, int> lp;

	protected override void Awake ()
    {
        guiType = GUIManager.GUI_ELEM_TYPE.NONE;
        _colorBtn = KIT_COLOR;
        _colorTxt = KIT_COLOR;
        _nameShop = NAME_KIT_SHOP;
        base.Awake();
    }

    protected override void Init()
    {
        // The true argument also collects inactive children, so tabs that are hidden at this point
        // are still bound and cleaned up later.
        _buttons = _movieClip.GetLayer("layer_tab_kit_shop").GetComponentsInChildren<GUIButton>(true);
    }

   
	public override void Show (object param = null)
    {
        ShowLayer("layer_tab_kit_shop");
        base.Show();
        
        // Tabs are rebound on every Show, after base.Show, so each opening sets their params and
        // callbacks again.
        InitButtons();
        // The default category is NO_TYPE, which SelectCategoryName labels with REPAIR_TXT_KEY.
        ShowDecor(ItemModel.TYPE_DECOR.NO_TYPE);
	}
	
	public override void Hide ()
    {
        // Decor mode is cleared before the base hide runs.
        Main.Instance.IsDecorMode = false;
        base.Hide();
        DestroyItemShow();
        DestroysButtons();
	}

    private void InitButtons()
    {
        foreach (GUIButton tab in _buttons)
        {
            // A button whose name matches no case gets no param or callback here, but it is still
            // set to the "on" lock state below.
            switch (tab.buttonName)
            {
                case BTN_REPAIR:
                    tab.Param(ItemModel.TYPE_DECOR.NO_TYPE);
                    tab.SetCallBack(guiType, ShowDecorBtn, OnCheckBtn);
                    break;
                case BTN_SPORT:
                    tab.Param(ItemModel.TYPE_DECOR.ELEMENT_SOL);
                    tab.SetCallBack(guiType, ShowDecorBtn, OnCheckBtn);
                    break;
                case BTN_ART:
                    tab.Param(ItemModel.TYPE_DECOR.SIGNALISATION);
                    tab.SetCallBack(guiType, ShowDecorBtn, OnCheckBtn);
                    break;
                case BTN_NATURE:
                    tab.Param(ItemModel.TYPE_DECOR.VEGETATION);
                    tab.SetCallBack(guiType, ShowDecorBtn, OnCheckBtn);
                    break;
                case BTN_CLEAN:
                    tab.Param(ItemModel.TYPE_DECOR.BARRIERE);
                    tab.SetCallBack(guiType, ShowDecorBtn, OnCheckBtn);
                    break;
                case BTN_FASHION:
                    tab.Param(ItemModel.TYPE_DECOR.BARRIERE);
                    tab.SetCallBack(guiType, ShowDecorBtn, OnCheckBtn);
                    break;
                case BTN_GENIOUS:
                    tab.Param(ItemModel.TYPE_DECOR.TEXTURE_SOL);
                    tab.SetCallBack(guiType, ShowDecorBtn, OnCheckBtn);
                    break;

            }
            tab.LockState = "on";
        }
    }

    /// <summary>
    /// The tab's param arrives as obj and is cast through int back to the decor type; clicks are
    /// ignored while _notFreeze is false, yet true is returned either way.
    /// </summary>
    private bool ShowDecorBtn(object obj)
    {
        if (_notFreeze)
        {
            ShowDecor((ItemModel.TYPE_DECOR)(int)obj);
        }
        return true;
    }

    private void ShowDecor(ItemModel.TYPE_DECOR type)
    {
        _currentDecorType = type;
        _listShow = GetDecorList(_currentDecorType);
        SetCategoryShop(SelectCategoryName(_currentDecorType));
        // Resetting to zero shows the newly filtered list from its first entry instead of an old
        // offset.
        _displayIndex = 0;
        ShowItemToShow();
    }

    private string SelectCategoryName(ItemModel.TYPE_DECOR typeDecor)
    {
        // A decor type with no case below returns this empty string as its label.
        string category = string.Empty;
        switch (typeDecor)
        {
            case ItemModel.TYPE_DECOR.NO_TYPE:
                category = REPAIR_TXT_KEY;
                break;
            case ItemModel.TYPE_DECOR.ELEMENT_SOL:
                category = SPORT_TXT_KEY;
                break;
            case ItemModel.TYPE_DECOR.SIGNALISATION:
                category = ART_TXT_KEY;
                break;
            case ItemModel.TYPE_DECOR.VEGETATION:
                category = NATURE_TXT_KEY;
                break;
            case ItemModel.TYPE_DECOR.BARRIERE:
                category = CLEAN_TXT_KEY;
                break;
            case ItemModel.TYPE_DECOR.TEXTURE_SOL:
                category = INGENIOUS_TXT_KEY;
                break;
        }
        return category;
    }

    /// <summary>
    /// The check callback accepts every click.
    /// </summary>
    private bool OnCheckBtn(object obj)
    {
        return true;
    }

    private void DestroysButtons()
    {
        foreach (GUIButton tab in _buttons)
        {
            tab.DestroyCollider();
        }
    }

    private List<ItemModel> GetDecorList(ItemModel.TYPE_DECOR typeDecor)
    {
        // Gets every item model for this type id, then keeps those whose decorType matches;
        // FindAll returns an empty list, not null, when nothing matches.
        List<ItemModel> allDeco = ItemModel.GetItemModelType(105u, false);
        List<ItemModel> itemList = null;
        itemList = allDeco.FindAll(itemModel => itemModel.decorType == typeDecor);
        return itemList;
    }

    protected override bool ClickItem(object obj)
    {
        if (_currentDecorType == ItemModel.TYPE_DECOR.TEXTURE_SOL)
        {
            // With the as cast, anything that is not an ItemModel is passed on as null.
            ItemModel itemModel = obj as ItemModel;
            Main.Instance.SetOutSideGroundTexture(itemModel);
        }
        else
        {
            // Only this branch can report false, through BuyItem; the texture branch always
            // returns true.
            return BuyItem(obj);
        }
        return true;
    }

}
