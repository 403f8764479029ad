/*
 * Shows a popup for a newly obtained item or a currency or skill gain, and turns the player's
 * choice into a game action. InitPopupItemCreatedBase stores the item, the gain data and two
 * callbacks, then loads the popup asset. InitPopup reads those fields to show the right layers and
 * wire the buttons. It also starts a coroutine that renders the character onto a plane, and builds
 * the item previews. Each action handler converts the shown item into a real element and lets
 * _onItemUse veto the action. It then calls the matching Main or WSManager operation, reports the
 * outcome through _onResult and closes the popup on success. Subclasses supply the title text, the
 * gift flags, the gift sender and whether cancel is allowed.
 */
using System.Collections;
using UnityEngine;
using MelviFen.Unity;

public abstract class PopupItemCreatedBase : PopupBase
{
    #region CONSTS

    /// <summary>
    /// Matched against GUIButton.buttonName in the InitButtons switch to choose which handler a
    /// button gets.
    /// </summary>
    private const string BTN_TRASH					= "btn_trash";
    private const string BTN_USE					= "btn_use";
    private const string BTN_CAVE					= "btn_cave";
    private const string BTN_FRIDGE					= "btn_fridge";
    private const string BTN_WARDROBE				= "btn_dressing";
    private const string BTN_WEAR					= "btn_wear";
    private const string BTN_GIFT					= "btn_gift";
    private const string BTN_CLOSE					= "btn_close";
    private const string BTN_EAT					= "btn_eat";
    private const string BTN_SELL					= "btn_sell";
    private const string BTN_OK						= "btn_ok";
    private const string BTN_GIFT_BACK				= "btn_checkbox_gift_back";

    /// <summary>
    /// Layer names toggled in InitButtons; LAYER_GIFT is the give button, while LAYER_GIFT_IMG is
    /// the item image layer that is shown in both item and gain mode.
    /// </summary>
    private const string LAYER_EAT					= "layer_btn_eat";
    private const string LAYER_USE					= "layer_btn_use";
    private const string LAYER_GIFT					= "layer_btn_gift";
    private const string LAYER_TRASH				= "layer_btn_trash";
    private const string LAYER_SELL					= "layer_btn_sell";
    private const string LAYER_CAVE					= "layer_btn_cave";
    private const string LAYER_FRIDGE				= "layer_btn_fridge";
    private const string LAYER_WARDROBE				= "layer_btn_dressing";
    private const string LAYER_WEAR					= "layer_btn_wear";
    private const string LAYER_SHARE				= "layer_btn_share";
    private const string LAYER_OK					= "layer_btn_ok";
    private const string LAYER_GIFT_IMG				= "layer_item";

    private const string LAYER_LOVE_POINT			= "layer_love_point";
    private const string LAYER_COIN					= "layer_coin";
    private const string LAYER_HUNGRY				= "layer_hungry";
    private const string LAYER_ENERGY				= "layer_energy";
    private const string LAYER_MOOD_LESS			= "layer_mood_less";
    private const string LAYER_MOOD_MORE			= "layer_mood_more";
    /// <summary>
    /// InitSellBtn walks this array for every gain icon clip and makes exactly one entry visible;
    /// layers not listed here are left untouched.
    /// </summary>
    private static readonly string[] TAB_LAYER_GAIN = { LAYER_LOVE_POINT, LAYER_COIN, LAYER_HUNGRY, LAYER_ENERGY, LAYER_MOOD_LESS, LAYER_MOOD_MORE };

    /// <summary>
    /// Returned by GetCurrencyState; any currency type not listed maps to string.Empty.
    /// </summary>
    private const string STATE_CURRENCY_COIN		= "coin";
    private const string STATE_CURRENCY_LOVE		= "heart";
    private const string STATE_CURRENCY_ENERGY		= "energy";

    private const string ITEM_HOLDER = "item";

    /// <summary>
    /// Local offset of the character plane inside the popup, applied in InitCharacterView.
    /// </summary>
    private static readonly Vector3 CHARACTER_POS = new Vector3(-295f, -20f, 0);
    /// <summary>
    /// World z given to the item holder position in InitItemView; the element preview is placed one
    /// unit below it, at 2789.
    /// </summary>
    private const float DECAL_Z_ELEM = 2790f;

    /// <summary>
    /// Tags searched inside the sell button's clip so that its price text and icon can be filled.
    /// </summary>
    private const string TXT_GAIN_PAY = "mc_txt_nbr_gain";
    private const string MC_GAIN_ICON = "gain_icon";

    /// <summary>
    /// Unity layer index applied recursively to the popup, the character plane and both previews,
    /// so that all of them share one layer.
    /// </summary>
    private const int POPUP_LAYER = 11;

    #endregion // CONSTS

    #region Data members

