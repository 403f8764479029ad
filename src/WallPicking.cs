using UnityEngine;

/// <summary>
/// Picking state for the walls. In edition mode the held wallpaper preview (editedObject, set by
/// PickingContext.DragAndDropElement) follows the pointer and is applied to the wall section under
/// the pointer on release; a paper still to buy then asks for the confirmation.
/// </summary>
public class WallPicking : IPickingState {
	bool _editionMode;
	ObjectPreview _editedObject;
	bool _pressed;

	public WallPicking() {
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
		_pressed = false;
		if (_editedObject == null) {
			return;
		}
		// The paper goes to the wall section hit (its plane is a child of the WallSection);
		// released elsewhere it is dropped.
		ObjectPreview preview = _editedObject;
		_editedObject = null;
		WallSection section = null;
		if (hit.collider != null && hit.collider.transform.parent != null) {
			section = hit.collider.transform.parent.GetComponent<WallSection>();
		}
		if (section != null && preview.elemModel != null) {
			ObjectFactory.instance.updateWallSection(section, preview.elemModel);
		}
		GameObject.Destroy(preview.gameObject);
		Cursor.Instance.SetRegularCursor();
		Main.Instance.SetEditionMode(false);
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
