/// <summary>
/// Callback of a GUI button (GUIButton.SetCallBack) and of most popups: receives the button's
/// parameter. For a mouse-up it returns false to refuse the click (the button is then locked), for
/// a check-state it returns whether the button is usable.
/// </summary>
public delegate bool CallBackBtnMethod(object param);
