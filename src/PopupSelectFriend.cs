/*
 * Shows a horizontally scrolling popup of friend buttons, lets the user pick some, and hands the
 * picked friends to a caller-supplied callback. InitPopupSelectFriend stores the mode and options
 * and starts the asset load. InitPopup wires the buttons and requests the friend list; its
 * callback runs PreGenerate, which sets DisplayItem's shared static state and builds one
 * DisplayItem per eligible friend, then UpdateDisplay, which lays the items out through
 * SetCategory and UpdateScrollArea. On every frame while this popup is current, each laid-out item
 * takes a button from a static pool shared by all items or returns it, depending on whether its
 * position lies inside the visible limits. Clicks flow through OnBtnUp, OnCheckState and
 * OnActionClick into Select, which calls OnSelectionChange to refresh the counter, the reward
 * label and the gauge target. ClosePopup frees every item before resetting the statics.
 */
using System.Collections.Generic;
using UnityEngine;
using MelviFen.Unity;

public class PopupSelectFriend : PopupBase
{
    /// <summary>
    /// Receives the selected friends on confirm, or null when the popup is closed, together with
    /// the caller's parameter.
    /// </summary>
    public delegate void OnSelectFriendResult(List<sFBFriendData> friendList, object param);

    /// <summary>
    /// Clip rectangle in popup-local space; PreGenerate converts it to world space for the
    /// visibility limits and also uses it for clipping and for the touch area.
    /// </summary>
    private const float SCISSOR_X = -379f;
    private const float SCISSOR_Y = -35f;
    private const float SCISSOR_WIDTH = 758f;
    private const float SCISSOR_HEIGHT = 190f;

    private const ScrollOrientation SCROLL_ORIENTATION = ScrollOrientation.Horizontal;
    private const bool SCROLL_TOUCH = true;
    private const float SCROLL_MARGIN = 10f;

    /// <summary>
    /// Horizontal step between adjacent items and the unit of one scroll step; the height of zero
    /// keeps every item on the same row.
    /// </summary>
    private const float BTN_FRIEND_WIDTH = 150f;
    private const float BTN_FRIEND_HEIGHT = 0f;

    /// <summary>
    /// Count of items treated as visible at once; UpdateScrollArea subtracts it from the item count
    /// to get the scroll range.
    /// </summary>
    private const int NB_COLUMN = 5;
    private const int NB_ROW = 1;

    private const float SCROLL_ITEM_OFFSET_Z = -20;
    private const float SCROLL_TOUCH_OFFSET_Z = SCROLL_ITEM_OFFSET_Z - 0.5f;

    /// <summary>
    /// One friend entry: owns an empty GameObject placed in the scroll layer, and holds a pooled
    /// GUIButton only while it is enabled and inside the visible limits. The statics below are
    /// shared by all items, are set by PreGenerate and are cleared by ReleaseStatic.
    /// </summary>
    public class DisplayItem
    {
        protected static PopupSelectFriend m_PopupParent = null;
        protected static Transform m_btnTransformParent = null;
        protected static UMovieClipBase m_clipBtnPrototype = null; // one shared by all buttons

        protected static CallBackBtnMethod m_CallBackBtnUp = null;
        protected static CallBackBtnMethod m_CallBackBtnOver = null;
        protected static CallBackBtnMethod m_CallBackBtnCheck = null;

        protected GameObject m_gameObject = null;

        protected GUIButton m_button = null;
        protected object m_extraInfo = null;

        protected bool m_enable = false;

        protected bool m_isSelected = false;

        protected bool m_isPossess = false;

        public sFBFriendData m_friendData = null;
        public PlayerModel m_playerModel = null;

        protected AvatarCache m_avatarCache = null;

        public int m_id = 0;

        /// <summary>
        /// Pool of buttons not held by any item: CreateButton takes from the end and ReleaseButton
        /// appends, so the most recently released button is reused first.
        /// </summary>
        protected static List<GUIButton> m_guiButtonList = new List<GUIButton>();
        /// <summary>
        /// Suffix for naming newly instantiated buttons, e.g. "btn_0", "btn_1"; it grows only when
        /// the pool is empty.
        /// </summary>
        protected static int m_buttonIdx = 0;

        /// <summary>
        /// Source of each item's m_id; the post-increment gives the first item 0, and ReleaseStatic
        /// restarts the count at 0.
        /// </summary>
        protected static int m_autoIncrementId = 0;

        /// <summary>
        /// World-space bounds that IsVisible compares an item's anchor position against; written by
        /// either SetVisibleLimit overload.
        /// </summary>
        protected static float m_visibleLimitXMin = 0f;
        protected static float m_visibleLimitXMax = 0f;
        protected static float m_visibleLimitYMin = 0f;
        protected static float m_visibleLimitYMax = 0f;

        protected static float m_btnWidth = 0f;
        protected static float m_btnHeight = 0f;



        /// <summary>
        /// SetBtnParent must have been called before construction, because the new GameObject is
        /// parented to m_btnTransformParent; PreGenerate sets it before building any item.
        /// </summary>
        public DisplayItem( UMovieClip _guiMovieClip, sFBFriendData _friendData, PlayerModel _playerModel )
        {
            m_gameObject = new GameObject();
            m_gameObject.transform.parent = m_btnTransformParent;
            m_gameObject.transform.localPosition = Vector3.zero;

            m_friendData = _friendData;
            m_playerModel = _playerModel;
            // Writes the friend's name into the passed PlayerModel, which is the model returned by
            // GetAnyFacebookFriend, so the change is visible wherever that model is used.
            m_playerModel.facebookName = m_friendData.name;

            // An explicit picture URL wins; otherwise the URL is built from the friend's id.
            if (!string.IsNullOrEmpty(m_friendData.pictureUrl))
                m_playerModel.urlImage = m_friendData.pictureUrl;
            else
                m_playerModel.urlImage = FacebookUtilBase.getFBImageURL(m_friendData.fbID);

            m_avatarCache = AvatarHelper.createAvatarCache(_guiMovieClip, new AvatarDesc(m_playerModel, -1f, true));

            m_id = m_autoIncrementId++;

            // New items start disabled with no button; only UpdateScrollArea enables the items
            // that pass the current filter.
            EnableBtn(false);
        }

        public static void SetPopupParent( PopupSelectFriend _PopupBase )
        {
            m_PopupParent = _PopupBase;
        }

        public static void SetBtnParent( Transform _transformParent )
        {
            m_btnTransformParent = _transformParent;
        }

        public static void SetMCBtnPrototype( UMovieClipBase _clipBtnPrototype )
        {
            m_clipBtnPrototype = _clipBtnPrototype;
        }

        public static void SetCallBackBtnUp( CallBackBtnMethod _CallBackBtnUp )
        {
            m_CallBackBtnUp = _CallBackBtnUp;
        }

        public static void SetCallBackBtnCheck( CallBackBtnMethod _CallBackBtnCheck )
        {
            m_CallBackBtnCheck = _CallBackBtnCheck;
        }

        public static void SetCallBackBtnOver( CallBackBtnMethod _CallBackBtnOver )
        {
            m_CallBackBtnOver = _CallBackBtnOver;
        }

