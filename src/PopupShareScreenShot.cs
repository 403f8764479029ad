using System.Collections.Generic;
using System.Collections;
using MelviFen.Unity;
using UnityEngine;
using System;

public class PopupShareScreenShot : PopupBase {
    #region Constants
    private const string PNJ_HOLDER = "mc_pnj";

    private const string PNJ_IMAGE_HAIRCUT = "pnj_popup_hairstyle_01";
    private readonly string[] PNJ_TEXTS_HAIRCUT = { "txt_share_screenshot_haircut_1", "txt_share_screenshot_haircut_2", "txt_share_screenshot_haircut_3" };

    private const string PNJ_IMAGE_SURGERY = "pnj_popup_surgery_01";
    private readonly string[] PNJ_TEXTS_SURGERY = { "txt_share_screenshot_surgeon_1", "txt_share_screenshot_surgeon_2", "txt_share_screenshot_surgeon_3" };

    private const string PNJ_IMAGE_BUILDING = "pnj_popup_build_01";
    private readonly string[] PNJ_TEXTS_BUILDING = { "txt_share_screenshot_building_1", "txt_share_screenshot_building_2", "txt_share_screenshot_building_3" };

    private const string TXT_TITLE = "mc_txt_title_before_after";
    #endregion Constants

    #region Elements

    private GameObject _planePnj;
    private ShareType m_shareType;
    private float IMAGE_PLANE_WIDTH = 200;
    private float IMAGE_PLANE_HEIGHT = 100;
    
    private Texture2D m_imageShared;
    
    private CharacterSnapShot m_perfectManBefore;
    private CharacterSnapShot m_perfectManAfter;
    private int DECAL_TEXTURE_START_X = -120;
    private int DECAL_TEXTURE_START_Y = 30;
    private int DECAL_TEXTURE_END_X = 120;
    private int DECAL_TEXTURE_END_Y = 40;

    private object[] m_parameters;

    private UMovieClip m_txtTextToFill;
    private InputField m_inputField;
    #endregion Elements

    #region Tags
    private string LAYER_PICTURE = "layer_picture";
    private string LAYER_PICTURE_BG = "layer_picture_bg";
    private string LAYER_ARROW = "layer_arrow";
    private string LAYER_TXT_BEFORE = "layer_txt_before";
    private string LAYER_TXT_AFTER = "layer_txt_after";
    private string LAYER_ZONE_BEFORE = "layer_before_zone";
    private string LAYER_ZONE_AFTER = "layer_after_zone";
    private string LAYER_PM_BEFORE = "layer_pm_before";
    private string LAYER_PM_AFTER = "layer_pm_after";

    private string MC_TXT_TO_FILL = "mc_txt_before_after";
    private string PM_BEFORE_HOLDER = "pm_before";
    private string PM_AFTER_HOLDER = "pm_after";
    private string MC_PICTURE = "mc_picture";
    private string MC_TXT_BEFORE = "mc_txt_before";
    private string MC_TXT_AFTER = "mc_txt_after";

    private string BTN_CLOSE = "btn_close";
    #endregion Tags

    #region Inherited from popupBase

    public PopupShareScreenShot()
        : base(GUIManager.GUI_ELEM_TYPE.POPUP_SHARE_SCREENSHOT) {
    }

    public void InitPopupShareScreenShot(Transform _parent, params object[] _parameters) {
        transform.parent = _parent;
        transform.localPosition = Vector3.zero;
        m_parameters = _parameters;
        name = "popup_share_screen_shot";
        _typePopup = "popup_share_screen_shot";
        LoadPopupAsset("popup_event/", "INTERFACE_POPUP_EVENT_mc_before_after", LoadMode.EmbeddedThenRemote);
    }

