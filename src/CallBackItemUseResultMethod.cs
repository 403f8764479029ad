/// <summary>
/// Called when an item popup closes with the player's choice and whether a gift back is asked.
/// </summary>
public delegate bool CallBackItemUseResultMethod(USEITEM _useItem, bool _giftBack);
