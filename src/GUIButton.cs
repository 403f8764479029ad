/*
 * Drives a clickable button built on a UMovieClip. It maps hover, press, lock, toggle and
 * visibility onto named clip states, builds a box collider sized from its child meshes, and
 * forwards mouse events to callbacks. SetCallBack runs InitButton, which registers the button with
 * GUIManager and enables Update. Every callback receives the shared parameter, and most of them
 * lock the button when they return false. A direct lock and a mission lock are combined, and so
 * are an interface visibility flag and a mission visibility flag driven by the mission state
 * string.
 */
using UnityEngine;
using MelviFen.Unity;

[AddComponentMenu("Scripts/GUI/GUIButton")]
public class GUIButton : MonoBehaviour
{

    //--------------------------------------------------------------------------
    // Variables
    //--------------------------------------------------------------------------
    public const string ROLLOUT_STATE = "rollout";
    public const string ROLLOVER_STATE = "rollover";
    public const string OFF_STATE = "off";
    public const string LOCKED_STATE = "locked";
    public const string ON_STATE = "on";

    /// <summary>
    /// Index 0 is an empty entry. APPEAR and INVISIBLE can be used here before their declarations
    /// because they are constants.
    /// </summary>
    public static readonly string[] TAB_STATE = { string.Empty, ROLLOUT_STATE, ROLLOVER_STATE, OFF_STATE, LOCKED_STATE, ON_STATE, APPEAR, INVISIBLE };

    public const string APPEAR = "appear";
    public const string INVISIBLE = "invisible";

    /// <summary>
    /// Gates Update; it is set by InitButton and cleared by DestroyCollider.
    /// </summary>
    protected bool _initialized = false;

    protected string _buttonName = null;

    protected UMovieClip _movieClip;

	protected GameObject _colliderObject = null;

    protected BoxCollider _colliderBox;

    protected Animation _buttonAnimation;

    protected UMovieClip _rootMovieClip;

    protected bool _locked = false;

    protected bool _missionLocked = false;

    /// <summary>
    /// True while the pointer is outside the button. RollOver acts only on the first call after a
    /// roll-out, and ToggleOff reads this flag to choose a state.
    /// </summary>
    protected bool _rollOut;

    /// <summary>
    /// Passed to every registered callback; it is set through Param.
    /// </summary>
    protected object _param = null;
    protected object _infoSuppType = null;

    private bool _toggled = false;

    protected bool _togglable = false;
    public bool togglable
    {
        get
        {
            return _togglable;
        }
        set
        {
            _togglable = value;
        }
    }
    

    /// <summary>
    /// Each flag is paired with one delegate below, and both must be set for that event to fire.
    /// </summary>
    protected bool _mouseDownListener = false;
    protected bool _checkStateListener = false;
    protected bool _mouseUpListener = false;
    protected bool _mouseOutListener = false;
    protected bool _mouseOverListener = false;
    protected bool _mouseDragListener = false;

    protected System.Action MouseDownFunction;
    protected System.Action MouseUpFunction;
    protected System.Action CheckStateFunction;
    protected System.Action MouseOutFunction;
    protected System.Action MouseOverFunction;
    protected System.Action MouseDragFunction; 

    /// <summary>
    /// Clip state names used by the state methods; InitButton replaces the roll-out name according
    /// to the states the clip has.
    /// </summary>
    protected string _rollOutName = ROLLOUT_STATE;
    protected string _rollOverName = ROLLOVER_STATE;
    protected string _onName = ON_STATE;
    protected string _lockName = LOCKED_STATE;
    protected string _offName = OFF_STATE;
    
    protected GUIManager.GUI_ELEM_TYPE _menuBtn;
    protected bool _intefaceVisible = true;
    protected bool _missionVisible = true;

    /// <summary>
    /// When true, CombineMesh centres the collider on its own object instead of on the meshes.
    /// </summary>
    protected bool _enableAutoCollider = true;
    public bool enableAutoCollider
    {
        get
        {
            return _enableAutoCollider;
        }
        set
        {
            _enableAutoCollider = value;
        }
    }

