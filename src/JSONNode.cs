using System.Collections.Generic;
using System.Text;

/// <summary>
/// A JSON object or array. Both keep their values as fields in document order; an array's fields
/// are named by their index, so "0" reaches its first element like an object key would.
/// </summary>
public class JSONNode : JSONFieldValue
{
	public List<JSONField> fields_ = new List<JSONField>();
	public bool isArray;

	public JSONNode(bool _isArray)
	{
		isArray = _isArray;
	}

	/// <summary>
	/// Value of the first field with that name, or null when there is none.
	/// </summary>
	public JSONFieldValue GetField(string _name)
	{
		foreach (JSONField field in fields_)
		{
			if (field.name == _name)
			{
				return field.value;
			}
		}
		return null;
	}

	public void AddField(string _name, JSONFieldValue _value)
	{
		if (isArray)
		{
			_name = fields_.Count.ToString();
		}
		fields_.Add(new JSONField(_name, _value));
	}

	public override string Serialize()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(isArray ? '[' : '{');
		for (int i = 0; i < fields_.Count; i++)
		{
			if (i > 0)
			{
				sb.Append(',');
			}
			if (!isArray)
			{
				sb.Append(JSONStringFieldValue.Quote(fields_[i].name)).Append(':');
			}
			sb.Append(fields_[i].value.Serialize());
		}
		sb.Append(isArray ? ']' : '}');
		return sb.ToString();
	}
}
