/// <summary>
/// Log categories (Log.Print's type argument) used by the character snapshot.
/// </summary>
public static class eLOG
{
	public const int FACEBOOK = Log.LOGTYPE_FACEBOOK;
}