    /// <summary>
    /// Zero means no collider has been built yet. CombineMesh returns early once this is non-zero,
    /// and Update retries while it is zero.
    /// </summary>
    protected Vector3 _sizeCollider = Vector3.zero;
    /// <summary>
    /// Empty means no mission restriction; RefreshCheckStateFunction runs the check callback only
    /// in that case.
    /// </summary>
    private string _missionState = string.Empty;

    /// <summary>
    /// The _timer value at which a click animation ends and the roll-out state is applied; every
    /// setState call resets it to -1, which cancels the wait.
    /// </summary>
    private float _clickAnimEndTime = 0.0f;
    protected float _timer = 0.0f;

	public static void PlaySoundValidate()
	{
		// A new generator is made on each call, and one of the three sounds is picked with equal
		// chance.
		System.Random rand = new System.Random();
		string[] sounds = new string[] { "clic_validation", "clic_validation2", "clic_validation3"};
		SoundManager.Instance.PlaySFX(sounds[rand.Next(0, sounds.Length)], false);
	}

    public virtual void OnDestroy()
    {
        // Unregisters the button that InitButton registered.
        if (GUIManager.Instance != null)
        {
            GUIManager.Instance.RemoveButton(this);
        }
        _param = null;
    }
    #region UPDATE

    void Update()
    {
        // Nothing runs until InitButton has completed.
        if (!_initialized) return;
        if (_sizeCollider == Vector3.zero) CombineMesh();
        // Togglable buttons skip the click timer and the check-state refresh, so their state
        // changes only through events and toggles.
        if (togglable) return;
        _timer += Time.deltaTime;
        // Example: MouseUp at _timer 4.0 with a 0.5 s animation sets the end to 4.5. The first
        // frame past 4.5 applies the roll-out state, and setState resets the end to -1, so this
        // fires once.
        if (_clickAnimEndTime > 0 && _clickAnimEndTime < _timer)
        {
            setState(_rollOutName); 
        }
        // Re-evaluates the lock every frame through the check callback while no mission state is
        // set.
        RefreshCheckStateFunction();
    }

    protected void InitButton()
    {

        // A second call does nothing unless DestroyCollider has cleared the flag.
        if (_initialized) return;

        // Clears the locks and most listener flags; SetCallBack sets the listener flags again
        // right after this returns.
        _missionLocked = _checkStateListener = _locked = _mouseDownListener = _mouseOutListener = _mouseUpListener = _mouseOverListener = _initialized = false;

        _rollOut = true;

        _timer = 0.0f;

        // recupération de du composant UMovieClip contenu dans le gameObject sur lequel on a ajouté le bouton
        if (_movieClip == null)
            _movieClip = GetComponent<UMovieClip>();


        // The roll-out state falls back to off unless the clip has a state whose part before ':'
        // is exactly "rollout", for example "rollout:intro".
        _rollOutName = OFF_STATE;

        if (_movieClip != null)
        {
            foreach(string state in _movieClip.states)
            {
                if(state.Split(':')[0].Equals(ROLLOUT_STATE))
                {
                    _rollOutName = ROLLOUT_STATE;
                    break;
                }
            }

            // Clip animations are set to play once rather than loop.
            _movieClip.SetWrapMode(WrapMode.Once, true);
        }

        // The collider may stay unbuilt if no child mesh exists yet; Update retries.
        CombineMesh();

        GUIManager.Instance.AddButton(this);

        _initialized = true;


        // Applies the current visibility flags to the clip's object at once.
        UpdateVisible();
    }

    /// <summary>
    /// Removes the collider and clears both the size and the init flag, so Update stops until
    /// InitButton runs again and rebuilds the collider.
    /// </summary>
    public void DestroyCollider()
    {
        Destroy(_colliderObject);
        _sizeCollider = Vector3.zero;
        _initialized = false;
    }

    /// <summary>
    /// The check callback runs right away, so the lock reflects the new parameter.
    /// </summary>
    public void Param(object paramToPass)
    {
        _param = paramToPass;
        RefreshCheckStateFunction();
    }

