/*
 * Shows the welcome intro popup. InitPopupIntroStart places it, stores the next-step callback and
 * requests its asset. InitPopup then sets layers and one-shot animations, fills the title and
 * text, hooks the OK button and starts loading the character texture. When the texture arrives,
 * OnPnjLoaded builds a textured plane for it and plays a sound. OK closes the popup and hands this
 * instance to the callback, and OnDestroy destroys the plane.
 */
using System;
using UnityEngine;
using MelviFen.Unity;
using System.Collections.Generic;
using System.Linq;

public class PopupIntroStart : PopupBase 
{
	// Popup
	private const string TXT_TITLE				= "mc_txt_title_welcome_fairy";
	private const string TXT_MISSION			= "mc_txt_welcome_fairy";
	private const string PNJ_HOLDER				= "mc_pnj";
	private const string PNJ_IMAGE				= "pnj_popup_tuto_01";

	private const string BASE_CLIP				= "mc_mission_step";
	private const string MC_SHINNINGSTAR		= "mc_shinningstars";

	//Button List
	private const string BTN_OK					= "btn_ok";	
		
		
	/// <summary>
	/// Created only by OnPnjLoaded, and only when the holder tag exists; OnDestroy destroys it.
	/// </summary>
	GameObject _planePnj = null;

	// cb
	private CallBackBtnMethod _OnButtonNext	= null;
		
	public PopupIntroStart() : base( GUIManager.GUI_ELEM_TYPE.NONE )
	{
	}
	
	public void InitPopupIntroStart( Transform parent, CallBackBtnMethod OnButtonNext)
	{
		transform.parent	= parent;
		transform.localPosition	= PopupConstants.POPUP_POSITION;
		name				= "popup_intro_start";
		_typePopup			= "popup_intro_start";
		_OnButtonNext		= OnButtonNext;

		LoadPopupAsset("popup_start/", "INTERFACE_POPUP_START_mc_welcome_popup", LoadMode.EmbeddedThenRemote);
	}
	
	public override void OnDestroy()
	{
		Destroy(_planePnj);
		base.OnDestroy();
	}
	
	protected override void InitPopup()
	{
		// Puts every child object on layer 11, the same layer the character plane is given.
		Utils.SetLayerRecursively( gameObject , 11 );
		guiMovieClip.SetWrapMode( WrapMode.Once, true);
		guiMovieClip.SetState("welcome_popup");
		
		Utils.SetWrapAnimationRecursively(guiMovieClip.gameObject, WrapMode.Once);

		var mc_vig_welcome_anim = guiMovieClip.FindByTag("mc_vig_welcome_001") as UMovieClip;
		Utils.SetWrapAnimationRecursively(mc_vig_welcome_anim.gameObject, WrapMode.Once);

		var pnjWww = ObjectFactory.instance.GetTexturePng("pnj/android/", PNJ_IMAGE);
		var objLoader = gameObject.AddComponent<ObjectLoader>();
		// OnPnjLoaded is registered as the loader's callback, so the plane is built there rather
		// than here.
		objLoader.SetParams(pnjWww, string.Empty, typeof(Texture), OnPnjLoaded);
		
		Utils.SetClipTextID( guiMovieClip, TXT_TITLE, "txt_popup_start_intro_title");
		Utils.SetClipTextID( guiMovieClip, TXT_MISSION, "txt_popup_start_intro_text");
		
		// Animations
		UMovieClip umcHeartAnim = guiMovieClip.FindByTag(BASE_CLIP) as UMovieClip;

		// Includes inactive children, so the OK button is wired even when hidden; each button also
		// gets the root clip.
		GUIButton[] buttonArray = graphicView.GetComponentsInChildren<GUIButton>(true);		
		foreach( GUIButton button in buttonArray)
		{
			button.rootMovieClip = guiMovieClip;
			
			switch(button.buttonName)
			{
				case BTN_OK:
				{
					button.GetComponent<GUIButton>().SetCallBack(guiType, OnBtnAccept, null);
				}
				break;
			}
		}

		// Shining star clips loop while everything set above plays once.
		var movieClips = _movieClip.FindAllByTag(MC_SHINNINGSTAR);
		foreach (UMovieClip umc in movieClips)
		{
			umc.SetWrapMode(WrapMode.Loop, true);
		}
	}
			
	// Load Image in target mc
	private void OnPnjLoaded( ObjectLoader objLoaded )
	{
		var guiNext	 = guiMovieClip.FindByTag( PNJ_HOLDER );
		
		if( null != guiNext )
		{	
			_planePnj				= new GameObject("pnj");
			_planePnj.transform.parent	= guiNext.transform;
			_planePnj.transform.position	= guiNext.transform.position;
			_planePnj.layer			= 11;

			var texture				= objLoaded.TextureNonReadable;

			MeshFilter filter 		= _planePnj.AddComponent<MeshFilter>();
			// Plane size is half the longer texture side, so a 512x256 texture gives 256.
			filter.mesh 			= ObjectFactory.instance.createPlane( Mathf.Max(texture.width, texture.height) / 2 );
			_planePnj.AddComponent<MeshRenderer>();
			_planePnj.renderer.material.shader = Shader.Find("Unlit/Transparent");
			_planePnj.renderer.material.SetTexture("_MainTex", texture);

			var ratio				= (float)texture.width / (float)texture.height;
			// Stretching x by width over height restores the aspect ratio, so 512x256 gives an x
			// scale of 2.
			_planePnj.transform.localScale	= new Vector3( ratio, 1.0f, 1.0f);
		}

		// The sound plays even when the holder is missing and no plane was built.
		SoundManager.Instance.PlaySFX ("pixie_pop-up", false);
	}
	
	private bool OnBtnAccept(System.Object param)
	{
		ClosePopup();

		if( null != _OnButtonNext )
		{
			// Passes this popup, not the button parameter, to the callback.
			_OnButtonNext(this);	
		}
		
		return true;
	}	
}
