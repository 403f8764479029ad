using System.Collections.Generic;
using UnityEngine;

namespace MelviFen.Unity
{
	/// <summary>
	/// An exported movie clip: the root of a tree of timeline layers (UMovieClipLayer), placed
	/// instances (UMovieClipElement, each above the clip, text or shape it places) and nested clips.
	/// Its states are named parts of the timeline, written "name", "name:detail" or "name/object",
	/// the short name being the part before the first ':' or '/'. A state whose string holds a '/'
	/// has its own content: the GameObject below the clip named by the last '/' part, shown only
	/// while that state is current. A state's animation is the AnimationClip of the clip's Animation
	/// named like the state (full or short name). Times given to the clip are fractions of the
	/// current animation's length (0 = first frame, 1 = last).
	/// </summary>
	public class UMovieClip : UMovieClipBase
	{
		/// <summary>Never null: a clip without states has an empty list.</summary>
		public string[] states = new string[0];

		/// <summary>Name of the symbol the clip was exported from.</summary>
		public string modelName = string.Empty;

		[SerializeField]
		private int m_currentState = 0;

		[SerializeField]
		private float m_alpha = 1f;

		private float m_animationTime = 0f;
		private float m_timeTarget = -1f;

		public int NbStates
		{
			get { return states == null ? 0 : states.Length; }
		}

		public int CurrentState
		{
			get { return m_currentState; }
		}

