/*
 * Reuses the restart popup in retry mode with no error code, so the retry button and connection
 * icon replace restart.
 */
using UnityEngine;

public class PopupInternetError : PopupRestart
{
    public PopupInternetError()
        : base(GUIManager.GUI_ELEM_TYPE.POPUP_INTERNET_ERROR)
    {
    }

    public void InitPopupInternetError(Transform _parent, string _strMessage, object _param, CallBackBtnMethod _OnRetry)
    {
        InitPopupRestart(_parent, _strMessage, string.Empty, _param, _OnRetry, true);
    }
}
