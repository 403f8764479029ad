/*
 * Builds and drives the overlay effects that sit on a character. Awake instantiates six movie-clip
 * prefabs as hidden children of this GameObject: general FX, boost, emoticon, gain bubble, flies
 * and an exclamation for player commands. Update keeps them upright and moves several of them by
 * the character's current FX offset. It also plays emoticons and gain bubbles one at a time.
 * SetEmoticon stores a single pending emoticon that the next free Update starts, while SetGain
 * appends to a queue that Update drains one bubble per finished animation. The Character property
 * must be set before the first Update, which reads it every frame.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelviFen.Unity;

public class CharacterFX : MonoBehaviour
{
	/// <summary>
	/// Each value is passed as an int state to the emoticon clip, so the numbers must match its
	/// states. COUNT marks that nothing is pending or playing.
	/// </summary>
	public enum EMOTICON
	{
		DONOTUSE1 = 0,
		IN_LOVE = 1,
		DONOTUSE2 = 2,
		DONOTUSE3 = 3,
		TIRED = 4,
		SICK = 5,
		NAUGHTY = 6,
		DONOTUSE4 = 7,
		NO = 8,
		NO_WAY = 9,
		COUNT = 10
	}
	
	/// <summary>
	/// Cast to int and used as the gain clip state, except MOOD_MORE, which Update handles without
	/// showing a bubble.
	/// </summary>
	public enum GAIN
	{
		HUNGRY,
		ENERGY,
		MOOD_LESS,
		MOOD_MORE,
		LOVE,
		MONEY,
		COUNT
	}

	/// <summary>
	/// StartFX casts these to int and passes them to the general FX clip, so their order must match
	/// that clip's states.
	/// </summary>
	public enum FX
	{
		IN_LOVE,
		TIMER_GAUGE,
		SLEEP,
		HURTED,
		FLIES,
		FLIES2,
		WATER_CLEAN,
		DUST,
		SHINE,
		MUSIC_NOTES,
		EXCLAMATION,
		IMPACT_01,
		IMPACT_02,
		FART,
		WHITE_SMOKE,
		POUF_STAR,
		POUF_STAR_SMALL,
		EAT_FRIDGE,
		BUBBLES_PINK,
		BUBBLES_BLUE,
		ENERGY,
		BOOST,
		LOADING,
		INTRO_BOX_01,
		INTRO_BOX_02,
		INTRO_BOX_03,
		FX_URINE_01,
		FX_URINE_02,
		WHAT,
		VOMIT,
		HUNGRY,
		CRASH,
		FX_URINE_03,
		FX_URINE_04,
		COUNT
	}

	// FX animations name constants
	private const string KIT_LAYER_INGENIOUS = "layer_ingenious";
	private const string KIT_LAYER_FASHION = "layer_fashion";
	private const string KIT_LAYER_COOK = "layer_cook";
	private const string KIT_LAYER_CLEAN = "layer_clean";
	private const string KIT_LAYER_NATURE = "layer_nature";
	private const string KIT_LAYER_ART = "layer_art";
	private const string KIT_LAYER_SPORT = "layer_sport";
	private const string KIT_LAYER_REPAIR = "layer_repair";
	private const string TIMER_GAUGE = "timer_gauge";
	private const string SLEEP_GAUGE = "energy_time";
	private const string GAUGE_ACTIVITY = "gauge";
	private const string FLASH_TAG_BOOST = "boost";

	private static readonly String[] KIT_LAYER_TAB_NAME = {KIT_LAYER_INGENIOUS,KIT_LAYER_FASHION,KIT_LAYER_COOK,KIT_LAYER_CLEAN,KIT_LAYER_NATURE,KIT_LAYER_ART,KIT_LAYER_SPORT,KIT_LAYER_REPAIR};
	
	private Character m_character = null;
	public Character Character
	{ get { return m_character; } set { m_character = value; } }
	
	// Effects that can be displayed above the character

	private GameObject m_gainGraphicObj = null;
	private UMovieClip m_gainMovieClip = null;
	private List<UMovieClipText> m_gainTextList = new List<UMovieClipText>();
	/// <summary>
	/// SetGain always enqueues to both queues together and Update dequeues from both together, so
	/// the Nth state pairs with the Nth value.
	/// </summary>
	private Queue m_gainStateQueue = new Queue();
	private Queue m_gainValueQueue = new Queue();
	private bool m_isGainPlaying = false;

	private GameObject m_emoticonGraphicObj = null;
	private UMovieClip m_emoticonMovieClip = null;
	/// <summary>
	/// m_emoticon is the pending request, COUNT when there is none. m_lastEmoticon is the one most
	/// recently started, and GetEmoticonPlaying reports it while it plays.
	/// </summary>
	private EMOTICON m_emoticon = EMOTICON.COUNT, m_lastEmoticon = EMOTICON.COUNT;
	private bool m_isEmoticonPlaying = false;

	// Effects mainly for editable objects
	
	private GameObject m_fxGraphicObj = null;
	private UMovieClip m_fxMovieClip = null;
	
	private GameObject m_fxBoostGraphicObj = null;
	private UMovieClip m_fxBoostMovieClip = null;
	
	private GameObject m_fliesGraphicObj = null;
	private UMovieClip m_fliesMovieClipFx = null;
	private static readonly Vector3 POSITION_FLIES = new Vector3(0, 150, -1);
	private Boolean m_isPlayingFlies = false;
	
	private GameObject m_PlayerCommandGraphicObj = null;
	private UMovieClip m_PlayerCommandMovieClipFx = null;
	private static readonly Vector3 POSITION_PLAYERCOMMAND = new Vector3(0, 150, -1);
	private static readonly Vector3 SCALE_PLAYERCOMMAND = new Vector3(0.5f, 0.5f, 1);
	private Boolean m_isPlayerCommandFX = false;
	/// <summary>
	/// When set, StartFX and BoostFX_Begin place their clips in world space relative to this object
	/// instead of locally under the character.
	/// </summary>
	public EditableObject m_elemUsed = null;
	
	public bool IsPlayingFlies
	{
		get {
			return m_isPlayingFlies;
		}
	}
	
	public bool IsPlayerCommandFX
	{
		get {
			return m_isPlayerCommandFX;
		}
	}
	
	private void Awake ()
	{
		// 1. Create effect graphicObjs
		// 1.1 Create in-game_normal FX movie clip
		m_fxGraphicObj = ResUtils.InstantiatePrefab("Models/960x640/FX/FX_FX_anim_pm_mc_fx_pm", true);
		m_fxGraphicObj.transform.parent = gameObject.transform;
		m_fxMovieClip = m_fxGraphicObj.GetComponent<UMovieClip>();
		Utils.SetWrapAnimationRecursively(m_fxMovieClip.gameObject, WrapMode.Loop);
		m_fxMovieClip.Visible = false;
		
		// This is the same prefab as the general FX clip, so a second instance lets the boost
		// effect show alongside whichever FX is running.
		m_fxBoostGraphicObj = ResUtils.InstantiatePrefab("Models/960x640/FX/FX_FX_anim_pm_mc_fx_pm", true);
		m_fxBoostGraphicObj.transform.parent = gameObject.transform;
		m_fxBoostMovieClip = m_fxBoostGraphicObj.GetComponent<UMovieClip>();
		Utils.SetWrapAnimationRecursively(m_fxBoostMovieClip.gameObject, WrapMode.Loop);
		m_fxBoostMovieClip.Visible = false;

		// 1.2 Create emoticon movie clip
		m_emoticonGraphicObj = ResUtils.InstantiatePrefab("Models/960x640/FX/FX_emoticon_mc_emoticon", true);
		m_emoticonGraphicObj.transform.parent = gameObject.transform;
		m_emoticonMovieClip = m_emoticonGraphicObj.GetComponent<UMovieClip>();
		Utils.SetWrapAnimationRecursively(m_emoticonMovieClip.gameObject, WrapMode.Once);
		m_emoticonMovieClip.Visible = false;

		// 1.3 Create gain movie clip
		m_gainGraphicObj = ResUtils.InstantiatePrefab("Models/960x640/FX/FX_gain_mc_gain", true);
		m_gainGraphicObj.transform.parent = gameObject.transform;
		m_gainMovieClip = m_gainGraphicObj.GetComponent<UMovieClip>();
		Utils.SetWrapAnimationRecursively(m_gainMovieClip.gameObject, WrapMode.Once);
		m_gainMovieClip.Visible = false;

		// Every UMovieClipText under any tagged group is collected, including inactive ones, so
		// Update can write the same value string into each of them.
		UMovieClipBase[] textTagList = m_gainMovieClip.FindAllByTag("txt_nbr_gain_icon");

		// Find text objs, grab the bitmaps and assign to our own text change logic
		foreach (UMovieClipBase tagGroup in textTagList)
		{
			UMovieClipText[] tagChildrenUMC = tagGroup.GetComponentsInChildren<UMovieClipText>(true);

			foreach (UMovieClipText tagChildUMC in tagChildrenUMC)
			{
				if(tagChildUMC != null)
				{
					m_gainTextList.Add(tagChildUMC);
				}
			}
		}
		
		// 2. Create flies FX
		m_fliesGraphicObj = ResUtils.InstantiatePrefab("Models/960x640/FX/FX_FX_anim_pm_elements_flies_mc_anime_fly", true);
		m_fliesGraphicObj.transform.parent = gameObject.transform;
		m_fliesGraphicObj.transform.localPosition = POSITION_FLIES;
		m_fliesMovieClipFx = m_fliesGraphicObj.GetComponent<UMovieClip>();
		m_fliesMovieClipFx.SetWrapMode(WrapMode.Loop);
		m_fliesMovieClipFx.Visible = false;
		
		// 3. Create player command FX
		m_PlayerCommandGraphicObj = ResUtils.InstantiatePrefab("Models/960x640/FX/FX_FX_exclamation_mc_anim_exclamation", true);
		m_PlayerCommandGraphicObj.transform.parent = gameObject.transform;
		m_PlayerCommandGraphicObj.transform.localPosition = POSITION_PLAYERCOMMAND;
		m_PlayerCommandGraphicObj.transform.localScale = SCALE_PLAYERCOMMAND;
		m_PlayerCommandMovieClipFx = m_PlayerCommandGraphicObj.GetComponent<UMovieClip>();
		m_PlayerCommandMovieClipFx.SetWrapMode(WrapMode.Loop);
		m_PlayerCommandMovieClipFx.Visible = false;
	}
	
	private void Start ()
	{
	}
	
	private void Update ()
	{
		// Forcing identity rotation each frame keeps the effects upright whatever the parent's
		// rotation is.
		gameObject.transform.rotation = Quaternion.identity;
		// The character's FX offset is added each frame, so the flies and the command icon follow
		// it on top of their fixed height of 150.
		m_fliesGraphicObj.transform.localPosition = POSITION_FLIES + m_character.GetCurrentFXOffset(true);
		m_PlayerCommandGraphicObj.transform.localPosition = POSITION_PLAYERCOMMAND + m_character.GetCurrentFXOffset(true);
		m_emoticonGraphicObj.transform.localPosition = m_character.GetCurrentFXOffset(true);

		// Stop the current emotion if done
		if (m_isEmoticonPlaying)
		{
			// The flag clears once no animation under the emoticon object is still playing, which
			// lets a pending emoticon start in this same frame.
			if (!Utils.isPlayingRecursively(m_emoticonGraphicObj))
			{
				m_isEmoticonPlaying = false;
				m_emoticonMovieClip.Visible = false;
			}
		}

		// Process any emotion further in queue as long as we are not currently displaying an emotion
		if (m_isEmoticonPlaying == false && m_emoticon != EMOTICON.COUNT)
		{
			// Moving the request into m_lastEmoticon and resetting it to COUNT means each request
			// is shown once. A SetEmoticon made while one plays overwrites any earlier pending
			// request.
			m_isEmoticonPlaying = true;
			m_emoticonMovieClip.Visible = true;
			m_emoticonMovieClip.SetState((int)m_emoticon);
			m_lastEmoticon = m_emoticon;
			m_emoticon = EMOTICON.COUNT;
		}

		// Stop the current loot bubble if done
		if (m_isGainPlaying)
		{
			if (!Utils.isPlayingRecursively(m_gainGraphicObj))
			{
				m_isGainPlaying = false;
				m_gainMovieClip.Visible = false;
			}
		}
		
		// Process any icon further in queue as long as we are not currently displaying a bubble
		if (m_isGainPlaying == false && m_gainStateQueue.Count > 0)
		{
			m_isGainPlaying = true;
			m_gainMovieClip.Visible = true;

			// Get the bubble type and change the sprite on the frame depending on the type
			GAIN state = (GAIN)m_gainStateQueue.Dequeue();
			// The value comes off its parallel queue in step with the state.
			int value = (int)m_gainValueQueue.Dequeue();

			// Special case, pick up a new mood more bubble
			if (state == GAIN.MOOD_MORE)
			{
				// Only play these quick bubbles in the character's home, not mini games
				if (Main.Instance.IsFriendPlace == false)
				{
					// Outside a friend place, the mood gain goes through PopGains with at least 1,
					// so a queued 0 or negative still yields 1. Clearing the flag lets the next
					// queued item start on the next Update.
					m_character.PopGains(new Const.SGainInfo(Const.GAINFROM.POP_QUEUE), CharacterConstants.TYPE_GAINS.MOOD_MORE, Mathf.Max(value,1));

					// We can get the next update to display if we are here
					m_isGainPlaying = false;
				}

				// Not rendering this popup, just quickly raise our mood and move on
				m_gainMovieClip.Visible = false;
			}
			else
			{
				// Color all the text fields the same
				string valueString;

				// Only non-negative values get a plus sign: 5 becomes "+5", 0 becomes "+0", and -3
				// stays "-3" from ToString.
				if(value < 0)
				{
					valueString = string.Empty;
				}
				else
				{
					valueString = "+";
				}

				valueString += value.ToString();
					
				foreach (UMovieClipText gainText in m_gainTextList)
				{
					gainText.SetText(valueString);
				}

				// Set animation
				m_gainMovieClip.SetState((int)state);
			}
		}
	}
	
	/// <summary>
	/// Hides or shows by scaling to zero or one, leaving each clip's Visible flag and playback
	/// untouched. Showing sets scale 1, replacing any scale set earlier by _initMovieClip. The
	/// player command object is not in this list, and null objects are skipped.
	/// </summary>
	public void SetVisible(bool bVisible)
	{
		SetVisible(m_fliesGraphicObj, bVisible);
		SetVisible(m_fxGraphicObj, bVisible);
		SetVisible(m_fxBoostGraphicObj, bVisible);
		SetVisible(m_emoticonGraphicObj, bVisible);
		SetVisible(m_gainGraphicObj, bVisible);
	}

	private void SetVisible(GameObject gameObject, bool bVisible)
	{
		if (gameObject != null)
		{
			float scale = 1.0f;
			if (! bVisible)
			{
				scale = 0.0f;
			}

			gameObject.transform.localScale = new Vector3(scale, scale, scale);
		}
	}

	/// <summary>
	/// Returns the pending request, not the one on screen, so it is COUNT once Update has started
	/// it.
	/// </summary>
	public EMOTICON GetEmoticon()
	{
		return m_emoticon;
	}


	public bool IsEmoticonPlaying()
	{
		return m_isEmoticonPlaying;
	}

	// Return value means if we are currently using this state for a reaction or not
	public EMOTICON GetEmoticonPlaying()
	{
		// Returns COUNT whenever nothing is playing, even if a request is pending.
		if(m_isEmoticonPlaying)
		{
			return m_lastEmoticon;
		}

		return EMOTICON.COUNT;
	}

	/// <summary>
	/// Nothing is queued: the last call before the next free Update wins.
	/// </summary>
	public void SetEmoticon(EMOTICON emoticon)
	{
		m_emoticon = emoticon;
	}

	/// <summary>
	/// Hides the current emoticon and clears the flag, so the next Update starts this one at once
	/// instead of waiting for the animation to end. Always returns true.
	/// </summary>
	public bool ForceEmoticon(EMOTICON emoticon)
	{
		m_isEmoticonPlaying = false;
		m_emoticonMovieClip.Visible = false;
		m_emoticon = emoticon;
		return true;
	}
	
	/// <summary>
	/// Unlike emoticons, every call is kept and shown in order.
	/// </summary>
	public void SetGain(GAIN gain, int gainValue)
	{
		m_gainStateQueue.Enqueue(gain);
		m_gainValueQueue.Enqueue(gainValue);
	}

	/// <summary>
	/// Shows the general clip at the FX state, by default looping with zero offsets and scale 1.
	/// There is one clip, so starting another FX replaces the current one.
	/// </summary>
	public void StartFX(FX fxType, bool loop = true,  float offsetx = 0, float offsety = 0, float offsetz = 0, float scalex = 1.0f, float scaley = 1.0f)
	{
		initMovieClip((int)fxType, m_fxMovieClip, m_fxGraphicObj, loop, offsetx, offsety, offsetz, scalex, scaley);
	}
	
	void initMovieClip(int state, UMovieClip fxMovieClip, GameObject fxGraphicObj, bool loop,float offsetx, float offsety, float offsetz, float scalex, float scaley)
	{
		fxMovieClip.Visible = true;
		fxMovieClip.SetState(state);
		_initMovieClip(fxMovieClip, fxGraphicObj, loop, offsetx, offsety, offsetz, scalex, scaley);
	}
	
	/// <summary>
	/// This overload selects a state by name and is used by the boost effect.
	/// </summary>
	void initMovieClip(String state, UMovieClip fxMovieClip, GameObject fxGraphicObj, bool loop,float offsetx, float offsety, float offsetz, float scalex, float scaley)
	{
		fxMovieClip.Visible = true;
		fxMovieClip.SetState(state);
		_initMovieClip(fxMovieClip, fxGraphicObj, loop, offsetx, offsety, offsetz, scalex, scaley);
	}
	
	/// <summary>
	/// For example, with m_elemUsed at (100, 50, 0) and offsets (0, 20, 0), the clip goes to world
	/// (100, 70, -1). Without it, the same offsets give local (0, 20, -1) under the character. Z
	/// scale is always 1.
	/// </summary>
	void _initMovieClip(UMovieClip fxMovieClip, GameObject fxGraphicObj, bool loop,float offsetx, float offsety, float offsetz, float scalex, float scaley)
	{
		if (m_elemUsed != null)
		{
			fxGraphicObj.transform.position = m_elemUsed.transform.position + new Vector3(offsetx, offsety, -1f + offsetz);
		}
		else
		{
			fxGraphicObj.transform.localPosition = new Vector3(offsetx, offsety, -1f + offsetz);
		}
		
		fxGraphicObj.transform.localScale = new Vector3(scalex, scaley, 1.0f);
		
		Utils.SetWrapAnimationRecursively(fxMovieClip.gameObject, loop ? WrapMode.Loop : WrapMode.Once);
	}
	
	public void StopFX()
	{
		// Visibility is left as it is while the application is closing, as reported by
		// Main.isApplicationClosing.
		if(!Main.isApplicationClosing)
		{
			m_fxMovieClip.Visible = false;
		}
	}
	
	/// <summary>
	/// Reports visibility, not animation progress, so a one-shot FX that has finished still counts
	/// as playing until StopFX.
	/// </summary>
	public bool IsFxPlaying()
	{
		return m_fxMovieClip.Visible == true;
	}
	
	public void SetFxPos(Vector3 pos)
	{
		if (IsFxPlaying())
		{
			// Only x and y change, so the clip keeps its depth.
			m_fxMovieClip.transform.position = new Vector3(pos.x, pos.y, m_fxMovieClip.transform.position.z);
		}
	}
	
	/// <summary>
	/// True only if the clip is visible and its current state equals the given FX.
	/// </summary>
	public bool IsFxPlaying(FX fxType)
	{
		if (IsFxPlaying() && m_fxMovieClip.CurrentState == (int)fxType)
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Stops playback but leaves the clip visible; ResumeFX plays it again.
	/// </summary>
	public void PauseFX()
	{
		m_fxMovieClip.Stop();
	}

	public void ResumeFX()
	{
		m_fxMovieClip.Play();
	}
	
	public void BoostFX_Begin()
	{
		// Loops with a z offset of 2, giving z = 1 relative to the anchor.
		initMovieClip(FLASH_TAG_BOOST, m_fxBoostMovieClip, m_fxBoostGraphicObj, true, 0f, 0f, 2.0f, 1.0f, 1.0f);
	}

	public void BoostFX_End()
	{
		m_fxBoostMovieClip.Visible = false;
	}

	public bool BoostFX_IsPlaying()
	{
		return m_fxBoostMovieClip.Visible == true;
	}
	
	public void PlayFlies()
	{
		// The flag is set even if the clip is already visible. Play runs only when the clip was
		// hidden, so repeated calls do not restart the animation.
		m_isPlayingFlies = true;
		if (! m_fliesMovieClipFx.Visible)
		{
			m_fliesMovieClipFx.Visible = true;
			m_fliesMovieClipFx.Play();
		}
	}
	
	public void StopFlies()
	{
		m_isPlayingFlies = false;
		if (m_fliesMovieClipFx.Visible)
		{
			m_fliesMovieClipFx.Stop();
			m_fliesMovieClipFx.Visible = false;
		}
	}
	
	public void PlayCommandFx()
	{
		// Follows the same pattern as PlayFlies: the flag is always set, and the clip only starts
		// when it was hidden.
		m_isPlayerCommandFX = true;
		if (! m_PlayerCommandMovieClipFx.Visible)
		{
			m_PlayerCommandMovieClipFx.Visible = true;
			m_PlayerCommandMovieClipFx.Play();
		}
	}
	
	public void StopCommandFx()
	{
		m_isPlayerCommandFX = false;
		if (m_PlayerCommandMovieClipFx.Visible)
		{
			m_PlayerCommandMovieClipFx.Stop();
			m_PlayerCommandMovieClipFx.Visible = false;
		}
	}
}
