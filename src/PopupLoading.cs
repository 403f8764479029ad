/*
 * Shows the loading screen. Logos stay visible for START_LOGO_TIME seconds after InitPopup. After
 * that, Update polls Main.Instance.LoadingStatus, and on each change it hides the logos and writes
 * the new status into the first visible loading text clip. InitPopup sets layers, one-shot
 * animations and the background colour, registers for EventFenvidorType events and shows the
 * Fenvidor logo according to the locale. OnGUI draws a fixed build label.
 */
using System;
using UnityEngine;
using MelviFen.Unity;

public class PopupLoading : PopupBase
{
	protected const string LAYER_LOGO_FENVIDOR	= "logo_fenvidor";
	protected const string LAYER_LOGOS_ALL = "layer_logos";
	private const string TXT_LOADING = "txt_loading";

	private const float START_LOGO_TIME = 2.0f;


	// Progress bar management
	UMovieClipText _loadingStatusText = null;
	private string _currentStatus = string.Empty;

	/// <summary>
	/// Counts down in Update, and InitPopup restarts it at START_LOGO_TIME.
	/// </summary>
	private float _startLogoTimer = START_LOGO_TIME;

    public PopupLoading() : base(GUIManager.GUI_ELEM_TYPE.NONE)
    {
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

		// Undoes the AddListener made in InitPopup.
		EventManager.Instance.RemoveListener<EventFenvidorType>( OnMondadoryType );
	}

    public void InitPopupLoading(Transform parent)
    {
		_typePopup				= "popup_loading";
        gameObject.name			= "popup_loading";

        gameObject.transform.parent	= parent;
		gameObject.transform.localPosition	= PopupConstants.POPUP_POSITION;

		LoadPopupAsset("popup_loading/", "INTERFACE_POPUP_LOADING_mc_popup_loading", LoadMode.Embedded);
    }

    protected override void InitPopup()
    {
		Utils.SetLayerRecursively( gameObject , 11 );
		Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);

		SetMaskColor(PopupConstants.COLOR_LOADING_BG);

		EventManager.Instance.AddListener<EventFenvidorType>( OnMondadoryType );

		bool isFenvidor = false;
		isFenvidor = LocaleHelper.IsFenvidor();
		SetMondadoryType( isFenvidor );
		
		_startLogoTimer = START_LOGO_TIME;

		Utils.SetClipLayerVisible( guiMovieClip , LAYER_LOGOS_ALL, true);
    }

	public void OnMondadoryType( EventFenvidorType _eventFenvidorType )
	{
	}

	public void SetMondadoryType( bool _isMondadoryType )
	{
		Utils.SetClipLayerVisible( guiMovieClip , LAYER_LOGO_FENVIDOR, _isMondadoryType );
	}

	void OnGUI()
	{
		if( "My Perfect Man Build C1.1.4".Length > 0)
		{
			GUI.Label( Const.EDITION_RECT, "My Perfect Man Build C1.1.4");
		}
	}

	void Update()
	{
		if( _startLogoTimer > 0.0f )
		{
			_startLogoTimer -= Time.deltaTime;
		}
		else
		{
			// The lookup repeats each frame until a visible text clip is found.
			if( null == _loadingStatusText && null != guiMovieClip)
			{
				var clips	= guiMovieClip.FindAllVisibleByTag( TXT_LOADING );
				if( null != clips && clips.Length > 0 && null != clips[0])
				{
					_loadingStatusText			= clips[0].GetComponentInChildren<UMovieClipText>();
				}
			}

			// The status starts empty, so the first non-empty status hides the logos; an unchanged
			// status does nothing.
			if (_currentStatus != Main.Instance.LoadingStatus) {
				// Disable logos
				Utils.SetClipLayerVisible( guiMovieClip , LAYER_LOGOS_ALL, false);
				
				_currentStatus = Main.Instance.LoadingStatus;		
				if( null != _loadingStatusText)
				{
					_loadingStatusText.textId = _currentStatus;
				}
			}
		}


	}
}
