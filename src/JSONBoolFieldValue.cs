public class JSONBoolFieldValue : JSONFieldValue
{
	public bool value;

	public JSONBoolFieldValue(bool _value)
	{
		value = _value;
	}

	public override string Serialize()
	{
		// Lowercase JSON literals; bool.ToString would give "True" and "False".
		return value ? "true" : "false";
	}
}
