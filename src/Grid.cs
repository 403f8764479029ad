/*
 * Models a building floor plan as a quarter-cell grid. Tiles are 2x2 blocks of quarters. Rooms own
 * quarters, walls, a ground plane, elements and doors. The constructor registers a placeholder
 * room with id uint.MaxValue. After that, AddRoom lays out the room's tiles and quarters through
 * InitGrid, shows them, stretches the world limits, creates the floor and rebinds doors.
 * AddElement and RemoveElement keep the scene element list, each room's contents, door links and
 * the container slots in step. Walkable-quarter queries feed the random destination pickers, which
 * confirm reachability with PathFinder. SaveGrid serialises the state, and Destroy tears it down
 * so the instance cannot be reused.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Grid
{
    #region Attribut
    /// <summary>
    /// Each quarter created later by InitGrid takes this value, and DebugEnable changes it and
    /// pushes it to every existing quarter.
    /// </summary>
    private bool m_isDebugGridEnable = false;

    /// <summary>
    /// Dimensions of m_listQuarter, counted in quarters; GetQuarterAt uses them as its bounds.
    /// </summary>
    private uint m_sizeX;
    private uint m_sizeY;

    /// <summary>
    /// Parent objects for every Tile and Quarter created by InitGrid; Destroy removes both.
    /// </summary>
    private GameObject m_tileParent;
    private GameObject m_quarterParent;

    /// <summary>
    /// Indexed [x, y] by quarter grid position. A cell stays null until InitGrid creates a quarter
    /// there inside the bounds, so every reader must handle null.
    /// </summary>
    private Quarter[,] m_listQuarter;

    /// <summary>
    /// Each tile sits at an even-stepped position and owns the 2x2 quarters starting at that
    /// position.
    /// </summary>
    private List<Tile> m_listTile;
    private List<WallSection> m_listWallSection;		// Grid Map
    private List<GroundPlane> m_listGrounds;			// Grid Map
    private List<Element> m_listElementsInScene;		// Grid Map
    private List<Room> m_listRooms;						// Grid Map
    /// <summary>
    /// Element ids that must show as a cardboard box. AddElement and SetListCardBoard apply the
    /// state, and SaveGrid writes the ids out.
    /// </summary>
    private List<uint> m_listCardboardElem;             // Grid Map

    /// <summary>
    /// World-space extremes of room tiles, widened by AddRoom. They start at Vector3.zero, so a
    /// limit only moves once a room tile lies beyond the origin on that side.
    /// </summary>
    public Vector3 limitGridLeft  = Vector3.zero;
    public Vector3 limitGridRight = Vector3.zero;
    public Vector3 limitGridUp    = Vector3.zero;
    public Vector3 limitGridDown  = Vector3.zero;

    /// <summary>
    /// Filled by AddElement from container elements: indexContainer 1 goes to m_fridge, 2 to
    /// m_wardRobe and 3 to m_cave. A later container with the same index replaces the earlier one.
    /// </summary>
    private Element m_wardRobe = null;
    private Element m_cave = null;
    private Element m_fridge = null;
    /// <summary>
    /// Only stored and exposed here; nothing in this class reads it.
    /// </summary>
    private bool m_isGridLoading;

    #endregion

    #region Constructeur
    /// <summary>
    /// Main.Instance must already exist, because the placeholder room is parented under its
    /// parentGameScene. No tiles or quarters exist until rooms are added.
    /// </summary>
    public Grid(uint _sizeX, uint _sizeY, Transform _groundParent)
    {
        m_sizeX = _sizeX;
        m_sizeY = _sizeY;

        m_listTile = new List<Tile>();

        // Allocated with every cell null; cells get filled only as AddRoom calls InitGrid over
        // each room's area.
        m_listQuarter = new Quarter[m_sizeX, m_sizeY];

        

        m_listRooms = new List<Room>();
        m_listElementsInScene = new List<Element>();
        m_listWallSection = new List<WallSection>();
        m_listGrounds = new List<GroundPlane>();


        //create parents
        m_tileParent = new GameObject("Tiles");
        m_tileParent.transform.parent = _groundParent;

        m_quarterParent = new GameObject("Quarters");
        m_quarterParent.transform.parent = _groundParent;

        m_listCardboardElem = new List<uint>();


        //create unBuilt Room
        RoomInformation roomInformation = new RoomInformation(uint.MaxValue, new ItemModel(null), 0, 0, new Vector2(float.MaxValue, float.MaxValue), Room.RoomStatus.COMPLETE, 0.0, 0.0, 0, 0, 0, 0, 0);

        GameObject roomGameObject = new GameObject("Room " + roomInformation.Id);
        roomGameObject.transform.parent = Main.Instance.parentGameScene;
        roomGameObject.transform.localPosition = Vector3.zero;

        Room room = roomGameObject.AddComponent<Room>();
        room.InitRoom(roomInformation);

        m_listRooms.Add(room);
    }
    #endregion


    #region Getter / Setter
    public List<WallSection> ListWallSection
    {
        get { return m_listWallSection; }
    }

    public List<GroundPlane> ListGrounds
    {
        get { return m_listGrounds; }
    }

    public Element WardRobe
    {
        get { return m_wardRobe; }
        set { m_wardRobe = value; }
    }

    public Element Cave
    {
        get { return m_cave; }
        set { m_cave = value; }
    }
    public Element Fridge
    {
        get { return m_fridge; }
        set { m_fridge = value; }
    }

    public bool IsGridLoading
    {
        get
        {
            return m_isGridLoading;
        }
        set
        {
            m_isGridLoading = value;
        }
    }
    #endregion


    #region Method
    /// <summary>
    /// The last two parameters are exclusive end coordinates, not sizes. For example, start (4,6)
    /// and end (8,8) give tiles at (4,6) and (6,6) and quarters at x 4..7, y 6..7. Every tile and
    /// quarter is created hidden, and AddRoom later shows those its room contains.
    /// </summary>
    public void InitGrid(uint _startX, uint _startY, uint _sizeX, uint _sizeY)
    {
        for (uint i = _startX; i < _sizeX; i += 2)//quarter 2*2
        {
            for (uint j = _startY; j < _sizeY; j += 2)
            {
                Tile tile = ObjectFactory.instance.createGround(1, new Vector2(i, j), m_tileParent.transform, "texture_item_floor_011") as Tile;
                m_listTile.Add(tile);

                for (int k = 0; k < 2; k++)
                {
                    for (int l = 0; l < 2; l++)
                    {
                        Quarter quarter = ObjectFactory.instance.createGround(2, new Vector2(k + i, l + j), m_quarterParent.transform, "texture_item_floor_011") as Quarter;
                        quarter.DebugEnable(m_isDebugGridEnable);
                        tile.quarters[k, l] = quarter;
                        quarter.tileRelated = tile;
                        // A quarter outside the array is still linked to its tile, but only an
                        // error is logged and it cannot be reached through m_listQuarter.
                        if (i + k < m_listQuarter.GetLength(0) && j + l < m_listQuarter.GetLength(1))
                        {
                            m_listQuarter[i + k, j + l] = quarter;
                        }
                        else
                        {
                            Debug.LogError("Erreur initialisation carte, piece en dehors limite globale de la carte");
                            Debug.LogError("Carte " + m_listQuarter.GetLength(0) + "*" + m_listQuarter.GetLength(1));
                            Debug.LogError("Room Quarter pos x:" + (i + k) + " y:" + (j + l));
                        }

                        quarter.SetVisible(false);
                    }
                }
                tile.SetVisible(false);
            }
        }
    }

    /// <summary>
    /// Elements resting on another object go to a separate list, so a loader can restore supports
    /// before what sits on them. The card-box ids and every room's info, including the placeholder
    /// room, are appended.
    /// </summary>
    public GridModel SaveGrid()
    {
        GridModel save = new GridModel(0,0);
        save.SizeX = m_sizeX;
        save.SizeY = m_sizeY;

        foreach (Element elem in m_listElementsInScene)
        {
            if(elem.isOnAnotherObject)
            {
                save.ListElementOnAnotherOne.Add(elem.ElemModel);
            }
            else
            {
                save.AddElemOnScene(elem.ElemModel);
            }
        }

        save.ListCardBox.AddRange(m_listCardboardElem);

        foreach (Room room in m_listRooms)
        {
            save.ListRoomInfo.Add(room.GetInfoRoom());
        }

        return save;
    }


    #region Room

    /// <summary>
    /// Rebuilds four walls for each real room, replacing its old ones. Orientation 0 sits at the
    /// room's position and runs sizeY long. Orientation 1 sits at the same position and runs sizeX
    /// long. Orientation 2 starts at position+(0,sizeY) and runs sizeX long, and orientation 3
    /// starts at position+(sizeX,0) and runs sizeY long. A neighbour reference of 0 uses the
    /// default bunker wallpaper model.
    /// </summary>
    public void CreateWalls()
    {
        List<WallSection> listWallSection = new List<WallSection>();

        ItemModel bunkerWall = new ItemModel(null);
        bunkerWall.id = 0;
        bunkerWall.nameResources = "texture_item_wallpaper_008";
        foreach (Room room in m_listRooms)
        {
            if(room.id != uint.MaxValue)
            {
                room.DestroyWalls();
                WallSection wallLeftUp = ObjectFactory.instance.createWallSection("wallLeftUp", room.upLeft == 0 ? bunkerWall : ItemModel.GetItemModel(room.upLeft), room.transform, room.position, room.sizeY, 0, "state1", room.id) as WallSection;
                WallSection wallRightUp = ObjectFactory.instance.createWallSection("wallRightUp", room.upRight == 0 ? bunkerWall : ItemModel.GetItemModel(room.upRight), room.transform, room.position, room.sizeX, 1, "state1", room.id) as WallSection;
                WallSection wallLeftDown = ObjectFactory.instance.createWallSection("wallLeftDown", room.downLeft == 0 ? bunkerWall : ItemModel.GetItemModel(room.downLeft), room.transform, room.position + new Vector2(0, room.sizeY), room.sizeX, 2, "state2", room.id) as WallSection;
                WallSection wallRightDown = ObjectFactory.instance.createWallSection("wallRightDown", room.downRight == 0 ? bunkerWall : ItemModel.GetItemModel(room.downRight), room.transform, room.position + new Vector2(room.sizeX, 0), room.sizeY, 3, "state2", room.id) as WallSection;
                room.AddWallSection(wallLeftUp);
                room.AddWallSection(wallRightUp);
                room.AddWallSection(wallLeftDown);
                room.AddWallSection(wallRightDown);

                listWallSection.Add(wallLeftUp);
                listWallSection.Add(wallLeftDown);
                listWallSection.Add(wallRightUp);
                listWallSection.Add(wallRightDown);
            }
        }

        // Where two rooms share a wall line, an orientation-3 wall whose span lies within an
        // orientation-0 wall at the same x is dropped, and likewise orientation 2 inside
        // orientation 1 at the same y. Example: room A at (0,0) size 4x4 has orientation 3 at x=4
        // spanning y 0..4. Room B at (4,0) size 4x6 has orientation 0 at x=4 spanning y 0..6.
        // Since 0>=0 and 4<=6, A's wall is removed.
        List<WallSection> wallListForDestroy = new List<WallSection>();

        foreach (WallSection wall in listWallSection)
        {
            foreach (WallSection wall2 in listWallSection)
            {
                if (wall == wall2)
                    continue;

                if (wall.position.x == wall2.position.x && wall.orientation == 3 && wall2.orientation == 0)
                {
                    if(wall.position.y >= wall2.position.y)
                    {
                        if(wall.position.y+wall.size <= wall2.position.y+wall2.size)
                        {
                            wallListForDestroy.Add(wall);
                        }
                    }
                }
                else if(wall.position.y == wall2.position.y && wall.orientation == 2 && wall2.orientation == 1)
                {
                    if (wall.position.x >= wall2.position.x)
                    {
                        if (wall.position.x + wall.size <= wall2.position.x + wall2.size)
                        {
                            wallListForDestroy.Add(wall);
                        }
                    }
                }
            }
        }

        // Each wall is unlinked from every room's list before its GameObject is destroyed, so no
        // room keeps a reference to it.
        foreach (WallSection wall in wallListForDestroy)
        {
            foreach (Room room in m_listRooms)
            {
                room.listWallSections.Remove(wall);
            }
            UnityEngine.Object.Destroy(wall.gameObject);
        }
    }

    /// <summary>
    /// Puts every room's walls into "state2" when they are near any room in _roomList, and hides
    /// their non-door wall elements; all other walls get "state1". With a null list, every wall
    /// returns to "state1" and element visibility is left alone. Example for orientations 0 and 3:
    /// a room at (10,10) size 6x6 gives W=10, E=15, N=10, S=15. A wall at x=12, y=8, size 6 passes
    /// 12&gt;10, 12&lt;21, 2&lt;=15 and 14&gt;10, so it goes to "state2".
    /// </summary>
    public void HideWallsForRooms(List<Room> _roomList)
    {
        foreach (Room room in m_listRooms)
        {
            foreach (WallSection wall in room.listWallSections)
            {

                // Only orientation 0 and 1 sections can return elements here; for 2 and 3 the list
                // is empty.
                List<Element> listWallElem = GetWallElementOnWallSection(wall);

                bool split = false;
                if (wall.orientation == 0 || wall.orientation == 3)
                {
                    if (_roomList != null)
                    {
                        foreach (Room roomRef in _roomList)
                        {
                            float roomW = roomRef.position.x;
                            float roomE = roomRef.position.x + roomRef.sizeX - 1;
                            float roomN = roomRef.position.y;
                            float roomS = roomRef.position.y + roomRef.sizeY - 1;

                            if (wall.position.x > roomW && wall.position.x < roomE + 6 && wall.position.y - 6 <= roomS && wall.position.y + wall.size > roomN)
                            {
                                split = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    if (_roomList != null)
                    {
                        foreach (Room roomRef in _roomList)
                        {
                            float roomE = roomRef.position.x + roomRef.sizeX - 1;
                            float roomW = roomRef.position.x;
                            float roomS = roomRef.position.y + roomRef.sizeY - 1;
                            float roomN = roomRef.position.y;

                            if (wall.position.y > roomN && wall.position.y < roomS + 6 && wall.position.x - 6 <= roomE && wall.position.x + wall.size > roomW)
                            {
                                split = true;
                                break;
                            }
                        }
                    }
                }

                // When a room list is given, border walls always go to "state2", whatever the
                // distance test found.
                if (_roomList != null && wall.IsBorderWall)
                {
                    split = true;
                }


                if (split)
                {
                    wall.setState("state2");
                    foreach(Element elem in listWallElem)
                    {
                        if(elem.itemModel.itemTypeId != (uint)ItemModel.ItemType.DOORS)
                            elem.SetVisible(false);
                    }
                }
                else
                {
                    wall.setState("state1");
                    if (_roomList != null)
                    {
                        foreach (Element elem in listWallElem)
                        {
                            if(elem.itemModel.itemTypeId != (uint)ItemModel.ItemType.DOORS)
                                elem.SetVisible(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Matches the section's room wall elements by line and facing. Orientation 0 needs the same x
    /// and "front1", and orientation 1 needs the same y and "front2". An unknown room or any other
    /// orientation gives an empty list.
    /// </summary>
    private List<Element> GetWallElementOnWallSection(WallSection _section)
    {
        List<Element> ret = new List<Element>();
        Room room = m_listRooms.Find(obj => { return obj.id == _section.roomId; });
        if (room == null)
            return ret;


        foreach (Element e in room.listWallElements)
        {
            if (_section.orientation == 0)
            {
                if (e.position.x == _section.position.x && e.Orientation == "front1")
                {
                    ret.Add(e);
                }
            }
            else if (_section.orientation == 1)
            {
                if (e.position.y == _section.position.y && e.Orientation == "front2")
                {
                    ret.Add(e);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Classifies each room's walls by orientation and lets the orientation-0 wall match the depth
    /// texture of the orientation-2 one (any code other than 0, 1 and 3). The orientation-1 wall
    /// does the same with orientation 3. If several walls share a code, the last one seen is used.
    /// </summary>
    public void UpdateWallTextures()
    {
        foreach (Room room in m_listRooms)
        {
            WallSection wallLeftDown = null;
            WallSection wallRightUp = null;
            WallSection wallLeftUp = null;
            WallSection wallRightDown = null;

            foreach (WallSection wall in room.listWallSections)
            {
                if (wall.orientation == 0)
                {
                    wallLeftUp = wall;
                }
                else if (wall.orientation == 3)
                {
                    wallRightUp = wall;
                }
                else if (wall.orientation == 1)
                {
                    wallRightDown = wall;
                }
                else
                {
                    wallLeftDown = wall;
                }
            }

            if (wallLeftUp != null && wallLeftDown != null)
            {
                wallLeftUp.GetComponent<WallSection>().GetSameTextureForDepth(wallLeftDown.GetComponent<WallSection>());
            }
            if (wallRightDown != null && wallRightUp != null)
            {
                wallRightDown.GetComponent<WallSection>().GetSameTextureForDepth(wallRightUp.GetComponent<WallSection>());
            }
        }
    }

    #endregion

    /// <summary>
    /// Returns false with no effect when the element is already listed. Otherwise the element joins
    /// the first room, in list order, whose contain accepts its position. Objects resting on a
    /// supporting element are added to the scene list and the room too, and doors are linked to
    /// their rooms. The card-box state and the container slots are applied even when no room is
    /// found, but OnGridAdd runs only on success.
    /// </summary>
    public bool AddElement(Element _elem)
    {
        bool succeed = false;
        Room roomElem = null;

        if (m_listElementsInScene.Contains(_elem))
        {
            return succeed;
        }

        foreach (Room room in m_listRooms)
        {
            if (room.contain(_elem.position))
            {
                roomElem = room;
                succeed = true;
                break;
            }
        }
        if (succeed)
        {
            m_listElementsInScene.Add(_elem);

            roomElem.AddElement(_elem);
            _elem.roomId = roomElem.id;
            if (_elem.ElemModel.itemModel.canSupport)
            {
                foreach (StandardObject obj in _elem.ElemModel.listObjectOnThisObject)
                {
                    if (!m_listElementsInScene.Contains(obj))
                    {
                        m_listElementsInScene.Add(obj);
                        roomElem.AddElement(obj);
                    }
                }
            }

            if(_elem.itemModel != null && _elem.itemModel.itemTypeId == (uint)ItemModel.ItemType.DOORS)
            {
               AddDoorPrivate(_elem as WallObject);
            }

        }
        else
        {
            Debug.LogWarning("Element not on grid : " + _elem.ToString() + " grid position " + _elem.position.x + "," + _elem.position.y);
        }

        if(_elem.id != 0 && m_listCardboardElem.Contains(_elem.id))
        {
            _elem.StateElem = ElementModel.ElemState.CARDBOARD_BOX;
        }

        if(_elem.itemModel != null && _elem.itemModel.isContainer)
        {
            if(_elem.itemModel.indexContainer == 1)
            {
                m_fridge = _elem;
            }
            else if (_elem.itemModel.indexContainer == 2)
            {
                m_wardRobe = _elem;
            }
            else if (_elem.itemModel.indexContainer == 3)
            {
                m_cave = _elem;
            }
        }

        if (succeed == true)
        {
            _elem.OnGridAdd();
        }
        return succeed;
    }

    /// <summary>
    /// A null element counts as removed. The room is resolved from the element's stored roomId
    /// before anything is removed. The result is whatever the room's RemoveElement reports, so it
    /// is false for an unlisted element or an unknown room, and OnGridRemove runs only when it is
    /// true. Objects resting on the element are dropped from the scene and room as well.
    /// </summary>
    public bool RemoveElement(Element _element)
    {

        if(_element == null)
        {
            return true;
        }

        bool succeed = false;
        Room roomElem = GetRoom(_element.roomId);

        if(m_listElementsInScene.Remove(_element))
        {

            if (_element.itemModel != null && _element.itemModel.itemTypeId == (uint)ItemModel.ItemType.DOORS)
            {
                RemoveDoorPrivate(_element as WallObject);
            }

            if (roomElem != null)
            {
                succeed = roomElem.RemoveElement(_element);
            }

            if (_element.isOnAnotherObject)
            {
                (_element as StandardObject).RemoveFromReceiver();
            }

            foreach (StandardObject item in _element.ElemModel.listObjectOnThisObject)
            {
                m_listElementsInScene.Remove(item);
                if (roomElem != null)
                {
                    roomElem.RemoveElement(item);
                }
            }
        }
        if(succeed == true)
        {
            _element.OnGridRemove();
        }

        return succeed;
    }

    /// <summary>
    /// InitRoomsValue must run first so that Room1 and Room2 name the door's current neighbours;
    /// each room that exists gets the door.
    /// </summary>
    private void AddDoorPrivate(WallObject _door)
    {
        _door.InitRoomsValue();

        Room room1 =  GetRoom(_door.Room1);
        Room room2 = GetRoom(_door.Room2);

        if (room1 != null)
        {
            room1.AddDoor(_door);
        }
        if (room2 != null)
        {
            room2.AddDoor(_door);
        }
    }

    /// <summary>
    /// Uses the stored Room1 and Room2 without recomputing them, so it must run before anything
    /// changes those values.
    /// </summary>
    private void RemoveDoorPrivate(WallObject _door)
    {
        Room room1 = GetRoom(_door.Room1);
        Room room2 = GetRoom(_door.Room2);

        if (room1 != null)
        {
            room1.RemoveDoor(_door);
        }
        if (room2 != null)
        {
            room2.RemoveDoor(_door);
        }
    }

    /// <summary>
    /// Unlinks every door from its old rooms, recomputes its neighbours and links it again. AddRoom
    /// calls this because a new room can change which rooms a door joins.
    /// </summary>
    private void ReinitDoor()
    {
        foreach (Element elem in m_listElementsInScene)
        {
            if (elem == null || elem.itemModel == null || elem.itemModel.itemTypeId != (uint)ItemModel.ItemType.DOORS)
            {
                continue;
            }

            WallObject wallObject = elem as WallObject;

            Room room1 = GetRoom(wallObject.Room1);
            Room room2 = GetRoom(wallObject.Room2);

            if (room1 != null)
            {
                room1.RemoveDoor(wallObject);
            }
            if (room2 != null)
            {
                room2.RemoveDoor(wallObject);
            }

            wallObject.InitRoomsValue();

            room1 = GetRoom(wallObject.Room1);
            room2 = GetRoom(wallObject.Room2);

            if (room1 != null)
            {
                room1.AddDoor(wallObject);
            }
            if (room2 != null)
            {
                room2.AddDoor(wallObject);
            }

        }
    }

    /// <summary>
    /// Linear scan returning the first element whose instance model id matches, or null.
    /// </summary>
    public Element FindElementByElemModelId(uint _elemId)
    {
        foreach (Element elem in m_listElementsInScene)
        {
            if (elem.ElemModel != null && elem.ElemModel.id == _elemId)
            {
                return elem;
            }
        }
        return null;
    }

    /// <summary>
    /// Matches on the item catalogue id, so it returns only the first of possibly many placed
    /// copies.
    /// </summary>
    public Element FindElementByItemId(uint _itemId)
    {

        foreach (Element elem in m_listElementsInScene)
        {
            if (elem.itemModel != null && elem.itemModel.id == _itemId)
            {
                return elem;
            }
        }
        return null;
    }

    public List<Element> FindElementListByItemId(uint _itemId)
    {
        // Sized to the whole scene so the list never grows while filling.
        List<Element> list = new List<Element>(m_listElementsInScene.Count);
        foreach (Element elem in m_listElementsInScene)
        {
            if (elem.itemModel != null && elem.itemModel.id == _itemId)
            {
                list.Add(elem);
            }
        }
        return list;
    }

    /// <summary>
    /// Turns every value of the enum T into an int item-type list and gathers the matches for each.
    /// </summary>
    public List<Element> GetElementTypeList<T>(OnFindElementFilter _cbFilter = null)
    {
        return GetElementTypeList(Utils.GetEnumValuesList<T>(), _cbFilter); ;
    }

    /// <summary>
    /// Retourne les elements qui correspondent aux itemType donnée.
    /// </summary>
    /// <param name="_itemTypeList">liste des itemType a recuperer.</param>
    public List<Element> GetElementTypeList(List<int> _itemTypeList, OnFindElementFilter _cbFilter = null)
    {
        // Concatenates per-type results in list order; a null type list yields an empty result.
        List<Element> list = new List<Element>();

        if (_itemTypeList != null)
        {
            foreach (int itemType in _itemTypeList)
            {
                list.AddRange(GetElementTypeList(itemType, _cbFilter));
            }
        }

        return list;
    }

    public List<Element> GetElementTypeList(List<uint> _itemTypeList, OnFindElementFilter _cbFilter = null)
    {
        List<Element> list = new List<Element>();

        if (_itemTypeList != null)
        {
            foreach (uint itemType in _itemTypeList)
            {
                list.AddRange(GetElementTypeList(itemType, _cbFilter));
            }
        }

        return list;
    }

    /// <summary>
    /// A negative type returns null rather than an empty list.
    /// </summary>
    public List<Element> GetElementTypeList(int _itemType, OnFindElementFilter _cbFilter = null)
    {
        if (_itemType < 0)
        {
            return null;
        }
        return GetElementTypeList((uint)_itemType, _cbFilter);
    }

    public List<Element> GetElementTypeList(uint _itemType, OnFindElementFilter _cbFilter = null)
    {
        List<Element> list = new List<Element>(m_listElementsInScene.Count);
        foreach (Element elem in m_listElementsInScene)
        {
            if (elem.itemModel != null && elem.itemModel.itemTypeId == _itemType)
            {
                // Test the condition from the caller if exists.
                if (_cbFilter != null && !_cbFilter(elem))
                {
                    continue;
                }

                list.Add(elem);
            }
        }
        return list;
    }

    /// <summary>
    /// Counts placed elements of the same item type, but for containers only those with the same
    /// indexContainer. Example: two fridges (index 1) and one wardrobe (index 2). For the fridge
    /// model the count is 2, so the result is true; for the wardrobe model it is 1, so the result
    /// is false.
    /// </summary>
    public bool HasMoreThanOne(ItemModel _model)
    {
        uint nb = 0;
        foreach (Element elem in m_listElementsInScene)
        {
            if (elem.itemModel != null && elem.itemModel.itemTypeId == _model.itemTypeId)
            {
                if (_model.isContainer)
                {
                    if (elem.itemModel.indexContainer == _model.indexContainer)
                    {
                        ++nb;
                    }
                }
                else
                {
                    ++nb;
                }
            }
        }
        return nb > 1;
    }

    /// <summary>
    /// Returns false for a duplicate room id. Otherwise the room's GameObject and component are
    /// built, the quarters for its area are created, and the room is moved onto its origin quarter,
    /// which must exist in the array. Its tiles and quarters are shown and assigned, the world
    /// limits are widened and the floor plane is created. Doors are then rebound, camera limits
    /// reset and, for BUILDING rooms, a construction object added.
    /// </summary>
    public bool AddRoom(RoomInformation _elem)
    {
        if(m_listRooms.Exists(obj => { return obj.id == _elem.Id; }))
        {
            return false;
        }

        Room newRoom;

        GameObject roomGameObject = new GameObject("Room " + _elem.Id);
        roomGameObject.transform.parent = Main.Instance.parentGameScene;

        newRoom = roomGameObject.AddComponent<Room>();
        newRoom.InitRoom(_elem);
        m_listRooms.Add(newRoom);
        // Example: a room at (4,2) of size 6x4 calls InitGrid(4,2,10,6), which makes tiles at x
        // 4,6,8 and y 2,4.
        InitGrid((uint)newRoom.position.x, (uint)newRoom.position.y, (uint)(newRoom.position.x + newRoom.sizeX), (uint)(newRoom.position.y + newRoom.sizeY));
        roomGameObject.transform.position = m_listQuarter[(int)_elem.Position.x, (int)_elem.Position.y].transform.position;

        // Scans every tile on the grid, but contain restricts changes to the new room's tiles;
        // each of their quarters is handed to the room.
        foreach (Tile tile in m_listTile)
        {
            if (newRoom.contain(tile.position))
            {
                tile.SetVisible(true);
                tile.roomId = newRoom.id;
                foreach (Quarter quarter in tile.quarters)
                {
                    quarter.SetVisible(true);
                    quarter.roomId = newRoom.id;
                    newRoom.AddQuarter(quarter);
                }
            }
        }

        // Update Grid limits.
        Vector3 localLeft  = new Vector3();
        // Local extremes of the new room's tile world positions. isFirstRoom is true only for the
        // first matching tile, which seeds every value.
        Vector3 localRight = new Vector3();
        Vector3 localDown  = new Vector3();
        Vector3 localUp    = new Vector3();
        Vector2 quarterPosLimitRight = new Vector2();
        Vector3 quarterPosLimitRightWorld = new Vector3();
        Vector3 quarterPosLimitUpWorld = new Vector3();
        bool    isFirstRoom = true;

        foreach (Tile tile in m_listTile)
        {
            if (newRoom.contain(tile.position))
            {
                Vector3 worldPos = tile.worldPosition;
                Vector2 quarterPos = tile.position;
                
                // Core Grid Limit.
                if (isFirstRoom)
                {
                    localLeft  = worldPos;
                    localRight = worldPos;
                    localDown  = worldPos;
                    localUp    = worldPos;
                    quarterPosLimitRight = quarterPos;
                    quarterPosLimitRightWorld = worldPos;
                    quarterPosLimitUpWorld = worldPos;
                    isFirstRoom = false;
                }
                else
                {
                    if (worldPos.x < localLeft.x)
                    {
                        localLeft = worldPos;
                    }
                    else if (worldPos.x > localRight.x)
                    {
                        localRight = worldPos;
                    }
                    if (worldPos.y < localDown.y)
                    {
                        localDown = worldPos;
                    }
                    else if (worldPos.y > localUp.y)
                    {
                        localUp = worldPos;
                    }
                    // Also tracks the world position of the tile with the largest grid x and of
                    // the tile with the largest grid y; these supply the y of the left and right
                    // limits below.
                    if (quarterPosLimitRight.x < quarterPos.x)
                    {
                        quarterPosLimitRight.x = quarterPos.x;
                        quarterPosLimitRightWorld = worldPos;
                    }
                    if (quarterPosLimitRight.y < quarterPos.y)
                    {
                        quarterPosLimitRight.y = quarterPos.y;
                        quarterPosLimitUpWorld = worldPos;
                    }
                }
            }
        }

        // Merges into the global limits. The left limit takes the y of the tile with the largest
        // grid y, and the right limit takes the y of the tile with the largest grid x, not the y
        // of the extreme tile itself.
        if (localLeft.x < limitGridLeft.x)
        {
            limitGridLeft = localLeft;
            limitGridLeft.y = quarterPosLimitUpWorld.y;
        }
        if (localRight.x > limitGridRight.x)
        {
            limitGridRight = localRight;
            limitGridRight.y = quarterPosLimitRightWorld.y;
        }
        if (localDown.y < limitGridDown.y)
        {
            limitGridDown = localDown;            
        }
        if (localUp.y > limitGridUp.y)
        {
            limitGridUp = localUp;
        }
        

        // If the floor item id is unknown, an error is logged and the plane is still created, with
        // no resource name on its model.
        ItemModel roomFloorItemModel = new ItemModel(null);

        ItemModel floatModel = ItemModel.GetItemModel(_elem.FloorItemId);
        if (floatModel != null)
        {
            roomFloorItemModel.nameResources = ItemModel.GetItemModel(_elem.FloorItemId).nameResources;
        }
        else
        {
            Debug.LogError("Create floor: " + _elem.FloorItemId + " Not found");
        }
        roomFloorItemModel.itemTypeId = 1;
        roomFloorItemModel.id = _elem.FloorItemId;
        // Built from the four extreme tile positions, a fixed offset vector and the room size in
        // quarters, then parented under the room.
        GroundPlane room = (GroundPlane)ObjectFactory.instance.createGroundPlane(("Ground Room " + newRoom.id), roomFloorItemModel, newRoom.transform, localLeft, localDown, localRight, localUp, new Vector2(-77.81181f, 38.9143f), new Vector2(newRoom.sizeX, newRoom.sizeY), newRoom.id);
        m_listGrounds.Add(room);
        newRoom.SetGroundPlane(room);
        // Runs after the room is registered so doors on its edges can now resolve it as a
        // neighbour.
        ReinitDoor();

        CameraBehaviour cameraBehaviour = Camera.main.GetComponent<CameraBehaviour>();
        if (cameraBehaviour != null)
        {
            cameraBehaviour.ReinitLimit();
        }
        
        // If this Room need an ObjectContruct
        if (newRoom.Status == Room.RoomStatus.BUILDING)
        {
            newRoom.CreateObjectConstruct();
            newRoom.UpdateFriendHelpers();
        }

        return true;
    }

    /// <summary>
    /// Takes the room of the tile nearest to the point, loads the model's texture for every ground
    /// plane with that room id and stores the new floor item id on the room.
    /// </summary>
    public void ChangeGround(Vector3 _point, ElementModel _model)
    {
        Tile tile = GetTileFromWorldPosition(_point);
        if (tile != null)
        {
            uint roomId = tile.roomId;

            foreach (GroundPlane groundPlane in m_listGrounds)
            {
                if (groundPlane.roomId == roomId)
                {
                    WwwRes res = ObjectFactory.instance.GetTexturePng("3d/android/textures/", _model.itemModel.nameResources);
                    groundPlane.ChangeTexture(res, _model);
                    GetRoom(roomId).floorItemId = (uint)_model.itemModel.id;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first ground plane with the given room id, or null.
    /// </summary>
    public GroundPlane GetRoomGround(uint _roomId)
    {
        GroundPlane result = null;

        foreach (GroundPlane currentRoom in m_listGrounds)
        {
            if (currentRoom.roomId == _roomId)
            {
                result = currentRoom;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Tests whether any existing room touches a candidate square of side roomHeight placed at
    /// _position. The existing room must sit against its right or left edge with overlapping y
    /// ranges, or against its bottom or top edge with overlapping x ranges. Example: candidate at
    /// (10,0) with roomHeight 4 and a room at (6,2) size 4x4. Since 6+4==10 and 2 is in [0,4), the
    /// result is true.
    /// </summary>
    public bool CheckNextRoom(ItemModel _roomModel, Vector2 _position)
    {
        bool vertical = false;
        bool horizontal = false;

        foreach (Room room in m_listRooms)
        {
            vertical = false;
            horizontal = false;
            if (room.position.x == _roomModel.roomHeight + _position.x)
            {
                vertical = (room.position.y >= _position.y && room.position.y < _position.y + _roomModel.roomHeight) || (room.position.y < _position.y && room.position.y + room.sizeY > _position.y);
            }
            else if (room.position.x + room.sizeX == _position.x)
            {
                vertical = (room.position.y >= _position.y && room.position.y < _position.y + _roomModel.roomHeight) || (room.position.y < _position.y && room.position.y + room.sizeY > _position.y);
            }
            if (room.position.y == _roomModel.roomHeight + _position.y)
            {
                horizontal = (room.position.x >= _position.x && room.position.x < _position.x + _roomModel.roomHeight) || (room.position.x < _position.x && room.position.x + room.sizeX > _position.x);
            }
            else if (room.position.y + room.sizeY == _position.y)
            {
                horizontal = (room.position.x >= _position.x && room.position.x < _position.x + _roomModel.roomHeight) || (room.position.x < _position.x && room.position.x + room.sizeX > _position.x);
            }
            if (vertical || horizontal)
            {
                break;
            }
        }
        return vertical || horizontal;
    }

    /// <summary>
    /// Nearest tile by world distance over all tiles, hidden ones included. Ties keep the earlier
    /// tile, and the result is null only when no tiles exist.
    /// </summary>
    public Tile GetTileFromWorldPosition(Vector3 _vector)
    {
        Tile ret = null;
        float dif = float.MaxValue;
        foreach (Tile tile in m_listTile)
        {
            Vector3 dest = (tile.worldPosition - _vector);
            if (dest.magnitude < dif)
            {
                dif = dest.magnitude;
                ret = tile;
            }
        }
        return ret;
    }

    /// <summary>
    /// Same nearest search over the quarter array, skipping empty cells.
    /// </summary>
    public Quarter GetQuarterFromWorldPosition(Vector3 _vector)
    {
        Quarter ret = null;
        float dif = float.MaxValue;

        foreach (Quarter quarter in m_listQuarter)
        {
            if (quarter == null)
                continue;
            Vector3 dest = quarter.worldPosition - _vector;
            if (dest.magnitude < dif)
            {
                dif = dest.magnitude;
                ret = quarter;
            }
        }
        return ret;
    }

    /// <summary>
    /// Bounds are checked on the float values and the cast then truncates, so (3.7, 2) reads cell
    /// [3,2]. The cell itself may still be null.
    /// </summary>
    public Quarter GetQuarterAt(Vector2 _pos)
    {
        if (_pos.x >= m_sizeX || _pos.y >= m_sizeY || _pos.x < 0 || _pos.y < 0)
        {
            return null;
        }
        return m_listQuarter[(int)_pos.x, (int)_pos.y];
    }

    /// <summary>
    /// Returns a copy, so callers may modify it without touching the quarter's own list.
    /// </summary>
    public List<Element> GetElementsOnQuarter(Vector2 _pos)
    {
        List<Element> list = new List<Element>();
        Quarter targetQuarter = GetQuarterAt(_pos);

        if (targetQuarter != null)
        {
            list.AddRange(targetQuarter.ListElementOnQuarter);
        }

        return list;
    }


    /// <summary>
    /// A null quarter gives null; callers must check for it.
    /// </summary>
    public List<Quarter> GetWalkableQuarters(Quarter _currentQuarter, int _distanceMin, int _distanceMax)
    {
        if (_currentQuarter == null)
        {
            return null;
        }

        return GetWalkableQuarters(_currentQuarter.position, _distanceMin, _distanceMax);
    }

    /// <summary>
    /// Clamps _distanceMin to at least 0 and _distanceMax to at least _distanceMin. The skip rules
    /// keep only offsets where both |i| and |j| are at least _distanceMin within the square of
    /// radius _distanceMax. For example, min 2 and max 3 give i and j in {-3,-2,2,3}, 16 cells,
    /// while min=max=1 gives the four diagonal neighbours. Null cells and non-walkable quarters are
    /// dropped.
    /// </summary>
    public List<Quarter> GetWalkableQuarters(Vector2 _currentPos, int _distanceMin, int _distanceMax)
    {
        List<Quarter> list = new List<Quarter>();

        if (_distanceMin < 0)
        {
            _distanceMin = 0;
        }
        if (_distanceMax < _distanceMin)
        {
            _distanceMax = _distanceMin;
        }

        List<Quarter> quarterList = new List<Quarter>(1 + _distanceMax * _distanceMax);
        Vector2 destination;

        for (int i = -_distanceMax; i <= _distanceMax; ++i)
        {
            if (i > -_distanceMin && i < _distanceMin)
            {
                i = _distanceMin;
            }

            for (int j = -_distanceMax; j <= _distanceMax; ++j)
            {
                if (j > -_distanceMin && j < _distanceMin)
                {
                    j = _distanceMin;
                }

                destination = _currentPos;
                destination.x += i;
                destination.y += j;

                quarterList.Add(GetQuarterAt(destination));
            }
        }

        foreach (Quarter currentQuarter in quarterList)
        {
            if (currentQuarter == null || !currentQuarter.walkable)
            {
                continue;
            }
            list.Add(currentQuarter);
        }

        return list;
    }

    /// <summary>
    /// An unknown room gives an empty list, never null.
    /// </summary>
    public List<Quarter> GetWalkableQuartersInRoom(uint _roomID)
    {
        List<Quarter> list = new List<Quarter>();

        List<Quarter> quarterList = null;
        Room currentroom = GetRoom(_roomID);
        if(currentroom != null)
        {
            quarterList = currentroom.QuarterList;
        }

        if (quarterList != null)
        {
            foreach (Quarter currentQuarter in quarterList)
            {
                if (currentQuarter == null || !currentQuarter.walkable)
                {
                    continue;
                }
                list.Add(currentQuarter);
            }
        }

        return list;
    }

    /// <summary>
    /// First searches the room containing _pos. If nothing is found, it widens the offset from 1 up
    /// to a bound and picks randomly among the walkable quarters found at each step. The bound is
    /// sizeX minus x, or x itself when that is under half the width. Example: sizeX 40 with x=35
    /// gives 5, which becomes 35, and x=10 gives 30. Returns null if every step finds nothing.
    /// </summary>
    public Quarter GetClosestWalkableQuarter(Vector2 _pos)
    {
        Quarter returnQuarter = null;

        // Getting the closest walkable quarter in the current room.
        Room current = GetRoomFromGridPosition(_pos);
        List<Quarter> ListQuarterWalkableinRoom = null;
        if (current != null)
        {
            Quarter currentQuarter = GetQuarterAt(_pos);
            returnQuarter = GetClosestWalkableQuarterInRoom(currentQuarter);
        }

        // We founded the closest one.
        if (returnQuarter != null)
        {
            return returnQuarter;
        }

        int length = 1;

        int lengthToBorder = (int)sizeX - (int)_pos.x;
        if (lengthToBorder < (sizeX / 2))//si on est trop pret du bord
        {
            lengthToBorder = (int)sizeX - lengthToBorder;
        }


        for (; length <= lengthToBorder; length++)
        {
            ListQuarterWalkableinRoom = GetWalkableQuarters(_pos, length, length);

            if (ListQuarterWalkableinRoom != null && ListQuarterWalkableinRoom.Count > 0)
            {
                int idx = UnityEngine.Random.Range(0, ListQuarterWalkableinRoom.Count);
                returnQuarter = ListQuarterWalkableinRoom[idx];
                if (returnQuarter != null)
                {
                    return returnQuarter;
                }
            }
        }

        return returnQuarter;
    }

    /// <summary>
    /// Starts at the quarter itself (length 0), then at each length checks the offsets with both
    /// |i| and |j| equal to the length. At length 1 from (5,5) these are (4,4), (4,6), (6,4) and
    /// (6,6). It returns the first walkable one in the same room, and returns null once a whole
    /// length finds no quarter of that room.
    /// </summary>
    private Quarter GetClosestWalkableQuarterInRoom(Quarter _currentPos)
    {
        if (_currentPos == null)
        {
            return null;
        }

        Room currentRoom = GetRoom(_currentPos.roomId);
        if (currentRoom == null)
        {
            return null;
        }

        for (int length = 0; length <= sizeX; length++)
        {
            bool bIsStillInSameRoom = false;
            for (int i = -length; i <= length; i++)
            {
                if (i > -length && i < length)
                {
                    i = length;
                }

                for (int j = -length; j <= length; j++)
                {
                    if (j > -length && j < length)
                    {
                        j = length;
                    }

                    Vector2 destination = _currentPos.position;
                    destination.x += i;
                    destination.y += j;

                    Quarter destinationQuarter = GetQuarterAt(destination);
                    if (destinationQuarter != null && destinationQuarter.roomId == _currentPos.roomId)
                    {
                        bIsStillInSameRoom = true;
                        if (destinationQuarter.walkable)
                        {
                            // We finded a closest walkable quarter.
                            return destinationQuarter;
                        }
                    }
                }
            }
            // We left the room dimensions.
            if (!bIsStillInSameRoom)
            {
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// Tries walkable quarters of the room in random order, each at most once. The first whose path
    /// from _currentPos has more than one step is returned, and null is returned when all fail.
    /// </summary>
    public Quarter GetRandReachableQuarterInRoom(Quarter _currentPos, uint _RoomID)
    {
        Quarter returnQuarter = null;

        List<Quarter> listQuarter = GetWalkableQuartersInRoom(_RoomID);
        while (listQuarter.Count != 0)
        {
            int idx = UnityEngine.Random.Range(0, listQuarter.Count);

            List<GroundElement> pathFinderResult = PathFinder.ScanPath(_currentPos, listQuarter[idx], true);
            if (pathFinderResult.Count > 1)
            {
                returnQuarter = listQuarter[idx];
                break;
            }
            listQuarter.RemoveAt(idx);
        }

        return returnQuarter;
    }

    /// <summary>
    /// Same random trial over the distance band. _testWalkable is forwarded to the path search, and
    /// a null candidate list (from a null current quarter) gives null.
    /// </summary>
    public Quarter GetRandReachableQuarter(Quarter _currentPos, int _distanceMin, int _distanceMax, bool _testWalkable = true)
    {
        Quarter returnQuarter = null;

        List<Quarter> listQuarter = GetWalkableQuarters(_currentPos, _distanceMin, _distanceMax);
        while (listQuarter != null && listQuarter.Count != 0)
        {
            int idx = UnityEngine.Random.Range(0, listQuarter.Count);

            List<GroundElement> pathFinderResult = PathFinder.ScanPath(_currentPos, listQuarter[idx], _testWalkable);
            if (pathFinderResult.Count > 1)
            {
                returnQuarter = listQuarter[idx];
                break;
            }
            listQuarter.RemoveAt(idx);
        }

        return returnQuarter;
    }

    /// <summary>
    /// Converts the world point to grid coordinates and then searches the rooms like
    /// GetRoomFromGridPosition.
    /// </summary>
    public Room GetRoomFromWorldPosition(Vector3 _point)
    {
        Vector2 position = Utils.getGroundPositionFromWorldPosition(_point);
        return GetRoomFromGridPosition(position);
    }

    /// <summary>
    /// First match in list order, and the placeholder room created by the constructor is checked
    /// first.
    /// </summary>
    public Room GetRoomFromGridPosition(Vector2 groundPosition)
    {
        foreach (Room room in m_listRooms)
        {
            if (room.contain(groundPosition))
            {
                return room;
            }
        }
        return null;
    }

    /// <summary>
    /// Keeps the caller's list itself, not a copy, so later changes on either side are shared.
    /// Listed elements get the card-box state, and unlisted ones keep their current state.
    /// </summary>
    public void SetListCardBoard(List<uint> _idList)
    {
        m_listCardboardElem = _idList;

        foreach(Element elem in m_listElementsInScene)
        {
            if(m_listCardboardElem.Contains(elem.id))
            {
                elem.StateElem = ElementModel.ElemState.CARDBOARD_BOX;
            }
        }
    }

    /// <summary>
    /// Removes only the first occurrence of the id and leaves any element's state unchanged.
    /// </summary>
    public void RemoveCardBoard(uint _idToRemove)
    {
        m_listCardboardElem.Remove(_idToRemove);
    }

    /// <summary>
    /// Returns the live list, so edits by the caller change what SaveGrid writes.
    /// </summary>
    public List<uint> GetCardboardList()
    {
        return m_listCardboardElem;
    }

    public Room GetRoom(uint _roomId)
    {
        return m_listRooms.Find(delegate (Room room) { return room.id == _roomId; });
    }

    /// <summary>
    /// Unknown ids are ignored.
    /// </summary>
    public void InvalidateRoom(uint _roomId)
    {
        Room room = GetRoom(_roomId);
        if (room != null)
        {
            room.invalidate = true;
        }
    }

    /// <summary>
    /// Returns 0 when no room contains the position, which a caller cannot tell apart from a room
    /// whose id is 0.
    /// </summary>
    public uint GetRoomId(Vector2 _position)
    {
        Room room = m_listRooms.Find(obj => { return obj.contain(_position); });
        if (room == null)
            return 0;

        return room.id;
    }

    public Room GetRoom(Vector2 _position)
    {
        Room room = m_listRooms.Find(obj => { return obj.contain(_position); });
        return room;
    }

    /// <summary>
    /// Destroys quarter, tile, room, ground and element objects and the two parent objects, then
    /// nulls the lists. Later calls that touch those lists throw, so the grid cannot be used again.
    /// </summary>
    public void Destroy()
    {
        foreach (Quarter quarter in m_listQuarter)
        {
            if (quarter != null)
            {
                GameObject.Destroy(quarter.gameObject);
            }
        }

        foreach (Tile tile in m_listTile)
        {
            if (tile != null)
            {
                GameObject.Destroy(tile.gameObject);
            }
        }

        foreach (Room room in m_listRooms)
        {
            if (room != null)
            {
                room.DestroyRoom();
            }
        }

        foreach (GroundPlane groundPlane in m_listGrounds)
        {
            if (groundPlane != null)
            {
                GameObject.Destroy(groundPlane.gameObject);
            }
        }

        m_listTile.Clear();
        m_listWallSection.Clear();
        m_listRooms.Clear();
        m_listGrounds.Clear();
        m_listQuarter.Initialize();

        foreach(Element elem in m_listElementsInScene)
        {
            GameObject.Destroy(elem.gameObject);
        }
        m_listElementsInScene.Clear();

        GameObject.Destroy(m_tileParent);
        GameObject.Destroy(m_quarterParent);

        m_listTile = null;
        m_listWallSection = null;
        m_listRooms = null;
        m_listGrounds = null;
        m_listElementsInScene = null;
    }


    /// <summary>
    /// These accessors return the live internal collections, so callers can change grid state
    /// directly.
    /// </summary>
    public Quarter[,] listQuarter
    {
        get { return m_listQuarter; }
    }

    public List<Tile> listTiles
    {
        get { return m_listTile; }
    }

    public List<Room> listRooms
    {
        get { return m_listRooms; }
    }

    public uint sizeX
    {
        get { return m_sizeX; }
    }

    public uint sizeY
    {
        get { return m_sizeY; }
    }

    public List<Element> elementList
    {
        get { return m_listElementsInScene; }
    }

    /// <summary>
    /// Updates the stored flag so quarters created later match, then applies it to every existing
    /// quarter.
    /// </summary>
    public void DebugEnable(bool _enable)
    {
        m_isDebugGridEnable = _enable;
        foreach (Quarter quarter in m_listQuarter)
        {
            if (quarter != null)
            {
                quarter.DebugEnable(m_isDebugGridEnable);
            }
        }
    }

    public bool IsDebugGridEnable()
    {
        return m_isDebugGridEnable;
    }
    #endregion
}