		/// <summary>Short name of the current state, empty when the clip has no states.</summary>
		public string CurrentStateName
		{
			get
			{
				if (m_currentState >= 0 && m_currentState < NbStates)
				{
					return ShortStateName(states[m_currentState]);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Opacity of the whole clip: the alpha of every renderer's colour under it.
		/// </summary>
		public float Alpha
		{
			get { return m_alpha; }
			set
			{
				m_alpha = value;
				Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
				foreach (Renderer r in renderers)
				{
					if (r.material != null)
					{
						Color c = r.material.color;
						c.a = value;
						r.material.color = c;
					}
				}
			}
		}

		#region STATES

		/// <summary>
		/// Makes the state current: its own content is shown and the others' hidden, and its
		/// animation becomes the clip's animation and starts from its first frame. An index out of
		/// range changes nothing.
		/// </summary>
		public void SetState(int index)
		{
			if (index < 0 || index >= NbStates)
			{
				return;
			}
			m_currentState = index;
			m_timeTarget = -1f;
			m_animationTime = 0f;

			for (int i = 0; i < states.Length; ++i)
			{
				GameObject content = FindStateContent(states[i]);
				if (content != null)
				{
					content.SetActive(i == index);
				}
			}

			Animation anim = animation;
			if (anim != null)
			{
				AnimationClip clip = anim.GetClip(states[index]);
				if (clip == null)
				{
					clip = anim.GetClip(ShortStateName(states[index]));
				}
				if (clip != null)
				{
					anim.clip = clip;
					anim.Rewind();
					anim.Play();
				}
			}
		}

		/// <summary>
		/// Takes the first state whose full string or short name is the given name. An unknown name
		/// changes nothing.
		/// </summary>
		public void SetState(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return;
			}
			for (int i = 0; i < NbStates; ++i)
			{
				if (states[i] == name || ShortStateName(states[i]) == name)
				{
					SetState(i);
					return;
				}
			}
		}

		private static string ShortStateName(string state)
		{
			if (state == null)
			{
				return string.Empty;
			}
			return state.Split(':', '/')[0];
		}

		private GameObject FindStateContent(string state)
		{
			if (state == null || state.IndexOf('/') < 0)
			{
				return null;
			}
			string[] parts = state.Split('/');
			string objectName = parts[parts.Length - 1];
			if (objectName.Length == 0)
			{
				return null;
			}
			return FindDescendant(transform, objectName);
		}

		private static GameObject FindDescendant(Transform parent, string objectName)
		{
			foreach (Transform child in parent)
			{
				if (child.name == objectName)
				{
					return child.gameObject;
				}
				GameObject found = FindDescendant(child, objectName);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		#endregion

		#region ANIMATION

		public void Play()
		{
			m_timeTarget = -1f;
			Animation anim = animation;
			if (anim != null && anim.clip != null)
			{
				anim.Play();
			}
		}

		/// <summary>With recursive, the clips nested below play too.</summary>
		public void Play(bool recursive)
		{
			Play();
			if (recursive)
			{
				foreach (UMovieClip clip in NestedClips())
				{
					clip.Play();
				}
			}
		}

		public void Stop()
		{
			m_timeTarget = -1f;
			Animation anim = animation;
			if (anim != null)
			{
				anim.Stop();
			}
		}

		public void Stop(bool recursive)
		{
			Stop();
			if (recursive)
			{
				foreach (UMovieClip clip in NestedClips())
				{
					clip.Stop();
				}
			}
		}

		public void Rewind()
		{
			m_timeTarget = -1f;
			m_animationTime = 0f;
			Animation anim = animation;
			if (anim != null)
			{
				anim.Rewind();
			}
		}

		public void Rewind(bool recursive)
		{
			Rewind();
			if (recursive)
			{
				foreach (UMovieClip clip in NestedClips())
				{
					clip.Rewind();
				}
			}
		}

		public void SetWrapMode(WrapMode mode)
		{
			ApplyWrapMode(animation, mode);
		}

		/// <summary>With recursive, every animation below the clip takes the mode too.</summary>
		public void SetWrapMode(WrapMode mode, bool recursive)
		{
			if (!recursive)
			{
				SetWrapMode(mode);
				return;
			}
			Animation[] anims = GetComponentsInChildren<Animation>(true);
			foreach (Animation anim in anims)
			{
				ApplyWrapMode(anim, mode);
			}
		}

		private static void ApplyWrapMode(Animation anim, WrapMode mode)
		{
			if (anim == null)
			{
				return;
			}
			anim.wrapMode = mode;
			foreach (AnimationState state in anim)
			{
				state.wrapMode = mode;
			}
		}

		/// <summary>
		/// Puts the current animation at a fraction of its length (clamped to 0..1) and holds it
		/// there; a pending time target is dropped.
		/// </summary>
		public void SetAnimationTime(float time)
		{
			m_timeTarget = -1f;
			ApplyAnimationTime(Mathf.Clamp01(time));
		}

		public void SetAnimationTime(float time, bool recursive)
		{
			SetAnimationTime(time);
			if (recursive)
			{
				foreach (UMovieClip clip in NestedClips())
				{
					clip.SetAnimationTime(time);
				}
			}
		}

		/// <summary>
		/// Runs the current animation from where it is to the given fraction of its length, forward
		/// or backward at normal speed, and holds it there (gauges). A clip without an animation
		/// goes there at once.
		/// </summary>
		public void SetTimeTarget(float target)
		{
			target = Mathf.Clamp01(target);
			if (AnimationLength() <= 0f)
			{
				m_timeTarget = -1f;
				ApplyAnimationTime(target);
				return;
			}
			m_timeTarget = target;
		}

		private void Update()
		{
			if (m_timeTarget < 0f)
			{
				return;
			}
			float length = AnimationLength();
			if (length <= 0f)
			{
				ApplyAnimationTime(m_timeTarget);
				m_timeTarget = -1f;
				return;
			}
			float step = Time.deltaTime / length;
			float time = m_animationTime;
			if (Mathf.Abs(m_timeTarget - time) <= step)
			{
				time = m_timeTarget;
				m_timeTarget = -1f;
			}
			else
			{
				time += (m_timeTarget > time) ? step : -step;
			}
			ApplyAnimationTime(time);
		}

		private float AnimationLength()
		{
			Animation anim = animation;
			if (anim == null || anim.clip == null)
			{
				return 0f;
			}
			return anim.clip.length;
		}

		private void ApplyAnimationTime(float time)
		{
			m_animationTime = time;
			Animation anim = animation;
			if (anim == null || anim.clip == null)
			{
				return;
			}
			AnimationState state = anim[anim.clip.name];
			if (state != null)
			{
				// Held at that time: the clip does not run on by itself.
				anim.Stop();
				state.time = time * anim.clip.length;
			}
		}

		private List<UMovieClip> NestedClips()
		{
			List<UMovieClip> list = new List<UMovieClip>();
			UMovieClip[] clips = GetComponentsInChildren<UMovieClip>(true);
			foreach (UMovieClip clip in clips)
			{
				if (clip != this)
				{
					list.Add(clip);
				}
			}
			return list;
		}

		#endregion

		#region LOOKUP

		/// <summary>
		/// The clip or text placed by the first instance (in tree order) whose instance tag is the
		/// given one, hidden ones included; null when there is none.
		/// </summary>
		public UMovieClipBase FindByTag(string tag)
		{
			List<UMovieClipBase> found = CollectByTag(tag, Filter.None, true);
			return found.Count > 0 ? found[0] : null;
		}

		public UMovieClipBase[] FindAllByTag(string tag)
		{
			return CollectByTag(tag, Filter.None, false).ToArray();
		}

		/// <summary>Like FindByTag, only among parts shown (switched on) up to this clip.</summary>
		public UMovieClipBase FindVisibleByTag(string tag)
		{
			List<UMovieClipBase> found = CollectByTag(tag, Filter.Visible, true);
			return found.Count > 0 ? found[0] : null;
		}

		public UMovieClipBase[] FindAllVisibleByTag(string tag)
		{
			return CollectByTag(tag, Filter.Visible, false).ToArray();
		}

		/// <summary>Like FindVisibleByTag, and the part's component must be enabled too.</summary>
		public UMovieClipBase FindActiveByTag(string tag)
		{
			List<UMovieClipBase> found = CollectByTag(tag, Filter.Active, true);
			return found.Count > 0 ? found[0] : null;
		}

		public UMovieClipBase[] FindAllActiveByTag(string tag)
		{
			return CollectByTag(tag, Filter.Active, false).ToArray();
		}

		/// <summary>
		/// The first part below the clip (in tree order) whose GameObject has the given name.
		/// </summary>
		public UMovieClipBase FindByName(string name)
		{
			List<UMovieClipBase> found = CollectByName(name, Filter.None, true);
			return found.Count > 0 ? found[0] : null;
		}

		public UMovieClipBase[] FindAllByName(string name)
		{
			return CollectByName(name, Filter.None, false).ToArray();
		}

		public UMovieClipBase FindVisibleByName(string name)
		{
			List<UMovieClipBase> found = CollectByName(name, Filter.Visible, true);
			return found.Count > 0 ? found[0] : null;
		}

		public UMovieClipBase[] FindAllVisibleByName(string name)
		{
			return CollectByName(name, Filter.Visible, false).ToArray();
		}

		/// <summary>The layer of that name nearest to the clip, hidden or not; null when none.</summary>
		public UMovieClipLayer GetLayer(string name)
		{
			foreach (Transform t in DescendantsByLevel())
			{
				if (t.name == name)
				{
					UMovieClipLayer layer = t.GetComponent<UMovieClipLayer>();
					if (layer != null)
					{
						return layer;
					}
				}
			}
			return null;
		}

		private enum Filter
		{
			None,
			Visible,
			Active
		}

		private List<UMovieClipBase> CollectByTag(string tag, Filter filter, bool firstOnly)
		{
			List<UMovieClipBase> result = new List<UMovieClipBase>();
			if (tag == null)
			{
				return result;
			}
			foreach (Transform t in Descendants())
			{
				UMovieClipElement element = t.GetComponent<UMovieClipElement>();
				if (element == null || element.tagInstance != tag)
				{
					continue;
				}
				UMovieClipBase placed = PlacedPart(t);
				if (placed != null && Passes(placed, filter))
				{
					result.Add(placed);
					if (firstOnly)
					{
						break;
					}
				}
			}
			return result;
		}

		private List<UMovieClipBase> CollectByName(string name, Filter filter, bool firstOnly)
		{
			List<UMovieClipBase> result = new List<UMovieClipBase>();
			if (name == null)
			{
				return result;
			}
			foreach (Transform t in Descendants())
			{
				if (t.name != name)
				{
					continue;
				}
				UMovieClipBase part = t.GetComponent<UMovieClipBase>();
				if (part != null && Passes(part, filter))
				{
					result.Add(part);
					if (firstOnly)
					{
						break;
					}
				}
			}
			return result;
		}

		/// <summary>What an element places: the part on its first child that has one, else on itself.</summary>
		private static UMovieClipBase PlacedPart(Transform element)
		{
			foreach (Transform child in element)
			{
				UMovieClipBase part = child.GetComponent<UMovieClipBase>();
				if (part != null)
				{
					return part;
				}
			}
			return element.GetComponent<UMovieClipBase>();
		}

		/// <summary>
		/// Shown means switched on, with every GameObject between the part and this clip switched on
		/// too (whatever holds the clip itself).
		/// </summary>
		private bool Passes(UMovieClipBase part, Filter filter)
		{
			if (filter == Filter.None)
			{
				return true;
			}
			if (filter == Filter.Active && !part.enabled)
			{
				return false;
			}
			for (Transform t = part.transform; t != null && t != transform; t = t.parent)
			{
				if (!t.gameObject.activeSelf)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Every transform below the clip in tree order (a child, then what is below it, then the
		/// next child), the order of GetComponentsInChildren.
		/// </summary>
		private List<Transform> Descendants()
		{
			List<Transform> list = new List<Transform>();
			AddDescendants(transform, list);
			return list;
		}

		private static void AddDescendants(Transform parent, List<Transform> list)
		{
			foreach (Transform child in parent)
			{
				list.Add(child);
				AddDescendants(child, list);
			}
		}

		/// <summary>Every transform below the clip, level by level (nearest first).</summary>
		private List<Transform> DescendantsByLevel()
		{
			List<Transform> list = new List<Transform>();
			foreach (Transform child in transform)
			{
				list.Add(child);
			}
			for (int i = 0; i < list.Count; ++i)
			{
				foreach (Transform child in list[i])
				{
					list.Add(child);
				}
			}
			return list;
		}

		#endregion
	}
}
