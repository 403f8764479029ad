/*
 * Plays the animation sequences for a character's current activity, optionally together with an
 * item being used and a tool. SetParams takes the item, Init checks that the character can reach
 * it, and LaunchActivity starts the XML loaders and animation preloading side by side. Each loader
 * callback sets one ready flag and calls OnAnimLoaded, which plays a loading or standing sequence
 * until all four flags are set and then switches to tags from the activity controller. Each
 * sequence is split into four tracks: character animation, item state, FX and sound. Each track is
 * a coroutine chain that reports to EndSequence when its list runs out, and once all four have
 * finished the next tag is requested. A negative tag, a load failure or an outside call ends
 * everything through AskEnd, which restores the item and character and destroys this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivityAnimState : MonoBehaviour, IAnimationState
{
	/// <summary>
	/// These names match the string literals passed to StartCoroutine and StopCoroutine in
	/// LaunchSequence, which start and stop the four track coroutines by name.
	/// </summary>
	private const string LaunchMPMSequenceName = "LaunchMPMSequence";
	private const string LaunchMPMObjectSequenceName = "LaunchMPMObjectSequence";
	private const string LaunchMPMFxSequenceName = "LaunchMPMFxSequence";
	private const string LaunchMPMSoundSequenceName = "LaunchMPMSoundSequence";

	/// <summary>
	/// Set only by StartFirstActivitySequence. While it is false, StartSequence plays the load or
	/// stand tag, LaunchSequence ignores orientation filters, and item or tool models are not
	/// searched.
	/// </summary>
	protected bool m_initilized;

	/// <summary>
	/// This flag and the next three are the readiness gates checked together in OnAnimLoaded. Each
	/// one is set by its own loader or by LaunchActivity when there is nothing to load.
	/// </summary>
	protected bool m_itemInitilized;

	protected bool m_itemToolInitilized;

	protected bool m_pmInitilized;

	protected bool m_preloadAnimInitilized;

	private Character m_perfectMan;

	/// <summary>
	/// The object the activity uses. It can be null, for example when the first SetParams argument
	/// is missing or is not an EditableObject.
	/// </summary>
	protected EditableObject m_elemToUse;

	/// <summary>
	/// Inner state the item had when GetTarget ran. AskEnd puts it back so the state changes made
	/// by the object track do not outlive the activity.
	/// </summary>
	protected int m_originalStateItem;

	protected AnimationModel m_pmAnimInformation;

	protected AnimationModel m_itemAnimInformation;

	protected AnimationModel m_itemToolAnimInformation;

	/// <summary>
	/// Interaction point chosen by GetTarget. It keeps its original z and is passed to the
	/// placement and orientation calls.
	/// </summary>
	protected Vector3 m_target = default(Vector3);

	/// <summary>
	/// Seconds since the current sequence started. Update advances it and LaunchSequence resets it
	/// to zero. Track coroutines subtract it from element start times, and StartSequence passes it
	/// to the controller.
	/// </summary>
	protected float m_timer;

	protected AnimationModel.AnimSequence m_currentSequence;

	protected bool m_elemHidden;

	protected bool m_fxUsed;

	/// <summary>
	/// True only when the character stands exactly on one of the item's pouf quarters; see
	/// GetTarget. It is copied to the activity controller's Pouf before each first sequence.
	/// </summary>
	private bool m_onPoufPoint;

	protected bool m_isPMSequence;

	private ObjectLoader m_pmAnimLoaderXml;

	private ObjectLoader m_itemAnimLoaderXml;

	private ObjectLoader m_itemToolAnimLoaderXml;

	private List<AnimationModel.AnimElem> m_listAnimPerfectManSequence;

	private List<AnimationModel.AnimElem> m_listFrameObjectSequence;

	private List<AnimationModel.AnimElem> m_listFxSequence;

	private List<AnimationModel.AnimElem> m_listSoundSequence;

	/// <summary>
	/// Counts how many of the four tracks have reported completion to EndSequence. LaunchSequence
	/// resets it to zero.
	/// </summary>
	private int m_countEndSequence;

	/// <summary>
	/// Read index into m_listAnimPerfectManSequence. This and the next three indexes advance only
	/// in the matching WaitForNext*Step coroutine.
	/// </summary>
	private int m_currentAnimPerfectManSequence;

	private int m_currentAnimItemSequence;

	private int m_currentFxSequence;

	private int m_currentSoundSequence;

	private bool m_hasEnded;

	/// <summary>
	/// COUNT serves as the "nothing recorded" value. LaunchSequence replaces it with FLIES when
	/// that effect is playing.
	/// </summary>
	protected CharacterFX.FX m_oldFx = CharacterFX.FX.COUNT;

	private float m_sequenceDuration;

	/// <summary>
	/// Looks up the Character component on this GameObject once and caches it. It stays null if the
	/// component is absent, which SetParams turns into an exception.
	/// </summary>
	protected Character PerfectMan
	{
		get
		{
			if (m_perfectMan == null && gameObject != null)
			{
				m_perfectMan = gameObject.GetComponent<Character>();
			}
			return m_perfectMan;
		}
	}

	private void Awake()
	{
		m_initilized = false;
		m_sequenceDuration = 0f;
	}

	public virtual int GetStateType()
	{
		return 2;
	}

	/// <summary>
	/// Entry point. The first parameter is read with "as", so a value of another type leaves
	/// m_elemToUse null and the activity runs without an item.
	/// </summary>
	public virtual void SetParams(params object[] _parameters)
	{
		if (PerfectMan == null)
		{
			throw new Exception("Character null in ActivityAnimState");
		}
		if (_parameters.Length > 0)
		{
			m_elemToUse = (_parameters[0] as EditableObject);
		}
		Init();
	}

	/// <summary>
	/// Three outcomes. An item with no interaction points that is not always accessible ends the
	/// state at once. An item out of reach makes the character play a refusal and stops the
	/// activity. Otherwise loading starts on the next frame. The first check also guarantees that
	/// GetTarget later finds a non-null InteractionPointTab.
	/// </summary>
	private void Init()
	{
		if (m_elemToUse != null && m_elemToUse.InteractionPointTab == null && !m_elemToUse.itemModel.alwaysAccessible)
		{
			Debug.LogError("Elem " + m_elemToUse.name + " has no interaction points.");
			AskEnd();
		}
		else if (m_elemToUse != null && TooFarFromObject())
		{
			Debug.LogError("Too far from object " + m_elemToUse.name + " to use it");
			PerfectMan.aiController.PlayNo(true, true);
			PerfectMan.activityController.StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
		}
		else
		{
			StartCoroutine(LaunchActivity());
		}
	}

	/// <summary>
	/// Returns false as soon as any reachable point lies within 2 units. The checks run in order:
	/// quarter points against the 2D position, then world points with z dropped against the world
	/// position, then both pouf lists, but the pouf lists only when the activity allows magic pouf.
	/// Each later check runs only while result is still true. For example, a character at (3,4) and
	/// a quarter point at (4,5) are about 1.41 apart, so the item counts as reachable.
	/// </summary>
	private bool TooFarFromObject()
	{
		bool result = true;
		if (m_elemToUse != null)
		{
			if (m_elemToUse.itemModel.alwaysAccessible)
			{
				result = false;
			}
			else if (m_elemToUse.InteractionPointQuarter != null)
			{
				foreach (Vector2 a in m_elemToUse.InteractionPointQuarter)
				{
					if (Vector2.Distance(a, PerfectMan.position) < 2f)
					{
						result = false;
						break;
					}
				}
			}
			if (result && m_elemToUse.InteractionPointTab != null)
			{
				// z is flattened so that only the horizontal offset from the character's world
				// position counts toward the 2 unit limit.
				Vector3 a2 = new Vector3();
				foreach (Vector3 b in m_elemToUse.InteractionPointTab)
				{
					a2 = b;
					a2.z = 0f;
					if (Vector3.Distance(a2, PerfectMan.worldPosition) < 2f)
					{
						result = false;
						break;
					}
				}
			}
			if (PerfectMan.activityController.currentActivity != null && PerfectMan.activityController.currentActivity.model.CanUseMagicPouf)
			{
				if (m_elemToUse.InteractionPouf != null && result)
				{
					foreach (Vector2 a3 in m_elemToUse.InteractionPoufQuarterTab)
					{
						if (Vector2.Distance(a3, PerfectMan.position) < 2f)
						{
							result = false;
							break;
						}
					}
				}
				if (result && m_elemToUse.InteractionPouf != null)
				{
					Vector3 a4 = new Vector3();
					foreach (Vector3 b2 in m_elemToUse.InteractionPouf)
					{
						a4 = b2;
						a4.z = 0f;
						if (Vector3.Distance(a4, PerfectMan.worldPosition) < 2f)
						{
							result = false;
							break;
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The first yield defers the work by one frame. All ready flags and models are then cleared,
	/// so a relaunch starts from scratch and cannot reuse a previous item's model.
	/// </summary>
	private IEnumerator LaunchActivity()
	{
		yield return true;
		m_initilized = false;
		m_itemInitilized = false;
		m_itemToolInitilized = false;
		m_pmInitilized = false;
		m_preloadAnimInitilized = false;
		m_itemAnimInformation = null;
		m_itemToolAnimInformation = null;
		m_pmAnimInformation = null;
		// Preloading runs in parallel with the XML loads below. Its completion is the fourth flag
		// that OnAnimLoaded waits for.
		StartCoroutine(PreloadAnims());
		if (PerfectMan.activityController.currentActivity == null)
		{
			AskEnd();
		}
		else if (m_elemToUse != null && m_elemToUse.itemModel.animated)
		{
			// The item's XML is fetched only for animated items. Non-animated items and a missing
			// item count as loaded straight away.
			WwwRes loaderAnimInformation = ObjectFactory.instance.GetXmlLoader(AnimationModel.getAnimationFilename(m_elemToUse.itemModel.id, true), false);
			m_itemAnimLoaderXml = gameObject.AddComponent<ObjectLoader>();
			m_itemAnimLoaderXml.SetParams(loaderAnimInformation, string.Empty, typeof(string), OnItemXmlLoaded, null, new object[0]);
		}
		else
		{
			m_itemInitilized = true;
		}
		ItemModel toolModel = null;
		if (PerfectMan.activityController.currentActivity != null && PerfectMan.activityController.currentActivity.usedToolId > 0u)
		{
			int toolId = (int)PerfectMan.activityController.currentActivity.usedToolId;
			toolModel = ItemModel.GetItemModel(toolId);
		}
		if (toolModel != null && toolModel.animated)
		{
			WwwRes loaderAnimInformation2 = ObjectFactory.instance.GetXmlLoader(AnimationModel.getAnimationFilename(PerfectMan.activityController.currentActivity.usedToolId, true), false);
			m_itemToolAnimLoaderXml = gameObject.AddComponent<ObjectLoader>();
			m_itemToolAnimLoaderXml.SetParams(loaderAnimInformation2, string.Empty, typeof(string), OnItemToolXmlLoaded, null, new object[0]);
		}
		else
		{
			m_itemToolInitilized = true;
		}
		// The character's animation model is held in the static Character3D.animationModel and
		// shared across instances. When it is already cached, the callback is called directly with
		// null, which skips parsing.
		if (Character3D.animationModel != null)
		{
			OnPmXmlLoaded(null);
		}
		else
		{
			WwwRes loaderPMAnimInformation = ObjectFactory.instance.GetXmlLoader("android/Anim_pm", false);
			m_pmAnimLoaderXml = gameObject.AddComponent<ObjectLoader>();
			m_pmAnimLoaderXml.SetParams(loaderPMAnimInformation, string.Empty, typeof(string), OnPmXmlLoaded, null, new object[0]);
		}
	}

	/// <summary>
	/// Builds the list of tags to preload: the pouf disappear tag is always included, plus every
	/// ACTIVITY_ANIM the current activity maps to a tag of 0 or more. It then preloads, one after
	/// another, the character's animations, the tool's and the animated item's for those tags.
	/// </summary>
	private IEnumerator PreloadAnims()
	{
		List<int> animTagToLoadList = new List<int>();
		animTagToLoadList.Add(GDModel.instance.animPouf_Disapear_Tag);
		if (PerfectMan != null && PerfectMan.activityController != null && PerfectMan.activityController.currentActivity != null)
		{
			foreach (object obj in Enum.GetValues(typeof(ActivityModel.ACTIVITY_ANIM)))
			{
				ActivityModel.ACTIVITY_ANIM anim = (ActivityModel.ACTIVITY_ANIM)obj;
				int animTag = PerfectMan.activityController.currentActivity.GetAnim(anim);
				if (animTag >= 0)
				{
					animTagToLoadList.Add(animTag);
				}
			}
		}
		yield return StartCoroutine(Main.Instance.PreloadPMAnims(animTagToLoadList));
		if (PerfectMan.activityController.currentActivity.usedToolId > 0u)
		{
			yield return StartCoroutine(Main.Instance.PreloadItemAnims(PerfectMan.activityController.currentActivity.usedToolId, animTagToLoadList));
		}
		if (m_elemToUse != null && m_elemToUse.itemModel != null && m_elemToUse.itemModel.animated)
		{
			yield return StartCoroutine(Main.Instance.PreloadItemAnims((uint)m_elemToUse.itemModel.id, animTagToLoadList));
		}
		m_preloadAnimInitilized = true;
		OnAnimLoaded();
		yield break;
	}

	/// <summary>
	/// On a loader error, the activity controller is stepped through BEGIN, LOOP and LOOP_ENDING in
	/// that order before the state ends. The parsed root must be tagged "animations", or the state
	/// ends. The parsed model is stored in the shared static only when none exists yet.
	/// </summary>
	private void OnPmXmlLoaded(ObjectLoader _obj)
	{
		if (_obj != null)
		{
			if (_obj.error != null)
			{
				Debug.LogError(_obj.error);
				PerfectMan.activityController.ChangeActivityState(Activity.ACTIVITY_STATES.BEGIN);
				PerfectMan.activityController.ChangeActivityState(Activity.ACTIVITY_STATES.LOOP);
				PerfectMan.activityController.ChangeActivityState(Activity.ACTIVITY_STATES.LOOP_ENDING);
				AskEnd();
				return;
			}
			if (Character3D.animationModel == null)
			{
				XMLParser xmlparser = new XMLParser();
				XMLNode xmlnode = xmlparser.Parse(_obj.Text);
				if (xmlnode == null || xmlnode.tag != "animations")
				{
					AskEnd();
					return;
				}
				Character3D.animationModel = new AnimationModel(xmlnode);
			}
		}
		if (Character3D.animationModel == null)
		{
			AskEnd();
			return;
		}
		m_pmAnimInformation = Character3D.animationModel;
		m_pmInitilized = true;
		OnAnimLoaded();
	}

	/// <summary>
	/// Same error and validation path as the character callback, but the model is kept only by this
	/// instance and is not cached.
	/// </summary>
	private void OnItemXmlLoaded(ObjectLoader _obj)
	{
		if (_obj.error != null)
		{
			Debug.LogError(_obj.error);
			PerfectMan.activityController.ChangeActivityState(Activity.ACTIVITY_STATES.BEGIN);
			PerfectMan.activityController.ChangeActivityState(Activity.ACTIVITY_STATES.LOOP);
			PerfectMan.activityController.ChangeActivityState(Activity.ACTIVITY_STATES.LOOP_ENDING);
			AskEnd();
			return;
		}
		XMLParser xmlparser = new XMLParser();
		XMLNode xmlnode = xmlparser.Parse(_obj.Text);
		if (xmlnode == null || xmlnode.tag != "animations")
		{
			AskEnd();
			return;
		}
		m_itemAnimInformation = new AnimationModel(xmlnode);
		m_itemInitilized = true;
		OnAnimLoaded();
	}

	private void OnItemToolXmlLoaded(ObjectLoader _obj)
	{
		if (_obj.error != null)
		{
			Debug.LogError(_obj.error);
			PerfectMan.activityController.ChangeActivityState(Activity.ACTIVITY_STATES.BEGIN);
			PerfectMan.activityController.ChangeActivityState(Activity.ACTIVITY_STATES.LOOP);
			PerfectMan.activityController.ChangeActivityState(Activity.ACTIVITY_STATES.LOOP_ENDING);
			AskEnd();
			return;
		}
		XMLParser xmlparser = new XMLParser();
		XMLNode xmlnode = xmlparser.Parse(_obj.Text);
		if (xmlnode == null || xmlnode.tag != "animations")
		{
			AskEnd();
			return;
		}
		m_itemToolAnimInformation = new AnimationModel(xmlnode);
		m_itemToolInitilized = true;
		OnAnimLoaded();
	}

	/// <summary>
	/// Every loader calls this method. When all four flags are set, the real activity begins.
	/// Before that, once the character model alone is ready and the character is visible, the
	/// waiting sequence starts, and only if no sequence is already playing. Because m_initilized is
	/// still false, StartSequence picks the load or stand tag.
	/// </summary>
	private void OnAnimLoaded()
	{
		if (m_pmInitilized && m_itemInitilized && m_itemToolInitilized && m_preloadAnimInitilized)
		{
			StartFirstActivitySequence();
		}
		else if (m_pmInitilized && m_currentSequence == null && PerfectMan.isVisible())
		{
			GetTarget();
			m_timer = 0f;
			PerfectMan.activityController.Pouf = m_onPoufPoint;
			StartSequence();
		}
	}

	/// <summary>
	/// StopAllCoroutines cancels the waiting sequence's track coroutines and any pending timers
	/// before m_initilized flips. Without it, old tracks would keep reporting to EndSequence and
	/// disturb the new count.
	/// </summary>
	private void StartFirstActivitySequence()
	{
		if (m_perfectMan.fx.IsFxPlaying(CharacterFX.FX.LOADING))
		{
			m_perfectMan.fx.StopFX();
		}
		StopAllCoroutines();
		GetTarget();
		m_initilized = true;
		m_timer = 0f;
		PerfectMan.activityController.Pouf = m_onPoufPoint;
		StartSequence();
	}

	/// <summary>
	/// Besides choosing the target, this publishes the item's animation model on its itemModel and
	/// records the inner state to restore later. Distances compare each interaction point, with z
	/// dropped, against the character's world position, and the nearest one wins. For example,
	/// points at distance 3 and 1.5 give the second one.
	/// </summary>
	protected void GetTarget()
	{
		if (m_elemToUse != null)
		{
			m_elemToUse.itemModel.animModel = m_itemAnimInformation;
			Vector3[] interactionPointTab = m_elemToUse.InteractionPointTab;
			Vector2[] interactionPoufQuarterTab = m_elemToUse.InteractionPoufQuarterTab;
			float nearestDistance = float.MaxValue;
			m_onPoufPoint = false;
			if (m_elemToUse.itemModel.alwaysAccessible)
			{
				m_target = PerfectMan.worldPosition;
			}
			else
			{
				if (PerfectMan.activityController.currentActivity != null && PerfectMan.activityController.currentActivity.model.CanUseMagicPouf && interactionPoufQuarterTab != null)
				{
					foreach (Vector2 a in interactionPoufQuarterTab)
					{
						float poufDistance = Vector2.Distance(a, PerfectMan.position);
						// Only an exact distance of zero counts here, unlike the 2 unit tolerance
						// in TooFarFromObject.
						if (poufDistance == 0f)
						{
							m_onPoufPoint = true;
							break;
						}
					}
				}
				foreach (Vector3 interactionPoint in interactionPointTab)
				{
					Vector3 flatPoint = new Vector3(interactionPoint.x, interactionPoint.y, 0f);
					Vector3 offsetFromCharacter = flatPoint - PerfectMan.worldPosition;
					if (offsetFromCharacter.magnitude < nearestDistance)
					{
						m_target = interactionPoint;
						nearestDistance = offsetFromCharacter.magnitude;
					}
				}
			}
			m_originalStateItem = m_elemToUse.InnerState;
		}
	}

	/// <summary>
	/// Only an item sequence places the character inside the object, and only if the character is
	/// not already inside one.
	/// </summary>
	private void SetCharacInObject()
	{
		if (m_elemToUse != null && PerfectMan.InsideObject == 0 && !m_isPMSequence)
		{
			PerfectMan.SetCharacInMiddleOfObject(m_elemToUse, m_target, false);
		}
	}

	/// <summary>
	/// Decides a facing name from where the target's ground position lies relative to the item's
	/// footprint, which starts at its position and spans width by height. If the target lies within
	/// the x span, it picks back2 when below and front2 when above. If it lies within the y span,
	/// it picks back1 to the left and front1 to the right. For example, an item at (2,2) with width
	/// 2 and a target at (3,1) gives back2.
	/// </summary>
	private void SetOrientationCharacter(float orientation, bool isRelative = false)
	{
		if (m_elemToUse != null)
		{
			Vector2 position = m_elemToUse.position;
			Quarter quarterFromWorldPosition = Utils.getQuarterFromWorldPosition(m_target);
			Vector2 targetPosition;
			if (quarterFromWorldPosition != null)
			{
				targetPosition = quarterFromWorldPosition.position;
			}
			else
			{
				targetPosition = Utils.getGroundPositionFromWorldPosition(m_target);
			}
			string orientationName = m_elemToUse.Orientation;
			if (targetPosition.x >= position.x && targetPosition.x < position.x + (float)m_elemToUse.width)
			{
				if (targetPosition.y < position.y)
				{
					orientationName = "back2";
				}
				else if (targetPosition.y > position.y)
				{
					orientationName = "front2";
				}
			}
			else if (targetPosition.y >= position.y && targetPosition.y < position.y + (float)m_elemToUse.height)
			{
				if (targetPosition.x < position.x)
				{
					orientationName = "back1";
				}
				else if (targetPosition.x > position.x)
				{
					orientationName = "front1";
				}
			}
			else
			{
				Debug.LogError(string.Concat(new object[]
				{
					"Position character :",
					targetPosition,
					" Position Elem : ",
					position
				}));
			}
			// A -1 orientation or an absolute one overrides the facing from the footprint with
			// "lookcamera", which goes to the default branch below.
			if (orientation == -1f || !isRelative)
			{
				orientationName = "lookcamera";
				if (orientation == -1f)
				{
					orientation = 0f;
				}
			}
			string orientationToApply = orientationName;
			switch (orientationToApply)
			{
				case "front1":
					PerfectMan.LookAt(PerfectMan.worldPosition + CharacterConstants.ROTATION_UP);
					break;
				case "front2":
					PerfectMan.LookAt(PerfectMan.worldPosition + CharacterConstants.ROTATION_RIGHT);
					break;
				case "back1":
					PerfectMan.LookAt(PerfectMan.worldPosition + CharacterConstants.ROTATION_DOWN);
					break;
				case "back2":
					PerfectMan.LookAt(PerfectMan.worldPosition + CharacterConstants.ROTATION_LEFT);
					break;
				default:
				{
					// A zero-angle rotation leaves the offset unchanged, so the character looks
					// toward the world position plus (0, -43.5, 0).
					Vector3 lookOffset = Quaternion.AngleAxis(0f, Vector3.back) * new Vector3(0f, -43.5f, 0f);
					PerfectMan.LookAt(PerfectMan.worldPosition + lookOffset);
					break;
				}
			}
			// An input of -1 has already become 0 by this point, so it reaches RotateChar as a
			// zero rotation.
			if (orientation != -1f)
			{
				RotateChar(orientation);
			}
		}
		else
		{
			if (orientation == -1f)
			{
				orientation = 0f;
			}
			// Without an item, the orientation in degrees rotates the look offset about
			// Vector3.back. An orientation of 0 or -1 gives the plain (0, -43.5, 0) offset.
			Vector3 lookOffset = Quaternion.AngleAxis(orientation, Vector3.back) * new Vector3(0f, -43.5f, 0f);
			PerfectMan.LookAt(PerfectMan.worldPosition + lookOffset);
		}
	}

	/// <summary>
	/// Gets a tag from the controller using the elapsed timer, or from the load or stand tags while
	/// not initialised. It then looks for a sequence with that tag in the tool model first, then
	/// the item model, then the character model, and takes the first match in each list.
	/// m_isPMSequence records whether the item or the character model supplied it, and
	/// SetCharacInObject reads it.
	/// </summary>
	private void StartSequence()
	{
		bool sequenceFound = false;
		int animTag = -1;
		if (m_initilized)
		{
			animTag = PerfectMan.activityController.GetSequenceAnimTag(m_timer);
		}
		else
		{
			animTag = GDModel.instance.animLoad_Tag;
			if (animTag == -1)
			{
				animTag = GDModel.instance.animStand_Tag;
			}
		}
		// The previous sequence is held here so that switching to a differently named sequence
		// restarts the timer at zero.
		AnimationModel.AnimSequence currentSequence = m_currentSequence;
		m_currentSequence = null;
		Log.Print("ActivityAnimState.StartSequence animTag=" + animTag + " '" + AnimTagModel.GetAnimTagName(animTag), 4194304);
		if (animTag >= 0)
		{
			if (m_initilized && m_itemToolAnimInformation != null && !sequenceFound)
			{
				foreach (AnimationModel.AnimSequence animSequence in m_itemToolAnimInformation.ListStep)
				{
					if (animSequence.tagID == animTag)
					{
						sequenceFound = true;
						m_currentSequence = animSequence;
						break;
					}
				}
			}
			if (m_initilized && m_itemAnimInformation != null && !sequenceFound)
			{
				foreach (AnimationModel.AnimSequence animSequence2 in m_itemAnimInformation.ListStep)
				{
					if (animSequence2.tagID == animTag)
					{
						sequenceFound = true;
						m_currentSequence = animSequence2;
						m_isPMSequence = false;
						break;
					}
				}
			}
			if (!sequenceFound && m_pmAnimInformation != null)
			{
				foreach (AnimationModel.AnimSequence animSequence3 in m_pmAnimInformation.ListStep)
				{
					if (animSequence3.tagID == animTag)
					{
						m_currentSequence = animSequence3;
						m_isPMSequence = true;
						break;
					}
				}
			}
			// If the tag matches no sequence, this recurses immediately with the same timer. It
			// only ends when the controller returns another tag, or returns a negative tag once
			// initialised; the loading path with a tag that is never found plays nothing and waits.
			if (m_currentSequence == null)
			{
				if (m_initilized)
				{
					StartSequence();
				}
			}
			else
			{
				if (currentSequence != null && currentSequence.name != m_currentSequence.name)
				{
					m_timer = 0f;
				}
				StartCoroutine(LaunchSequence());
			}
		}
		else if (m_initilized)
		{
			AskEnd();
		}
	}

	/// <summary>
	/// Each of the four track coroutines calls this once when its list is exhausted. The fourth
	/// call, when the count exceeds 3, makes the item visible again if it was hidden and moves to
	/// the next sequence. The name argument is not read.
	/// </summary>
	private void EndSequence(string name)
	{
		ObjectHighlighter.sForceRebuildHighlight = true;
		this.m_countEndSequence++;
		if (this.m_countEndSequence > 3)
		{
			if (this.m_elemHidden)
			{
				m_elemToUse.SetVisible(true);
			}
			this.StartSequence();
		}
	}

	private void Update()
	{
		this.m_timer += Main.Instance.gameDeltaTime;
	}

	/// <summary>
	/// Filters an element by the item's orientation string. Both lower and upper case forms are
	/// accepted. For example, ANIMONLY_BACK accepts "back1" or "BACK2" but rejects "front1". A null
	/// item, ANIMONLY_BOTH and any value not tested here all pass.
	/// </summary>
	public static bool CanPlayAnim(EditableObject elemToUse, AnimationModel.AnimElem elem)
	{
		if (elemToUse == null)
		{
			return true;
		}
		if (elem.onlyforOrientation == AnimationModel.AnimOrientationOnly.ANIMONLY_BOTH)
		{
			return true;
		}
		if (elem.onlyforOrientation == AnimationModel.AnimOrientationOnly.ANIMONLY_BACK)
		{
			if (elemToUse.Orientation != "back1" && elemToUse.Orientation != "back2" && elemToUse.Orientation != "BACK1" && elemToUse.Orientation != "BACK2")
			{
				return false;
			}
		}
		else if (elem.onlyforOrientation == AnimationModel.AnimOrientationOnly.ANIMONLY_BACK1)
		{
			if (elemToUse.Orientation != "back1" && elemToUse.Orientation != "BACK1")
			{
				return false;
			}
		}
		else if (elem.onlyforOrientation == AnimationModel.AnimOrientationOnly.ANIMONLY_BACK2)
		{
			if (elemToUse.Orientation != "back2" && elemToUse.Orientation != "BACK2")
			{
				return false;
			}
		}
		else if (elem.onlyforOrientation == AnimationModel.AnimOrientationOnly.ANIMONLY_FRONT)
		{
			if (elemToUse.Orientation != "front1" && elemToUse.Orientation != "front2" && elemToUse.Orientation != "FRONT1" && elemToUse.Orientation != "FRONT2")
			{
				return false;
			}
		}
		else if (elem.onlyforOrientation == AnimationModel.AnimOrientationOnly.ANIMONLY_FRONT1)
		{
			if (elemToUse.Orientation != "front1" && elemToUse.Orientation != "FRONT1")
			{
				return false;
			}
		}
		else if (elem.onlyforOrientation == AnimationModel.AnimOrientationOnly.ANIMONLY_FRONT2 && elemToUse.Orientation != "front2" && elemToUse.Orientation != "FRONT2")
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Sorts the sequence's elements by type into the four track lists. Any other type string is
	/// dropped. While loading, orientation filtering is skipped, so every element of the waiting
	/// sequence plays. Indexes and the timer are reset before the tracks start.
	/// </summary>
	protected IEnumerator LaunchSequence()
	{
		this.m_sequenceDuration = 0f;
		if (this.m_currentSequence == null)
		{
			yield break;
		}
		this.m_listAnimPerfectManSequence = new List<AnimationModel.AnimElem>();
		this.m_listFrameObjectSequence = new List<AnimationModel.AnimElem>();
		this.m_listFxSequence = new List<AnimationModel.AnimElem>();
		this.m_listSoundSequence = new List<AnimationModel.AnimElem>();
		this.m_currentAnimPerfectManSequence = 0;
		this.m_currentAnimItemSequence = 0;
		this.m_currentFxSequence = 0;
		this.m_currentSoundSequence = 0;
		this.m_timer = 0f;
		foreach (AnimationModel.AnimElem elem in this.m_currentSequence.list)
		{
			if (CanPlayAnim(m_elemToUse, elem) || !m_initilized)
			{
				switch (elem.type)
				{
				case "anim flash":
					this.m_listFrameObjectSequence.Add(elem);
					break;
				case "anim 3d":
					this.m_listAnimPerfectManSequence.Add(elem);
					break;
				case "fx":
					this.m_listFxSequence.Add(elem);
					break;
				case "sound":
					this.m_listSoundSequence.Add(elem);
					break;
				}
			}
		}
		this.ComputeSequenceDuration();
		// The controller is notified after the duration has been computed, so
		// GetCurrentSequenceDuration already returns the new value at this point.
		PerfectMan.activityController.OnAnimSequencelaunch(this);
		if (PerfectMan.fx.IsPlayingFlies)
		{
			this.m_oldFx = CharacterFX.FX.FLIES;
		}
		this.m_countEndSequence = 0;
		StopCoroutine("LaunchMPMSequence");
		StopCoroutine("LaunchMPMObjectSequence");
		StopCoroutine("LaunchMPMFxSequence");
		StopCoroutine("LaunchMPMSoundSequence");
		// Starting by name lets the StopCoroutine(string) calls just above find these instances
		// the next time a sequence launches.
		StartCoroutine("LaunchMPMSequence");
		StartCoroutine("LaunchMPMObjectSequence");
		StartCoroutine("LaunchMPMFxSequence");
		StartCoroutine("LaunchMPMSoundSequence");
		yield break;
	}

	/// <summary>
	/// Waits until the element's start time relative to the sequence timer, plays the sound, then
	/// hands over to WaitForNextSoundStep. For example, an element at 1500 ms with the timer at 0.4
	/// s waits 1.1 s. A start time already passed plays at once.
	/// </summary>
	private IEnumerator LaunchMPMSoundSequence()
	{
		float temporisation = 0f;
		if (this.m_listSoundSequence.Count > this.m_currentSoundSequence)
		{
			AnimationModel.AnimElem elem = this.m_listSoundSequence[this.m_currentSoundSequence];
			temporisation = (float)elem.timeInMs / 1000f - this.m_timer;
			if (temporisation > 0f)
			{
				yield return this.WaitGameForSeconds(temporisation);
			}
			if (!(elem.type == "sound"))
			{
				throw new Exception("Animation type unknown in ActivityAnimState : " + elem.type);
			}
			SoundManager.Instance.PlaySFX(elem.name, false);
			StartCoroutine(WaitForNextSoundStep());
		}
		else
		{
			EndSequence("LaunchMPMSoundSequence");
		}
		yield break;
	}

	/// <summary>
	/// Waits the element's duration, which is 0 for a sound without durationInMs, then advances the
	/// index and restarts the track. Elements therefore play one after another, and their start
	/// times act only as earliest times.
	/// </summary>
	private IEnumerator WaitForNextSoundStep()
	{
		float timeToWait = 0f;
		if (this.m_listSoundSequence != null && this.m_listSoundSequence.Count > this.m_currentSoundSequence)
		{
			AnimationModel.AnimElem elem_step_animation = this.m_listSoundSequence[this.m_currentSoundSequence];
			timeToWait = this.GetAnimElemDuration(elem_step_animation);
			if (timeToWait > 0f)
			{
				yield return this.WaitGameForSeconds(timeToWait);
			}
		}
		else
		{
			Debug.LogError("Error next step sound animation, _listSoundSequence size inferior _currentSoundSequence");
		}
		this.m_currentSoundSequence++;
		StartCoroutine(LaunchMPMSoundSequence());
		yield break;
	}

	/// <summary>
	/// Names starting with "FX/" from the fixed set below become direct character commands, such as
	/// shadow, layer placement, visibility and clothing. Any other name plays as an effect,
	/// attached to the item only when fxOnObject is set, and marks m_fxUsed so that AskEnd stops
	/// effects.
	/// </summary>
	private IEnumerator LaunchMPMFxSequence()
	{
		float temporisation = 0f;
		if (this.m_listFxSequence.Count > this.m_currentFxSequence)
		{
			AnimationModel.AnimElem elem = this.m_listFxSequence[this.m_currentFxSequence];
			temporisation = (float)elem.timeInMs / 1000f - this.m_timer;
			if (temporisation > 0f)
			{
				yield return this.WaitGameForSeconds(temporisation);
			}
			if (!(elem.type == "fx"))
			{
				throw new Exception("Animation type unknown in ActivityAnimState : " + elem.type);
			}
			if (elem.name == "FX/hide_shadow")
			{
				PerfectMan.showShadow(false);
			}
			else if (elem.name == "FX/show_shadow")
			{
				PerfectMan.showShadow(true);
			}
			else if (elem.name == "FX/pm_front")
			{
				PerfectMan.SetCharacInFrontOfObject(this.m_elemToUse, this.m_target, false);
			}
			else if (elem.name == "FX/pm_middle")
			{
				PerfectMan.SetCharacInMiddleOfObject(this.m_elemToUse, this.m_target, false);
			}
			else if (elem.name == "FX/pm_back")
			{
				PerfectMan.SetCharacBehindObject(this.m_elemToUse, this.m_target, false);
			}
			else if (elem.name == "FX/pm_hide")
			{
				PerfectMan.SetVisible(false, false);
			}
			else if (elem.name == "FX/pm_show")
			{
				PerfectMan.SetVisible(true, false);
			}
			else if (elem.name == "FX/hideHat")
			{
				PerfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.HAT, false);
			}
			else if (elem.name == "FX/hideGlasses")
			{
				PerfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.GLASSES, false);
			}
			else if (elem.name == "FX/hideTopCloth")
			{
				PerfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.TOP, false);
			}
			else if (elem.name == "FX/hidePants")
			{
				// Pants commands also toggle SHORT, so both lower-body cloth types hide and show
				// together.
				PerfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.PANTS, false);
				PerfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.SHORT, false);
			}
			else if (elem.name == "FX/hideShoes")
			{
				PerfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.SHOES, false);
			}
			else if (elem.name == "FX/showHat")
			{
				PerfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.HAT, true);
			}
			else if (elem.name == "FX/showGlasses")
			{
				PerfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.GLASSES, true);
			}
			else if (elem.name == "FX/showTopCloth")
			{
				PerfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.TOP, true);
			}
			else if (elem.name == "FX/showPants")
			{
				PerfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.PANTS, true);
				PerfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.SHORT, true);
			}
			else if (elem.name == "FX/showShoes")
			{
				PerfectMan.ShowClothType(CharacterConstants.CLOTH_TYPE.SHOES, true);
			}
			else
			{
				if (!elem.fxOnObject)
				{
					PerfectMan.fx.m_elemUsed = null;
				}
				else
				{
					PerfectMan.fx.m_elemUsed = this.m_elemToUse;
				}
				this.m_fxUsed = true;
				AnimState.playAnimElementFX(PerfectMan, elem);
			}
			StartCoroutine(WaitForNextFxStep());
		}
		else
		{
			EndSequence("LaunchMPMFxSequence");
		}
		yield break;
	}

	/// <summary>
	/// Forces a highlight rebuild after each FX step, since the steps above can change visibility
	/// or layering.
	/// </summary>
	private IEnumerator WaitForNextFxStep()
	{
		ObjectHighlighter.sForceRebuildHighlight = true;
		float timeToWait = 0f;
		if (this.m_listFxSequence.Count > this.m_currentFxSequence)
		{
			AnimationModel.AnimElem elem_step_animation = this.m_listFxSequence[this.m_currentFxSequence];
			timeToWait = this.GetAnimElemDuration(elem_step_animation);
			if (timeToWait > 0f)
			{
				yield return this.WaitGameForSeconds(timeToWait);
			}
		}
		else
		{
			Debug.LogError("Secquence FX size is " + this.m_listFxSequence.Count + " but try to play step " + this.m_currentFxSequence);
		}
		this.m_currentFxSequence++;
		StartCoroutine(LaunchMPMFxSequence());
		yield break;
	}

	/// <summary>
	/// "hide object" and "show object" toggle the item's visibility. Any other name is treated as
	/// an inner state of the item and applied only if the item has it, otherwise an error is
	/// logged.
	/// </summary>
	private IEnumerator LaunchMPMObjectSequence()
	{
		if (this.m_listFrameObjectSequence.Count > this.m_currentAnimItemSequence)
		{
			AnimationModel.AnimElem elem = this.m_listFrameObjectSequence[this.m_currentAnimItemSequence];
			bool found = false;
			float temporisation = (float)elem.timeInMs / 1000f - this.m_timer;
			if (temporisation > 0f)
			{
				yield return this.WaitGameForSeconds(temporisation);
			}
			if (elem.name == "hide object")
			{
				this.m_elemHidden = true;
				m_elemToUse.SetVisible(false);
			}
			else if (elem.name == "show object")
			{
				this.m_elemHidden = true;
				m_elemToUse.SetVisible(true);
			}
			else if (m_elemToUse != null)
			{
				found = m_elemToUse.HasInnerState(elem.name);
				if (found)
				{
					m_elemToUse.SetInnerState(elem.name);
				}
				else
				{
					Debug.LogError("State " + elem.name + " doesn't exist in " + m_elemToUse.name);
				}
			}
			StartCoroutine(WaitForNextObjectStep());
		}
		else
		{
			EndSequence("LaunchMPMObjectSequence");
		}
		yield break;
	}

	/// <summary>
	/// Unlike the other Wait steps, the index is advanced only inside the bounds check, so the
	/// track stops instead of restarting when the index is out of range.
	/// </summary>
	private IEnumerator WaitForNextObjectStep()
	{
		if (this.m_listFrameObjectSequence.Count > this.m_currentAnimItemSequence)
		{
			float timeToWait = 0f;
			AnimationModel.AnimElem elem_step_animation = this.m_listFrameObjectSequence[this.m_currentAnimItemSequence];
			timeToWait = this.GetAnimElemDuration(elem_step_animation);
			if (timeToWait > 0f)
			{
				yield return this.WaitGameForSeconds(timeToWait);
			}
			this.m_currentAnimItemSequence++;
			StartCoroutine(LaunchMPMObjectSequence());
		}
		else
		{
			Debug.LogError("Error next step item animation, _listFrameObjectSequence size inferior _currentAnimItemSequence");
		}
		yield break;
	}

	/// <summary>
	/// Before each element, and again when the list is exhausted, the character is placed inside or
	/// outside the object according to the controller's MustBeInObject.
	/// </summary>
	private IEnumerator LaunchMPMSequence()
	{
		float temporisation = 0f;
		if (PerfectMan.activityController.MustBeInObject)
		{
			SetCharacInObject();
		}
		else
		{
			PerfectMan.SetCharacOutObject();
		}
		if (this.m_listAnimPerfectManSequence != null && this.m_listAnimPerfectManSequence.Count > this.m_currentAnimPerfectManSequence)
		{
			AnimationModel.AnimElem elem = this.m_listAnimPerfectManSequence[this.m_currentAnimPerfectManSequence];
			temporisation = (float)elem.timeInMs / 1000f - this.m_timer;
			if (temporisation > 0f)
			{
				yield return this.WaitGameForSeconds(temporisation);
			}
			this.SetOrientationCharacter(elem.orientation, elem.relativeOrientation);
			// forcelayerPM of 1 puts the character in front of the object and -1 behind it. Other
			// values leave the layer as placed above.
			if (elem.forcelayerPM == 1)
			{
				PerfectMan.SetCharacInFrontOfObject(this.m_elemToUse, this.m_target, false);
			}
			else if (elem.forcelayerPM == -1)
			{
				PerfectMan.SetCharacBehindObject(this.m_elemToUse, this.m_target, false);
			}
			bool bAnim = elem.type == "anim 3d";
			if (bAnim)
			{
				// Texture choice: without an item, the element's texture3d is used. With an item,
				// the item's nameTex is used unless the element supplies a non-empty texture3d.
				string anim3d = string.Empty;
				if (this.m_elemToUse == null)
				{
					anim3d = elem.texture3d;
				}
				else
				{
					anim3d = m_elemToUse.itemModel.nameTex;
					if (elem.texture3d != null && elem.texture3d.Length > 0)
					{
						anim3d = elem.texture3d;
					}
				}
				// The track waits for the character's own PlayAnimation coroutine to finish, then
				// WaitForNextPerfectManStep waits the element's duration on top of that.
				yield return PerfectMan.StartCoroutine(PerfectMan.PlayAnimation(elem, anim3d));
			}
			if (!bAnim)
			{
				throw new Exception("Animation type unknown in ActivityAnimState : " + elem.type);
			}
			StartCoroutine(WaitForNextPerfectManStep());
		}
		else
		{
			EndSequence("LaunchMPMSequence");
		}
		yield break;
	}

	private IEnumerator WaitForNextPerfectManStep()
	{
		float timeToWait = 0f;
		if (this.m_currentAnimPerfectManSequence < this.m_listAnimPerfectManSequence.Count)
		{
			AnimationModel.AnimElem elem_step_animation = this.m_listAnimPerfectManSequence[this.m_currentAnimPerfectManSequence];
			timeToWait = this.GetAnimElemDuration(elem_step_animation);
			if (timeToWait > 0f)
			{
				yield return this.WaitGameForSeconds(timeToWait);
			}
			this.m_currentAnimPerfectManSequence++;
			StartCoroutine(LaunchMPMSequence());
		}
		else
		{
			Debug.LogError(string.Concat(new object[]
			{
				"Error _listAnimPerfectManSequence not long enough index : ",
				this.m_currentAnimPerfectManSequence,
				" size ",
				this.m_listAnimPerfectManSequence.Count
			}));
		}
		yield break;
	}

	private void RotateChar(float _angle)
	{
		PerfectMan.RotateModel(_angle);
	}

	/// <summary>
	/// Restoring item visibility, stopping effects and syncing the shadow run on every call.
	/// Everything after the m_hasEnded guard runs only once. That part stops all coroutines and
	/// loaders, restores the item's original inner state and the clothing, then notifies the
	/// controller and the character before this component destroys itself.
	/// </summary>
	public void AskEnd(bool _forceEnd = false)
	{
		if (m_elemHidden && m_elemToUse != null)
		{
			m_elemToUse.SetVisible(true);
		}
		if (m_fxUsed && PerfectMan.fx != null)
		{
			PerfectMan.fx.StopFX();
		}
		PerfectMan.showShadow(PerfectMan.IsVisible);
		if (m_hasEnded)
		{
			return;
		}
		m_hasEnded = true;
		base.StopAllCoroutines();
		UnityEngine.Object.Destroy(m_pmAnimLoaderXml);
		UnityEngine.Object.Destroy(m_itemAnimLoaderXml);
		UnityEngine.Object.Destroy(m_itemToolAnimLoaderXml);
		PerfectMan.SetCharacOutObject();
		if (Main.Instance != null)
		{
			Main.Instance.InvalidateRoom(PerfectMan.roomId);
		}
		if (m_elemToUse != null)
		{
			m_elemToUse.SetInnerState(m_originalStateItem);
		}
		PerfectMan.ShowAllClothType(true);
		PerfectMan.activityController.ActivityAnimEnd();
		PerfectMan.CompleteAnimState();
		UnityEngine.Object.Destroy(this);
	}

	/// <summary>
	/// Tells the character this state is gone, whether it was destroyed through AskEnd or in some
	/// other way.
	/// </summary>
	private void OnDestroy()
	{
		if (gameObject != null && PerfectMan != null)
		{
			PerfectMan.OnDestroyAnimState(this);
		}
	}

	/// <summary>
	/// Returns a Coroutine that the track coroutines can yield on to wait for game time rather than
	/// real time.
	/// </summary>
	public Coroutine WaitGameForSeconds(float _duration)
	{
		return StartCoroutine(GameTimerForSeconds(_duration));
	}

	/// <summary>
	/// Counts down by Time.deltaTime once per fixed update, but only while the game is not paused.
	/// If Main.Instance is missing, time always counts. A duration of 0 or less finishes without
	/// waiting.
	/// </summary>
	public IEnumerator GameTimerForSeconds(float _duration)
	{
		while (_duration > 0f)
		{
			if (Main.Instance == null || !Main.Instance.isGamePaused)
			{
				_duration -= Time.deltaTime;
			}
			yield return new WaitForFixedUpdate();
		}
		yield break;
	}

	public float GetCurrentSequenceDuration()
	{
		return m_sequenceDuration;
	}

	/// <summary>
	/// The sequence length is the latest end time over all elements that pass the same filter as
	/// LaunchSequence. For example, elements spanning 0 to 1.2 s and 0.5 to 2.5 s give 2.5 s. With
	/// no sequence it is 0.
	/// </summary>
	private void ComputeSequenceDuration()
	{
		m_sequenceDuration = 0f;
		if (m_currentSequence == null)
		{
			return;
		}
		foreach (AnimationModel.AnimElem elem in m_currentSequence.list)
		{
			if (CanPlayAnim(m_elemToUse, elem) || !m_initilized)
			{
				m_sequenceDuration = Mathf.Max(m_sequenceDuration, GetAnimElemTimeEnd(elem));
			}
		}
	}

	/// <summary>
	/// An explicit durationInMs wins, so 2500 ms gives 2.5 s. With -1, a 3D animation uses the
	/// character's animation length for its name, and any other type gets 0.
	/// </summary>
	private float GetAnimElemDuration(AnimationModel.AnimElem _animElem)
	{
		if (_animElem == null)
		{
			return 0f;
		}
		float duration = 0f;
		if (_animElem.durationInMs != -1)
		{
			duration = (float)_animElem.durationInMs / 1000f;
		}
		else if (_animElem.type == "anim 3d")
		{
			duration = PerfectMan.AnimationLength(_animElem.name);
		}
		return duration;
	}

	/// <summary>
	/// End time is the start time plus the duration. A start time of -1 counts as 0, so an element
	/// at 500 ms lasting 2 s ends at 2.5 s.
	/// </summary>
	private float GetAnimElemTimeEnd(AnimationModel.AnimElem _animElem)
	{
		if (_animElem == null)
		{
			return 0f;
		}
		float startTime = 0f;
		if (_animElem.timeInMs != -1)
		{
			startTime = (float)_animElem.timeInMs / 1000f;
		}
		return startTime + this.GetAnimElemDuration(_animElem);
	}
}
