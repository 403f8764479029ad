using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimState : MonoBehaviour, IAnimationState
{
	private static int m_animStateUniqueID = 0;
	protected int m_animStateID;

	protected DelegateAnimStateEnd _onAnimStateEnd;
	protected DelegateStartSequence _onStartSequence;
	protected object[] _onAnimEndParams;

	protected bool _initilized;
	protected bool _itemInitilized;
	protected bool _pmInitilized;
	protected bool _preloadAnimInitilized;
	protected Character _perfectMan;
	protected bool m_isPMSequence;

	protected EditableObject _elemToUse;
	protected int _originalStateItem;
	protected AnimationModel _pmAnimInformation;
	protected AnimationModel _itemAnimInformation;
	protected Vector3 _target;
	protected float _timer;
	protected float _lastAnimDuration;
	protected AnimationModel.AnimSequence _currentSequence;
	protected AnimationModel.AnimSequence _previousSequenceLoaded;
	protected bool _isInObject;
	protected bool _elemHidden;
	protected bool _fxUsed;
	protected bool _onPoufPoint;
	protected int _animTag = -1;
	protected CharacterFX.FX _oldFx = CharacterFX.FX.COUNT;

	protected ObjectLoader _pmAnimLoaderXml;
	protected ObjectLoader _itemAnimLoaderXml;

	protected List<AnimationModel.AnimElem> _listAnimPerfectManSequence;
	protected List<AnimationModel.AnimElem> _listFrameObjectSequence;
	protected List<AnimationModel.AnimElem> _listFxSequence;
	protected List<AnimationModel.AnimElem> _listSoundSequence;

	protected int _countEndSequence;
	protected int _currentAnimPerfectManSequence;
	protected int _currentAnimItemSequence;
	protected int _currentFxSequence;
	protected int _currentSoundSequence;
	protected bool _isEnding;
	protected bool _hasEnded;
	protected int _lastAnimTagPlayed;
	protected bool _askEnd;

	protected bool _startAnimEnable = true;

	public AnimState()
	{
	}

	private void Awake()
	{
		m_animStateID = m_animStateUniqueID;
		m_animStateUniqueID++;

		_initilized = false;
		_perfectMan = gameObject.GetComponent<Character>();
	}

	public virtual int GetStateType()
	{
		return 5;
	}

	public virtual void SetParams(params object[] parameters)
	{
		if (_perfectMan == null || _perfectMan.transform == null || _perfectMan.isBeingDestroyed == true )
		{
			if (Main.isApplicationClosing == false)
			{
				UnityEngine.Debug.LogError("Character or elemUse null in AnimState");
			}
			AskEnd(true);
			return;
		}
		
		if ( null == parameters || parameters.Length < 4 )
		{
			AskEnd(true);
		}
		
		if ( 1 <= parameters.Length )
		{
			_animTag = (int)parameters[ 0 ];
		}
		else
		{
			_animTag = -1;
		}
		
		if ( 2 <= parameters.Length )
		{
			_elemToUse = parameters[ 1 ] as EditableObject;
		}
		else
		{
			_elemToUse = null;
		}
		
		if ( 3 <= parameters.Length )
		{
			_onStartSequence = (DelegateStartSequence)parameters[ 2 ];
		}
		else
		{
			_onStartSequence = null;
		}
		
		if ( 4 <= parameters.Length )
		{
			_onAnimStateEnd = (DelegateAnimStateEnd)parameters[ 3 ];
		}
		else
		{
			_onAnimStateEnd = null;
		}
		
		Init();
	}
	
	void Init()
	{
		_lastAnimTagPlayed = -1;

		if ( _elemToUse != null && _elemToUse.InteractionPointTab == null && _elemToUse.itemModel.alwaysAccessible == false )
		{
			AskEnd(true);
		}
		else if( _elemToUse != null && TooFarFromObject() == true )
		{
			AskEnd(true);
		}
		else
		{
			LoadAnims();
		}
	}

	bool TooFarFromObject()
	{
		bool bFarFromObject = true;
		if (_elemToUse != null)
		{
			if (_elemToUse.itemModel.alwaysAccessible == true)
			{
				bFarFromObject = false;
			}
			else if (_elemToUse.InteractionPointQuarter != null)
			{
				foreach (Vector2 point in _elemToUse.InteractionPointQuarter)
				{
					float fMag = Vector2.Distance(point, _perfectMan.position);
					if (fMag < 2)
					{
						bFarFromObject = false;
						break;
					}
				}
			}
			if (_elemToUse.InteractionPouf != null && bFarFromObject == true)
			{
				foreach (Vector2 point in _elemToUse.InteractionPoufQuarterTab)
				{
					float fMag = Vector2.Distance(point, _perfectMan.position);
					if (fMag < 2)
					{
						bFarFromObject = false;
						break;
					}
				}
			}
		}
		return bFarFromObject;
	}

	void LoadAnims()
	{
		_initilized = false;
		_itemInitilized = false;
		_pmInitilized = false;
		_preloadAnimInitilized = false;
		_itemAnimInformation = null;
		_pmAnimInformation = null;

		StartCoroutine( PreloadAnims() );

		if (_elemToUse != null && _elemToUse.itemModel.animated == true)
		{
			_itemInitilized = false;
			WwwRes loader = ObjectFactory.instance.GetXmlLoader(AnimationModel.getAnimationFilename(_elemToUse.itemModel.id, true), false);
			_itemAnimLoaderXml = gameObject.AddComponent<ObjectLoader>();
			_itemAnimLoaderXml.SetParams(loader, string.Empty, typeof(string), new CallBackLoad(OnItemXmlLoaded), null);
		}
		else
		{
			_itemInitilized = true;
		}

		if (Character3D.animationModel != null)
		{
			OnPmXmlLoaded(null);
		}
		else
		{
			WwwRes loaderPm = ObjectFactory.instance.GetXmlLoader("android/Anim_pm", false);
			_pmAnimLoaderXml = gameObject.AddComponent<ObjectLoader>();
			_pmAnimLoaderXml.SetParams(loaderPm, string.Empty, typeof(string), new CallBackLoad(OnPmXmlLoaded), null);
		}
	}

	IEnumerator PreloadAnims()
	{
		List<int> animTagToLoad = new List<int>();

		int animTag = _animTag;

		if ( null != _onStartSequence )
		{
			animTag = _onStartSequence.Invoke( -1, true );
		}

		if ( 0 <= animTag )
		{
			animTagToLoad.Add( animTag );
		}

		if ( null != _onAnimStateEnd )
		{
			animTag = _onAnimStateEnd.Invoke( true, true );
		}

		IEnumerator preloadEnum = Main.Instance.PreloadPMAnims( animTagToLoad );
		yield return StartCoroutine( preloadEnum );

		_preloadAnimInitilized = true;

		StartAnimState();
	}
	
	void OnPmXmlLoaded(ObjectLoader obj)
	{
		if (obj != null)
		{
			if (obj.error != null)
			{
				UnityEngine.Debug.LogError(obj.error);
				_perfectMan.activityController.ChangeActivityState(Activity.ACTIVITY_STATES.BEGIN);
				_perfectMan.activityController.ChangeActivityState(Activity.ACTIVITY_STATES.LOOP);
				_perfectMan.activityController.ChangeActivityState(Activity.ACTIVITY_STATES.LOOP_ENDING);
				AskEnd(false);
				return;
			}
			if(Character3D.animationModel == null)
			{
				XMLParser parser = new XMLParser();
				XMLNode node = parser.Parse(obj.Text);
				if (node == null || node.tag != "animations")
				{
					AskEnd(false);
					return;
				}	
				Character3D.animationModel = new AnimationModel(node);
			}
		}
		
		if(Character3D.animationModel == null)
		{
			AskEnd(false);
			return;
		}

		_pmAnimInformation = Character3D.animationModel;
		_pmInitilized = true;
		StartAnimState();
	}
	
	void OnItemXmlLoaded(ObjectLoader obj)
	{
		if (obj.error != null)
		{
			_perfectMan.activityController.ChangeActivityState(Activity.ACTIVITY_STATES.BEGIN);
			_perfectMan.activityController.ChangeActivityState(Activity.ACTIVITY_STATES.LOOP);
			_perfectMan.activityController.ChangeActivityState(Activity.ACTIVITY_STATES.LOOP_ENDING);
			AskEnd(true);
			return;
		}
		
		XMLParser parser = new XMLParser();
		XMLNode node = parser.Parse(obj.Text);

		if (node == null || node.tag != "animations")
		{
			AskEnd(true);
			return;
		}

		_itemAnimInformation = new AnimationModel(node);
		_itemInitilized = true;
		StartAnimState();
	}

	void StartAnimState()
	{
		if (_itemInitilized == true && _startAnimEnable == true && _pmInitilized == true && _preloadAnimInitilized == true)
		{
			if ( _perfectMan.fx != null && _perfectMan.fx.IsFxPlaying(CharacterFX.FX.LOADING) == true)
			{
				_perfectMan.fx.StopFX();
			}
		
			getTarget();

			_timer = 0;
			if (!_initilized)
			{
				_lastAnimTagPlayed = -1;
				_initilized = true;
			}
			
			int animTag = _animTag;
			if (_onStartSequence != null)
			{
				animTag = _onStartSequence.Invoke(_lastAnimTagPlayed, false);
			}
			
			StartSequence(animTag);
		}
		else if ( _pmInitilized == true && _currentSequence == null && _perfectMan.isVisible() == true )
		{
			getTarget();
			
			_timer = 0;
			
			int stand = GDModel.instance.animLoad_Tag;
			
			if ( stand == -1 )
			{
				stand = GDModel.instance.animStand_Tag;
			}

			if ( stand != -1 )
			{
				StartSequence( stand );
			}
		}
	}

	protected void getTarget()
	{
		if (_elemToUse != null)
		{
			_elemToUse.itemModel.animModel = _itemAnimInformation;
			Vector3[] points = _elemToUse.InteractionPointTab;

			Vector2[] poufPoints = _elemToUse.InteractionPoufQuarterTab;

			float fMinDistance = float.MaxValue;
			_onPoufPoint = false;

			if (_elemToUse.itemModel.alwaysAccessible)
			{
				_target = _perfectMan.worldPosition;
			}
			else
			{
				Vector3 vMag;
				if (poufPoints != null)
				{
					foreach (Vector2 point in poufPoints)
					{
						float fMag = Vector2.Distance(point, _perfectMan.position);
						if (fMag == 0)
						{
							_onPoufPoint = true;
							break;
						}
					}
				}
				foreach (Vector3 pos in points)
				{
					Vector3 pos2 = new Vector3(pos.x, pos.y, 0);
					vMag = pos2 - _perfectMan.worldPosition;
					if (vMag.magnitude < fMinDistance)
					{
						_target = pos;
						fMinDistance = vMag.magnitude;
					}
				}
			}
			_originalStateItem = _elemToUse.InnerState;
		}
	}
	
	void SetCharacInObject()
	{
		if (_elemToUse != null && _perfectMan.InsideObject == CharacterConstants.TypeInsideObject.OUTSIDE && false == m_isPMSequence)
		{
			_perfectMan.SetCharacInMiddleOfObject(_elemToUse, _target, false);
		}
	}

	protected virtual void SetOrientationCharacter(float orientation, bool isRelative = false)
	{
		if (_elemToUse != null)
		{
			Vector2 posElem = _elemToUse.position;
			Vector2 posChar = Utils.getQuarterFromWorldPosition(_target).position;
			string position = _elemToUse.Orientation;

			if (posChar.x >= posElem.x && posChar.x < (posElem.x + _elemToUse.width))
			{
				if (posChar.y < posElem.y)
				{
					position = "back2";
				}
				else if (posChar.y > posElem.y)
				{
					position = "front2";
				}
			}
			else if (posChar.y >= posElem.y && posChar.y < (posElem.y + _elemToUse.height))
			{
				if (posChar.x < posElem.x)
				{
					position = "back1";
				}
				else if (posChar.x > posElem.x)
				{
					position = "front1";
				}
			}
			else
			{
				UnityEngine.Debug.LogError("Position character :" + posChar + " Position Elem : " + posElem);
			}


			if (orientation == -1 || isRelative == false)
			{
				position = "lookcamera";
				if (orientation == -1)
				{
					orientation = 0;
				}
			}

			switch (position)
			{
				case "front1":
					_perfectMan.LookAt(_perfectMan.worldPosition + CharacterConstants.ROTATION_UP);
					break;
				case "front2":
					_perfectMan.LookAt(_perfectMan.worldPosition + CharacterConstants.ROTATION_RIGHT);
					break;
				case "back1":
					_perfectMan.LookAt(_perfectMan.worldPosition + CharacterConstants.ROTATION_DOWN);
					break;
				case "back2":
					_perfectMan.LookAt(_perfectMan.worldPosition + CharacterConstants.ROTATION_LEFT);
					break;
				default:
					Vector3 target = Quaternion.AngleAxis(0, Vector3.back) * new Vector3(0, -43.5f, 0);
					_perfectMan.LookAt(_perfectMan.worldPosition + target);
					break;
			}

			if (orientation != -1)
				rotateChar(orientation);
		}
		else
		{
			if (orientation == -1)
			{
				orientation = 0;
			}
			Vector3 target = Quaternion.AngleAxis(orientation, Vector3.back) * new Vector3(0, -43.5f, 0);
			_perfectMan.LookAt(_perfectMan.worldPosition + target);
		}
	}
	
	
	void StartSequence(int sequenceAnimTag = -1)
	{
		_lastAnimDuration = 0;
		_lastAnimTagPlayed = sequenceAnimTag;

		AnimationModel.AnimSequence oldSequence = _currentSequence;
		_currentSequence = null;

		//try to get item animation
		if ( 0 <= sequenceAnimTag )
		{
			bool found = false;

			if ( null != _itemAnimInformation )
			{
				foreach (AnimationModel.AnimSequence seq in _itemAnimInformation.ListStep)
				{
					if (seq.tagID == sequenceAnimTag)
					{
						found = true;
						_currentSequence = seq;
						m_isPMSequence = false;
						break;
					}
				}
			}

			if ( false == found && null != _pmAnimInformation )
			{
				foreach (AnimationModel.AnimSequence seq in _pmAnimInformation.ListStep)
				{
					if (seq.tagID == sequenceAnimTag)
					{
						_currentSequence = seq;
						m_isPMSequence = true;
						break;
					}
				}
			}
		}

		//start sequence
		if ( null == _currentSequence ) //noway to get sequence
		{
			AskEnd();
		}
		else
		{
			_timer = 0;
			StartCoroutine(LaunchSequence());
		}
	}

	protected const string LaunchMPMSequenceName = "LaunchMPMSequence";
	protected const string LaunchMPMObjectSequenceName = "LaunchMPMObjectSequence";
	protected const string LaunchMPMFxSequenceName = "LaunchMPMFxSequence";
	protected const string LaunchMPMSoundSequenceName = "LaunchMPMSoundSequence";
	protected const string GameTimerForSecondsName = "GameTimerForSeconds";
	protected const string PreloadEverythingName = "PreloadEverything";
	
	void EndSequence(string name)
	{
		_countEndSequence++;
		if (_countEndSequence > 3)
		{
			_perfectMan.showShadow(_perfectMan.IsVisible);

			if (_elemHidden)
			{
				_elemToUse.SetVisible(true);
			}
			if (!_initilized)
			{
				StartAnimState();
			}
			else if (_onStartSequence != null && !_isEnding)
			{
				int newAnim = _onStartSequence.Invoke(_lastAnimTagPlayed, false);
				StartSequence(newAnim);
			}
			else
			{
				AskEnd(_isEnding);
			}
		}
	}

	void Update()
	{
		_timer += Main.Instance.gameDeltaTime;
		_lastAnimDuration += Main.Instance.gameDeltaTime;
	}

	IEnumerator PreloadEverything()
	{
		if ( null == _currentSequence || null == _currentSequence.list )
		{
			yield break;
		}
		
		if ( _currentSequence == _previousSequenceLoaded )
		{
			yield break;
		}
		_previousSequenceLoaded = _currentSequence;
		
		foreach (AnimationModel.AnimElem elem in _currentSequence.list)
		{
			if ( !ActivityAnimState.CanPlayAnim( _elemToUse, elem ) )
			{
				continue;
			}

			switch (elem.type)
			{
			case "anim 3d":
				{
					string anim3d = string.Empty;
					if ( null == _elemToUse )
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
					
					IEnumerator preloadAnimation = _perfectMan.PreloadAnimation( elem, anim3d );
					yield return _perfectMan.StartCoroutine( preloadAnimation );

					break;
				}
			case "sound":
				{
					WwwRes soundLoader =  ObjectFactory.instance.GetSoundLoader("audio/android/sounds/", elem.name); 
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

		StopCoroutine(PreloadEverythingName);
		yield return StartCoroutine(PreloadEverythingName);
		
		_listAnimPerfectManSequence = new List<AnimationModel.AnimElem>();
		_listFrameObjectSequence = new List<AnimationModel.AnimElem>();
		_listFxSequence = new List<AnimationModel.AnimElem>();
		_listSoundSequence = new List<AnimationModel.AnimElem>();
		_currentAnimPerfectManSequence = 0;
		_currentAnimItemSequence = 0;
		_currentFxSequence = 0;
		_currentSoundSequence = 0;
		_timer = 0;

		foreach (AnimationModel.AnimElem elem in _currentSequence.list)
		{
			if ( !ActivityAnimState.CanPlayAnim( _elemToUse, elem ) )
			{
				continue;
			}
			
			switch (elem.type)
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
		
		StopCoroutine(LaunchMPMSequenceName);
		StopCoroutine(LaunchMPMObjectSequenceName);
		StopCoroutine(LaunchMPMFxSequenceName);
		StopCoroutine(LaunchMPMSoundSequenceName);
		StopCoroutine(GameTimerForSecondsName);
		
		StartCoroutine(LaunchMPMSequenceName);
		StartCoroutine(LaunchMPMObjectSequenceName);
		StartCoroutine(LaunchMPMFxSequenceName);
		StartCoroutine(LaunchMPMSoundSequenceName);
	}

	IEnumerator LaunchMPMSoundSequence()
	{
		float temporisation = 0;
		
		if (_listSoundSequence.Count > _currentSoundSequence)
		{
			AnimationModel.AnimElem elem = _listSoundSequence[_currentSoundSequence];
			temporisation = elem.timeInMs / 1000.0f - _timer;
			if (temporisation > 0)
			{
				yield return WaitGameForSeconds(temporisation);
			}
			
			if (elem.type == "sound")
			{
				SoundManager.Instance.PlaySFX(elem.name, false);
			}
			else
			{
				throw new Exception("Animation type unknown in ActivityAnimState : " + elem.type);
			}
			StartCoroutine(WaitForNextSoundStep());
		}
		else
		{
			EndSequence(LaunchMPMSoundSequenceName);
		}
	}
	
	IEnumerator WaitForNextSoundStep()
	{
		float timeToWait = 0;
		if ( null != _listSoundSequence && _listSoundSequence.Count > _currentSoundSequence )
		{
			AnimationModel.AnimElem elem = _listSoundSequence[_currentSoundSequence];
			if (elem.durationInMs != -1)
			{
				timeToWait = elem.durationInMs/1000;
			}
			if (timeToWait > 0)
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

	static void playSpecialFx( Character perfectMan, CharacterFX.FX fx, bool bloop, AnimationModel.AnimElem elem )
	{
		perfectMan.fx.StartFX( fx, bloop, elem.offsetx, elem.offsety, elem.offsetz, elem.scalex, elem.scaley );
	}

	public static void playAnimElementFX( Character perfectMan, AnimationModel.AnimElem elem )
	{
		bool bloop = ( elem.durationInMs == -1 );

		if (elem.name == "PM/inlove")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.IN_LOVE, bloop, elem );
		}
		else if (elem.name == "PM/sleep")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.SLEEP, bloop, elem );			
		}
		else if (elem.name == "PM/hurted")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.HURTED, bloop, elem );				
		}
		else if (elem.name == "PM/flies")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.FLIES, bloop, elem );
		}
		else if (elem.name == "PM/flies2")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.FLIES2, bloop, elem );				
		}
		else if (elem.name == "PM/waterclean")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.WATER_CLEAN, bloop, elem );
		}
		else if (elem.name == "PM/dust")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.DUST, bloop, elem );
			
		}
		else if (elem.name == "PM/shine")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.SHINE, bloop, elem );
			
		}
		else if (elem.name == "PM/music")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.MUSIC_NOTES, bloop, elem );
		}
		else if (elem.name == "PM/exclamation")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.EXCLAMATION, bloop, elem );
			
		}
		else if (elem.name == "PM/impact01")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.IMPACT_01, bloop, elem );
			
		}
		else if (elem.name == "PM/impact02")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.IMPACT_02, bloop, elem );
			
		}
		else if (elem.name == "PM/white smoke")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.WHITE_SMOKE, bloop, elem );
			
		}
		else if (elem.name == "PM/fart")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.FART, bloop, elem );
			
		}
		else if (elem.name == "PM/pouf star")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.POUF_STAR, bloop, elem );
			
		}
		else if (elem.name == "PM/pouf star small")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.POUF_STAR_SMALL, bloop, elem );
			
		}
		else if (elem.name == "PM/eat fridge")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.EAT_FRIDGE, bloop, elem );
		}
		else if (elem.name == "PM/bubbles pink")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.BUBBLES_PINK, bloop, elem );
			
		}
		else if (elem.name == "PM/bubbles blue")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.BUBBLES_BLUE, bloop, elem );
			
		}
		else if (elem.name == "PM/loading")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.LOADING, bloop, elem );
			
		}
		else if (elem.name == "PM/intro_box_01")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.INTRO_BOX_01, bloop, elem );
		}
		else if (elem.name == "PM/intro_box_02")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.INTRO_BOX_02, bloop, elem );
		}
		else if (elem.name == "PM/intro_box_03")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.INTRO_BOX_03, bloop, elem );
		}
		else if (elem.name == "PM/fx_urine_01")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.FX_URINE_01, bloop, elem );
		}
		else if (elem.name == "PM/fx_urine_02")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.FX_URINE_02, bloop, elem );
		}
		else if (elem.name == "PM/fx_urine_03")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.FX_URINE_03, bloop, elem );
		}
		else if (elem.name == "PM/fx_urine_04")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.FX_URINE_04, bloop, elem );
		}
		else if (elem.name == "PM/what")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.WHAT, bloop, elem );
		}
		else if (elem.name == "PM/vomit")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.VOMIT, bloop, elem );
		}
		else if (elem.name == "PM/hungry")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.HUNGRY, bloop, elem );
		}
		else if (elem.name == "PM/crash")
		{
			playSpecialFx( perfectMan, CharacterFX.FX.CRASH, bloop, elem );
		}
		else if (elem.name == "PM/none")
		{
			perfectMan.fx.StopFX();
		}
		else
		{
			perfectMan.PlayFx( elem.name, elem.offsetx, elem.offsety, elem.offsetz, elem.scalex, elem.scaley, false );
		}
	}

	IEnumerator LaunchMPMFxSequence()
	{
		float temporisation = 0;
		
		if (_listFxSequence.Count > _currentFxSequence)
		{
			AnimationModel.AnimElem elem = _listFxSequence[_currentFxSequence];
			temporisation = elem.timeInMs / 1000.0f - _timer;
			if (temporisation > 0)
			{
				yield return WaitGameForSeconds(temporisation);
			}

			if (elem.type == "fx")
			{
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
					if (elem.fxOnObject == false)
					{
						_perfectMan.fx.m_elemUsed = null;
					}
					else
					{
						_perfectMan.fx.m_elemUsed = _elemToUse;
					}
					_fxUsed = true;

					playAnimElementFX( _perfectMan, elem );
				}
			}
			else
			{
				throw new Exception("Animation type unknown in ActivityAnimState : " + elem.type);
			}
			
			StartCoroutine(WaitForNextFxStep());
		}
		else
		{
			EndSequence(LaunchMPMFxSequenceName);
		}
	}
	
	IEnumerator WaitForNextFxStep()
	{
		float timeToWait = 0;
		AnimationModel.AnimElem elem = _listFxSequence[_currentFxSequence];
		if (elem.durationInMs != -1)
		{
			timeToWait = elem.durationInMs/1000;
		}
		if (timeToWait > 0)
		{
			yield return WaitGameForSeconds(timeToWait);
		}
		
		_currentFxSequence++;
		StartCoroutine(LaunchMPMFxSequence());
	}
	
	IEnumerator LaunchMPMObjectSequence()
	{
		if (_listFrameObjectSequence.Count > _currentAnimItemSequence)
		{
			AnimationModel.AnimElem elem = _listFrameObjectSequence[_currentAnimItemSequence];
			bool found = false;
			float temporisation = elem.timeInMs / 1000.0f - _timer;
			if (temporisation > 0)
			{
				yield return WaitGameForSeconds(temporisation);
			}

			if (elem.name == "hide object")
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
				if (found == true)
				{
					_elemToUse.SetInnerState(elem.name);
					_elemToUse.SetVisible(true);
				}
				else
				{
					UnityEngine.Debug.LogError("State " + elem.name + " doesn't exist in " + _elemToUse.name);
				}
			}
			
			StartCoroutine(WaitForNextObjectStep());
		}
		else
		{
			EndSequence(LaunchMPMObjectSequenceName);
		}
	}
	
	IEnumerator WaitForNextObjectStep()
	{
		float timeToWait = 0;
		AnimationModel.AnimElem elem = _listFrameObjectSequence[_currentAnimItemSequence];
		if (elem.durationInMs != -1)
		{
			timeToWait = elem.durationInMs/1000;
		}
		if (timeToWait > 0)
		{
			yield return WaitGameForSeconds(timeToWait);
		}
		
		_currentAnimItemSequence++;
		StartCoroutine(LaunchMPMObjectSequence());
	}
	
	IEnumerator LaunchMPMSequence()
	{
		float temporisation = 0;
		
		if (_perfectMan.activityController != null && _perfectMan.activityController.MustBeInObject == true)
		{
			SetCharacInObject();
		}
		else
		{
			_perfectMan.SetCharacOutObject();
		}
		
		if (_listAnimPerfectManSequence.Count > _currentAnimPerfectManSequence)
		{
			AnimationModel.AnimElem elem = _listAnimPerfectManSequence[_currentAnimPerfectManSequence];
			temporisation = elem.timeInMs / 1000.0f - _timer;
			if (temporisation > 0)
			{
				yield return WaitGameForSeconds(temporisation);
			}
			
			if (_initilized)
			{
				SetOrientationCharacter(elem.orientation, elem.relativeOrientation);
			}
			
			if (elem.forcelayerPM == 1)
			{
				_perfectMan.SetCharacInFrontOfObject(_elemToUse, _target, false);
			}
			else if (elem.forcelayerPM == -1)
			{
				_perfectMan.SetCharacBehindObject(_elemToUse, _target, false);
			}
			
			bool bAnim = elem.type == "anim 3d";
			if (bAnim == true)
			{
				string anim3d = string.Empty;
				if ( null == _elemToUse )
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
				
				IEnumerator playAnim = _perfectMan.PlayAnimation( elem, anim3d );
				yield return _perfectMan.StartCoroutine( playAnim );
			}

			if(!bAnim)
			{
				throw new Exception("Animation type unknown in ActivityAnimState : " + elem.type);
			}
			StartCoroutine(WaitForNextPerfectManStep());
		}
		else
		{
			EndSequence(LaunchMPMSequenceName);
		}
	}
	
	IEnumerator WaitForNextPerfectManStep()
	{
		float timeToWait = 0;
		AnimationModel.AnimElem elem = null;
		if ( null != _listAnimPerfectManSequence && _listAnimPerfectManSequence.Count > _currentAnimPerfectManSequence && 0 <= _currentAnimPerfectManSequence )
		{
			elem = _listAnimPerfectManSequence[_currentAnimPerfectManSequence];
		}
		
		if ( null != elem )
		{
			if (elem.durationInMs != -1)
			{
				timeToWait = elem.durationInMs/1000;
			}
			else if (elem.type == "anim 3d")
			{
				timeToWait = _perfectMan.AnimationLength(elem.name);
				timeToWait -= Time.fixedDeltaTime*2;
			}
			else if (elem.type == "fx")
			{
				timeToWait = 0.0f;

			}
		}
		
		if (timeToWait > 0)
		{
			yield return WaitGameForSeconds(timeToWait);
		}
		
		_currentAnimPerfectManSequence++;
		
		StartCoroutine(LaunchMPMSequence());
	}
	
	void rotateChar(float angle)
	{
		_perfectMan.RotateModel(angle);
	}

	public virtual void AskEnd(bool forceEnd = false)
	{
		string logMessage = "AnimState(" + m_animStateID + ").AskEnd";

		if (_elemHidden == true && _elemToUse != null)
		{
			_elemToUse.SetVisible(true);
		}
		if (_perfectMan == null)
		{
			return;
		}
		if (_fxUsed == true)
		{
			_perfectMan.fx.StopFX();
		}
		if ((object)this != (object)_perfectMan.currentAnimState)
		{
			return;
		}
		
		if (_hasEnded == true)
		{
			return;
		}
		if (_askEnd == true)
		{
			return;
		}
		if (_isEnding == true && forceEnd == false)
		{
			return;
		}
		
		_askEnd = true;
		
		int animTag = -1;
		if ( null != _onAnimStateEnd )
		{
			animTag = _onAnimStateEnd.Invoke( _isEnding, false );
		}
		_isEnding = true;
		StopAllCoroutines();
		
		if ( 0 <= animTag && false == forceEnd && true == _initilized )
		{

			StartSequence( animTag );
			// A tag with no item or character sequence leaves none running: end below.
			if ( null != _currentSequence )
			{
				_askEnd = false;
				return;
			}
		}
		{
			_hasEnded = true;
			_perfectMan.ShowAllClothType(true);

			StopAllCoroutines();
			Destroy(_pmAnimLoaderXml);
			Destroy(_itemAnimLoaderXml);
			if (_elemToUse != null)
			{
				_elemToUse.SetInnerState(_originalStateItem);
			}
			if (_perfectMan != null)
			{
				_perfectMan.SetCharacOutObject();
				_perfectMan.CompleteAnimState();
			}

			Destroy(this);

			_askEnd = false; 
		}
	}
	
	public virtual void OnDestroy()
	{
		string logMessage = "AnimState(" + m_animStateID + ").OnDestroy";

		if ( null != gameObject )
		{
			_perfectMan = gameObject.GetComponent<Character>();

			if ( null != _perfectMan )
			{
				_perfectMan.OnDestroyAnimState( this );
			}
		}
	}
	
	public Coroutine WaitGameForSeconds(float duration)
	{
		return StartCoroutine(GameTimerForSecondsName, duration);
	}

	public IEnumerator GameTimerForSeconds( float duration )
	{
		while(duration > 0.0f)
		{
			if (Main.Instance == null || Main.Instance.isGamePaused == false)
			{
				duration -= Time.deltaTime;
			}
			yield return null;
		}
	}
}
