using UnityEngine;

/// <summary>
/// Put on every collider of an element's graphic so that a raycast hit leads back to the Element
/// that owns it.
/// </summary>
public class Rooter : MonoBehaviour
{
	public Element rootElement;

	// Distance from the last hit point to the element, filled by the picking code to sort hits.
	public float HitDisance;
}