    protected override void InitPopup() {
        Utils.SetLayerRecursively(gameObject, GUIManager.POPUP_LAYER);
        guiMovieClip.SetWrapMode(WrapMode.Once, true);
        m_shareType = (ShareType)(int)m_parameters[0];

        InitLayerVisibility();

        m_txtTextToFill = guiMovieClip.FindByTag(MC_TXT_TO_FILL) as UMovieClip;
        UMovieClipText[] componentsContainer = m_txtTextToFill.GetComponentsInChildren<UMovieClipText>(true);
        if (componentsContainer != null && componentsContainer.Length > 0)
        {
            m_inputField = InputField.CreateComponent(gameObject, componentsContainer[componentsContainer.Length - 1], 100, true, null, null, null, InputField.CHARSET.ALL);
        }

        string pnj = string.Empty;
        string descriptionTextID = string.Empty;
        switch (m_shareType) {
            case ShareType.BEFORE_AFTER_HAIRCUT:
                InitBeforeAfter(m_parameters);

                pnj = PNJ_IMAGE_HAIRCUT;
                descriptionTextID = PNJ_TEXTS_HAIRCUT[UnityEngine.Random.Range(0, PNJ_TEXTS_HAIRCUT.Length)];
                break;
            case ShareType.BEFORE_AFTER_SURGERY:
                InitBeforeAfter(m_parameters);

                pnj = PNJ_IMAGE_SURGERY;
                descriptionTextID = PNJ_TEXTS_SURGERY[UnityEngine.Random.Range(0, PNJ_TEXTS_SURGERY.Length)];
                break;
            case ShareType.IMAGE_ROOM:
                InitImage(m_parameters);

                pnj = PNJ_IMAGE_BUILDING;
                descriptionTextID = PNJ_TEXTS_BUILDING[UnityEngine.Random.Range(0, PNJ_TEXTS_BUILDING.Length)];
                break;
            default:
                Debug.LogError("Error popup ShareScreenShot, share type undefined");
                ClosePopup();
                break;
        }

        // Init close button
        GUIButton closeButton = guiMovieClip.FindByTag(BTN_CLOSE).GetComponent<GUIButton>();
        closeButton.SetCallBack(guiType, OnClose, null, null, null, null, null);


        // InitPnj
        WwwRes pnjRes = ObjectFactory.instance.GetTexturePng("pnj/android/", pnj);
        ObjectLoader loader = gameObject.AddComponent<ObjectLoader>();
        loader.SetParams(pnjRes, string.Empty, typeof(Texture), OnPnjLoaded, null);

        //InitTitle
        UMovieClip txtTitle = guiMovieClip.FindByTag(TXT_TITLE) as UMovieClip;
        UMovieClipText[] childrenTexts = txtTitle.GetComponentsInChildren<UMovieClipText>(true);
        foreach (UMovieClipText it in childrenTexts) {
            it.SetText(UTextManager.GetText(descriptionTextID));
        }
    }

    public override void OnDestroy() {
        base.OnDestroy();

        if (_planePnj != null) {
            Destroy(_planePnj);
        }

        if (m_perfectManAfter != null)
            Destroy(m_perfectManAfter.Snapshot);

        if (m_perfectManBefore != null)
            Destroy(m_perfectManBefore.Snapshot);
    }


    private void InitLayerVisibility() {
        Debug.Log("ShareType " + m_shareType.ToString());
        guiMovieClip.GetLayer(LAYER_PICTURE).Visible = m_shareType == ShareType.IMAGE_ROOM;
        guiMovieClip.GetLayer(LAYER_ARROW).Visible = isBeforeAfter();
        guiMovieClip.GetLayer(LAYER_TXT_BEFORE).Visible = isBeforeAfter();
        guiMovieClip.GetLayer(LAYER_TXT_AFTER).Visible = isBeforeAfter();
        guiMovieClip.GetLayer(LAYER_ZONE_BEFORE).Visible = isBeforeAfter();
        guiMovieClip.GetLayer(LAYER_ZONE_AFTER).Visible = isBeforeAfter();
        guiMovieClip.GetLayer(LAYER_PM_BEFORE).Visible = false;
        guiMovieClip.GetLayer(LAYER_PM_AFTER).Visible = false;
    }

