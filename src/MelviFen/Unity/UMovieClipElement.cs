using UnityEngine;

namespace MelviFen.Unity
{
	/// <summary>
	/// The placed instance of a symbol on a layer. It sits on the GameObject above the instance's
	/// own clip (or text, or shape) and carries the instance name given in the authoring tool, the
	/// tag that UMovieClip.FindByTag looks for and that a GUIButton takes as its name.
	/// </summary>
	public class UMovieClipElement : MonoBehaviour
	{
		public string tagInstance = string.Empty;

		[SerializeField]
		private Color m_color = Color.white;

		public bool Visible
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
		/// Tint of the instance: every renderer under the element takes this colour.
		/// </summary>
		public Color Color
		{
			get { return m_color; }
			set
			{
				m_color = value;
				Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
				foreach (Renderer r in renderers)
				{
					if (r.material != null)
					{
						r.material.color = value;
					}
				}
			}
		}
	}
}
