using UnityEngine;

namespace MelviFen.Unity
{
	/// <summary>
	/// Base of every part of an exported movie clip (the clip itself, its timeline layers and its
	/// text fields). Showing or hiding a part switches its GameObject on or off, so a hidden part
	/// also stops its animation and its scripts until it is shown again.
	/// </summary>
	public class UMovieClipBase : MonoBehaviour
	{
		public const float DEFAULT_OUTLINE_SIZE = 1f;

		public virtual bool Visible
		{
			get { return gameObject.activeSelf; }
			set
			{
				if (gameObject.activeSelf != value)
				{
					gameObject.SetActive(value);
				}
			}
		}

		/// <summary>
		/// Outline of every text field under this part (the part itself included), black when no
		/// colour is given.
		/// </summary>
		public void SetOutlineText(bool outline)
		{
			SetOutlineText(outline, Color.black, DEFAULT_OUTLINE_SIZE);
		}

		public void SetOutlineText(bool outline, Color color)
		{
			SetOutlineText(outline, color, DEFAULT_OUTLINE_SIZE);
		}

		public void SetOutlineText(bool outline, Color color, float size)
		{
			UMovieClipText[] texts = GetComponentsInChildren<UMovieClipText>(true);
			foreach (UMovieClipText text in texts)
			{
				text.ApplyOutline(outline, color, size);
			}
		}
	}
}
