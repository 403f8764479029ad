/*
 * Drives one mission thumbnail button in the GUI. It picks animation state names from tables
 * indexed by completed and total objectives, loads a portrait texture and builds textured planes
 * under each "pnj_mission" slot, and shows a countdown for started timed missions. Awake looks up
 * the sub-clips, trying the soap variants first and falling back to the normal ones. It also
 * gathers the "new" layers and the timer text fields. SetMission stores the mission and starts the
 * portrait load, which ends in SetTexture and then Appear or Off. Update shows the "new" layers
 * during INTRO and refreshes the countdown, while a click opens the intro or the mission popup
 * unless the thumbnail is frozen.
 */
using System;
using System.Collections.Generic;
using MelviFen.Unity;
using UnityEngine;


/// <summary>
/// Classe permettant de gérer une vignette de mission
/// </summary>
public class VignetteMission : GUIButton
{
    // Le nom des états pour appeler les bonnes animations quand la mission arrive
    private const string APPEAR_SOAP = "mission_soap_appear";
    /// <summary>
    /// The SOAP tags are looked up first in Awake. The STEP tags name the sub-clips whose
    /// "layer_new" layer is collected into the new-mission highlight list.
    /// </summary>
    private const string APPEAR_STEP_SOAP = "mc_mission_soap_appear_step";
    private const string APPEAR_NORMAL = "mission_appear";
    private const string APPEAR_STEP = "mc_mission_appear_step";
	
    // Le nom des états pour appeler les bonnes animations quand on est en état off
    private const string OFF_SOAP = "mission_soap_off";
    private const string OFF_STEP_SOAP = "mc_mission_soap_off_step";
    private const string OFF_NORMAL = "mission_off";
    private const string OFF_STEP = "mc_mission_off_step";
	
    // Le nom des états pour appeler les bonnes animations quand on est en état rollover
    private const string ROLLOVER_SOAP = "mission_soap_rollover";
    private const string ROLLOVER_STEP_SOAP = "mc_mission_soap_rollover_step";
    private const string ROLLOVER_NORMAL = "mission_rollover";
    private const string ROLLOVER_STEP = "mc_mission_rollover_step";
	
    // Le nom des états pour appeler les bonnes animations quand on est en état on
    private const string ON_SOAP = "mission_soap_on";
    private const string ON_STEP_SOAP = "mc_mission_soap_on_step";
    private const string ON_NORMAL = "mission_on";
    private const string ON_STEP = "mc_mission_on_step";
	
    // Le nom des états pour appeler les bonnes animations quand on est en état progress
    private const string PROGRESS_SOAP = "mission_soap_progress";
    private const string PROGRESS_STEP_SOAP = "mc_mission_soap_progress_step";
    private const string PROGRESS_NORMAL = "mission_progress";
    private const string PROGRESS_STEP = "mc_mission_progress_step";
	
    /// <summary>
    /// Timer clips are chosen together with the other clips: soap tag first, normal tag when any
    /// soap clip is missing.
    /// </summary>
    private const string TIMER_MC_SOAP = "mc_mission_soap_timer";
    private const string TIMER_MC = "mc_mission_timer";
	
    private const string TIMER_BEGIN_STATE = "begin";
    /// <summary>
    /// Applied to every timer clip once the remaining time reaches zero or below.
    /// </summary>
    private const string TIMER_END_STATE = "fin";
	
    /// <summary>
    /// Tag of the text holders inside timer clips; their UMovieClipText children receive the
    /// "hh:mm:ss" string.
    /// </summary>
    private const string TXT_MISSION_TIMER = "mc_txt_mission_timer";
	
    /// <summary>
    /// LAYER_NEW is read from each step sub-clip, LAYER_TIMER from the root clip; the timer layer
    /// is shown only while a timed mission is started.
    /// </summary>
    private const string LAYER_NEW = "layer_new";
    private const string LAYER_TIMER = "layer_timer";

