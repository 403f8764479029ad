/*
 * A character-appearance shop popup in two modes, hair or surgery. The player previews item and
 * colour changes on the character's temporary player model, pays for them, and shares a
 * before/after picture. InitPopupBuyAppearance records the mode, clones the committed player model
 * as the "before" state, then loads the popup asset. InitPopup builds the portrait, the buttons
 * and one item button per shop item, then enters the first category. Each category switch filters
 * the item buttons and chooses a colour palette. Item and colour clicks change only the temporary
 * model, and UpdateBill prices the difference from the committed one. OnConfirmBuy commits the
 * changes, and ClosePopup opens the share popup if anything was bought.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MelviFen.Unity;

/// <summary>
/// Both modes share this class; m_buyAppearanceType, set once in InitPopupBuyAppearance, picks the
/// visible layers, the title, the shop, the pnj texture and the first category sheet.
/// </summary>
public class PopupBuyAppearance : PopupShopBase
{
    /// <summary>
    /// HAIR uses the haircut shop and popup type "popup_buy_hair"; SURGERY uses the surgery shop
    /// and "popup_buy_surgery".
    /// </summary>
    public enum BUY_APPEARENCE_TYPE
    {
        HAIR,
        SURGERY
    }

    /// <summary>
    /// The category tab being edited. NOTHING is only written by InitPopup just before the first
    /// SetState call; SetState ignores a repeat of the current value, so this reset makes that
    /// first call always run.
    /// </summary>
    public enum APPEARANCE_STATE
    {
        NOTHING,
        CORPULENCES,
        HEADS,
        HAIRS,
        EYES,
        NOSES,
        MOUTHS,
        BEARDS,
        GLASSES,
        EARS,
    }
    private const PopupBase.ScrollOrientation SCROLL_ORIENTATION = PopupBase.ScrollOrientation.Horizontal;
    private const Boolean SCROLL_TOUCH = true;
    private const Single SCROLL_MARGIN = 8f;
    /// <summary>
    /// With one row and four columns, UpdateScrollArea places every shown item in its own column
    /// and only lets the list scroll once more than four columns exist.
    /// </summary>
    private const Int32 NB_ROWS_VISIBLE = 1;
    private const Int32 NB_COLUMNS_VISIBLE = 4;


    /// <summary>
    /// Item button width and height: the width is the horizontal step between columns in
    /// UpdateScrollArea, and both are handed to BtnItemShopBase.SetVisibleLimit.
    /// </summary>
    private const Single BTN_ITEM_WIDTH = 130.0f;
    private const Single BTN_ITEM_HEIGHT = 150.0f;
    private const Single BTN_ITEM_MARGIN = 0.0f;
    /// <summary>
    /// Scissor rectangle in the popup's local units; PreGenerateAllItemBtn passes it to
    /// InitScissor, to the touch-scroll area and, through LocalToWorldRect, to the button
    /// visibility limit.
    /// </summary>
    private const Single SCISSOR_X = -328.0f;
    private const Single SCISSOR_Y = -116.0f;
    private const Single SCISSOR_WIDTH = 527.0f;
    private const Single SCISSOR_HEIGHT = 154.0f;
    /// <summary>
    /// Tag of the layer holding all item buttons; MoveLayers shifts this layer to scroll the list.
    /// </summary>
    private const String TAG_LAYER_SCROLL_ROOT = "layer_item";
    protected const string PRICE_TXT_TAG = "txt_nbr_price_item";
    protected const string NAME_TXT_TAG = "mc_txt_appearance";

    private const string LAYER_CHECK = "layer_check";

    protected const String MC_TXT_PRICE_COLOR = "mc_txt_skin_price";
    private const string MC_LVL_TXT = "txt_nbr_xp";

    private const string POPUP_NAME = "AppearancePopup";
    private const string BLOCK_NAME = "popup_appearance";
    private const string PLANE_NAME = "plane_apparence";
    private const string CUSTOM_STATE = "custom";
    private const string CORPULENCE_STATE = "corpulence";
    private const string NBR_CORPULENCE = "mc_nbr_corpulence";

    private const string COLOR_CONTAINER_NAME = "color";
    private const string LAYER_COLOR_NAME = "layer_color";

    /// <summary>
    /// SIZE_COLOR is the swatch count per page that CheckNextColor assumes. With 10 colours, "next"
    /// stays enabled while m_colorIndex + 6 &lt; 10, so paging stops at index 4, which shows
    /// colours 4 to 9.
    /// </summary>
    private const int NB_MAX_COLORS = 100;
    private const int SIZE_COLOR = 6;

    /// <summary>
    /// Multiplied by 0.2 in the rotate handlers, this gives 2 degrees of rotation per Update frame
    /// while a rotate button is held.
    /// </summary>
    private const float ROTATION_SPEED = 10.0f;
    /// <summary>
    /// Size passed to createPlane for the portrait plane; the plane's box collider is PLANE_SIZE *
    /// 2 wide and PLANE_SIZE high.
    /// </summary>
    private const float PLANE_SIZE = 100.0f;

    /// <summary>
    /// Length of the m_btnSkinItem and m_tabToolTip arrays allocated in InitButtons.
    /// </summary>
    private const int POPUP_CAPACITY = 6;

    /// <summary>
    /// Public button names matched against GUIButton.buttonName in InitButtons' switch.
    /// </summary>
    public const string BTN_HAIR = "btn_hair";
    public const string BTN_BEARD = "btn_beard";
    public const string BTN_HEAD = "btn_head";
    public const string BTN_SHAPE = "btn_shape";
    public const string BTN_EYES = "btn_eyes";
    public const string BTN_NOSE = "btn_nose";
    public const string BTN_MOUTH = "btn_mouth";
    public const string BTN_GLASSES = "btn_glasses";
    public const string BTN_EAR = "btn_ear";
    public const string BTN_RANDOM = "btn_random";
    public const string BTN_BACK = "btn_close";
    public const string BTN_ACCEPT = "btn_buy";
    public const string BTN_NEXT_COLOR = "btn_next_color";
    public const string BTN_PREVIOUS_COLOR = "btn_previous_color";
    public const string BTN_COLOR = "btn_color";
    public const string BTN_ROTATE_LEFT = "btn_rotate_left";
    public const string BTN_ROTATE_RIGHT = "btn_rotate_right";
    public const string BTN_MORE_2 = "btn_more_2";
    public const string BTN_LESS_2 = "btn_less_2";
    public const string BTN_MORE_1 = "btn_more_1";
    public const string BTN_LESS_1 = "btn_less_1";
    public const string BTN_WEAR = "btn_wear";
    public const string BTN_SHAPE_01 = "shape_01";
    public const string BTN_SHAPE_02 = "shape_02";
    public const string BTN_SHAPE_03 = "shape_03";

    private const string LAYER_CHECK_COLOR = "layer_check";
    private const string LAYER_PRICE_COINS = "layer_coin_icon";
    private const string LAYER_PRICE_LOVE = "layer_love_point";
    private const string LAYER_SKILL = "layer_skill_icon";
    private const string LAYER_HAIR_STYLE = "layer_hairstyle";
    private const string LAYER_SURGERY_LAMP = "layer_lamp_surgery";
    private const string LAYER_HAIR_BTN = "layer_btn_hairstyle";
    private const string LAYER_SURGERY_BTN = "layer_btn_surgery";
    private const string CLIP_TITLE_TXT = "mc_txt_title_surgery";
    private const string PNJ_HAIR = "pnj_popup_hairstyle_01";
    private const string PNJ_SURGERY = "pnj_popup_surgery_01";

    /// <summary>
    /// The character's committed PlayerInfo. Previews go to m_character.TempPlayerInfo, and the two
    /// are compared to find what must be paid for.
    /// </summary>
    private PlayerModel m_player;
    private Character m_character;
    private Character3D m_modelInterface;
    private Vector3 m_originPos = Vector3.zero;

    private GameObject m_plane;
    /// <summary>
    /// The palette of the current category; ShowColors replaces it on every category switch, and it
    /// is empty for types with no colour choice.
    /// </summary>
    private Color[] m_colorList;
    /// <summary>
    /// Index of the palette colour shown on the leftmost colour button; the button with Param k
    /// shows colour m_colorIndex + k.
    /// </summary>
    private int m_colorIndex;
    /// <summary>
    /// Absolute palette index of the chosen colour, not a button index; OnLockAccept compares it
    /// with the committed colour.
    /// </summary>
    private int m_colorSelected;
    private Camera m_editCamera;
    private APPEARANCE_STATE m_state;
    private float m_currentHeight;
    private GUIButton[] m_buttons;

    private GUIButton[] m_btnSkinItem;
    private List<GUIButton> m_btnColor;
    private ToolTipLauncher[] m_tabToolTip;
    private MelviFen.Unity.UMovieClipText m_categoryText;
    private MelviFen.Unity.UMovieClipText m_colorPriceClipTxt;

    /// <summary>
    /// Offset of the portrait plane inside the "pm_portrait" holder clip.
    /// </summary>
    private static readonly Vector3 DECAL_POS_PLANE = new Vector3(0.0f, 30.0f, 0.0f);

    /// <summary>
    /// Clone of the player model taken when the popup opens, before any preview; it becomes the
    /// "before" model of the share popup.
    /// </summary>
    private PlayerModel m_oldPlayerModel;
    /// <summary>
    /// Set only by a successful OnConfirmBuy; ClosePopup opens the before/after share popup only
    /// when it is true.
    /// </summary>
    private bool m_hasBuySomething = false;

    private GameObject m_planePnj;
    private const string PNJ_CLIP = "pnj_chest_surgery_01";
    private const string PM_HOLDER = "pm_portrait";

    private const string LAYER_LOVE_HIDE = "layer_heart_1";
    private const string TXT_MARKET_PRICE_COINS = "market_prix";
    private const string TXT_MARKET_PRICE_LOVE = "market_prix_2";
    private const string TXT_NUMBER_ITEMS = "nombre_item";

    public PopupBuyAppearance() : base(GUIManager.GUI_ELEM_TYPE.POPUP_BUY_APPEARENCE_SHOP)
    {
    }

    /// <summary>
    /// Shows only the layers for the current mode and sets the title text. A mode outside the two
    /// cases leaves typeText empty.
    /// </summary>
    void InitAppearenceType()
    {
        guiMovieClip.GetLayer(LAYER_HAIR_STYLE).Visible = m_buyAppearanceType == BUY_APPEARENCE_TYPE.HAIR;
        guiMovieClip.GetLayer(LAYER_HAIR_BTN).Visible = m_buyAppearanceType == BUY_APPEARENCE_TYPE.HAIR;

        guiMovieClip.GetLayer(LAYER_SURGERY_LAMP).Visible = m_buyAppearanceType == BUY_APPEARENCE_TYPE.SURGERY;
        guiMovieClip.GetLayer(LAYER_SURGERY_BTN).Visible = m_buyAppearanceType == BUY_APPEARENCE_TYPE.SURGERY;

        string typeText = string.Empty;
        switch (m_buyAppearanceType)
        {
            case BUY_APPEARENCE_TYPE.HAIR:
                typeText = "txt_txt_title_hairstyle";
                break;
            case BUY_APPEARENCE_TYPE.SURGERY:
                typeText = "txt_txt_title_surgery";
                break;
        }

        SetText(CLIP_TITLE_TXT, UTextManager.GetText(typeText));
    }

    /// <summary>
    /// Creates an inactive textured plane under the pnj clip and starts an asynchronous texture
    /// load; LoadedPnj finishes it. If the clip tag is missing, nothing is created, and LoadedPnj
    /// is never requested.
    /// </summary>
    void InitPnj()
    {
        UMovieClipBase pnjClip = guiMovieClip.FindByTag(PNJ_CLIP);

        if (pnjClip != null)
        {
            m_planePnj = new GameObject("pnj");
            m_planePnj.transform.parent = pnjClip.transform;
            // The plane stays inactive until LoadedPnj has a texture, so no untextured quad is
            // drawn while loading.
            m_planePnj.layer = 11;
            m_planePnj.transform.localPosition = UnityEngine.Vector3.zero;
            m_planePnj.AddComponent<MeshRenderer>();
            m_planePnj.renderer.material.shader = Shader.Find("Unlit/Transparent");
            m_planePnj.SetActive(false);
            string txtPath;
            switch (m_buyAppearanceType)
            {
                case BUY_APPEARENCE_TYPE.HAIR:
                    txtPath = PNJ_HAIR;
                    break;
                case BUY_APPEARENCE_TYPE.SURGERY:
                    txtPath = PNJ_SURGERY;
                    break;
                default:
                    txtPath = PNJ_SURGERY;
                    break;
            }
            ObjectLoader textureLoader = gameObject.AddComponent<ObjectLoader>();
            textureLoader.SetParams(ObjectFactory.instance.GetTexturePng("pnj/android/", txtPath), "", typeof(Texture), LoadedPnj);
        }
    }

    /// <summary>
    /// Called by the ObjectLoader once the pnj texture has loaded. The plane is built from half the
    /// larger texture side, using integer division, then stretched on x by width/height. Example: a
    /// 512x256 texture gives createPlane(256) and scale (2, 1, 1).
    /// </summary>
    void LoadedPnj(ObjectLoader _loader)
    {
        Texture2D texture = _loader.TextureNonReadable;
        MeshFilter mf = m_planePnj.AddComponent<MeshFilter>();
        mf.mesh = ObjectFactory.instance.createPlane(Mathf.Max(texture.height, texture.width) / 2);
        m_planePnj.renderer.material.SetTexture("_MainTex", texture);

        float w = texture.width;
        float h = texture.height;
        //Aspect ratio
        m_planePnj.transform.localScale = new Vector3(w / h, 1.0f, 1.0f);

        m_planePnj.SetActive(true);
    }

    /// <summary>
    /// Entry point called before the asset loads. It stores the mode and its popup type name, then
    /// snapshots the player. InitTempPlayer and ResetCharacterFromPlayer run before the clone, so
    /// the clone holds the committed look rather than a leftover preview.
    /// </summary>
    public void InitPopupBuyAppearance(WWW _bundle, Transform _parent, String _nameAsset, BUY_APPEARENCE_TYPE _buyAppearenceType)
    {
        m_buyAppearanceType = _buyAppearenceType;
        switch (_buyAppearenceType)
        {
            case BUY_APPEARENCE_TYPE.HAIR:
                _typePopup = "popup_buy_hair";
                break;
            case BUY_APPEARENCE_TYPE.SURGERY:
                _typePopup = "popup_buy_surgery";
                break;
        }

        name = POPUP_NAME;
        gameObject.transform.parent = _parent;

        gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;

        m_character = Main.Instance.myPerfectMan;
        m_player = m_character.PlayerInfo;

        // Créer un player à cloner.
        m_character.InitTempPlayer(true);
        m_character.ResetCharacterFromPlayer(false);
        m_oldPlayerModel = m_player.Clone();

        // Only this asset name is accepted, for both modes; any other name logs an error and
        // closes the popup before LoadPopupAsset runs, so InitPopup never runs for it.
        if (_nameAsset != "INTERFACE_POPUP_SHOP_mc_surgery_popup")
        {
            Debug.LogError("Incorect popup name for buy apperance : " + _nameAsset);
            ClosePopup();
            return;
        }

        LoadPopupAsset("popup_shop/", _nameAsset, PopupBase.LoadMode.EmbeddedThenRemote);
    }

    /// <summary>
    /// Releases the portrait plane and the item list. The popup camera is reinitialised only when
    /// the popup now current is neither a surgery nor a hair buy popup.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        if (m_plane != null)
        {
            Destroy(m_plane);
        }
        if (m_itemShowList != null)
        {
            m_itemShowList.Clear();
        }

        m_itemShowList = null;

        if (PopupManager.instance.CurrentPopupType != "popup_buy_surgery" && PopupManager.instance.CurrentPopupType != "popup_buy_hair")
        {
            m_modelInterface.ReinitPopupCamera();
            
        }
        guiMovieClip = null;

        m_character = null;
        m_modelInterface = null;
        m_editCamera = null;
    }

    /// <summary>
    /// +1 or -1 while a weight button is held; Update passes m_character.weight plus this value to
    /// SetValueWeight each frame it is non-zero.
    /// </summary>
    int m_weightChangeSpeed = 0;
    /// <summary>
    /// Degrees added around the up axis each Update frame; the rotate handlers set it to +2 or -2,
    /// and it is 0 when idle.
    /// </summary>
    float m_modelRotationSpeed;
    PopupBuyAppearance.BUY_APPEARENCE_TYPE m_buyAppearanceType;
    ShopModel m_currentShop;
    /// <summary>
    /// Sheet index passed to GetItemsSort. In the surgery shop the sheets are 0 heads, 1 eyes, 2
    /// noses, 3 mouths and 4 ears; in the haircut shop 0 is hairs and 1 is beards. OnLockAccept
    /// relies on 1 meaning eyes in surgery mode.
    /// </summary>
    int m_currentSheet;
    /// <summary>
    /// Items of the current sheet; UpdateScrollArea shows exactly the buttons whose item is in this
    /// list, so it must be set before that call.
    /// </summary>
    List<ItemModel> m_itemShowList;
    /// <summary>
    /// Every item of the mode's shop. PreGenerateAllItemBtn builds one BtnItemShop per entry, once;
    /// category switches only show or hide them.
    /// </summary>
    List<ItemModel> m_allItemsList;
    ScrollBar m_scroll = null;
    ScrollTouchArea m_scrollTouchArea = null;
    List<BtnItemShop> m_btnItemList = new List<BtnItemShop>();
    /// <summary>
    /// Lets cleanPMIfNeeded act at most once per popup instance.
    /// </summary>
    bool bPMNeededCleanOnce = true;
    bool m_isUpdating;
    UMovieClipLayer m_scrollLayer = null;
    /// <summary>
    /// World-space position of the prototype item button; UpdateScrollArea uses it as the first
    /// column's slot.
    /// </summary>
    float m_BtnItemOriginY = 0f;
    float m_BtnItemOriginX = 0f;
    /// <summary>
    /// Item id to horizontal scroll offset of its column, rebuilt on each layout. With a 130-unit
    /// step, the third shown item maps to 260.
    /// </summary>
    Dictionary<uint, int> m_itemIdScrollPosList = new Dictionary<uint, int>();

    /// <summary>
    /// Every per-frame effect here runs only while this popup is on top, so a confirm popup over it
    /// stops rotation, weight changes and wheel scrolling. The BtnItemShop buttons are ticked here
    /// because they are plain objects rather than components.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (PopupManager.instance.currentPopup != this)
        {
            return;
        }

        if (m_weightChangeSpeed != 0)
        {
            SetValueWeight(m_character.weight + m_weightChangeSpeed);
        }

        if (m_modelRotationSpeed != 0)
        {
            m_modelInterface.transform.Rotate(Vector3.up, m_modelRotationSpeed);
        }

        if (m_scroll != null && Main.Instance.cursor.isMouseOnScreen && !Main.Instance.isCameraInputLocked)
        {
            float wheel = Input.GetAxis("Mouse ScrollWheel");
            if (wheel != 0.0f)
            {
                // The wheel step is half the scrollbar increment, with a minimum of 1; an
                // increment of 65 gives 32. A negative axis value, wheel down, scrolls forward.
                int scroll = Mathf.Max(1, m_scroll.getScrollIncrement() / 2);
                m_scroll.doScroll(wheel < 0.0f ? scroll : -scroll);
            }
        }

        foreach (BtnItemShop item in m_btnItemList)
        {
            item.Update();
        }
    }

    /// <summary>
    /// Runs once the popup asset is available. Order matters here. InitTexts caches
    /// m_colorPriceClipTxt, which ShowColors writes, and PreGenerateAllItemBtn creates m_scroll and
    /// the item buttons that the Show methods lay out. Both therefore precede the SetState call.
    /// </summary>
    protected override void InitPopup()
    {
        PopupShopFooterShower popupShopFooterShower = new PopupShopFooterShower(guiMovieClip);
        popupShopFooterShower.shopsToGreyOut.Add(_typePopup);
        popupShopFooterShower.InitButtons();

        Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);
        m_colorList = null;
        m_colorIndex = 0;


        Utils.SetLayerRecursively(gameObject, 11);

        guiMovieClip.GetLayer(LAYER_PRICE_LOVE).Visible = false;

        InitAppearenceType();
        InitTexts();
        InitCharacterView();
        InitButtons();
        PreGenerateAllItemBtn();

        // Reset so the mode's first SetState call differs from m_state and actually runs.
        m_state = APPEARANCE_STATE.NOTHING;
        switch (m_buyAppearanceType)
        {
            case BUY_APPEARENCE_TYPE.HAIR:
                SetState(APPEARANCE_STATE.HAIRS);
                break;
            case BUY_APPEARENCE_TYPE.SURGERY:
                SetState(APPEARANCE_STATE.HEADS);
                break;
        }

        m_character.ApplySkinSick(false);

        InitPnj();
        InitMoneyInfos();
        // The layer is optional in the asset, so it is only hidden when found.
        UMovieClipBase layerLoveHide = guiMovieClip.GetLayer(LAYER_LOVE_HIDE);
        if (layerLoveHide != null)
        {
            layerLoveHide.Visible = false;
        }
    }

    /// <summary>
    /// Restores the character from the committed player, which discards any unbought preview. If
    /// something was bought, it then pairs the opening snapshot with a fresh clone of the committed
    /// model for the share popup.
    /// </summary>
    public override void ClosePopup()
    {
        m_character.ResetCharacterFromPlayer(false);

        if (m_hasBuySomething)
        {
            // Cloner le modèle du joueur avant qu'il ne soit modifié pour pouvoir créer la bulle d'affichage des modifications dans l'apparence.

            PlayerModel newPlayerModel = m_player.Clone();

            // The share type follows the mode; the last argument is passed through unchanged.
            PopupManager.instance.OpenPopup("popup_share_screen_shot",
                (m_buyAppearanceType == BUY_APPEARENCE_TYPE.HAIR) ? PopupShareScreenShot.ShareType.BEFORE_AFTER_HAIRCUT : PopupShareScreenShot.ShareType.BEFORE_AFTER_SURGERY,
                m_oldPlayerModel,
                newPlayerModel, 
                true);
        }



        base.ClosePopup();
    }

    /// <summary>
    /// The portrait plane is created with its renderer disabled, so Show and Hide are the only
    /// places that toggle its drawing.
    /// </summary>
    public override void Show()
    {
        if ((m_plane != null) && (m_plane.renderer != null))
        {
            m_plane.renderer.enabled = true;
        }
        base.Show();
    }

    /// <summary>
    /// Writes perfectManName into every text under each "mc_pm_name" clip, inactive children
    /// included, and caches the colour-price text that ShowColors updates.
    /// </summary>
    void InitTexts()
    {
        UMovieClipBase[] nameClips = guiMovieClip.FindAllByTag("mc_pm_name");
        UMovieClipText[] texts;
        foreach (UMovieClipBase nameClip in nameClips)
        {
            texts = nameClip.GetComponentsInChildren<UMovieClipText>(true);
            foreach (UMovieClipText t in texts)
            {
                if (t != null)
                {
                    t.SetText(m_player.perfectManName);
                }
            }
        }

        m_colorPriceClipTxt = guiMovieClip.FindByTag(MC_TXT_PRICE_COLOR).GetComponentInChildren<UMovieClipText>();
    }

    private void SetValueWeight(int _newValue)
    {
    }

    /// <summary>
    /// Sets every text component under the tagged clip. The tag must exist in the asset, because
    /// the FindByTag result is used without a null check.
    /// </summary>
    private void SetText(String _tagText, String _text)
    {
        UMovieClipBase clip = guiMovieClip.FindByTag(_tagText);
        UMovieClipText[] texts = clip.GetComponentsInChildren<UMovieClipText>();

        foreach (UMovieClipText t in texts)
        {
            t.SetText(_text);
        }
    }

    /// <summary>
    /// Binds every GUIButton in the popup by name; names not in the switch only get their root clip
    /// and extra information. Category tabs carry their APPEARANCE_STATE as Param, which
    /// OnBtnStateCheck reads back, so a tab stays locked "on" while its state is current.
    /// </summary>
    void InitButtons()
    {
        if (guiMovieClip == null)
        {
            return;
        }

        m_buttons = gameObject.GetComponentsInChildren<GUIButton>(true);
        m_btnSkinItem = new GUIButton[POPUP_CAPACITY];
        m_tabToolTip = new ToolTipLauncher[POPUP_CAPACITY];
        m_btnColor = new List<GUIButton>();
        if (m_buttons == null)
        {
            return;
        }
        int i;
        foreach (GUIButton button in m_buttons)
        {
            button.rootMovieClip = guiMovieClip;
            switch (button.buttonName)
            {
                case BTN_BEARD:
                    button.Param(APPEARANCE_STATE.BEARDS);
                    button.LockState = "on";
                    button.SetCallBack(guiType, OnBtnBeards, OnBtnStateCheck, null, null, null, null);
                    break;
                case BTN_EAR:
                    button.Param(APPEARANCE_STATE.EARS);
                    button.LockState = "on";
                    button.SetCallBack(guiType, OnBtnEars, OnBtnStateCheck, null, null, null, null);
                    break;
                case BTN_EYES:
                    button.Param(APPEARANCE_STATE.EYES);
                    button.LockState = "on";
                    button.SetCallBack(guiType, OnBtnEyes, OnBtnStateCheck, null, null, null, null);
                    break;
                case BTN_HAIR:
                    button.Param(APPEARANCE_STATE.HAIRS);
                    button.LockState = "on";
                    button.SetCallBack(guiType, OnBtnHair, OnBtnStateCheck, null, null, null, null);
                    break;

                case BTN_HEAD:
                    button.Param(APPEARANCE_STATE.HEADS);
                    button.LockState = "on";
                    button.SetCallBack(guiType, OnBtnHeads, OnBtnStateCheck, null, null, null, null);
                    break;
                case BTN_MOUTH:
                    button.Param(APPEARANCE_STATE.MOUTHS);
                    button.LockState = "on";
                    button.SetCallBack(guiType, OnBtnMouth, OnBtnStateCheck, null, null, null, null);
                    break;
                case BTN_SHAPE:
                    button.Param(APPEARANCE_STATE.CORPULENCES);
                    button.LockState = "on";
                    button.SetCallBack(guiType, OnBtnShapes, OnBtnStateCheck, null, null, null, null);
                    break;
                case BTN_NOSE:
                    button.Param(APPEARANCE_STATE.NOSES);
                    button.LockState = "on";
                    button.SetCallBack(guiType, OnBtnNoses, OnBtnStateCheck, null, null, null, null);
                    break;
                case BTN_BACK:
                    button.SetCallBack(guiType, OnBtnBack, null, null, null, null, null);
                    break;
                case BTN_ACCEPT:
                    button.SetCallBack(guiType, OnBtnAccept, OnLockAccept, null, null, null, null);
                    break;

	            // These two names get no callback at all in this switch.
	            case BTN_MORE_1:
		            break;

				case BTN_LESS_2:
					// Hold buttons put the start handler in the third callback slot and the stop
					// handler in the first and fourth, so the change runs from press until one of
					// the stop callbacks fires.
					button.SetCallBack( guiType, OnUpBtnStopWeightChange, null, OnLessWeight, OnUpBtnStopWeightChange, null, null );
		            break;

				case BTN_LESS_1:
		            break;

				case BTN_MORE_2:
					button.SetCallBack( guiType, OnUpBtnStopWeightChange, null, OnMoreWeight, OnUpBtnStopWeightChange, null, null );
		            break;

				case BTN_NEXT_COLOR:
					button.SetCallBack( guiType, OnBtnNextColor, CheckNextColor, null, null, null, null );
                    break;
                case BTN_PREVIOUS_COLOR:
                    button.SetCallBack(guiType, OnBtnPreviousColor, CheckPreviousColor, null, null, null, null);
                    break;
                case BTN_COLOR:
                    {
                        button.SetCallBack( guiType, OnBtnColor, OnCheckColor, null, null, null, null );
                        button.LockState = "on";
                        m_btnColor.Add( button );
                        break;
                    }
                case BTN_RANDOM:
                    button.SetCallBack( guiType, OnBtnRandomizeAppearance, null, null, null, null, null );
                    break;

                case BTN_ROTATE_LEFT:
                    button.SetCallBack( guiType, OnUpOutRotate, null, OnBtnRotateLeft, OnUpOutRotate, null, null );
                    break;
                case BTN_ROTATE_RIGHT:
                    button.SetCallBack( guiType, OnUpOutRotate, null, OnBtnRotateRight, OnUpOutRotate, null, null );
                    break;

                // Each shape preset carries its weight value from GDModel as Param; OnBtnWeight
                // applies it, and OnCheckWeight locks the button whose value equals the current
                // weight.
                case BTN_SHAPE_01:
                    button.SetCallBack( guiType, OnBtnWeight, OnCheckWeight, null, null, null, null );
                    button.Param( GDModel.instance.weigthMinOnCreate );
                    button.LockState = "on";
                    break;

                case BTN_SHAPE_02:
                    button.SetCallBack( guiType, OnBtnWeight, OnCheckWeight, null, null, null, null );
                    button.Param( GDModel.instance.weightBase );
                    button.LockState = "on";
                    break;

                case BTN_SHAPE_03:
                    button.SetCallBack( guiType, OnBtnWeight, OnCheckWeight, null, null, null, null );
                    button.Param( GDModel.instance.weigthMaxOnCreate );
                    button.LockState = "on";
                    break;
                case BTN_WEAR:
                    button.SetCallBack(guiType, OnBtnWear, null, null, null, null, null);
                    break;
            }
            // Every button, matched or not, receives the popup mode.
            button.SetExtraInformation(m_buyAppearanceType);
        }

        // Colour buttons are ordered left to right by world x, so the Param values follow screen
        // order: swatches at x 10, 50 and 90 get 0, 1 and 2 whatever their hierarchy order.
        m_btnColor.Sort((GUIButton x, GUIButton y) => { return Mathf.FloorToInt(x.transform.position.x - y.transform.position.x); });
        i = 0;
        foreach (GUIButton button in m_btnColor)
        {
            button.Visible = true;
            button.Param(i);
            i++;
        }
    }
    /// <summary>
    /// The character's popup camera renders into its targetTexture, and that texture is drawn on a
    /// new plane inside the portrait holder. A DragRotateInterface and a box collider on the plane
    /// let dragging rotate the model. The plane starts hidden until Show.
    /// </summary>
    void InitCharacterView()
    {
        m_modelInterface = m_character.modelInterface;
        m_modelInterface.transform.rotation = Quaternion.identity;
        m_editCamera = m_modelInterface.cameraPopup;
        m_modelInterface.SetPopupPortrait();

        m_editCamera.enabled = true;

        m_plane = new GameObject(PLANE_NAME); ;
        m_plane.transform.parent = guiMovieClip.FindByTag(PM_HOLDER).transform;
        m_plane.transform.localPosition = DECAL_POS_PLANE;
        m_plane.layer = 11;
        MeshFilter mf = m_plane.AddComponent<MeshFilter>();
        mf.mesh = ObjectFactory.instance.createPlane(PLANE_SIZE);
        m_plane.AddComponent<MeshRenderer>();

        m_plane.renderer.material.SetTexture("_MainTex", m_editCamera.targetTexture);
        m_plane.renderer.material.shader = Shader.Find("Unlit/Transparent");
        m_plane.renderer.enabled = false;
        DragRotateInterface rot_interface = m_plane.AddComponent<DragRotateInterface>();
        rot_interface.modelToRotate = m_modelInterface;
        BoxCollider b = m_plane.AddComponent<BoxCollider>();
        b.size = new Vector3(PLANE_SIZE * 2, PLANE_SIZE, 1.0f);
    }

    public override void Hide()
    {
        if ((m_plane != null) && (m_plane.renderer != null))
        {
            m_plane.renderer.enabled = false;
        }
        base.Hide();
    }

    /// <summary>
    /// A repeat of the current state does nothing, so clicking the active tab does not reset colour
    /// paging or the scroll position.
    /// </summary>
    private void SetState(APPEARANCE_STATE _state)
    {
        if (m_state != _state)
        {
            m_state = _state;
            switch (m_state)
            {
                case APPEARANCE_STATE.CORPULENCES:
                    ShowCorpulence();
                    break;
                case APPEARANCE_STATE.HEADS:
                    ShowHeads();
                    break;
                case APPEARANCE_STATE.HAIRS:
                    ShowHairs();
                    break;
                case APPEARANCE_STATE.EYES:
                    ShowEyes();
                    break;
                case APPEARANCE_STATE.NOSES:
                    ShowNoses();
                    break;
                case APPEARANCE_STATE.BEARDS:
                    ShowBeards();
                    break;
                case APPEARANCE_STATE.EARS:
                    ShowEars();
                    break;
                case APPEARANCE_STATE.MOUTHS:
                    ShowMouths();
                    break;
                default:
                    break;
            }
        }
    }

    bool OnBtnBack(System.Object _obj = null)
    {
        ClosePopup();
        return true;
    }

    /// <summary>
    /// Converts the pending changes into a bill and asks for confirmation. Colour changes become
    /// blank ItemModels carrying the colour price in forcedPrice, and any other key is looked up as
    /// an item id, with unknown ids dropped. Nothing opens when there are no changes.
    /// </summary>
    bool OnBtnAccept(System.Object _obj)
    {
        Dictionary<int, int> dicoUpdates = m_character.GetChangeInAppearance();
        if (dicoUpdates.Count > 0)
        {
            List<ItemModel> itemToBuy = new List<ItemModel>(dicoUpdates.Count);
            bool bHaveOneColorChange = false;
            bool bHaveOneItemChange = false;
            ItemModel tempItem = null;
            foreach (KeyValuePair<int, int> updt in dicoUpdates)
            {
                switch ((WSConst.AppearanceChange)updt.Key)
                {
                    case WSConst.AppearanceChange.PHYSIC_COLOR_EYES:
                        bHaveOneColorChange = true;
                        tempItem = new ItemModel(0, string.Empty, string.Empty, 0);
                        tempItem.forcedPrice = GDModel.instance.priceColorEyes;
                        break;
                    case WSConst.AppearanceChange.PHYSIC_COLOR_HAIR:
                        bHaveOneColorChange = true;
                        tempItem = new ItemModel(0, string.Empty, string.Empty, 0);
                        tempItem.forcedPrice = GDModel.instance.priceColorHair;
                        break;
                    case WSConst.AppearanceChange.PHYSIC_COLOR_SKIN:
                        bHaveOneColorChange = true;
                        tempItem = new ItemModel(0, string.Empty, string.Empty, 0);
                        tempItem.forcedPrice = GDModel.instance.priceColorSkin;
                        break;
                    default:
                        bHaveOneItemChange = true;
                        tempItem = ItemModel.GetItemModel((uint)updt.Value);
                        break;
                }
                if (tempItem != null)
                {
                    itemToBuy.Add(tempItem);
                }
                tempItem = null;
            }
            // Sorts by descending itemTypeId; types 7 and 3 come out as 7 then 3.
            itemToBuy.Sort((ItemModel item1, ItemModel item2) =>
            {
                return (int)(item2.itemTypeId - item1.itemTypeId);
            });
            // Any real item opens the confirm popup with the item list; if only colours changed, a
            // generic popup is shown instead. Both call OnConfirmBuy on acceptance.
            if (bHaveOneItemChange)
            {
                PopupManager.instance.OpenPopup("popup_confirm_buy_sell", new CallBackBtnMethod(OnConfirmBuy), new CallBackBtnMethod(OnRefuseBuy), "txt_popup_buy_item_confirm", true, itemToBuy.ToArray(), false, true);
            }
            else if (bHaveOneColorChange)
            {
                PopupManager.instance.OpenPopup("popup_gen", "txt_popup_buy_item_confirm", null, new CallBackBtnMethod(OnConfirmBuy), new CallBackBtnMethod(OnRefuseBuy));
            }
        }
        return true;
    }

    /// <summary>
    /// Re-reads the changes at confirmation time rather than reusing OnBtnAccept's list, and passes
    /// them to Main.Instance.BuyAppearance. A true result commits the preview; false restores the
    /// committed look and opens the no-money popup.
    /// </summary>
    bool OnConfirmBuy(System.Object _param)
    {
        Dictionary<int, int> dicoUpdates = m_character.GetChangeInAppearance();

        bool bEnoughtMoney = Main.Instance.BuyAppearance(dicoUpdates);

        if (bEnoughtMoney)
        {
            m_character.SendAppearanceToWS();
            m_character.SaveTempPlayer();
            if (m_buyAppearanceType == BUY_APPEARENCE_TYPE.HAIR)
            {
                SoundManager.Instance.PlaySFX("buy_food");
            }
            else
            {
                SoundManager.Instance.PlaySFX("buy_food");
            }
            // True in both modes, so CompleteClean(true) follows every successful purchase.
            if (m_buyAppearanceType == BUY_APPEARENCE_TYPE.HAIR || m_buyAppearanceType == BUY_APPEARENCE_TYPE.SURGERY)
            {
                m_character.CompleteClean(true);
            }
            m_hasBuySomething = true;
        }
        else
        {
            m_character.ResetCharacterFromPlayer(false);
            PopupManager.instance.OpenPopup("popup_no_money", PopupNoMoney.MODE.ADD, true, true);
        }
        // Runs on both outcomes; it re-lays the list and, through CheckAllBtn, refreshes the owned
        // and selected marks and the bill.
        UpdateScrollArea();
        return true;
    }

    bool OnRefuseBuy(System.Object _param)
    {
        return true;
    }

    /// <summary>
    /// Enables the buy button when any item of the current sheet differs in wear state between the
    /// temporary and committed models. That covers newly picked items and removed ones. Otherwise
    /// it falls back to comparing the chosen colour with the committed colour of the same kind.
    /// </summary>
    bool OnLockAccept(object _obj)
    {
        bool bCanClik = false;
        if (m_itemShowList != null)
        {
            foreach (var item in m_itemShowList)
            {
                if (CheckSelectedItem(item.id, m_character.TempPlayerInfo))
                {
                    if (!CheckSelectedItem(item.id, m_character.PlayerInfo))
                    {
                        // Si l'item n'est pas possedé et selectioné > changement
                        bCanClik = true;
                        break;
                    }
                }
                else
                {
                    if (CheckSelectedItem(item.id, m_character.PlayerInfo))
                    {
                        // Si l'item est possedé pas selectioné > changement
                        bCanClik = true;
                        break;
                    }
                }
            }
        }

        if (!bCanClik)
        {
            switch (m_buyAppearanceType)
            {
                case BUY_APPEARENCE_TYPE.HAIR:
                    // In hair mode, both the hair and beard sheets compare against the hair
                    // colour.
                    bCanClik = m_colorSelected != m_character.PlayerInfo.currentHairsColors;
                    break;
                case BUY_APPEARENCE_TYPE.SURGERY:
                    // Sheet 1 is the eyes sheet (see ShowEyes), where eye colour is compared;
                    // on every other surgery sheet skin colour is compared.
                    if (m_currentSheet == 1) // EYES SHEET
                    {
                        bCanClik = m_colorSelected != m_character.PlayerInfo.currentEyesColors;
                    }
                    else
                    {
                        bCanClik = m_colorSelected != m_character.PlayerInfo.currentSkinColor;
                    }
                    break;
            }    
        }

        return bCanClik;
    }

    /// <summary>
    /// Selects the palette, the preselected colour from the temporary model and the displayed
    /// colour price for an item type. Face, nose, ear and mouth sheets share the skin palette, and
    /// hair and beard share the hair palette. Other types get an empty palette and a hidden price.
    /// Paging always restarts at the first colour.
    /// </summary>
    void ShowColors(ItemModel.ItemType _type)
    {
        switch (_type)
        {
            case ItemModel.ItemType.MORPH_FACE_TYPE:
            case ItemModel.ItemType.MORPH_NOSE_TYPE:
            case ItemModel.ItemType.MORPH_EARS_TYPE:
            case ItemModel.ItemType.MOUTH_TYPE:
                m_colorList = CharacterConstants.SKIN_COLOR;
                m_colorSelected = m_character.TempPlayerInfo.currentSkinColor;
                m_colorPriceClipTxt.SetText(GDModel.instance.priceColorSkin.ToString());
                m_colorPriceClipTxt.Visible = true;
                break;
            case ItemModel.ItemType.EYES_TYPE:
                m_colorList = CharacterConstants.EYES_COLOR;
                m_colorSelected = m_character.TempPlayerInfo.currentEyesColors;
                m_colorPriceClipTxt.SetText(GDModel.instance.priceColorEyes.ToString());
                m_colorPriceClipTxt.Visible = true;
                break;
            case ItemModel.ItemType.HAIR_TYPE:
            case ItemModel.ItemType.BEARD_TYPE:
                m_colorList = CharacterConstants.HAIR_COLOR;
                m_colorSelected = m_character.TempPlayerInfo.currentHairsColors;
                m_colorPriceClipTxt.SetText(GDModel.instance.priceColorHair.ToString());
                m_colorPriceClipTxt.Visible = true;
                break;
            default:
                m_colorList = new Color[0];
                m_colorPriceClipTxt.Visible = false;
                break;
        }

        m_colorIndex = 0;
        UpdateColors();
    }

    /// <summary>
    /// Fills the sorted colour buttons from m_colorIndex on and hides the buttons past the palette
    /// end. With 8 colours, index 3 and six buttons, buttons 0 to 4 show colours 3 to 7 and button
    /// 5 is hidden. The colour is set on the parent element of each "color" container.
    /// </summary>
    void UpdateColors()
    {
        int btnIndex = m_colorIndex;
        foreach (GUIButton button in m_btnColor)
        {
            if (m_colorList == null || btnIndex >= m_colorList.Length)
            {
                button.Visible = false;
            }
            else
            {
                button.Visible = true;
                UMovieClip colorClip = button.GetMovieClip();
                UMovieClipBase[] colorContainers = colorClip.FindAllByTag(COLOR_CONTAINER_NAME);
                foreach (UMovieClipBase container in colorContainers)
                {
                    UMovieClipElement e = container.transform.parent.GetComponent<UMovieClipElement>();
                    e.Color = m_colorList[btnIndex];
                }
            }
            ++btnIndex;
        }

        // On a category switch this runs before the Show method sets m_currentShop;
        // UpdateScrollArea later repeats it through CheckAllBtn with the new shop.
        ControlCheckBtnColor();
    }

    /// <summary>
    /// Each Show method follows the same sequence: switch the clip to the custom state, load the
    /// palette, then pick the shop sheet and re-lay the list. The mouth list is also filtered by
    /// GUIManager.CheckShopListItem for the surgery shop.
    /// </summary>
    void ShowMouths()
    {

        guiMovieClip.SetState(CUSTOM_STATE);

        ShowColors(ItemModel.ItemType.MOUTH_TYPE);

        m_currentSheet = 3;
        m_currentShop = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_SURGERY);
        m_itemShowList = m_currentShop.GetItemsSort(false, m_currentSheet, true);
        m_itemShowList = GUIManager.Instance.CheckShopListItem(m_itemShowList, m_currentShop.TypeShop);
        if (m_categoryText != null)
        {
            m_categoryText.textId = ("txt_mouths_category");
        }
        UpdateScrollArea();
    }
    /// <summary>
    /// Surgery sheet 1; OnLockAccept uses this index to compare eye colour instead of skin colour.
    /// </summary>
    void ShowEyes()
    {
        guiMovieClip.SetState(CUSTOM_STATE);

        ShowColors(ItemModel.ItemType.EYES_TYPE);

        m_currentSheet = 1;
        m_currentShop = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_SURGERY);
        m_itemShowList = m_currentShop.GetItemsSort(false, m_currentSheet, true);
        if (m_categoryText != null)
        {
            m_categoryText.textId = ("txt_eyes_category");
        }
        UpdateScrollArea();
    }
    void ShowHeads()
    {
        guiMovieClip.SetState(CUSTOM_STATE);

        ShowColors(ItemModel.ItemType.MORPH_FACE_TYPE);

        m_currentSheet = 0;
        m_currentShop = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_SURGERY);
        m_itemShowList = m_currentShop.GetItemsSort(false, m_currentSheet, true);
        if (m_categoryText != null)
        {
            m_categoryText.textId = "txt_faces_category";
        }
        UpdateScrollArea();
    }
    void ShowNoses()
    {
        guiMovieClip.SetState(CUSTOM_STATE);

        ShowColors(ItemModel.ItemType.MORPH_NOSE_TYPE);

        m_currentSheet = 2;
        m_currentShop = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_SURGERY);
        m_itemShowList = m_currentShop.GetItemsSort(false, m_currentSheet, true);
        if (m_categoryText != null)
        {
            m_categoryText.textId = ("txt_noses_category");
        }
        UpdateScrollArea();
    }
    void ShowEars()
    {
        guiMovieClip.SetState(CUSTOM_STATE);

        ShowColors(ItemModel.ItemType.MORPH_EARS_TYPE);

        m_currentSheet = 4;
        m_currentShop = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_SURGERY);

        m_itemShowList = m_currentShop.GetItemsSort(false, m_currentSheet, true);

        if (m_categoryText != null)
        {
            m_categoryText.textId = ("txt_ears_category");
        }
        UpdateScrollArea();
    }

    /// <summary>
    /// Haircut shop, sheet 0; the first sheet shown in hair mode.
    /// </summary>
    void ShowHairs()
    {
        guiMovieClip.SetState(CUSTOM_STATE);

        ShowColors(ItemModel.ItemType.HAIR_TYPE);

        m_currentSheet = 0;
        m_currentShop = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_HAIRCUT);
        m_itemShowList = m_currentShop.GetItemsSort(false, m_currentSheet, true);
        if (m_categoryText != null)
        {
            m_categoryText.textId = "txt_hairs_category";
        }
        UpdateScrollArea();
    }

    /// <summary>
    /// Haircut shop, sheet 1; beards share the hair palette.
    /// </summary>
    void ShowBeards()
    {
        guiMovieClip.SetState(CUSTOM_STATE);

        ShowColors(ItemModel.ItemType.BEARD_TYPE);

        m_currentSheet = 1;
        m_currentShop = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_HAIRCUT);
        m_itemShowList = m_currentShop.GetItemsSort(false, m_currentSheet, true);
        if (m_categoryText != null)
        {
            m_categoryText.textId = "txt_beards_category";
        }
        UpdateScrollArea();
    }


    /// <summary>
    /// Chooses which committed colour gets the check mark: hair colour for the haircut shop, and
    /// skin colour for any other shop. Nothing is marked while m_currentShop is still null.
    /// </summary>
    void ControlCheckBtnColor()
    {
        if (m_currentShop != null)
        {
            switch (m_currentShop.TypeShop)
            {
                case ShopModel.TYPE_SHOP2.SHOP_HAIRCUT:
                    {
                        CheckBtnColor(m_character.PlayerInfo.currentHairsColors);
                        break;
                    }
                default:
                    {
                        CheckBtnColor(m_character.PlayerInfo.currentSkinColor);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Shows the "layer_check" mark only on the colour button whose absolute index, Param +
    /// m_colorIndex, equals _color. With index 2, the button with Param 1 stands for colour 3.
    /// </summary>
    void CheckBtnColor(int _color)
    {
        int btnColor;
        foreach (GUIButton button in m_buttons)
        {
            if (button.buttonName == BTN_COLOR)
            {
                btnColor = (int)button.GetParam() + m_colorIndex;
                if (btnColor == _color)
                {
                    button.GetMovieClip().GetLayer("layer_check").Visible = true;
                }
                else
                {
                    button.GetMovieClip().GetLayer("layer_check").Visible = false;
                }

            }
        }
    }

    /// <summary>
    /// Only switches the clip to the corpulence state; the item list, palette and shop stay as they
    /// were.
    /// </summary>
    void ShowCorpulence()
    {
        guiMovieClip.SetState(CORPULENCE_STATE);
    }



    bool OnBtnWeight(System.Object _obj)
    {
        SetValueWeight((int)_obj);
        return false;
    }
    /// <summary>
    /// The preset button is enabled unless its weight already equals the character's weight.
    /// </summary>
    bool OnCheckWeight(System.Object _obj)
    {
        int cWeight = m_character.weight;
        int iweight = (int)_obj;

        return iweight != cWeight;
    }

    bool OnBtnShapes(object _obj)
    {
        SetState(APPEARANCE_STATE.CORPULENCES);
        return false;
    }

    bool OnBtnHeads(object _obj)
    {
        SetState(APPEARANCE_STATE.HEADS);
        return false;
    }

    bool OnBtnHair(object _obj)
    {
        SetState(APPEARANCE_STATE.HAIRS);
        return false;
    }

    bool OnBtnEyes(object _obj)
    {
        SetState(APPEARANCE_STATE.EYES);
        return false;
    }

    bool OnBtnNoses(object _obj)
    {
        SetState(APPEARANCE_STATE.NOSES);
        return false;
    }

    bool OnBtnMouth(object _obj)
    {
        SetState(APPEARANCE_STATE.MOUTHS);
        return false;
    }

    bool OnBtnBeards(object _obj)
    {
        SetState(APPEARANCE_STATE.BEARDS);
        return false;
    }

    bool OnBtnEars(object _obj)
    {
        SetState(APPEARANCE_STATE.EARS);
        return false;
    }

    /// <summary>
    /// A tab is enabled unless it is the current state; the Param stored in InitButtons is read
    /// back as an int and cast to the enum.
    /// </summary>
    private bool OnBtnStateCheck(System.Object _obj)
    {
        APPEARANCE_STATE btnState = (APPEARANCE_STATE)(int)_obj;
        return (btnState != m_state);
    }

    /// <summary>
    /// Each Random helper picks uniformly with Unity's Random.Range, whose integer upper bound is
    /// exclusive, and applies the result to the temporary model. Nothing is bought until Accept.
    /// </summary>
    bool OnBtnRandomizeAppearance(System.Object _obj)
    {
        RandomSkinColor();
        RandomEyes();
        RandomMouth();
        RandomNose();
        RandomBeard();
        RandomFace();
        RandomEars();
        RandomNose();
        RandomHair();
        return true;
    }

    /// <summary>
    /// Next is enabled while a colour lies beyond a six-swatch window starting at m_colorIndex; a
    /// null palette disables it.
    /// </summary>
    bool CheckNextColor(System.Object _obj)
    {
        bool bEnabled = false;

        if (m_colorList != null)
        {
            bEnabled = (m_colorIndex + SIZE_COLOR < m_colorList.Length);
        }

        return bEnabled;
    }

    /// <summary>
    /// Pages by one swatch rather than a whole window, then reports whether a further step is still
    /// possible.
    /// </summary>
    bool OnBtnNextColor(object _obj)
    {
        ++m_colorIndex;
        UpdateColors();

        return CheckNextColor(_obj);
    }

    bool CheckPreviousColor(System.Object _obj)
    {
        return m_colorIndex > 0;
    }

    bool OnBtnPreviousColor(object _obj)
    {
        --m_colorIndex;
        UpdateColors();

        return CheckPreviousColor(_obj);
    }

    /// <summary>
    /// Positive speed for left and negative for right; Update applies it around Vector3.up each
    /// frame until OnUpOutRotate zeroes it.
    /// </summary>
    bool OnBtnRotateLeft(System.Object _obj)
    {
        m_modelRotationSpeed = ROTATION_SPEED * 0.2f;
        return true;
    }

    bool OnUpOutRotate(System.Object _obj)
    {
        m_modelRotationSpeed = 0;
        return true;
    }

    bool OnBtnRotateRight(System.Object _obj)
    {
        m_modelRotationSpeed = -ROTATION_SPEED * 0.2f;
        return true;
    }

    public bool OnMoreWeight(System.Object _obj)
    {
        m_weightChangeSpeed = 1;
        return true;
    }

    public bool OnLessWeight(System.Object _obj)
    {
        m_weightChangeSpeed = -1;
        return true;
    }

    public bool OnUpBtnStopWeightChange(System.Object _obj)
    {
        m_weightChangeSpeed = 0;
        return true;
    }
    /// <summary>
    /// Commits the temporary appearance with the same two calls used after a successful purchase,
    /// then refreshes the item marks and the bill.
    /// </summary>
    bool OnBtnWear(object _obj)
    {
        m_character.SendAppearanceToWS();
        m_character.SaveTempPlayer();
        CheckAllBtn();
        return true;
    }
	/// <summary>
	/// Applies the clicked item to the temporary model through the setter for the current category;
	/// heads, noses and ears all go through SetVisage. A parameter that is not an ItemModel changes
	/// nothing, but the buttons are still refreshed.
	/// </summary>
	bool OnBtnItem( object _obj )
	{
		ItemModel item = _obj as ItemModel;
		
		if ( item != null )
		{
            switch (m_state)
            {
				case APPEARANCE_STATE.HEADS:
                case APPEARANCE_STATE.NOSES:
                case APPEARANCE_STATE.EARS:
                    cleanPMIfNeeded();
                    m_character.SetVisage(item, true);
                    break;
                case APPEARANCE_STATE.BEARDS:
                    cleanPMIfNeeded();
                    m_character.SetBeard(item, true);
                    break;
                case APPEARANCE_STATE.HAIRS:
                    cleanPMIfNeeded();
                    m_character.SetHair(item, true); 
                    break;
                case APPEARANCE_STATE.EYES:
                    cleanPMIfNeeded();
                    // The eye texture is applied together with the currently chosen eye colour
                    // index.
                    m_character.SetEyesTexture(item, m_colorSelected, true);
                    break;
                case APPEARANCE_STATE.MOUTHS:
                    cleanPMIfNeeded();
                    m_character.SetMouthTexture(item, true);
                    break;
            }
		}
		
        CheckAllBtn();
		
        return true;
	}

    /// <summary>
    /// If the player's cleanness gauge is at or below the dirty-cloth threshold, this fills the
    /// temporary model's gauge to its maximum and rebuilds the character from it. It runs on the
    /// first item click only, guarded by bPMNeededCleanOnce.
    /// </summary>
    private void cleanPMIfNeeded()
    {
        if (Main.Instance.Player.GetGauge(GDConst.GAUGES.CLEANNESS) <= Main.Instance.gdModel.dirtyClothValue_cleanGaugeValue && bPMNeededCleanOnce)
        {
            m_character.TempPlayerInfo.SetGauge(GDConst.GAUGES.CLEANNESS, (int)m_character.TempPlayerInfo.GetGaugeMax(GDConst.GAUGES.CLEANNESS), 0);
            m_character.ResetCharacterFromPlayer(true);
            bPMNeededCleanOnce = false;     
        }
    }

    /// <summary>
    /// Picks an eye item and an eye colour index in [0, EYES_COLOR.Length). An empty item list
    /// would make the indexer throw.
    /// </summary>
    void RandomEyes()
    {
        List<ItemModel> itemList = ItemModel.GetItemModelType((uint)ItemModel.ItemType.EYES_TYPE);
        ItemModel item = itemList[UnityEngine.Random.Range(0, itemList.Count)];
        m_character.SetEyesTexture(item, UnityEngine.Random.Range(0, CharacterConstants.EYES_COLOR.Length), true);
    }

    void RandomMouth()
    {
        List<ItemModel> itemList = ItemModel.GetItemModelType((uint)ItemModel.ItemType.MOUTH_TYPE);
        ItemModel item = itemList[UnityEngine.Random.Range(0, itemList.Count)];
        m_character.SetMouthTexture(item, true);
    }

    /// <summary>
    /// Range(0, 2) yields 0 or 1, so there is an even chance of passing a null item to SetBeard
    /// instead of a random beard.
    /// </summary>
    void RandomBeard()
    {
        List<ItemModel> itemList;
        int random = UnityEngine.Random.Range(0, 2);
        ItemModel item = null;
        if (random > 0)
        {
            itemList = ItemModel.GetItemModelType((uint)ItemModel.ItemType.BEARD_TYPE);
            item = itemList[UnityEngine.Random.Range(0, itemList.Count)];
        }
        m_character.SetBeard(item, true);
    }

    void RandomSkinColor()
    {
        m_character.SetSkinColor(UnityEngine.Random.Range(0, CharacterConstants.SKIN_COLOR.Length), true);
    }

    void RandomFace()
    {
        List<ItemModel> itemList = ItemModel.GetItemModelType((uint)ItemModel.ItemType.MORPH_FACE_TYPE);
        ItemModel item = itemList[UnityEngine.Random.Range(0, itemList.Count)];
        m_character.SetVisage(item, true);
    }

    void RandomNose()
    {
        List<ItemModel> itemList = ItemModel.GetItemModelType((uint)ItemModel.ItemType.MORPH_NOSE_TYPE);
        ItemModel item = itemList[UnityEngine.Random.Range(0, itemList.Count)];
        m_character.SetVisage(item, true);
    }

    void RandomEars()
    {
        List<ItemModel> itemList = ItemModel.GetItemModelType((uint)ItemModel.ItemType.MORPH_EARS_TYPE);
        ItemModel item = itemList[UnityEngine.Random.Range(0, itemList.Count)];
        m_character.SetVisage(item, true);
    }

    void RandomHair()
    {
        List<ItemModel> itemList = ItemModel.GetItemModelType((uint)ItemModel.ItemType.HAIR_TYPE);
        ItemModel item = itemList[UnityEngine.Random.Range(0, itemList.Count)];
        m_character.SetHair(item, true);
        m_character.SetHairColor(UnityEngine.Random.Range(0, CharacterConstants.HAIR_COLOR.Length), true);
    }

    /// <summary>
    /// Converts a button-relative index to an absolute palette index: with m_colorIndex 3, the
    /// button with Param 2 selects colour 5. Skin-type sheets set skin colour, hair and beard set
    /// hair colour, and eyes re-apply the current eye item with the new colour. The choice is
    /// recorded and the bill is recomputed.
    /// </summary>
    bool SetColor(int _iColor)
    {
        _iColor += m_colorIndex;
        switch (m_state)
        {
            case APPEARANCE_STATE.CORPULENCES:
                break;
            case APPEARANCE_STATE.HEADS:
            case APPEARANCE_STATE.NOSES:
            case APPEARANCE_STATE.MOUTHS:
            case APPEARANCE_STATE.EARS:
                m_character.SetSkinColor(_iColor, true);
                break;
            case APPEARANCE_STATE.HAIRS:
            case APPEARANCE_STATE.BEARDS:
                m_character.SetHairColor(_iColor, true);
                break;
            case APPEARANCE_STATE.EYES:
                m_character.SetEyesTexture(ItemModel.GetItemModel(m_character.TempPlayerInfo.currentEyes), _iColor, true);
                break;
            case APPEARANCE_STATE.GLASSES:
                break;
            default:
                break;
        }
        m_colorSelected = _iColor;
        UpdateBill();
        return true;
    }

    bool OnBtnColor(object _obj)
    {
        return SetColor((int)_obj);
    }

    /// <summary>
    /// On every colour sheet, the swatch of the already chosen colour is disabled; in the
    /// corpulence, glasses and nothing states all swatches stay enabled.
    /// </summary>
    bool OnCheckColor(object _obj)
    {
        int btnColor = (int)_obj + m_colorIndex;
        bool bEnabled = true;

        switch (m_state)
        {
            case APPEARANCE_STATE.HEADS:
            case APPEARANCE_STATE.HAIRS:
            case APPEARANCE_STATE.EYES:
            case APPEARANCE_STATE.NOSES:
            case APPEARANCE_STATE.MOUTHS:
            case APPEARANCE_STATE.BEARDS:
            case APPEARANCE_STATE.EARS:
                bEnabled = btnColor != m_colorSelected;
                break;
            default:
                break;
        }
        return bEnabled;
    }

    /// <summary>
    /// Builds the same item list as OnBtnAccept and totals coin and love prices at the current shop
    /// type. It then writes the coin total, the love total and the item count into the price texts.
    /// A new hair item plus a hair colour change gives two entries and a count of 2.
    /// </summary>
    void UpdateBill()
    {
        Dictionary<int, int> dicoUpdates = m_character.GetChangeInAppearance();
        List<ItemModel> itemToBuy = new List<ItemModel>(dicoUpdates.Count);
        if (dicoUpdates.Count > 0)
        {
            bool bHaveOneColorChange = false;
            bool bHaveOneItemChange = false;
            ItemModel tempItem = null;
            foreach (KeyValuePair<int, int> updt in dicoUpdates)
            {
                switch ((WSConst.AppearanceChange)updt.Key)
                {
                    case WSConst.AppearanceChange.PHYSIC_COLOR_EYES:
                        bHaveOneColorChange = true;
                        tempItem = new ItemModel(0, string.Empty, string.Empty, 0);
                        tempItem.forcedPrice = GDModel.instance.priceColorEyes;
                        break;
                    case WSConst.AppearanceChange.PHYSIC_COLOR_HAIR:
                        bHaveOneColorChange = true;
                        tempItem = new ItemModel(0, string.Empty, string.Empty, 0);
                        tempItem.forcedPrice = GDModel.instance.priceColorHair;
                        break;
                    case WSConst.AppearanceChange.PHYSIC_COLOR_SKIN:
                        bHaveOneColorChange = true;
                        tempItem = new ItemModel(0, string.Empty, string.Empty, 0);
                        tempItem.forcedPrice = GDModel.instance.priceColorSkin;
                        break;
                    default:
                        bHaveOneItemChange = true;
                        tempItem = ItemModel.GetItemModel((uint)updt.Value);
                        break;
                }
                if (tempItem != null)
                {
                    itemToBuy.Add(tempItem);
                }
                tempItem = null;
            }
        }


        int totalCost = 0;
        int totalCostLove = 0;
        foreach (ItemModel item in itemToBuy)
        {
            // m_currentShop must be set whenever there are changes, because the price lookups read
            // its TypeShop.
            totalCost += item.GetCoinPrice(true, m_currentShop.TypeShop);
            totalCostLove += item.GetLovePrice(true, m_currentShop.TypeShop);
        }
        // Update price
        UMovieClipBase clip = guiMovieClip.FindByTag(TXT_MARKET_PRICE_COINS);
        UMovieClipText text = clip.GetComponentInChildren<UMovieClipText>();
        text.text = totalCost.ToString();

        // Update price love
        clip = guiMovieClip.FindByTag(TXT_MARKET_PRICE_LOVE);
        text = clip.GetComponentInChildren<UMovieClipText>();
        text.text = totalCostLove.ToString();

        // Update nb items
        clip = guiMovieClip.FindByTag(TXT_NUMBER_ITEMS);
        text = clip.GetComponentInChildren<UMovieClipText>();
        text.text = itemToBuy.Count.ToString();
    }


    /// <summary>
    /// Marks each item button as possessed when the committed model wears it and as selected when
    /// the temporary model wears it. It then refreshes the colour check marks and the bill.
    /// </summary>
    void CheckAllBtn()
    {
        foreach (BtnItemShop item in m_btnItemList)
        {
            if (item == null)
            {
                continue;
            }
            ItemModel itemModel = item.GetItemModel();
            if (itemModel == null)
            {
                continue;
            }
            bool bOwn = CheckSelectedItem(itemModel.id, m_character.PlayerInfo);
            item.SetPossess(bOwn);

            bool bWear = CheckSelectedItem(itemModel.id, m_character.TempPlayerInfo);
            item.SetSelected(bWear);
        }
        ControlCheckBtnColor();

        UpdateBill();
    }

    /// <summary>
    /// True when the id matches the model's eyes, mouth, hairs or beard, or any value in its
    /// currentHead dictionary. Item types are not checked, so a match in any slot counts.
    /// </summary>
    private bool CheckSelectedItem(uint itemId, PlayerModel playerModel)
    {
        if (itemId == playerModel.currentEyes)
        {
            return true;
        }
        if (itemId == playerModel.currentMouth)
        {
            return true;
        }
        if (itemId == playerModel.currentHairs)
        {
            return true;
        }
        if (itemId == playerModel.currentBeard)
        {
            return true;
        }
        foreach (uint iHead in playerModel.currentHead.Values)
        {
            if (iHead == itemId)
            {
                return true;
            }
        }

        return false;
    }

    //*******************************/
    /*		Preview Item Btn		 */
    //******************************/

    void PreGenerateAllItemBtn()
    {
        // Builds every item button once for the mode's shop. All sheets come from
        // GetItemsSort(true, 0, true) filtered by CheckShopListItem. Category switches then only
        // show, hide and move these buttons. Calling it again destroys the previous buttons first.
        List<ShopModel.TYPE_SHOP2> shops = new List<ShopModel.TYPE_SHOP2>();
        switch (m_buyAppearanceType)
        {
            case BUY_APPEARENCE_TYPE.HAIR:
                shops.Add(ShopModel.TYPE_SHOP2.SHOP_HAIRCUT);
                break;
            case BUY_APPEARENCE_TYPE.SURGERY:
                shops.Add(ShopModel.TYPE_SHOP2.SHOP_SURGERY);
                break;
        }

        m_allItemsList = new List<ItemModel>();
        foreach (ShopModel.TYPE_SHOP2 shopType in shops)
        {
            ShopModel shop = ShopModel.GetShop(shopType);
            m_allItemsList.AddRange(GUIManager.Instance.CheckShopListItem(shop.GetItemsSort(true, 0, true), shop.TypeShop));
        }


        // clean old item
        if (m_btnItemList != null)
        {
            foreach (BtnItemShop btnItem in m_btnItemList)
            {
                btnItem.DestroyBtnItemShop();
            }
            m_btnItemList.Clear();
        }

        // generate items
        UMovieClipBase proto = guiMovieClip.FindByTag("btn_skin_item_01");
        if (proto == null)
        {
            Debug.LogError("Button not found : 'btn_skin_item_01'");
            return;
        }

        // The hand-placed buttons in the scroll layer are hidden; only the generated ones are
        // used.
        m_scrollLayer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
        GUIButton[] btns = m_scrollLayer.GetComponentsInChildren<GUIButton>(true);
        foreach (GUIButton btn in btns)
        {
            btn.Visible = false;
        }
        m_BtnItemOriginX = proto.transform.position.x;
        m_BtnItemOriginY = proto.transform.position.y;

        // apply scissor


        Rect r = new Rect(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);

        // These static settings are shared by every BtnItemShop, so they must be set before the
        // buttons below are constructed.
        BtnItemShopBase.SetPopupParent(this);
        BtnItemShopBase.SetBtnParent(m_scrollLayer.transform);
        BtnItemShopBase.SetMCBtnPrototype(proto);
        BtnItemShopBase.SetCallBackBtnUp(OnBtnItem);
        BtnItemShopBase.SetVisibleLimit(m_BtnItemOriginX, m_BtnItemOriginY, BTN_ITEM_WIDTH, BTN_ITEM_HEIGHT, LocalToWorldRect(r));

        for (int i = 0; i < m_allItemsList.Count; i++)
        {
            ItemModel itemModel = m_allItemsList[i];
            BtnItemShop btn = new BtnItemShop(itemModel);
            btn.SetExtraInformation(m_buyAppearanceType);
            m_btnItemList.Add(btn);
        }


        // The same tag as m_scrollLayer, so this is the same layer. Its final visibility is
        // decided two lines below by whether any button exists.
        UMovieClipLayer shopLayer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
        shopLayer.Visible = false;
        // The unscrolled position; MoveLayers offsets from it.
        m_originPos = m_scrollLayer.gameObject.transform.localPosition;

        m_scrollLayer.Visible = (m_btnItemList.Count > 0);
        Utils.SetLayerRecursively(m_scrollLayer.gameObject, 18);
        InitScissor(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);

        // The scrollbar and touch area are created once here and resized by every UpdateScrollArea
        // call.
        m_scroll = new ScrollBar(guiMovieClip, guiType, "scrollbar", "btn_arrow_up", "btn_arrow_down", "slider", 0, 0, 150,
                    OnCallBackScroll, true, 0.5f);
		
        
        // Dragging inside the scissor rectangle calls MoveLayers.
        m_scrollTouchArea = ScrollTouchArea.Create( m_scrollLayer.gameObject, r, false, MoveLayers, -0.5f ); 
    }

    /// <summary>
    /// The scrollbar reports its position as an int offset, which is applied to the item layer.
    /// </summary>
    bool OnCallBackScroll(System.Object param)
    {

        int scrollTweak = (int)param;
        MoveLayers(scrollTweak);

        return true;
    }

    /// <summary>
    /// Sets the layer's x to the origin plus the offset rather than adding to the current position,
    /// so each call is absolute. An origin x of -20 with an offset of 130 gives x 110.
    /// </summary>
    void MoveLayers(float _dy)
    {
        UMovieClipLayer itemLayer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
        Vector3 newPos = itemLayer.gameObject.transform.localPosition;
        newPos.x = m_originPos.x + _dy;
        itemLayer.gameObject.transform.localPosition = newPos;

    }


    /// <summary>
    /// One row per column; the line step (0, -150) only matters with more rows, and the column step
    /// is (130, 0).
    /// </summary>
    void UpdateScrollArea()
    {
        UpdateScrollArea(NB_ROWS_VISIBLE, NB_COLUMNS_VISIBLE, new Vector2(0.0f, -BTN_ITEM_HEIGHT), new Vector2(BTN_ITEM_WIDTH, 0.0f));
    }

    /// <summary>
    /// Re-lays the item buttons for the current sheet. The layer first returns to its origin. Each
    /// shown button goes to the next free slot, filling a column line by line before moving on.
    /// From the column count it sizes the touch area and the scrollbar, then refreshes the marks
    /// and the bill.
    /// </summary>
    void UpdateScrollArea(int iLineItemVisibleCount, int iScrollItemVisibleCount, Vector2 vItemLineNext, Vector2 vItemScrollNext)
    {
        m_isUpdating = true;
        MoveLayers(0);

        // The step is the column offset's x, or its y when x is 0, truncated to an int and made
        // positive: 130 here.
        float fItemStepScroll = Mathf.Abs((int)(vItemScrollNext.x != 0 ? vItemScrollNext.x : vItemScrollNext.y));
        int iNbItemScroll = 0;
        Vector2 vItemPos = new Vector2(m_BtnItemOriginX, m_BtnItemOriginY);
        int iNbItemLine = 0;

        m_itemIdScrollPosList.Clear();
        foreach (BtnItemShop btnItemScript in m_btnItemList)
        {
            // Afficher ou non btn => set boolean
            bool bShowBtn = m_itemShowList.IndexOf(btnItemScript.GetItemModel()) >= 0;
            // Buttons not in the current sheet are disabled but keep their last position.
            btnItemScript.EnableBtn(bShowBtn);

            // Afficher ou non btn => Move si Ok
            if (bShowBtn)
            {
                // Example with 130-unit columns and one row: the third shown item is placed 260
                // units right of the origin and recorded at scroll offset 260.
                btnItemScript.SetPosition(vItemPos + (iNbItemLine * vItemLineNext));
                int iPosScroll = (int)(fItemStepScroll * iNbItemScroll);
                m_itemIdScrollPosList.Add(btnItemScript.GetItemModel().id, iPosScroll);

                ++iNbItemLine;
                if (iNbItemLine >= iLineItemVisibleCount)
                {
                    vItemPos += vItemScrollNext;
                    ++iNbItemScroll;
                    iNbItemLine = 0;
                }
            }
        }
        // A partly filled last column still counts as a column; with one row the counter has
        // always just wrapped to 0, so this never adds one.
        if (iNbItemLine > 0)
        {
            ++iNbItemScroll;
        }

        // update scroll
        if (m_scrollTouchArea != null)
        {
            // Six shown items give a touch area of 8 + 6 * 130 = 788 units.
            m_scrollTouchArea.SetSize(SCROLL_MARGIN + iNbItemScroll * fItemStepScroll);
            m_scrollTouchArea.SetPos(0.0f);
        }
        // Only the columns beyond the four visible ones can be scrolled. Six columns give a
        // maximum of (6 - 4) * 130 = 260 with an increment of 65, and three columns give 0.
        float fNbItemScroll = iNbItemScroll - iScrollItemVisibleCount;
        if (fNbItemScroll < 0)
        {
            fNbItemScroll = 0;
        }
        m_scroll.SetNbElems(0, (int)(fNbItemScroll * fItemStepScroll), (int)(fItemStepScroll / 2));
        m_scroll.Show(0);
        m_isUpdating = false;

        // Lock response
        CheckAllBtn();
    }

    /// <summary>
    /// Shows or hides only the item layer; nothing happens before PreGenerateAllItemBtn has set it.
    /// </summary>
    public override void ShowScrollArea(bool _visible)
    {
        if (m_scrollLayer != null)
        {
            m_scrollLayer.Visible = _visible;
        }
    }
}
