/*
 * Reads XML text into an XMLNode tree by recursive descent over one string, with the m_text and
 * m_pos fields as a cursor shared by every helper. Parse resets the cursor, SkipMisc steps over
 * the prolog, and ParseElement reads a tag, its attributes and its content, calling itself for
 * each child element. Malformed input shows up as a FormatException, or as an index exception from
 * reading past the end, and Parse turns all of these into null. Nothing after the root's end tag
 * is read. Calls on one instance must not overlap, because the cursor lives in fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Small XML reader for the game-data files. Parse returns the root element, or null when the text
/// is empty or not well formed. The XML declaration, processing instructions and DOCTYPE are
/// skipped; entities (&amp;lt; &amp;gt; &amp;amp; &amp;quot; &amp;apos; and numeric ones) are decoded
/// in attribute values and text.
/// </summary>
public class XMLParser
{
	private string m_text;
	/// <summary>
	/// Index of the next unread character; each helper reads from it and moves it forward.
	/// </summary>
	private int m_pos;

	public XMLNode Parse(string _xml)
	{
		if (string.IsNullOrEmpty(_xml))
		{
			return null;
		}
		m_text = _xml;
		m_pos = 0;
		try
		{
			// A BOM left at the start of the text is ignored.
			if (m_text[0] == '\uFEFF')
			{
				m_pos = 1;
			}
			SkipMisc();
			// After the prolog, text that does not open a tag, such as plain words, gives null.
			if (m_pos >= m_text.Length || m_text[m_pos] != '<')
			{
				return null;
			}
			return ParseElement();
		}
		catch (FormatException)
		{
			return null;
		}
		catch (IndexOutOfRangeException)
		{
			return null;
		}
		catch (ArgumentOutOfRangeException)
		{
			return null;
		}
	}

	// Skips whitespace, comments, the declaration, processing instructions and DOCTYPE before the
	// root element.
	private void SkipMisc()
	{
		while (m_pos < m_text.Length)
		{
			SkipSpaces();
			if (StartsWith("<?"))
			{
				SkipPast("?>");
			}
			else if (StartsWith("<!--"))
			{
				SkipPast("-->");
			}
			else if (StartsWith("<!"))
			{
				SkipDoctype();
			}
			else
			{
				return;
			}
		}
	}

	private XMLNode ParseElement()
	{
		Expect('<');
		XMLNode node = new XMLNode(ReadName());
		// Attributes
		while (true)
		{
			SkipSpaces();
			// At the end of the text this index throws IndexOutOfRangeException, which Parse
			// catches as malformed input.
			char c = m_text[m_pos];
			if (c == '/')
			{
				Expect('/');
				Expect('>');
				return node;
			}
			if (c == '>')
			{
				m_pos++;
				break;
			}
			string attrName = ReadName();
			SkipSpaces();
			Expect('=');
			SkipSpaces();
			char quote = m_text[m_pos];
			if (quote != '"' && quote != '\'')
			{
				throw new FormatException("Attribute value without quotes: " + attrName);
			}
			m_pos++;
			// The value runs to the next matching quote, so an apostrophe inside double quotes is
			// kept as it is.
			int end = m_text.IndexOf(quote, m_pos);
			if (end < 0)
			{
				throw new FormatException("Unterminated attribute value: " + attrName);
			}
			// A repeated attribute keeps its last value.
			node.attributes[attrName] = Decode(m_text.Substring(m_pos, end - m_pos));
			m_pos = end + 1;
		}
		// Content up to the matching end tag
		StringBuilder content = new StringBuilder();
		while (true)
		{
			if (m_pos >= m_text.Length)
			{
				throw new FormatException("Missing end tag: " + node.tag);
			}
			if (m_text[m_pos] != '<')
			{
				// Text pieces on either side of a child are joined with no separator, so
				// "<a>x<b/>y</a>" gives content "xy".
				int next = m_text.IndexOf('<', m_pos);
				if (next < 0)
				{
					throw new FormatException("Missing end tag: " + node.tag);
				}
				content.Append(Decode(m_text.Substring(m_pos, next - m_pos)));
				m_pos = next;
			}
			else if (StartsWith("</"))
			{
				m_pos += 2;
				string endTag = ReadName();
				if (endTag != node.tag)
				{
					throw new FormatException("End tag " + endTag + " does not close " + node.tag);
				}
				SkipSpaces();
				Expect('>');
				break;
			}
			else if (StartsWith("<!--"))
			{
				int start = m_pos + 4;
				SkipPast("-->");
				XMLNode comment = new XMLNode("#comment");
				// m_pos now stands just past "-->". For "<!--hi-->" at 0: start is 4, m_pos is 9,
				// and the length is 9 - 3 - 4 = 2, giving "hi".
				comment.content = m_text.Substring(start, m_pos - 3 - start);
				node.children.Add(comment);
			}
			else if (StartsWith("<![CDATA["))
			{
				int start = m_pos + 9;
				SkipPast("]]>");
				// CDATA text is appended as written, with no entity decoding.
				content.Append(m_text, start, m_pos - 3 - start);
			}
			else if (StartsWith("<?"))
			{
				SkipPast("?>");
			}
			else
			{
				node.children.Add(ParseElement());
			}
		}
		node.content = content.ToString().Trim();
		return node;
	}

	private string ReadName()
	{
		int start = m_pos;
		while (m_pos < m_text.Length)
		{
			char c = m_text[m_pos];
			// A name stops only at whitespace or markup characters; no other character is checked.
			if (char.IsWhiteSpace(c) || c == '/' || c == '>' || c == '=' || c == '<' || c == '"' || c == '\'')
			{
				break;
			}
			m_pos++;
		}
		if (m_pos == start)
		{
			throw new FormatException("Name expected at " + start);
		}
		return m_text.Substring(start, m_pos - start);
	}

	private void SkipSpaces()
	{
		while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
		{
			m_pos++;
		}
	}

	private bool StartsWith(string _s)
	{
		return string.CompareOrdinal(m_text, m_pos, _s, 0, _s.Length) == 0;
	}

	private void Expect(char _c)
	{
		if (m_pos >= m_text.Length || m_text[m_pos] != _c)
		{
			throw new FormatException("'" + _c + "' expected at " + m_pos);
		}
		m_pos++;
	}

	private void SkipPast(string _end)
	{
		int idx = m_text.IndexOf(_end, m_pos, StringComparison.Ordinal);
		if (idx < 0)
		{
			throw new FormatException("'" + _end + "' expected");
		}
		m_pos = idx + _end.Length;
	}

	// A DOCTYPE may hold an internal subset in brackets.
	private void SkipDoctype()
	{
		// Bracket depth keeps a '>' inside the internal subset from ending the DOCTYPE.
		int depth = 0;
		while (m_pos < m_text.Length)
		{
			char c = m_text[m_pos++];
			if (c == '[')
			{
				depth++;
			}
			else if (c == ']')
			{
				depth--;
			}
			else if (c == '>' && depth <= 0)
			{
				return;
			}
		}
		throw new FormatException("Unterminated DOCTYPE");
	}

	private static string Decode(string _s)
	{
		if (_s.IndexOf('&') < 0)
		{
			return _s;
		}
		StringBuilder sb = new StringBuilder(_s.Length);
		int i = 0;
		while (i < _s.Length)
		{
			char c = _s[i];
			// An '&' with no later ';' is copied as written.
			int semi = (c == '&') ? _s.IndexOf(';', i + 1) : -1;
			if (semi < 0)
			{
				sb.Append(c);
				i++;
				continue;
			}
			string entity = _s.Substring(i + 1, semi - i - 1);
			string decoded = null;
			switch (entity)
			{
				case "lt": decoded = "<"; break;
				case "gt": decoded = ">"; break;
				case "amp": decoded = "&"; break;
				case "quot": decoded = "\""; break;
				case "apos": decoded = "'"; break;
				default:
					int code;
					if (entity.StartsWith("#x") || entity.StartsWith("#X"))
					{
						if (int.TryParse(entity.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
						{
							// char.ConvertFromUtf32 throws ArgumentOutOfRangeException for a
							// surrogate or out-of-range code, such as "&#xD800;", and Parse then
							// returns null for the whole document.
							decoded = char.ConvertFromUtf32(code);
						}
					}
					else if (entity.StartsWith("#"))
					{
						if (int.TryParse(entity.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
						{
							decoded = char.ConvertFromUtf32(code);
						}
					}
					break;
			}
			if (decoded == null)
			{
				// An unknown entity is kept as written.
				sb.Append(c);
				i++;
			}
			else
			{
				sb.Append(decoded);
				// Resumes after the ';', so "&lt;b" gives "<b".
				i = semi + 1;
			}
		}
		return sb.ToString();
	}
}
