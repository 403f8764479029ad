using UnityEngine;

// class used to manage a target on the ground
// this target can have a groud element referenced or not, so we
// test if the reference is null, else we give the local position
public class GroundTarget : GroundElement
{
	public GroundElement groundElementRef;
	private Vector3 _targetPos;
	
	public GroundTarget()
	{
	}
	
	protected override void Update()
	{
		
	}
	
	public override Vector3 worldPosition
	{
		set
		{
			_targetPos = value;
			_targetPos.z = 0.0f;
		}
		
		get
		{
			return _targetPos;
		}
	}
	
	public override uint roomId
	{
		get
		{
			// Without a referenced ground element the target reports room 0.
			if (groundElementRef != null)
			{
				return groundElementRef.roomId;
			}
			
			return 0;
		}
	}
	
	public override Vector2 position
	{
		get
		{
			if (groundElementRef != null)
			{
				return groundElementRef.position;
			}
			
			// Without a reference the grid position is computed from the stored world position.
			return Utils.getGroundPositionFromWorldPosition(worldPosition);
		}
	}
}
