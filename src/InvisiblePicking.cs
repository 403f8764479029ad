/*
 * Hides the cursor on entering and shows it again on leaving, and ignores every other input. It
 * never holds an object and always allows a state change.
 */
using UnityEngine;

public class InvisiblePicking : IPickingState {
	
	// Constructor
	public InvisiblePicking() {}
	
	
	// Properties;
	public Vector3 MouseRayOffset {
		get {
			return Vector3.zero;
		}
	}
	
	
	// Methods
	// OnFocus
	public void Hover(RaycastHit hit) {
	}
	
	// OnNoFocus
	public void NoHover() {
	}
	
	// OnChanged
	public void OnEnter() {
		// OnEnter and OnEnd must be paired, or the cursor stays hidden.
		Main.Instance.cursor.HideCursor();
	}

	public void OnEnd() {
		Main.Instance.cursor.ShowCursor();
	}
	
	// MouseDown
	public void ActionPressed(RaycastHit hit) {
	}
	
	// OnDrag
	public void ActionHeld(Ray mouseRay) {
	}
	
	// OnMouseUp
	public void ActionReleased(RaycastHit hit) {
	}
	
	// OnMouseMovie
	public void MouseMoving(Ray mouseRay) {
	}
	
	public void SetEditionMode(bool editMode) {
		
	}

	public void SecondActionPressed() {}


	// Event Listening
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
}
