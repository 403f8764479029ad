/*
 * Base for logged player actions. Each instance stamps itself with the real time and the floored
 * game time when it is built, and MainSerialize later writes it as one unnamed JSON object.
 * Subclasses add their own fields through Serialize, and objective info attached through
 * AddObjectivesInfoList is written after those fields.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class ActionLog
{
	protected double _realTimeActionLog;
	protected double _gameTimeActionLog;
	protected bool _isInterrupt;
	protected List<MissionsManager.ObjectiveInfo> _objectiveInfoList;
	/// <summary>
	/// Static, so one flag is shared by every action log; resetFirstActionLogSent clears it.
	/// </summary>
	protected static bool _firstActionLogSent = false;
	#region Constructor

	public ActionLog()
	{
		_realTimeActionLog = Main.Instance.ActualTime;
		// Game time is floored, so 12.7 is logged as 12.
		_gameTimeActionLog = Mathf.Floor(Main.Instance.gameTime);
	}
	
	#endregion
	
	#region Methods
	
	public virtual void Serialize(JSONOutStream outStream)
	{
	}
	
	private void SerializeTime(JSONOutStream outStream)
	{
		outStream.Content("timestamp", _realTimeActionLog.ToString());
		outStream.Content("gametime", _gameTimeActionLog.ToString());
	}
	
	/// <summary>
	/// The base returns false for every action; overrides decide whether the given action is merged
	/// into this one.
	/// </summary>
	public virtual bool Aggregate(ActionLog action)
	{
		return false;
	}
	
	public virtual void StopTemporalAction(bool interrupt)
	{
		this._isInterrupt = interrupt;
	}

	public static void resetFirstActionLogSent()
	{
		_firstActionLogSent = false;
	}
	
	/// <summary>
	/// Inside the object the order is timestamp, gametime, subclass fields, then objectives; each
	/// Start must be matched by an End, here and in SerializeObjectives.
	/// </summary>
	public virtual void MainSerialize(JSONOutStream outStream)
	{
		outStream.Start(string.Empty);
		SerializeTime(outStream);
		Serialize(outStream);
		SerializeObjectives (outStream);
		outStream.End();
	}

	public void SerializeObjectives(JSONOutStream outStream)
	{
		if(_objectiveInfoList != null && _objectiveInfoList.Count > 0)
		{
			// separation des objectifs en fonction de leur catégorie
			List<MissionsManager.ObjectiveInfo> missionObjectivesList = new List<MissionsManager.ObjectiveInfo>(_objectiveInfoList.Count);
			List<MissionsManager.ObjectiveInfo> achievementObjectivesList = new List<MissionsManager.ObjectiveInfo>(_objectiveInfoList.Count);
			foreach (MissionsManager.ObjectiveInfo objectiveInfo in _objectiveInfoList)
			{
				if(objectiveInfo.cat == default(MissionsManager.OBJECTIVE_CATEGORY))
				{
					missionObjectivesList.Add(objectiveInfo);
				}
				else if(objectiveInfo.cat == MissionsManager.OBJECTIVE_CATEGORY.ACHIEVEMENT)
				{
					achievementObjectivesList.Add(objectiveInfo);
				}
			}

				// This block is opened whenever the list has entries, even if none is a mission,
				// and then the objectives object stays empty.
				outStream.Start("objectives");// objectives
					if(missionObjectivesList.Count > 0)
					{
						outStream.List("missions"); // missions
						foreach (MissionsManager.ObjectiveInfo objectiveInfo in missionObjectivesList)
						{
							outStream.Start(string.Empty) // mission0
										.Content("id", objectiveInfo.ID)
										.Content("pos", objectiveInfo.objectiveIndex);
							// Only OBJECT_USE objectives with at least one instance ID get a
							// params list, and only the first ID is written.
							if(objectiveInfo.type == MissionsConstants.Objectif.OBJECT_USE && objectiveInfo.instanceIDList != null && objectiveInfo.instanceIDList.Count > 0)
							{
								outStream.List("params");
								outStream.Start(string.Empty); // param0
												outStream.Content("instId", (int)objectiveInfo.instanceIDList[0]);
								outStream.End(); // !param0
								outStream.End(); // !params
							}
		
							outStream.End(); // !mission0
						}
						outStream.End(); // !missions
					}
				outStream.End(); // !objectives
		}
	}

	public void AddObjectivesInfoList(List<MissionsManager.ObjectiveInfo> objectiveInfoList)
	{
		// The first non-null list is kept by reference, so later AddRange calls also grow the
		// caller's list; after that, null or empty lists are ignored.
		if(_objectiveInfoList == null)
		{
			_objectiveInfoList = objectiveInfoList;
		}
		else if(objectiveInfoList != null && objectiveInfoList.Count > 0)
		{
			_objectiveInfoList.AddRange(objectiveInfoList);
		}
	}

public double RealTimeCreate
{
	get { return _realTimeActionLog; }
}
#endregion
}
