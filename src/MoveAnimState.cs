/*
 * Walks a character along a path of ground elements, one waypoint at a time. SetParams accepts or
 * builds the path, keeps it in _startMovingPath and hands the loop-tag and end callbacks to the
 * base state. Update waits until the base marks the state initialized, then calls StartMoving.
 * From then on, UpdateMove turns the model toward the next waypoint, translates it, moves it
 * between rooms and opens the connecting door. Every 0.2 seconds of game time the character's
 * quarter is re-derived from its world position, and reaching the last useful waypoint leads to
 * AskEnd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MoveAnimState : AnimState, IAnimationState
{
	#region public static function		
	
	#endregion	
	
	#region public fields
	#endregion
	
	#region private static functions	
	#endregion

    #region private fields

    /// <summary>
    /// Set by lookAtGround and cleared in UpdateMove once _targetAngle has been consumed down to
    /// exactly zero.
    /// </summary>
    bool _isRotating = false;
    bool _isMoving = false;
    /// <summary>
    /// World units per second; OnMoveLoopTag replaces it with the configured speed for the chosen
    /// request, keeping 100 when that speed is zero or negative.
    /// </summary>
    float _walkSpeed = 100f;

    bool _locked = false;
    /// <summary>
    /// Stays false until StartMoving accepts a path of at least two elements; while false, Update
    /// only retries StartMoving.
    /// </summary>
    bool _isStartMoving = false;
    List<GroundElement> _startMovingPath = null;

    /// <summary>
    /// Accumulates game time so the quarter lookup in Update runs every 0.2 seconds instead of
    /// every frame.
    /// </summary>
    float _moveTimer = 0f;

    Quarter _currentQuarter = null;
    Tile _currentTile = null;
    GroundElement _targetGround = null;
    GroundTarget _GroundTarget = null;

    /// <summary>
    /// Element 0 is the starting ground, so walking starts at index 1.
    /// </summary>
    IList _listPath = null;

    /// <summary>
    /// Index in _listPath of the waypoint currently walked toward.
    /// </summary>
    int _currentPlace = 0;

    public bool isInHurry = false;
    /// <summary>
    /// Signed rotation still to apply; lookAtGround adds to it, so an unfinished turn carries over
    /// into the next one.
    /// </summary>
    float _targetAngle = 0f;
    Vector3 _targetPosition = Vector3.zero;
    /// <summary>
    /// Unit direction toward _targetPosition with z forced to zero.
    /// </summary>
    Vector3 _direction = Vector3.zero;

    /// <summary>
    /// Door opened while crossing into another room; it is closed again by the next MoveToGround or
    /// by OnMoveEndTag.
    /// </summary>
    WallObject _lastDoorUsed = null;

	/// <summary>
	/// Boolean used to watch if we need to re-update character position because he's no more in position
	/// (Or that is the hypothesis)
	/// </summary>
	bool _mustUpdatePos = false;
    #endregion
    #region public functions
    public GroundElement getTargetGround()
    {
        return _targetGround;
    }
	
	/// <summary>
	/// Called when destroyed state : overrided to disable debug path
	/// </summary>
	public override void OnDestroy() {
		EnableDebugPath(false);
		base.OnDestroy();
	}
	
	#endregion
	
	/// <summary>
	/// State type id 1, where stand uses 0 and preview uses 4.
	/// </summary>
	public override int GetStateType() { return 1;}

    void Awake()
    {
        _initilized = false;
        _isRotating = _isMoving = false;
        _perfectMan = gameObject.GetComponent<Character>(); ;

    }
    // Use this for initialization
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {

        // StartMoving either sets _isStartMoving or calls AskEnd, so this retry happens at most
        // once after initialization.
        if (!_isStartMoving) {
        	if(_initilized) {
        		StartMoving(_startMovingPath);
			}
			return;
		}
		
        // All timers advance by Main's gameDeltaTime, the same step used for rotation and
        // translation.
        _timer += Main.Instance.gameDeltaTime;
        _moveTimer += Main.Instance.gameDeltaTime;
        _lastAnimDuration += Main.Instance.gameDeltaTime;

		if(_moveTimer > 0.2f) {
      		// The tile is kept only when the quarter's tile is walkable, otherwise it is null;
      		// UpdateMove compares both against the target.
      		_currentQuarter = Utils.getQuarterFromWorldPositionAndPath(_perfectMan.worldPosition, _listPath);
	        if (_currentQuarter != null && _currentQuarter.tileRelated.walkable)
	        {
	            _currentTile = _currentQuarter.tileRelated;
	        }
	        else
	        {
	            _currentTile = null;
	        }
	        
	        if(_currentQuarter != null && !_currentQuarter.walkable) {
        		_currentQuarter.CalculateOccupancy();
			}

			// The quarter is synced to the current position, so no position update is pending
			// until the next translation.
			_perfectMan.SetOnQuarter(_currentQuarter, false);
			_mustUpdatePos = false;
		    _moveTimer = 0f;
		}
		
        UpdateMove();

    }

    private void UpdateMove()
    {
        // When the next waypoint belongs to another room, the character is moved from the old
        // room's elements to the new one's. A room id of uint.MaxValue means it has no room, which
        // forces the end.
        if (_listPath != null && _listPath.Count > _currentPlace && _perfectMan.roomId != (_listPath[_currentPlace] as GroundElement).roomId)
        {
            if (_perfectMan.roomId == uint.MaxValue)
            {
                AskEnd(true);
                return;
            }

            Room oldRoom = Main.Instance.GetRoom(_perfectMan.roomId);
            Room newRoom = Main.Instance.GetRoom((_listPath[_currentPlace] as GroundElement).roomId);

            if (newRoom != null)
            {
                if (oldRoom != null)
                {
                    oldRoom.RemoveElement(_perfectMan);
                }

                newRoom.AddElement(_perfectMan);
            }
        }



        _locked = true;
        if (_isRotating)
        {
            // character rotate
            float amount = 400 * Main.Instance.gameDeltaTime;
            // The step is clamped so the remainder reaches exactly zero. Example: _targetAngle -30
            // with a step of -20 leaves -10, and the next step clamps to -10, leaving 0 and
            // stopping the rotation.
            if (_targetAngle < 0)
            {
                amount = -amount;
                if (amount < _targetAngle) { amount = _targetAngle; }
            }
            else
            {
                if (_targetAngle < amount) { amount = _targetAngle; }
            }

            _perfectMan.RotateModel(amount);

            _targetAngle = _targetAngle - amount;


            if (_targetAngle == 0) { _isRotating = false; }

        }

        // Translate until within one frame's step of the waypoint; on arrival the next waypoint is
        // chosen.
        if (_isMoving && !isAround(_targetPosition))
        {
            transform.Translate(_direction * Main.Instance.gameDeltaTime * _walkSpeed, Space.World);
			_mustUpdatePos = true;
        }
        else if (_isMoving)
        {
            _isMoving = false;

            _currentPlace++;

            bool startMoving = false;
            // Continue only while neither the current quarter nor its tile is the final target and
            // waypoints remain; otherwise end the state.
            if (_currentQuarter != _targetGround)
            {
                if (_currentTile != _targetGround)
                {
                    if (_listPath != null && _listPath.Count > _currentPlace)
                    {
                        startMoving = true;
                    }
                }
            }

            if (startMoving)
            {
                MoveToGround(_listPath[_currentPlace] as GroundElement);

            }
            else
            {
                AskEnd();
            }
        
            
        }


        _locked = false;
    }

    private bool isAround(Vector3 point)
    {
        // Example: speed 100 and a step of 0.02 s give 2 units per frame, so a distance of 1.5
        // counts as arrived. A direction with no x or y part also counts, so a zero direction
        // cannot stall the walk.
        float dist = Vector3.Distance(point, _perfectMan.worldPosition);
        return (dist < (_direction * Main.Instance.gameDeltaTime * _walkSpeed).magnitude || dist == 0 || (_direction.x == 0 && _direction.y == 0));
    }

    private void StartMoving(List<GroundElement> movingPath)
    {
        // The old path's highlight is cleared before _listPath is replaced.
        EnableDebugPath(false);

        if(movingPath != null && movingPath.Count > 1) {
			_listPath = movingPath;
		} else {
			// forced end : little test on a single element 
			AskEnd();
			return;
		}
        
        EnableDebugPath(true);

        _isStartMoving = true;
        _currentPlace = 1;
        _isMoving = true;
		
		// The destination is the last element; _GroundTarget is its GroundTarget form, or null.
		_targetGround = _listPath[_listPath.Count-1] as GroundElement; 
		_GroundTarget = _targetGround as GroundTarget;

        if (_currentQuarter != null)
        {
            MoveToGround(_listPath[_currentPlace] as GroundElement);
        }


        // Just before beginning the move we take the next position

        if (_listPath != null && _listPath.Count > 0)
        {


            // Quarter and tile are refreshed from the real position and _timer is reset before
            // heading for waypoint 1.
            _currentQuarter = Utils.getQuarterFromWorldPositionAndPath(_perfectMan.worldPosition, _listPath);
            if (_currentQuarter != null && _currentQuarter.tileRelated.walkable)
            {
                _currentTile = _currentQuarter.tileRelated;
            }
            else
            {
                _currentTile = null;
            }

            _perfectMan.SetOnQuarter(_currentQuarter, false);
            _mustUpdatePos = false;
            _locked = false;
            _timer = 0f;
            MoveToGround(_listPath[_currentPlace] as GroundElement);
        }
    }


    private void MoveToGround(GroundElement ground)
    {
        if(ground == _targetGround) {
        	ground = _targetGround;         	
        }
        
            _isMoving = true;
            _targetPosition = ground.worldPosition;
			// The direction is flattened on z and normalized, so the speed depends only on
			// _walkSpeed and the time step.
			_direction =  _targetPosition - _perfectMan.worldPosition;
			_direction.z = 0 ;
            _direction = _direction.normalized;  

        if (_lastDoorUsed != null)
        {

            _lastDoorUsed.SetInnerState(0);
            _lastDoorUsed = null;
        }

        // When the waypoint lies in another room, the first door of that room linking it to the
        // character's current room is opened (inner state 1) and remembered.
        if (Main.Instance != null && _perfectMan.roomId != ground.roomId)
        {
            Room room = Main.Instance.GetRoom(ground.roomId);

            if (room != null)
            foreach (WallObject door in room.Doors)
            {
                if (door.Room1 == _perfectMan.roomId || door.Room2 == _perfectMan.roomId)
                {
                    _lastDoorUsed = door;
                    break;
                }
            }

            if (_lastDoorUsed != null)
            {
                _lastDoorUsed.SetInnerState(1);
            }
        }

        lookAtGround(ground);
    }

    private void lookAtGround(GroundElement ground)
    {
        Vector3 position = ground.worldPosition;
        // The direction is measured from the current quarter's centre when known, else from the
        // character, and its angle from rotationReference is added to the remaining rotation.
        Vector3 target = _currentQuarter != null ? _currentQuarter.worldPosition : _perfectMan.worldPosition;
        Vector3 direction = position - target;

        _targetAngle += Utils.getAngle(_perfectMan.rotationReference, direction);
        _isRotating = true;
    }
    #region IAnimationState implementation
    public override void SetParams(params object[] parameters)
    {
        if (_perfectMan == null)
        {
            Debug.LogError("Character or endFunction null in CharacterUseBigObject");
            AskEnd();
            return;
        }

        if (_perfectMan.roomId == UInt32.MaxValue)
        {
            AskEnd();
            return;
        }

        // Parameter 0 and parameter 3 are hurry flags, and 3 overrides 0; a disaster always forces
        // hurry.
        if (parameters != null && parameters.Length >= 1)
        {
            this.isInHurry = (bool)parameters[0];
        }

        if (parameters != null && parameters.Length >= 4)
        {
            this.isInHurry = (bool)(parameters[3]);
        }

        if (DisasterManager.instance.isDisaster)
            this.isInHurry = true;

        Quarter fromQuarter = Main.Instance.getQuarterAt(_perfectMan.position);


        List<GroundElement> pathToProcede;
        List<GroundElement> path = new List<GroundElement>();

        List<GroundElement> tempPath = null;
        int pathMinCost = int.MaxValue;

        if (parameters != null && parameters.Length >= 2)
        {
            pathToProcede = parameters[1] as List<GroundElement>;

            // With parameter 2 true, parameter 1 is used as the path itself and its length as its
            // cost.
            if (parameters.Length >= 3 && (bool)parameters[2] == true)
            {
                path = pathToProcede;
                if (path != null)
                {
                    pathMinCost = path.Count;
                }
            }
            else
            {
                // Otherwise each walkable quarter in parameter 1 is a candidate destination, and
                // the shortest scanned path by element count is copied. Example: scans of 5 and 3
                // elements keep the 3-element path with cost 3.
                foreach (Quarter q in pathToProcede)
                {
                    if (q != null && q.walkable)
                    {
                        tempPath = PathFinder.ScanPath(fromQuarter, q);
                        if (tempPath.Count < pathMinCost)
                        {
                            path.Clear();
                            foreach (GroundElement el in tempPath)
                            {
                                path.Add(el);
                            }
                            pathMinCost = tempPath.Count;
                        }
                    }
                }
            }

            DelegateStartSequence tagFunction = new DelegateStartSequence(OnMoveLoopTag);
            DelegateAnimStateEnd endFunction = new DelegateAnimStateEnd(OnMoveEndTag);

            // The caller's parameters are replaced by the base-state form: -1, null, then the
            // loop-tag and end callbacks.
            parameters = new object[] { -1, null, tagFunction, endFunction };

            _startMovingPath = null;

            if (path != null && path.Count > 1)
            {
                // A path longer than 6 elements makes the character hurry, unless it is walking
                // around.
                if (pathMinCost != int.MaxValue && pathMinCost > 6 && !_perfectMan.activityController.isWalkingArround)
                {
                    isInHurry = true;
                }

                _startMovingPath = path;
				_targetGround = _startMovingPath[_startMovingPath.Count-1]; 
            }
            else
            {
                AskEnd();
            }
        }
        else
        {
            throw new Exception("Path not given in " + this + " SetParams");
        }

        base.SetParams(parameters);
    }

    int OnMoveLoopTag(int lastAnimTag, bool isPreloading)
    {
        // Request priority: bored while walking around, then sick, then in love resets to NONE,
        // and hurry applies only if NONE remains. Example: sick and hurrying gives SICK; sick, in
        // love and hurrying gives HURRY.
        int requestingTag = (int)PMRequest.NONE;

        if (_perfectMan.aiController.bored && _perfectMan.aiController.currentBehavior != null &&
            _perfectMan.aiController.currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.WALK_AROUND)
        {
            requestingTag = (int)PMRequest.BORED;
        }

        if (_perfectMan.PlayerInfo.GetState(PMState.TYPE.SICK))
        {
            requestingTag = (int)PMRequest.SICK;
        }
        if (_perfectMan.PlayerInfo.GetState(PMState.TYPE.IN_LOVE))
        {
            requestingTag = (int)PMRequest.NONE;
        }

        if (requestingTag == (int)PMRequest.NONE && isInHurry)
        {
            requestingTag = (int)PMRequest.HURRY;
        }

        _walkSpeed = GDModel.instance.move_SpeedList[requestingTag];
        if (_walkSpeed <= 0)
        {
            _walkSpeed = 100f;
        }

        // The animation tag is indexed by the same request as the speed; a negative entry falls
        // back to entry 0, then to the stand tag.
        int tagToReturn = GDModel.instance.move_animTagList[requestingTag];
        if (tagToReturn < 0)
        {
            tagToReturn = GDModel.instance.move_animTagList[0];
        }
        if (tagToReturn < 0)
        {
            tagToReturn = GDModel.instance.animStand_Tag;
        }

        return tagToReturn;
    }

    int OnMoveEndTag(bool isEnding, bool isPreloading)
    {
        // A preload call has no side effects; the real end closes the open door and tells the AI
        // controller the move ended, and both return -1.
        if (isPreloading)
            return -1;

        if (_lastDoorUsed != null)
        {

            _lastDoorUsed.SetInnerState(0);
            _lastDoorUsed = null;
        }

        _perfectMan.aiController.MoveEnd();

        return -1;
    }
    #endregion
	protected override void SetOrientationCharacter(float orientation, bool relativeOrentation = false) {
	}

    /// <summary>
    /// Asks the end and update character position is needed
    /// </summary>
    public override void AskEnd(bool forceEnd = false) {
		EnableDebugPath(false);
		
		_perfectMan.fx.StopCommandFx();
		
		// If the character was translated since the last sync and is not selected, it is snapped
		// to the path quarter under it, or re-placed on its quarter when none matches.
		if(_mustUpdatePos && !_perfectMan._isSelected) {
			_currentQuarter = Utils.getQuarterFromWorldPositionAndPath(_perfectMan.worldPosition, _listPath);
			if(_currentQuarter != null) {
				_perfectMan.SetOnQuarter(_currentQuarter, false);
			} else {
				_perfectMan.RefreshPositionOnQuarter(true);
			}
			_mustUpdatePos = false;
		}
		
        // ACTION LOGGER
        if (!_askEnd && !_hasEnded)
        {
            List<MissionsManager.ObjectiveInfo> objectivesUpdated = MissionsManager.Instance.ManageObjectiveEvent(
                MissionsConstants.Objectif.MOVE_PM);
            if (objectivesUpdated != null && objectivesUpdated.Count > 0)
            {
                SimpleLog Log = new SimpleLog();
                Log.AddObjectivesInfoList(objectivesUpdated);
                ActionLoggerManager.instance.AddAction(Log);
            }
        }

		base.AskEnd(forceEnd);
	}
	
	/// <summary>
	/// Toggles the path display on each non-null element of the current path.
	/// </summary>
	public void EnableDebugPath(bool enableDebugPath = true) {
		if(_listPath != null) {
			foreach(GroundElement ground in _listPath) {
				if(ground != null) {
					ground.DebugShowPath(enableDebugPath);
				}
			}
		}
	}
}
