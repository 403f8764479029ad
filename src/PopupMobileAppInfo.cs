/*
 * Shows an info popup whose buttons close it, stop the mobile session, or open the terms, privacy
 * and support pages in the system browser. The three static openers need no instance, and
 * PopupMobilePlayConnect reuses the terms and privacy ones. InitPopupMobileAppInfo parents the
 * object and requests the clip asset. InitPopup then wires the buttons by their buttonName, sets
 * the logo layer from the locale check, and attaches the character image to its holder.
 */
using System;
using MelviFen.Unity;
using UnityEngine;
using Facebook;

/// --------------------------------------------------
///  class PopupMobileAppInfo
/// --------------------------------------------------
class PopupMobileAppInfo : PopupBase
{
	#region member vars
	// consts
	protected const string TAG_PNJ_HOLDER			= "mc_pnj";
	protected const string BTN_CLOSE				= "btn_close";
	protected const string BTN_LOGOUT				= "btn_logout";
	protected const string BTN_CONTACT				= "btn_contact_us";
	protected const string BTN_LEGAL				= "btn_legal";
	protected const string BTN_CONFIDENTIALITY		= "btn_confidentiality";

	protected const string LAYER_LOGO_FENVIDOR		= "logo_fenvidor";

	#endregion
	#region static methode

	/// <summary>
	/// Appends the locale and language query from constructRequestParams to the terms page address,
	/// then hands the result to Application.OpenURL. It is static so other popups can call it
	/// without an instance.
	/// </summary>
	public static void OpenUrlLegal()
	{
		string _url_encoded = "http://www.game-site.example/terms-of-service/" + constructRequestParams();

		Application.OpenURL(_url_encoded);
	}

	public static void OpenUrlConfidentiality()
	{
		string _url_encoded = "http://www.game-site.example/privacy-policy/" + constructRequestParams();

		Application.OpenURL(_url_encoded);
	}

	/// <summary>
	/// Unlike the terms and privacy openers, the support page is opened with no query string.
	/// </summary>
	public static void OpenUrlContactUs()
	{
		string _url_encoded = "https://support.studio.example/hc/en-us/categories/200054992-MY-PERFECT-MAN";
		
		Application.OpenURL(_url_encoded);
	}

	public static string constructRequestParams()
	{
		// The query string carries 1 or 0 for the fenvidor locale check and the short code of the
		// current language, e.g. "?fenvidor=0&lang=" followed by that code.
		string url_requestParam = "?fenvidor=" + (LocaleHelper.IsFenvidor() ? 1 : 0) + "&lang=" +
										  Const.languagesDiminutif[(int)Const.CURRENT_LANG];		
		return url_requestParam;
	}

	#endregion
	#region life cycle

	public PopupMobileAppInfo() : base(GUIManager.GUI_ELEM_TYPE.POPUP_MOBILE_APP_INFO)
	{
	}

	/// <summary>
	/// Sets the names, parents the object at the parent's origin and starts loading the clip.
	/// InitPopup reads guiMovieClip, so it depends on this load.
	/// </summary>
	public void InitPopupMobileAppInfo(Transform parent) {
		name = "popup_app_info";
		_typePopup = "popup_app_info";
		gameObject.name = "popup_app_info";

		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = Vector3.zero;

		LoadPopupAsset("popup_game/", "INTERFACE_POPUP_GAME_mc_info", PopupBase.LoadMode.EmbeddedThenRemote);
	}

	protected override void InitPopup()
	{
		InitButtons();
		InitLayers();

		LoadAndAttachImageToTagHolder(TAG_PNJ_HOLDER, "pnj/android/", "pnj_popup_tuto_01");
	}

	#endregion
	#region init widget section

	protected void InitButtons()
	{
		// Passing true also returns buttons on inactive children, so buttons under hidden layers
		// still get callbacks. Buttons whose names match no case get no callback.
		GUIButton[] buttons = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
		foreach (GUIButton btn in buttons) {
			switch (btn.buttonName)
			{
			case BTN_CLOSE:
				btn.SetCallBack(guiType, OnBtnClose);
				break;
			
			case BTN_LOGOUT:
				btn.SetCallBack(guiType, OnBtnLogout);
				break;
			
			case BTN_CONTACT:
				btn.SetCallBack(guiType, OnBtnContactUs);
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
		// bottom part visibility
		bool isVeldavoType = LocaleHelper.IsFenvidor();
		SetFenvidorType(isVeldavoType);
	}

	#endregion
	#region callbacks

	/// <summary>
	/// The fenvidor logo layer is shown only when the flag is true.
	/// </summary>
	public void SetFenvidorType(bool _isVeldavoType)
	{
		// Clip type layers
		Utils.SetClipLayerVisible(guiMovieClip, LAYER_LOGO_FENVIDOR, _isVeldavoType);		
	}

	protected bool OnBtnClose(System.Object param)
	{
		ClosePopup();
		return true;
	}
	
	protected bool OnBtnLogout(System.Object param)
	{
		// The popup is closed first, then the session is stopped.
		ClosePopup();

		MobileSession.Stop(true);
		return true;
	}
	
	protected bool OnBtnLegal(System.Object param)
	{
		OpenUrlLegal();
		return true;
	}
	
	protected bool OnBtnConfidentiality(System.Object param)
	{
		OpenUrlConfidentiality();
		return true;
	}
	
	protected bool OnBtnContactUs(System.Object param)
	{
		OpenUrlContactUs();
		return true;
	}
	#endregion
}
