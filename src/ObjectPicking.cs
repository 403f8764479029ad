using UnityEngine;

/// <summary>
/// What the picking states of the placed objects share (StandardObjectPicking for the floor objects,
/// WallObjectPicking for the wall objects; T is the kind of object they hold): hovering highlights
/// the object; a tap opens its action ring through the Cursor, unpacks a cardboard box, or cleans a
/// waste. In edition mode the held object (editedObject, set by
/// PickingContext.DragAndDropElement) follows the pointer, or goes onto the support that
/// SupportUnder finds, and is dropped on release: an owned object is put down (or back), a bought
/// one asks for the purchase confirmation.
/// </summary>
public abstract class ObjectPicking<T> : IPickingState where T : EditableObject {
	bool _editionMode;
	Element _pickedObject;
	Element _oldPickedObject;
	T _editedObject;
	StandardObject _supportHovered;
	bool _isPositionValid;
	bool _pressed;

	protected ObjectPicking() {
		_editionMode = false;
		_pickedObject = null;
		_oldPickedObject = null;
		_editedObject = null;
		_supportHovered = null;
		_isPositionValid = false;
		_pressed = false;
	}

	public Vector3 MouseRayOffset {
		get {
			return Vector3.zero;
		}
	}

	public Element pickedObject {
		get {
			return _pickedObject;
		}
	}

	public T editedObject {
		get {
			return _editedObject;
		}
		set {
			_editedObject = value;
			_supportHovered = null;
			_isPositionValid = false;
			if (_editedObject != null) {
				Cursor.Instance.SetGrabObjectCursor();
			}
		}
	}

	/// <summary>
	/// While an object is held: the supporting object under the pointer that receives it, after
	/// moving it there; none by default (the held object follows the pointer, MouseMoving).
	/// </summary>
	protected virtual StandardObject SupportUnder(Element hovered, RaycastHit hit) {
		return null;
	}

	public void OnEnter() {
	}

	public void OnEnd() {
		// The held object stays held: only the hover is dropped.
		if (_pickedObject != null && _pickedObject != _editedObject) {
			Deselect(_pickedObject);
		}
		_pickedObject = null;
		_oldPickedObject = null;
		_supportHovered = null;
		_pressed = false;
		if (_editedObject == null) {
			Cursor.Instance.SetRegularCursor();
		}
	}

	public void Hover(RaycastHit hit) {
		Rooter rooter = hit.collider == null ? null : hit.collider.GetComponent<Rooter>();
		Element hovered = rooter == null ? null : rooter.rootElement;

		if (_editedObject != null) {
			_supportHovered = SupportUnder(hovered, hit);
			return;
		}

		if (hovered == null) {
			if (_oldPickedObject != null) {
				Deselect(_oldPickedObject);
				_oldPickedObject = null;
			}
			_pickedObject = null;
			Cursor.Instance.SetRegularCursor();
			return;
		}

		_pickedObject = hovered;
		// Only a change of target deselects, so the hovered object does not flicker.
		if (_oldPickedObject != null && _oldPickedObject != _pickedObject) {
			Deselect(_oldPickedObject);
		}
		_oldPickedObject = _pickedObject;

		EditableObject editable = _pickedObject as EditableObject;
		if (editable != null) {
			editable.selectObject(_editionMode);
		}
		Cursor.Instance.SetShakeCursor();
	}

	public void NoHover() {
		if (_oldPickedObject != null) {
			Deselect(_oldPickedObject);
			_oldPickedObject = null;
		}
		_pickedObject = null;
	}

	public void ActionPressed(RaycastHit hit) {
		_pressed = true;
	}

	public void ActionHeld(Ray mouseRay) {
	}

	public void ActionReleased(RaycastHit hit) {
		if (_editedObject != null) {
			DropEditedObject();
			return;
		}
		// Only a press that started on this state counts as a tap.
		if (!_pressed) {
			return;
		}
		_pressed = false;
		if (_pickedObject == null) {
			return;
		}

		if (Main.Instance.IsFriendPlace) {
			// At a friend's only the wastes are picked, and a tap cleans them.
			if (_pickedObject.IsWaste()) {
				Main.Instance.ClickCleanFriendPlace(_pickedObject);
			}
			return;
		}

		if (_pickedObject.StateElem == ElementModel.ElemState.CARDBOARD_BOX) {
			Main.Instance.ClickCardboardBox(_pickedObject);
			return;
		}

		// At home a tap on a waste (on the floor or on a wall) cleans it.
		if (_pickedObject.IsWaste()) {
			Main.Instance.ClickCleanWaste(_pickedObject);
			return;
		}

		if (!Cursor.Instance.IsCircleShow) {
			AskCircle();
		} else if (Cursor.Instance.elemSelected == _pickedObject) {
			// A second tap on the element of the open ring closes it.
			Cursor.Instance.CloseChoiceCircle();
		}
	}

	public void MouseMoving(Ray mouseRay) {
		if (_editedObject != null && _supportHovered == null) {
			Vector2 groundPos = Utils.getGroundPositionFromWorldPosition(mouseRay.origin);
			_isPositionValid = _editedObject.move(groundPos);
		}
	}

	public void SecondActionPressed() {
		if (_editedObject != null) {
			_editedObject.rotate();
		}
	}

	public void SetEditionMode(bool mode) {
		if (!mode && _editedObject != null) {
			// Leaving edition while holding: an owned object goes back, a bought one is dropped.
			T obj = _editedObject;
			_editedObject = null;
			_supportHovered = null;
			if (obj.ElemModel.yetToBuy) {
				obj.DestroyElement(false);
			} else if (obj.editionMode) {
				obj.setEditionMode(false);
			}
			Cursor.Instance.SetRegularCursor();
		}
		if (mode && _pickedObject != null && _pickedObject != _editedObject) {
			Deselect(_pickedObject);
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
		Cursor.Instance.ShowChoiceCircle(_pickedObject);
	}

	public void UpdateZoom(float zoom) {
		if (_editedObject != null) {
			_editedObject.Scale = new Vector3(zoom, zoom, 1);
		}
	}

	/// <summary>
	/// A bought object waits for a free place (or a support) before the purchase is confirmed; an
	/// owned one is put down where it is, or back where it was when the place is taken (one with no
	/// earlier place stays held, as a bought one does).
	/// </summary>
	void DropEditedObject() {
		T obj = _editedObject;
		StandardObject support = _supportHovered;

		if (obj.ElemModel.yetToBuy) {
			if (support == null && !_isPositionValid) {
				return;
			}
			_editedObject = null;
			_supportHovered = null;
			Main.Instance.AskConfirmBuy(obj, obj.ElemModel, support);
		} else {
			_editedObject = null;
			_supportHovered = null;
			if ((support == null || !support.PutOn(obj as StandardObject)) && !obj.setEditionMode(false)) {
				_editedObject = obj;
				return;
			}
		}
		_pressed = false;
		Cursor.Instance.SetRegularCursor();
		Main.Instance.SetEditionMode(false);
	}

	static void Deselect(Element elem) {
		EditableObject editable = elem as EditableObject;
		if (editable != null) {
			editable.deselectObject();
		}
	}
}
