using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Path search of the PM (and of moving disasters) on the grid of quarters: an A* over the
/// quarters of the rooms, with straight and diagonal steps (a diagonal step may not cut the corner
/// of a blocked quarter). A step from one room into another is only possible straight through a
/// door (a WallObject standing on one of the two quarters and joining those two rooms). A path is
/// the list of quarters from the start to the goal, both included.
/// </summary>
public static class PathFinder
{
	private const float STRAIGHT_COST = 1f;
	private const float DIAGONAL_COST = 1.41421356f;

	private static readonly int[] STEP_X = { 1, -1, 0, 0, 1, 1, -1, -1 };
	private static readonly int[] STEP_Y = { 0, 0, 1, -1, 1, -1, 1, -1 };

	/// <summary>
	/// Path from a grid position to a place where the PM can use an element: one of its interaction
	/// quarters or, with the magic pouf, one of the quarters around it. An element usable from
	/// anywhere gives the start quarter alone. Null when no place can be reached.
	/// </summary>
	public static List<GroundElement> GetPath(Vector2 _from, Element _target, bool _useMagicPouf)
	{
		Grid grid = CurrentGrid();
		if (grid == null || _target == null)
			return null;
		Quarter start = grid.GetQuarterAt(_from);
		if (start == null)
			return null;

		if (_target.itemModel != null && _target.itemModel.alwaysAccessible)
		{
			List<GroundElement> here = new List<GroundElement>();
			here.Add(start);
			return here;
		}

		HashSet<Quarter> goals = new HashSet<Quarter>();
		AddGoals(grid, goals, _target.InteractionPointQuarter, _target);
		if (_useMagicPouf)
			AddGoals(grid, goals, _target.InteractionPoufQuarterTab, _target);
		if (goals.Count == 0)
			return null;

		List<GroundElement> path = Search(grid, start, goals, true);
		return (path.Count > 0) ? path : null;
	}

	/// <summary>
	/// Path between two quarters; empty when there is none. Without _testWalkable the occupancy
	/// of the quarters is ignored (rooms and doors still count).
	/// </summary>
	public static List<GroundElement> ScanPath(Quarter _from, Quarter _to, bool _testWalkable = true)
	{
		Grid grid = CurrentGrid();
		if (grid == null || _from == null || _to == null)
			return new List<GroundElement>();
		if (_testWalkable && _to != _from && !_to.walkable)
			return new List<GroundElement>();
		HashSet<Quarter> goals = new HashSet<Quarter>();
		goals.Add(_to);
		return Search(grid, _from, goals, _testWalkable);
	}

	private static Grid CurrentGrid()
	{
		return (Main.Instance != null) ? Main.Instance.grid : null;
	}

	private static void AddGoals(Grid _grid, HashSet<Quarter> _goals, Vector2[] _positions, Element _target)
	{
		if (_positions == null)
			return;
		foreach (Vector2 pos in _positions)
		{
			Quarter quarter = _grid.GetQuarterAt(new Vector2(Mathf.Round(pos.x), Mathf.Round(pos.y)));
			if (quarter == null)
				continue;
			// The PM may stand on a blocked quarter only when the target itself blocks it.
			if (quarter.walkable || (quarter.ListElementOnQuarter != null && quarter.ListElementOnQuarter.Contains(_target)))
				_goals.Add(quarter);
		}
	}

	private static bool IsInRoom(Quarter _quarter)
	{
		return _quarter != null && Main.Instance.GetRoom(_quarter.roomId) != null;
	}

	/// <summary>A door standing on one of the two quarters joins their two rooms.</summary>
	private static bool HasDoorBetween(Quarter _a, Quarter _b)
	{
		Room room = Main.Instance.GetRoom(_a.roomId);
		if (room == null || room.Doors == null)
			return false;
		foreach (WallObject door in room.Doors)
		{
			if (door == null)
				continue;
			bool joins = (door.Room1 == _a.roomId && door.Room2 == _b.roomId) || (door.Room1 == _b.roomId && door.Room2 == _a.roomId);
			if (joins && (door.quarterList.Contains(_a) || door.quarterList.Contains(_b)
			              || door.position == _a.position || door.position == _b.position))
				return true;
		}
		return false;
	}

