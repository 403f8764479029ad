using UnityEngine;

/// <summary>
/// Picking state of a room being placed (EditedRoom, set by PickingContext.DragAndDropElement for
/// a bought room): the room follows the pointer over the grid, the second button turns it, and a
/// release leaves its edition mode, where the room asks for its purchase confirmation when its
/// place is valid.
/// </summary>
public class RoomPicking : IPickingState {
	bool _editionMode;
	RoomEdition _editedRoom;

	public RoomPicking() {
		_editionMode = false;
		_editedRoom = null;
	}

	public Vector3 MouseRayOffset {
		get {
			return Vector3.zero;
		}
	}

	public RoomEdition EditedRoom {
		get {
			return _editedRoom;
		}
		set {
			_editedRoom = value;
			if (_editedRoom != null) {
				// The bought room is held in edition, as DragAndDropElement does for the other objects.
				_editedRoom.setEditionMode(true);
				Cursor.Instance.SetMoveItemCursor();
			}
		}
	}

	public void OnEnter() {
	}

	public void OnEnd() {
	}

	public void Hover(RaycastHit hit) {
	}

	public void NoHover() {
	}

	public void ActionPressed(RaycastHit hit) {
	}

	public void ActionHeld(Ray mouseRay) {
	}

	public void ActionReleased(RaycastHit hit) {
		if (_editedRoom == null) {
			return;
		}
		RoomEdition room = _editedRoom;
		_editedRoom = null;
		room.setEditionMode(false);
		Cursor.Instance.SetRegularCursor();
		Main.Instance.SetEditionMode(false);
	}

	public void MouseMoving(Ray mouseRay) {
		if (_editedRoom != null) {
			_editedRoom.move(Utils.getGroundPositionFromWorldPosition(mouseRay.origin));
		}
	}

	public void SecondActionPressed() {
		if (_editedRoom != null) {
			_editedRoom.Rotate();
		}
	}

	public void SetEditionMode(bool mode) {
		_editionMode = mode;
	}

	public bool CanChange() {
		return !IsHoldingObject();
	}

	public bool IsHoldingObject() {
		return _editedRoom != null;
	}

	public void AskCircle() {
	}

	public void UpdateZoom(float zoom) {
	}
}