    /// <summary>
    /// Tag of the placeholder clips under which one portrait plane each is created.
    /// </summary>
    private const string PNJ_PARENT = "pnj_mission";

    // Le nom des états de la vignette
    private static readonly string[] APPEAR_STATE_0 = {"appear1", "appear2", "appear3"};
    private static readonly string[] APPEAR_STATE_1 = {"appear1", "appear2", "appear3"};
    private static readonly string[] APPEAR_STATE_2 = {string.Empty, "appear2", "appear3"};
    private static readonly string[] APPEAR_STATE_3 = {string.Empty, string.Empty, "appear3"};
    /// <summary>
    /// Every table is read as [completed objectives][total objectives - 1], so valid indices are
    /// 0..3 and 1..3. Entries where completed exceeds total hold string.Empty, e.g. 2 completed of
    /// 1 objective.
    /// </summary>
    private static readonly string[][] APPEAR_STATE = {APPEAR_STATE_0, APPEAR_STATE_1, APPEAR_STATE_2, APPEAR_STATE_3};
	
    private static readonly string[] VIG_OFF_STATE_0 = {"off1", "off2_0", "off3_0"};
    private static readonly string[] VIG_OFF_STATE_1 = {"off1", "off2_1", "off3_1"};
    private static readonly string[] VIG_OFF_STATE_2 = {string.Empty, "off2_2", "off3_2"};
    private static readonly string[] VIG_OFF_STATE_3 = {string.Empty, string.Empty, "off3_3"};
    private static readonly string[][] VIG_OFF_STATE = {VIG_OFF_STATE_0, VIG_OFF_STATE_1, VIG_OFF_STATE_2, VIG_OFF_STATE_3};
	
    private static readonly string[] OVER_STATE_0 = {"rollover1", "rollover2_0", "rollover3_0"};
    private static readonly string[] OVER_STATE_1 = {"rollover1", "rollover2_1", "rollover3_1"};
    private static readonly string[] OVER_STATE_2 = {string.Empty, "rollover2_2", "rollover3_2"};
    private static readonly string[] OVER_STATE_3 = {string.Empty, string.Empty, "rollover3_3"};
    private static readonly string[][] OVER_STATE = {OVER_STATE_0, OVER_STATE_1, OVER_STATE_2, OVER_STATE_3};
	
    private static readonly string[] VIG_ON_STATE_0 = {"on1", "on2_step0", "on3_step0"};
    private static readonly string[] VIG_ON_STATE_1 = {"on1", "on2_step1", "on3_step1"};
    private static readonly string[] VIG_ON_STATE_2 = {string.Empty, "on2_step2", "on3_step2"};
    private static readonly string[] VIG_ON_STATE_3 = {string.Empty, string.Empty, "on3_step3"};
    private static readonly string[][] VIG_ON_STATE = {VIG_ON_STATE_0, VIG_ON_STATE_1, VIG_ON_STATE_2, VIG_ON_STATE_3};
	
    private static readonly string[] PROGRESS_STATE_0 = {"progress1_step1", "progress2_step0", "progress3_step0"};
    private static readonly string[] PROGRESS_STATE_1 = {"progress1_step", "progress2_step1", "progress3_step1"};
    private static readonly string[] PROGRESS_STATE_2 = {string.Empty, "progress2_step2", "progress3_step2"};
    private static readonly string[] PROGRESS_STATE_3 = {string.Empty, string.Empty, "progress3_step3"};
    private static readonly string[][] PROGRESS_STATE = {PROGRESS_STATE_0, PROGRESS_STATE_1, PROGRESS_STATE_2, PROGRESS_STATE_3};

    /// <summary>
    /// Root clip state set by Shake alongside the progress sub-clip state.
    /// </summary>
    private const string PROGRESS_STATE_BTN = "progress";
    private const float DECAL_X = 55f;
    private const bool ENABLED_ROLL_OVER = false; // permet d'activer ou non le rollover