        /// <summary>
        /// Grid form of the limits: one button width of margin on the left and one height on top.
        /// Example: first button at x 100, width 150, 5 columns gives XMin -50 and XMax 850.
        /// </summary>
        public static void SetVisibleLimit( float _xFirstBtn, float _yFirstBtn, float _btnWidth, float _btnHeigth, float _columnCount, float _rowCount )
        {
            m_visibleLimitXMin = _xFirstBtn - _btnWidth /* margin */;
            m_visibleLimitXMax = _xFirstBtn + _btnWidth * _columnCount;
            m_btnWidth = _btnWidth;

            m_visibleLimitYMin = _yFirstBtn - _btnHeigth * _rowCount;
            m_visibleLimitYMax = _yFirstBtn + _btnHeigth /* margin */;
            m_btnHeight = _btnHeigth;
        }

        /// <summary>
        /// dx is how far the first button sits right of the clip's left edge, and the limits are
        /// the clip rectangle shifted by that offset, widened by one button width on the left and
        /// one height on top. Example: clip xMin -379, xMax 379, first button at -300 gives dx 79,
        /// XMin -450, XMax 458. With a height of 0, YMax equals the first button's y, and items
        /// placed at that y still pass because IsVisible rejects only values strictly greater.
        /// </summary>
        public static void SetVisibleLimit( float _xFirstBtn, float _yFirstBtn, float _btnWidth, float _btnHeigth, Rect _rcWorldClip )
        {
            float dx = ( _xFirstBtn - _rcWorldClip.xMin );
            float dy = ( _rcWorldClip.yMax - _yFirstBtn );

            m_visibleLimitXMin = _rcWorldClip.xMin - _btnWidth + dx;
            m_visibleLimitXMax = _rcWorldClip.xMax + dx;
            m_btnWidth = _btnWidth;

            m_visibleLimitYMin = _rcWorldClip.yMin - dy;
            m_visibleLimitYMax = _rcWorldClip.yMax + _btnHeigth - dy;
            m_btnHeight = _btnHeigth;
        }

        /// <summary>
        /// Destroys the buttons still sitting in the pool and resets both counters, so the next
        /// popup starts its ids and button names from zero. Buttons still held by items are not in
        /// the pool; ClosePopup destroys those first through Free.
        /// </summary>
        public static void ReleaseStatic()
        {
            m_PopupParent = null;
            m_btnTransformParent = null;
            m_clipBtnPrototype = null;
            if( m_guiButtonList != null )
            {
                foreach( GUIButton guiButton in m_guiButtonList )
                    Object.Destroy( guiButton );
                m_guiButtonList.Clear();
            }
            m_buttonIdx = 0;
            m_autoIncrementId = 0;

            m_CallBackBtnUp = null;
            m_CallBackBtnOver = null;
        }

        /// <summary>
        /// Releases the avatar cache, then destroys the item's GameObject at once together with any
        /// button still parented under it.
        /// </summary>
        public void Free()
        {
            m_playerModel = null;
            if (m_avatarCache != null)
            {
                m_avatarCache.Release();
                m_avatarCache = null;
            }
            GameObject.DestroyImmediate(m_gameObject);
        }

        public sFBFriendData GetFriendData()
        {
            return m_friendData;
        }

        public PlayerModel GetPlayerModel()
        {
            return m_playerModel;
        }

        /// <summary>
        /// Reuses the last pooled button; otherwise clones the prototype, names it, puts it on the
        /// same layer that PreGenerate gives the scroll layer, and binds its callbacks. In either
        /// case it moves the button under the item's GameObject at the local origin and shows it.
        /// Returns null when the pool is empty and no prototype was set.
        /// </summary>
        public GUIButton CreateButton()
        {
            GUIButton guiButton = null;
            // Takes the last element so that removing it does not shift the rest of the list.
            if( m_guiButtonList != null && m_guiButtonList.Count > 0 )
            {   // Last in
                int lastIndex = m_guiButtonList.Count - 1;

                guiButton = m_guiButtonList[ lastIndex ];
                m_guiButtonList.RemoveAt( lastIndex );

            }

            if( guiButton == null && m_clipBtnPrototype != null )
            {
                UMovieClipBase movieClipBtn = Object.Instantiate( m_clipBtnPrototype ) as UMovieClipBase;
                Utils.SetLayerRecursively( movieClipBtn.gameObject, 18 );

                guiButton = movieClipBtn.GetComponent<GUIButton>();
                guiButton.buttonName = "btn_" + m_buttonIdx;

                m_buttonIdx++;

                // The callbacks are bound to the methods of the item that first created the
                // button. Those methods use only the static callbacks and the button's param, and
                // UpdateBtnItemInfo sets that param to the current holder, so a reused button
                // still reports the right item.
                guiButton.SetCallBack( m_PopupParent.guiType, OnBtnUp, OnBtnCheck, null, null, null, null);



                ((( guiButton.GetMovieClip().GetLayer(LAYER_ICON_ADD) )as MelviFen.Unity.UMovieClipLayer)).transform.Translate(new Vector3(0f, 0f, -1f));
            }

            if( guiButton != null )
            {
                UMovieClipBase btnInstance = guiButton.GetComponent<UMovieClipBase>();
                btnInstance.transform.parent = m_gameObject.transform;
                btnInstance.transform.localPosition = Vector3.zero;
                btnInstance.Visible = true;
            }

            return guiButton;
        }

        /// <summary>
        /// A click reaches the popup only when the check passes; when it fails, or no up callback
        /// is set, the method still returns true.
        /// </summary>
        private bool OnBtnUp(object _param) // Click
        {
            bool retValue = true;
            if( OnBtnCheck( _param ) && m_CallBackBtnUp != null )
                retValue = m_CallBackBtnUp( _param );

            return retValue;
        }

        private bool OnBtnCheck( object obj )
        {
            bool retValue = false;
            if( m_CallBackBtnCheck != null )
            {
                retValue = m_CallBackBtnCheck( obj );
            }
            else
                retValue = true; // no check meanss allowed
            return retValue;
        }

        private bool OnBtnOver( object obj )
        {
            if( m_CallBackBtnOver != null )
                return m_CallBackBtnOver( obj );

            return true;
        }

        /// <summary>
        /// Disabling returns the button to the pool at once. Enabling an item that already holds a
        /// button refreshes it; enabling an item without one leaves creation to the next
        /// UpdateVisibility while the item lies in view.
        /// </summary>
        public void EnableBtn( bool _enable )
        {
            m_enable = _enable;
            if( !m_enable )
                ReleaseButton();
            else if( m_button != null )
            {
                UpdateBtnItemInfo();
            }
        }

        /// <summary>
        /// Sets the world x and y but keeps the current z, so the depth set by the parent layer is
        /// preserved.
        /// </summary>
        public void SetPosition( Vector2 _pos )
        {
            Vector3 vPos = m_gameObject.transform.position;
            vPos.x = _pos.x;
            vPos.y = _pos.y;
            m_gameObject.transform.position = vPos;
        }

        public bool IsSelectable()
        {
            return true;
        }

        /// <summary>
        /// A disabled item is never visible; an enabled one is visible while its anchor lies within
        /// the static limits, bounds included.
        /// </summary>
        public bool IsVisible()
        {
            bool bVisible = m_enable;
            if( bVisible )
            {
                Vector3 vPos = m_gameObject.transform.position;
                if( vPos.x < m_visibleLimitXMin || vPos.x > m_visibleLimitXMax
                    || vPos.y < m_visibleLimitYMin || vPos.y > m_visibleLimitYMax )
                {
                    bVisible = false;
                }
            }

            return bVisible;
        }