    public void RefreshCheckStateFunction()
    {
        if (_missionState == string.Empty && _checkStateListener && CheckStateFunction != null)
            CheckStateFunction(); 
    }

  

    public object GetParam()
    {
        return _param;
    }

    public void SetExtraInformation(object infoSupp)
    {
        _infoSuppType = infoSupp;
    }

    /// <summary>
    /// Each non-null callback is wrapped so that its bool result drives the lock, and passing null
    /// clears any earlier delegate and listener flag for that event. InitButton runs first, so the
    /// button is registered and its clip is found before any handler can fire.
    /// </summary>
    public void SetCallBack(GUIManager.GUI_ELEM_TYPE menuBtn, CallBackBtnMethod onMouseUp, CallBackBtnMethod onCheckState = null, CallBackBtnMethod onMouseDown = null, CallBackBtnMethod onMouseOut = null, CallBackBtnMethod onMouseOver = null, CallBackBtnMethod onMouseDrag = null)
    {
        // assignation du callback au memebre du delegate
        _menuBtn = menuBtn;

        InitButton();

        if (onMouseDown != null)
        {
            MouseDownFunction = delegate()
            {
                // A false result from the handler locks the button; the down sound plays either
                // way.
                if (!onMouseDown(_param))
                    LockButton();
                // The sound is chosen from the menu type, the button name and the extra
                // information object.
                SoundManager.Instance.PlaySFX(SoundLibrairy.Instance.GetSoundForBtnDown(_menuBtn, buttonName, _infoSuppType), false);
            };
            _mouseDownListener = true;
        }
        else
        {
            _mouseDownListener = false;
            MouseDownFunction = null;
        }

        if (onCheckState != null)
        {
            CheckStateFunction = delegate()
            {
                // Unlike the other callbacks, this one also unlocks the button on true, so it can
                // release a lock set by another callback.
                if (!onCheckState(_param))
                    LockButton();
                else
                    UnlockButton();
            };
            _checkStateListener = true;
        }
        else
        {
            _checkStateListener = false;
            CheckStateFunction = null;
        }

        if (onMouseUp != null)
        {
            MouseUpFunction = delegate()
            {
                if (!onMouseUp(_param))
                {
                    // Togglable buttons are never locked by the mouse-up result.
                    if (!togglable) LockButton();
                }
                   
                SoundManager.Instance.PlaySFX(SoundLibrairy.Instance.GetSoundForBtnUp(_menuBtn, buttonName, _infoSuppType), false);
            };
            _mouseUpListener = true;
        }
        else
        {
            _mouseUpListener = false;
            MouseUpFunction = null;
        }

        if (onMouseOut != null)
        {
            MouseOutFunction = delegate()
            {
                if (!onMouseOut(_param))
                    LockButton();
            };
            _mouseOutListener = true;
        }
        else
        {
            _mouseOutListener = false;
            MouseOutFunction = null;
        }

        if (onMouseOver != null)
        {
            MouseOverFunction = delegate()
            {
                if (!onMouseOver(_param))
                    LockButton();
            };
            _mouseOverListener = true;
        }
        else
        {
            _mouseOverListener = false;
            MouseOverFunction = null;
        }

        if (onMouseDrag != null)
        {
            MouseDragFunction = delegate()
            {
                // The drag result is ignored, so dragging never locks the button.
                onMouseDrag(_param);
            };
            _mouseDragListener = true;
        }
        else
        {
            _mouseDragListener = false;
            MouseDragFunction = null;
        }
    }

