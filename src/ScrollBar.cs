/*
 * Drives a vertical UI scrollbar over an integer range. The arrow buttons step the value by a
 * fixed increment, and dragging the slider maps the pointer's Y onto the range; every change is
 * clamped to [_minValue, _maxValue] and reported through the callback. The constructor finds the
 * tagged parts and wires their handlers, then SetNbElems sets the range and calls Show. Show
 * updates visibility, measures the button heights when the slider ends are equal, places the
 * slider and fires the callback, while doScroll is the shared path for button steps and drags.
 * Without the scrollbar clip, the value logic and callback still run but nothing is shown or
 * moved.
 */
using UnityEngine;
using MelviFen.Unity;

public class ScrollBar
{
	private UMovieClip _clip ;
	private UMovieClip _scrollBar ;
	private UMovieClipElement _slider;
	private GUIButton 	_buttonUp;
	private GUIButton 	_buttonDown ;
	private GUIButton 	_buttonSlider ;

	private string _tagSlider ;

	private int     _minValue ;
	private int 	_maxValue ;
	private int 	_incValue ;
	private int 	_curValue ;

	private GUIManager.GUI_ELEM_TYPE _menu;

	/// <summary>
	/// World-space Y ends of the slider's travel, rebuilt from the button positions on each
	/// placement or drag; the drag code treats _posMinSlider as the upper end. While both are
	/// equal, Show first measures the button heights.
	/// </summary>
	private float _posMinSlider ;
	private float _posMaxSlider ;

	/// <summary>
	/// Collider heights of the arrow buttons times _buttonCorrectScale, used to keep the slider's
	/// travel clear of the buttons; they stay 0 until ComputeMinMaxPosition runs.
	/// </summary>
	private float _scrollUpButtonHeight;
	private float _scrollDownButtonHeight;

	private CallBackBtnMethod _callback ;
	private bool _autoHideSlider ;
	private float _buttonCorrectScale;

	private Cursor _cursor ;

	public ScrollBar(UMovieClip clip, GUIManager.GUI_ELEM_TYPE menu, string tabScrollbar, string tagButtonUp, string tagButtonDown, string tagSlider,int minValue, int maxValue , int incValue, CallBackBtnMethod callback,
					bool autoHideSlider = true, float buttonCorrectScale = 1.0f)
	{
		_clip = clip ;
		_menu = menu ;
		_autoHideSlider = autoHideSlider;

		_scrollBar = _clip.FindByTag(tabScrollbar) as UMovieClip;
		_scrollUpButtonHeight = 0;
		_scrollDownButtonHeight = 0;
		_buttonCorrectScale = buttonCorrectScale;
		_callback = callback;
		_tagSlider = tagSlider;

		_cursor = Cursor.Instance ;
		// When the scrollbar clip exists, all three tagged children must be found and carry a
		// GUIButton, because their results are used without checks.
		if( _scrollBar != null )
		{
			_buttonDown = _scrollBar.FindByTag(tagButtonDown).GetComponent<GUIButton>();
			_buttonUp = _scrollBar.FindByTag(tagButtonUp).GetComponent<GUIButton>();
			_buttonSlider = _scrollBar.FindByTag(_tagSlider).GetComponent<GUIButton>();

			// The slider's visual element is the first UMovieClipElement, inactive ones included,
			// whose tagInstance equals the slider tag.
			UMovieClipElement[] clipElems = _scrollBar.GetComponentsInChildren<UMovieClipElement>(true);
			foreach(UMovieClipElement item in clipElems ){
				if( item.tagInstance == _tagSlider )
				{ 
					_slider = item;
					break;
				}
			}
			
			_buttonDown.SetCallBack(_menu ,OnBtnClick,null,null,null,null,null);
			_buttonUp.SetCallBack(_menu ,OnBtnClick,null,null,null,null,null);
			// The slider button gets press, release, out and drag handlers, so a drag only changes
			// the value between its press and its release.
			_buttonSlider.SetCallBack(_menu, OnBtnSliderClickUp, null, OnBtnSliderClickDown, OnBtnSliderOut, null, OnBtnSliderDrag);
		}


		SetNbElems(minValue,maxValue,incValue,0);
	}


	public void SetNbElems(int minValue,int maxValue , int incValue,int curValue = 0)
	{
		_curValue =  minValue ;
		_minValue =  minValue ;
		_maxValue =  maxValue ;
		_incValue =  incValue ;

		if( _scrollBar != null )
		{
			// The down button is given +_incValue and the up button -_incValue, paired with
			// OnBtnClick, which casts its argument to an int offset.
			_buttonDown.Param (_incValue);
			_buttonUp.Param (-_incValue);			
		}

		//Position du slider
		if( _curValue< _minValue)
		{
			_curValue = _minValue ;
		}
		else if ( _curValue > _maxValue)
		{
			_curValue = _maxValue ;
		}
		// Making the two ends equal makes Show re-measure the button heights before the slider is
		// placed again.
		_posMinSlider = _posMaxSlider ;
		Show();
	}

	public void Hide()
	{
		if( _scrollBar != null )
		{
			_scrollBar.Visible = false;
		}
	}

	public void Show(int index)
	{
		_curValue = index;
		if( _curValue< _minValue)
		{
			_curValue = _minValue ;
		}
		else if ( _curValue > _maxValue)
		{
			_curValue = _maxValue ;
		}
		Show();
	}

	public int GetCurrentScrollPos()
	{
		return _curValue;
	}

