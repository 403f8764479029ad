/*
 * Asks the player to buy credits or request energy when a resource runs short, using the same
 * popup graphic as the energy popup. InitPopupNoMoney stores the mode, the optional result
 * callback with its user parameter, and a credit filter derived from which currencies are needed,
 * then requests the asset. InitPopup later reads those fields to choose the visible button layers
 * and the bubble text. Each button closes the popup, reports a RESULT when a callback was given,
 * and for buy or ask hands off to the credits popup or a free gift request.
 */
using UnityEngine;
using MelviFen.Unity;

public class PopupNoMoney : PopupBase
{
    public enum MODE
    {
        ADD,
        ASK,
        ADD_AND_ASK
    }

    public enum RESULT
    {
        CANCEL,
        BUY_CREDITS,
        ASK_ENERGY,
    };

    /// <summary>
    /// This is invoked after ClosePopup with the chosen result and the cbParam given at init; it
    /// may be null, and then no result is reported.
    /// </summary>
    public delegate void CallBackPopupNoMoney(PopupNoMoney.RESULT _result, object _userParam);

    //boutons
    private const string BTN_CLOSE = "btn_close";
    private const string BTN_ASK = "btn_ask";
    private const string BTN_CREDIT = "btn_add_credits";
    private const string TXT_BTN_ASK = "mc_txt_btn_add";
    private const string TXT_BTN_CREDIT = "mc_txt_btn_ask";
    private const string LAYER_BTN_ADD = "layer_btn_add";
    private const string LAYER_BTN_ASK = "layer_btn_ask";
    private const string LAYER_BTN_ADD2 = "layer_btn_add2";
    private const string LAYER_BTN_ASK2 = "layer_btn_ask2";
    private const string PM_HOLDER = "pm";

    private MODE m_mode;
    private Character3D m_mpmModel;
    private Camera m_editCamera;
    private GameObject m_plane;
    /// <summary>
    /// This is overwritten on every init, so the default only matters before InitPopupNoMoney runs.
    /// </summary>
    private PopupBuyCredits.FILTER m_needFilter = PopupBuyCredits.FILTER.FILTER_ALL;
    CallBackPopupNoMoney m_onResult;
    object m_cbParam;


    public PopupNoMoney()
        : base(GUIManager.GUI_ELEM_TYPE.POPUP_NO_MONEY)
    {   }


    public void InitPopupNoMoney(Transform parent, MODE mode, bool bNeedCoins, bool bNeedLove, CallBackPopupNoMoney onResult = null, object cbParam = null)
    {
        name = "popup_no_money";
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;
        m_mode = mode;
        m_onResult = onResult;
        m_cbParam = cbParam;


        // Coins and love together give FILTER_ALL, coins alone give FILTER_COIN, and every other
        // case falls to FILTER_LOVE, including neither flag set; for example, bNeedCoins false and
        // bNeedLove false opens the credits popup filtered to love.
        if (bNeedCoins && bNeedLove)
            m_needFilter = PopupBuyCredits.FILTER.FILTER_ALL;
        else if (bNeedCoins && !bNeedLove)
            m_needFilter = PopupBuyCredits.FILTER.FILTER_COIN;
        else
            m_needFilter = PopupBuyCredits.FILTER.FILTER_LOVE;


        _typePopup = "popup_no_money";
        m_isValidateOnClose = true;
        LoadPopupAsset("popup_event/", "INTERFACE_POPUP_EVENT_mc_no_money_popup", PopupBase.LoadMode.EmbeddedThenRemote);
    }


    public override void OnDestroy()
    {
        base.OnDestroy();
        // When this popup closes over the surgery or hair purchase popup, the model is put back
        // into that popup's portrait setup, because InitCharacterView reset its camera and
        // rotation.
        if (PopupManager.instance.CurrentPopupType == "popup_buy_surgery" 
            || PopupManager.instance.CurrentPopupType == "popup_buy_hair")
        {
            m_mpmModel.SetPopupPortrait();
        }

    }

