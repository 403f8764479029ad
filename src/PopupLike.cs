/*
 * Shows a "like us" popup. Its close and like buttons both close it and call the stored callback
 * with the button's parameter, and the like button then also opens an external page. InitPopupLike
 * places the popup and requests its asset, and InitPopup wires buttons by name and sets the title
 * text.
 */
using System;
using MelviFen.Unity;

public class PopupLike : PopupBase 
{
	private const string BTN_CLOSE = "btn_close";
	private const string BTN_LIKE = "btn_like_us";

	private const string TAG_MC_TEXT_TITLE = "mc_txt";
	private const string ID_TEXT_TITLE = "txt_like";

	private CallBackBtnMethod m_onClose = null;

	public PopupLike() : base( GUIManager.GUI_ELEM_TYPE.POPUP_LIKE )
	{
	}

	public void InitPopupLike( UnityEngine.Transform parent, CallBackBtnMethod onClose )
	{
		_typePopup = "popup_like";

		gameObject.name = _typePopup;
		
		transform.parent = parent;
		transform.localPosition = PopupConstants.POPUP_POSITION;

		m_onClose = onClose;

		LoadPopupAsset( "popup_event/", "INTERFACE_POPUP_EVENT_mc_like_us_popup", LoadMode.EmbeddedThenRemote );
	}
		
	protected override void InitPopup()
	{
		InitButtons();

		InitTexts();
	}

	private void InitButtons()
	{
		// Buttons are matched by buttonName; any other name is left without a callback.
		GUIButton[] buttons = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
		foreach( GUIButton button in buttons)
		{			
			switch( button.buttonName )
			{
				case BTN_CLOSE:
					{
						button.SetCallBack( guiType, OnBtnClose, null );
					}
					break;

				case BTN_LIKE:
					{
						button.SetCallBack( guiType, OnBtnLike, null );
					}
					break;
			}
		}
	}

	private void InitTexts()
	{
		Utils.SetClipText( guiMovieClip, TAG_MC_TEXT_TITLE, ID_TEXT_TITLE, Utils.TextFlag.VerticalCenter | Utils.TextFlag.UseTextID );
	}
	
	private bool OnBtnClose( System.Object o )
	{
		ClosePopup();

		if(null != m_onClose)
		{
			m_onClose(o);
		}
		
		return true;
	}

	private bool OnBtnLike( System.Object o )
	{
		ClosePopup();

		if(null != m_onClose)
		{
			m_onClose(o);
		}

		// Opened only after the popup has closed and the callback has run.
		UnityEngine.Application.OpenURL("https://social.example/pages/game-page");

		return true;
	}
}