	public void UpdateThumbTrack()
	{
		if( _scrollBar != null )
		{			
			if(_autoHideSlider)
			{
				// With auto-hide on, a range with nothing to scroll (min equals max) hides the
				// whole scrollbar.
				_scrollBar.Visible = ( _minValue != _maxValue );
			} 
			else 
			{
				_scrollBar.Visible = true;
			}
		}
	}

	public void Show()
	{
		UpdateThumbTrack();
		if( _posMinSlider == _posMaxSlider ){
			ComputeMinMaxPosition();
		}
		SetSliderPosition();
		// The callback fires on every Show, even when the value is unchanged.
		_callback (_curValue);		
	}

	private void ComputeMinMaxPosition()
	{
		if( _scrollBar != null )
		{
			// Only the first BoxCollider under each button, inactive ones included, is measured,
			// so each button needs at least one.
			BoxCollider bDown = _buttonDown.gameObject.GetComponentsInChildren<BoxCollider>(true)[0];
			BoxCollider bUp = _buttonUp.gameObject.GetComponentsInChildren<BoxCollider>(true)[0];
			_scrollDownButtonHeight = bDown.bounds.size.y * _buttonCorrectScale;
			_scrollUpButtonHeight = bUp.bounds.size.y * _buttonCorrectScale;
		}
	}

	private void SetSliderPosition()
	{

		// A zero-width range is skipped, which avoids dividing by zero below; the slider then
		// stays where it was.
		if( _slider != null && _maxValue-_minValue!=0)
		{
			int pos = Mathf.Clamp(_curValue, _minValue, _maxValue);
			// pos is offset by minValue, so the ratio spans 0..1 for any range.
			// Example: range 0..10 with value 5 gives ratio 0.5.
			float ratio = ( (float)(pos - _minValue) ) / (float)(_maxValue - _minValue);

			// The top of the travel sits one up-button height below the up button, and the bottom
			// sits one down-button height above the down button.
			_posMinSlider = _buttonUp.gameObject.transform.position.y  - _scrollUpButtonHeight;
			_posMaxSlider = _buttonDown.gameObject.transform.position.y  + _scrollDownButtonHeight;

			// Example: up button at y 5 and down button at y -5, both 1 high, give ends 4 and -4;
			// ratio 0.5 puts the slider at y 0, and ratio 0 puts it at the top.
			float v = _posMinSlider +   (_posMaxSlider - _posMinSlider)*ratio ;

			_slider.transform.position = new Vector3(_slider.transform.position.x , v , _slider.transform.position.z);

		}

	}

	private bool m_isUseDrag = false;
	bool OnBtnSliderClickUp(object o)
	{
		if ( Main.Instance != null && Main.Instance.pickingContext != null )
		{	//UnityEngine.PC版本下Attach后按下鼠标并移出区域释放鼠标不抛出触屏事件
			m_isUseDrag = false;
			Main.Instance.pickingContext.releaseCapture();
		}
		
		return true;
	}
	
	bool OnBtnSliderClickDown(object o)
	{
		if ( Main.Instance != null && Main.Instance.pickingContext != null )
		{	//UnityEngine.PC版本下Attach后按下鼠标并移出区域释放鼠标不抛出触屏事件
			m_isUseDrag = true;
			Main.Instance.pickingContext.setCapture();
		}
		
		return true;
	}

	bool OnBtnSliderOut(object o)
	{
		return true;
	}

	bool OnBtnSliderDrag(object o)
	{
		// Drag events only count between a press and a release on the slider.
		if ( m_isUseDrag == false )
		{
			return true;
		}
		// The cursor's screen point is moved into the GUI camera's world space so its Y can be
		// compared with the slider ends.
		Vector3 posMouse = GUIManager.Instance.GUICamera.ScreenToWorldPoint(_cursor.GetScreenPosition()) ;

		//检查slider
		_posMinSlider = _buttonUp.gameObject.transform.position.y  - _scrollUpButtonHeight;
		_posMaxSlider = _buttonDown.gameObject.transform.position.y + _scrollDownButtonHeight;
		
		float v = (float)posMouse.y;
		
		// The top end has the larger Y here, so the pointer is first clamped down to it and then
		// up to the bottom end.
		if( v > _posMinSlider)
		{
			v = _posMinSlider ;
		}
		if (v < _posMaxSlider)
		{
			v = _posMaxSlider;
		}
		// Example: ends 4 and -4 with the pointer at y 0 give newpos 0.5, and with range 0..10 the
		// result is 5; the int cast truncates toward zero.
		float newpos = ( (float)v- _posMinSlider ) / (_posMaxSlider - _posMinSlider) ;
		int result = _minValue + (int)(newpos * ( _maxValue - _minValue) ) ;
		// Passing the difference leaves the clamping, slider placement and callback to doScroll.
		this.doScroll(result - _curValue);

		return true;
	}

	public void doScroll(int offset)
	{
		// A step past either end stops at the limit, and the callback still fires with that limit.
		_curValue +=  offset ;
		if( _curValue< _minValue)
		{
			_curValue = _minValue ;
		}
		else if ( _curValue > _maxValue)
		{
			_curValue = _maxValue ;
		}
		
		SetSliderPosition();
		_callback (_curValue);
	}

	public int getScrollIncrement()
	{
		return _incValue;
	}
	
	private bool OnBtnClick(object o)
	{
		// The argument must be a boxed int, since any other type makes this cast throw.
		int offset = (int) o;
		doScroll(offset);
		return true ;

	}

}
