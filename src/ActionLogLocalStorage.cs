/*
 * Keeps per-player action strings keyed by integer id in Unity PlayerPrefs, behind a static facade
 * that forwards to one shared instance. Only one player's data is held in memory at a time: every
 * operation first calls SetPlayer, which reloads the dictionary when the id changes. The
 * dictionary is read from the key "ActionSaved_" plus the player id. Data is stored as one string
 * of "id value" pairs joined by '|', and each change is written back to PlayerPrefs at once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


internal class ActionLogLocalStorage
{
	#region Protected Attributes **********************************************

	protected const string MAIN_KEY_PREFIX = "ActionSaved_";

	protected const char CHAR_SEP_ACTIONS = '|';
	protected const char CHAR_SEP_ID = ' ';
	protected const int RESERVE_SIZE = 32;

	/// <summary>
	/// Holds the last string written to PlayerPrefs; Load resets it to null, so the next SaveAdd
	/// rebuilds the full string instead of appending.
	/// </summary>
	protected string m_strSaveCache;

	protected string m_strPlayerId = string.Empty;
	protected Dictionary<int, string> m_actions = new Dictionary<int, string>(RESERVE_SIZE);

	protected string m_strPlayerPrefsKey = MAIN_KEY_PREFIX;

	#endregion

	#region Business Methods **************************************************

	protected ActionLogLocalStorage()
	{
	}

	protected static ActionLogLocalStorage m_instance = new ActionLogLocalStorage();

	public static void Add(string _strPlayerId, int _nActionId, string _strValue)
	{
		Log.Print("ActionLogLocalStorage.Add(" + _strPlayerId + " " + _nActionId + " " + _strValue + ")", 262144);
		m_instance._Add(_strPlayerId, _nActionId, _strValue);
	}

	public static void Remove(string _strPlayerId, int _nActionId)
	{
		Log.Print("ActionLogLocalStorage.Remove(" + _strPlayerId + " " + _nActionId + ")", 262144);
		m_instance._Remove(_strPlayerId, _nActionId);
	}

	public static void Clear(string _strPlayerId)
	{
		Log.Print("ActionLogLocalStorage.Clear(" + _strPlayerId + ")", 262144);
		m_instance._Clear(_strPlayerId);
	}

	/// <summary>
	/// remove old events
	/// </summary>
	/// <param name="_nMinimalActionId">Minimal action identifier.</param>
	public static void CleanUp(string _strPlayerId, int _nMinimalActionId)
	{
		Log.Print("ActionLogLocalStorage.CleanUp(" + _strPlayerId + " " + _nMinimalActionId + ")", 262144);
		m_instance._CleanUp(_strPlayerId, _nMinimalActionId);
	}

	public static bool Contains(string _strPlayerId, int _nActionId)
	{
		Log.Print("ActionLogLocalStorage.Contains(" + _strPlayerId + " " + _nActionId + ")", 262144);
		return m_instance._Contains(_strPlayerId, _nActionId);
	}

	public static string GetValue(string _strPlayerId, int _nActionId)
	{
		return m_instance._GetValue(_strPlayerId, _nActionId);
	}

	#endregion

	#region Protected Methods *************************************************

	protected void _Add(string _strPlayerId, int _nActionId, string _strValue)
	{
		SetPlayer(_strPlayerId);

		bool isNew = !m_actions.ContainsKey(_nActionId);
		m_actions[_nActionId] = _strValue;

		// A new id can be appended to the cached string, but an existing id's old value is already
		// inside it, so the whole string is rebuilt.
		if (isNew)
		{
			SaveAdd(_strPlayerId, _nActionId);
		}
		else
		{
			
			Save(_strPlayerId);
		}
	}

	protected void _Remove(string _strPlayerId, int _nActionId)
	{
		SetPlayer(_strPlayerId);

		m_actions.Remove(_nActionId);
		Save(_strPlayerId);
	}

	protected void _Clear(string _strPlayerId)
	{
		SetPlayer(_strPlayerId);

		m_actions.Clear();
		Save(_strPlayerId);
	}
	
	/// <summary>
	/// remove old events
	/// </summary>
	/// <param name="_nMinimalActionId">Minimal action identifier.</param>
	protected void _CleanUp(string _strPlayerId, int _nMinimalActionId)
	{
		SetPlayer(_strPlayerId);

		// Ids are collected first and removed afterwards because a Dictionary cannot be changed
		// while it is enumerated. With a minimum of 10, ids 3 and 12 leave only 12.
		List<int> removed = new List<int>(m_actions.Count);
		foreach (KeyValuePair<int, string> pair in m_actions)
		{
			int nActionId = pair.Key;
			if (nActionId < _nMinimalActionId)
			{
				removed.Add(nActionId);
			}
		}

		foreach (int nActionId in removed)
		{
			m_actions.Remove(nActionId);
		}

		Save(_strPlayerId);
	}

	protected bool _Contains(string _strPlayerId, int _nActionId)
	{
		SetPlayer(_strPlayerId);

		return m_actions.ContainsKey(_nActionId);
	}

	protected string _GetValue(string _strPlayerId, int _nActionId)
	{
		SetPlayer(_strPlayerId);

		string res;
		// A missing id yields an empty string, not null.
		if (!m_actions.TryGetValue(_nActionId, out res))
		{
			res = string.Empty;
		}

		return res;
	}

	protected void SetPlayer(string _strPlayerId)
	{
		Log.Print("ActionLogLocalStorage.SetPlayer(" + _strPlayerId + ")", 262144);
		// For the same player, the in-memory dictionary is kept, so repeated calls do not reread
		// PlayerPrefs.
		if (m_strPlayerId == _strPlayerId)
		{
			return;
		}

		m_strPlayerId = _strPlayerId;
		m_strPlayerPrefsKey = MAIN_KEY_PREFIX + _strPlayerId;
		Load();
	}

	protected void Load()
	{
		m_actions.Clear();
		m_strSaveCache = null;

		string strSave = PlayerPrefs.GetString(m_strPlayerPrefsKey);
		if (!string.IsNullOrEmpty(strSave))
		{
			string[] tab = strSave.Split(CHAR_SEP_ACTIONS);
			foreach (string current in tab)
			{
				string strLine = current.Trim();
				// For "12 bar", SkipInt returns 2, and the character there is the space separator,
				// so id 12 maps to "bar".
				int nPos = SkipInt(strLine, 0);

				// A segment is skipped when it has no leading digits, no space right after them,
				// or nothing after the digits; ids that fail to parse come back as -1 and are
				// skipped too.
				if (nPos > 0 && nPos < strLine.Length && strLine[nPos] == CHAR_SEP_ID)
				{
					string strId = strLine.Substring(0, nPos);
					int nId = Utils.GetInt32(strId, -1);
					if (nId >= 0)
					{
						string strValue = strLine.Substring(nPos + 1);

						// A repeated id in the stored string makes Dictionary.Add throw.
						m_actions.Add(nId, strValue);
					}
				}
			}
		}
	}

	protected void SaveAdd(string _strPlayerId, int _nActionId)
	{
		Log.Print("ActionLogLocalStorage.SaveAdd(" + _strPlayerId + " " + _nActionId + ")", 262144);
		if (m_strSaveCache == null)
		{
			// Prefs storage does not seems initialized
			// call Save so that it builds the full s save tring string
			// including the new value
			Save(_strPlayerId);
			return;
		}

		string strValue = m_actions[_nActionId];

		AppendSaveData(ref m_strSaveCache, _nActionId, strValue);
		PlayerPrefs.SetString(m_strPlayerPrefsKey, m_strSaveCache);
	}

	protected void Save(string _strPlayerId)
	{
		Log.Print("ActionLogLocalStorage.Save(" + _strPlayerId + ")", 262144);
		string strSave = string.Empty;

		foreach (KeyValuePair<int, string> pair in m_actions)
		{
			AppendSaveData(ref strSave, pair.Key, pair.Value);
		}

		m_strSaveCache = strSave;
		PlayerPrefs.SetString(m_strPlayerPrefsKey, strSave);
	}

	protected int SkipInt(string _str, int _nStart)
	{
		int n = _nStart;
		// An out-of-range start is returned unchanged; otherwise the result is the index of the
		// first non-digit, or the string length if every character is a digit.
		if (n < 0 || n >= _str.Length)
		{
			return _nStart;
		}

		for (; n < _str.Length; n++)
		{
			if (!char.IsDigit(_str, n))
			{
				break;
			}
		}

		return n;
	}

	protected static void AppendSaveData(ref string _strSave, int _nActionId, string _strValue)
	{
		// The '|' separator goes only between pairs: appending (3, "foo") and then (12, "bar") to
		// an empty string gives "3 foo|12 bar".
		if (!string.IsNullOrEmpty(_strSave))
		{
			_strSave += CHAR_SEP_ACTIONS;
		}
		_strSave += _nActionId.ToString() + CHAR_SEP_ID + _strValue;
	}

	#endregion
}