    private MissionPlayerInfo m_MissionInfo;
    /// <summary>
    /// "layer_new" layers from the step sub-clips; ManageFxNewMission shows them only while the
    /// mission is in INTRO.
    /// </summary>
    private List<UMovieClipBase> m_layerNewList;
    /// <summary>
    /// One plane per "pnj_mission" slot, allocated on the first texture and reused afterwards.
    /// </summary>
    private GameObject[] m_pnj_plane;

    /// <summary>
    /// Cleared by Freeze; while false, clicks are ignored.
    /// </summary>
    private bool m_notFreeze = true;

    /// <summary>
    /// Longest animation length found under the progress clip, measured in Awake.
    /// </summary>
    private float m_timeAnimationNew;
    private float m_timerAnim;
    /// <summary>
    /// Guards Shake so that a second call does nothing while it is set.
    /// </summary>
    private bool m_animPlaying;

    /// <summary>
    /// Current portrait; SetTexture compares against it to skip rebuilding for the same texture.
    /// </summary>
    private Texture2D m_pnjTex;
    /// <summary>
    /// The five state names below are refreshed together by UpdateStateVignetteFromMission.
    /// </summary>
    private string m_vignetteRollOver;
    private string m_vignetteOff;
    private string m_vignetteOn;
    private string m_vignetteAppear;
    private string m_vignetteProgress;

    private MelviFen.Unity.UMovieClip m_apearClip;
    private MelviFen.Unity.UMovieClip m_offClip;
    private MelviFen.Unity.UMovieClip m_progressClip;
    private MelviFen.Unity.UMovieClip m_onClip;
    private MelviFen.Unity.UMovieClip m_rolloverClip;

    private MelviFen.Unity.UMovieClipBase[] m_timerClips; // les timers associé à la zone de temps de la vignettes
    private MelviFen.Unity.UMovieClipLayer m_layerTimer;
    private List<MelviFen.Unity.UMovieClipText> m_mcTextTimerList; // La liste des UMovieClipText du compte à rebours

    /// <summary>
    /// World position copied once in Awake.
    /// </summary>
    private Vector3 m_positionInit;
	
    /// <summary>
    /// Assigne les informations permettant de remplir a vignette
    /// </summary>
    /// <param name="mission">
    /// A <see cref="MissionPlayerInfo"/> contenant les informations sur la mission
    /// </param>
    public void SetMission(MissionPlayerInfo mission)
    {
        // Stored before the load starts so that the loader callback and every state method can
        // read the mission status.
        this.m_MissionInfo = mission;

        // With an empty portrait name nothing is loaded, so SetTexture never runs Appear or Off;
        // only the RollOut below applies a state.
        if (!string.IsNullOrEmpty(mission.VignettePortrait))
        {
            WwwRes wwwRes = ObjectFactory.instance.GetTexturePng(Utils.GetPathFromImagePrefix(mission.VignettePortrait), mission.VignettePortrait);
            // The loader lives on this GameObject and calls OnPnjLoaded with the loaded texture.
            ObjectLoader objectLoader = gameObject.AddComponent<ObjectLoader>();
            objectLoader.SetParams(wwwRes, string.Empty, typeof(Texture), this.OnPnjLoaded, null);
        }
        UpdateStateVignetteFromMission();
    }

    /// <summary>
    /// Selects all five state names from the same cell. Total objectives is clamped to at least 1,
    /// so a mission with 0 objectives uses column 0. Example: 3 objectives with 1 completed reads
    /// VIG_OFF_STATE[1][2] = "off3_1". RollOut then applies the off name.
    /// </summary>
    public void UpdateStateVignetteFromMission()
    {
        int totalObjective = 0;
        if (m_MissionInfo != null)
        {
            totalObjective = m_MissionInfo.GetNbObjectif();
            totalObjective = Math.Max(1, totalObjective);
            int indice = m_MissionInfo.GetObjectiveCompletedCount();
            m_vignetteOff = VIG_OFF_STATE[indice][totalObjective - 1];
            m_vignetteOn = VIG_ON_STATE[indice][totalObjective - 1];
            m_vignetteAppear = APPEAR_STATE[indice][totalObjective - 1];
            m_vignetteProgress = PROGRESS_STATE[indice][totalObjective - 1];
            m_vignetteRollOver = OVER_STATE[indice][totalObjective - 1];
        }

        RollOut();
    }

