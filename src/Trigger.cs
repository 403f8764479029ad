/*
 * Tracks triggers that mark objects with an arrow and a blink. Each Trigger wraps a TriggerModel,
 * takes an increasing ID and owns TriggerBehaviour components that link back to it by that ID.
 * Each behaviour re-resolves its Trigger through TriggerManager whenever it needs it and destroys
 * itself when the lookup fails. The Trigger's enabled, sleeping and removed states decide whether
 * each behaviour's arrow and blink are shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Trigger: IDisposable
{
	public TriggerModel		model = null;
	
	private static int		UniqueID	= 0;
	public 		int			triggerID	= -1;
	
	private bool			_isEnabled	= true;
	private bool			_isRemoved	= false;
	private bool			_isSleeping	= false;

	public 	bool			isSleeping	{ get { return _isSleeping;} }
	/// <summary>
	/// Removal and sleeping both override the flag, so a sleeping trigger reads as disabled yet
	/// keeps _isEnabled for when it wakes.
	/// </summary>
	public  bool 			isEnabled	{ get { if (isRemoved) return false; if(isSleeping) return false;  return _isEnabled; } }
	public  bool 			isRemoved	{ get { return _isRemoved; } }
	public  bool 			isFriendTrigger	{ get { return model.isFriendTrigger; } }

	List<TriggerBehaviour>	triggerBehaviorList = new List<TriggerBehaviour>();
	
	public Trigger(TriggerModel triggerModel)
	{
		// IDs come from a static counter and are not reused within a run.
		triggerID = UniqueID;
		UniqueID++;
		
		model = triggerModel;
	}

	public void Dispose()
	{
	    Dispose(true);
	    System.GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Only the explicit Dispose path unregisters the trigger and destroys its behaviour
	/// components; the finalizer path does nothing.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
	    if (disposing)
	    {
	        if (TriggerManager.instance != null)
		        TriggerManager.instance.RemoveTrigger( triggerID );
			// Remove Behaviors
			foreach( TriggerBehaviour trigBehavior in triggerBehaviorList )
	        {
				if( trigBehavior != null )
					GameObject.Destroy( trigBehavior );
	        }
	    }
	}

	~Trigger()
	{
	    Dispose(false);
	}
	

	public void AddTriggerBehaviour( TriggerBehaviour triggerBehavior )
	{
		if( triggerBehavior == null )
			return;

		triggerBehaviorList.Add( triggerBehavior );
		// The behaviour finds its Trigger through this ID, so the ID must be in place before the
		// behaviour's Start runs.
		triggerBehavior.triggerID = triggerID;
	}

	public void RemoveTriggerBehaviour( TriggerBehaviour triggerBehavior )
	{
		if( triggerBehavior == null )
			return;

		if( triggerBehaviorList != null )
		{
			triggerBehaviorList.Remove( triggerBehavior );
			GameObject.Destroy( triggerBehavior );
		}
	}
	  
	/// <summary>
	/// A disabled, sleeping or removed trigger answers NoTrigger. Otherwise the trigger is
	/// unregistered when a callback returns true, when removeOnPressed is set or when there is no
	/// model. The action (Execute without a model) is still returned for this press.
	/// </summary>
	public TriggerModel.ON_PRESSED OnPressed( TriggerBehaviour triggerBehaviour = null )
	{
		if( !isEnabled )
			return TriggerModel.ON_PRESSED.NoTrigger;

		if( model != null )
		{
			// Callback in TriggerModel
			if( model.OnPressedCallBack != null && model.OnPressedCallBack( model ) )
				TriggerManager.instance.RemoveTrigger( triggerID );

			if( model.removeOnPressed )
				TriggerManager.instance.RemoveTrigger( triggerID );
		}
		else
			TriggerManager.instance.RemoveTrigger( triggerID );

		return onPressedAction;
	}

	public void EnableTrigger( bool enable )
	{
		if( _isRemoved )
			return;
		
		_isEnabled = enable;

		// Re-running the manager's check on each behaviour's object lets it reapply the new state.
		foreach( TriggerBehaviour trigBehav in triggerBehaviorList )
		{
			TriggerManager.instance.CheckTriggersOnGameObject( trigBehav.gameObject );
		}
	}

	public void Remove()
	{
		_isRemoved = true;

		// Little trick to work when the currentTriggerIndex is on this triggerID
		_isEnabled = false;

		TriggerManager.instance.RemoveTrigger( triggerID );

		foreach( TriggerBehaviour trigBehavior in triggerBehaviorList )
		{
			if( trigBehavior != null )
				GameObject.Destroy( trigBehavior );
		}
	}

	public TriggerModel.ON_PRESSED onPressedAction
	{
		get
		{
			if( model != null )
				return model.onPressedAction;

			return TriggerModel.ON_PRESSED.Execute;
		}
	}

	/// <summary>
	/// Re-applying each behaviour's stored visibility hides the arrows while asleep, because
	/// SetVisible consults trigger.isEnabled; AwakeTrigger does the reverse.
	/// </summary>
	public void SleepTrigger()
	{
		if( !isSleeping )
		{
			_isSleeping = true;

			// Refresh visibility
			foreach( TriggerBehaviour trigBehavior in triggerBehaviorList )
			{
				trigBehavior.SetVisible( trigBehavior.isVisible );
			}
		}
	}

	public void AwakeTrigger()
	{
		if( isSleeping )
		{
			_isSleeping = false;
			// Refresh visibility
			foreach( TriggerBehaviour trigBehavior in triggerBehaviorList )
			{
				trigBehavior.SetVisible( trigBehavior.isVisible );
			}
		}
	}
}

/* TriggerBehaviour to add an arrow on any gameObject with a collider.
 * Add this script via code :
 * 
 *	TriggerBehaviour tBehav = gameObject.AddComponent<TriggerBehaviour>();
 */
	
