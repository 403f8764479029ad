/// <summary>
/// Kind of tile along the outside border of the house (WallSection.AddTile): a plain border tile,
/// a tile in an inner corner, or a tile past an outer corner.
/// </summary>
public enum OUTSIDE_BORDER_TYPE
{
	BORDER_NORMAL,
	BORDER_INNER,
	BORDER_OUTER
}
