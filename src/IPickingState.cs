using UnityEngine;

/// <summary>
/// One state of PickingContext: what the pointer does over one kind of thing (GUI, character,
/// object, tile, wall, camera drag...). PickingContext calls Hover with the hit of the frame, the
/// Action* methods for the left button (or a single touch), MouseMoving every frame, and OnEnter /
/// OnEnd around a change of state; a state that returns false from CanChange keeps the pointer.
/// </summary>
public interface IPickingState
{
	Vector3 MouseRayOffset { get; }

	void OnEnter();
	void OnEnd();
	void Hover(RaycastHit hit);
	void NoHover();
	void ActionPressed(RaycastHit hit);
	void ActionHeld(Ray mouseRay);
	void ActionReleased(RaycastHit hit);
	void MouseMoving(Ray mouseRay);
	void SecondActionPressed();
	void SetEditionMode(bool mode);
	bool CanChange();
	bool IsHoldingObject();
	void UpdateZoom(float zoom);
}
