/*
 * Shows a welcome-back popup whose close and play buttons both dismiss it, plus a fullscreen
 * option. InitPopupWelcomeBack parents and names the popup, keeps the close callback and requests
 * the asset. InitPopup plays the clip once, sets layer 11, and wires the buttons, the title and
 * description texts and the character image. Every dismissing path closes the popup first and then
 * calls the stored callback when one was given.
 */
using UnityEngine;
using MelviFen.Unity;

public class PopupWelcomeBack : PopupBase 
{
    private const string BTN_CLOSE = "btn_close";
    private const string BTN_PLAY = "btn_play";
    private const string BTN_FULLSCREEN = "btn_fullscreen";
    private const string BTN_ACCEPT = "btn_accept";
    private const string BTN_MAIL = "btn_mailbox";

    private const string TAG_MC_TEXT_TITLE = "mc_txt_title_back";
    private const string TAG_MC_TEXT_DESC = "mc_txt";
    private const string TAG_PNJ            = "mc_pnj";

    private const string TXTID_TITLE = "txt_welcome_back_title";
    private const string TXTID_DESC = "txt_welcome_back_desc";

    CallBackBtnMethod       m_onClose;

    public PopupWelcomeBack() : base(GUIManager.GUI_ELEM_TYPE.POPUP_WELCOME_BACK)
    {
    }

    public void InitPopupWelcomeBack(Transform parent, CallBackBtnMethod onClose)
    {
        transform.parent = parent;
        m_onClose = onClose;

        _typePopup = "popup_welcome_back";
        transform.localPosition = PopupConstants.POPUP_POSITION;
        name = _typePopup;

        LoadPopupAsset("popup_event/", "INTERFACE_POPUP_EVENT_mc_welcome_back_popup", LoadMode.EmbeddedThenRemote);
    }

    protected override void InitPopup()
    {
        guiMovieClip.SetWrapMode(WrapMode.Once, true);
        Utils.SetLayerRecursively(gameObject, 11);

        InitButtons();
        InitTexts();
        InitPnj();
    }

    private void InitButtons()
    {
        GUIButton[] allbtns = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
        foreach (GUIButton but in allbtns)
        {
            switch (but.buttonName)
            {
                // Close and play fall through to one handler, so either button dismisses the popup
                // the same way.
                case BTN_CLOSE:
                case BTN_PLAY:
                {
                    but.SetCallBack(guiType, OnBtnClose, null, null, null, null, null);
                    break;
                }
                case BTN_FULLSCREEN:
                {
                    but.SetCallBack(guiType, OnBtnFullscreen, null, null, null, null, null);
                    break;
                }
                // The accept and mailbox buttons are hidden and get no callback, so they do
                // nothing in this popup.
                case BTN_ACCEPT:
                {
                    but.Visible = false;
                    break;
                }
                case BTN_MAIL:
                {
                    but.Visible = false;
                    break;
                }
            }
        }
    }

    private void InitTexts()
    {
        // Both texts are looked up by text ID and centred vertically.
        Utils.SetClipText(guiMovieClip, TAG_MC_TEXT_TITLE, TXTID_TITLE, Utils.TextFlag.VerticalCenter | Utils.TextFlag.UseTextID);
        Utils.SetClipText(guiMovieClip, TAG_MC_TEXT_DESC, TXTID_DESC, Utils.TextFlag.VerticalCenter | Utils.TextFlag.UseTextID);
    }

    private void InitPnj()
    {
        LoadAndAttachImageToTagHolder(TAG_PNJ, "pnj/android/", "pnj_popup_tuto_01");
    }

    bool OnBtnClose(object o)
    {
        ClosePopup();

        // consequence
        if (m_onClose != null)
        {
            m_onClose(o);
        }

        return true;
    }

    bool OnBtnFullscreen(object o)
    {
        // Full screen is switched on before closing, then the close callback runs just as it does
        // for the close button.
        Main.Instance.SetFullScreen(true);
        ClosePopup();

        // consequence
        if (m_onClose != null)
        {
            m_onClose(o);
        }

        return true;
    }
}