        public void Update()
        {
            UpdateVisibility();
        }

        // Called at each frame, clip is only created when visible
        public void UpdateVisibility()
        {
            if( IsVisible() )
                InitButton();
            else
                ReleaseButton();
        }

        /// <summary>
        /// Does nothing while a button is held, so calling it on every frame is cheap. If
        /// CreateButton returns null, UpdateBtnItemInfo returns early and the next frame tries
        /// again.
        /// </summary>
        public void InitButton()
        {
            if( m_button == null )
            {
                m_button = CreateButton();
                UpdateBtnItemInfo();
            }
        }

        /// <summary>
        /// Detaches the avatar from its current clip but keeps the cache, so UpdateBtnItemInfo can
        /// attach it again to whatever button the item holds next.
        /// </summary>
        public void ReleaseSnapshot()
        {

            if (m_avatarCache != null)
            {
                m_avatarCache.detachAvatar(null);
            }
        }

        /// <summary>
        /// A reused button still carries the param, avatar and roll names of its previous holder,
        /// so all of them are set again here. RollOutNoLock applies the chosen state at once, and
        /// the popup then sets the icons and reward text for this friend.
        /// </summary>
        protected void UpdateBtnItemInfo()
        {
            if( m_button == null )
                return;

            m_button.Param( this );

            if (m_avatarCache != null)
            {
                m_avatarCache.attachAvatar(m_button.GetMovieClip());
            }


            if( m_isSelected )
            {
                m_button.RollOverName = "on";
                m_button.RollOutName = "on";
            }
            else
            {
                m_button.RollOutName = "off";
                m_button.RollOverName = "rollover";
            }

            m_button.RollOutNoLock();

            m_PopupParent.UpdateDisplayItem( this );
        }

        /// <summary>
        /// Moves the button back to the item's parent, the scroll layer, so that Free on this item
        /// does not destroy it, then hides it and pools it.
        /// </summary>
        public void ReleaseButton()
        {
            ReleaseSnapshot();

            if( m_button != null )
            {
                m_button.transform.parent = m_gameObject.transform.parent;
                m_button.transform.localPosition = Vector3.zero;

                UMovieClipBase movieClipBtn = m_button.GetComponent<UMovieClipBase>();
                movieClipBtn.Visible = false;

                m_guiButtonList.Add( m_button );
                m_button = null;
            }
        }



        public GUIButton GetButton()
        {
            return m_button;
        }

        public bool IsSelected()
        {
            return m_isSelected;
        }

        /// <summary>
        /// Notifies the popup only on an actual change, so deselecting an item that is already
        /// unselected triggers no counter or gauge update.
        /// </summary>
        public void Select( bool _state )
        {
            if( m_isSelected != _state )
            {
                m_isSelected = _state;

                m_PopupParent.OnSelectionChange( this );
            }
        }

        /// <summary>
        /// Dereferences m_button, so it assumes the item currently holds a button, meaning it is
        /// enabled and in view.
        /// </summary>
        public void SimulateSelect( bool _state )
        {
            m_button.RollOut();
            Select( _state );
        }
    }
    private const string BTN_CLOSE = "btn_close";

    private const string BTN_INVITE = "btn_invite";
    private const string BTN_GIFT = "btn_gift";
    private const string BTN_ASK = "btn_ask";
    private const string BTN_INVITE_REWARD = "btn_invite_reward";
    private const string BTN_SELECT_ALL = "btn_select_all";
    private const string BTN_CAT_MPM = "btn_tab_mpm_friends";
    private const string BTN_CAT_FB = "btn_tab_fb_friends";
    private const string LAYER_FRIENDS = "layer_btn_askfriends";
    private const string LAYER_BTN_INVITE = "layer_btn_invite";
    private const string LAYER_BTN_ONE_GIFT = "layer_btn_gift";
    private const string LAYER_BTN_INVITE_REWARD = "layer_btn_invite_reward";
    private const string LAYER_BTN_GIFT = "layer_btn_gift_2";
    private const string LAYER_BTN_SELECT_ALL = "layer_btn_select_all";
    private const string LAYER_ICON_ADD = "layer_add_icon";
    private const string LAYER_ICON_XP = "layer_xp_icon";
    private const string LAYER_CATEGORY = "layer_friend_category";
    private const string LAYER_REWARD_GAUGE = "layer_reward_gauge";
    private const string LAYER_REWARD_DISPLAY_ITEM = "layer_txt_reward";
    private const string LAYER_BTN_ASK = "layer_btn_ask";
    private const string MC_FRIENDS_REWARD_GAUGE = "mc_reward_gauge";
    private const string MC_REWARD_BUTTON_TXT = "mc_nbr_reward_invite";
    private const string TXT_REWARD_BUTTON = "nbr_reward_invite";
    private const string TXT_REWARD_DISPLAY_ITEM = "txt_nbr_reward";
    private const string MC_TXT_FILTER = "txt_friend_search";
    private const string MC_TXT_DESC = "mc_txt_more_friends_popup";

    /// <summary>
    /// Each frame the gauge moves dt * 0.01 * 50, which is half its full range per second, so going
    /// from empty to full takes 2 seconds.
    /// </summary>
    private static readonly float GAUGE_ANIM_FRAME_PER_SECONDS = 50.0f;
    private static readonly int GAUGE_NB_FRAMES = 100;
    private static readonly float GAUGE_ANIM_FRAME_INCREMENT = 1.0f / GAUGE_NB_FRAMES;
    /// <summary>
    /// Selections needed to fill the gauge: the step per selection is 10 / 100 = 0.1.
    /// </summary>
    private static readonly int NB_MAX_INVITATIONS_FOR_MAX_GAUGE = 10;
    /// <summary>
    /// Fallback reward per selected friend, used when GetInviteGiftReward does not find a money
    /// gain.
    /// </summary>
    private static readonly int REWARD_PER_SELECTION = 1000;

    private string m_title = string.Empty;

    private UMovieClip m_currentMainClip = null;
    private UMovieClipLayer m_loadingLayer = null;

    private Vector3 m_originPos = Vector3.zero;
    /// <summary>
    /// m_allItemList holds every eligible friend. m_displayableItemList holds the items passing the
    /// mode and the text filter while ignoring the category tab. m_displayItemList holds the items
    /// laid out for the current tab, and Update refreshes only these.
    /// </summary>
    private List<sFBFriendData> m_friendList = null;
    private List<DisplayItem> m_allItemList = null;
    private List<DisplayItem> m_displayableItemList = null;
    private List<DisplayItem> m_displayItemList = null;

    private MODE m_mode = MODE.INVITATION;
    private OnSelectFriendResult m_callbackResult = null;
    private object m_callbackParam = null;

    private BUTTON m_buttonMode = BUTTON.INVITATION;

    /// <summary>
    /// Overwritten by the mode switch in InitPopupSelectFriend, so the caller's value is never
    /// used.
    /// </summary>
    private bool m_isMultiselection = true;
    private int m_maxRecipients = 50;

    /// <summary>
    /// World position of the first item slot, taken from the authored button; the margins are the
    /// steps between slots.
    /// </summary>
    private float m_xOri = 0;
    private float m_yOri = 0;
    private float m_zOri = 0;
    private float m_xMargin = 0;
    private float m_yMargin = 0;

    ScrollBar m_scroll = null;

