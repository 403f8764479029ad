using UnityEngine;

/// <summary>
/// Holds the character's shadow plane where it is: from the moment it is added (or StabilizeAtCurrent is
/// called again) the plane keeps that world position and rotation, whatever its parent does.
/// </summary>
public class ShadowStabilizer : MonoBehaviour
{
	protected Vector3 m_position;
	protected Quaternion m_rotation;

	void Awake()
	{
		StabilizeAtCurrent();
	}

	public void StabilizeAtCurrent()
	{
		m_position = transform.position;
		m_rotation = transform.rotation;
	}

	void LateUpdate()
	{
		transform.position = m_position;
		transform.rotation = m_rotation;
	}
}
