using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System.Linq;
 using ICSharpCode.SharpZipLib;

public class MissionModel
{
public MissionModel(XMLNode missionNode = null)
    {
        BasePopup = null;
        introPopup = null;
        EndPopupFailure = null;
        EndPopupSuccess = null;
		ListIdItemUnLock = new List<uint>();
		EmptyStore = false;
        ListItemOnlyNow = new List<SpecificItemInShop>();
        triggerIntroList = new List<TriggerModel>();
        reqList = new List<RequirementModel>();
        missionObjectList = new List<MissionsObj>();
        ObjectifList = new List<ObjectifModel>();
        ConsequenceAccept = new List<ConsequenceModel>();
        ConsequenceRefuse = new List<ConsequenceModel>();
        ConsequenceSuccess = new List<ConsequenceModel>();
        ConsequenceFailure = new List<ConsequenceModel>();
        showPopupStart = false;
        showPopupEnd = false;
        showVignette = true;
        soapMission = false;
        useTutoDialog = false;
        itemsToShow = new List<uint>();
		ownerName = string.Empty;
        if (missionNode != null)
        {
            InitFromXML(missionNode);
			if (String.IsNullOrEmpty(debugName))
			{
				debugName = "no name";
			}
        }
        else
        {
            m_missionAutoIncrement++;
            id = m_missionAutoIncrement;
			debugName = "no name";
            visuId = id;
        }
    }
    
    protected static DateTime timestamp = DateTime.Now;

    #region static methods
    public static List<MissionModel> GetMissionsList()
    {
        return MissionsList;
    }

    public static MissionModel GetMissionById(ulong id)
    {
        return MissionsList.Find(obj => id == obj.id);
    }

    public static List<MissionModel> GetAchievementList()
    {
        return AchievementList;
    }

    public static MissionModel GetAchievementId(ulong id)
    {
        return AchievementList.Find(obj => id == obj.id);
    }
 
    public static MissionModel GetMissionModel(int _id)
    {
        MissionModel missionModel = null;
        if (_id > 0)
        {
            missionModel = GetMissionModel((uint)_id);
        }
        return missionModel;
    }

    public static MissionModel GetMissionModel(uint id)
    {
        foreach (MissionModel mission in MissionsList)
        {
            if (mission.id == id)
            {
                return mission;
            }
        }
        foreach (MissionModel mission in AchievementList)
        {
            if (mission.id == id)
            {
                return mission;
            }
        }
        return null;
    }

    public static MissionModel GetMissionModelWithoutObsoleteMission(MissionModel missionModel)
    {
        if (missionModel == null)
        {
            return null;
        }

        MissionModel resultMission = null;

        if (missionModel.m_isObsoleteMission)
        {
            resultMission = missionModel;
        }

        List<uint> usedId = new List<uint>();
        while (resultMission != null && resultMission.m_isObsoleteMission)
        {
            usedId.Add(resultMission.id);
            if (resultMission.m_obsoleteReplaceMissionId != OBSOLETE_REPLACE_MISSIONID_NONE && 
                !usedId.Contains((uint)resultMission.m_obsoleteReplaceMissionId))
            {
                resultMission = GetMissionModel(resultMission.m_obsoleteReplaceMissionId);
            }
            else
            {
                resultMission = null;
            }
        }

        return resultMission;
    }

    public static bool RevisionAllMissions(string _revision)
    {
        bool result = true;
        foreach (MissionModel mission in MissionsList)
        {
            if (!mission.SetRevision(_revision))
            {
                result = false;
            }
        }
        foreach (MissionModel mission in AchievementList)
        {
            if (!mission.SetRevision(_revision))
            {
                result = false;
            }
        }
        return result;
    }
    
    public static List<MissionModel> GetAutoLaunchMissions()
    {
        List<MissionModel> autoLaunchMissionList = new List<MissionModel>();
        foreach (MissionModel mission in MissionsList)
        {
            if (mission.m_isAutoLaunchMission)
            {
                autoLaunchMissionList.Add(mission);
            }
        }
        foreach (MissionModel mission in AchievementList)
        {
            if (mission.m_isAutoLaunchMission)
            {
                autoLaunchMissionList.Add(mission);
            }
        }
        return autoLaunchMissionList;
    }
    
    public static List<MissionModel> GetAllMissionsType(MissionsConstants.MissionType typeToSearch, PlayerModel player = null, bool achievement=false)
    {
        List<MissionModel> listToReturn = new List<MissionModel>();
        bool requirements = true;
        List<MissionModel> listToSearch;
        if (achievement == false)
        {
            listToSearch = MissionsList;
        }
        else
        {
            listToSearch = AchievementList;
        }

        foreach (MissionModel mission in listToSearch)
        {
            if (mission.mission_type == typeToSearch)
            {
                requirements = true;
                if (player != null)
                {
                    foreach (RequirementModel req in mission.reqList)
                    {
                        requirements = requirements && req.CheckRequirement(player);
                    }
                    if (typeToSearch == MissionsConstants.MissionType.DAILY && mission.dayList != null && requirements == true)
                    {
                        requirements = false;
                        foreach (int day in mission.dayList)
                        {
                            if (day == player.dayPlay)
                            {
                                requirements = true;
                                break;
                            }
                        }
                    }
                }
                if (requirements == true)
                {
                    listToReturn.Add(mission);
                }
            }
        }
        return listToReturn;
    }
    #endregion

    #region Deserialize (get de la liste a partir du XML) / Parsing 
    public static string getMissionFilePath()
    {
        string _path = Application.dataPath + "/../../05_ResourcesServer/meta/";
        _path += GetMissionFilename();
        _path += ".xml";
        return _path;
    }

    public static string GetMissionFilename()
    {
        return "missions";
    }
    
    public static IEnumerator Deserialize()
    {
        if (MissionsList != null && AchievementList != null)
            yield break;

        MissionsList = new List<MissionModel>();
        AchievementList = new List<MissionModel>();

        WwwRes loader = ObjectFactory.instance.GetXmlLoader(GetMissionFilename());
        yield return loader.Wait();

        if (loader.error == null)
        {
            XMLParser xmlParser = new XMLParser();
            string strData = loader.text;
 #if !UNITY_WEBPLAYER
            strData = ZipUtils.UnzipFileFromByteArray(loader.bytes);
 #endif
            XMLNode xmlDoc = xmlParser.Parse(strData);

            foreach (XMLNode node in xmlDoc.children)
            {

                MissionModel mission = new MissionModel(node);
                if (mission.achievement)
                {
                    AchievementList.Add(mission);
                }
                else
                {
                    MissionsList.Add(mission);
                }

                if (mission.id > m_missionAutoIncrement)
                {
                    m_missionAutoIncrement = mission.id;
                }
            }

			ObjectFactory.instance.SaveBundle(loader); 
		}
        else
        {
            Debug.LogError("Error loading item file : " + loader.error + " url : " + loader.url);
            Main.launchCriticalError(loader.error);
            loader.Dispose();
        }
    }