    ScrollTouchArea m_scrollTouchArea = null;

    /// <summary>
    /// True while UpdateScrollArea lays items out, so Update skips scrolling and per-item updates
    /// until the layout ends.
    /// </summary>
    private bool m_isUpdating = false;

    protected List<PlayerModel> m_excludeList = null;

    /// <summary>
    /// Gauge fill values from 0 to 1: AnimateGauge moves m_curGaugeAnim toward m_destGaugeAnim.
    /// </summary>
    private float m_curGaugeAnim = 0.0f;
    private float m_destGaugeAnim = 0.0f;
    private float m_gaugeAnimInc = GAUGE_ANIM_FRAME_INCREMENT;

    private int m_selectionRewardInc = REWARD_PER_SELECTION;
    /// <summary>
    /// Chooses which confirm button layer InitPopup shows and which tag it wires to OnButtonValid.
    /// </summary>
    private enum BUTTON
    {
        INVITATION = 0,
        GIFT = 1,
        INVITATION_REWARD = 2,
        ASK = 3,
    }

    public enum MODE
    {
        INVITATION = 0,
        GIFT,
        LOVE_BOX,
        LOVE_BOX_ASK,
        SELECTION,
    }

    private InputField m_inputField = null;
    /// <summary>
    /// When set, this text replaces the "selected/max" counter that OnSelectionChange writes
    /// otherwise.
    /// </summary>
    private string m_infoString = null;


    private UMovieClipLayer m_scrollLayer = null;

    float m_BtnItemOriginY = 0f;
    float m_BtnItemOriginX = 0f;

    private enum CATEGORY
    {
        MPM = 0,
        FB,
    }

    private CATEGORY m_curCategory = CATEGORY.MPM;
    /// <summary>
    /// Indexed by (int)CATEGORY and sized by the count of enum names, so each category has one
    /// slot; a slot stays null where InitBtnCategory was not called.
    /// </summary>
    private GUIButton[] m_categoryButton = null;

    public PopupSelectFriend() : base(GUIManager.GUI_ELEM_TYPE.POPUP_SELECT_FRIEND)
    {
        m_allItemList = new List<DisplayItem>();
        m_displayableItemList = new List<DisplayItem>();
        m_displayItemList = new List<DisplayItem>();
        m_friendList = null;
        m_categoryButton = new GUIButton[System.Enum.GetNames(typeof(CATEGORY)).Length];
        m_curGaugeAnim = 0.0f;
        m_destGaugeAnim = 0.0f;
        m_selectionRewardInc = REWARD_PER_SELECTION;
        m_infoString = null;
    }

    /// <summary>
    /// InitPopup reads these fields, so they are all set before the asset load starts. The
    /// exclusion list is copied into a new list, so later changes to the caller's list have no
    /// effect.
    /// </summary>
    public void InitPopupSelectFriend( Transform _parent, MODE _mode, OnSelectFriendResult _callbackResult, object _callbackParam = null, string _title = null, string _info = null, bool _isMultiselection = true, int _maxRecipients = 50, List<PlayerModel> _excludeList = null)
    {
        name = "popup_get_friend_list";
        _typePopup = "popup_get_friend_list";

        this.transform.parent = _parent;
        this.transform.localPosition = Vector3.zero;

        m_isUpdating = false;
        m_mode = _mode;
        m_infoString = _info;

        m_isMultiselection = _isMultiselection;

        m_callbackResult = _callbackResult;
        m_callbackParam = _callbackParam;

        m_maxRecipients = _maxRecipients;

        m_excludeList = new List<PlayerModel>();
        if( _excludeList != null )
        {
            m_excludeList.AddRange( _excludeList );
        }

        // Values of 50 or less pass unchanged; with 0 or less, OnCheckState refuses every new
        // selection.
        if (m_maxRecipients > 50) // max fb limit
        {
            m_maxRecipients = 50;
        }

        // Selections needed for a full gauge divided by gauge frames: 10 / 100 = 0.1 of gauge per
        // selected friend.
        m_gaugeAnimInc = (float)NB_MAX_INVITATIONS_FOR_MAX_GAUGE / (float)GAUGE_NB_FRAMES;

        // Each mode fixes the confirm button and multiselection: GIFT allows a single pick, every
        // other mode allows many. INVITATION uses the reward button, and SELECTION uses the plain
        // invite button.
        switch( m_mode )
        {
            case MODE.GIFT:
                m_title = UTextManager.GetText("txt_title_select_friend");
                m_buttonMode = BUTTON.GIFT;
                m_isMultiselection = false;
                break;
            case MODE.INVITATION:
                m_title = UTextManager.GetText("txt_title_invite_friend");
                m_buttonMode = BUTTON.INVITATION_REWARD;
                m_isMultiselection = true;
                break;
            case MODE.LOVE_BOX:
                m_title = UTextManager.GetText("txt_title_select_friend");
                m_buttonMode = BUTTON.GIFT;
                m_isMultiselection = true;
                break;
            case MODE.LOVE_BOX_ASK:
                m_title = UTextManager.GetText("txt_title_ask_friend_energy");
                m_buttonMode = BUTTON.ASK;
                m_isMultiselection = true;
                break;
            case MODE.SELECTION:
                m_title = UTextManager.GetText("txt_title_select_friend");
                m_buttonMode = BUTTON.INVITATION;
                m_isMultiselection = true;
                break;
        }

        // A non-empty caller title replaces the mode's default title.
        if (!string.IsNullOrEmpty(_title))
        {
            m_title = _title;
        }

        // Read once here and used for each row's "+N" text and for the total on the reward button.
        m_selectionRewardInc = GetInviteGiftReward();

        LoadPopupAsset( "popup_game/", "INTERFACE_POPUP_GAME_mc_more_friends_popup", LoadMode.EmbeddedThenRemote );
    }