    /// <summary>
    /// Loader callback; hands the non-readable texture to SetTexture.
    /// </summary>
    private void OnPnjLoaded(ObjectLoader obj)
    {
        SetTexture(obj.TextureNonReadable);
    }

    private void SetTexture(Texture2D newTex)
    {
        // Skips null textures, a missing root clip and the texture already shown. This makes the
        // call from Awake harmless when no portrait has arrived yet.
        if (newTex != null && this._movieClip != null && newTex != m_pnjTex)
        {
            // Destroys the old planes and also the old texture before the new one replaces it.
            DestroyPreviousPlanes();
            m_pnjTex = newTex;
            UMovieClipBase[] pnjPlaces = this._movieClip.FindAllByTag(PNJ_PARENT);
            if (m_pnj_plane == null)
            {
                m_pnj_plane = new GameObject[pnjPlaces.Length];
            }
            int index = 0;
            foreach (UMovieClipBase pnjPlace in pnjPlaces)
            {
                //création d'un PNJ
                GameObject pnj = new GameObject("pnj");
                pnj.transform.parent = pnjPlace.gameObject.transform;
                pnj.transform.localPosition = Vector3.zero;
                pnj.layer = (int) Main.SRP_LAYER.GUI;

                // Creation du PNJ
                MeshFilter meshFilter = pnj.AddComponent<MeshFilter>();
                // Plane size is half the larger side in integer division. For a 256x128 texture
                // this gives 128, and the x scale below becomes 256/128 = 2 to keep the aspect
                // ratio.
                meshFilter.mesh = ObjectFactory.instance.createPlane(Mathf.Max(m_pnjTex.width, m_pnjTex.height) / 2);
                pnj.AddComponent<MeshRenderer>();
                pnj.renderer.material.shader = Shader.Find("Unlit/Transparent");
                pnj.renderer.material.SetTexture("_MainTex", m_pnjTex);
                float w = (float) m_pnjTex.width;
                float h = (float) m_pnjTex.height;
                pnj.transform.localScale = new Vector3((w/h), 1, 1);
                m_pnj_plane[index++] = pnj;
            }
            // Applied to the whole hierarchy so the new planes render on the GUI layer with the
            // rest of the button.
            Utils.SetLayerRecursively(gameObject, (int) Main.SRP_LAYER.GUI);
            // With the portrait in place, the thumbnail plays its arrival animation during INTRO
            // and otherwise goes straight to its off state.
            if (m_MissionInfo.Status == MissionsConstants.MissionStatus.INTRO)
            {
                Appear();
            }
            else
            {
                Off();
            }
        }
    }

