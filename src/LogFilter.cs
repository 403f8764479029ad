/// <summary>
/// Log categories (Log.Print's type argument) used by the missions code.
/// </summary>
public static class LogFilter
{
	public const int Missions = Log.LOGTYPE_MISSION;
}
