/*
 * Sets up and maintains the game scene: it creates the player's character and waits for its
 * animation data, starts the tutorial missions, adds rooms and elements to the grid, and spawns
 * random items on free tiles or along walls. Every spawning entry point (by type, id, model list
 * or wall) builds a list of candidate cells and a list of item models. Each then hands both to
 * SpawnItems, which checks each try with CanBeAdd and places it through AddElement. Most other
 * members forward to m_gridGame and return null, uint.MaxValue or false when there is no grid. The
 * rest update which room's walls stay visible under the cursor, play effect prefabs on elements
 * and store items in the wardrobe.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MelviFen.Unity;

using System.Linq;
using System;

/* This is called Main. It is a mighty Main! All around the main code rotates. You know it my friend! */
public partial class Main : MonoBehaviour
{
    /// <summary>
    /// Coroutine that runs three steps in order: create the character, build its model interface
    /// and update the HUD, then load the animation XML. A null player stops it before anything is
    /// created.
    /// </summary>
    public IEnumerator AddPerfectMan(PlayerModel _player)
    {
        Log.Print("AddPerfectMan");

        //
        // Check player params
        //
        if (_player == null)
        {
            yield break;
        }

        //
        // Create perfectman
        //
        yield return StartCoroutine(CreatePerfectMan(_player));

        // Tags whatever myPerfectMan holds once CreatePerfectMan has finished, so this line relies
        // on the creation coroutine having completed first.
        myPerfectMan.tag = "MyPerfectMan";

        //
        // Create interface
        //
        yield return StartCoroutine(myPerfectMan.CreateModelInterface());
        // The HUD is updated with m_player, not the _player argument, so both are expected to
        // refer to the same player here.
        if (m_hud != null)
        {
            m_hud.SetPlayer(m_player);
        }

        // The flag is reset before the loader starts, so the wait loop below ends only after
        // something sets it true again or the loader reports IsStoped; without the reset, a value
        // left over from an earlier load would skip the wait.
        m_pmAnimLoaded = false;
        // The loader component is added to this game object, and its parameters pass OnPmXmlLoaded
        // as the completion callback, with one extra argument set to true.
        WwwRes loaderPMAnimInformation = ObjectFactory.instance.GetXmlLoader("android/Anim_pm", true);
        ObjectLoader _pmAnimLoaderXml = gameObject.AddComponent<ObjectLoader>();
        _pmAnimLoaderXml.SetParams(loaderPMAnimInformation,
                    string.Empty,
                    typeof(string),
                    new CallBackLoad(OnPmXmlLoaded),
                    null,
                    new object[] { true });

        // wait the perfectman xml's to be loaded (or its loader to give up)
        while (!m_pmAnimLoaded && !_pmAnimLoaderXml.IsStoped)
        {
            // Waits one frame per pass, so the coroutine's caller resumes only after the XML has
            // loaded or the loader gave up.
            yield return null;
        }
    }


    /// <summary>
    /// Places the character at grid cell (7, 7) and then polls isLoaded once per frame; the
    /// coroutine completes only when the character reports it is loaded, and a null model ends it
    /// at once.
    /// </summary>
    public IEnumerator CreatePerfectMan(PlayerModel _playerModel)
    {
        Log.Print("CreatePerfectMan");
        if (_playerModel == null)
        {
            yield break;
        }
        Character l_perfectMan = CreatePerfectManOnScene(_playerModel, 7, 7);
        while (!l_perfectMan.isLoaded)
        {
            yield return null;
        }
    }

    public void StartTutorial()
    {
        // Clears current missions and popups first, so the tutorial missions added below start
        // from an empty mission list.
        MissionsManager.Instance.RemoveAllMissions(false);
        PopupManager.instance.CloseAllPopup();

        // Each intro HUD config is removed and its field nulled, so a later call does not try to
        // remove the same config again.
        GUIManager.Instance.RemoveGuiElemConfig(m_introGuiConfigHUDHeader);
        m_introGuiConfigHUDHeader = null;

        GUIManager.Instance.RemoveGuiElemConfig(m_introGuiConfigHUDFooter);
        m_introGuiConfigHUDFooter = null;

        // if men in grey, don't start with mission all-girls-leave
        if (IsMenInGrey())
        {
            // Exactly one mission is added on this branch, while the other branch adds every id in
            // listMissionsStartTuto in list order.
            MissionsManager.Instance.AddMission((uint)gdModel.missionAfterMenInGrey);
        }
        else
        {
            foreach (int idMis in gdModel.listMissionsStartTuto)
            {
                MissionsManager.Instance.AddMission((uint)idMis);
            }
        }

        // pm is hidden on start of SP
        m_player.perfectMan.SetVisible(false);
    }

    /// <summary>
    /// Creates the character element at the given grid cell under the game scene parent and
    /// registers it on the grid through AddElement, which also takes its model out of storage if it
    /// was stored.
    /// </summary>
    public Character CreatePerfectManOnScene(PlayerModel _player, uint _posX, uint _posY)
    {
        Character l_perfectMan = ObjectFactory.instance.CreateCharacterElement(_player, new Vector2(_posX, _posY), m_parentGameScene) as Character;
        AddElement(l_perfectMan);
        return l_perfectMan;
    }

    public void SetPerfectManName(string _choose)
    {
        m_player.perfectManName = _choose;
    }

