/*
 * Lets the player choose a favourite skill while a 3D view of the character is shown on a plane.
 * InitPopupSkills stores the player and starts loading the asset. InitPopup then finds the
 * description bubble and name field, builds the character plane and wires the buttons. A skill
 * button stores its name in _currentComp, plays the bubble and sets its text and _favoriteSkill;
 * accept stays unavailable until a skill is chosen. The rotate buttons set _modelRotationSpeed,
 * which Update applies to the model every frame.
 */
using MelviFen.Unity;
using System;
using UnityEngine;

public class PopupSkills : PopupBase
{
    private const string POPUP_NAME = "SkillsPopup";
    private const string SKILL_DESC = "skill_desc";
    private const string PM_NAME = "pm_name";
    private const string BTN_REPAIR = "btn_repair";
    private const string BTN_SPORT = "btn_sport";
    private const string BTN_ART = "btn_art";
    private const string BTN_NATURE = "btn_nature";
    private const string BTN_CLEAN = "btn_clean";
    private const string BTN_COOK = "btn_cook";
    private const string BTN_FASHION = "btn_fashion";
    private const string BTN_INGENOUS = "btn_ingenous";
    private const string BTN_BACK = "btn_back";
    private const string BTN_ACCEPT = "btn_accept";
    private const string BTN_ROTATE_RIGHT = "btn_rotate_right";
    private const string BTN_ROTATE_LEFT = "btn_rotate_left";
    private Main _mainClass;
    private PlayerModel _player;
    private Character _character;
    private Character3D _modelInterface;
    private GUIButton[] _buttons;
    private UnityEngine.GameObject _plane;
    private UnityEngine.Camera _editCamera;
    private UMovieClip _bulleInfo;
    private UMovieClipText[] _textField;
    private UMovieClipText _pmName;
    private string _currentComp;
    /// <summary>
    /// Set by SetBulleText only for the eight known skill button names.
    /// </summary>
    private GDConst.SKILLS _favoriteSkill;
    private bool _onCloseSend;
    /// <summary>
    /// Degrees per frame around the up axis; 0 means still. Set by the rotate handlers and read by
    /// Update.
    /// </summary>
    private float _modelRotationSpeed;

    public PopupSkills() : base(GUIManager.GUI_ELEM_TYPE.POPUP_SKILLS)
    {
    }

    /// <summary>
    /// The accept button's check; it passes only once a skill button has set _currentComp, which
    /// InitPopup resets to empty.
    /// </summary>
    private bool CheckAccept(object obj)
    {
        return (this._currentComp != string.Empty);
    }

    public void InitPopupSkills(Transform parent, string nameAsset, PlayerModel player)
    {
        this._mainClass = Main.Instance;
        this._character = this._mainClass.myPerfectMan;
        this._typePopup = "popup_skills";
        base.name = POPUP_NAME;
        base.gameObject.transform.parent = parent;
        base.gameObject.transform.localPosition = PopupConstants.POPUP_POSITION;
        this._player = player;
        this.LoadPopupAsset("popup_start/", nameAsset, PopupBase.LoadMode.EmbeddedThenRemote);
    }

    protected override void InitPopup()
    {
        // Puts the popup on layer 11, the same layer CreateCharacterPlane gives the plane.
        Utils.SetLayerRecursively(base.gameObject, 11);
        this._bulleInfo = this.guiMovieClip.FindByTag(SKILL_DESC) as UMovieClip;
        // All text fields inside the bubble get the same text id in SetBulleText.
        this._textField = this._bulleInfo.GetComponentsInChildren<UMovieClipText>();
        this._pmName = this.guiMovieClip.FindByTag(PM_NAME).GetComponentInChildren<UMovieClipText>();
        // The bubble animation plays once per Play call, and the bubble stays hidden until the
        // first skill click.
        Utils.SetWrapAnimationRecursively(this._bulleInfo.gameObject, WrapMode.Once);
        this._bulleInfo.Visible = false;
        this.CreateCharacterPlane();
        // The accept and back handlers overwrite this flag just before closing.
        this._onCloseSend = false;
        this.InitButtons();
        if (this._pmName != null)
        {
            this._pmName.SetText(this._player.perfectManName);
        }
        this._currentComp = string.Empty;
    }

    private void CreateCharacterPlane()
    {
        // Takes the character's model and popup camera. The model's rotation is reset so each
        // opening starts facing forward, and the camera is enabled so its target texture keeps
        // updating.
        this._modelInterface = this._character.modelInterface;
        this._modelInterface.transform.rotation = Quaternion.identity;
        this._editCamera = this._modelInterface.cameraPopup;
        this._editCamera.enabled = true;
        this._plane = new UnityEngine.GameObject("plane_apparence");
        this._plane.transform.parent = base.gameObject.transform;
        this._plane.transform.localPosition = PopupConstants.PLANE_POSITION_NORMALE;
        this._plane.layer = 11;
        MeshFilter filter = this._plane.AddComponent<MeshFilter>();
        // Size 200 plane, parented under the popup at PLANE_POSITION_NORMALE.
        filter.mesh = ObjectFactory.instance.createPlane(200f);
        this._plane.AddComponent<MeshRenderer>();
        // Shows the camera's render texture on the plane with an unlit transparent shader, so the
        // 3D character appears inside the 2D popup.
        this._plane.renderer.material.SetTexture("_MainTex", this._editCamera.targetTexture);
        this._plane.renderer.material.shader = Shader.Find("Unlit/Transparent");
    }

