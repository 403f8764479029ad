/*
 * Decodes the server's player-load response into the PlayerModel given to the constructor and into
 * a GridModel of rooms and placed items. The constructor stores the target player, the request
 * kind and the callbacks, builds the layout tables that are needed up front, and posts the
 * request. ReceiveResult reads the JSON envelope, takes each encoded section of the "player"
 * object and hands it to a matching Apply, Init, Set or Get method. Each of those methods turns
 * the text into bytes with WSManager.DecodeByte, then into boxed values with
 * WSBinaryString.ConvertByte, using a list of field widths in wire order. Sections are applied in
 * a fixed order because later steps look up state left by earlier ones: free ids before items,
 * construction data before rooms, rooms before wall items, and items before stockers. The filled
 * GridModel is then passed to the end-of-loading callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ReceiveResult never resets m_gridModel, m_idFreeList or m_constructRoomList. Their contents
/// therefore build up if one instance handles more than one response.
/// </summary>
public class WSRequestDataPlayer : WSRequestModel
{
    /// <summary>
    /// Chooses which sections ReceiveResult applies. LOAD_MAIN_PLAYER applies every section.
    /// LOAD_FRIEND_HOUSE applies character data, the house sections (free ids, rooms, items,
    /// weights, kits), stockers and supports. GET_FRIEND_INFO applies only character data (with
    /// friends and mail), stockers and supports.
    /// </summary>
    public enum DataType
    {
        LOAD_MAIN_PLAYER,
        GET_FRIEND_INFO,
        LOAD_FRIEND_HOUSE,
    }

    /// <summary>
    /// CreateItem casts one CHAR of the item record to this enum by its numeric value, so the
    /// member order is the wire encoding. With default numbering, 0 is LOCATION_UNDEFINED and 6 is
    /// LOCATION_MISSION_MAILBOX. Inserting or reordering members changes where every stored item is
    /// filed.
    /// </summary>
    public enum LocalizationObject
    {
        /// <summary>
        /// Items with this location are not placed; CreateItem hands them to
        /// Main.Instance.AddElemModelToLocate.
        /// </summary>
        LOCATION_UNDEFINED,
        LOCATION_FLOOR,
        LOCATION_WALL,
        LOCATION_SUPPORT,
        /// <summary>
        /// CreateItem also forces this location for item types 57 to 61, whatever the record says.
        /// </summary>
        LOCATION_STOCKER,
        /// <summary>
        /// No branch in CreateItem handles this value on its own, so it falls through to
        /// AddElemOnScene like LOCATION_FLOOR.
        /// </summary>
        LOCATION_PM,
        LOCATION_MISSION_MAILBOX
    }

    /// <summary>
    /// A room still under construction. ApplyRoomInfoConstruct decodes these records, and
    /// CreateRoom matches them by RoomId to mark a room INCOMPLETE and pass on its timing, price
    /// and helpers.
    /// </summary>
    class RoomConstructInfo
    {
        public int RoomId;
        /// <summary>
        /// Comes from an int-unboxed value and becomes the construct time of the RoomInformation.
        /// </summary>
        public long TimeStart;
        /// <summary>
        /// CreateRoom multiplies this by 60 before passing it on, so a stored 30 becomes 1800.
        /// </summary>
        public int Duration;
        /// <summary>
        /// Number of helper ids to read from the record. It bounds the loop that fills
        /// HelperFriend, starting at decoded position 6.
        /// </summary>
        public int NbFriend;
        public int PriceToFinish;
        public int MaxFriend;
        /// <summary>
        /// Helper ids, each passed through Convert.ToUInt16 before widening, so a value above 65535
        /// makes Convert throw OverflowException.
        /// </summary>
        public List<uint> HelperFriend;
    }

    /// <summary>
    /// JSON key of the optional server time at the top level of the response.
    /// </summary>
    private const string TIME_KEY = "time";

    /// <summary>
    /// Target of every decoder step. ReceiveResult empties several of its collections before
    /// refilling them.
    /// </summary>
    private PlayerModel m_playerToFill;
    private DataType m_dataType;
    /// <summary>
    /// Called at the end of ReceiveResult with m_gridModel. It is skipped when null, and it is not
    /// reached if a decoder throws.
    /// </summary>
    private Main.CallBackSceneLoadingEnd m_endLoadingCallBack;
    /// <summary>
    /// Optional; ReceiveError forwards the same error values to it after the base handler has run.
    /// </summary>
    private Main.CallBackFriendError m_onErrorCallBack;

    /// <summary>
    /// Each layout table below pairs a field key with its wire width, in the order the server
    /// writes the fields. The decoders use only the order and the widths and then read values back
    /// by position, so an entry added, removed or moved shifts every index that follows. Most
    /// tables are rebuilt by their SetData method just before the decoder that uses them.
    /// </summary>
    private List<KeyValuePair<WSConst.DataScenario, WSManager.DataSize>> m_dataScenarioSize = new List<KeyValuePair<WSConst.DataScenario, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataScenariohistorySimple, WSManager.DataSize>> m_dataScenarioHSSize = new List<KeyValuePair<WSConst.DataScenariohistorySimple, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataScenariohistoryUnique, WSManager.DataSize>> m_dataScenarioHUSize = new List<KeyValuePair<WSConst.DataScenariohistoryUnique, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataDisaster, WSManager.DataSize>> m_dataDisasterSize = new List<KeyValuePair<WSConst.DataDisaster, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataCharac, WSManager.DataSize>> m_dataCharacSize = new List<KeyValuePair<WSConst.DataCharac, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataMail, WSManager.DataSize>> m_dataMailPlayerSize = new List<KeyValuePair<WSConst.DataMail, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataMail, WSManager.DataSize>> m_dataMailPromoSize = new List<KeyValuePair<WSConst.DataMail, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataMail, WSManager.DataSize>> m_dataMailRequestSize = new List<KeyValuePair<WSConst.DataMail, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataItem, WSManager.DataSize>> m_dataItemSize = new List<KeyValuePair<WSConst.DataItem, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataMapDescription, WSManager.DataSize>> m_dataMapDescriptionSize = new List<KeyValuePair<WSConst.DataMapDescription, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataRoom, WSManager.DataSize>> m_dataRoomSize = new List<KeyValuePair<WSConst.DataRoom, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataConstructionRoom, WSManager.DataSize>> m_dataConstructRoomSize = new List<KeyValuePair<WSConst.DataConstructionRoom, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataStocker, WSManager.DataSize>> m_dataStockerSize = new List<KeyValuePair<WSConst.DataStocker, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataClothSetWeight, WSManager.DataSize>> m_dataClothSetWeightSize = new List<KeyValuePair<WSConst.DataClothSetWeight, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataMission, WSManager.DataSize>> m_dataMissionSize = new List<KeyValuePair<WSConst.DataMission, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataMissionObjective, WSManager.DataSize>> m_dataMissionObjectiveSize = new List<KeyValuePair<WSConst.DataMissionObjective, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>> m_dataGeneral = new List<KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>> m_dataFriend = new List<KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataAchievements, WSManager.DataSize>> m_dataAchievements = new List<KeyValuePair<WSConst.DataAchievements, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataActivity, WSManager.DataSize>> m_dataActivity = new List<KeyValuePair<WSConst.DataActivity, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataBox, WSManager.DataSize>> m_dataBoxList = new List<KeyValuePair<WSConst.DataBox, WSManager.DataSize>>();
    private List<KeyValuePair<WSConst.DataObjectiveInfo, WSManager.DataSize>> m_dataObjectiveInfo = new List<KeyValuePair<WSConst.DataObjectiveInfo, WSManager.DataSize>>();
    /// <summary>
    /// Filled by ApplyRoomInfoConstruct and searched by CreateRoom. It therefore has to be complete
    /// before ApplyMapDescription runs.
    /// </summary>
    private List<WSRequestDataPlayer.RoomConstructInfo> m_constructRoomList = new List<WSRequestDataPlayer.RoomConstructInfo>();

    /// <summary>
    /// Slot indices that hold no item. GetListIdFree fills it, and ApplyDatasItems skips these
    /// indices. The same list object is handed to the player as FreeElemId.
    /// </summary>
    private List<uint> m_idFreeList = new List<uint>();

    /// <summary>
    /// Starts as a zero-sized grid. Rooms, scene items, supported items, stocked items and card
    /// boxes are added to it during ReceiveResult, and the finished grid is the value given to the
    /// end-of-loading callback.
    /// </summary>
    private GridModel m_gridModel = new GridModel(0, 0);

    //-------------------------------------------------------------------------

    public WSRequestDataPlayer(PlayerModel _playerToFill, string _url, DataType _dataType,
        Main.CallBackSceneLoadingEnd _callBack, Main.CallBackFriendError _onError = null)
        : base(string.Empty, string.Empty, null, true)
    {
        // Only these five tables are built here. ReceiveResult's first loop and ApplyDatasPlayer
        // read the character table, and ApplyDataMail and ApplyDataFriend read the mail and friend
        // tables without rebuilding them. Every other table is rebuilt inside its own decoder.
        SetDataSizeCharac();
        SetDataSizeMailPlayer();
        SetDataSizeMailPromo();
        SetDataSizeMailRequest();
        SetDataSizeFriend();

        // The caller's URL goes into complementUrl; the base constructor receives only empty
        // strings.
        complementUrl = _url;
        m_dataType = _dataType;
        m_playerToFill = _playerToFill;
        m_endLoadingCallBack = _callBack;
        m_onErrorCallBack = _onError;

        // The request is posted only after every field that the response handlers read has been
        // set.
        PostRequest();
    }

    //-----------------------------------------------------------------------------

    public override void ReceiveError(int errorType, int errorCode, string result)
    {
        // The base handler runs first. The optional callback then receives the same three values
        // unchanged, and without a callback the error reaches only the base class.
        base.ReceiveError(errorType, errorCode, result);

        if (m_onErrorCallBack != null )
            m_onErrorCallBack(errorType, errorCode, result);
    }

    /// <summary>
    /// Applies one response: it records the server time, collects the platform friend lists, pulls
    /// every section of "player", clears the player's containers, decodes the sections in
    /// dependency order for the request kind, and finally calls the end callback with m_gridModel.
    /// An exception from any decoder, such as an unknown achievement status or container name,
    /// leaves the method before the callback runs.
    /// </summary>
    public override void ReceiveResult(string result)
    {
        // Sums the wire widths of the character fields that come before DATA_CHARAC_SHAPE_HAIR,
        // which gives that field's byte offset in the character blob. If the key were absent, the
        // sum would cover the whole layout.
        int indexDataCharacHair = 0;
        foreach(KeyValuePair<WSConst.DataCharac, WSManager.DataSize> item in m_dataCharacSize)
        {
            if (item.Key == WSConst.DataCharac.DATA_CHARAC_SHAPE_HAIR)
                break;
            indexDataCharacHair += item.Value.size;
        }

        string itemsInfos = string.Empty;
        string itemsFreeIdInfos = string.Empty;
        string roomInfos = string.Empty;
        string mapDescriptionInfos = string.Empty;
        string stockerInfos = string.Empty;
        string supportInfos = string.Empty;
        string kitsInfos = string.Empty;
        string characInfos = string.Empty;
        string generalInfos = string.Empty;
        string mailInfos = string.Empty;
        string itemWeightInfos = string.Empty;
        string clothSetWeightInfos = string.Empty;
        string boxInfos = string.Empty;
        string friendInfo = string.Empty;
        string activityInfos = string.Empty;
        string scenarioInfos = string.Empty;
        string scenarioHSInfos = string.Empty;
        string scenarioHUInfos = string.Empty;
        string missionInfos = string.Empty;
        string objectiveInfos = string.Empty;
        string disasterInfos = string.Empty;
        string achievementInfos = string.Empty;
        string fidToPlateformInfo = string.Empty;
        string pendingItemInfos = string.Empty;
        string dailyRewardInfo = string.Empty;
        string invitationsInfo = string.Empty;
        string missionstatusInfo = string.Empty;
        // Passed by ref to ContentOptional, so it needs an initial value; the section strings
        // above are assigned again through out parameters.
        string metadata_version = string.Empty;

        // Platform friend ids from the optional "gas-friends" block. ApplyDatasPlayer turns them
        // into FACEBOOK entries in the friend list.
        List<string> friendsWithApp = new List<string>();
        List<string> friendsWithoutApp = new List<string>();

        JSONInStream json = new JSONInStream(result);

        // Zero means the key was absent or zero. In that case Main.Instance.ServerTime keeps its
        // previous value.
        double serverTime = 0;
        json.ContentOptional(TIME_KEY, ref serverTime);

        if (serverTime != 0)
        {
            // Updated before GetGeneralInfo runs, because that method reads ServerTime for its log
            // line.
            Main.Instance.ServerTime = serverTime;
        }

        // The block is only entered if the raw text contains the key as a substring. Null entries
        // from either list are dropped inside the lambdas, so both lists hold only non-null ids.
        if (result.Contains("gas-friends"))
        {
            // Met à jour sa liste de friend gas-friends ----------------------------
            json.Start("gas-friends")
                .List("friendsWithApp", (int arg1, JSONInStream arg2) => { string t; arg2.Content(out t); if (t != null) friendsWithApp.Add(t); })
                .List("friendsWithoutApp", (int arg1, JSONInStream arg2) => { string t; arg2.Content(out t); if (t != null) friendsWithoutApp.Add(t); })
                .End();
        }
        // Read only if present; nothing below depends on it.
        json.ContentOptional("metadata-version", ref metadata_version);

        Log.Print("============== load data player id=" + m_playerToFill.uniqueIdPlayer + " ======================", 8);
        // Each section of the player object is taken as a string that holds an encoded blob for
        // the decoder of the same name below. The order of these Content calls does not decide the
        // order in which the sections are applied.
        json.Start("player")
            .Content("character", out characInfos)
            .Content("friendlist_list", out friendInfo)
            .Content("items_arr", out itemsInfos)
            .Content("general", out generalInfos)
            .Content("items_arr_fid_list", out itemsFreeIdInfos)
            .Content("mapinfo_0_mlist", out mapDescriptionInfos)
            .Content("map_pendingrooms_mlist", out roomInfos)
            .Content("stoslots_mlist", out stockerInfos)
            .Content("supslots_mlist", out supportInfos)
            .Content("mailbox_mlist", out mailInfos)
            .Content("itemsweight_mlist", out itemWeightInfos)
            .Content("clothesweight_list", out clothSetWeightInfos)
            .Content("mission_mlist", out missionInfos)
            .Content("objectiveparams_mlist", out objectiveInfos)
            .Content("achievement_list", out achievementInfos)
            .Content("box_list", out boxInfos)
            .Content("fidtoplatformid_list", out fidToPlateformInfo)
            .Content("scenario", out scenarioInfos)
            .Content("scenariohs_list", out scenarioHSInfos)
            .Content("scenariohu_list", out scenarioHUInfos)
            .Content("disaster", out disasterInfos)
            .Content("kits_list", out kitsInfos)
            .Content("activ", out activityInfos)
            .Content("pendingitem_list", out pendingItemInfos)
            .Content("dailyrewards", out dailyRewardInfo)
            .Content("invitations_list", out invitationsInfo)
            .Content("missionstatus_list", out missionstatusInfo)
            .End();

        // Cleared before decoding so that a reload does not duplicate entries. Items and stockers
        // refill wardrobe, fridge and cave later in this method.
        m_playerToFill.ElemsWardrobe.Clear();
        m_playerToFill.FridgeElemModelList.Clear();
        m_playerToFill.FurnituresCave.Clear();
        m_playerToFill.listCurrentMissions.Clear();
        m_playerToFill.listAchievement.Clear();
        m_playerToFill.ResetPendingItemList();

        // General data (money, times, privileges) is applied only for the main player, never for a
        // friend load.
        if (generalInfos != null && generalInfos != string.Empty && m_dataType == DataType.LOAD_MAIN_PLAYER)
            GetGeneralInfo(generalInfos);

        // Character data is applied for every request kind. ApplyDatasPlayer also rebuilds the
        // friend list and the mailbox from the other three strings.
        if (characInfos != null && characInfos != string.Empty)
            ApplyDatasPlayer(characInfos, friendInfo, mailInfos, friendsWithApp, friendsWithoutApp, fidToPlateformInfo);

        // House sections, applied for the main player and for a friend's house but not for a bare
        // friend-info request.
        if (m_dataType == DataType.LOAD_MAIN_PLAYER || m_dataType == DataType.LOAD_FRIEND_HOUSE)
        {
            // Must run before ApplyDatasItems, which skips the slot indices this step collects
            // into m_idFreeList.
            if (itemsFreeIdInfos != null && itemsFreeIdInfos != string.Empty)
                GetListIdFree(itemsFreeIdInfos);

            // Must run before ApplyMapDescription, because CreateRoom searches m_constructRoomList
            // for each room it builds.
            if (roomInfos != null && roomInfos != string.Empty)
                ApplyRoomInfoConstruct(roomInfos);

            // Rooms must be on the grid before items, because CreateItem looks up the room of each
            // wall item by id.
            if (mapDescriptionInfos != null && mapDescriptionInfos != string.Empty)
                ApplyMapDescription(mapDescriptionInfos);

            if (itemsInfos != null && itemsInfos != string.Empty)
                ApplyDatasItems(itemsInfos);

            if (itemWeightInfos != null && itemWeightInfos != string.Empty)
                SetItemsWeight(itemWeightInfos);

            if (clothSetWeightInfos != null && clothSetWeightInfos != string.Empty)
                SetClothSetWeight(clothSetWeightInfos);

            if (kitsInfos != null && kitsInfos != string.Empty)
                ApplyDataKits(kitsInfos);
        }

        // Main-player-only sections. The scenario, history and disaster initialisers handle an
        // empty string themselves, which is why they are called without a guard; InitScenario and
        // the history methods reset their player fields before that check.
        if (m_dataType == DataType.LOAD_MAIN_PLAYER)
        {
            InitScenario(scenarioInfos);
            InitScenarioHS(scenarioHSInfos);
            InitScenarioHU(scenarioHUInfos);
            InitDisaster(disasterInfos);

            if (missionInfos != null && missionInfos != string.Empty)
                InitMissions(missionInfos);

            if (achievementInfos != null && achievementInfos != string.Empty)
                InitAchievements(achievementInfos);

            if (objectiveInfos != null && objectiveInfos != string.Empty)
                GetObjectiveInfo(objectiveInfos);

            if (activityInfos != null && activityInfos != string.Empty)
                ApplyDatasActivity(activityInfos);

            // The pending-item list was emptied by ResetPendingItemList at the start of this
            // method.
            if (pendingItemInfos != null && pendingItemInfos != string.Empty)
                m_playerToFill.DecodePendingItem(pendingItemInfos, true);

            if (dailyRewardInfo != null && dailyRewardInfo != string.Empty)
                ApplyDailyReward(dailyRewardInfo);

            if (!string.IsNullOrEmpty(invitationsInfo))
                ApplyInvitations(invitationsInfo);

            // Called with verbose false, so no per-mission log lines are written.
            if (!string.IsNullOrEmpty(missionstatusInfo))
                ApplyMissionStatus(missionstatusInfo, false);
        }

        // Stockers and supports share one decoder and layout and are applied for every request
        // kind. They come after items because SetStock looks up each stocker element on the grid
        // and moves elements out of ListElemStocked.
        if (stockerInfos != null && stockerInfos != string.Empty)
            ApplyDatasStocker(stockerInfos);

        if (supportInfos != null && supportInfos != string.Empty)
            ApplyDatasStocker(supportInfos);

        // Card boxes are added to the grid only for the main player.
        if (boxInfos != null && boxInfos != string.Empty && m_dataType == DataType.LOAD_MAIN_PLAYER)
            ApplyDatasBox(boxInfos);

        // Last step; the receiver gets the same GridModel instance that the decoders filled.
        if (m_endLoadingCallBack != null)
            m_endLoadingCallBack(m_gridModel);
    }
    // --------------------------------------------------------------------

    private void ApplyRoomInfoConstruct(string infoConstruct)
    {
        // Each record is preceded by a 4-byte LONG holding its length. The running layout grows
        // record by record, and after each length prefix is appended the whole buffer is decoded
        // again, so that record's length can be read at the current index.
        SetDataConstructionRoomSize();
        byte[] finalBitSet = WSManager.DecodeByte(infoConstruct);
        int nbElem;
        int size;
        int indexByte, indexHeaderParam;
        indexHeaderParam = 0;
        // Byte offset of the first record's length prefix. It is kept in step with every byte the
        // loop consumes: 4 for the prefix plus the record length.
        indexByte = 12;
        object[] dataBS;
        int nbElemSpecifique;
        WSRequestDataPlayer.RoomConstructInfo rcInfo;
        List<WSManager.DataSize> listSizeDataRoomList;
        List<WSManager.DataSize> listSizeData = new List<WSManager.DataSize>();
        WSManager.GetHeaderListInfos(finalBitSet, out listSizeData, out indexHeaderParam, out size, out nbElem);
        dataBS = null;

        // Position in the decoded array of the next value. Positions 0 to 2 are the values
        // produced by the header layout.
        int index = 3; /* index of first parameter */

        for (int i = 0; i < nbElem; i++)
        {
            // The prefix is added to the running layout before decoding, so the fresh decode
            // exposes it at dataBS[index].
            listSizeData.Add(new WSManager.DataSize(WSConst.DataType.LONG, 0));
            indexByte += 4;

            dataBS = WSBinaryString.ConvertByte(listSizeData, finalBitSet);

            // Record length in bytes. Convert.ToInt16 throws OverflowException above 32767.
            nbElemSpecifique = Convert.ToInt16(dataBS[index++]);

            //add size DataRoom to list size data
            int cpt = 0;
            listSizeDataRoomList = new List<WSManager.DataSize>();
            // The base construction fields go both into the running layout, which keeps index
            // aligned for the next record, and into a per-record layout used to decode this record
            // alone. cpt totals their widths.
            foreach (KeyValuePair<WSConst.DataConstructionRoom, WSManager.DataSize> item in m_dataConstructRoomSize)
            {
                WSConst.DataConstructionRoom enumDataConstructRoom = item.Key;
                WSManager.DataSize sizeDataConstructRomm = item.Value;

                cpt += sizeDataConstructRomm.size;

                listSizeData.Add(sizeDataConstructRomm);
                listSizeDataRoomList.Add(sizeDataConstructRomm);

                index++;
            }

            int pos = 1;
            // Bytes left after the base fields are helper ids. One more FRIEND0-width entry is
            // added until the widths cover the record length. For example, if the base fields
            // total B bytes and the record is B plus two friend widths, two entries are added and
            // three helper slots decode.
            WSManager.DataSize dataSizeFriend = m_dataConstructRoomSize.Find(kvdata => kvdata.Key == WSConst.DataConstructionRoom.FRIEND0).Value;
            while (cpt < nbElemSpecifique)
            {
                listSizeData.Add(dataSizeFriend);
                listSizeDataRoomList.Add(dataSizeFriend);

                cpt += dataSizeFriend.size;
                index++;
                pos++;
            }

            //decoder chaque room
            byte[] roomBytes = new byte[nbElemSpecifique];
            int indexByteRoom = indexByte;
            for (int j = 0; j < nbElemSpecifique; j++)
                roomBytes[j] = finalBitSet[indexByteRoom + j];

            dataBS = WSBinaryString.ConvertByte(listSizeDataRoomList, roomBytes);
            // Moves past this record's body; the prefix was already counted when it was appended.
            indexByte += nbElemSpecifique;

            // Values come back in layout order: 0 id, 1 start time, 2 duration, 3 price, 4 friend
            // count, 5 maximum friends, and 6 onward the helpers. The two counts are CHAR values
            // widened to int.
            rcInfo = new WSRequestDataPlayer.RoomConstructInfo();
            rcInfo.RoomId = (int)dataBS[0];//id
            rcInfo.Duration = (int)dataBS[2];//duration
            rcInfo.NbFriend = (char)dataBS[4];//nb friends
            rcInfo.TimeStart = (int)dataBS[1];//time start
            rcInfo.MaxFriend = (char)dataBS[5];//max friends
            rcInfo.PriceToFinish = (int)dataBS[3];//price to finish
            
            rcInfo.HelperFriend = new List<uint>();
            // Reads one helper for each counted friend, starting at position 6.
            for (int j = 0; j < rcInfo.NbFriend; j++)
            {
                rcInfo.HelperFriend.Add((uint)Convert.ToUInt16(dataBS[6 + j]));//helpers    
            }
            m_constructRoomList.Add(rcInfo);
        }
    }

    private void ApplyMapDescription(string mapDescription)
    {
        // The first element of this list is the map description. The remaining nbElem - 1 elements
        // are rooms, which ApplyRoomsInfos decodes with the same growing layout.
        byte[] mapDescriptionBytes = WSManager.DecodeByte(mapDescription);
        int nbElem, size;
        List<WSManager.DataSize> listSize = new List<WSManager.DataSize>();
        // The fourth and fifth out slots both write size; below this call only nbElem and listSize
        // are read.
        WSManager.GetHeaderListInfos(mapDescriptionBytes, out listSize, out size, out size, out nbElem);
        // Rebuilt before its widths are appended after the header. The description's own length
        // prefix goes in first.
        SetDataSizeMapDescription();
        listSize.Add(new WSManager.DataSize(WSConst.DataType.LONG, 0));
        foreach (KeyValuePair<WSConst.DataMapDescription, WSManager.DataSize> item in m_dataMapDescriptionSize)
            listSize.Add(item.Value);

        object[] dataBS = new object[0];
        dataBS = WSBinaryString.ConvertByte(listSize, mapDescriptionBytes);

        // dataBS[3] is the description's length prefix, read into idroomgen. Positions 4 to 7 are
        // the four CHAR description values, widened to int or uint.
        int index = 3;
        int idroomgen = (int)dataBS[index++];//ID_ROOM_GEN = 0
        int mapSizeX = (char)dataBS[index];//POS_X = 1
        int mapSizeY = (char)dataBS[index + 1];//POS_Y = 2
        uint wallDistExt = (char)dataBS[index + 2];//SIZE_Y = 4

        uint wallDistInt = (char)dataBS[index + 3];//ID_NEXT_ROOM = 5

        // Grid dimensions are set to the constant 400 by 400.
        m_gridModel.SizeX = 400;
        m_gridModel.SizeY = 400;

        // The summed widths of the header, prefix and description fields give the byte offset
        // where the first room's length prefix begins.
        int indexByte = 0;
        foreach (WSManager.DataSize dSize in listSize)
            indexByte += dSize.size;

        // nbElem - 1 rooms follow the description. The start index is the DataMapDescription
        // member count plus the 3 header values, and it must land on the first room's length
        // prefix. The member count therefore has to equal the number of values decoded for the
        // description, leading LONG included.
        ApplyRoomsInfos(mapDescriptionBytes, listSize, nbElem - 1, Enum.GetValues(typeof(WSConst.DataMapDescription)).Length + index, indexByte);

    }

    private void ApplyRoomsInfos(byte[] decodedBytes, List<WSManager.DataSize> sizeDatas, int nbElem, int indexParam, int indexByte)
    {
        // sizeDatas is the caller's list and keeps growing here. That keeps indexParam and
        // indexByte aligned with everything decoded so far.
        SetDataSizeRoom();

        for (int i = 0; i < nbElem; i++)
        {
            object[] dataBS = new object[0];

            // Appends this room's 4-byte length prefix; re-decoding the whole buffer then exposes
            // its value at indexParam.
            sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.LONG, 0));
            indexByte += 4;

            dataBS = WSBinaryString.ConvertByte(sizeDatas, decodedBytes);

            // Room record length in bytes; cpt below is compared against it.
            int size = (int)dataBS[indexParam++];

            List<WSManager.DataSize> listSizeRoom = new List<WSManager.DataSize>();
            int cpt = 0;
            // Every room field is appended to the running layout, which keeps later prefixes
            // aligned, and to listSizeRoom, which decodes this record alone. cpt totals their
            // widths.
            foreach (KeyValuePair<WSConst.DataRoom, WSManager.DataSize> item in m_dataRoomSize)
            {
                WSConst.DataRoom enumData = item.Key;
                WSManager.DataSize sizeData = item.Value;

                cpt += sizeData.size;

                sizeDatas.Add(sizeData);
                listSizeRoom.Add(sizeData);

                indexParam++;
            }

            // The base layout already holds one QUARTER_WALL, so the count starts at 1. Each extra
            // width adds one more. For example, a record three quarter-wall widths longer than the
            // base fields gives nbQuarterWall 4.
            int nbQuarterWall = 1;
            WSManager.DataSize dataQuarterWall = m_dataRoomSize.Find(kvdata => kvdata.Key == WSConst.DataRoom.QUARTER_WALL).Value;
            while (cpt < size)
            {
                sizeDatas.Add(dataQuarterWall);
                listSizeRoom.Add(dataQuarterWall);
                cpt += dataQuarterWall.size;
                indexParam++;
                nbQuarterWall++;
            }

            // Copies the record so it can be decoded from offset 0 with listSizeRoom.
            byte[] roomBytes = new byte[size];
            int indexByteRoom = indexByte;
            for (int j = 0; j < size; j++)
                roomBytes[j] = decodedBytes[indexByteRoom + j];

            dataBS = WSBinaryString.ConvertByte(listSizeRoom, roomBytes);

            // Creates the room before indexByte moves to the next prefix.
            CreateRoom(dataBS, nbQuarterWall);
            indexByte += size;
        }
    }

    private void CreateRoom(object[] data, int nbQuarterWall)
    {
        // Values are read by position: 0 id, 1 floor item id, 2 and 3 doubled into the size, 4 and
        // 5 the position (doubled when passed on), 7 to 11 wall and floor customisations, and 12
        // onward the quarter walls.
        int id = (int)data[0];
        // The floor value is a LONG, converted with Convert.ToInt32 rather than unboxed.
        uint floorId = (uint)Convert.ToInt32(data[1]);

        int sizeX = (char)data[2];
        // A stored 5 becomes a size of 10.
        sizeX *= 2;
        int sizeY = (char)data[3];
        sizeY *= 2;

        int posX = (char)data[4];
        int posY = (char)data[5];

        Room.RoomStatus state = (Room.RoomStatus)(char)data[6];

        // walls
        int location = (int)data[7];
        int customWall2 = (int)data[8];
        int customWall3 = (int)data[9];
        int customWall4 = (int)data[10];
        int customFloor = (int)data[11];

        // One value per counted quarter wall, read from position 12 on.
        List<int> listQW = new List<int>();
        for (int i = 0; i < nbQuarterWall; i++)
        {
            int qw = (int)data[i + 12];
            listQW.Add(qw);
        }

        // Rooms default to complete with no timer or price unless a construction record exists for
        // their id.
        Room.RoomStatus currentStatus = Room.RoomStatus.COMPLETE;
        double constructTime = 0;
        int durationConstruc = 0 * 60;
        int priceToFinish = 0;


        // m_constructRoomList must already be filled, which ReceiveResult ensures by calling
        // ApplyRoomInfoConstruct before ApplyMapDescription.
        RoomConstructInfo rcInfo = m_constructRoomList.Find(obj => obj.RoomId == id);
        if (rcInfo != null)
        {
            currentStatus = Room.RoomStatus.INCOMPLETE;
            constructTime = rcInfo.TimeStart;
            // A duration of 30 becomes 1800.
            durationConstruc = rcInfo.Duration * 60;
            priceToFinish = rcInfo.PriceToFinish;
        }

        // The position is doubled here, so a stored 3 becomes 6. The last five arguments are
        // values 11, 8, 7, 9 and 10, in that order.
        RoomInformation roomInfos = new RoomInformation(
            (uint)id,
            ItemModel.GetItemModel(floorId),    // floor
            (uint)(posX * 2),
            (uint)(posY * 2),
            new Vector2(sizeX, sizeY),
            currentStatus,
            durationConstruc,
            constructTime,
            (uint)customFloor, (uint)customWall2, (uint)location, (uint)customWall3, (uint)customWall4);

        roomInfos.PriceToFinish = priceToFinish;
        if (rcInfo != null)
        {
            // Helpers are copied only for rooms that have a construction record.
            roomInfos.ListFriendIdHelpers.AddRange(rcInfo.HelperFriend);
        }

        // The room's id must be on the grid before items are decoded, because CreateItem looks
        // wall rooms up with GetRoomById.
        m_gridModel.ListRoomInfo.Add(roomInfos);
    }

    private void SetDataSizeMapDescription()
    {
        // Four CHAR fields and one INT, placed after the description's length prefix.
        // ApplyMapDescription reads the CHAR fields at positions 4 to 7.
        m_dataMapDescriptionSize.Clear();
        m_dataMapDescriptionSize.Add(new KeyValuePair<WSConst.DataMapDescription, WSManager.DataSize>(WSConst.DataMapDescription.POS_X, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataMapDescriptionSize.Add(new KeyValuePair<WSConst.DataMapDescription, WSManager.DataSize>(WSConst.DataMapDescription.POS_Y, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataMapDescriptionSize.Add(new KeyValuePair<WSConst.DataMapDescription, WSManager.DataSize>(WSConst.DataMapDescription.SIZE_X, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataMapDescriptionSize.Add(new KeyValuePair<WSConst.DataMapDescription, WSManager.DataSize>(WSConst.DataMapDescription.SIZE_Y, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataMapDescriptionSize.Add(new KeyValuePair<WSConst.DataMapDescription, WSManager.DataSize>(WSConst.DataMapDescription.ID_NEXT_ROOM, new WSManager.DataSize(WSConst.DataType.INT, 0)));
    }

    private void SetDataSizeRoom()
    {
        // Thirteen fields per room. QUARTER_WALL is last because ApplyRoomsInfos repeats its width
        // for each extra quarter wall and CreateRoom reads the quarter walls from position 12.
        m_dataRoomSize.Clear();
        m_dataRoomSize.Add(new KeyValuePair<WSConst.DataRoom, WSManager.DataSize>(WSConst.DataRoom.ID, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataRoomSize.Add(new KeyValuePair<WSConst.DataRoom, WSManager.DataSize>(WSConst.DataRoom.META, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataRoomSize.Add(new KeyValuePair<WSConst.DataRoom, WSManager.DataSize>(WSConst.DataRoom.POS_X, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataRoomSize.Add(new KeyValuePair<WSConst.DataRoom, WSManager.DataSize>(WSConst.DataRoom.POS_Y, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataRoomSize.Add(new KeyValuePair<WSConst.DataRoom, WSManager.DataSize>(WSConst.DataRoom.SIZE_X, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataRoomSize.Add(new KeyValuePair<WSConst.DataRoom, WSManager.DataSize>(WSConst.DataRoom.SIZE_Y, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataRoomSize.Add(new KeyValuePair<WSConst.DataRoom, WSManager.DataSize>(WSConst.DataRoom.STATE, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataRoomSize.Add(new KeyValuePair<WSConst.DataRoom, WSManager.DataSize>(WSConst.DataRoom.CUSTOM_WALL1, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataRoomSize.Add(new KeyValuePair<WSConst.DataRoom, WSManager.DataSize>(WSConst.DataRoom.CUSTOM_WALL2, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataRoomSize.Add(new KeyValuePair<WSConst.DataRoom, WSManager.DataSize>(WSConst.DataRoom.CUSTOM_WALL3, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataRoomSize.Add(new KeyValuePair<WSConst.DataRoom, WSManager.DataSize>(WSConst.DataRoom.CUSTOM_WALL4, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataRoomSize.Add(new KeyValuePair<WSConst.DataRoom, WSManager.DataSize>(WSConst.DataRoom.CUSTOM_FLOOR, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataRoomSize.Add(new KeyValuePair<WSConst.DataRoom, WSManager.DataSize>(WSConst.DataRoom.QUARTER_WALL, new WSManager.DataSize(WSConst.DataType.INT, 0)));
    }

    private void SetDataConstructionRoomSize()
    {
        // FRIEND0 is last so that extra helper ids extend the record with the same width.
        // ApplyRoomInfoConstruct reads helpers from position 6.
        m_dataConstructRoomSize.Clear();
        m_dataConstructRoomSize.Add(new KeyValuePair<WSConst.DataConstructionRoom, WSManager.DataSize>(WSConst.DataConstructionRoom.ROOM_ID, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataConstructRoomSize.Add(new KeyValuePair<WSConst.DataConstructionRoom, WSManager.DataSize>(WSConst.DataConstructionRoom.START_TIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataConstructRoomSize.Add(new KeyValuePair<WSConst.DataConstructionRoom, WSManager.DataSize>(WSConst.DataConstructionRoom.DURATION, new WSManager.DataSize(WSConst.DataType.INT, 0)));

        m_dataConstructRoomSize.Add(new KeyValuePair<WSConst.DataConstructionRoom, WSManager.DataSize>(WSConst.DataConstructionRoom.PRICETOFINISH, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        
        m_dataConstructRoomSize.Add(new KeyValuePair<WSConst.DataConstructionRoom, WSManager.DataSize>(WSConst.DataConstructionRoom.NB_FRIEND, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataConstructRoomSize.Add(new KeyValuePair<WSConst.DataConstructionRoom, WSManager.DataSize>(WSConst.DataConstructionRoom.MAX_FRIEND, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataConstructRoomSize.Add(new KeyValuePair<WSConst.DataConstructionRoom, WSManager.DataSize>(WSConst.DataConstructionRoom.FRIEND0, new WSManager.DataSize(WSConst.DataType.INT, 0)));
    }

    private void ApplyDatasItems(string itemsInfo)
    {
        // The array header reports nbElem slots and nbElemUnique occupied slots. Slots listed in
        // m_idFreeList hold no item. The stride per slot is fixed, so free slots still take up
        // space in the layout.
        SetDataSizeItem();

        byte[] itemsBytes = WSManager.DecodeByte(itemsInfo);

        object[] dataBS = new object[0];
        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();
        int size, nbElem, nbElemUnique, indexHeaderParam;

        WSManager.GetHeaderArrayInfos(itemsBytes, out sizeDatas, out size, out nbElem, out nbElemUnique, out indexHeaderParam);

        int nbElemUniqueDone = 0;
        // Every slot up to the one that completes the occupied count gets a full item layout, free
        // slots included. For example, with nbElemUnique 2 and free list {1}, slots 0, 1 and 2 get
        // layouts and the loop stops after slot 2.
        for (int i = 0; i < nbElem && nbElemUniqueDone < nbElemUnique; i++)
        {
            if (!m_idFreeList.Contains((uint)i))
                nbElemUniqueDone++;

            foreach (KeyValuePair<WSConst.DataItem, WSManager.DataSize> data in m_dataItemSize)
                sizeDatas.Add(data.Value);
        }

        dataBS = WSBinaryString.ConvertByte(sizeDatas, itemsBytes);
        // Clears the pending to-locate list before CreateItem adds items with an undefined
        // location to it.
        Main.Instance.ResetElemModelsToLocate();
        nbElemUniqueDone = 0;
        // Uses the same stopping rule as the first loop, so it never reads past the layout built
        // there.
        for (int i = 0; i < nbElem && nbElemUniqueDone < nbElemUnique; i++)
        {
            if (m_idFreeList.Contains((uint)i))
            {
                continue;
            }
            else
            {
                nbElemUniqueDone++;
            }

            // The DataItem member count sets both the slice length and the stride. It must equal
            // the 24 entries of SetDataSizeItem that CreateItem reads.
            object[] tempList = new object[Enum.GetValues(typeof(WSConst.DataItem)).GetLength(0)];

            // The first item value sits at 4 in this array layout. With 24 fields per slot, slot 2
            // starts at 52.
            int index = 4 + i * tempList.Length;

            for (int j = 0; j < tempList.Length; j++)
                tempList[j] = dataBS[index + j];

            // CreateItem files the element itself, so its return value is not needed here.
            CreateItem(i, tempList);
        }
    }

    private ElementModel CreateItem(int idIndex, object[] param)
    {
        ElementModel elemToRet = null;
        ItemModel imToRet = null;

        // Read before the slot-0 check; the unboxing still has to succeed for slot 0.
        int idItem = (int)param[0];

        // Slot index 0 never produces an element.
        if (idIndex == 0)
            return elemToRet;

        // Values follow SetDataSizeItem order: CHAR fields are widened from char, and INT and LONG
        // fields are unboxed as int.
        LocalizationObject location = (LocalizationObject)(char)param[1];
        int layer = (char)param[2];
        int x = (int)param[3];
        int y = (int)param[4];
        int orient = (char)param[5];
        int roomId = (int)param[6];
        int kitId = (int)param[7];

        int quality = (char)param[8];
        int wearTime = (int)param[9];
        int wearGauge = (int)param[10];
        int cleanTime = (int)param[11];
        int cleanGauge = (int)param[12];
        // Any non-zero byte counts as true.
        bool isUsed = (char)param[13] > '\0';
        bool isDirty = (char)param[14] > '\0';
        bool isIll = (char)param[15] > '\0';
        bool isUnHappy = (char)param[16] > '\0';
        bool isBroke = (char)param[17] > '\0';
        int shapeOrient = (char)param[18];
        int bearerId = (int)param[19];
        int stockerId = (int)param[20];
        int heightId = (char)param[21];
        int widthId = (char)param[22];
        int usedCount = (char)param[23];

        imToRet = ItemModel.GetItemModel(idItem);

        // An item id that ItemModel does not know gives null, and nothing is filed.
        if (imToRet == null)
        {
            return null;
        }

        // These five item types always go to the stocker list. ApplyDatasStocker moves any of them
        // left there into the wardrobe.
        if (imToRet.itemTypeId == 57 || imToRet.itemTypeId == 59 || imToRet.itemTypeId == 58
            || imToRet.itemTypeId == 60 || imToRet.itemTypeId == 61)
            location = LocalizationObject.LOCATION_STOCKER;

        // The element id is the slot index, so items that stockers reference in SetStock are
        // matched by slot index.
        elemToRet = new ElementModel((uint)idIndex, imToRet, new Vector2(x, y), "front1", 0, ElementModel.ElemState.NORMAL);

        elemToRet.SetUsury(wearGauge, wearTime, false, false);
        elemToRet.SetQualityMax(quality);
        elemToRet.SetDirt(cleanGauge, cleanTime);
        elemToRet.SetUseCount(usedCount);
        elemToRet.SetOrientationValue(orient);
        // QuarterWidth takes value 21 and QuarterHeight takes value 22 of the record.
        elemToRet.QuarterWidth = (uint)heightId;
        elemToRet.QuarterHeight = (uint)widthId;

        // UNDEFINED items wait to be located; mailbox, stocker and support items go to their own
        // lists; every other location, wall included, goes on the scene.
        if (location == LocalizationObject.LOCATION_UNDEFINED)
        {
            Main.Instance.AddElemModelToLocate(elemToRet);
        }
        else
        {
            if (location == LocalizationObject.LOCATION_MISSION_MAILBOX)
            {
                m_playerToFill.AddElemMissionInMailBox(elemToRet);
            }
            else if (location == LocalizationObject.LOCATION_STOCKER)
            {
                m_gridModel.ListElemStocked.Add(elemToRet);
            }
            else if (location == LocalizationObject.LOCATION_SUPPORT)
            {
                m_gridModel.ListElementOnAnotherOne.Add(elemToRet);
            }
            else
            {
                m_gridModel.AddElemOnScene(elemToRet);
            }

            if (location == LocalizationObject.LOCATION_WALL)
            {
                // The room must already be on the grid, which ReceiveResult ensures by applying
                // the map before items.
                RoomInformation room = m_gridModel.GetRoomById((uint)roomId);

                elemToRet.SetWallPos(room, x);
            }

        }

        return elemToRet;
    }

    private void SetItemsWeight(string strItemsWeightListList)
    {
        // Each element of this list is itself a byte list of item ids. List position i means
        // weight i + PRODUCT_ESTIMATION_MIN, so position 2 gives that minimum plus 2.
        byte[] itemsWeightListListBytes = WSManager.DecodeByte(strItemsWeightListList);

        object[] dataBS = new object[0];
        int size, nbElem, indexHeaderParam;
        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();
        WSManager.GetHeaderListInfos(itemsWeightListListBytes, out sizeDatas, out indexHeaderParam, out size, out nbElem);

        for (int i = 0; i < nbElem; i++)
        {
            // Each element is decoded as LIST and comes back as byte[], which SetWeightList parses
            // on its own.
            sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.LIST, 0));
        }
        dataBS = WSBinaryString.ConvertByte(sizeDatas, itemsWeightListListBytes);

        // Estimations are reset before any weight list is applied.
        m_playerToFill.ResetItemsEstimation();
        for (int i = 0; i < nbElem; i++)
        {
            int index = 3 + i;
            byte[] subList = (byte[])dataBS[index];
            SetWeightList(subList, i + GDConst.PRODUCT_ESTIMATION_MIN);
        }
    }

    /// <summary>
    /// Decodes twice: first with only the INT count, then with that many LONG ids appended. Ids
    /// start at position 1, and ids without an ItemModel are skipped. Every id gets the LIKE
    /// evaluation with this list's weight.
    /// </summary>
    private void SetWeightList(byte[] byteItemsWeightList, int weight)
    {
        byte[] itemsWeightListBytes = byteItemsWeightList;

        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();
        object[] dataBS = new object[0];
        // -- get header
        sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.INT, 0));
        dataBS = WSBinaryString.ConvertByte(sizeDatas, itemsWeightListBytes);
        int nbItem = (int)dataBS[0];
        for (int i = 0; i < nbItem; i++)
        {
            sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.LONG, 0));
        }
        object[] dataBSitems = new object[0];
        dataBSitems = WSBinaryString.ConvertByte(sizeDatas, itemsWeightListBytes);
        for (int i = 0; i < nbItem; i++)
        {
            int index = 1 + i;
            int idItem = (int)dataBSitems[index];

            ItemModel item = ItemModel.GetItemModel(idItem);
            if (item != null)
            {
                m_playerToFill.SetItemEstimation((uint)idItem, weight, false, GDConst.EVALUATION.LIKE);
            }
        }
    }

    private void SetDataSizeClothSetWeight()
    {
        // Five INT cloth ids followed by a CHAR weight, six fields per set.
        m_dataClothSetWeightSize.Clear();
        m_dataClothSetWeightSize.Add(new KeyValuePair<WSConst.DataClothSetWeight, WSManager.DataSize>(WSConst.DataClothSetWeight.HEAD_CLOTH_ID,
            new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataClothSetWeightSize.Add(new KeyValuePair<WSConst.DataClothSetWeight, WSManager.DataSize>(WSConst.DataClothSetWeight.BODY_CLOTH_ID,
            new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataClothSetWeightSize.Add(new KeyValuePair<WSConst.DataClothSetWeight, WSManager.DataSize>(WSConst.DataClothSetWeight.LEGS_CLOTH_ID,
            new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataClothSetWeightSize.Add(new KeyValuePair<WSConst.DataClothSetWeight, WSManager.DataSize>(WSConst.DataClothSetWeight.FEET_CLOTH_ID,
            new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataClothSetWeightSize.Add(new KeyValuePair<WSConst.DataClothSetWeight, WSManager.DataSize>(WSConst.DataClothSetWeight.EYES_CLOTH_ID,
            new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataClothSetWeightSize.Add(new KeyValuePair<WSConst.DataClothSetWeight, WSManager.DataSize>(WSConst.DataClothSetWeight.WEIGHT,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
    }

    private void SetClothSetWeight(string strClothSetWeightList)
    {
        // Builds one six-field block per listed set and decodes the blob with it. The decoded
        // values stay local to this method.
        SetDataSizeClothSetWeight();
        byte[] clothSetWeightListBytes = WSManager.DecodeByte(strClothSetWeightList);

        object[] dataBS = new object[0];
        int size, nbElem, indexHeaderParam;
        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();
        WSManager.GetHeaderListInfos(clothSetWeightListBytes, out sizeDatas, out indexHeaderParam, out size, out nbElem);

        int nbElemUniqueDone = 0;
        for (int i = 0; i < nbElem; i++)
        {
            foreach (KeyValuePair<WSConst.DataClothSetWeight, WSManager.DataSize> data in m_dataClothSetWeightSize)
                sizeDatas.Add(data.Value);
        }
        dataBS = WSBinaryString.ConvertByte(sizeDatas, clothSetWeightListBytes);
    }

    private void SetDataMission()
    {
        // Nine mission fields. NB_OBJECTIVE, last at position 8, says how many two-field objective
        // blocks follow, and InitMission appends the objective layout once per objective.
        m_dataMissionSize.Clear();
        m_dataMissionSize.Add(new KeyValuePair<WSConst.DataMission, WSManager.DataSize>(WSConst.DataMission.META_ID,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataMissionSize.Add(new KeyValuePair<WSConst.DataMission, WSManager.DataSize>(WSConst.DataMission.START_TIME,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataMissionSize.Add(new KeyValuePair<WSConst.DataMission, WSManager.DataSize>(WSConst.DataMission.NEW_OBJECTIVE_UPDATE,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataMissionSize.Add(new KeyValuePair<WSConst.DataMission, WSManager.DataSize>(WSConst.DataMission.STATUS,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataMissionSize.Add(new KeyValuePair<WSConst.DataMission, WSManager.DataSize>(WSConst.DataMission.CONSEQUENCE_BITSET,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataMissionSize.Add(new KeyValuePair<WSConst.DataMission, WSManager.DataSize>(WSConst.DataMission.END_RESULT_LEVEL,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataMissionSize.Add(new KeyValuePair<WSConst.DataMission, WSManager.DataSize>(WSConst.DataMission.ITEM_ID,
            new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataMissionSize.Add(new KeyValuePair<WSConst.DataMission, WSManager.DataSize>(WSConst.DataMission.VISIBLE,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataMissionSize.Add(new KeyValuePair<WSConst.DataMission, WSManager.DataSize>(WSConst.DataMission.NB_OBJECTIVE,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));

        m_dataMissionObjectiveSize.Clear();
        m_dataMissionObjectiveSize.Add(new KeyValuePair<WSConst.DataMissionObjective, WSManager.DataSize>(WSConst.DataMissionObjective.PROGRESS,
            new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataMissionObjectiveSize.Add(new KeyValuePair<WSConst.DataMissionObjective, WSManager.DataSize>(WSConst.DataMissionObjective.TRY,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
    }

    private void SetDataInfoObjectif()
    {
        // Three fields per objective entry. GetObjectiveInfo puts a LONG before each block, which
        // gives four values per entry.
        m_dataObjectiveInfo.Clear();
        m_dataObjectiveInfo.Add(new KeyValuePair<WSConst.DataObjectiveInfo, WSManager.DataSize>(WSConst.DataObjectiveInfo.MISSION_ID,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataObjectiveInfo.Add(new KeyValuePair<WSConst.DataObjectiveInfo, WSManager.DataSize>(WSConst.DataObjectiveInfo.OBJECTIVE_POS,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataObjectiveInfo.Add(new KeyValuePair<WSConst.DataObjectiveInfo, WSManager.DataSize>(WSConst.DataObjectiveInfo.PARAM,
            new WSManager.DataSize(WSConst.DataType.LIST_STRING, 0)));
    }

    private void SetDataAchievements()
    {
        // Thirteen fields per achievement: the first five, then four progress and state pairs at
        // positions 5 to 12 that InitAchievements reads.
        m_dataAchievements.Clear();
        m_dataAchievements.Add(new KeyValuePair<WSConst.DataAchievements, WSManager.DataSize>(WSConst.DataAchievements.ID,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataAchievements.Add(new KeyValuePair<WSConst.DataAchievements, WSManager.DataSize>(WSConst.DataAchievements.META_ID,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataAchievements.Add(new KeyValuePair<WSConst.DataAchievements, WSManager.DataSize>(WSConst.DataAchievements.STATUS,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataAchievements.Add(new KeyValuePair<WSConst.DataAchievements, WSManager.DataSize>(WSConst.DataAchievements.CONSEQUENCE_BITSET,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataAchievements.Add(new KeyValuePair<WSConst.DataAchievements, WSManager.DataSize>(WSConst.DataAchievements.END_RESULT_LEVEL,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataAchievements.Add(new KeyValuePair<WSConst.DataAchievements, WSManager.DataSize>(WSConst.DataAchievements.OBJECTIVE_PROGRESS1,
            new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataAchievements.Add(new KeyValuePair<WSConst.DataAchievements, WSManager.DataSize>(WSConst.DataAchievements.OBJECTIVE_STATE1,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataAchievements.Add(new KeyValuePair<WSConst.DataAchievements, WSManager.DataSize>(WSConst.DataAchievements.OBJECTIVE_PROGRESS2,
            new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataAchievements.Add(new KeyValuePair<WSConst.DataAchievements, WSManager.DataSize>(WSConst.DataAchievements.OBJECTIVE_STATE2,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataAchievements.Add(new KeyValuePair<WSConst.DataAchievements, WSManager.DataSize>(WSConst.DataAchievements.OBJECTIVE_PROGRESS3,
            new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataAchievements.Add(new KeyValuePair<WSConst.DataAchievements, WSManager.DataSize>(WSConst.DataAchievements.OBJECTIVE_STATE3,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataAchievements.Add(new KeyValuePair<WSConst.DataAchievements, WSManager.DataSize>(WSConst.DataAchievements.OBJECTIVE_PROGRESS4,
            new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataAchievements.Add(new KeyValuePair<WSConst.DataAchievements, WSManager.DataSize>(WSConst.DataAchievements.OBJECTIVE_STATE4,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
    }

    private void SetDataGeneral()
    {
        // Nineteen fields that GetGeneralInfo reads by position 0 to 18. TIME_ZONE is a string of
        // width 64 at position 15.
        m_dataGeneral.Clear();

        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.IMSOINLOVE,
            new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.MONEY,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.ACTION_BATCH_ID,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.LAST_ACTION_TIMESTAMP,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.LAST_ACTION_GAME_TIME,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.LAST_ACTION_WEAR_TIME,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.LAST_ACTION_CLEAN_TIME,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.LAST_RESET_TIMESTAMP,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.LAST_RESET_WEARTIME,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.LAST_RESET_CLEANTIME,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.LOGOUT_TIMESTAMP,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.LOGOUT_GAMETIME,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.LOGOUT_WEARTIME,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.LOGOUT_CLEANTIME,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.PRIVILEGE_BITSET,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.TIME_ZONE,
            new WSManager.DataSize(WSConst.DataType.STRING, 64)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.FRIENDS_CLEANWASTE_IMSOINLOVE,
            new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.FRIENDS_CLEANWASTE_LAST_IMSOINLOVE_TIMESTAMP,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataGeneral.Add(new KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize>(WSConst.DataGeneralInfo.FENVIDORTYPE,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
    }

    private void ApplyDataKits(string strKitsList)
    {
        // A header followed by one INT kit id per element, read from position 3.
        byte[] kitsListData = WSManager.DecodeByte(strKitsList);

        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();
        int size, nbElem, indexHeaderParam;
        WSManager.GetHeaderListInfos(kitsListData, out sizeDatas, out indexHeaderParam, out size, out nbElem);

        for (int i = 0; i < nbElem; i++)
            sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.INT, 0));

        object[] dataBS = new object[0];
        dataBS = WSBinaryString.ConvertByte(sizeDatas, kitsListData);

        // Replaced each time. Every kit starts with a count of 0.
        m_playerToFill.kitIdCountList.Clear();
        for (int i = 0; i < nbElem; i++)
        {
            uint kitID = (uint)(int)dataBS[i + 3];
            m_playerToFill.kitIdCountList.Add(kitID, 0);
        }
    }

    private void InitMissions(string strMissionsInfos)
    {
        // The caller already skips empty input; this repeats the check for direct calls.
        if (strMissionsInfos == string.Empty)
            return;

        SetDataMission();
        byte[] missionsListData = WSManager.DecodeByte(strMissionsInfos);

        object[] dataBS = new object[0];
        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();
        int size, nbElem, indexHeaderParam;

        // Only sizeDatas and nbElem are used; the two middle out slots are in a different order
        // from the other header calls.
        WSManager.GetHeaderListInfos(missionsListData, out sizeDatas, out size, out indexHeaderParam, out nbElem);

        // Each mission is a nested byte list that InitMission decodes with its own layout.
        for (int i = 0; i < nbElem; i++)
            sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.LIST, 0));

        dataBS = WSBinaryString.ConvertByte(sizeDatas, missionsListData);

        // Missions are handed on last first, in reverse list order.
        for (int i = nbElem - 1; i >= 0; i--)
        {
            int index = 3 + i;
            byte[] byteMissionInfo = (byte[])dataBS[index];
            InitMission(byteMissionInfo);
        }
    }

    private void InitMission(byte[] byteMissionInfo)
    {
        // Decodes twice: the first pass yields the objective count at position 8, and the second
        // adds two fields per objective and decodes again.
        byte[] missionInfoBytes = byteMissionInfo;
        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();

        object[] dataBS = new object[0];
        foreach (KeyValuePair<WSConst.DataMission, WSManager.DataSize> data in m_dataMissionSize)
            sizeDatas.Add(data.Value);

        dataBS = WSBinaryString.ConvertByte(sizeDatas, missionInfoBytes);
        int missionMetaID = (int)dataBS[0];
        // A LONG unboxed as int and widened to double.
        double timeStartMission = (int)dataBS[1];
        bool hasNewObjective = ((char)dataBS[2]) > 0;
        // Position 5 (end result level) is not read.
        SetMissionStatusLog.MISSION_STATE misMissionStatus = (SetMissionStatusLog.MISSION_STATE)((char)dataBS[3]);
        int consBitSet = (int)dataBS[4];
        uint itemId = (uint)(int)dataBS[6];
        bool visible = ((char)dataBS[7]) > 0;
        int nbObjective = (char)dataBS[8];
        for (int i = 0; i < nbObjective; i++)
        {
            foreach (KeyValuePair<WSConst.DataMissionObjective, WSManager.DataSize> data in m_dataMissionObjectiveSize)
                sizeDatas.Add(data.Value);
        }
        object[] dataObjective = new object[0];
        dataObjective = WSBinaryString.ConvertByte(sizeDatas, missionInfoBytes);
        int nbElemMission = Enum.GetValues(typeof(WSConst.DataMission)).Length;
        int nbElemObjective = Enum.GetValues(typeof(WSConst.DataMissionObjective)).Length;
        uint[] progress = new uint[nbObjective];
        uint[] stateObjective = new uint[nbObjective];
        for (int i = 0; i < nbObjective; i++)
        {
            // Objectives start right after the mission fields. With nine mission fields and two
            // per objective, objective 0 is at 9 and 10, and objective 1 at 11 and 12. The
            // DataMission and DataMissionObjective member counts must match those layouts.
            int indexObjetive = nbElemMission + (nbElemObjective * i);
            progress[i] = (uint)(int)dataObjective[indexObjetive];
            stateObjective[i] = (char)dataObjective[indexObjetive + 1];
        }
        // Stays INTRO for any status value the switch does not list.
        MissionsConstants.MissionStatus stateMissionToSet = MissionsConstants.MissionStatus.INTRO;
        switch (misMissionStatus)
        {
            // ACCEPT and INTRO both map to INTRO.
            case SetMissionStatusLog.MISSION_STATE.INTRO:
            case SetMissionStatusLog.MISSION_STATE.ACCEPT:
                stateMissionToSet = MissionsConstants.MissionStatus.INTRO;
                break;
            case SetMissionStatusLog.MISSION_STATE.DECLINE:
                stateMissionToSet = MissionsConstants.MissionStatus.REFUSE;
                break;
            case SetMissionStatusLog.MISSION_STATE.INMOTION:
                stateMissionToSet = MissionsConstants.MissionStatus.IN_MOTION;
                break;
            case SetMissionStatusLog.MISSION_STATE.SUCCEED:
                stateMissionToSet = MissionsConstants.MissionStatus.SUCCESS;
                break;
            case SetMissionStatusLog.MISSION_STATE.FAIL:
                stateMissionToSet = MissionsConstants.MissionStatus.FAIL;
                break;
        }


        MissionsManager.Instance.InitMissionFromServer(missionMetaID, timeStartMission, stateMissionToSet, progress, stateObjective, hasNewObjective, itemId, consBitSet, visible);
    }

    private void SetDataActivity()
    {
        // Eleven fields of a single activity record. The blob has no list header.
        m_dataActivity.Clear();
        m_dataActivity.Add(new KeyValuePair<WSConst.DataActivity, WSManager.DataSize>(WSConst.DataActivity.DATA_ACTIVITY_ID,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataActivity.Add(new KeyValuePair<WSConst.DataActivity, WSManager.DataSize>(WSConst.DataActivity.DATA_ACTIVITY_LAUNCHED_BY,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataActivity.Add(new KeyValuePair<WSConst.DataActivity, WSManager.DataSize>(WSConst.DataActivity.DATA_ACTIVITY_NEXT_ID,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataActivity.Add(new KeyValuePair<WSConst.DataActivity, WSManager.DataSize>(WSConst.DataActivity.DATA_ACTIVITY_ITEM_USED_ID,
            new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataActivity.Add(new KeyValuePair<WSConst.DataActivity, WSManager.DataSize>(WSConst.DataActivity.DATA_ACTIVITY_ITEM_CREATED_TYPE,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataActivity.Add(new KeyValuePair<WSConst.DataActivity, WSManager.DataSize>(WSConst.DataActivity.DATA_ACTIVITY_RESULT_TYPE,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataActivity.Add(new KeyValuePair<WSConst.DataActivity, WSManager.DataSize>(WSConst.DataActivity.DATA_ACTIVITY_RESULT_INDEX,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataActivity.Add(new KeyValuePair<WSConst.DataActivity, WSManager.DataSize>(WSConst.DataActivity.DATA_ACTIVITY_GAMETIME_CREATED,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataActivity.Add(new KeyValuePair<WSConst.DataActivity, WSManager.DataSize>(WSConst.DataActivity.DATA_ACTIVITY_GAMETIME_BEGIN,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataActivity.Add(new KeyValuePair<WSConst.DataActivity, WSManager.DataSize>(WSConst.DataActivity.DATA_ACTIVITY_KIT_USED,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataActivity.Add(new KeyValuePair<WSConst.DataActivity, WSManager.DataSize>(WSConst.DataActivity.DATA_ACTIVITY_NB_CONSEQUENCES,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
    }

    private void ApplyDatasActivity(string strActivityInfos)
    {
        // An empty section leaves the player's previous activity object in place.
        if (strActivityInfos == null || strActivityInfos == string.Empty)
            return;

        SetDataActivity();
        byte[] infosActivityBytes = WSManager.DecodeByte(strActivityInfos);

        object[] dataBS = new object[0];
        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();

        // No header: the record's values start at position 0.
        foreach (KeyValuePair<WSConst.DataActivity, WSManager.DataSize> data in m_dataActivity)
            sizeDatas.Add(data.Value);

        dataBS = WSBinaryString.ConvertByte(sizeDatas, infosActivityBytes);

        // A fresh object replaces any previous one before the fields are copied in.
        m_playerToFill.recoActivityInfos = new ActivityModel.ActivityInfos();
        int id = (int)dataBS[0];
        char launched_by = (char)dataBS[1];
        int next_id = (int)dataBS[2];
        int item_used_id = (int)dataBS[3];
        int item_created_type = (int)dataBS[4];
        char result_type = (char)dataBS[5];
        char result_index = (char)dataBS[6];
        int gametime_created = (int)dataBS[7];
        int gametime_begin = (int)dataBS[8];
        int kit_used = (int)dataBS[9];
        char nb_consequences = (char)dataBS[10];

        m_playerToFill.recoActivityInfos.id = id;
        m_playerToFill.recoActivityInfos.launched_by = launched_by;
        m_playerToFill.recoActivityInfos.next_id = next_id;
        m_playerToFill.recoActivityInfos.item_used_id = item_used_id;
        m_playerToFill.recoActivityInfos.item_created_type = item_created_type;
        m_playerToFill.recoActivityInfos.result_type = result_type;
        m_playerToFill.recoActivityInfos.result_index = result_index;
        m_playerToFill.recoActivityInfos.gametime_created = gametime_created;
        m_playerToFill.recoActivityInfos.gametime_begin = gametime_begin;
        m_playerToFill.recoActivityInfos.kit_used = kit_used;
        m_playerToFill.recoActivityInfos.nb_consequences = nb_consequences;
    }

    private void InitAchievements(string strAchivements)
    {
        if (strAchivements == string.Empty)
            return;

        // Layout of thirteen fields per achievement, repeated after the list header.
        SetDataAchievements();
        byte[] achivementsListData = WSManager.DecodeByte(strAchivements);

        object[] dataBS = new object[0];
        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();
        int size, nbElem, indexHeaderParam;

        WSManager.GetHeaderListInfos(achivementsListData, out sizeDatas, out indexHeaderParam, out size, out nbElem);

        for (int i = 0; i < nbElem; i++)
        {
            foreach (KeyValuePair<WSConst.DataAchievements, WSManager.DataSize> data in m_dataAchievements)
                sizeDatas.Add(data.Value);
        }
        dataBS = WSBinaryString.ConvertByte(sizeDatas, achivementsListData);

        // The stride is the DataAchievements member count and must equal the thirteen layout
        // entries.
        int idAchievement, appStatus, nbElemMission = Enum.GetValues(typeof(WSConst.DataAchievements)).Length;
        for (int i = 0; i < nbElem; i++)
        {
            // Record i starts at 3 + i × stride, so with 13 fields record 1 starts at 16 and its
            // status is at 18.
            idAchievement = 3 + (i * nbElemMission);

            // The value at offset 0 of each record is used as the meta id.
            int missionMetaID = (int)dataBS[idAchievement];
            appStatus = ((char)dataBS[idAchievement + 2]);
            uint[] progress = new uint[4];
            uint[] state = new uint[4];
            progress[0] = (uint)(int)dataBS[idAchievement + 5];
            state[0] = ((char)dataBS[idAchievement + 6]);
            progress[1] = (uint)(int)dataBS[idAchievement + 7];
            state[1] = ((char)dataBS[idAchievement + 8]);
            progress[2] = (uint)(int)dataBS[idAchievement + 9];
            state[2] = ((char)dataBS[idAchievement + 10]);
            progress[3] = (uint)(int)dataBS[idAchievement + 11];
            state[3] = ((char)dataBS[idAchievement + 12]);

            MissionsConstants.MissionStatus appStatusToSet = MissionsConstants.MissionStatus.INTRO;
            // Only statuses 1 (SUCCESS) and 2 (FINISH) are accepted. Any other value throws, which
            // stops ReceiveResult before its end callback.
            switch (appStatus)
            {
                case 1:
                   appStatusToSet = MissionsConstants.MissionStatus.SUCCESS;
                    break;
                case 2:
                    appStatusToSet = MissionsConstants.MissionStatus.FINISH;
                    break;
                default:
                    throw new Exception("Error status achievement unknown : " + appStatus);
            }


            // Achievements are registered through the mission manager with no start time, item,
            // bitset or new-objective flag, and with visible set to false.
            MissionsManager.Instance.InitMissionFromServer(missionMetaID, 0, appStatusToSet, progress, state, false, 0, 0, false);
        }
    }

    private void GetObjectiveInfo(string infoObjectif)
    {
        SetDataInfoObjectif();
        int size, nbElem, indexHeaderParam;
        byte[] infoObjectifBytes = WSManager.DecodeByte(infoObjectif);
        List<WSManager.DataSize> sizeDatas;
        WSManager.GetHeaderListInfos(infoObjectifBytes, out sizeDatas, out indexHeaderParam, out size, out nbElem);

        // Each entry is a LONG followed by the three objective fields, four values in all.
        for (int i = 0; i < nbElem; i++)
        {
            sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.LONG, 0));
            foreach (KeyValuePair<WSConst.DataObjectiveInfo, WSManager.DataSize> data in m_dataObjectiveInfo)
                sizeDatas.Add(data.Value);
        }
        object[] dataBS = WSBinaryString.ConvertByte(sizeDatas, infoObjectifBytes);
        // Starts at 4 to skip the header values and the leading LONG. Entry 0 reads 4, 5 and 6,
        // entry 1 reads 8, 9 and 10.
        int idx = 4;
        for (int i = 0; i < nbElem; i++)
        {
            int missionMetaId = (int)dataBS[idx];
            int objectivePos = (char)dataBS[idx + 1];
            // LIST_STRING values come back as string.
            string parametre = (string)dataBS[idx + 2];
            idx += 4;

            MissionsManager.Instance.AddObjectiveInfoFromServer((uint)missionMetaId, objectivePos, parametre);
        }
    }

    private void GetGeneralInfo(string generalInfo)
    {
        // One record with no header, read by position in SetDataGeneral order.
        SetDataGeneral();
        byte[] generalInfoBytes = WSManager.DecodeByte(generalInfo);

        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();
        foreach (KeyValuePair<WSConst.DataGeneralInfo, WSManager.DataSize> data in m_dataGeneral)
            sizeDatas.Add(data.Value);

        object[] dataBS = WSBinaryString.ConvertByte(sizeDatas, generalInfoBytes);

        // Positions 4, 5 and 6 are game, wear and clean times, unboxed as int and widened to
        // float.
        float oldgameTime = (int)dataBS[4];
        float oldUsuryTime = (int)dataBS[5];
        float oldDirtTime = (int)dataBS[6];
        m_playerToFill.GameTime = oldgameTime;
        m_playerToFill.UsuryTime = oldUsuryTime;
        m_playerToFill.DirtTime = oldDirtTime;
        // The next action id continues after the stored batch id, so a stored 41 resumes at 42.
        ActionLoggerManager.instance.SetIdAct((int)dataBS[2] + 1);

        double serverTime = Main.Instance.ServerTime;
        // The last action timestamp; a negative value is clamped to 0 below.
        double lastTime = Convert.ToInt32(dataBS[3]);

        m_playerToFill.lastActionTime = lastTime;
        Log.Print("RECO LAST ACTION TIME : "+lastTime.ToString()+ "\nServerTime : "+ serverTime+"\noldGameTime : "+oldgameTime 
            +"\noldUsuryTime : "+oldUsuryTime+"\noldDirtTime : "+oldDirtTime, 8);
        if (m_playerToFill.lastActionTime < 0)
            m_playerToFill.lastActionTime = 0;
        // Position 1 is money and position 0 is love points.
        m_playerToFill.Money = (int)dataBS[1];
        m_playerToFill.LovePoints = (int)dataBS[0];

        // Position 8 (wear) feeds resetUsuryTime and position 9 (clean) feeds resetDirtTime.
        m_playerToFill.resetTime = (int)dataBS[7];
        m_playerToFill.resetDirtTime = (int)dataBS[9];
        m_playerToFill.resetUsuryTime = (int)dataBS[8];

        // Bit 0 enables the GD force and bit 1 enables QA. A value of 3 enables both, and 2
        // enables only QA.
        char privilegeBitset = (char)dataBS[14];

        bool ForceEnable = ((privilegeBitset & 1) != 0);
        m_playerToFill.EnableGDForce(ForceEnable);

        bool QAEnable = ((privilegeBitset & 2) != 0);
        m_playerToFill.EnableQA(QAEnable);

        // Positions 16 and 17: the friend clean-waste love gain and its timestamp.
        m_playerToFill.SetCleanFriendLoveGain((int)dataBS[16]);
        double lastCleanFriendLoveGain = Convert.ToInt32(dataBS[17]);
        m_playerToFill.SetCleanFriendLoveGainTimeStamp(lastCleanFriendLoveGain);

        // The CHAR at position 18 is cast to PlayerModel.FenvidorType by its numeric value.
        char fenvidorType = (char)dataBS[18];
        int mType = (int)fenvidorType;
        PlayerModel.FenvidorType iType = (PlayerModel.FenvidorType)mType;
        m_playerToFill.SetFenvidorType(iType);
    }

    private void GetListIdFree(string freeId)
    {
        // A header followed by one LONG per free slot index.
        byte[] freeIdBytes = WSManager.DecodeByte(freeId);

        int size, nbElem, indexHeaderParam;

        int maxIdItemInInventory = 0;
        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();

        WSManager.GetHeaderListInfos(freeIdBytes, out sizeDatas, out indexHeaderParam, out size, out nbElem);

        for (int i = 0; i < nbElem; i++)
            sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.LONG, 0));

        object[] dataBS = new object[0];
        dataBS = WSBinaryString.ConvertByte(sizeDatas, freeIdBytes);

        for (int i = 0; i < nbElem; i++)
        {
            int idForFree = (int)dataBS[i + 3];
            // Tracks the largest free index to derive the next unique id.
            maxIdItemInInventory = Math.Max(idForFree, maxIdItemInInventory);
            m_idFreeList.Add((uint)idForFree);
        }

        // The next unique id is one past the largest free index: free {3, 7, 5} gives 8, and an
        // empty list gives 1.
        m_playerToFill.UniqueElemId = (uint)(maxIdItemInInventory + 1);
        // The player receives the same list object as m_idFreeList, so later changes through
        // either reference are visible to both.
        m_playerToFill.FreeElemId = m_idFreeList;

        ElementModel.UniqueElemId = m_playerToFill.UniqueElemId;
        // ElementModel gets its own copy of the list, separate from the player's.
        ElementModel.ListIdFree = new List<uint>(m_playerToFill.FreeElemId);
    }

    private void ApplyDailyReward(string infos)
    {
        // Two fields with no header: the last claim timestamp and the count of consecutive days.
        List<KeyValuePair<WSConst.DataDailyReward, WSManager.DataSize>> dailyRewardData = new List<KeyValuePair<WSConst.DataDailyReward, WSManager.DataSize>>();
        dailyRewardData.Add(new KeyValuePair<WSConst.DataDailyReward, WSManager.DataSize>(WSConst.DataDailyReward.DATA_LAST_TIMESTAMP,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        dailyRewardData.Add(new KeyValuePair<WSConst.DataDailyReward, WSManager.DataSize>(WSConst.DataDailyReward.DATA_CONSECUTIVE_DAYS,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));

        byte[] dailyRewardBytes = WSManager.DecodeByte(infos);
        object[] dataBS = new object[0];
        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();
        foreach (KeyValuePair<WSConst.DataDailyReward, WSManager.DataSize> data in dailyRewardData)
            sizeDatas.Add(data.Value);
        dataBS = WSBinaryString.ConvertByte(sizeDatas, dailyRewardBytes);

        // The LONG is unboxed as int and the CHAR day count is widened to int.
        int lastdrtimestamp = (int)dataBS[0];
        int lastdrcontdays = (char)dataBS[1];

        m_playerToFill.SetDailyRewardData(lastdrtimestamp, lastdrcontdays);
    }

    private void ApplyMissionStatus(string infos, bool verbose)
    {
        // Mission data
        List<KeyValuePair<WSConst.DataMissionStatus, WSManager.DataSize>> missionData = new List<KeyValuePair<WSConst.DataMissionStatus, WSManager.DataSize>>();
        // Two fields per entry after the list header: mission meta id and state.
        missionData.Add(new KeyValuePair<WSConst.DataMissionStatus, WSManager.DataSize>(WSConst.DataMissionStatus.DATA_MISSIONSTATUS_ID,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        missionData.Add(new KeyValuePair<WSConst.DataMissionStatus, WSManager.DataSize>(WSConst.DataMissionStatus.DATA_MISSIONSTATUS_STATE,
            new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        byte[] infoBytes = WSManager.DecodeByte(infos);
        int size, nbElem, indexHeaderParam;
        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();
        WSManager.GetHeaderListInfos(infoBytes, out sizeDatas, out indexHeaderParam, out size, out nbElem);
        for (int i = 0; i < nbElem; i++)
        {
            foreach (KeyValuePair<WSConst.DataMissionStatus, WSManager.DataSize> data in missionData)
                sizeDatas.Add(data.Value);
        }
        object[] dataBS = new object[0];
        dataBS = WSBinaryString.ConvertByte(sizeDatas, infoBytes);
        if (verbose)
            Debug.Log("================ MISSIONS STATUS total=" + nbElem + " =================\n");
        if (nbElem > 0)
        {
            for (int i = 0; i < nbElem; i++)
            {
                // The stride is the DataMissionStatus member count, which must equal the two
                // layout entries. Entry 1 then starts at 5.
                int indexMission = 3 + (i * Enum.GetValues(typeof(WSConst.DataMissionStatus)).Length);
                int missionMetaId = (int)dataBS[indexMission];
                int state = (char)dataBS[indexMission + 1];
                MissionModel mis = MissionModel.GetMissionModel((uint)missionMetaId);
                // A meta id without a MissionModel is skipped silently.
                if (mis != null)
                {
                    mis.missionStatus = state;
                }
                if (verbose)
                    Debug.Log("Mission #" + missionMetaId + " status=" + state + "\n");
            }
        }
    }

    private void ApplyInvitations(string infos)
    {
        // A platform id string of width 64 and a LONG timestamp per entry.
        List<KeyValuePair<WSConst.DataInvitations, WSManager.DataSize>> invitationsData = new List<KeyValuePair<WSConst.DataInvitations, WSManager.DataSize>>();
        invitationsData.Add(new KeyValuePair<WSConst.DataInvitations, WSManager.DataSize>(WSConst.DataInvitations.DATA_INVITATIONS_DATA,
            new WSManager.DataSize(WSConst.DataType.STRING, 64)));
        invitationsData.Add(new KeyValuePair<WSConst.DataInvitations, WSManager.DataSize>(WSConst.DataInvitations.DATA_INVITATIONS_TIMESTAMP,
            new WSManager.DataSize(WSConst.DataType.LONG, 0)));

        byte[] infoBytes = WSManager.DecodeByte(infos);
        int size, nbElem, indexHeaderParam;
        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();
        WSManager.GetHeaderListInfos(infoBytes, out sizeDatas, out indexHeaderParam, out size, out nbElem);
        for (int i = 0; i < nbElem; i++)
        {
            foreach (KeyValuePair<WSConst.DataInvitations, WSManager.DataSize> data in invitationsData)
                sizeDatas.Add(data.Value);
        }
        object[] dataBS = new object[0];
        dataBS = WSBinaryString.ConvertByte(sizeDatas, infoBytes);
        if (nbElem > 0)
        {
            for (int i = 0; i < nbElem; i++)
            {
                // The stride is the DataInvitations member count, which must equal the two layout
                // entries.
                int indexPlayer = 3 + (i * Enum.GetValues(typeof(WSConst.DataInvitations)).Length);
                string fid = (string)dataBS[indexPlayer];
                double lastInvitationTimestamp = (int)dataBS[indexPlayer + 1];
                // Friends are looked up on Main.Instance.Player, not on m_playerToFill, so this
                // relies on that player's friend list being in place.
                PlayerModel pm = Main.Instance.Player.GetAnyFacebookFriend(fid);
                if (pm != null)
                {
                    pm.lastInvitationTimestamp = lastInvitationTimestamp;
                    // If the invited friend now has the game, an action to delete the invitation
                    // is queued.
                    if (pm.HavePerfectManGame())
                    {
                        ActionLoggerManager.instance.AddAction(new FriendDeleteInvitationLog(fid));
                    }
                }
            }
        }
    }

    private void SetDataSizeItem()
    {
        // Twenty-four fields per item slot. CreateItem reads them as param[0] to param[23] in this
        // order, and ApplyDatasItems uses the DataItem member count as the stride.
        m_dataItemSize.Clear();
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.ID_ITEM, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.LOCATION, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.LAYER, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.POS_X, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.POS_Y, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.ORIENT, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.ROOM_ID, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.CURRENT_KIT, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.QUALITY, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.WEAR_TIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.WEAR_GAUGE, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.CLEANINESS_TIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.CLEANLINESS_GAUGE, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.MOD_FOOD, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.MOD_ENERGY, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.MOD_SICKNESS, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.MOD_HAPPINESS, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.MOD_SHAPE, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.DIRECTION_SHAPE, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.BEARER_ID, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.STOCKER_ID, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.QUARTER_HEIGHT, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.QUARTER_WIDTH, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataItemSize.Add(new KeyValuePair<WSConst.DataItem, WSManager.DataSize>(WSConst.DataItem.USE_COUNT, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
    }

    private void ApplyDatasStocker(string itemsInfo)
    {
        // Each stocker record is a LONG length prefix, ID, NB_SLOTS, NB_OCCUPIED and one SLOT,
        // followed by NB_SLOTS − 1 more SLOT values. Like the room decoders, the first pass
        // re-decodes after each record so it can learn the slot count.
        SetDataSizeStocker();

        byte[] stockerBytes = WSManager.DecodeByte(itemsInfo);

        object[] dataBS = new object[0];
        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();
        int size, nbElem, indexHeaderParam;
        Dictionary<int, int> nbSlot = new Dictionary<int, int>();

        WSManager.GetHeaderListInfos(stockerBytes, out sizeDatas, out indexHeaderParam, out size, out nbElem);
        // index always points one past the last entry appended, so index − 4 lands on NB_SLOTS.
        int index = 4;
        for (int i = 0; i < nbElem; i++)
        {
            sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.LONG, 0));
            foreach (KeyValuePair<WSConst.DataStocker, WSManager.DataSize> data in m_dataStockerSize)
                sizeDatas.Add(data.Value);

            // For the first stocker, index becomes 9 and 9 − 4 = 5 is its NB_SLOTS. With 3 slots,
            // index ends at 11; the next stocker raises it to 16, and 16 − 4 = 12 is the next
            // NB_SLOTS.
            index += 1 + m_dataStockerSize.Count;
            dataBS = WSBinaryString.ConvertByte(sizeDatas, stockerBytes);
            char nb_slots = (char)dataBS[index - 4];
            int nbSlots = (int)nb_slots;

            nbSlot.Add(i, nbSlots);
            // Starts at 1 because the base layout already holds one SLOT. A count of 0 or 1 adds
            // nothing.
            for (int j = 1 /*Car l'id stocker est déjà créé*/; j < nbSlots; j++)
            {
                sizeDatas.Add(m_dataStockerSize.Find(kvdata => kvdata.Key == WSConst.DataStocker.SLOT).Value);
                index += 1;
            }
        }
        // Final decode with the complete layout; the second pass slices each record out of it.
        dataBS = WSBinaryString.ConvertByte(sizeDatas, stockerBytes);
        // Starts at 3; each record skips its LONG prefix before copying the four base fields.
        index = 3;
        for (int i = 0; i < nbElem; i++)
        {
            List<object> listTemp = new List<object>();
            index += 1;
            foreach (KeyValuePair<WSConst.DataStocker, WSManager.DataSize> data in m_dataStockerSize)
            {
                listTemp.Add(dataBS[index]);
                index++;
            }

            // Copies the extra slots, keyed by the stocker's position in nbSlot.
            for (int j = 0; j < (nbSlot[i] - 1); j++)
            {
                listTemp.Add(dataBS[index]);
                index++;
            }

            SetStock(listTemp);
        }

        // Elements still unclaimed after SetStock are moved to the wardrobe if they are of types
        // 57 to 61; any other type is only logged as an error.
        foreach (ElementModel item in m_gridModel.ListElemStocked)
        {
            if (item.itemModel.itemTypeId == 57 || item.itemModel.itemTypeId == 59
                || item.itemModel.itemTypeId == 58 || item.itemModel.itemTypeId == 60
                || item.itemModel.itemTypeId == 61)
                m_playerToFill.AddElemToWardRobe(item, false);
            else
                Debug.LogError("Elem id : " + item.id + " impossible to place in stocker. ItemId : " + item.itemModel.id);
        }

        // Emptied after each call, so the support section that ReceiveResult decodes next starts
        // with no stocked leftovers.
        m_gridModel.ListElemStocked.Clear();
    }

    private void SetStock(List<object> stockerInfo)
    {
        // listTemp holds ID, NB_SLOTS, NB_OCCUPIED and then the slots. The prefix LONG was not
        // copied.
        int gridStockerId = (int)stockerInfo[0];
        char nbSlots = (char)stockerInfo[1];
        int nbSlot = (int)nbSlots;
        char nbOccupied = (char)stockerInfo[2];
        // The DataStocker member count minus 1 points at the first slot; with four members that is
        // position 3.
        int indexParam = Enum.GetValues(typeof(WSConst.DataStocker)).Length - 1; // -1 car ID est déjà pris en compte dans list stockerInfo

        List<int> listOccupied = new List<int>();

        // Loops over NB_SLOTS values, and i becomes the element's position on a support.
        for (int i = 0; i < nbSlot; i++)
        {
            int slot = (int)stockerInfo[indexParam++];

            // Slot value 0 means an empty slot.
            if (slot == 0)
                continue;

            // A slot id seen twice in one stocker is handled once.
            if (listOccupied.Contains(slot))
                continue;

            listOccupied.Add(slot);

            // The stocker must already be on the grid as an element. If it is missing, the slot is
            // skipped.
            ElementModel gridStocker = m_gridModel.GetElementById((uint)gridStockerId);

            if (gridStocker == null)
                continue;

            // Container stockers take elements out of ListElemStocked into the player's storage.
            // Other stockers are supports whose elements stay in ListElementOnAnotherOne and are
            // only linked.
            if (gridStocker.itemModel.isContainer)
            {
                ElementModel elem = null;
                foreach (ElementModel itemElem in m_gridModel.ListElemStocked)
                {
                    if (itemElem.id == (uint)slot)
                    {
                        elem = itemElem;
                        break;
                    }
                }

                if (elem == null)
                    continue;

                m_gridModel.ListElemStocked.Remove(elem);
                // The container's option name picks the storage: "Frigo" goes to the fridge,
                // "Penderie" to the wardrobe and "Cave" to the cave. Any other name throws and
                // ends ReceiveResult.
                string turnItemsContainer = ItemModel.optionsContainer[gridStocker.itemModel.indexContainer];

                switch (turnItemsContainer)
                {
                    case "Frigo":
                    m_playerToFill.AddElemToFridge(elem, false);
                    break;
                    case "Penderie":
                    m_playerToFill.AddElemToWardRobe(elem, false);
                    break;
                    case "Cave":
                    m_playerToFill.AddElemToCave(elem, false);
                    break;
                    default:
                    throw new Exception("Error unknow type stocker in WSRequestDataPlayer : " + turnItemsContainer);
                }

                //Désactive le dessin de l'élément sur la grille.
                elem.SetStocked(true, true);
            }
            else // En cas de stockage sur un support
            {
                // Links the supported element to this stocker and to slot position i.
                foreach (ElementModel emi in m_gridModel.ListElementOnAnotherOne)
                {
                    if (emi.id == (uint)slot)
                    {
                        emi.idPosOnOject = i;
                        emi.idObjectThisIsOn = gridStocker.id;
                        break;
                    }
                }
            }
        }
    }

    private void SetDataSizeStocker()
    {
        // Four fields. SLOT is last so that extra slots repeat its width, and SetStock finds the
        // first slot at the DataStocker member count minus 1.
        m_dataStockerSize.Clear();
        m_dataStockerSize.Add(new KeyValuePair<WSConst.DataStocker, WSManager.DataSize>(WSConst.DataStocker.ID, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataStockerSize.Add(new KeyValuePair<WSConst.DataStocker, WSManager.DataSize>(WSConst.DataStocker.NB_SLOTS, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataStockerSize.Add(new KeyValuePair<WSConst.DataStocker, WSManager.DataSize>(WSConst.DataStocker.NB_OCCUPIED, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataStockerSize.Add(new KeyValuePair<WSConst.DataStocker, WSManager.DataSize>(WSConst.DataStocker.SLOT, new WSManager.DataSize(WSConst.DataType.INT, 0)));
    }

    public void ApplyDatasPlayer(string characInfo, string friendInfo, string mailInfo, List<string> friendWithApp, List<string> friendWithoutApp, string fidToPlateform)
    {
        // One record with no header, in m_dataCharacSize order; values are read by fixed positions
        // up to 77.
        byte[] datasPlayerBytes = WSManager.DecodeByte(characInfo);

        object[] dataBS = new object[0];
        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();
        foreach (KeyValuePair<WSConst.DataCharac, WSManager.DataSize> dataCharac in m_dataCharacSize)
            sizeDatas.Add(dataCharac.Value);

        dataBS = WSBinaryString.ConvertByte(sizeDatas, datasPlayerBytes);

        string name = (string)dataBS[0];
        m_playerToFill.perfectManName = name;
        // A name that is empty or only whitespace marks the first game; the unguarded Trim would
        // throw if position 0 unboxed to null.
        if(name.Trim() == string.Empty)
        {
            m_playerToFill.firstGame = true;
        }
        else
        {
            m_playerToFill.firstGame = false;
        }

        // Emptied before any nonzero clothing value, positions 39 to 43, is set again below.
        m_playerToFill.currentClothesSets.Clear();

        char sppercent = ((char)dataBS[1]);
        char sptype = ((char)dataBS[2]);
        int sptime = (int)dataBS[3];
        int spType = (int)sptype;

        // The shape type is set before the shape value.
        m_playerToFill.InitShapeType((CharacterConstants.SHAPE_TYPE)spType);
        m_playerToFill.InitShapeValue(sppercent, sptime);

        char favorit_skill = ((char)dataBS[4]);

        int favorit_skill_int = favorit_skill;
        m_playerToFill.favoriteSkill = (GDConst.SKILLS)favorit_skill_int;

        // Position 10 gives the hair, position 6 the hair colour, position 14 the eyes and
        // position 7 the eye colour.
        int currentHairs = (int)dataBS[10];
        m_playerToFill.currentHairs = (uint)currentHairs;

        char hairColor = ((char)dataBS[6]);
        m_playerToFill.currentHairsColors = hairColor;

        int currentEyes = (int)dataBS[14];
        char eyeColor = ((char)dataBS[7]);
        // A zero eye, nose or mouth id falls back to the first item of that kind and logs an
        // error.
        if (currentEyes == 0)
        {
            currentEyes = (int)ItemModel.firstEye;
            Debug.LogError("Eye Item Server = 0");
        }
        m_playerToFill.currentEyes = (uint)currentEyes;
        m_playerToFill.currentEyesColors = eyeColor;

        int currentNose = (int)dataBS[11];
        if (currentNose == 0)
        {
            currentNose = (int)ItemModel.firstNose;
            Debug.LogError("Nose Item Server = 0");
        }
        // Head keys 53, 52 and 54 take positions 11, 8 and 13; ApplyDataFriend fills the same keys
        // from the same offsets.
        m_playerToFill.currentHead[53] = (uint)currentNose;

        int currentEars = (int)dataBS[8];
        m_playerToFill.currentHead[52] = (uint)currentEars;

        int currentCustomFace = (int)dataBS[13];
        m_playerToFill.currentHead[54] = (uint)currentCustomFace;

        char currentSkinColor = ((char)dataBS[5]);
        m_playerToFill.currentSkinColor = currentSkinColor;

        // Reset to 0 and then set from position 15.
        m_playerToFill.currentSkinHeadTexture = 0;

        int currentBeard = (int)dataBS[9];
        // A zero beard leaves the previous value unchanged.
        if (currentBeard != 0)
            m_playerToFill.currentBeard = (uint)currentBeard;

        int currentMouth = (int)dataBS[12];
        if (currentMouth == 0)
        {
            currentMouth = (int)ItemModel.firstMouth;
            Debug.LogError("Mouth Item Server = 0");
        }
        m_playerToFill.currentMouth = (uint)currentMouth;

        int currentSkinHeadTexture = (int)dataBS[15];
        m_playerToFill.currentSkinHeadTexture = (uint)currentSkinHeadTexture;

        // Position 16 gives XP and 17 the level; positions 18 to 25 are the eight skill values in
        // the order listed.
        int Xp = (int)dataBS[16];
        m_playerToFill.InitXP(Xp);

        int level = (int)dataBS[17];
        m_playerToFill.InitLevel(level);

        int skillDIY = (int)dataBS[18];
        m_playerToFill.InitSkillPlayer(GDConst.SKILLS.BRICOLAGE, skillDIY);

        int skillFashion = (int)dataBS[19];
        m_playerToFill.InitSkillPlayer(GDConst.SKILLS.FASHION, skillFashion);

        int skillCooking = (int)dataBS[20];
        m_playerToFill.InitSkillPlayer(GDConst.SKILLS.COOK, skillCooking);

        int skillArt = (int)dataBS[21];
        m_playerToFill.InitSkillPlayer(GDConst.SKILLS.ART, skillArt);

        int skillSport = (int)dataBS[22];
        m_playerToFill.InitSkillPlayer(GDConst.SKILLS.SPORT, skillSport);

        int skillNature = (int)dataBS[23];
        m_playerToFill.InitSkillPlayer(GDConst.SKILLS.NATURE, skillNature);

        int skillCleanness = (int)dataBS[24];
        m_playerToFill.InitSkillPlayer(GDConst.SKILLS.CLEANNESS, skillCleanness);

        int skillFree = (int)dataBS[25];
        m_playerToFill.InitSkillPlayer(GDConst.SKILLS.INGENOUS, skillFree);

        // Positions 56 to 63 are the skill stages, in the same skill order as the values above.
        char stageSkillDiy = (char)dataBS[56];
        m_playerToFill.SetSkillStage(GDConst.SKILLS.BRICOLAGE, stageSkillDiy, false);

        char stageSkillFashion = (char)dataBS[57];
        m_playerToFill.SetSkillStage(GDConst.SKILLS.FASHION, stageSkillFashion, false);

        char stageSkillCooking = (char)dataBS[58];
        m_playerToFill.SetSkillStage(GDConst.SKILLS.COOK, stageSkillCooking, false);

        char stageSkillArt = (char)dataBS[59];
        m_playerToFill.SetSkillStage(GDConst.SKILLS.ART, stageSkillArt, false);

        char stageSkillSport = (char)dataBS[60];
        m_playerToFill.SetSkillStage(GDConst.SKILLS.SPORT, stageSkillSport, false);

        char stageSkillNature = (char)dataBS[61];
        m_playerToFill.SetSkillStage(GDConst.SKILLS.NATURE, stageSkillNature, false);

        char stageSkillCleanness = (char)dataBS[62];
        m_playerToFill.SetSkillStage(GDConst.SKILLS.CLEANNESS, stageSkillCleanness, false);

        char stageSkillFree = (char)dataBS[63];
        m_playerToFill.SetSkillStage(GDConst.SKILLS.INGENOUS, stageSkillFree, false);

        int happinessTime = (int)dataBS[26];
        char happinessGauge = ((char)dataBS[27]);
        // Positions 73 to 77 are the maximums for happiness, sickness, cleanness, energy and
        // hunger. Each pairs with its time and gauge from positions 26 to 35.
        uint happinessGaugeMax = (uint)((int)dataBS[73]);
        m_playerToFill.InitGauge(GDConst.GAUGES.HAPPINESS, happinessGauge, happinessTime, happinessGaugeMax);

        int sicknessTime = (int)dataBS[28];
        char sicknessGauge = ((char)dataBS[29]);
        uint sicknessGaugeMax = (uint)((int)dataBS[74]);
        m_playerToFill.InitGauge(GDConst.GAUGES.SICKNESS, sicknessGauge, sicknessTime, sicknessGaugeMax);

        int cleannessTime = (int)dataBS[30];
        char cleannessGauge = ((char)dataBS[31]);
        uint cleannessGaugeMax = (uint)((int)dataBS[75]);
        m_playerToFill.InitGauge(GDConst.GAUGES.CLEANNESS, cleannessGauge, cleannessTime, cleannessGaugeMax);

        int energyTime = (int)dataBS[32];
        char energyGauge = ((char)dataBS[33]);
        uint energyGaugeMax = (uint)((int)dataBS[76]);
        m_playerToFill.InitGauge(GDConst.GAUGES.ENERGY, energyGauge, energyTime, energyGaugeMax);

        int hungerTime = (int)dataBS[34];
        char hungerGauge = ((char)dataBS[35]);
        uint hungerGaugeMax = (uint)((int)dataBS[77]);
        m_playerToFill.InitGauge(GDConst.GAUGES.HUNGER, hungerGauge, hungerTime, hungerGaugeMax);

        int lastShowerTime = (int)dataBS[36];
        m_playerToFill.lastCleanTime = lastShowerTime;

        int lastMealTime = (int)dataBS[37];
        m_playerToFill.lastEatTime = lastMealTime;

        int lastDrssingTime = (int)dataBS[38];
        m_playerToFill.lastChangeClothTime = lastDrssingTime;

        // Positions 39 to 43 are hat, head accessory, top, pants and shoes. A zero value leaves
        // that slot empty.
        int currentHat = (int)dataBS[39];
        if (currentHat != 0)
            m_playerToFill.SetCurrentClothesSets(ItemModel.ItemType.HAT_TYPE, (uint)currentHat);

        int currentGlasses = (int)dataBS[40];
        if (currentGlasses != 0)
            m_playerToFill.SetCurrentClothesSets(ItemModel.ItemType.ACCESSORY_HEAD, (uint)currentGlasses);

        int currentUnderShirt = (int)dataBS[41];
        if (currentUnderShirt != 0)
            m_playerToFill.SetCurrentClothesSets(ItemModel.ItemType.CLOTH_OBJECT_TOP, (uint)currentUnderShirt);

        int currentUnderPants = (int)dataBS[42];
        if (currentUnderPants != 0)
            m_playerToFill.SetCurrentClothesSets(ItemModel.ItemType.CLOTH_OBJECT_PANTS, (uint)currentUnderPants);

        int currentShoes = (int)dataBS[43];
        if (currentShoes != 0)
            m_playerToFill.SetCurrentClothesSets(ItemModel.ItemType.CLOTH_OBJECT_SHOES, (uint)currentShoes);

        int bitSetState = (int)dataBS[44];
        System.Collections.Specialized.BitVector32 data = new System.Collections.Specialized.BitVector32(bitSetState);

        // Position 44 is the raw state bitset handed to the player.
        m_playerToFill.InitBitStateData(bitSetState);

        // Sized to PMState.TYPE, which needs at least eight members for index 7.
        m_playerToFill.lastStateTime = new float[Enum.GetValues(typeof(PMState.TYPE)).Length];

        // Slots 5, 4, 3, 6 and 7 take positions 47, 49, 48, 50 and 51.
        m_playerToFill.lastStateTime[5] = (int)dataBS[47];

        m_playerToFill.lastStateTime[4] = (int)dataBS[49];
        m_playerToFill.lastStateTime[3] = (int)dataBS[48];
        m_playerToFill.lastStateTime[6] = (int)dataBS[50];
        m_playerToFill.lastStateTime[7] = (int)dataBS[51];

        // Called after the state times above are filled.
        m_playerToFill.InitPMState(false);

        int dayPlay = (int)dataBS[45];
        m_playerToFill.dayPlay = dayPlay;

        int lastDayChange = (int)dataBS[46];
        m_playerToFill.lastDayChange = lastDayChange;

        // Ajoute les données sp friend
        m_playerToFill.listFriend.Clear();
        // First builds the full friends from the server list.
        if (friendInfo != null && friendInfo != string.Empty)
            ApplyDataFriend(friendInfo);


        // Then adds a platform entry for each id in the gas-friends lists.
        if (friendWithApp != null && friendWithoutApp != null)
        {
            ApplyDataGasFriend(friendWithApp, friendWithoutApp);
        }

        // Relinks server friends to their platform ids and removes the duplicate platform entries.
        // It has to come after both sources are in the list.
        if (fidToPlateform != null && fidToPlateform != string.Empty)
            ApplyFidToPlateformData(fidToPlateform);

        // Runs after the relink, because only relinked server friends are full friends with a
        // FACEBOOK platform.
        if (friendWithoutApp != null)
        {
            RemoveNotAppLinkFriend(friendWithoutApp);
        }

        // Sorts by level, highest first: levels 3, 10 and 7 become 10, 7 and 3.
        m_playerToFill.listFriend.Sort((a, b) => (a.level == b.level ? 0 : (a.level > b.level ? -1 : 1)));

        // Ajoute les mail sp 
        m_playerToFill.listMailBox.Clear();
        // The mailbox is emptied and then rebuilt from the mail section.
        if (mailInfo != null && mailInfo != string.Empty)
            ApplyDataMail(mailInfo);
    }

    private void SetDataSizeCharac()
    {
        // Seventy-eight fields, positions 0 to 77, that ApplyDatasPlayer reads by position.
        // ReceiveResult also sums these widths to find the hair offset.
        m_dataCharacSize.Clear();
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_NAME, new WSManager.DataSize(WSConst.DataType.STRING, 64)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SHAPE_PERCENT, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SHAPE_TYPE, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SHAPE_TIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_FAVORIT_SKILL, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_COLOR_SKIN, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_COLOR_HAIR, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_COLOR_EYES, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SHAPE_FACE, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SHAPE_FACE_HAIR, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SHAPE_HAIR, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SHAPE_NOSE, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SHAPE_MOUTH, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SHAPE_EARS, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SHAPE_EYES, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_CUSTOM_FACE, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_XP, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_LEVEL, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SKILL_DO_IT_YOURSELF, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SKILL_FASHION, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SKILL_COOKING, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SKILL_ART, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SKILL_SPORT, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SKILL_NATURE, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SKILL_CLEANLINESS, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SKILL_ENGINEER, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_HAPPINESS_TIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_HAPPINESS_GAUGE, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SICKNESS_TIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SICKNESS_GAUGE, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_CLEANLINESS_TIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_CLEANLINESS_GAUGE, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_ENERGY_TIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_ENERGY_GAUGE, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_HUNGER_TIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_HUNGER_GAUGE, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_LAST_SHOWER_TIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_LAST_MEAL_TIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_LAST_DRESSING_TIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_CLOTH_HEAD, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_CLOTH_EYES, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_CLOTH_BODY, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_CLOTH_LEGS, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_CLOTH_FEET, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_STATE_BITSET, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_DAY, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_DAY_START_SERVERTIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_MOD_BORED_GAMETIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_MOD_DIRTY_BODY_GAMETIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_MOD_DIRTY_CLOTH_GAMETIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_MOD_HUNGRY_GAMETIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_MOD_STRONG_GAMETIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_STATE_SICK_GAMETIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_ARE_GLASSES_INIT, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_ARE_PHYSICAL_ATTR_INIT, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_STATE_LOVE_GAMETIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_STAGE_DO_IT_YOURSELF, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_STAGE_FASHION, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_STAGE_COOKING, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_STAGE_ART, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_STAGE_SPORT, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_STAGE_NATURE, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_STAGE_CLEANLINESS, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_STAGE_ENGINEER, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_LVL_STAGE_DO_IT_YOURSELF, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_LVL_STAGE_FASHION, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_LVL_STAGE_COOKING, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_LVL_STAGE_ART, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_LVL_STAGE_SPORT, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_LVL_STAGE_NATURE, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_LVL_STAGE_CLEANLINESS, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_LVL_STAGE_ENGINEER, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_BOOST_ID, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_HAPPINESS_GAUGEMAX, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_SICKNESS_GAUGEMAX, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_CLEANLINESS_GAUGEMAX, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_ENERGY_GAUGEMAX, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataCharacSize.Add(new KeyValuePair<WSConst.DataCharac, WSManager.DataSize>(WSConst.DataCharac.DATA_CHARAC_HUNGER_GAUGEMAX, new WSManager.DataSize(WSConst.DataType.INT, 0)));
    }

    private void SetDataSizeDisaster()
    {
        // Five fields of a single disaster record with no header.
        m_dataDisasterSize.Clear();
        m_dataDisasterSize.Add(new KeyValuePair<WSConst.DataDisaster, WSManager.DataSize>(WSConst.DataDisaster.DATA_DISASTER_INMOTION, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataDisasterSize.Add(new KeyValuePair<WSConst.DataDisaster, WSManager.DataSize>(WSConst.DataDisaster.DATA_DISASTER_GAMETIME, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataDisasterSize.Add(new KeyValuePair<WSConst.DataDisaster, WSManager.DataSize>(WSConst.DataDisaster.DATA_DISASTER_TYPE, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataDisasterSize.Add(new KeyValuePair<WSConst.DataDisaster, WSManager.DataSize>(WSConst.DataDisaster.DATA_DISASTER_SOURCE_ID, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataDisasterSize.Add(new KeyValuePair<WSConst.DataDisaster, WSManager.DataSize>(WSConst.DataDisaster.DATA_DISASTER_ID, new WSManager.DataSize(WSConst.DataType.INT, 0)));
    }

    private void InitDisaster(string strDisasterInfos)
    {
        // Empty input leaves the DisasterManager reconnection fields as they were.
        if (strDisasterInfos == null || strDisasterInfos == string.Empty)
            return;

        SetDataSizeDisaster();

        byte[] datasPlayerBytes = WSManager.DecodeByte(strDisasterInfos);

        object[] dataBS = new object[0];
        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();
        foreach (KeyValuePair<WSConst.DataDisaster, WSManager.DataSize> data in m_dataDisasterSize)
            sizeDatas.Add(data.Value);

        dataBS = WSBinaryString.ConvertByte(sizeDatas, datasPlayerBytes);

        char inMotion = ((char)dataBS[0]);
        int date = (int)dataBS[1];

        char type = ((char)dataBS[2]);
        int sourceID = (int)dataBS[3];
        int disasterID = (int)dataBS[4];

        // Only the in-motion flag, type and source are stored; the in-motion flag is true when its
        // CHAR is nonzero.
        DisasterManager.instance.reco_InMotion = inMotion > 0;
        DisasterManager.instance.reco_DisasterType = (DisasterModel.DISASTER_TYPE)type;
        DisasterManager.instance.reco_SourceID = sourceID;
    }

    private void SetDataSizeScenario()
    {
        // Five fields of a single scenario record with no header.
        m_dataScenarioSize.Clear();
        m_dataScenarioSize.Add(new KeyValuePair<WSConst.DataScenario, WSManager.DataSize>(WSConst.DataScenario.DATA_SCENARIO_REMAINING, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataScenarioSize.Add(new KeyValuePair<WSConst.DataScenario, WSManager.DataSize>(WSConst.DataScenario.DATA_SCENARIO_METAID, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataScenarioSize.Add(new KeyValuePair<WSConst.DataScenario, WSManager.DataSize>(WSConst.DataScenario.DATA_SCENARIO_STATE, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataScenarioSize.Add(new KeyValuePair<WSConst.DataScenario, WSManager.DataSize>(WSConst.DataScenario.DATA_SCENARIO_ITEMID, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataScenarioSize.Add(new KeyValuePair<WSConst.DataScenario, WSManager.DataSize>(WSConst.DataScenario.DATA_SCENARIO_CONSEQUENCE_BITSET, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
    }

    private void SetDataSizeScenarioHS()
    {
        // This table holds one CHAR entry, while InitScenarioHS decodes each list entry as a LONG.
        m_dataScenarioHSSize.Clear();
        m_dataScenarioHSSize.Add(new KeyValuePair<WSConst.DataScenariohistorySimple, WSManager.DataSize>(WSConst.DataScenariohistorySimple.DATA_SCENARIOHISTORY_ID, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
    }

    private void SetDataSizeScenarioHU()
    {
        m_dataScenarioHUSize.Clear();
        m_dataScenarioHUSize.Add(new KeyValuePair<WSConst.DataScenariohistoryUnique, WSManager.DataSize>(WSConst.DataScenariohistoryUnique.DATA_SCENARIOHISTORY_ID, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
    }

    private void InitScenario(string strScenarioInfos)
    {
        // Reset first so that empty input leaves no scenarios to launch.
        m_playerToFill.scenariosCountToLaunch = 0;

        if (strScenarioInfos == null || strScenarioInfos == string.Empty)
            return;

        SetDataSizeScenario();
        byte[] scenarioBytes = WSManager.DecodeByte(strScenarioInfos);

        object[] dataBS = new object[0];
        List<WSManager.DataSize> sizeDatas = new List<WSManager.DataSize>();
        foreach (KeyValuePair<WSConst.DataScenario, WSManager.DataSize> data in m_dataScenarioSize)
            sizeDatas.Add(data.Value);

        dataBS = WSBinaryString.ConvertByte(sizeDatas, scenarioBytes);


        // A CHAR count widened to the player's field.
        char remaining = (char)dataBS[0];
        m_playerToFill.scenariosCountToLaunch = remaining;
        int currentMetaID = (int)dataBS[1];
        int currentStatus = (char)dataBS[2];
        int itemID = (int)dataBS[3];
        int constBitSet = (char)dataBS[4];

        // The manager takes the values in the order meta id, status, bitset, item, not in decode
        // order.
        ScenarioManager.instance.SetWSData(currentMetaID, currentStatus, constBitSet, itemID);
    }

    private void InitScenarioHS(string strScenarioHSList)
    {
        // List 0 is cleared before the empty check, so empty input leaves it empty.
        m_playerToFill.lastScenarioIDTypeList[0].Clear();

        if (strScenarioHSList == null || strScenarioHSList == string.Empty)
            return;

        SetDataSizeScenarioHS();
        byte[] scenarioHSBytes = WSManager.DecodeByte(strScenarioHSList);

        object[] dataBS = new object[0];
        List<WSManager.DataSize> sizeDatas;
        int size, nbElem, indexHeaderParam;

        WSManager.GetHeaderListInfos(scenarioHSBytes, out sizeDatas, out indexHeaderParam, out size, out nbElem);
        // One LONG meta id per entry after the header, read from position 3.
        for (int i = 0; i < nbElem; i++)
            sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.LONG, 0));

        dataBS = WSBinaryString.ConvertByte(sizeDatas, scenarioHSBytes);

        List<int> listScenarioHS = new List<int>();
        int index = 3;
        for (int i = 0; i < nbElem; i++)
        {
            int metaid = (int)dataBS[index++];
            m_playerToFill.lastScenarioIDTypeList[0].Add((uint)metaid);
        }
    }

    private void InitScenarioHU(string strScenarioHUList)
    {
        // List 1 holds the unique-history ids; it is cleared before the empty check, like list 0.
        m_playerToFill.lastScenarioIDTypeList[1].Clear();

        if (strScenarioHUList == null || strScenarioHUList == string.Empty)
            return;

        SetDataSizeScenarioHU();
        byte[] scenarioHUBytes = WSManager.DecodeByte(strScenarioHUList);

        object[] dataBS = new object[0];
        List<WSManager.DataSize> sizeDatas;
        int size, nbElem, indexHeaderParam;
        WSManager.GetHeaderListInfos(scenarioHUBytes, out sizeDatas, out indexHeaderParam, out size, out nbElem);
        for (int i = 0; i < nbElem; i++)
            sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.LONG, 0));

        dataBS = WSBinaryString.ConvertByte(sizeDatas, scenarioHUBytes);

        List<int> listScenarioHU = new List<int>();
        int index = 3;
        for (int i = 0; i < nbElem; i++)
        {
            int metaid = (int)dataBS[index++];
            m_playerToFill.lastScenarioIDTypeList[1].Add((uint)metaid);
        }
    }

    private void SetDataSizeMailPlayer()
    {
        // Six fields of a player mail body, following the common size, type and timestamp.
        m_dataMailPlayerSize.Clear();
        m_dataMailPlayerSize.Add(new KeyValuePair<WSConst.DataMail, WSManager.DataSize>(WSConst.DataMail.DATA_MSG_PLAYERMAIL_STATUS, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataMailPlayerSize.Add(new KeyValuePair<WSConst.DataMail, WSManager.DataSize>(WSConst.DataMail.DATA_MSG_PLAYERMAIL_SENDER_ID, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataMailPlayerSize.Add(new KeyValuePair<WSConst.DataMail, WSManager.DataSize>(WSConst.DataMail.DATA_MSG_PLAYERMAIL_ATTACHED_STATUS, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataMailPlayerSize.Add(new KeyValuePair<WSConst.DataMail, WSManager.DataSize>(WSConst.DataMail.DATA_MSG_PLAYERMAIL_ATTACHED_ID, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataMailPlayerSize.Add(new KeyValuePair<WSConst.DataMail, WSManager.DataSize>(WSConst.DataMail.DATA_MSG_PLAYERMAIL_ATTACHED_QUALITY, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataMailPlayerSize.Add(new KeyValuePair<WSConst.DataMail, WSManager.DataSize>(WSConst.DataMail.DATA_MSG_PLAYERMAIL_MESSAGE, new WSManager.DataSize(WSConst.DataType.LIST_STRING, 0)));
    }

    private void SetDataSizeMailPromo()
    {
        // Four promo fields. ApplyDataMail skips exactly this many values for a promo mail.
        m_dataMailPromoSize.Clear();
        m_dataMailPromoSize.Add(new KeyValuePair<WSConst.DataMail, WSManager.DataSize>(WSConst.DataMail.DATA_MSG_PROMO_SHOP_ID, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataMailPromoSize.Add(new KeyValuePair<WSConst.DataMail, WSManager.DataSize>(WSConst.DataMail.DATA_MSG_PROMO_IMAGE, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataMailPromoSize.Add(new KeyValuePair<WSConst.DataMail, WSManager.DataSize>(WSConst.DataMail.DATA_MSG_PROMO_PERCENT_OFF, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataMailPromoSize.Add(new KeyValuePair<WSConst.DataMail, WSManager.DataSize>(WSConst.DataMail.DATA_MSG_PROMO_TEXT_ID, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
    }

    private void SetDataSizeMailRequest()
    {
        // Four request-mail fields, which ApplyDataMail reads in this order.
        m_dataMailRequestSize.Clear();
        m_dataMailRequestSize.Add(new KeyValuePair<WSConst.DataMail, WSManager.DataSize>(WSConst.DataMail.DATA_MSG_PLAYERMAIL_STATUS, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataMailRequestSize.Add(new KeyValuePair<WSConst.DataMail, WSManager.DataSize>(WSConst.DataMail.DATA_MSG_PLAYERMAIL_SENDER_ID, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataMailRequestSize.Add(new KeyValuePair<WSConst.DataMail, WSManager.DataSize>(WSConst.DataMail.DATA_MSG_PLAYERMAIL_ATTACHED_ID, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataMailRequestSize.Add(new KeyValuePair<WSConst.DataMail, WSManager.DataSize>(WSConst.DataMail.DATA_MSG_PLAYERMAIL_MESSAGE, new WSManager.DataSize(WSConst.DataType.LIST_STRING, 0)));
    }

    private void ApplyDataMail(string mailInfo)
    {
        // Mail data
        byte[] mailListData = WSManager.DecodeByte(mailInfo);

        List<WSManager.DataSize> sizeDatas;
        int size, nbElem, indexHeaderParam;
        // First pass: for each message it peeks at the raw bytes to learn the type and length and
        // appends the matching layout. Second pass: one decode, then the values are consumed in
        // the same order.
        WSManager.GetHeaderListInfos(mailListData, out sizeDatas, out indexHeaderParam, out size, out nbElem);
        // Constuit le bitset contenant la taille de chaque liste.
        // Parcoure le bitset jusqu'à la fin des msg	
        int startByte = 12;
        // With no messages, nothing more is decoded and the mailbox stays empty.
        if (nbElem > 0)
        {
            for (int i = 0; i < nbElem; i++)
            {
                // Every message starts with a LONG length, a CHAR type and a LONG timestamp.
                sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.LONG, 0)); /*size of msg*/
                sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.CHAR, 0)); /*type of msg*/
                sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.LONG, 0)); /*timestap of msg*/

                // The length counts the bytes after this 4-byte prefix.
                int msgSize = WSBinaryString.GetLong(mailListData, startByte);

                int index = startByte + 4;
                // The type byte sits right after the prefix. An unlisted type adds no body layout
                // in this pass and reads no body values in the second.
                MailModel.MailType kind = (MailModel.MailType)WSBinaryString.GetChar(mailListData, index);
                switch (kind)
                {
                    case MailModel.MailType.PlayerMail:
                        foreach (KeyValuePair<WSConst.DataMail, WSManager.DataSize> data in m_dataMailPlayerSize)
                            sizeDatas.Add(data.Value);
                        break;
                    case MailModel.MailType.PromoMail:
                        foreach (KeyValuePair<WSConst.DataMail, WSManager.DataSize> data in m_dataMailPromoSize)
                            sizeDatas.Add(data.Value);
                        break;
                    case MailModel.MailType.RequestMail:
                        foreach (KeyValuePair<WSConst.DataMail, WSManager.DataSize> data in m_dataMailRequestSize)
                            sizeDatas.Add(data.Value);
                        break;

                    // A mission mail carries only a LONG meta id.
                    case MailModel.MailType.MissionMail:
                        sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.LONG, 0)); /*metaid*/
                        break;
                }

                // Jumps to the next prefix: from byte 12 with length 20, the next message starts
                // at 36.
                startByte += msgSize + 4;
            }

            object[] dataMail = new object[0];
            // Values follow the three header values.
            int indexReturn = 3;
            dataMail = WSBinaryString.ConvertByte(sizeDatas, mailListData);

            // Pourrait être optimisé pour enregistrer seulement les mails pas déjà récupéré
            // 1 tour de boucle = 1 mail
            for (int i = 0; i < nbElem; i++)
            {
                // Starts from defaults; each field is overwritten as its value is read.
                MailModel mail = new MailModel(MailModel.MailType.Undefined, string.Empty, 0, string.Empty, string.Empty, 0, 0, 0, MailModel.MailItemStatus.None, ShopModel.TYPE_SHOP2.SHOP_NONE, 0, false);

                int msgSize = (int)dataMail[indexReturn++];

                mail.MessageType = (MailModel.MailType)(char)dataMail[indexReturn++];
                int msgTimestamp = (int)dataMail[indexReturn++];

                if (mail.MessageType == MailModel.MailType.PlayerMail)
                {
                    // Status 1 means read.
                    mail.IsRead = ((char)dataMail[indexReturn++]) == 1;
                    mail.MessageFrom = ((int)dataMail[indexReturn++]).ToString();
                    mail.StatusItem = (MailModel.MailItemStatus)(char)dataMail[indexReturn++];
                    if (mail.StatusItem != MailModel.MailItemStatus.None)
                    {
                        mail.GivenItemId = (uint)(int)dataMail[indexReturn++];
                        // The stored CHAR is a quality, turned into usury as 100 minus it: a
                        // quality of 80 gives 20.
                        mail.GivenItemUsury = 100 - ((char)dataMail[indexReturn++]);
                        mail.GivenItemDirt = 0;
                    }
                    else
                    {
                        // Without an attachment, the id and quality values are still present and
                        // must be skipped to stay aligned.
                        indexReturn++;
                        indexReturn++;
                        mail.GivenItemId = 0;
                        mail.GivenItemUsury = 0;
                        mail.GivenItemDirt = 0;
                    }

                    mail.MessageContent = (string)dataMail[indexReturn++];
                }
                else if (mail.MessageType == MailModel.MailType.PromoMail)
                {
                    // Promo bodies are skipped by their field count, so the following mails stay
                    // aligned.
                    UnityEngine.Debug.LogError("Promo mail TODO reception complete");
                    indexReturn += m_dataMailPromoSize.Count;
                }
                else if (mail.MessageType == MailModel.MailType.MissionMail)
                {
                    // Looks the mission up by the decoded meta id.
                    mail.SetMissionModel(MissionModel.GetMissionById((uint)(int)dataMail[indexReturn++]));
                }
                else if (mail.MessageType == MailModel.MailType.RequestMail)
                {
                    // Request mail has no attachment status or quality; its four values are read
                    // in layout order.
                    mail.IsRead = ((char)dataMail[indexReturn++]) == 1;
                    mail.MessageFrom = ((int)dataMail[indexReturn++]).ToString();
                    mail.GivenItemId = (uint)(int)dataMail[indexReturn++];
                    mail.MessageContent = (string)dataMail[indexReturn++];
                }

                m_playerToFill.listMailBox.Add(mail);
            }
        }
    }

    private void SetDataSizeFriend()
    {
        // Twenty-one fields per friend record. Only order and width matter, because
        // ApplyDataFriend reads offsets 0 to 20 by position.
        m_dataFriend.Clear();
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_ID, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_STATUS, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_TIMESTAMP, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_NAME, new WSManager.DataSize(WSConst.DataType.STRING, 64)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_LEVEL, new WSManager.DataSize(WSConst.DataType.INT, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_COLOR_SKIN, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_COLOR_HAIR, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_COLOR_EYES, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_FACE, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_FACE_HAIR, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_HAIR, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_NOSE, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_MOUTH, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_EARS, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_EYES, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_CUSTOM_FACE, new WSManager.DataSize(WSConst.DataType.LONG, 0)));

        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_LAST_ADD_WASTE, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_REMAINING_WASTE, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_LAST_GIFT_TIMESTAMP, new WSManager.DataSize(WSConst.DataType.LONG, 0)));

        // These last two string entries are read at offsets 19 and 20 as extraData1 and
        // extraData2.
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_EXTRADATA1, new WSManager.DataSize(WSConst.DataType.STRING, 64)));
        m_dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_EXTRADATA1, new WSManager.DataSize(WSConst.DataType.STRING, 64)));
    }

    private void ApplyDataFriend(string friendInfo)
    {
        // Friend Data
        byte[] friendListData = WSManager.DecodeByte(friendInfo);
        int size, nbElem, indexHeaderParam;
        List<WSManager.DataSize> sizeDatas;

        // One friend record per element after the header.
        WSManager.GetHeaderListInfos(friendListData, out sizeDatas, out indexHeaderParam, out size, out nbElem);

        for (int i = 0; i < nbElem; i++)
        {
            foreach (KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize> data in m_dataFriend)
                sizeDatas.Add(data.Value);
        }

        object[] dataBS = WSBinaryString.ConvertByte(sizeDatas, friendListData);

        for (int i = 0; i < nbElem; i++)
        {
            // The stride is the DataFriendInfo member count, which must equal the 21 layout
            // entries. Record 1 then starts at 24.
            int index = 3 + (i * Enum.GetValues(typeof(WSConst.DataFriendInfo)).Length);
            PlayerModel pmFriend = new PlayerModel();
            pmFriend.id = (uint)(int)dataBS[index];
            pmFriend.status = ((char)dataBS[index + 1]);
            pmFriend.perfectManName = (string)dataBS[index + 3];
            pmFriend.InitLevel((int)dataBS[index + 4]);
            pmFriend.currentSkinColor = ((char)dataBS[index + 5]);
            pmFriend.currentEyes = (uint)(int)dataBS[index + 14];
            pmFriend.currentEyesColors = ((char)dataBS[index + 7]);
            pmFriend.currentMouth = (uint)(int)dataBS[index + 12];
            pmFriend.currentHairs = (uint)(int)dataBS[index + 10];
            pmFriend.currentBeard = (uint)(int)dataBS[index + 9];
            pmFriend.currentHairsColors = ((char)dataBS[index + 6]);
            // The head keys use the same offsets as ApplyDatasPlayer: 52 from 8, 54 from 13, and
            // 53 from 11.
            pmFriend.currentHead.Add(52, (uint)(int)dataBS[index + 8]);
            pmFriend.currentHead.Add(54, (uint)(int)dataBS[index + 13]);
            pmFriend.currentHead.Add(53, (uint)(int)dataBS[index + 11]);

            // Server friends start with no platform id and are full friends.
            // ApplyFidToPlateformData may relink them later.
            pmFriend.plateformType = PlayerModel.PlateformFromType.MPM;
            pmFriend.idPlateform = string.Empty;
            pmFriend.urlImage = string.Empty;
            pmFriend.isFullFriend = true;

            pmFriend.extraData1 = (string)dataBS[index + 19];
            pmFriend.extraData2 = (string)dataBS[index + 20];

            pmFriend.lastAddFriendWasteTime = (int)dataBS[index + 16];
            pmFriend.remainingFriendWaste = (char)dataBS[index + 17];
            pmFriend.lastTimeGift = (int)dataBS[index + 18];

            m_playerToFill.listFriend.Add(pmFriend);
            Log.Print("Add MPM with app friend " + pmFriend.GetFacebookDesc(), 4096);
        }
    }

    private void ApplyDataGasFriend(List<string> friendWithApp, List<string> friendWithoutApp)
    {
        // Friend with facebook
        foreach (string fid in friendWithApp)
        {
            
            // Platform friends who have the app: partial entries with no server data.
            PlayerModel pmFriend = new PlayerModel();
            pmFriend.plateformType = PlayerModel.PlateformFromType.FACEBOOK;
            pmFriend.idPlateform = fid;
            pmFriend.possessApp = true;

            pmFriend.isFullFriend = false;
            pmFriend.urlImage = string.Empty;
            // uint.MaxValue marks a missing server id. An int friend id compared with it never
            // matches, so the id lookup in ApplyFidToPlateformData never selects these entries.
            pmFriend.id = uint.MaxValue;

            m_playerToFill.listFriend.Add(pmFriend);
            Log.Print("Add FB with app friend " + pmFriend.GetFacebookDesc(), 4096);
        }

        foreach (string fid in friendWithoutApp)
        {
            PlayerModel pmFriend = new PlayerModel();
            pmFriend.plateformType = PlayerModel.PlateformFromType.FACEBOOK;
            pmFriend.idPlateform = fid;
            pmFriend.possessApp = false;
            pmFriend.isFullFriend = false;
            pmFriend.urlImage = string.Empty;
            pmFriend.id = uint.MaxValue;

            m_playerToFill.listFriend.Add(pmFriend);
            Log.Print("Add FB without app friend " + pmFriend.GetFacebookDesc(), 4096);
        }
    }

    private void ApplyFidToPlateformData(string fidToPlateform)
    {
        // Friend Data
        byte[] fidToPfData = WSManager.DecodeByte(fidToPlateform);
        int size, nbElem, indexHeaderParam;
        List<WSManager.DataSize> sizeDatas;

        WSManager.GetHeaderListInfos(fidToPfData, out sizeDatas, out indexHeaderParam, out size, out nbElem);

        // Each entry holds an INT server friend id, a CHAR platform type and a platform id string
        // of width 20.
        for (int i = 0; i < nbElem; i++)
        {
            sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.INT, 0));
            sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.CHAR, 0));
            sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.STRING, 20));
        }

        object[] dataBS = WSBinaryString.ConvertByte(sizeDatas, fidToPfData);

        for (int i = 0; i < nbElem; i++)
        {
            // The stride is a fixed 3, matching the three values appended per entry.
            int index = 3 + (i * 3);
            int friendId = (int)dataBS[index];
            PlayerModel.PlateformFromType typePlateform = (PlayerModel.PlateformFromType)((char)dataBS[index + 1]);
            string idPlateform = (string)dataBS[index + 2];

            // Only server friends already in the list can be relinked; a mapping for an unknown id
            // is ignored.
            PlayerModel tmpFriendWithPMId = m_playerToFill.listFriend.Find(obj => friendId == obj.id);

            if (tmpFriendWithPMId != null)
            {
                // Any entry with the same platform type and id, such as the partial platform
                // entry, is removed so the friend appears only once.
                var tmpfriendDuplicateFBid = m_playerToFill.listFriend.Find(obj => ((obj.plateformType == typePlateform) && (idPlateform == obj.idPlateform)));

                if (tmpfriendDuplicateFBid != null)
                {
                    Log.Print("Remove duplicate friend " + tmpfriendDuplicateFBid.GetFacebookDesc(), 4096);
                    m_playerToFill.listFriend.Remove(tmpfriendDuplicateFBid);
                }
                // The server friend keeps its data and takes over the platform identity.
                tmpFriendWithPMId.plateformType = typePlateform;
                tmpFriendWithPMId.idPlateform = idPlateform;

                Log.Print("Change MPM to facebook friend " + tmpFriendWithPMId.GetFacebookDesc(), 4096);
            }

        }
    }

    private void RemoveNotAppLinkFriend(List<string> friendWithoutApp)
    {
        foreach (string fbid in friendWithoutApp)
        {
            // Removes the first full friend linked to this platform id. Partial platform entries
            // are not full friends, so they are kept.
            PlayerModel friend = m_playerToFill.listFriend.Find(obj => obj.plateformType == PlayerModel.PlateformFromType.FACEBOOK && obj.idPlateform == fbid && obj.isFullFriend == true);
            if (friend != null)
            {
                Log.Print("Remove uninstall friend " + friend.GetFacebookDesc(), 4096);
                m_playerToFill.listFriend.Remove(friend);
            }
        }
    }

    private void ApplyDatasBox(string boxs)
    {
        // An entry is added to this table on every call, and the decode below does not use it.
        m_dataBoxList.Add(new KeyValuePair<WSConst.DataBox, WSManager.DataSize>(WSConst.DataBox.ID,
            new WSManager.DataSize(WSConst.DataType.INT, 0)));

        byte[] boxBytes = WSManager.DecodeByte(boxs);
        int size, nbElem, indexHeaderParam;
        List<WSManager.DataSize> sizeDatas;
        WSManager.GetHeaderListInfos(boxBytes, out sizeDatas, out indexHeaderParam, out size, out nbElem);
        // One INT box id per element after the header, read from position 3.
        for (int i = 0; i < nbElem; i++)
            sizeDatas.Add(new WSManager.DataSize(WSConst.DataType.INT, 0));
        object[] dataBS = new object[0];
        dataBS = WSBinaryString.ConvertByte(sizeDatas, boxBytes);
        int index = 3;
        for (int i = 0; i < nbElem; i++)
        {
            // Ids are appended to the grid's card-box list in list order.
            int id = (int)dataBS[index++];
            m_gridModel.ListCardBox.Add((uint)id);
        }
    }

}