    public delegate void OnParseMissionConsequence(MissionModel mission, ConsequenceModel _consequenceModel, int _missionId);
    public static void ParseMissionConsequence(MissionModel mission, List<ConsequenceModel> _consequenceModelList, 
                                               OnParseMissionConsequence _callback)
    {
        for (int index = 0; index < _consequenceModelList.Count; index++)
        {
            if (_consequenceModelList[index] is MissionConsequenceModel)
            {
                MissionConsequenceModel missionConsequence = (MissionConsequenceModel)_consequenceModelList[index];
                if (_callback != null)
                {
                    _callback(mission, _consequenceModelList[index], (int)missionConsequence.getMissionid());
                }
            }
        }
    }

    public delegate void OnParseAllConsequences(MissionModel mission, ConsequenceModel _consequenceModel);
    public static void ParseAllConsequences(MissionModel mission, List<ConsequenceModel> _consequenceModelList, 
                                            OnParseAllConsequences _callback)
    {
        if (_callback != null)
        {
            for (int index = 0; index < _consequenceModelList.Count; index++)
            {
                _callback(mission, _consequenceModelList[index]);
            }
        }
    }
    
    public static bool ChangeMissionId(uint _oldId, uint _newId)
    {
        bool result = false;
        
        if (ChangeMissionIdInMissionList(MissionsList, _oldId, _newId))
        {
            result = true;
        }
        
        if (ChangeMissionIdInMissionList(AchievementList, _oldId, _newId))
        {
            result = true;
        }
        
        return result;
    }
    
    public static bool ChangeMissionIdInMissionList(List<MissionModel> _missionList, uint _oldId, uint _newId)
    {
        if (_missionList == null)
        {
            return false;
        }
        bool result = false;

        OnParseMissionConsequence onParseConsequence = delegate(MissionModel mission, ConsequenceModel _consequenceModel, int _missionId)
        {
            if (_missionId >= 0)
            {
                MissionConsequenceModel missionConsequence = (MissionConsequenceModel)_consequenceModel;
                if (_oldId == missionConsequence.getMissionid())
                {
                    result = true;
                    missionConsequence.setMissionid((int)_newId);
                }
            }
        };
        
        for (int index = 0; index < _missionList.Count; index++)
        {
            MissionModel mission = _missionList[index];
            if (mission.id == _oldId)
            {
                result = true;
                mission.id = _newId;
            }
            ParseMissionConsequence(mission, mission.ConsequenceAccept, onParseConsequence);
            ParseMissionConsequence(mission, mission.ConsequenceRefuse, onParseConsequence);
            ParseMissionConsequence(mission, mission.ConsequenceSuccess, onParseConsequence);
            ParseMissionConsequence(mission, mission.ConsequenceFailure, onParseConsequence);
            if (mission.m_isObsoleteMission && mission.m_obsoleteReplaceMissionId == (int)_oldId)
            {
                result = true;
                mission.m_obsoleteReplaceMissionId = (int)_newId;
            }

            foreach (ObjectifModel obj in mission.ObjectifList)
            {
                if (obj.type == MissionsConstants.Objectif.FINISH_OTHER_MISSION)
                {
                    for (int i = 0; i < obj.paramType.Count; i++)
                    {
                        if (obj.paramType[i] == MissionsConstants.Type_Param.ID_MISSION)
                        {
                            uint missionCheckedId = Convert.ToUInt32(obj.paramValue[i]);
                            if (_oldId == missionCheckedId)
                            {
                                result = true;
                                obj.paramValue[i] = (int)_newId;
                            }
                        }
                    }
                }
            }
            
        }
        
        return result;
    }
    
    public static bool IsMissionIdReferenced(uint _id)
    {
        bool result = false;
        
        if (IsMissionIdReferencedInMissionList(MissionsList, _id))
        {
            result = true;
        }
        
        if (IsMissionIdReferencedInMissionList(AchievementList, _id))
        {
            result = true;
        }
        
        return result;
    }
    
    public static bool IsMissionIdReferencedInMissionList(List<MissionModel> _missionList, uint _id)
    {
        if (_missionList == null)
        {
            return false;
        }
        bool result = false;
        
        OnParseMissionConsequence onParseConsequence = delegate(MissionModel mission, ConsequenceModel _consequenceModel, int _missionId)
        {
            if (_missionId == _id)
            {
                result = true;
            }
        };
        
        for (int missionIndex = 0; missionIndex < _missionList.Count; missionIndex++)
        {
            MissionModel mission = _missionList[missionIndex];
            if (mission.id == _id)
            {
                result = true;
                break;
            }
            ParseMissionConsequence(mission, mission.ConsequenceAccept, onParseConsequence);
            ParseMissionConsequence(mission, mission.ConsequenceRefuse, onParseConsequence);
            ParseMissionConsequence(mission, mission.ConsequenceSuccess, onParseConsequence);
            ParseMissionConsequence(mission, mission.ConsequenceFailure, onParseConsequence);
            if (result == true)
            {
                break;
            }
            
            if (mission.m_isObsoleteMission && mission.m_obsoleteReplaceMissionId == (int)_id)
            {
                result = true;
                break;
            }
            
            bool bDone = false;
            foreach (ObjectifModel obj in mission.ObjectifList)
            {
                if (obj.type == MissionsConstants.Objectif.FINISH_OTHER_MISSION)
                {
                    for (int i = 0; i < obj.paramType.Count; i++)
                    {
                        if (obj.paramType[i] == MissionsConstants.Type_Param.ID_MISSION)
                        {
                            uint missionCheckedId = Convert.ToUInt32(obj.paramValue[i]);
                            if (_id == missionCheckedId)
                            {
                                result = true;
                                bDone = true;
                                break;
                            }
                        }
                    }
                }
                if (bDone == true)
                {
                    break;
                }
            }
        }
        
        return result;
    }

