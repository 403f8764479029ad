/*
 * Shows an error popup in two modes chosen by m_bRetry. Restart mode shows the message, an error
 * code line, a version line and a restart button. Retry mode, used by the internet error subclass,
 * shows a retry button and a no-connection icon, while the code and version stay empty. Init
 * stores this state and requests the asset. InitPopup then wires the buttons, toggles the layers
 * and fills the texts from those fields.
 */
using UnityEngine;

public class PopupRestart : PopupBase
{
    protected const string BTN_RESTART							= "btn_restart";
    protected const string BTN_RETRY							= "btn_retry";

    protected const string TAG_TXT_MESSAGE = "mc_txt_event_talk6";
    protected const string TAG_TXT_VERSION = "txt_version";
    protected const string TAG_TXT_ERRCODE = "txt_error_code";

    protected const string LAYER_BTN_RESTART					= "layer_btn_restart";
    protected const string LAYER_BTN_RETRY						= "layer_btn_retry";
    protected const string LAYER_NO_CONNECTION                  = "layer_connecton_icon";
    
    protected const string PREFIX_ERR_CODE = "Err: ";
    protected const string PREFIX_VERSION = "Ver: ";

    /// <summary>
    /// These empty defaults matter: in retry mode the version and error code are never assigned, so
    /// their text fields are set to empty.
    /// </summary>
    protected string m_strMessage = string.Empty;
    protected string m_strVersion = string.Empty;
    protected string m_strErrCode = string.Empty;
    protected bool m_bRetry;
    protected object m_param;
    protected CallBackBtnMethod m_cbOnRestart;

    public PopupRestart() : base(GUIManager.GUI_ELEM_TYPE.POPUP_RESTART)
    {
    }

    protected PopupRestart(GUIManager.GUI_ELEM_TYPE elemType) : base(elemType)
    {
    }

    public void InitPopupRestart(Transform _parent, string _strMessage, string _strErrCode, object _param, CallBackBtnMethod _OnRestart)
    {
        InitPopupRestart(_parent, _strMessage, _strErrCode, _param, _OnRestart, false);
    }

    protected void InitPopupRestart(Transform _parent, string _strMessage, string _strErrCode, object _param, CallBackBtnMethod _OnRestart, bool _bRetry = false)
    {
        _typePopup = "popup_restart";
        transform.parent = _parent;
        transform.localPosition = PopupConstants.POPUP_POSITION;
        gameObject.name = _typePopup;
        m_cbOnRestart = _OnRestart;
        m_strMessage = _strMessage;
        m_param = _param;
        m_bRetry = _bRetry;

        // Only restart mode builds the prefixed lines, e.g. error code "42" becomes "Err: 42".
        if (!m_bRetry)
        {
            m_strVersion = PREFIX_VERSION + "C1.1.4 " + Const.META_DATA_VERSION;
            m_strErrCode = PREFIX_ERR_CODE + _strErrCode;
        }

        LoadPopupAsset("popup_event_embedded/", "INTERFACE_POPUP_EVENT_mc_restart_popup", LoadMode.EmbeddedThenRemote);
    }

    protected override void InitPopup()
    {
        InitButtons();
        InitLayers();
        InitTexts();
    }

    protected void InitButtons()
    {
        GUIButton[] arrayButton = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
        foreach (GUIButton button in arrayButton)
        {
            switch (button.buttonName)
            {
            // Both button names share one handler, so either mode runs the same restart callback
            // with the stored parameter.
            case BTN_RESTART:
            case BTN_RETRY:
                button.SetCallBack(guiType, OnBtnRestart);
                button.Param(m_param);
                break;
            }
        }
    }

    protected void InitLayers()
    {
        Utils.SetClipLayerVisible(guiMovieClip, LAYER_BTN_RETRY, m_bRetry);
        Utils.SetClipLayerVisible(guiMovieClip, LAYER_NO_CONNECTION, m_bRetry);
        Utils.SetClipLayerVisible(guiMovieClip, LAYER_BTN_RESTART, !m_bRetry);
    }

    protected void InitTexts()
    {
        Utils.SetClipText(guiMovieClip, TAG_TXT_MESSAGE, m_strMessage, Utils.TextFlag.VerticalCenter);
        Utils.SetClipText(guiMovieClip, TAG_TXT_ERRCODE, m_strErrCode);
        Utils.SetClipText(guiMovieClip, TAG_TXT_VERSION, m_strVersion);
    }

    protected bool OnBtnRestart(object param)
    {
        // The popup closes before the callback runs, and the callback's return value is ignored.
        // In the other popups, a false return keeps them open.
        ClosePopup();
        if (m_cbOnRestart != null)
        {
            m_cbOnRestart(param);
        }
        return true;
    }

}
