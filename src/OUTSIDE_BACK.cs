/// <summary>
/// Which back corner an outside border tile shows (OutsideBorderTile.SetBack), if any.
/// </summary>
public enum OUTSIDE_BACK
{
	BACK_NONE,
	BACK_LEFT,
	BACK_RIGHT
}