    public static void DeleteMission(uint _id, bool _removeReference = true)
    {
        MissionModel mission = GetMissionModel(_id);
        if (mission != null)
        {
            UnityEngine.Debug.Log("Deleting the mission #" + mission.id + " ('" + mission.debugName + "')");
            
            if (_removeReference)
            {
                DeleteMissionMissionList(MissionsList, _id);
                DeleteMissionMissionList(AchievementList, _id);
            }

            int index = MissionsList.IndexOf (mission);
            if (index >= 0)
            {
                MissionsList.Remove (mission);
            }
            index = AchievementList.IndexOf (mission);
            if (index >= 0)
            {
                AchievementList.Remove (mission);
            }
        }
    }

    public static void DeleteMissionMissionList(List<MissionModel> _missionList, uint _id)
    {
        if (_missionList == null)
        {
            return;
        }
        for (int missionIndex = 0; missionIndex < _missionList.Count; missionIndex++)
        {
            MissionModel mission = _missionList[missionIndex];
            
            for (int i = 0; i < mission.ConsequenceAccept.Count; i++)
            {
                if (mission.ConsequenceAccept[i] is MissionConsequenceModel)
                {
                    MissionConsequenceModel missionConsequence = (MissionConsequenceModel)mission.ConsequenceAccept[i];
                    if (missionConsequence.getMissionid() == _id)
                    {
                        UnityEngine.Debug.Log("remove reference to mission #" + _id + " in consequence of mission #" + mission.id);
                        mission.ConsequenceAccept.RemoveAt(i);
                        i--;
                    }
                }
            }
            for (int i = 0; i < mission.ConsequenceRefuse.Count; i++)
            {
                if (mission.ConsequenceRefuse[i] is MissionConsequenceModel)
                {
                    MissionConsequenceModel missionConsequence = (MissionConsequenceModel)mission.ConsequenceRefuse[i];
                    if (missionConsequence.getMissionid() == _id)
                    {
                        UnityEngine.Debug.Log("remove reference to mission #" + _id + " in consequence of mission #" + mission.id);
                        mission.ConsequenceRefuse.RemoveAt(i);
                        i--;
                    }
                }
            }
            for (int i = 0; i < mission.ConsequenceSuccess.Count; i++)
            {
                if (mission.ConsequenceSuccess[i] is MissionConsequenceModel)
                {
                    MissionConsequenceModel missionConsequence = (MissionConsequenceModel)mission.ConsequenceSuccess[i];
                    if (missionConsequence.getMissionid() == _id)
                    {
                        UnityEngine.Debug.Log("remove reference to mission #" + _id + " in consequence of mission #" + mission.id);
                        mission.ConsequenceSuccess.RemoveAt(i);
                        i--;
                    }
                }
            }
            for (int i = 0; i < mission.ConsequenceFailure.Count; i++)
            {
                if (mission.ConsequenceFailure[i] is MissionConsequenceModel)
                {
                    MissionConsequenceModel missionConsequence = (MissionConsequenceModel)mission.ConsequenceFailure[i];
                    if (missionConsequence.getMissionid() == _id)
                    {
                        UnityEngine.Debug.Log("remove reference to mission #" + _id + " in consequence of mission #" + mission.id);
                        mission.ConsequenceFailure.RemoveAt(i);
                        i--;
                    }
                }
            }
            
            if (mission.m_isObsoleteMission && mission.m_obsoleteReplaceMissionId == (int)_id)
            {
                mission.m_obsoleteReplaceMissionId = OBSOLETE_REPLACE_MISSIONID_NONE;
            }
            
            for (int objIndex = 0; objIndex < mission.ObjectifList.Count; objIndex++)
            {
                ObjectifModel obj = mission.ObjectifList[objIndex];
                bool concerned = false;
                if (obj.type == MissionsConstants.Objectif.FINISH_OTHER_MISSION)
                {
                    for (int i = 0; i < obj.paramType.Count; i++)
                    {
                        if (obj.paramType[i] == MissionsConstants.Type_Param.ID_MISSION)
                        {
                            uint missionCheckedId = Convert.ToUInt32(obj.paramValue[i]);
                            if (_id == missionCheckedId)
                            {
                                concerned = true;
                                break;
                            }
                        }
                    }
                }
                if (concerned == true)
                {
                    UnityEngine.Debug.Log("remove reference to mission #" + _id + " in objective of mission #" + mission.id);
                    mission.ObjectifList.RemoveAt(objIndex);
                    objIndex--;
                }
            }
        }
    }
    
    public static int GetXpGainForAllMissions()
    {
        int gainXP = 0;
        foreach (MissionModel mission in MissionsList)
        {
            gainXP += mission.GetXpGain();
        }
        foreach (MissionModel mission in AchievementList)
        {
            gainXP += mission.GetXpGain();
        }
        return gainXP;
    }
    #endregion

    public override string ToString()
    {
        string status = missionStatus < 0 ?
            "not launched" : 
                ((SetMissionStatusLog.MISSION_STATE)missionStatus).ToString();
        return "MissionModel id=" + id + " serverStatus=" + status + " (" + missionStatus + ")";
    }

    public string GetStatusInfo()
    {
        string res = string.Empty;
        if (missionStatus >= 0)
        {
            res = ((SetMissionStatusLog.MISSION_STATE)missionStatus).ToString();
        }
        else
        {
            res = "Never added";
        }
        return res;
    }

    public bool IsMissionFinished()
    {
        bool isFinished = (missionStatus != (int)SetMissionStatusLog.MISSION_STATE.ACCEPTED
                           && missionStatus != (int)SetMissionStatusLog.MISSION_STATE.ADD
                           && missionStatus != (int)SetMissionStatusLog.MISSION_STATE.LAUNCHED
                           && missionStatus != -1);
        return isFinished;
    }

    public bool IsMissionCanBeIntegratedInGame()
    {
        return isUserIntegratedingame && isValidMission;
    }

    public bool integratedingame
    {
        get
        {
            return isValidMission;
        }
        set
        {
            isValidMission = value;
        }
    }

    public int GetXpGain()
    {
        int gainXP = 0;
        
        OnParseAllConsequences onParseConsequence = delegate(MissionModel mission, ConsequenceModel _consequenceModel)
        {
            if (_consequenceModel.consequenceType == ConsequenceModel.CONSEQUENCE_TYPE.ADD_XP)
            {
                gainXP += ((AddXPConsequenceModel)_consequenceModel).getXps();
            }
            else if (_consequenceModel.consequenceType == ConsequenceModel.CONSEQUENCE_TYPE.SET_XP)
            {
                gainXP = ((SetXPConsequenceModel)_consequenceModel).getXps();
            }
        };
        ParseAllConsequences(this, ConsequenceAccept, onParseConsequence);
        ParseAllConsequences(this, ConsequenceRefuse, onParseConsequence);
        ParseAllConsequences(this, ConsequenceSuccess, onParseConsequence);
        ParseAllConsequences(this, ConsequenceFailure, onParseConsequence);
        return gainXP;
    }
    
