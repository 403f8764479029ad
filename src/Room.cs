/*
 * Runtime model of one room. It wraps a RoomInformation record and sorts placed elements into a
 * floor list or a wall list, and also into a grid of Quarter cells indexed by offset from the
 * room's origin. It also tracks doors, wall sections and the characters spawned for friend
 * helpers. InitRoom must run first, because nearly every member reads _information or the lists it
 * creates. While the room is incomplete, a construction object and a RoomParameter countdown are
 * shown; setting Status to COMPLETE, directly or through PayToFinish, removes them along with the
 * helpers. Changes to contents, status or rendering weight raise the invalidate flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MelviFen.Unity;

public class Room : MonoBehaviour {
	public enum RoomStatus {INCOMPLETE, COMPLETE, BUILDING = INCOMPLETE, AREA = INCOMPLETE}; // BUILDING and AREA: names used for a room still under construction

	/// <summary>
	/// These are initial list capacities only; the lists still grow past them.
	/// </summary>
	protected const int MAX_ELEMENT_IN_ROOM = 300;
	protected const int MAX_WALL_ELEMENT_IN_ROOM = 300;
	protected const int WALL_SECTION_IN_ROOM = 4;

	private RoomInformation _information;

	private int	_renderingWeight;
	private bool _invalidate = false;

	/// <summary>
	/// PayToFinish sets this just before completing the room, so the FinishRoomLog written by the
	/// Status setter records a paid finish.
	/// </summary>
	private bool _payToFinish = false;

	private List<Element> _listElements;
	private List<WallSection> _listWallSections;
	private List<Element> _listWallElements;
	/// <summary>
	/// Indexed [x, y] by tile offset from the room's Position; a cell stays null until AddQuarter
	/// fills it.
	/// </summary>
	private Quarter[,] _quarterTab;
	/// <summary>
	/// List indices are passed to WaitForPlayFriendHelperAnim, so clearing this list makes pending
	/// animations find nothing.
	/// </summary>
	private List<Character> _listPerfectHelper;
	private List<WallObject> _doors;
	private bool _visible = true;

	private GroundPlane _ground;
	/// <summary>
	/// Shown only while the room is incomplete; created by CreateObjectConstruct and destroyed when
	/// Status becomes COMPLETE or the room is destroyed.
	/// </summary>
	private Element	_constructElement;
	private RoomParameter _paramConstruct;

	public void InitRoom(RoomInformation info) {
		_information = info;
		_listElements = new List<Element>(MAX_ELEMENT_IN_ROOM);
		_listWallSections = new List<WallSection>(WALL_SECTION_IN_ROOM);
		_listWallElements = new List<Element>(MAX_WALL_ELEMENT_IN_ROOM);
		_quarterTab = new Quarter[sizeX, sizeY];
		_doors = new List<WallObject>();
		_listPerfectHelper = new List<Character>();
		_ground = null;
		_invalidate = false;
		_visible = true;
	}

	public void OnClick() {
		if (_paramConstruct != null) {
			_paramConstruct.OnClick();
		}
	}

	#region Helpers
	public int GetFriendHelpersCount() {
		int result = 0;
		if (_information != null) {
			result = _information.GetFriendHelpersCount();
		}
		return result;
	}

	public bool IsMoreFriendHelperAllowed() {
		bool result = false;
		if (_information != null) {
			result = _information.IsMoreFriendHelperAllowed();
		}
		return result;
	}

	/// <summary>
	/// Skips ids already present, then rebuilds every helper character from the full id list, not
	/// only the new ones.
	/// </summary>
	public void AddFriendHelpers(List<PlayerModel> listHelpersAdd) {
		foreach (PlayerModel pm in listHelpersAdd) {
			if (!_information.ListFriendIdHelpers.Contains(pm.id)) {
				_information.ListFriendIdHelpers.Add(pm.id);
			}
		}

		UpdateFriendHelpers ();
	}

	/// <summary>
	/// Stores the ids as given, without removing duplicates, so a repeated id spawns one character
	/// per occurrence in UpdateFriendHelpers.
	/// </summary>
	public void SetFriendHelpers(List<uint> newHelpers) {
		_information.ListFriendIdHelpers.Clear ();
		_information.ListFriendIdHelpers.AddRange (newHelpers);

		UpdateFriendHelpers();
	}

	/// <summary>
	/// Emptying the list afterwards makes pending animation coroutines fail their index check
	/// instead of reaching a destroyed character.
	/// </summary>
	private void DestroyHelpers() {
		foreach (Character pm in _listPerfectHelper) {
			Main.Instance.RemoveElement(pm);
			Destroy (pm);
		}
		_listPerfectHelper.Clear();
	}

	public void UpdateFriendHelpers() {
		DestroyHelpers ();
		
		// An id with no match in the player's friend list stays stored but gets no character.
		foreach (uint idFriend in _information.ListFriendIdHelpers) {
			PlayerModel friend = Main.Instance.Player.listFriend.Find(obj => obj.id == idFriend);
			if (friend != null) {
				InitFriendHelper(friend);
			}
		}
	}
	#endregion

	public bool isFinished() {
		return (Status == RoomStatus.COMPLETE);
	}

	private void Update () {
		// The countdown is created only once: after ShowTimeLeft sets _paramConstruct, this test
		// fails and Update no longer calls it.
		if ((Status == RoomStatus.INCOMPLETE) 
		    && (_paramConstruct == null) 
		    && (_constructElement != null)
		    && (_constructElement.IsAssetLoaded())) {
			ShowTimeLeft ();
		}

		// A screenshot is requested only when there is at least one wall section and a ground
		// plane, and all of them report complete.
		if (_information.ScreenShotOnceOver) {
			bool tmpComplete = true;
			if (_listWallSections != null && _listWallSections.Count > 0) {
				foreach (WallSection ws in _listWallSections) {
					tmpComplete = (tmpComplete && ws.isComplete);
				}
			} else {
				tmpComplete = false;
			}

			if (_ground != null) {
				tmpComplete = (tmpComplete && _ground.isComplete);
			} else {
				tmpComplete = false;
			}

			if (tmpComplete) {
				Main.Instance.ScreenShotRoom(this);
			}
		}
	}

	private void InitFriendHelper(PlayerModel friend) {
		friend.perfectMan = null;
		// Sets the IADISABLE state bit and resets the first five gauges to their initial maxima
		// before the character is placed.
		friend.SetBitState(PMState.TYPE.IADISABLE, true, false);
		
		for (int i = 0; i < 5; ++i) {
			friend.SetGauge((GDConst.GAUGES)i, (int)GDModel.instance.gaugesMaxInit[i], 0, false, Mathf.FloorToInt(Main.Instance.gameTime));
		}
		// Integer Random.Range excludes its max, so the spawn x lies in [position.x, position.x +
		// sizeX), for example 10 to 13 for a room at x 10 that is 4 wide.
		Character cha = Main.Instance.CreatePerfectManOnScene(friend, (uint)UnityEngine.Random.Range((int)position.x, (int)(position.x + sizeX)), (uint)UnityEngine.Random.Range((int)position.y, (int)(position.y + sizeY)));
		int nb = _listPerfectHelper.Count;
		_listPerfectHelper.Add(cha);

		cha.RotateModel(UnityEngine.Random.Range(-180, 180));

		// The lower bound of the delay grows with the index, so index 2 waits between 0.5 and 1.5
		// seconds, which staggers the animations.
		StartCoroutine (WaitForPlayFriendHelperAnim(nb, UnityEngine.Random.Range(0.25f*nb, 1.5f)));
	}

	/// <summary>
	/// Takes an index rather than the character so it can detect a list cleared by DestroyHelpers
	/// during the wait. It then polls each frame until the model exists before calling PlayTag.
	/// </summary>
	protected IEnumerator WaitForPlayFriendHelperAnim(int _perfectHelperIdx, float _waitingDuration) {
		yield return new WaitForSeconds (_waitingDuration);
		if(_listPerfectHelper != null 
		   && _listPerfectHelper.Count > _perfectHelperIdx
		   && _perfectHelperIdx >= 0
		   && _listPerfectHelper[_perfectHelperIdx] != null)
		{
			while(_listPerfectHelper[_perfectHelperIdx].ModelCharac == null)
			{
				yield return null;
			}
			_listPerfectHelper[_perfectHelperIdx].PlayTag(21, true);
		}
	}

	/// <summary>
	/// Asks every filled cell to recompute its occupancy; null cells are skipped.
	/// </summary>
	public void CalculateOccupancy() {
		Quarter[,] tab = _quarterTab;
		int xL = tab.GetLength(0);
		int yL = tab.GetLength(1);
		for (int x = 0; x < xL; x++) {
						for (int y = 0; y < yL; y++) {
								Quarter iq = tab [x, y];
								if (iq != null) {
										iq.CalculateOccupancy ();
								}
						}
				}	
	}

	/// <summary>
	/// Counts wall elements whose item type id is 401; AddElement keeps these at the front of the
	/// wall list.
	/// </summary>
	public uint getNbWastesOnWall() {
		uint result = 0;
		foreach (Element elem in _listWallElements) {
			if (elem.ElemModel.itemModel.itemTypeId == 401u) {
				result ++;
			}
		}
		return result;
	}

	/// <summary>
	/// Wall objects and wall decorations go to the wall list and anything else to the floor list. A
	/// repeated add leaves the lists unchanged but still registers the element again with its cells
	/// and with DisasterManager.
	/// </summary>
	public void AddElement(Element elemToAdd) {
		if (elemToAdd == null) {
			return;
		}
		if (elemToAdd.itemModel != null && (elemToAdd.itemModel.wallObject || elemToAdd.itemModel.wallDecoration)) {
			if(!_listWallElements.Contains(elemToAdd)) {
				if(elemToAdd.ElemModel.itemModel.itemTypeId == 401u){
					_listWallElements.Insert(0,elemToAdd);
				} else {
					_listWallElements.Add(elemToAdd);
				}
			}
		}else{
			if (!_listElements.Contains(elemToAdd)){
				_listElements.Add(elemToAdd);
			}
		}
		
		// Precondition: every covered cell must already have been filled by AddQuarter, because
		// the cell is used without a null check.
		if(elemToAdd.itemModel != null && _quarterTab.Length != 0){
			Vector2 posTmp = new Vector2(elemToAdd.position.x - _information.Position.x, elemToAdd.position.y - _information.Position.y);
			
			for(int i = 0; i < elemToAdd.width; ++i) {
				for(int j = 0; j < elemToAdd.height; ++j) {
					// Clamping folds an overhanging footprint onto the border cells: a 3-wide
					// element at offset 2 in a 4-wide room marks columns 2, 3 and 3.
					int posX = Mathf.Clamp(Mathf.RoundToInt(posTmp.x) + i, 0, (int)sizeX - 1);
					int posY = Mathf.Clamp(Mathf.RoundToInt(posTmp.y) + j, 0, (int)sizeY - 1);
					if (posX >= 0 && posX < sizeX && posY >= 0 && posY < sizeY) {
						_quarterTab[posX, posY].AddElem(elemToAdd);
					} else {
						Debug.LogError("Position " + posTmp + " not in room " + id);
					}
				}
			}
		}
		elemToAdd.roomId = id;
		
		invalidate = true;

		DisasterManager.instance.AddElem(elemToAdd);
	}

	/// <summary>
	/// Refuses elements tagged with another room's id. Quarter links are cleared whatever the list
	/// removal returns, but roomId is reset to uint.MaxValue and DisasterManager is told only when
	/// the element was in a list.
	/// </summary>
	public bool RemoveElement(Element elemToRemove) {
		if (elemToRemove == null || elemToRemove.roomId != id) {
			return false;
		}

		bool result = false;
		if (elemToRemove.itemModel != null &&
		    (elemToRemove.itemModel.wallObject || elemToRemove.itemModel.wallDecoration)) {
			result = _listWallElements.Remove(elemToRemove);
		} else {
			result = _listElements.Remove(elemToRemove);
		}

		// Iterates over a copy so that RemoveElem can change the element's quarterList without
		// disturbing this loop.
		List<Quarter> list = new List<Quarter>(elemToRemove.quarterList);
		foreach (Quarter q in list) {
			q.RemoveElem(elemToRemove);
		}

		if (result) {
			invalidate = true;

			DisasterManager.instance.RemoveElem(elemToRemove);
			elemToRemove.roomId = uint.MaxValue;
		}

		return result;
	}

	public void AddDoor(WallObject door) {
		_doors.Add(door);
	}

	public void RemoveDoor(WallObject door) {
		_doors.Remove(door);
	}

	/// <summary>
	/// A quarter outside the room's grid is ignored, and one at an offset already filled replaces
	/// the previous cell.
	/// </summary>
	public void AddQuarter(Quarter toAdd) {
		int posX = Mathf.RoundToInt(toAdd.position.x - position.x);
		int posY = Mathf.RoundToInt(toAdd.position.y - position.y);

		if (posX >= 0 
		    && posY >= 0
		    && posX < sizeX
		    && posY < sizeY) {
			_quarterTab[posX, posY] = toAdd;
		}
	}

	#region Getters/Setters
	public List<WallObject> Doors{
		get{return _doors;}
	}

	public void AddWallSection(WallSection wall) {
		if(!_listWallSections.Contains(wall)) {
			_listWallSections.Add(wall);
		}
	}

	/// <summary>
	/// Empties and drops both element lists, then destroys the walls, the construct object and the
	/// countdown before the room's own GameObject. After this, element calls on the room meet null
	/// lists.
	/// </summary>
	public void DestroyRoom() {
		_listElements.Clear();
		_listWallElements.Clear();
		_listElements = null;
		_listWallElements = null;
		
		DestroyWalls();

		if (_constructElement != null) {
			Destroy(_constructElement.gameObject);
		}
		_constructElement = null;

		if (_paramConstruct != null) {
			Destroy(_paramConstruct.gameObject);
		}
		_paramConstruct = null;

		Destroy(gameObject);
	}

	public void DestroyWalls() {
		foreach(WallSection pM in _listWallSections) {
			if(pM != null) {
				Destroy(pM.gameObject);
			}
		}
		_listWallSections.Clear();
	}

	public void CreateObjectConstruct() {
		if (_constructElement == null) {
			List<ItemModel> itemList = ItemModel.GetItemModelType(4u, false);
			if(itemList.Count > 0) {
				// Centred placement: for a room at (10, 10) of size 5 by 4, uint division gives 2
				// and 2, so the object sits at (11, 11).
				Vector2 posElement = new Vector2(Mathf.Round(position.x + (sizeX/2)) - 1 , Mathf.Round(position.y + (sizeY/2)) - 1);
				ElementModel elemModel = new ElementModel(0, itemList[0], posElement, "front1", 0, ElementModel.ElemState.NORMAL);
				_constructElement = ObjectFactory.instance.createObject(elemModel,
				                                                        Main.Instance.parentGameScene, false);
				// Kept one below the room's weight; the renderingWeight setter repeats this
				// whenever the weight changes.
				_constructElement.renderQueue = renderingWeight - 1;
				_constructElement.roomId = id;
				
				_constructElement.LoadOrUnloadAsset(true);
			}
		}
	}

	public bool contain(Vector2 pos) {
		return (_information.ContainsPos(pos));
	}

	/// <summary>
	/// True when pos lies in the half-open box from Position to Position plus size, computed from
	/// the size directly rather than through ContainsPos.
	/// </summary>
	public bool ToCloseOutside(Vector2 pos) {
		return (pos.x >= _information.Position.x && pos.x < _information.Position.x + sizeX && pos.y >= _information.Position.y && pos.y < _information.Position.y + sizeY);
	}

	/// <summary>
	/// A position counts as wall when contain accepts it and its x or y equals Position or Position
	/// plus size.
	/// </summary>
	public bool hasWall(Vector2 pos) {
		bool result = false;
		if (contain(pos)) {
			if (pos.x == _information.Position.x || pos.x == _information.Position.x + sizeX ||
			    pos.y == _information.Position.y || pos.y == _information.Position.y + sizeY) {
				result = true;
			}
		}
		return result;
	}
	#endregion

	#region Renderer
	/// <summary>
	/// Anchors the countdown at the largest x and the largest y over the active box colliders under
	/// layer_item. These may come from different colliders, and with no colliders both stay at
	/// float.MinValue.
	/// </summary>
	private void ShowTimeLeft() {
		if (_constructElement != null) {
			if (_paramConstruct == null) {
				Vector2 maxHeightElem = new Vector2(float.MinValue, float.MinValue);
				
				UMovieClipBase bmc = _constructElement.FindByName("layer_item");
				if (bmc != null) {
					BoxCollider[] colList = bmc.GetComponentsInChildren<BoxCollider>(false);
					
					if( colList.Length > 0) {
						foreach(BoxCollider tmpC in colList) {
							if (tmpC.bounds.max.y > maxHeightElem.y) {
								maxHeightElem.y = tmpC.bounds.max.y;
							}
							if (tmpC.bounds.max.x > maxHeightElem.x) {
								maxHeightElem.x = tmpC.bounds.max.x;
							}
						}
					}
				}
				
				GameObject go = new GameObject();
				_paramConstruct = go.AddComponent<RoomParameter>();
				_paramConstruct.SetRoomParameter(this, new Vector3(maxHeightElem.x, maxHeightElem.y, 0.0f));
			}
			_paramConstruct.Show();
		}
	}
	#endregion


	#region Getters/Setters
	public Vector2 position {
		get { return (_information.Position);}
		set { _information.Position = value;}
	}

	public uint id {
		get { return (_information.Id);}
	}

	public uint sizeX {
		get { return ((uint)_information.SizeX);}
	}

	public uint sizeY {
		get { return ((uint)_information.SizeY);}
	}

	public uint floorItemId {
		get { return (_information.FloorItemId);}
		set { _information.FloorItemId = value;}
	}

	public uint upLeft {
		get { return (_information.UpLeftWallId);}
		set { _information.UpLeftWallId = value;}
	}

	public uint upRight {
		get { return (_information.UpRightWallId);}
		set { _information.UpRightWallId = value;}
	}

	public uint downLeft {
		get { return (_information.DownLeftWallId);}
		set { _information.DownLeftWallId = value;}
	}

	public uint downRight {
		get { return (_information.DownRightWallId);}
		set { _information.DownRightWallId = value;}
	}

	/// <summary>
	/// These getters return the internal lists themselves, so callers that edit them skip the
	/// duplicate check, grid and DisasterManager work done by AddElement.
	/// </summary>
	public List<Element> listWallElements {
		get { return (_listWallElements);}
	}

	public List<WallSection> listWallSections {
		get { return (_listWallSections);}
	}

	public List<Element> listElements {
		get { return (_listElements);}
	}

	public Quarter[,] QuarterInRoom {
		get {return (_quarterTab);}
	}
	
	public void SetGroundPlane(GroundPlane ground) {
		_ground = ground;
	}
	
	/// <summary>
	/// A flattened copy in C# array order, with y varying fastest within each x; unfilled cells
	/// appear as null entries.
	/// </summary>
	public List<Quarter> QuarterList{
		get { var flatten = new List<Quarter>(_quarterTab.Length); 
			foreach (var item in _quarterTab) { flatten.Add(item); } 
			return flatten; }
	}

	/// <summary>
	/// Side effects run only on a real change. Reaching COMPLETE destroys the construction visuals,
	/// clears helper ids and characters and logs the finish; any other value creates the construct
	/// object. The value and invalidate are written either way.
	/// </summary>
	public RoomStatus Status{
		get { return _information.Status;}
		set { 
			if(value != _information.Status) {
				if(value == RoomStatus.COMPLETE) {
					if (_constructElement != null) {
						Destroy(_constructElement.gameObject);
						_constructElement = null;
					}
					if (_paramConstruct != null) {
						Destroy(_paramConstruct.gameObject);
						_paramConstruct = null;
					}

					_information.ListFriendIdHelpers.Clear();
					DestroyHelpers();

					ActionLoggerManager.instance.AddAction(new FinishRoomLog(id, _payToFinish));
				} else {
					CreateObjectConstruct();
				}
			}
			_information.Status = value; 
			invalidate = true;
		}
	}

	/// <summary>
	/// T's enum values are read as item type ids; a repeated value yields the matching elements
	/// twice.
	/// </summary>
	public List<Element> GetElementTypeList<T>() {
		return GetElementTypeList(Utils.GetEnumValuesList<T>());
	}

	public List<Element> GetElementTypeList(List<int> _itemTypeList) {
		List<Element> result = new List<Element>();
		if (_itemTypeList != null) {
			foreach (int itemTypeGD in _itemTypeList) {
				uint itemType = (uint) itemTypeGD;
				result.AddRange(GetElementTypeList(itemType));
			}
		}
		return result;
	}

	/// <summary>
	/// A negative id matches nothing, so it returns an empty list instead of being cast to a large
	/// uint.
	/// </summary>
	public List<Element> GetElementTypeList(int itemType) {
		if (itemType < 0) {
			return new List<Element>();
		}
		return GetElementTypeList((uint) itemType);
	}

	/// <summary>
	/// Scans floor elements and then wall elements, skipping null elements and those without an
	/// item model.
	/// </summary>
	public List<Element> GetElementTypeList(uint itemType) {
		List<Element> result = new List<Element>(_listElements.Count);

		foreach (var element in _listElements) {
			if (element != null && element.itemModel != null && element.itemModel.itemTypeId == itemType) {
				result.Add (element);
			}
		}
		if (listWallElements != null) {
			foreach (var element in listWallElements) {
				if (element != null && element.itemModel != null && element.itemModel.itemTypeId == itemType) {
					result.Add (element);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// For each door, takes Room1 if it is set and is not this room, otherwise Room2 under the same
	/// test. uint.MaxValue means no room, and each id is listed once.
	/// </summary>
	public List<uint> GetRoomLink() {
		List<uint> result = new List<uint>();
		foreach (WallObject woDoors in _doors) {
			if (woDoors.Room1 != uint.MaxValue && woDoors.Room1 != id) {
				if (!result.Contains(woDoors.Room1)) {
					result.Add(woDoors.Room1);
				}
			} else {
				if (woDoors.Room2 != uint.MaxValue && woDoors.Room2 != id) {
					if (!result.Contains(woDoors.Room2)) {
						result.Add(woDoors.Room2);
					}
				}
			}
		}
		return result;
	}

	public RoomInformation GetInfoRoom() {
		return _information;
	}

	public int renderingWeight
	{
		get {return (_renderingWeight);}
		set {
			_renderingWeight = value;
			
			if(_constructElement != null) {
				_constructElement.renderQueue = _renderingWeight - 1;
			}

			invalidate = true;
		}
	}

	/// <summary>
	/// Raised by element, status and weight changes; nothing in this class lowers it after
	/// InitRoom.
	/// </summary>
	public bool invalidate
	{
		get { return (_invalidate);}
		set { _invalidate = value;}
	}
	#endregion

	// Duration - (Time - StartTime) - Passe gratuite Helper
	public double Duration { 
		get {
			return _information.Duration;
		}
	}
	
	public double StartTime {
		get { 
			return _information.StartTime;
		}
	}

	public double TimeLeft {
		get {
			// Every stored helper id counts, found among friends or not. With Duration 3600,
			// elapsed 600, two helpers and a bonus of 10, the result is 3600 - 600 - 1200 = 1800.
			double result = Duration - (Main.Instance.ActualTime - StartTime) - (_information.ListFriendIdHelpers.Count * GDModel.instance.room_bonusDurationFriend * 60);
			// The result is floored at zero through a float, so large values lose precision.
			result = Mathf.Max(0, (float) result);
			return result;
		}
	}
	
	public int CurrentPrice {
		get { 
			double roomMax = _information.PriceToFinish;
			double timeCoef = 0;
			if (Duration > 0) {
				timeCoef = TimeLeft / Duration;
			}
			// The price falls linearly with the time left and is truncated: a price of 100 with
			// 1800 of 3600 left gives 50, and a Duration of zero or less gives 0.
			return (int) Math.Max(0, roomMax * timeCoef);
		}
	}
	
	public List<uint> ListHelper {
		get {
			return _information.ListFriendIdHelpers;
		}
	}
	
	public int MaxHelper {
		get {
			return _information.MaxHelpers;
		}
	}

	public ItemModel RoomModel {
		get { return _information.Model;}
	}

	public bool PayToFinish() {
		int price = CurrentPrice;

		if (Main.Instance.Player != null) {
			if (Main.Instance.Player.Money >= price) {
				Main.Instance.myPerfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.FINISH_BUILD_ROOM, string.Empty, string.Empty, string.Empty), CharacterConstants.TYPE_GAINS.MONEY, -price);
				// The flag is set before Status so that the completion log records a paid finish;
				// the negative gain just above deducts the price.
				_payToFinish = true;
				Status = RoomStatus.COMPLETE;
			} else {
				// Without enough money, only the popup opens and the room is left unchanged.
				PopupManager.instance.OpenPopup("popup_no_money", new object[3]{PopupNoMoney.MODE.ADD, Main.Instance.Player.Money < price, false});
			}
		}
		return false;
	}
}