    #region INIT
    private void InitImage(object[] _parameters) {
        if (_parameters.Length < 2) {
            ClosePopup();
            return;
        }

        m_imageShared = _parameters[1] as Texture2D;
        UMovieClipBase picturePlanContainer = guiMovieClip.FindByTag(MC_PICTURE);

        foreach (Transform it in picturePlanContainer.transform) {
            it.gameObject.SetActive(false);
        }

        // init image inside task :
        GameObject planeImage = new GameObject("Plane");
        planeImage.transform.parent = picturePlanContainer.transform;
        planeImage.transform.localPosition = Vector3.zero;
        planeImage.layer = picturePlanContainer.gameObject.layer;

        MeshFilter mFilter = planeImage.AddComponent<MeshFilter>();
        mFilter.mesh = ObjectFactory.instance.createPlane(IMAGE_PLANE_WIDTH, IMAGE_PLANE_HEIGHT);

        planeImage.AddComponent<MeshRenderer>();
        planeImage.renderer.material.shader = Shader.Find("Unlit/Transparent");
        planeImage.renderer.material.SetTexture("_MainTex", m_imageShared);
    }

    private void OnPnjLoaded(ObjectLoader objLoaded) {
        UMovieClipBase pnjHolder = guiMovieClip.FindByTag(PNJ_HOLDER);
        if (pnjHolder != null) {
            UMovieClipBase[] animations = pnjHolder.GetComponentsInChildren<UMovieClipBase>(true);
            foreach (UMovieClipBase it in animations) {
                it.Visible = false;
                it.enabled = false;
            }

            pnjHolder.Visible = true;

            _planePnj = new GameObject("pnj");
            _planePnj.transform.parent = pnjHolder.transform;
            _planePnj.transform.position = pnjHolder.transform.position;
            _planePnj.layer = GUIManager.POPUP_LAYER;

            Texture2D tex = objLoaded.TextureNonReadable;

            MeshFilter mFilter = _planePnj.AddComponent<MeshFilter>();
            mFilter.mesh = ObjectFactory.instance.createPlane(Mathf.Max(tex.width, tex.height) / 2);

            _planePnj.AddComponent<MeshRenderer>();
            _planePnj.renderer.material.shader = Shader.Find("Unlit/Transparent");
            _planePnj.renderer.material.SetTexture("_MainTex", tex);

            float imageWidth = tex.width;
            float imageHeight = tex.height;
            _planePnj.transform.localScale = new Vector3(imageWidth / imageHeight, 1, 1);
        }
    }

    private void InitBeforeAfter(object[] _parameters) {
        if (_parameters.Length < 4) {
            ClosePopup();
            return;
        }

        PlayerModel playerModelBefore = _parameters[1] as PlayerModel;
        PlayerModel playerModelAfter = _parameters[2] as PlayerModel;
        bool hideBackground = (bool)_parameters[3];

        UMovieClipBase pmBeforeHolder = guiMovieClip.FindByTag(PM_BEFORE_HOLDER);
        UMovieClipBase pmAfterHolder = guiMovieClip.FindByTag(PM_AFTER_HOLDER);

        GameObject beforeHolderObject = new GameObject("Before");
        GameObject afterHolderObject = new GameObject("After");
        beforeHolderObject.layer = gameObject.layer;
        beforeHolderObject.transform.parent = transform;
        afterHolderObject.layer = gameObject.layer;
        afterHolderObject.transform.parent = transform;
        beforeHolderObject.transform.position = new Vector3(pmBeforeHolder.transform.position.x, pmBeforeHolder.transform.position.y - 5, pmBeforeHolder.transform.position.z);
        afterHolderObject.transform.position = new Vector3(pmAfterHolder.transform.position.x, pmAfterHolder.transform.position.y - 5, pmAfterHolder.transform.position.z);

        m_perfectManBefore = beforeHolderObject.gameObject.AddComponent<CharacterSnapShot>();
        m_perfectManAfter = afterHolderObject.gameObject.AddComponent<CharacterSnapShot>();

        m_perfectManBefore.SetParameters(playerModelBefore, 128, 128, 80f, true, true);
        m_perfectManAfter.SetParameters(playerModelAfter, 128, 128, 80f, true, true);
    }
    #endregion INIT
    #region CALLBACKS

