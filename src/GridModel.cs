/*
 * Holds a grid's size and separate lists of scene elements, background elements, stocked elements,
 * rooms and uint card entries. Every lookup scans its list in order, so cost grows with list
 * length. An element id is searched first among scene elements, then background ones, then stocked
 * ones, and the first match wins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class GridModel
{
	public uint SizeX;
	public uint SizeY;

	public GridModel(uint sizeX = 0, uint sizeY = 0)
	{
		this.SizeX = sizeX;
		this.SizeY = sizeY;

		m_listElementInScene = new List<ElementModel>(); // only in scene
		ListRoomInfo = new List<RoomInformation>();
		ListElementOnAnotherOne = new List<ElementModel>();// in the background of another element
		ListElemStocked = new List<ElementModel>(); //stocked (no visual)
		ListCardBox = new List<uint>();
	}

	//Element On scene
	private List<ElementModel> m_listElementInScene;
	public void AddElemOnScene(ElementModel elem)
	{
		m_listElementInScene.Add(elem);
	}

	public int NbElemOnScene { get { return m_listElementInScene.Count; } } 
	public ElementModel GetElemOnSceneAt(int pos)
	{
		// An index out of range, negative included, returns null instead of throwing.
		if (pos >= 0 && pos < m_listElementInScene.Count)
		{
			return m_listElementInScene[pos];
		}

		return null;
	}

	public List<ElementModel> ListElementOnAnotherOne;
	public List<uint> ListCardBox;
	public List<ElementModel> ListElemStocked;
	public List<RoomInformation> ListRoomInfo;
	public RoomInformation GetRoomById(uint id)
	{
		// Returns the first room with this id, or the type's default if none matches.
		return ListRoomInfo.Find(obj => obj.Id == id);
	}

	public RoomInformation GetRoomByPosition(Vector2 position)
	{
		// If rooms overlap, the room earliest in the list wins.
		return ListRoomInfo.Find(obj => obj.ContainsPos(position));
	}
    
    public ElementModel GetElementById(uint id)
    {
		ElementModel result = null;
		result = m_listElementInScene.Find(obj => obj.id == id);
		if (result == null)
		{
			result = ListElementOnAnotherOne.Find(obj => obj.id == id);
		}
		if (result == null)
		{
			result = ListElemStocked.Find(obj => obj.id == id);
		}
		return result;
    }
}
