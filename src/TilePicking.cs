using UnityEngine;

/// <summary>
/// Picking state for the floor. A tap on a tile sends the character there (or opens the building
/// parameters of a room under construction). In edition mode the held floor-paint preview
/// (editedObject, set by PickingContext.DragAndDropElement) follows the pointer and is applied to
/// the room under the pointer on release; a paint still to buy then asks for the confirmation.
/// </summary>
public class TilePicking : IPickingState {
	bool _editionMode;
	ObjectPreview _editedObject;
	bool _pressed;

	public TilePicking() {
		_editionMode = false;
		_editedObject = null;
		_pressed = false;
	}

	public Vector3 MouseRayOffset {
		get {
			return Vector3.zero;
		}
	}

	public ObjectPreview editedObject {
		get {
			return _editedObject;
		}
		set {
			DestroyEditedObject();
			_editedObject = value;
			if (_editedObject != null) {
				Cursor.Instance.SetChangeWallpaperCursor();
			}
		}
	}

	public void OnEnter() {
	}

	public void OnEnd() {
		_pressed = false;
	}

	public void Hover(RaycastHit hit) {
		if (_editedObject == null) {
			Cursor.Instance.SetRegularCursor();
		}
	}

	public void NoHover() {
	}

	public void ActionPressed(RaycastHit hit) {
		_pressed = true;
	}

	public void ActionHeld(Ray mouseRay) {
	}

	public void ActionReleased(RaycastHit hit) {
		if (_editedObject != null) {
			// The paint goes to the room of the tile under the pointer; released elsewhere it is
			// dropped.
			ObjectPreview preview = _editedObject;
			_editedObject = null;
			if (hit.collider != null && preview.elemModel != null && Main.Instance.getTileFromWorldPosition(hit.point) != null) {
				Main.Instance.ChangeGround(hit.point, preview.elemModel);
			}
			GameObject.Destroy(preview.gameObject);
			_pressed = false;
			Cursor.Instance.SetRegularCursor();
			Main.Instance.SetEditionMode(false);
			return;
		}

		if (!_pressed) {
			return;
		}
		_pressed = false;
		if (hit.collider == null || Main.Instance.IsFriendPlace) {
			return;
		}

		Quarter quarter = Main.Instance.getQuarterFromWorldPosition(hit.point);
		if (quarter == null) {
			return;
		}
		Room room = Main.Instance.GetRoomFromGridPosition(quarter.position);
		if (room != null && room.Status == Room.RoomStatus.BUILDING) {
			room.OnClick();
			return;
		}
		Main.Instance.AskPMToMove(quarter);
	}

	public void MouseMoving(Ray mouseRay) {
		if (_editedObject != null) {
			// The preview lives in GUI space and follows the pointer through the GUI camera.
			Vector3 pos = GUIManager.Instance.GUICamera.ScreenToWorldPoint(Cursor.Instance.GetScreenPosition());
			_editedObject.position = new Vector3(pos.x, pos.y, 820f);
		}
	}

	public void SecondActionPressed() {
	}

	public void SetEditionMode(bool mode) {
		if (!mode) {
			DestroyEditedObject();
		}
		_editionMode = mode;
	}

	public bool CanChange() {
		return !IsHoldingObject();
	}

	public bool IsHoldingObject() {
		return _editedObject != null;
	}

	public void AskCircle() {
	}

	public void UpdateZoom(float zoom) {
	}

	void DestroyEditedObject() {
		if (_editedObject != null) {
			GameObject.Destroy(_editedObject.gameObject);
			_editedObject = null;
		}
	}
}