    /// <summary>
    /// Assigne l'Awake, destine à initialiser les param sans le constructeur
    /// </summary>
    private new void Awake()
    {
        // Registers OnClickVignette as the click handler; the other callbacks are left null.
        SetCallBack(
                GUIManager.GUI_ELEM_TYPE.VIGNETTE_MISSION, 
                this.OnClickVignette,
                null,
                null,
                null,
                null,
                null);

        m_layerNewList = new List<UMovieClipBase>();
        m_layerTimer = _movieClip.GetLayer(LAYER_TIMER);
		
        m_apearClip = _movieClip.FindByTag(APPEAR_SOAP) as MelviFen.Unity.UMovieClip;
        m_offClip = _movieClip.FindByTag(OFF_SOAP) as MelviFen.Unity.UMovieClip;
        m_onClip = _movieClip.FindByTag(ON_SOAP) as MelviFen.Unity.UMovieClip;
        m_progressClip = _movieClip.FindByTag(PROGRESS_SOAP) as MelviFen.Unity.UMovieClip;
        m_timerClips = _movieClip.FindAllByTag(TIMER_MC_SOAP);

        // If any of the four soap clips is missing, all four clips and the timer clips are re-read
        // with the normal tags. This keeps a consistent set.
        if (m_apearClip == null || m_offClip == null || m_onClip == null || m_progressClip == null)
        {
            m_apearClip = _movieClip.FindByTag(APPEAR_NORMAL) as MelviFen.Unity.UMovieClip;
            m_offClip = _movieClip.FindByTag(OFF_NORMAL) as MelviFen.Unity.UMovieClip;
            m_onClip = _movieClip.FindByTag(ON_NORMAL) as MelviFen.Unity.UMovieClip;
            m_progressClip = _movieClip.FindByTag(PROGRESS_NORMAL) as MelviFen.Unity.UMovieClip;
            m_timerClips = _movieClip.FindAllByTag(TIMER_MC);

            m_layerNewList.AddRange(AddToLayerNew(m_apearClip, APPEAR_STEP));
            m_layerNewList.AddRange(AddToLayerNew(m_offClip, OFF_STEP));
            m_layerNewList.AddRange(AddToLayerNew(m_onClip, ON_STEP));
            m_layerNewList.AddRange(AddToLayerNew(m_progressClip, PROGRESS_STEP));
        }
        else
        {
            m_layerNewList.AddRange(AddToLayerNew(m_apearClip, APPEAR_STEP_SOAP));
            m_layerNewList.AddRange(AddToLayerNew(m_offClip, OFF_STEP_SOAP));
            m_layerNewList.AddRange(AddToLayerNew(m_onClip, ON_STEP_SOAP));
            m_layerNewList.AddRange(AddToLayerNew(m_progressClip, PROGRESS_STEP_SOAP));
        }

        // on s'assure que les layer sont overridés.
        foreach (UMovieClipBase mc in m_layerNewList)
        {
            // The new-mission layers start hidden and play once; ManageFxNewMission toggles them
            // every frame afterwards.
            mc.Visible = false;
            Utils.SetWrapAnimationRecursively(mc.gameObject, WrapMode.Once);
        }

        // m_progressClip must be found by this point, otherwise this line throws.
        m_timeAnimationNew = Utils.GetBiggestAnimationTime(m_progressClip.gameObject, 0f);
        m_timerAnim = 0f;

        m_animPlaying = false;

        m_positionInit = new Vector3(transform.position.x, transform.position.y, transform.position.z);

        m_mcTextTimerList = new List<UMovieClipText>();
        // Collects every UMovieClipText, including inactive ones, under each timer text holder so
        // UpdateTimeShow can write to all of them.
        if (m_timerClips != null)
        {
            foreach (UMovieClip mc in m_timerClips)
            {
                mc.SetWrapMode(WrapMode.Once, true);
                UMovieClipBase[] textFields = mc.FindAllByTag(TXT_MISSION_TIMER);

                foreach (UMovieClipBase textField in textFields)
                {
                    m_mcTextTimerList.AddRange(
                        textField.GetComponentsInChildren<UMovieClipText>(true));
                }
            }
        }
        
        // Re-applies a texture that may already be set. With a null m_pnjTex this returns at once.
        SetTexture(m_pnjTex);
    }

    /// <summary>
    /// Returns the "layer_new" layer of every tagged child of clipToSearch. The foreach casts each
    /// child to UMovieClip, so a tagged child of another type throws InvalidCastException.
    /// </summary>
    private List<UMovieClipBase> AddToLayerNew(UMovieClip clipToSearch, string nameToSearch)
    {
        List<UMovieClipBase> list = new List<UMovieClipBase>();
        UMovieClipBase[] mcArray = clipToSearch.FindAllByTag(nameToSearch);
        foreach (UMovieClip mc in mcArray)
        {
            list.Add(mc.GetLayer(LAYER_NEW));
        }
        return list;
    }