    public bool isRevisionned()
    {
        return !string.IsNullOrEmpty(m_revision);
    }
    public string GetRevision()
    {
        return m_revision;
    }
    
    public bool SetRevision(string _revision)
    {
        if (isRevisionned())
        {
            return false;
        }
        if (!IsMissionCanBeIntegratedInGame())
        {
            return false;
        }
        
        m_revision = _revision;
        return true;
    }
    
    public bool OverrideRevision(string _revision)
    {
        if (!isRevisionned())
        {
            return SetRevision(_revision);
        }
        
        if (!IsContainRevision(_revision, m_lastRevisions))
        {
            if (string.IsNullOrEmpty(m_lastRevisions))
            {
                m_lastRevisions = m_revision;
            }
            else
            {
                m_lastRevisions = m_revision + " " + m_lastRevisions;
            }
        }
        m_revision = _revision;
        return true;
    }

    public string GetLastRevision()
    {
        return m_lastRevisions;
    }

    public static bool IsContainRevision(string _revision, string _revisionlist)
    {
        if (string.IsNullOrEmpty(_revisionlist) || string.IsNullOrEmpty(_revision))
        {
            return false;
        }
        
        string[] lastRevisionSplit = _revisionlist.Split( new char[]{' '} );
        if (lastRevisionSplit == null || lastRevisionSplit.Length == 0)
        {
            return false;
        }
        
        for (int i = 0; i < lastRevisionSplit.Length; i++)
        {
            if (lastRevisionSplit[i] == _revision)
            {
                return true;
            }
        }
        
        return false;
    }
    
    public void CheckValidity(bool saveIfNeeded = false)
    {
        sInvalidDataStr = string.Empty;
        bool oldValidity = integratedingame;
        integratedingame = true;
        
        int countMissionObject = 1;
        foreach (MissionsObj missionObj in missionObjectList) 
        {
            ItemModel itemModel = ItemModel.GetItemModel(missionObj.id);
            if (itemModel != null && itemModel.GetItemType() == ItemModel.ItemType.BACKOFFICE_GIFT)
            {
                sInvalidDataStr += "Objet de mission #" + countMissionObject + ", id: " + missionObj.id + " de type Backoffice invalide\n";
                integratedingame = false;
            }
            else if (!ItemModel.IsItemIntegrated(missionObj.id))
            {
                sInvalidDataStr += "Objet de mission #" + countMissionObject + ", id: " + missionObj.id + " invalide\n";
                integratedingame = false;
            }
            countMissionObject++;
        }
        
        int objectiveCount = 1;
        foreach(ObjectifModel objectif in ObjectifList)
        {
            int nbParam = objectif.paramType.Count;
            for (int i = 0; i < nbParam; ++i)
            {
                if (objectif.paramType[i] == MissionsConstants.Type_Param.ID_ITEM_MODEL)
                {
                    if (!ItemModel.IsItemIntegrated((uint)objectif.paramValue[i]))
                    {
                        int paramCount = i + 1;
                        sInvalidDataStr += "Objectif #" + objectiveCount + " parametre #" + paramCount + " invalide\n";
                        integratedingame = false;
                    }
                }
            }
            objectiveCount++;
        }
        
        int consequenceCount = ConsequenceAccept.Count +
            ConsequenceRefuse.Count +
            ConsequenceSuccess.Count +
            ConsequenceFailure.Count;
        List<ConsequenceModel> listConsequence = new List<ConsequenceModel>(consequenceCount);
        listConsequence.AddRange(ConsequenceAccept);
        listConsequence.AddRange(ConsequenceRefuse);
        listConsequence.AddRange(ConsequenceSuccess);
        listConsequence.AddRange(ConsequenceFailure);
        
        foreach (ConsequenceModel consequence in listConsequence)
        {
            integratedingame = integratedingame && consequence.CheckValidity(ref sInvalidDataStr);
        }

        if (this.EmptyStore == true)
        {
            foreach (uint itemId in ListIdItemUnLock)
            {
                if (!ItemModel.IsItemIntegrated(itemId))
                {
                    sInvalidDataStr += "Interface, Shop: Item id" + itemId + " invalide\n";
                    integratedingame = false;
                }
            }
        }
        
        if (this.showPopupEnd == true)
        {
            if (this.EndPopupSuccess == null)
            {
                sInvalidDataStr += "Popup end doit etre lance, mais aucune popup success define\n";
                integratedingame = false;
            }
        }
    }
    
    public string GetInvalidDataStr()
    {
        CheckValidity();
        return sInvalidDataStr;
    }

    public bool IsSoundEnabled()
    {
        return showVignette;
    }

    public bool isItemConcerned(uint id)
    {
        if (isMissionItem(id))
        {
            return true;
        }
 
        foreach(ObjectifModel obj in ObjectifList)
        {
            for (int i = obj.paramType.Count, j = 0; j < i; j++)
            {
                if (obj.paramType[j] == MissionsConstants.Type_Param.ID_ITEM_MODEL && obj.paramValue[j] == id)
                {
                    return true;
                }
            }
        }
        
        foreach (ConsequenceModel val in ConsequenceSuccess)
        {
            if (val.consequenceType == ConsequenceModel.CONSEQUENCE_TYPE.GAIN_ITEM)
            {
                GainObjectConsequenceModel tmpConsequence = (GainObjectConsequenceModel)val;
                if (tmpConsequence.GetGainItemId() == id)
                    return true;
            }
        }
        
        return false;
    }

    public bool HasMissionItem()
    {
        return (missionObjectList.Count > 0);
    }

    public bool isMissionItem(uint id)
    {
        foreach (MissionsObj missionObj in missionObjectList)
        {
            if (missionObj.id == id)
            {
                return true;
            }
        }
        return false;
    }

    #region Initialisation a partir du XML
    public void InitFromXML(XMLNode missionNode)
    {
        if (missionNode != null)
        {
            InitAttributes(missionNode);
            InitChildNodes(missionNode);
        }
    }

    public string GetDaysString ()
    {
        string day = string.Empty;

        if (dayList == null)
            dayList = new List<int> ();

        if (dayList.Count == 0)
            dayList.Add (0);

        if (dayList != null)
        {
            int count = dayList.Count - 1;
            int i = 0;

            foreach (int d  in dayList)
            {
                day += d.ToString ();
                if (i != count) day += ";";
                i++;
            }
        }

        return day;
    }