    /// <summary>
    /// Combines all child meshes, inactive ones included, using their world matrices, and takes the
    /// combined bounds size as the collider size. The BoxCollider goes on a new child object one
    /// unit forward of this transform and on the same layer. With no mesh found, it builds nothing
    /// and leaves _sizeCollider at zero.
    /// </summary>
    protected void CombineMesh()
    {
        if (_sizeCollider != Vector3.zero) return;

        MeshFilter[] mesh = GetComponentsInChildren<MeshFilter>(true);

        if (mesh.Length == 0)
            return;


        _colliderObject = new GameObject("ButtonCollider");
        _colliderObject.transform.parent = transform;
		_colliderObject.layer = gameObject.layer;
        _colliderBox = _colliderObject.AddComponent<BoxCollider>();
        _colliderObject.transform.localPosition = Vector3.forward;

        Vector3 posTotal = new Vector3(0, 0, 0);

        CombineInstance[] combine = new CombineInstance[mesh.Length];
        for (int i = 0; i < mesh.Length; i++)
        {
            combine[i].mesh = mesh[i].sharedMesh;
            combine[i].transform = mesh[i].transform.localToWorldMatrix;

            // Sums the mesh positions so their mean can serve as the centre when the auto collider
            // is off.
            posTotal += mesh[i].transform.position;
        }

        posTotal /= (float)mesh.Length;

        Mesh m = new Mesh();
        m.CombineMeshes(combine);
        _sizeCollider = m.bounds.size;

        // The non-auto centre is the mean mesh position shifted by the bounds centre's distance
        // from it, taken relative to the collider object. For example, mean (2,0,0), bounds centre
        // (2.5,0,0) and collider at (1,0,1) give (1.5,0,-1).
        Vector3 offset = m.bounds.center - posTotal;
        posTotal -= _colliderObject.transform.position;
        posTotal += offset;

        Vector3 colliderCenter = posTotal;

        if (enableAutoCollider)
        {
            colliderCenter = Vector3.zero;
        }

        _colliderBox.center = colliderCenter;
        // The stored size is unscaled; only the collider's size is multiplied by GetColliderScale.
        _colliderBox.size = _sizeCollider * GetColliderScale();
    }

    /// <summary>
    /// Multiplier on the built collider size; it is 1 here, and subclasses can override it.
    /// </summary>
    public virtual float GetColliderScale() 
    { 
        return 1; 
    }

    public Vector3 SizeCollider
    {
        get
        {
            return _sizeCollider;
        }
        set
        {
            // The setter applies the value without GetColliderScale and moves the centre to zero
            // on x and y, keeping z.
            _sizeCollider = value;
            if(_colliderBox)
            {
                _colliderBox.size = _sizeCollider;
                PosCollider = new Vector3(0,0,_colliderBox.center.z);
            } 
        }
    }

    public Vector3 PosCollider
    {
        get
        {
            // Returns zero when no collider exists.
            if (_colliderBox)
                return _colliderBox.center;
            else
                return Vector3.zero;
        }
        set 
        {
            if (_colliderBox)
                _colliderBox.center = value;
        }
    }

    #endregion
    #region SET_STATES

    /// <summary>
    /// Acts only when a clip exists and the pointer was out. A locked button still fires the over
    /// callback but keeps its look, and a toggled button keeps its on state.
    /// </summary>
    public virtual void RollOver()
    {
        if (_movieClip && _rollOut)
        {
            if (!isLocked)
            {
                if (!togglable || !_toggled) 
                {
                    setState(_rollOverName); 
                }             
            }

            if (_mouseOverListener && MouseOverFunction != null)
                MouseOverFunction();

            _rollOut = false;
        }
    }

    /// <summary>
    /// On and Off do nothing while the button is locked.
    /// </summary>
    public virtual void On()
    {
        if (!isLocked)
        {
            setState(_onName);
        }
    }

    /// <summary>
    /// Unlike RollOut, this applies the roll-out state even while locked, replacing the lock look.
    /// </summary>
    public virtual void RollOutNoLock()
    {
        if (_movieClip)
        {
            if (_mouseOutListener && MouseOutFunction != null)
                MouseOutFunction();

            if (!togglable || !_toggled) 
            {
                setState(_rollOutName);
            }
                

            _rollOut = true;
        }
    }

    public virtual void RollOut()
    {
        if (_movieClip)
        {
            if (_mouseOutListener && MouseOutFunction != null)
                MouseOutFunction();

            if (!isLocked)
            {
                if(!togglable || !_toggled)
                {
                    setState(_rollOutName);
                }
            }
            _rollOut = true;
        }
    }

