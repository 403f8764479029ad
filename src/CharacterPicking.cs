using UnityEngine;

/// <summary>
/// Picking state over the character (PerfectMan, set by PickingContext) or over the object it is
/// using. Pressing on it and dragging (or holding) grabs it: it follows the pointer and is shaken by
/// the moves; on release it is put down and uses the object under it, if any.
/// </summary>
public class CharacterPicking : IPickingState {
	/// <summary>
	/// A press held this long, or moved this far (pixels), grabs the character.
	/// </summary>
	const float GRAB_DELAY_TIME = 0.2f;
	const float GRAB_MOVE_PIX = 5.0f;

	Character _perfectMan;
	bool _pressed;
	bool _grabbing;
	float _pressTime;
	Vector3 _pressScreenPos;
	Vector3 _lastWorldPos;
	EditableObject _objectUnder;

	public CharacterPicking() {
		_perfectMan = null;
		_pressed = false;
		_grabbing = false;
		_objectUnder = null;
	}

	public Vector3 MouseRayOffset {
		get {
			return Vector3.zero;
		}
	}

	public Character PerfectMan {
		get {
			return _perfectMan;
		}
		set {
			// The grabbed character stays the one held.
			if (!_grabbing) {
				_perfectMan = value;
			}
		}
	}

	public void OnEnter() {
	}

	public void OnEnd() {
		if (!_grabbing) {
			_pressed = false;
		}
		SetObjectUnder(null);
	}

	public void Hover(RaycastHit hit) {
		if (_grabbing) {
			// PickingContext gives the object under the character while it is held.
			Rooter rooter = hit.collider == null ? null : hit.collider.GetComponent<Rooter>();
			SetObjectUnder(rooter == null ? null : rooter.rootElement as EditableObject);
			return;
		}
		if (_perfectMan != null && !Main.Instance.IsFriendPlace) {
			Cursor.Instance.SetGrabPMCursor();
		}
	}

	public void NoHover() {
		SetObjectUnder(null);
	}

	public void ActionPressed(RaycastHit hit) {
		if (_perfectMan == null || Main.Instance.IsFriendPlace) {
			return;
		}
		_pressed = true;
		_pressTime = Time.time;
		_pressScreenPos = Cursor.Instance.GetScreenPosition();
	}

	public void ActionHeld(Ray mouseRay) {
		if (!_pressed || _grabbing || _perfectMan == null) {
			return;
		}
		Vector3 moved = Cursor.Instance.GetScreenPosition() - _pressScreenPos;
		if (Time.time - _pressTime > GRAB_DELAY_TIME || moved.sqrMagnitude > GRAB_MOVE_PIX * GRAB_MOVE_PIX) {
			if (_perfectMan.SelectMpm()) {
				_grabbing = true;
				_lastWorldPos = GetPointerWorldPosition();
				Cursor.Instance.SetGrabPMCursor();
			} else {
				// The character refuses to be taken (busy, sick...): the press is over.
				_pressed = false;
			}
		}
	}

	public void ActionReleased(RaycastHit hit) {
		_pressed = false;
		if (!_grabbing) {
			return;
		}
		_grabbing = false;
		EditableObject objectToUse = _objectUnder;
		SetObjectUnder(null);
		Cursor.Instance.HideTarget();
		Cursor.Instance.SetReleasePMCursor();
		if (_perfectMan != null) {
			_perfectMan.DeselectMpm(objectToUse);
		}
	}

	public void MouseMoving(Ray mouseRay) {
		if (!_grabbing || _perfectMan == null) {
			return;
		}
		Vector3 pos = GetPointerWorldPosition();
		Vector3 delta = pos - _lastWorldPos;
		_lastWorldPos = pos;
		// The character hangs under the pointer; the moves shake it.
		_perfectMan.worldPosition = new Vector3(pos.x, pos.y, 0f);
		_perfectMan.AddGrabForce(delta);
		Quarter quarter = Main.Instance.getQuarterFromWorldPosition(_perfectMan.worldPosition);
		if (quarter != null) {
			_perfectMan.SetOnQuarter(quarter, false);
		}
	}

	public void SecondActionPressed() {
	}

	public void SetEditionMode(bool mode) {
	}

	/// <summary>
	/// A press on the character keeps the pointer (no camera drag starts) until it is released.
	/// </summary>
	public bool CanChange() {
		return !_pressed && !_grabbing;
	}

	public bool IsHoldingObject() {
		return _grabbing;
	}

	public void AskCircle() {
	}

	public void UpdateZoom(float zoom) {
	}

	Vector3 GetPointerWorldPosition() {
		return Camera.main.ScreenToWorldPoint(Cursor.Instance.GetScreenPosition());
	}

	void SetObjectUnder(EditableObject obj) {
		if (_objectUnder == obj) {
			return;
		}
		if (_objectUnder != null) {
			_objectUnder.deselectObject();
		}
		_objectUnder = obj;
		if (_objectUnder != null) {
			_objectUnder.selectObject(true);
		}
	}
}