    public void ParseDayList (string strDays)
    {
        if (strDays != null)
        {
            dayList = new List<int> ();
            char[] splitter = { ';' };
            string[] listDays = strDays.Split (splitter, StringSplitOptions.RemoveEmptyEntries);

            foreach (string d  in listDays)
            {
                int tmpIntVal = -1;
                bool retour = int.TryParse(d, out tmpIntVal);
                if (retour == true && tmpIntVal >= 0)
                {
                    dayList.Add (int.Parse (d));
                }
            }
        }

        if (dayList == null)
            dayList = new List<int> ();

        if (dayList.Count == 0)
            dayList.Add (0);
    }

    public bool isDayOk (int day)
    {
        if (dayList != null)
            foreach (int tmpday in dayList)
        {
            if (day == tmpday)
                return true;
        }

        return false;
    }

    private void InitAttributes(XMLNode missionNode)
    {
        debugName = Utils.GetXMLNodeAttribute(missionNode, "debugName", string.Empty);
        ownerName = Utils.GetXMLNodeAttribute (missionNode, "ownerName", string.Empty);
		m_revision = Utils.GetXMLNodeAttribute(missionNode, "revision", string.Empty);
        m_lastRevisions = Utils.GetXMLNodeAttribute(missionNode, "lastRevision", string.Empty);
		m_isAutoLaunchMission = Utils.GetXMLNodeAttributeBool(missionNode, "autoLaunch", false);
		m_isObsoleteMission = Utils.GetXMLNodeAttributeBool(missionNode, "isObsolete", false);
		m_obsoleteReplaceMissionId = Utils.GetXMLNodeAttributeInteger(missionNode, "obsoleteReplace", OBSOLETE_REPLACE_MISSIONID_NONE);
        
        id = uint.Parse(missionNode.attributes["id"]);
        if (missionNode.attributes.ContainsKey("visuId"))
            visuId = uint.Parse (missionNode.attributes["visuId"]);
        else
            visuId = id;
        
        int achievementInt = Utils.GetXMLNodeAttributeInteger(missionNode, "achievement", 0);
        achievement = (achievementInt == 0) ? false : true;

        name = Utils.GetXMLNodeAttribute(missionNode, "name", string.Empty);
        
        mission_type = (MissionsConstants.MissionType)(int.Parse(missionNode.attributes["type"]));
        intro_type = (MissionsConstants.IntroType)(int.Parse(missionNode.attributes["intro_type"]));

        hasShareButton = Utils.GetXMLNodeAttributeBool(missionNode, "hasShareButton", false);
        ogStoryId = Utils.GetXMLNodeAttributeUInt(missionNode, "ogStoryId", 0);

        useTutoDialog = Utils.GetXMLNodeAttributeBool(missionNode, "useTutoDialog", false);

        EndPopupSuccessTempo = Utils.GetXMLNodeAttributeFloat(missionNode, "EndPopupSuccessTempo", 1f);
        EndPopupFailureTempo = Utils.GetXMLNodeAttributeFloat(missionNode, "EndPopupFailureTempo", 1f);
        
        achievementInt = Utils.GetXMLNodeAttributeInteger(missionNode, "isUpdateOnPMBusyEnabled", 
                                                          ((int)mission_type == 0) ? 1 : 0);
        isUpdateOnPMBusyEnabled = (achievementInt == 0) ? false : true;
        
        achievementInt = Utils.GetXMLNodeAttributeInteger(missionNode, "isActivityLearningSkillEnabled", 1);
        isActivitySkillEnabled = (achievementInt == 0) ? false : true;
        
        achievementInt = Utils.GetXMLNodeAttributeInteger(missionNode, "isActivityResultForced", 0);
        isActivityResultForced = (achievementInt == 0) ? false : true;
        
        int resultForcedInt = Utils.GetXMLNodeAttributeInteger(missionNode, "activityResultForcedType", 
                                                               (int)ActivityModel.RESULT_TYPE.FAILURE);
        activityResultForcedType = (ActivityModel.RESULT_TYPE)resultForcedInt;

        ParseDayList (missionNode.attributes["daily"]);

        showPopupStart = Utils.GetXMLNodeAttributeBool(missionNode, "showPopupStart", false);
        showPopupEnd = Utils.GetXMLNodeAttributeBool(missionNode, "showPopupEnd", true);
        showVignette = Utils.GetXMLNodeAttributeBool(missionNode, "showMedaillon", true);

        soapMission = Utils.GetXMLNodeAttributeBool(missionNode, "soapMission", false);
        integratedingame = Utils.GetXMLNodeAttributeBool(missionNode, "integratedingame", true);
        isUserIntegratedingame = Utils.GetXMLNodeAttributeBool(missionNode, "UserIntegratedingame", true);
        showAskBuy = Utils.GetXMLNodeAttributeBool(missionNode, "btnAskBuy", true);

        string date_start_XML = missionNode.attributes["date_start"];
        this.dateStart = Utils.StringToDate(date_start_XML);
        date_start_XML = missionNode.attributes["date_end"];
        this.dateEnd = Utils.StringToDate(date_start_XML);
    }

    private void InitChildNodes(XMLNode missionNode)
    {
        interactionConfig = null;

        foreach (XMLNode child in missionNode.children)
        {
            if (child.tag == "requirement_list")
            {
                InitRequirement(child);
            }
            else if (child.tag == "animations")
            {
                InitAnimations(child);
            }
            else if (child.tag == "trigger_list")
            {
               InitIntroTriggers(child);
            }
            else if (child.tag == "timer")
            {
                InitTimer(child);
            }
            else if (child.tag == "missionObjs")
            {
                InitMissionsObjs(child);
            }
            else if (child.tag == "popup_base")
            {
                BasePopup = InitPopup(child);
            }
            else if (child.tag == "popup_intro")
            {
                introPopup = InitPopup(child);
            }
            else if (child.tag == "accept")
            {
                ParseListConsequence(child, ref ConsequenceAccept);
            }
            else if (child.tag == "decline")
            {
                ParseListConsequence(child, ref ConsequenceRefuse);
            }
            else if (child.tag == "objective_list")
            {
                ParseListObjectif(child, ref ObjectifList);
            }
            else if (child.tag == "success")
            {
                ParseListConsequence(child, ref ConsequenceSuccess);
            }
            else if (child.tag == "end_popup_success")
            {
                EndPopupSuccess = InitPopup(child);
            }
            else if (child.tag == "failure")
            {
                ParseListConsequence(child, ref ConsequenceFailure);
            }
            else if (child.tag == "end_popup_failure")
            {
                EndPopupFailure = InitPopup(child);
            }
            else if (child.tag == "vignette")
            {
                vignettePortrait = child.attributes["portrait_id"];
            }
            else if (child.tag == "name")
            {
                if (child.attributes.ContainsKey("lang") && child.attributes["lang"] == Const.languagesDiminutif[(int)Const.CURRENT_LANG])
                {
                    name = child.content;
                }
            }
            else if (child.tag == "blockItems")
            {
                InitBlockItems(child);
            }
            else if (child.tag == "specItems")
            {
                InitSpecificItemInStore(child);
            }
            else if (child.tag == "blockBtns" || child.tag == "menuConfigs")
            {
                InitMenuConfigs(child);
            }
            else if (child.tag == GameInteractionsModel.GetXmlElementName())
            {
                InitGlobalInteractionConfig(child);
            }
            else if (child.tag == "itemToShow")
            {
                itemsToShow.Add(Utils.GetXMLNodeAttributeUInt(child, "id", 0));
            }
        }
    }

