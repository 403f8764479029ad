/*
 * Shows the start popup over a mask in the loading background color. The player can begin a mobile
 * session with MobileSessionType.MobileUUID or with Facebook, or open the terms and privacy pages
 * through PopupMobileAppInfo's static openers. Each play choice closes the popup before starting
 * the session. The logo layer follows the locale check: InitLayers sets it once and subscribes to
 * EventFenvidorType, and OnDestroy unsubscribes.
 */
using System;
using MelviFen.Unity;
using UnityEngine;
using Facebook;

/// --------------------------------------------------
///  class PopupMobilePlayConnect
/// --------------------------------------------------
class PopupMobilePlayConnect : PopupBase
{
	#region member vars
	// consts	
	protected const string BTN_PLAY					= "btn_jouer";
	protected const string BTN_FACEBOOK_CONNECT		= "btn_connect";
	protected const string BTN_LEGAL				= "btn_legal";
	protected const string BTN_CONFIDENTIALITY		= "btn_confidentiality";
	
	protected const string LAYER_LOGO_FENVIDOR		= "logo_fenvidor";

	#endregion
	#region life cycle

	public PopupMobilePlayConnect() : base(GUIManager.GUI_ELEM_TYPE.POPUP_MOBILE_PLAY_CONNECT)
	{
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

		// The listener added in InitLayers is removed here, so fenvidor events no longer reach a
		// destroyed popup.
		EventManager.Instance.RemoveListener<EventFenvidorType>(OnVeldavoType);
	}

	public void InitPopupPlayConnect(Transform parent) {
		name = "popup_playconnect";
		_typePopup = "popup_playconnect";
		gameObject.name = "popup_playconnect";

		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = Vector3.zero;

		LoadPopupAsset("popup_start/",  "INTERFACE_POPUP_START_mc_playconnect_popup", PopupBase.LoadMode.EmbeddedThenRemote);
	}

	// PopupBase
	public override bool EnabledMaskPlane()
	{
		// Returns true for this popup, and InitPopup then colors the mask with the loading
		// background color.
		return true;
	}

	protected override void InitPopup()
	{
		SetMaskColor(PopupConstants.COLOR_LOADING_BG);

		InitButtons();
		InitLayers();
	}

	#endregion
	#region init widgets
	
	protected void InitButtons()
	{
		// Passing true includes inactive children. Buttons whose names match no case get no
		// callback.
		GUIButton[] buttons = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
		foreach (GUIButton btn in buttons) {
			switch (btn.buttonName)
			{			
			case BTN_PLAY:
				btn.SetCallBack(guiType, OnBtnPlay);
				break;
			case BTN_FACEBOOK_CONNECT:
				btn.SetCallBack(guiType, OnBtnFacebookConnect);
				break;
				
			case BTN_LEGAL:
				btn.SetCallBack(guiType, OnBtnLegal);
				break;
				
			case BTN_CONFIDENTIALITY:
				btn.SetCallBack(guiType, OnBtnConfidentiality);
				break;
			}
		}
	}

	protected void InitLayers()
	{
		// The listener keeps the logo in sync with later fenvidor changes, and the call below sets
		// its state at once.
		EventManager.Instance.AddListener<EventFenvidorType>(OnVeldavoType);
				
		SetFenvidorType(LocaleHelper.IsFenvidor());
	}

	#endregion
	#region callbacks

	/// <summary>
	/// Uses the flag carried by the event rather than querying LocaleHelper again.
	/// </summary>
	public void OnVeldavoType(EventFenvidorType _eventFenvidorType)
	{
		SetFenvidorType(_eventFenvidorType.IsFenvidor());
	}

	public void SetFenvidorType(bool _isVeldavoType)
	{
		// Clip type layers
		Utils.SetClipLayerVisible(guiMovieClip, LAYER_LOGO_FENVIDOR, _isVeldavoType);		
	}

	protected bool OnBtnPlay(System.Object param)
	{
		// The popup closes before the session starts.
		ClosePopup();

		MobileSession.Start(MobileSessionType.MobileUUID);
		return true;
	}
	
	protected bool OnBtnFacebookConnect(System.Object param)
	{
		ClosePopup();
				
		MobileSession.Start(MobileSessionType.FacebookConnect);
		return true;
	}
	
	/// <summary>
	/// Uses the shared static opener, so both popups send the same query string.
	/// </summary>
	protected bool OnBtnLegal(System.Object param)
	{
		PopupMobileAppInfo.OpenUrlLegal();
		return true;
	}
	
	protected bool OnBtnConfidentiality(System.Object param)
	{
		PopupMobileAppInfo.OpenUrlConfidentiality();
		return true;
	}
	#endregion
}
