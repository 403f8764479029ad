/// <summary>
/// The state of one running in-game test method (see TestScript and TestRunner). The runner hands the same
/// state to the method on every call; the method returns it through Complete() once it is done, or returns
/// it as it is to be called again on the next frame.
/// </summary>
public class TestMethodState
{
	protected string m_name;
	protected bool m_isComplete;

	public TestMethodState(string name)
	{
		m_name = name;
	}

	/// <summary>The test, as "Class.Method".</summary>
	public string name { get { return m_name; } }

	public bool IsComplete { get { return m_isComplete; } }

	/// <summary>Marks the test method done and returns this state.</summary>
	public TestMethodState Complete()
	{
		m_isComplete = true;
		return this;
	}
}
