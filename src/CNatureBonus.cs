/*
 * Grants repeated gains while enough usable launcher items of one type exist and the player's
 * NATURE skill stage equals m_segmentskillIdx. Deserialize fills the settings from an XML node.
 * Update, called with the elapsed time, rechecks activation every few seconds through IsActivable
 * and, while active, calls PopGain every m_spawnDelayInSec seconds. IsActivable passes
 * OnFindElementFilterCB as a filter that also records the nearest usable launcher, and each gain
 * popup appears at that spot. PopGain sends the regular gain and, on a percentage roll, the extra
 * lottery gain.
 */
using UnityEngine;
using System.Collections.Generic;

public class CNatureBonus
{
	public const string TAG_NATURE_BONUS = "gdNatureBonus";
	public const string TAG_NATURE_BONUS_DATA = "gdNatureBonusData";
	public const string TAG_SEGMENTSKILLIDX = "segmentskillIdx";
	public const string TAG_LAUNCHERITEMTYPE = "launcherItemType";
	public const string TAG_LAUNCHERQUANTITY = "launcherQuantity";
	public const string TAG_SPAWNDELAYINSEC = "spawnDelayInSec";
	public const string TAG_GAINTYPE = "gainType";
	public const string TAG_GAINQUANTITY = "gainQuantity";
	public const string TAG_FINALGAINTYPE = "finalGainType";
	public const string TAG_FINALGAINQUANTITY = "finalGainQuantity";
	public const string TAG_FINALGAINPROBABILITY = "finalGainProbability";

	/// <summary>
	/// No gain can pop until an activation check has passed, so the earliest pop comes this delay
	/// plus m_spawnDelayInSec after the stage starts matching.
	/// </summary>
	private const int DELAY_TO_CHECK_ACTIVATION_IN_SEC = 5;

	public int m_segmentskillIdx;
	public ItemModel.ItemType m_launcherItemType; // mandatory item to use this bonus
	public int m_launcherQuantity; // mandatory quantity
	public int m_spawnDelayInSec; // delay between gains
	public CharacterConstants.TYPE_GAINS m_gainType; // type of replicated gains
	public int m_gainQuantity; // quantity of replicated gains
	public CharacterConstants.TYPE_GAINS m_finalGainType; // type of the lottery gain
	public int m_finalGainQuantity; // quantity of the lottery gain
	public int m_finalGainProbability; // probability for the lottery gain

	private float m_timePoping;
	private float m_timeChecking;
	private bool m_isActive;
	/// <summary>
	/// Scratch state written by IsActivable and read by the filter callback; m_launcherNearWorldPos
	/// then places every gain popup.
	/// </summary>
	private Vector2 m_playerPos;
	private Vector3 m_launcherNearWorldPos;
	private float m_minDist;


	public CNatureBonus()
	{
		m_timePoping = 0;
		m_timeChecking = 0;
		m_isActive = false;
		m_finalGainProbability = 0;
	}

	// return true if a gain has been popped
	public bool Update(float dt)
	{
		// Outside the matching NATURE stage both timers freeze, and they resume where they stopped
		// once the stage matches again.
		if (Main.Instance.Player.getSkillStage(GDConst.SKILLS.NATURE) != m_segmentskillIdx)
			return false;

		m_timeChecking += dt;
		if (m_timeChecking >= DELAY_TO_CHECK_ACTIVATION_IN_SEC)
		{
			m_timeChecking = 0;

			// OnActivate and OnDeactivate run only when the state changes; OnActivate zeroes
			// m_timePoping, so with m_spawnDelayInSec 10 the first gain pops 10 s after
			// activation.
			bool oldIsActive = m_isActive;
			m_isActive = IsActivable();
			if ( m_isActive != oldIsActive )
			{
				if (m_isActive)
					OnActivate();
				else
					OnDeactivate();
			}
		}

		if (m_isActive)
		{
			m_timePoping += dt;
			if (m_timePoping >= m_spawnDelayInSec)
			{
				m_timePoping = 0;
				PopGain();
				return true;
			}
		}
		return false;
	}


	public bool	OnFindElementFilterCB(System.Object obj)
	{
		Element e = obj as Element;
		int usury = e.GetCurrentUsury();
		// Elements whose usury is negative or above the broken limit are left out of the list and
		// never become the nearest launcher.
		if (usury < 0 || usury > GDModel.instance.m_item_graph_usury_broken_limit)
			return false;

		// Squared distance keeps the same ordering without a square root.
		float d = (e.position - m_playerPos).sqrMagnitude;
		if (d < m_minDist)
		{
			m_minDist = d;
			m_launcherNearWorldPos = e.worldPosition;
		}
		return true;
	}


