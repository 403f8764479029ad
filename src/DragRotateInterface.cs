/*
 * Rotates the assigned Character3D around its up axis while the left mouse button is held, once a
 * press has hit this object's collider through the GUI camera.
 */
using UnityEngine;

public class DragRotateInterface : MonoBehaviour {
	bool _dragging = false;
	Vector2 _lastMousePos;
	
	public Character3D modelToRotate;
	public float rotationFactor = .5f;
	
	void Update () {
		if(modelToRotate == null)
			return;
		// Release is checked before rotating, so the frame the button comes up adds no further
		// rotation.
		if(Input.GetMouseButtonUp(0))
			_dragging = false;
		
		if(_dragging)
		{
			// Horizontal mouse travel sets the angle: moving 10 pixels right with factor 0.5 gives
			// a rotation of -5 degrees.
			modelToRotate.transform.Rotate(Vector3.up,rotationFactor * (_lastMousePos.x - Input.mousePosition.x));
			_lastMousePos = Input.mousePosition;
		}
		else if(collider != null && Input.GetMouseButtonDown(0))
		{
			// The ray is cast from the GUI camera, so the press only counts where that camera sees
			// the collider.
			Ray ray = GUIManager.Instance.GUICamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if(collider.Raycast(ray, out hit, float.MaxValue)) 
			{
				_dragging = true;
				_lastMousePos = Input.mousePosition;
			}
		}
		
	}
}
