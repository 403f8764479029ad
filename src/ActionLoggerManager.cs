using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects what the player does (ActionLog records) and sends it to the game server in numbered
/// batches, POSTed to WSConst.URL_ACTION as {"batchId":n,"actions":[...]}, each action being the
/// object written by ActionLog.MainSerialize. Batch ids follow on from the last one the server has
/// (SetIdAct, from the player's general data). A batch is kept in ActionLogLocalStorage until the
/// server has taken it, so batches lost when the game stops are sent again at the next load. One
/// batch is in flight at a time, so the server gets them in order. Actions are sent every
/// SEND_DELAY seconds, when the application goes to the background or quits, or on SendActions.
/// Nothing is sent before the player id and the first batch id are known.
/// </summary>
public class ActionLoggerManager : MonoBehaviour
{
	private const float SEND_DELAY = 10f;
	private const string KEY_BATCH_ID = "batchId";
	private const string KEY_ACTIONS = "actions";

	private static ActionLoggerManager m_instance;

	// Set while the player is being reset on the server: actions are then dropped.
	public bool isApplicationClosing;

	private string m_playerId = string.Empty;
	private int m_idAct;
	private bool m_idActKnown;
	private List<ActionLog> m_actions = new List<ActionLog>();
	// Batches stored and waiting to be posted, oldest first.
	private List<int> m_batchesToPost = new List<int>();
	private ActionBatchRequest m_requestInFlight;
	private float m_timeSinceSend;