    private void Start()
    {
		UpdatePositionScreen();
    }

    /// <summary>
    /// Plays the progress animation once. While m_animPlaying is true, further calls return at
    /// once. It sets the root clip to "progress" and the progress sub-clip to the name chosen for
    /// the current objective count.
    /// </summary>
    private void Shake()
    {
        if (m_animPlaying)
        {
            return;
        }
        m_timerAnim = 0f;
        m_animPlaying = true;
        this._movieClip.SetState(PROGRESS_STATE_BTN);
        m_progressClip.SetState(m_vignetteProgress);
    }

    private void Update()
    {
        // Runs every frame: first the new-mission highlight, then the countdown, but only for a
        // started timed mission.
        ManageFxNewMission();
        if (m_MissionInfo  != null  && m_MissionInfo.IsTimedMissionStarted())
        {
            UpdateTimeShow();
        }
    }

    /// <summary>
    /// Met a jour l'affichage du compte à rebourd en fonction du temps
    /// restant pour finir la mission en cours
    /// </summary>
    private void UpdateTimeShow()
    {
        // Remaining seconds come from the mission's time limit minus the game's current time.
        float totalSecondsLeft = (float)(m_MissionInfo.GetTimeLimit() - Main.Instance.ActualTime);

        // Once time is up, the timer clips switch to their end state and the text keeps its last
        // value.
        if (totalSecondsLeft <= 0)
        {
            foreach (MelviFen.Unity.UMovieClip timerClip in m_timerClips)
            {
                timerClip.SetState(TIMER_END_STATE);
            }
            return;
        }

        // Example: 3725.8 s gives 1 hour, (125.8 / 60) floored to 2 minutes and 5.8 floored to 5
        // seconds, shown as "01:02:05".
        int hoursLeft = Mathf.FloorToInt(totalSecondsLeft / 3600);
        int minutesLeft = Mathf.FloorToInt((totalSecondsLeft - hoursLeft * 3600) / 60);
        int secondsLeft = Mathf.FloorToInt(totalSecondsLeft - hoursLeft * 3600 - minutesLeft * 60);

        // Only values under 10 get a leading zero, so 100 hours or more prints three or more
        // digits.
        string hoursText = (hoursLeft < 10 ? "0" : string.Empty) + hoursLeft;
        string minutesText = (minutesLeft < 10 ? "0" : string.Empty) + minutesLeft;
        string secondsText = (secondsLeft < 10 ? "0" : string.Empty) + secondsLeft;

        // Every collected text field gets the same string; null entries are skipped.
        foreach (MelviFen.Unity.UMovieClipText textField in m_mcTextTimerList)
        {
            if (textField != null)
            {
                textField.SetText(hoursText + ":" + minutesText + ":" + secondsText);
            }
        }
    }

    public void UpdatePositionScreen()
    {
    }

    /// <summary>
    /// Joue l'animation d'apparition de la vignette
    /// </summary>
    public void Appear()
    {
        // Needs an unlocked button, the root clip and the appear clip. The timer layer follows the
        // timed-mission state, and the sound depends on whether the mission is a soap one.
        if (!this._locked && this._movieClip != null && this.m_apearClip != null)
        {
            this._movieClip.SetState(APPEAR);
            this.m_apearClip.SetState(this.m_vignetteAppear);
            this.m_layerTimer.Visible = this.m_MissionInfo.IsTimedMissionStarted();
            string nameSound = m_MissionInfo.IsSoapMission ? "new_soap" : "new_mission";
            SoundManager.Instance.PlaySFX(nameSound, false);
        }
    }

    public override void RollOver()
    {
        // Fires only after a RollOut has set _rollOut, so repeated calls neither re-run the
        // listener nor reset the state. It changes only the root clip state and clears _rollOut.
        if (!this._locked && this._movieClip != null && this._rollOut)
        {
            this._movieClip.SetState(this._rollOverName);
            if (_mouseOverListener && MouseOverFunction != null)
            {
                MouseOverFunction();
            }
            this.m_layerTimer.Visible = this.m_MissionInfo.IsTimedMissionStarted();
            this._rollOut = false;
        }
    }

