/*
 * Every LateUpdate resets the object's rotation to a stored one, captured from the transform by
 * Init or UpdateRotationToKeep, or set directly.
 */
using UnityEngine;

public class BillboardObject : MonoBehaviour
{
	private Quaternion _rotationToKeep;

	private void LateUpdate()
	{
		transform.rotation = _rotationToKeep;
	}

	public void Init()
	{
		UpdateRotationToKeep();
	}

	public void UpdateRotationToKeep()
	{
		_rotationToKeep = transform.rotation;
	}

	public void SetRotationToKeep(Quaternion newRot)
	{
		_rotationToKeep = newRot;
	}
}
