/*
 * Shows a message popup with one OK button. InitPopupOK stores the text, parameter and callback,
 * then requests the popup asset. InitPopup later sets the vertically centered text and wires the
 * OK button to OnBtnOK with the stored parameter.
 */
using UnityEngine;

public class PopupOK : PopupBase
{
	private const string MC_TEXT_POPUP       = "mc_txt_event_talk6";
	private const string BTN_OK							= "btn_ok";

	private string m_text;
	private object m_param;
	private CallBackBtnMethod m_OnOK;

	public PopupOK() : base(GUIManager.GUI_ELEM_TYPE.POPUP_OK)
	{
	}
	public void InitPopupOK(Transform parent, string text, object param, CallBackBtnMethod OnOK)
	{
		_typePopup = "popup_ok";
		transform.parent = parent;
		transform.localPosition = PopupConstants.POPUP_POSITION;
		gameObject.name = _typePopup;
		m_text = text;
		m_OnOK = OnOK;
		m_param = param;

		LoadPopupAsset("popup_event_embedded/", "INTERFACE_POPUP_EVENT_mc_ok_popup", LoadMode.EmbeddedThenRemote);
	}

	protected override void InitPopup()
	{
		guiMovieClip.SetWrapMode(WrapMode.Once);
		gameObject.SetLayerRecursively(11);
		Utils.SetClipText(guiMovieClip, MC_TEXT_POPUP, m_text, Utils.TextFlag.VerticalCenter);

		InitButtons();
	}

	private void InitButtons()
	{
		GUIButton[] arrayButton = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
		foreach (GUIButton button in arrayButton)
		{
			switch (button.buttonName)
			{
			case BTN_OK:
				button.SetCallBack(guiType, OnBtnOK);
				button.Param(m_param);
				break;
			}
		}
	}

	private bool OnBtnOK(object param)
	{
		if (m_OnOK != null)
		{
			// The popup closes when the callback returns true or when no callback was given; a
			// false return leaves it open.
			if (m_OnOK(param))
				ClosePopup();
		}
		else
			ClosePopup();
		return true;
	}
}
