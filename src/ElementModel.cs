using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item owned by the player: links a static ItemModel to a place (grid position, orientation,
/// room, support object or container) and to its own wear (usury, dirt, quality, use count).
/// Usury and dirt are kept as a value stamped with the owner's wear clock (PlayerModel.UsuryTime /
/// DirtTime) and grow with that clock at the item's speed; the server stores the same pair.
/// The statics hand out the unique instance ids that the server uses as array positions.
/// </summary>
public class ElementModel
{
	public enum ElemState
	{
		NORMAL,
		CARDBOARD_BOX,
		OUT_OF_ORDER
	}

	/// <summary>
	/// The item speeds ("speedpoints" for usury, "speed" for dirt) are points gained per hour of
	/// wear clock.
	/// </summary>
	private const float WEAR_TIME_UNIT = 3600f;
	private const int QUALITY_MAX = 100;

	#region unique ids
	private static uint s_uniqueElemId = 1;
	private static List<uint> s_listIdFree = new List<uint>();

	/// <summary>Next never-used id (set from the player's data).</summary>
	public static uint UniqueElemId
	{
		get { return s_uniqueElemId; }
		set { s_uniqueElemId = value; }
	}

	/// <summary>Ids released by destroyed elements, handed out again before new ones.</summary>
	public static List<uint> ListIdFree
	{
		get { return s_listIdFree; }
		set { s_listIdFree = (value != null) ? value : new List<uint>(); }
	}

	/// <summary>
	/// Gives the id of an element back to the free list. Id 0 (no id yet) is never released.
	/// </summary>
	public static void ReleaseElem(ElementModel _elem)
	{
		if (_elem == null || _elem.id == 0)
			return;
		if (!s_listIdFree.Contains(_elem.id))
			s_listIdFree.Add(_elem.id);
	}

	private static uint TakeFreeId()
	{
		// Position 0 of the server array is never an element.
		while (s_listIdFree.Count > 0)
		{
			uint freeId = s_listIdFree[0];
			s_listIdFree.RemoveAt(0);
			if (freeId != 0)
				return freeId;
		}
		if (s_uniqueElemId == 0)
			s_uniqueElemId = 1;
		return s_uniqueElemId++;
	}
	#endregion

	#region fields
	private uint m_id;
	public ItemModel itemModel;
	public Vector2 position;
	public uint roomId = uint.MaxValue;
	public ElemState stateElem = ElemState.NORMAL;
	public Element element;

	// Footprint in grid cells along x and y for the current orientation.
	public uint width;
	public uint height;
	// Zone size of the item when the element was last saved; 0 when none was recorded.
	public uint QuarterWidth;
	public uint QuarterHeight;

	private string m_orientation = "front1";

	// Support objects.
	public List<StandardObject> listObjectOnThisObject = new List<StandardObject>();
	public StandardObject objectThisIsOn;
	public uint idObjectThisIsOn;
	public int idPosOnOject;
	public bool isOnAnotherObject;

	// Purchase and placement.
	public bool yetToBuy;
	public ShopModel.TYPE_SHOP2 shopFrom;
	public float promo = 1f;
	public bool undefinedLocation;
	public bool isUsedByActivity;
	public bool ErrorLoading;
	public bool isBeingDestroyed;

	// Wear: raw value at the stamp time of the owner's wear clock.
	public int lastValueUsury;
	public float lastInfoUsury;
	public int lastValueDirt;
	public float lastInfoDirt;
	private int m_qualityMax = QUALITY_MAX;

	private bool m_isStocked;
	private int m_useCount;
	private int m_appearAnimTag = -1;

	// Interest per activity id: value and the game time it was stamped.
	private Dictionary<uint, float> m_interestValue = new Dictionary<uint, float>();
	private Dictionary<uint, float> m_interestTime = new Dictionary<uint, float>();
	private const float INTEREST_MAX = 100f;
	#endregion

	#region constructors
	/// <summary>An element with a known id (0 = no id yet, see InitId).</summary>
	public ElementModel(uint _id, ItemModel _itemModel, Vector2 _position, string _orientation, int _idPosOnObject = 0, ElemState _state = ElemState.NORMAL)
	{
		Init(_id, _itemModel, _position, _orientation, _idPosOnObject, _state);
	}

	public ElementModel(int _id, ItemModel _itemModel, Vector2 _position, string _orientation, int _idPosOnObject = 0, ElemState _state = ElemState.NORMAL)
	{
		Init((uint)Math.Max(_id, 0), _itemModel, _position, _orientation, _idPosOnObject, _state);
	}

	/// <summary>A new element: it takes a fresh unique id at once.</summary>
	public ElementModel(ItemModel _itemModel, Vector2 _position, string _orientation, int _idPosOnObject = 0, ElemState _state = ElemState.NORMAL)
	{
		Init(0, _itemModel, _position, _orientation, _idPosOnObject, _state);
		InitId();
	}

	private void Init(uint _id, ItemModel _itemModel, Vector2 _position, string _orientation, int _idPosOnObject, ElemState _state)
	{
		m_id = _id;
		itemModel = _itemModel;
		position = _position;
		idPosOnOject = _idPosOnObject;
		stateElem = _state;
		if (_itemModel != null)
		{
			width = _itemModel.zonewidth;
			height = _itemModel.zoneheight;
			QuarterWidth = _itemModel.zonewidth;
			QuarterHeight = _itemModel.zoneheight;
		}
		// The footprint above is the one of "front1"; another orientation swaps it if needed.
		m_orientation = "front1";
		SetOrientation(string.IsNullOrEmpty(_orientation) ? "front1" : _orientation);
		lastInfoUsury = CurrentUsuryClock();
		lastInfoDirt = CurrentDirtClock();
	}
	#endregion

	#region id
	public uint id
	{
		get { return m_id; }
	}

	/// <summary>Gives the element a unique id if it has none.</summary>
	public void InitId()
	{
		if (m_id == 0)
			m_id = TakeFreeId();
	}

	public uint GetItemTypeId()
	{
		return itemModel != null ? itemModel.itemTypeId : 0;
	}

	public override string ToString()
	{
		string name = (itemModel != null && itemModel.id != 0) ? itemModel.getDebugName() : string.Empty;
		return "ElementModel id=" + m_id + " itemId=" + (itemModel != null ? itemModel.id : 0) + " ('" + name + "') pos=" + position + " " + m_orientation;
	}
	#endregion

	#region orientation and size
	/// <summary>Orientation state name, one of Const.ORIENTATION_STATES.</summary>
	public string GetOrientation()
	{
		return m_orientation;
	}

	private static bool IsSecondAxis(string _orientation)
	{
		return _orientation == "front2" || _orientation == "back2";
	}

	/// <summary>
	/// "front2"/"back2" turn the item a quarter turn from "front1"/"back1", so the footprint along x
	/// and y is swapped when the axis changes.
	/// </summary>
	public void SetOrientation(string _orientation)
	{
		if (string.IsNullOrEmpty(_orientation))
			_orientation = "front1";
		if (IsSecondAxis(_orientation) != IsSecondAxis(m_orientation))
		{
			uint tmp = width;
			width = height;
			height = tmp;
		}
		m_orientation = _orientation;
	}

	/// <summary>Index of the orientation in Const.ORIENTATION_STATES (the value the server keeps).</summary>
	public int GetOrientationValue()
	{
		int idx = Array.IndexOf(Const.ORIENTATION_STATES, m_orientation);
		return idx >= 0 ? idx : Array.IndexOf(Const.ORIENTATION_STATES, "front1");
	}

	public void SetOrientationValue(int _value)
	{
		if (_value >= 0 && _value < Const.ORIENTATION_STATES.Length)
			SetOrientation(Const.ORIENTATION_STATES[_value]);
		else
			SetOrientation("front1");
	}

	/// <summary>Footprint as in orientation "front1", the form in which sizes are saved.</summary>
	public uint WidthToSave
	{
		get { return IsSecondAxis(m_orientation) ? height : width; }
	}

	public uint HeightToSave
	{
		get { return IsSecondAxis(m_orientation) ? width : height; }
	}

	/// <summary>
	/// Position of a wall item along the two back walls of its room: cells of the wall running
	/// along x (y = room y) count from 0, cells of the wall running along y follow after sizeX.
	/// </summary>
	public int GetWallPosition()
	{
		Room room = (Main.Instance != null) ? Main.Instance.GetRoom(roomId) : null;
		if (room == null)
			return (int)position.x;
		return WallPositionFrom(room.position, room.sizeX);
	}

	private int WallPositionFrom(Vector2 _roomPos, uint _sizeX)
	{
		int dx = Mathf.RoundToInt(position.x - _roomPos.x);
		int dy = Mathf.RoundToInt(position.y - _roomPos.y);
		if (dy == 0 && dx >= 0 && dx < (int)_sizeX)
			return dx;
		return (int)_sizeX + dy;
	}

	/// <summary>Places a wall item of the given room at a wall position (see GetWallPosition).</summary>
	public void SetWallPos(RoomInformation _room, int _wallPos)
	{
		if (_room == null)
			return;
		roomId = _room.Id;
		if (_wallPos < (int)_room.SizeX)
			position = new Vector2(_room.Position.x + _wallPos, _room.Position.y);
		else
			position = new Vector2(_room.Position.x, _room.Position.y + (_wallPos - (int)_room.SizeX));
	}
	#endregion

	#region wear clocks
	private static PlayerModel ScenePlayer()
	{
		return (Main.Instance != null) ? Main.Instance.GetScenePlayer() : null;
	}

	private static float CurrentUsuryClock()
	{
		return (Main.Instance != null) ? Main.Instance.CurrentPlayerUsury : 0f;
	}

	private static float CurrentDirtClock()
	{
		return (Main.Instance != null) ? Main.Instance.CurrentPlayerDirt : 0f;
	}

	/// <summary>
	/// Value grown from the stamp to the clock. A reset of the owner (long absence, clean all)
	/// after the stamp restarts from _resetValue at the reset time. Stocked items wear slower.
	/// </summary>
	private int ComputeWear(int _lastValue, float _lastStamp, float _resetTime, int _resetValue, int _speed, float _stockFactor, float _clock)
	{
		float baseValue = _lastValue;
		float stamp = _lastStamp;
		if (_resetTime > _lastStamp)
		{
			baseValue = _resetValue;
			stamp = _resetTime;
		}
		float elapsed = Mathf.Max(0f, _clock - stamp);
		if (m_isStocked)
			elapsed *= _stockFactor;
		float value = baseValue + elapsed * _speed / WEAR_TIME_UNIT;
		return Mathf.Clamp(Mathf.FloorToInt(value), 0, 100);
	}
	#endregion

	#region usury
	public int GetCurrentUsury()
	{
		if (itemModel == null || !itemModel.breakable || itemModel.speedBreakable <= 0)
			return Mathf.Clamp(lastValueUsury, 0, Element.USURY_MAX);
		PlayerModel owner = ScenePlayer();
		float resetTime = owner != null ? owner.resetUsuryTime : 0f;
		float stockFactor = GDModel.instance != null ? GDModel.instance.usuryStockFactor : 1f;
		return ComputeWear(lastValueUsury, lastInfoUsury, resetTime, usuryMin, itemModel.speedBreakable, stockFactor, CurrentUsuryClock());
	}

	/// <summary>
	/// Sets usury at a stamp of the wear clock. Unless _ignoreMin, the value can't go below the
	/// minimum allowed by the quality (a repair stops there). Non-breakable items keep 0 unless
	/// _evenNotBreakable.
	/// </summary>
	public void SetUsury(int _value, float _stamp, bool _ignoreMin = false, bool _evenNotBreakable = false)
	{
		if (itemModel != null && !itemModel.breakable && !_evenNotBreakable)
			return;
		int min = _ignoreMin ? Element.USURY_MIN : usuryMin;
		lastValueUsury = Mathf.Clamp(_value, min, Element.USURY_MAX);
		lastInfoUsury = _stamp;
	}

	public void SetUsury(uint _value, float _stamp, bool _ignoreMin = false, bool _evenNotBreakable = false)
	{
		SetUsury((int)Math.Min(_value, (uint)int.MaxValue), _stamp, _ignoreMin, _evenNotBreakable);
	}

	/// <summary>Damage from a disaster: not limited by the quality minimum.</summary>
	public void DisasterAddUsury(int _usury, float _stamp)
	{
		SetUsury(GetCurrentUsury() + _usury, _stamp, true, false);
	}

	/// <summary>Lowest usury a repair can reach: the lower the quality, the higher it is.</summary>
	public int usuryMin
	{
		get { return QUALITY_MAX - m_qualityMax; }
	}

	/// <summary>Usury between the quality minimum (0) and the maximum (100).</summary>
	public int UsuryRatioForQuality
	{
		get
		{
			int range = Element.USURY_MAX - usuryMin;
			if (range <= 0)
				return 100;
			return Mathf.Clamp((GetCurrentUsury() - usuryMin) * 100 / range, 0, 100);
		}
	}

	public bool isBroken
	{
		get { return itemModel != null && itemModel.breakable && GetCurrentUsury() >= Element.USURY_MAX; }
	}

	/// <summary>Preview picture suffix matching the wear layers (layer_a/b/c) of the item.</summary>
	public string SuffixPreviewUsury()
	{
		if (itemModel == null || !itemModel.breakable || GDModel.instance == null)
			return string.Empty;
		int usury = GetCurrentUsury();
		if (stateElem == ElemState.OUT_OF_ORDER || usury > GDModel.instance.m_item_graph_usury_broken_limit)
			return "_c";
		if (usury > GDModel.instance.m_item_graph_usury_good_limit)
			return "_b";
		return string.Empty;
	}
	#endregion

	#region dirt
	public int GetCurrentDirt()
	{
		if (itemModel == null || !itemModel.dirty || itemModel.speedDirty <= 0)
			return Mathf.Clamp(lastValueDirt, 0, Element.DIRT_MAX);
		PlayerModel owner = ScenePlayer();
		float resetTime = owner != null ? owner.resetDirtTime : 0f;
		float stockFactor = GDModel.instance != null ? GDModel.instance.dirtStockFactor : 1f;
		return ComputeWear(lastValueDirt, lastInfoDirt, resetTime, Element.DIRT_MIN, itemModel.speedDirty, stockFactor, CurrentDirtClock());
	}

	public void SetDirt(int _value, float _stamp)
	{
		lastValueDirt = Mathf.Clamp(_value, Element.DIRT_MIN, Element.DIRT_MAX);
		lastInfoDirt = _stamp;
	}

	/// <summary>Dirty enough to be cleaned.</summary>
	public bool IsDirty()
	{
		if (itemModel == null || !itemModel.dirty)
			return false;
		int limit = GDModel.instance != null ? GDModel.instance.dirtMinToClean : 1;
		return GetCurrentDirt() >= Mathf.Max(limit, 1);
	}
	#endregion

	#region quality
	public void SetQualityMax(int _quality)
	{
		m_qualityMax = Mathf.Clamp(_quality, 0, QUALITY_MAX);
	}

	public void SetQualityMax(uint _quality)
	{
		SetQualityMax((int)Math.Min(_quality, (uint)QUALITY_MAX));
	}

	public int GetQualityMax()
	{
		return m_qualityMax;
	}

	/// <summary>Quality lowered by wear: a breakable item can't be better than 100 - usury.</summary>
	public int GetCurrentQuality()
	{
		if (itemModel != null && itemModel.breakable)
			return Mathf.Clamp(QUALITY_MAX - GetCurrentUsury(), 0, m_qualityMax);
		return m_qualityMax;
	}

	/// <summary>Current quality from 0 to 1.</summary>
	public float GetCurrentQualityRatio()
	{
		return (float)GetCurrentQuality() / QUALITY_MAX;
	}
	#endregion

	#region stock
	public bool isStocked
	{
		get { return m_isStocked; }
	}

	/// <summary>
	/// Puts the element in or out of a container. The wear is stamped at the switch so that the
	/// stocked time wears at the stock factor; _isInit (loading saved data) keeps the saved stamps.
	/// </summary>
	public void SetStocked(bool _stocked, bool _isInit = false)
	{
		if (_stocked == m_isStocked)
			return;
		if (!_isInit)
		{
			int usury = GetCurrentUsury();
			int dirt = GetCurrentDirt();
			lastValueUsury = usury;
			lastInfoUsury = CurrentUsuryClock();
			lastValueDirt = dirt;
			lastInfoDirt = CurrentDirtClock();
		}
		m_isStocked = _stocked;
	}
	#endregion

	#region sell, trash, gift
	public bool IsSellable()
	{
		return itemModel != null && itemModel.IsSellable();
	}

	public bool IsTrashable()
	{
		return itemModel != null && itemModel.IsTrashable();
	}

	public bool IsGiftable()
	{
		return itemModel != null && itemModel.IsGiftable() && !yetToBuy;
	}

	/// <summary>
	/// Sell price of the item lowered by its wear and dirt; an item in bad condition is capped by
	/// the design's maximum price. A sellable item is worth at least 1.
	/// </summary>
	public int GetSellPrice()
	{
		if (itemModel == null)
			return 0;
		int basePrice = itemModel.GetSellPrice();
		GDModel gd = GDModel.instance;
		if (gd == null || basePrice <= 0)
			return basePrice;
		float usuryRatio = GetCurrentUsury() / 100f;
		float dirtRatio = GetCurrentDirt() / 100f;
		float factor = 1f - usuryRatio * gd.priceSell_UsuryFactor - dirtRatio * gd.priceSell_DirtFactor;
		int price = Mathf.Max(1, Mathf.RoundToInt(basePrice * Mathf.Clamp01(factor)));
		// The limit is a wear percentage (a value up to 1 is read as a ratio).
		float limit = gd.priceSell_BadCondition_limit;
		if (limit > 0f && limit <= 1f)
			limit *= 100f;
		bool badCondition = limit > 0f && (Mathf.Max(usuryRatio, dirtRatio) * 100f >= limit);
		if (badCondition && gd.priceSell_BadCondition_MaxPrice >= 0)
			price = Mathf.Min(price, Mathf.Max(1, gd.priceSell_BadCondition_MaxPrice));
		return price;
	}

	/// <summary>Whether the element may be taken away (not while an activity uses it).</summary>
	public bool IsRemovable()
	{
		if (isUsedByActivity)
			return false;
		if (itemModel != null && itemModel.isContainer)
			return false;
		return true;
	}
	#endregion

	#region item kinds
	public bool IsCloth()
	{
		return itemModel != null && itemModel.IsCloth();
	}

	public bool IsWaste()
	{
		return itemModel != null && itemModel.IsWaste();
	}

	public bool IsAccessory()
	{
		return itemModel != null && itemModel.IsAccessory();
	}
	#endregion

	#region use
	/// <summary>
	/// Counts a use. Fun items have a use limit that grows with the player's level; when it is
	/// reached the item can't be used. Each use also wears a breakable item by one point.
	/// </summary>
	public bool Use()
	{
		if (IsUseLimitReached())
			return false;
		m_useCount++;
		if (itemModel != null && itemModel.breakable)
			SetUsury(GetCurrentUsury() + 1, CurrentUsuryClock(), true, false);
		return true;
	}

	public bool IsUseLimitReached()
	{
		int limit = GetUseLimit();
		return limit > 0 && m_useCount >= limit;
	}

	public int GetUseCount()
	{
		return m_useCount;
	}

	public void SetUseCount(int _count)
	{
		m_useCount = Math.Max(0, _count);
	}

	/// <summary>Use limit of a fun item for the player's level; 0 means no limit.</summary>
	public int GetUseLimit()
	{
		if (itemModel == null || !itemModel.IsFun() || GDModel.instance == null)
			return 0;
		PlayerModel owner = ScenePlayer();
		int level = owner != null ? owner.level : 1;
		return GDModel.instance.GetFunItemUseLimit(level);
	}

	/// <summary>
	/// The Use / Place button of the item and container popups (their result PUT_IN_SCENE): the element
	/// goes into the room (Main.CreateOnScene: held for the player to place, queued while a popup is open;
	/// placing it takes it out of the cave, Main.AddElement).
	/// </summary>
	public void UseElement()
	{
		Main.Instance.CreateOnScene(this);
	}
	#endregion

	#region activities
	private float GetInterest(ActivityModel _activity)
	{
		float value;
		if (_activity == null || !m_interestValue.TryGetValue(_activity.id, out value))
			return INTEREST_MAX;
		float stamp = m_interestTime[_activity.id];
		float now = (Main.Instance != null) ? Main.Instance.gameTime : stamp;
		if (_activity.gainOfInterestFrequency > 0f)
			value += Mathf.Max(0f, now - stamp) / _activity.gainOfInterestFrequency;
		return Mathf.Min(value, INTEREST_MAX);
	}

	/// <summary>
	/// An element used again and again by the same activity loses interest (lossOfInterest per use)
	/// and gains it back by one point every gainOfInterest seconds of game time.
	/// </summary>
	public bool IsInterestingForActivity(ActivityModel _activity)
	{
		if (_activity == null || _activity.lossOfInterestWhenItemUsed <= 0)
			return true;
		return GetInterest(_activity) >= _activity.lossOfInterestWhenItemUsed;
	}

	public void LosesInterestForActivity(ActivityModel _activity)
	{
		if (_activity == null || _activity.lossOfInterestWhenItemUsed <= 0)
			return;
		float value = Mathf.Max(0f, GetInterest(_activity) - _activity.lossOfInterestWhenItemUsed);
		m_interestValue[_activity.id] = value;
		m_interestTime[_activity.id] = (Main.Instance != null) ? Main.Instance.gameTime : 0f;
	}

	/// <summary>How worn and dirty the element is (0..100): a messy PM picks the worst one.</summary>
	public float GetStupidityTargetLevel()
	{
		return (GetCurrentUsury() + GetCurrentDirt()) * 0.5f;
	}

	/// <summary>Best element first: better item, then better quality, then cleaner.</summary>
	public static int SortBest(ElementModel _elem1, ElementModel _elem2)
	{
		if (_elem1 == _elem2)
			return 0;
		if (_elem1 == null || _elem1.itemModel == null)
			return 1;
		if (_elem2 == null || _elem2.itemModel == null)
			return -1;
		if (_elem1.itemModel.GetTotalSkillBonus() != _elem2.itemModel.GetTotalSkillBonus()
		    || _elem1.itemModel.skillStage != _elem2.itemModel.skillStage
		    || _elem1.itemModel.level != _elem2.itemModel.level
		    || _elem1.itemModel.isPremium != _elem2.itemModel.isPremium)
			return ItemModel.SortBest(_elem1.itemModel, _elem2.itemModel);
		int quality1 = _elem1.GetCurrentQuality();
		int quality2 = _elem2.GetCurrentQuality();
		if (quality1 != quality2)
			return quality2 - quality1;
		return _elem1.GetCurrentDirt() - _elem2.GetCurrentDirt();
	}
	#endregion

	#region view
	public int GetAppearAnimTag()
	{
		return m_appearAnimTag;
	}

	public void SetAppearAnimTag(int _tag)
	{
		m_appearAnimTag = _tag;
	}

	/// <summary>
	/// Called when the element changed (moved, put on the grid, something put on it): the support
	/// links are kept consistent with the view.
	/// </summary>
	public void OnChange()
	{
		listObjectOnThisObject.RemoveAll(delegate (StandardObject o) { return o == null; });
		if (objectThisIsOn == null && isOnAnotherObject && idObjectThisIsOn != 0)
		{
			StandardObject support = Element.GetElementByID(idObjectThisIsOn) as StandardObject;
			if (support != null)
				objectThisIsOn = support;
		}
	}

	/// <summary>
	/// Frees the id and destroys the view of the element (with its destroy effect if _playFX).
	/// </summary>
	public void DestroyElemModel(bool _playFX = false)
	{
		if (isBeingDestroyed)
			return;
		isBeingDestroyed = true;
		ReleaseElem(this);
		if (element != null)
		{
			Element view = element;
			view.DestroyElement(_playFX);
		}
	}
	#endregion
}
