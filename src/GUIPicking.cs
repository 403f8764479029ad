/*
 * Routes ray hits on GUI colliders to a button, a tooltip and a scroll area. HitTest runs on
 * hover, press and release and keeps one current reference of each. Before switching, it notifies
 * the old one with roll out, tooltip out or scroll release. Press, drag and release then go to
 * whatever is current, with cursor points in GUI camera world space.
 */
using UnityEngine;

public class GUIPicking : IPickingState {
	protected	GUIButton		_buttonPicked;
	protected	ToolTipLauncher	_tooltip;
	protected	ScrollTouchArea	_scroll;
	
	// Constructor
	public GUIPicking() {}
	
	
	// Properties;
	public Vector3 MouseRayOffset {
		get {
			return Vector3.zero;
		}
	}
	
	
	// Methods
	public void OnEnter() {
		Main.Instance.cursor.LockAnimState(false);
	}

	public void Hover(RaycastHit hit) {
		HitTest(hit);
	}
	
	
	public void NoHover() {
	}
	
	public void HitTest(RaycastHit hit) {
		// The button and tooltip are looked up on the collider's parent, but the scroll area on
		// the collider itself.
		GUIButton button = hit.collider.gameObject.transform.parent.gameObject.GetComponent<GUIButton>();
		ToolTipLauncher tooltip = hit.collider.gameObject.transform.parent.gameObject.GetComponent<ToolTipLauncher>();
		ScrollTouchArea scroll = hit.collider.gameObject.GetComponent<ScrollTouchArea>();
		
		if(tooltip != _tooltip) {
			if (_tooltip != null) {
				_tooltip.OnOut();
			}
			
			_tooltip = tooltip;
			
			if (tooltip != null) {
				tooltip.OnOver();
			}
		}
		
		if(_buttonPicked != button) {
			if (_buttonPicked != null) {
				_buttonPicked.RollOut();
			}
			
			_buttonPicked = button;
			
			if (button != null) {
				_buttonPicked.RollOver();
			}
		}
		
		if(_scroll != scroll) {
			if(_scroll != null) {
				_scroll.OnRelease(GetWorldCursorPoint());
			}
			_scroll = scroll;
		}
	}
	
	
	/// <summary>
	/// _scroll is not cleared here, only the button and tooltip.
	/// </summary>
	public void OnEnd() {

		if (_buttonPicked != null) {
			_buttonPicked.RollOut();
			_buttonPicked = null;
		}
		
		if (_tooltip != null) {
			_tooltip.OnOut();
			_tooltip = null;
		}
	}
	
	
	public void ActionPressed(RaycastHit hit) {
		HitTest(hit);
		if (_buttonPicked != null){
			// The button is switched on before it receives MouseDown.
			_buttonPicked.On();
			_buttonPicked.MouseDown();
		}
		
		if ( _scroll != null) {
			_scroll.OnPress(GetWorldCursorPoint());
		}
	}
	
	
	public void ActionHeld(Ray mouseRay) {
		
	}
	
	
	public void ActionReleased(RaycastHit hit) {
		HitTest(hit);
		if (_buttonPicked != null) {
			_buttonPicked.MouseUp();
		}
		
		if ( _scroll != null) {
			_scroll.OnRelease(GetWorldCursorPoint());	
		}
	}
	
	public void MouseMoving(Ray mouseRay) {
		if (_buttonPicked != null) {
			_buttonPicked.MouseDrag();
		}
		
		if (_scroll != null) {
			_scroll.OnMove(GetWorldCursorPoint());
		}
	}
	
	public void SetEditionMode(bool mode) {
		
	}

	public void SecondActionPressed() {}

	public bool CanChange() {
		return true;
	}

	public bool IsHoldingObject() {
		return	false;
	}
	
	public void AskCircle() {
	}
	
	public void UpdateZoom(float zoom) {
	}
	
	protected	Vector3	GetWorldCursorPoint() {
		return	GUIManager.Instance.GUICamera.ScreenToWorldPoint(Cursor.Instance.GetScreenPosition());
	}
}
