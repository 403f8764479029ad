/*
 * Base for timed logo screens. InitPopupLogo stores a duration, a background colour and a finish
 * callback, then requests the asset. InitPopup sets layers, one-shot animations and the mask
 * colour before starting Wait. Wait closes the popup after the duration and then invokes the
 * callback, if any.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class PopupLogo : PopupBase
{
	public delegate void LogoFinishDelegate();

	protected float m_fDuration;

	protected LogoFinishDelegate m_dlgtLogoFinish;
	
	protected Color m_colorBackground;

	public PopupLogo() : base(GUIManager.GUI_ELEM_TYPE.NONE)
    {
	}
	
    public void InitPopupLogo(Transform _parent, string _strPopupName, string _strPopupPath, string _strPopupAsset, Color colorBackground, float _fDuration, LogoFinishDelegate dlgtLogoFinish)
    {
		_typePopup = _strPopupName;	
		
		gameObject.name		= _strPopupName;

		// parameters
		gameObject.transform.parent = _parent;
		gameObject.transform.localPosition	= PopupConstants.POPUP_POSITION;

		m_fDuration = _fDuration;
		m_dlgtLogoFinish = dlgtLogoFinish;
		m_colorBackground = colorBackground;
		
		LoadPopupAsset( _strPopupPath, _strPopupAsset, LoadMode.Embedded);
	}
	
	protected override void InitPopup()
    {
		Utils.SetLayerRecursively( gameObject , 11 );

		Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);

		SetMaskColor( (Color32)m_colorBackground );

		StartCoroutine(Wait());
	}
		
	protected IEnumerator Wait()
	{
		yield return new WaitForFixedUpdate();// Wait a frame to show the background when the GUI manager initializes.
		// Timed from after the fixed-update wait, so the logo stays on screen slightly longer than
		// m_fDuration.
		yield return new WaitForSeconds(m_fDuration);
		ClosePopup();
		
		if(null != m_dlgtLogoFinish)
			m_dlgtLogoFinish();
	}
	
	void Update()
	{
	}
}
