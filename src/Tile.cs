/*
 * A ground tile made of a 2 by 2 grid of quarters. SetElement creates the empty grid, and its
 * entries are assigned through the array returned by quarters. Walkability is read from the
 * quarters rather than stored, and path display is passed down to each one.
 */
using UnityEngine;

public class Tile : GroundElement
{
	protected Quarter[,] _quarters;
	public Tile()
	{
	}
	
	public override void SetElement(uint id, ElementModel model, Transform parent, ResParam loader, params object[] parameters)
	{		
		_quarters = new Quarter[2,2];
		base.SetElement(id, model, parent, null);
	}
	
	public override Vector3 worldPosition
	{
		get
		{
			Vector3 vec = base.worldPosition;
			// Lowers the base world position by a fixed amount on y.
			vec.y = vec.y-17.580797f;
			
			return vec;
		}
	}
	
	public override void SetVisible( bool b )
	{
		// Sets only the stored flag; the walkable getter ignores it and reads the quarters.
		_walkable = b;
		base.SetVisible(b);
	}
	
	public override bool walkable
	{
		get
		{
			bool b = true;
			
			GroundElement element;

			Quarter[,] iter = quarters;;
			int sizeFirstDim = iter.GetLength(0);
			int sizeSecondDim = iter.GetLength(1);
			for (int i = 0; i < sizeFirstDim; i++)
			{
				for (int j = 0; j < sizeSecondDim; j++)
				{
					element = iter[i,j];
					// True only if every quarter is walkable; all four must be assigned, unlike in
					// DebugShowPath, which skips null quarters.
					b = b && element.walkable;
				}
			}        
			
			return b;
		}
	}
	
	// return an array containing all the quarters occupy by the tile
	public Quarter[,] quarters
	{
		get
		{
			return _quarters;
		}
	}
	
	// display the path
    public override void DebugShowPath(bool _enable = true)
	{
		Quarter quarterIter;
		
		Quarter[,] iter = _quarters;
		int sizeFirstDim = iter.GetLength(0);
		int sizeSecondDim = iter.GetLength(1);
		for (int i = 0; i < sizeFirstDim; i++)
		{
			for (int j = 0; j < sizeSecondDim; j++)
			{
				quarterIter = iter[i,j];
				if (quarterIter != null)
				{
					quarterIter.DebugShowPath(_enable);
				}
			}
		}
    }
}