    /// <summary>
    /// Wires close, select-all and confirm, and sets the layers the mode needs. It hides the friend
    /// rows, then requests the friend list; the rows appear only after the list callback has run
    /// PreGenerate.
    /// </summary>
    protected override void InitPopup()
    {
        m_currentMainClip = guiMovieClip;

        m_currentMainClip.SetWrapMode(WrapMode.Once, true);

        GUIButton btn_close = (m_currentMainClip.FindByTag(BTN_CLOSE)).GetComponent<GUIButton>();
        btn_close.SetCallBack(guiType, OnButtonClose);

        GUIButton btnSelectAll = (m_currentMainClip.FindByTag(BTN_SELECT_ALL)).GetComponent<GUIButton>();
        btnSelectAll.SetCallBack(guiType, OnButtonSelectAll);
        btnSelectAll.LockState = "on";

        // Title
        Utils.SetClipText( m_currentMainClip, "mc_txt_title_more_friends", m_title );

        // At most one confirm layer is shown for any button mode; GIFT picks the single-gift or
        // the multi-gift layer depending on multiselection.
        Utils.SetClipLayerVisible( m_currentMainClip, LAYER_BTN_INVITE, m_buttonMode == BUTTON.INVITATION );
        Utils.SetClipLayerVisible( m_currentMainClip, LAYER_BTN_GIFT, m_buttonMode == BUTTON.GIFT && m_isMultiselection );
        Utils.SetClipLayerVisible( m_currentMainClip, LAYER_BTN_INVITE_REWARD, m_buttonMode == BUTTON.INVITATION_REWARD );
        Utils.SetClipLayerVisible( m_currentMainClip, LAYER_BTN_ONE_GIFT, m_buttonMode == BUTTON.GIFT && !m_isMultiselection );
        Utils.SetClipLayerVisible( m_currentMainClip, LAYER_BTN_ASK, m_buttonMode == BUTTON.ASK);

        string btnTag = string.Empty;
        switch( m_buttonMode )
        {
            case BUTTON.INVITATION: btnTag = BTN_INVITE; break;
            case BUTTON.GIFT: btnTag = BTN_GIFT; break;
            case BUTTON.INVITATION_REWARD: btnTag = BTN_INVITE_REWARD; break;
            case BUTTON.ASK: btnTag = BTN_ASK; break;
        }

        // Every clip carrying the chosen tag gets the confirm callback, so several instances of
        // the button all work.
        UMovieClipBase[] clips = m_currentMainClip.FindAllByTag( btnTag );
        if( clips != null && clips.Length > 0 )
        {
            foreach( UMovieClipBase clipbase in clips )
            {
                GUIButton button = clipbase.GetComponent<GUIButton>();
                button.SetCallBack( guiType, OnButtonValid );
                button.LockState = "on";
            }
        }

        m_currentMainClip.GetLayer( LAYER_BTN_SELECT_ALL ).Visible = m_isMultiselection;

        m_loadingLayer = (UMovieClipLayer) m_currentMainClip.GetLayer( "layer_loading" );
        if( m_loadingLayer != null )
        {
            UMovieClip loading = m_currentMainClip.FindByTag("mc_loading") as UMovieClip;
            loading.SetWrapMode(WrapMode.Loop, true);
        }

        // Stays hidden until PreGenerate makes it visible, and only when at least one item was
        // built.
        UMovieClipLayer layerFriends = (UMovieClipLayer) m_currentMainClip.GetLayer( LAYER_FRIENDS );
        layerFriends.Visible = false;

        if (m_mode == MODE.LOVE_BOX || m_mode == MODE.LOVE_BOX_ASK)
        {
            Utils.SetClipLayerVisible(m_currentMainClip, LAYER_CATEGORY, true);

            InitBtnCategory(BTN_CAT_MPM, CATEGORY.MPM);
            InitBtnCategory(BTN_CAT_FB, CATEGORY.FB);
        }
        else
        {
            Utils.SetClipLayerVisible(m_currentMainClip, LAYER_CATEGORY, false);
        }

        Utils.SetClipLayerVisible(m_currentMainClip, LAYER_REWARD_GAUGE, m_mode == MODE.INVITATION);

        // LOVE_BOX and LOVE_BOX_ASK set only the local-players flag, leaving the app-user flag at
        // its default of true.
        bool bOnlyLocalPlayers = false;
        bool bOnlyAppUserFriends = true;
        switch (m_mode)
        {
            case MODE.GIFT:
                {
                    bOnlyLocalPlayers = false;
                    bOnlyAppUserFriends = true;
                } break;

            case MODE.INVITATION:
                {
                    bOnlyLocalPlayers = false;
                    bOnlyAppUserFriends = false;
                } break;

            case MODE.LOVE_BOX:
            case MODE.LOVE_BOX_ASK:
                {
                    bOnlyLocalPlayers = true;
                } break;

            case MODE.SELECTION:
                {
                    bOnlyLocalPlayers = false;
                    bOnlyAppUserFriends = true;
                } break;
        }

        // Stops the gauge clip and shows a reward of 0 before any friend is selected.
        if (m_mode == MODE.INVITATION)
        {
            StopRewardAnimation();
            SetButtonRewardLabel(0);
        }

        if (!string.IsNullOrEmpty(m_infoString))
        {
            Utils.SetClipText(guiMovieClip, MC_TXT_DESC, m_infoString, Utils.TextFlag.Autofit | Utils.TextFlag.VerticalCenter);
        }

        MelviFen.Unity.UMovieClipBase inputFieldClip = guiMovieClip.FindByTag(MC_TXT_FILTER);
        if (inputFieldClip != null)
        {
            // Typed text is converted to upper case, which matches the upper-cased names that
            // IsDisplayItemMustBeVisible compares it with; each change lays the list out again.
            m_inputField = InputField.CreateComponent(gameObject, inputFieldClip.GetComponentInChildren<UMovieClipText>(), 20, false, null, OnFilterChange, null, InputField.CHARSET.ALL, InputField.CONVERT.TO_UPPER);
        }

        // Builds the items first, then lays them out; UpdateDisplay needs m_friendList, which
        // PreGenerate fills.
        CallBackGetFriends callbackFriends = ( List<sFBFriendData> _friendList, object _param ) =>
        {
            PreGenerate( _friendList );
            UpdateDisplay();
        };

        FacebookUtilSDK.GetFriendList(callbackFriends, null, bOnlyLocalPlayers, bOnlyAppUserFriends);
    }

    void OnFilterChange(string filter, object userParam)
    {
	    UpdateScrollArea();
    }

    /// <summary>
    /// Items are freed before ReleaseStatic, because Free destroys the buttons the items still
    /// hold, while ReleaseStatic destroys only the pooled ones.
    /// </summary>
    public override void ClosePopup()
    {
        base.ClosePopup();

        StopAllCoroutines();
        for( int i = 0; i < m_allItemList.Count; i++ )
            m_allItemList[i].Free();
        m_allItemList.Clear();
        DisplayItem.ReleaseStatic();
    }

    void UpdateDisplay()
    {
        if( m_loadingLayer != null && m_loadingLayer.Visible )
        {
            UMovieClip loading = m_currentMainClip.FindByTag("mc_loading") as UMovieClip;
            if (loading != null)
            {
                loading.SetWrapMode(WrapMode.Loop, true);
            }
        }

        // If no friends, we leave the loading screen as it is
        if( m_friendList == null )
            return;

        if( m_loadingLayer != null )
            m_loadingLayer.Visible = false;

        // Forced, so the layout runs even though m_curCategory already starts as MPM.
        SetCategory(CATEGORY.MPM, true);
    }

    void UpdateScrollArea()
    {
        // Passing 1 as the per-line count makes every item start a new line, so each one moves by
        // (150, 0). Example: items 0, 1 and 2 land at m_xOri, m_xOri + 150 and m_xOri + 300.
        UpdateScrollArea(1, NB_COLUMN, new Vector3(0, - m_yMargin), new Vector3(m_xMargin, 0));
    }