    private  void setState(string _state)
    {
        // Any explicit state change cancels a pending click-animation restore.
        _clickAnimEndTime = -1.0f;

        if (_movieClip)
            _movieClip.SetState(_state);
    }

    public string GetState()
    {
        if (_movieClip)
            return _movieClip.CurrentStateName;

        return string.Empty;
    }

    public virtual void Off()
    {
        if (!isLocked)
        {
            setState(_offName);
        }
    }

    public void LockButton()
    {
        _locked = true;
        UpdateLockState();
    }

    public void UnlockButton()
    {
        _locked = false;
        UpdateLockState();
    }

    /// <summary>
    /// Locking shows the lock state unless it is already shown. Unlocking changes the look only
    /// when the lock state is showing, and then switches to the off state, not roll-out.
    /// </summary>
    public void UpdateLockState()
    {
        if (isLocked)
        {
            if (GetMovieClip() != null && _movieClip.CurrentStateName != _lockName)
            {
                setState(_lockName);
            }
        }
        else
        {
            if (GetMovieClip() != null && _movieClip.CurrentStateName == _lockName)
            {
                setState(_offName);
            }
        }
    }

    /// <summary>
    /// The button counts as locked if either the direct lock or the mission lock is set.
    /// </summary>
    public bool isLocked
    {
        get
        {
            if (_locked || _missionLocked)
                return true;

            return false;
        }
    }

    public string LockMission
    {
        get
        {
            return _missionState;
        }
        set
        {
            _missionState = value;
            UpdateMissionLock();
        }
    }

    /// <summary>
    /// "invisible" hides and locks the button, and "locked" locks it. Any other value clears the
    /// mission lock and reruns the check callback, which may lock the button again through the
    /// direct lock. The lock look and the visibility are then refreshed.
    /// </summary>
    protected void UpdateMissionLock()
    {
        if (_missionState == INVISIBLE)
        {
            _missionLocked = true;
            _missionVisible = false;
        }
        else
        {
            _missionVisible = true;
            if (_missionState == LOCKED_STATE)
                _missionLocked = true;
            else
            {
                _missionLocked = false;
                if (_checkStateListener && CheckStateFunction != null)
                    CheckStateFunction();
            }
                
        }

        UpdateLockState();
        UpdateVisible();
    }

    public void MouseDown()
    {
        // Ignored while locked; the validation sound plays even with no down callback.
        if (!isLocked)
        {
            if (_mouseDownListener && MouseDownFunction != null)
                MouseDownFunction();

            PlaySoundValidate();
        }
    }

    public void MouseUp()
    {
        // Acts only when a mouse-up callback exists and the button is not locked; TriggerManager
        // is told of the press before the callback runs.
        if (!isLocked)
        {            
            if (_mouseUpListener && MouseUpFunction != null)
            {
                TriggerManager.instance.OnPressed(gameObject);
                MouseUpFunction();

                // For a plain button with no click wait pending, the time from
                // Utils.GetBiggestAnimationTime decides. Above 0.2 s the roll-out state waits
                // until the animation ends (0.6 s at _timer 10 gives 10.6); otherwise it is
                // applied now.
                if (!togglable && _clickAnimEndTime < _timer)
                {
                    float time = Utils.GetBiggestAnimationTime(gameObject, 0.2f);
                    if (time > 0.2f) { _clickAnimEndTime = _timer + time; }
                    else { setState(_rollOutName); }
                }
                else if (togglable)
                {
                    // Togglable buttons flip their toggle on each release.
                    SetToggle(!_toggled);
                }
               
            }   
        }
    }

    public void MouseDrag()
    {
        // Dragging is not blocked by the lock.
        if (_mouseDragListener && MouseDragFunction != null)
        {
            MouseDragFunction();
        } 
    }
    #endregion

    #region SET_INTERACTIONS

    public UMovieClip GetMovieClip()
    {
        // Looks up the clip lazily, so this works before InitButton has run.
        if (!_movieClip && gameObject)
            _movieClip = GetComponent<UMovieClip>();

        return _movieClip;
    }

