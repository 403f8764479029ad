public class JSONNullFieldValue : JSONFieldValue
{
	public override string Serialize()
	{
		// The bare JSON null literal, written without quotes.
		return "null";
	}
}
