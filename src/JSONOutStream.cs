using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Writes a JSON document. The stream starts inside the root object; Start opens an object and List
/// an array under a key (the key is ignored inside an array, where callers pass ""), End closes the
/// last one opened, and Content adds a value. Every call returns the stream so calls can be chained.
/// Serialize writes the whole document, containers left open included.
/// </summary>
public class JSONOutStream
{
	private JSONNode m_root = new JSONNode(false);
	private JSONNode m_current;
	private Stack<JSONNode> m_stack = new Stack<JSONNode>();

	public JSONOutStream()
	{
		m_current = m_root;
	}

	/// <summary>
	/// Strings, booleans, numbers (integers, floats, doubles, enums as their number) and null are
	/// written as such; any other object is written as its ToString text.
	/// </summary>
	public JSONOutStream Content(string _key, object _value)
	{
		m_current.AddField(_key, ToFieldValue(_value));
		return this;
	}

	public JSONOutStream Start(string _key)
	{
		return Open(_key, false);
	}

	public JSONOutStream List(string _key)
	{
		return Open(_key, true);
	}

	/// <summary>
	/// An End with nothing open is ignored.
	/// </summary>
	public JSONOutStream End()
	{
		if (m_stack.Count > 0)
		{
			m_current = m_stack.Pop();
		}
		return this;
	}

	public string Serialize()
	{
		return m_root.Serialize();
	}

	private JSONOutStream Open(string _key, bool _isArray)
	{
		JSONNode child = new JSONNode(_isArray);
		m_current.AddField(_key, child);
		m_stack.Push(m_current);
		m_current = child;
		return this;
	}

	private static JSONFieldValue ToFieldValue(object _value)
	{
		if (_value == null)
		{
			return new JSONNullFieldValue();
		}
		if (_value is string)
		{
			return new JSONStringFieldValue((string)_value);
		}
		if (_value is bool)
		{
			return new JSONBoolFieldValue((bool)_value);
		}
		if (_value is float)
		{
			// Through its shortest text, so 0.1f is written 0.1 and not 0.100000001490116.
			return new JSONNumberFieldValue(double.Parse(((float)_value).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
		}
		if (_value is Enum)
		{
			return new JSONNumberFieldValue(System.Convert.ToInt64(_value, CultureInfo.InvariantCulture));
		}
		if (_value is char)
		{
			return new JSONStringFieldValue(_value.ToString());
		}
		if (_value is IConvertible)
		{
			TypeCode code = ((IConvertible)_value).GetTypeCode();
			if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
			{
				return new JSONNumberFieldValue(System.Convert.ToDouble(_value, CultureInfo.InvariantCulture));
			}
		}
		return new JSONStringFieldValue(_value.ToString());
	}
}