    public override void On()
    {
        // Unlike RollOut, this reads m_onClip and m_layerTimer without null checks.
        if (!this._locked && this._movieClip != null)
        {
            this._movieClip.SetState(this._onName);
            this.m_onClip.SetState(m_vignetteOn);
            this.m_layerTimer.Visible = this.m_MissionInfo.IsTimedMissionStarted();
        }
    }
    public override void RollOut()
    {

        // Null-checks the off clip and timer layer, unlike Off. Reached from
        // UpdateStateVignetteFromMission on every mission update, it sets _rollOut so the next
        // RollOver can fire.
        if (!this._locked && this._movieClip != null)
        {
            
            if (_mouseOutListener && MouseOutFunction != null)
            {
                MouseOutFunction();
            }
            this._movieClip.SetState(this._rollOutName);
            if (this.m_offClip != null)
            {
                this.m_offClip.SetState(m_vignetteOff);
            }
            if (this.m_layerTimer != null)
            {
                this.m_layerTimer.Visible = this.m_MissionInfo.IsTimedMissionStarted();
            }
            this._rollOut = true;
        }
    }

    public override void Off()
    {
        // Applies the off state to both the root clip and the off sub-clip, without calling the
        // mouse-out listener.
        if (!this._locked && this._movieClip != null)
        {
            this._movieClip.SetState(this._offName);
            this.m_offClip.SetState(m_vignetteOff);
            this.m_layerTimer.Visible = this.m_MissionInfo.IsTimedMissionStarted();
        }
    }

    /// <summary>
    /// Supprime l'objet
    /// </summary>
    public override void OnDestroy()
    {
        // Tears down the GameObject, the portrait planes and the portrait texture, and drops the
        // mission before the base cleanup.
        Destroy(this.gameObject);
        DestroyPreviousPlanes();
        this.m_MissionInfo = null;
        base.OnDestroy();
    }

    public override bool Visible
    {
        set
        {
            base.Visible = value;
        }
    }

    private void DestroyPreviousPlanes()
    {
        // Destroys each plane but keeps the array, which SetTexture refills. The texture is
        // destroyed immediately, with asset destruction allowed.
        if (m_pnj_plane != null)
        {
            foreach (GameObject plane in m_pnj_plane)
            {
                Destroy(plane);
            }
        }
        if (m_pnjTex != null)
        {
            DestroyImmediate(m_pnjTex, true);
        }
    }
    /// <summary>
    /// Gets l'id de mission
    /// </summary>
    public UInt64 IdInfo
    {
        get
        {
            // Returns 0 when no mission has been assigned.
            if (null == m_MissionInfo)
            {
                return 0;
            }
            return m_MissionInfo.id;
        }
    }
    
    /// <summary>
    /// Permet d'interagir sur la vignette
    /// </summary>
    /// <param name="param">
    /// An object containning parameter <see cref="object"/>
    /// </param>
    /// <returns>
    /// A <see cref="bool"/>
    /// </returns>
    public bool OnClickVignette(object param)
    {
        // When frozen nothing happens, but true is still returned. In INTRO the intro is replayed
        // with its popup marked closed. Otherwise a mission popup opens only if PopupMission
        // allows another one for this id, after removing popups of the same kind for this mission.
        if (m_notFreeze)
        {
            if (m_MissionInfo.Status == MissionsConstants.MissionStatus.INTRO)
            {
                m_MissionInfo.playIntro = true;
                m_MissionInfo.popupIntroOpened = false;
                MissionsManager.Instance.PlayMissionIntro(m_MissionInfo, true);
            }
            else if (PopupMission.CanAddOtherPopup(m_MissionInfo.id))
            {
                PopupManager.instance.RemoveAllSamePopup("popup_mission", new object[] { m_MissionInfo});
                PopupManager.instance.OpenPopup("popup_mission", new object[] { m_MissionInfo, false});
            }
        }
        return true;
    }
    /// <summary>
    /// Freeze and UnFreeze only toggle whether OnClickVignette acts.
    /// </summary>
    public void Freeze()
    {
        m_notFreeze = false;
    }
    public void UnFreeze()
    {
        m_notFreeze = true;
    }

