/*
 * Routes mouse and single-touch input each frame to one of a fixed set of picking-state objects,
 * one per PickingState value, which Start creates and which begin at NOTHING_PICKER. When input is
 * captured, Update hands button edges and movement straight to the current state. Otherwise, over
 * the game view and with the cursor on screen, ComputePickingState chooses a new state whenever
 * the current one allows a change, probing in priority order: GUI, disaster, camera drag, pop
 * objects, characters, objects, walls and tiles. ComputeMouseActions then forwards press, hold,
 * release, move and right-press to the active state. The collision helpers all store their hit in
 * the shared _raycastHit, and most of them read cached per-layer-mask results from RayCastManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PickingContext : MonoBehaviour 
{
	#region Members
	protected const float CIRCLE_TIME = 1.0f;
	/// <summary>
	/// Seconds a press must last before an armed press becomes a camera move in CheckCameraPicking.
	/// </summary>
	protected const float CAMERA_DELAY_TIME = 0.2f;
	protected const float CAMERA_DIST = 0.25f;
	protected const float CAMERA_DIST2 = CAMERA_DIST * CAMERA_DIST;
	/// <summary>
	/// A 0.2 cm drag expressed in inches, squared below so DetectCameraStartMove can compare
	/// squared lengths without a square root.
	/// </summary>
	protected const float CAMERA_DETECT_MOVE_THRESHOLD_INCH  = 0.2f/2.54f; // ~0.08"
	protected const float CAMERA_DETECT_MOVE_THRESHOLD_INCH_2  = CAMERA_DETECT_MOVE_THRESHOLD_INCH*CAMERA_DETECT_MOVE_THRESHOLD_INCH;
	/// <summary>
	/// Squared pixel threshold, i.e. a 5 pixel drag, used instead of the inch threshold when
	/// Screen.dpi reports 0.
	/// </summary>
	protected const float CAMERA_DETECT_MOVE_THRESHOLD_PIX_2  = 25.0f;

    /// <summary>
    /// Each value's integer is the index of its state object in _pickingStates and is cast back and
    /// forth in ChangePickingState, so STATE_COUNT must stay last to size the array.
    /// </summary>
    public enum PickingState
    {
        CHARACTER_PICKER = 0,
        STANDARD_OBJECT_PICKER,
        WALL_OBJECT_PICKER,
        TILE_PICKER,
        WALL_PICKER,
        GUI_PICKER,
        ROOM_PICKER,
        DECOR_PICKER,
        POP_OBJECT_PICKER,
        CAMERA_PICKER,
        NOTHING_PICKER,
        DISASTER_PICKER,
        INVISIBLE,
        STATE_COUNT
    };

    IPickingState _state = null;
	/// <summary>
	/// Index last passed to ChangePickingState; OnEnd runs only when a new index differs from it,
	/// and ComputeMouseActions switches on it to refresh wall and tile hits.
	/// </summary>
	int _oldStateIndex = 0;
    IPickingState[] _pickingStates = null;

	/// <summary>
	/// Shared by every collision helper; whichever helper ran last decides the hit that Hover,
	/// ActionPressed and ActionReleased receive.
	/// </summary>
	RaycastHit _raycastHit;

	/// <summary>
	/// Tile under the cursor, found in ObjectCollided and used there to filter objects that sit on
	/// tiles.
	/// </summary>
	Tile _tileCollided = null;

	/// <summary>
	/// Changed through the EditionMode property, which also pushes the flag into every state and
	/// the cursor.
	/// </summary>
	bool _editionMode = false;

	/// <summary>
	/// State index chosen by ObjectCollided or ComputeWallAndTilePicking; ComputePickingState
	/// passes it on, and Update checks it to keep a locked standard-object picker hovering.
	/// </summary>
	int _curPickingState = (int)PickingState.NOTHING_PICKER;

	int _GUICollided = 0;

	float _actionTime = 0.0f;
	bool  _circled    = false;
	Cursor _cursor = null;
	PopupManager _popupManager;

    PickingState _currentStateID = PickingState.NOTHING_PICKER;
    public PickingState currentStateID { get { return _currentStateID;}}

    /// <summary>
    /// Time and screen position of the last press; CheckCameraPicking measures hold time and drag
    /// distance from them.
    /// </summary>
    float _timePressed;
	Vector3 _firstPressedScreenPos = Vector3.zero;
	Vector3 _lastPressedScreenPos = Vector3.zero;

    /// <summary>
    /// Armed on a press that may start a camera drag, cleared on release or as soon as the camera
    /// picker takes over.
    /// </summary>
    bool _checkCameraPicking = false;
	#endregion

	#region Monobehaviour Methods

    /// <summary>
    /// While set, Update skips GUI, cursor and state selection and sends button edges and movement
    /// straight to the current state, using the last stored _raycastHit.
    /// </summary>
    bool m_isCaptured=false;

    /// <summary>
    /// World offset from the player's character at which the cursor target is shown while the
    /// character picker is locked.
    /// </summary>
    static readonly Vector3 OFFSET_TARGET = new Vector3(-2,10,0);

	void Start()
	{
		_actionTime = 0.0f;
		_editionMode = false;
		_circled    = false;

        m_isCaptured = false;
        m_isClipped = false;

        // Every PickingState value below STATE_COUNT gets its own instance below, so no slot stays
        // null; EditionMode iterates the array and relies on that.
        _pickingStates = new IPickingState[(int)PickingState.STATE_COUNT];

        _pickingStates[(int)PickingState.CHARACTER_PICKER] = new CharacterPicking();
        _pickingStates[(int)PickingState.STANDARD_OBJECT_PICKER] = new StandardObjectPicking();
        _pickingStates[(int)PickingState.WALL_OBJECT_PICKER] = new WallObjectPicking();
        _pickingStates[(int)PickingState.TILE_PICKER] = new TilePicking();
        _pickingStates[(int)PickingState.WALL_PICKER] = new WallPicking();
        _pickingStates[(int)PickingState.GUI_PICKER] = new GUIPicking();
        _pickingStates[(int)PickingState.ROOM_PICKER] = new RoomPicking();
        _pickingStates[(int)PickingState.POP_OBJECT_PICKER] = new PopObjectPicking();
        _pickingStates[(int)PickingState.CAMERA_PICKER] = new CameraPicking();
        _pickingStates[(int)PickingState.NOTHING_PICKER] = new NothingPicking();
        _pickingStates[(int)PickingState.DISASTER_PICKER] = new DisasterPicking();
        _pickingStates[(int)PickingState.INVISIBLE] = new InvisiblePicking();

        _pickingStates[(int)PickingState.DECOR_PICKER] = new DecorPicking();

		// NOTHING_PICKER is made current directly, without ChangePickingState, so no OnEnter runs
		// for it here.
		_currentStateID = PickingState.NOTHING_PICKER;
		_state = _pickingStates[(int)PickingState.NOTHING_PICKER];

		_cursor = Cursor.Instance;

		_popupManager = PopupManager.instance;
	}

	void Update()
	{
        // && binds tighter than ||, so this returns when no state exists yet, or when decor mode
        // exists and is saving.
        if (_state == null || GUIDecorMode.instance != null && GUIDecorMode.instance.isSaving)
			return;

        // Captured input reaches the current state even off screen or over GUI; the move branch
        // runs only on frames without a press or release edge.
        if (m_isCaptured)
        {
            if (MouseLButtonDown())
            {
                _state.ActionPressed(_raycastHit);
            }
            else if (MouseLButtonUp())
            {
                _state.ActionReleased(_raycastHit);
            }
            else
            {
                _state.MouseMoving(GetMouseRay());
            }
            return;
        }

		// if we are over a GUI element, don't do scrolling
        if (Main.isMouseOverGUI())
            return;

		// Off screen, the camera picker is ended directly so a drag stops, while the current state
		// stays as it is.
		if( _cursor == null || !_cursor.isMouseOnScreen )
		{
            _pickingStates[(int)PickingState.CAMERA_PICKER].OnEnd();
			return;
		}

		Ray mouseRay = GetMouseRay();

		// zoom on object
        _state.UpdateZoom(380.0f / Camera.main.orthographicSize);

        // A state that refuses change is locked, and only the character and object pickers get
        // hover updates below.
        if (_state.CanChange())
        {
            ComputePickingState(mouseRay);
        }
        else if (_state == _pickingStates[(int)PickingState.CHARACTER_PICKER])
        {
            Cursor.Instance.ShowTarget(Main.Instance.Player.perfectMan.worldPosition + OFFSET_TARGET);
            Vector3 targetPos = Camera.main.WorldToScreenPoint(Main.Instance.Player.perfectMan.worldPosition);
            Ray targetRay = Camera.main.ScreenPointToRay(targetPos);
            RaycastHit hit;
            int typePicking;
            if (GetObjectHitFromRay(targetRay, out hit, out typePicking))
                _state.Hover(hit);
            else
                _state.NoHover();
        }
        else if (_state == _pickingStates[(int)PickingState.WALL_OBJECT_PICKER] || _state == _pickingStates[(int)PickingState.STANDARD_OBJECT_PICKER])
		{
			if (!_state.CanChange ())
            {
                if (ObjectCollided(mouseRay) && _curPickingState == (int)PickingState.STANDARD_OBJECT_PICKER)
                    _state.Hover(_raycastHit);
                else if (_state == _pickingStates[(int)PickingState.STANDARD_OBJECT_PICKER])
                    _state.OnEnd();
			}
		}

		// then computing actions
		ComputeMouseActions(mouseRay);
	}

    #endregion
    /// <summary>
    /// While captured, Update routes input straight to the current state; releaseCapture returns to
    /// normal picking.
    /// </summary>
    public void setCapture()
    {
        m_isCaptured = true;
    }

    public void releaseCapture()
    {
        m_isCaptured = false;
    }

    #region clip

    private bool m_isClipped = false;

    public void EnableClip(bool _enable)
    {
        m_isClipped = _enable;
    }

    public bool IsClipEnable()
    {
        return m_isClipped;
    }

    /// <summary>
    /// Returns true only when clipping is enabled and the point lies inside the pixel rectangle of
    /// the camera on the object named MaskCamera, looked up by name on each call.
    /// </summary>
    public bool IsPointClip(Vector2 _point)
    {
        if (!m_isClipped)
        {
            return false;
        }

        Camera mask_cam = GameObject.Find("MaskCamera").camera;
        if (mask_cam == null)
        {
            return false;
        }

        return mask_cam.pixelRect.Contains(_point);
    }

    #endregion
    #region PickingStateManagement
    
	/// <summary>
	/// Checks run in a fixed priority order and the first match wins; because each probe overwrites
	/// _raycastHit, the Hover call at the end receives the hit of the last probe that ran, e.g. the
	/// empty hit of a failed wall or tile probe when NOTHING_PICKER is chosen.
	/// </summary>
	public void ComputePickingState (Ray mouseRay)
	{
		// if collided by GUI
		if (GUICollided ())
		{
            _cursor.SetRegularCursor();
            ChangePickingState((int)PickingState.GUI_PICKER);
		}
		else if(!_popupManager.IsPopupShown)
		{
            // In case of disaster
            if (DisasterManager.instance.isDisaster)
			{
                // Before a disaster reaches its PLAY state, picking is suspended: NOTHING_PICKER
                // while the game is paused, INVISIBLE otherwise.
                if(DisasterManager.instance.currentDisaster.state < Disaster.DISASTER_STATE.PLAY)
                {
                    if(Main.Instance.isGamePaused)
                        ChangePickingState((int)PickingState.NOTHING_PICKER);
                    else
                        ChangePickingState((int)PickingState.INVISIBLE);
                }
                else
                {
				    // Once the disaster plays, its own hit test runs first and all input goes to
				    // the disaster picker.
				    DisasterPicking.DisasterCollided(mouseRay);
				    ChangePickingState((int)PickingState.DISASTER_PICKER);
                }
			}
            else
			{
                // Camera drag is tested before any object, so a press that began over an object
                // still becomes a camera move once CheckCameraPicking fires; clearing the flag
                // makes it fire once per press.
                if (CheckCameraPicking())
            	{
                    // In case of camera move
                    _checkCameraPicking = false;
                    ChangePickingState((int)PickingState.CAMERA_PICKER);
                }
                else if (PopObjectCollided(mouseRay))
				{
					// if collided by a PopObject, this pop object is given to PopObjectPicking state
					ChangePickingState((int)PickingState.POP_OBJECT_PICKER);
				}
				else if(!Main.Instance.IsFriendPlace && CharacterCollided(mouseRay))
				{
					ChangePickingState((int)PickingState.CHARACTER_PICKER);
				}
				else if (ObjectCollided (mouseRay))
				{
					//object is not locked by character and we are over an object => standard is given
					if(IsSelectedObjectUsedByPM())
					{
						ChangePickingState((int)PickingState.CHARACTER_PICKER);
					}
					else
					{
                        // _curPickingState was just set by ObjectCollided; in decor mode it can be
                        // NOTHING_PICKER for a non-decor object.
                        ChangePickingState(_curPickingState);
					}
				}
                // Else if not over a character or an object, has we are over a tile or a wall ?
				else if(!Main.Instance.IsFriendPlace && ComputeWallAndTilePicking(mouseRay))
				{
                    // ComputeWallAndTilePicking already switched to this state; calling again with
                    // the same index skips OnEnd but runs OnEnter a second time.
                    ChangePickingState(_curPickingState);
				}
				else
				{
                    ChangePickingState((int)PickingState.NOTHING_PICKER);
				}
			}
		}
		else
		{
            ChangePickingState((int)PickingState.NOTHING_PICKER);
		}
		// computes states infos
		_state.Hover(_raycastHit);
	}

	/// <summary>
	/// Edition mode tries walls before tiles, otherwise tiles come first; it switches the state
	/// itself and returns true when either was hit, leaving _curPickingState at NOTHING_PICKER on a
	/// miss.
	/// </summary>
	bool ComputeWallAndTilePicking(Ray mouseRay)
	{
        _curPickingState = (int)PickingState.NOTHING_PICKER;
		if (_editionMode)
		{
			if (WallCollided (mouseRay))
			{
                ChangePickingState((int)PickingState.WALL_PICKER);
                _curPickingState = (int)PickingState.WALL_PICKER;
			}
			else if (TileCollided (mouseRay))
			{
                ChangePickingState((int)PickingState.TILE_PICKER);
                _curPickingState = (int)PickingState.TILE_PICKER;
			}
		}
		else
		{
			if (TileCollided (mouseRay))
			{
                ChangePickingState((int)PickingState.TILE_PICKER);
                _curPickingState = (int)PickingState.TILE_PICKER;
			}
			else if (WallCollided (mouseRay))
			{
                ChangePickingState((int)PickingState.WALL_PICKER);
                _curPickingState = (int)PickingState.WALL_PICKER;
			}
		}

		return _curPickingState != (int)PickingState.NOTHING_PICKER;
	}

	/// <summary>
	/// The index must lie between 0 and STATE_COUNT-1 or the array access throws; OnEnter runs on
	/// every call, including when the same state is reselected each frame.
	/// </summary>
	public void ChangePickingState(int index)
    {
        if (_oldStateIndex != index)
        {
            _state.OnEnd();
        }
        
        _currentStateID = (PickingState)index;
        _state = _pickingStates[index];
        _state.OnEnter();
        _oldStateIndex = index;
    }

    #endregion

	#region Computes Hover and Clicked
    
    /// <summary>
    /// For wall and tile states the hit is refreshed first, so a locked wall or tile state still
    /// gets the current wall or tile hit in ActionPressed and ActionReleased.
    /// </summary>
    protected void ComputeMouseActions(Ray mouseRay)
    {
        switch (_oldStateIndex)
        {
            case (int)PickingState.WALL_PICKER:
                WallCollided(mouseRay);
                break;
            case (int)PickingState.TILE_PICKER:
                TileCollided(mouseRay);
                break;
        }

        // With the choice circle open, a release outside GUI ends the state and closes the circle,
        // unless the state is an object, wall-object or decor picker whose picked object is the
        // circle's selected element.
        if (MouseLButtonUp())
        {
            _circled = false;
            if (_cursor.IsCircleShow && !(_state is GUIPicking))
            {
                if (!(_state is StandardObjectPicking) || (_state is StandardObjectPicking) && (_state as StandardObjectPicking).pickedObject != _cursor.elemSelected)
                {
                    if (!(_state is WallObjectPicking) || (_state is WallObjectPicking) && (_state as WallObjectPicking).pickedObject != _cursor.elemSelected)
                    {
                        if (!(_state is DecorPicking) || (_state is DecorPicking) && (_state as DecorPicking).pickedObject != _cursor.elemSelected)
                        {
                            _state.OnEnd();
                            _cursor.CloseChoiceCircle();
                        }
                    }
                }
            }
        }

        if (MouseLButtonDown())
        {
            _timePressed = Time.time;
            _firstPressedScreenPos = _cursor.GetScreenPosition();
            _lastPressedScreenPos = Vector3.zero;

            // Same test as for release: with the circle open for some other element, the press is
            // swallowed here and reaches neither the state nor the camera check.
            if (_cursor.IsCircleShow && !(_state is GUIPicking))
            {
                if (!(_state is StandardObjectPicking) || (_state is StandardObjectPicking) && (_state as StandardObjectPicking).pickedObject != _cursor.elemSelected)
                {
                    if (!(_state is WallObjectPicking) || (_state is WallObjectPicking) && (_state as WallObjectPicking).pickedObject != _cursor.elemSelected)
                    {
                        if (!(_state is DecorPicking) || (_state is DecorPicking) && (_state as DecorPicking).pickedObject != _cursor.elemSelected)
                        {
                            return;
                        }
                    }
                }
            }

            // check if we should start Camera change
            if (!_popupManager.IsPopupShown && currentStateID != PickingState.GUI_PICKER && _state != null && _state.CanChange())
            {
                // and only if no Disaster is present
                if (DisasterPicking.GetDisasterObjectList().Count == 0)
                    _checkCameraPicking = true;
                else
                    _checkCameraPicking = false;
            }
            else
            {
                _checkCameraPicking = false;
            }

            // Press Left Action
            _state.ActionPressed(_raycastHit);

            // reset camera speed
            CameraBehaviour cb = Camera.main.GetComponent<CameraBehaviour>();
            if (cb != null)
            {
                cb.ResetSpeed();
            }
            //zoom on object
            _state.UpdateZoom(380.0f / Camera.main.orthographicSize);
        }
        else if (MouseLButtonPressed())
        {
            // Held frames pass RayCastManager's raw game ray, without the state's MouseRayOffset
            // that GetMouseRay adds.
            _state.ActionHeld(RayCastManager.Instance.GameMouseRay);
        }
        else if (MouseLButtonUp())
        {
            // stop considering a camera move
            _checkCameraPicking = false;
            _state.ActionReleased(_raycastHit);

            //zoom on object
            _state.UpdateZoom(380.0f / Camera.main.orthographicSize);
        }

        // Movement is reported every frame, including frames with a press or release.
        _state.MouseMoving(mouseRay);
        // Only the right-button press edge is forwarded; hold and release are not.
        if (MouseRButtonDown())
        {
            _state.SecondActionPressed();
        }
    }

    #endregion

    #region Mouse Left Button status

    /// <summary>
    /// Exactly one touch takes precedence over the Action button; with no touches, or two or more,
    /// the button decides. A Moved or Stationary touch counts as held.
    /// </summary>
    protected bool MouseLButtonPressed()
    {
        if (Input.touchCount == 1)
        {
            Touch t = Input.GetTouch(0);
            return (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary);
        }
        else if(Input.GetButton("Action") == true)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A single touch counts as down only in its Began phase.
    /// </summary>
    protected bool MouseLButtonDown()
    {
        if (Input.touchCount == 1)
        {
            Touch t = Input.GetTouch(0);
            return (t.phase == TouchPhase.Began);
        }
        else if(Input.GetButtonDown ("Action") == true)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the Ended touch phase counts as release, so a Canceled touch never produces one.
    /// </summary>
    protected bool MouseLButtonUp()
    {
        if (Input.touchCount == 1)
        {
            Touch t = Input.GetTouch(0);
            return (t.phase == TouchPhase.Ended);
        }
        else if(Input.GetButtonUp ("Action") == true)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region Mouse Right Button status
    /// <summary>
    /// The right-button helpers read the Second_action button only; touch input has no equivalent
    /// here.
    /// </summary>
    protected bool MouseRButtonPressed()
    {
        if (Input.GetButton("Second_action") == true)
        {
            return true;
        }
        return false;
    }

    protected bool MouseRButtonDown()
    {
        if (Input.GetButtonDown("Second_action") == true)
        {
            return true;
        }
        return false;
    }

    protected bool MouseRButtonUp()
    {
        if (Input.GetButtonUp("Second_action") == true)
        {
            return true;
        }
        return false;
    }
    #endregion

	#region CaracterPicking
	/// <summary>
	/// Probes layer 13, then looks for a Character on the hit collider's parent. The result is a
	/// second raycast from that character's own camera, through the viewport point given by the
	/// hit's texture coordinate, into layer 15 within 10 units. The character is handed to the
	/// character picker even when that second cast misses.
	/// </summary>
	bool CharacterCollided(Ray mouseRay)
	{
		bool result = false;
        if (RayCastManager.Instance.GetGameRayCastHit(1 << 13, out _raycastHit))
        {
            Character character = _raycastHit.collider.transform.parent.GetComponent<Character>();
            if (character != null)
            {
                Camera cam = character.CameraGame;
                RaycastHit headHit;

                result = Physics.Raycast(cam.ViewportPointToRay(_raycastHit.textureCoord), out headHit, 10.0f, 1 << 15);
                (_pickingStates[(int)PickingState.CHARACTER_PICKER] as CharacterPicking).PerfectMan = character;
            }
        }
		return result;
	}
	#endregion

	#region WallPicking
	/// <summary>
	/// Layer 10 probe on RayCastManager's cached game ray.
	/// </summary>
	bool WallCollided(Ray mouseRay)
	{
		bool result = false;

        if (RayCastManager.Instance.GetGameRayCastHit(1 << 10, out _raycastHit))
		{
			result = true;
		}
		return result;
	}
	#endregion

	#region GUIPicking
	/// <summary>
	/// Probes layers 11 and 18 with the GUI ray; without Main, the GUI camera or Main's cursor it
	/// reports no GUI hit.
	/// </summary>
	private bool GUICollided ()
	{
		bool result = false;
		if(Main.Instance==null || GUIManager.Instance.GUICamera == null || Main.Instance.cursor == null)
		{
			result = false;
		}
		else if (RayCastManager.Instance.GetGUIRayCastHit((1 << 11) | (1 << 18), out _raycastHit))
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}
    #endregion
    #region PopObjectPicking

	/// <summary>
	/// Layer 16 probe on RayCastManager's cached game ray.
	/// </summary>
	bool PopObjectCollided(Ray mouseRay)
	{
		bool result = false;
        if (RayCastManager.Instance.GetGameRayCastHit(1 << 16, out _raycastHit))
		{
			result = true;
		}
		return result;
	}

    #endregion
	#region ObjectPicking
	/// <summary>
	/// Unlike the cached probes, this casts the passed ray through every layer-9 collider and then
	/// picks one element from those hits.
	/// </summary>
	private bool ObjectCollided (Ray mouseRay)
	{
        RaycastHit[] lHitList = Physics.RaycastAll(mouseRay, 110000.0f, 1 << 9); 
		
		if (lHitList.Length > 0)
		{
            int lNbHit = lHitList.Length;
			
			//computes nearest
			{
				bool lTest;
				RaycastHit lHit;
                // Tile under the cursor on layer 8; when no tile is hit, every qualifying object
                // is kept.
                lTest = RayCastManager.Instance.GetGameRayCastHit(1 << 8, out lHit);
				if (lTest)
				{
					_tileCollided = Main.Instance.getTileFromWorldPosition(lHit.point);
				}

                List<RaycastHit> lHitCompleteList = new List<RaycastHit>();

                for (int lIndex = 0; lIndex < lNbHit; lIndex++)
				{
                    Rooter lRooter = lHitList[lIndex].collider.GetComponent<Rooter>();
					if (lRooter != null && lRooter.rootElement != null)
					{
                        // Only outside, standard and container objects, and exact WallObject
                        // instances, are candidates.
                        if ((lRooter.rootElement as global::EditableObject) is OutsideObject || (lRooter.rootElement as global::EditableObject) is StandardObject || (lRooter.rootElement as global::EditableObject) is ContainerObject || (lRooter.rootElement as global::EditableObject).GetType() == typeof(WallObject))
                        {
                            // During a disaster, disaster items are left out so they cannot be
                            // picked as ordinary objects.
                            if (DisasterManager.instance.isDisaster && lRooter.rootElement.itemModel != null && lRooter.rootElement.itemModel.itemTypeId == (uint)ItemModel.ItemType.DISASTER)
                            {
                                continue;
                            }

                            // An object with an idPosOnOject other than -1, or any object when no
                            // tile was hit, is kept; otherwise it is kept only when the tile's x
                            // and y are below its position plus its width and height respectively.
                            if (lTest == false || (lRooter.rootElement as global::EditableObject).ElemModel.idPosOnOject != -1) // not on object pos, one can put any where above a tile
							{
								lHitCompleteList.Add(lHitList[lIndex]);
							}
							else if (_tileCollided.position.x < lRooter.rootElement.position.x + lRooter.rootElement.width)
							{
								if (_tileCollided.position.y < lRooter.rootElement.position.y + lRooter.rootElement.height)
								{
									lHitCompleteList.Add(lHitList[lIndex]);
								}
							}
						}
					}
				}

                // In edition mode, objects that can support others take precedence, but only when
                // at least one of them was hit.
                if (_editionMode)
                {
                    List<RaycastHit> lHitCompleteList2 = lHitCompleteList.FindAll(ray =>
                    {
                                    bool lres = false;
                                    Rooter lRooter = ray.collider.GetComponent<Rooter>();
                                    if(lRooter != null && lRooter.rootElement.itemModel.canSupport)
                                    {
                                        lres = true;
                                    }
                                    return lres;
                     });

                    if (lHitCompleteList2.Count > 0)
                    {
                        lHitCompleteList = lHitCompleteList2;
                    }
                }
    
                //we pick the closest one
                float lLastDist = float.MaxValue;
                // Cleared so that, if every candidate is skipped below, the method returns false
                // with an empty hit and NOTHING_PICKER.
                _raycastHit = new RaycastHit();
                _curPickingState = (int)PickingState.NOTHING_PICKER;
                // The winner is the hit nearest to its own element's world position, not the
                // nearest along the ray; with hits 0.3 and 0.8 units from their elements'
                // positions, the 0.3 one wins.
                foreach (RaycastHit lHit2 in lHitCompleteList)
                { 
                    Rooter elemHit = lHit2.collider.GetComponent<Rooter>(); 
                
                    //not picked, l'annonce par exemple
                    if (elemHit.rootElement.itemModel.itemTypeId == (uint)ItemModel.ItemType.POPOBJECT_TYPE) continue;
                    // In a friend's place only waste can be picked.
                    if(Main.Instance.IsFriendPlace && !elemHit.rootElement.IsWaste()) continue;

                    float lDist = Vector3.Distance(lHit2.point, elemHit.rootElement.worldPosition);
                    
                    if (lDist < lLastDist)
                    {
                        lLastDist = lDist;
                        // In decor mode only decor items choose a picker; a closer non-decor item
                        // still takes _raycastHit but sets NOTHING_PICKER.
                        if (Main.Instance.IsDecorMode)
                        {
                            if (elemHit.rootElement.itemModel.itemTypeId == (uint)ItemModel.ItemType.DECOR)
                            {
                                _curPickingState = (int)PickingState.DECOR_PICKER;
                            }
                            else
                            {
                                _curPickingState = (int)PickingState.NOTHING_PICKER;
                            }
                        }
                        else if (elemHit.rootElement.itemModel.itemTypeId == (uint)ItemModel.ItemType.WALL_DECORATION || elemHit.rootElement.itemModel.itemTypeId == (uint)ItemModel.ItemType.DISASTER 
                        || elemHit.rootElement.itemModel.itemTypeId == (uint)ItemModel.ItemType.WASTE_WALL || elemHit.rootElement.itemModel.itemTypeId == (uint)ItemModel.ItemType.WALL_OBJECT_TYPE)
                        {
                            _curPickingState = (int)PickingState.WALL_OBJECT_PICKER;
                        }
                        else
                        {
                            _curPickingState = (int)PickingState.STANDARD_OBJECT_PICKER;
                        }
                        _raycastHit = lHit2;
                    }
                } 
			}
			return _raycastHit.collider != null;
		}
		return false;
	}
	
    /// <summary>
    /// Unlike ObjectCollided, this skips elements whose idPosOnOject is -1 and compares squared
    /// distances from hit point to element position. A later hit wins a tie, because only a
    /// strictly larger distance is skipped.
    /// </summary>
    bool GetObjectHitFromRay(Ray ray, out RaycastHit objectHit, out int typePicker)
    {
        objectHit = new RaycastHit();
        typePicker = (int)PickingState.STANDARD_OBJECT_PICKER;
        RaycastHit[] lHitList = Physics.RaycastAll(ray, 110000.0f, 1 << 9);

        if (lHitList.Length == 0)
        {
            return false;
        }

        // computes nearest
        bool isHit = false;
        float lastDist = float.MaxValue;
        for (int lIndex = 0; lIndex < lHitList.Length; lIndex++)
        {
            Rooter elemHit = lHitList[lIndex].collider.GetComponent<Rooter>();
            if(elemHit == null || elemHit.rootElement == null) continue;
            
            if(elemHit.rootElement.itemModel.itemTypeId == (uint)ItemModel.ItemType.POPOBJECT_TYPE)
                continue;

            if ((elemHit.rootElement as global::EditableObject) is OutsideObject || (elemHit.rootElement as global::EditableObject) is StandardObject 
                || (elemHit.rootElement as global::EditableObject) is ContainerObject || (elemHit.rootElement as global::EditableObject).GetType() == typeof(WallObject))
            {
                if (elemHit.rootElement.ElemModel.idPosOnOject == -1)
                    continue;

                Vector3 vec = (lHitList[lIndex].point - elemHit.rootElement.worldPosition);
                float dist = vec.sqrMagnitude;
                if (dist > lastDist)
                    continue;

                lastDist = dist;
                // IsWallObject decides between the wall-object and standard pickers here, instead
                // of the item-type list used in ObjectCollided.
                if (elemHit.rootElement.itemModel.IsWallObject())
                    typePicker = (int)PickingState.WALL_OBJECT_PICKER;
                else
                    typePicker = (int)PickingState.STANDARD_OBJECT_PICKER;
                objectHit = lHitList[lIndex];
                isHit = true;
            }
        }
        return isHit;
    }
	#endregion

	#region TilePicking
	/// <summary>
	/// Layer 8 probe on RayCastManager's cached game ray.
	/// </summary>
	bool TileCollided(Ray mouseRay)
	{
		bool result = false;
        if (RayCastManager.Instance.GetGameRayCastHit(1 << 8, out _raycastHit))
		{
			result = true;
		}
		return result;
	}
	#endregion
	#region EditionMode
	/// <summary>
	/// Setting pushes the flag into every state and the cursor, so Start must already have built
	/// the array and fetched the cursor.
	/// </summary>
	public bool EditionMode
	{
		get{return _editionMode;}
		set 
		{
			_editionMode = value;
			foreach (IPickingState ip in _pickingStates)
			{
				ip.SetEditionMode(_editionMode);
			}
			_cursor.SetEditionMode(_editionMode);
		}
	}
    #endregion
    #region DragAndDrop
    ///<summary>
    ///Come to the right state according to the item model and allow to drag and drop the object
    ///</summary>
    public void DragAndDropElement(MonoBehaviour element, ItemModel item)
    {
        // Cursor position projected through the GUI camera; only the wall-object and standard
        // branches use it.
        Vector3 worldPos = GUIManager.Instance.GUICamera.ScreenToWorldPoint(_cursor.GetScreenPosition());
        switch ((ItemModel.ItemType)item.itemTypeId)
        {
            case ItemModel.ItemType.WALL_TYPE:
                ChangePickingState((int)PickingState.WALL_PICKER);
                (_pickingStates[(int)PickingState.WALL_PICKER] as WallPicking).editedObject = element as ObjectPreview;
                break;
            case ItemModel.ItemType.GROUND_TYPE:
                ChangePickingState((int)PickingState.TILE_PICKER);
                (_pickingStates[(int)PickingState.TILE_PICKER] as TilePicking).editedObject = element as ObjectPreview;
                break;
            case ItemModel.ItemType.ROOM:
                // Room placement forces the zoom level to 800 and locks zooming.
                CameraBehaviour cam = Main.Instance.mainCamera.GetComponent<CameraBehaviour>();
                cam.forceZoomLevel(800.0f);
                cam.LockZoom = true;
                ChangePickingState((int)PickingState.ROOM_PICKER);
                (_pickingStates[(int)PickingState.ROOM_PICKER] as RoomPicking).EditedRoom = element as RoomEdition;
                break;
            case ItemModel.ItemType.DECOR:
                ChangePickingState((int)PickingState.DECOR_PICKER);
                (_pickingStates[(int)PickingState.DECOR_PICKER] as DecorPicking).editedObject = element;
                break;
            default:
                // Wall items and other objects jump to the cursor's x and y at once, keeping their
                // own z.
                if(item.wallObject || item.wallDecoration)
                {
                    ChangePickingState((int)PickingState.WALL_OBJECT_PICKER);
                    (_pickingStates[(int)PickingState.WALL_OBJECT_PICKER] as WallObjectPicking).editedObject = element as WallObject;
                    (element as EditableObject).setEditionMode(true);
                    worldPos.z = (element as EditableObject).worldPosition.z;
                    (element as EditableObject).worldPosition = worldPos;
                }
                else
                {
                    ChangePickingState((int)PickingState.STANDARD_OBJECT_PICKER);
                    (_pickingStates[(int)PickingState.STANDARD_OBJECT_PICKER] as StandardObjectPicking).editedObject = element as StandardObject;
                    
                    (element as EditableObject).setEditionMode(true);
                    worldPos.z = (element as EditableObject).worldPosition.z;
                    (element as EditableObject).worldPosition = worldPos;
                }
                break;
        }
        // Every drag ends in edition mode, for all states and the cursor.
        EditionMode = true;
    }
	#endregion

	#region DecorMode
    /// <summary>
    /// The getter tolerates an unbuilt array and returns false; the setter expects Start to have
    /// run.
    /// </summary>
    public bool ReplaceMode
    {
        get
        {
            if (_pickingStates != null && _pickingStates.Length > (int)PickingState.DECOR_PICKER
                && _pickingStates[(int)PickingState.DECOR_PICKER] != null)
            {
                return (_pickingStates[(int)PickingState.DECOR_PICKER] as DecorPicking).ReplaceMode;
            }

            return false;
        }
        set
        {
            (_pickingStates[(int)PickingState.DECOR_PICKER] as DecorPicking).ReplaceMode = value;
        }
    }
	#endregion

    public bool IsHoldingObject()
    {
        if (_state != null)
            return _state.IsHoldingObject();
        return false;
    }

    #region camera picking

    /// <summary>
    /// Fires only for an armed press that has lasted more than CAMERA_DELAY_TIME, or whose cursor
    /// has moved past DetectCameraStartMove's threshold from the pressed position.
    /// </summary>
    private bool CheckCameraPicking()
    {
        if (_checkCameraPicking)
        {
            // Picking Camera start only after some time
            if (Time.time - _timePressed > CAMERA_DELAY_TIME)
            {
                return true;
            }

            // of if we are getting more than a given distance
            Vector3 v = _firstPressedScreenPos - _cursor.GetScreenPosition();
            if(DetectCameraStartMove(v.sqrMagnitude))
            {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Takes a squared pixel distance; dividing by dpi squared gives squared inches. At 160 dpi a
	/// 20 pixel move is 0.125 in, or 0.0156 squared, above the 0.0062 threshold; 10 pixels gives
	/// 0.0039 and starts no move.
	/// </summary>
	protected bool DetectCameraStartMove(float fPixPow2)
	{
		float dpi = Screen.dpi;
		if(dpi == 0.0f)
		{
			// no dpi value: use pixel threshold
			return fPixPow2 > CAMERA_DETECT_MOVE_THRESHOLD_PIX_2;
		}

		float inchPow2 = fPixPow2 / (dpi*dpi);
		return inchPow2 > CAMERA_DETECT_MOVE_THRESHOLD_INCH_2;
	}

	#endregion

	#region Is locked by a character
	/// <summary>
	/// True only outside a friend's place, when the stored hit belongs to a StandardObject and the
	/// player's character is running an activity whose interaction element is that object.
	/// </summary>
	private bool IsSelectedObjectUsedByPM()
	{
		if(Main.Instance.IsFriendPlace)
			return false;
        
        if (_raycastHit.collider == null)
		{
			return false;
		}

		Rooter rooter = _raycastHit.collider.GetComponent<Rooter>();
		if(rooter == null)
		{
			return false;
		}
		
		StandardObject stdObject = rooter.rootElement as StandardObject;
		if(stdObject == null)
		{
			return false;
		}
		if(Main.Instance.myPerfectMan == null || Main.Instance.myPerfectMan.activityController == null || Main.Instance.myPerfectMan.activityController.currentActivity == null || Main.Instance.myPerfectMan.activityController.currentActivity.elemForInteraction == null || 
		   !Main.Instance.myPerfectMan.activityController.isActivityRunning )
		{
			return false;
		}
		return (Main.Instance.myPerfectMan.activityController.currentActivity.elemForInteraction == stdObject);
	}
	#endregion
    #region Mouse Ray
    /// <summary>
    /// Adds the current state's MouseRayOffset to the origin of RayCastManager's game ray; the
    /// cached layer probes still use the unshifted ray.
    /// </summary>
    protected Ray GetMouseRay()
    {
        Ray ray = RayCastManager.Instance.GameMouseRay;
        if (_state != null)
        {
            ray.origin += _state.MouseRayOffset;
        }
        return ray;
    }
    #endregion
}
