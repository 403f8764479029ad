/*
 * Plays a movie clip in three phases, start, loop and end, each mapped to one state index of the
 * clip. SetMCObject attaches the clip, maps only the loop phase (to state 0), and stops it. Play
 * begins at START. Update then moves from phase to phase when the elapsed time reaches the phase
 * duration recorded by SetClipState. Stop either asks the current run to finish through END or
 * stops and hides the clip at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class MCAnimation : MonoBehaviour
{
	public enum CLIP_STATE
	{
		START,
		LOOP,
		END,
		STOP,
	}
	
	private GameObject m_mcObj = null;
	private MelviFen.Unity.UMovieClip m_MovieClip = null;
	
	private CLIP_STATE m_currentClipState = CLIP_STATE.STOP;
	private float m_stateTimer = 0.0f;
	private bool m_playEnd = false;
	private bool m_loopAnim = false;
	/// <summary>
	/// Indexed by START, LOOP and END; -1 means the phase has no clip state and is skipped at play
	/// time.
	/// </summary>
	private int[] m_stateIndexTab = new int[3] {-1 ,-1 ,-1 };
	/// <summary>
	/// Duration of each phase's clip state, read when the state is assigned.
	/// </summary>
	private float[] m_stateDurationTab = new float[3] ;
	
	void Awake()
	{
	}

	void Start()
	{
	}
	
	public void SetMCObject( GameObject _mcObject )
	{
		m_mcObj = _mcObject;
		
		if (m_mcObj != null)
		{ 
		 	// Once until a phase plays; PlayState switches to Loop only for the LOOP phase.
		 	Utils.SetWrapAnimationRecursively(m_mcObj,WrapMode.Once);
		 	
		 	m_mcObj.transform.parent = gameObject.transform;
			m_mcObj.transform.localPosition = new Vector3(0.0f,0.0f,-1.0f);
			
			Utils.SetLayerRecursively(m_mcObj, gameObject.layer);

			m_MovieClip = m_mcObj.GetComponent<MelviFen.Unity.UMovieClip>();
			
			m_stateIndexTab[(int)CLIP_STATE.START] = -1;
			m_stateIndexTab[(int)CLIP_STATE.END] = -1;
			
			SetClipState(CLIP_STATE.LOOP, 0);
			
			// Stops and hides the clip at once, so nothing plays until Play is called.
			Stop(true);
		}
		else
		{
			m_MovieClip = null;
		}
	}
	
	void Update()
	{
		if (m_MovieClip != null)
		{
			bool stateEnd = false;
			if (m_currentClipState != CLIP_STATE.STOP)
			{
				m_stateTimer += Time.deltaTime;
				// STOP has no slot in these three-entry tables, which is why the timer check is
				// limited to the other states.
				if (m_stateTimer >= m_stateDurationTab[(int)m_currentClipState])
				{
					stateEnd = true;
				}
			}
			
			switch (m_currentClipState)
			{
				case CLIP_STATE.STOP:
				break;
				
				case CLIP_STATE.START:
					if (stateEnd)
					{
						if (!m_playEnd)
						{
							PlayState(CLIP_STATE.LOOP);
						}
						else
						{
							PlayState(CLIP_STATE.END);
						}
					}
				break;
				
				case CLIP_STATE.LOOP:
					if (stateEnd)
					{
						// When looping is off or an end has been requested, the loop goes to END
						// after one run.
						if (m_loopAnim && !m_playEnd)
						{
							PlayState(CLIP_STATE.LOOP);
						}
						else
						{
							PlayState(CLIP_STATE.END);
						}
					}
				break;
				
				case CLIP_STATE.END:
					if (stateEnd)
					{
						Stop(true);
					}
				break;
			}
		}
	}
	
	public void Play( bool _loop)
	{
		m_loopAnim = _loop;
		m_playEnd = false;
		PlayState(CLIP_STATE.START);
	}
	
	public void Stop(bool _dontPlayEnd = false)
	{
		if (_dontPlayEnd == false && m_currentClipState != CLIP_STATE.STOP)
		{
			// Only records the request; Update moves to END once the current phase's duration has
			// passed.
			m_playEnd = true;
		}
		else
		{
			m_currentClipState = CLIP_STATE.STOP;
			m_MovieClip.Stop();
			m_MovieClip.Visible = false;
		}
	}
	
	private void PlayState(CLIP_STATE _state)
	{
		
		if(_state == CLIP_STATE.LOOP)
		{
			Utils.SetWrapAnimationRecursively(m_mcObj.gameObject,WrapMode.Loop);
		}
		else
		{
			Utils.SetWrapAnimationRecursively(m_mcObj.gameObject,WrapMode.Once);
		}
		
		if (_state == CLIP_STATE.STOP)
		{
			Stop(true);
		}
		else if (m_stateIndexTab[(int)_state] == -1)
		{
			// An unmapped phase falls through to the next: START at -1 goes to LOOP, LOOP at -1
			// goes to END, and END at -1 reaches STOP, which stops the clip.
			int newState = (int)(_state+1);
			PlayState((CLIP_STATE)newState);
		}
		else
		{
			// Calls the int overload; an index outside the clip's states stops the animation
			// instead.
			if(PlayState(m_stateIndexTab[(int)_state]))
			{
				m_currentClipState = _state;
				m_stateTimer = 0.0f;
			}
			else
			{
				Stop(true);
			}
		}
	}
	
	private bool PlayState( int _stateIndex )
	{
		if(m_MovieClip != null && _stateIndex >= 0 && _stateIndex < m_MovieClip.NbStates )
		{
			m_MovieClip.Visible = true;
			m_MovieClip.Stop();
			m_MovieClip.SetState(_stateIndex);
			m_MovieClip.Play();
			return true;
		}
		
		return false;
	}
	
	public bool isPlaying
	{
		get
		{
			return m_currentClipState != CLIP_STATE.STOP;
		}
	}
	
	public bool isAnimLoop
	{
		get{ return m_loopAnim; }
		set{ m_loopAnim = value; }
	}
	
	/// <summary>
	/// Searches the clip's state names in order; an unknown name leaves the mapping unchanged.
	/// </summary>
	public void SetClipState(CLIP_STATE _state, string _stateName)
	{
		if(m_MovieClip != null )
		{
			int stateIndex = 0;
			foreach (string stateVar in m_MovieClip.states)
			{
				if (stateVar == _stateName)
				{
					SetClipState(_state, stateIndex);
					return;
				}
				
				stateIndex++;
			}
		}
	}
	
	public void SetClipState(CLIP_STATE _state, int _stateIndex)
	{
		if(m_MovieClip != null && _stateIndex >= 0 && _stateIndex < m_MovieClip.NbStates && _state != CLIP_STATE.STOP)
		{
			m_stateIndexTab[(int)_state] = _stateIndex;
			m_stateDurationTab[(int)_state] = Utils.GetMCStateAnimationTimeInt(m_MovieClip, _stateIndex);
			
			// A mapping change while looping restarts the LOOP phase, so a new loop state shows at
			// once.
			if (m_currentClipState == CLIP_STATE.LOOP  && !m_playEnd)
			{
				PlayState(CLIP_STATE.LOOP);
			}
		}
		else if (_state != CLIP_STATE.STOP)
		{
			// An invalid index unmaps the phase, so playback skips it.
			m_stateIndexTab[(int)_state] = -1;
		}
	}
	
	public void SetTxt( string _txtTag, string _txt )
	{
		if(m_MovieClip != null )
		{
			// Every text component under every clip with the tag gets the same text, including
			// inactive ones.
			MelviFen.Unity.UMovieClipBase[] foundMC = m_MovieClip.FindAllByTag(_txtTag);
			foreach (MelviFen.Unity.UMovieClipBase mcVar in foundMC)
			{
				MelviFen.Unity.UMovieClipText[] mcTxtList = mcVar.GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true);
				foreach (MelviFen.Unity.UMovieClipText mcTxtVar in mcTxtList)
				{
					if (mcTxtVar != null)
					{
						mcTxtVar.SetText( _txt );
					}
				}
			}
		}
	}
	
	public List<MelviFen.Unity.UMovieClipText> GetTxtList( string _txtTag)
	{
		// Stays null when no clip is set; it is an empty list when no tagged text exists.
		List<MelviFen.Unity.UMovieClipText> RetList = null;
			
		if(m_MovieClip != null)
		{
			RetList = new List<MelviFen.Unity.UMovieClipText>();
			MelviFen.Unity.UMovieClipBase[] foundMC = m_MovieClip.FindAllByTag(_txtTag);
			foreach (MelviFen.Unity.UMovieClipBase mcVar in foundMC)
			{
				MelviFen.Unity.UMovieClipText[] mcTxtList = mcVar.GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true);
				foreach (MelviFen.Unity.UMovieClipText mcTxtVar in mcTxtList)
				{
					if (mcTxtVar != null)
					{
						RetList.Add(mcTxtVar);
					}
				}
			}
		}
		
		return RetList;
	}
	
	public void SetMCVisible(string _mcTag, bool _visible)
	{
		if(m_MovieClip != null)
		{
			MelviFen.Unity.UMovieClipBase[] foundMC = m_MovieClip.FindAllByTag(_mcTag);
			foreach (MelviFen.Unity.UMovieClipBase mcVar in foundMC)
			{
				mcVar.Visible = _visible;
			}
		}
	}
	
	public void SetLayerVisible(string _layerName, bool _visible )
	{
		if (m_MovieClip != null)
		{
			MelviFen.Unity.UMovieClipLayer[] layers = m_MovieClip.GetComponentsInChildren<MelviFen.Unity.UMovieClipLayer>(true);
			foreach (MelviFen.Unity.UMovieClipLayer layer in layers)
			{
				// Layers are matched by object name, and every layer with that name is changed.
				if (layer.name == _layerName)
				{
					layer.Visible = _visible;
				}
			}
		}
	}
}