    protected override bool OnBtnShare(object obj) {
#if UNITY_ANDROID
		HoneyTracksUtil.FBSharing("Building new room");
#endif
		if (MobileSession.ActiveSessionType == MobileSessionType.MobileUUID) {
			MobileSession.AskMigrate();
			return true;
		}
        StartCoroutine(SendResult());
        return true;
    }
	
    private IEnumerator SendResult() {
        Log.Print("Coroutine start");
        yield return new WaitForEndOfFrame();

        Log.Print("Coroutine end of frame : " + m_shareType.ToString());

        Texture2D result = null;
        if (m_shareType == ShareType.BEFORE_AFTER_HAIRCUT || m_shareType == ShareType.BEFORE_AFTER_SURGERY) {
            Log.Print("m_shareType before after");
            UMovieClipBase txtBefore = guiMovieClip.FindByTag(MC_TXT_BEFORE);
            UMovieClipBase txtAfter = guiMovieClip.FindByTag(MC_TXT_AFTER);

            Vector3 posBefore = txtBefore.transform.position;
            Vector3 posAfter = txtAfter.transform.position;
            Vector3 posText = m_txtTextToFill.transform.position;

            posBefore.x += DECAL_TEXTURE_START_X;
            posAfter.x += DECAL_TEXTURE_END_X;

            posBefore.y += DECAL_TEXTURE_START_Y;
            posText.y += DECAL_TEXTURE_END_Y;

            //  START is Top
            Vector2 start = GUIManager.Instance.GUICamera.WorldToScreenPoint(posBefore);
            Vector2 end = GUIManager.Instance.GUICamera.WorldToScreenPoint(posAfter);
            Vector2 bottom = GUIManager.Instance.GUICamera.WorldToScreenPoint(posText);

            result = new Texture2D(Mathf.CeilToInt(end.x - start.x), Mathf.CeilToInt(start.y - bottom.y), TextureFormat.RGB24, false);
            result.ReadPixels(new Rect(start.x, bottom.y, end.x - start.x, (start.y - bottom.y)), 0, 0);
            result.Apply();
        }
        else if (m_shareType == ShareType.IMAGE_ROOM) {
            result = m_imageShared;
        }

        Log.Print("Before result test : " + result);
        if (result != null) {
            Debug.Log("Inside result test");
            Log.Print("Prepare to send before/after");

            // PublishScreenshot
            FacebookUtilSDK.SendScreenshot(result, m_inputField != null ? m_inputField.GetText() : string.Empty);

            Destroy(result);
            Log.Print("Before/after send");
        }

        Log.Print("Fin coroutine share");
        ClosePopup();
    }

    protected override bool OnCheckShare(object obj) {
        if (isBeforeAfter()) {
            return m_perfectManAfter != null && m_perfectManBefore != null && m_perfectManAfter.Complete && m_perfectManBefore.Complete;
        }
        else {
            return true;
        }
    }
	
	private bool isBeforeAfter() {
		return m_shareType == ShareType.BEFORE_AFTER_HAIRCUT || m_shareType == ShareType.BEFORE_AFTER_SURGERY;
	}

    private bool OnClose(object param) {
        ClosePopup();
        return true;
    }
    #endregion CALLBACKS

    #endregion Inherited from popupBase

    public enum ShareType {
        NONE = 0,
        BEFORE_AFTER_HAIRCUT,
        BEFORE_AFTER_SURGERY,
        IMAGE_ROOM
    }
}
