/// <summary>
/// Texture of an outside border tile, chosen from its type, wall and corner
/// (OutsideBorderTile maps each to a floor texture).
/// </summary>
public enum OUTSIDE_BORDER_TEXTURES
{
	LEFT_TEX,
	RIGHT_TEX,
	INNER_TEX,
	BACK_LEFT_TEX,
	BACK_RIGHT_TEX,
	OUTER_TEX1,
	OUTER_TEX2,
	OUTER_TEX3
}