    private void InitAnimations(XMLNode node)
    {
        animTagIntro = int.Parse(node.attributes["intro"]);
        animTagSuccess = int.Parse(node.attributes["success"]);
        animTagFail = int.Parse(node.attributes["fail"]);
    }

    private void InitIntroTriggers(XMLNode node)
    {
        if (node.attributes.ContainsKey("disableIntroTriggers"))
        {
            disableIntroTriggers = (int.Parse(node.attributes["disableIntroTriggers"]) > 0);
        }
        else
        {
            disableIntroTriggers = false;
        }
        InitTriggers(node, ref triggerIntroList);
    }

    private void InitTriggers(XMLNode node, ref List<TriggerModel> triggerListRef)
    {
        foreach (XMLNode child in node.children)
        {
            TriggerModel trigger = TriggerModel.ParseTriggerModel(child);
            if (trigger != null)
            {
                triggerListRef.Add(trigger);
            }
        }
    }

    private void InitRequirement(XMLNode node)
    {
        foreach (XMLNode child in node.children)
        {
            reqList.Add(RequirementModel.ParseRequirementModel(child));
        }
    }

    private void InitTimer(XMLNode node)
    {
        missionDuration = float.Parse(node.attributes["duration"], CultureInfo.InvariantCulture);
        time_out_result = uint.Parse(node.attributes["timeout_result"]);
    }

    private void InitMissionsObjs(XMLNode node)
    {
        MissionsObj missionObj;
        foreach (XMLNode child in node.children)
        {
            missionObj = new MissionsObj();
            missionObj.id = uint.Parse(child.attributes["id"]);
            missionObj.quality = uint.Parse(child.attributes["quality"]);
            missionObj.dirt = int.Parse(child.attributes["dirt"]);
            missionObj.usury = int.Parse(child.attributes["usury"]);
            if (child.attributes.ContainsKey("isOnMailBox"))
            {
                missionObj.isOnMailBox = (int.Parse(child.attributes["isOnMailBox"]) > 0);
            }
            foreach (XMLNode itemChildNode in child.children)
            {
                if (itemChildNode.tag == "trigger_list")
                {
                    InitTriggers(itemChildNode, ref missionObj.triggerModelList);
                }
            }
            missionObjectList.Add(missionObj);
        }
    }

    private PopupMissionConfig InitPopup(XMLNode node = null)      
    {
        PopupMissionConfig popupToReturn = null;

        if (node != null)
        {
            popupToReturn = new PopupMissionConfig();

            popupToReturn.portrait = Utils.GetXMLNodeAttribute(node, "portrait_id", string.Empty);
            popupToReturn.hidebtn = Utils.GetXMLNodeAttributeUInt(node, "hidebtn", 0);
            popupToReturn.choice = Utils.GetXMLNodeAttributeUInt(node, "choice", 0);
            popupToReturn.titleKey = Utils.GetXMLNodeContentAttributeKey(node, "title", "lang", "key");
            popupToReturn.textKey = Utils.GetXMLNodeContentAttributeKey(node, "text", "lang", "key");
            popupToReturn.title = Utils.GetXMLNodeContentAttributeKey(node, "title", "lang", Const.languagesDiminutif[(int)Const.CURRENT_LANG]);
            popupToReturn.text = Utils.GetXMLNodeContentAttributeKey(node, "text", "lang", Const.languagesDiminutif[(int)Const.CURRENT_LANG]);
            foreach (Const.LANGUAGE currLang in Const.languagesArr)
            {
                popupToReturn.titles[(int)currLang] = Utils.GetXMLNodeContentAttributeKey(node, "title", "lang", Const.languagesDiminutif[(int)currLang]);
                popupToReturn.texts[(int)currLang] = Utils.GetXMLNodeContentAttributeKey(node, "text", "lang", Const.languagesDiminutif[(int)currLang]);
            }
            popupToReturn.timer = Utils.GetXMLNodeAttributeInteger(node, "timer", 0);
            popupToReturn.picturePath = Utils.GetXMLNodeAttribute(node, "picturePath", string.Empty);
            popupToReturn.isPicture = Utils.GetXMLNodeAttributeBool(node, "isPicture", false);
        }

        return popupToReturn;
    }

    private void InitBlockItems(XMLNode node)
    {
		EmptyStore = Utils.GetXMLNodeAttributeBool(node, "emptyStore", false);
		if (EmptyStore == true)
        {
            foreach (XMLNode child in node.children)
            {
                ListIdItemUnLock.Add(Utils.GetXMLNodeAttributeUInt(child, "id", 0));
            }
        }
    }

    private void InitSpecificItemInStore(XMLNode node)
    {
        foreach (XMLNode child in node.children)
        {
            uint shopType = Utils.GetXMLNodeAttributeUInt(child, "type", 0);
            List<uint> itemIds = new List<uint>();
            List<int> shopSheets = new List<int>();
            foreach (XMLNode childNode in child.children)
            {
                uint typeItem = Utils.GetXMLNodeAttributeUInt(childNode, "type", 0);
                uint numberSheet = Utils.GetXMLNodeAttributeUInt(childNode, "sheet", 0);
                itemIds.Add(typeItem);
                shopSheets.Add((int)numberSheet);
            }
            SpecificItemInShop specItemList = new SpecificItemInShop(itemIds, shopSheets, (ShopModel.TYPE_SHOP2)shopType);
            ListItemOnlyNow.Add(specItemList);
        }
    }