	public bool IsActivable()
	{
		m_playerPos = Main.Instance.Player.perfectMan.position;
		// Resetting m_minDist makes the first accepted element the nearest; if none is accepted,
		// m_launcherNearWorldPos keeps the position from an earlier check.
		m_minDist = float.MaxValue;

		OnFindElementFilter filterCB = (OnFindElementFilter) OnFindElementFilterCB;
		List<Element> l = Main.Instance.FindElementListByItemType((uint) m_launcherItemType, filterCB);
		// A m_launcherQuantity of 0 or less makes the bonus activable even with an empty list.
		if ( l.Count >= m_launcherQuantity)
			return true;

		return false;
	}

	private void OnActivate()
	{
		Log.Print("CNatureBonus["+m_launcherItemType.ToString()+"] OnActivate()");
		m_timePoping = 0;
	}

	private void OnDeactivate()
	{
		Log.Print("CNatureBonus["+m_launcherItemType.ToString()+"] OnDeactivate()");
	}

	public void PopGain()
	{
		if (SendOneGain(m_gainType, m_gainQuantity))
			Log.Print("CNatureBonus["+m_launcherItemType.ToString()+"] PopGain at "+ m_launcherNearWorldPos.ToString() + " type="+m_gainType.ToString() +" quantity="+m_gainQuantity);

		// The int overload of Range excludes 99, so the roll runs from 1 to 99; a probability of
		// 30 wins on 30 of those 99 values.
		if ( m_finalGainProbability > 0 && (1 + UnityEngine.Random.Range(0,99)) <= m_finalGainProbability)
		{
			if (SendOneGain(m_finalGainType, m_finalGainQuantity))
				Log.Print("CNatureBonus["+m_launcherItemType.ToString()+"] PopGain EXTRA at "+ m_launcherNearWorldPos.ToString() + " type="+m_finalGainType.ToString() +" quantity="+m_finalGainQuantity);
		}
	}

	private bool SendOneGain(CharacterConstants.TYPE_GAINS _type, int _quantity)
	{
		// only mood gain are send directly to player in cake
		if (_type == CharacterConstants.TYPE_GAINS.MOOD_MORE || _type == CharacterConstants.TYPE_GAINS.MOOD_LESS )
		{
			// While happiness is RED, a mood gain changes no gauge, shows no popup and returns
			// false.
			if ( Main.Instance.Player.GetHappinessState() == GDConst.HAPPINESS_STATE.RED )
				return false;
			
			Main.Instance.Player.evolveGauge(GDConst.GAUGES.HAPPINESS, _quantity, true);
		}
		else
		{
			// Other gain types are only recorded here, along with the player's current value for
			// that type, before the popup.
			ActionLoggerManager.instance.AddAction(new NatureBonusLog(_type, _quantity, Main.Instance.Player.GetCurrentValue(_type)));
		}

		// pop up the gain
		Main.Instance.Player.perfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.NATURE_BONUS), _type, _quantity, false, false, true, m_launcherNearWorldPos);
		return true;
	}


	public void Deserialize(XMLNode xmlNode)
	{
		if (xmlNode == null) return;

		// A node with any other tag leaves every field unchanged; a non-numeric attribute makes
		// int.Parse throw, so the assignments after it are skipped.
		if (xmlNode.tag == TAG_NATURE_BONUS_DATA)
		{
			m_segmentskillIdx	    	= int.Parse(xmlNode.attributes[TAG_SEGMENTSKILLIDX]);
			m_launcherItemType	    	= (ItemModel.ItemType) int.Parse(xmlNode.attributes[TAG_LAUNCHERITEMTYPE]);
			m_launcherQuantity	    	= int.Parse(xmlNode.attributes[TAG_LAUNCHERQUANTITY]);
			m_spawnDelayInSec 			= int.Parse(xmlNode.attributes[TAG_SPAWNDELAYINSEC]);
			m_gainType	    			= (CharacterConstants.TYPE_GAINS) int.Parse(xmlNode.attributes[TAG_GAINTYPE]);
			m_gainQuantity 		    	= int.Parse(xmlNode.attributes[TAG_GAINQUANTITY]);
			m_finalGainType				= (CharacterConstants.TYPE_GAINS) int.Parse(xmlNode.attributes[TAG_FINALGAINTYPE]);
			m_finalGainQuantity  	    = int.Parse(xmlNode.attributes[TAG_FINALGAINQUANTITY]);
			m_finalGainProbability  	= int.Parse(xmlNode.attributes[TAG_FINALGAINPROBABILITY]);
		}
	}
}
