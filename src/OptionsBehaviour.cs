/*
 * Runs an options menu on the HUD: an option button toggles a panel of buttons for zoom,
 * fullscreen, sound, music and resolution. SetParams has to be called once with both objects; it
 * registers the callbacks, hides the panel, moves both objects to z 40 and sets _init so that
 * Update starts working. Showing the panel sets its rollover state; hiding sets rollout, and a
 * coroutine makes the panel invisible 0.5 s later. Every button shares the over and out handlers:
 * leaving a button while the panel is in rollover starts a 2 second timer on game time that hides
 * the panel, and hovering any button cancels it. UpdateFullScreen anchors both objects to the
 * right edge of the screen again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MelviFen.Unity;

public class OptionsBehaviour : MonoBehaviour {

    const string BTN_RESOLUTION = "btn_resolution";
    const string BTN_ZOOM_IN = "btn_zoomin";
    const string BTN_ZOOM_OUT = "btn_zoomout";
    const string BTN_FULLSCREEN = "btn_fullscreen";
    const string BTN_MUSIC = "btn_music";
    const string BTN_SOUND = "btn_sound";

    /// <summary>
    /// TIMER_OUT is how long, in game time, the pointer may stay off the buttons before the panel
    /// hides; TIMER_DISEAPEAR is the delay between the rollout state and the panel turning
    /// invisible.
    /// </summary>
    const float TIMER_OUT = 2f;
    const float TIMER_DISEAPEAR = 0.5f;

    const string ROLLOVER = "rollover";
    const string ROLLOUT = "rollout";

    /// <summary>
    /// Gap kept between the right edge of the screen and both buttons in UpdateFullScreen.
    /// </summary>
    const float DECAL_X = 25f;

    /// <summary>
    /// Stays false until SetParams ends, so Update never runs the timer on unset buttons.
    /// </summary>
    private bool _init;

    /// <summary>
    /// Set when the pointer leaves a button while the panel is in rollover; cleared by OnBtnOver
    /// and HideOptions.
    /// </summary>
    private bool _out;

    /// <summary>
    /// Makes ShowOptions act as a toggle.
    /// </summary>
    private bool _isOpened;

    private GUIButton _btnOption;
    private UMovieClip _otherBtn;

    private float _timer;

    private CameraBehaviour _cameraBehaviour;

    private Character _character;

    /// <summary>
    /// Captured in SetParams with z forced to 40; UpdateFullScreen keeps their y and z and replaces
    /// only x.
    /// </summary>
    private Vector3 _positionInit;

    private Vector3 _positionOther;

    public OptionsBehaviour()
    {
        _init = false;
        _out = false;
        _isOpened = false;
        _timer = 0;
    }

    // Use this for initialization
    void Awake()
    {
    }

    /*
        START
    */

    void Start()
    {
        // The zoom and resolution handlers use this camera and character, so they depend on Start
        // having run.
        _cameraBehaviour = Camera.main.GetComponent<CameraBehaviour>();
        _character = Main.Instance.myPerfectMan;
    }

    /*
        UPDATE 
    */
    // Update is called once per frame
    void Update()
    {
        if (_init && _out)
        {
            // Accumulates game time while the pointer is off the buttons; once past 2 s,
            // HideOptions resets _out and _timer, so the hide fires once per exit.
            _timer += Main.Instance.gameDeltaTime;
            if (_timer > TIMER_OUT)
            {
                HideOptions();
            }
        }
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// Both arguments must be non-null. The option button gets ShowOptions as its action plus the
    /// shared out and over handlers.
    /// </summary>
    public void SetParams(GUIButton btnOption, UMovieClip otherBtn)
    {
        _btnOption = btnOption;
        _otherBtn = otherBtn;

        _positionInit = new Vector3(_btnOption.transform.position.x, _btnOption.transform.position.y, _btnOption.transform.position.z);
        _positionOther = new Vector3(_otherBtn.transform.position.x, _otherBtn.transform.position.y, _otherBtn.transform.position.z);

        // init btn option
        _btnOption.SetCallBack(GUIManager.GUI_ELEM_TYPE.OPTION_HUD
            , new CallBackBtnMethod(ShowOptions)
            , null
            , null
            , new CallBackBtnMethod(OnBtnOut)
            , new CallBackBtnMethod(OnBtnOver)
            , null
            );
		
        // The panel starts hidden; ShowOptions makes it visible again.
        _otherBtn.Visible = false;

        InitButtons();

        // Every animation under the panel plays once instead of looping, so the rollover and
        // rollout states run a single time.
        Utils.SetWrapAnimationRecursively(_otherBtn.gameObject, WrapMode.Once);
        _otherBtn.SetState(ROLLOUT);

        // get out of screen for animation idle
        _positionInit.z = 40f;
        // UpdateFullScreen copies this z, so both objects stay at 40 after any refresh.
        _positionOther.z = 40f;

        _btnOption.transform.position = _positionInit;
        _otherBtn.transform.position = _positionOther;

        _init = true;
    }

    private void InitButtons()
    {
        // Finds every GUIButton under the panel, inactive ones included, and matches it by
        // buttonName; each known name gets its action, a tooltip with its text key and the shared
        // out and over handlers. Each call adds another ToolTipLauncher to each known button.
        GUIButton[] btns = _otherBtn.GetComponentsInChildren<GUIButton>(true);

        // initialisation
        foreach (GUIButton btn in btns)
        {
            switch (btn.buttonName)
            {
                case BTN_ZOOM_IN:
                    btn.SetCallBack(GUIManager.GUI_ELEM_TYPE.OPTION_HUD
                        , new CallBackBtnMethod(OnZoomIn)
                        , null
                        , null
                        , new CallBackBtnMethod(OnBtnOut)
                        , new CallBackBtnMethod(OnBtnOver)
                        , null
                    );

                    ToolTipLauncher toolTipZoomIn = btn.gameObject.AddComponent<ToolTipLauncher>();
                    toolTipZoomIn.SetParameters(GUIManager.TOOLTIP.ToolTip1Right
                        , -1, -1, new ToolTip.ToolTipParameters("txt_tooltip_option_zoom_in", -1f)
                        , null, null);
                    break;
                case BTN_ZOOM_OUT:
                    btn.SetCallBack(GUIManager.GUI_ELEM_TYPE.OPTION_HUD
                        , new CallBackBtnMethod(OnZoomOut)
                        , null
                        , null
                        , new CallBackBtnMethod(OnBtnOut)
                        , new CallBackBtnMethod(OnBtnOver)
                        , null
                    );

                    ToolTipLauncher toolTipZoomOut = btn.gameObject.AddComponent<ToolTipLauncher>();
                    toolTipZoomOut.SetParameters(GUIManager.TOOLTIP.ToolTip1Right
                        , -1, -1, new ToolTip.ToolTipParameters("txt_tooltip_option_zoom_out", -1f)
                        , null, null);
                    break;
                case BTN_FULLSCREEN:
                    btn.SetCallBack(GUIManager.GUI_ELEM_TYPE.OPTION_HUD
                        , new CallBackBtnMethod(OnFullScreen)
                        , null
                        , null
                        , new CallBackBtnMethod(OnBtnOut)
                        , new CallBackBtnMethod(OnBtnOver)
                        , null
                    );

                    ToolTipLauncher toolTipFullscreen = btn.gameObject.AddComponent<ToolTipLauncher>();
                    toolTipFullscreen.SetParameters(GUIManager.TOOLTIP.ToolTip1Right
                        , -1, -1, new ToolTip.ToolTipParameters("txt_tooltip_option_fullscreen", -1f)
                        , null, null);
                    break;
                case BTN_SOUND:
                    btn.SetCallBack(GUIManager.GUI_ELEM_TYPE.OPTION_HUD
                        , new CallBackBtnMethod(OnSound)
                        , null
                        , null
                        , new CallBackBtnMethod(OnBtnOut)
                        , new CallBackBtnMethod(OnBtnOver)
                        , null
                    );

                    ToolTipLauncher toolTipSound = btn.gameObject.AddComponent<ToolTipLauncher>();
                    toolTipSound.SetParameters(GUIManager.TOOLTIP.ToolTip1Right
                        , -1, -1, new ToolTip.ToolTipParameters("txt_tooltip_option_sound", -1f)
                        , null, null);
                    break;
                case BTN_MUSIC:
                    btn.SetCallBack(GUIManager.GUI_ELEM_TYPE.OPTION_HUD
                        , new CallBackBtnMethod(OnMusic)
                        , null
                        , null
                        , new CallBackBtnMethod(OnBtnOut)
                        , new CallBackBtnMethod(OnBtnOver)
                        , null
                    );

                    ToolTipLauncher toolTipMusic = btn.gameObject.AddComponent<ToolTipLauncher>();
                    toolTipMusic.SetParameters(GUIManager.TOOLTIP.ToolTip1Right
                        , -1, -1, new ToolTip.ToolTipParameters("txt_tooltip_option_music", -1f)
                        , null, null);
                    break;
                case BTN_RESOLUTION:
                    btn.SetCallBack(GUIManager.GUI_ELEM_TYPE.OPTION_HUD
                        , new CallBackBtnMethod(OnResolution)
                        , null
                        , null
                        , new CallBackBtnMethod(OnBtnOut)
                        , new CallBackBtnMethod(OnBtnOver)
                        , null
                    );

                    ToolTipLauncher toolTipResolution = btn.gameObject.AddComponent<ToolTipLauncher>();
                    toolTipResolution.SetParameters(GUIManager.TOOLTIP.ToolTip1Right
                        , -1, -1, new ToolTip.ToolTipParameters("txt_tooltip_option_resolution", -1f)
                        , null, null);
                    break;
                // Buttons with other names get DoNothing, so hovering them still keeps the panel
                // open.
                default:
                    btn.SetCallBack(GUIManager.GUI_ELEM_TYPE.OPTION_HUD
                        , new CallBackBtnMethod(DoNothing)
                        , null
                        , null
                        , new CallBackBtnMethod(OnBtnOut)
                        , new CallBackBtnMethod(OnBtnOver)
                        , null
                    );
                    break;
            }
        }
    }

    public bool ShowOptions(object param)
    {
        // Stopping coroutines cancels a pending WaitForDiseapear, so a panel reopened within 0.5 s
        // of a hide is not made invisible by that earlier hide.
        StopAllCoroutines(); // stop potential fade-away
        if (_isOpened)
        {
            HideOptions(param);
            return true;
        }
        _otherBtn.Visible = true;
        _otherBtn.SetState(ROLLOVER);
        _isOpened = true;
        return true;
    }

    /// <summary>
    /// The optional parameter lets Update and OnFullScreen call it directly; the state is reset at
    /// once while the panel stays visible for TIMER_DISEAPEAR.
    /// </summary>
    public bool HideOptions(object param = null)
    {
        _otherBtn.SetState(ROLLOUT);
        _out = false;
        _timer = 0;

        _isOpened = false;
        StartCoroutine(WaitForDiseapear());

        return true;
    }

    /// <summary>
    /// WaitForSeconds counts scaled Unity time, whereas the auto-hide timer in Update adds
    /// Main.Instance.gameDeltaTime.
    /// </summary>
    private IEnumerator WaitForDiseapear()
    {
        yield return new WaitForSeconds(TIMER_DISEAPEAR);
        _otherBtn.Visible = false;
    }

    private bool OnZoomIn(object obj)
    {
        // Zoom in passes +10 and zoom out -10 to the same UpdateZoom call.
        _cameraBehaviour.UpdateZoom(10f);
        return true; // CONTINUE CALLBACK CHAINING
    }

    private bool OnZoomOut(object obj)
    {
        _cameraBehaviour.UpdateZoom(-10f);
        return true; // CONTINUE CALLBACK CHAINING
    }

    private bool OnFullScreen(object obj)
    {
        // Switches to the opposite of the current Screen.fullScreen and closes the panel.
        Main.Instance.SetFullScreen(!Screen.fullScreen);
        HideOptions();
        return true; // CONTINUE CALLBACK CHAINING
    }

    private bool OnSound(object param)
    {
        SoundManager soundManager = SoundManager.Instance;
        // Both mutes are set to the inverse of the sfx mute, so with sfx muted and music playing,
        // one click unmutes both; the music button toggles music alone.
        soundManager.muteSfx = soundManager.muteMusic = !soundManager.muteSfx;
        return true; // CONTINUE CALLBACK CHAINING
    }

    private bool OnMusic(object param)
    {
        SoundManager soundManager = SoundManager.Instance;
        soundManager.muteMusic = !soundManager.muteMusic;
        return true; // CONTINUE CALLBACK CHAINING

    }

    private bool OnResolution(object param)
    {
        if (_character != null)
        {
            Vector2 localPos = _character.position;
            // The cast truncates toward zero, so a character at (12.7, -3.4) passes (12, -3).
            _cameraBehaviour.GoToQuarterImmediately((int)localPos.x, (int)localPos.y);
        }

        return true; // CONTINUE CALLBACK CHAINING
    }

    public void UpdateFullScreen()
    {
        Vector3 position;
        // The right edge of the screen is converted to world x through the second camera in
        // Camera.allCameras, and both objects are placed DECAL_X to its left: an edge at x 400
        // puts them at 375.
        float posX = Camera.allCameras[1].ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x;

        // Always update the position, gameObject.transform.position doesn't work in ortho camera....
        position = new Vector3(_positionInit.x, _positionInit.y, _positionInit.z);
        position.x = posX - DECAL_X;
        _btnOption.transform.position = position;

        position = new Vector3(_positionOther.x, _positionOther.y, _positionOther.z);
        position.x = posX - DECAL_X;
        _otherBtn.transform.position = position;
    }

    private bool DoNothing(object obj)
    {
        return true; // CONTINUE CALLBACK CHAINING
    }

    /// <summary>
    /// Hovering any button cancels a pending auto-hide.
    /// </summary>
    private bool OnBtnOver(object obj)
    {
        _out = false;
        _timer = 0;

        return true; // CONTINUE CALLBACK CHAINING

    }

    /// <summary>
    /// The auto-hide starts only while the panel is in its rollover state, so leaving a button
    /// while the panel is closed does not start it.
    /// </summary>
    private bool OnBtnOut(object obj)
    {
        if (_otherBtn.CurrentStateName == ROLLOVER)
        {
            _out = true;
        }

        return true; // CONTINUE CALLBACK CHAINING
    }
}