    /// <summary>
    /// Copies the list, takes the slot origin from the authored button and hides the authored
    /// buttons. It sets the DisplayItem statics before any item is built, because the constructor
    /// depends on them. It then builds the items and creates the scrollbar and the touch area.
    /// </summary>
    void PreGenerate( List<sFBFriendData> _friendList )
    {
        // Copied so that later changes to the list passed in do not affect the popup.
        m_friendList = new List<sFBFriendData>();
        m_friendList.AddRange( _friendList );

        UMovieClipBase mcRef = m_currentMainClip.FindByTag( "btn_buddy_01" );
        m_xMargin = BTN_FRIEND_WIDTH;
        m_yMargin = 0;
        m_xOri = mcRef.transform.position.x;
        m_yOri = mcRef.transform.position.y;
        m_zOri = mcRef.transform.position.z;

        UMovieClipBase btnPrototype = guiMovieClip.FindByTag("btn_buddy_01");
        if( btnPrototype == null )
        {
            Debug.LogError("Button not found : 'btn_item_shop'");
            return;
        }

        m_scrollLayer = ( ( UMovieClipLayer )guiMovieClip.GetLayer( LAYER_FRIENDS ) );
        // The authored buttons in the layer are only templates, so they are hidden; only pooled
        // clones are shown.
        GUIButton[] listButtonChildren = m_scrollLayer.GetComponentsInChildren<GUIButton>(true);
        foreach( GUIButton btn in listButtonChildren )
        {
            btn.Visible = false;
        }

        m_BtnItemOriginX = btnPrototype.transform.position.x;
        m_BtnItemOriginY = btnPrototype.transform.position.y;
        Rect scissors = new Rect( SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT );

        DisplayItem.SetPopupParent( this );
        DisplayItem.SetBtnParent( m_scrollLayer.transform );
        DisplayItem.SetMCBtnPrototype( btnPrototype );
        DisplayItem.SetCallBackBtnUp( OnActionClick );
        DisplayItem.SetCallBackBtnCheck( OnCheckState );

        // The limits use the scissor rectangle converted to world space, because SetPosition and
        // IsVisible work in world coordinates.
        DisplayItem.SetVisibleLimit( m_BtnItemOriginX, m_BtnItemOriginY, BTN_FRIEND_WIDTH, BTN_FRIEND_HEIGHT, LocalToWorldRect( new Rect( SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT ) ) );
        m_allItemList.Clear();
        m_displayableItemList.Clear();
        m_displayItemList.Clear();

        int idx = 0;
        // A friend is skipped when no PlayerModel exists for its id, when the model says it cannot
        // be invited, or when it is in the exclusion list, matched by List.Contains.
        foreach( sFBFriendData friendData in m_friendList )
        {
            PlayerModel playerModel = Main.Instance.Player.GetAnyFacebookFriend( friendData.fbID );
            if (playerModel==null)
            {
                continue;
            }
            if( !playerModel.IsFriendCanBeInvited() )
                continue;
            if (m_excludeList.Contains(playerModel))
            {
                continue;
            }
            DisplayItem item = new DisplayItem( btnPrototype as UMovieClip, friendData, playerModel );
            m_allItemList.Add( item );
        }

        // Unscrolled local position of the layer; MoveLayers adds the scroll offset to its x.
        m_originPos = ( ( UMovieClipLayer )guiMovieClip.GetLayer( LAYER_FRIENDS ) ).gameObject.transform.localPosition;
        m_scrollLayer.Visible = m_allItemList.Count > 0;
        Utils.SetLayerRecursively( m_scrollLayer.gameObject, 18 );
        InitScissor( SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT );

        {
            m_scroll = new ScrollBar( guiMovieClip, guiType, "scrollbar", "btn_arrow_up", "btn_arrow_down", "slider", 0, 0, 0, OnCallBackScroll, true, 0.5f );
            m_scrollTouchArea = ScrollTouchArea.Create( m_scrollLayer.gameObject, scissors, false, MoveLayers, -0.5f );
        }
    }

    /// <summary>
    /// Recomputes which items are shown and where, then resizes the scroll ranges. The layer is
    /// moved back to its unscrolled origin first, because item positions are set in world space;
    /// the earlier scroll position is then handed back to the touch area.
    /// </summary>
    void UpdateScrollArea( int iLineItemVisibleCount, int iScrollItemVisibleCount,
                           Vector3 vItemLineNext, Vector3 vItemScrollNext )
    {
        if( m_scroll == null )
            return;
        m_isUpdating = true;

        int iScrollPosX = m_scroll.GetCurrentScrollPos();
        
        MoveLayers( 0 );

        int iVisibleObject = 0;

        Vector3 vPos = new Vector3( m_xOri, m_yOri, m_zOri );
        Vector3 vHead = vPos;

        // Detaching every avatar first lets each item that stays enabled attach its avatar again
        // in UpdateBtnItemInfo.
        foreach( DisplayItem item in m_allItemList )
        {
            item.ReleaseSnapshot();
        }

        int iCurRow = 0;
        int iCurColumn = 0;

        m_displayableItemList.Clear();
        m_displayItemList.Clear();
        foreach( DisplayItem item in m_allItemList )
        {
            // The displayable pass ignores the category tab in the love box modes; select-all and
            // the maximum count use that list.
            bool bDisplayable = IsDisplayItemMustBeVisible( item, true );
            bool bVisible = IsDisplayItemMustBeVisible( item );

            if( bDisplayable ) m_displayableItemList.Add( item );

            // Items that are no longer shown return their buttons to the pool here.
            item.EnableBtn( bVisible );

            if( bVisible )
            {
                item.SetPosition( vHead );
                m_displayItemList.Add( item );

                ++iCurColumn;
                vHead += vItemLineNext;
                if( iCurColumn >= iLineItemVisibleCount )
                {
                    iCurColumn = 0;
                    ++iCurRow;

                    vPos += vItemScrollNext;
                    vHead = vPos;
                }

                ++iVisibleObject;
            }
        }

        // The step along the scroll axis: 150 for the horizontal layout.
        float zoneScroll = Mathf.Abs( ( vItemScrollNext.x != 0 ) ? vItemScrollNext.x : vItemScrollNext.y );
        if( m_scrollTouchArea != null )
        {
            // Since each item starts a new line, iCurColumn is back at 0 after each one, and the
            // size is 10 + n * 150. Example: 8 items give 1210.
            m_scrollTouchArea.SetSize( SCROLL_MARGIN + ( iVisibleObject + ( ( iCurColumn > 0 ) ? 1 : 0 ) ) * zoneScroll );
            m_scrollTouchArea.SetPos( iScrollPosX );
        }

        // Rounds the item count up to whole lines, then subtracts the lines visible at once.
        // Example: 8 items give 8 - 5 = 3 lines, a range of 450 and a step of 75; 5 items or fewer
        // give a range of 0.
        iVisibleObject = ( ( iVisibleObject + iLineItemVisibleCount - 1 ) / iLineItemVisibleCount );
        iVisibleObject -= iScrollItemVisibleCount;
        if( iVisibleObject < 0 )
            iVisibleObject = 0;
        m_scroll.SetNbElems( 0, ( int )( iVisibleObject * zoneScroll ), ( int )( zoneScroll/2 ) );
		m_isUpdating = false;
        
        m_scroll.Show(0);

    }

    bool OnClickItem( object _obj )
    {
        return true;
    }

    bool OnOverItem( object obj )
    {
        return true;
    }

    /// <summary>
    /// App users get the XP icon and no reward text; other friends get the add icon and a "+N"
    /// reward, e.g. "+1000". It dereferences the button, so it runs only from UpdateBtnItemInfo,
    /// after a button is held.
    /// </summary>
    void UpdateDisplayItem( DisplayItem _displayItem )
    {
        bool isApp = _displayItem.m_friendData.isAppUser;
        ((UMovieClipLayer) _displayItem.GetButton().GetMovieClip().GetLayer(LAYER_ICON_XP)).Visible = isApp;
        ((UMovieClipLayer) _displayItem.GetButton().GetMovieClip().GetLayer(LAYER_ICON_ADD)).Visible = !isApp;

        if (!isApp)
        {
            Utils.SetClipText(_displayItem.GetButton().GetMovieClip(), TXT_REWARD_DISPLAY_ITEM, "+" + m_selectionRewardInc.ToString());
        }
        else
        {
            Utils.SetClipLayerVisible(_displayItem.GetButton().GetMovieClip(), LAYER_REWARD_DISPLAY_ITEM, false);
        }
    }

