using System.Collections;

/// <summary>
/// Base of every call to the game server. A request holds its route (complementUrl, relative to
/// WSConst.BASE_URL unless it is a full URL), its JSON body (sent as a POST when not empty, else a
/// GET), the HTTP headers and whether a data error must open the resync popup. WSManager sends it
/// and hands the answer back to ReceiveResult or ReceiveError, which subclasses override and chain
/// to this base so that stateRequest follows the request.
/// </summary>
public abstract class WSRequestModel
{
	public string complementUrl = string.Empty;
	public string json = string.Empty;
	public Hashtable hash;
	public bool ResyncOnError;
	// Transport retries done so far; WSManager gives up at its own limit.
	public int RetryCount;
	public WSManager.StateRequest stateRequest = WSManager.StateRequest.NONE;
	// Set by the store requests, which may be asked for before a player is loaded.
	protected bool m_callOffline;

	public WSRequestModel(string _complementUrl, string _json, Hashtable _hash, bool _resyncOnError)
	{
		Init(_complementUrl, _json, _hash, _resyncOnError);
	}

	/// <summary>
	/// Null route or body become empty strings and null headers an empty table, because WSManager
	/// compares the body with string.Empty and adds an "Expect" header on a 417 answer.
	/// </summary>
	public void Init(string _complementUrl, string _json, Hashtable _hash, bool _resyncOnError)
	{
		complementUrl = (_complementUrl != null) ? _complementUrl : string.Empty;
		json = (_json != null) ? _json : string.Empty;
		hash = (_hash != null) ? _hash : new Hashtable();
		ResyncOnError = _resyncOnError;
		RetryCount = 0;
		stateRequest = WSManager.StateRequest.NONE;
	}

	public void IncRetryCount()
	{
		RetryCount++;
	}

	public virtual void PostRequest()
	{
		stateRequest = WSManager.StateRequest.WAITING;
		WSManager.Instance.PostRequest(this);
	}

	public virtual void ReceiveResult(string result)
	{
		stateRequest = WSManager.StateRequest.SUCCESS;
	}

	public virtual void ReceiveError(int errorType, int errorCode, string result)
	{
		stateRequest = WSManager.StateRequest.FAIL;
		Log.Warn(ToString() + " failed: type=" + errorType + " code=" + errorCode + " " + result, Log.LOGTYPE_HTTP);
	}

	public override string ToString()
	{
		return GetType().Name + "(" + complementUrl + ")";
	}
}