    protected override void InitPopup()
    {
        InitButtons();
        InitCharacterView();

        Utils.SetLayerRecursively(gameObject, (int)LAYER.POPUP);
        Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);
        SetTexts();
    }

    //buttons

    private void InitButtons()
    {
        GUIButton[] btns = guiMovieClip.GetComponentsInChildren<GUIButton>(true);

        // Exactly one layout shows: ADD shows the single add layer, ASK the single ask layer, and
        // ADD_AND_ASK both paired "2" layers.
        Utils.SetClipLayerVisible(guiMovieClip, LAYER_BTN_ADD, m_mode == MODE.ADD);
        Utils.SetClipLayerVisible(guiMovieClip, LAYER_BTN_ASK, m_mode == MODE.ASK);
        Utils.SetClipLayerVisible(guiMovieClip, LAYER_BTN_ADD2, m_mode == MODE.ADD_AND_ASK);
        Utils.SetClipLayerVisible(guiMovieClip, LAYER_BTN_ASK2, m_mode == MODE.ADD_AND_ASK);

        foreach (GUIButton button in btns)
        {
            switch (button.buttonName)
            {
                case BTN_CLOSE:
                    button.SetCallBack(base.guiType, OnBtnClose, null, null, null, null, null);
                    break;
                case BTN_ASK:
                    button.SetCallBack(base.guiType, OnBtnAsk, null, null, null, null, null);
                    break;
                case BTN_CREDIT:
                    button.SetCallBack(base.guiType, OnBtnCredit, null, null, null, null, null);
                    break;

                default: break;
            }
        }
        return;
    }

    private void SetTexts()
    {
        Utils.SetClipText(guiMovieClip, BTN_CREDIT, "txt_txt_btn_accept", Utils.TextFlag.Autofit | Utils.TextFlag.UseTextID);

        // ADD_AND_ASK shows the energy title, resolved here through UTextManager; the other modes
        // pass "txt_no_money" as an ID for SetClipText to resolve through UseTextID.
        if (m_mode == MODE.ADD_AND_ASK)
            Utils.SetClipText(guiMovieClip, "mc_txt_event_talk1", UTextManager.GetText("txt_txt_title_energy"),  Utils.TextFlag.VerticalCenter);
        else
            Utils.SetClipText(guiMovieClip, "mc_txt_event_talk1", "txt_no_money", Utils.TextFlag.VerticalCenter | Utils.TextFlag.UseTextID);
    }


    //perfect main view
    private void InitCharacterView()
    {
        m_mpmModel = Main.Instance.myPerfectMan.modelInterface;
        m_mpmModel.ReinitPopupCamera();
        m_mpmModel.transform.rotation = Quaternion.identity;

        m_editCamera = m_mpmModel.cameraPopup;
        m_editCamera.enabled = true;

        m_plane = new GameObject("plane_apparence");
        m_plane.transform.parent = guiMovieClip.FindByTag(PM_HOLDER).transform;
        m_plane.transform.localPosition = Vector3.zero;
        m_plane.transform.localScale = Vector3.one;
        m_plane.layer = (int)LAYER.POPUP;

        // The plane was parented first, so it sits last under the holder; when the holder already
        // had a child, index 0 is that earlier child, and hiding it leaves the plane as the
        // visible portrait.
        Transform pmHolderChild = (guiMovieClip.FindByTag(PM_HOLDER).transform.GetChild(0));
        
        if (pmHolderChild != null)
            pmHolderChild.gameObject.SetActive(false);


        // Every button layer gets its label set here in every mode, including the layers that
        // InitButtons hid.
        Utils.SetClipText(guiMovieClip, LAYER_BTN_ADD, TXT_BTN_CREDIT, Utils.TextFlag.VerticalCenter);
        Utils.SetClipText(guiMovieClip, LAYER_BTN_ASK, TXT_BTN_ASK, Utils.TextFlag.VerticalCenter);
        Utils.SetClipText(guiMovieClip, LAYER_BTN_ADD2, TXT_BTN_CREDIT, Utils.TextFlag.VerticalCenter);
        Utils.SetClipText(guiMovieClip, LAYER_BTN_ASK2, TXT_BTN_ASK, Utils.TextFlag.VerticalCenter);

        MeshFilter meshFil = m_plane.AddComponent<MeshFilter>();
        meshFil.mesh = ObjectFactory.instance.createPlane(200f);
        m_plane.AddComponent<MeshRenderer>();
        m_plane.renderer.material.SetTexture("_MainTex", m_editCamera.targetTexture);
        m_plane.renderer.material.shader = Shader.Find("Unlit/Transparent");
    }


    //callbacks
    private bool OnBtnClose(object param)
    {
        m_isValidateOnClose = false;
        ClosePopup();

        // The callback runs after ClosePopup, so handlers see this popup already closing.
        if (m_onResult != null)
            m_onResult(RESULT.CANCEL, m_cbParam);

        return true;
    }

    private bool OnBtnCredit(object param)
    {
        ClosePopup();

        if (m_onResult != null)
            m_onResult(RESULT.BUY_CREDITS, m_cbParam);

        // The credits popup receives the player and the filter computed at init, so it opens on
        // the currency that was short.
        PopupManager.instance.OpenPopup("popup_credits", new object [] {Main.Instance.Player, m_needFilter});

        return true;
    }

    private bool OnBtnAsk(object param)
    {
        ClosePopup();

        if (m_onResult != null)
            m_onResult(RESULT.ASK_ENERGY, m_cbParam);

        WSManager.Instance.SendFreeGiftLoveBox(Const.TYPE_GIFT.FROM_POPUP_NEED_ENERGY, false, null, null);


        return true;
    }
}