	private static bool CanEnter(Quarter _quarter, HashSet<Quarter> _goals, bool _testWalkable)
	{
		if (_quarter == null || !IsInRoom(_quarter))
			return false;
		return !_testWalkable || _quarter.walkable || _goals.Contains(_quarter);
	}

	private static List<GroundElement> Search(Grid _grid, Quarter _start, HashSet<Quarter> _goals, bool _testWalkable)
	{
		List<GroundElement> result = new List<GroundElement>();
		if (_goals.Contains(_start))
		{
			result.Add(_start);
			return result;
		}

		Dictionary<Quarter, float> cost = new Dictionary<Quarter, float>();
		Dictionary<Quarter, Quarter> cameFrom = new Dictionary<Quarter, Quarter>();
		HashSet<Quarter> closed = new HashSet<Quarter>();
		List<Quarter> open = new List<Quarter>();
		Dictionary<Quarter, float> estimate = new Dictionary<Quarter, float>();

		cost[_start] = 0f;
		estimate[_start] = Heuristic(_start, _goals);
		open.Add(_start);

		while (open.Count > 0)
		{
			// Quarter with the lowest estimated total; ties keep the first found.
			int bestIndex = 0;
			for (int i = 1; i < open.Count; i++)
			{
				if (estimate[open[i]] < estimate[open[bestIndex]])
					bestIndex = i;
			}
			Quarter current = open[bestIndex];
			open.RemoveAt(bestIndex);

			if (_goals.Contains(current))
			{
				for (Quarter q = current; q != null; q = cameFrom.ContainsKey(q) ? cameFrom[q] : null)
					result.Add(q);
				result.Reverse();
				return result;
			}
			closed.Add(current);

			for (int dir = 0; dir < STEP_X.Length; dir++)
			{
				int dx = STEP_X[dir];
				int dy = STEP_Y[dir];
				Quarter next = _grid.GetQuarterAt(new Vector2(current.position.x + dx, current.position.y + dy));
				if (next == null || closed.Contains(next) || !CanEnter(next, _goals, _testWalkable))
					continue;

				bool diagonal = dx != 0 && dy != 0;
				if (diagonal)
				{
					// No corner cutting, and rooms are only left by a straight step.
					Quarter sideX = _grid.GetQuarterAt(new Vector2(current.position.x + dx, current.position.y));
					Quarter sideY = _grid.GetQuarterAt(new Vector2(current.position.x, current.position.y + dy));
					if (next.roomId != current.roomId || sideX == null || sideY == null
					    || sideX.roomId != current.roomId || sideY.roomId != current.roomId
					    || (_testWalkable && (!sideX.walkable || !sideY.walkable)))
						continue;
				}
				else if (next.roomId != current.roomId && !HasDoorBetween(current, next))
				{
					continue;
				}

				float newCost = cost[current] + (diagonal ? DIAGONAL_COST : STRAIGHT_COST);
				float oldCost;
				if (cost.TryGetValue(next, out oldCost) && oldCost <= newCost)
					continue;
				cost[next] = newCost;
				cameFrom[next] = current;
				estimate[next] = newCost + Heuristic(next, _goals);
				if (!open.Contains(next))
					open.Add(next);
			}
		}
		return result;
	}

	/// <summary>Octile distance to the closest goal (never more than the real cost).</summary>
	private static float Heuristic(Quarter _from, HashSet<Quarter> _goals)
	{
		float best = float.MaxValue;
		foreach (Quarter goal in _goals)
		{
			float dx = Mathf.Abs(goal.position.x - _from.position.x);
			float dy = Mathf.Abs(goal.position.y - _from.position.y);
			float distance = STRAIGHT_COST * Mathf.Max(dx, dy) + (DIAGONAL_COST - STRAIGHT_COST) * Mathf.Min(dx, dy);
			if (distance < best)
				best = distance;
		}
		return best;
	}
}
