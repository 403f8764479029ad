/*
 * Runs a character-appearance editor popup that edits the character's TempPlayerInfo through a
 * Character, shows the 3D model on a plane through a render texture, and lists tutorial-shop items
 * in a horizontal scroll. InitPopupAppearance stores the character and callbacks. InitPopup then
 * builds the texts, the model view, the button callbacks and one item button per tutorial-shop
 * item, and enters the HEADS category. SetState switches category, which refreshes the color strip
 * (ShowColors, UpdateColors) and enables only that sheet's item buttons (UpdateScrollArea). Button
 * handlers change the character, set the static m_hasDoneSomething flag that the accept button
 * checks, and refresh the selection marks. Update drives held weight buttons, rotation and wheel
 * scrolling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelviFen.Unity;

public class PopupAppearance : PopupBase
{
    /// <summary>
    /// Local position of the plane that shows the rendered model inside the popup.
    /// </summary>
    private static readonly Vector3 CHARACTER_VIEW_POS = new Vector3(280, -12f, 0);
    private const PopupBase.ScrollOrientation SCROLL_ORIENTATION = PopupBase.ScrollOrientation.Horizontal; // Orientation du Scroll
    private const bool SCROLL_TOUCH = true;                // Activation de la zone de toucher (scroll)
    /// <summary>
    /// UpdateScrollArea adds this to the touch area's length, so the touch range is 5 units shorter
    /// than the total width of the columns.
    /// </summary>
    private const float SCROLL_MARGIN = -5f;
    /// <summary>
    /// Subtracted from the prototype button's world x to get m_BtnItemOriginX, which shifts every
    /// item button 5 units left.
    /// </summary>
    private const float DECAL_TOUCH_SCROLL_X = 5;
    /// <summary>
    /// UpdateScrollArea stacks this many items in one column before it starts the next column.
    /// </summary>
    private const int NB_ROWS_VISIBLE = 2;        // Nb de lines visibles en zone de scroll
    /// <summary>
    /// Number of columns visible at once; only the columns beyond this count give the scroll bar a
    /// range.
    /// </summary>
    private const int NB_COLUMNS_VISIBLE = 3;     // Nb de rows visibles en zone de scroll
    private const float BTN_ITEM_WIDTH = 115;// Largeur des sousmenu
    private const float BTN_ITEM_HEIGHT = 125;// Hauteur des sousmenu
    private const float BTN_ITEM_MARGIN = 0;// Marge entre les bouttons
    /// <summary>
    /// The four scissor values form the Rect passed to InitScissor and, after LocalToWorldRect, to
    /// BtnItemShopBase.SetVisibleLimit; the touch area receives the unconverted Rect.
    /// </summary>
    private const float SCISSOR_X = -175; // Coordonnée X en local pour avoir la position du coin supérieur gauche du scissor dans MainCamera
    private const float SCISSOR_Y = -160; // Coordonnée Y en local pour avoir la position du coin supérieur gauche du scissor dans MainCamera
    private const float SCISSOR_WIDTH = 350; // Taille du scissor rect x
    private const float SCISSOR_HEIGHT = 375; // Taille du scissor rect y
    private const string TAG_LAYER_SCROLL_ROOT = "layer_items";
    private const string BLOCK_NAME = "popup_appearance";
    private const string PLANE_NAME = "plane_apparence";
    private const string LAYER_SHAPE = "layer_shape";
    private const string NBR_CORPULENCE = "mc_nbr_corpulence";
    private const string COLOR_CONTAINER_NAME = "color";
    private const string LAYER_COLOR_NAME = "layer_color";
    private const string TXT_CATEGORY = "skin_category";
    private const int NB_MAX_COLORS = 100;
    /// <summary>
    /// The rotation buttons turn the model by ROTATION_SPEED / 5, that is 2 degrees per Update call
    /// while held.
    /// </summary>
    private const float ROTATION_SPEED = 10f;
    /// <summary>
    /// Side of the square plane mesh; the box collider takes the same size and is lifted by
    /// PLANE_SIZE / 4.
    /// </summary>
    private const float PLANE_SIZE = 200.0f;
    /// <summary>
    /// Length of m_btnSkinItem as InitButtons allocates it.
    /// </summary>
    private const int POPUP_CAPACITY = 8;
    /// <summary>
    /// Number of color slots shown at once; CheckNextColor stops the window once m_colorIndex +
    /// SIZE_COLOR reaches the list length.
    /// </summary>
    private const int SIZE_COLOR = 5;
    private const bool ENABLED_2_STEPS = false;
    private const string STATE_CUSTOM = "custom";
    private const string STATE_CORPULENCE = "corpulence";


    private const string BTN_HEAD = "btn_head";
    private const string BTN_SHAPE = "btn_shape";
    private const string BTN_HAIR = "btn_hair";
    private const string BTN_EYES = "btn_eyes";
    private const string BTN_NOSE = "btn_nose";
    private const string BTN_MOUTH = "btn_mouth";
    private const string BTN_BEARD = "btn_beard";
    private const string BTN_GLASSES = "btn_glasses";
    private const string BTN_EAR = "btn_ear";
    private const string BTN_NEXT_COLOR = "btn_next_color";
    private const string BTN_PREVIOUS_COLOR = "btn_previous_color";
    private const string BTN_COLOR = "btn_color";
    private const string BTN_COLOR_PREFIX = "btn_color_";
    private const string BTN_ROTATE_LEFT = "btn_rotate_left";
    private const string BTN_ROTATE_RIGHT = "btn_rotate_right";
    private const string BTN_MORE_2 = "btn_more_2";
    private const string BTN_LESS_2 = "btn_less_2";
    private const string BTN_MORE_1 = "btn_more_1";
    private const string BTN_LESS_1 = "btn_less_1";
    private const string BTN_RANDOM = "btn_random";
    private const string BTN_BACK = "btn_back";
    private const string BTN_ACCEPT = "btn_accept";
    private const string BTN_SHAPE_01 = "shape_01";
    private const string BTN_SHAPE_02 = "shape_02";
    private const string BTN_SHAPE_03 = "shape_03";
    private const string BTN_SHAPE_PREFIX = "shape_";
    /// <summary>
    /// Length of m_btnShapes; slots 0, 1 and 2 hold the minimum, base and maximum creation weights.
    /// </summary>
    private const int NB_PRESET_SHAPES = 3;
    /// <summary>
    /// Item button tags are this prefix plus a two-digit number; only the "01" button is looked up
    /// and handed to BtnItemShopBase as the prototype.
    /// </summary>
    private const string BTN_SKIN_ITEMS = "btn_skin_item_";
    private const string HOLDER_PREVIEW = "skin_item";
    private const string TXT_SKIN_CATEGORY = "skin_category";
    /// <summary>
    /// Tag of the child node that DeserializeParam looks for.
    /// </summary>
    public static readonly string TAG_XML_NODE = "PopupDialogParams";

    /// <summary>
    /// Static, so one value is shared by every PopupAppearance; each edit handler sets it and
    /// OnCheckAcept reports it to the accept button.
    /// </summary>
    private static bool m_hasDoneSomething = false;
    #region Local var
    private PopupDialogParams m_popupParams;
    private PlayerModel m_player;
    private Character m_character;
    private Character3D m_modelInterface;
    private GameObject m_plane;
    private Color[] m_colorList;
    /// <summary>
    /// List position shown in the first color slot; slot j shows m_colorList[m_colorIndex + j].
    /// </summary>
    private int m_colorIndex;
    /// <summary>
    /// Chosen color as a position in m_colorList (SetColor maps hair positions through
    /// HAIR_COLOR_MOBILE); OnCheckColor compares each slot against it.
    /// </summary>
    private int m_colorSelected;
    private Camera m_editCamera;
    private APPEARANCE_STATE m_state;
    private bool m_forward;
    private float m_currentHeight;
    private GUIButton[] m_buttons;
    private GUIButton[] m_btnSkinItem;
    private GUIButton[] m_btnShapes;
    private GUIButton m_btnNextItem;
    private GUIButton m_btnPreviousItem;
    private GUIButton m_btnNextColor;
    private GUIButton m_btnPreviousColor;
    /// <summary>
    /// First text of each clip tagged skin_category, filled by InitTexts; an entry stays null when
    /// its clip has no text.
    /// </summary>
    private UMovieClipText[] m_categoryTexts;
    /// <summary>
    /// Degrees turned around the up axis on each Update call; 0 stops the rotation.
    /// </summary>
    private float m_modelRotationSpeed;
    /// <summary>
    /// Set to -1, 0 or +1 kg; once a weight button has been held 0.5 s, Update applies it every
    /// frame.
    /// </summary>
    private int m_weightChangeSpeed;
    /// <summary>
    /// Seconds since the current weight button was pressed; OnMoreWeight and OnLessWeight reset it.
    /// </summary>
    private float m_clickTime;
    /// <summary>
    /// Set by OnBtnWeight so that the next Update refreshes the shape toggles once, after which
    /// Update clears it.
    /// </summary>
    private bool m_checkShape;

    //Delegates
    private CallBackBtnMethod m_OnButtonNext;
    private CallBackBtnMethod m_OnButtonPrevious;
    private ShopModel m_currentShop;
    private ShopModel.SHOP_TUTORIAL_SHEET m_currentSheet;
    // new shop
    private List<ItemModel> m_itemShowList;
    /// <summary>
    /// Every tutorial-shop item; m_btnItemList holds one BtnItemShop for each.
    /// </summary>
    private List<ItemModel> m_allItemsList;
    /// <summary>
    /// Created in PreGenerateAllItemBtn and null before that, which Update checks before reading
    /// the wheel.
    /// </summary>
    private ScrollBar m_scroll;
    private ScrollTouchArea m_scrollTouchArea;
    private UMovieClipLayer m_scrollLayer;
    private bool m_isUpdating;
    /// <summary>
    /// World position of the prototype item button, with x shifted by DECAL_TOUCH_SCROLL_X; the
    /// first item of the first column is placed here.
    /// </summary>
    private float m_BtnItemOriginY;
    private float m_BtnItemOriginX;
    /// <summary>
    /// Local position of the scroll layer once it is set up; MoveLayers offsets its x from this
    /// value.
    /// </summary>
    private Vector3 m_originPos = Vector3.zero;
    /// <summary>
    /// Maps an item id to the horizontal scroll distance of its column; UpdateScrollArea rebuilds
    /// it for each sheet.
    /// </summary>
    private Dictionary<uint, int> m_itemIdScrollPosList = new Dictionary<uint, int>();
    /// <summary>
    /// Item buttons built once by PreGenerateAllItemBtn and reused for every sheet.
    /// </summary>
    private List<BtnItemShopBase> m_btnItemList = new List<BtnItemShopBase>();
    /// <summary>
    /// Current editor category. NOTHING is set only in InitPopup, so that the first SetState call
    /// sees a change.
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
    };

    #endregion

    /// <summary>
    /// Passes the popup type to the base; all setup happens in InitPopupAppearance and InitPopup.
    /// </summary>
    public PopupAppearance() : base(GUIManager.GUI_ELEM_TYPE.POPUP_APPEARANCE_START)
    {
    }

    /// <summary>
    /// Stores what InitPopup later reads (character, player, direction, callbacks), so it must run
    /// before the popup is built. It calls InitTempPlayer(false) before it starts loading the
    /// asset, ahead of any code that reads TempPlayerInfo.
    /// </summary>
    public void InitPopupAppearance(Transform parent, PopupDialogParams popupParams, Character character, bool bForward, CallBackBtnMethod OnButtonNext, CallBackBtnMethod OnButtonPrevious)
    {
        _typePopup = "popup_apearence";
        name = _typePopup;
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = Vector3.zero;
        m_popupParams = popupParams;
        m_character = character;
        m_player = m_character.PlayerInfo;
        m_forward = bForward;
        m_OnButtonNext = OnButtonNext;
        m_OnButtonPrevious = OnButtonPrevious;
        m_character.InitTempPlayer(false);

        LoadPopupAsset("popup_start/", "INTERFACE_POPUP_START_mc_skin_popup", PopupBase.LoadMode.EmbeddedThenRemote);
    }

    /// <summary>
    /// Destroys the view plane that InitCharacterView created, then drops the references to the
    /// movie clip, character, model and camera.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        if (m_plane != null)
        {
            Destroy(m_plane);
        }
        guiMovieClip = null;
        m_character = null;
        m_modelInterface = null;
        m_editCamera = null;
    }

    /// <summary>
    /// Both flags come from the PopupDialogParams given to InitPopupAppearance; a field of the
    /// struct that was never set reads as false.
    /// </summary>
    public override bool IsFreezeGame()
    {
        return m_popupParams.isFreezePM;
    }

    public override bool IsUseMaskPlane()
    {
        return m_popupParams.isGreyPlane;
    }

    #region Local func

	/// <summary>
	/// Per-frame driver; it returns at once while the popup is closing.
	/// </summary>
	protected void Update()
	{
		if (isClosing())
			return;

		// Holding a weight button: after 0.5 s the weight moves by m_weightChangeSpeed on every
		// frame. Example: pressing + at 70 kg gives 71 at once, then 72, 73 and so on, one per
		// frame after half a second, until the clamp in SetValueWeight holds it.
		if (m_weightChangeSpeed != 0)
		{
			m_clickTime += Time.deltaTime;
			if (m_clickTime >= 0.5f)
			{
				SetValueWeight(m_character.weight + m_weightChangeSpeed);
			}
		}
		// The shape toggles are refreshed every frame while the weight is changing, and once after
		// OnBtnWeight sets m_checkShape.
		if(m_weightChangeSpeed!=0 || m_checkShape)
			CheckShapeButtons();

		if(m_checkShape)
			m_checkShape = false;

		// The turn is not scaled by Time.deltaTime, so its speed follows the frame rate.
		if (m_modelRotationSpeed != 0)
		{
			m_modelInterface.transform.Rotate(Vector3.up, m_modelRotationSpeed);
		}
        // The mouse wheel scrolls the item list only when a scroll bar exists, the cursor is on
        // screen and camera input is not locked. The step is half the scroll bar's increment and
        // at least 1; a negative wheel value scrolls by a positive step.
        if (m_scroll != null && Main.Instance.cursor.isMouseOnScreen && !Main.Instance.isCameraInputLocked)
		{
			float fWheelInput = Input.GetAxis ("Mouse ScrollWheel");

			if (fWheelInput != 0) {
				int _scrollMultiply = Mathf.Max (1, m_scroll.getScrollIncrement () / 2);
				// Scroll up/down by mouse wheel input (not scroll bar button).
				m_scroll.doScroll (fWheelInput < 0 ? _scrollMultiply : -_scrollMultiply);
			}
        }

		// Each item button gets its own Update; the loop casts each BtnItemShopBase to
		// BtnItemShop.
		foreach(BtnItemShop btn in m_btnItemList)
		{
			btn.Update();
		}
	}

    /// <summary>
    /// Order matters here. InitButtons fills m_btnNextColor, m_btnPreviousColor and m_btnShapes,
    /// and PreGenerateAllItemBtn creates m_scroll and m_scrollLayer. The final SetState(HEADS) goes
    /// through ShowShopTuto, which uses all of them.
    /// </summary>
    protected override void InitPopup()
    {
        Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);
        m_colorList = null;
        m_colorIndex = 0;
        // Puts the whole popup on layer 11, the same layer that InitCharacterView gives the model
        // plane.
        Utils.SetLayerRecursively(gameObject, 11);
        InitTexts();
        InitCharacterView();
        InitButtons();
        PreGenerateAllItemBtn();
        // Resetting to NOTHING makes the following SetState see a change, so it builds the HEADS
        // sheet.
        m_state = APPEARANCE_STATE.NOTHING;
        APPEARANCE_STATE _defaultState = APPEARANCE_STATE.HEADS;

        SetState(_defaultState);
        HoneyTracksUtil.Funnel(HoneyTracksUtil.FUNNEL_CHARACTER_CREATION);
    }

    /// <summary>
    /// Writes the player's name into every text under clips tagged mc_pm_name and caches one
    /// category text per skin_category clip. It shows the weight with a unit suffix (72 becomes
    /// "72Kg") and fills mc_txt_buddy_name from PlayerInfo.
    /// </summary>
    private void InitTexts()
    {
        UMovieClipBase[] names = guiMovieClip.FindAllByTag("mc_pm_name");
        UMovieClipText[] texts;
        foreach (UMovieClipBase mc in names)
        {
            texts = mc.GetComponentsInChildren<UMovieClipText>(true);
            foreach (UMovieClipText text in texts)
            {
                if (text != null)
                {
                    text.SetText(m_player.perfectManName);
                }
            }
        }

        UMovieClipBase[] categories = guiMovieClip.FindAllByTag(TXT_CATEGORY);
        m_categoryTexts = new UMovieClipText[categories.Length];
        for (int i = 0; i < categories.Length; ++i)
        {
            UMovieClipText[] texts2 = categories[i].GetComponentsInChildren<UMovieClipText>();
            if (texts2.Length > 0)
            {
                m_categoryTexts[i] = texts2[0];
            }
        }

        SetText(NBR_CORPULENCE, m_character.weight.ToString() + "Kg");
        SetText("mc_txt_buddy_name", m_character.PlayerInfo.facebookName);
    }

    /// <summary>
    /// Clamps the value to the creation weight range before applying it, so held buttons stop at
    /// the bounds; with bounds of 50 and 90, a request of 95 becomes 90. The label shows the
    /// character's weight after SetWeight, not the requested value.
    /// </summary>
    private void SetValueWeight(int newValue)
    {
        newValue = Mathf.Clamp(newValue, GDModel.instance.weigthMinOnCreate, Main.Instance.gdModel.weigthMaxOnCreate);
        m_character.SetWeight(newValue, true);
        SetText(NBR_CORPULENCE, m_character.weight.ToString() + "Kg");
    }

    /// <summary>
    /// Sets every text under the first clip carrying the tag; a missing tag is ignored.
    /// </summary>
    private void SetText(string tagText, string text)
    {
        UMovieClipBase mc = guiMovieClip.FindByTag(tagText);

        if (mc == null)
        {
            return;
        }

        UMovieClipText[] texts = mc.GetComponentsInChildren<UMovieClipText>();
        foreach (UMovieClipText _text in texts)
        {
            _text.SetText(text);
        }
    }


    /// <summary>
    /// Wires every GUIButton in the popup by its name. Category buttons carry their
    /// APPEARANCE_STATE as the parameter and share OnBtnStateCheck. After the switch, color and
    /// shape buttons are matched by a numeric suffix.
    /// </summary>
    private void InitButtons()
    {
        if (guiMovieClip == null)
            return;

        m_buttons = gameObject.GetComponentsInChildren<GUIButton>(true);
        // Allocated with POPUP_CAPACITY entries; the item buttons themselves are built in
        // PreGenerateAllItemBtn.
        m_btnSkinItem = new GUIButton[POPUP_CAPACITY];

        // recherche les boutton pour leur attribut des fonctions
        if (m_buttons == null)
            return;

        m_btnShapes = new GUIButton[NB_PRESET_SHAPES];

        foreach (GUIButton _guiButton in m_buttons)
        {
            _guiButton.rootMovieClip = guiMovieClip;

            switch (_guiButton.buttonName)
            {
                case BTN_BEARD:
                    _guiButton.Param(APPEARANCE_STATE.BEARDS);
                    _guiButton.LockState = "on";
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnBeards), new CallBackBtnMethod(OnBtnStateCheck));
                    break;
                case BTN_EAR:
                    _guiButton.Param(APPEARANCE_STATE.EARS);
                    _guiButton.LockState = "on";
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnEars), new CallBackBtnMethod(OnBtnStateCheck));
                    break;
                case BTN_EYES:
                    _guiButton.Param(APPEARANCE_STATE.EYES);
                    _guiButton.LockState = "on";
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnEyes), new CallBackBtnMethod(OnBtnStateCheck));
                    break;
                case BTN_GLASSES:
                    _guiButton.Param(APPEARANCE_STATE.GLASSES);
                    _guiButton.LockState = "on";
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnGlasses), new CallBackBtnMethod(OnBtnStateCheck));
                    break;
                case BTN_HAIR:
                    _guiButton.Param(APPEARANCE_STATE.HAIRS);
                    _guiButton.LockState = "on";
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnHair), new CallBackBtnMethod(OnBtnStateCheck));
                    break;
                case BTN_HEAD:
                    _guiButton.Param(APPEARANCE_STATE.HEADS);
                    _guiButton.LockState = "on";
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnHeads), new CallBackBtnMethod(OnBtnStateCheck));
                    break;
                case BTN_MOUTH:
                    _guiButton.Param(APPEARANCE_STATE.MOUTHS);
                    _guiButton.LockState = "on";
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnMouth), new CallBackBtnMethod(OnBtnStateCheck));
                    break;
                case BTN_SHAPE:
                    _guiButton.Param(APPEARANCE_STATE.CORPULENCES);
                    _guiButton.LockState = "on";
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnShapes), new CallBackBtnMethod(OnBtnStateCheck));     
                    break;
                case BTN_NOSE:
                    _guiButton.Param(APPEARANCE_STATE.NOSES);
                    _guiButton.LockState = "on";
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnNoses), new CallBackBtnMethod(OnBtnStateCheck));
                    break;
                case BTN_BACK:
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnBack));
                    break;
                case BTN_ACCEPT:
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnAccept), new CallBackBtnMethod(OnCheckAcept));
                    break;
                case BTN_LESS_1:
                    break;
                case BTN_LESS_2:
                    // Press and hold: OnLessWeight steps once and starts the repeat that Update
                    // continues. OnUpBtnStopWeightChange, passed in two slots, sets the speed back
                    // to 0.
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnUpBtnStopWeightChange), null, new CallBackBtnMethod(OnLessWeight), new CallBackBtnMethod(OnUpBtnStopWeightChange));
                    break;
                case BTN_MORE_1:
                    break;
                case BTN_MORE_2:
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnUpBtnStopWeightChange), null, new CallBackBtnMethod(OnMoreWeight), new CallBackBtnMethod(OnUpBtnStopWeightChange));
                    break;
                // The color arrows are kept so that UpdateColors can hide them when the sheet has
                // no colors.
                case BTN_NEXT_COLOR:
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnNextColor), new CallBackBtnMethod(CheckNextColor));
                    m_btnNextColor = _guiButton;
                    break;
                case BTN_PREVIOUS_COLOR:
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnPreviousColor), new CallBackBtnMethod(CheckPreviousColor));
                    m_btnPreviousColor = _guiButton;
                    break;
                case BTN_COLOR:
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnColor), new CallBackBtnMethod(OnCheckColor));
                    _guiButton.LockState = "on";
                    break;
                case BTN_RANDOM:
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnRandomizeAppearance));
                    break;
                case BTN_ROTATE_LEFT:
                    // Held rotation: OnBtnRotateLeft sets a speed that Update applies each frame,
                    // and OnUpOutRotate, passed in two slots, resets it.
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnUpOutRotate), null, new CallBackBtnMethod(OnBtnRotateLeft), new CallBackBtnMethod(OnUpOutRotate));
                    break;
                case BTN_ROTATE_RIGHT:
                    _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnUpOutRotate), null, new CallBackBtnMethod(OnBtnRotateRight), new CallBackBtnMethod(OnUpOutRotate));
                    break;

            }

            // button color
            int suffixValue;
            // A numbered slot such as btn_color_03 yields 3 and gets the same handlers as
            // btn_color. Names without the prefix or without a number yield -1 and are skipped.
            if ((suffixValue = GetSuffixNum(_guiButton.buttonName, BTN_COLOR_PREFIX)) > 0)
            {
                _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnColor), new CallBackBtnMethod(OnCheckColor));
                _guiButton.LockState = "on";
            }

            // button shape
            if ((suffixValue = GetSuffixNum(_guiButton.buttonName, BTN_SHAPE_PREFIX)) > 0)
            {
                // Tags start at 1. shape_01 becomes slot 0 with the minimum creation weight,
                // shape_02 becomes slot 1 with weightBase, and shape_03 becomes slot 2 with the
                // maximum.
                int id = suffixValue - 1; // commment les tags sont indexés a 1
                int weight = GDModel.instance.weightBase;
                switch (id)
                {
                    case 0:
                        weight = GDModel.instance.weigthMinOnCreate;
                        break;
                    case 1:
                        weight = GDModel.instance.weightBase;
                        break;
                    case 2:
                        weight = GDModel.instance.weigthMaxOnCreate;
                        break;
                }

                // The weight travels as the button parameter, which OnBtnWeight casts back to int;
                // togglable lets CheckShapeButtons switch the button on and off.
                _guiButton.SetCallBack(guiType, new CallBackBtnMethod(OnBtnWeight));
                _guiButton.Param(weight);
                _guiButton.LockState = "on";
				_guiButton.togglable = true;
                m_btnShapes[id] = _guiButton;
            }
        }
    }

    /// <summary>
    /// Shows the model on a flat plane. The model's popup camera renders into its target texture,
    /// which becomes the plane's main texture under an unlit transparent shader. The plane stays
    /// hidden until Show. It carries a DragRotateInterface bound to the model and a 200 by 200 box
    /// collider lifted 50 units (PLANE_SIZE / 4).
    /// </summary>
    private void InitCharacterView()
    {
        m_modelInterface = m_character.modelInterface;
        // The model starts with no rotation.
        m_modelInterface.transform.rotation = Quaternion.identity;
        m_editCamera = m_modelInterface.cameraPopup;
        m_editCamera.enabled = true;

        m_plane = new GameObject(PLANE_NAME);
        m_plane.transform.parent = gameObject.transform;
        m_plane.transform.localPosition = CHARACTER_VIEW_POS;
        m_plane.layer = 11;

        MeshFilter mf = m_plane.AddComponent<MeshFilter>();
        mf.mesh = ObjectFactory.instance.createPlane(PLANE_SIZE);
        m_plane.AddComponent<MeshRenderer>();
        m_plane.renderer.material.SetTexture("_MainTex", m_editCamera.targetTexture);
        m_plane.renderer.material.shader = Shader.Find("Unlit/Transparent");
        m_plane.renderer.enabled = false;

        DragRotateInterface dri = m_plane.AddComponent<DragRotateInterface>();
        dri.modelToRotate = m_modelInterface;

        BoxCollider bc = m_plane.AddComponent<BoxCollider>();
        bc.center = bc.center + Vector3.up * PLANE_SIZE / 4f;
        bc.size = new Vector3(PLANE_SIZE, PLANE_SIZE, 1f);
    }

    /// <summary>
    /// Enables the plane before the base popup is shown, then calls WearStartClothes on the
    /// character.
    /// </summary>
    public override void Show()
    {
        if (m_plane != null && m_plane.renderer != null)
        {
            m_plane.renderer.enabled = true;
        }

        base.Show();
        m_character.WearStartClothes();
    }

    /// <summary>
    /// Hides the model plane together with the popup.
    /// </summary>
    public override void Hide()
    {
        if (m_plane != null && m_plane.renderer != null)
        {
            m_plane.renderer.enabled = false;
        }

        base.Hide();
    }


    public override void ClosePopup()
    {


        base.ClosePopup();
    }

    /// <summary>
    /// Toggles only the scroll layer; the scroll bar is left as it is.
    /// </summary>
    public override void ShowScrollArea(bool _visible)
    {
        if (m_scrollLayer != null)
            m_scrollLayer.Visible = _visible;
    }


    /// <summary>
    /// Switches category. Calling it again with the current state does nothing unless _force is
    /// set, which OnBtnRandomizeAppearance uses to redraw the current sheet. CORPULENCES shows the
    /// weight controls, and each other state except NOTHING opens its tutorial-shop sheet; NOTHING
    /// only stores the state.
    /// </summary>
    private void SetState(APPEARANCE_STATE state, bool _force = false)
    {
        if (m_state != state || _force)
        {
            m_state = state;

            switch (m_state)
            {
                case APPEARANCE_STATE.CORPULENCES:
                    ShowCorpulence();
                    break;
                case APPEARANCE_STATE.HEADS:
                    ShowShopTuto(ShopModel.SHOP_TUTORIAL_SHEET.FACES);
                    break;
                case APPEARANCE_STATE.HAIRS:
                    ShowShopTuto(ShopModel.SHOP_TUTORIAL_SHEET.HAIRS);
                    break;
                case APPEARANCE_STATE.EYES:
                    ShowShopTuto(ShopModel.SHOP_TUTORIAL_SHEET.EYES);
                    break;
                case APPEARANCE_STATE.NOSES:
                    ShowShopTuto(ShopModel.SHOP_TUTORIAL_SHEET.NOSES);
                    break;
                case APPEARANCE_STATE.BEARDS:
                    ShowShopTuto(ShopModel.SHOP_TUTORIAL_SHEET.BEARDS);
                    break;
                case APPEARANCE_STATE.EARS:
                    ShowShopTuto(ShopModel.SHOP_TUTORIAL_SHEET.EARS);
                    break;
                case APPEARANCE_STATE.MOUTHS:
                    ShowShopTuto(ShopModel.SHOP_TUTORIAL_SHEET.MOUTHS);
                    break;
                case APPEARANCE_STATE.GLASSES:
                    ShowShopTuto(ShopModel.SHOP_TUTORIAL_SHEET.GLASSES);
                    break;
            }
        }
    }


    /// <summary>
    /// Calls ResetCharacterFromPlayer before closing, then passes this popup to the previous-step
    /// callback if one was given.
    /// </summary>
    private bool OnBtnBack(System.Object obj = null)
    {
        m_character.ResetCharacterFromPlayer(false);
        ClosePopup();

        if (m_OnButtonPrevious != null)
        {
            m_OnButtonPrevious(this);
        }
        return true;
    }

    /// <summary>
    /// Closes without resetting the character. Without a next-step callback it opens the name popup
    /// with default dialog params and the main player.
    /// </summary>
    private bool OnBtnAccept(System.Object obj)
    {
        ClosePopup();
        if (m_OnButtonNext != null)
        {
            m_OnButtonNext(this);
        }
        else
        {
            // Call default pop-up if no callback
            PopupManager.instance.OpenPopup("popup_name", new object[] { PopupName.PopupDialogParams.GetDefault(), Main.Instance.Player });
        }

        return true;
    }

    /// <summary>
    /// Check callback of the accept button: returns true once any edit handler has set
    /// m_hasDoneSomething.
    /// </summary>
    private bool OnCheckAcept(System.Object obj)
    {
        return m_hasDoneSomething;
    }

    /// <summary>
    /// Picks the color list for a sheet and reads the current color from TempPlayerInfo, then
    /// restarts the strip at position 0. Faces, mouths, noses, glasses and ears share the skin
    /// colors. Any sheet not listed, CORPULENCE included, gets an empty list, which hides every
    /// slot and both arrows.
    /// </summary>
    private void ShowColors(ShopModel.SHOP_TUTORIAL_SHEET _sheet)
    {
        switch (_sheet)
        {
            case ShopModel.SHOP_TUTORIAL_SHEET.FACES:
            case ShopModel.SHOP_TUTORIAL_SHEET.MOUTHS:
            case ShopModel.SHOP_TUTORIAL_SHEET.NOSES:
            case ShopModel.SHOP_TUTORIAL_SHEET.GLASSES:
            case ShopModel.SHOP_TUTORIAL_SHEET.EARS:
                m_colorList = CharacterConstants.SKIN_COLOR;
                m_colorSelected = m_character.TempPlayerInfo.currentSkinColor;
                break;
            case ShopModel.SHOP_TUTORIAL_SHEET.EYES:
                m_colorList = CharacterConstants.EYES_COLOR;
                m_colorSelected = m_character.TempPlayerInfo.currentEyesColors;
                break;
            case ShopModel.SHOP_TUTORIAL_SHEET.HAIRS:
            case ShopModel.SHOP_TUTORIAL_SHEET.BEARDS:
                // m_colorList is a copy of HAIR_COLOR whose first entries show HAIR_COLOR through
                // the mobile index table; SetColor maps those slots back the same way.
                m_colorList = (Color[])CharacterConstants.HAIR_COLOR.Clone();

                // Only the first HAIR_COLOR_MOBILE.Length positions are rewritten; each later
                // position keeps its own HAIR_COLOR entry.
                for (int i = 0; i < CharacterConstants.HAIR_COLOR_MOBILE.Length; ++i)
                {
                    Color color = CharacterConstants.HAIR_COLOR[CharacterConstants.HAIR_COLOR_MOBILE[i]];                    
                    m_colorList.SetValue(color, i);
                }

                m_colorSelected = m_character.TempPlayerInfo.currentHairsColors;
                break;
            default:
                m_colorList = new Color[0];
                break;
        }

        m_colorIndex = 0;
        UpdateColors();
    }

    /// <summary>
    /// Fills the color slots for the window that starts at m_colorIndex. The slots are the clips
    /// tagged btn_color; if there are none, the code uses btn_color_01 to btn_color_05, where
    /// "{0:D2}" turns 1 into "01".
    /// </summary>
    private void UpdateColors()
    {
        UMovieClipBase[] colors = guiMovieClip.FindAllByTag(BTN_COLOR);

        if (colors.Length == 0)
        {
            colors = new UMovieClipBase[5];
            for (int i = 0; i < 5; ++i)
            {
                string tag = BTN_COLOR_PREFIX + string.Format("{0:D2}", i + 1);
                colors[i] = guiMovieClip.FindByTag(tag);
            }
        }

        GUIButton button;
        int j = 0;
        // Each slot keeps its index, 0 to 4, as the button parameter, and SetColor adds
        // m_colorIndex to it. A missing slot still advances j, so the indices stay aligned.
        foreach (UMovieClipBase color in colors)
        {
            if (color != null)
            {
                color.Visible = true;
                button = color.GetComponent<GUIButton>();
                button.Param(j);
            }

            j++;
        }

        // Slot j shows m_colorList[m_colorIndex + j], or is hidden once that position is past the
        // end. Example: with 7 colors and m_colorIndex 3, slots 0 to 3 show colors 3 to 6 and slot
        // 4 is hidden.
        int k = m_colorIndex;
        foreach (UMovieClipBase colorMC in colors)
        {
            if (colorMC != null)
            {
                if (k >= m_colorList.Length)
                {
                    colorMC.Visible = false;
                }
                else
                {
                    UMovieClip clip = colorMC as UMovieClip;
                    UMovieClipBase[] children = clip.FindAllByTag(COLOR_CONTAINER_NAME);

                    foreach (UMovieClipBase child in children)
                    {
                        // The color is set on the element that is the parent of each clip tagged
                        // color inside the slot.
                        UMovieClipElement element = child.transform.parent.GetComponent<UMovieClipElement>();
                        element.Color = m_colorList[k];
                    }
                }
            }

            k++;
        }

        if (m_btnNextColor != null && m_btnPreviousColor != null)
        {
            m_btnNextColor.Visible = m_colorList.Length > 0;
            m_btnPreviousColor.Visible = m_colorList.Length > 0;
        }

        ControlCheckBtnColor();
    }

    #region New Shop

    // show items of cetain shop
    private void ShowShopTuto(ShopModel.SHOP_TUTORIAL_SHEET _sheet)
    {
        // Opens a sheet: shows the scroll, sets up the colors, then filters the sheet's items
        // through GUIManager and enables their buttons. ShowColors and UpdateScrollArea both end
        // in ControlCheckBtnColor, which reads the m_currentSheet and m_currentShop set here.
        ShowScroll(true);

        m_currentSheet = _sheet;
        m_currentShop = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_TUTORIAL);
        ShowColors(m_currentSheet);
        m_itemShowList = m_currentShop.GetItemsSort(false, (int)m_currentSheet, true, 0, true);
        m_itemShowList = GUIManager.Instance.CheckShopListItem(m_itemShowList, m_currentShop.TypeShop);
        UpdateScrollArea();
    }

    // check item is selected (for glasses,hairs,beards,visage,mouths,eyes)
    private bool CheckSelectedItem(uint itemId)
    {
        // True when the item is one of TempPlayerInfo's current parts: eyes, mouth, hair, beard, a
        // value of currentHead, or a value of tryClothesItem.
        if (itemId == m_character.TempPlayerInfo.currentEyes)
        {
            return true;
        }
        if (itemId == m_character.TempPlayerInfo.currentMouth)
        {
            return true;
        }
        if (itemId == m_character.TempPlayerInfo.currentHairs)
        {
            return true;
        }
        if (itemId == m_character.TempPlayerInfo.currentBeard)
        {
            return true;
        }
        foreach (uint value in m_character.TempPlayerInfo.currentHead.Values)
        {
            if (value == itemId)
            {
                return true;
            }
        }
        foreach (uint value in m_character.TempPlayerInfo.tryClothesItem.Values)
        {
            if (value == itemId)
            {
                return true;
            }
        }
        return false;
    }

    // lock layer scroll
    void ShowScroll(bool _show)
    {
        // Showing the item scroll hides the layer_shape clip, and hiding the scroll shows it, so
        // the item list and the weight controls take each other's place.
        if (_show)
            m_scroll.Show();
        else
            m_scroll.Hide();

        m_scrollLayer.Visible = _show;
        Utils.SetClipLayerVisible(guiMovieClip, LAYER_SHAPE, !_show);
    }

    #endregion New Shop

    /// <summary>
    /// Weight view: hides the scroll, which brings back layer_shape, empties the color strip and
    /// switches the category text id.
    /// </summary>
    private void ShowCorpulence()
    {
        ShowScroll(false);
        ShowColors(ShopModel.SHOP_TUTORIAL_SHEET.CORPULENCE);
        SetTextCategory("txt_corpulence_category");
    }

    /// <summary>
    /// Applies the weight of a shape preset, carried as the button parameter, and asks Update for
    /// one toggle refresh.
    /// </summary>
    private bool OnBtnWeight(System.Object obj)
    {
        m_hasDoneSomething = true;
        SetValueWeight((int)obj);
        m_checkShape = true;
        return false;
    }

    /// <summary>
    /// Compares a requested weight with the current one and returns true when they differ.
    /// </summary>
    private bool OnCheckWeight(System.Object obj)
    {
        m_hasDoneSomething = true;
        int oldWeight = m_character.weight;
        int weight = (int)obj;

        return weight != oldWeight;
    }

    /// <summary>
    /// Each category handler marks an edit and switches state; SetState skips the switch when the
    /// state is already current.
    /// </summary>
    private bool OnBtnShapes(System.Object obj)
    {
        m_hasDoneSomething = true;
        SetState(PopupAppearance.APPEARANCE_STATE.CORPULENCES);
        return false;
    }

    private bool OnBtnHeads(System.Object obj)
    {
        m_hasDoneSomething = true;
        SetState(PopupAppearance.APPEARANCE_STATE.HEADS);
        return false;
    }

    private bool OnBtnHair(System.Object obj)
    {
        m_hasDoneSomething = true;
        SetState(PopupAppearance.APPEARANCE_STATE.HAIRS);
        return false;
    }

    private bool OnBtnEyes(System.Object obj)
    {
        m_hasDoneSomething = true;
        SetState(PopupAppearance.APPEARANCE_STATE.EYES);
        return false;
    }

    private bool OnBtnNoses(System.Object obj)
    {
        m_hasDoneSomething = true;
        SetState(PopupAppearance.APPEARANCE_STATE.NOSES);
        return false;
    }

    private bool OnBtnMouth(System.Object obj)
    {
        m_hasDoneSomething = true;
        SetState(PopupAppearance.APPEARANCE_STATE.MOUTHS);
        return false;
    }

    private bool OnBtnBeards(System.Object obj)
    {
        m_hasDoneSomething = true;
        SetState(PopupAppearance.APPEARANCE_STATE.BEARDS);
        return false;
    }

    private bool OnBtnGlasses(System.Object obj)
    {
        m_hasDoneSomething = true;
        SetState(PopupAppearance.APPEARANCE_STATE.GLASSES);
        return false;
    }

    private bool OnBtnEars(System.Object obj)
    {
        m_hasDoneSomething = true;
        SetState(PopupAppearance.APPEARANCE_STATE.EARS);
        return false;
    }

    /// <summary>
    /// True when the button's state parameter differs from m_state, so the button of the current
    /// category reports false.
    /// </summary>
    private bool OnBtnStateCheck(System.Object obj)
    {
        return System.Convert.ToInt32(obj) != (int)m_state;
    }

    /// <summary>
    /// Randomizes every part, then forces SetState on the current state so that the color strip,
    /// the selection marks and the item buttons match the new look.
    /// </summary>
    private bool OnBtnRandomizeAppearance(System.Object obj)
    {
        m_hasDoneSomething = true;
        RandomSkinColor();
        RandomGlasses();
        RandomEyes();
        RandomMouth();
        RandomNose();
        RandomBeard();
        RandomFace();
        RandomEars();
        RandomNose();
        RandomHair();
        RandomCorpulence();

        SetState(m_state, true);

        return true;
    }

    /// <summary>
    /// True while the 5-slot window can still move right. Example with 7 colors: positions 0 and 1
    /// allow a step (0+5&lt;7 and 1+5&lt;7), but position 2 does not (7&lt;7 is false). A null list
    /// gives false.
    /// </summary>
    private bool CheckNextColor(System.Object obj)
    {
        bool _toReturn = false;
        if (m_colorList != null)
        {
            _toReturn = (m_colorIndex + SIZE_COLOR < m_colorList.Length);
        }

        return _toReturn;
    }


    /// <summary>
    /// Moves the window one color to the right and returns whether another step is possible.
    /// </summary>
    private bool OnBtnNextColor(System.Object obj)
    {
        m_hasDoneSomething = true;
        m_colorIndex++;

        UpdateColors();
        return CheckNextColor(obj);
    }

    private bool CheckPreviousColor(System.Object obj)
    {
        return (m_colorIndex > 0);
    }

    /// <summary>
    /// Moves the window one color to the left; CheckPreviousColor reports false once position 0 is
    /// reached.
    /// </summary>
    private bool OnBtnPreviousColor(System.Object obj)
    {
        m_hasDoneSomething = true;
        m_colorIndex--;

        UpdateColors();
        return CheckPreviousColor(obj);
    }

    /// <summary>
    /// Sets 2 degrees per frame (10 / 5); the right button uses -2.
    /// </summary>
    private bool OnBtnRotateLeft(System.Object obj)
    {
        m_hasDoneSomething = true;
        m_modelRotationSpeed = ROTATION_SPEED / 5f;

        return true;
    }

    private bool OnUpOutRotate(System.Object obj)
    {
        m_modelRotationSpeed = 0;

        return true;
    }

    private bool OnBtnRotateRight(System.Object obj)
    {
        m_hasDoneSomething = true;
        m_modelRotationSpeed = -ROTATION_SPEED / 5f;

        return true;
    }


    /// <summary>
    /// The first step happens at once and the timer restarts, so the repeat in Update begins 0.5 s
    /// later.
    /// </summary>
    public bool OnMoreWeight(System.Object obj)
    {
        m_hasDoneSomething = true;
        m_clickTime = 0.0f;
        SetValueWeight(m_character.weight + 1);
        m_weightChangeSpeed = 1;

        return true;
    }


    public bool OnLessWeight(System.Object obj)
    {
        m_hasDoneSomething = true;
        m_clickTime = 0.0f;
        SetValueWeight(m_character.weight - 1);
        m_weightChangeSpeed = -1;

        return true;
    }

    /// <summary>
    /// Stops the repeat; the weight reached so far stays.
    /// </summary>
    public bool OnUpBtnStopWeightChange(System.Object obj)
    {
        m_weightChangeSpeed = 0;

        return true;
    }

    /// <summary>
    /// Applies the clicked item to the part of the current category. Heads, noses and ears all go
    /// through SetVisage, and eyes keep the selected color. A null or non-ItemModel parameter
    /// changes nothing but still refreshes the buttons.
    /// </summary>
    private bool OnBtnItem(System.Object _obj)
    {
        m_hasDoneSomething = true;
        ItemModel item = _obj as ItemModel;

        if (item != null)
        {
            switch (m_state)
            {
                case APPEARANCE_STATE.HEADS:
                case APPEARANCE_STATE.NOSES:
                case APPEARANCE_STATE.EARS:
                    m_character.SetVisage(item, true);
                    break;
                case APPEARANCE_STATE.BEARDS:
                    m_character.SetBeard(item, true, false);
                    break;
                case APPEARANCE_STATE.HAIRS:
				m_character.SetHair(item, true , true);
                    break;
                case APPEARANCE_STATE.EYES:
				m_character.SetEyesTexture(item, m_colorSelected, true);
                    break;
                case APPEARANCE_STATE.MOUTHS:
                    m_character.SetMouthTexture(item, true);
                    break;
                case APPEARANCE_STATE.GLASSES:
                    m_character.TryGlasses(item);
                    break;
            }
        }

        CheckAllBtn();
        return true;
    }

    /// <summary>
    /// Each random helper picks one entry of a tutorial-shop category with Random.Range(0, Count),
    /// whose upper bound is excluded, and does nothing when the list is empty. The category numbers
    /// are passed as they stand. Eyes also get a random eye color index.
    /// </summary>
    private void RandomEyes()
    {
        var list = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_TUTORIAL).GetItemsSort(false, 3, true, 0, true);
        if (list != null && list.Count > 0)
        {
            ItemModel model = list[UnityEngine.Random.Range(0, list.Count)];
            m_colorSelected = UnityEngine.Random.Range(0, CharacterConstants.EYES_COLOR.Length);
			m_character.SetEyesTexture(model, m_colorSelected, true);
        }
    }

    private void RandomMouth()
    {
        var list = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_TUTORIAL).GetItemsSort(false, 2, true, 0, true);
        if (list != null && list.Count > 0)
        {
            ItemModel model = list[UnityEngine.Random.Range(0, list.Count)];
            m_character.SetMouthTexture(model, true);
        }
    }

    /// <summary>
    /// Range(0, 2) returns 0 or 1, so half the time no list is read and null goes to SetBeard; an
    /// empty list also leaves null.
    /// </summary>
    private void RandomBeard()
    {
        int beard = UnityEngine.Random.Range(0, 2);
        ItemModel model = null;
        if (beard > 0)
        {
            var list = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_TUTORIAL).GetItemsSort(false, 4, true, 0, true);
            if (list != null && list.Count > 0)
            {
                model = list[UnityEngine.Random.Range(0, list.Count)];
            }
        }
        m_character.SetBeard(model, true, false);
    }

    /// <summary>
    /// Same draw as RandomBeard: a 0 or an empty list passes null to TryGlasses.
    /// </summary>
    private void RandomGlasses()
    {
        int glasses = UnityEngine.Random.Range(0, 2);
        ItemModel model = null;
        if (glasses > 0)
        {
            var list = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_TUTORIAL).GetItemsSort(false, 6, true, 0, true);
            if (list != null && list.Count > 0)
            {
                model = list[UnityEngine.Random.Range(0, list.Count)];
            }
        }
        
        m_character.TryGlasses(model);

    }

    /// <summary>
    /// Draws a skin index over all SKIN_COLOR entries. m_colorSelected follows it only in states
    /// whose strip shows skin colors, so the marked slot matches the new color.
    /// </summary>
    private void RandomSkinColor()
    {
        int skinColor = UnityEngine.Random.Range(0, CharacterConstants.SKIN_COLOR.Length);
        m_character.SetSkinColor(skinColor, true);

        if (m_state == APPEARANCE_STATE.HEADS ||
            m_state == APPEARANCE_STATE.NOSES ||
            m_state == APPEARANCE_STATE.EARS ||
            m_state == APPEARANCE_STATE.CORPULENCES ||
            m_state == APPEARANCE_STATE.GLASSES ||
            m_state == APPEARANCE_STATE.MOUTHS)
        {
            m_colorSelected = skinColor;
        }
    }

    private void RandomFace()
    {
        var list = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_TUTORIAL).GetItemsSort(false, 0, true, 0, true);
        if (list != null && list.Count > 0)
        {
            ItemModel model = list[UnityEngine.Random.Range(0, list.Count)];
            m_character.SetVisage(model, true);
        }
    }

    private void RandomNose()
    {
        var list = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_TUTORIAL).GetItemsSort(false, 5, true, 0, true);
        if (list != null && list.Count > 0)
        {
            ItemModel model = list[UnityEngine.Random.Range(0, list.Count)];
            m_character.SetVisage(model, true);
        }
    }

    private void RandomEars()
    {
        var list = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_TUTORIAL).GetItemsSort(false, 7, true, 0, true);
        if (list != null && list.Count > 0)
        {
            ItemModel model = list[UnityEngine.Random.Range(0, list.Count)];
            m_character.SetVisage(model, true);
        }
    }

    private void RandomHair()
    {
        var list = ShopModel.GetShop(ShopModel.TYPE_SHOP2.SHOP_TUTORIAL).GetItemsSort(false, 1, true, 0, true);
        if (list != null && list.Count > 0)
        {
            ItemModel model = list[UnityEngine.Random.Range(0, list.Count)];
			m_character.SetHair(model, true , true);
        }

        // hairsColor is a copy of HAIR_COLOR laid out as ShowColors shows it. The random slot is
        // taken from the first HAIR_COLOR_MOBILE.Length entries only and mapped to its HAIR_COLOR
        // index.
        Color[] hairsColor = (Color[])CharacterConstants.HAIR_COLOR.Clone();
        int hairColorLenght = hairsColor.Length;
        hairColorLenght = CharacterConstants.HAIR_COLOR_MOBILE.Length;

        for (int i = 0; i < hairColorLenght; ++i)
        {
            Color color = CharacterConstants.HAIR_COLOR[CharacterConstants.HAIR_COLOR_MOBILE[i]];
            hairsColor.SetValue(color, i);
        }

        // The slot is drawn from 0 to HAIR_COLOR_MOBILE.Length - 1, and SetHairColor receives the
        // mapped HAIR_COLOR index, while m_colorSelected keeps the slot, as SetColor does.
        int hairColor = UnityEngine.Random.Range(0, hairColorLenght);
        m_character.SetHairColor(CharacterConstants.HAIR_COLOR_MOBILE[hairColor], true);

        if (m_state == APPEARANCE_STATE.BEARDS ||
            m_state == APPEARANCE_STATE.HAIRS)
        {
            m_colorSelected = hairColor;
        }
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so the + 1 lets the maximum weight be
    /// drawn.
    /// </summary>
    private void RandomCorpulence()
    {
        int shape = UnityEngine.Random.Range(GDModel.instance.weigthMinOnCreate, Main.Instance.gdModel.weigthMaxOnCreate + 1);
        SetValueWeight(shape);
        CheckShapeButtons();
    }

    /// <summary>
    /// Turns a slot index into a list position and applies it. Example: slot 2 with m_colorIndex 3
    /// gives position 5. In hair states, position 5 goes through HAIR_COLOR_MOBILE if that table
    /// has more than 5 entries and is used directly otherwise. For eyes, the current eyes item is
    /// applied again with the new color.
    /// </summary>
    private bool SetColor(int iColor)
    {
        iColor += m_colorIndex;

        switch (m_state)
        {
            case APPEARANCE_STATE.CORPULENCES:
            case APPEARANCE_STATE.HEADS:
            case APPEARANCE_STATE.NOSES:
            case APPEARANCE_STATE.MOUTHS:
            case APPEARANCE_STATE.GLASSES:
            case APPEARANCE_STATE.EARS:
                m_character.SetSkinColor(iColor, true);
                break;
            case APPEARANCE_STATE.HAIRS:
            case APPEARANCE_STATE.BEARDS:
                // The first slots show HAIR_COLOR through HAIR_COLOR_MOBILE (see ShowColors).
                m_character.SetHairColor(iColor < CharacterConstants.HAIR_COLOR_MOBILE.Length ? CharacterConstants.HAIR_COLOR_MOBILE[iColor] : iColor, true);
                break;
            case APPEARANCE_STATE.EYES:
				m_character.SetEyesTexture(ItemModel.GetItemModel(m_character.TempPlayerInfo.currentEyes), iColor, true);
                break;
        }

        // Stores the list position, not the mapped hair index, so that OnCheckColor can compare it
        // with slot + m_colorIndex.
        m_colorSelected = iColor; 
        return true;
    }

    private bool OnBtnColor(System.Object obj)
    {
        m_hasDoneSomething = true;
        return SetColor((int)obj);
    }

    /// <summary>
    /// Check callback of a color slot: false for the slot showing m_colorSelected, and true for
    /// every other slot or when the parameter is null.
    /// </summary>
    private bool OnCheckColor(System.Object obj)
    {
        bool returnValue = true;
        if (obj == null)
            return returnValue;

        int i = (int)obj;
        i += m_colorIndex;
        returnValue = i != m_colorSelected;
        if (!returnValue)
            return returnValue;

        return returnValue;
    }

    /// <summary>
    /// Turns on the preset toggle whose weight equals the current weight and turns the other two
    /// off; any other weight leaves all three off. The tests run min, base, max, so if two of those
    /// weights are equal the first match wins.
    /// </summary>
    private void CheckShapeButtons()
    {
        if (m_btnShapes != null)
        {
            if (m_character.weight == GDModel.instance.weigthMinOnCreate)
            {
                m_btnShapes[0].ToggleOn();
                m_btnShapes[1].ToggleOff();
                m_btnShapes[2].ToggleOff();
            }
            else if (m_character.weight == GDModel.instance.weightBase)
            {
                m_btnShapes[0].ToggleOff();
                m_btnShapes[1].ToggleOn();
                m_btnShapes[2].ToggleOff();
            }
            else if (m_character.weight == GDModel.instance.weigthMaxOnCreate)
            {
                m_btnShapes[0].ToggleOff();
                m_btnShapes[1].ToggleOff();
                m_btnShapes[2].ToggleOn();
            }
            else
            {
                m_btnShapes[0].ToggleOff();
                m_btnShapes[1].ToggleOff();
                m_btnShapes[2].ToggleOff();
            }
        }
    }

    /// <summary>
    /// Returns the number after the prefix, or -1 when the prefix is absent or the rest is not an
    /// int, in which case int.Parse throws and the exception is swallowed. Examples: ("shape_02",
    /// "shape_") gives 2, ("shape_x", "shape_") gives -1 and ("btn_color", "btn_color_") gives -1.
    /// </summary>
    private static int GetSuffixNum(string strValue, string strPrefix)
    {
        int nValueReturn = -1;
        if (strValue.StartsWith(strPrefix))
        {
            string strNum = strValue.Substring(strPrefix.Length);
            try
            {
                nValueReturn = int.Parse(strNum);
            }
            catch (Exception)
            {
            }
        }

        return nValueReturn;
    }

    /// <summary>
    /// Changes the text id of every cached category text; does nothing before InitTexts has run.
    /// </summary>
    private void SetTextCategory(string strTxtId)
    {
        if (m_categoryTexts == null)
            return;

        foreach (UMovieClipText _categoryText in m_categoryTexts)
        {
            if (_categoryText != null)
            {
                _categoryText.textId = strTxtId;
            }
        }
    }

    /// <summary>
    /// Reads the popup flags from the first child tagged PopupDialogParams, passing true as the
    /// fallback for both attributes. If no such child exists, consequence.m_extraParams is left
    /// unchanged.
    /// </summary>
    public static void DeserializeParam(XMLNode xmlNode, OpenPopupConsequenceModel consequence)
    {
        foreach (XMLNode child in xmlNode.children)
        {
            if (child.tag == TAG_XML_NODE)
            {
                bool isFreezePM = Utils.GetXMLNodeAttributeBool(child, "isFreezePM", true);
                bool isGreyPlane = Utils.GetXMLNodeAttributeBool(child, "isGreyPlane", true);
                consequence.m_extraParams = new PopupDialogParams(isGreyPlane, isFreezePM);
                break;
            }
        }
    }

    #endregion

    #region LocalClass

    /// <summary>
    /// Display flags for this popup: isGreyPlane feeds IsUseMaskPlane and isFreezePM feeds
    /// IsFreezeGame.
    /// </summary>
    public struct PopupDialogParams
    {
        public bool isGreyPlane;
        public bool isFreezePM;

        public PopupDialogParams(bool _isGreyPlane = true, bool _isFreezePM = true)
        {
            isGreyPlane = _isGreyPlane;
            isFreezePM = _isFreezePM;
        }

        /// <summary>
        /// On a struct, new PopupDialogParams() gives the all-false default instead of running the
        /// optional-argument constructor, so the initializer sets both flags to true.
        /// </summary>
        public static PopupDialogParams GetDefault()
        {
            return new PopupDialogParams()
            {
                isGreyPlane = true,
                isFreezePM = true
            };
        }
    };

    #endregion

    // INITIALIZE BTN HERE
    #region New Scroll

    // create and show btn items in array
    private void PreGenerateAllItemBtn()
    {
        // Builds one item button per tutorial-shop item, once and up front; UpdateScrollArea later
        // only enables and places them for each sheet. Buttons from an earlier call are destroyed
        // first. If the btn_skin_item_01 prototype is missing, the method logs and returns before
        // m_scrollLayer, m_scroll and the touch area exist.
        List<ShopModel.TYPE_SHOP2> listShopTypes = new List<ShopModel.TYPE_SHOP2>();
        listShopTypes.Add(ShopModel.TYPE_SHOP2.SHOP_TUTORIAL);

        m_allItemsList = new List<ItemModel>();
        foreach (ShopModel.TYPE_SHOP2 shopType in listShopTypes)
        {
            ShopModel shop = ShopModel.GetShop(shopType);
            m_allItemsList.AddRange(GUIManager.Instance.CheckShopListItem(shop.GetItemsSort(true, 0, true, 0, true), shop.TypeShop));
        }

        if (m_btnItemList != null)
        {
            foreach (BtnItemShop btnItemShop in m_btnItemList)
            {
                btnItemShop.DestroyBtnItemShop();
            }

            m_btnItemList.Clear();
        }

        UMovieClipBase _btnItemMc = guiMovieClip.FindByTag(BTN_SKIN_ITEMS + "01");
        if (_btnItemMc == null)
        {
            Debug.LogError("Button not found : '" + (BTN_SKIN_ITEMS + "01") + "'");
            return;
        }

        m_scrollLayer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);

        // desactivation des boutons a cloner
        GUIButton[] btns = m_scrollLayer.GetComponentsInChildren<GUIButton>(true);
        // The buttons the asset places in the scroll layer are hidden; the item buttons shown come
        // from the prototype instead.
        foreach (GUIButton btn in btns)
        {
            btn.Visible = false;
        }

        m_BtnItemOriginX = _btnItemMc.transform.position.x;
        m_BtnItemOriginX -= DECAL_TOUCH_SCROLL_X;
        m_BtnItemOriginY = _btnItemMc.transform.position.y;

        Rect scissorRect = new Rect(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);

        // The shared BtnItemShopBase settings (popup, parent transform, prototype, click callback,
        // visible limits) are all set before the loop below constructs any BtnItemShop.
        BtnItemShopBase.SetPopupParent(this);
        BtnItemShopBase.SetBtnParent(m_scrollLayer.transform);
        BtnItemShopBase.SetMCBtnPrototype(_btnItemMc);
        BtnItemShopBase.SetCallBackBtnUp(new CallBackBtnMethod(OnBtnItem));
        BtnItemShopBase.SetVisibleLimit(m_BtnItemOriginX, m_BtnItemOriginY,
            BTN_ITEM_WIDTH, BTN_ITEM_HEIGHT, LocalToWorldRect(scissorRect));

        for (int i = 0; i < m_allItemsList.Count; ++i)
        {
            ItemModel item = m_allItemsList[i];
            BtnItemShop _btn = new BtnItemShop(item);
            m_btnItemList.Add(_btn);
        }

        // layer is the same scroll layer found by the same tag. It is hidden here, and the
        // assignment after it makes it visible again only when at least one button was built.
        UMovieClipLayer layer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
        layer.Visible = false;
        m_originPos = m_scrollLayer.gameObject.transform.localPosition;

        // on redonne la visibilité a toutes les ScrollItem
        m_scrollLayer.Visible = m_btnItemList.Count > 0;
        // Moves the scroll layer and all of its children to layer 18.
        Utils.SetLayerRecursively(m_scrollLayer.gameObject, 18);

        InitScissor(SCISSOR_X,
            SCISSOR_Y,
            SCISSOR_WIDTH,
            SCISSOR_HEIGHT);

        // The scroll bar is built from the clips scrollbar, btn_arrow_up, btn_arrow_down and
        // slider, and its value reaches OnCallBackScroll as an int.
        m_scroll = new ScrollBar(
            guiMovieClip,
            guiType,
            "scrollbar",
            "btn_arrow_up",
            "btn_arrow_down",
            "slider",
            0, 0, 125,
            new CallBackBtnMethod(OnCallBackScroll),
            true,
            0.5f);

        // Dragging over the scissor rect reports positions straight to MoveLayers.
        m_scrollTouchArea = ScrollTouchArea.Create(
            m_scrollLayer.gameObject,
            scissorRect,
            false,
            new ScrollTouchArea.CallbackScrollPos(MoveLayers),
            -0.5f);
    }

    private bool OnCallBackScroll(System.Object param)
    {
        int _scrollValue = (int)param;

        MoveLayers(_scrollValue);

        return true;
    }

    /// <summary>
    /// Moves the item layer horizontally: x becomes m_originPos.x + _dy and the other coordinates
    /// stay. The scroll bar and the touch area both position the layer through this method.
    /// </summary>
    private void MoveLayers(float _dy)
    {
        UMovieClipLayer layer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
        Vector3 pos = layer.gameObject.transform.localPosition;
        pos.x = m_originPos.x + _dy;

        layer.gameObject.transform.localPosition = pos;
    }

    /// <summary>
    /// Default layout: 2 items per column, each item 125 lower than the one above, columns 115
    /// apart going right, 3 columns visible.
    /// </summary>
    private void UpdateScrollArea()
    {
        UpdateScrollArea(NB_ROWS_VISIBLE, NB_COLUMNS_VISIBLE, new Vector2(0, -BTN_ITEM_HEIGHT), new Vector2(BTN_ITEM_WIDTH, 0));
    }

    // get list items and update array item
    private void UpdateScrollArea(int _lineItemVisibleCount, int _scrollItemVisibleCount, Vector2 _itemLineNext, Vector2 _itemScrollNext)
    {
        // Lays out the enabled buttons column by column and sizes both scrollers, after
        // MoveLayers(0) returns the layer to its origin. Trace with the default layout and 8 items
        // in the sheet: the shift is 115 and the items fill 4 columns of 2. The touch area length
        // is -5 + 4 * 115 = 455. With 3 columns visible, 1 column is left to scroll, so the scroll
        // range is 115 and 57 is the third argument.
        m_isUpdating = true;
        // reset position 
        MoveLayers(0);
        // calculate pixel shift
        float _shiftPixel = (int)Mathf.Abs((_itemScrollNext.x != 0) ? _itemScrollNext.x : _itemScrollNext.y);

        // variables for scroll
        int _numberOfShiftMax = 0;
        Vector2 _itemPos = new Vector2(m_BtnItemOriginX, m_BtnItemOriginY);
        int _columnCount = 0;

        // enable or disable btn items
        m_itemIdScrollPosList.Clear();
        foreach (BtnItemShop btnItemShop in m_btnItemList)
        {
            // Buttons keep the order of m_allItemsList; a button is enabled when its item is in
            // m_itemShowList.
            bool _enableBtn = (m_itemShowList.IndexOf(btnItemShop.GetItemModel()) >= 0);
            btnItemShop.EnableBtn(_enableBtn);

            if (_enableBtn)
            {
                // set position
                btnItemShop.SetPosition(_itemPos + _itemLineNext * _columnCount);

                // distance to origin
                int _distance = (int)((_numberOfShiftMax - 1) * _shiftPixel);
                // _numberOfShiftMax still counts only completed columns at this point, so with a
                // shift of 115 the first column records -115, the second 0, and so on.
                // Dictionary.Add throws if two enabled buttons share an item id.
                m_itemIdScrollPosList.Add(btnItemShop.GetItemModel().id, _distance);

                ++_columnCount;

                // next line update
                if (_columnCount >= _lineItemVisibleCount)
                {
                    // After every NB_ROWS_VISIBLE items the position moves one column right and
                    // the count of completed columns grows by one.
                    _itemPos += _itemScrollNext;
                    ++_numberOfShiftMax;
                    _columnCount = 0;
                }
            }
        }

        // A partly filled last column still counts as a column; with 5 items the count goes from 2
        // to 3.
        if (_columnCount > 0)
        {
            _numberOfShiftMax++;
        }

        if (m_scrollTouchArea != null)
        {
            // init scroll touch area size
            m_scrollTouchArea.SetSize(SCROLL_MARGIN + (_numberOfShiftMax * _shiftPixel));
            m_scrollTouchArea.SetPos(0);
        }

        // Only the columns beyond the visible ones need scrolling. The value never drops below 0,
        // so 3 or fewer columns give a range of 0.
        _numberOfShiftMax -= _scrollItemVisibleCount;
        if (_numberOfShiftMax < 0)
        {
            _numberOfShiftMax = 0;
        }

        m_scroll.SetNbElems(0, (int)(_numberOfShiftMax * _shiftPixel), (int)(_shiftPixel / 2), 0);
        m_isUpdating = false;
        // display scroll bar
        m_scroll.Show(0);
        CheckAllBtn();
    }

    // check all buttons on view (selected, added, ...)
    private void CheckAllBtn()
    {
        // Refreshes the selected mark of every item button from TempPlayerInfo, skipping null
        // buttons or items, then runs the color check.
        foreach (BtnItemShop btn in m_btnItemList)
        {
            if (btn == null)
                continue;

            ItemModel item = btn.GetItemModel();
            if (item == null)
                continue;

            btn.SetPossess(false); // pour le shop tutorial on considere tout deja acheté
            bool _selected = CheckSelectedItem(item.id, m_character.TempPlayerInfo);
            btn.SetSelected(_selected);
            btn.CheckItemLevel(false);
        }

        ControlCheckBtnColor();
    }

    // check item is selected (for glasses,hairs,beards,visage,mouths,eyes)
    private bool CheckSelectedItem(uint itemId, PlayerModel playerModel)
    {
        // Same test as the one-argument overload, except that the eyes, mouth, hair, beard and
        // head parts come from playerModel while the try-on clothes still come from
        // m_character.TempPlayerInfo.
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
        foreach (uint value in playerModel.currentHead.Values)
        {
            if (value == itemId)
            {
                return true;
            }
        }

        // Recheck if item in WardrobeGUI is selected
        foreach (uint value in m_character.TempPlayerInfo.tryClothesItem.Values)
        {
            if (value == itemId)
            {
                return true;
            }
        }
        return false;
    }

    //this function lock/unlock buttons in shop(face,shape,hair)
    private void ControlCheckBtnColor()
    {
		// Acts only for the tutorial shop. Faces, noses and ears take the skin color, eyes the eye
		// color, and hairs and beards the hair color. Other sheets leave -1, so CheckBtnColor is
		// not called.
		if (m_currentShop != null && m_currentShop.TypeShop == ShopModel.TYPE_SHOP2.SHOP_TUTORIAL)
        {
            int _currentColor = -1;

            switch (m_currentSheet)
            {
                case ShopModel.SHOP_TUTORIAL_SHEET.FACES:
                case ShopModel.SHOP_TUTORIAL_SHEET.NOSES:
                case ShopModel.SHOP_TUTORIAL_SHEET.EARS:
                    _currentColor = m_character.TempPlayerInfo.currentSkinColor;
                    break;
                case ShopModel.SHOP_TUTORIAL_SHEET.EYES:
                    _currentColor = m_character.TempPlayerInfo.currentEyesColors;
                    break;
                case ShopModel.SHOP_TUTORIAL_SHEET.HAIRS:
                case ShopModel.SHOP_TUTORIAL_SHEET.BEARDS:
                    _currentColor = m_character.TempPlayerInfo.currentHairsColors;
                    break;
            }

            if (_currentColor >= 0)
            {
                CheckBtnColor(_currentColor);
            }
        }

    }

    private void CheckBtnColor(int _color)
    {

    }
    #endregion
}