    public virtual bool Visible
    {
        get { return _intefaceVisible; }
        set
        {
            _intefaceVisible = value;
            UpdateVisible();
        }
    }

    protected void UpdateVisible()
    {
        GetMovieClip();

        // The button is shown only when both the mission flag and the interface flag are true. If
        // the clip's parent carries a UMovieClipElement, that parent is switched instead of the
        // clip's own object.
        bool visible = _missionVisible && _intefaceVisible; 

        if (_movieClip)
        {
            Transform parent = _movieClip.transform.parent;
            if (parent != null && parent.GetComponent<UMovieClipElement>() != null)
            {
                parent.gameObject.SetActive(visible);
            }
            else
            {
                _movieClip.gameObject.SetActive(visible);
            }
        }
    }

    public UMovieClip rootMovieClip
    {
        get { return _rootMovieClip; }
        set { _rootMovieClip = value; }
    }

    public GUIManager.GUI_ELEM_TYPE menu
    {
        get { return _menuBtn; }
    }

    #endregion
    #region GET_SET_PROPERTIES

    public string buttonName
    {
        get
        {
            // Read lazily from the tag of the parent's UMovieClipElement and cached as empty when
            // the parent has none; with no parent it stays null and is looked up again on each
            // read.
            if (_buttonName == null && transform.parent != null)
            {
                UMovieClipElement elem = transform.parent.GetComponent<UMovieClipElement>();
                if (elem == null)
                {
                    _buttonName = string.Empty;
                }
                else
                {
                    _buttonName = elem.tagInstance;
                }
            }
            return _buttonName;
        }

        set
        {
            _buttonName = value;
            // Also writes the name back to the tag of the parent's element when there is one.
            if (transform.parent != null)
            {
                UMovieClipElement elem = transform.parent.GetComponent<UMovieClipElement>();
                if (elem != null)
                {
                    elem.tagInstance = value;
                }
            }
        }
    }

    /// <summary>
    /// Etat du button verrouillé
    /// </summary>
    public string LockState
    {
        get { return _lockName; }
        set { _lockName = value; }
    }

    /// <summary>
    ///  etat rollOut du boutton
    /// </summary>
    public string RollOutName
    {
        get { return _rollOutName; }
        set { _rollOutName = value; }
    }

    /// <summary>
    /// etat rollOver du boutton
    /// </summary>
    public string RollOverName
    {
        get { return _rollOverName; }
        set { _rollOverName = value; }
    }

    /// <summary>
    /// etat press on du boutton
    /// </summary>
    public string OnName
    {
        get { return _onName; }
        set { _onName = value; }
    }

    /// <summary>
    /// etat par defaut du boutton
    /// </summary>
    public string OffName
    {
        get { return _offName; }
        set { _offName = value; }
    }

    public bool isOff
    {
        get
        {
            // False when no clip is set; otherwise it compares the clip's current state name.
            return _movieClip != null && _movieClip.CurrentStateName == _offName;
        }
    }
	
    public bool isOn
    {
        get
        {
            return _movieClip != null && _movieClip.CurrentStateName == _onName;
        }
    }

    #endregion
    #region TOGGLe

    /// <summary>
    /// Returns false when the button is not togglable or not toggled. Otherwise it shows the
    /// roll-out state if _rollOut is set, and the off state if not.
    /// </summary>
    public bool ToggleOff()
    {
        if (togglable && _toggled)
        {
            _toggled = false;
            setState(_rollOut ? _rollOutName : _offName);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false when the button is not togglable or is already toggled.
    /// </summary>
    public bool ToggleOn()
    {
        if (togglable && !_toggled)
        {
            _toggled = true;
            setState(_onName);
            return true;
        }
        return false;
    }

    public void SetToggle(bool _state)
    {
        // The result of the toggle call is not passed on.
        if (_state) ToggleOn();
        else ToggleOff();
    }

    public bool IsToggled()
    {
        return _toggled;
    }

    #endregion
}
