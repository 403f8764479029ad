using UnityEngine;

/// <summary>
/// Waiting box without buttons: shows a message while the game waits (server queue full, gifts
/// being sent, account migration). With a duration it closes by itself when the time is over;
/// with a negative duration the caller closes it. The message can be changed while it is shown.
/// </summary>
public class PopupWait : PopupBase
{
	private const string MC_TEXT_POPUP = "mc_txt_event_talk6";

	private string m_text = string.Empty;
	private float m_duration = -1f;

	public PopupWait() : base(GUIManager.GUI_ELEM_TYPE.NONE)
	{
	}

	public void InitPopupWait(Transform parent, float duration, string text)
	{
		_typePopup = "popup_wait";
		transform.parent = parent;
		transform.localPosition = PopupConstants.POPUP_POSITION;
		gameObject.name = _typePopup;
		m_duration = duration;
		m_text = (text != null) ? text : string.Empty;

		LoadPopupAsset("popup_event_embedded/", PopupConstants.POPUP_WAIT_ASSET, LoadMode.EmbeddedThenRemote);
	}

	protected override void InitPopup()
	{
		Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Loop);
		Utils.SetClipText(guiMovieClip, MC_TEXT_POPUP, m_text, Utils.TextFlag.VerticalCenter);
	}

	public void UpdateText(string text)
	{
		m_text = (text != null) ? text : string.Empty;
		if (guiMovieClip != null)
		{
			Utils.SetClipText(guiMovieClip, MC_TEXT_POPUP, m_text, Utils.TextFlag.VerticalCenter);
		}
	}

	public override void Update()
	{
		// The time counts from the moment the popup is shown.
		if (m_duration < 0f || !m_visible || isClosing())
		{
			return;
		}
		m_duration -= Time.deltaTime;
		if (m_duration <= 0f)
		{
			ClosePopup();
		}
	}
}
