/// <summary>
/// Called when the player uses a received or created item (put in the scene, stored...): what was
/// chosen, the element concerned and whether a gift back is asked. Returns false when the use did
/// not happen.
/// </summary>
public delegate bool CallBackItemUseMethod(USEITEM _useItem, ElementModel _elementModel, bool _giftBack);
