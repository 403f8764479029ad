/*
 * Shows a five-day daily reward popup. InitPopupDailyReward stores the day count and the callback,
 * then requests the popup asset. InitPopup wires both buttons, fills each day's title, lock layer
 * and gold count, and records a start time. Update uses that time to build the gift previews once
 * after half a second, then plays the current day's unlock animation once after one second. Both
 * buttons close the popup and pass the stored parameter to the stored callback.
 */
using System;
using UnityEngine;
using MelviFen.Unity;

public class PopupDailyReward : PopupBase
{
	/// <summary>
	/// Holds the model and the up to two display objects built for one day's gift; OnDestroy
	/// destroys both objects.
	/// </summary>
	class sPreviewItem
	{
		public ElementModel elementModel = null;
		public ObjectPreview objectPreview = null;
		public Element elemPreview = null;
	}

	/// <summary>
	/// Day numbers run from 1 to this value, and DAY_GIFTS, the panel loops and the preview array
	/// are all sized by it.
	/// </summary>
	public const int NB_MAX_CONSECUTIVE_DAYS	= 5;

	public struct sDailyRewardConfig
	{
		public int dayCount;
	}

	private const string BTN_CLOSE			= "btn_close";
	private const string BTN_OK			= "btn_ok";

	private const string TAG_PNJ_HOLDER	= "mc_pnj";

	private const string LAYER_DAY_LOCK	= "layer_lock_day_";
	private const string LAYER_DAY_IMG		= "layer_img_day_";
	private const string LAYER_DAY_NB_GAINS = "layer_nbr_gain_day_";
	private const string LAYER_DAY_TITLE	= "layer_txt_title_day_";
	private const string LAYER_DAY_STARS	= "layer_stars_reward_";

	private const string TEXT_DAY_NB_GAINS	= "mc_nbr_gain_day_";
	private const string TEXT_DAY_TITLE	= "mc_txt_title_day_";

	private const string GIFT_DAY_HOLDER	= "mc_img_day_";

	/// <summary>
	/// Item id for each day, indexed by day minus one; GetGiftPerDay reads it with a range check,
	/// ShowAllDayGift reads it directly.
	/// </summary>
	public static uint[] DAY_GIFTS = new uint[NB_MAX_CONSECUTIVE_DAYS]{ 1281u, 808u, 1282u, 809u, 1283u };

	private sDailyRewardConfig m_config;

	private sPreviewItem[]	m_previewList;

	/// <summary>
	/// Time.timeSinceLevelLoad at the end of InitPopup; Update measures both display delays from
	/// it.
	/// </summary>
	private float 	m_displayTime;
	private bool	m_isGiftDisplayed;
	private bool	m_isDayDisplayed;
	/// <summary>
	/// Keeps Update idle until InitPopup has set up the clip and the start time.
	/// </summary>
	private bool	m_isPopupInitialized;

	private CallBackBtnMethod	m_OnResult;
	private System.Object		m_cbParam;

	public PopupDailyReward() : base( GUIManager.GUI_ELEM_TYPE.POPUP_DAILY_REWARD )
	{
		m_isPopupInitialized = false;
		m_isGiftDisplayed = false;
		m_isDayDisplayed = false;
		m_OnResult = null;
		m_cbParam = null;
	}

	public void InitPopupDailyReward(Transform _parent, sDailyRewardConfig _config, CallBackBtnMethod _OnResult, System.Object _cbParam)
	{
		name = "popup_daily_reward";
		_typePopup = "popup_daily_reward";

		transform.parent = _parent;
		transform.localPosition = Vector3.zero;

		m_config = _config;

		m_OnResult = _OnResult;
		m_cbParam = _cbParam;

		LoadPopupAsset("popup_event/", "INTERFACE_POPUP_EVENT_mc_daily_reward", LoadMode.EmbeddedThenRemote);
	}

