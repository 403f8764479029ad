/*
 * Assigns descending render-queue values so that rooms, their wall sections, the items inside them
 * and outside decor are ordered by grid position, and loads or unloads element assets according to
 * camera visibility. Each frame Update re-sorts outside decor when the decor is invalidated, runs
 * the room-ordering coroutine until it has finished once, re-sorts every invalidated room, marks
 * finished builds complete, and then updates asset loading. Room ordering gives each room a weight
 * 1000 apart and invalidates it, so the next Update numbers that room's walls and items downward
 * from its weight. Rooms, items and decor share one pattern: record what each entry must come
 * after, then walk those lists depth-first while a shared counter counts down. The room list must
 * be supplied through listRooms before the first ordering can run, and the working collections
 * exist only after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class RendererBehaviour : MonoBehaviour
{

	//render increment value for wall sections
    protected const int RENDER_INCREMENT_WALLS = 2;

	//render increment value for rooms
    protected const int RENDER_INCREMENT_ROOMS = 1000;

	//render increment value for items in rooms
    public const int RENDER_INCREMENT_ELEMS = 5;

    /// <summary>
    /// Pairs a loaded element that is outside the camera view with the ActualTime of its first
    /// off-screen frame; ComputeObjectCameraVisible unloads it once more than 10 units have passed,
    /// and drops the entry if the element comes back into view first.
    /// </summary>
    class ElemToCache
    {
        public Element Elem;
        public double TimeCached;

        public ElemToCache(Element elem, double time)
        {
            Elem = elem;
            TimeCached = time;
        }
    }

    /// <summary>
    /// Number of asset loads started per ComputeObjectCameraVisible call; with 1, five elements
    /// entering view together need five frames before all of them have started loading.
    /// </summary>
    const int MAX_TO_SHOW_IN_ONE_FRAME = 1;

    /// <summary>
    /// Rooms used by the first-rendering pass (room weights and wall tiles); supplied through the
    /// listRooms setter, and that pass does nothing while it is null.
    /// </summary>
    List<Room>                              _listRooms;

    //counter for visited elements
    Dictionary<Element, bool>               _visited;
    /// <summary>
    /// Maps each element to the elements it must follow; place gives those higher values first.
    /// Together with _visited, where only the presence of a key matters, it is shared by the decor
    /// and room-item passes and cleared at the start of each.
    /// </summary>
    Dictionary<Element, List<Element>>      _dependencie;

    //counter for visited rooms
    Dictionary<Room, bool>                  _visitedRoom;
    /// <summary>
    /// Room counterpart of _dependencie, filled by the room-order methods and walked by placeRoom;
    /// _visitedRoom likewise acts as a set that also stops recursion on cycles.
    /// </summary>
    Dictionary<Room, List<Room>>            _dependencieRoom;

    //render counter
    int                                     _render;

    /// <summary>
    /// Taken from Main.Instance in Start and null until then, which is why Update tests it before
    /// every use.
    /// </summary>
    Main                                    _mainClass;

    /// <summary>
    /// Set once Start has created the collections; computeAllRendering yields its value once rather
    /// than waiting for it to turn true.
    /// </summary>
    bool                                    _started                = false;
    /// <summary>
    /// True while computeAllRendering is running, so coroutines that Update starts in the meantime
    /// return at once.
    /// </summary>
    bool                                    _locked                 = false;
    /// <summary>
    /// Keeps Update calling computeFirstRendering every frame until computeAllRendering completes;
    /// FirstRender can set it back to true to redo room ordering and wall tiles.
    /// </summary>
    bool                                    _firstRendering         = true;

    List<ElemToCache> _listToCache = null;

    /// <summary>
    /// Creates the working collections; FirstRender, refresh and the ordering methods rely on them,
    /// so none of them should run before Start.
    /// </summary>
    private void Start()
    {
        _mainClass = Main.Instance;
        _dependencie = new Dictionary<Element, List<Element>>();
        _visited = new Dictionary<Element, bool>();

        _dependencieRoom = new Dictionary<Room, List<Room>>();
        _visitedRoom = new Dictionary<Room, bool>();
        _listToCache = new List<ElemToCache>();

        _started = true;
    }

    /// <summary>
    /// Runs a whole Update pass on demand, so ordering and loading can run twice in one frame, with
    /// the one-load budget applying to each pass.
    /// </summary>
    public void refresh()
    {
        Update();
    }

    void Update()
    {

        // DO THE ORDER RENDERER FOR DECOR
        // if decoration change, we need to push them under ground walls
        if (_mainClass != null && _mainClass.decor != null && _mainClass.decor.Invalidate)
        {
            // Decor is handled before rooms; that pass clears the decor's Invalidate flag itself.
            computeOutsideRenderingOrder();
        }

        //TO PERFORM THE WALL RENDERING ORDER
        if(_firstRendering)
        {
            // A coroutine is started every frame while _firstRendering is true; _locked makes the
            // extra ones return until the running one finishes.
            computeFirstRendering();
        }

        //DO THE ORDER RENDERER FOR OTHERS ELEM
        if (_mainClass != null && _mainClass.listRooms != null)
        {
            foreach (Room room in _mainClass.listRooms)
            {
                if (room.invalidate)
                {
                    // placeRoom invalidates a room after giving it a new weight, so its walls and
                    // items are renumbered here from that weight.
                    computeObjectRenderingOrder(room);
                }

                // Builds only advance in the player's own initialized game; a BUILDING room
                // becomes COMPLETE once its TimeLeft is zero or negative.
                if (_mainClass.IsGameInitialized && !_mainClass.IsFriendPlace)
                {
                    if (room.Status == Room.RoomStatus.BUILDING)
                    {
                        double timeLeft = 0.0d;
                        if(room.TimeLeft <= timeLeft)
                        {
                            room.Status = Room.RoomStatus.COMPLETE;
                        }
                    }
                }
            }
        }

        if (_mainClass != null && _mainClass.grid != null && _mainClass.scenePerfectMan != null)
        {
            ComputeObjectCameraVisible();
        }
    }

    void OnDestroy()
    {
        // Drops the Main reference and empties and discards the four ordering tables.
        _mainClass = null;
        if(_visited != null)
        {
            _visited.Clear();
        }

        _visited = null;

        if(_visitedRoom != null)
        {
            _visitedRoom.Clear();
        }

        _visitedRoom = null;

        if(_dependencieRoom != null)
        {
            _dependencieRoom.Clear();
        }

        _dependencieRoom = null;

        if(_dependencie != null)
        {
            _dependencie.Clear();
        }

        _dependencie = null;
    }

    /// <summary>
    /// Elements in scenePerfectMan's room are loaded whatever the camera sees, while others load
    /// when inside the camera frustum; loaded ones outside it are queued in _listToCache and
    /// unloaded after a delay. The load counter is shared by both branches, so at most
    /// MAX_TO_SHOW_IN_ONE_FRAME loads start per call in total.
    /// </summary>
    private void ComputeObjectCameraVisible()
    {
        // The loop runs over a copy of the grid's element list, so changes to that list during
        // loading do not disturb the enumeration.
        List<Element> listElements = new List<Element>(_mainClass.grid.elementList);

        // Récupérer les faces du FOV (Field of View)
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);

        int load = 0;
        foreach (Element elem in listElements)
        {
            if (elem.roomId != _mainClass.scenePerfectMan.roomId)
            {
                bool show = elem.CanBeSeeByCamera(planes);
                if(show)
                {
                    if(!elem.IsAssetLoaded())
                    {
                        // An element that is already loading is skipped so it is not requested
                        // twice; once the budget is spent the rest wait for later frames.
                        if (!elem.IsLoadingView() && load < MAX_TO_SHOW_IN_ONE_FRAME)
                        {
                            elem.LoadOrUnloadAsset(true);
                            ++load;
                        }
                    }else
                    {
                        // Back in view while still loaded: its pending unload is cancelled by
                        // removing the cache entry.
                        ElemToCache cacheEntry = _listToCache.Find(obj => obj.Elem == elem);
                        if (cacheEntry != null)
                        {
                            _listToCache.Remove(cacheEntry);
                            cacheEntry.Elem = null;
                        }
                    }
                }else if(elem.IsAssetLoaded())
                {
                    ElemToCache cacheEntry = _listToCache.Find(obj => obj.Elem == elem);
                    // Only the first off-screen frame is recorded, so the delay counts from when
                    // the element left view, not from the latest frame.
                    if(cacheEntry == null)
                    {
                        _listToCache.Add(new ElemToCache(elem, _mainClass.ActualTime));
                    }
                }
            }else
            {
                // Elements in scenePerfectMan's room skip the frustum test and are never queued
                // for unloading in this branch.
                if (!elem.IsAssetLoaded() && !elem.IsLoadingView() && load < MAX_TO_SHOW_IN_ONE_FRAME)
                {
                    elem.LoadOrUnloadAsset(true);
                    ++load;
                }
            }
        }

        // Expired entries are collected first because removing from _listToCache inside its own
        // foreach would throw.
        List<ElemToCache> toRemoveFromCache = new List<ElemToCache>();
        foreach (ElemToCache elem in _listToCache)
        {
            // Strictly more than 10 units of ActualTime: an entry cached at 100 is unloaded at
            // 110.5 but not at 110.
            if( _mainClass.ActualTime - elem.TimeCached > 10 )
            {
                toRemoveFromCache.Add(elem);
            }
        }

        foreach (ElemToCache elem in toRemoveFromCache)
        {
            _listToCache.Remove(elem);
            elem.Elem.LoadOrUnloadAsset(false);
            elem.Elem = null;
        }

    }


    /// <summary>
    /// Does nothing while _listRooms is null; _firstRendering then stays true, so Update tries
    /// again every frame until the room list is set.
    /// </summary>
    private void computeFirstRendering()
    {
        if (_listRooms != null)
        {
            StartCoroutine(computeAllRendering());
        }
    }

    /// <summary>
    /// Orders the rooms and then builds the outside wall tiles, guarded by _locked; clearing
    /// _firstRendering at the end stops Update from starting it again.
    /// </summary>
    IEnumerator computeAllRendering()
    {
        if (_locked) {
            yield break;
        }
        if (_listRooms == null) {
            yield break;
        }
        _locked = true;

        _render = 0;
        // Suspends once with the current value of _started; nothing here loops until _started
        // becomes true.
        yield return _started;

        // Room ordering invalidates every room it places, so the next Update renumbers their
        // contents.
        computeRoomsOrder();

        computeTiles();
        _firstRendering = false;
        _locked = false;


    }

    #region OUTSIDE RENDERING
    /// <summary>
    /// Renumbers outside decor from 0 downward after removing decor that has come too close to a
    /// room, for example after the expand level changes from 4 to 3.
    /// </summary>
    private void computeOutsideRenderingOrder()
    {


        _dependencie.Clear();
        _visited.Clear();

        // Check if elements are still in the horizon. For example, when expand is level 4 to 3.
        CheckOustideElementPosition();


        _render = 0;

        // Ground decor (ELEMENT_SOL) is numbered first and takes 0, -1, -2 and so on, and other
        // decor continues below it. The two filtered lists are disjoint, so the shared tables
        // never receive the same key twice across the two calls.
        placeElements(_mainClass.listOutsideElements.FindAll(obj => obj.itemModel.decorType == ItemModel.TYPE_DECOR.ELEMENT_SOL), 1);
        placeElements(_mainClass.listOutsideElements.FindAll(obj => obj.itemModel.decorType != ItemModel.TYPE_DECOR.ELEMENT_SOL), 1);

        // Clearing the flag stops Update from repeating this pass until the decor is invalidated
        // again.
        _mainClass.decor.Invalidate = false;
    }

    /// <summary>
    /// Removes from the decor every outside entry that is not an OutsideObject, and every
    /// OutsideObject with a position for which some room's ToCloseOutside returns true, then
    /// destroys the entry's GameObject.
    /// </summary>
    private void CheckOustideElementPosition()
    {
        List<Element> listToRemove = new List<Element>(_mainClass.listOutsideElements.Count);
        foreach (Element elem in _mainClass.listOutsideElements)
        {
            OutsideObject outsideElem = elem as OutsideObject;
            bool toRemove = false;
            if (outsideElem == null)
            {
                listToRemove.Add(elem);
                continue;
            }

            foreach (Room room in _mainClass.listRooms)
            {
                List<Vector2> listPosition = outsideElem.PositionInsideElement();
                foreach (Vector2 position in listPosition)
                {
                    if (room.ToCloseOutside(position))
                    {
                        listToRemove.Add(outsideElem);
                        // Both loops stop at the first close position, so each element enters
                        // listToRemove at most once.
                        toRemove = true;
                        break;
                    }
                }
                if (toRemove)
                {
                    break;
                }
            }

        }

        // Removal is deferred until the scan ends, so nothing is removed while listOutsideElements
        // is being enumerated.
        foreach (Element elem in listToRemove)
        {
            _mainClass.decor.RemoveElement(elem);
            // Entries that are null, or whose Unity object is already destroyed, are still passed
            // to RemoveElement but are not destroyed again.
            if (elem != null)
            {
                Destroy(elem.gameObject);
            }
        }
        listToRemove.Clear();
    }

    #endregion

    #region OBJECT RENDERING
    private void computeObjectRenderingOrder(Room currentRoom)
    {
        _dependencie.Clear();
        _visited.Clear();

        if (currentRoom == null)
        {
            return;
        }

        // Everything in the room is numbered downward from its weight, inside the 1000-wide band
        // that placeRoom leaves below it.
        _render = currentRoom.renderingWeight;
        List<Element> listRoomElements = new List<Element>();
        listRoomElements.AddRange(currentRoom.listWallElements);
        listRoomElements.AddRange(currentRoom.listElements);
        // Wall sections with orientation 0 or 1 take the room's weight itself, above every item.
        placeWalls(currentRoom.listWallSections, 0, 1);

        // The room stays inside its band while 4 (two wall steps) plus 5 per wall-item reservation
        // plus 5 per sorted item stays under 1000; items given 0 by placeElements use no slot.
        int increment = RENDER_INCREMENT_ELEMS;
        // Each wall item reserves a slot 5 wide. With weight -1000 and two wall items, the walls
        // take -1000, the items reserve -1002 and -1007, and _render moves on to -1012.
        float[] originalWallElemDepths = new float[currentRoom.listWallElements.Count];
        int i = 0;
        // Both loops over listWallElements cast each entry to WallObject.
        foreach(WallObject wallElem in currentRoom.listWallElements)
        {
            originalWallElemDepths[i++] = _render;
            _render -= increment;
        }

        // Wall and floor items are sorted together, so wall items are compared with every other
        // item and, in the example, receive sorted values from -1012 downward.
        placeElements(listRoomElements, increment);

        i = 0;
        foreach(WallObject wallElem in currentRoom.listWallElements)
        {
            // The sorted value is kept in interractionZ_, and the visible renderQueue goes back to
            // the reserved slot just below the orientation 0 and 1 walls.
            wallElem.interractionZ_ = wallElem.renderQueue;
            wallElem.renderQueue = originalWallElemDepths[i++];
        }
        
        // Walls with orientation 2 or 3 come after all the items and take the room's lowest value.
        placeWalls(currentRoom.listWallSections, 2, 3);

        currentRoom.CalculateOccupancy();
        // Update will not renumber this room again until invalidate is set once more, for example
        // by placeRoom.
        currentRoom.invalidate = false;
    }

    /// <summary>
    /// Places the walls.
    /// </summary>
    /// <param name="listWalls">List walls.</param>
    /// <param name="orientationA">a- orientation</param>
    /// <param name="orientationB">b- orientation</param>
    void placeWalls(List<WallSection> listWalls, int orientationA, int orientationB)
    {
        // Every section with either orientation receives the same value, and the counter then
        // drops by 2 whether or not any section matched.
        List<WallSection> wallsList = listWalls.FindAll(delegate (WallSection wallSec)
        {
            if (wallSec.orientation == orientationA || wallSec.orientation == orientationB) {
                return true;
            }
            return false;
        });

        foreach (WallSection wall in wallsList)
        {
            wall.renderQueue = _render;
        }

        _render -= RENDER_INCREMENT_WALLS;
    }
   
    /// <summary>
    /// Check if the calculation of Z is needed
    /// </summary>
    /// <param name="elem"></param>
    bool isZMustBeCalculated(Element elem)
    {
        // Items placed on the ground or walkable are left out of sorting unless
        // IsWasteNeedCorrectZ asks for them; every other item is sorted.
        if (elem.itemModel.posableOnGround || elem.itemModel.canBeWalkOn)
        {
            if (elem.itemModel.IsWasteNeedCorrectZ())
            {
                return true;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Null entries and items on another object are skipped, and items that need no Z get
    /// renderQueue 0 and no slot. Each element may appear only once in the list, since
    /// Dictionary.Add rejects a repeated key in _visited or _dependencie.
    /// </summary>
    void placeElements(List<Element> listElementsInRoom, int increment)
    {
        if (listElementsInRoom == null)
        {
            return;
        }

        List<Element> personnages = new List<Element>();

        foreach (Element currentElem in listElementsInRoom)
        {
            if (currentElem == null || currentElem.isOnAnotherObject)
            {
                continue;
            }

            // Items of type 300 are cast to Character by the last loop and have their position
            // inside objects updated after every value has been assigned.
            if (currentElem.itemModel.itemTypeId == 300u)
            {
                personnages.Add(currentElem);
            }

            if (!isZMustBeCalculated(currentElem))
            {
                currentElem.renderQueue = 0;

                // Marking the item visited keeps the placement loop from giving it a slot.
                _visited.Add(currentElem, true);
                continue;
            }

            List<Element> dependancies = new List<Element>();
            // Every sortable pair is compared, so building the table grows with the square of the
            // list length.
            foreach (Element comparaisonElem in listElementsInRoom)
            {

                if (comparaisonElem == null || currentElem == comparaisonElem || comparaisonElem.isOnAnotherObject)
                {
                    continue;
                }

                if (!isZMustBeCalculated(comparaisonElem))
                {
                    continue;
                }

                bool isAfter = false;

                isAfter = compareElemPos(currentElem, comparaisonElem) > 0;

                if (isAfter)
                {
                    dependancies.Add(comparaisonElem);
                }
            }
            _dependencie.Add(currentElem, dependancies);
        }

        // Items are walked in list order; dependencies reached through recursion are numbered
        // before the item that needs them.
        foreach (Element currentElem in listElementsInRoom)
        {
            if (currentElem != null && !_visited.ContainsKey(currentElem))
            {
                place(currentElem, increment);
            }
        }

        if (personnages.Count > 0)
        {
            foreach (Character personnage in personnages)
            {
                personnage.UpdatePosCharacterInsideObject();
            }
            personnages.Clear();
        }

    }

    /// <summary>
    /// compare the pos of the both element
    /// </summary>
    /// <param name="elemA"></param>
    /// <param name="elemB"></param>
    int compareElemPos(Element elemA, Element elemB)
    {
        // Returns -1 when A lies wholly before B along x, or else wholly before B along y, and 1
        // otherwise, never 0. For example, with A at (0,0) 2 wide and B at (3,0), 0+2-1 = 1 < 3
        // gives -1, while B against A gives 1, so B lists A as a dependency and A receives the
        // higher value.
        Vector2 posA = elemA.position;
        Vector2 posB = elemB.position;

        int compare = 0;
        if (posA.x + elemA.width - 1 < posB.x)
        {
            compare = -1;
        }
        else if (posA.y + elemA.height - 1 < posB.y)
        {
            compare = -1;
        }
        else {
            compare = 1;
        }

        return compare;
    }


    /// <summary>
    /// Sorts Element 
    /// </summary>
    /// <param name="elem">Current elem.</param>
    void place(Element elem, int increment)
    {
        // Marking before recursing stops the cycles that overlapping items create, since they
        // compare 1 both ways; the cycle is cut wherever the walk entered it.
        _visited.Add(elem, true);

        if (!elem.isOnAnotherObject)
        {
            if (_dependencie.ContainsKey(elem))
            {
                List<Element> list = _dependencie[elem];
                foreach (Element elementAfter in list)
                {
                    if (!_visited.ContainsKey(elementAfter))
                    {
                        place(elementAfter, increment);
                    }
                }
            }

            // Only after every dependency is numbered does this item take the current value, so it
            // ends up lower than each of them.
            elem.renderQueue = _render;
            _render -= increment;
        }
    }

    #endregion

    #region ROOMS RENDERING
    void computeRoomsOrder()
    {

        // Starting at -1000, each room's dependencies are placed first, so a room gets a lower
        // weight than every room it comes after; each placed room is invalidated so that its
        // contents are renumbered.
        if (_listRooms == null)
        {
            Debug.Log("list rooms null");
            return;
        }

        _dependencieRoom.Clear();
        _visitedRoom.Clear();

        _render = -RENDER_INCREMENT_ROOMS;



        foreach (Room currentRoom in _listRooms)
        {
            List<Room> dependencies = new List<Room>();

            foreach (Room roomComparaison in _listRooms)
            {
                if (currentRoom == roomComparaison)
                {
                    continue;
                }

                // The same "after" rule as for items, except that rooms with id uint.MaxValue
                // count as after every other room.
                if (compareRoomPos(currentRoom, roomComparaison) > 0)
                {
                    dependencies.Add(roomComparaison);
                }

            }
            _dependencieRoom.Add(currentRoom, dependencies);


        }

        foreach (Room currentElem in _listRooms)
        {
            if (!_visitedRoom.ContainsKey(currentElem))
            {
                placeRoom(currentElem);
            }
        }
    }

    /// <summary>
    /// ONLY USE IF YOU ARE SURE!
    /// </summary>
    public void computeRoomsOrderAndPlace()
    {
        // Repeats the ordering step of computeRoomsOrder for outside callers; wall tiles are not
        // rebuilt, and every room is invalidated, so each room's contents are renumbered on the
        // next Update.
        if (_listRooms == null)
        {
            Debug.Log("list rooms null");
            return;
        }

        _dependencieRoom.Clear();
        _visitedRoom.Clear();

        _render = -RENDER_INCREMENT_ROOMS;

        foreach (Room currentRoom in _listRooms)
        {
            List<Room> dependencies = new List<Room>();

            foreach (Room roomComparaison in _listRooms)
            {
                if (currentRoom == roomComparaison)
                {
                    continue;
                }

                if (compareRoomPos(currentRoom, roomComparaison) > 0)
                {
                    dependencies.Add(roomComparaison);
                }

            }
            _dependencieRoom.Add(currentRoom, dependencies);


        }

        foreach (Room currentElem in _listRooms)
        {
            if (!_visitedRoom.ContainsKey(currentElem))
            {
                placeRoom(currentElem);
            }
        }
    }

    /// <summary>
    /// For each room whose id is not uint.MaxValue, rebuilds the outside border tiles of its
    /// orientation 2 and 3 wall sections from the neighbouring grid quarters; if several sections
    /// share an orientation, the last one in the list is used. A quarter counts as empty when it is
    /// null or its roomId is uint.MaxValue. _listRooms must have been set.
    /// </summary>
    public void computeTiles()
    {
        foreach (Room room in _listRooms)
        {
            if (room.id == uint.MaxValue)
                continue;

            List<WallSection> listWalls = room.listWallSections;
            if (listWalls == null)
            {
                Debug.LogError("No walls found for room " + room.id);
                continue;
            }

            WallSection c_westWall = null;
            WallSection c_eastWall = null;
            foreach (WallSection element in listWalls)
            {
                if (element.orientation == 2)
                    c_westWall = element;
                else if (element.orientation == 3)
                    c_eastWall = element;
            }
            if (c_westWall == null && c_eastWall == null)
                continue;

            if (c_westWall != null)
            {
                c_westWall.ResetTiles();
                // Scans the row just past the room along y, from one column before it to its last
                // column; for a room at (0,0) of size 3×2 that is quarters (-1,2) to (2,2). An
                // empty quarter is inner when the quarter one step back in x holds a room, outer
                // when the quarter one step back in y is empty, and normal otherwise; for (0,2)
                // those checks look at (-1,2) and (0,1).
                for (int i = -1; i < room.sizeX; ++i)
                {
                    //Check if currentTile is an outside border
                    Vector2 currentTile = room.position + new Vector2(i, room.sizeY);
                    Quarter queryQuarter = Main.Instance.grid.GetQuarterAt(currentTile);
                    if (queryQuarter == null || queryQuarter.roomId == uint.MaxValue)
                    {
                        //Check for inner border
                        Quarter innerBorder = Main.Instance.grid.GetQuarterAt(currentTile + new Vector2(-1f, 0f));
                        Quarter outerBorder = Main.Instance.grid.GetQuarterAt(currentTile + new Vector2(0f, -1f));

                        //It's an inner border
                        if (innerBorder != null && innerBorder.roomId != uint.MaxValue)
                        {
                            c_westWall.AddTile(i, OUTSIDE_BORDER_TYPE.BORDER_INNER);
                        }
                        //It's an outer border
                        else if (outerBorder == null || outerBorder.roomId == uint.MaxValue)
                        {
                            c_westWall.AddTile(i, OUTSIDE_BORDER_TYPE.BORDER_OUTER);
                        }
                        //It's a normal tile
                        else
                        {
                            c_westWall.AddTile(i, OUTSIDE_BORDER_TYPE.BORDER_NORMAL);
                        }

                    }
                }
            }

            if (c_eastWall != null)
            {
                c_eastWall.ResetTiles();
                // Scans the column just past the room along x, from one row before it to its last
                // row. A tile is added only when that quarter and the one at (+1,-1) from it are
                // both empty; it is outer when the quarter one step back in x, which lies in the
                // room's own area for i of 0 or more, is also empty, and normal otherwise.
                for (int i = -1; i < room.sizeY; ++i)
                {
                    //Check if currentTile is an outside border
                    Vector2 currentTile = room.position + new Vector2(room.sizeX, i);
                    Quarter queryQuarter = Main.Instance.grid.GetQuarterAt(currentTile);
                    //Check the northEast tile
                    Quarter northEastBorder = Main.Instance.grid.GetQuarterAt(currentTile + new Vector2(1f, -1f));
                    if (queryQuarter == null || queryQuarter.roomId == uint.MaxValue)
                    {
                        if (northEastBorder == null || northEastBorder.roomId == uint.MaxValue)
                        {
                            //Check the north tile
                            Quarter northBorder = Main.Instance.grid.GetQuarterAt(currentTile + new Vector2(-1f, 0f));
                            //Outer border
                            if (northBorder == null || northBorder.roomId == uint.MaxValue)
                            {
                                c_eastWall.AddTile(i, OUTSIDE_BORDER_TYPE.BORDER_OUTER);
                            }
                            else
                            {
                                c_eastWall.AddTile(i, OUTSIDE_BORDER_TYPE.BORDER_NORMAL);
                            }
                        }
                    }
                }
                //Check NorthEastCorner
                Vector2 northEast = room.position + new Vector2(room.sizeX, room.sizeY);
                {
                    Quarter queryQuarter = Main.Instance.grid.GetQuarterAt(northEast);
                    Quarter eastIntern = Main.Instance.grid.GetQuarterAt(northEast + new Vector2(-1f, 0f));
                    Quarter northIntern = Main.Instance.grid.GetQuarterAt(northEast - new Vector2(0f, -1f));
                    //No room at Northeast
                    if (queryQuarter == null || queryQuarter.roomId == uint.MaxValue)
                    {
                        //No room at east
                        if (eastIntern == null || eastIntern.roomId == uint.MaxValue)
                        {
                            //No room at north
                            if (northIntern == null || northIntern.roomId == uint.MaxValue)
                            {
                                //Outer border
                                c_eastWall.AddTile((int)room.sizeY, OUTSIDE_BORDER_TYPE.BORDER_OUTER);
                            }
                        }
                    }
                }
            }

            if (c_eastWall != null)
            {
                // Outside tiles are created only after every AddTile call for the room has been
                // made.
                c_eastWall.CreateOutsideTiles();
            }
            if (c_westWall != null)
            {
                c_westWall.CreateOutsideTiles();
            }
        }
    }

    private int compareRoomPos(Room roomA, Room roomB)
    {
        Vector2 posA = roomA.position;
        Vector2 posB = roomB.position;
        uint idA = roomA.id;
        uint idB = roomB.id;
        
        int compare = 0;

        // A room with id uint.MaxValue comes after the other one: A having it returns 1, otherwise
        // B having it returns -1, and two such rooms give 1 both ways.
        if (idA == uint.MaxValue || idB == uint.MaxValue)
        {
            if (idA == uint.MaxValue)
            {
                compare = 1;
            }
            else {
                compare = -1;
            }
        }
        else if (posA.x + roomA.sizeX - 1 < posB.x)
        {
            compare = -1;
        }
        else if (posA.y + roomA.sizeY - 1 < posB.y)
        {
            compare = -1;
        }
        else {
            compare = 1;
        }

        return compare;
    }


    void placeRoom(Room room)
    {
        // Marking before recursing keeps rooms that compare 1 against each other from recursing
        // forever.
        _visitedRoom.Add(room, true);

        if (_dependencieRoom.ContainsKey(room))
        {
            List<Room> list = _dependencieRoom[room];
            foreach (Room elementAfter in list)
            {
                if (!_visitedRoom.ContainsKey(elementAfter))
                {
                    placeRoom(elementAfter);
                }
            }
        }

        // Each room takes the current weight and is invalidated; the 1000 step leaves a band for
        // its walls and items.
        room.renderingWeight = _render;
        room.invalidate = true;
        _render -= RENDER_INCREMENT_ROOMS;
    }
    #endregion

    #region accesseur
    /// <summary>
    /// Write-only; the first-rendering pass and computeTiles use this list, while Update iterates
    /// Main's own listRooms.
    /// </summary>
    public List<Room> listRooms
    {
        set
        {
            _listRooms = value;
        }
    }

    public bool FirstRender
    {
        get
        {
            return _firstRendering;
        }
        // Setting true reruns room ordering and tiles and invalidates the decor; in either case
        // the unload queue is emptied without unloading anything, so those assets stay loaded
        // until they are queued again. Start must already have run, since _mainClass and
        // _listToCache are used here.
        set
        {
            _firstRendering = value;

            if (_firstRendering)
            {
                _mainClass.decor.Invalidate = true;
            }

            _listToCache.Clear();
        }
    }

    #endregion
}
