/// <summary>
/// Constants of TriggerManager: what a press on a marked object gives back to the caller.
/// </summary>
public static class TriggerManagerConst
{
	public enum CallBackReturn
	{
		// No trigger marks the pressed object.
		NO_TRIGGER,
		// A trigger fired and the object's own action goes on.
		EXECUTE,
		// A trigger fired and asked that the object's action is not run.
		FAILED
	}
}
