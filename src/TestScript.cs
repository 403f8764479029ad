using UnityEngine;

/// <summary>
/// Base of the in-game tests: a component placed in the scene. Each public method of the form
/// TestMethodState Name(TestMethodState) is a test; SetUp runs before each of them. A test fails by throwing
/// (NUnit's Assert); TestRunner runs them and reports each as passed or failed.
/// </summary>
public abstract class TestScript : MonoBehaviour
{
	public virtual void SetUp()
	{
	}
}
