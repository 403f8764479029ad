using System;
using System.Globalization;

public class JSONNumberFieldValue : JSONFieldValue
{
	public double value;

	public JSONNumberFieldValue(double _value)
	{
		value = _value;
	}

	/// <summary>
	/// Whole numbers are written without a decimal part (12, not 12.0); others use the shortest
	/// text that reads back to the same double, with '.' as the decimal mark.
	/// </summary>
	public override string Serialize()
	{
		if (double.IsNaN(value) || double.IsInfinity(value))
		{
			return "0";
		}
		if (value == Math.Floor(value) && Math.Abs(value) < 1e15)
		{
			return ((long)value).ToString(CultureInfo.InvariantCulture);
		}
		return value.ToString("R", CultureInfo.InvariantCulture);
	}
}
