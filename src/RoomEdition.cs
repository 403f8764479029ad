using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A room being placed in decor mode (item type 101): its footprint (roomWidth x roomHeight, turned
/// by Rotate) follows the pointer as a zone of quads, green where a new room may be built (inside
/// the map, on no existing room, next to one), red elsewhere. Leaving edition mode on a valid
/// place asks for the purchase with the room it would build (the room is created by the purchase
/// confirmation); on an invalid place the bought room is dropped.
/// </summary>
public class RoomEdition : EditableObject
{
	private int m_rotated = 0;

	public override void SetElement(uint id, ElementModel model, Transform parent, ResParam bundleLoader, params object[] parameters)
	{
		// The footprint of a room is its room size, not the item's zone.
		if (model.itemModel != null)
		{
			model.width = System.Math.Max(1u, model.itemModel.roomWidth);
			model.height = System.Math.Max(1u, model.itemModel.roomHeight);
		}
		base.SetElement(id, model, parent, bundleLoader, parameters);
	}

	/// <summary>Turns the room a quarter turn: its sides are swapped.</summary>
	public void Rotate()
	{
		uint tmp = _model.width;
		_model.width = _model.height;
		_model.height = tmp;
		m_rotated = 1 - m_rotated;

		int edge = (int)System.Math.Max(1u, System.Math.Max(_model.width, _model.height));
		_editionZone = new KeyValuePair<GameObject, Vector2>[edge, edge];
		_occupancyZone = new Vector2[edge, edge];
		if (m_editionMode)
		{
			CreateOccupancyZone();
			checkEditionZone(_currentZonePosition);
		}
	}

	public override void rotate()
	{
		Rotate();
	}

	public override bool move(Vector2 newGroundPosition)
	{
		_currentZonePosition = newGroundPosition;
		setOccupationZonePosition(newGroundPosition);
		return base.move(newGroundPosition);
	}

	/// <summary>Every cell must be inside the map and on no room, and the room must touch another.</summary>
	protected override bool checkEditionZone(Vector2 checkPosition)
	{
		ComputeZone(checkPosition);
		if (!_occupancyZoneCreated || Main.Instance == null || Main.Instance.grid == null)
			return false;

		Grid grid = Main.Instance.grid;
		bool nextToRoom = Main.Instance.CheckNextRoom(itemModel, checkPosition);
		bool valid = true;
		for (int i = 0; i < width; ++i)
		{
			for (int j = 0; j < height; ++j)
			{
				KeyValuePair<GameObject, Vector2> kp = _editionZone[i, j];
				if (kp.Key == null)
					continue;
				Vector2 cell = kp.Value;
				bool inMap = cell.x >= 0 && cell.y >= 0 && cell.x < grid.sizeX && cell.y < grid.sizeY;
				bool cellValid = nextToRoom && inMap && grid.GetQuarterAt(cell) == null;
				kp.Key.renderer.material.color = cellValid ? Const.GOOD_ZONE_COLOR : Const.WRONG_ZONE_COLOR;
				valid = valid && cellValid;
			}
		}
		return valid;
	}

	public override bool setEditionMode(bool p_editionMode)
	{
		base.setEditionMode(p_editionMode);

		if (p_editionMode && !editionMode)
		{
			_currentZonePosition = (_model.position == DEFAULT_POS) ? Vector2.zero : _model.position;
			CreateOccupancyZone();
			m_editionMode = true;
			checkEditionZone(_currentZonePosition);
			return true;
		}
		if (!p_editionMode && editionMode)
		{
			bool valid = checkEditionZone(_currentZonePosition);
			_model.position = _currentZonePosition;
			DestroyOccupancyZone();
			m_editionMode = false;

			if (!valid)
			{
				// No room can be built there: the bought room is dropped and the purchase ends as its cancel does.
				DestroyElement(false);
				Main.Instance.AnnullBuy();
				return false;
			}
			// The room that the purchase builds once confirmed.
			RoomInformation room = new RoomInformation(itemModel, width, height, _currentZonePosition,
			                                           Room.RoomStatus.INCOMPLETE, itemModel.buildduration * 60.0, 0.0);
			room.PositionOk = true;
			room.Rotated = m_rotated;
			Main.Instance.AskConfirmBuy(this, _model, null, room);
			return true;
		}
		return false;
	}
}
