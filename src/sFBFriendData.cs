/// <summary>
/// One Facebook friend as the friend selector shows it.
/// </summary>
public class sFBFriendData
{
	public string fbID;
	public string name;
	public string pictureUrl;
	public bool isAppUser;

	public sFBFriendData(string _fbID, string _name, string _pictureUrl, bool _isAppUser)
	{
		fbID = _fbID;
		name = _name;
		pictureUrl = _pictureUrl;
		isAppUser = _isAppUser;
	}
}
