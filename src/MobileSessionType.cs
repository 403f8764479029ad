/// <summary>
/// How the player is signed in on mobile. The values from 0 to Count - 1 index
/// MobileSession.SAVEVALUE_SESSION_TYPPES ("uuid", "fb"), so None, which is never saved, lies
/// outside that range.
/// </summary>
public enum MobileSessionType
{
	None = -1,
	MobileUUID,
	FacebookConnect,
	Count
}
