/// <summary>
/// Base of the events sent through EventManager: the event's class is what listeners subscribe to.
/// </summary>
public abstract class GameEvent
{
}
