using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chooses the animations of the character's interface model (the HUD portrait clone) and plays them one
/// after another through its Character3D. While game modifiers are active (AddPlayableId, one priority id
/// each, an index in GDModel.priorityToAnimsList; the lowest id wins) it plays a random tag of the winning
/// priority's list; otherwise the default tag, and now and then a random tag of rndAnimTagList.
/// ForceNextAnim stops the current animation and chooses again at once.
/// </summary>
public class CharacInterfaceAnimController : MonoBehaviour
{
	/// <summary>Least time between two idle random animations, in seconds.</summary>
	protected const float RANDOM_ANIM_DELAY_MIN = 10f;
	protected const float RANDOM_ANIM_DELAY_MAX = 25f;
	/// <summary>Least time between two starts, so a tag that ends at once is not restarted every frame.</summary>
	protected const float MIN_ANIM_INTERVAL = 0.5f;

	public List<int> rndAnimTagList = new List<int>();

	protected Character3D m_character3D;
	protected Charac3DAnimPlayer m_animPlayer;
	protected int m_defaultAnimTag = -1;
	protected List<int> m_playableIds = new List<int>();
	protected float m_nextStartTime;
	protected float m_nextRandomAnimTime;

	void Awake()
	{
		m_character3D = GetComponent<Character3D>();
		m_nextRandomAnimTime = Time.time + Random.Range(RANDOM_ANIM_DELAY_MIN, RANDOM_ANIM_DELAY_MAX);
	}

	public void SetDefaultAnimTag(int animTag)
	{
		m_defaultAnimTag = animTag;
	}

	public void AddPlayableId(int priorityId)
	{
		if (!m_playableIds.Contains(priorityId))
		{
			m_playableIds.Add(priorityId);
		}
	}

	public void RemovePlayableId(int priorityId)
	{
		m_playableIds.Remove(priorityId);
	}

	public void ForceNextAnim()
	{
		if (m_animPlayer != null)
		{
			Charac3DAnimPlayer player = m_animPlayer;
			m_animPlayer = null;
			player.StopAnim(false);
		}
		PlayNextAnim();
	}

	void Update()
	{
		if (m_animPlayer == null && Time.time >= m_nextStartTime)
		{
			PlayNextAnim();
		}
	}

	protected void PlayNextAnim()
	{
		if (m_character3D == null)
		{
			return;
		}

		m_nextStartTime = Time.time + MIN_ANIM_INTERVAL;
		int animTag = ChooseNextAnimTag();
		if (animTag < 0)
		{
			return;
		}
		m_animPlayer = m_character3D.PlayAnimTag(animTag, null, OnAnimEnd);
	}

	protected int ChooseNextAnimTag()
	{
		GDModel gdModel = GDModel.instance;
		if (m_playableIds.Count > 0 && gdModel != null && gdModel.priorityToAnimsList != null)
		{
			int priorityId = int.MaxValue;
			foreach (int id in m_playableIds)
			{
				if (id < priorityId)
				{
					priorityId = id;
				}
			}
			if (priorityId < gdModel.priorityToAnimsList.Count)
			{
				List<int> anims = gdModel.priorityToAnimsList[priorityId];
				if (anims != null && anims.Count > 0)
				{
					return anims[Random.Range(0, anims.Count)];
				}
			}
		}

		if (rndAnimTagList.Count > 0 && Time.time >= m_nextRandomAnimTime)
		{
			m_nextRandomAnimTime = Time.time + Random.Range(RANDOM_ANIM_DELAY_MIN, RANDOM_ANIM_DELAY_MAX);
			return rndAnimTagList[Random.Range(0, rndAnimTagList.Count)];
		}

		return m_defaultAnimTag;
	}

	protected void OnAnimEnd(Charac3DAnimPlayer animPlayer)
	{
		if (m_animPlayer == animPlayer)
		{
			m_animPlayer = null;
		}
	}
}
