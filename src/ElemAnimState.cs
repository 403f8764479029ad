/*
 * Plays a timed animation on an editable object and on the scene character. It loads both
 * animation models, preloads the assets, then plays sequences chosen by tag. SetParams stores a
 * start tag and two callbacks and calls Init. Init starts an asset preload coroutine and up to two
 * XML loads. Each of these sets a readiness flag, and StartAnimState only goes ahead once all
 * three flags and _startAnimEnable are true. LaunchSequence sorts a sequence's elements by type
 * and runs the object and sound tracks as self-restarting coroutine chains timed against _timer.
 * When both tracks finish, EndSequence either asks the start callback for the next tag or calls
 * AskEnd, which can play an end sequence before it restores the object and destroys this
 * component.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ElemAnimState : MonoBehaviour, IAnimationState
{
    /// <summary>
    /// Unity finds these coroutines by their string names, so each must match its method name
    /// exactly. Only coroutines started by name can be stopped by name.
    /// </summary>
    protected const string LaunchMPMSequenceName = "LaunchMPMSequence";
    protected const string LaunchMPMObjectSequenceName = "LaunchMPMObjectSequence";
    protected const string LaunchMPMFxSequenceName = "LaunchMPMFxSequence";
    protected const string LaunchMPMSoundSequenceName = "LaunchMPMSoundSequence";
    protected const string GameTimerForSecondsName = "GameTimerForSeconds";
    protected const string PreloadEverythingName = "PreloadEverything";

    /// <summary>
    /// Called with (isEnding, isPreloading). It returns the tag of a sequence to play when ending,
    /// or a negative value for none.
    /// </summary>
    protected DelegateAnimStateEnd _onAnimStateEnd = null;
    /// <summary>
    /// Called with (last tag played, isPreloading). It returns the tag of the next sequence to
    /// play, which lets a caller loop or chain sequences.
    /// </summary>
    protected DelegateStartSequence _onStartSequence = null;
    protected object[] _onAnimEndParams = null;
    protected bool _initilized = false;
    protected bool _itemInitilized = false;
    /// <summary>
    /// The item flag, the character flag and the preload flag are the three readiness conditions
    /// that StartAnimState checks.
    /// </summary>
    protected bool _pmInitilized = false;
    protected bool _preloadAnimInitilized = false;
    protected Character _perfectMan = null;
    protected EditableObject _elemToUse = null;
    /// <summary>
    /// Inner state of the object captured in getTarget. AskEnd puts it back during final teardown.
    /// </summary>
    protected int _originalStateItem = 0;
    protected AnimationModel _itemAnimInformation = null;
    protected AnimationModel _pmAnimInformation = null;
    protected Vector3 _target;
    protected float _timer = 0.0f;
    protected float _lastAnimDuration = 0.0f;
    protected CharacterFX.FX _oldFx = CharacterFX.FX.COUNT;
    protected int _animTag = -1;
    /// <summary>
    /// StartAnimState checks this gate. It starts true and nothing in this class clears it.
    /// </summary>
    protected bool _startAnimEnable = true;

    protected AnimationModel.AnimSequence _currentSequence = null;
    /// <summary>
    /// The last sequence whose assets PreloadEverything fetched. Relaunching the same sequence
    /// skips the preload.
    /// </summary>
    protected AnimationModel.AnimSequence _previousSequenceLoaded = null;
    protected bool _isInObject = false;
    protected bool _elemHidden = false;
    protected bool _fxUsed = false;
    protected bool _onPoufPoint = false;
    protected ObjectLoader _pmAnimLoaderXml = null;
    protected ObjectLoader _itemAnimLoaderXml = null;
    protected List<AnimationModel.AnimElem> _listAnimPerfectManSequence = null;
    protected List<AnimationModel.AnimElem> _listFrameObjectSequence = null;
    protected List<AnimationModel.AnimElem> _listFxSequence = null;
    protected List<AnimationModel.AnimElem> _listSoundSequence = null;
    /// <summary>
    /// Counts the tracks that have reached the end of their list. LaunchSequence starts two tracks,
    /// so EndSequence only acts on the second count.
    /// </summary>
    protected int _countEndSequence = 0;
    protected int _currentAnimPerfectManSequence = 0;
    protected int _currentAnimItemSequence = 0;
    protected int _currentFxSequence = 0;
    protected int _currentSoundSequence = 0;
    /// <summary>
    /// Set once AskEnd has consulted the end callback. From then on, the end of a sequence leads to
    /// AskEnd(true) instead of another loop.
    /// </summary>
    protected bool _isEnding = false;
    protected bool _hasEnded = false;
    protected int _lastAnimTagPlayed = 0;
    /// <summary>
    /// Re-entrancy guard that is held while AskEnd runs. Nested AskEnd calls, such as one from
    /// StartSequence on an unknown tag, return at once.
    /// </summary>
    protected bool _askEnd = false;
    
    /// <summary>
    /// Runs before SetParams, so the object reference and the character reference are already set
    /// when SetParams null-checks them.
    /// </summary>
    private void Awake()
    {
        _initilized = false;
        _elemToUse = gameObject.GetComponent<EditableObject>();
        _perfectMan = Main.Instance.scenePerfectMan;
    }
    
    public virtual int GetStateType()
    {
        return (int)CharacterConstants.ANIMATION_STATES.ELEM_ANIM;
    }

    /// <summary>
    /// Needs at least four parameters: [0] a boxed int start tag, [2] a DelegateStartSequence or
    /// null, and [3] the end callback. [1] is not read. [0] and [2] use direct casts, so other
    /// types throw, while [3] uses 'as' and becomes null on a type mismatch.
    /// </summary>
    public virtual void SetParams(params object[] parameters)
    {
        if (_elemToUse == null || (_perfectMan == null) || _perfectMan.transform == null || _perfectMan.isBeingDestroyed)
        {
            if (!Main.isApplicationClosing)
                Debug.LogError("Character or elemUse null in AnimState");
            AskEnd(true);
            return;
        }

        // Set parameters.
        if (parameters == null || parameters.Length < 4)
        {
            AskEnd(true);
            return;
        }
        
        // Set params
        if (parameters.Length >= 1)
            _animTag = (int) parameters[0];
        else
            _animTag = -1;
                
        if (parameters.Length >= 3)
            _onStartSequence = (DelegateStartSequence)(parameters[2]);
        else
            _onStartSequence = null;

        if (parameters.Length >= 4)
            _onAnimStateEnd = parameters[3] as DelegateAnimStateEnd;
        else
            _onAnimStateEnd = null;
        
        // Init runs only when no early AskEnd(true) has returned above. After that AskEnd, _hasEnded makes any
        // later AskEnd return without doing anything.
        Init();
    }
    
    /// <summary>
    /// Clears the last played tag so the start callback doesn't see a stale value from a previous
    /// use.
    /// </summary>
    private void Init()
    {
        _lastAnimTagPlayed = -1;

        if (_elemToUse == null)
        {
           AskEnd(true);
        }
        else
        {
            LoadAnims();
        }
    }
    
    /// <summary>
    /// Starts three independent loads. StartCoroutine runs PreloadAnims up to its first yield right
    /// away, so the flags must be cleared before it starts.
    /// </summary>
    private void LoadAnims()
    {
        _initilized = false;
        _itemInitilized = false;
        _pmInitilized = false;
        _preloadAnimInitilized = false;
        _itemAnimInformation = null;
        _pmAnimInformation = null;
        StartCoroutine(PreloadAnims());

        // An item that isn't animated needs no XML, so its flag is set at once and only the
        // character model and the preload are awaited.
        if (_elemToUse != null && _elemToUse.itemModel.animated)
        {
            _itemInitilized = false;
            WwwRes loader = ObjectFactory.instance.GetXmlLoader(AnimationModel.getAnimationFilename(_elemToUse.itemModel.id, true), false);
            _itemAnimLoaderXml = gameObject.AddComponent<ObjectLoader>();
            _itemAnimLoaderXml.SetParams(loader, string.Empty, typeof(string), OnItemXmlLoaded, null, new object[] { });
        }
        else
        {
            _itemInitilized = true;
        }

        // The character model is cached in a static field shared by all instances. When it is
        // present, OnPmXmlLoaded(null) completes synchronously without a load.
        if (Character3D.animationModel != null)
        {
            OnPmXmlLoaded(null);
        }
        else
        {
            WwwRes loader = ObjectFactory.instance.GetXmlLoader("android/Anim_pm", false);
            _pmAnimLoaderXml = gameObject.AddComponent<ObjectLoader>();
            _pmAnimLoaderXml.SetParams(loader, string.Empty, typeof(string), OnPmXmlLoaded, null, new object[] { });
        }
    }

    /// <summary>
    /// Preloads the character animations for the first tag to play. The start callback, called with
    /// isPreloading true, overrides _animTag. For example, _animTag -1 with a callback returning 12
    /// preloads [12], and with no callback a -1 tag preloads an empty list. The end callback's tag
    /// is assigned to the local only after the list is built, so it isn't passed to PreloadPMAnims.
    /// </summary>
    IEnumerator PreloadAnims()
    {
        List<int> animTagToLoad = new List<int>();

        int animTag = _animTag;
        if (_onStartSequence != null)
        {
            animTag = _onStartSequence(_animTag, true);
        }
        if (animTag >= 0)
        {
            animTagToLoad.Add(animTag);
        }

        if (_onAnimStateEnd != null)
        {
            int tag = _onAnimStateEnd(true, true);
            if (tag != -1)
            {
                animTag = tag;
            }
        }
        
        yield return StartCoroutine(Main.Instance.PreloadPMAnims(animTagToLoad));
        
        _preloadAnimInitilized = true;
        StartAnimState();

        yield break;
    }

    /// <summary>
    /// A null loader means the cached model was already present. The XML is parsed only while the
    /// static model is still null, so an instance that finishes later keeps the model stored first.
    /// A load error or a root tag other than "animations" ends the state without forcing.
    /// </summary>
    void OnPmXmlLoaded(ObjectLoader obj)
    {
        if (obj != null)
        {
            if (obj.error != null)
            {
                Debug.LogError(obj.error);
                AskEnd(false);
                return;
            }

            if(Character3D.animationModel == null)
            {
                XMLParser parser = new XMLParser();
                XMLNode dataBaseXML = parser.Parse(obj.Text);
                if (dataBaseXML == null || dataBaseXML.tag != "animations")
                {
                    AskEnd(false);
                    return;
                }

                Character3D.animationModel = new AnimationModel(dataBaseXML);
            }
        }

        if (Character3D.animationModel == null)
        {
            AskEnd(false);
            return;
        }
        _pmAnimInformation = Character3D.animationModel;
        _pmInitilized = true;
        StartAnimState();
    }

    /// <summary>
    /// Unlike the character path, any load or parse failure here ends the state with force, which
    /// skips any end sequence.
    /// </summary>
    void OnItemXmlLoaded(ObjectLoader obj)
    {
        if(obj.error != null)
        {
            AskEnd(true);
            return;
        }
        else
        {
            XMLParser parser = new XMLParser();
            XMLNode dataBaseXML = parser.Parse(obj.Text);
            if(dataBaseXML == null || dataBaseXML.tag != "animations")
            {
                AskEnd(true);
                return;
            }
            else
            {
                _itemAnimInformation = new AnimationModel(dataBaseXML);
                _itemInitilized = true;
                StartAnimState();
            }
        }
    }
 
    /// <summary>
    /// Each completion path calls this method, and only the last of the three gets past the check.
    /// It always plays _animTag. A start tag of -1 finds no sequence, so StartSequence calls
    /// AskEnd(false), which then plays whatever tag the end callback returns because _initilized is
    /// already true.
    /// </summary>
    void StartAnimState ()
    {
        if(_itemInitilized && _startAnimEnable && _pmInitilized && _preloadAnimInitilized)
        {
            getTarget();
            _timer = 0.0f;
            int tag = _animTag;
            if(!_initilized)
            {
                _lastAnimTagPlayed = -1;
                _initilized = true;
            }

            StartSequence(tag);
        }
    }

    /// <summary>
    /// Gives the item model the loaded item animations. It records the character's world position
    /// as _target, which the FX/pm_front, FX/pm_middle and FX/pm_back placements use, and it saves
    /// the object's inner state for AskEnd.
    /// </summary>
    protected void getTarget()
    {
        // Get target position.
        if(_elemToUse != null)
        {
            _elemToUse.itemModel.animModel = _itemAnimInformation;
            Vector3[] targets = _elemToUse.InteractionPointTab;
            Vector2[] pouffquarters = _elemToUse.InteractionPoufQuarterTab;
            _onPoufPoint = false;
            _target = _perfectMan.worldPosition;
            
            _originalStateItem = _elemToUse.InnerState;
        }
    }

    /// <summary>
    /// The item model is searched before the character model, so an item sequence wins when both
    /// have the same tag, and the first match in ListStep is used. A negative tag or no match calls
    /// AskEnd(false). The tag is saved so EndSequence can pass it to the start callback.
    /// </summary>
    void StartSequence (int sequenceAnimTag = -1)
    {
        _lastAnimDuration = 0.0f;
        _lastAnimTagPlayed = sequenceAnimTag;
        AnimationModel.AnimSequence oldCurrentSequence = _currentSequence;
        _currentSequence = null;

        if (sequenceAnimTag >= 0)
        {
            bool isItem = false;

            if (_itemAnimInformation != null)
            {
                foreach (AnimationModel.AnimSequence anim in _itemAnimInformation.ListStep)
                {
                    if (anim.tagID == sequenceAnimTag)
                    {
                        isItem = true;
                        _currentSequence = anim;
                        break;
                    }
                }
            }

            if (!isItem && _pmAnimInformation != null)
            {
                foreach (AnimationModel.AnimSequence anim in _pmAnimInformation.ListStep)
                {
                    if (anim.tagID == sequenceAnimTag)
                    {
                        _currentSequence = anim;
                        break;
                    }
                }
            }
        }

        if (_currentSequence == null)
        {
            AskEnd(false);
        }
        else
        {
            _timer = 0.0f;
            StartCoroutine(LaunchSequence());
        }
    }

    /// <summary>
    /// Called once per finished track. After the second call it makes a hidden object visible again
    /// and then picks the next step: a full start if not yet initialised, the next tag from the
    /// start callback while not ending, or otherwise AskEnd with the current ending flag.
    /// </summary>
    void EndSequence (string name)
    {
        _countEndSequence++;
        if(_countEndSequence > 1)
        {
            if (_elemHidden)
            {
                _elemToUse.SetVisible(true);
            }
            if (!_initilized)
            {
                StartAnimState();
            }
            else if(_onStartSequence != null && !_isEnding)
            {
                StartSequence(_onStartSequence(_lastAnimTagPlayed, false));
            }
            else
            {
                AskEnd(_isEnding);
            }
        }
    }

    /// <summary>
    /// _timer is the number of seconds since the current sequence started. Each track compares an
    /// element's timeInMs against it.
    /// </summary>
    void Update()
    {
        _timer += Main.Instance.gameDeltaTime;
        _lastAnimDuration += Main.Instance.gameDeltaTime;
    }
    
    /// <summary>
    /// Loads, one after another, the 3D animations through the character and the sound bundles, for
    /// each element that CanPlayAnim accepts. The sequence is recorded before any load, so the same
    /// sequence isn't loaded again on a later launch.
    /// </summary>
    IEnumerator PreloadEverything()
    {
        if (_currentSequence == null || _currentSequence.list == null)
        {
            yield break;
        }

        // Avoid to load the same sequence multiple time.
        if (_currentSequence == _previousSequenceLoaded)
        {
            yield break;
        }

        _previousSequenceLoaded = _currentSequence;
        
        foreach (AnimationModel.AnimElem elem in _currentSequence.list)
        {
            if (!ActivityAnimState.CanPlayAnim(_elemToUse, elem))
            {
                continue;
            }
            
            switch (elem.type)
            {
                case "anim 3d":
                    // The texture is the element's texture3d when it is non-empty, otherwise the
                    // item's nameTex. Without an object only texture3d is used.
                    string anim3d = string.Empty;
                    if(_elemToUse == null)
                    {
                        anim3d = elem.texture3d;
                    }
                    else
                    {
                        anim3d = _elemToUse.itemModel.nameTex;
                        if (elem.texture3d != null && elem.texture3d.Length > 0)
                        {
                            anim3d = elem.texture3d;
                        }
                    }
                    yield return _perfectMan.StartCoroutine(_perfectMan.PreloadAnimation(elem, anim3d)); 
                    break;
                
                case "sound":
                {
                    WwwRes soundLoader = ObjectFactory.instance.GetSoundLoader("audio/android/sounds/", elem.name);
                    yield return soundLoader.Wait();
                    ObjectFactory.instance.SaveBundle(soundLoader);
                    break;
                }
            }
        }
    }

    IEnumerator LaunchSequence()
    {
        if (_currentSequence == null)
        {
            yield break;
        }

        // Preload all element.
        StopCoroutine(PreloadEverythingName); //Probleme de sequences qui se superpose
        yield return StartCoroutine(PreloadEverythingName);

        // Elements are sorted by type into one list per track. Types outside the four cases are
        // dropped.
        _listAnimPerfectManSequence = new List<AnimationModel.AnimElem>();
        _listFrameObjectSequence = new List<AnimationModel.AnimElem>();
        _listFxSequence = new List<AnimationModel.AnimElem>();
        _listSoundSequence = new List<AnimationModel.AnimElem>();

        _currentAnimPerfectManSequence = 0;
        _currentAnimItemSequence = 0;
        _currentFxSequence = 0;
        _currentSoundSequence = 0;
        // Reset after preloading, so element start times are counted from when playback begins and
        // don't include load time.
        _timer = 0.0f;

        foreach(AnimationModel.AnimElem elem in _currentSequence.list)
        {
            if (!ActivityAnimState.CanPlayAnim(_elemToUse, elem))
            {
                continue;
            }
            
            switch(elem.type)
            {
                case "anim flash":
                    _listFrameObjectSequence.Add(elem);
                    break;
                case "anim 3d":
                    _listAnimPerfectManSequence.Add(elem);
                    break;
                case "fx":
                    _listFxSequence.Add(elem);
                    break;
                case "sound":
                    _listSoundSequence.Add(elem);
                    break;
            }
        }

        _countEndSequence = 0;

        // Stops the named coroutines of any earlier launch, including pending game-time waits,
        // before the new tracks start.
        StopCoroutine(LaunchMPMSequenceName);
        StopCoroutine(LaunchMPMObjectSequenceName);
        StopCoroutine(LaunchMPMFxSequenceName);
        StopCoroutine(LaunchMPMSoundSequenceName);
        StopCoroutine(GameTimerForSecondsName);
        
        // Only the object track and the sound track are started here. These are the two tracks
        // that _countEndSequence counts up to.
        StartCoroutine(LaunchMPMObjectSequenceName);
        StartCoroutine(LaunchMPMSoundSequenceName);
    }

    /// <summary>
    /// One step of the sound track. It waits until the element's start time, plays the sound, and
    /// then WaitForNextSoundStep waits out the duration and runs the next step. For example,
    /// timeInMs 1500 with _timer at 0.4 waits 1.1 s. A start time that has already passed plays at
    /// once.
    /// </summary>
    IEnumerator LaunchMPMSoundSequence()
    {
        float temporisation = 0.0f;
        if (_listSoundSequence.Count > _currentSoundSequence)
        {
            AnimationModel.AnimElem elem = _listSoundSequence[_currentSoundSequence];
            temporisation = (elem.timeInMs / 1000.0f) - _timer;
            
            if (temporisation > 0.0f)
            {
                yield return WaitGameForSeconds(temporisation);
            }
            
            if (elem.type == "sound")
            {
                SoundManager.Instance.PlaySFX(elem.name, false);
            }
            else
            {
                throw new System.Exception("Animation type unknown in ActivityAnimState : " + elem.type);
            }

            StartCoroutine(WaitForNextSoundStep());
        }
        else
        {
            EndSequence(LaunchMPMSoundSequenceName);
        }
    }
    
    /// <summary>
    /// A duration of -1 or 0 moves straight to the next element, and 500 ms waits 0.5 s. The index
    /// is advanced after the wait so the next step reads the following element.
    /// </summary>
    IEnumerator WaitForNextSoundStep()
    {
        float timeToWait = 0;
        if (_listSoundSequence != null && _listSoundSequence.Count > _currentSoundSequence)
        {
            AnimationModel.AnimElem elem = _listSoundSequence[_currentSoundSequence];
            if (elem.durationInMs != -1)
            {
                timeToWait = (float) elem.durationInMs / 1000;
            }
            if (timeToWait > 0.0f)
            {
                yield return WaitGameForSeconds(timeToWait);
            }
        }
        else
        {
            Debug.LogError("Error next step sound animation, _listSoundSequence size inferior _currentSoundSequence");	
        }

        _currentSoundSequence++;
        StartCoroutine(LaunchMPMSoundSequence());
    }

    /// <summary>
    /// Passes the element's offsets and its x and y scale through to the character's effect player.
    /// </summary>
    static void playSpecialFx(Character perfectMan, CharacterFX.FX fx, bool bloop, AnimationModel.AnimElem elem)
    {
        perfectMan.fx.StartFX(fx, bloop, elem.offsetx, elem.offsety, elem.offsetz, elem.scalex, elem.scaley);
    }

    /// <summary>
    /// A duration of -1 makes the effect loop. Names under "PM/" map to built-in effects, "PM/none"
    /// stops the current effect, and any other name is played through PlayFx.
    /// </summary>
    static public void playAnimElementFX(Character perfectMan, AnimationModel.AnimElem elem)
    {
        bool bloop = (elem.durationInMs == -1);

        if (elem.name == "PM/inlove") playSpecialFx(perfectMan, CharacterFX.FX.IN_LOVE, bloop, elem);
        else if (elem.name == "PM/sleep") playSpecialFx(perfectMan, CharacterFX.FX.SLEEP, bloop, elem);
        else if (elem.name == "PM/hurted") playSpecialFx(perfectMan, CharacterFX.FX.HURTED, bloop, elem);
        else if (elem.name == "PM/flies") playSpecialFx(perfectMan, CharacterFX.FX.FLIES, bloop, elem);
        else if (elem.name == "PM/flies2") playSpecialFx(perfectMan, CharacterFX.FX.FLIES2, bloop, elem);
        else if (elem.name == "PM/waterclean") playSpecialFx(perfectMan, CharacterFX.FX.WATER_CLEAN, bloop, elem);
        else if (elem.name == "PM/dust") playSpecialFx(perfectMan, CharacterFX.FX.DUST, bloop, elem);
        else if (elem.name == "PM/shine") playSpecialFx(perfectMan, CharacterFX.FX.SHINE, bloop, elem);
        else if (elem.name == "PM/music") playSpecialFx(perfectMan, CharacterFX.FX.MUSIC_NOTES, bloop, elem);
        else if (elem.name == "PM/exclamation") playSpecialFx(perfectMan, CharacterFX.FX.EXCLAMATION, bloop, elem);
        else if (elem.name == "PM/impact01") playSpecialFx(perfectMan, CharacterFX.FX.IMPACT_01, bloop, elem);
        else if (elem.name == "PM/impact02") playSpecialFx(perfectMan, CharacterFX.FX.IMPACT_02, bloop, elem);
        else if (elem.name == "PM/white smoke") playSpecialFx(perfectMan, CharacterFX.FX.WHITE_SMOKE, bloop, elem);
        else if (elem.name == "PM/fart") playSpecialFx(perfectMan, CharacterFX.FX.FART, bloop, elem);
        else if (elem.name == "PM/pouf star") playSpecialFx(perfectMan, CharacterFX.FX.POUF_STAR, bloop, elem);
        else if (elem.name == "PM/pouf star small") playSpecialFx(perfectMan, CharacterFX.FX.POUF_STAR_SMALL, bloop, elem);
        else if (elem.name == "PM/eat fridge") playSpecialFx(perfectMan, CharacterFX.FX.EAT_FRIDGE, bloop, elem);
        else if (elem.name == "PM/bubbles pink") playSpecialFx(perfectMan, CharacterFX.FX.BUBBLES_PINK, bloop, elem);
        else if (elem.name == "PM/bubbles blue") playSpecialFx(perfectMan, CharacterFX.FX.BUBBLES_BLUE, bloop, elem);
        else if (elem.name == "PM/loading") playSpecialFx(perfectMan, CharacterFX.FX.LOADING, bloop, elem);
        else if (elem.name == "PM/intro_box_01") playSpecialFx(perfectMan, CharacterFX.FX.INTRO_BOX_01, bloop, elem);
        else if (elem.name == "PM/intro_box_02") playSpecialFx(perfectMan, CharacterFX.FX.INTRO_BOX_02, bloop, elem);
        else if (elem.name == "PM/intro_box_03") playSpecialFx(perfectMan, CharacterFX.FX.INTRO_BOX_03, bloop, elem);
        else if (elem.name == "PM/fx_urine_01") playSpecialFx(perfectMan, CharacterFX.FX.FX_URINE_01, bloop, elem);
        else if (elem.name == "PM/fx_urine_02") playSpecialFx(perfectMan, CharacterFX.FX.FX_URINE_02, bloop, elem);
        else if (elem.name == "PM/fx_urine_03") playSpecialFx(perfectMan, CharacterFX.FX.FX_URINE_03, bloop, elem);
        else if (elem.name == "PM/fx_urine_04") playSpecialFx(perfectMan, CharacterFX.FX.FX_URINE_04, bloop, elem);
        else if (elem.name == "PM/what") playSpecialFx(perfectMan, CharacterFX.FX.WHAT, bloop, elem);
        else if (elem.name == "PM/vomit") playSpecialFx(perfectMan, CharacterFX.FX.VOMIT, bloop, elem);
        else if (elem.name == "PM/hungry") playSpecialFx(perfectMan, CharacterFX.FX.HUNGRY, bloop, elem);
        else if (elem.name == "PM/crash") playSpecialFx(perfectMan, CharacterFX.FX.CRASH, bloop, elem);
        else if (elem.name == "PM/none") perfectMan.fx.StopFX();
        else
        {
            perfectMan.PlayFx(elem.name, elem.offsetx, elem.offsety, elem.offsetz, elem.scalex, elem.scaley, false);
        }
    }

    /// <summary>
    /// Same timing scheme as the sound track. FX/ names control the character's shadow, its
    /// placement relative to the object at _target, its visibility and its clothing, and pants and
    /// shorts are toggled together. Any other name is played as an effect.
    /// </summary>
    IEnumerator LaunchMPMFxSequence()
    {
        float temporisation = 0.0f;
        if (_listFxSequence.Count > _currentFxSequence)
        {
            AnimationModel.AnimElem elem = _listFxSequence[_currentFxSequence];
            temporisation = (elem.timeInMs / 1000.0f) - _timer;
            if (temporisation > 0.0f)
            {
                yield return WaitGameForSeconds(temporisation);
            }
            
            if (elem.type == "fx")
            {
                Debug.Log("ElemAnimState.LaunchMPMFxSequence " + elem.name);
                
                if (elem.name == "FX/hide_shadow")
                {
                    _perfectMan.showShadow(false);
                }
                else if (elem.name == "FX/show_shadow")
                {
                    _perfectMan.showShadow(true);
                }
                else if (elem.name == "FX/pm_front")
                {
                    _perfectMan.SetCharacInFrontOfObject(_elemToUse, _target, false);
                }
                else if (elem.name == "FX/pm_middle")
                {
                    _perfectMan.SetCharacInMiddleOfObject(_elemToUse, _target, false);
                }
                else if (elem.name == "FX/pm_back")
                {
                    _perfectMan.SetCharacBehindObject(_elemToUse, _target, false);
                }
                else if (elem.name == "FX/pm_hide")
                {
                    _perfectMan.SetVisible(false, false);
                }
                else if (elem.name == "FX/pm_show")
                {
                    _perfectMan.SetVisible(true, false);
                }
                else if (elem.name == "FX/hideHat")
                {
                    _perfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.HAT, false);
                }
                else if (elem.name == "FX/hideGlasses")
                {
                    _perfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.GLASSES, false);
                }
                else if (elem.name == "FX/hideTopCloth")
                {
                    _perfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.TOP, false);
                }
                else if (elem.name == "FX/hidePants")
                {
                    _perfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.PANTS, false);
                    _perfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.SHORT, false);
                }
                else if (elem.name == "FX/hideShoes")
                {
                    _perfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.SHOES, false);
                }
                else if (elem.name == "FX/showHat")
                {
                    _perfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.HAT, true);
                }
                else if (elem.name == "FX/showGlasses")
                {
                    _perfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.GLASSES, true);
                }
                else if (elem.name == "FX/showTopCloth")
                {
                    _perfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.TOP, true);
                }
                else if (elem.name == "FX/showPants")
                {
                    _perfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.PANTS, true);
                    _perfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.SHORT, true);
                }
                else if (elem.name == "FX/showShoes")
                {
                    _perfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.SHOES, true);
                }
                else
                {
                    // Before the effect plays, fxOnObject decides whether the effect's m_elemUsed
                    // is set to this object or to null.
                    if (!elem.fxOnObject)
                    {
                        _perfectMan.fx.m_elemUsed = null;
                    }
                    else
                    {
                        _perfectMan.fx.m_elemUsed = _elemToUse;
                    }
                    _fxUsed = true;
                    playAnimElementFX(_perfectMan, elem);
                }
            }
            else
            {
                throw new System.Exception("Animation type unknown in ActivityAnimState : " + elem.type);
            }

            StartCoroutine(WaitForNextFxStep());
        }
        else
        {
            EndSequence(LaunchMPMFxSequenceName);
        }
    }
    
    /// <summary>
    /// Reads the element at the current index, so it must only run after a step that found that
    /// element.
    /// </summary>
    IEnumerator WaitForNextFxStep()
    {
        float timeToWait = 0;
        AnimationModel.AnimElem elem = _listFxSequence[_currentFxSequence];
        if (elem.durationInMs != -1)
        {
            timeToWait = (float) elem.durationInMs / 1000;
        }
        
        if (timeToWait > 0.0f)
        {
            yield return WaitGameForSeconds(timeToWait);
        }
        
        _currentFxSequence++;
        StartCoroutine(LaunchMPMFxSequence());
    }

    /// <summary>
    /// "hide object" and "show object" set _elemHidden so EndSequence and AskEnd can make the
    /// object visible again. Any other name is treated as an inner-state name. An unknown state is
    /// logged and the track moves on.
    /// </summary>
    IEnumerator LaunchMPMObjectSequence()
    {
        if (_listFrameObjectSequence.Count > _currentAnimItemSequence)
        {
            AnimationModel.AnimElem elem = _listFrameObjectSequence[_currentAnimItemSequence];

            bool found = false;
            float temporisation = (elem.timeInMs / 1000.0f) - _timer;
            if (temporisation > 0.0f)
            {
                yield return WaitGameForSeconds(temporisation);
            }

            if(elem.name == "hide object")
            {
                _elemHidden = true;
                _elemToUse.SetVisible(false);
            }
            else if (elem.name == "show object")
            {
                _elemHidden = false;
                _elemToUse.SetVisible(true);
            }
            else if (_elemToUse != null)
            {
                found = _elemToUse.HasInnerState(elem.name);
                if (found)
                {
                    _elemToUse.SetInnerState(elem.name);
                    _elemToUse.SetVisible(true);
                }
                else
                {
                    Debug.LogError("State " + elem.name + " doesn't exist in " + _elemToUse.name);
                }
            }

            StartCoroutine(WaitForNextObjectStep());
        }
        else
        {
            EndSequence(LaunchMPMObjectSequenceName);
        }
    }
    
    /// <summary>
    /// Waits out the current object element's duration, with -1 meaning no wait, and then moves the
    /// object track one element forward.
    /// </summary>
    IEnumerator WaitForNextObjectStep()
    {
        float timeToWait = 0;
        AnimationModel.AnimElem elem = _listFrameObjectSequence[_currentAnimItemSequence];
        if (elem.durationInMs != -1)
        {
            timeToWait = (float) elem.durationInMs / 1000;
        }
        
        if (timeToWait > 0.0f)
        {
            yield return WaitGameForSeconds(timeToWait);
        }
        _currentAnimItemSequence++;
        StartCoroutine(LaunchMPMObjectSequence());
    }

    void rotateChar(float angle)
    {
    }

    /// <summary>
    /// Makes a hidden object visible again before the guards run, so it is restored even on
    /// repeated calls. The end callback gets the current ending flag. If it returns a tag and the
    /// call isn't forced after initialisation, that tag plays as the end sequence, and when it
    /// finishes EndSequence calls AskEnd(true), which tears down. For example, AskEnd(false) with
    /// the callback returning 7 plays sequence 7, then the callback runs again with true and
    /// teardown follows.
    /// </summary>
    public virtual void AskEnd(bool forceEnd = false)
    {
        if(_elemHidden && _elemToUse != null)
        {
            _elemToUse.SetVisible(true);
        }

        if (_hasEnded)
        {
            return;
        }

        if(_askEnd)
        {
            return;
        }
        
        if (_isEnding && !forceEnd)
        {
            return;
        }
        
        _askEnd = true;
        int animTag = -1;
        if(_onAnimStateEnd != null)
        {
            animTag = _onAnimStateEnd(_isEnding, false);
        }
        _isEnding = true;

        StopAllCoroutines();

        // _askEnd is still set here, so StartSequence's AskEnd(false) on an unknown tag returns at
        // once and the teardown below runs instead.
        if (animTag >= 0 && !forceEnd && _initilized)
        {
            StartSequence(animTag);
            if (_currentSequence != null)
            {
                _askEnd = false;
                return;
            }
        }
        {
            _hasEnded = true;
            StopAllCoroutines();

            Destroy(_pmAnimLoaderXml);
            Destroy(_itemAnimLoaderXml);
            
            if(_elemToUse != null)
            {
                _elemToUse.SetInnerState(_originalStateItem);
            }

            // Destroy takes effect at the end of the frame, and OnDestroy then notifies the
            // owners.
            Destroy(this);
            _askEnd = false;
        }
    }

    /// <summary>
    /// The Character and EditableObject are fetched again from this GameObject rather than from
    /// Main, so only components on the same object are notified.
    /// </summary>
    public virtual void OnDestroy()
    {
        if (gameObject != null)
        {
            _perfectMan = gameObject.GetComponent<Character>();
            if (_perfectMan != null)
            {
                _perfectMan.OnDestroyAnimState(this);
            }
            
            _elemToUse = gameObject.GetComponent<EditableObject>();		
            if (_elemToUse != null)
            {
                _elemToUse.OnDestroyAnimState(this);
            }
        }
    }
    
    /// <summary>
    /// Started by name so that LaunchSequence's StopCoroutine(GameTimerForSecondsName) can cancel
    /// pending waits.
    /// </summary>
    public Coroutine WaitGameForSeconds(float duration)
    {
        return StartCoroutine(GameTimerForSecondsName, duration);
    }
    
    /// <summary>
    /// Counts down real frame time and skips frames while the game is paused. It finishes on the
    /// first frame the value drops to or below zero. For example, 0.05 s at 60 fps takes about
    /// three frames.
    /// </summary>
    public IEnumerator GameTimerForSeconds(float duration)
    {
        while (duration > 0.0f)
        {
            if (Main.Instance == null || !Main.Instance.isGamePaused) // Ignore the timer while game is paused.
            {
                duration -= Time.deltaTime;
            }

            yield return null;
        }
    }
}
