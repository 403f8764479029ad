/*
 * Runs one grid piece of a disaster, driven by the owning Disaster and its model. While the piece
 * is not being destroyed, Update runs four steps in order: it grows or shrinks the size, it may
 * spread new pieces into the eight neighbouring cells, it breaks breakable elements underneath on
 * a timer, and it may wander along a PathFinder route. The size is clamped to 0..100 and sets the
 * graphic's scale and, for roaches, how many randomly ordered layer clips show. A size of 0
 * destroys the element model. The elements underneath are cached until ResetElemUnder, and
 * continuous cutting needs CutDown(false) to be called again between Updates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DisasterObject : StandardObject
{
	//--------
	#region privates & publics attributs
	private float m_scaleMin = 1.0f;
	private float m_scaleMax = 1.0f;
	/// <summary>
	/// Current size, kept within 0..100 by the disasterSize setter; a piece starts at full size.
	/// </summary>
	private float m_size		  = 100f;
	/// <summary>
	/// Starts at -1, which never equals a computed layer count (at least 1), so the first roach
	/// refresh always applies visibility.
	/// </summary>
	private int m_sizeLayerIdx = -1;
	/// <summary>
	/// Number of roach layer clips, looked up as layer_roach_1 to layer_roach_5.
	/// </summary>
	private int m_layerIdxMax = 5;
	
	/// <summary>
	/// Cache filled by GetElemUnder; it stays valid while m_elemUnderListInit is true.
	/// </summary>
	private System.Collections.Generic.List<Element> m_elemUnderList = new System.Collections.Generic.List<Element>();
	
	/// <summary>
	/// Set once by Disapear; it stops growth and expansion and makes UpdateGrowth shrink the size.
	/// </summary>
	private bool m_disapear = false;
	/// <summary>
	/// Counts real seconds (Time.deltaTime, not game time) after m_isBeingDestroyed is set.
	/// </summary>
	private float m_destroyTimer = 0.0f;
	public Disaster m_disaster;
	
	DisasterModel.DISASTER_TYPE disasterType = (DisasterModel.DISASTER_TYPE)(-1); // no type until the disaster is known
	
	//disparition
	float m_disapearanceDuration = 0.0f;
	
	//layer
	private System.Collections.Generic.List<int> m_layerIdList = null;	//permet de choisir au hasard un niveau a faire apparaitre
	
	//expension
	float m_expansionTimer	= 0;
	/// <summary>
	/// Failed expansion rolls since the last success; each one adds m_expansionChanceGrowth percent
	/// to the next roll.
	/// </summary>
	float m_expansionTry	= 0;
	
	//break
	float m_breakTimer		= 0;
	/// <summary>
	/// Together with m_stopCutingDown, forms a latch: CutDown(false) arms it, and Update clears it
	/// when no new call came since the previous Update.
	/// </summary>
	bool m_isCutingDown		= false;
	bool m_stopCutingDown	= false;
	/// <summary>
	/// True while breakable elements lie underneath; it prevents a new move from starting.
	/// </summary>
	bool m_isOnObject		  = false;
	bool m_elemUnderListInit = false;
	
	
	//target
	private bool m_isMoving						= false;
	
	float m_moveTimer								= 0;
	/// <summary>
	/// Failed move rolls since the last move; each one raises the next move chance.
	/// </summary>
	float m_moveTry									= 0;
	
	/// <summary>
	/// Quarter and walkable tile under the piece while moving, refreshed every 0.2 s and compared
	/// with _targetGround to detect arrival.
	/// </summary>
	Quarter _currentQuarter							= null;
	Tile _currentTile								= null;
	GroundElement _targetGround						= null;
		
	/// <summary>
	/// Route of GroundElement nodes; _currentPlace is the index of the node currently walked to.
	/// </summary>
	private System.Collections.IList _listPath;
	private int _currentPlace						= 0;
	
	/// <summary>
	/// World position of the current node; _direction is the unit vector toward it in the XY plane.
	/// </summary>
	private Vector3 _targetPosition;
	private Vector3 _direction;
	
	#endregion
	
	//--------
	#region getter & setter
	
	public Disaster disaster
	{
		get { return m_disaster; }
		// Copies the scale range and type from the model, but does not rescale; Start reassigns
		// disasterSize to apply them.
		set
		{
			m_disaster = value;
			if (m_disaster != null)
			{
				m_scaleMin = disaster.model.m_scaleMin;
				m_scaleMax = disaster.model.m_scaleMax;
				disasterType = m_disaster.model.disasterType;
			}
		}
	}
	
	public bool IsCutingDown
	{
		get { return m_isCutingDown; }
	}
	
	#endregion
	
	//--------
	#region MonoBehaviour
	//Awake is called before any Start, some scripts work in Start, some in Awake. Ok? Kthxbye
	//http://unity3d.com/support/documentation/ScriptReference/MonoBehaviour.Start.html
	void Awake()
	{
	}
	
	void Start()
	{
		// Assigning the property to itself runs its setter, so scale and roach layers use the
		// model values copied when disaster was set.
		disasterSize = disasterSize;
		
		// Starts the timer at a random point between 0 and half the frequency. With a frequency of
		// 10, the first roll comes after 5 to 10 s, so pieces created together do not roll on the
		// same frame.
		m_expansionTimer = (disaster.model.m_expansionFrequency / 2.0f) * UnityEngine.Random.value;
		
		m_moveTimer = (disaster.model.m_moveFrequency / 2.0f) * UnityEngine.Random.value;
		
		// Tries each StandardObject underneath in turn and stops at the first one whose PutOn
		// accepts this piece.
		if(itemModel.posableOnSupport)
		{
			System.Collections.Generic.List<Element> elemList = GetElemUnder();
			if(elemList != null)
			{
				foreach(Element elem in elemList)
				{
					if(elem != null && elem is StandardObject)
					{
						StandardObject obj = elem as StandardObject;
						if(obj.PutOn(this, false))
							break;
					}
				}
			}
		}
		
		// Only fire gets an end effect; every other type passes an empty name.
		if(disaster.model.disasterType == DisasterModel.DISASTER_TYPE.FIRE)
		{
			SetDestroyFX("FX/FX_FX_disaster_mc_fire_end");
		}
		else
		{
			SetDestroyFX(string.Empty);
		}
	}
	
	protected override void OnDestroy()
	{
		// If we are quitting, the instance is null
		if (disaster!=null)
			disaster.RemoveDisasterObject(this, false);
		
		// if we quit, Main.instance is null, so no need to go further, nothing to clear
		if(Main.Instance!=null && Main.Instance.pickingContext != null)
			DisasterPicking.RemoveDisasterObject(this);
		
		base.OnDestroy();
	}
	
	// Update is called once per frame
	protected override void Update ()
	{
		if(disaster == null)
		{
			// Destroy(this) removes only this component, not its GameObject.
			Destroy(this);
		}
		else if(!m_isBeingDestroyed)
		{
			UpdateGrowth();
			UpdateExpansion();
			UpdateDisaster();
			UpdateMove();
		}
		else
		{
			m_destroyTimer += Time.deltaTime;
			// Once destruction has started, the update steps are skipped and the component is
			// removed after more than 4 real seconds.
			if(m_destroyTimer > 4.0f)
			{
				Destroy(this);
			}
		}
		
		// The latch clears only if no CutDown(false) call reset m_stopCutingDown since the last
		// Update, so holding a cut needs a call every frame.
		if(m_stopCutingDown == true)
		{
			m_isCutingDown = false;
		}
		
		m_stopCutingDown = true;
	}
	
	
	#endregion
	
	//--------
	#region private function
	void UpdateGrowth()
	{
		if(disaster != null)
		{
			if(m_isCutingDown == true)
			{
				// A cut-down frequency of 0 or less removes the full m_sizeEvoOnCutDown every
				// frame.
				float cutDownRatio = 1;
				if(disaster.model.m_cutDownFrequency > 0)
				{
					// Example: frequency 2, sizeEvo 40, delta 0.1 gives a ratio of 0.05, so 40 ×
					// 0.05 = 2 size points per frame.
					cutDownRatio = Main.Instance.gameDeltaTime / disaster.model.m_cutDownFrequency;
				}
				ApplyCutDown(cutDownRatio);
			}
			else if(disaster.model.m_growthFrequency > 0
					&& disaster.isSourceEnd == false && m_disapear == false)
			{
				// Growth adds m_growthValue per m_growthFrequency seconds. With value 20,
				// frequency 2 and delta 0.1, the piece gains 1 point per frame.
				float ratio = Main.Instance.gameDeltaTime / disaster.model.m_growthFrequency;
				
				EvolveSize(disaster.model.m_growthValue * ratio);
			}
			else if(disaster.isSourceEnd == true && m_disapear == false)
			{
				// Cutting takes priority, so a piece whose source has ended starts its half-second
				// fade on the first Update without a cut.
				Disapear(0.5f);
			}
		}		
		
		if(m_disapear == true)
		{
			if(m_disapearanceDuration <= 0)
			{
				//permet de passer immediatement a 0
				disasterSize = 0;
			}
			else
			{
				// Removes 100 points per duration, so a full piece reaches 0 in that many seconds;
				// with 0.5 s and delta 0.1, it loses 20 per frame.
				float ratio = Main.Instance.gameDeltaTime / m_disapearanceDuration;
				EvolveSize(-100 * ratio);
			}
		}
	}
	
	void UpdateExpansion()
	{
		if(disaster != null
			&& disaster.model.m_expansionFrequency > 0
			&& disaster.model.m_expansionChanceMax > 0
			&& m_disapear == false)
		{
			m_expansionTimer += Main.Instance.gameDeltaTime;
			
			if(m_expansionTimer >= disaster.model.m_expansionFrequency)
			{
				m_expansionTimer = 0;
				
				// Chance in percent: min + size/100 × (max − min) + tries × growth. With min 10,
				// max 30, size 50, 2 tries and growth 5, the chance is 10 + 10 + 10 = 30.
				float expansionChance  = disaster.model.m_expansionChanceMin;
				expansionChance 	+= (disasterSize / 100.0f) * (disaster.model.m_expansionChanceMax - disaster.model.m_expansionChanceMin);
				expansionChance		+= m_expansionTry * disaster.model.m_expansionChanceGrowth;
				
				if(ExpandDisaster(expansionChance) == true)
				{
					m_expansionTry = 0;
				}
				else
				{
					m_expansionTry += 1;
				}
			}
		}
	}
	
	bool ExpandDisaster(float expansionChance = 0)
	{
		Vector2 thisOriginPosition 		= GetPositionOnGrid();
		bool isExpanded 				= false;
		
		if(disaster != null && disaster.isSourceEnd == false)
		{
			System.Collections.Generic.List<Vector2> unoccupiedPosition = new System.Collections.Generic.List<Vector2>(8);
			
			for(int xOffset = -1 ; xOffset <= 1 ; xOffset++)
			{
				for(int yOffset = -1 ; yOffset <= 1 ; yOffset++)
				{
					// Skips only the centre offset (0,0), so eight neighbouring cells are
					// candidates; whether they are free is not checked here.
					if(xOffset != yOffset || xOffset != 0)
					{
						unoccupiedPosition.Add(new Vector2(thisOriginPosition.x + xOffset, thisOriginPosition.y + yOffset));
					}
				}
			}
			  
			// Draws candidates in random order and rolls each one on its own, so one call can
			// create zero to eight pieces.
			while(unoccupiedPosition.Count != 0)
			{				 
			 	int idx					= UnityEngine.Random.Range(0, unoccupiedPosition.Count);
				Vector2 expansionTile	= unoccupiedPosition[idx];
				
				unoccupiedPosition.RemoveAt(idx);
				
				// The integer overload returns 0 to 99, so a chance of 30 passes on 30 of 100
				// values and a chance of 100 or more always passes.
				float rndChance = UnityEngine.Random.Range(0, 100);
				if(rndChance < expansionChance)
				{
					isExpanded = true;
					disaster.CreateDisasterObject(expansionTile, true); //on passe settle a TRUE pour eviter le reload si le son est encore en cours
				}
			}
		}
		
		return isExpanded;
	}

	void UpdateMove()
	{
		if(disaster != null && disaster.model.m_moveSpeed > 0.0f)
		{
			// When idle and not on an object, rolls a move every m_moveFrequency. A piece standing
			// on breakable elements stays put.
			if(m_isMoving == false && m_isOnObject == false)
			{
				m_moveTimer += Main.Instance.gameDeltaTime;
				
				if(m_moveTimer >= disaster.model.m_moveFrequency)
				{
					m_moveTimer = 0;
					float moveChance = disaster.model.m_moveChance;
					// Example: base chance 10, 3 failed tries and growth 5 give 10 + 15 = 25
					// percent.
					moveChance += m_moveTry * disaster.model.m_moveChanceGrowth;					
					float rndChance = UnityEngine.Random.Range(0, 100);
					if(moveChance > 0 && rndChance < moveChance)
					{
						Move();
						m_moveTry = 0;
					}
					else
					{
						m_moveTry += 1;
					}
				}
			}
			else if(m_isMoving == true)
			{
				m_moveTimer += Main.Instance.gameDeltaTime;
	
				// The quarter under the piece is recomputed only every 0.2 s, not every frame.
				if(m_moveTimer > .2f)
				{
					_currentQuarter = Utils.getQuarterFromWorldPositionAndPath(worldPosition, _listPath);
					
					if(_currentQuarter != null && _currentQuarter.tileRelated.walkable)
					{
						_currentTile = _currentQuarter.tileRelated;
					}
					else
					{
						_currentTile = null;
					}
					
					SetOnQuarter(_currentQuarter,false);
					m_moveTimer = 0;	
				}
	
				// When the node being walked to lies in another room, the piece moves from the old
				// room's element list to the new room's.
				if(_listPath != null && _listPath.Count > _currentPlace && roomId != (_listPath[_currentPlace] as GroundElement).roomId)
				{
					Room oldRoom = Main.Instance.GetRoom(roomId);
					oldRoom.RemoveElement(this);
					Room newRoom = Main.Instance.GetRoom((_listPath[_currentPlace] as GroundElement).roomId);
					newRoom.AddElement(this);
				}
				else if(_listPath == null || _listPath.Count <= _currentPlace)
				{
					// With no path left, the room comes from the quarter under the current world
					// position.
					Quarter quarter = Utils.getQuarterFromWorldPosition(worldPosition);
					if(quarter != null && quarter.roomId != roomId)
					{
						Room oldRoom = Main.Instance.GetRoom(roomId);
						oldRoom.RemoveElement(this);
						Room newRoom = Main.Instance.GetRoom(quarter.roomId);
						newRoom.AddElement(this);
					}
				}
				

				// Moves one frame's step toward the node until isAround reports arrival, then
				// advances to the next node.
				if(!isAround(_targetPosition))
				{
					transform.Translate(_direction * Main.Instance.gameDeltaTime * disaster.model.m_moveSpeed, Space.World);
				}
				else
				{
					_currentPlace++;
					
					// Continues while the target has not been reached and nodes remain. Otherwise
					// it stops, invalidates the cache of elements underneath and snaps onto the
					// grid.
					if(_currentQuarter != _targetGround && _currentTile != _targetGround && _listPath != null && _listPath.Count > _currentPlace)
					{
						MoveToGround(_listPath[_currentPlace] as GroundElement);
					}
					else
					{
						ResetElemUnder();
						
						m_isMoving = false;
						RefreshPositionOnQuarter(true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Accepts only visible quarters; null is rejected.
	/// </summary>
	public override bool IsQuarterValidForElem(Quarter quarter)
	{
		// If its null, the game is probably quitting, client shouldnt take care about it
		if(quarter != null && quarter.IsVisible)
			return true;
		
		return false;
	}
	
	void Move()
	{
		m_isMoving = false;

		_currentQuarter = Main.Instance.getQuarterAt(position);

		// Prefers an element from GetRndElement(true) and falls back to GetRndElement(false).
		Element elem = DisasterManager.instance.GetRndElement(true);
		if(elem == null)
			elem = DisasterManager.instance.GetRndElement(false);
		
		Quarter targetQuarter = null;
		if(elem != null)
		{
			// Picks a random point inside the element's width × height footprint.
			Vector2 rndPoint = elem.position;
			rndPoint.x += Random.Range(0f, elem.width);
			rndPoint.y += Random.Range(0f, elem.height);
			
			targetQuarter = Main.Instance.getQuarterAt(rndPoint);
			
			// A point outside every quarter drops the element from the manager's list, so it is
			// not picked again.
			if(targetQuarter == null)
			{
				DisasterManager.instance.RemoveElem(elem);
				elem = null;
			}
		}
		
		if(targetQuarter == null)
		{
			elem = null;
			// Fallback order: element point, then a random reachable quarter, then the quarter
			// under myPerfectMan.
			targetQuarter = Main.Instance.grid.GetRandReachableQuarter(_currentQuarter, 3, 6, false);
		}

		if(targetQuarter == null)
		{
			targetQuarter = Main.Instance.getQuarterAt(Main.Instance.myPerfectMan.position);
		}
		
		if(targetQuarter != null)
		{

			List<GroundElement> listPath = new List<GroundElement>();
			
			List<GroundElement> listPathTarget = null;
			
			if(targetQuarter != null)
			{
				listPathTarget = PathFinder.ScanPath(_currentQuarter,targetQuarter,false);
				listPath.Clear();
				foreach(GroundElement o in listPathTarget)
					listPath.Add(o);
			}
			
			// Apply Displace if more than one quarter
			if(listPath.Count > 1)
			{
				_listPath		= listPath;
				// Walking starts at the second path node, not the first.
				_currentPlace	= 1;
				
				_targetGround = _listPath[_listPath.Count - 1] as GroundElement;

				// Without a current quarter, the path is stored but no movement starts.
				if(_currentQuarter != null)
				{
					MoveToGround(_listPath[_currentPlace] as GroundElement);
				}
			}else if(elem != null)
			{
				// An element target with a path of one node or less is dropped from the manager.
				DisasterManager.instance.RemoveElem(elem);
			}
		}
	}
	
	void MoveToGround(GroundElement ground)
	{
		// A null node ends the move the same way arrival does.
		if(ground == null)
		{
			m_isMoving = false;
			ResetElemUnder();
			RefreshPositionOnQuarter(true);
			return;
		}
		
		m_isMoving = true;
		
		_targetPosition = ground.worldPosition;

		_direction		= (_targetPosition - worldPosition);
		// Zeroing z before normalizing keeps movement in the XY plane at full speed.
		_direction.z	= 0;
		_direction		= _direction.normalized;
	}
	
	bool isAround(Vector3 point)
	{
		float dist = Vector3.Distance(point, worldPosition);
		
		// Counts as arrived within one frame's step. With speed 2 and delta 0.05, that means
		// closer than 0.1, which stops the piece from overshooting back and forth.
		return (dist < (_direction * Main.Instance.gameDeltaTime * disaster.model.m_moveSpeed).magnitude);
	}
	
	void UpdateDisaster()
	{
		List<Element> elemList = GetElemUnder();
		
		// Breaking pauses while moving and outside the PLAY state.
		if(m_isMoving == false && disaster != null && disaster.model.m_breakFrequency > 0 && disaster.state == Disaster.DISASTER_STATE.PLAY)
		{
			m_breakTimer += Main.Instance.gameDeltaTime;
			if(m_breakTimer >= disaster.model.m_breakFrequency)
			{
				m_breakTimer = 0.0f;
				if(elemList != null)
				{
					foreach(Element elem in elemList)
					{
						disaster.BreakElem(elem);
						if(elem != null && elem.isBroken == true)
						{
							// ResetElemUnder only clears a flag, so the list being iterated is not
							// changed; it is rebuilt on the next GetElemUnder call.
							ResetElemUnder();
						}
					}
				}
			}
		}
		
		// Fetched again so that m_isOnObject reflects any elements broken above.
		elemList = GetElemUnder();
		if(elemList != null && elemList.Count > 0)
		{
			m_isOnObject = true;
		}
		else
		{
			m_isOnObject = false;
		}
	}

	public void EvolveSize(float evoSize)
	{
		// Goes through the setter, so clamping, rescaling and the zero check apply.
		disasterSize += evoSize;
	}
	#endregion
	
	//--------
	#region public methods
	public float disasterSize
	{
		get	{ return m_size; }
		set
		{
			m_size = value;
			
			if(m_size < 0.0f)
			{
				m_size = 0.0f;
			}
			else if(m_size > 100)
			{
				m_size = 100;
			}
			
			if(graphicObject != null)
			{
				// Linear scale between the model bounds. With min 0.5, max 1.5 and size 50, the
				// scale is 0.5 + 1.0 × 0.5 = 1.0.
				float newScale = m_scaleMin + ((m_scaleMax - m_scaleMin) * m_size / 100.0f);
				graphicObject.transform.localScale = new Vector3(newScale,newScale,newScale);
				
				if(disasterType == DisasterModel.DISASTER_TYPE.ROACHS)
				{
					// Layer count is floor(5 × size/100) + 1. Size 0 gives 1, size 50 gives 3,
					// size 80 gives 5 and size 100 gives 6, which still shows all five layers.
					int newLayerIdx = Mathf.FloorToInt(m_layerIdxMax * (m_size / 100.0f));
					++newLayerIdx;
					if(newLayerIdx == m_layerIdxMax)
					{
						newLayerIdx = m_layerIdxMax;
					}
					
					if(m_sizeLayerIdx != newLayerIdx)
					{
						// Builds a random order of the ids 1 to 5 once, so each piece reveals its
						// layers in its own order, which then stays fixed.
						if(m_layerIdList == null)
						{
							m_layerIdList = new System.Collections.Generic.List<int>(m_layerIdxMax);
							
							System.Collections.Generic.List<int> tmpIdList = new System.Collections.Generic.List<int>(m_layerIdxMax);
							for(int i = 0 ; i < m_layerIdxMax ; ++i)
							{
								tmpIdList.Add(i+1);
							}
							while(tmpIdList.Count > 0)
							{
								int rndIdx = UnityEngine.Random.Range(0, tmpIdList.Count);
								int id = tmpIdList[rndIdx];
								
								tmpIdList.RemoveAt(rndIdx);

								m_layerIdList.Add(id);
							}
						}
						
						m_sizeLayerIdx = newLayerIdx;
						
						// Shows the first m_sizeLayerIdx ids of that order and hides the rest.
						for(int i = 0 ; i < m_layerIdxMax ; ++i)
						{
							bool bVisible = false;
							if(i < m_sizeLayerIdx)
							{
								bVisible = true;
							}
							SetLayerSizeVisible("layer_roach", m_layerIdList[i], bVisible);
						}

					}
				}
			}
			
			if(m_size == 0)
			{
				// Size 0 destroys the element model even when there is no graphic.
				ElemModel.DestroyElemModel(true);
			}
		}
	}

	public override GameObject graphicObject
	{
		get
		{
			return base.graphicObject;
		}
		set
		{
			// Rescales the new graphic to the current size through the setter.
			base.graphicObject = value;
			disasterSize = disasterSize; // graphicObject has been modified, then we must refresh
		}
	}
	
	/// <summary>
	/// Two modes set by the model. When m_cutDownOnPressed is true, only a press (true) applies one
	/// full cut. When it is false, only a call with false arms continuous cutting. Mismatched calls
	/// do nothing.
	/// </summary>
	public void CutDown(bool _isOnPressed = true)
	{
		if (disaster == null)
			return;
		
		if ( disaster.state == Disaster.DISASTER_STATE.PLAY)
		{
			if(disaster.model.m_cutDownOnPressed == false && _isOnPressed == false)
			{
				m_isCutingDown = true;
				m_stopCutingDown = false;
			}
			
			if(_isOnPressed == true && disaster.model.m_cutDownOnPressed == true)
			{
				ApplyCutDown(1.0f);
			}
		}
	}
	
	void ApplyCutDown(float _cutDownRatio = 1.0f)
	{
		// Shrinks the size by m_sizeEvoOnCutDown × ratio, then plays the type's sound; other types
		// play no sound.
		EvolveSize(-disaster.model.m_sizeEvoOnCutDown * _cutDownRatio);
		switch(m_disaster.model.disasterType)
		{
		case DisasterModel.DISASTER_TYPE.ROACHS:
			SoundManager.Instance.PlaySFX("event_bugs_smash", false);
			break;
		case DisasterModel.DISASTER_TYPE.FLOOD:
			SoundManager.Instance.PlaySFX("event_flood_sponge", false);
			break;
		case DisasterModel.DISASTER_TYPE.FIRE:
			SoundManager.Instance.PlaySFX("event_fire_fight", false);
			break;
		}
	}
	
	public void Disapear(float duration = 0.5f)
	{
		// Only the first call takes effect; later durations are ignored.
		if(m_disapear != true)
		{
			m_disapearanceDuration	= duration;
			m_disapear				= true;
			
			// A duration of zero or less destroys the element model at once.
			if(m_disapearanceDuration <= 0)
				ElemModel.DestroyElemModel(true);
		}
	}
	
	
	
	private void SetLayerSizeVisible(string layerName, int idx, bool bVisible)
	{
		// Builds names such as "layer_roach_3" and toggles every clip with that name.
		string fullLayerName = layerName + "_" + idx.ToString();
		
		MelviFen.Unity.UMovieClipBase[] listElem = _movieClip.FindAllByName(fullLayerName);
		foreach(MelviFen.Unity.UMovieClipBase elem in listElem)
		{
			elem.Visible = bVisible;
		}
	}
	
	
	public override void OnQuarterAdd(Quarter quarter)
	{
		// Ignores null and keeps quarterList free of duplicates.
		if(quarter != null && !quarterList.Contains(quarter))
		{
			quarterList.Add(quarter);
		}
	}
	
	public override void OnQuarterRemove(Quarter quarter)
	{
		if(quarter != null && quarterList.Contains(quarter))
		{
			quarterList.Remove(quarter);
		}
	}
	
	public void ResetElemUnder()
	{
		m_elemUnderListInit = false;
	}
	
	private List<Element> GetElemUnder()
	{
		// Rebuilds only after ResetElemUnder; otherwise it returns the cached list.
		if(m_elemUnderListInit == false)
		{
			m_elemUnderListInit = true;
			m_elemUnderList.Clear();
			
			for(int x = 0 ; x < width ; ++x)
			{
				for(int y = 0 ; y < height ; ++y)
				{
					// Scans the width × height quarters starting at the piece's grid position.
					Vector2 posOnQuarter = new Vector2(position.x + x, position.y + y);
					Quarter quarter = Main.Instance.getQuarterAt(posOnQuarter);
					
					System.Collections.Generic.List<Element> elemList = null;
					
					if(quarter != null)
						elemList = quarter.ListElementOnQuarter;
					
					if(elemList != null)
					{
						foreach(Element elem in elemList)
						{
							// Keeps only elements the manager accepts that are breakable and not
							// yet broken.
							if(DisasterManager.instance.IsElementAccepted(elem) && elem.itemModel.breakable == true && elem.isBroken == false)
							{
								m_elemUnderList.Add(elem);
							}
						}
					}
				}
			}
		}
		
		return m_elemUnderList;
	}
	
	#endregion
}
