/*
 * Shows an error popup with an optional message and routes its buttons to a retry handler.
 * InitPopupServiceError stores the message and callback, hides the HUD header, places the popup
 * under the given parent and starts loading the asset. InitPopup then uses the loaded clip to set
 * layers, wire the buttons and write the message.
 */
using MelviFen.Unity;
using UnityEngine;

public class PopupServiceError : PopupBase {
	private const string BTN_CLOSE = "btn_close";
	public const string BTN_RETRY = "btn_retry";
	private const string TXT_MESSAGE = "mc_txt_popup_error2";
	protected string m_strMessage;
    /// <summary>
    /// Optional; when it is null, pressing either button simply closes the popup.
    /// </summary>
    private CallBackBtnMethod m_onRetryCallBack;

	public PopupServiceError() : base(GUIManager.GUI_ELEM_TYPE.NONE) {
	}
	
	public void InitPopupServiceError(Transform parent, string strMessage = null, CallBackBtnMethod onRetryCallBack = null) {
		m_strMessage = strMessage;
		m_onRetryCallBack = onRetryCallBack;

		// hide header
		GameObject headerRoot = GameObject.Find("hud_header_root");
		if (headerRoot != null) {
			headerRoot.SetActive(false);
		}

		_typePopup = "popup_service_error";
        name = "popup_service_error";
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;
		
		string tag = "INTERFACE_POPUP_EVENT_mc_error_popup";
		
        LoadPopupAsset("popup_event_embedded/", tag, PopupBase.LoadMode.EmbeddedThenRemote);
	}
	
	protected override void InitPopup() {
		Utils.SetLayerRecursively(gameObject, GUIManager.POPUP_LAYER);
		Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);
		
		InitButton();

		// The whole popup was first put on POPUP_LAYER, so only the close button is moved to
		// LAYER_GUI; swapping these steps would undo that.
		UMovieClipBase btnClose = guiMovieClip.FindByTag(BTN_CLOSE);
		Utils.SetLayerRecursively(btnClose.gameObject, GUIManager.LAYER_GUI);
        // With a null or empty message, the asset's own text stays in place.
        if (!string.IsNullOrEmpty(m_strMessage))
        {
            Utils.SetClipText(guiMovieClip, TXT_MESSAGE, m_strMessage, Utils.TextFlag.VerticalCenter);
        }
	}
	
	protected void InitButton() {
		GUIButton[] buttons = graphicView.gameObject.GetComponentsInChildren<GUIButton>(true);
		if (buttons == null || buttons.Length == 0) {
			Debug.LogError("buttons not found");
		}
		
		foreach (GUIButton it in buttons) {
			it.rootMovieClip = guiMovieClip;
			switch (it.buttonName) {
				case BTN_RETRY:
                case BTN_CLOSE:
					// The close button shares the retry handler, so closing also calls the retry
					// callback when one was given.
					it.SetCallBack(guiType, onBtnRetry, null, null, null, null, null);
					break;
			}
		}
	}

    /// <summary>
    /// Returns true in every case; the popup stays open only when a callback exists and returns
    /// false.
    /// </summary>
    private bool onBtnRetry(object param)
    {
        if (m_onRetryCallBack != null)
        {
            if (m_onRetryCallBack(param))
            {
                ClosePopup();
            }
        }
        else {
            ClosePopup();
        }

        return true;
    }
	
}
