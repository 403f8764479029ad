using UnityEngine;

/// <summary>
/// class used to wrap the game element created on the ground. The element could be walkable or not
/// And it's provide general method to display informations
/// </summary>
public class GroundElement : Element
{
	/// <summary>
	/// Defaults below are all true, so a freshly created element counts as walkable and free for
	/// every kind of object until something marks it.
	/// </summary>
	protected bool _walkable = true;
	// false if the ground element can't support wall decoration
	protected bool _wallObjectFree = true;
	
	// false if the ground element is occupied by a wall decoration
	protected bool _wallDecoObjectFree = true;
	
	// false if the ground element is occupied by a ground decoration
	protected bool _groundDecoObjectFree = true;
	
	// false if the ground element is occupied by a normal object
	protected bool _normalObjectFree = true;
	
	public GroundElement()
	{
	}
	
	/// <summary>
	/// Parenting and marking static happen before the base setup; the extra parameters are not
	/// forwarded to the base.
	/// </summary>
	public override void SetElement(uint id, ElementModel model, Transform parent, ResParam bundleLoader, params object[] parameters)
	{
		gameObject.isStatic = true;
		gameObject.transform.parent = parent;
		base.SetElement(id, model, parent, bundleLoader);
	}

	public virtual bool walkable
	{
		get
		{
			return _walkable;
		}
		
		set
		{
			_walkable = value;
		}
	}

	public virtual bool wallObjectFree
    {
        get
		{
			return _wallObjectFree;
		}
		
		set
		{
			_wallObjectFree = value;
		}
    }
	
	public bool WallDecorationObjectFree
    {
        get
		{
			return _wallDecoObjectFree;
		}
		
		set
		{
			_wallDecoObjectFree = value;
		}
    }
	
	public bool GroundDecoObjectFree
    {
        get
		{
			return _groundDecoObjectFree;
		}
		
		set
		{
			_groundDecoObjectFree = value;
		}
    }
	
	public bool NormalObjectFree
    {
        get
		{
			return _normalObjectFree;
		}
		
		set
		{
			_normalObjectFree = value;
		}
    }
	
	public override GameObject graphicObject
	{
		get
		{
			return base.graphicObject;	
		}
		
		// The graphic object is marked static every time it is replaced, matching the element's
		// own game object.
		set
		{
			base.graphicObject = value;
			
			graphicObject.isStatic = true;
		}
	}
	
	/// <summary>
	/// Relies on _model being set, so call only after SetElement.
	/// </summary>
	public override string ToString()
	{
		return gameObject.name + ", " + _model.position;
	}
	
	// show the debugShowPath
    public virtual void DebugShowPath(bool _enable = true)
	{

    }
}