    public void AddRoom(RoomInformation _r)
    {
        // Walls are recreated after every single room is added, and FirstRender is set so the
        // renderer treats its next pass as a first render.
        m_gridGame.AddRoom(_r);
        m_gridGame.CreateWalls();
        m_rendererBehaviour.FirstRender = true;
    }

    /// <summary>
    /// Wraps the values in a RoomInformation, with the fixed value 385 for its four trailing
    /// arguments, and goes through the other overload so walls and rendering update the same way.
    /// </summary>
    public void AddRoom(uint id, ItemModel roomModel, uint sizeX, uint sizeY, Vector2 pos, Room.RoomStatus status, double timeLeft, double lastCheck, uint idFloor)
    {
        RoomInformation info = new RoomInformation(id, roomModel, sizeX, sizeY, pos, status, timeLeft, lastCheck, idFloor, 385, 385, 385, 385);
        AddRoom(info);
    }

    public void AddOutside(Element _element)
    {
        // Without an outside area the element is silently not added anywhere.
        if (m_outside != null)
            m_outside.addElement(_element);
    }

    public void RemoveOutside(Element _element)
    {
        if (m_outside != null)
            m_outside.RemoveElement(_element);
    }

    /// <summary>
    /// Takes an element's model out of player storage before it goes on the grid: a model found in
    /// the cave furniture list is removed and marked as not stocked. Fridge removal runs for every
    /// element, whether or not it came from the fridge.
    /// </summary>
    public void AddElement(Element _element)
    {
        if (m_player.FurnituresCave.Contains(_element.ElemModel))
        {
            m_player.FurnituresCave.Remove(_element.ElemModel);
            _element.ElemModel.SetStocked(false, false);
        }
        // the same for a food taken out of the fridge (its popup's Use/Eat) and put in the room
        m_player.RemoveItemFromFridge(_element.ElemModel);

        m_gridGame.AddElement(_element);
    }

    /// <summary>
    /// Returns null when the model does not fit at that cell in that orientation; otherwise the
    /// created element is already registered on the grid.
    /// </summary>
    public Element AddItemModel(ItemModel model, string state, Vector2 position, bool setID = true)
    {
        Element newElem = null;

        if (CanBeAdd(model, state, position))
        {
            newElem = ObjectFactory.instance.createObject(model, position, state, m_parentGameScene, setID);
            
            AddElement(newElem);
        }

        return newElem;
    }

    /// <summary>
    /// Checks every cell an item would cover, starting at position, and accepts only when all of
    /// them exist, all lie in the room of the anchor cell, and each is free for the item's kind.
    /// For "front2" and "back2" the x extent is zoneheight and the y extent zonewidth; every other
    /// state swaps them. Example: zoneheight 2, zonewidth 1 in "front1" covers offsets (0,0) and
    /// (0,1), while in "front2" it covers (0,0) and (1,0). Sizes of zero count as one cell.
    /// </summary>
    public bool CanBeAdd(ItemModel item, string state, Vector2 position)
    {
        uint _zoneheight;
        uint _zonewidth;
        bool canBeAdd = true;
        if (state == "front2" || state == "back2")
        {
            _zoneheight = (uint)Mathf.Max(1, item.zoneheight);
            _zonewidth = (uint)Mathf.Max(1, item.zonewidth);
        }
        else
        {
            _zoneheight = (uint)Mathf.Max(1, item.zonewidth);
            _zonewidth = (uint)Mathf.Max(1, item.zoneheight);
        }
        Quarter qtile;
        bool isFree;

        // With no room at the anchor, canBeAdd is already false, so the loops below never run and
        // never read r.
        Room r = m_gridGame.GetRoomFromGridPosition(position);
        if (r == null)
        {
            canBeAdd = false;
        }

        uint i = 0;
        uint j = 0;

        // Both loop conditions test canBeAdd, so the scan stops at the first occupied or invalid
        // cell.
        for (; canBeAdd && i < _zoneheight; i++)
        {
            j = 0;
            for (; canBeAdd && j < _zonewidth; j++)
            {
                qtile = getQuarterAt(position + new Vector2(i, j));
                if (qtile != null)
                {
                    // Tests run in a fixed priority: a cell of another room always fails, animals
                    // need only the same room, and otherwise the first matching flag among
                    // wallObject, wallDecoration and posableOnGround picks which free flag of the
                    // cell applies.
                    if (r.id != qtile.roomId)
                    {
                        isFree = false;
                    }
                    else if (item.itemTypeId == (uint)ItemModel.ItemType.ANIMALS)
                    {
                        isFree = true;
                    }
                    else if (item.wallObject)
                    {
                        isFree = qtile.wallObjectFree;
                    }
                    else if (item.wallDecoration)
                    {
                        isFree = qtile.WallDecorationObjectFree;
                    }
                    else if (item.posableOnGround)
                    {
                        isFree = qtile.GroundDecoObjectFree;
                    }
                    else
                    {
                        isFree = qtile.NormalObjectFree;
                    }
                    canBeAdd &= isFree;
                }
                else
                {
                    // A cell outside the grid (no quarter) rejects the whole placement.
                    canBeAdd = false;
                }
            }
        }
        return canBeAdd;
    }

    public void RemoveAllCardboards()
    {
        // Iterates over a copy because each RemoveCardBoard call below removes an id from the
        // grid's cardboard list.
        List<uint> listCardboardIds = new List<uint>(m_gridGame.GetCardboardList());
        foreach (uint cardBoardId in listCardboardIds)
        {
            m_gridGame.RemoveCardBoard(cardBoardId);

            // An id whose element is not found is still removed from the cardboard list; it just
            // gets no state change and no log entry.
            var cardBoard = Instance.FindElementInGridByElemModelId(cardBoardId);

            if (cardBoard != null)
            {
                cardBoard.StateElem = ElementModel.ElemState.NORMAL;
                UnboxItemLog log = new UnboxItemLog(cardBoard.ElemModel.id, 0);
                ActionLoggerManager.instance.AddAction(log);
            }
        }
    }