	protected override void InitPopup()
	{
		m_isGiftDisplayed = false;
		
		GUIButton guiButtonClose = guiMovieClip.FindByTag( BTN_CLOSE ).GetComponent<GUIButton>();
		guiButtonClose.SetCallBack(guiType, OnButtonClose, null);
		
		GUIButton guiButtonOk = guiMovieClip.FindByTag( BTN_OK ).GetComponent<GUIButton>();
		guiButtonOk.SetCallBack(guiType, OnButtonOk, null);
		
		// Bubble text
		SetBubbleText( UTextManager.GetText("txt_popup_daily_reward") );
		
		// stars title		
		Utils.SetClipText(guiMovieClip, "mc_txt_title_daily_reward", "DailyReward");

		// day panels
		InitAllDayPanels();

		guiMovieClip.SetWrapMode( WrapMode.Once, true);
		
		LoadAndAttachImageToTagHolder( TAG_PNJ_HOLDER, "pnj/android/", "pnj_popup_tuto_01" );

		m_displayTime = Time.timeSinceLevelLoad;

		m_isPopupInitialized = true;
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		Destroy( gameObject );

		// m_previewList stays null until ShowAllDayGift runs, so a popup destroyed within its
		// first half second has no previews to destroy.
		if( null != m_previewList )
		{
			for( int i = 0; i < m_previewList.Length; ++i )
			{
				Destroy( m_previewList[i].objectPreview );
				Destroy( m_previewList[i].elemPreview );
			}
		}
		
		m_previewList = null;
	}

	// Update is called once per frame
	void Update ()
	{
		if( !m_isPopupInitialized ) return;

		// True while less than 0.5 s have passed, so the gift previews appear on the first frame
		// at or after 0.5 s.
		bool timeForDisplayGift = (Time.timeSinceLevelLoad - m_displayTime) < 0.5f;
		if ( !m_isGiftDisplayed && !timeForDisplayGift )
		{
			ShowAllDayGift();
		}
		// Strictly more than 1.0 s: with dayCount 3 and a start at 10.0 s, day 3 plays its unlock
		// animation on the first frame after 11.0 s, and the flag keeps it to one play.
		if (!m_isDayDisplayed && Time.timeSinceLevelLoad - m_displayTime > 1.0f) {
			m_isDayDisplayed = true;
			UnlockDay(m_config.dayCount);
		}
	}
	
	private void SetBubbleText(string _text)
	{
		Utils.SetClipText( guiMovieClip, "mc_txt_pnj_request", _text, Utils.TextFlag.VerticalCenter);
	}
	
	private void InitAllDayPanels()
	{
		for (int dayIndex = 0; dayIndex < NB_MAX_CONSECUTIVE_DAYS; ++dayIndex)
		{
			var day = dayIndex + 1;
			// Two-digit suffix matching the clip tags, so day 3 addresses names ending in "03".
			var dayText = string.Format("{0:D2}", day);
			Utils.SetClipText(guiMovieClip, TEXT_DAY_TITLE + dayText, "DAY " + day );

			// lock
			var isUnlocked = day < m_config.dayCount;
			// Only days before dayCount lose their lock: with dayCount 3, days 1 and 2 show no
			// lock, while days 3 to 5 keep it until UnlockDay animates day 3.
			var lockLayer = guiMovieClip.GetLayer( LAYER_DAY_LOCK + dayText );
			lockLayer.Visible = !isUnlocked;

			// fill with value if item is gold quantity
			int nbGain = 0;
			// Only days whose gift reports a count get a label, so a gain of 50 shows "x50"; other
			// days keep the asset's text.
			if (GetGainPerDay(day, out nbGain))
			{				
				Utils.SetClipText(guiMovieClip, TEXT_DAY_NB_GAINS + dayText, "x" + nbGain );
			}
		}

	}