	public static ActionLoggerManager instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = (ActionLoggerManager)Object.FindObjectOfType(typeof(ActionLoggerManager));
				if (m_instance == null)
				{
					m_instance = new GameObject("ActionLoggerManager").AddComponent<ActionLoggerManager>();
				}
			}
			return m_instance;
		}
	}

	public string PlayerId
	{
		get { return m_playerId; }
		set { m_playerId = (value != null) ? value : string.Empty; }
	}

	/// <summary>
	/// Id of the next batch.
	/// </summary>
	public int GetIdAct()
	{
		return m_idAct;
	}

	/// <summary>
	/// Given the first batch id the server expects: stored batches below it have reached the server
	/// and are forgotten, the following stored ones are posted again, and new batches are numbered
	/// after them.
	/// </summary>
	public void SetIdAct(int _idAct)
	{
		m_idAct = _idAct;
		m_idActKnown = true;
		m_batchesToPost.Clear();
		if (string.IsNullOrEmpty(m_playerId))
		{
			return;
		}
		ActionLogLocalStorage.CleanUp(m_playerId, m_idAct);
		while (ActionLogLocalStorage.Contains(m_playerId, m_idAct))
		{
			Log.Print("Action batch " + m_idAct + " was not sent: sending it again", Log.LOGTYPE_SEND_ACTIONS);
			m_batchesToPost.Add(m_idAct);
			m_idAct++;
		}
		PostNextBatch();
	}

	/// <summary>
	/// Queues an action; the last queued one may take it in through Aggregate.
	/// </summary>
	public void AddAction(ActionLog _action)
	{
		if (_action == null || isApplicationClosing)
		{
			return;
		}
		if (m_actions.Count > 0 && m_actions[m_actions.Count - 1].Aggregate(_action))
		{
			return;
		}
		m_actions.Add(_action);
	}

	/// <summary>
	/// Makes a batch of the queued actions, stores it and posts it (after the batches before it).
	/// </summary>
	public void SendActions()
	{
		m_timeSinceSend = 0f;
		if (isApplicationClosing || !m_idActKnown || string.IsNullOrEmpty(m_playerId))
		{
			return;
		}
		if (m_actions.Count > 0)
		{
			JSONOutStream stream = new JSONOutStream();
			stream.Content(KEY_BATCH_ID, m_idAct);
			stream.List(KEY_ACTIONS);
			foreach (ActionLog action in m_actions)
			{
				action.MainSerialize(stream);
			}
			stream.End();
			Log.Print("Action batch " + m_idAct + ": " + m_actions.Count + " action(s)", Log.LOGTYPE_SEND_ACTIONS);
			m_actions.Clear();
			// '|' separates the stored entries and may only appear inside JSON strings, where its
			// escaped form reads the same.
			ActionLogLocalStorage.Add(m_playerId, m_idAct, stream.Serialize().Replace("|", "\\u007c"));
			m_batchesToPost.Add(m_idAct);
			m_idAct++;
		}
		PostNextBatch();
	}

	/// <summary>
	/// Forgets the queued actions and the stored batches of the player, e.g. before a resync reloads
	/// everything from the server. An answer still to come for a batch in flight is ignored.
	/// </summary>
	public void ClearAll()
	{
		m_actions.Clear();
		m_batchesToPost.Clear();
		m_requestInFlight = null;
		if (!string.IsNullOrEmpty(m_playerId))
		{
			ActionLogLocalStorage.Clear(m_playerId);
		}
	}

	private void PostNextBatch()
	{
		if (m_requestInFlight != null || m_batchesToPost.Count == 0)
		{
			return;
		}
		int batchId = m_batchesToPost[0];
		string json = ActionLogLocalStorage.GetValue(m_playerId, batchId);
		if (string.IsNullOrEmpty(json))
		{
			m_batchesToPost.RemoveAt(0);
			PostNextBatch();
			return;
		}
		m_requestInFlight = new ActionBatchRequest(this, batchId, json);
		m_requestInFlight.PostRequest();
	}

	private void OnBatchSent(ActionBatchRequest _request)
	{
		if (_request != m_requestInFlight)
		{
			return;
		}
		m_requestInFlight = null;
		m_batchesToPost.Remove(_request.BatchId);
		ActionLogLocalStorage.Remove(m_playerId, _request.BatchId);
		PostNextBatch();
	}

	/// <summary>
	/// A batch the server answered about (an error type in its answer) is dropped: WSManager opens
	/// the resync popup, and the player is reloaded from the server. A batch that did not get
	/// through stays first in line and is tried again with the next send.
	/// </summary>
	private void OnBatchFailed(ActionBatchRequest _request, string _result)
	{
		if (_request != m_requestInFlight)
		{
			return;
		}
		m_requestInFlight = null;
		bool answered = !string.IsNullOrEmpty(_result) && _result.TrimStart().StartsWith("{");
		if (answered)
		{
			Log.Error("Action batch " + _request.BatchId + " refused: " + _result, Log.LOGTYPE_SEND_ACTIONS);
			m_batchesToPost.Remove(_request.BatchId);
			ActionLogLocalStorage.Remove(m_playerId, _request.BatchId);
		}
		else
		{
			Log.Warn("Action batch " + _request.BatchId + " not sent: " + _result, Log.LOGTYPE_SEND_ACTIONS);
		}
	}

	private void Update()
	{
		m_timeSinceSend += Time.deltaTime;
		if (m_timeSinceSend >= SEND_DELAY)
		{
			SendActions();
		}
	}

	private void OnApplicationPause(bool _paused)
	{
		if (_paused)
		{
			SendActions();
		}
	}

	private void OnApplicationQuit()
	{
		SendActions();
	}

	/// <summary>
	/// One batch POSTed to the actions route; the server answers {"type":0} when it took it.
	/// </summary>
	private class ActionBatchRequest : WSRequestModel
	{
		private ActionLoggerManager m_manager;
		public int BatchId;

		public ActionBatchRequest(ActionLoggerManager _manager, int _batchId, string _json) : base(WSConst.URL_ACTION, _json, null, true)
		{
			m_manager = _manager;
			BatchId = _batchId;
		}

		public override void ReceiveResult(string result)
		{
			base.ReceiveResult(result);
			m_manager.OnBatchSent(this);
		}

		public override void ReceiveError(int errorType, int errorCode, string result)
		{
			base.ReceiveError(errorType, errorCode, result);
			m_manager.OnBatchFailed(this, result);
		}
	}
}
