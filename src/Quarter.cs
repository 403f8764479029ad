/*
 * One quarter of a ground tile, tracking the elements on it and deriving its occupancy flags from
 * them. AddElem and RemoveElem change the element list, recompute occupancy, then notify the moved
 * element and each other element on the quarter. CalculateOccupancy resets all flags to free and
 * lets each element claim one slot according to its item model. The walkable and wallObjectFree
 * setters refresh an optional debug mesh whose colour shows the quarter's state.
 */
using UnityEngine;
using System.Collections.Generic;

public class Quarter : GroundElement
{
	protected Tile m_tileRelated;
	private List<Element> m_listItem;
	
	protected MeshFilter m_debugFilter = null;
	protected MeshRenderer m_debugRenderer = null;
	
	public static Color DEBUG_OCCUPANCY_FREE_COLOR = new Color(0.0f, 1.0f, 0.0f, 0.4f);
	public static Color DEBUG_OCCUPIED_COLOR = new Color(1.0f, 0.0f, 0.0f, 0.4f);
	public static Color DEBUG_PERFECTMAN_ON_COLOR = new Color(0.0f, 0.0f, 1.0f, 0.4f);
	public static Color DEBUG_PATH_COLOR = new Color(1f, 0.8f, 0f, 0.4f);
	/// <summary>
	/// Set by CalculateOccupancy when a Character of the perfect-man type is listed here; it gives
	/// the debug view its highest-priority colour.
	/// </summary>
	private bool m_isPerfectManOn = false;
	
	// used to display the path when debugging the pathfinding
	private bool m_isOnPath = false;
	
	public Quarter()
	{
	}
	
	public override void SetElement(uint _id, ElementModel _model, Transform _parent, ResParam _loader, params object[] _parameters)
	{
		m_listItem = new List<Element>();
		
		base.SetElement(_id, _model, _parent, _loader);
		
		// The name is built from the grid position, so a quarter at (3, 5) is named "Quarter3:5".
		name = "Quarter" + position.x + ":" + position.y;
	}
	
	public Tile tileRelated
	{
		get
		{
			return m_tileRelated;
		}
		
		set
		{
			m_tileRelated = value;
		}
	}
	
	protected override void OnDestroy()
	{
		m_debugFilter = null;
		m_debugRenderer = null;
		
		base.OnDestroy();
	}
	
	public List<Element> ListElementOnQuarter
	{
		get
		{
			return m_listItem;
		}
	}
	
	public void AddElem(Element _elem)
	{
		if (_elem == null)
			return;
		
		if( !m_listItem.Contains(_elem) )
		{
			m_listItem.Add(_elem);
			
			// Occupancy is recomputed before the callbacks run, so they see the updated flags.
			CalculateOccupancy();
			_elem.OnQuarterAdd(this);
			
			// Iterates over a copy so callbacks can change the element list without breaking the
			// loop.
			List<Element> listHelper = new List<Element>(m_listItem);
			foreach (Element elem in listHelper)
			{
				if (elem != _elem)
				{
					elem.OnQuarterChange(this);
				}
			}
		}
	}
	
	public void RemoveElem(Element _elem)
	{
		if (_elem == null)
			return;
		
		if( m_listItem.Contains(_elem) )
		{
			m_listItem.Remove(_elem);
			
			CalculateOccupancy();
			_elem.OnQuarterRemove(this);
			
			List<Element> listHelper = new List<Element>(m_listItem);
			foreach (Element elem in listHelper)
			{
				if (elem != _elem)
				{
					elem.OnQuarterChange(this);
				}
			}
		}
	}

	public void CalculateOccupancy()
	{	
		// Every flag starts free on each call, so the result depends only on the current list.
		wallObjectFree = true;
		WallDecorationObjectFree = true;
		NormalObjectFree = true;
		GroundDecoObjectFree = true;
		walkable = true;
		m_isPerfectManOn = false;
		
		foreach (Element elem in ListElementOnQuarter)
		{
			if (elem.itemModel != null)
			{

				// Carpets claim no slot, and elements resting on another object are skipped as
				// well.
				if (elem.itemModel.itemTypeId != (uint)ItemModel.ItemType.CARPET && elem.itemModel.itemTypeId != (uint)ItemModel.ItemType.PERFECT_MAN)
				{
                    if (! elem.isOnAnotherObject) {
	                    // Each element claims only its first matching slot, in this order: ground
	                    // decoration, wall decoration, wall object, then normal object.
	                    if (elem.itemModel.posableOnGround )
	                    {
	                        GroundDecoObjectFree = false;
	                    }
	                    else if (elem.itemModel.wallDecoration)
	                    {
	                        WallDecorationObjectFree = false;
	                    }
	                    else if (elem.itemModel.wallObject)
	                    {
	                        wallObjectFree = false;
	                    }
						else
	                	{
	                    	NormalObjectFree = false;
	                    	// Once any normal object cannot be walked on, the quarter stays
	                    	// unwalkable for the rest of the loop.
	                    	walkable = walkable && elem.itemModel.canBeWalkOn;
	                	}
					}
                }
				else if ((elem.itemModel.itemTypeId == (uint)ItemModel.ItemType.PERFECT_MAN))
				{
					// Only Character instances count; the quarter is taken only while the
					// character's AI controller is busy.
					Character m_characterOccupant = elem as Character;
					
					if (m_characterOccupant != null)
					{
						m_isPerfectManOn = true;
						
						// occupy quarter if it's playing an animation - avoid perfectMan not busy on pathfinding but launching MoveTo just after. so occupy quarter even if hes not walking
						if (m_characterOccupant.aiController != null && m_characterOccupant.aiController.isBusy)
						{
							NormalObjectFree = false;
						}
					}
				}
			}
		}
	}