public class TriggerBehaviour : MonoBehaviour
{
	private const int HILIGHT_TUTO_LAYER	= 11;
	private const int HILIGHT_TUTO2_LAYER	= 18;

	public int 				triggerID = -1;
	
	// Arrow
	private GameObject m_arrowObject = null;

	private float						m_blinkTimer = 0.0f;
	
	// status
	private bool						m_isEnabled = true;
	private bool						m_isVisible = true;
	private bool						m_blink		= false;
	

	private GUIButton					m_guiButton;

	public bool							isVisible	{ get { return m_isVisible; } }
	public bool							isEnabled 	{ get { return m_isEnabled; } }
		
	private void init()
	{
	}

	/// <summary>
	/// On a missing trigger or model, the component schedules its own destruction. Unity defers
	/// Destroy, so the trigger, possibly null, is still returned for callers to check.
	/// </summary>
	Trigger GetTrigger()
	{
		Trigger trigger = TriggerManager.instance.GetTrigger( triggerID );
		if( trigger == null || trigger.model == null )
			Destroy( this );

		return trigger;
	}
	
	void Start()
	{
		Trigger trigger = GetTrigger();
		if( trigger == null )
			return;

		m_guiButton = gameObject.GetComponent<GUIButton>();

		if (trigger.model.showArrow)
		{
			m_arrowObject = GameObject.Instantiate( Resources.Load( "Models/960x640/FX/FX_FX_tuto_mc_fx_tuto_1" ) ) as GameObject;

			int layer = gameObject.layer;
			// Arrows for button triggers go to the highlight layer, and arrows on either highlight
			// layer sit at z -1 instead of -20000.
			if (trigger.model.triggerType == TriggerModel.TRIGGER_TYPE.Button)
				layer = HILIGHT_TUTO_LAYER;
			Utils.SetLayerRecursively( m_arrowObject, layer );
			
			MelviFen.Unity.UMovieClip arrowMC = m_arrowObject.GetComponent<MelviFen.Unity.UMovieClip>();
			arrowMC.transform.Rotate( Vector3.back, trigger.model.arrowAngle);
			arrowMC.name = "Trigger_Arrow";
			
			m_arrowObject.transform.parent = gameObject.transform;
            m_arrowObject.transform.localScale = new Vector3( trigger.model.arrowScale, trigger.model.arrowScale, 0f);

			float z = -20000;
			if (layer == HILIGHT_TUTO_LAYER || layer == HILIGHT_TUTO2_LAYER)
				z = -1;

			// The offset is rotated by the arrow's own angle: an angle of 90 with an offset of 10
			// turns (-10, 0) into a local position of (0, 10).
			Vector3 arrowOffset = new Vector3( -trigger.model.arrowOffset, 0, z );
			arrowOffset = Quaternion.Euler( 0, 0 , -trigger.model.arrowAngle ) * arrowOffset;
			m_arrowObject.transform.localPosition = arrowOffset;
		}

		// Force the update of trigger
		EnableTrigger( true, true );
	}
	
