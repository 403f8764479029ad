/*
 * Runs the game's startup and per-frame flow as a string-keyed state machine with three branches:
 * first run, tutorial and normal game. ManageGameFlow compares m_gameCurState with m_gameOldState
 * so that each state's entry action runs once per change. Entry actions open a popup, start a
 * coroutine or request data, and their callbacks then set the next state, which the following call
 * picks up. Once a branch settles in its tutorial or game state, GameMainLoop does the per-call
 * work: player timers, HUD, day changes and queued scene placements. Loading goes from
 * OnPlayerLoaded to StartGameCoroutine, which builds the grid, loads the decor, waits for resynch
 * and finally marks the game initialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using MelviFen.Unity;

using garbetixframework;

public partial class Main : MonoBehaviour
{
    /// <summary>
    /// One step of the flow. m_gameOldState is synced before each switch, so a state set directly
    /// inside a case, such as intro setting tutorial, is not handled until the next call. A
    /// callback that sets the state already recorded as old triggers nothing.
    /// </summary>
    private void ManageGameFlow()
    {
        // Captures the previous state before it is overwritten, so the appearance popup can tell
        // whether it was reached from the name screen.
        string oldGameStateTmp = m_gameOldState;

        // The first-run branch is tested before the tutorial branch, so it takes priority while
        // both apply.
        if (IsFirstRun()) // [FIRST RUN]
        {
            if (m_gameCurState != m_gameOldState)
            {
                m_gameOldState = m_gameCurState;

                switch (m_gameCurState)
                {
                    case FLOW_STATE_TEST:
                        Log.Print("=== FIRST RUN === Test");

                        // The test-version popup only advances to intro; it is opened once because
                        // entry actions run only on a state change.
                        CallBackBtnMethod testVersionCb = (object o) => {
                            m_gameCurState = FLOW_STATE_INTRO; // test version > intro
                            return true;
                        };

                        PopupManager.instance.OpenPopup("popup_test_version", testVersionCb);

                        break;
                    case FLOW_STATE_INTRO:
                        Log.Print("=== FIRST RUN === Intro");

                        // The flag is cleared before the tutorial starts; the name popup's OK
                        // callback repeats these same three steps.
                        m_isFirstRun = false;

                        // Init Tutorial Mode
                        StartTutorial();

                        PlayGameIntro();

                        // Set directly, not from a callback. Old state is now intro, so the next
                        // call sees a change and enters the tutorial state.
                        m_gameCurState = FLOW_STATE_TUTORIAL;  // intro > tutorial
                        break;

                    case FLOW_STATE_APPEARANCE:
                        Log.Print("=== FIRST RUN === Appearance");

                        CallBackBtnMethod appearanceChangeCb = (object objAppearance) => {
                            m_gameCurState = FLOW_STATE_INTRO; // appearance > intro
                            return true;
                        };

                        CallBackBtnMethod appearanceOkCb = (object objAppearance) => {
                            m_gameCurState = FLOW_STATE_NAME; // appearance > name
                            return true;
                        };

                        // The flag argument is true unless the previous state was name. Going back
                        // from name to appearance therefore passes false. OK moves on to name;
                        // change returns to intro.
                        PopupManager.instance.OpenPopup("popup_apearence", PopupAppearance.PopupDialogParams.GetDefault(), myPerfectMan, oldGameStateTmp != FLOW_STATE_NAME, appearanceOkCb, appearanceChangeCb);

                        break;

                    case FLOW_STATE_NAME:
                        Log.Print("=== FIRST RUN === Name");

                        CallBackBtnMethod nameChangeCb = (object objName) => {
                            m_gameCurState = FLOW_STATE_APPEARANCE; // name > appearance
                            return true;
                        };

                        CallBackBtnMethod nameOkCb = (object objName) => {
                            m_isFirstRun = false;
                            // Init Tutorial Mode
                            StartTutorial();

                            PlayGameIntro();
                            m_gameCurState = FLOW_STATE_TUTORIAL; // name > tutorial
                            return true;
                        };

                        // OK ends the first run and starts the tutorial and the intro animation.
                        // Change returns to appearance, whose popup then receives false for its
                        // flag.
                        PopupManager.instance.OpenPopup("popup_name", PopupName.PopupDialogParams.GetDefault(), Instance.Player, nameOkCb, nameChangeCb);

                        break;
                    default:
                        Log.Error("=== FIRST RUN === Unknown state: " + m_gameCurState);
                        break;
                }
            }
        }
        else
        if (IsTutorial()) // [TUTORIAL]
        {
            // Tutorial entry actions, each run once when the state changes.
            if (m_gameCurState != m_gameOldState)
            {
                m_gameOldState = m_gameCurState;

                switch (m_gameCurState)
                {
                    case FLOW_STATE_INTRO:
                        Log.Print("=== TUTORIAL === Intro");

                        CallBackBtnMethod introCb = (object objIntro) => {
                            m_gameCurState = FLOW_STATE_TUTORIAL; // intro > tutorial
                            return true;
                        };

                        // The same callback is registered as the error callback, so a popup that
                        // fails still moves the flow on to the tutorial state instead of leaving
                        // it stuck at intro.
                        PopupBase popup = PopupManager.instance.OpenPopup("popup_welcome_back", introCb);
                        if (popup != null) { popup.SetErrorCallback(introCb); }
                        break;

                    // No entry work here; while the state stays unchanged, the idle switch below
                    // runs the main loop and watches for the tutorial's end.
                    case FLOW_STATE_TUTORIAL:
                        Log.Print("=== TUTORIAL === Tutorial");

                        break;

                    case FLOW_STATE_DAILYREWARD:
                        Log.Print("=== TUTORIAL === DailyReward");

                        CallBackBtnMethod dailyRewardCb = (object objName) =>
                        {
                            m_gameCurState = FLOW_STATE_PROMOTION; // dailyreward > promotion
                            return true;
                        };
                        // When CheckDailyReward returns false, the flow moves to promotion at
                        // once. Otherwise it waits for dailyRewardCb to do so.
                        if (!m_player.CheckDailyReward(dailyRewardCb))
                        {
                            m_gameCurState = FLOW_STATE_PROMOTION; // dailyreward > promotion
                        }
                        break;

                    case FLOW_STATE_PROMOTION:
                        Log.Print("=== TUTORIAL === Promotion");

                        // The callback ignores both success and error, so the flow reaches inform
                        // mail whether or not the update worked. Until it fires, the state stays
                        // at promotion and no per-call work runs, because the idle switch only
                        // handles the tutorial state.
                        CurrencyDataBase.OnCurrencyData updateDataCb = (bool _success, string _error) => {
                            m_gameCurState = FLOW_STATE_INFORM_MAIL; // promotion > inform mail
                        };

                        m_player.UpdateCurrencyData(updateDataCb);

                        break;

                    case FLOW_STATE_INFORM_MAIL:
                        // With no mail to announce, only m_isTutorial is cleared and the state
                        // stays at inform mail. The normal-game idle switch turns an unchanged
                        // inform-mail state into the game state.
                        if (!m_isPopupMailOpened && m_player.HasNewMails())
                        {
                            Log.Print("=== TUTORIAL === Inform Mail");

                            CallBackBtnMethod mailCb = (object objIntro) =>
                            {
                                m_gameCurState = FLOW_STATE_CHECKPURCHASES; // mail > ckeckpurchases
                                return true;
                            };
                            String txt = UTextManager.GetText("txt_txt_new_mailbox");
                            PopupBase popupOK = PopupManager.instance.OpenPopup("popup_ok", txt, null, mailCb);
                            if (popupOK != null) { popupOK.SetErrorCallback(mailCb); }
                        }
                        else
                        {
                            m_isTutorial = false;
                        }
                        break;
                    case FLOW_STATE_CHECKPURCHASES:
                        Log.Print("=== TUTORIAL === Check Awaiting Purchases (async)");
                        // The purchase check runs as a coroutine; the state moves to game without
                        // waiting for it to finish.
                        StartCoroutine(CheckAwaitingPurchases(0.0f));

                        m_gameCurState = FLOW_STATE_GAME; // checkpurchases > game
                        break;

                    case FLOW_STATE_GAME:
                        Log.Print("=== TUTORIAL === Game");

                        // Force Check
                        MissionsManager.Instance.CheckAutoLaunchMissions();

                        // The state stays at game. The normal-game branch then sees no change and
                        // runs GameMainLoop through its idle switch, so the normal game-entry
                        // actions are not repeated.
                        m_isTutorial = false;
                        break;
                    default:
                        Log.Error("=== TUTORIAL === Unknown state: " + m_gameCurState);
                        break;
                }
            }
            else
            {
                // Runs while the state is unchanged. Only the tutorial state does work: the main
                // loop runs on each call, and once IsPlayerInTutorialMode returns false the flow
                // moves to daily reward.
                switch (m_gameCurState)
                {
                    case FLOW_STATE_TUTORIAL:
                        GameMainLoop();
                        if (!IsPlayerInTutorialMode())
                        {
                            Log.Print("=== TUTORIAL === tutorial finished");
                            m_gameCurState = FLOW_STATE_DAILYREWARD; // tutorial > dailyreward
                        }
                        break;
                }
            }
        }
        else // [NORMAL GAME]
        {
            if (m_gameCurState != m_gameOldState)
            {
                m_gameOldState = m_gameCurState;

                switch (m_gameCurState)
                {
                    // Welcome-back popup for returning players; its callback, also used as the
                    // error callback, goes to daily reward.
                    case FLOW_STATE_INTRO:
                        Log.Print("=== NORMAL GAME === Intro");


                        CallBackBtnMethod introCb = (object objIntro) =>
                        {
                            m_gameCurState = FLOW_STATE_DAILYREWARD; // intro > dailyreward
                            return true;
                        };
                        PopupBase popup = PopupManager.instance.OpenPopup("popup_welcome_back", introCb);
                        if (popup != null) { popup.SetErrorCallback(introCb); }

                        break;
                    case FLOW_STATE_DAILYREWARD:
                        Log.Print("=== NORMAL GAME === DailyReward");

                        CallBackBtnMethod dailyRewardCb = (object objName) => {
                            m_gameCurState = FLOW_STATE_LIKE; // dailyreward > like
                            return true;
                        };
                        if (!m_player.CheckDailyReward(dailyRewardCb))
                        {
                            m_gameCurState = FLOW_STATE_LIKE; // dailyreward > like
                        }
                        break;
                    case FLOW_STATE_LIKE:
                        Log.Print("=== NORMAL GAME === Like");
                        // The like popup is shown only if the game has not been liked; otherwise
                        // the flow skips straight to promotion.
                        if (!IsGameHasBeenLiked())
                        {
                            CallBackBtnMethod likeCb = (object objIntro) => {
                                m_gameCurState = FLOW_STATE_PROMOTION; // like > promotion
                                return true;
                            };

                            PopupBase popupLike = PopupManager.instance.OpenPopup("popup_like", likeCb);
                            if (popupLike != null) { popupLike.SetErrorCallback(likeCb); }
                        }
                        else
                        {
                            m_gameCurState = FLOW_STATE_PROMOTION; // like > promotion
                        }
                        break;
                    case FLOW_STATE_PROMOTION:
                        Log.Print("=== NORMAL GAME === Promotion");

                        CurrencyDataBase.OnCurrencyData updateDataCb = (bool _success, string _error) => {
                            m_gameCurState = FLOW_STATE_INFORM_MAIL; // promotion > inform mail
                        };

                        m_player.UpdateCurrencyData(updateDataCb);
                        break;
                    case FLOW_STATE_INFORM_MAIL:
                        if (!m_isPopupMailOpened && m_player.HasNewMails())
                        {
                            Log.Print("=== NORMAL GAME === Inform Mail");

                            CallBackBtnMethod mailCb = (object objMail) => {
                                m_gameCurState = FLOW_STATE_CHECKPURCHASES; // mail > check purchases
                                return true;
                            };
                            String txt = UTextManager.GetText("txt_txt_new_mailbox");
                            PopupBase popupOK = PopupManager.instance.OpenPopup("popup_ok", txt, null, mailCb);
                            if (popupOK != null) { popupOK.SetErrorCallback(mailCb); }
                        }
                        else
                        {
                            // Unlike the tutorial branch, having no mail to announce here moves
                            // straight on to checking purchases.
                            m_gameCurState = FLOW_STATE_CHECKPURCHASES; // mail > check purchases
                        }
                        break;
                    case FLOW_STATE_CHECKPURCHASES:
                        Log.Print("=== NORMAL GAME === Check Awaiting Purchases (async)");
                        StartCoroutine(CheckAwaitingPurchases(0.0f));

                        m_gameCurState = FLOW_STATE_GAME; // checkpurchases > game
                        break;
                    case FLOW_STATE_GAME:
                        Log.Print("=== NORMAL GAME === Game");

                        // The character is made visible on entering the game state; the first-run
                        // setup hides it.
                        scenePerfectMan.SetVisible(true);

                        // Force Check
                        MissionsManager.Instance.CheckAutoLaunchMissions();
                        break;

                    default:
                        Log.Error("=== NORMAL GAME === Unknown state: " + m_gameCurState);
                        break;
                }
            }
            else
            {
                // Idle handling. Game runs the main loop on each call. A tutorial or inform-mail
                // state left behind by the tutorial branch is switched to game, so the game-entry
                // actions run on the following call.
                switch (m_gameCurState)
                {
                    case FLOW_STATE_GAME:
                        GameMainLoop();
                        break;
                    case FLOW_STATE_TUTORIAL:
                    case FLOW_STATE_INFORM_MAIL:
                        m_gameCurState = FLOW_STATE_GAME;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Per-call gameplay update. Timers advance only for the main scene player; HUD, day change,
    /// shop, walls, placement and mail warnings are handled afterwards.
    /// </summary>
    private void GameMainLoop()
    {
        if (m_scenePlayer != null && m_scenePlayer.isMainPlayer == true)
        {
            m_scenePlayer.GameTime += gameDeltaTime;
            if (!m_scenePlayer.IsTutorial())
            {
                // Updates Usury and Dirt
                m_scenePlayer.UsuryTime += gameDeltaTime * gdModel.usuryTimeFactor;
                m_scenePlayer.DirtTime += gameDeltaTime * gdModel.dirtTimeFactor;
            }
            // Update nature bonus info
            GDModel.instance.NatureBonusUpdate(gameDeltaTime);
        }

        CheckInactiveUser();


        // Update HUD if necessary
        if (hud != null)
        {
            hud.UpdateHud();
        }

        if (m_player != null && m_player.lastDayChange != 0)
        {
            // timeDayChange is multiplied by 3600, so it is in hours against a difference in
            // seconds: 24 gives 86400. The check is skipped entirely while lastDayChange is 0.
            if (ActualTime - m_player.lastDayChange > (gdModel.timeDayChange * 60 * 60))
            {
                m_player.IncrementDayPlay();
                MissionsManager.Instance.OnChangeDay();
            }
        }

        // Reopen shop popup if needed
        ReopenShop();

        // Check for shopview positions
        if (!m_popupManager.IsPopupShown)
        {
            UpdateWallsVisibility();
        }

        // Check for forced elem to locate
        ManageElemToLocate();

        ManageCleanButton();

        // Queued elements are placed one per call, taken from the front of the list, and only
        // while no popup is open and edition mode is off.
        if (ListToPutOnScene != null)
        {
            // Quick Go_To
            if (ListToPutOnScene.Count > 0 && !PopupManager.instance.IsPopupShown && !pickingContext.EditionMode)
            {
                ElemOnScene itemModel = ListToPutOnScene[0];
                ListToPutOnScene.RemoveAt(0);

                CreateOnScene(itemModel.elem, itemModel.centerCamera, itemModel.putOnScene);
            }
        }
        else
        {
            // The request flag is consumed each time, and the second flag latches after the first
            // display, so the mailbox warning appears at most once. It is only considered while
            // ListToPutOnScene is null.
            if (m_isPopupMailFullWarningMustBeDisplayed)
            {
                m_isPopupMailFullWarningMustBeDisplayed = false;
                if (!m_isPopupMailFullWarningHasBeenDisplayed)
                {
                    m_isPopupMailFullWarningHasBeenDisplayed = true;
                    Instance.openPopupOK(UTextManager.GetText("txt_warning_mailbox"), null, null);
                }
            }
        }

        // Exit fullscreen mode when hitting escape (without this, FB stays in fullscreen mode forever)
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SetFullScreen(false);
        }
    }

    /// <summary>
    /// Debug keys work only for players with QA or GD-force enabled and while input is authorized.
    /// AIViewer and AnimationPreview are kept exclusive on a character: adding one destroys the
    /// other first, and pressing the same key again destroys it.
    /// </summary>
    private void ManageDebugPanel()
    {
        if (this.Player != null && this.Player.IsQAEnabled() && this.InputAuthorized)
        {
            //toggle Honey Track Viewer Panel
            if (Input.GetKeyDown(KeyCode.H) && myPerfectMan && !this.IsDecorMode)
            {
                // H flips the viewer's current visibility.
                HoneyTracksViewer.Instance.Show(!HoneyTracksViewer.Instance.IsShow());
            }

            //toggle AIViewer
            if (Input.GetKeyDown(KeyCode.R) && this.m_scenePlayer != null && m_scenePlayer.perfectMan != null && !this.IsDecorMode)
            {
                AIViewer aiv = m_scenePlayer.perfectMan.GetComponent<AIViewer>();
                if (aiv == null)
                {
                    // deactive Animation Preview behaviour
                    AnimationPreview eap = m_scenePlayer.perfectMan.GetComponent<AnimationPreview>();
                    if (eap != null)
                        Destroy(eap);

                    m_scenePlayer.perfectMan.gameObject.AddComponent<AIViewer>();
                }
                else
                {
                    Destroy(aiv);
                }
            }
        }

        // P gives the same AIViewer toggle as R but also hides the HoneyTracks viewer first.
        if ((this.Player != null) && this.Player.IsGDForceEnabled() && this.InputAuthorized)
        {
            //toggle AIViewer
            if (Input.GetKeyDown(KeyCode.P) && this.m_scenePlayer != null && m_scenePlayer.perfectMan != null && !this.IsDecorMode)
            {
                // deactivate HoneyTracksViewer
                HoneyTracksViewer.Instance.Show(false);

                AIViewer aiv = m_scenePlayer.perfectMan.GetComponent<AIViewer>();
                if (aiv == null)
                {
                    // deactive Animation Preview behaviour
                    AnimationPreview eap = m_scenePlayer.perfectMan.GetComponent<AnimationPreview>();
                    if (eap != null)
                        Destroy(eap);

                    m_scenePlayer.perfectMan.gameObject.AddComponent<AIViewer>();
                }
                else
                {
                    Destroy(aiv);
                }

            }

            //toggle animation preview for player
            if (Input.GetKeyDown(KeyCode.Q) && myPerfectMan && !this.IsDecorMode)
            {
                // deactivate HoneyTracksViewer
                HoneyTracksViewer.Instance.Show(false);

                AnimationPreview eap = myPerfectMan.GetComponent<AnimationPreview>();
                if (eap == null)
                {
                    // deactive AIViewer behaviour
                    AIViewer aiv = myPerfectMan.GetComponent<AIViewer>();
                    if (aiv != null)
                        Destroy(aiv);

                    myPerfectMan.gameObject.AddComponent<AnimationPreview>();
                }
                else
                {
                    Destroy(eap);
                }
            }

            if (Input.GetKeyDown(KeyCode.T))
            {
                // T opens the name popup without callbacks, so it does not change the flow state.
                PopupManager.instance.OpenPopup("popup_name", PopupName.PopupDialogParams.GetDefault(), Instance.Player);
            }
        }
    }

    /// <summary>
    /// Unity focus callback. Before the game is initialized, a loss of focus is recorded as focus,
    /// so loading is never treated as the window being in the background. The time of each change
    /// is stored.
    /// </summary>
    private void OnApplicationFocus(bool _focus)
    {
        if (!IsGameInitialized && (_focus == false))
        {
            _focus = true;
        }

        m_hasFocus = _focus;
        m_timeChangeFocus = ActualTime;

        if (_focus == true)
        {
            JSCommunication.m_isWindowGainFocus = true;
        }
    }

    public void InitRenderer()
    {
        m_rendererBehaviour = Camera.main.gameObject.AddComponent<RendererBehaviour>();
        UpdateScreenRatio();
    }

    public void RefreshRenderer()
    {
        m_rendererBehaviour.refresh();
    }

    /// <summary>
    /// GUI cameras use a vertical size of 640 for screens at least 3:2 wide. Narrower screens get a
    /// taller size that keeps the width at 960: 1024x768 has ratio 1.33, giving 768*960/1024 = 720,
    /// while 1920x1080 keeps 640.
    /// </summary>
    public void UpdateScreenRatio()
    {
        float height = 640.0f;

        float currentWidthHeightRatio = (float)Screen.width / Screen.height;

        float SCR_RATIO = 1.5f;

        if (currentWidthHeightRatio < SCR_RATIO)
        {
            height = (Screen.height * 960f) / Screen.width;
        }

        CameraOrtho.SetVSize("GuiCamera", height);

        CameraOrtho.SetVSize("GuiMaskCamera", height);
    }

    /// <summary>
    /// Starts the game coroutine unless a resynch is pending; in that case it only logs, and this
    /// call does not start the coroutine.
    /// </summary>
    public void OnPlayerLoaded(GridModel _grid)
    {
        Log.Print("2- Main.OnPlayerLoaded() Player(" + m_player.id + "-" + m_player.instanceId + ") GameTime: " + m_player.GameTime, Log.Tag.LoadStep);

        if (!IsWaitingResynch())
        {
            StartCoroutine(StartGameCoroutine(_grid));
        }
        else
        {
            Log.Print("Wainting Resynch for Player(" + m_player.id + "-" + m_player.instanceId + ") GameTime: " + m_player.GameTime, Log.Tag.LoadStep);
        }
    }

    /// <summary>
    /// Whole seconds since the player's last action. A lastActionTime of 0 counts as now and gives
    /// 0, and negative gaps clamp to 0. Example: now 1000.7 and last 400 give 600.
    /// </summary>
    public double GetElapsedTimeBetweenConnexion()
    {
        if (m_player == null)
            return 0;

        double curTime = ActualTime;
        double lastActionTime = m_player.lastActionTime == 0 ? curTime : m_player.lastActionTime;
        double elapsedTimeSeconds = Math.Floor(curTime - lastActionTime);
        if (elapsedTimeSeconds < 0)
            elapsedTimeSeconds = 0;

        return elapsedTimeSeconds;
    }

    /// <summary>
    /// Loading sequence: grid, stocked elements, decor, tutorial decision, scene loading end,
    /// startup environment, first-run setup or login, resynch wait, then the initialized flags and
    /// triggers.
    /// </summary>
    public IEnumerator StartGameCoroutine(GridModel _grid)
    {
        // A null grid ends the coroutine with nothing loaded, so IsGameInitialized is not set
        // here.
        if (_grid == null)
        {
            yield break;
        }

        LoadGrid(_grid);

        // Add Elem to Locate
        foreach (ElementModel elem in _grid.ListElemStocked)
        {
            // Stocked elements are queued for the player to place, and the list is cleared
            // afterwards so they are not queued again on a later load.
            AddElemModelToLocate(elem);
        }

        _grid.ListElemStocked.Clear();

        // Load Decor
        LoadDecor(m_scenePlayer.decorName, false);

        // The exception ends this coroutine before IsGameInitialized is set.
        if (m_player == null)
        {
            throw new System.Exception("Player null at Start Game");
        }

        // Setup intro mode
        if (m_player.firstGame)
        {
            // A first game forces tutorial mode; otherwise the player's own tutorial status
            // decides.
            m_isTutorial = true;
        }
        else
        {
            m_isTutorial = IsPlayerInTutorialMode();
        }

        // Waits for the scene-loading coroutine to finish before the startup environment is set.
        yield return StartCoroutine(OnMainPlayerSceneLoadingEnd());

        SetStartupEnv();

        // First run outside IsMenInGrey: clears the local action log, sets the IA-disable and
        // tutorial bits, hides the HUD header and footer through configs kept in fields, hides the
        // character and signs up. Other cases log in and report the gap since the last login.
        if (IsFirstRun() && !IsMenInGrey())
        {
            ActionLogLocalStorage.Clear(m_player.uniqueIdPlayer);

            m_player.SetBitState(PMState.TYPE.IADISABLE, true, false);
            m_player.SetBitState(PMState.TYPE.TUTORIAL, true, false);

            m_introGuiConfigHUDHeader = new GUIElemConfig();
            m_introGuiConfigHUDHeader.guiType = GUIManager.GUI_ELEM_TYPE.HEADER_HUD;
            m_introGuiConfigHUDHeader.isVisible = false;
            m_introGuiConfigHUDFooter = new GUIElemConfig();
            m_introGuiConfigHUDFooter.guiType = GUIManager.GUI_ELEM_TYPE.FOOTER_HUD;
            m_introGuiConfigHUDFooter.isVisible = false;

            GUIManager.Instance.AddGuiElemConfig(m_introGuiConfigHUDHeader);
            GUIManager.Instance.AddGuiElemConfig(m_introGuiConfigHUDFooter);

            scenePerfectMan.SetVisible(false);

            HoneyTracksUtil.Signup();
        }
        else
        {
            HoneyTracksUtil.Login();
            // The gap is sent in whole minutes: 600 seconds becomes 10.
            HoneyTracksUtil.TimeBetweenLogins((int)Math.Floor(GetElapsedTimeBetweenConnexion() / 60));
        }

        if (IsWaitingResynch())
        {
            Log.Print("Wainting Resynch for Player(" + m_player.id + "-" + m_player.instanceId + ") GameTime: " + m_player.GameTime, Log.Tag.LoadStep);
        }

        // Yields one frame at a time until the resynch is done, so everything below waits for it.
        while (IsWaitingResynch())
        {
            yield return true;
        }

        // True for returning players or anyone who came from an invitation.
        OnPlayerReconnexion(!m_player.firstGame || m_isFromInvitation);

        FacebookUtilSDK.RetrieveFacebookID();

        HoneyTracksUtil.Funnel(HoneyTracksUtil.FUNNEL_END_LOADING);

        PopupManager.instance.ClosePopup(m_popupLoading);
        m_popupLoading = null;
        m_isGameLoading = false;


        DateTime lastActionDate = Utils.UnixTimeStampToDateTime(m_player.lastActionTime);
        DateTime today = Utils.UnixTimeStampToDateTime(ActualTime);

        myPerfectMan.ActivateIAController(true);

        ScenarioManager.instance.enabled = true;

        // Both the focus-change and inactivity timestamps start at the moment loading completes.
        m_timeChangeFocus = m_timeInactiveUser = ActualTime;

        IsGameInitializedButFailed = false;
        IsGameInitialized = true;

        JSCommunication.Instance.Ready();

        // Cette partie doit se faire APRES IsGameInitialized = true;
        TriggerManager.instance.SleepAllTriggers();
        // Triggers are first all put to sleep and then the MPM ones are woken, after
        // IsGameInitialized is true.
        TriggerManager.instance.AwakeMPMTriggers();


        SetStartingState(StartingState.Completed);



        yield return true;
    }

    public void PlayGameIntro()
    {
        // The camera stays locked until the intro animation ends (OnIntroAnimEnd unlocks it).
        isCameraInputLocked = true;
        StartCoroutine(AnimIntroCoroutine());
    }

    /// <summary>
    /// Waits one second and then one more frame.
    /// </summary>
    private IEnumerator WaitIntroPreloadingEnd()
    {
        yield return new WaitForSeconds(1f);

        yield return null;
    }

    /// <summary>
    /// Passed to PlayAnimTag as the intro animation's end callback. It unlocks the camera,
    /// re-enables picking and forces the zoom to the second ZOOM_TAB entry, the same level the
    /// intro zoom eases toward.
    /// </summary>
    private int OnIntroAnimEnd(bool _isEnding, bool _preload)
    {
        isCameraInputLocked = false;
        m_picking.enabled = true;

        if (Camera.main != null)
        {
            CameraBehaviour camBehaviour = Camera.main.GetComponent<CameraBehaviour>();
            camBehaviour.forceZoomLevel(Const.ZOOM_TAB[1]);
        }

        return -1;
    }

    /// <summary>
    /// Intro sequence: adds a keyhole tunnel focused on the character, closes the loading popup and
    /// hides the character. After about 1 s it plays the intro animation, waits 0.5 s and shows the
    /// character, waits about 15 s, eases the zoom and widens the tunnel over 750 ms, then removes
    /// the tunnel.
    /// </summary>
    private IEnumerator AnimIntroCoroutine()
    {
        FocusTunnel tunnel = (FocusTunnel)Camera.main.gameObject.AddComponent(typeof(FocusTunnel));
        tunnel.InitTunnel();
        tunnel.focusObject = myPerfectMan.gameObject;
        tunnel.focusSize = INITIAL_INTRO_FOCUS_SIZE;
        tunnel.offset = new Vector3(0f, 75f, 0f);
        tunnel.precision = 50;
        tunnel.startingAngle = -Mathf.PI / 3;
        tunnel.CreateKeyHole();

        PopupManager.instance.ClosePopup(m_popupLoading);
        m_popupLoading = null;

        scenePerfectMan.SetVisible(false);

        // Countdowns are in milliseconds, measured from Time.time steps. lastTime carries over
        // between loops and is not reset after the 0.5 s wait, so the 15000 ms countdown starts
        // with that wait already subtracted.
        float countdown = 1000f;
        float lastTime = Time.time * 1000f;
        while (countdown > 0f)
        {
            float currentTime = Time.time * 1000f;
            countdown -= currentTime - lastTime;
            lastTime = currentTime;

            yield return false;
        }

        myPerfectMan.aiController.PlayAnimTag(GDModel.instance.animIntro_Tag, false, null, null, OnIntroAnimEnd);

        scenePerfectMan.SetVisible(false);

        yield return new WaitForSeconds(0.5f);

        scenePerfectMan.SetVisible(true);

        //wait for the woman animation to end
        countdown = 15000;
        while (countdown > 0f)
        {
            float currentTime = Time.time * 1000f;
            countdown -= currentTime - lastTime;
            lastTime = currentTime;

            yield return false;
        }
        countdown = 750;
        float zoomLevel = 200f;
        while (countdown > 0f)
        {
            float currentTime = Time.time * 1000f;
            countdown -= currentTime - lastTime;
            lastTime = currentTime;

            // percent runs linearly from 0 to 1 as the 750 ms count falls. Passing it through
            // SlowingPercentage twice makes the zoom fast at first and slow at the end: at 0.5,
            // one pass gives sin(pi/4) = 0.707 and the second gives about 0.896.
            float percent = (750 - countdown) / 750.0f;
            float biasedPercent = SlowingPercentage(percent, 2);

            // update moving cam in current zoom level
            zoomLevel = 200f + ((Const.ZOOM_TAB[1] - 200) * biasedPercent);
            CameraBehaviour camBehaviour = Camera.main.GetComponent<CameraBehaviour>();
            camBehaviour.forceZoomLevel(zoomLevel);

            // update moving cam in current focus size
            float percentSize = tunnel.GetPercentageFromSize(INITIAL_INTRO_FOCUS_SIZE) + (100f - tunnel.GetPercentageFromSize(INITIAL_INTRO_FOCUS_SIZE)) * (percent);

            // The focus size widens linearly with the unbiased percent, from the initial size's
            // percentage up to 100.
            tunnel.focusSizeByPercent = percentSize;

            yield return false;
        }
        Destroy(tunnel);
        yield return true;
    }

    /// <summary>
    /// Applies sin(pi*x/2) repeatedly. Each pass keeps 0 at 0 and 1 at 1 and pushes values in
    /// between upward. Zero passes returns the input unchanged.
    /// </summary>
    private float SlowingPercentage(float _percent, uint _numberOfApplications)
    {
        for (int i = 0; i < _numberOfApplications; i++)
        {
            _percent = Mathf.Sin((Mathf.PI * _percent) / 2);
        }

        return _percent;
    }

    public void AddFriendPlayer(PlayerModel _friend, bool _updateHUD = true)
    {
        // Appends without a duplicate check.
        m_player.listFriend.Add(_friend);

        if (_updateHUD)
        {
            RefreshFriendPlayer();
        }
    }

    public void RefreshFriendPlayer()
    {
        m_hud.RefreshFriend();
    }

    public void SetSeason(Const.SEASON _season)
    {
        m_season = _season;
    }

    public Const.SEASON GetSeason()
    {
        return m_season;
    }

    public void SetScenePlayer(PlayerModel _player)
    {
        m_scenePlayer = _player;
    }

    public PlayerModel GetScenePlayer()
    {
        return m_scenePlayer;
    }

    /// <summary>
    /// Rebuilds the room from a saved grid. It creates the grid, sets IsGridLoading and adds
    /// cardboards (not on a friend's place), rooms and walls. It then feeds the rooms to the
    /// renderer, creates the placed elements and then the stacked ones, and clears the flag at the
    /// end.
    /// </summary>
    private void LoadGrid(GridModel _grid)
    {
        Log.Print("LoadGrid", Log.Tag.Loading);

        createGrid(_grid.SizeX, _grid.SizeY);

        m_gridGame.IsGridLoading = true;

        // Cardboard Specific
        if (!IsFriendPlace)
        {
            m_gridGame.SetListCardBoard(_grid.ListCardBox);
        }

        foreach (RoomInformation roomInformation in _grid.ListRoomInfo)
        {
            m_gridGame.AddRoom(roomInformation);
        }

        m_gridGame.CreateWalls();

        m_rendererBehaviour.FirstRender = true;
        m_rendererBehaviour.listRooms = m_gridGame.listRooms;

        InitRoomForRenderer();

        for (int i = 0; i < _grid.NbElemOnScene; i++)
        {
            ElementModel elemModel = _grid.GetElemOnSceneAt(i);
            if (elemModel != null)
            {
                // The support list starts empty so that only the stacked pass below puts objects
                // on this element.
                elemModel.listObjectOnThisObject.Clear();
                Element elem = ObjectFactory.instance.createObject(elemModel, parentGameScene);
                this.AddElement(elem);
            }
        }

        List<ElementModel> elementsToReLocate = new List<ElementModel>();

        // Stacked elements need their support to exist from the previous pass and to allow
        // support. Those that fail are collected and removed after the loop, because removing from
        // a list inside its foreach throws.
        foreach (ElementModel elementOnAnotherOne in _grid.ListElementOnAnotherOne)
        {
            Element onObject = Element.GetElementByID(elementOnAnotherOne.idObjectThisIsOn);

            if (onObject != null && onObject.itemModel != null && onObject.itemModel.canSupport)
            {
                // The element is first created at its support's position, then moved to the
                // receiver slot given by idPosOnOject.
                elementOnAnotherOne.position = onObject.position;

                Element elem = ObjectFactory.instance.createObject(elementOnAnotherOne, parentGameScene);

                if (elementOnAnotherOne == null || elem == null)
                {
                    Debug.Log("if(model == null || elem == null)");
                    continue;
                }

                elem.position = (onObject as StandardObject).GetReceiverPosition(elementOnAnotherOne.idPosOnOject);

                (onObject as StandardObject).PutOnLoad(elem as StandardObject);
            }
            else
            {
                Debug.LogWarning("Impossible to add " + elementOnAnotherOne.itemModel.nameResources + " on object id : " + elementOnAnotherOne.idObjectThisIsOn + " => Elem forced to be relocated by player");
                elementsToReLocate.Add(elementOnAnotherOne);
            }
        }

        foreach (ElementModel toReLocate in elementsToReLocate)
        {
            _grid.ListElementOnAnotherOne.Remove(toReLocate);

            Instance.AddElemModelToLocate(toReLocate);
        }

        m_gridGame.IsGridLoading = false;




        CheckCleanButton();
    }

    public void LoadDecor()
    {
        // A null or empty decor name falls back to decor_default, and that name is stored on the
        // scene player.
        if (m_scenePlayer.decorName == string.Empty || m_scenePlayer.decorName == null)
        {
            m_scenePlayer.decorName = "decor_default";
        }

        LoadDecor(m_scenePlayer.decorName, false);
    }

    public void LoadDecor(string _decorName, bool _editor = false)
    {
        // Stopping by name only affects a CoroutineLoadDecor started by name, which is how it is
        // started below. The non-editor path builds the decor through m_outside and does not use
        // _decorName.
        StopCoroutine("CoroutineLoadDecor");

        if (!_editor)
        {
            m_outside.GenerateDecor();
        }
        else
        {
            StartCoroutine("CoroutineLoadDecor", _decorName);
        }
    }

    /// <summary>
    /// Waits until a scene player and a grid exist before loading. In normal mode the name gets an
    /// underscore and the lowercased season name appended, and that suffixed name is stored on the
    /// scene player.
    /// </summary>
    IEnumerator CoroutineLoadDecor(string _decorName)
    {
        while (m_scenePlayer == null)
        {
            yield return null;
        }

        while (m_gridGame == null)
        {
            yield return null;
        }

        // Update Decor Name
        if (m_bDecorMode == false)
        {// normal mode
            _decorName = _decorName + "_" + m_season.ToString().ToLower();
        }

        WwwRes loader = ObjectFactory.instance.GetXmlLoader("android/" + _decorName, true);
        yield return loader.Wait();
        XMLParser xmlParser = new XMLParser();

        string decorXml = loader.text;
        // The decor XML is taken from the unzipped bytes of the loaded resource.
        decorXml = ZipUtils.UnzipFileFromByteArray(loader.bytes);
        XMLNode startNode = xmlParser.Parse(decorXml);
        XMLSceneReader sceneReader = new XMLSceneReader();
        sceneReader.LoadConfig(startNode);


        m_scenePlayer.decorName = _decorName;

        // Destroy Outside Elem
        m_outside.ResetDecor();

        m_outside.name = _decorName;
        GameObject parentOutside = new GameObject("Parent Outside");



        Quarter camQuarter = Instance.getQuarterFromWorldPosition(this.mainCamera.transform.position);

        float startTime = Time.time;

        float count = 0;
        float totalCount = 0;
        foreach (ElementModel elemModel in sceneReader.elements)
        {
            totalCount++;
            Element elem = ObjectFactory.instance.createObject(elemModel, parentOutside.transform);

            // Only elements within 20 units of the camera's quarter are kept; the rest are
            // destroyed right away.
            if (Vector2.Distance(elem.position, camQuarter.position) > 20)
            {
                // Don't add, destroy!
                elem.DestroyElement();
            }
            else
            {
                m_outside.addElement(elem);

                count++;

                // After every 50 kept elements the coroutine pauses 0.25 s to spread the work over
                // several frames. The logged percentage counts every element read, kept or not.
                if (count % 50 == 0)
                {
                    Debug.Log("Loading : " + (totalCount / sceneReader.elements.Count) * 100 + "%    Elapsed time : " + (Time.time - startTime));
                    yield return new WaitForSeconds(0.25f);
                }
            }
        }


        // Outside settings
        // Ground
        SetOutSideGroundTextureID(sceneReader.mapTextureID);
    }

    /// <summary>
    /// Depth-first walk that appends, to the caller's list, every mesh filter whose object has a
    /// renderer, whose renderer is enabled and whose filter has a shared mesh.
    /// </summary>
    void GetAllFilterInChildrens(GameObject _obj, ref List<MeshFilter> _listFilters)
    {
        MeshFilter filter = _obj.GetComponent<MeshFilter>();
        if (_obj.renderer && filter && filter.renderer.enabled && filter.sharedMesh)
        {
            _listFilters.Add(filter);
        }

        int nbChild = _obj.transform.GetChildCount();
        for (int i = 0; i < nbChild; ++i)
        {
            GetAllFilterInChildrens(_obj.transform.GetChild(i).gameObject, ref _listFilters);
        }
    }

    public void InitRoomForRenderer()
    {
        if (m_gridGame != null)
        {
            m_rendererBehaviour.listRooms = m_gridGame.listRooms;
        }
    }

    public Grid createGrid(uint _width, uint _height)
    {
        // Each call replaces m_gridGame with a new grid under the game scene parent.
        m_gridGame = new Grid(_width, _height, m_parentGameScene);
        m_gridGame.DebugEnable(m_isDebugGridEnable);

        return m_gridGame;
    }

    /// <summary>
    /// Creates a main PlayerModel if none exists yet, builds the HUD for it, and waits one fixed
    /// update before calling Init.
    /// </summary>
    public IEnumerator CreateHUD()
    {
        Log.Print("CreateHUD...", Log.Tag.Loading);

        if (m_player == null)
        {
            m_player = new PlayerModel();
            m_player.isMainPlayer = true;
        }

        m_hud = ObjectFactory.instance.CreateHUD(m_parentGUI, m_player);

        yield return new WaitForFixedUpdate();

        m_hud.Init();
    }

    public void AskPMToMove(Quarter _dest)
    {
        // Does nothing when the character or its AI controller is missing.
        if (myPerfectMan != null && myPerfectMan.aiController != null)
        {
            myPerfectMan.aiController.SetPlayerCommand(new GotoCommand(_dest));
        }
    }
}
