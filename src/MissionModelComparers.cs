/*
 * Three comparers that order MissionModel instances ascending by one key each (dateEnd, id or
 * visuId), returning 1, -1 or 0 so any IComparer-based sort can use them.
 */
using System.Collections.Generic;
using System.Collections;

public class MissionModel_SortByDateAscendingOrder : IComparer<MissionModel>
{
public MissionModel_SortByDateAscendingOrder()
{
}
public int Compare(MissionModel one, MissionModel other)
{
	// A later dateEnd on one returns 1 and places it after other, and an earlier one returns -1.
	if (one.dateEnd > other.dateEnd)
	{
		return 1;
	}
	else if (one.dateEnd < other.dateEnd)
	{
		return -1;
	}
	// Equal keys give 0, so ties keep no defined order.
	return 0;
}
}
public class MissionModel_SortByIdAscendingOrder : IComparer<MissionModel>
{
public MissionModel_SortByIdAscendingOrder()
{
}
public int Compare(MissionModel one, MissionModel other)
{
	if (one.id > other.id)
	{
		return 1;
	}
	else if (one.id < other.id)
	{
		return -1;
	}
	return 0;
}
}
public class MissionModel_SortByVisuIdAscendingOrder : IComparer<MissionModel>
{
public MissionModel_SortByVisuIdAscendingOrder()
{
}
public int Compare(MissionModel one, MissionModel other)
{
	if (one.visuId > other.visuId)
	{
		return 1;
	}
	else if (one.visuId < other.visuId)
	{
		return -1;
	}
	return 0;
}
}