	/// <summary>
	/// Returns false with a gain of 0 for days outside 1..5 and for gifts whose item type id is not
	/// 400; otherwise it outputs the item's GainValue.
	/// </summary>
	public static bool GetGainPerDay(int _day, out int _gain)
	{
		_gain = 0;
		if (_day <= 0 || _day > NB_MAX_CONSECUTIVE_DAYS)
		{
			return false;
		}
		var itemModel = ItemModel.GetItemModel( GetGiftPerDay(_day) );
		if (itemModel.itemTypeId == 400u)
		{
			_gain = itemModel.GainValue;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Maps days 1..5 to DAY_GIFTS[day - 1], so day 2 gives the second entry; any other day gives
	/// 0.
	/// </summary>
	public static uint GetGiftPerDay(int _day)
	{
		if (_day <= 0 || _day > NB_MAX_CONSECUTIVE_DAYS)
		{
			return 0u;
		}
		return DAY_GIFTS[ _day - 1 ];
	}

	private void ShowAllDayGift()
	{
		if (m_isGiftDisplayed)	return;

		m_previewList = new sPreviewItem[NB_MAX_CONSECUTIVE_DAYS];

		for (int i = 0; i < NB_MAX_CONSECUTIVE_DAYS; ++i) {

			var day = i + 1;
			var dayText = string.Format("{0:D2}", day);
			uint itemId = DAY_GIFTS[i];

			ItemModel itemModel	= ItemModel.GetItemModel( itemId );

			m_previewList[ i ] = new sPreviewItem();
			// The model wraps the item with id 0 in the NORMAL state, and InitItemView builds the
			// display objects from it.
			m_previewList[ i ].elementModel = new ElementModel( 0u, itemModel, Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL );

			InitItemView( GIFT_DAY_HOLDER + dayText, m_previewList[ i ] );
		}

		m_isGiftDisplayed = true;
	}
	
	/// <summary>
	/// Returns false for null data, an empty tag or a tag not found in the clip; otherwise it
	/// returns true, even when the factory returns no object.
	/// </summary>
	private bool InitItemView( string _placeholderTag, sPreviewItem _previewData )
	{
		if( null == _previewData || string.IsNullOrEmpty(_placeholderTag) )
		{
			return false;
		}
		
		var _placeHolderClip	= guiMovieClip.FindByTag( _placeholderTag );

		if( null != _placeHolderClip )
		{
			Vector3 _position = _placeHolderClip.transform.position;

			_previewData.objectPreview = ObjectFactory.instance.createObjectPreview( _previewData.elementModel, graphicView, true, 40f, 11 );

			if( null != _previewData.objectPreview )
			{
				_previewData.objectPreview.transform.position = _position;

				_previewData.objectPreview.transform.localScale = new Vector3( 1.25f, 1.25f, 1.0f );
			}

			// Cloth and food items get only the preview; other items also get a full element.
			if( !_previewData.elementModel.itemModel.IsCloth() && !_previewData.elementModel.itemModel.IsFood() )
			{
				_previewData.elemPreview = ObjectFactory.instance.createObject( _previewData.elementModel, graphicView.transform, true );

				if( null != _previewData.elemPreview )
				{	
					_previewData.elemPreview.LoadOrUnloadAsset( true );

					// Places the element one unit lower in z than the holder and the preview.
					_position.z -= 1;

					_previewData.elemPreview.transform.position = _position;

					_previewData.elemPreview.transform.localScale = Vector3.one;

					// The element is shown only when no preview could be created, so at most one
					// of the two is visible.
					_previewData.elemPreview.SetVisible( null == _previewData.objectPreview );
					_previewData.elemPreview.SetLayerObject( 11 );
				}
			}

			return true;
		}

		return false;
		
	}
	
	/// <summary>
	/// Show feedbacks about unlock day
	/// </summary>
	/// <param name="_day">1 - NB_MAX_CONSECUTIVE_DAYS</param>
	private void UnlockDay( int _day )
	{
		// Days outside 1..5, such as a dayCount of 0, play no animation.
		if (_day <= 0 || _day > NB_MAX_CONSECUTIVE_DAYS)
		{
			return;
		}

		var day = _day;
		var dayText = string.Format("{0:D2}", day);

		UnityEngine.Debug.Log("UnlockDay " + day);

		// The cast yields null when the tagged clip is not a UMovieClip, and then nothing plays.
		UMovieClip lockClip = guiMovieClip.FindByTag("mc_lock_day_" + dayText) as UMovieClip;
		if (null != lockClip)
		{
			lockClip.SetState("unlock");
			lockClip.SetWrapMode( WrapMode.Once, true);
			lockClip.Play(true);
		}
	}

	/// <summary>
	/// Both buttons act the same: close first, then notify the caller with the parameter given to
	/// InitPopupDailyReward, not the button's own parameter.
	/// </summary>
	private bool OnButtonClose( System.Object param )
	{
		ClosePopup();
		
		if( null != m_OnResult )
		{
			m_OnResult( m_cbParam );
		}
		
		return true;
	}

	private bool OnButtonOk( System.Object param )
	{	
		ClosePopup();
		
		if( null != m_OnResult )
		{
			m_OnResult( m_cbParam );
		}
		
		return true;
	}
}
