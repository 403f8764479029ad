using UnityEngine;

namespace MelviFen.Unity
{
	/// <summary>
	/// A text field of a movie clip. The characters live in the TextMesh on the same GameObject;
	/// the field adds the text id (resolved through UTextManager), the box the text is laid out in
	/// (boxSize, from the top-left corner at the object's origin, in its local units), its colour
	/// and the layout flags and outline that the renderer reads.
	/// </summary>
	public class UMovieClipText : UMovieClipBase
	{
		/// <summary>
		/// Width and height of the text box in local units. A field, so callers can grow one side
		/// in place (boxSize.y *= 3).
		/// </summary>
		public Vector2 boxSize = Vector2.zero;

		/// <summary>Shrink the characters so the text fits the box.</summary>
		public bool autofit = false;

		/// <summary>Centre the lines vertically in the box instead of starting at its top.</summary>
		public bool verticalCenter = false;

		[SerializeField]
		private string m_text = string.Empty;

		[SerializeField]
		private string m_textId = string.Empty;

		[SerializeField]
		private Color m_color = Color.white;

		[SerializeField]
		private bool m_outline = false;

		[SerializeField]
		private Color m_outlineColor = Color.black;

		[SerializeField]
		private float m_outlineSize = DEFAULT_OUTLINE_SIZE;

		public string text
		{
			get
			{
				TextMesh mesh = GetComponent<TextMesh>();
				if (mesh != null && mesh.text != null)
				{
					return mesh.text;
				}
				return m_text;
			}
			set
			{
				m_text = value ?? string.Empty;
				TextMesh mesh = GetComponent<TextMesh>();
				if (mesh != null)
				{
					mesh.text = m_text;
				}
			}
		}

		public void SetText(string value)
		{
			text = value;
		}

		/// <summary>
		/// Setting an id shows its text in the current language. An empty id only clears the id and
		/// leaves the shown text as it is.
		/// </summary>
		public string textId
		{
			get { return m_textId; }
			set
			{
				m_textId = value ?? string.Empty;
				if (m_textId.Length > 0)
				{
					text = UTextManager.GetText(m_textId);
				}
			}
		}

		/// <summary>
		/// Colour of the characters, through the material of the text's renderer.
		/// </summary>
		public Color color
		{
			get { return m_color; }
			set
			{
				m_color = value;
				Renderer r = GetComponent<Renderer>();
				if (r != null && r.material != null)
				{
					r.material.color = value;
				}
			}
		}

		/// <summary>
		/// The text box as it stands in the parent's space (the box scaled by the object's own
		/// scale), its top-left corner at the object's position.
		/// </summary>
		public Bounds Box
		{
			get
			{
				Vector3 scale = transform.localScale;
				Vector3 size = new Vector3(boxSize.x * scale.x, boxSize.y * scale.y, 0f);
				Vector3 center = transform.localPosition + new Vector3(size.x * 0.5f, -size.y * 0.5f, 0f);
				return new Bounds(center, size);
			}
		}

		internal void ApplyOutline(bool outline, Color color, float size)
		{
			m_outline = outline;
			m_outlineColor = color;
			m_outlineSize = size;
		}
	}
}
