/// <summary>
/// One Facebook app request (an invitation or a gift): dialog title and message, ExtraData (the
/// "type|..." context that comes back with the answer to FacebookUtilBase.OnAppRequestReturn), the
/// recipients as comma-joined ids, the most recipients the dialog accepts (empty for no limit) and
/// the friend filter.
/// </summary>
public class FacebookRequest
{
	public enum FacebookTypeRequest
	{
		apprequests,
		app_install
	}

	public enum FilterValues
	{
		all,
		app_users
	}

	public string Title;
	public string Message;
	public string ExtraData;
	public FacebookTypeRequest TypeRequest;
	public string To;
	public string SelectMax;
	public FilterValues Filter;

	public FacebookRequest(string _title, string _message, string _extraData, FacebookTypeRequest _typeRequest, string _to, string _selectMax, FilterValues _filter)
	{
		Title = _title;
		Message = _message;
		ExtraData = _extraData;
		TypeRequest = _typeRequest;
		To = _to;
		SelectMax = _selectMax;
		Filter = _filter;
	}

	/// <summary>
	/// The request as the JSON object handed to the page when the player picks the friends.
	/// </summary>
	public string RequestParam
	{
		get { return Build(false); }
	}

	/// <summary>
	/// The same with the recipients already chosen.
	/// </summary>
	public string RequestParamTo
	{
		get { return Build(true); }
	}

	private string Build(bool _withTo)
	{
		JSONOutStream jos = new JSONOutStream();
		jos.Content("method", TypeRequest.ToString())
			.Content("title", Title)
			.Content("message", Message)
			.Content("data", ExtraData)
			.Content("filters", Filter.ToString());
		if (!string.IsNullOrEmpty(SelectMax))
		{
			jos.Content("max_recipients", SelectMax);
		}
		if (_withTo)
		{
			jos.Content("to", To);
		}
		return jos.Serialize();
	}
}