    private void InitButtons()
    {
        // Without true, only active GUIButtons are found and wired.
        this._buttons = this.graphicView.GetComponentsInChildren<GUIButton>();
        foreach (GUIButton button in this._buttons)
        {
            switch (button.buttonName)
            {
                case BTN_ACCEPT:
                    button.SetCallBack(this.guiType, new CallBackBtnMethod(this.OnAccept), new CallBackBtnMethod(this.CheckAccept), null, null, null, null);
                    break;

                case BTN_BACK:
                    button.SetCallBack(this.guiType, new CallBackBtnMethod(this.OnBack), null, null, null, null, null);
                    break;

                case BTN_ROTATE_LEFT:
                    // The same stopping handler fills two callback slots, with the turning handler
                    // between them, so the rotation lasts only between the events those slots
                    // stand for.
                    button.SetCallBack(this.guiType, new CallBackBtnMethod(this.OnBtnUpOutRotate), null, new CallBackBtnMethod(this.OnBtnRotateLeft), new CallBackBtnMethod(this.OnBtnUpOutRotate), null, null);
                    break;

                case BTN_ROTATE_RIGHT:
                    button.SetCallBack(this.guiType, new CallBackBtnMethod(this.OnBtnUpOutRotate), null, new CallBackBtnMethod(this.OnBtnRotateRight), new CallBackBtnMethod(this.OnBtnUpOutRotate), null, null);
                    break;

                case BTN_ART:
                case BTN_CLEAN:
                case BTN_COOK:
                case BTN_FASHION:
                case BTN_REPAIR:
                case BTN_SPORT:
                case BTN_INGENOUS:
                case BTN_NATURE:
                    // Each skill button carries its own name as Param. OnVerifSkill as its check
                    // fails for the skill already chosen, so clicking that skill again does
                    // nothing.
                    button.SetCallBack(this.guiType, null, new CallBackBtnMethod(this.OnVerifSkill), new CallBackBtnMethod(this.OnBtnSkillClick), new CallBackBtnMethod(this.OnOutBtnSkill), new CallBackBtnMethod(this.OnOverBtnSkill), null);
                    button.Param(button.buttonName);
                    break;
            }
        }
    }

    /// <summary>
    /// Maps a skill button name to a description text id and sets _favoriteSkill. Unknown names
    /// keep the fallback text and leave _favoriteSkill unchanged.
    /// </summary>
    private void SetBulleText(string idText)
    {
        string text = "Erreur, texte non trouv￿";
        switch (idText)
        {
            case BTN_ART:
                text = "txt_descript_art";
                this._favoriteSkill = GDConst.SKILLS.ART;
                break;

            case BTN_CLEAN:
                text = "txt_descript_clean";
                this._favoriteSkill = GDConst.SKILLS.CLEANNESS;
                break;

            case BTN_COOK:
                text = "txt_descript_cook";
                this._favoriteSkill = GDConst.SKILLS.COOK;
                break;

            case BTN_FASHION:
                text = "txt_descript_fashion";
                this._favoriteSkill = GDConst.SKILLS.FASHION;
                break;

            case BTN_INGENOUS:
                text = "txt_descript_ingenious";
                this._favoriteSkill = GDConst.SKILLS.INGENOUS;
                break;

            case BTN_NATURE:
                text = "txt_descript_nature";
                this._favoriteSkill = GDConst.SKILLS.NATURE;
                break;

            case BTN_REPAIR:
                text = "txt_descript_repair";
                this._favoriteSkill = GDConst.SKILLS.BRICOLAGE;
                break;

            case BTN_SPORT:
                text = "txt_descript_sport";
                this._favoriteSkill = GDConst.SKILLS.SPORT;
                break;
        }
        // The chosen id goes to every text field found in the bubble during InitPopup.
        foreach (UMovieClipText textField in this._textField)
        {
            textField.textId = text;
        }
    }

    private bool OnBack(object obj)
    {
        // Closing by back leaves the flag false, while accept sets it true; otherwise both close
        // the same way.
        this._onCloseSend = false;
        this.ClosePopup();
        return true;
    }

    private bool OnAccept(object obj)
    {
        this._onCloseSend = true;
        this.ClosePopup();
        return true;
    }

    private bool OnBtnRotateLeft(object obj)
    {
        if (this._modelInterface != null)
        {
            // Positive turns one way and OnBtnRotateRight's -2 turns the other; at 60 frames per
            // second, 2 degrees per frame is 120 degrees per second.
            this._modelRotationSpeed = 2f;
        }
        return true;
    }

    private bool OnBtnRotateRight(object obj)
    {
        if (this._modelInterface != null)
        {
            this._modelRotationSpeed = -2f;
        }
        return true;
    }

    private bool OnBtnSkillClick(object obj)
    {
        // The button's Param is its own name, so _currentComp holds for example btn_cook, which
        // SetBulleText maps to COOK.
        this._currentComp = Convert.ToString(obj);
        this._bulleInfo.Visible = true;
        // Restarts the bubble animation on every skill click.
        this._bulleInfo.Play();
        this.SetBulleText(this._currentComp);
        return true;
    }

    private bool OnBtnUpOutRotate(object obj)
    {
        if (this._modelInterface != null)
        {
            this._modelRotationSpeed = 0f;
        }
        return true;
    }

    private bool OnOutBtnSkill(object obj)
    {
        return true;
    }

    private bool OnOverBtnSkill(object obj)
    {
        return true;
    }

    private bool OnVerifSkill(object obj)
    {
        // False only for the skill already stored in _currentComp.
        return (this._currentComp != Convert.ToString(obj));
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Only the reference is dropped here; the camera enabled in CreateCharacterPlane is not
        // disabled in this method.
        this._editCamera = null;
    }

    private void Update()
    {
        // The angle is applied per frame and not scaled by Time.deltaTime, so the turning speed
        // follows the frame rate.
        if (this._modelRotationSpeed != 0f)
        {
            this._modelInterface.transform.Rotate(Vector3.up, this._modelRotationSpeed);
        }
    }
}
