/// <summary>
/// Value of a JSON field: a string, a number, a boolean, null, or a node (object or array). Serialize
/// writes the value as JSON text.
/// </summary>
public abstract class JSONFieldValue
{
	public abstract string Serialize();
}
