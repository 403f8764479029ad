/*
 * Shows the player's mailbox as a popup. One row is built for each mail by cloning a template
 * clip, and the rows are filtered by category tab and stacked in a scrolled layer.
 * InitPopupMailBox stores the player model and loads the popup asset. InitPopup then wires the
 * buttons, builds the rows, writes the count text and forces the ALL tab. UpdateScrollArea is the
 * shared reflow step: tab changes, deletions, removals after use and promo-code refreshes all end
 * there. The static instance lets Facebook updates reach the open popup, and the m_isUpdating flag
 * keeps mouse-wheel input out during a reflow.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelviFen.Unity;

public class PopupMailBox : PopupBase
{
	// Visibles on screen (panels)
	private const int NB_ROWS_VISIBLE = 4;
	/// <summary>
	/// Vertical step between stacked rows. It is also the unit for the touch-scroll length and for
	/// the scrollbar range and increment.
	/// </summary>
	private const float PANEL_MAIL_HEIGHT = 105f;
	private const float PANEL_MAIL_MARGIN = 0f;
	/// <summary>
	/// Extra length added to the touch-scroll area beyond the visible rows' total height.
	/// </summary>
	private const int MARGIN_TOUCH_SCROLL_END = 15;

	private const bool SCROLL_TOUCH = true;

	// The scissor area on which the scroll appears unmasked.
	private const float SCISSOR_X = -460f;
	/// <summary>
	/// The same rectangle feeds InitScissor and the touch area, so drag input matches the unmasked
	/// region.
	/// </summary>
	private const float SCISSOR_Y = -175f;
	private const float SCISSOR_WIDTH = 920f;
	private const float SCISSOR_HEIGHT = 375f;

	/// <summary>
	/// Possible categories (tabs)
	/// </summary>
	public enum MAIL_CATEGORY
	{
		/// <summary>
		/// Values are used as indices into m_tabBtnMailCategory, so their order matters. COUNT only
		/// sizes that array and is skipped as a tab.
		/// </summary>
		ALL = 0,
		ITEM,
		ENERGY,
		FOOD,
		COUNT
	}

	#region popup mclip content

	private const string POPUP_NAME = "MailBox";

	public const string BTN_CLOSE = "btn_close";
	public const string BTN_SELECT_ALL = "btn_select_all";
	public const string BTN_DELETE = "btn_delete";
	public const string BTN_PROMOCODE = "btn_promocode";

	// Category buttons (tabs)
	public const string BTN_CATEGORY_ALL = "btn_tab_all";
	public const string BTN_CATEGORY_ITEM = "btn_tab_item";
	public const string BTN_CATEGORY_ENERGY = "btn_tab_energy";
	public const string BTN_CATEGORY_FOOD = "btn_tab_food";

	/// <summary>
	/// Tag of the template row. It is cloned into a prototype, and the prototype is cloned once per
	/// mail.
	/// </summary>
	public const string BTN_MAIL = "mc_mailbox_message";

	private const string TXT_MAIL_COUNT = "mc_txt_nbr_message";
	private const string TXT_BOX_FULL = "mc_txt_warning_mailbox";

	/// <summary>
	/// Parent layer of every cloned row. Scrolling moves this layer vertically rather than the rows
	/// themselves.
	/// </summary>
	private const string TAG_LAYER_SCROLL_ROOT = "layer_next_messages";
	private const string TAG_LAYER_PROTOTYPE = "layer_messages";
	private const string TAG_LAYER_WARNING = "layer_txt";

	#endregion popup mclip content

	/// <summary>
	/// Registers the static instance and hands this popup to PanelMail. The tab array is sized by
	/// COUNT so a category casts directly to its slot.
	/// </summary>
	public PopupMailBox() : base(GUIManager.GUI_ELEM_TYPE.POPUP_MAIL_BOX)
	{
		m_instance = this;
		_typePopup = "popup_mail_box";
		PanelMail.SetPopupMailBox(this);

		m_tabBtnMailCategory = new GUIButton[(int)MAIL_CATEGORY.COUNT];
		m_allMailInfoList = new List<MailInfo>();
		m_panelMailList = new List<PanelMail>();
		m_isUpdating = false;
	}

	/// <summary>
	/// Static entry point for player-info updates. It does nothing while no mailbox popup instance
	/// is set.
	/// </summary>
	public static void OnFacebookUpdatePlayerInfo(string facebookId, string name)
	{
		if (m_instance != null)
		{
			m_instance.OnUpdatePlayerInfo(facebookId, name);
		}
	}

	/// <summary>
	/// Sets the Main flag and the player model before the asset load, because InitMails reads
	/// m_PlayerInfo.
	/// </summary>
	public void InitPopupMailBox(Transform parent, PlayerModel playerInfo)
	{
		this.gameObject.name = "popup_mail_box";
		this.gameObject.transform.parent = parent;
		this.gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;
		m_isUpdating = false;
		m_PlayerInfo = playerInfo;
		Main.m_isPopupMailOpened = true;

		LoadPopupAsset("popup_game/", "INTERFACE_POPUP_GAME_mc_mailbox_popup", PopupBase.LoadMode.EmbeddedThenRemote);
	}

	/// <summary>
	/// Buttons come first so SetMailCategory finds the tabs, and rows come before UpdateTxt because
	/// the count is taken from the row list. The category field already defaults to ALL, so without
	/// the force flag SetMailCategory would return before laying out.
	/// </summary>
	protected override void InitPopup()
	{
		m_isUpdating = false;
		InitButtons();
		InitMails();
		UpdateTxt();

		SetMailCategory(MAIL_CATEGORY.ALL, true);
	}

	private void InitMails()
	{
		// Recomputes the player's mail infos before fetching them, then rebuilds every row from
		// the fresh list.
		m_PlayerInfo.ComputeMailInfos();
		m_allMailInfoList = m_PlayerInfo.GetAllMailInfos();
		PreGenerateAllMailPanels();
	}

	/// <summary>
	/// Destroys the row objects and empties the row list. The MailInfo list is left unchanged.
	/// </summary>
	private void FreeMails()
	{
		if (m_panelMailList != null)
		{
			foreach (PanelMail panelMail in m_panelMailList)
			{
				panelMail.DestroyPanelMail();
			}
			m_panelMailList.Clear();
		}
	}

	/// <summary>
	/// Rows are destroyed while the popup is still set up, then the static instance is cleared so
	/// Facebook updates stop reaching this popup.
	/// </summary>
	public override void ClosePopup()
	{
		FreeMails();

		m_instance = null;
		base.ClosePopup();
	}

	/// <summary>
	/// Loads one preview per frame. Count is re-read on every pass, so rows deleted while this runs
	/// are not visited.
	/// </summary>
	private IEnumerator LoadPreviewsOnTheFly()
	{
		for (int i = 0; i < m_panelMailList.Count; ++i)
		{
			m_panelMailList[i].LoadPreviewOnTheFly();
			yield return null;
		}
	}

	/// <summary>
	/// Reloads a single row's preview on the next frame step, used after a love box is opened.
	/// </summary>
	private IEnumerator ReLoadPreviewsOnTheFly(PanelMail _panelMail)
	{
		if (null != _panelMail)
		{
			_panelMail.LoadPreviewOnTheFly();
			yield return null;
		}
	}

	/// <summary>
	/// The template is copied once into a prototype parented to the popup clip, and PanelMail
	/// receives that prototype. Each mail then gets its own clone under the scroll-root layer.
	/// </summary>
	private void PreGenerateAllMailPanels()
	{
		UMovieClipBase mailTemplate = guiMovieClip.FindByTag(BTN_MAIL);
		if (mailTemplate == null)
		{
			Debug.LogError("Button not found : '" + BTN_MAIL + "'");
			return;
		}
		UMovieClipBase mailProto = Instantiate(mailTemplate) as UMovieClipBase;
		mailProto.transform.parent = guiMovieClip.transform;

		PanelMail.InitBarPrototype(mailProto);

		UMovieClipLayer layerScrollRoot = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
		// The template's position is recorded as the position of the first row in
		// UpdateScrollArea.
		m_xBtn = mailTemplate.transform.position.x;
		m_yBtn = mailTemplate.transform.position.y;
		m_zBtn = mailTemplate.transform.position.z;

		// Clears earlier rows so a rebuild from the promo-code path does not duplicate them.
		FreeMails();

		// Pre-compute the list of all panels (on scene start)
		for (int i = 0; i < m_allMailInfoList.Count; ++i)
		{
			UMovieClipBase mailInstance = Instantiate(mailProto) as UMovieClipBase;
			// Names are 1-based: the second mail becomes "mc_mailbox_message_2".
			mailInstance.name = BTN_MAIL + "_" + (i + 1);
			mailInstance.transform.parent = layerScrollRoot.transform;
			MailInfo mailInfo = m_allMailInfoList[i];
			PanelMail panelMail = new PanelMail(mailInfo, mailInstance);
			m_panelMailList.Add(panelMail);
		}
		StartCoroutine(LoadPreviewsOnTheFly());

		UMovieClipLayer mailLayerProto = guiMovieClip.GetLayer(TAG_LAYER_PROTOTYPE);
		mailLayerProto.Visible = false;

		// Rest height of the scroll root, which MoveLayers offsets from.
		m_originPosY = layerScrollRoot.gameObject.transform.localPosition.y;

		// An empty mailbox hides the whole row layer.
		layerScrollRoot.Visible = (m_allMailInfoList.Count > 0);

		Utils.SetLayerRecursively(layerScrollRoot.gameObject, 18);

		InitScissor(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);

		m_scroll = new ScrollBar(guiMovieClip, guiType, "scrollbar", "btn_arrow_up", "btn_arrow_down", "slider",
			0, 0, 50, new CallBackBtnMethod(OnCallBackScroll), true, 0.5f);

		Rect scissorRect = new Rect(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);
		// Touch drags call MoveLayers directly, bypassing the scrollbar callback.
		m_scrollTouchArea = ScrollTouchArea.Create(layerScrollRoot.gameObject, scissorRect, SCROLL_TOUCH, MoveLayers, -0.5f);
	}

	/// <summary>
	/// Enables each of our buttons to receive click events.
	/// </summary>
	private void InitButtons()
	{
		// Buttons are matched by name and any others are ignored. A missing tab leaves a null
		// slot, which SetMailCategory skips.
		GUIButton[] buttons = guiMovieClip.GetComponentsInChildren<GUIButton>();
		foreach (GUIButton btn in buttons)
		{
			switch (btn.buttonName)
			{
			case BTN_CATEGORY_ALL:
				InitBtnMailType(btn, MAIL_CATEGORY.ALL);
				break;
			case BTN_CATEGORY_ITEM:
				InitBtnMailType(btn, MAIL_CATEGORY.ITEM);
				break;
			case BTN_CATEGORY_ENERGY:
				InitBtnMailType(btn, MAIL_CATEGORY.ENERGY);
				break;
			case BTN_CATEGORY_FOOD:
				InitBtnMailType(btn, MAIL_CATEGORY.FOOD);
				break;
			case BTN_CLOSE:
				btn.SetCallBack(guiType, OnBtnClose, null, null, null, null, null);
				break;
			case BTN_SELECT_ALL:
				btn.SetCallBack(guiType, OnBtnSelectAll, null, null, null, null, null);
				break;
			case BTN_DELETE:
				btn.SetCallBack(guiType, OnBtnDelete, null, null, null, null, null);
				break;
			case BTN_PROMOCODE:
				btn.SetCallBack(guiType, OnBtnPromocode, null, null, null, null, null);
				break;
			}
		}
	}

	/// <summary>
	/// The category is stored as the button's parameter and comes back in OnMailCategory. Each tab
	/// starts toggled off.
	/// </summary>
	private void InitBtnMailType(GUIButton _button, MAIL_CATEGORY _mailType)
	{
		if (_button != null)
		{
			_button.SetCallBack(guiType, OnMailCategory, null, null, null, null, null);
			_button.Param(_mailType);
			_button.LockState = "on";
			_button.togglable = true;
			_button.ToggleOff();
			m_tabBtnMailCategory[(int)_mailType] = _button;
		}
	}

	/// <summary>
	/// The wheel only scrolls while this popup is current and no reflow is running. Wheel down
	/// moves forward by half the scrollbar increment, with a minimum of 1: an increment of 52 gives
	/// 26, and an increment of 1 gives 1.
	/// </summary>
	private void Update()
	{
		if (PopupManager.instance.currentPopup != this)
			return;
		if (m_isUpdating)
			return;
		if (m_scroll != null && Main.Instance.cursor.isMouseOnScreen && !Main.Instance.isCameraInputLocked)
		{
			float wheel = Input.GetAxis("Mouse ScrollWheel");
			if (wheel != 0f)
			{
				int step = Math.Max(1, m_scroll.getScrollIncrement() / 2);
				m_scroll.doScroll(wheel < 0f ? step : -step);
			}
		}
	}

	#region button callbacks

	private bool OnMailCategory(object param)
	{
		MAIL_CATEGORY category = (MAIL_CATEGORY)param;
		SetMailCategory(category);
		return false;
	}

	private bool OnBtnClose(object param)
	{
		ClosePopup();
		return true;
	}

	/// <summary>
	/// Works as a toggle. If the selected count equals the selectable count, every row is
	/// deselected; otherwise every row is selected. For example, 2 of 3 selected leads to
	/// select-all, and 3 of 3 leads to deselect-all. Select is called on every row, not just the
	/// selectable ones.
	/// </summary>
	private bool OnBtnSelectAll(object param)
	{
		int selectableCount = 0, selectedCount = 0;
		for (int i = 0; i < m_panelMailList.Count; ++i)
		{
			if (m_panelMailList[i].IsSelectable())
			{
				selectableCount++;
			}
			if (m_panelMailList[i].IsSelected())
			{
				selectedCount++;
			}
		}
		bool selectState = true;
		if (selectedCount == selectableCount)
		{
			selectState = false;
		}
		for (int i = 0; i < m_panelMailList.Count; ++i)
		{
			m_panelMailList[i].Select(selectState);
		}

		return true;
	}

	/// <summary>
	/// A selected row is removed only when the player model accepts destroying its mail. The index
	/// is stepped back after RemoveAt so the row that shifted into this slot is still checked.
	/// Reflow and text refresh run only if something was removed.
	/// </summary>
	private bool OnBtnDelete(object param)
	{
		bool del = false;
		for (int i = 0; i < m_panelMailList.Count; ++i)
		{
			if (m_panelMailList[i].IsSelected())
			{
				PanelMail panel = m_panelMailList[i];
				if (m_PlayerInfo.DestroyPendingItem(panel.GetMailInfo()))
				{
					del = true;
					panel.DestroyPanelMail();
					m_panelMailList.RemoveAt(i);
					--i;
				}
			}
		}
		if (del)
		{
			UpdateScrollArea();
			UpdateTxt();
		}
		return true;
	}

	/// <summary>
	/// On success the scroll root is reset to its origin before the rows are rebuilt, so the next
	/// reflow starts from the rest position.
	/// </summary>
	private bool OnBtnPromocode(object param)
	{
		PopupPromoCode.OnPopupPromoCode onPopupCallback = delegate(bool _success, object _param)
		{
			if (_success)
			{
				MoveLayers(0);
				InitMails();
				UpdateScrollArea();
				UpdateTxt();
			}
		};
		PopupManager.instance.OpenPopup("popup_promo_code", new object[] { null, onPopupCallback });

		return true;
	}

	/// <summary>
	/// A tab is toggled on only when it is the current category and refresh is forced; every other
	/// present tab is toggled off. Choosing the current tab again without force stops after the
	/// toggling and skips the reflow.
	/// </summary>
	private void SetMailCategory(MAIL_CATEGORY _mailCategory, bool _forceRefresh = false)
	{
		if (m_tabBtnMailCategory != null && m_tabBtnMailCategory.Length == (int)MAIL_CATEGORY.COUNT)
		{
			foreach (MAIL_CATEGORY category in Enum.GetValues(typeof(MAIL_CATEGORY)))
			{
				int iCategory = (int)category;
				if (category != MAIL_CATEGORY.COUNT && m_tabBtnMailCategory[iCategory] != null)
				{
					if (category == m_currentMailCategory && _forceRefresh)
					{
						m_tabBtnMailCategory[iCategory].ToggleOn();
					}
					else
					{
						m_tabBtnMailCategory[iCategory].ToggleOff();
					}
				}
			}
		}
		if (m_currentMailCategory == _mailCategory && !_forceRefresh)
			return;
		m_currentMailCategory = _mailCategory;
		OnChangeCategory();
	}

	/// <summary>
	/// The scrollbar position, an int, is used directly as the layer offset.
	/// </summary>
	private bool OnCallBackScroll(object param)
	{
		int pos = (int)param;
		MoveLayers((float)pos);
		return true;
	}

	#endregion button callbacks

	/// <summary>
	/// The shown count is capped at the maximum: 52 rows with a maximum of 50 reads "50/50". The
	/// full-box warning appears once the count reaches the maximum.
	/// </summary>
	private void UpdateTxt()
	{
		int mailboxCount = m_panelMailList.Count;
		int mailboxMax = GDModel.instance.mailBoxCountMax;
		mailboxCount = Mathf.Min(mailboxCount, mailboxMax);
		string strTxt = mailboxCount.ToString();
		strTxt += "/";
		strTxt += mailboxMax.ToString();
		Utils.SetClipText(guiMovieClip, TXT_MAIL_COUNT, strTxt);
		Utils.SetClipLayerVisible(guiMovieClip, TAG_LAYER_WARNING, (mailboxCount >= mailboxMax));
	}

	public void OnUpdatePlayerInfo(string facebookId, string name)
	{
		if (m_panelMailList != null)
		{
			foreach (PanelMail panelMail in m_panelMailList)
			{
				panelMail.OnFacebookUpdatePlayerInfo(facebookId, name);
			}
		}
	}

	// -------------------------------------------------------
	// Mail display
	// -------------------------------------------------------

	// Reflow panels when the filter changes
	private void OnChangeCategory()
	{
		UpdateScrollArea();
	}

	/// <summary>
	/// Keeps a row visible when its mail's filter bits share any bit with the tab's mask. ALL uses
	/// every bit, ENERGY bit 1, FOOD bit 2 and ITEM bit 4, so a mail whose mask is 0 is hidden even
	/// under ALL. The scroll position is saved first and reapplied at the end.
	/// </summary>
	private void UpdateScrollArea()
	{
		m_isUpdating = true;

		int scrollPos = m_scroll.GetCurrentScrollPos();
		uint filterMask = uint.MaxValue;
		switch (m_currentMailCategory)
		{
		case MAIL_CATEGORY.ALL:
			filterMask = uint.MaxValue;
			break;
		case MAIL_CATEGORY.ENERGY:
			filterMask = 1u;
			break;
		case MAIL_CATEGORY.FOOD:
			filterMask = 2u;
			break;
		case MAIL_CATEGORY.ITEM:
			filterMask = 4u;
			break;
		}

		// First put all the __SCROLL_ROOT at its initial position to make
		// sure all panel are correctly set at their init position
		MoveLayers(0);

		float yBtn = m_yBtn;
		// Visible rows stack downward: the n-th visible row (counting from 0) sits at the
		// first-row height minus 105 times n.
		int panelDelta = (int)PANEL_MAIL_HEIGHT;
		int nbPanelVisibles = 0;
		foreach (PanelMail panelMail in m_panelMailList)
		{
			MailInfo mailInfo = panelMail.GetMailInfo();
			bool isVisible = (filterMask & mailInfo.filterMask) != 0;
			panelMail.SetVisible(isVisible);
			if (isVisible)
			{
				panelMail.SetPosition(new Vector3(m_xBtn, yBtn, m_zBtn));
				yBtn += -panelDelta;
				++nbPanelVisibles;
			}
		}

		// Update & reset the scroll area of the touch panel
		if (m_scrollTouchArea != null)
		{
			// Touch length equals the visible rows' height plus the end margin. For example, 6
			// rows give 6 × 105 + 15 = 645.
			m_scrollTouchArea.SetSize(PANEL_MAIL_HEIGHT * nbPanelVisibles + MARGIN_TOUCH_SCROLL_END);
			m_scrollTouchArea.SetPos(0.0f);
		}

		// Update the scrollbar data based on these dimensions, then
		// restore the scroll position saved prior to re-filtering.
		nbPanelVisibles -= NB_ROWS_VISIBLE;
		if (nbPanelVisibles < 0)
			nbPanelVisibles = 0;
		// Only rows beyond the 4 on screen add scroll range. For example, 6 visible rows give 2 ×
		// 105 = 210, while 3 rows give 0. The increment is 105 / 2 = 52 with integer division.
		m_scroll.SetNbElems(0, nbPanelVisibles * panelDelta, panelDelta / 2, 0);
		m_isUpdating = false;
		m_scroll.Show(scrollPos);
	}

	/// <summary>
	/// Does nothing if the row is not in the list. Otherwise the row is destroyed, then the reflow
	/// and count text are refreshed.
	/// </summary>
	private void RemoveMail(PanelMail _panelMail)
	{
		if (m_panelMailList.Contains(_panelMail))
		{
			_panelMail.DestroyPanelMail();
			m_panelMailList.Remove(_panelMail);
			_panelMail = null;
			UpdateScrollArea();
			UpdateTxt();
		}
	}

	// -------------------------------------------------------
	// Scrolling animation
	// -------------------------------------------------------

	private void MoveLayers(float _dy)
	{
		// Sets an absolute offset from the rest height rather than adding to the current one, so
		// MoveLayers(0) always returns the root to its origin.
		UMovieClipLayer layerScrollRoot = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
		Vector3 position = new Vector3(layerScrollRoot.gameObject.transform.localPosition.x, layerScrollRoot.gameObject.transform.localPosition.y, layerScrollRoot.gameObject.transform.localPosition.z);
		position.y = m_originPosY + _dy;
		layerScrollRoot.gameObject.transform.localPosition = position;
	}

	/// <summary>
	/// Skips the change if the scroll-root layer is not found.
	/// </summary>
	public override void ShowScrollArea(bool _visible)
	{
		UMovieClipLayer layerScrollRoot = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
		if (layerScrollRoot != null)
		{
			layerScrollRoot.Visible = _visible;
		}
	}

	// -------------------------------------------------------
	public void OnOpenPanelMail(PanelMail _panelMail)
	{
		// Only gift, energy and mission mails react here. An unopened love box is opened first and
		// its preview reloaded. The open button is offered only for a love box that is not a gift
		// back and whose sender can receive a free gift.
		MailInfo mi = _panelMail.GetMailInfo();
		switch (mi.type)
		{
		case MailInfo.TYPE.INVITE_ENERGY:
		case MailInfo.TYPE.INVITE_GIFT:
		case MailInfo.TYPE.ENERGY:
		case MailInfo.TYPE.GIFT:
		case MailInfo.TYPE.BACKOFFICE_GIFT:
			bool showOpenBtn = mi.isLoveBox && !mi.isGiftBack && mi.senderPlayerModel != null && mi.senderPlayerModel.IsCanSendFreeGift();
			if (mi.isLoveBox && !mi.isLoveBoxOpened)
			{
				Main.Instance.Player.OpenLoveBox(mi);
				StartCoroutine(ReLoadPreviewsOnTheFly(_panelMail));
			}

			// A supplied element model replaces the mail's model. The row is removed only for a
			// non-negative use that the player model accepts as used.
			CallBackItemUseMethod onConsumeItem = delegate(USEITEM _useItem, ElementModel _elementModel, bool _giftBack)
			{
				if (_elementModel != null)
				{
					mi.elemModel = _elementModel;
				}
				if (_useItem >= 0 && m_PlayerInfo.UsePendingItem(mi))
				{
					RemoveMail(_panelMail);
				}
				return true;
			};

			// Putting the item in the scene closes the whole mailbox. A gift-back answer triggers
			// SendGiveBack.
			CallBackItemUseResultMethod onConsumeItemResult = delegate(USEITEM _useItem, bool _giftBack)
			{
				if (_useItem == USEITEM.PUT_IN_SCENE)
				{
					ClosePopup();
				}
				if (_giftBack)
				{
					SendGiveBack(_panelMail);
				}
				return true;
			};

			// Open popup to use pending item (same as when a friend sends an apple)
			Main.Instance.openPopup_ITEM_GIFT(mi.elemModel, showOpenBtn, new AvatarDesc(mi.senderPlayerModel, 35f, true), onConsumeItemResult, onConsumeItem);
			break;
		case MailInfo.TYPE.MISSION:
			// For mission mail, a non-negative use removes the mission element from the player's
			// mailbox and then the row, with no pending-item check.
			onConsumeItem = delegate(USEITEM _useItem, ElementModel _elementModel, bool _giftBack)
			{
				if (_elementModel != null)
				{
					mi.elemModel = _elementModel;
				}
				if (_useItem >= 0)
				{
					Main.Instance.Player.RemoveElemMissionInMailBox(mi.elemModel);
					RemoveMail(_panelMail);
				}
				return true;
			};

			onConsumeItemResult = delegate(USEITEM _useItem, bool _giftBack)
			{
				if (_useItem == USEITEM.PUT_IN_SCENE)
				{
					ClosePopup();
				}
				return true;
			};
			// Open popup to use pending item (same as when a friend sends an apple)
			Main.Instance.openPopup_ITEM_GIFT(mi.elemModel, false, new AvatarDesc(mi.senderPnjVignette, true), onConsumeItemResult, onConsumeItem);
			break;
		}
	}

	/// <summary>
	/// Returns early for mail without a sender player. Otherwise it requests the sender's friend
	/// info and either dumps it or logs the error.
	/// </summary>
	private void SendGiveBack(PanelMail _panelMail)
	{
		MailInfo mi = _panelMail.GetMailInfo();
		if (mi.senderPlayerModel == null)
			return;

		PlayerModel.CallBackGetFriendInfos onFriendInfos = delegate(PlayerModel _friend, bool _success, string _errStr)
		{
			if (_success)
			{
				_friend.DumpInfos();
			}
			else
			{
				Log.Error("Failed to get friend info for " + _friend.facebookName + " error=" + _errStr);
			}
		};
		mi.senderPlayerModel.GetFriendInfos(onFriendInfos);
	}

	// ------------------------------------------------------------------------
	// Private attributes
	// ------------------------------------------------------------------------

	private PlayerModel m_PlayerInfo;
	/// <summary>
	/// Defaults to ALL, which is why InitPopup forces the first refresh.
	/// </summary>
	private MAIL_CATEGORY m_currentMailCategory;
	/// <summary>
	/// Tab buttons (all/items/energy/food)
	/// </summary>
	private GUIButton[] m_tabBtnMailCategory;

	/// <summary>
	/// Position of the first row, taken from the template clip.
	/// </summary>
	private float m_xBtn = 0.0f;
	private float m_yBtn = 0.0f;
	private float m_zBtn = 0.0f;

	private List<MailInfo> m_allMailInfoList;
	private List<PanelMail> m_panelMailList;

	private ScrollBar m_scroll;
	private ScrollTouchArea m_scrollTouchArea;
	private float m_originPosY;
	/// <summary>
	/// True only while UpdateScrollArea runs; Update ignores the wheel during that time.
	/// </summary>
	private bool m_isUpdating;

	/// <summary>
	/// Set by the constructor and cleared in ClosePopup.
	/// </summary>
	private static PopupMailBox m_instance = null;

	private static Dictionary<string, int> _mapKindToPanel;

	private static PlayerModel.CallBackGetFriendInfos oldFriendInfoCallback;
}
