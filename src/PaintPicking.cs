using UnityEngine;

/// <summary>
/// What the picking states of the floor and the walls share (TilePicking, WallPicking): in edition
/// mode the held paint preview (editedObject, set by PickingContext.DragAndDropElement: a floor
/// paint or a wallpaper) follows the pointer and, on release, is applied where it was let go
/// (Apply) or dropped; a paint still to buy then asks for the confirmation.
/// </summary>
public abstract class PaintPicking : IPickingState {
	bool _editionMode;
	ObjectPreview _editedObject;
	protected bool _pressed;

	protected PaintPicking() {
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

	public abstract void ActionReleased(RaycastHit hit);

	/// <summary>
	/// Applies the held paint where it was let go (the hit of the release), if it fits there.
	/// </summary>
	protected abstract void Apply(RaycastHit hit, ObjectPreview preview);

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

	/// <summary>
	/// On release, the held paint is applied (Apply) and its preview goes; false when none is held.
	/// </summary>
	protected bool DropEditedObject(RaycastHit hit) {
		if (_editedObject == null) {
			return false;
		}
		ObjectPreview preview = _editedObject;
		_editedObject = null;
		Apply(hit, preview);
		GameObject.Destroy(preview.gameObject);
		_pressed = false;
		Cursor.Instance.SetRegularCursor();
		Main.Instance.SetEditionMode(false);
		return true;
	}

	void DestroyEditedObject() {
		if (_editedObject != null) {
			GameObject.Destroy(_editedObject.gameObject);
			_editedObject = null;
		}
	}
}