    private void InitGlobalInteractionConfig(XMLNode node)
    {
        if (node.attributes.ContainsKey("State"))
        {
            if (node.attributes["State"] == CONFIG_STATE.MISSION_ADDED.ToString())
            {
                SetGlobalInteractionConfig(CONFIG_STATE.MISSION_ADDED, new GameInteractionsModel(node));
            }
            else if (node.attributes["State"] == CONFIG_STATE.MISSION_ACCEPTED.ToString())
            {
                SetGlobalInteractionConfig(CONFIG_STATE.MISSION_ACCEPTED, new GameInteractionsModel(node));
            }
        }
        else
        {
            //RetroComp
            interactionConfig = new GameInteractionsModel(node);
        }
    }

    private void ParseListConsequence(XMLNode node, ref List<ConsequenceModel> listToAdd)
    {
        ConsequenceModel consequenceToAdd;

        ConsequenceModel.CONSEQUENCE_CATEGORY conType = achievement ? ConsequenceModel.CONSEQUENCE_CATEGORY.ACHIEVEMENT : ConsequenceModel.CONSEQUENCE_CATEGORY.MISSION;
        foreach (XMLNode child in node.children)
        {
            if (child.tag == "consequence")
            {
                consequenceToAdd = ConsequenceModel.ParseConsequenceModel(conType, child);
                listToAdd.Add(consequenceToAdd);
            }
        }
    }

    private void ParseListObjectif(XMLNode node, ref List<ObjectifModel> listToAdd)
    {
        ObjectifModel objToAdd;
        foreach (XMLNode child in node.children)
        {
            objToAdd = new ObjectifModel(child);
            listToAdd.Add(objToAdd);
        }
    }

    public enum  CONFIG_STATE
    {
        MISSION_ADDED = 0,
        MISSION_ACCEPTED,
    }

    public GameInteractionsModel GetGameInteractionsModel(CONFIG_STATE _configState)
    {
        GameInteractionsModel globalInteractionConfig = null;
        if (m_globalInteractionConfigList.Count > (int)_configState)
        {
            globalInteractionConfig = m_globalInteractionConfigList[(int)_configState];
        }
        if (globalInteractionConfig == null && _configState != CONFIG_STATE.MISSION_ADDED)
        {
            GameInteractionsModel globalInteractionConfigAdd = GetGameInteractionsModel(CONFIG_STATE.MISSION_ADDED);
            if (globalInteractionConfigAdd != null)
            {
                globalInteractionConfig = new GameInteractionsModel(globalInteractionConfigAdd);
                SetGlobalInteractionConfig(_configState, globalInteractionConfig);
            }
        }
        if (globalInteractionConfig == null && _configState == CONFIG_STATE.MISSION_ADDED && interactionConfig != null)
        {
            globalInteractionConfig = interactionConfig;
            SetGlobalInteractionConfig(_configState, globalInteractionConfig);
        }
        return globalInteractionConfig;
    }

    public void SetGlobalInteractionConfig(CONFIG_STATE _configState, GameInteractionsModel _globalInteractionConfig)
    {
        while (m_globalInteractionConfigList.Count <= (int)_configState)
        {
            m_globalInteractionConfigList.Add(null);
        }
        m_globalInteractionConfigList[(int)_configState] = _globalInteractionConfig;
    }

    private List<GameInteractionsModel> m_globalInteractionConfigList = new List<GameInteractionsModel>();
    #endregion

    #region Animations handler


    public int animTagIntro = -1, animTagSuccess = -1, animTagFail = -1;

    #endregion

	public class SpecificItemInShop
	{
		public SpecificItemInShop(List<uint> items, List<int> sheets, ShopModel.TYPE_SHOP2 shop)
		{
			idItems = items;
			shopSheetIdx = sheets;
			idShop = shop;
		}

		public List<uint> idItems;
		public List<int> shopSheetIdx;
		public ShopModel.TYPE_SHOP2	idShop;
	}

    public class MissionsObj
    {
        public MissionsObj()
        {
            id = 0;
            quality = 100;
            dirt = 0;
            usury = 0;
            isOnMailBox = false;
            triggerModelList = new List<TriggerModel>();
        }

        private string GetUsuryStringState(int usury)
        {
            if (usury <= GDModel.instance.m_item_graph_usury_good_limit)
                return "Good usury";

            else if (usury <= GDModel.instance.m_item_graph_usury_broken_limit)
                return "Medium usury";

            else return "Bad usury";
        }

        private string GetDirtStringState(int dirt)
        {
            if (dirt >= GDModel.instance.m_item_graph_dirt_limit)
                return "Dirt";

            return "Not dirt";
        }

        public uint id;
        public uint quality;
        public int dirt;
        public int usury;
        public bool isOnMailBox;
        public List<TriggerModel> triggerModelList;
    }


    public string name = string.Empty;

    public const int OBSOLETE_REPLACE_MISSIONID_NONE = 0;
    
    public static List<MissionModel> MissionsList;
    public static List<MissionModel> AchievementList;
    
    private static uint m_missionAutoIncrement = 0;
    
    public uint id;
    public MissionsConstants.MissionType mission_type;
    public bool isActivitySkillEnabled = true;
    private string m_revision;
    private string m_lastRevisions;
    public bool achievement;
    public bool m_isAutoLaunchMission;
    public bool m_isObsoleteMission;
    public int m_obsoleteReplaceMissionId;
    public uint visuId;
    public string debugName;
    public string ownerName;
    public bool isUpdateOnPMBusyEnabled;
    public bool isActivityResultForced;
    public ActivityModel.RESULT_TYPE activityResultForcedType;


    public double missionDuration = 0.0f;

    public uint time_out_result; //id de la mission a lancer
    public int missionStatus = -1;

    public bool isUserIntegratedingame = true;
    private bool isValidMission = true;
    public bool showAskBuy = true;

    private string sInvalidDataStr = string.Empty;

    public MissionsConstants.IntroType intro_type;
    public bool hasShareButton;
    public bool useTutoDialog;
    public uint ogStoryId;

    public bool showPopupStart;
    public bool showPopupEnd;
    public bool showVignette;
    public bool soapMission;

    public string vignettePortrait;

    public PopupMissionConfig BasePopup;
    public PopupMissionConfig introPopup;

    public double EndPopupSuccessTempo = 1.0f;
    public double EndPopupFailureTempo = 1.0f;

    public PopupMissionConfig EndPopupSuccess;
    public PopupMissionConfig EndPopupFailure;


    public List<RequirementModel> reqList;

    public List<MissionsObj> missionObjectList;

    public List<ObjectifModel> ObjectifList;

