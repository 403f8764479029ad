/*
 * Shows a test-version notice popup with a feedback button, a close button and a fullscreen
 * button. InitPopupTestVersion parents and names the popup, keeps the close callback and requests
 * the asset. InitPopup then plays the clip once, sets the layer, and wires the buttons, the text
 * and the character image. Close and fullscreen both close the popup and then call the stored
 * callback; feedback opens a survey page and hides its own button.
 */
using UnityEngine;
using MelviFen.Unity;

public class PopupTestVersion : PopupBase 
{
    private const string BTN_CLOSE          = "btn_close";
    private const string BTN_FEEDBACK       = "btn_feedback";
    private const string BTN_FULLSCREEN     = "btn_fullscreen";

    private const string TAG_MC_TEXT_TITLE  = "mc_txt_title_test_version";
    private const string TAG_MC_TEXT_CONTENT = "mc_txt_mission_end";
    private const string TAG_PNJ            = "mc_pnj";

    private const string TXTID_CONTENT      = "txt_test_version";

    GUIButton               m_btnSurvey;
    CallBackBtnMethod       m_onClose;

    public PopupTestVersion() : base(GUIManager.GUI_ELEM_TYPE.POPUP_TEST_VERSION)
    {
    }

    public void InitPopupTestVersion(Transform parent, CallBackBtnMethod onClose)
    {
        transform.parent = parent;
        m_onClose = onClose;

        _typePopup = "popup_test_version";
        transform.localPosition = PopupConstants.POPUP_POSITION;
        name = _typePopup;

        LoadPopupAsset("popup_event/", "INTERFACE_POPUP_EVENT_mc_test_version_popup", LoadMode.EmbeddedThenRemote);
    }

    protected override void InitPopup()
    {
        // Plays the popup animation a single time, then moves the tree to layer 11.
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
            switch(but.buttonName)
            {
                case BTN_FEEDBACK:
                    {
                        // Kept so OnBtnFeedback can hide this button; it is always set whenever
                        // that callback is bound, since both happen here.
                        m_btnSurvey = but;
                        but.SetCallBack(guiType, OnBtnFeedback, null, null, null, null, null);
                        break;
                    }
                case BTN_CLOSE:
                    {
                        but.SetCallBack(guiType, OnBtnClose, null, null, null, null, null);
                        break;
                    }
                case BTN_FULLSCREEN:
                    {
                        but.SetCallBack(guiType, OnBtnFullscreen, null, null, null, null, null);
                        break;
                    }
            }
        }
    }

    private void InitTexts()
    {
        if( guiMovieClip == null )
        {
            return;
        }

        // The content text comes from a text ID; the title text is not set here and is only
        // centred vertically.
        Utils.SetClipTextID(guiMovieClip.FindByTag(TAG_MC_TEXT_CONTENT), TXTID_CONTENT);

        Utils.SetClipTextVerticalCenter(guiMovieClip.FindByTag(TAG_MC_TEXT_TITLE), true);
    }

    private void InitPnj()
    {
        LoadAndAttachImageToTagHolder(TAG_PNJ, "pnj/android/", "pnj_popup_tuto_01");
    }

    bool OnBtnClose(object o)
    {
       // Closes first, then runs the caller's callback with the same argument the button passed
       // in.
       ClosePopup();

        // consequence
        if( m_onClose != null )
        {
            m_onClose(o);
        }

        return true;
    }

    bool OnBtnFullscreen(object o)
    {
        // Switches to full screen before closing, then runs the same callback as the close button.
        Main.Instance.SetFullScreen(true);
        ClosePopup();

        // consequence
        if (m_onClose != null)
        {
            m_onClose(o);
        }

        return true;
    }

    bool OnBtnFeedback(object o)
    {
        // English players get one survey form, and every other language gets the other.
        if (Const.CURRENT_LANG == Const.LANG_EN)  // english
        {
            Application.OpenURL("https://forms.example/feedback/form-one/viewform");
        }
        else
        {
            Application.OpenURL("https://forms.example/feedback/form-two/viewform");
        }

        // Hidden after one press, so the survey opens only once while this popup is shown.
        m_btnSurvey.Visible = false;
        return true;
    }
}
