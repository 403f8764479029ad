/*
 * Passes each renderer visibility change up the object hierarchy as an ObjectVisible or
 * ObjectInvisible message, without requiring any receiver.
 */
using UnityEngine;

public class WallsVisibility : MonoBehaviour
{
	void OnBecameInvisible() {
		SendMessageUpwards("ObjectInvisible", this, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnBecameVisible() {
		SendMessageUpwards("ObjectVisible", this, SendMessageOptions.DontRequireReceiver);
	}
}
