/// <summary>
/// Raised when the client has to resynchronise with the server (Main reloads the game).
/// </summary>
public class EventResynchNeeded : GameEvent
{
}
