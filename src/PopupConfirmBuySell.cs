/*
 * Shows a popup that asks the player to confirm buying a set of items or selling one element, and
 * reports the answer through two callbacks. InitPopupConfirmBuySell stores seven positional
 * arguments in fields and starts loading the asset. The overrides InitShare and InitPopup read
 * those fields, so they depend on that call having run first. InitPopup totals the coin and love
 * prices, then InitButtons and InitYesBtn print the price on the yes button, and InitPreview
 * builds a preview of the first item with a "+N" label for the rest. OnYes and OnNo close the
 * popup before invoking their callback.
 */
using MelviFen.Unity;
using UnityEngine;

public class PopupConfirmBuySell : PopupBase
{
	#region PUBLIC_METHODS
	public PopupConfirmBuySell() : base (GUIManager.GUI_ELEM_TYPE.POPUP_CONFIRM_BUY_SELL)
	{}
	
	/// <summary>
	/// args must hold, in order: yes callback, no callback, text id, buy-mode flag, then the item
	/// array (buy) or an Element or ElementModel (sell), the gift flag and the show-gain flag.
	/// Indices 3, 5 and 6 are unboxed as bool, so a missing or non-bool value there throws.
	/// </summary>
	public void InitPopupConfirmBuySell(Transform parent, params object[] args)
	{
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;
		_typePopup = "popup_confirm_buy_sell";
		gameObject.name = _typePopup;
		
		m_callBackYes = args[0] as CallBackBtnMethod;
		m_callBackNo = args[1] as CallBackBtnMethod;
		m_textPopup = args[2] as string;
		m_isBuyMode = (bool)args[3];
		
		if (m_isBuyMode)
		{
			m_itemToBuyList = args[4] as ItemModel[];
		}
		else
		{
			// In sell mode the fifth argument may be either an Element or a bare ElementModel. An
			// Element is kept so OnYes can hand it back, and its ElemModel is used for the price
			// and the preview.
			m_graphicViewToSell = args[4] as Element;
			if (m_graphicViewToSell != null)
			{
				m_elemToSell = m_graphicViewToSell.ElemModel;
			}
			else
			{
				m_elemToSell = args[4] as ElementModel;
			}
		}
		
		m_isGift = (bool)args[5];
		m_isShowGain = (bool)args[6];

		// When there is nothing to show, the asset is never requested and the popup closes at
		// once. That covers a null or empty item list in buy mode and a missing element in sell
		// mode.
		if (((m_isBuyMode)
			&& (m_itemToBuyList != null)
			&& (m_itemToBuyList.Length > 0)
			) || m_elemToSell != null)
		{
			LoadPopupAsset("popup_event/", "INTERFACE_POPUP_EVENT_mc_confirm_sell_purchase", PopupBase.LoadMode.EmbeddedThenRemote);
		}
		else
		{
			ClosePopup();
		}
	}
	#endregion
	
	#region PROTECTED_METHODS
	/// <summary>
	/// Gifts get no share object. Otherwise buy mode shares only the first item and sell mode
	/// shares the element.
	/// </summary>
	protected override void InitShare()
	{
		base.InitShare();
		if (!m_isGift)
		{
			if (m_isBuyMode && m_itemToBuyList.Length > 0)
			{
				m_shareOG = new OpenGraphBuyObject( m_itemToBuyList[0]
				                                   ,false );
			}
			else if (m_elemToSell != null)
			{
				m_shareOG = new OpenGraphSellObject(m_elemToSell, false);
			}
		}
	}

	protected override void InitPopup()
	{		
		Utils.SetLayerRecursively(gameObject, 11);
		Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);
		
		// Every clip with the message tag, including inactive children, receives the text id
		// passed in args[2].
		UMovieClipBase[] txtList = guiMovieClip.FindAllByTag(TXT_SELL_BUY);
		foreach (UMovieClipBase txtClip in txtList)
		{
			UMovieClipText[] txtListComponents =  txtClip.GetComponentsInChildren<UMovieClipText>(true);
			foreach(UMovieClipText txt in txtListComponents)
			{
				txt.textId = m_textPopup;
			}
		}
		
		// The totals are reset before summing so they never add onto earlier values. Example:
		// items priced at 50 and 30 coins give m_coinPrice 80.
		m_coinPrice = 0;
		m_lovePrice = 0;

