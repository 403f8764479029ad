using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// View of an item hung on a wall (door, window, wall decoration, wall waste). It stands on the
/// quarters along one of the two back walls of its room: the wall running along x (y = room y,
/// orientation front1/back1) or the wall running along y (x = room x, orientation front2/back2).
/// Room1 is the room it is in and Room2 the room on the other side of that wall (uint.MaxValue
/// when none); a door joins the two for the path finder. While edited it slides along the walls
/// under the pointer and is put down only on free wall quarters of a finished room.
/// </summary>
public class WallObject : EditableObject
{
	public uint Room1 = uint.MaxValue;
	public uint Room2 = uint.MaxValue;

	// Depth at which the PM stands when using the item (set by the room depth sort).
	public float interractionZ_;

	public override void SetElement(uint id, ElementModel model, Transform parent, ResParam bundleLoader, params object[] parameters)
	{
		base.SetElement(id, model, parent, bundleLoader, parameters);
		InitRoomsValue();
	}

	private static bool IsAlongY(string _orientation)
	{
		return _orientation == "front2" || _orientation == "back2";
	}

	/// <summary>Finds the room of the item and the room behind its wall.</summary>
	public void InitRoomsValue()
	{
		Room1 = uint.MaxValue;
		Room2 = uint.MaxValue;
		if (Main.Instance == null || _model == null || _model.position == DEFAULT_POS)
			return;

		Room room = Main.Instance.GetRoomFromGridPosition(position);
		if (room == null)
			return;
		Room1 = room.id;

		bool onXWall = position.y == room.position.y;
		bool onYWall = position.x == room.position.x;
		bool alongY = (onXWall && onYWall) ? IsAlongY(_model.GetOrientation()) : onYWall;
		Vector2 behind = alongY ? new Vector2(position.x - 1, position.y) : new Vector2(position.x, position.y - 1);
		Room other = Main.Instance.GetRoomFromGridPosition(behind);
		if (other != null && other.id != room.id)
			Room2 = other.id;
	}

	/// <summary>
	/// Nearest wall quarter of the room under a grid position, with the orientation of that wall;
	/// the position itself when there is no room there.
	/// </summary>
	private Vector2 SnapToWall(Vector2 _pos, out string _orientation)
	{
		_orientation = _model.GetOrientation();
		Room room = (Main.Instance != null) ? Main.Instance.GetRoomFromGridPosition(_pos) : null;
		if (room == null)
			return _pos;
		float dx = _pos.x - room.position.x;
		float dy = _pos.y - room.position.y;
		bool keepBack = _orientation.StartsWith("back");
		if (dy <= dx)
		{
			_orientation = keepBack ? "back1" : "front1";
			float maxX = room.position.x + Mathf.Max(0, (int)room.sizeX - (int)width);
			return new Vector2(Mathf.Clamp(Mathf.Round(_pos.x), room.position.x, maxX), room.position.y);
		}
		_orientation = keepBack ? "back2" : "front2";
		float maxY = room.position.y + Mathf.Max(0, (int)room.sizeY - (int)height);
		return new Vector2(room.position.x, Mathf.Clamp(Mathf.Round(_pos.y), room.position.y, maxY));
	}

	public override bool move(Vector2 newGroundPosition)
	{
		string orientation;
		Vector2 snapped = SnapToWall(newGroundPosition, out orientation);
		if (orientation != _model.GetOrientation())
		{
			SetOrientation(orientation);
			if (m_editionMode)
				CreateOccupancyZone();
		}
		_currentZonePosition = snapped;
		return base.move(snapped);
	}

	/// <summary>The wall decides the orientation: the item only turns by going to the other wall.</summary>
	public override void rotate()
	{
	}

	/// <summary>
	/// Every cell must be a free wall quarter (for wall objects or wall decorations) of one
	/// finished room, on the wall line the orientation gives.
	/// </summary>
	protected override bool checkEditionZone(Vector2 checkPosition)
	{
		ComputeZone(checkPosition);
		if (!_occupancyZoneCreated)
			return false;

		bool valid = true;
		Room room = (Main.Instance != null) ? Main.Instance.GetRoomFromGridPosition(checkPosition) : null;
		bool alongY = IsAlongY(_model.GetOrientation());
		for (int i = 0; i < width; ++i)
		{
			for (int j = 0; j < height; ++j)
			{
				KeyValuePair<GameObject, Vector2> kp = _editionZone[i, j];
				if (kp.Key == null)
					continue;
				Quarter quarter = (Main.Instance != null) ? Main.Instance.getQuarterAt(kp.Value) : null;
				bool cellValid = quarter != null && room != null && quarter.roomId == room.id
				                 && IsPositionInCompleteRoom(kp.Value)
				                 && (alongY ? kp.Value.x == room.position.x : kp.Value.y == room.position.y)
				                 && (itemModel.wallDecoration ? quarter.WallDecorationObjectFree : quarter.wallObjectFree);
				kp.Key.renderer.material.color = cellValid ? Const.GOOD_ZONE_COLOR : Const.WRONG_ZONE_COLOR;
				valid = valid && cellValid;
			}
		}
		return valid;
	}

	public override bool setEditionMode(bool p_editionMode)
	{
		bool hasModeChanged = false;
		base.setEditionMode(p_editionMode);

		if (p_editionMode && !editionMode)
		{
			_originPos = _model.position;
			_originState = _model.GetOrientation();
			_currentZonePosition = (_originPos == DEFAULT_POS) ? Vector2.zero : _originPos;
			CreateOccupancyZone();
			m_editionMode = true;
			hasModeChanged = true;

			SwitchToGUIScene();
			// The item follows the cursor in GUI space, keeping its depth.
			Vector3 cursorPos = GUIManager.Instance.GUICamera.ScreenToWorldPoint(Main.Instance.cursor.GetScreenPosition());
			cursorPos.z = worldPosition.z;
			_posZ = cursorPos.z;
			worldPosition = cursorPos;
		}
		else if (!p_editionMode && editionMode)
		{
			if (checkEditionZone(_currentZonePosition))
			{
				_model.position = _currentZonePosition;
				DestroyOccupancyZone();
				m_editionMode = false;
				SwitchToGameScene(_model.position);
				hasModeChanged = true;

				_originPos = DEFAULT_POS;
				_originState = _model.GetOrientation();
				// A bought item is reported by the purchase confirmation.
				if (!_model.yetToBuy)
					ActionLoggerManager.instance.AddAction(new PutOnWallLog(_model));
			}
			else if (_originPos != DEFAULT_POS && !_model.undefinedLocation)
			{
				// The place is taken: the item goes back where it was.
				DestroyOccupancyZone();
				m_editionMode = false;
				Orientation = _originState;
				SwitchToGameScene(_originPos);
				_originPos = DEFAULT_POS;
				hasModeChanged = true;
			}
		}
		return hasModeChanged;
	}
}