    /// <summary>
    /// Item shown by the popup; null in gain mode, which almost every method tests to choose
    /// between item buttons and the OK button.
    /// </summary>
    protected ElementModel _elemCreated = null;
    /// <summary>
    /// Scene element built only for items that are neither cloth nor food; it is shown only when
    /// _previewItem could not be created.
    /// </summary>
    private Element _elemPreview = null;
    private ObjectPreview _previewItem = null;
    /// <summary>
    /// Character model interface taken once the coroutine's wait loop ends; its popup camera feeds
    /// the plane texture.
    /// </summary>
    private Character3D _modelPerfectMan = null;
    private Camera _editCamera = null;
    private GameObject _plane = null;
    /// <summary>
    /// Tracks Show and Hide, so that a plane created later by the coroutine starts with the right
    /// visibility.
    /// </summary>
    private bool _isShown = false;
    /// <summary>
    /// Receives the final outcome of an action; OnOK returns its value to the GUI.
    /// </summary>
    private CallBackItemUseResultMethod _onResult;
    /// <summary>
    /// Asked before every action with the element involved; returning false aborts the action and
    /// keeps the popup open.
    /// </summary>
    private CallBackItemUseMethod _onItemUse;
    /// <summary>
    /// Amount of the gain; InitButtons hides the gain layer when it is 0 or less, and the gain
    /// methods grant nothing then.
    /// </summary>
    protected int _currencyQuantity  = 0;
	protected Const.TYPE_CURRENCY _currencyType = Const.TYPE_CURRENCY.UNKNOWN;
	/// <summary>
	/// Selects which of _currencyType or _gainType describes the gain: currency when true, a skill,
	/// XP or mood gain when false.
	/// </summary>
	protected bool _isCurrency = false;
	protected CharacterConstants.TYPE_GAINS _gainType = CharacterConstants.TYPE_GAINS.UNKNOWN;

    /// <summary>
    /// Checkbox found in InitPopup only when an avatar is present and gift back is enabled;
    /// otherwise it stays null.
    /// </summary>
    private GUIButton  _checkBoxGiveBack = null;
    private AvatarDesc _avatarDesc = null;
    #endregion // Data members

    #region Abstract members

    /// <summary>
    /// Subclasses supply these five hooks: title text, gift mode, gift-back availability, gift
    /// sender and whether the close button works.
    /// </summary>
    protected abstract string GetTitleTextContent();
    protected abstract bool IsGift();
    protected abstract bool IsGiftBackEnabled();
    protected abstract Const.TYPE_GIFT GetGiftSender();
    protected abstract bool IsButtonCancelEnabled();
    #endregion // Abstract members

    #region Constructor && Init

    public PopupItemCreatedBase() : base(GUIManager.GUI_ELEM_TYPE.POPUP_ITEM_CREATED) {}

    /// <summary>
    /// Must run before InitPopup, because InitPopup, InitButtons and InitItemView read the fields
    /// set here.
    /// </summary>
    protected void InitPopupItemCreatedBase(	string typePopup,
                                                Transform parent,
                                                ElementModel elemCreated,
                                                int nQuantity,
                                                Const.TYPE_CURRENCY nCurrType,
                                                CallBackItemUseResultMethod onResult,
                                                CallBackItemUseMethod onItemUse,
                                                AvatarDesc avatarDesc)
    {
        _typePopup = typePopup;

        this.gameObject.name = "popup_item_created";
        this.gameObject.transform.parent = parent;
        this.gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;

        _elemCreated = elemCreated;
        _avatarDesc  = avatarDesc;

        // Item type 400 turns the item into a pure gain. Example: GainValue 50 with a TypeGift
        // that ConvertTypeGain maps to a currency gives quantity 50, _isCurrency true and a null
        // _elemCreated. If the mapping fails, TypeGift is kept as _gainType instead.
        if (elemCreated != null && elemCreated.itemModel.itemTypeId == 400)
        {
            _currencyQuantity = elemCreated.itemModel.GainValue;
            _isCurrency = CharacterConstants.ConvertTypeGain(elemCreated.itemModel.TypeGift, out _currencyType);
            // The field is cleared here, but the elemCreated parameter is still read on the next
            // lines.
            _elemCreated = null;
            if (!_isCurrency)
                _gainType = elemCreated.itemModel.TypeGift;
        }
        else
        {
            // Any other item, or a null one, keeps _elemCreated and takes the explicit quantity
            // and currency; _isCurrency is set true even when the quantity is 0.
            _currencyQuantity = nQuantity;
            _currencyType = nCurrType;
            _isCurrency = true;
        }

        _onResult = onResult;
        _onItemUse = onItemUse;

        // The popup clip is loaded from the embedded assets first, then from remote assets.
        LoadPopupAsset("popup_event/", "INTERFACE_POPUP_EVENT_mc_new_item_popup", PopupBase.LoadMode.EmbeddedThenRemote);
    }
    #endregion // Constructor && Init

