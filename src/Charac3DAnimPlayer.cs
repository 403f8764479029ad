using System.Collections;
using UnityEngine;

/// <summary>
/// Plays one anim tag on the 3D model it is added to (Character3D.PlayAnimTag adds one per call): the
/// sequence of that tag in Character3D.animationModel, whose "anim 3d" steps play one after the other at
/// their times through Character3D.PlayAnimation, each for its duration or else its clip's length. When it
/// starts, the model is told (OnAnimStart, which stops the player it replaces) and the start delegate is
/// called; at the end the end delegate is called and the player removes itself. A tag with no sequence ends
/// at once.
/// </summary>
public class Charac3DAnimPlayer : MonoBehaviour
{
	public delegate void DelegateStartAnim(Charac3DAnimPlayer animPlayer);
	public delegate void DelegateEndAnim(Charac3DAnimPlayer animPlayer);

	protected Character3D m_character3D;
	protected int m_animTag = -1;
	protected DelegateStartAnim m_onStartAnim;
	protected DelegateEndAnim m_onEndAnim;
	protected bool m_hasEnded;

	void Awake()
	{
		m_character3D = GetComponent<Character3D>();
	}

	public void PlayAnimTag(int animTag, DelegateStartAnim onStartAnim, DelegateEndAnim onEndAnim)
	{
		m_animTag = animTag;
		m_onStartAnim = onStartAnim;
		m_onEndAnim = onEndAnim;

		StopAllCoroutines();
		StartCoroutine(PlaySequence());
	}

	/// <summary>
	/// Stops the animation and removes the player; callEndDelegate says whether the end delegate is still
	/// called.
	/// </summary>
	public void StopAnim(bool callEndDelegate)
	{
		End(callEndDelegate);
	}

	protected IEnumerator PlaySequence()
	{
		AnimationModel.AnimSequence sequence = FindSequence(m_animTag);
		if (sequence == null || m_character3D == null)
		{
			End(true);
			yield break;
		}

		m_character3D.OnAnimStart(this);
		if (m_onStartAnim != null)
		{
			m_onStartAnim(this);
		}

		float timer = 0f;
		foreach (AnimationModel.AnimElem elem in sequence.list)
		{
			if (elem.type != "anim 3d")
			{
				continue;
			}

			float wait = elem.timeInMs / 1000f - timer;
			if (wait > 0f)
			{
				yield return new WaitForSeconds(wait);
				timer += wait;
			}

			yield return StartCoroutine(m_character3D.PlayAnimation(elem, elem.texture3d));

			float duration = (elem.durationInMs != -1) ? elem.durationInMs / 1000f : m_character3D.AnimationLength(elem.name);
			if (duration > 0f)
			{
				yield return new WaitForSeconds(duration);
				timer += duration;
			}
		}

		End(true);
	}

	protected static AnimationModel.AnimSequence FindSequence(int animTag)
	{
		if (animTag < 0 || Character3D.animationModel == null)
		{
			return null;
		}

		foreach (AnimationModel.AnimSequence seq in Character3D.animationModel.ListStep)
		{
			if (seq.tagID == animTag)
			{
				return seq;
			}
		}
		return null;
	}

	protected void End(bool callEndDelegate)
	{
		if (m_hasEnded)
		{
			return;
		}
		m_hasEnded = true;

		StopAllCoroutines();
		if (callEndDelegate && m_onEndAnim != null)
		{
			m_onEndAnim(this);
		}
		Destroy(this);
	}

	void OnDestroy()
	{
		if (m_character3D != null)
		{
			m_character3D.OnDestroyAnimPplayer(this);
		}
	}
}