    /// <summary>
    /// GIFT and SELECTION keep app users and INVITATION keeps the others. The love box modes need
    /// IsCanSendFreeGift, then split by tab into app users (MPM) and others (FB), unless
    /// discardPanel ignores the tab. A non-empty search text must then be contained in the
    /// upper-cased name.
    /// </summary>
    private bool IsDisplayItemMustBeVisible( DisplayItem displayItem, bool discardPanel = false )
    {
        const bool IS_APP_USER = true;

        bool retValue = false;

        switch( m_mode )
        {
            case MODE.GIFT:
                retValue = displayItem.GetFriendData().isAppUser == IS_APP_USER;
                break;

            case MODE.INVITATION:
                retValue = displayItem.GetFriendData().isAppUser != IS_APP_USER;
                break;

            case MODE.LOVE_BOX:
            case MODE.LOVE_BOX_ASK:
                {
                    if (displayItem.GetPlayerModel().IsCanSendFreeGift())
                    {
                        if (discardPanel == true)
                        {
                            retValue = true;
                        }
                        else if (m_curCategory == CATEGORY.MPM)
                        {
                            retValue = displayItem.GetFriendData().isAppUser == IS_APP_USER;
                        }
                        else
                        {
                            retValue = displayItem.GetFriendData().isAppUser != IS_APP_USER;
                        }
                    }
                }
                break;

            case MODE.SELECTION:
                retValue = displayItem.GetFriendData().isAppUser == IS_APP_USER;
                break;

            // Not reached by any current MODE value; it logs the mode, and the item stays hidden.
            default:
                Log.Warn("Unknown mode : " + m_mode.ToString());
                break;
        }

        // Check validity w/ filter-search
        if (retValue == true
            && m_inputField != null
            && !string.IsNullOrEmpty(m_inputField.GetText()))
        {
            string filter = m_inputField.GetText();
            string friendName = displayItem.GetFriendData().name.ToUpper();
            retValue = friendName.Contains(filter);
        }

        return retValue;
    }

    /// <summary>
    /// The gauge animates even while another popup is on top; scrolling and per-item updates run
    /// only while this popup is current and no layout is in progress.
    /// </summary>
    void Update()
    {
        if (m_mode == MODE.INVITATION)
        {
            AnimateGauge(Time.deltaTime);
        }

        if (PopupManager.instance.currentPopup != this)
        {
            return;
        }

        if( m_isUpdating )
            return;

        if( m_scroll != null
            && Main.Instance.cursor.isMouseOnScreen
            && !Main.Instance.isCameraInputLocked )
        {
            float mouseScroll = Input.GetAxis("Mouse ScrollWheel");
            if( mouseScroll != 0 )
            {
                // Half of one scroll step, at least 1; a negative wheel value, scrolling down,
                // moves forward. Example: a step of 75 scrolls 37.
                int increment = System.Math.Max(1, m_scroll.getScrollIncrement() / 2);
                m_scroll.doScroll( (mouseScroll < 0) ? increment : -increment );
            }
        }

        // Only the laid-out items are checked, so the items of the other tab never take a button.
        foreach( DisplayItem item in m_displayItemList )
            item.Update();
    }

    /// <summary>
    /// Deselects every item, which notifies the popup only for the ones that were selected, and
    /// sets the gauge target to empty.
    /// </summary>
    void RemoveSelection()
    {
        for( int i = 0; i < m_allItemList.Count; i++ )
        {
            DisplayItem item = m_allItemList[i];
            item.Select( false );
        }

        SetRewardGauge(0.0f);
    }

    /// <summary>
    /// Refreshes the roll state of each item that holds a button; the rest get theirs in
    /// UpdateBtnItemInfo when they come into view.
    /// </summary>
    void UpdateSelection()
    {
        for( int i = 0; i < m_allItemList.Count; i++ )
        {
            DisplayItem item = m_allItemList[ i ];
            GUIButton btn = item.GetButton();
            if( btn == null )
                continue;
            if( item.IsSelected() )
            {
                btn.RollOverName = "on";
                btn.RollOutName = "on";
            }
            else
            {
                btn.RollOutName = "off";
                btn.RollOverName = "rollover";
            }

            btn.RollOut();
        }
    }

    /// <summary>
    /// Follows m_allItemList order and includes selected items hidden by the filter or by the tab.
    /// </summary>
    private List<sFBFriendData> GetSelectionList()
    {
        List<sFBFriendData> selection = new List<sFBFriendData>();
        for( int i = 0; i < m_allItemList.Count; i++ )
        {
            if( m_allItemList[ i ].IsSelected() == false )
                continue;

            selection.Add( m_allItemList[ i ].GetFriendData() );
        }

        return selection;
    }

    void OnChangeCategory()
    {
        UpdateScrollArea();
    }

    private bool OnCallBackScroll( object param )
    {
        // The scrollbar passes its position as a boxed int, which becomes the layer's x offset.
        int _iPosX = (int)param;
        MoveLayers( _iPosX );

        return true;
    }

    /// <summary>
    /// The button is stored at its category index so SetCategory can toggle it; the param is the
    /// category, which OnButtonCategory reads back.
    /// </summary>
    private void InitBtnCategory(string _buttonName, CATEGORY _category)
    {
        GUIButton btn = (m_currentMainClip.FindByTag(_buttonName)).GetComponent<GUIButton>();
        if (btn != null)
        {
            btn.SetCallBack(guiType, OnButtonCategory);
            btn.Param(_category);
            btn.LockState = "on";
            btn.togglable = true;
            btn.ToggleOff();
        }

        m_categoryButton[(int) _category] = btn;
    }

    private bool OnButtonCategory(object param)
    {
        // A boxed enum can be unboxed to its underlying int, which is then cast back to CATEGORY.
        CATEGORY category = (CATEGORY)(int)param;

        SetCategory(category);

        return true;
    }

    /// <summary>
    /// Sets the tab toggles, then relays out when the category changes or the call is forced. In a
    /// forced call only the tab of m_curCategory as it was before the change is toggled on, e.g.
    /// MPM on the first layout; in an unforced call every tab is toggled off here.
    /// </summary>
    private void SetCategory(CATEGORY _category, bool _force = false)
    {
        // Toggle buttons
        for( int i = 0; i < m_categoryButton.Length; i++ )
        {
            if (m_categoryButton[i] == null)
            {
                continue;
            }

            if (i == (int)m_curCategory && _force)
            {
                m_categoryButton[i].ToggleOn();
            }
            else
            {
                m_categoryButton[i].ToggleOff();
            }
        }

        if (m_curCategory == _category && !_force)
        {
            return;
        }

        m_curCategory = _category;

        OnChangeCategory();
    }

    /// <summary>
    /// Reached only after OnCheckState passed. In single-selection mode everything is cleared
    /// first, so at most one friend is ever selected; the click then toggles this item.
    /// </summary>
    private bool OnActionClick( object param )
    {
        DisplayItem item = (DisplayItem)param;

        if( !m_isMultiselection )
        {
            RemoveSelection();
        }

        item.Select( !item.IsSelected() );
        UpdateSelection();

        return true;
    }

