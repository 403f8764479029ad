/*
 * Fenvidor logo screen: a PopupLogo fixed to the loading asset, a white background and two
 * seconds, with an optional finish callback.
 */
using UnityEngine;

public class PopupLogoFenvidor : PopupLogo
{
	protected const float DEFAULT_DURATION = 2.0f;
	protected static readonly Color DEFAULT_COLOR = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	public PopupLogoFenvidor() : base()
    {
	}
	
    public void InitPopupLogoFenvidor(Transform _parent, LogoFinishDelegate dlgtLogoFinish = null)
    {
		InitPopupLogo(_parent, "popup_logo_fenvidor", "popup_loading/", "INTERFACE_POPUP_LOADING_mc_popup_mandadori", DEFAULT_COLOR, DEFAULT_DURATION, dlgtLogoFinish);
	}
}
