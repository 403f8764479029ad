using System.Globalization;
using System.Text;

public class JSONStringFieldValue : JSONFieldValue
{
	public string value;

	public JSONStringFieldValue(string _value)
	{
		value = _value;
	}

	public override string Serialize()
	{
		return Quote(value);
	}

	/// <summary>
	/// Writes a JSON string literal: quotes, backslashes and control characters are escaped, other
	/// characters are kept as they are.
	/// </summary>
	public static string Quote(string _s)
	{
		StringBuilder sb = new StringBuilder(_s.Length + 2);
		sb.Append('"');
		foreach (char c in _s)
		{
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ')
					{
						sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
					}
					else
					{
						sb.Append(c);
					}
					break;
			}
		}
		sb.Append('"');
		return sb.ToString();
	}
}