	public override bool wallObjectFree
    {
        get
		{
			return base.wallObjectFree;
		}
		
		set
		{
			base.wallObjectFree = value;
			UpdateDebugView();
		}
    }
	
	public override bool walkable
	{
		get
		{
			return base.walkable;
		}
		
		set
		{
			bool oldValue = base.walkable;
			
			base.walkable = value;
			
			// The debug view refreshes only on a real change, whereas wallObjectFree refreshes on
			// every set.
			if (oldValue != base.walkable)
			{
				UpdateDebugView();
			}
		}
	}
	
	public List<EditableObject> GetEditableObjectOnQuarter()
	{
		List<EditableObject> objList = new List<EditableObject>();
		foreach (Element oElem in ListElementOnQuarter)
		{
			if (oElem.itemModel != null && oElem.itemModel.itemTypeId != (uint) ItemModel.ItemType.PERFECT_MAN )
			{
				// Any element with an item model that is not a perfect man is treated as an
				// EditableObject.
				EditableObject elem = oElem as EditableObject;
				 // A supporting object with objects on it is replaced in the result by its usable
				 // stacked objects; the support itself is not listed.
				 if (elem.itemModel.canSupport && elem.ElemModel.listObjectOnThisObject.Count != 0)
				 {
				 	
				 	// we add the object on top of an object, the last added object is adding last to the list after the object.
				 	foreach(EditableObject cElem in elem.ElemModel.listObjectOnThisObject)
				 	{
				 		if (cElem.itemModel.usable)
				 		objList.Add(cElem);
				 	}
				 }
				 else 
				 {
				 	objList.Add(elem);
				 }
				
			}	
		}

		return objList;
	}
	
	private void UpdateDebugView()
	{
		// Colour priority: perfect man first, then path, then free (walkable with no normal
		// object), else occupied.
		if (m_debugRenderer != null && m_debugFilter != null)
		{
			if (m_isPerfectManOn)
			{
				m_debugRenderer.material.color = DEBUG_PERFECTMAN_ON_COLOR;
			}
			else if (m_isOnPath)
			{
				m_debugRenderer.material.color = DEBUG_PATH_COLOR;
			}
			else if (walkable && NormalObjectFree)
			{
				m_debugRenderer.material.color = DEBUG_OCCUPANCY_FREE_COLOR;
			}
			else
			{
				m_debugRenderer.material.color = DEBUG_OCCUPIED_COLOR;
			}
		}
	}
	
	/** Enable or not the debug rendering */
	public override void DebugEnable( bool _enable = true )
	{
		// Enabling records the flag only when the debug grid is on, but the renderer is built
		// either way; disabling always records the flag and destroys both components.
		if (!_enable || Main.Instance.IsDebugGridEnable())
		{
			m_isDebugEnable = _enable;
		}
		
		if (_enable)
		{
			InitDebugRenderer();
			
			UpdateDebugView();
		}
		else
		{
			Destroy(m_debugRenderer);
			m_debugRenderer = null;
			
			Destroy(m_debugFilter);
			m_debugFilter = null;
		}
	}
	
	public void InitDebugRenderer()
	{
		// Built once; later calls keep the existing components.
		if (m_debugRenderer == null && m_debugFilter == null)
		{
			Mesh mesh = new Mesh();
			
			// Vertices
			Vector3[] vertices = new Vector3[4];
			// A diamond 87 units wide and 43.5 tall, centred on the object; triangles 0-1-2 and
			// 0-3-1 cover its lower and upper halves.
			vertices[0] = new Vector3(-43.5f, 0.0f, 0.0f);
			vertices[1] = new Vector3(43.5f, 0.0f, 0.0f);
			vertices[2] = new Vector3(0.0f, -21.750f, 0.0f);
			vertices[3] = new Vector3(0.0f, 21.750f, 0.0f);
			mesh.vertices = vertices;
			
			// Triangles
			int[] triangles = new int[6];
			triangles[0] = 0;
			triangles[1] = 1;
			triangles[2] = 2;		     
			triangles[3] = 0;
			triangles[4] = 3;
			triangles[5] = 1;
			mesh.triangles = triangles;
			
			// Normal
			Vector3[] normals = new Vector3[4];
			normals[0] = -Vector3.forward;
			normals[1] = -Vector3.forward;
			normals[2] = -Vector3.forward;
			normals[3] = -Vector3.forward;
			mesh.normals = normals;
			
			// UV Mapping
			Vector2[] uv = new Vector2[4];
			uv[0] = new Vector2(0.0f, 0.0f);
			uv[1] = new Vector2(1.0f, 0.0f);
			uv[2] = new Vector2(0.0f, 1.0f);
			uv[3] = new Vector2(1.0f, 1.0f);
			mesh.uv = uv;
			
			// recalculate bound
			mesh.RecalculateBounds();
		
			m_debugFilter = gameObject.AddComponent<MeshFilter>();
			m_debugFilter.mesh = mesh;
			
			m_debugRenderer = gameObject.AddComponent<MeshRenderer>();
			m_debugRenderer.material = new Material(Shader.Find("MovieClip/MCDefault"));
		}
	}
	
	// update the debug display, force the debug view
    public override void DebugShowPath(bool _enable = true)
	{
		m_isOnPath = _enable;
		UpdateDebugView();
    }
}