    /// <summary>
    /// A selected item can always be clicked so it can be deselected; an unselected one only while
    /// fewer than m_maxRecipients are selected, e.g. with a limit of 50 the 51st click is refused.
    /// </summary>
    private bool OnCheckState( object param )
    {
        DisplayItem item = ( DisplayItem )param;

        if( item.IsSelected() )
            return true;

        return GetSelectionCount() < m_maxRecipients;
    }

    private int GetSelectionCount()
    {
        int count = 0;
        for( int i = 0; i < m_allItemList.Count; i++ )
        {
            if( m_allItemList[i].IsSelected() == false )
                continue;
            count++;
        }

        return count;
    }

    /// <summary>
    /// The love box modes count every built item, whatever the tab; the other modes count only
    /// items passing the mode and the filter. Both are capped at m_maxRecipients.
    /// </summary>
    private int GetMaxSelected()
    {
        if (m_mode == MODE.LOVE_BOX || m_mode == MODE.LOVE_BOX_ASK)
        {
            return System.Math.Min(m_allItemList.Count, m_maxRecipients);
        }

        return System.Math.Min(m_displayableItemList.Count, m_maxRecipients);
    }

    /// <summary>
    /// If the selection count equals the maximum, everything in the displayable list is deselected;
    /// otherwise its first max items are selected and the rest deselected. Example: 7 displayable
    /// items, a maximum of 5 and 2 selected gives items 0 to 4 selected and items 5 and 6
    /// deselected.
    /// </summary>
    private bool OnButtonSelectAll( object param )
    {
        int maxSelected = GetMaxSelected();
        bool state = true;
        if( GetSelectionCount() == maxSelected)
        {
            state = false;
        }

        for( int i = 0; i < m_displayableItemList.Count; i++ )
        {
            if( i < maxSelected )
                m_displayableItemList[i].Select( state );
            else
                m_displayableItemList[i].Select( false );
        }

        UpdateSelection();

        return true;
    }

    /// <summary>
    /// Closes first, then reports a null selection to the caller; in invitation mode it also sends
    /// a "Cancel" tracking event.
    /// </summary>
    private bool OnButtonClose( object param )
    {
        ClosePopup();

        if (m_mode == MODE.INVITATION)
        {
             HoneyTracksUtil.UIInviteFriend("Cancel");
        }

        if( m_callbackResult != null )
            m_callbackResult( null, m_callbackParam );
        return true;
    }

    private bool OnButtonValid( object param )
    {
        // The selection must be read before ClosePopup, which frees and clears m_allItemList; read
        // afterwards it would be empty.
        List<sFBFriendData> selection = GetSelectionList();
        ClosePopup();
        if( m_callbackResult != null )
            m_callbackResult( selection, m_callbackParam );

        return true;
    }

    /// <summary>
    /// The argument offsets the layer's x from its unscrolled origin; y and z are left unchanged.
    /// </summary>
    void MoveLayers( float _dy)
    {
        UMovieClipLayer layerFriends = (UMovieClipLayer) m_currentMainClip.GetLayer( LAYER_FRIENDS );
        Vector3 layerFriendsPos = new Vector3(layerFriends.gameObject.transform.localPosition.x, layerFriends.gameObject.transform.localPosition.y, layerFriends.gameObject.transform.localPosition.z);
        layerFriendsPos.x = m_originPos.x + _dy;
        layerFriends.gameObject.transform.localPosition = layerFriendsPos;
    }

    public override void ShowScrollArea( bool _visible )
    {
        UMovieClipLayer layerFriends = (UMovieClipLayer) m_currentMainClip.GetLayer( LAYER_FRIENDS );
        if (layerFriends != null)
        {
            layerFriends.Visible = _visible;
        }
    }

    void SetButtonRewardLabel( int _value )
    {
        UMovieClip mcGauge = guiMovieClip.FindByTag( MC_REWARD_BUTTON_TXT ) as UMovieClip;
        Utils.SetClipText(mcGauge, TXT_REWARD_BUTTON, _value.ToString());
    }

    /// <summary>
    /// In invitation mode the label shows count * reward and the gauge target is count * 0.1, e.g.
    /// 3 selected with a reward of 1000 shows 3000 and targets 0.3. Without an info string the
    /// description shows "selected/max".
    /// </summary>
    public void OnSelectionChange( DisplayItem _item )
    {
        if (m_mode == MODE.INVITATION)
        {
            int sel = GetSelectionCount();
            SetButtonRewardLabel(sel*m_selectionRewardInc);
            SetRewardGauge(sel*m_gaugeAnimInc);
        }

        if (string.IsNullOrEmpty(m_infoString))
        {
            Utils.SetClipText(guiMovieClip, MC_TXT_DESC, string.Empty + GetSelectionCount() + "/" + GetMaxSelected(), Utils.TextFlag.Autofit );
        }
    }

    void StopRewardAnimation()
    {
        UMovieClip mcGauge = guiMovieClip.FindByTag( MC_FRIENDS_REWARD_GAUGE ) as UMovieClip;
        if (mcGauge != null)
        {
            mcGauge.Stop(true);
        }
    }

    // Animated gauge functions
    void SetRewardGauge(float _percent)
    {
        // Clamped so extra selections cannot overfill the gauge, e.g. 12 * 0.1 = 1.2 becomes 1.
        m_destGaugeAnim = Mathf.Clamp01(_percent);
    }

    /// <summary>
    /// Moves the current value toward the target at 0.5 per second and clamps any overshoot, e.g. a
    /// frame of 0.02 s moves it 0.01. The clip is touched only while the value is moving.
    /// </summary>
    void AnimateGauge( float _dt )
    {
        if (m_curGaugeAnim != m_destGaugeAnim)
        {
            if( m_curGaugeAnim < m_destGaugeAnim )
            {
                m_curGaugeAnim += _dt * GAUGE_ANIM_FRAME_INCREMENT * GAUGE_ANIM_FRAME_PER_SECONDS;
                if( m_curGaugeAnim > m_destGaugeAnim )
                {
                    m_curGaugeAnim = m_destGaugeAnim;
                }
            }
            else
            {
                m_curGaugeAnim -= _dt * GAUGE_ANIM_FRAME_INCREMENT * GAUGE_ANIM_FRAME_PER_SECONDS;
                if( m_curGaugeAnim < m_destGaugeAnim )
                {
                    m_curGaugeAnim = m_destGaugeAnim;
                }
            }

            SetMCGaugeAnimation(m_curGaugeAnim);
        }
    }

    void SetMCGaugeAnimation( float _percent )
    {
        if( guiMovieClip == null )
            return;

        UMovieClip mcGauge = guiMovieClip.FindByTag( MC_FRIENDS_REWARD_GAUGE ) as UMovieClip;
        if (mcGauge != null)
        {
            // The gauge clip is driven by normalized animation time, so a fill of 0.3 shows the
            // clip at 30 percent of its length.
            float ratio = Mathf.Clamp01(_percent);
            mcGauge.SetAnimationTime(ratio);
        }
    }

    int GetInviteGiftReward()
    {
        // Uses the item's gain value only when the type checks match a money gain; otherwise it
        // falls back to REWARD_PER_SELECTION.
        ItemModel item = ItemModel.GetItemModel(1234);
        if (item.itemTypeId == 400 && item.TypeGift == CharacterConstants.TYPE_GAINS.MONEY)
        {
            return item.GainValue;
        }
        return REWARD_PER_SELECTION;
    }
}