	void OnDestroy()
	{
		// Restores white renderers before this component goes away.
		Blink( false );

		if( m_arrowObject != null )
			GameObject.Destroy( m_arrowObject.gameObject );

		TriggerManager.instance.OnTriggerBehaviourDestroy( this );
	}

	void Update()
	{
		Trigger trigger = GetTrigger();
		if( trigger == null )
			return;
		
		ManageButton();
		// blink
		if (trigger.model.blink && isEnabled && trigger.isEnabled && m_isVisible)
		{
			// Blink flips every 0.1 seconds while the model asks for it and both this behaviour
			// and its trigger are enabled and visible. Any other state forces the normal color.
			m_blinkTimer += Time.deltaTime;
			if (m_blinkTimer > 0.1)
			{
				m_blinkTimer = 0;
				Blink( !m_blink );
			}
		}
		else
			Blink(false);
	}
	
	public void EnableTrigger( bool enable, bool checkTriggers = true )
	{
		m_isEnabled = enable;
		
		// Refresh visibility
		SetVisible( m_isVisible );

		if( m_isEnabled == false )
			Blink( false );

		if( checkTriggers )
		{
			TriggerManager.instance.CheckTriggersOnGameObject( gameObject );
		}
	}

	/// <summary>
	/// The requested visibility is stored as given, but the arrow shows only while this behaviour
	/// and its trigger are enabled and any GUIButton is neither locked nor toggled.
	/// </summary>
	public void SetVisible( bool enable )
	{
		m_isVisible = enable;
		
		bool arrowActive = m_isVisible;
		
		Trigger trigger = GetTrigger();
		if( m_isEnabled == false || ( trigger != null && !trigger.isEnabled ) || !IsVisibleOnButton() )
		{
			arrowActive = false;
		}

		if( m_arrowObject != null )
			m_arrowObject.active = arrowActive;
	}
		
	public void Blink( bool enable )
	{
		if( m_blink != enable )
		{
			m_blink = enable;
			
			Color color = Color.white;
			if( m_blink )
				color = Color.yellow;
			
			// The children include the arrow, so its renderers are set back to white below,
			// leaving only the object itself blinking yellow.
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
			
			foreach( Renderer renderer in renderers )
			{
                renderer.material.color = color;
			}
			
			if( m_arrowObject != null )
			{
				renderers = m_arrowObject.gameObject.GetComponentsInChildren<Renderer>();
				
				foreach( Renderer renderer in renderers )
				{
					renderer.material.color = Color.white;
				}
			}

		}
	}

	bool IsVisibleOnButton()
	{
		bool visible = true;
		
		if( m_guiButton != null )
		{
			visible = !m_guiButton.isLocked && !m_guiButton.IsToggled();
		}
		
		return visible;
	}

	/**
	 * @return true if button is visible on screen else false
	 */
	bool ManageButton()
	{
		// Only buttons are re-evaluated each frame, since their lock and toggle state can change
		// between frames.
		if( m_guiButton != null )
		{
			RefreshVisible();
		}

		return isVisible;
	}

	void RefreshVisible()
	{
		SetVisible( m_isVisible );
	}
}
