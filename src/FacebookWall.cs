/// <summary>
/// A post to the player's Facebook wall, handed to the page as one parameter string.
/// </summary>
public class FacebookWall
{
	public string WallParam = string.Empty;
}