    /// <summary>
    /// Draws an overlay only while an AIViewer instance exists and no GUIMissionAdd instance does.
    /// It shows a text label with status, type, model id and title, plus buttons to remove, force
    /// success or force fail the mission.
    /// </summary>
    void OnGUI()
    {
        if (AIViewer.instance != null && GUIMissionAdd.instance == null)
        {
            GameObject camera = GameObject.FindGameObjectWithTag("GuiCamera");
            if (camera != null && camera.camera != null)
            {
                Vector3 position = camera.camera.WorldToScreenPoint(this.transform.position);
                // WorldToScreenPoint measures y from the bottom, IMGUI from the top, so y is
                // flipped.
                position.y = Screen.height - position.y;
                float x = 0;
                float y;
                float height = 20;
                float width = 300;
                x = 45;
                y = -10;
                string text = m_MissionInfo.Status + " " + m_MissionInfo.Type + " id:" + m_MissionInfo.model.id +
                              " " + m_MissionInfo.model.BasePopup.title;
                // The label starts 45 px right of the thumbnail and is centred 10 px above it. The
                // button row below is centred 10 px beneath it.
                Rect rect = new Rect(position.x + x, position.y + y - height / 2f, width, height);
                GUI.Label(rect, text);

                y = 10;
                width = 25;
                x = 45;
                Rect button = new Rect(position.x + x, position.y + y - height / 2f, width, height);
                if (GUI.Button(button, "X"))
                {
                    // Each button marks the mouse as over the GUI before acting.
                    Main.SetMouseOverGUI();
                    MissionsManager.Instance.RemoveMission(m_MissionInfo, true, true);
                }

                // Success appears only for IN_MOTION missions. Fail is added 10 px further right
                // only for fail-list, daily or timed missions.
                if (m_MissionInfo.Status == MissionsConstants.MissionStatus.IN_MOTION)
                {
                    x += width + 10;
                    width = 70;
                    Rect forceSuccess = new Rect(position.x + x, position.y + y - height / 2f, width, height);
                    if (GUI.Button(forceSuccess, "Success"))
                    {
                        Main.SetMouseOverGUI();
                        MissionsManager.Instance.GDForceSuccessMission(m_MissionInfo);
                    }

                    if (m_MissionInfo.IsFailList() || m_MissionInfo.Type == MissionsConstants.MissionType.DAILY || m_MissionInfo.IsTimedMission())
                    {
                        x += width + 10;
                        Rect forceFail = new Rect(position.x + x, position.y + y - height / 2f, width, height);
                        if (GUI.Button(forceFail, "Fail"))
                        {
                            Main.SetMouseOverGUI();
                            MissionsManager.Instance.GDForceFailMission(m_MissionInfo);
                        }
                    }
                }
            }
        }
    }

    public override float GetColliderScale()
    {
        // Fixed collider scale, whatever the clip size.
        return 0.5f;
    }

    /// <summary>
    /// With no mission, isNew stays false, so the layers are hidden. Every layer is shown exactly
    /// while the status is INTRO.
    /// </summary>
    public void ManageFxNewMission()
    {
        bool isNew = false;
        if (m_MissionInfo != null)
        {
            isNew = m_MissionInfo.Status == MissionsConstants.MissionStatus.INTRO;
        }
        if (m_layerNewList != null)
        {
            foreach (UMovieClipBase mc in m_layerNewList)
            {
                mc.Visible = isNew;
            }
        }
    }
}
