/*
 * Shows a general message popup with optional yes and no answers. InitPopupGen attaches the object
 * to a parent, stores the text, parameter and both callbacks, then requests the popup asset.
 * InitPopup later reads those fields to fill the text and wire the buttons, so they must be set
 * before it runs. A button whose callback is null is hidden. Each answer closes the popup only
 * when its callback returns true.
 */
using UnityEngine;

public class PopupGen : PopupBase
{
	private const string MC_TEXT_POPUP       = "mc_txt_event_talk6";

	private const string BTN_YES							= "btn_yes";
	private const string BTN_NO								= "btn_no";
	private const string BTN_CLOSE							= "btn_close";
	private const string BTN_ASK							= "btn_ask";

	private const string LAYER_BTN_CLOSE					= "layer_btn_close";
	private const string LAYER_BTN_ASK						= "layer_btn_ask";

	private string m_text;
	private object m_param;
	private CallBackBtnMethod m_OnYes;
	private CallBackBtnMethod m_OnNo;

	public PopupGen() : base(GUIManager.GUI_ELEM_TYPE.POPUP_GEN)
	{
	}

	public void InitPopupGen(Transform parent, string text, object param, CallBackBtnMethod OnYes, CallBackBtnMethod OnNo)
	{
		transform.parent = parent;
		m_text = text;
		_typePopup = "popup_gen";
		transform.localPosition = PopupConstants.POPUP_POSITION;
		gameObject.name = _typePopup;
		m_OnNo = OnNo;
		m_OnYes = OnYes;
		m_param = param;

		LoadPopupAsset("popup_event_embedded/", "INTERFACE_POPUP_EVENT_mc_gen_popup", LoadMode.EmbeddedThenRemote);
	}

	protected override void InitPopup()
	{
		guiMovieClip.SetWrapMode(WrapMode.Once);
		gameObject.SetLayerRecursively(11);
		MelviFen.Unity.UMovieClipText clipText = guiMovieClip.FindByTag(MC_TEXT_POPUP).GetComponentInChildren<MelviFen.Unity.UMovieClipText>();
		// If the text manager has no text for m_text, the string is shown as literal text.
		// Otherwise m_text is used as a text id: an id with a table entry sets textId and clears
		// text.
		if (string.IsNullOrEmpty(MelviFen.Unity.UTextManager.GetText(m_text)))
		{
			clipText.text = m_text;
			clipText.textId = string.Empty;
		}
		else
		{
			clipText.text = string.Empty;
			clipText.textId = m_text;
		}
		InitButtons();
		_movieClip.GetLayer(LAYER_BTN_ASK).Visible = false;
	}

	private void InitButtons()
	{
		GUIButton[] arrayButton = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
		foreach (GUIButton button in arrayButton)
		{
			switch (button.buttonName)
			{
			case BTN_ASK:
				button.GetMovieClip().Visible = false;
				break;
			case BTN_YES:
				if (m_OnYes!=null)
				{	
					button.SetCallBack(guiType, OnBtnYes);
					button.Param(m_param);
				}
				else
				{
					button.GetMovieClip().Visible = false;
				}
				break;
			case BTN_NO:
				if (m_OnNo!=null)
				{	
					button.SetCallBack(guiType, OnBtnNo);
					button.Param(m_param);
				}
				else
				{
					button.GetMovieClip().Visible = false;
				}
				break;
			case BTN_CLOSE:
				// The close button reuses the no handler, so it is only usable when m_OnNo is set.
				// Unlike the no button, it gets no parameter attached.
				if (m_OnNo!=null)
				{
					button.SetCallBack(guiType, OnBtnNo);
				}
				else
				{
					button.Visible = false;
				}
				break;
			}
		}
	}

	private bool OnBtnYes(object param)
	{
		if (m_OnYes != null)
		{
			// A false return keeps the popup open so the caller can refuse the answer.
			if (m_OnYes(param))
				ClosePopup();
		}
		else
			ClosePopup();
		return true;
	}

	private bool OnBtnNo(object param)
	{
		if (m_OnNo != null)
		{
			if (m_OnNo(param))
				ClosePopup();
		}
		else
			ClosePopup();
		return true;
	}
}