    /// <summary>
    /// Opens a cardboard box on click. Only elements in the CARDBOARD_BOX state react, and only
    /// when the trigger manager accepts the press. The box then leaves the grid's cardboard list,
    /// returns to NORMAL, reports the CLICK_CARDBOARD objective to missions and logs the unboxing
    /// together with the objectives it affected.
    /// </summary>
    public void ClickCardboardBox(Element cardboardClicked)
    {
        if (cardboardClicked.StateElem == ElementModel.ElemState.CARDBOARD_BOX)
        {
            // do not continue if animation is playing (click on cardboard is locked), and check that the cardboard stays open after player release mouse over it
            if (TriggerManager.instance.OnPressed(cardboardClicked.gameObject) != TriggerManagerConst.CallBackReturn.FAILED)
            {
                // Remove the id from the cardboardList!!
                m_gridGame.RemoveCardBoard(cardboardClicked.id);
                cardboardClicked.StateElem = ElementModel.ElemState.NORMAL;

                List<MissionsManager.ObjectiveInfo> _listObjects = MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.CLICK_CARDBOARD, cardboardClicked.ElemModel);
                UnboxItemLog log = new UnboxItemLog(cardboardClicked.ElemModel.id, 0);
                log.AddObjectivesInfoList(_listObjects);
                ActionLoggerManager.instance.AddAction(log);

            }
        }
    }

    /// <summary>
    /// Wall-type items ignore distanceMax and prioritizeVisibility and are spread over the walls of
    /// the room containing pos; all other types are searched around pos within distanceMax.
    /// </summary>
    public List<ElementModel> SpawnItemsType(ItemModel.ItemType type, uint count, Vector2 pos, uint distanceMax, bool prioritizeVisibility = false)
    {
        if (type == ItemModel.ItemType.WALL_OBJECT_TYPE || type == ItemModel.ItemType.WALL_DECORATION || type == ItemModel.ItemType.WASTE_WALL)
        {
            Room r = m_gridGame.GetRoomFromGridPosition(pos);
            // If pos is in no room, r is null and the wall spawner finds no candidate cells, so an
            // empty list comes back.
            return SpawnItemsOnWallInRoom(r, type, count);
        }

        List<ItemModel.ItemType> itemTypeList = new List<ItemModel.ItemType>();
        itemTypeList.Add(type);
        return SpawnItemsTypes(itemTypeList, count, pos, distanceMax, prioritizeVisibility);
    }

    /// <summary>
    /// Collects wall cells of the room where the first model of the type fits, then spawns among
    /// them. Every wall section is scanned between its ends: for start.y 0 and end.y 6 the loop
    /// tries y 1 to 4. Vertical walls tag cells with orientation index 0 and are tested as
    /// "front1"; horizontal walls use index 1 and "front2".
    /// </summary>
    public List<ElementModel> SpawnItemsOnWallInRoom(Room room, ItemModel.ItemType type, uint count)
    {
        List<ItemModel> itemsTypeTowall = new List<ItemModel>();
        // The extra true argument changes which models GetItemModelType returns; all fit checks
        // below use only the first model of the result.
        itemsTypeTowall.AddRange(ItemModel.GetItemModelType((uint)type, true));

        List<Vector3> possibleSpawn = new List<Vector3>();

        Vector2 pos;
        pos = new Vector2();

        // An empty model list, a missing room or a room with zero size leaves no candidates, and
        // SpawnItems then returns an empty list.
        if (itemsTypeTowall.Count > 0 && room != null && room.sizeX != 0 && room.sizeY != 0)
        {
            foreach (WallSection w in room.listWallSections)
            {
                Vector2 start = w.StartPosWall;
                Vector2 end = w.EndPosWall;

                // mur vertical
                if (start.x == end.x)
                {
                    int wallMin = (int)Math.Min(start.y, end.y) + 1;
                    int wallMax = (int)Math.Max(start.y, end.y) - 1;

                    for (float i = wallMin; i < wallMax; i++)
                    {
                        pos.x = start.x;
                        pos.y = i;

                        if (CanBeAdd(itemsTypeTowall[0], "front1", pos))
                        {
                            possibleSpawn.Add(new Vector3(pos.x, pos.y, 0));
                        }
                    }
                }
                else // mur horizontal
                {
                    int wallMin = (int)Math.Min(start.x, end.x) + 1;
                    int wallMax = (int)Math.Max(start.x, end.x) - 1;

                    for (float i = wallMin; i < wallMax; i++)
                    {
                        pos.x = i;
                        pos.y = start.y;
                        if (CanBeAdd(itemsTypeTowall[0], "front2", pos))
                        {
                            possibleSpawn.Add(new Vector3(pos.x, pos.y, 1));
                        }
                    }
                }
            }
        }

        return SpawnItems(itemsTypeTowall, count, possibleSpawn, false);
    }

    /// <summary>
    /// Converts the enum types to ints so the int-list overload does the work.
    /// </summary>
    public List<ElementModel> SpawnItemsTypes(List<ItemModel.ItemType> _typeList, uint _count, int _elemUnderSpacing = 0)
    {
        List<int> typeIdList = new List<int>();
        if (_typeList != null)
        {
            foreach (ItemModel.ItemType type in _typeList)
            {
                typeIdList.Add((int)type);
            }
        }

        return SpawnItemsTypes(typeIdList, _count, _elemUnderSpacing);
    }

    /// <summary>
    /// Spawns over every tile of every complete room, ignoring any anchor position. It returns null
    /// when count is zero or the types give no models, unlike SpawnItems, which returns an empty
    /// list. Example: a room at (2, 3) of size 4 by 5 yields x from 2 to 5 and y from 3 to 7.
    /// </summary>
    public List<ElementModel> SpawnItemsTypes(List<int> _typeList, uint _count, int _elemUnderSpacing = 0)
    {
        List<ItemModel> itemModelList = new List<ItemModel>();
        if (_typeList != null)
        {
            foreach (int type in _typeList)
            {
                itemModelList.AddRange(ItemModel.GetItemModelType(type));
            }
        }

        if (_count == 0 || itemModelList.Count == 0)
        {
            return null;
        }

        List<Vector2> possibleSpawn = new List<Vector2>();

        if (grid != null)
        {
            Vector2 tryVector;

            // all valid rooms. Normal mode should not have uncompleted rooms
            foreach (Room room in grid.listRooms)
            {
                if (room != null && room.Status == Room.RoomStatus.COMPLETE && room.sizeX != 0 && room.sizeY != 0)
                {
                    int xMin = (int)room.position.x;
                    int xMax = (int)(room.position.x + room.sizeX - 1);
                    int yMin = (int)room.position.y;
                    int yMax = (int)(room.position.y + room.sizeY - 1);
                    for (int x = xMin; x <= xMax; x++)
                    {
                        for (int y = yMin; y <= yMax; y++)
                        {
                            // Try to not put the items on the wall
                            tryVector = new Vector2(x, y);
                            bool canSpawn = true;

                            // With spacing 2, tile (3, 4) is rejected if quarter (4, 5) or (5, 6)
                            // holds any element, which keeps the diagonal cells toward +x+y empty.
                            // A spacing of zero accepts every tile.
                            if (_elemUnderSpacing > 0)
                            {
                                for (int spacingShift = 1; spacingShift <= _elemUnderSpacing; spacingShift++)
                                {
                                    Vector2 posShifted = tryVector;
                                    posShifted.x += spacingShift;
                                    posShifted.y += spacingShift;

                                    Quarter quarter = grid.GetQuarterAt(posShifted);
                                    if (quarter != null && quarter.ListElementOnQuarter != null && quarter.ListElementOnQuarter.Count > 0)
                                    {
                                        canSpawn = false;
                                        break;
                                    }
                                }
                            }

                            if (canSpawn == true)
                            {
                                possibleSpawn.Add(tryVector);
                            }
                        }
                    }
                }
            }
        }

        return SpawnItems(itemModelList, _count, possibleSpawn, false);
    }

    /// <summary>
    /// Ids with no known model are skipped; if none are left, SpawnItemsModels returns null.
    /// </summary>
    public List<ElementModel> SpawnItemsID(List<uint> itemIDList, uint count, Vector2 pos, uint distanceMax)
    {
        List<ItemModel> itemModelList = new List<ItemModel>();
        if (itemIDList != null)
        {
            foreach (uint itemID in itemIDList)
            {
                ItemModel model = ItemModel.GetItemModel(itemID);
                if (model != null)
                {
                    itemModelList.Add(model);
                }
            }
        }

        return SpawnItemsModels(itemModelList, count, pos, distanceMax);
    }

    public List<ElementModel> SpawnItemsTypes(List<ItemModel.ItemType> typeList, uint count, Vector2 pos, uint distanceMax, bool prioritizeVisibility = false)
    {
        List<ItemModel> itemModelList = new List<ItemModel>();
        if (typeList != null)
        {
            foreach (ItemModel.ItemType type in typeList)
            {
                itemModelList.AddRange(ItemModel.GetItemModelType((uint)type));
            }
        }

        return SpawnItemsModels(itemModelList, count, pos, distanceMax, prioritizeVisibility);
    }

    /// <summary>
    /// Builds a square of candidate cells centred on pos: distanceMax 2 around (10, 10) gives the
    /// 25 cells from (8, 8) to (12, 12). When pos lies in a room, cells outside that room are
    /// dropped; otherwise all are kept. A distanceMax of zero tries only pos itself. Returns null
    /// for an empty model list or a zero count.
    /// </summary>
    public List<ElementModel> SpawnItemsModels(List<ItemModel> itemList, uint count, Vector2 pos, uint distanceMax, bool prioritizeVisibility = false)
    {
        if (itemList == null || itemList.Count == 0 || count == 0)
        {
            return null;
        }

        Room room = null;
        Quarter quarterPos = getQuarterAt(pos);
        if (quarterPos != null)
        {
            uint roomId = quarterPos.roomId;
            room = GetRoom(roomId);
        }

        List<Vector2> possibleSpawn = new List<Vector2>();
        if (distanceMax == 0)
        {
            possibleSpawn.Add(pos);
        }
        else
        {
            for (int x = -(int)distanceMax; x <= (int)distanceMax; x++)
            {
                for (int y = -(int)distanceMax; y <= (int)distanceMax; y++)
                {
                    bool canSpawn = true;

                    Vector2 tryVector = new Vector2(pos.x + x, pos.y + y);

                    if (room != null && !room.contain(tryVector))
                    {
                        canSpawn = false;
                    }

                    if (canSpawn)
                    {
                        possibleSpawn.Add(new Vector2(pos.x + x, pos.y + y));
                    }
                }
            }
        }

        return SpawnItems(itemList, count, possibleSpawn, prioritizeVisibility);
    }

    /// <summary>
    /// Tags every position with orientation 4, which SpawnItems reads as any orientation allowed.
    /// </summary>
    public List<ElementModel> SpawnItems(List<ItemModel> itemList, uint count, List<Vector2> positionList, bool prioritizeVisibility = false)
    {
        List<Vector3> orientationList = new List<Vector3>(positionList.Count);
        foreach (Vector2 pos in positionList)
        {
            orientationList.Add(new Vector3(pos.x, pos.y, 4));
        }
        return SpawnItems(itemList, count, orientationList, prioritizeVisibility);
    }

    /// <summary>
    /// Places up to count items. The item is chosen at random from itemList, which is the caller's
    /// list and is changed here. Each chosen model is taken out of itemList, and once placed it
    /// goes to usedList. When itemList runs out, the used models are put back so models repeat only
    /// after each placed one has had a turn. A model that never fits is not put back. Every tried
    /// position is removed whether or not placement succeeds, so each cell is tried once. The
    /// result may hold fewer than count models.
    /// </summary>
    public List<ElementModel> SpawnItems(List<ItemModel> itemList, uint count, List<Vector3> positionListOrientation, bool prioritizeVisibility = false)
    {
        List<ElementModel> elements = new List<ElementModel>();
        if (itemList == null || itemList.Count == 0 || count == 0 || positionListOrientation == null || positionListOrientation.Count == 0)
        {
            return elements;
        }

        const int BIG_VALUE = int.MaxValue;

        List<ItemModel> usedList = new List<ItemModel>(itemList.Count);
        while (count > 0 && positionListOrientation.Count != 0)
        {
            if (itemList.Count == 0)
            {
                // Nothing placed in the last round means no model can be placed any more, so the
                // loop returns what it has.
                if (usedList.Count == 0)
                {
                    return elements;
                }

                foreach (ItemModel item in usedList)
                {
                    itemList.Add(item);
                }

                usedList.Clear();
            }

            int indexItem = UnityEngine.Random.Range(0, itemList.Count);
            ItemModel itemModel = itemList[indexItem];
            itemList.RemoveAt(indexItem);
            int currentMinDist = BIG_VALUE;

            // currentMinDist is reset to int.MaxValue for each chosen model just above, so this
            // condition holds for any model size.
            if (currentMinDist >= itemModel.zoneheight && currentMinDist >= itemModel.zonewidth)
            {
                bool placed = false;

                while (!placed && positionListOrientation.Count != 0)
                {
                    int indexLoc = UnityEngine.Random.Range(0, positionListOrientation.Count);
                    Vector3 cell = positionListOrientation[indexLoc];
                    List<string> orientState = new List<string>();

                    // Square items need a single orientation, random when the cell allows any (z
                    // 4). Non-square items with z 4 try every state in random order. Cells with a
                    // fixed z use Const.ORIENTATION_STATES at that index.
                    if (itemModel.zoneheight == itemModel.zonewidth)
                    {
                        if (cell.z == 4)
                        {
                            int indexOriState = UnityEngine.Random.Range(0, Const.ORIENTATION_STATES.Length);
                            orientState.Add(Const.ORIENTATION_STATES[indexOriState]);
                        }
                        else
                        {
                            orientState.Add(Const.ORIENTATION_STATES[(int)cell.z]);
                        }
                    }
                    else
                    {
                        if (cell.z == 4)
                        {
                            foreach (string state in Const.ORIENTATION_STATES)
                            {
                                orientState.Add(state);
                            }
                        }
                        else
                        {
                            orientState.Add(Const.ORIENTATION_STATES[(int)cell.z]);
                        }
                    }

                    while (!placed && orientState.Count != 0)
                    {
                        int indexOri = UnityEngine.Random.Range(0, orientState.Count);
                        string ori = orientState[indexOri];
                        orientState.RemoveAt(indexOri);
                        Vector2 posVect = new Vector2(cell.x, cell.y);
                        if (CanBeAdd(itemModel, ori, posVect))
                        {
                            ElementModel element;
                            // In a friend's place the model gets the constructor that takes an
                            // explicit first argument of 0; otherwise the other constructor is
                            // used.
                            if (IsFriendPlace)
                            {
                                element = new ElementModel(0, itemModel, posVect, ori, 0);
                            }
                            else
                            {
                                element = new ElementModel(itemModel, posVect, ori, 0);
                            }

                            // The object is created with its final argument false, and AddElement
                            // then registers it and takes its model out of storage.
                            Element newElement = ObjectFactory.instance.createObject(element, parentGameScene, false);
                                
                            AddElement(newElement);

                            placed = true;
                            elements.Add(newElement.ElemModel);
                        }
                        else
                        {
                            placed = false;
                        }
                    }

                    // The cell is consumed even when placement succeeded, so two spawned items
                    // never start on the same cell.
                    positionListOrientation.RemoveAt(indexLoc);

                    if (!placed)
                    {
                        // Once no cells are left and this model could not be placed, nothing else
                        // can be placed either, so the partial result is returned.
                        if ((itemModel.zoneheight <= 1 && itemModel.zonewidth <= 1) || (itemModel.zoneheight >= currentMinDist && itemModel.zonewidth >= currentMinDist))
                        {
                            if (positionListOrientation.Count == 0)
                            {
                                return elements;
                            }
                        }
                    }

                    if (placed)
                    {
                        usedList.Add(itemModel);
                        --count;
                    }
                    else
                    {
                        int maxZoneSize = (int)Mathf.Max((float)itemModel.zoneheight, (float)itemModel.zonewidth);
                        currentMinDist = Mathf.Min(maxZoneSize, currentMinDist);
                    }
                }
            }
        }

        return elements;
    }

    /// <summary>
    /// Lookups from here on return null when there is no grid instead of throwing.
    /// </summary>
    public Element FindElementInGridByElemModelId(uint itemId)
    {
        if (m_gridGame != null)
        {
            return m_gridGame.FindElementByElemModelId(itemId);
        }
        return null;
    }
    public Element FindElementOnGridByItemId(uint itemId)
    {
        if (m_gridGame != null)
        {
            return m_gridGame.FindElementByItemId(itemId);
        }

        return null;
    }

    public List<Element> FindElementListOnGridByItemId(uint itemId)
    {
        if (m_gridGame != null)
        {
            return m_gridGame.FindElementListByItemId(itemId);
        }

        return null;
    }

    public List<Element> FindElementListByItemType(uint itemType, OnFindElementFilter cbFilter = null)
    {
        if (m_gridGame != null)
        {
            return m_gridGame.GetElementTypeList(itemType, cbFilter);
        }
        return null;
    }

    public List<Element> FindElementListByItemType(List<uint> itemTypeList, OnFindElementFilter cbFilter = null)
    {
        if (m_gridGame != null)
        {
            return m_gridGame.GetElementTypeList(itemTypeList, cbFilter);
        }
        return null;
    }

    public List<Element> FindElementListByItemType(List<int> itemTypeList, OnFindElementFilter cbFilter = null)
    {
        if (m_gridGame != null)
        {
            return m_gridGame.GetElementTypeList(itemTypeList, cbFilter);
        }
        return null;
    }

    public List<Element> FindElementListByItemType<T>(OnFindElementFilter _cbFilter = null)
    {
        if (m_gridGame != null)
        {
            return m_gridGame.GetElementTypeList<T>(_cbFilter);
        }
        return null;
    }

    /// <summary>
    /// Gathers the elements on each quarter in a square of side 2*distance+1 around pos. Each
    /// element is added once, even when it covers several quarters, and objects standing on a newly
    /// found element are added right after it without that duplicate check. A negative distance
    /// gives an empty list.
    /// </summary>
    public List<Element> FindElementsArround(Vector2 pos, int distance)
    {
        List<Element> r = new List<Element>();
        for (int x = -distance; x <= distance; x++)
        {
            for (int y = -distance; y <= distance; y++)
            {
                Vector2 v = new Vector2(pos.x + x, pos.y + y);
                Quarter q = getQuarterAt(v);
                if (q != null && q.ListElementOnQuarter != null)
                {
                    foreach(Element e in q.ListElementOnQuarter)
                    {
                        if (!r.Contains(e))
                        {
                            r.Add(e);
                            if(e.hasObjectOn())
                            {
                                List<StandardObject> l = e.ListObjectOn();
                                if (l != null)
                                {
                                    foreach(StandardObject o in l)
                                    {
                                        r.Add(o);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return r;
    }

    public bool HasMoreThanOne(ItemModel model)
    {
        return m_gridGame.HasMoreThanOne(model);
    }
    
    public Grid grid
    {
        get { return m_gridGame; }
    }
    
    public void DebugGrid(bool _enable)
    {
        // The flag is stored even when there is no grid yet, so IsDebugGridEnable reports the
        // requested state either way.
        m_isDebugGridEnable = _enable;
        if (m_gridGame != null)
        {
            m_gridGame.DebugEnable(_enable);
        }

    }

    public bool IsDebugGridEnable()
    {
        return m_isDebugGridEnable;
    }

    /// <summary>
    /// Outside objects go to the outside area when it exists; with no outside area they fall
    /// through to the grid removal.
    /// </summary>
    public void RemoveElement(Element element)
    {
        if (m_outside != null && element is OutsideObject)
        {
            m_outside.RemoveElement(element);
        }
        else if (m_gridGame != null)
        {
            m_gridGame.RemoveElement(element);
        }
    }

    public void ChangeGround(Vector3 point, ElementModel model)
    {
        m_gridGame.ChangeGround(point, model);
    }

    public bool CheckNextRoom(ItemModel roomModel, Vector2 roomPosition)
    {
        bool check = false;

        if (m_gridGame != null)
            check = m_gridGame.CheckNextRoom(roomModel, roomPosition);

        return check;
    }
    public Quarter[,] listQuarter
    {
        get
        {
            // Logs an error and returns null instead of throwing when the grid is not there.
            if (m_gridGame == null)
            {
                Debug.LogError("Grid is null in Main");
                return null;
            }
            return m_gridGame.listQuarter;
        }
    }

    public uint SizeX 
    {
        get { return m_gridGame.sizeX; }    
    }

    public uint SizeY
    {
        get { return m_gridGame.sizeY; }
    }

    /// <summary>
    /// Chooses the rooms whose walls stay visible and passes them to HideWallsForRooms. It returns
    /// early in decor mode, or when there is no grid but a camera is present. While a wall object
    /// is being bought, or the wall picker is active in edition mode, it passes null and forgets
    /// the room under the cursor. Otherwise it adds the room under the cursor, the selected
    /// element's room and the character's room; these can repeat in the list.
    /// </summary>
    public void UpdateWallsVisibility()
    {
            if ((grid == null && mainCamera != null) || IsDecorMode == true)
            {
                return;
            }

            List<Room> rooms = null;
            //on selectionne la piece du mur ou on veut acheter une porte ou fenetre
            if ((m_elemModelCurrentlyBuying != null && m_elemModelCurrentlyBuying.itemModel.itemTypeId == (uint)ItemModel.ItemType.WALL_OBJECT_TYPE)
                || (m_picking != null && m_picking.currentStateID == PickingContext.PickingState.WALL_PICKER && m_picking.EditionMode == true ))
            {
                rooms = null;
                m_roomOnCursor = null;
            }
            else
            {
                rooms = new List<Room>();

                // Find the selected room
                Vector3 worldPos = mainCamera.ScreenToWorldPoint(cursor.GetScreenPosition());
                Vector2 cursorPosition = Utils.getGroundPositionFromWorldPosition(worldPos);

                bool needtoUpdateRoom = true;
                //si le curseur est dans la piece manuellemet selectionnee alors on ne recalcule pas la piece
                if (m_roomOnCursor != null)
                {
                    // The stored room's bounds are widened by 6 on the min sides, and the cursor
                    // must also fall between the room's projected corners in world x. While both
                    // hold, the room is kept and not looked up again, so the selection does not
                    // flicker at borders.
                    float xRoomMin = m_roomOnCursor.position.x - 6f;
                    float xRoomMax = m_roomOnCursor.position.x + m_roomOnCursor.sizeX;
                    float yRoomMin = m_roomOnCursor.position.y - 6f;
                    float yRoomMax = m_roomOnCursor.position.y + m_roomOnCursor.sizeY;

                    if (cursorPosition.x >= xRoomMin && cursorPosition.y >= yRoomMin && cursorPosition.x < xRoomMax && cursorPosition.y < yRoomMax)
                    {
                        Vector2 vect_min = (Vector2)Utils.getWorldPositionFromQuarter(new Vector2(xRoomMax, m_roomOnCursor.position.y));
                        Vector2 vect_max = (Vector2)Utils.getWorldPositionFromQuarter(new Vector2(m_roomOnCursor.position.x, yRoomMax));
                        if (worldPos.x <= vect_min.x && worldPos.x >= vect_max.x)
                        {
                            needtoUpdateRoom = false;
                        }
                    }

                }

                if (needtoUpdateRoom)
                {
                    // The lookup first tries the cell 6 further along both axes and falls back to
                    // the cursor's own cell when that gives no room.
                    Vector2 pos = new Vector2(cursorPosition.x + 6f, cursorPosition.y + 6f);
                    Room room = grid.GetRoom(pos);
                    if (room == null)
                    {
                        room = grid.GetRoom(cursorPosition);
                    }

                    m_roomOnCursor = room;
                }

                if (m_roomOnCursor != null)
                {
                    rooms.Add(m_roomOnCursor);
                }

                // On force l'affichage de la piece selectionnee pour afficher le mur de l'element selectionne
                if (cursor.elemSelected != null)
                {
                    Room r = grid.GetRoom(cursor.elemSelected.roomId);
                    if (r != null)
                    {
                        rooms.Add(r);
                    }
                }

                if (myPerfectMan != null)
                {
                    Room roomOfPM = grid.GetRoom(myPerfectMan.position);
                    if (roomOfPM != null)
                    {
                        rooms.Add(roomOfPM);
                    }
                }

            }

            m_gridGame.HideWallsForRooms(rooms);
    }

    public void updateWallsTextures()
    {
        m_gridGame.UpdateWallTextures();
    }

    public void createOutside()
    {
    }

    public Tile getTileFromWorldPosition(Vector3 vector)
    {
        if (m_gridGame == null)
        {
            return null;
        }
        return m_gridGame.GetTileFromWorldPosition(vector);
    }

    public Quarter getQuarterFromWorldPosition(Vector3 vector)
    {
        if (m_gridGame == null)
        {
            return null;
        }
        return m_gridGame.GetQuarterFromWorldPosition(vector);
    }

    public Quarter getQuarterAt(Vector2 pos)
    {
        if (m_gridGame == null)
        {
            return null;
        }
        return m_gridGame.GetQuarterAt(pos);
    }

    /// <summary>
    /// uint.MaxValue stands for no room here, the same value getRoomsFinishedCount skips as a room
    /// id.
    /// </summary>
    public uint GetRoomId(Vector2 pos)
    {
        if (m_gridGame == null)
        {
            return uint.MaxValue;
        }
        return m_gridGame.GetRoomId(pos);
    }

    public uint GridSizeX
    {
        get { return m_gridGame.sizeX; }
    }

    public uint GridSizeY
    {
        get { return m_gridGame.sizeY; }
    }

    public Room GetRoom(uint roomId)
    {
        if (m_gridGame == null)
        {
            return null;
        }
        return m_gridGame.GetRoom(roomId);
    }

    public Room GetRoomFromGridPosition(Vector2 gridPosition)
    {
        if (m_gridGame != null)
        {
            return m_gridGame.GetRoomFromGridPosition(gridPosition);
        }
        return null;
    }

    public GroundPlane GetGroundPlane(uint roomId)
    {
        if (m_gridGame == null)
        {
            return null;
        }
        return m_gridGame.GetRoomGround(roomId);
    }

    /// <summary>
    /// Finds the Element whose own game object is the given one. The room is found from the world
    /// position of the nearest ancestor holding a UMovieClip, and the element is then looked for in
    /// that room's list. It returns null when no such ancestor exists, when no room lies at that
    /// position, or when no element there matches.
    /// </summary>
    public Element GetRelatedObject(GameObject gameObject)
    {
        // go up in parent to find the MC game object who has "position" variable initialized.
        Transform parent = gameObject.transform.parent;
        // This climbs to the nearest ancestor with a UMovieClip. With none, parent ends as null
        // and no element is related.
        for (; parent != null; parent = parent.parent)
        {
            if (parent.GetComponent<UMovieClip>() != null)
            {
                break;
            }
        }
        if (parent == null)
        {
            return null;
        }

        Debug.Log("parent found : " + parent.name);
        Room room = m_gridGame.GetRoomFromWorldPosition(parent.position);
        if (room == null)
        {
            return null;
        }
        foreach (Element elem in room.listElements)
        {
            if (elem.gameObject == gameObject)
            {
                return elem;
            }
        }
        return null;
    }

    public void InvalidateRoom(uint roomId)
    {
        if (m_gridGame != null)
        {
            m_gridGame.InvalidateRoom(roomId);
        }
    }

    /// <summary>
    /// Counts rooms whose isFinished is true, skipping any room with id uint.MaxValue; with no grid
    /// the count is zero.
    /// </summary>
    public uint getRoomsFinishedCount()
    {
        uint nb = 0;
        if (m_gridGame != null)
        {
            foreach (Room r in m_gridGame.listRooms)
            {
                if (r.id != uint.MaxValue && r.isFinished())
                {
                    nb++;
                }
            }
        }
        return nb;
    }

    //EditionMode
    public void SetEditionMode(bool mode)
    {
        // The mode is assigned only when it changes, so setting the same value twice reaches the
        // setter once.
        if (m_picking.EditionMode != mode)
            m_picking.EditionMode = mode;
    }

    public bool GetEditionMode()
    {
        return m_picking.EditionMode;
    }

    public void PlayPopFX(Element elem)
    {
        PlayFxOnElem("FX/FX_FX_GEN_mc_burst_small", elem);
    }

    /// <summary>
    /// Plays an effect prefab loaded from Resources under "Models/960x640/" on an element. It
    /// returns false for a null element, an empty name, a missing prefab or a prefab without an
    /// Animation component, which is destroyed at once. The effect is parented like the element,
    /// copies its layer and sits one unit lower in z plus the offsets. A one-shot effect is
    /// destroyed after its longest animation; a looping one is left running and is not destroyed
    /// here.
    /// </summary>
    public bool PlayFxOnElem(string name, Element elem, float offsetx = 0, float offsety = 0, float offsetz = 0, float scalex = 1, float scaley = 1, bool isLoop = false)
    {
        if (elem == null)
        { return false; }

        GameObject fxModel = null;
        if (name != string.Empty)
        {
            fxModel = (GameObject)Resources.Load("Models/960x640/" + name);
        }

        if (fxModel != null)
        {
            GameObject fx = Instantiate(fxModel) as GameObject;
            fx.transform.parent = elem.gameObject.transform.parent;
            Vector3 newPos = new Vector3(elem.transform.position.x + offsetx, elem.transform.position.y + offsety, elem.transform.position.z - 1 + offsetz);
            fx.transform.position = newPos;
            fx.transform.localScale = new Vector3(scalex, scaley, 1);
            Utils.SetLayerRecursively(fx, elem.gameObject.layer);
            if (fx.animation == null)
            {
                Destroy(fx);
                fx = null;
            }
            else
            {
                if (isLoop)
                {
                    Utils.SetWrapAnimationRecursively(fx, WrapMode.Loop);
                }
                fx.animation.Play();
                if (!isLoop)
                {
                    StartCoroutine(WaitEndFX(fx));
                }
                return true;
            }
        }
        return false;
    }

    protected IEnumerator WaitEndFX(GameObject fx)
    {
        if (fx != null)
        {
            // Waits for the longest animation found under the effect before destroying it.
            yield return new WaitForSeconds(Utils.GetBiggestAnimationTime(fx));
        }
        Destroy(fx);
    }

    /// <summary>
    /// True when the container has no free slot.
    /// </summary>
    public bool IsContainerFull(PlayerModel.CONTAINER_TYPE _containerType)
    {
        // Full means no free slot, the negation of isContainerEmptySlots for the same container
        // type.
        if (m_player.isContainerEmptySlots(_containerType)) //  si on a au moins une place libre dans un container
        {
            return false; // pas plein
        }
        return true;

    }

    /// <summary>
    /// Puts a stockable item into the wardrobe when a slot is free and returns true. A full
    /// wardrobe starts the clean-container confirmation for the model and returns false, the same
    /// result as for a null or non-stockable item.
    /// </summary>
    public bool StoreCloth(ElementModel elem)
    {
        bool success = false;

        if (elem != null && elem.itemModel.stockable == true) // only clothes and furnitures
        {
            if (m_player.isContainerEmptySlots(PlayerModel.CONTAINER_TYPE.WARDROBE)) //  si on a au moins une place libre dans le wardrobe
            {
                m_player.AddElemToWardRobe(elem);
                success = true;
            }
            else
            {
                ConfirmCleanContainerForStorage(elem.itemModel);
            }
        }
        return success;
    }
}
