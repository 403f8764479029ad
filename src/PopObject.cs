/*
 * Animates one gain indicator in two phases: it bounces in the scene, then flies across the GUI
 * camera to that gain's HUD position with a fading trail behind it. SetParamsGrid must run first,
 * because it attaches the graphic, fixes the HUD target and allocates the trail arrays.
 * StartPopGrid then starts the bounce, and FixedUpdate steps it through CalculatePositionGrid
 * until the damping runs out. BeginDepartureToPlayer, also reached from Hover, moves the object
 * under the GUI parent and creates the trail, after which FixedUpdate steps it toward the target.
 * Terminate reports the type and quantity to the Character, plays a sound and destroys the object,
 * and OnDestroy removes the trail. The static helpers pick, clone or strip the movie clip layers
 * that match a gain type and boost flag.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Script for the 'pop' animation of a gain, which bounces and then flies to the HUD.
/// </summary>
public class PopObject : MonoBehaviour
{
    /// <summary>
    /// The values of these three constants equal the names of the Clicked, Hover and Out methods
    /// below.
    /// </summary>
    public const string CLICKED = "Clicked";
    public const string HOVER = "Hover";
    public const string OUT = "Out";

    /// <summary>
    /// Used only as the divisor in the scale factor computed in SetParamsGrid.
    /// </summary>
    public const uint MAX_POP_VALUE = 10u;
    public const uint MIN_POP_ONCE = 5u;
    public const uint MAX_POP_ONCE = 10u;

    /// <summary>
    /// Threshold on m_amortie: the bounce phase continues while the damping value stays above 0.1.
    /// </summary>
    public const float TIME_BETWEEN_POP = 0.1f;
    public const float TIME_BETWEEN_GO = 0.03f;
    /// <summary>
    /// Pause length exposed through TimeBeforeGo when SetParamsGrid is not asked to go immediately;
    /// otherwise TIME_END_POP is used.
    /// </summary>
    public const float TIME_BEFORE_GO = 1.0f;
    public const float TIME_END_POP = 0.3f;
    /// <summary>
    /// Number of trail copies created at departure; it also sets the length of the step history in
    /// m_oldStep.
    /// </summary>
    private const int NB_TRAINE = 6;
    private const float BASE_ALPHA_TRAINE = 0.5f;

    public const string NAME_RESOURCE = "FX/FX_FX_pop_mc_fx_pop";

    private const float RENDER_QUEUE_GUI = 810f;
    private const float RENDER_QUEUE_SCENE = -50000f;

    private const int RANGE = 5;
    /// <summary>
    /// Initial upward speed per fixed update. GRAVITY subtracts 1 from it on every step of the
    /// bounce.
    /// </summary>
    private const float INIT_SPEED_Y = 15;
    /// <summary>
    /// Largest random shift of the bounce floor, in either direction, applied in StartPopGrid.
    /// </summary>
    private const float DECAL_Y = 50;
    private const float BASE_SCALE_Y = 1.5f;
    private const float BASE_SCALE_X = 1.5f;
    private const float SCALE_START_X = 0.8f;
    private const float SCALE_START_Y = 0.2f;
    private const float SCALE_BEGIN_GO_X = 1.5f;
    private const float SCALE_BEGIN_GO_Y = 1.2f;
    private const float SCALE_GO_X = 0.75f;
    private const float SCALE_GO_Y = 2.25f;
    private const float SPEED_MOVE_GRID = 3;
    /// <summary>
    /// Length of each GUI step per fixed update. The normalised direction to the HUD target is
    /// multiplied by this value.
    /// </summary>
    private const float SPEED_MOVE_GUI = 150;
    private const float SPEED_MOVE_FAST_GUI = 150;
    private static readonly Vector3 GRAVITY = new Vector3(0, -1, 0);

    private const string SKILL_INGENIOUS = "layer_skill_ingenious";
    private const string SKILL_FASHION = "layer_skill_fashion";
    private const string SKILL_COOK = "layer_skill_cook";
    private const string SKILL_CLEAN = "layer_skill_clean";
    private const string SKILL_NATURE = "layer_skill_nature";
    private const string SKILL_ART = "layer_skill_art";
    private const string SKILL_SPORT = "layer_skill_sport";
    private const string SKILL_REPAIR = "layer_skill_repair";
    private const string COINS = "layer_coin";
    private const string XPS = "layer_xp";
    private const string ENERGY = "layer_energy";
    private const string MOOD_MORE = "layer_mood_more";
    private const string MOOD_LESS = "layer_mood_less";
    private const string LOVE = "layer_love_point";

    private const string SKILL_INGENIOUS_BOOST = "layer_skill_ingenious_boost";
    private const string SKILL_FASHION_BOOST = "layer_skill_fashion_boost";
    private const string SKILL_COOK_BOOST = "layer_skill_cook_boost";
    private const string SKILL_CLEAN_BOOST = "layer_skill_clean_boost";
    private const string SKILL_NATURE_BOOST = "layer_skill_nature_boost";
    private const string SKILL_ART_BOOST = "layer_skill_art_boost";
    private const string SKILL_SPORT_BOOST = "layer_skill_sport_boost";
    private const string SKILL_REPAIR_BOOST = "layer_skill_repair_boost";

    private const string POP_ANIM = "layer_pop_anim";

    private const string LAYER_ANIM_RADIUS = "radius";
    private const string LAYER_ANIM_STAR = "layer_star";
    private const string LAYER_ANIM_SPIRAL = "layer_spiral";

    /// <summary>
    /// Every layer ShowGoodLayer considers. POP_ANIM is not in this list, so ShowGoodLayer never
    /// removes that layer.
    /// </summary>
    private static readonly string[] LAYER_TAB_NAME = { SKILL_INGENIOUS, SKILL_FASHION, SKILL_COOK, SKILL_CLEAN, SKILL_NATURE, SKILL_ART, SKILL_SPORT, SKILL_REPAIR, COINS, XPS, ENERGY, LOVE, MOOD_MORE, MOOD_LESS, 
        SKILL_INGENIOUS_BOOST, SKILL_FASHION_BOOST, SKILL_COOK_BOOST, SKILL_CLEAN_BOOST, SKILL_NATURE_BOOST, SKILL_ART_BOOST, SKILL_SPORT_BOOST, SKILL_REPAIR_BOOST
    };

    /// <summary>
    /// Name prefixes of the layers that DestroyLayers removes from a boost clip when the flight
    /// starts.
    /// </summary>
    private static readonly string[] LAYERS_ANIM_BOOST = { LAYER_ANIM_RADIUS, LAYER_ANIM_STAR, LAYER_ANIM_SPIRAL };

    private const string TAG_MC_COINS = "mc_pop_coin";
    private const string TAG_MC_XPS = "mc_pop_xp";
    private const string TAG_MC_ENERGY = "mc_pop_energy";
    private const string TAG_MC_MOOD_MORE = "mc_pop_mood_more";
    private const string TAG_MC_MOOD_LESS = "mc_pop_mood_less";
    private const string TAG_MC_LOVE = "mc_pop_love_point";
    private const string TAG_MC_INGENIOUS = "mc_pop_ingenious";
    private const string TAG_MC_FASHION = "mc_pop_fashion";
    private const string TAG_MC_COOK = "mc_pop_cook";
    private const string TAG_MC_CLEAN = "mc_pop_clean";
    private const string TAG_MC_NATURE = "mc_pop_nature";
    private const string TAG_MC_ART = "mc_pop_art";
    private const string TAG_MC_SPORT = "mc_pop_sport";
    private const string TAG_MC_REPAIR = "mc_pop_repair";

    private const string TAG_MC_INGENIOUS_BOOST = "mc_pop_ingenious_boost";
    private const string TAG_MC_FASHION_BOOST = "mc_pop_fashion_boost";
    private const string TAG_MC_COOK_BOOST = "mc_pop_cook_boost";
    private const string TAG_MC_CLEAN_BOOST = "mc_pop_clean_boost";
    private const string TAG_MC_NATURE_BOOST = "mc_pop_nature_boost";
    private const string TAG_MC_ART_BOOST = "mc_pop_art_boost";
    private const string TAG_MC_SPORT_BOOST = "mc_pop_sport_boost";
    private const string TAG_MC_REPAIR_BOOST = "mc_pop_repair_boost";

    /// <summary>
    /// Gain type. It selects the layer, the tag, the HUD target and the sounds.
    /// </summary>
    private CharacterConstants.TYPE_GAINS m_type;
    
    private int m_quantity;
 
    private bool m_boost;

    private MelviFen.Unity.UMovieClip m_movieClip;

    /// <summary>
    /// True from departure until Terminate. FixedUpdate checks m_moveGrid before this flag, and
    /// departure clears m_moveGrid.
    /// </summary>
    private bool m_moveInterface;
    private bool m_moveGrid;
    private bool m_started;

    /// <summary>
    /// HUD target in GUI world space, with z forced to 0 in SetParamsGrid.
    /// </summary>
    private Vector3 m_posInterfaceObjectif;
    private Vector3 m_posGridObjectif;

    /// <summary>
    /// Current per-update GUI displacement. FixedUpdate recomputes it once the object is within two
    /// thirds of the starting distance.
    /// </summary>
    private Vector3 m_stepInterface;

    /// <summary>
    /// Bounce floor. StartPopGrid shifts its y after it places the object, so the visible start and
    /// the floor can differ by up to 50 units.
    /// </summary>
    private Vector3 m_initPosWorld;
    private Vector3 m_initPosGUI;

    /// <summary>
    /// Per-update velocity during the bounce. The x part is set once; the y part changes under
    /// GRAVITY and is reversed at each bounce.
    /// </summary>
    private Vector3 m_speed;
 
    /// <summary>
    /// Set once the object first rises above the floor; after that, a fall to the floor counts as a
    /// bounce.
    /// </summary>
    private bool m_above;
    /// <summary>
    /// Damping factor. At each bounce it scales the reversed vertical speed and is then halved.
    /// </summary>
    private float m_amortie;

    private float m_currentScaleX;
    private float m_currentScaleY;

    private Character m_perfectMan;

    private GameObject m_graphicView; // Texture that will be used for the pop up
    private ObjectHighlighter m_objectHighlithed;

    /// <summary>
    /// Trail copies of the graphic, parented to the GUI parent and not to this object, which is why
    /// OnDestroy removes them one by one.
    /// </summary>
    private GameObject[] m_traine;
    /// <summary>
    /// Step history: m_oldStep[i] holds the head's displacement from i+1 updates earlier, and trail
    /// element i moves by that amount.
    /// </summary>
    private Vector3[] m_oldStep;
    private float m_lastUpateTraine;

    private float m_timeBeforeGo;

    /// <summary>
    /// Prepares the pop but does not start it: it stores the inputs, parents the graphic at this
    /// object's origin, looks up the HUD target and gives the object a random horizontal speed of
    /// up to 3 units either way plus an upward speed of 15. Call it before StartPopGrid or
    /// BeginDepartureToPlayer, because both depend on the movie clip, the target and the trail
    /// arrays set here.
    /// </summary>
    public void SetParamsGrid(CharacterConstants.TYPE_GAINS type, Character charac, GameObject graphic, int quantity, float departureTime, Vector3 startPos, bool isBoost, bool goImmediately = false)
    {
        m_type = type;
        m_quantity = quantity;
        m_boost = isBoost;

        m_initPosWorld = startPos;

        m_perfectMan = charac;

        m_graphicView = graphic;
        m_graphicView.transform.parent = this.transform;
        m_graphicView.transform.localPosition = Vector3.zero;


        // goImmediately selects the shorter wait (0.3) reported by TimeBeforeGo; otherwise the
        // wait is 1.0.
        m_timeBeforeGo = TIME_END_POP;
        if (!goImmediately)
        {
            m_timeBeforeGo = TIME_BEFORE_GO;
        }

        // Calculate final scale from the quantity modifier
        float minScale = 1f;
        float maxScale = 1.0f;
        float n = MAX_POP_VALUE;
        if (n <= 0)
        {
            n = 1;
        }
        if (minScale > maxScale)
        {
            float temp = minScale;
            minScale = maxScale;
            maxScale = temp;
        }
        // Linear interpolation between the bounds by quantity / 10. Because both bounds are 1, the
        // clamp yields 1 for any quantity: for example, quantity 4 gives 1 + 0 * 4 / 10 = 1.
        float factor = minScale + (maxScale - minScale) * quantity / n;
        factor = Mathf.Clamp(factor, minScale, maxScale);
        m_graphicView.transform.localScale = new Vector3(factor, factor, 1);

        // The movie clip component is looked up on the graphic, so that graphic must carry a
        // UMovieClip; the Stop call below depends on it.
        m_movieClip = ((MelviFen.Unity.UMovieClip)m_graphicView.GetComponent(typeof(MelviFen.Unity.UMovieClip)));

        // Must be render in front of other gameobjects
        Utils.SetLayerRecursively(gameObject, 16);

        //Force to play animations for "FX" prefab
        Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);

        transform.localScale = new Vector3(m_currentScaleX, m_currentScaleY, 1);
        m_currentScaleX = BASE_SCALE_X;
        m_currentScaleY = BASE_SCALE_Y;
        
        // The clip stays stopped until StartPopGrid plays it; for a boost, the block at the end of
        // this method plays it at once.
        m_movieClip.Stop(true);
        m_moveInterface = false;
        m_moveGrid = false;
        m_started = false;
        m_above = false;

        if (Main.Instance != null)
        {
            // Without a Main instance, the fixed header position serves as the target.
            m_posInterfaceObjectif = Main.Instance.hud.GetPosPop(m_type);
        }
        else
        {
            m_posInterfaceObjectif = HUDHeader.HEADER_POSITION;
        }
        m_posInterfaceObjectif.z = 0;

        // The highlighter is added here so that the Highlithed property has something to act on
        // when Hover and Out run.
        m_objectHighlithed = gameObject.AddComponent<ObjectHighlighter>();

        m_traine = new GameObject[NB_TRAINE];
        m_oldStep = new Vector3[NB_TRAINE];

        m_speed = new Vector3(Random.Range(0f, 1f) * SPEED_MOVE_GRID * Neg(), INIT_SPEED_Y, 0);

        //Les boosts jouent des animations en boucle pendant le vol vers l'UI, il faut donc jouer l'animation juste quand on en a besoin
        if (isBoost)
        {
            m_movieClip.Play(true);
        }
    }

    /// <summary>
    /// Strips a graphic down to the layer for the given type and boost flag. If the graphic has no
    /// UMovieClip, it is left untouched.
    /// </summary>
    public static void SetLayer(GameObject graphic, CharacterConstants.TYPE_GAINS type, bool isBoost)
    {
        MelviFen.Unity.UMovieClip mc = ((MelviFen.Unity.UMovieClip)graphic.GetComponent(typeof(MelviFen.Unity.UMovieClip)));
        if (mc != null)
        {
            ShowGoodLayer(mc, type, isBoost);
        }
    }

    /// <summary>
    /// Returns the GameObject of the child movie clip tagged for this type and boost flag. It
    /// returns null when there is no UMovieClip, when the type has no tag or when no child carries
    /// the tag.
    /// </summary>
    public static GameObject FindGameObjectByType(GameObject _graphic, CharacterConstants.TYPE_GAINS _type, bool _isBoost)
    {
        GameObject retour = null;
        MelviFen.Unity.UMovieClip mc = ((MelviFen.Unity.UMovieClip)_graphic.GetComponent(typeof(MelviFen.Unity.UMovieClip)));
        if (mc != null)
        {
            string movieClipTag = GetMovieClipTag(_type, _isBoost);
            if (!string.IsNullOrEmpty(movieClipTag))
            {
                MelviFen.Unity.UMovieClip childMC = mc.FindByTag(movieClipTag) as MelviFen.Unity.UMovieClip;
                if (childMC != null)
                {
                    retour = childMC.gameObject;
                }
            }
        }
        return retour;
    }

    /// <summary>
    /// Builds a new GameObject from a model instead of cloning the whole model. It copies the
    /// model's Animation settings and clips, adds a fresh UMovieClip carrying the model's name and
    /// modelName, then clones only the layer for this type and the pop_anim layer as children.
    /// Either layer is skipped if the model lacks it. The model must have a UMovieClip and an
    /// Animation component.
    /// </summary>
    public static GameObject InstantiatePopObject(GameObject _goModel,CharacterConstants.TYPE_GAINS _type, bool _isBoost)
    {
        // Assume current object is of type 'UMovieClip'
        MelviFen.Unity.UMovieClip modelMc = _goModel.GetComponent<MelviFen.Unity.UMovieClip>();

        //Instantiate de the model GO
        GameObject go = new GameObject();

        //Add an "Animation" GO (+AnimationState)
        Animation anim = go.AddComponent<Animation>();
        anim.clip = _goModel.animation.clip;
        anim.playAutomatically = _goModel.animation.playAutomatically;
        anim.wrapMode = _goModel.animation.wrapMode;
        // Every clip on the model is registered under its own name, so the copy can play any clip
        // the model could.
        foreach (AnimationState clipState in _goModel.animation)
        {
            anim.AddClip(clipState.clip, clipState.clip.name);
        }

        // Instantiate a new UMovieClip component to instantiate it inside the new GO
        MelviFen.Unity.UMovieClip mc = go.AddComponent<MelviFen.Unity.UMovieClip>();

        // Well... I fell short of time on this... Just a lot of copying...
        // NOTE: But that's the whole point since UMovieClip class doesnt expose its stuff!
        mc.name = modelMc.name + "(PopObject)";
        mc.modelName = modelMc.modelName;

        //Instantiate the good layer (find by name)
        MelviFen.Unity.UMovieClipLayer layer = FindMovieClipLayer(modelMc, _type, _isBoost);

        if (layer != null)
        {
            GameObject clonedLayer = Instantiate(layer.gameObject) as GameObject;
            clonedLayer.name = layer.name;
            clonedLayer.transform.parent = go.transform;
        }

        // Add layer "pop_anim"
        MelviFen.Unity.UMovieClipLayer layerPopAnim = modelMc.GetLayer(POP_ANIM);
        if (layerPopAnim != null)
        {
            GameObject clonedLayerPopAnim = Instantiate(layerPopAnim.gameObject) as GameObject;
            clonedLayerPopAnim.name = POP_ANIM;
            clonedLayerPopAnim.transform.parent = go.transform;
        }

        return go;
    }

    /// <summary>
    /// Returns 1 or -1 with about even odds. It is used to randomise the side of the horizontal
    /// speed and of the floor shift.
    /// </summary>
    private float Neg()
    {
        return Random.value > 0.5 ? 1 : -1;
    }

    /// <summary>
    /// Starts the bounce: it places the object at the start point with the scene depth, randomises
    /// the floor, resets the damping to 0.5 and squashes the scale to 0.8 by 0.2 until the object
    /// rises above the floor.
    /// </summary>
    public void StartPopGrid()
    {
        m_initPosWorld.z = RENDER_QUEUE_SCENE; // Because shaders are dumb

        // The position is set before the floor shift below, so the object appears at the given
        // start point even though it bounces on the shifted floor.
        transform.position = m_initPosWorld;
        m_initPosWorld.y += Random.Range(0f, 1f) * DECAL_Y * Neg();

        m_amortie = 0.5f;

        m_movieClip.Play(true);

        m_started = true;

        m_moveGrid = true;

        m_currentScaleX = SCALE_START_X;
        m_currentScaleY = SCALE_START_Y;

        // The start sound waits for the game to be unpaused.
        StartCoroutine(WaitForEndPause());
    }

    private IEnumerator WaitForEndPause()
    {
        // Yields once per frame while the game is paused, then plays exactly one sound chosen by
        // the gain type.
        while(Main.Instance.isGamePaused)
        {
            yield return false;
        }

        switch (m_type)
        {
            case CharacterConstants.TYPE_GAINS.XP:
                SoundManager.Instance.PlaySFX("pop_blue_star");
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_INGENOUS:
            case CharacterConstants.TYPE_GAINS.SKILL_FASHION:
            case CharacterConstants.TYPE_GAINS.SKILL_COOK:
            case CharacterConstants.TYPE_GAINS.SKILL_CLEAN:
            case CharacterConstants.TYPE_GAINS.SKILL_NATURE:
            case CharacterConstants.TYPE_GAINS.SKILL_ART:
            case CharacterConstants.TYPE_GAINS.SKILL_SPORT:
            case CharacterConstants.TYPE_GAINS.SKILL_REPAIR:
                SoundManager.Instance.PlaySFX("competence_pop_up");
                break;
            case CharacterConstants.TYPE_GAINS.MONEY:
                SoundManager.Instance.PlaySFX("coin_pop_up");
                break;
            default:
                SoundManager.Instance.PlaySFX("pop_elements");
                break;
        }
	}

    public void StartPopGUI()
    {
    }

    /// <summary>
    /// The trail copies live under the GUI parent, not under this object, so they must be destroyed
    /// here or they would outlive it.
    /// </summary>
    private void OnDestroy()
    {
        if (m_traine != null)
        {
            foreach (GameObject traineEl in m_traine)
            {
                Destroy(traineEl);
            }
        }
    }

    void FixedUpdate()
    {
        // Nothing moves while the game is paused or before the pop has been started. Between the
        // end of the bounce and departure, neither branch runs and the object stays still.
        if (m_started && !Main.Instance.isGamePaused)
        {
            if (m_moveGrid)
            {
                transform.position = CalculatePositionGrid();

                // With damping starting at 0.5 and halved at each bounce (0.25, 0.125, 0.0625),
                // the bounce phase ends at the third bounce, when the value first drops to 0.1 or
                // below.
                m_moveGrid = m_amortie > TIME_BETWEEN_POP;

                transform.localScale = new Vector3(m_currentScaleX, m_currentScaleY, 1);
            }

            else if (m_moveInterface)
            {
                // px is the remaining distance to the HUD target; py is the distance from the
                // departure point to the target.
                float px = Vector3.Distance(transform.position, m_posInterfaceObjectif);
                float py = Vector3.Distance(m_initPosGUI, m_posInterfaceObjectif);

                // Deplacement des object de trainés
                for (int i = 0; i < NB_TRAINE; i++)
                {
                    // Each trail element is moved by its delayed step before the history shifts.
                    // Since all entries start at zero, element i starts moving on update i+2 and
                    // retraces the head's path i+1 steps behind.
                    m_traine[i].transform.position += m_oldStep[i];
                }
                
                // Once the object is within two thirds of the starting distance, it takes the
                // stretched 0.75 by 2.25 scale and re-aims at the target. For example, with a
                // starting distance of 300 this happens when px drops below 200.
                if(py/1.5 > px)
                {
                    m_currentScaleX = SCALE_GO_X;
                    m_currentScaleY = SCALE_GO_Y;
                    m_stepInterface = (m_posInterfaceObjectif - transform.position).normalized * SPEED_MOVE_GUI;
                }
                
                // The scale is divided by the orthographic size of the main camera: a size of 190
                // gives a factor of 2, so at a larger size the object appears smaller.
                float factor = 380 / Camera.main.orthographicSize;
                transform.localScale = new Vector3(factor * m_currentScaleX, factor * m_currentScaleY, 1);
                transform.position += m_stepInterface;
                // The z value is pinned to 810 on every step, because the step is applied to all
                // three axes.
                transform.position = new Vector3(transform.position.x, transform.position.y, RENDER_QUEUE_GUI);

                // Calcul des nouvelles pos des trainés
                for (int i = NB_TRAINE - 1; i > 0; i--)
                {
                    m_oldStep[i] = m_oldStep[i - 1];
                }

                m_oldStep[0] = m_stepInterface;

                m_lastUpateTraine = m_perfectMan.PlayerInfo.GameTime;

                float distance2 = Vector3.Distance(transform.position + m_stepInterface, m_posInterfaceObjectif);

                // The flight ends when the next step would leave the object farther from the
                // target than it is now (an overshoot), or when the step has become almost zero on
                // both x and y.
                if (px < distance2 || (System.Math.Abs(m_stepInterface.x) <= 0.1 && System.Math.Abs(m_stepInterface.y) <= 0.1))
                {
                    Terminate();
                }
            }
        }
    }

    /// <summary>
    /// Ends the flight: the Character is told the type and quantity before the arrival sound plays
    /// and the object is destroyed, which in turn triggers OnDestroy for the trail.
    /// </summary>
    private void Terminate()
    {
        m_moveInterface = false;
        m_perfectMan.OnPopObjectEnd(this, m_type, m_quantity);

        switch (m_type)
        {
            case CharacterConstants.TYPE_GAINS.XP:
                SoundManager.Instance.PlaySFX("get_blue_star");
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_INGENOUS:
            case CharacterConstants.TYPE_GAINS.SKILL_FASHION:
            case CharacterConstants.TYPE_GAINS.SKILL_COOK:
            case CharacterConstants.TYPE_GAINS.SKILL_CLEAN:
            case CharacterConstants.TYPE_GAINS.SKILL_NATURE:
            case CharacterConstants.TYPE_GAINS.SKILL_ART:
            case CharacterConstants.TYPE_GAINS.SKILL_SPORT:
            case CharacterConstants.TYPE_GAINS.SKILL_REPAIR:
                SoundManager.Instance.PlaySFX("get_competence");
                break;
            case CharacterConstants.TYPE_GAINS.MONEY:
                SoundManager.Instance.PlaySFX("get_coin");
                break;
            case CharacterConstants.TYPE_GAINS.LOVE_POINTS:
                SoundManager.Instance.PlaySFX("get_love");
                break;
            case CharacterConstants.TYPE_GAINS.ENERGY:
                SoundManager.Instance.PlaySFX("get_energy");
                break;
            default:
                SoundManager.Instance.PlaySFX("pop_elements");
                break;
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Advances the bounce by one update and returns the new position without applying it. For
    /// example, from a floor reached at speed -15 with damping 0.5, the y speed becomes 7.5 and the
    /// damping 0.25. The x speed is never changed, so the object keeps drifting sideways.
    /// </summary>
    Vector3 CalculatePositionGrid()
    {
        Vector3 newPos = transform.position;

        newPos += m_speed;

        // The object is clamped to the floor so it never passes below it, and only falls after it
        // has been above the floor count as bounces.
        if (m_above && newPos.y <= m_initPosWorld.y)
        {
            newPos.y = m_initPosWorld.y;
            m_speed.y = (-m_speed.y * m_amortie);
            m_amortie = m_amortie / 2;
        }
        else if (newPos.y > m_initPosWorld.y)
        {
            // The first rise above the floor switches from the squashed start scale to the normal
            // 1.5 scale.
            m_above = true;
            m_currentScaleX = BASE_SCALE_X;
            m_currentScaleY = BASE_SCALE_Y;
        }

        m_speed += GRAVITY;

        return newPos;
    }

    /// <summary>
    /// Keeps only the layer matching the type and boost flag and destroys every other listed layer.
    /// Each renderer in the kept layer gets a MeshCollider, and the clip is renamed after that
    /// layer. For a type with no layer name, every listed layer is destroyed.
    /// </summary>
    private static void ShowGoodLayer(MelviFen.Unity.UMovieClip mc, CharacterConstants.TYPE_GAINS type, bool _isBoost)
    {
        string layerName = GetMovieClipLayerName(type, _isBoost);

        foreach (string layerStr in LAYER_TAB_NAME)
        {
            MelviFen.Unity.UMovieClipLayer layer = mc.GetLayer(layerStr);
            if (layer != null)
            {
                if (layerStr == layerName)
                {
                    Renderer[] rendList = layer.gameObject.GetComponentsInChildren<Renderer>(true);
                    foreach (Renderer rend in rendList)
                    {
                        MeshCollider coll = rend.gameObject.AddComponent<MeshCollider>();
                    }

                    mc.name = layerStr;
                }
                else
                {
                    // The layer is detached before Destroy because Destroy only takes effect at
                    // the end of the frame. Detaching removes the layer from the hierarchy at
                    // once, so code running in the same frame no longer finds it.
                    layer.transform.parent = null;
                    Destroy(layer.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Returns the layer named for the type and boost flag, or null when the clip is null, the type
    /// has no layer name or the clip has no such layer.
    /// </summary>
    private static MelviFen.Unity.UMovieClipLayer FindMovieClipLayer(MelviFen.Unity.UMovieClip _mc, CharacterConstants.TYPE_GAINS _type, bool _isBoost)
    {
        if (_mc == null)
        {
            return null;
        }
        MelviFen.Unity.UMovieClipLayer mcLayer = null;
        string layerName = GetMovieClipLayerName(_type, _isBoost);
        if (!string.IsNullOrEmpty(layerName))
        {
            mcLayer = _mc.GetLayer(layerName);
        }
        return mcLayer;
    }

    /// <summary>
    /// Maps a gain type to its layer name. Only the skill types have boost variants; for the other
    /// types the boost flag is ignored. Any type not listed yields an empty string.
    /// </summary>
    private static string GetMovieClipLayerName(CharacterConstants.TYPE_GAINS _type, bool _isBoost)
    {
        string layerName = string.Empty;
        switch (_type)
        {
            case CharacterConstants.TYPE_GAINS.SKILL_ART:
                layerName = (_isBoost ? SKILL_ART_BOOST : SKILL_ART);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_CLEAN:
                layerName = (_isBoost ? SKILL_CLEAN_BOOST : SKILL_CLEAN);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_COOK:
                layerName = (_isBoost ? SKILL_COOK_BOOST : SKILL_COOK);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_FASHION:
                layerName = (_isBoost ? SKILL_FASHION_BOOST : SKILL_FASHION);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_INGENOUS:
                layerName = (_isBoost ? SKILL_INGENIOUS_BOOST : SKILL_INGENIOUS);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_NATURE:
                layerName = (_isBoost ? SKILL_NATURE_BOOST : SKILL_NATURE);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_REPAIR:
                layerName = (_isBoost ? SKILL_REPAIR_BOOST : SKILL_REPAIR);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_SPORT:
                layerName = (_isBoost ? SKILL_SPORT_BOOST : SKILL_SPORT);
                break;
            case CharacterConstants.TYPE_GAINS.XP:
                layerName = XPS;
                break;
            case CharacterConstants.TYPE_GAINS.ENERGY:
                layerName = ENERGY;
                break;
            case CharacterConstants.TYPE_GAINS.MOOD_MORE:
                layerName = MOOD_MORE;
                break;
            case CharacterConstants.TYPE_GAINS.MOOD_LESS:
                layerName = MOOD_LESS;
                break;
            case CharacterConstants.TYPE_GAINS.MONEY:
                layerName = COINS;
                break;
            case CharacterConstants.TYPE_GAINS.LOVE_POINTS:
                layerName = LOVE;
                break;
        }
        return layerName;
    }

    /// <summary>
    /// Maps a gain type to the tag of its child movie clip, using the same rules as
    /// GetMovieClipLayerName. Any type not listed yields an empty string.
    /// </summary>
    private static string GetMovieClipTag(CharacterConstants.TYPE_GAINS _type, bool _isBoost)
    {
        string tag = string.Empty;
        switch (_type)
        {
            case CharacterConstants.TYPE_GAINS.SKILL_ART:
                tag = (_isBoost ? TAG_MC_ART_BOOST : TAG_MC_ART);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_CLEAN:
                tag = (_isBoost ? TAG_MC_CLEAN_BOOST : TAG_MC_CLEAN);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_COOK:
                tag = (_isBoost ? TAG_MC_COOK_BOOST : TAG_MC_COOK);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_FASHION:
                tag = (_isBoost ? TAG_MC_FASHION_BOOST : TAG_MC_FASHION);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_INGENOUS:
                tag = (_isBoost ? TAG_MC_INGENIOUS_BOOST : TAG_MC_INGENIOUS);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_NATURE:
                tag = (_isBoost ? TAG_MC_NATURE_BOOST : TAG_MC_NATURE);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_REPAIR:
                tag = (_isBoost ? TAG_MC_REPAIR_BOOST : TAG_MC_REPAIR);
                break;
            case CharacterConstants.TYPE_GAINS.SKILL_SPORT:
                tag = (_isBoost ? TAG_MC_SPORT_BOOST : TAG_MC_SPORT);
                break;
            case CharacterConstants.TYPE_GAINS.XP:
                tag = TAG_MC_XPS;
                break;
            case CharacterConstants.TYPE_GAINS.ENERGY:
                tag = TAG_MC_ENERGY;
                break;
            case CharacterConstants.TYPE_GAINS.MOOD_MORE:
                tag = TAG_MC_MOOD_MORE;
                break;
            case CharacterConstants.TYPE_GAINS.MOOD_LESS:
                tag = TAG_MC_MOOD_LESS;
                break;
            case CharacterConstants.TYPE_GAINS.MONEY:
                tag = TAG_MC_COINS;
                break;
            case CharacterConstants.TYPE_GAINS.LOVE_POINTS:
                tag = TAG_MC_LOVE;
                break;
        }
        return tag;
    }

    /// <summary>
    /// Hovering both highlights the object and starts the flight, so the flight can begin before
    /// the bounce has finished.
    /// </summary>
    private void Hover()
    {
        Highlithed = true;
        BeginDepartureToPlayer();
    }

    private void Out()
    {
        Highlithed = false;
    }

    /// <summary>
    /// The getter returns false when no highlighter is attached. The setter creates or destroys the
    /// highlight, and does nothing without a highlighter.
    /// </summary>
    bool Highlithed
    {
        get
        {
            bool ret = false;
            if (m_objectHighlithed != null)
            {
                ret = m_objectHighlithed.highlighted;
            }

            return ret;
        }

        set
        {
            if (m_objectHighlithed != null)
            {
                if (value)
                {
                    m_objectHighlithed.createHighlight();
                }
                else
                {
                    m_objectHighlithed.destroyHighlight();
                }
            }
        }
    }

    private void Clicked()
    {
    }

    /// <summary>
    /// Starts the flight only once: while m_moveInterface is set, later calls do nothing. It also
    /// sets m_started, so FixedUpdate moves the object even if StartPopGrid never ran.
    /// </summary>
    public void BeginDepartureToPlayer()
    {
        if (!m_moveInterface)
        {
            m_moveInterface = true;
            m_started = true;

            DelayedDeparture();
        }
    }

    /// <summary>
    /// Moves the object from the scene camera to the GUI camera at the same screen spot. It goes
    /// through viewport coordinates, reparents under the GUI parent, sets the GUI layer and depth,
    /// aims the first step at the HUD target, then removes layers not needed in flight and creates
    /// the trail copies.
    /// </summary>
    private void DelayedDeparture()
    {
        // Situation locale de l'objet transforamtion du world en view
        Vector3 screenPosition = Main.Instance.mainCamera.WorldToViewportPoint(transform.position);

        // Mise en place du parent dans la nouvelle Camera GUI
        transform.parent = Main.Instance.parentGUI;

        // Assigne la nouvelle position dans le repère de la camera GUI (position.z positionne l'élément sur l'axe profondeur pour le rendre elligible au render de la camera GUI)
        screenPosition = GUIManager.Instance.GUICamera.ViewportToWorldPoint(screenPosition);
        m_initPosGUI = screenPosition;
        m_initPosGUI.z = Main.Instance.parentGUI.position.z+RENDER_QUEUE_GUI; // Because shaders are dumb
        transform.position = m_initPosGUI;

        float factor = 380 / Camera.main.orthographicSize;
        transform.localScale = new Vector3(factor * m_currentScaleX, factor * m_currentScaleY, 1);

        // Moves in GUI
        Utils.SetLayerRecursively(gameObject, 11);

        // z is cleared so that the step moves the object only in the screen plane.
        m_stepInterface = (m_posInterfaceObjectif - transform.position).normalized * SPEED_MOVE_GUI;
        m_stepInterface.z = 0;

        // Move in interface.
        m_moveGrid = false;
        // The flight begins with the 1.5 by 1.2 scale until FixedUpdate switches it to the
        // stretched scale near the target.
        m_currentScaleX = BASE_SCALE_X;
        m_currentScaleY = SCALE_BEGIN_GO_Y;

        if (m_movieClip != null)
        {
            //Destroy "pop" layer
            MelviFen.Unity.UMovieClipLayer layerPop = m_movieClip.GetLayer(POP_ANIM);
            if (layerPop != null)
            {
                // The pop layer is detached before the trail copies below are cloned from
                // m_graphicView. Because Destroy is deferred, this ordering keeps the pop layer
                // out of every copy.
                layerPop.transform.parent = null;
                Destroy(layerPop.gameObject);
            }


            //Destroy boost animations
            if (m_boost)
            {
                string popTag = null;
                switch (m_type)
                {
                    case CharacterConstants.TYPE_GAINS.SKILL_INGENOUS:
                        popTag = TAG_MC_INGENIOUS_BOOST;
                        break;
                    case CharacterConstants.TYPE_GAINS.SKILL_FASHION:
                        popTag = TAG_MC_FASHION_BOOST;
                        break;
                    case CharacterConstants.TYPE_GAINS.SKILL_COOK:
                        popTag = TAG_MC_COOK_BOOST;
                        break;
                    case CharacterConstants.TYPE_GAINS.SKILL_CLEAN:
                        popTag = TAG_MC_CLEAN_BOOST;
                        break;
                    case CharacterConstants.TYPE_GAINS.SKILL_NATURE:
                        popTag = TAG_MC_NATURE_BOOST;
                        break;
                    case CharacterConstants.TYPE_GAINS.SKILL_ART:
                        popTag = TAG_MC_ART_BOOST;
                        break;
                    case CharacterConstants.TYPE_GAINS.SKILL_SPORT:
                        popTag = TAG_MC_SPORT_BOOST;
                        break;
                    case CharacterConstants.TYPE_GAINS.SKILL_REPAIR:
                        popTag = TAG_MC_REPAIR_BOOST;
                        break;
                }
                if (!string.IsNullOrEmpty(popTag))
                {
                    MelviFen.Unity.UMovieClip mc = m_movieClip.FindByTag(popTag) as MelviFen.Unity.UMovieClip;
                    if (mc)
                    {
                        //Stopper les animations d'entrées
                        Animation myAnim = mc.GetComponent<Animation>();
                        if (myAnim != null)
                        {
                            // The Animation component is disabled before its layers are removed,
                            // so the entry animation stops driving them.
                            myAnim.enabled = false;
                        }

                        //Supprimer les layers qui ne servent plus
                        DestroyLayers(mc, LAYERS_ANIM_BOOST);
                    }
                }
            }
        }

        // Trail alpha falls from 0.5 for the first copy to 0.5 / 6 (about 0.083) for the last,
        // since the alpha is (6 - i) / 6 * 0.5. All copies start at the departure point.
        for (int i = 0; i < NB_TRAINE; i++)
        {
            m_traine[i] = Instantiate(m_graphicView) as GameObject;
            m_traine[i].transform.parent = Main.Instance.parentGUI;
            m_traine[i].transform.position = m_initPosGUI;
            MelviFen.Unity.UMovieClip mcTraine = m_traine[i].GetComponent(typeof(MelviFen.Unity.UMovieClip)) as MelviFen.Unity.UMovieClip;
            mcTraine.Alpha = ((NB_TRAINE - i) / (float)NB_TRAINE) * BASE_ALPHA_TRAINE;
            m_oldStep[i] = Vector3.zero;
        }

        m_lastUpateTraine = m_perfectMan.PlayerInfo.GameTime;
    }

    public bool Started
    {
        get
        {
            return m_started;
        }
    }

    public bool MoveInterface
    {
        get
        {
            return m_moveInterface;
        }
    }

    public float TimeBeforeGo
    {
        get
        {
            return m_timeBeforeGo;
        }
    }

    /// <summary>
    /// Removes the direct children of the clip whose names start with any of the given prefixes;
    /// for example, a child named "layer_star_2" matches "layer_star". Matches are collected first
    /// and removed afterwards, so no child is reparented while the transform's children are being
    /// enumerated.
    /// </summary>
    private static void DestroyLayers(MelviFen.Unity.UMovieClip mc, string[] strLayerPrefixes)
    {
        System.Collections.Generic.List<GameObject> layerList = new System.Collections.Generic.List<GameObject>(mc.transform.childCount);
        foreach (Transform trans in mc.transform)
        {
            bool bFound = false;
            for (int i = 0; i < strLayerPrefixes.Length && !bFound; i++)
            {
                if (trans.name.StartsWith(strLayerPrefixes[i]))
                {
                    bFound = true;
                    layerList.Add(trans.gameObject);
                }
            }
        }
        foreach (GameObject layerGO in layerList)
        {
            // Each match is detached first so it leaves the hierarchy at once, before the deferred
            // Destroy takes effect.
            layerGO.transform.parent = null;
            Destroy(layerGO);
        }
    }
}
