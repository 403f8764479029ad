/*
 * Shows the out-of-energy popup by reusing the no-money popup graphic. InitPopupNoEnergy places
 * the object under the given parent and requests that graphic. InitPopup reads guiMovieClip, so it
 * needs the graphic in place; it wires the buttons, builds the character render and sets the
 * texts. The character view borrows the shared model's popup camera and shows its target texture
 * on a plane under the "pm" holder. Every button closes the popup, and two of them then hand off:
 * one opens the feeding popup, the other sends a free gift request through WSManager.
 */
using UnityEngine;
using MelviFen.Unity;

public class PopupNoEnergy : PopupBase
{

    //boutons
    private const string BTN_CLOSE = "btn_close";
    /// <summary>
    /// The identifiers are used as they stand: the button named "btn_add_credits" is routed to
    /// OnBtnAsk, and "btn_ask" is routed to OnBtnCredit and labelled with the buy text in SetTexts.
    /// </summary>
    private const string BTN_ASK = "btn_add_credits";
    private const string BTN_CREDIT = "btn_ask";
    private const string LAYER_BTN_ADD = "layer_btn_add";
    private const string LAYER_BTN_ASK = "layer_btn_ask";
    private const string LAYER_BTN_ADD2 = "layer_btn_add2";
    private const string LAYER_BTN_ASK2 = "layer_btn_ask2";
    private const string PM_HOLDER = "pm";


    private Character3D _mpmModel;
    private Camera _editCamera;
    private GameObject _plane;


    public PopupNoEnergy()
        : base(GUIManager.GUI_ELEM_TYPE.POPUP_NO_ENERGY)
    {   }


    public void InitPopupNoEnergy(Transform parent)
    {
        name = "popup_no_energy";
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;
        _typePopup = "popup_no_energy";
        m_isValidateOnClose = true;
        LoadPopupAsset("popup_event/", "INTERFACE_POPUP_EVENT_mc_no_money_popup", PopupBase.LoadMode.EmbeddedThenRemote);
    }


    protected override void InitPopup()
    {
        InitButtons();
        InitCharacterView();

        // This runs after InitCharacterView so the recursive layer and wrap-mode settings also
        // reach the plane that it added under the holder.
        Utils.SetLayerRecursively(gameObject, (int)LAYER.POPUP);
        Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);
        SetTexts();
    }

    //buttons

    private void InitButtons()
    {
        GUIButton[] btns = guiMovieClip.GetComponentsInChildren<GUIButton>(true);

        // The layout is fixed here, with no mode involved: the single add and ask layers are
        // hidden and the paired "2" layers are shown, so both actions always appear.
        Utils.SetClipLayerVisible(guiMovieClip, LAYER_BTN_ADD, false);
        Utils.SetClipLayerVisible(guiMovieClip, LAYER_BTN_ASK, false);
        Utils.SetClipLayerVisible(guiMovieClip, LAYER_BTN_ADD2, true);
        Utils.SetClipLayerVisible(guiMovieClip, LAYER_BTN_ASK2, true);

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
        Utils.SetClipText(guiMovieClip, BTN_CREDIT, "txt_btn_buy", Utils.TextFlag.Autofit | Utils.TextFlag.UseTextID);
        Utils.SetClipText(guiMovieClip, BTN_ASK, "txt_mc_txt_title_askfriends", Utils.TextFlag.Autofit | Utils.TextFlag.UseTextID);
        Utils.SetClipText(guiMovieClip, "mc_txt_event_talk1", UTextManager.GetText("txt_txt_title_energy"), Utils.TextFlag.VerticalCenter);
    }


    //perfect main view
    private void InitCharacterView()
    {
        _mpmModel = Main.Instance.myPerfectMan.modelInterface;
        _mpmModel.ReinitPopupCamera();
        // The model is reset to identity rotation so the popup camera captures it with the same
        // orientation on each opening.
        _mpmModel.transform.rotation = Quaternion.identity;

        _editCamera = _mpmModel.cameraPopup;
        _editCamera.enabled = true;

        _plane = new GameObject("plane_apparence");
        _plane.transform.parent = guiMovieClip.FindByTag(PM_HOLDER).transform;
        _plane.transform.localPosition = Vector3.zero;
        _plane.transform.localScale = Vector3.one;
        _plane.layer = (int)LAYER.POPUP;

        MeshFilter meshFil = _plane.AddComponent<MeshFilter>();
        meshFil.mesh = ObjectFactory.instance.createPlane(200f);
        _plane.AddComponent<MeshRenderer>();
        // The plane samples the popup camera's render texture, so whatever that camera draws
        // appears inside the popup frame, and the unlit transparent shader keeps the render's
        // alpha.
        _plane.renderer.material.SetTexture("_MainTex", _editCamera.targetTexture);
        _plane.renderer.material.shader = Shader.Find("Unlit/Transparent");
    }


    //callbacks
    private bool OnBtnClose(object param)
    {
        // Only the close button clears the validate flag; the other two buttons close with it
        // still true, as InitPopupNoEnergy set it.
        m_isValidateOnClose = false;
        ClosePopup();
        
        return true;
    }

    private bool OnBtnCredit(object param)
    {
        ClosePopup();

        // The feeding popup receives a zero id and the Special food type as its arguments.
        PopupManager.instance.OpenPopup("popup_feeding", new object[] { (uint)0, PopupConstants.TypeFood.Special });

        return true;
    }

    private bool OnBtnAsk(object param)
    {
        ClosePopup();
        WSManager.Instance.SendFreeGiftLoveBox(Const.TYPE_GIFT.FROM_POPUP_NEED_ENERGY, false, null, null);

        return true;
    }
}
