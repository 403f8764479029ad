/*
 * Shows a purchase popup listing credit packs, either love points or coins, chosen by a flag mask
 * and laid out in a horizontally scrolling grid. InitPopupBuyCredits stores the player, filter and
 * close callback and then loads the asset. InitPopup wires the buttons, hides the packs and tabs,
 * and starts the asynchronous currency request. On success, PreGenerateDisplayItems binds each
 * active pack that matches the filter to a movie clip and builds the scrollbar and touch area.
 * SetCategory then lays out the current category's items through UpdateScrollArea. The flags
 * m_isUpdating and m_isCurrencyDataLoaded gate the mouse-wheel handling in Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelviFen.Unity;

public class PopupBuyCredits : PopupBase
{
	// inpopup movie-clip names
	private const string BTN_CLOSE = "btn_close";
	private const string BTN_TAB_LOVE = "btn_tab_love_points";
	private const string BTN_TAB_COIN = "btn_tab_coins";
	private const string BTN_BUY = "btn_buy";

	/// <summary>
	/// Combined with a two-digit, one-based index, for example "pack_" + "04" gives "pack_04".
	/// </summary>
	private const string MC_PACK = "pack_";

	private const string LAYER_TAB_COINS = "layer_tab_coins";
	private const string LAYER_TAB_LOVE = "layer_tab_love_points";
	
	private const string LAYER_PACKS = "layer_panel_pack";
	
	private const string MC_TXT_CREDITS = "mc_txt_credits_pack1";
	private const string MC_TXT_NB_TOTAL = "mc_nbr_total";

	private const string LAYER_ROOT_SMALL_ICONS = "layer_txt_credits_global1";
	/// <summary>
	/// Both heart layers share the name "layer_heart", but each is looked up inside a different
	/// parent clip (mc_txt_credits_pack1 versus mc_credit_pack_icon).
	/// </summary>
	private const string LAYER_SMALL_ICON_COIN = "layer_coins";
	private const string LAYER_SMALL_ICON_LOVE = "layer_heart";

	private const string MC_TXT_PRICE = "txt_credits_price1";

	private const string LAYER_ROOT_ICONS = "layer_icon";
	private const string MC_ROOT_ICON = "mc_credit_pack_icon";
	private const string LAYER_ICON_COIN = "layer_coin";
	private const string LAYER_ICON_LOVE = "layer_heart";


	private const string LAYER_SPECIAL_OFFER = "layer_txt_special_offer";
	private const string MC_TXT_SPECIAL_OFFER = "txt_special_offer";
	private const string LAYER_BANNER = "layer_banner";
	private const string MC_TXT_PROMO_BANNER = "mc_txt_promo_banner";
	private const string MC_BANNER_COLOR = "mc_banner_color";

	// typedef
	[Flags]
	public new enum FILTER	// <flags> (FILTER_LOVE = 1, FILTER_COIN = 2, FILTER_ALL = FILTER_LOVE | FILTER_COIN)
	{
		FILTER_LOVE = 0x01,
		FILTER_COIN = 0x02,
		/// <summary>
		/// Value 3. The category tabs are shown only for this exact value, because InitPopup
		/// compares with equality instead of testing a bit.
		/// </summary>
		FILTER_ALL = FILTER_LOVE | FILTER_COIN
	}

	/// <summary>
	/// The values index m_tabBtnCategory directly, so they must stay 0-based and contiguous.
	/// </summary>
	private enum CATEGORY { LOVE = 0, COIN = 1 }
	/// <summary>
	/// Values 0 to 5 index BANNER_LIST directly, so the array order must match; NONE (-1) means no
	/// banner is drawn.
	/// </summary>
	private enum BANNER { NONE = -1, BEST_OFFER = 0, BEST_VALUE = 1, VALUE_DEAL = 2, MOST_POPULAR = 3, DISCOUNT = 4, SALE = 5 }

	// Constant
	private const int NB_COLUMN = 3;
	/// <summary>
	/// The grid is filled column by column: NB_ROW items stack vertically, then the next column
	/// starts, and NB_COLUMN columns fit in the visible area.
	/// </summary>
	private const int NB_ROW = 2;
	/// <summary>
	/// Shifts the grid origin 8 units left of pack_01's world x.
	/// </summary>
	private const float DECAL_TOUCH_SCROLL_X = 8f;
	/// <summary>
	/// These four values define the clip rectangle used both by InitScissor and by the touch scroll
	/// area.
	/// </summary>
	private const float SCISSOR_X = -422;
	private const float SCISSOR_Y = -163;
	private const float SCISSOR_WIDTH = 842;
	private const float SCISSOR_HEIGHT = 435;
    private const ScrollOrientation SCROLL_ORIENTATION = ScrollOrientation.Horizontal;
	private const bool SCROLL_TOUCH = true;
	/// <summary>
	/// Added to the computed touch-area width in UpdateScrollArea.
	/// </summary>
	private const float SCROLL_MARGIN = -3f;

	// Attribute
	private UMovieClipLayer	m_loadingLayer;
	private PlayerModel		m_player;
	private FILTER			m_filter;
	private CATEGORY		m_currentCategory;
	/// <summary>
	/// Indexed by (int)CATEGORY; a slot stays null if the asset has no matching tab button.
	/// </summary>
	private GUIButton[]		m_tabBtnCategory;
	/// <summary>
	/// True while UpdateScrollArea repositions items; Update skips wheel input meanwhile.
	/// </summary>
	private bool			m_isUpdating;
	private bool            m_isCurrencyDataLoaded;
	private bool            m_isCurrencyDataFailed;
	private CurrencyData	m_currencyData;
	private UMovieClipLayer	m_layerPack;
	/// <summary>
	/// World position of the first grid slot, taken from pack_01 minus DECAL_TOUCH_SCROLL_X.
	/// </summary>
	private float m_xOri;
	private float m_yOri;
	private float m_zOri;
	/// <summary>
	/// Spacing taken from the asset: x from pack_01 to pack_02, y from pack_01 to pack_04.
	/// </summary>
	private float m_xMargin;
	private float m_yMargin;
	private ScrollBar m_scroll;
	private ScrollTouchArea m_scrollTouchArea;
	/// <summary>
	/// Local position of the pack layer when the grid is built; MoveLayers offsets x from it.
	/// </summary>
	private Vector3 m_originPos;

	/// <summary>
	/// Holds every active pack that passes the filter, in the order CurrencyData returns them.
	/// </summary>
	private List<DisplayItem> m_allItemList;
	/// <summary>
	/// Rebuilt on each layout with items passing the filter in either category; m_displayItemList
	/// keeps only those of the current category.
	/// </summary>
	private List<DisplayItem> m_displayableItemList;
	private List<DisplayItem> m_displayItemList;

	private object m_cbParam;

	private CallBackBtnMethod m_onClose;
	
	// Constructor
	public PopupBuyCredits() : base(GUIManager.GUI_ELEM_TYPE.POPUP_BUY_CREDITS)
	{
		// init attributes
		m_tabBtnCategory = new GUIButton[Enum.GetNames(typeof(CATEGORY)).Length];
		m_allItemList = new List<DisplayItem>();
		m_displayableItemList = new List<DisplayItem>();;
		m_displayItemList =new List<DisplayItem>();
	}
	
	// Method
	public void InitPopupBuyCredits(Transform _parent, PlayerModel _playerWhoBuy, FILTER _filter = FILTER.FILTER_ALL, object _param = null, CallBackBtnMethod _onClose = null)
	{
		// init popup data
		_typePopup = "popup_credits";
		name = _typePopup;
		this.gameObject.transform.parent = _parent ;
		this.gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;
		
		// pre-init attributes
		m_player = _playerWhoBuy;
		// Decides which pack kinds are listed and whether the category tabs appear.
		m_filter = _filter;
		m_isUpdating = false;
		m_isCurrencyDataLoaded = false;
		m_isCurrencyDataFailed = false;
		m_originPos = Vector3.zero;
		// A new CurrencyData is created per init; its GetInfos callback drives all further setup.
		m_currencyData = new CurrencyData();
		m_layerPack = null;

		m_onClose = _onClose;
		m_cbParam = _param;
		
		// load the file
		LoadPopupAsset("popup_event/", "INTERFACE_POPUP_EVENT_mc_credits_popup", LoadMode.EmbeddedThenRemote);
	}
	
	protected override void InitPopup()
	{
		// The packs and both tabs stay hidden until the currency data arrives.
		InitButtons();
		
		m_layerPack = guiMovieClip.GetLayer(LAYER_PACKS);
		if (m_layerPack != null)
			m_layerPack.Visible = false;

		Utils.SetClipLayerVisible(guiMovieClip, LAYER_TAB_COINS, false);
		Utils.SetClipLayerVisible(guiMovieClip, LAYER_TAB_LOVE, false);

		m_loadingLayer = guiMovieClip.GetLayer("layer_loading");

		UMovieClip mcMask = guiMovieClip.FindByTag("mc_loading") as UMovieClip;
		mcMask.SetWrapMode(WrapMode.Loop, true);

		// Marks the data as loaded on both success and failure and hides the loading layer. After
		// a failure m_scroll stays null, so Update's wheel branch does nothing.
		CurrencyDataBase.OnCurrencyData onCurrencyDataFromCurrencyData = delegate(bool _success, string _error)
		{
			m_isCurrencyDataLoaded = true;
			if (m_loadingLayer != null)
				m_loadingLayer.Visible = false;
			if (_success)
			{
				Log.Print("Get currency data success !");

				if (m_layerPack != null)
					m_layerPack.Visible = true;

				// Tabs are shown only when both pack kinds are allowed.
				Utils.SetClipLayerVisible(guiMovieClip, LAYER_TAB_COINS, m_filter == FILTER.FILTER_ALL);
				Utils.SetClipLayerVisible(guiMovieClip, LAYER_TAB_LOVE, m_filter == FILTER.FILTER_ALL);

				PreGenerateDisplayItems();

				// Default category is LOVE if available, if not COIN
				if ((m_filter & FILTER.FILTER_COIN) != 0)
				{
					// LOVE is checked second so it wins when both bits are set: FILTER_ALL gives
					// LOVE, FILTER_COIN alone gives COIN. With neither bit set, m_currentCategory
					// keeps its prior value.
					m_currentCategory = CATEGORY.COIN;
				}
				if ((m_filter & FILTER.FILTER_LOVE) != 0)
				{
					m_currentCategory = CATEGORY.LOVE;
				}

				// forceRefresh makes the layout run even though the category was just assigned.
				SetCategory(m_currentCategory, true);
			}
			else
			{
				// Error
				m_isCurrencyDataFailed = true;
				Log.Error("Get currency data failed ! : " + _error);

				// Close Popup and open a Popup Message
				CallBackBtnMethod cbBtnClose = new CallBackBtnMethod(delegate(object o)
				{
					ClosePopup();
					return true;
				});
				// The OK button callback closes this popup as well as the message popup.
				PopupManager.instance.OpenPopup("popup_ok", new object[] { UTextManager.GetText("inapp_unavailable"), null, cbBtnClose });
			}

			return;
		};

		// Asynchronous function
		m_currencyData.GetInfos(m_player, onCurrencyDataFromCurrencyData);
	}

	private void InitButtons()
	{
		// Passing true includes inactive children, so hidden buttons are wired too.
		GUIButton[] buttonArray = guiMovieClip.GetComponentsInChildren<GUIButton>(true);

		foreach (GUIButton button in buttonArray)
		{
			switch (button.buttonName)
			{
				case BTN_CLOSE:
					button.SetCallBack(guiType,
									   new CallBackBtnMethod(OnBtnClose),
									   null,
									   null,
									   null,
									   null,
									   null);	// callBack
					break;
				case BTN_TAB_LOVE:
					InitBtnCategory(button, CATEGORY.LOVE);
					break;
				case BTN_TAB_COIN:
					InitBtnCategory(button, CATEGORY.COIN);
					break;
			}
		}
	}

	private struct SBANNER
	{
		public BANNER banner;
		public string txtID;
		public Color32 color;
		public SBANNER(BANNER _banner, string _txtID, Color32 _color) { banner = _banner; txtID = _txtID; color = _color; }
	}
	private SBANNER[] BANNER_LIST = new SBANNER[] {
		new SBANNER(BANNER.BEST_OFFER,	"txt_buy_banner_best_offer",	Utils.RGBA(0u, 215u, 255u, 255u)),
		new SBANNER(BANNER.BEST_VALUE,	"txt_buy_banner_best_value",	Utils.RGBA(55u, 185u, 55u, 255u)),
		new SBANNER(BANNER.VALUE_DEAL,	"txt_buy_banner_value_deal",	Utils.RGBA(180u, 55u, 225u, 255u)),
		new SBANNER(BANNER.MOST_POPULAR,"txt_buy_banner_most_popular",	Utils.RGBA(255u, 125u, 0u, 255u)),
		new SBANNER(BANNER.DISCOUNT,	"txt_buy_banner_discount",		Utils.RGBA(255u, 105u, 205u, 255u)),
		new SBANNER(BANNER.SALE,		"txt_buy_banner_sale",			Utils.RGBA(255u, 75u, 75u, 255u))
	};

	private void Update()
	{
		if (PopupManager.instance.currentPopup != this) return;
		if (m_isUpdating || m_isCurrencyDataLoaded == false) return;

		// Mouse scroll
		if (m_scroll != null && Main.Instance.cursor.isMouseOnScreen && !Main.Instance.isCameraInputLocked)
		{
			float _fWheelDelta = Input.GetAxis("Mouse ScrollWheel");
			if (_fWheelDelta != 0)
			{
				// Uses half the scrollbar increment, but at least 1 (increment 5 gives 2). Wheel
				// down, a negative delta, scrolls forward.
				int _iScrollIncrement = Math.Max(1, m_scroll.getScrollIncrement() / 2);
				m_scroll.doScroll(_fWheelDelta < 0 ? _iScrollIncrement : -_iScrollIncrement);
			}
			m_scroll.UpdateThumbTrack();
		}
	}

	public override void ClosePopup()
	{
		// Runs the base close first, then hands m_cbParam to the caller's callback.
		base.ClosePopup();

		if (m_onClose != null)
			m_onClose(m_cbParam);
	}
	
	private void PreGenerateDisplayItems()
	{
		UMovieClipBase mcPack = guiMovieClip.FindByTag("pack_01");
		UMovieClipBase mcPack2 = guiMovieClip.FindByTag("pack_02");
		// Index 4 formats to "pack_04"; the vertical margin is measured against it.
		UMovieClipBase mcPack5 = guiMovieClip.FindByTag(MC_PACK + string.Format("{0:D2}", 4));
		
		m_xMargin = mcPack2.transform.position.x - mcPack.transform.position.x;
		m_yMargin = mcPack5.transform.position.y - mcPack.transform.position.y;
		
		m_xOri = mcPack.transform.position.x;
		m_xOri -= DECAL_TOUCH_SCROLL_X;
		m_yOri = mcPack.transform.position.y;
		m_zOri = mcPack.transform.position.z;
		
		// A template cloned from pack_01 before any slot is filled, used to create slots beyond
		// the sixth and hidden at the end.
		UMovieClipBase mcPackTuto = Instantiate(mcPack) as UMovieClipBase;
		mcPackTuto.transform.parent = m_layerPack.transform;

		// Pre generate displayable item
		int iNbAvailablePack = 6;	// NB_COLUMN * NB_ROW
		m_allItemList.Clear();
		m_displayableItemList.Clear();
		m_displayItemList.Clear();

		int i = 0;
		for (int index = 0; index < m_currencyData.GetPackCount(); ++index)
		{
			PackCreditsDescriptions pack = m_currencyData.GetPack(index);
			if (pack == null || !pack.actif)
				continue;

			// int.Parse throws on a non-numeric nbLove. A nonzero count makes it a love pack,
			// otherwise a coin pack.
			bool isLove = (int.Parse(pack.nbLove) != 0);
			bool isVisible = (isLove && ((m_filter & FILTER.FILTER_LOVE) != 0)) || (!isLove && ((m_filter & FILTER.FILTER_COIN) != 0));
			if (isVisible)
			{
				UMovieClipBase mcPack1;
				// The first six visible packs reuse the asset's pack_01 to pack_06; later ones are
				// clones named pack_07, pack_08 and so on.
				if (i < iNbAvailablePack)
				{
					mcPack1 = guiMovieClip.FindByTag(MC_PACK + string.Format("{0:D2}", i + 1));
					mcPack1.gameObject.name = MC_PACK + string.Format("{0:D2}", i + 1);
				}
				else
				{
					mcPack1 = Instantiate(mcPackTuto) as UMovieClipBase;
					mcPack1.gameObject.transform.parent = m_layerPack.transform;
					mcPack1.gameObject.name = MC_PACK + string.Format("{0:D2}", i + 1);
				}
				
				uint uiPromoPercent = (uint)pack.promoPercent;
				BANNER banner = (BANNER)pack.bannerType;
				DisplayItem displayItem = CreateDisplayItem(mcPack1, pack, uiPromoPercent, banner);
				
				m_allItemList.Add(displayItem);
				++i;
			}
		}
		
		// Hides unused asset slots; for example, 4 packs hide pack_05 and pack_06.
		for (int index = i; index < iNbAvailablePack; ++index)
		{
			UMovieClipBase mcPack1 = guiMovieClip.FindByTag(MC_PACK + string.Format("{0:D2}", index + 1));
			mcPack1.Visible = false;
		}
		mcPackTuto.Visible = false;
		
		// Position and size initialization
		m_originPos = m_layerPack.gameObject.transform.localPosition;
		// Moves the pack layer and all its children to Unity layer 18.
		Utils.SetLayerRecursively(m_layerPack.gameObject, 18);
		
		InitScissor(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);

		// Gives the rows beyond the visible two, clamped at 0. For example, 10 packs give
		// ceil(10/3)=4, minus 2 leaves 2, for a range of 2*|yMargin|. UpdateScrollArea later
		// replaces this range through SetNbElems.
		int iLineNumber = (i + NB_COLUMN - 1) / NB_COLUMN;
		iLineNumber -= NB_ROW;
		if (iLineNumber < 0)
		{
			iLineNumber = 0;
		}
		int iAbsYMargin = System.Math.Abs((int)m_yMargin);

		m_isUpdating = false;
		m_scroll = new ScrollBar(guiMovieClip
								, guiType
								, "scrollbar"
								, "btn_arrow_up"
								, "btn_arrow_down"
								, "slider"
								, 0
								, iLineNumber * iAbsYMargin
								, iAbsYMargin / 2
								, new CallBackBtnMethod(OnCallBackScroll)
								, true
								, 0.5f);

		Rect scissor = new Rect(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);
		// Dragging inside the scissor rect moves the pack layer through MoveLayers.
		m_scrollTouchArea = ScrollTouchArea.Create(m_layerPack.gameObject, scissor, false, MoveLayers, -0.5f);
		m_scrollTouchArea.SetPos(0f);
	}

	/// <summary>
	/// Maps a gain to an icon state from 0 to 5 on separate scales. For example, 20 love points
	/// give 3 and 750 coins give 2.
	/// </summary>
	private int GetIconStateFromGain(int _gain, bool _isLove)
	{
		if (_isLove)
		{
			if (_gain <= 1) return 0;
			if (_gain <= 5) return 1;
			if (_gain <= 10) return 2;
			if (_gain <= 50) return 3;
			else if (_gain <= 100) return 4;
			else return 5;
		}
		else
		{
			if (_gain <= 100) return 0;
			if (_gain <= 500) return 1;
			if (_gain <= 1000) return 2;
			if (_gain <= 5000) return 3;
			else if (_gain <= 10000) return 4;
			else return 5;
		}
	}

	private DisplayItem CreateDisplayItem(UMovieClipBase _graphicView, PackCreditsDescriptions _packData, uint _promoPercent = 0, BANNER _banner = BANNER.NONE)
	{
		UMovieClip mcPack1 = (UMovieClip)_graphicView;

		bool love = (int.Parse(_packData.nbLove) != 0);
		// Reads the count for the pack's kind, passing 0 as the fallback argument.
		int gainCoins = Utils.GetInt32(love ? _packData.nbLove : _packData.nbCoins, 0);

		string priceValueFormatted;
		// Prefers the store's formatted price. Otherwise it prints the price with two decimals
		// plus the currency symbol, for example "4.99 $".
		if (!string.IsNullOrEmpty(_packData.formattedPrice))
			priceValueFormatted = _packData.formattedPrice;
		else
		{
			priceValueFormatted = string.Format("{0:F2}", _packData.price);		// price
			string currencySymbol = m_currencyData.GetCurrencySymbol();
			if (!string.IsNullOrEmpty(currencySymbol))
				priceValueFormatted = priceValueFormatted + " " + currencySymbol;
		}

		bool specialOffer = (_promoPercent != 0);
		string specialOfferTxt = string.Empty;
		int totalCoins = gainCoins;
		if (specialOffer)
		{
			// The bonus is floored: gain 250 at 20% gives 250+50=300, and gain 7 at 15% gives
			// 7+floor(1.05)=8.
			totalCoins = gainCoins + (int)Math.Floor(gainCoins * Convert.ToSingle(_promoPercent) / 100f);		// Calcul Pourcent
			specialOfferTxt = UTextManager.GetText("txt_buy_promo_txt").Replace("[value]", _promoPercent.ToString());
		}

		bool hasBanner = (_banner != BANNER.NONE);

		// Small credit values
		UMovieClip mcCredits = mcPack1.FindByTag(MC_TXT_CREDITS) as UMovieClip;
		Utils.SetClipLayerVisible(mcCredits, LAYER_SMALL_ICON_COIN, !love);
		Utils.SetClipLayerVisible(mcCredits, LAYER_SMALL_ICON_LOVE, love);

		// Big icon
		UMovieClip mcRootIcon = mcPack1.FindByTag(MC_ROOT_ICON) as UMovieClip;
		Utils.SetClipLayerVisible(mcRootIcon, LAYER_ICON_COIN, !love);
		Utils.SetClipLayerVisible(mcRootIcon, LAYER_ICON_LOVE, love);
		Utils.GetMCStateAndSetStateInt(mcRootIcon, GetIconStateFromGain(gainCoins, love));


		// Texts
		Utils.SetClipText(mcPack1, MC_TXT_CREDITS, gainCoins.ToString());		// gain
		Utils.SetClipText(mcPack1, MC_TXT_NB_TOTAL, totalCoins.ToString());		// total with promo
		Utils.SetClipText(mcPack1, MC_TXT_PRICE, priceValueFormatted);		// price

		Utils.SetClipLayerVisible(mcPack1, LAYER_SPECIAL_OFFER, specialOffer);
		if (specialOffer)
		{
			Utils.SetClipText(mcPack1, MC_TXT_SPECIAL_OFFER, specialOfferTxt);			// offer
		}

		Utils.SetClipLayerVisible(mcPack1, LAYER_BANNER, hasBanner);
		if (hasBanner)
		{
			// The banner enum value indexes BANNER_LIST for both the text ID and the color.
			Utils.SetClipText(mcPack1, MC_TXT_PROMO_BANNER, BANNER_LIST[(int)_banner].txtID, Utils.TextFlag.UseTextID);	// banner text
			Utils.SetClipColor(mcPack1, MC_BANNER_COLOR, BANNER_LIST[(int)_banner].color);			// banner color
		}

		DisplayItem displayItem = new DisplayItem(this, _graphicView, _packData, _promoPercent);
		
		GUIButton[] buttonArray = mcPack1.GetComponentsInChildren<GUIButton>(true);
		
		foreach (GUIButton button in buttonArray)
		{
			switch (button.buttonName)
			{
				case BTN_BUY:
					button.SetCallBack(guiType,
									   new CallBackBtnMethod(OnBtnBuy),
									   null,
									   null,
									   null,
									   null,
									   null);	// callBack
					// The buy button carries its DisplayItem, so OnBtnBuy knows which pack was
					// chosen.
					button.Param(displayItem);			// param
					break;
			}
		}
		
		return displayItem;
	}
	
	private void UpdateScrollArea()
	{
		// Passes two items per column stepping by yMargin, then new columns stepping by xMargin.
		UpdateScrollArea(NB_ROW, NB_COLUMN, new Vector3(0f, m_yMargin), new Vector3(m_xMargin, 0f));
	}
	
	/// <summary>
	/// With discardCategory the test uses only the filter bits; otherwise the item must also match
	/// m_currentCategory.
	/// </summary>
	private bool IsDisplayItemMustBeVisible(DisplayItem displayItem, bool discardCategory = false)
	{
		// Discard category param means that all compatible item must be visible ( COIN and LOVE ) with / without the current category
		if (discardCategory)
			return ((((m_filter & FILTER.FILTER_COIN) != 0) && !displayItem.isLove())
			|| (((m_filter & FILTER.FILTER_LOVE) != 0) && displayItem.isLove()));

		return ((((m_filter & FILTER.FILTER_COIN) != 0) && (m_currentCategory == CATEGORY.COIN) && !displayItem.isLove())
		|| (((m_filter & FILTER.FILTER_LOVE) != 0) && (m_currentCategory == CATEGORY.LOVE) && displayItem.isLove()));
	}
	
	private void UpdateScrollArea(int iLineItemVisibleCount, int iScrollItemVisibleCount, Vector3 vItemLineNext, Vector3 vItemScrollNext)
	{
		m_isUpdating = true;
		
		// The scroll position is saved, and MoveLayers(0) resets the layer so slots are placed in
		// the unscrolled frame. Show restores that position at the end.
		int currentScrollPos = m_scroll.GetCurrentScrollPos();
		
		MoveLayers(0f);
		
		int iNbChild = 0;
		
		Vector3 vScrollItemFirst = new Vector3(m_xOri, m_yOri, m_zOri);
		Vector3 vItemNext = vScrollItemFirst;
		int iScrollItemIndex = 0;
		int iLineItemVisibleCounter = 0;
		
		m_displayableItemList.Clear();
		m_displayItemList.Clear();
		foreach (DisplayItem item in m_allItemList)
		{
			bool b1 = IsDisplayItemMustBeVisible(item, true);
			bool b2 = IsDisplayItemMustBeVisible(item);
			
			if (b1)
			{
				m_displayableItemList.Add(item);
			}
			
			item.SetVisible(b2);
			if (b2)
			{
				item.SetPosition(vItemNext);
				m_displayItemList.Add(item);
				
				++iLineItemVisibleCounter;
				
				// For example, with 5 items the first two go in column 0, the next two in column 1
				// and the fifth in column 2.
				vItemNext += vItemLineNext;
				if (iLineItemVisibleCounter >= iLineItemVisibleCount)
				{
					iLineItemVisibleCounter = 0;
					++iScrollItemIndex;
					
					vScrollItemFirst += vItemScrollNext;
					vItemNext = vScrollItemFirst;
				}
				
				++iNbChild;
			}
		}
		
		// Here this is |xMargin|, the column spacing.
		float fMargin = Mathf.Abs(vItemScrollNext.x != 0f ? vItemScrollNext.x : vItemScrollNext.y);
		if (m_scrollTouchArea != null)
		{
			// Width is SCROLL_MARGIN plus ceil(n/2) columns times the spacing; 5 items give -3 +
			// 3*fMargin.
			m_scrollTouchArea.SetSize(SCROLL_MARGIN + ((iNbChild / 2 + ((iNbChild % 2 == 0) ? 0 : 1)) * fMargin));
			m_scrollTouchArea.SetPos(0f);
		}
		
		// number of items in a scroll
		iNbChild = (iNbChild + iLineItemVisibleCount - 1) / iLineItemVisibleCount;
		
		// fix when there is more than one line visible
		iNbChild -= iScrollItemVisibleCount;
		// Columns beyond the 3 visible, clamped at 0; 10 items give 5-3=2 columns of scroll range.
		if (iNbChild < 0)
		{
			iNbChild = 0;
		}
		
		// Scroll range runs from 0 to the hidden columns times the spacing, in steps of half a
		// column.
		m_scroll.SetNbElems(0, (int)(iNbChild * fMargin), (int)(fMargin / 2f));
		
		m_isUpdating = false;
		
		m_scroll.Show(currentScrollPos);
	}
	
	private bool OnCallBackScroll(System.Object param)
	{
		// The scrollbar passes a boxed int position.
		int iScrollPos = (int)param;
		
		MoveLayers(iScrollPos);
		
		return true;
	}
	
	private void MoveLayers(float _dy)
	{
		if (m_layerPack == null)
			return;
		
		Vector3 vPos = new Vector3(m_layerPack.gameObject.transform.localPosition.x, m_layerPack.gameObject.transform.localPosition.y, m_layerPack.gameObject.transform.localPosition.z);
		
		// Only x changes: the value is a horizontal offset from m_originPos despite its name.
		vPos.x = m_originPos.x + _dy;
		
		m_layerPack.gameObject.transform.localPosition = vPos;
	}
	
	public override void ShowScrollArea(bool _visible)
	{
		if (m_layerPack != null)
			m_layerPack.Visible = _visible;
	}
	
	private bool OnBtnClose(System.Object param)
	{
		// Analytics are sent only when the popup was opened from "UIPlus", one cancel event per
		// allowed pack kind.
		if (PopupBase.m_SourceFrom == "UIPlus")
		{
			if ((m_filter & FILTER.FILTER_COIN) != 0)
			{
				HoneyTracksUtil.UIPlusCoins("Cancel");
			}
			if ((m_filter & FILTER.FILTER_LOVE) != 0)
			{
				HoneyTracksUtil.UIPlusLovePoints("Cancel");
			}
		}
		ClosePopup();
		
		return true;
	}
	
	private void InitBtnCategory(GUIButton _button, CATEGORY _category)
	{
		if (_button != null)
		{
			_button.SetCallBack(	guiType,
								new CallBackBtnMethod(OnBtnTabCategory),
								null,
								null,
								null,
								null,
								null);// callBack
			_button.Param(_category);					// param
			_button.LockState = "on";
			
			_button.togglable = true;
			_button.ToggleOff();
			
			// Stored by category index so SetCategory can toggle tabs.
			m_tabBtnCategory[(int)_category] = _button;
		}
	}
	
	private bool OnBtnTabCategory(System.Object param)
	{
		SetCategory((CATEGORY)param);
		
		return true;
	}
	
	private void SetCategory(CATEGORY _category, bool _forceRefresh = false)
	{
		if (m_tabBtnCategory != null)
		{
			CATEGORY[] aCategory = (CATEGORY[])Enum.GetValues(typeof(CATEGORY));
			foreach (CATEGORY category in aCategory)
			{
				int index = (int)category;
				
				if (m_tabBtnCategory[index] != null)
				{
					// A tab is toggled on only on a forced refresh and only for the category
					// current before this call; an ordinary tab click toggles every tab off here.
					if ((category == m_currentCategory) && _forceRefresh)
					{
						m_tabBtnCategory[index].ToggleOn();
					}
					else
					{
						m_tabBtnCategory[index].ToggleOff();
					}
				}
			}
		}
		
		// Selecting the current category again without force skips the relayout.
		if ((m_currentCategory == _category) && !_forceRefresh)
		{
			return;
		}
		
		m_currentCategory = _category;
		
		OnChangeCategory();
	}
	
	private void OnChangeCategory()
	{
		UpdateScrollArea();
	}
		
	private bool OnBtnBuy(System.Object param)
	{
		DisplayItem displayData = (DisplayItem)param;
		HoneyTracksUtil.StarterPack_Purchase();
		// The transaction state is set before the pack is handed to MobileTransaction, and the
		// popup then closes.
		Main.Instance.TransactionSate = Main.FOLLOW_TRANSACTION.SERVER_REQUEST;
		MobileTransaction.BuyProduct(displayData.GetPackData());
		ClosePopup();
		return true;
	}
	
	public void OnBuyCreditsFacebookApiReturn(string idFacebook)
	{
		// Only logs the returned ID.
		Log.Print("OnBuyCreditsFacebookApiReturn : fdid=" + idFacebook);
	}
	
	/// <summary>
	/// Binds one pack description to the movie clip that displays it.
	/// </summary>
	public class DisplayItem
	{
		private UMovieClipBase m_graphicView;
		private PackCreditsDescriptions m_packData;
		private PopupBuyCredits m_owner;
		
		private bool m_isLove;
		private uint m_promoPercent;
		
		public DisplayItem(PopupBuyCredits _owner, UMovieClipBase _graphicView, PackCreditsDescriptions _packData, uint _promoPercent)
		{
			m_owner = _owner;
			m_graphicView = _graphicView;
			m_packData = _packData;
			m_promoPercent = _promoPercent;
			
			// The love or coin kind is fixed at construction by parsing nbLove.
			m_isLove = (int.Parse(m_packData.nbLove) != 0);
		}
		
		public void SetVisible(bool _visible)
		{
			// Visibility uses the GameObject's active flag, which is how UpdateScrollArea hides
			// the other category.
			m_graphicView.gameObject.active = _visible;
		}
		
		public bool IsVisible()
		{
			return m_graphicView.Visible;
		}
		
		public void SetPosition(Vector3 _pos)
		{
			// Sets a world position, matching the world coordinates read in
			// PreGenerateDisplayItems.
			m_graphicView.transform.position = new Vector3(_pos.x, _pos.y, _pos.z);
		}
		
		public bool isLove()
		{
			return m_isLove;
		}
		
		public PackCreditsDescriptions GetPackData()
		{
			return m_packData;
		}
		
		public int GetGain()
		{
			// Computes the same gain shown on the pack in CreateDisplayItem.
			return Utils.GetInt32(m_isLove ? m_packData.nbLove : m_packData.nbCoins, 0);
		}
	}

};
