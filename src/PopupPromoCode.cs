/*
 * Lets the player type a promo code, limited to uppercase letters and digits, and submits it as a
 * WSRequestConsumeCode that references this popup. ConfirmRequest takes the outcome: on success it
 * closes the popup and calls the caller's callback with true; on failure it shows a localized
 * error and clears the field. The close button calls the same callback with false. The caller's
 * parameter is passed back unchanged either way.
 */
using UnityEngine;

using MelviFen.Unity;

public class PopupPromoCode : PopupBase {
	
	public delegate void OnPopupPromoCode(bool _success, object _cbParam);
	
	private const string MC_TXT_PROMO_DESC = "mc_promocode";
	private const string MC_TXT_ERROR_PROMO_CODE = "mc_txt_promocode_error";
	private const string MC_TXT_ENTER_CODE = "mc_txt_enter_promocode";

	private const string BTN_OK = "btn_ok";
	private const string BTN_CLOSE = "btn_close";

	private UMovieClipText m_textError = null;
	/// <summary>
	/// Non-null while a code request exists; OnCheckAccept reads its state to block OK while it is
	/// WAITING.
	/// </summary>
	private WSRequestModel m_currentRequest = null;
	private InputField m_inputField = null;

	private object m_cbParam = null;

	private OnPopupPromoCode m_OnClose = null;

	public PopupPromoCode() : base(GUIManager.GUI_ELEM_TYPE.POPUP_PROMO_CODE) {}

	public void InitPopupPromoCode(Transform parent, object cbparam, OnPopupPromoCode OnClose)
	{
		_typePopup = "popup_promo_code";
		gameObject.name = _typePopup;
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;
		
		m_OnClose = OnClose;
		
		m_cbParam = cbparam;
		
		LoadPopupAsset("popup_game/", "INTERFACE_POPUP_GAME_mc_promocode_popup", LoadMode.EmbeddedThenRemote);
	}
	
	protected override void InitPopup()
	{
		// Input is converted to upper case. Pressing validate calls OnInputValid, and each edit
		// calls OnInputChange.
		m_inputField = InputField.CreateComponent(gameObject, Utils.GetMovieClipText(guiMovieClip, MC_TXT_ENTER_CODE), 30, true, OnInputValid, OnInputChange, null, InputField.CHARSET.UPPERCASE|InputField.CHARSET.NUMBER, InputField.CONVERT.TO_UPPER, string.Empty);
		
		InitBtn();
		InitText();

		m_currentRequest = null;
	}

	private void InitBtn()
	{
		GUIButton[] buttons = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
		for (int i = 0; i < buttons.Length; i++)
		{
			switch (buttons[i].buttonName)
			{
			case BTN_OK:
				buttons[i].SetCallBack(guiType, OnButtonValid, OnCheckAccept, null, null, null, null);
				break;
			case BTN_CLOSE:
				buttons[i].SetCallBack(guiType, OnButtonClose, null, null, null, null, null);
				break;
			}
		}
	}

	private void InitText()
	{
		m_textError = Utils.GetMovieClipText(guiMovieClip, MC_TXT_ERROR_PROMO_CODE);
		m_textError.Visible = false;

		Utils.SetClipText(guiMovieClip, MC_TXT_PROMO_DESC, "txt_txt_promocode_popup", Utils.TextFlag.UseTextID);
	}
	
	/// <summary>
	/// Hides a shown error as soon as the player types again.
	/// </summary>
	private void OnInputChange(string text, object userParam)
	{
		if (text.Length > 0 && m_textError.Visible)
			m_textError.Visible = false;
	}

	/// <summary>
	/// Submitting from the keyboard takes the same path as the OK button.
	/// </summary>
	private void OnInputValid(string text, object userParam)
	{
		OnButtonValid();
	}

	/// <summary>
	/// An empty field posts nothing. The method returns true either way.
	/// </summary>
	private bool OnButtonValid(object obj = null)
	{
		string text = m_inputField.GetText();
		if (text.Length > 0)
		{
			m_currentRequest = new WSRequestConsumeCode(text, this);
			m_currentRequest.PostRequest();
		}
		return true;
	}

	/// <summary>
	/// On success the popup closes before the callback runs. On failure the request is dropped so
	/// OK can be accepted again. Codes not listed below leave the previous error text but still
	/// make it visible, and the field is cleared.
	/// </summary>
	public void ConfirmRequest(bool success, WSConst.CodeType code)
	{
		if (success)
		{
			ClosePopup();
			
			if (m_OnClose != null)
			{
				m_OnClose(true, m_cbParam);
			}
		}
		else
		{
			m_currentRequest = null;

			switch (code)
			{
			case WSConst.CodeType.USERCODE_ERROR_CODE_NOT_FOUND:
				m_textError.text = UTextManager.GetText("txt_promocode_error_code_not_found");
				break;
			case WSConst.CodeType.USERCODE_ERROR_CODE_DEPLETED:
				m_textError.text = UTextManager.GetText("txt_promocode_error_code_depleted");
				break;
			case WSConst.CodeType.USERCODE_ERROR_CODE_ALREADY_USED_BY_PLAYER:
				m_textError.text = UTextManager.GetText("txt_promocode_error_code_already_use");
				break;
			case WSConst.CodeType.USERCODE_ERROR_CODE_WITH_INVALID_NUMBER_OF_PARAMS:
				m_textError.text = UTextManager.GetText("txt_promocode_error_code_invalid_param");
				break;

			case WSConst.CodeType.USERCODE_ERROR_CANT_ADD_SELF_AS_FRIEND:
				m_textError.text = UTextManager.GetText("txt_promocode_error_add_himself");
				break;
			case WSConst.CodeType.USERCODE_ERROR_REQUEST_FAILED:
				m_textError.text = UTextManager.GetText("txt_promocode_error_request_failed");
				break;
			}

			m_textError.Visible = true;
            m_inputField.SetText(string.Empty);
		}
	}

	/// <summary>
	/// A finished or failed request no longer blocks acceptance; only one still WAITING does.
	/// </summary>
	private bool OnCheckAccept(object param)
	{
		// accept only if there is a code and no request is in progress
		return m_inputField.GetText() != string.Empty && (m_currentRequest == null || m_currentRequest.stateRequest != WSManager.StateRequest.WAITING);
	}

	/// <summary>
	/// Closing by hand reports false to the caller's callback.
	/// </summary>
	private bool OnButtonClose(object param)
	{
		ClosePopup();
		
		if (m_OnClose != null)
		{
			m_OnClose(false, m_cbParam);
		}
		
		return true;
	}
}