		if (m_isBuyMode)
		{
			foreach(ItemModel item in m_itemToBuyList)
			{
				m_coinPrice += item.GetCoinPrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE);
				m_lovePrice += item.GetLovePrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE);
			}
		}
		else
		{
			// A sale yields only coins, so the love price stays 0 and InitYesBtn shows the coin
			// amount.
			m_coinPrice = m_elemToSell.GetSellPrice();
			m_lovePrice = 0;
		}

		// Buttons are set up only after the totals exist, because InitYesBtn prints them.
		InitButtons();
		
		InitPreview();
	}
	#endregion
	
	#region PRIVATE_METHODS
	private void InitButtons()
	{
		GUIButton[] list = GetComponentsInChildren<GUIButton>(true);
		foreach(GUIButton btn in list)
		{
			switch (btn.buttonName)
			{
			case BTN_YES:
				btn.SetCallBack(guiType, OnYes);
				InitYesBtn(btn,m_isShowGain);
				break;
			case BTN_NO:
				btn.SetCallBack(guiType, OnNo);
				break;
			}
		}
	}
	
	private void InitYesBtn(GUIButton btn,bool showGain)
	{
		UMovieClip buttonClip = btn.GetMovieClip();
		UMovieClipBase[] iconGainList = buttonClip.FindAllByTag(MC_GAIN_ICON);
		UMovieClipBase[] txtGainList = buttonClip.FindAllByTag(TXT_GAIN_PAY);
		
		
		UMovieClipLayer mcLayerGain;
		string texGainPay = string.Empty;
		string layerName = string.Empty;
		
		// The sign follows the mode: a purchase shows "-" (money paid) and a sale shows "+" (money
		// gained).
		if (showGain)
		{	
			//texGainPay
			if (m_isBuyMode)
			{
				texGainPay +="-";
			}
			else
			{
				texGainPay +="+";
			}
			
			// The love price wins whenever it is non-zero. Example: a bundle of 200 coins and 5
			// love shows "-5" with the love icon, and the coins are not shown.
			if (m_lovePrice != 0)
			{
				texGainPay += m_lovePrice.ToString();
				layerName = LAYER_LOVE_POINT;
			}
			else
			{
				texGainPay += m_coinPrice.ToString();
				layerName = LAYER_COIN;
			}
			
			
			//icon money
			foreach(UMovieClip current in iconGainList)
			{
				// Only the layer whose name equals layerName stays visible; every other gain layer
				// is hidden.
				foreach(string tab in TAB_LAYER_GAIN)
				{
					mcLayerGain = current.GetLayer(tab);
					
					if (mcLayerGain != null)
					{
						mcLayerGain.Visible = (layerName == tab);
					}
				}
			}
			
			//panel gain
			foreach(UMovieClip current in txtGainList)
			{
				UMovieClipText[] txtComponents = current.GetComponentsInChildren<UMovieClipText>(true);
				foreach(UMovieClipText txt in txtComponents)
				{
					txt.SetText(texGainPay);
				}
			}

			// Returning here leaves the code below for the no-gain case only.
			return;
		}
		
		//icon money
		foreach(UMovieClip current in iconGainList)
		{
			foreach(string tab in TAB_LAYER_GAIN)
			{
				mcLayerGain = current.GetLayer(tab);
				
				if (mcLayerGain != null)
				{
					mcLayerGain.Visible = false;
				}
			}
		}
			
		//panel gain
		foreach(UMovieClip current in txtGainList)
		{
			UMovieClipText[] txtComponents = current.GetComponentsInChildren<UMovieClipText>(true);
			foreach(UMovieClipText txt in txtComponents)
			{
				txt.Visible = false;
			}
		}
		
		// Without a gain display, the button's tab graphic layer is hidden as well.
		mcLayerGain = buttonClip.GetLayer("layer_grph_onglet");
			
		if (mcLayerGain != null)
		{				
			mcLayerGain.Visible = false;
		}
	}

	private void InitPreview()
	{
		// A preview is attached only if a clip tagged HOLDER_ITEM exists. The count label and
		// cloud are handled regardless.
		UMovieClip meshClip = guiMovieClip.FindByTag(HOLDER_ITEM) as UMovieClip;
		
		ItemModel model = null;
		int modelCount = 0;

		if (m_isBuyMode)
		{
			if (m_itemToBuyList.Length > 0)
			{
				model = m_itemToBuyList[0];
				// modelCount counts the items beyond the first. Example: three items give 2, so
				// the label reads "+2" with the plural text.
				modelCount = m_itemToBuyList.Length - 1;
			}
		}
		else if (m_elemToSell != null)
		{
			model = m_elemToSell.itemModel;
		}

		// An item whose type id is 100 and that has a kitProductID is swapped for the referenced
		// model, but only if that model has a preview or resource name.
		if (model.itemTypeId == 100 && model.kitProductID != 0)
		{
			ItemModel kitModel = ItemModel.GetItemModel(model.kitProductID);
			if (kitModel != null)
			{
				if (kitModel.namePreview != string.Empty || kitModel.nameResources != string.Empty)
				{
					model = kitModel;
				}
			}
		}

		//Ajout des preview objects
		if (meshClip != null)
		{
			if (m_isBuyMode)
			{
				// The preview is still built from the first bought item or the sold element; the
				// kit model only changes the plane size.
				ObjectFactory.instance.createObjectPreview(m_itemToBuyList[0], meshClip.gameObject, GetPlaneSize(model), 11);
			}
			else
			{
				ObjectFactory.instance.createObjectPreview(m_elemToSell, meshClip.gameObject, true, GetPlaneSize(model), 11);
			}
		}
		
		UMovieClipLayer orangeCloudClip = guiMovieClip.GetLayer(LAYER_ORANGE_CLOUD);
		UMovieClipBase[] textNbElmToBuyList = guiMovieClip.FindAllByTag(TXT_NB_ELEM_BUY);
		UMovieClipBase[] txtElmList = guiMovieClip.FindAllByTag(TXT_ITEMS);
		
		
		bool visibility = modelCount > 0;
		orangeCloudClip.Visible = visibility;
		foreach(UMovieClipBase current in textNbElmToBuyList)
		{
			current.Visible = visibility;
		}
		foreach(UMovieClipBase current in txtElmList)
		{
			current.Visible = visibility;
		}
		
		if (visibility)
		{
			string text = "+" + modelCount.ToString();
			Utils.SetClipText(guiMovieClip, TXT_NB_ELEM_BUY, text);
			// Exactly one extra item uses the singular text id; two or more use the plural.
			text = modelCount > 1 ? MelviFen.Unity.UTextManager.GetText("txt_confirm_buy_more_items") : MelviFen.Unity.UTextManager.GetText("txt_confirm_buy_one_item");

			Utils.SetClipText(guiMovieClip, TXT_ITEMS, text);
		}
    }
	
	/// <summary>
	/// The yes callback gets the Element when one was given, otherwise the ElementModel, which is
	/// null in buy mode. The popup is closed before the callback runs.
	/// </summary>
	private bool OnYes(object param)
	{
		if (m_callBackYes != null)
		{
            object obj;
            if (m_graphicViewToSell != null)
            {
                obj = (object)m_graphicViewToSell;
            }
            else
            {
                obj = (object)m_elemToSell;
            }

            
			ClosePopup();
			m_callBackYes(obj);
		}
		else
		{
			ClosePopup();
		}
		
		return true;
	}
	
	/// <summary>
	/// Unlike OnYes, this always passes the ElementModel, even when an Element was given. It also
	/// drops the share object after closing.
	/// </summary>
	private bool OnNo(object param)
	{
		ClosePopup();
		
		if (m_callBackNo != null)
		{
			m_callBackNo(m_elemToSell);
		}
		
		m_shareOG = null;
		
		return true;
	}

	/// <summary>
	/// Clothing gets the 30-unit plane; every other item gets 40.
	/// </summary>
	private float GetPlaneSize(ItemModel itemForPlane)
	{
		if (itemForPlane.IsCloth())
		{
			return PLANE_CLOTH_SIZE;
		}
		return 40f;
	}

	#endregion
	
	#region FIELDS
	private const float PLANE_CLOTH_SIZE = 30.0f;
	
	private const string BTN_YES = "btn_yes_price";
	private const string BTN_NO = "btn_no_price";
	
	private const string HOLDER_ITEM = "holder_item";
	private const string LAYER_ORANGE_CLOUD = "layer_orange_cloud";
	private const string TXT_NB_ELEM_BUY = "mc_txt_count_item_sell_purchase";
	private const string TXT_ITEMS = "mc_txt_item_sell_purchase";
	private const string TXT_SELL_BUY = "mc_txt_event_talk3";
	private const string TXT_GAIN_PAY = "mc_txt_nbr_gain";
	private const string MC_GAIN_ICON = "gain_icon";
	
	private const string LAYER_LOVE_POINT = "layer_love_point";
	private const string LAYER_COIN = "layer_coin";
	private const string LAYER_HUNGRY = "layer_hungry";
	private const string LAYER_ENERGY = "layer_energy";
	private const string LAYER_MOOD_LESS = "layer_mood_less";
	private const string LAYER_MOOD_MORE = "layer_mood_more";
	
	/// <summary>
	/// InitYesBtn walks all six names, so at most one gain layer ends up visible on each icon.
	/// </summary>
	private static readonly string[] TAB_LAYER_GAIN = 	{LAYER_LOVE_POINT,LAYER_COIN,LAYER_HUNGRY,LAYER_ENERGY,LAYER_MOOD_LESS,LAYER_MOOD_MORE};
	
	
	private bool m_isBuyMode;
	private bool m_isGift;
	private bool m_isShowGain;
	
	private ItemModel[] m_itemToBuyList;
	private Element m_graphicViewToSell;
	private ElementModel m_elemToSell;
	
	private int m_lovePrice = 0;
	private int m_coinPrice = 0;
	
	private CallBackBtnMethod m_callBackYes;
	private CallBackBtnMethod m_callBackNo;

	private string m_textPopup;
	#endregion
}