    /// <summary>
    /// Removes the preview components; the GameObjects that hold them are destroyed in ClosePopup.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        Destroy(_previewItem);
        Destroy(_elemPreview);
        _elemCreated = null;
    }

    /// <summary>
    /// Polled each frame so that the popup closes by itself once the shown element starts being
    /// destroyed elsewhere.
    /// </summary>
    protected void Update()
    {
        if (_elemCreated != null && _elemCreated.isBeingDestroyed)
            ClosePopup();
    }

    protected override void InitPopup()
    {
        // Gift mode needs both the subclass flag and an avatar; without an avatar the popup uses
        // the first talk panel even for gifts.
        bool isGift = IsGift() && _avatarDesc != null;
        Utils.SetClipLayerVisible(guiMovieClip, "layer_event_talk1", !isGift);
        Utils.SetClipLayerVisible(guiMovieClip, "layer_panel_talk2", isGift);
        Utils.SetClipLayerVisible(guiMovieClip, "layer_txt_event_talk2", isGift);
        Utils.SetClipLayerVisible(guiMovieClip, "layer_friend", isGift);
        // This first setting of the gift-back layer is overridden below: it is hidden, then shown
        // again only for an avatar whose gift back is enabled.
        Utils.SetClipLayerVisible(guiMovieClip, "layer_btn_giftback", isGift);

        SetTexts();
        InitButtons();

        // The coroutine may finish frames later, so the character plane can appear after the rest
        // of the popup.
        StartCoroutine(InitCharacterView());
        InitItemView();
        Utils.SetClipLayerVisible(guiMovieClip, "layer_btn_giftback", false);

        if (_avatarDesc != null)
        {
            AvatarHelper.createAvatar(guiMovieClip.FindByTag("mc_friend") as UMovieClip, _avatarDesc);
            if (IsGiftBackEnabled())
            {
                Utils.SetClipLayerVisible(guiMovieClip, "layer_btn_giftback", true);
                UMovieClipBase btnGiftBackBase = guiMovieClip.FindByTag(BTN_GIFT_BACK);
                if (btnGiftBackBase != null)
                {
                    _checkBoxGiveBack = btnGiftBackBase.GetComponent<GUIButton>();
                    if (_checkBoxGiveBack != null)
                    {
                        // Togglable, so that each click flips the state later read by
                        // IsUserWantGiftBack.
                        _checkBoxGiveBack.SetCallBack(guiType, OnGiftBack, null, null, null, null, null);
                        _checkBoxGiveBack.togglable = true;
                    }
                }
            }
        }

        // Covers everything created synchronously above; the coroutine sets the plane's layer
        // itself because it is created later.
        Utils.SetLayerRecursively(gameObject, POPUP_LAYER);
        Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);
    }

    /// <summary>
    /// Every share button gets OnBtnShare and OnCheckShare; the share object depends on whether the
    /// item type id is 31.
    /// </summary>
    protected override void InitShare()
    {
        base.InitShare();
        UMovieClipBase[] buttons = guiMovieClip.FindAllByTag(BTN_SHARE);
        foreach (UMovieClipBase umcb in buttons)
        {
            GUIButton b = umcb.GetComponent<GUIButton>();
            b.SetCallBack(guiType, OnBtnShare, OnCheckShare, null, null, null, null);
        }

        // The mode is set just before the constructors below, so the flag passed to them is true.
        m_shareMod = ShareMode.INVISIBLE_BTN;
        if (_elemCreated.itemModel.itemTypeId != 31)
        {
            m_shareOG = new OpenGraphCraftObject(_elemCreated, m_shareMod == ShareMode.INVISIBLE_BTN);
        }
        else
        {
            m_shareOG = new OpenGraphCookDish(_elemCreated, m_shareMod == ShareMode.INVISIBLE_BTN);
        }
    }

    /// <summary>
    /// Clears the share object and removes a not-yet-located element from Main's list. It destroys
    /// both preview GameObjects before the base class closes.
    /// </summary>
    public override void ClosePopup()
    {
        m_shareOG = null;
        if (_elemCreated != null && _elemCreated.undefinedLocation)
        {
            Main.Instance.RemoveElemModelToLocate(_elemCreated);
        }

        if (_elemPreview != null)
            Destroy(_elemPreview.gameObject);

        if (_previewItem != null)
            Destroy(_previewItem.gameObject);

        base.ClosePopup();
    }

    /// <summary>
    /// The title comes from the subclass and is centered vertically in its text field.
    /// </summary>
    private void SetTexts()
    {
        Utils.SetClipText(guiMovieClip, "mc_txt_event_talk1", GetTitleTextContent(), Utils.TextFlag.VerticalCenter);
    }

    /// <summary>
    /// All action layers are hidden first, then chosen by category. Cloth shows use and wardrobe,
    /// food shows eat and fridge, and anything else shows use and cave. Give and share always show,
    /// with sell when the item is sellable and trash otherwise. Gain mode shows only the item image
    /// and OK.
    /// </summary>
    private void InitButtons()
    {
        GUIButton[] btns = guiMovieClip.GetComponentsInChildren<GUIButton>(true);

        // Icons
        UMovieClipLayer eatLayer = guiMovieClip.GetLayer(LAYER_EAT);
        UMovieClipLayer useLayer = guiMovieClip.GetLayer(LAYER_USE);
        UMovieClipLayer wearLayer = guiMovieClip.GetLayer(LAYER_WEAR);
        UMovieClipLayer caveLayer = guiMovieClip.GetLayer(LAYER_CAVE);
        UMovieClipLayer fridgeLayer = guiMovieClip.GetLayer(LAYER_FRIDGE);
        UMovieClipLayer wardrobeLayer = guiMovieClip.GetLayer(LAYER_WARDROBE);

        // Buttons
        UMovieClipLayer giveLayer = guiMovieClip.GetLayer(LAYER_GIFT);
        UMovieClipLayer trashLayer = guiMovieClip.GetLayer(LAYER_TRASH);
        UMovieClipLayer sellLayer = guiMovieClip.GetLayer(LAYER_SELL);
        UMovieClipLayer shareLayer = guiMovieClip.GetLayer(LAYER_SHARE);

        // Button and icon only for gift
        UMovieClipLayer okLayer = guiMovieClip.GetLayer(LAYER_OK);
        UMovieClipLayer giftLayer = guiMovieClip.GetLayer(LAYER_GIFT_IMG);

        eatLayer.Visible = false;
        useLayer.Visible = false;
        wearLayer.Visible = false;
        fridgeLayer.Visible = false;
        caveLayer.Visible = false;
        wardrobeLayer.Visible = false;
        giveLayer.Visible = false;
        trashLayer.Visible = false;
        sellLayer.Visible = false;
        shareLayer.Visible = false;
        okLayer.Visible = false;

        // The switch below wires only the buttons that exist in the clip; layer visibility decides
        // which of them the player sees.
        if (_elemCreated != null)
        {
            giftLayer.Visible = true;
            if (_elemCreated.itemModel.IsCloth())
            {
                useLayer.Visible = true;
                wardrobeLayer.Visible = true;
            }
            else if (_elemCreated.itemModel.IsFood())
            {
                eatLayer.Visible = true;
                fridgeLayer.Visible = true;
            }
            else
            {
                useLayer.Visible = true;
                caveLayer.Visible = true;
            }
            giveLayer.Visible = true;
            if (_elemCreated.IsSellable())
            {
                sellLayer.Visible = true;
            }
            else if (_elemCreated.IsTrashable())
            {
                trashLayer.Visible = true;
            }
            else
            {
	            trashLayer.Visible = true;
            }
            shareLayer.Visible = true;
        }
        else
        {
            giftLayer.Visible = true;
            okLayer.Visible = true;
        }

        UMovieClipLayer gainLayer = guiMovieClip.GetLayer("layer_gain");
        // Gain icons are set in two clips, mc_gain and mc_gift. Example: currency COINS with
        // quantity 20 shows layer_coin in both and the text "x 20".
        gainLayer.Visible = _currencyQuantity > 0;
        if (_currencyQuantity > 0)
        {
            UMovieClip mcGain = guiMovieClip.FindByTag("mc_gain") as UMovieClip;
            Utils.SetClipLayerVisible(mcGain, LAYER_LOVE_POINT, _isCurrency && _currencyType == Const.TYPE_CURRENCY.SO_IN_LOVE);
            Utils.SetClipLayerVisible(mcGain, LAYER_ENERGY, _isCurrency && _currencyType == Const.TYPE_CURRENCY.ENERGY);
            Utils.SetClipLayerVisible(mcGain, LAYER_COIN, _isCurrency && _currencyType == Const.TYPE_CURRENCY.COINS);
            Utils.SetClipLayerVisible(mcGain, "layer_xp", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.XP);
            Utils.SetClipLayerVisible(mcGain, "layer_ingenious", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_INGENOUS);
            Utils.SetClipLayerVisible(mcGain, "layer_fashion", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_FASHION);
            Utils.SetClipLayerVisible(mcGain, "layer_cook", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_COOK);
            Utils.SetClipLayerVisible(mcGain, "layer_clean", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_CLEAN);
            Utils.SetClipLayerVisible(mcGain, "layer_nature", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_NATURE);
            Utils.SetClipLayerVisible(mcGain, "layer_art", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_ART);
            Utils.SetClipLayerVisible(mcGain, "layer_sport", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_SPORT);
            Utils.SetClipLayerVisible(mcGain, "layer_repair", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_REPAIR);
            // Mood more and mood less share one icon layer in both clips.
            Utils.SetClipLayerVisible(mcGain, "layer_mood", !_isCurrency && (_gainType == CharacterConstants.TYPE_GAINS.MOOD_MORE || _gainType == CharacterConstants.TYPE_GAINS.MOOD_LESS));
            Utils.SetClipText(guiMovieClip, "mc_txt_nbr_mission_gain", "x " + _currencyQuantity.ToString(), Utils.TextFlag.None);

            UMovieClip mcGive = guiMovieClip.FindByTag("mc_gift") as UMovieClip;
            Utils.SetClipLayerVisible(mcGive, LAYER_GIFT_IMG, false);
            Utils.SetClipLayerVisible(mcGive, "layer_gen", false);
            Utils.SetClipLayerVisible(mcGive, "layer_heart", _isCurrency && _currencyType == Const.TYPE_CURRENCY.SO_IN_LOVE);
            Utils.SetClipLayerVisible(mcGive, "layer_coin", _isCurrency && _currencyType == Const.TYPE_CURRENCY.COINS);
            Utils.SetClipLayerVisible(mcGive, "layer_energy", _isCurrency && _currencyType == Const.TYPE_CURRENCY.ENERGY);
            Utils.SetClipLayerVisible(mcGive, "layer_mood", !_isCurrency && (_gainType == CharacterConstants.TYPE_GAINS.MOOD_MORE || _gainType == CharacterConstants.TYPE_GAINS.MOOD_LESS));
            Utils.SetClipLayerVisible(mcGive, "layer_ingenious", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_INGENOUS);
            Utils.SetClipLayerVisible(mcGive, "layer_fashion", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_FASHION);
            Utils.SetClipLayerVisible(mcGive, "layer_cook", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_COOK);
            Utils.SetClipLayerVisible(mcGive, "layer_clean", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_CLEAN);
            Utils.SetClipLayerVisible(mcGive, "layer_nature", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_NATURE);
            Utils.SetClipLayerVisible(mcGive, "layer_art", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_ART);
            Utils.SetClipLayerVisible(mcGive, "layer_sport", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_SPORT);
            Utils.SetClipLayerVisible(mcGive, "layer_repair", !_isCurrency && _gainType == CharacterConstants.TYPE_GAINS.SKILL_REPAIR);
        }
        else
        {
            // With no gain, mc_gift shows only the item image and hides every gain icon.
            UMovieClip mcGive = guiMovieClip.FindByTag("mc_gift") as UMovieClip;
            Utils.SetClipLayerVisible(mcGive, LAYER_GIFT_IMG, true);
            Utils.SetClipLayerVisible(mcGive, "layer_gen", false);
            Utils.SetClipLayerVisible(mcGive, "layer_heart", false);
            Utils.SetClipLayerVisible(mcGive, "layer_coin", false);
            Utils.SetClipLayerVisible(mcGive, "layer_energy", false);
            Utils.SetClipLayerVisible(mcGive, "layer_mood", false);
            Utils.SetClipLayerVisible(mcGive, "layer_ingenious", false);
            Utils.SetClipLayerVisible(mcGive, "layer_fashion", false);
            Utils.SetClipLayerVisible(mcGive, "layer_cook", false);
            Utils.SetClipLayerVisible(mcGive, "layer_clean", false);
            Utils.SetClipLayerVisible(mcGive, "layer_nature", false);
            Utils.SetClipLayerVisible(mcGive, "layer_art", false);
            Utils.SetClipLayerVisible(mcGive, "layer_sport", false);
            Utils.SetClipLayerVisible(mcGive, "layer_repair", false);
        }

        // Callbacks
        foreach (GUIButton b in btns)
        {
            switch (b.buttonName)
            {
            case BTN_CLOSE:
                // When the subclass disables cancel, the close button is hidden instead of being
                // wired.
                if (IsButtonCancelEnabled())
                    b.SetCallBack(guiType, OnClose, null, null, null, null, null);
                else
                    b.Visible = false;
                break;
            case BTN_CAVE:
                // Each action is registered together with a check delegate defined in the GUI
                // callbacks region; the three storage buttons share OnCheckStockable.
                b.SetCallBack(guiType, OnCave, OnCheckStockable, null, null, null, null);
                break;
            case BTN_WARDROBE:
                b.SetCallBack(guiType, OnWardrobe, OnCheckStockable, null, null, null, null);
                break;
            case BTN_FRIDGE:
                b.SetCallBack(guiType, OnFridge, OnCheckStockable, null, null, null, null);
                break;
            case BTN_USE:
                b.SetCallBack(guiType, OnUse, OnCheckUse, null, null, null, null);
                break;
            case BTN_EAT:
                b.SetCallBack(guiType, OnEat, OnCheckUse, null, null, null, null);
                break;
            // The wear button runs the same handler and check as the use button.
            case BTN_WEAR:
                b.SetCallBack(guiType, OnUse, OnCheckUse, null, null, null, null);
                break;
            case BTN_GIFT:
                b.SetCallBack(guiType, OnGift, OnCheckGive, null, null, null, null);
                break;
            case BTN_SELL:
                b.SetCallBack(guiType, OnSell, OnCheckSell, null, null, null, null);
                // The price is filled right after wiring, from the same button's clip.
                InitSellBtn(b);
                break;
            case BTN_TRASH:
                b.SetCallBack(guiType, OnTrash, OnCheckTrash, null, null, null, null);
                break;
            case BTN_OK:
                b.SetCallBack(guiType, OnOK, null, null, null, null, null);
                break;
            // The gift-back checkbox is wired here when the clip has it, and again in InitPopup
            // when gift back is enabled.
            case BTN_GIFT_BACK:
                b.SetCallBack(guiType, OnGiftBack, null, null, null, null, null);
                break;
            }
        }
    }

    /// <summary>
    /// Builds a "+" price label, for example a sell price of 120 gives "+120". In gain mode the
    /// price is 0, giving "+0". With lpValue at 0, every gain icon clip shows only its coin layer
    /// among TAB_LAYER_GAIN.
    /// </summary>
    private void InitSellBtn(GUIButton btn)
    {
        UMovieClip mc = btn.GetMovieClip();

        int gainValue = _elemCreated != null ? _elemCreated.GetSellPrice() : 0;
        int lpValue = 0;
        UMovieClipBase[] mcGainIcons = mc.FindAllByTag(MC_GAIN_ICON);
        UMovieClipBase[] mcGainTexts = mc.FindAllByTag(TXT_GAIN_PAY);

        string gainText = string.Empty;
        string layer = string.Empty;

        if (lpValue != 0)
        {
            gainText += "+";
            gainText += lpValue.ToString();
            layer = LAYER_LOVE_POINT;
        }
        else
        {
            gainText += "+";
            gainText += gainValue.ToString();
            layer = LAYER_COIN;
        }

        foreach (UMovieClip mcGain in mcGainIcons)
        {
            foreach (string l in TAB_LAYER_GAIN)
            {
                Utils.SetClipLayerVisible(mcGain, l, layer == l);
            }
        }

        foreach (UMovieClip mcGainText in mcGainTexts)
        {
            // Inactive children are included, so every text under each tagged clip receives the
            // same label.
            UMovieClipText[] txts = mcGainText.GetComponentsInChildren<UMovieClipText>(true);
            foreach (UMovieClipText txt in txts)
            {
                txt.SetText(gainText);
            }
        }
    }

    /// <summary>
    /// Yields one frame per pass until the game and the character model report themselves ready. It
    /// then renders the model through its popup camera onto a textured plane placed in the popup.
    /// </summary>
    protected IEnumerator InitCharacterView()
    {
        while (!Main.Instance.IsGameInitialized ||
               !Main.Instance.myPerfectMan.isLoaded ||
               Main.Instance.myPerfectMan.modelInterface == null ||
               !Main.Instance.myPerfectMan.modelInterface.IsInit)
        {
            yield return (false);
        }

        _modelPerfectMan = Main.Instance.myPerfectMan.modelInterface;
        // The rotation is reset so that the character faces the popup camera the same way each
        // time.
        _modelPerfectMan.transform.rotation = Quaternion.identity;

        _editCamera = _modelPerfectMan.cameraPopup;
        _editCamera.enabled = true;

        _plane = new GameObject("plane_apparence");
        _plane.transform.parent = gameObject.transform;

        UMovieClipBase pmHolder = guiMovieClip.FindByTag("pm");
        Vector3 pmPosition = CHARACTER_POS;
        _plane.transform.localPosition = pmPosition;

        // The 200-unit plane is scaled by 1.15, so it spans 230 units in the popup.
        float scalePM = 1.15f;
        _plane.transform.localScale = new Vector3(scalePM, scalePM, scalePM);
        _plane.layer = POPUP_LAYER;

        MeshFilter meshFil = _plane.AddComponent<MeshFilter>();
        meshFil.mesh = ObjectFactory.instance.createPlane(200.0f);
        _plane.AddComponent<MeshRenderer>();

        // The plane shows the camera's render target, so it updates live with whatever that camera
        // draws.
        _plane.renderer.material.SetTexture("_MainTex", _editCamera.targetTexture);
        _plane.renderer.material.shader = Shader.Find("Unlit/Transparent");

        // Visible only if Show already ran; Show enables it and Hide disables it again, and both
        // skip the plane while the coroutine has not created it.
        _plane.renderer.enabled = _isShown;
    }

    /// <summary>
    /// The flag is set even when the plane does not exist yet, so that the coroutine can apply it
    /// when it creates the plane.
    /// </summary>
    public override void Show()
    {
        _isShown = true;
        if ((_plane != null) && (_plane.renderer != null))
        {
            _plane.renderer.enabled = true;
        }

        base.Show();
    }

    public override void Hide()
    {
        _isShown = false;
        if ((_plane != null) && (_plane.renderer != null))
        {
            _plane.renderer.enabled = false;
        }

        base.Hide();
    }

    /// <summary>
    /// The item preview is parented to the tagged holder at zero offset and scaled by 1.25 in x and
    /// y. For items that are neither cloth nor food, a full scene element is also created under
    /// graphicView. It is placed at the holder's x and y with z at DECAL_Z_ELEM minus 1. Gain mode
    /// creates nothing.
    /// </summary>
    private void InitItemView()
    {
        UMovieClipBase itemHolder = guiMovieClip.FindByTag(ITEM_HOLDER);
        Vector3 itemPosition = itemHolder.transform.position;
        itemPosition.z = DECAL_Z_ELEM;

        if (_elemCreated != null)
        {
            _previewItem = ObjectFactory.instance.createObjectPreview(_elemCreated, graphicView, true, 40f, POPUP_LAYER);
            if (_previewItem != null)
            {
                _previewItem.transform.parent = itemHolder.transform;
                _previewItem.transform.localPosition = Vector3.zero;
                _previewItem.transform.localScale = new Vector3(1.25f, 1.25f, 1f);
                Utils.SetLayerRecursively(_previewItem.gameObject, POPUP_LAYER);
            }

            if (!_elemCreated.itemModel.IsCloth() && !_elemCreated.itemModel.IsFood())
            {
                _elemPreview = ObjectFactory.instance.createObject(_elemCreated, graphicView.transform, true);
                if (_elemPreview != null)
                {
                    // Assets are loaded before positioning, and the element is made visible only
                    // as a fallback for a missing preview.
                    _elemPreview.LoadOrUnloadAsset(true);
                    itemPosition.z -= 1.0f;
                    _elemPreview.transform.position = itemPosition;
                    _elemPreview.transform.localScale = Vector3.one;
                    _elemPreview.SetVisible(_previewItem == null);
                    _elemPreview.SetLayerObject(POPUP_LAYER);
                    Utils.SetLayerRecursively(_elemPreview.gameObject, POPUP_LAYER);
                }
            }
        }
    }

    /// <summary>
    /// Maps the current currency type to its state string; UNKNOWN and other types give
    /// string.Empty.
    /// </summary>
    protected string GetCurrencyState()
    {
        string res = string.Empty;
        switch (_currencyType)
        {
        case Const.TYPE_CURRENCY.COINS: res = STATE_CURRENCY_COIN; break;
        case Const.TYPE_CURRENCY.SO_IN_LOVE: res = STATE_CURRENCY_LOVE; break;
        case Const.TYPE_CURRENCY.ENERGY: res = STATE_CURRENCY_ENERGY; break;
        }

        return res;
    }

    /// <summary>
    /// Reports false whenever the checkbox was not set up, so gift back is only requested through a
    /// visible, toggled checkbox.
    /// </summary>
    private bool IsUserWantGiftBack()
    {
        if (_checkBoxGiveBack == null)
            return false;

        return _checkBoxGiveBack.IsToggled();
    }

    #region GUI callbacks

    /// <summary>
    /// Reports CANCEL with gift back always false, whatever the checkbox state, then closes.
    /// </summary>
    private bool OnClose(object param)
    {
        if (_onResult != null)
            _onResult(USEITEM.CANCEL, false);

        ClosePopup();

        return (true);
    }

    /// <summary>
    /// Accepts every click; subclasses can override it to react to the checkbox.
    /// </summary>
    protected virtual bool OnGiftBack(object param)
    {
        return true;
    }

    /// <summary>
    /// A veto from _onItemUse returns at once with the popup still open. Otherwise gain mode grants
    /// the currency or skill, then _onResult decides the return value; it is true when no result
    /// callback is set.
    /// </summary>
    protected virtual bool OnOK(object param)
    {
        bool result = true;

        if (_onItemUse != null && !_onItemUse(USEITEM.OK, _elemCreated, IsUserWantGiftBack()))
            return (true);

        if (_elemCreated == null)
        {
            if (_isCurrency)
                GainCurrency();
            else
                GainSkill(_gainType);
        }
        if (_onResult != null)
            result = _onResult(USEITEM.OK, IsUserWantGiftBack());
        ClosePopup();

        return (result);
    }

    /// <summary>
    /// A full cave triggers the clean-container prompt and the popup stays open. Otherwise the
    /// element is stored, and only a successful store reports and closes.
    /// </summary>
    private bool OnCave(object param)
    {
        if (Main.Instance.IsContainerFull(PlayerModel.CONTAINER_TYPE.CAVE))
            Main.Instance.ConfirmCleanContainerForStorage(_elemCreated.itemModel);
        else
        {
            ElementModel newelem = createRealElement();

            if (_onItemUse != null && !_onItemUse(USEITEM.STORE_CAVE, newelem, IsUserWantGiftBack()))
                return true;

            if (Main.Instance.StoreObject(newelem, true))
            {
                if (_onResult != null)
                    _onResult(USEITEM.STORE_CAVE, IsUserWantGiftBack());
                ClosePopup();
            }
        }
        return (true);
    }

    /// <summary>
    /// Follows the same flow as OnCave, but for the wardrobe and StoreCloth.
    /// </summary>
    private bool OnWardrobe(object param)
    {
        if (Main.Instance.IsContainerFull(PlayerModel.CONTAINER_TYPE.WARDROBE))
            Main.Instance.ConfirmCleanContainerForStorage(_elemCreated.itemModel);
        else
        {
            ElementModel newelem = createRealElement();
            if (_onItemUse != null && !_onItemUse(USEITEM.STORE_WARDROBE, newelem, IsUserWantGiftBack()))
                return true;

            if (Main.Instance.StoreCloth(newelem))
            {
                if (_onResult != null)
                    _onResult(USEITEM.STORE_WARDROBE, IsUserWantGiftBack());
                ClosePopup();
            }
        }
        return (true);
    }

    /// <summary>
    /// Calls the same TrashSellObject arguments as OnSell; the two differ only in the action
    /// reported to the callbacks.
    /// </summary>
    private bool OnTrash(object param)
    {
        ElementModel newelem = createRealElement();
        if (_onItemUse != null && !_onItemUse(USEITEM.TRASH, newelem, IsUserWantGiftBack()))
            return true;

        if (Main.Instance.TrashSellObject(newelem, true, true, false, false))
        {
            if (_onResult != null)
                _onResult(USEITEM.TRASH, IsUserWantGiftBack());
            ClosePopup();
        }
        return (true);
    }

    /// <summary>
    /// Does not close here; the popup closes in the callback passed to SendGift, once the gift
    /// request answers.
    /// </summary>
    private bool OnGift(object param)
    {
        ElementModel newelem = createRealElement();
        if (_onItemUse != null && !_onItemUse(USEITEM.GIFT, newelem, IsUserWantGiftBack()))
            return true;

        WSManager.Instance.SendGift(GetGiftSender(), false, false, newelem, OnFacebookGiftValidation, (PlayerModel)null);
        return (true);
    }

    /// <summary>
    /// Reports GIFT with the checkbox state and closes the popup.
    /// </summary>
    private void OnFacebookGiftValidation(SGiftResultData _giftResultData)
    {
        if (_onResult != null)
            _onResult(USEITEM.GIFT, IsUserWantGiftBack());
        ClosePopup();
    }

    /// <summary>
    /// Cloth with a full wardrobe triggers the clean prompt. Cloth is stored, worn and reported as
    /// STORE_WARDROBE, though the veto was asked with PUT_IN_SCENE. Other items are used in the
    /// scene, reported as PUT_IN_SCENE and closed without a success check.
    /// </summary>
    private bool OnUse(object param)
    {
        if (_elemCreated.itemModel.IsCloth() && Main.Instance.IsContainerFull(PlayerModel.CONTAINER_TYPE.WARDROBE))
            Main.Instance.ConfirmCleanContainerForStorage(_elemCreated.itemModel);
        else
        {
            ElementModel newelem = createRealElement();
            if (_onItemUse != null && !_onItemUse(USEITEM.PUT_IN_SCENE, newelem, IsUserWantGiftBack()))
                return true;
            if (_elemCreated.itemModel.IsCloth())
            {
                if (Main.Instance.StoreCloth(newelem))
                {
                    Main.Instance.myPerfectMan.WearElem(newelem, false);
                    if (_onResult != null)
                        _onResult(USEITEM.STORE_WARDROBE, IsUserWantGiftBack());
                    ClosePopup();
                }
            }
            else
            {
                newelem.UseElement();
                if (_onResult != null)
                    _onResult(USEITEM.PUT_IN_SCENE, IsUserWantGiftBack());
                ClosePopup();
            }
        }
        return (true);
    }

    /// <summary>
    /// Closes only when Eat succeeds; a failed meal leaves the popup open.
    /// </summary>
    private bool OnEat(object param)
    {
        ElementModel newelem = createRealElement();
        if (_onItemUse != null && !_onItemUse(USEITEM.EAT, newelem, IsUserWantGiftBack()))
            return true;

        if (Main.Instance.myPerfectMan.Eat(newelem, true, true, new Character.AdditionalInfo()))
        {
            if (_onResult != null)
                _onResult(USEITEM.EAT, IsUserWantGiftBack());
            ClosePopup();
        }
        return (true);
    }

    private bool OnFridge(object param)
    {
        // Example: an energy gauge at 0 and an item with energyPercent 10 give emptyGauge true.
        // The fridge-full check is then skipped and StoreFood is tried directly.
        bool emptyGauge = Main.Instance.Player.GetGauge(GDConst.GAUGES.ENERGY) == 0 && _elemCreated.itemModel.energyPercent > 0;

        if (!emptyGauge && Main.Instance.IsContainerFull(PlayerModel.CONTAINER_TYPE.FRIDGE))
            Main.Instance.ConfirmCleanContainerForStorage(_elemCreated.itemModel);
        else
        {
            ElementModel newelem = createRealElement();
            if (_onItemUse != null && !_onItemUse(USEITEM.STORE_FRIDGE, newelem, IsUserWantGiftBack()))
                return true;

            if (Main.Instance.StoreFood(newelem, true))
            {
                if (_onResult != null)
                    _onResult(USEITEM.STORE_FRIDGE, IsUserWantGiftBack());
                ClosePopup();
            }
        }
        return (true);
    }

    private bool OnSell(object param)
    {
        ElementModel newelem = createRealElement();
        if (_onItemUse != null && !_onItemUse(USEITEM.SELL, newelem, IsUserWantGiftBack()))
            return true;

        if (Main.Instance.TrashSellObject(newelem, true, true, false, false))
        {
            if (_onResult != null)
                _onResult(USEITEM.SELL, IsUserWantGiftBack());
            ClosePopup();
        }
        return (true);
    }

    /// <summary>
    /// Every check below returns false in gain mode, except OnCheckUse, which returns true there.
    /// </summary>
    private bool OnCheckSell(object obj)
    {
        return _elemCreated != null && _elemCreated.IsSellable();
    }

    private bool OnCheckTrash(object obj)
    {
        return _elemCreated != null && _elemCreated.IsTrashable();
    }

    private bool OnCheckGive(object obj)
    {
        return _elemCreated != null && _elemCreated.IsGiftable();
    }

    /// <summary>
    /// Blocks cloth that cannot be stocked, and food whose ItemUse interaction is disabled in
    /// InteractionManager; everything else passes, including gain mode.
    /// </summary>
    private bool OnCheckUse(object obj)
    {
        if ((_elemCreated != null) && (_elemCreated.itemModel.IsCloth()) && (!_elemCreated.itemModel.IsStockable(false)))
        {
            return false;
        }
        if ((_elemCreated != null) && (_elemCreated.itemModel.IsFood()) && !InteractionManager.Instance.IsEnabled(_elemCreated, InteractionsModel.Type.ItemUse))
        {
            return false;
        }
        return true;
    }

    private bool OnCheckStockable(object obj)
    {
        if (_elemCreated != null)
            return _elemCreated.itemModel.IsStockable(false);
        else
            return false;
    }

    #endregion // GUI callbacks

    /// <summary>
    /// An element with id 0 is rebuilt from its item model at the default position with state
    /// NORMAL. Its usury, maximum quality and dirt are copied using Main's timings. Any other
    /// element, or null in gain mode, is returned as the same instance.
    /// </summary>
    private ElementModel createRealElement()
    {
        if (_elemCreated != null && _elemCreated.id == 0)
        {
            ItemModel itemModel = ItemModel.GetItemModel(_elemCreated.itemModel.id);
            ElementModel newelem = new ElementModel(itemModel, Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);
            newelem.SetUsury(_elemCreated.GetCurrentUsury(), Main.Instance.UsuryTime, false, false);
            newelem.SetQualityMax((uint)_elemCreated.GetQualityMax());
            newelem.SetDirt(_elemCreated.GetCurrentDirt(), Main.Instance.DirtTime);
            return newelem;
        }
        else
            return _elemCreated;
    }

    /// <summary>
    /// Maps the currency to a gain type and pops it only for a mapped type with a positive
    /// quantity. It still returns true when nothing was granted, as long as _isCurrency is set.
    /// </summary>
    private bool GainCurrency()
    {
        if (!_isCurrency)
            return false;

        CharacterConstants.TYPE_GAINS gainType = CharacterConstants.TYPE_GAINS.UNKNOWN;
        switch (_currencyType)
        {
        case Const.TYPE_CURRENCY.COINS:
            gainType = CharacterConstants.TYPE_GAINS.MONEY;
            break;
        case Const.TYPE_CURRENCY.SO_IN_LOVE:
            gainType = CharacterConstants.TYPE_GAINS.LOVE_POINTS;
            break;
        case Const.TYPE_CURRENCY.ENERGY:
            gainType = CharacterConstants.TYPE_GAINS.ENERGY;
            break;
        }

        // The gain source is tagged "GIFT" when the subclass reports gift mode, and empty
        // otherwise.
        if (gainType != CharacterConstants.TYPE_GAINS.UNKNOWN && _currencyQuantity > 0)
            Main.Instance.myPerfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.POPUP_EARN_CURRENCY, IsGift() ? "GIFT" : string.Empty, string.Empty, string.Empty), gainType, _currencyQuantity, false, false, false, Vector3.zero);
        return true;
    }

    /// <summary>
    /// Makes the same PopGains call as GainCurrency, with the given gain type; UNKNOWN or a
    /// quantity of 0 grants nothing.
    /// </summary>
    private bool GainSkill(CharacterConstants.TYPE_GAINS gainType)
    {
        if (gainType != CharacterConstants.TYPE_GAINS.UNKNOWN && _currencyQuantity > 0)
            Main.Instance.myPerfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.POPUP_EARN_CURRENCY, IsGift() ? "GIFT" : string.Empty, string.Empty, string.Empty), gainType, _currencyQuantity, false, false, false, Vector3.zero);
        return true;
    }
}
