/*
 * Validates a batch of friend requests at "game/facebook/validaterequests". The constructor copies
 * the given requests into its own list and serializes them into json at once, so the body exists
 * before posting. Replies go first to the base handler, then to the optional success or error
 * callback together with the caller's opaque parameter.
 */
using System.Collections.Generic;

public class WSRequestFBFriendRequest : WSRequestModel
{
	public delegate void WSRequestFBFriendRequestCallBack(string result, object param);
	public delegate void WSRequestFBFriendRequestErrorCallBack(int errorType, int errorCode, object param);
	private WSRequestFBFriendRequestCallBack m_callBack;
	private WSRequestFBFriendRequestErrorCallBack m_callBackError;
	private object m_paramCallback;
	private List<cFACEBOOKFriendRequest> m_fbrqList;
	public WSRequestFBFriendRequest(List<cFACEBOOKFriendRequest> _fbrqList, object _paramCallBack, WSRequestFBFriendRequestCallBack _callBack, WSRequestFBFriendRequestErrorCallBack _callBackError = null) : base("game/facebook/validaterequests", string.Empty, null, true)
	{
		m_callBack = _callBack;
		m_callBackError = _callBackError;
		m_paramCallback = _paramCallBack;
		m_fbrqList = new List<cFACEBOOKFriendRequest>();
		// A null list makes AddRange throw, so callers must pass a list, even an empty one.
		m_fbrqList.AddRange(_fbrqList);
		// The return value is ignored here; the call matters only because it sets json.
		serialize();
	}
	public string serialize()
	{
		JSONOutStream jSONOutStream = new JSONOutStream();
		// This is a 1-based counter used only in the log line; with three requests the lines read
		// "[1/3]", "[2/3]" and "[3/3]".
		int num = 1;
		jSONOutStream.List("requests");
		using (List<cFACEBOOKFriendRequest>.Enumerator enumerator = m_fbrqList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				cFACEBOOKFriendRequest current = enumerator.Current;
				// Each request becomes an unnamed object inside the "requests" list and is closed
				// by the End that follows its five fields.
				jSONOutStream.Start(string.Empty);
				jSONOutStream.Content("fbRequestId", current.m_requestID);
				jSONOutStream.Content("to", current.m_to);
				jSONOutStream.Content("metaItemId", (float)current.m_giftItemID);
				jSONOutStream.Content("originType", (float)current.m_originType);
				jSONOutStream.Content("originData", current.m_originData);
				jSONOutStream.End();
				Log.Print(string.Concat(new object[]
				{
					"WSRequestFBFriendRequest[",
					num++,
					"/",
					m_fbrqList.Count,
					"] : send friend request id=",
					current.m_requestID,
					" to=",
					current.m_to,
					" itemID=",
					current.m_giftItemID,
					" type=",
					current.m_originType.ToString(),
					" data=",
					current.m_originData
				}), Log.Filter.FRIEND);
			}
		}
		// This End closes the "requests" list. With no requests the loop adds no entries and only
		// the empty list is written.
		jSONOutStream.End();
		json = jSONOutStream.Serialize();
		return json;
	}
	public override void ReceiveResult(string result)
	{
		base.ReceiveResult(result);
		if (m_callBack != null)
		{
			m_callBack(result, m_paramCallback);
		}
	}
	public override void ReceiveError(int errorType, int errorCode, string result)
	{
		base.ReceiveError(errorType, errorCode, result);
		if (m_callBackError != null)
		{
			// The error callback gets the caller's parameter, not the server's result string.
			m_callBackError(errorType, errorCode, m_paramCallback);
		}
	}
}
