using System.Collections.Generic;

/// <summary>
/// Answer of a Facebook friend-list query, with the parameter given when asking.
/// </summary>
public delegate void CallBackGetFriends(List<sFBFriendData> friends, object param);
