/// <summary>
/// One named value of a JSON node. Array elements are fields named by their index ("0", "1", ...).
/// </summary>
public class JSONField
{
	public string name;
	public JSONFieldValue value;

	public JSONField(string _name, JSONFieldValue _value)
	{
		name = _name;
		value = _value;
	}
}