    public List<ConsequenceModel> ConsequenceAccept;
    public List<ConsequenceModel> ConsequenceRefuse;
    public List<ConsequenceModel> ConsequenceSuccess;
    public List<ConsequenceModel> ConsequenceFailure;

    public bool disableIntroTriggers;
    public List<TriggerModel> triggerIntroList;

    public GameInteractionsModel interactionConfig = null;

    public bool EmptyStore;
    public List<uint> ListIdItemUnLock;
    public List<SpecificItemInShop> ListItemOnlyNow;
    public List<int> dayList;

    public class PopupMissionConfig
    {
        public PopupMissionConfig( PopupMissionConfig _popupMissionConfig )
        {
            InitPopupMissionConfig();
            
            if (_popupMissionConfig != null)
            {
                portrait = _popupMissionConfig.portrait;
                text = _popupMissionConfig.text;
                textKey = _popupMissionConfig.textKey;
                title = _popupMissionConfig.title;
                titleKey = _popupMissionConfig.titleKey;
                hidebtn = _popupMissionConfig.hidebtn; 
                choice = _popupMissionConfig.choice;
                timer = _popupMissionConfig.timer;
                curTimer = _popupMissionConfig.curTimer;
                picturePath = _popupMissionConfig.picturePath;
                isPicture = _popupMissionConfig.isPicture;
            }
        }

        public PopupMissionConfig()
        {
            InitPopupMissionConfig();
        }
        
        private void InitPopupMissionConfig()
        {
            portrait = string.Empty;
            text = string.Empty;
            textKey = string.Empty;
            title = string.Empty;
            titleKey = string.Empty;
            hidebtn = 0;
            choice = 0;
            timer = 1;
            curTimer = 0;
            picturePath = string.Empty;
            isPicture = false;
            
            titles = new string[Const.languagesDiminutif.Length];
            texts = new string[Const.languagesDiminutif.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                titles[i] = string.Empty;
                texts[i] = string.Empty;
            }
        }

        public void Clone (PopupMissionConfig _popupMissionConfig)
        {
            if (_popupMissionConfig != null)
            {
                portrait = _popupMissionConfig.portrait;
                text = _popupMissionConfig.text;
                textKey = _popupMissionConfig.textKey;
                title = _popupMissionConfig.title;
                titleKey = _popupMissionConfig.titleKey;
                hidebtn = _popupMissionConfig.hidebtn;
                choice = _popupMissionConfig.choice;
                timer = _popupMissionConfig.timer;
                curTimer = _popupMissionConfig.curTimer;
                picturePath = _popupMissionConfig.picturePath;
                isPicture = _popupMissionConfig.isPicture;
            }
        }
        
        public bool IsSame ( PopupMissionConfig _popupMissionConfig )
        {
            if (_popupMissionConfig == null)
            {
                return false;
            }
            if (portrait != _popupMissionConfig.portrait)
            {
                return false;
            }
            if (text != _popupMissionConfig.text)
            {
                return false;
            }
            if (textKey != _popupMissionConfig.textKey)
            {
                return false;
            }
            if (title != _popupMissionConfig.title)
            {
                return false;
            }
            if (titleKey != _popupMissionConfig.titleKey)
            {
                return false;
            }
            if (hidebtn != _popupMissionConfig.hidebtn)
            {
                return false;
            }
            if (choice != _popupMissionConfig.choice)
            {
                return false;
            }
            if (timer != _popupMissionConfig.timer)
            {
                return false;
            }
            if (curTimer != _popupMissionConfig.curTimer)
            {
                return false;
            }
            if (picturePath != _popupMissionConfig.picturePath)
            {
                return false;
            }
            if (isPicture != _popupMissionConfig.isPicture)
            {
                return false;
            }
            return true;
        }

        public string portrait;
        
        public string text;
        public string title;
        public string titleKey;
        public string textKey;
        public string[] titles;
        public string[] texts;
        public double timer;
        public double curTimer;
        public uint hidebtn;
        public uint choice;
        public string picturePath;
        public bool isPicture;
        private Texture2D previewPortrait;
        private Texture2D previewPicture;
    }

    public List<uint> itemsToShow;
    
    //#####################   GUI
    private List<GUIConfig> m_GUIConfigList = new List<GUIConfig>();
    public List<GUIElemConfig> listGUIConfig = new List<GUIElemConfig>();

    public GUIConfig GetGUIConfig(CONFIG_STATE _configState)
    {
        GUIConfig GUIConfig = null;
        if (m_GUIConfigList.Count > (int)_configState)
        {
            GUIConfig = m_GUIConfigList[(int)_configState];
        }
        if (GUIConfig == null && _configState != CONFIG_STATE.MISSION_ADDED)
        {
            GUIConfig GUIConfigAdd = GetGUIConfig(CONFIG_STATE.MISSION_ADDED);
            if (GUIConfigAdd != null)
            {
                GUIConfig = new GUIConfig(GUIConfigAdd);
                SetGUIConfigList(_configState, GUIConfig);
            }
        }
        
        if (GUIConfig == null && _configState == CONFIG_STATE.MISSION_ADDED && listGUIConfig != null)
        {
            GUIConfig = new GUIConfig();
            GUIConfig.GUIElemConfigList = listGUIConfig;
            SetGUIConfigList(_configState, GUIConfig);
        }
        
        return GUIConfig;
    }
    
    private void InitMenuConfigs(XMLNode node)
    {
        List<GUIElemConfig> GUIElemConfigList = new List<GUIElemConfig>();
        foreach (XMLNode child in node.children)
        {
            GUIElemConfigList.Add(new GUIElemConfig(child));
        }
        
        if (node.attributes.ContainsKey("State"))
        {
            if (node.attributes["State"] == CONFIG_STATE.MISSION_ADDED.ToString())
            {
                SetGUIConfigList(CONFIG_STATE.MISSION_ADDED, new GUIConfig(GUIElemConfigList));
            }
            else if (node.attributes["State"] == CONFIG_STATE.MISSION_ACCEPTED.ToString())
            {
                SetGUIConfigList(CONFIG_STATE.MISSION_ACCEPTED, new GUIConfig(GUIElemConfigList));
            }
        }
        else
        {
            //RetroComp
            listGUIConfig = GUIElemConfigList;
        }
    }
    
    public void SetGUIConfigList(CONFIG_STATE _configState, GUIConfig _GUIConfig)
    {
        while (m_GUIConfigList.Count <= (int)_configState)
        {
            m_GUIConfigList.Add(null);
        }
        m_GUIConfigList[(int)_configState] = _GUIConfig;
    }

    public DateTime dateStart;

    public DateTime dateEnd;
}
