/// <summary>
/// An animation state of a character or an element (stand, move, activity, grab, preview, anim tag...),
/// a component on its GameObject. The owner gives it its parameters, asks its type, and asks it to end:
/// forceEnd stops it at once, otherwise it may play its ending first.
/// </summary>
public interface IAnimationState
{
	void SetParams(params object[] parameters);

	int GetStateType();

	void AskEnd(bool forceEnd = false);
}
