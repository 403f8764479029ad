/*
 * Ignores all input except a press, which clears the animation preview's selection. It never holds
 * an object and always allows a state change.
 */
using UnityEngine;

public class NothingPicking : IPickingState {
	
	// Constructor
	public NothingPicking() {}
	
	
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
	public void NoHover() {}
	
	// OnChanged
	public void OnEnd() {}
	
	// MouseDown
	public void ActionPressed(RaycastHit hit) {
        // With no AnimationPreview instance, a press does nothing.
        AnimationPreview animPreview = AnimationPreview.instance;
        if (animPreview != null) {
            animPreview.SetSelectedObject(null);
        }
	}
	
	// OnDrag
	public void ActionHeld(Ray mouseRay) {
	}
	
	public void OnEnter() {}
	
	// OnMouseUp
	public void ActionReleased(RaycastHit hit) {}
	
	// OnMouseMovie
	public void MouseMoving(Ray mouseRay) {}
	
	public void SetEditionMode(bool editMode) {}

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
	
	
	public void UpdateZoom(float zoom) {}
}
