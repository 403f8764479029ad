using UnityEngine;

/// <summary>
/// Picking state of a camera drag: PickingContext enters it when a press on the scene is held or
/// moved. The scene follows the pointer (CameraBehaviour.PickingTranslate) and, on release, goes on
/// sliding with the speed of the last moves (CameraBehaviour.SetSwipeSpeed).
/// </summary>
public class CameraPicking : IPickingState {
	bool _dragging;
	Vector3 _lastScreenPos;
	Vector3 _speed;

	public CameraPicking() {
		_dragging = false;
		_lastScreenPos = Vector3.zero;
		_speed = Vector3.zero;
	}

	public Vector3 MouseRayOffset {
		get {
			return Vector3.zero;
		}
	}

	/// <summary>
	/// Called every frame while the state is current; the drag starts on the first one.
	/// </summary>
	public void OnEnter() {
		if (!_dragging) {
			_dragging = true;
			_lastScreenPos = Cursor.Instance.GetScreenPosition();
			_speed = Vector3.zero;
			CameraBehaviour cb = GetCameraBehaviour();
			if (cb != null) {
				cb.ResetSpeed();
			}
		}
	}

	public void OnEnd() {
		_dragging = false;
		_speed = Vector3.zero;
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
		if (!_dragging) {
			return;
		}
		_dragging = false;
		CameraBehaviour cb = GetCameraBehaviour();
		if (cb != null && _speed.sqrMagnitude > 0f) {
			// The camera moves against the pointer, so its swipe goes the other way.
			cb.SetSwipeSpeed(-_speed);
		}
		_speed = Vector3.zero;
	}

	public void MouseMoving(Ray mouseRay) {
		if (!_dragging) {
			return;
		}
		Camera cam = Camera.main;
		CameraBehaviour cb = GetCameraBehaviour();
		if (cam == null || cb == null) {
			return;
		}
		Vector3 screenPos = Cursor.Instance.GetScreenPosition();
		// Both points go through the same camera, so the difference is the pointer move in the
		// scene.
		Vector3 delta = cam.ScreenToWorldPoint(screenPos) - cam.ScreenToWorldPoint(_lastScreenPos);
		delta.z = 0f;
		_lastScreenPos = screenPos;
		if (delta.sqrMagnitude > 0f) {
			cb.PickingTranslate(delta.x, delta.y);
		}
		if (Time.deltaTime > 0f) {
			_speed = delta / Time.deltaTime;
		}
	}

	public void SecondActionPressed() {
	}

	public void SetEditionMode(bool mode) {
	}

	/// <summary>
	/// The drag keeps the pointer until the release.
	/// </summary>
	public bool CanChange() {
		return !_dragging;
	}

	public bool IsHoldingObject() {
		return false;
	}

	public void AskCircle() {
	}

	public void UpdateZoom(float zoom) {
	}

	static CameraBehaviour GetCameraBehaviour() {
		return Camera.main == null ? null : Camera.main.GetComponent<CameraBehaviour>();
	}
}
