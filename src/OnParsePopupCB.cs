/// <summary>
/// Called by PopupManager.ParsePopups for each open popup with the caller's parameter; returning
/// false stops the walk.
/// </summary>
public delegate bool OnParsePopupCB(PopupBase _popup, object _userParam);
