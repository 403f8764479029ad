/*
 * Reshapes a head mesh from a set of items, each naming a head, nose or ear morph target and a
 * percentage. Start takes the MeshFilter or SkinnedMeshRenderer mesh as the base, swaps in a copy
 * to edit, and picks the fat-head variant. SetMorph then blends each item's target from the base
 * and writes the result into that copy. FatHead switches the starting shape and reapplies the
 * stored items. SetMorph may be called before Start, which stores the items and applies them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MorpherHead : MonoBehaviour
{
	#region Members
	public Mesh[] m_MeshesHead;
	public Mesh[] m_MeshesNoses;
	public Mesh[] m_MeshesEars;
	private Mesh m_MeshGros;
	private Mesh m_MeshBase;
    private Mesh m_MeshCurrent;
	private Mesh m_Mesh;
    /// <summary>
    /// Holds the items from the last SetMorph call; only its values, the item ids, are read.
    /// </summary>
    private Dictionary<uint, uint> m_currentListItem;
    private bool m_fatHead;
	private int m_currentHead;
	private int m_currentNose;
	#endregion
	
	#region Properties
    public Dictionary<uint, uint> CurrentListItem { get { return m_currentListItem; } }
	#endregion
	
	// Use this for initialization
	void Start()
	{
		// A MeshFilter takes precedence over a SkinnedMeshRenderer.
		Mesh defaultMesh = null;
		MeshFilter filter = GetComponent<MeshFilter>();
		SkinnedMeshRenderer skin = GetComponent<SkinnedMeshRenderer>();
		if (filter != null)
		{
			defaultMesh = filter.sharedMesh;
		}
		else if (skin != null)
		{
			defaultMesh = skin.sharedMesh;
		}
		
		m_currentHead = 0;
		m_currentNose = 0;
		
		// A null entry in any array stops Start before the copy is made. This leaves m_Mesh null,
		// so later SetMorph calls return early.
		for (int i = 0; i < m_MeshesHead.Length; i ++)
		{
			if (m_MeshesHead[i] == null)
			{
				print("MorpherHead mesh  " + i + " has not been setup correctly");
				return;
			}
		}
		for (int i = 0; i < m_MeshesNoses.Length; i ++)
		{
			if (m_MeshesNoses[i] == null)
			{
				print("MorpherNose mesh  " + i + " has not been setup correctly");
				return;
			}
		}
		
		for (int i = 0; i < m_MeshesEars.Length; i ++)
		{
			if (m_MeshesEars[i] == null)
			{
				print("MorpherEar mesh  " + i + " has not been setup correctly");
				return;
			}
		}
		
		m_MeshBase = defaultMesh;
		
		Mesh instantiate = Instantiate(defaultMesh) as Mesh;
		
		if (filter != null)
		{
			filter.sharedMesh = instantiate;
		}
		else if (skin != null)
		{
			skin.sharedMesh = instantiate;
		}
		
		m_Mesh = instantiate;
		
		int vertexCount = m_MeshBase.vertexCount;
		
		// Check if models have the same vertices numbers
		foreach(Mesh meshMorph in m_MeshesHead)
		{
			// Mismatched vertex counts are only logged here, and setup continues.
			if (meshMorph.vertexCount != vertexCount)
			{
				Debug.LogError("Mesh " + meshMorph.name + " doesn't have the same number of vertices as the first mesh : " + vertexCount + " expected, " + meshMorph.vertexCount + " found");
			}

            // The head named "head_07" becomes the fat-head shape; if there is none, the base mesh
            // is used.
            if (meshMorph.name == "head_07")
            {
                m_MeshGros = meshMorph;
            }
		}

        foreach (Mesh meshMorph in m_MeshesNoses)
        {
            if (meshMorph.vertexCount != vertexCount)
            {
                Debug.LogError("Mesh " + meshMorph.name + " doesn't have the same number of vertices as the first mesh : " + vertexCount + " expected, " + meshMorph.vertexCount + " found");
            }
        }

        foreach (Mesh meshMorph in m_MeshesEars)
        {
            if (meshMorph.vertexCount != vertexCount)
            {
                Debug.LogError("Mesh " + meshMorph.name + " doesn't have the same number of vertices as the first mesh : " + vertexCount + " expected, " + meshMorph.vertexCount + " found");
            }
        }

        if (m_MeshGros == null) { m_MeshGros = m_MeshBase; }
        m_MeshCurrent = (m_fatHead) ? m_MeshGros : m_MeshBase;
        
		if (m_currentListItem != null)
		{
			SetMorph(m_currentListItem);
		}
	}
	
    public void SetMorph(Dictionary<uint, uint> listItem)
    {
		// Stored before the m_Mesh check, so a call made before Start is replayed there.
		m_currentListItem = listItem;
		
        Mesh[] meshTab = null;
		Mesh meshTarget = null;
		if (m_Mesh == null) { return; }
        if (m_currentListItem == null)
        {
            Debug.LogError("list item for morph is null!");
            return;
        }

        // The starting vertices come from the current shape, either base or fat.
        Vector3[] newVertices = m_MeshCurrent.vertices;
        int vertexCount = newVertices.Length;
        Vector3 localVertices;
		float ratio = 0;
		ItemModel itemModel;
		
        
		foreach (uint itemId in m_currentListItem.Values)
		{
			itemModel = ItemModel.GetItemModel(itemId);
			
			meshTarget = null;
			
			// Item type 52 selects heads, 53 noses and 54 ears. Any other type logs and returns
			// without writing any vertices.
			switch (itemModel.itemTypeId)
			{
				case 52:
					meshTab = m_MeshesHead;
					break;
				case 53:
					meshTab = m_MeshesNoses;
					break;
				case 54:
					meshTab = m_MeshesEars;
					break;
				default:
					Debug.Log("error item model with id : " + itemId + " not a correct morpher");
					return;
			}
			
			foreach (Mesh morphMesh in meshTab)
            {
				// The first mesh whose name contains the item's resource name is used.
				if (morphMesh.name.Contains(itemModel.nameResources))
				{
					meshTarget = morphMesh;
					break;
				}
			}
			
			if (meshTarget != null)
			{
				// The ratio is a percentage, so 50 gives 0.5, halfway from base to target.
				ratio = itemModel.ratio / 100.0f;
				
	            Vector3[] morphVertices = m_MeshBase.vertices;
	            Vector3[] morpherMeshVertices = meshTarget.vertices;
				
				for (int v = 0; v < vertexCount; v++)
				{
					localVertices = Vector3.Lerp(morphVertices[v], morpherMeshVertices[v], ratio);
					// Only vertices the target moves away from the base are overwritten. Later
					// items therefore override earlier ones only where they change the shape, and
					// untouched vertices keep the current shape.
					if(localVertices != morphVertices[v])
					{
						newVertices[v] = localVertices;
					}
				}
			}
			else
			{
				// An item with no matching mesh throws and leaves the mesh unchanged, since
				// vertices are only written after the loop.
				throw new System.Exception("Morph head " + itemModel.nameResources + " not found");
			}
		}
        Log.Print("SetMorph count=" + listItem.Count, 16384);
        m_Mesh.vertices = newVertices;
        m_Mesh.RecalculateBounds();
    }
	
	/// <summary>
	/// Without stored items only the starting shape changes, and the mesh is rewritten at the next
	/// SetMorph.
	/// </summary>
	public void FatHead(bool fat)
	{
        m_fatHead = fat;
        m_MeshCurrent = (m_fatHead) ? m_MeshGros : m_MeshBase;
        if (m_currentListItem != null)
		{
			SetMorph(m_currentListItem);
		}
	}

    private void SetMorph(int dstHead, int dstNose)
    {
        SetMorph(m_MeshesHead[dstHead], m_MeshesNoses[dstNose]);
    }

    /// <summary>
    /// Averages head and nose positions per vertex, so noseMesh needs at least as many vertices as
    /// headMesh.
    /// </summary>
    public void SetMorph(Mesh headMesh, Mesh noseMesh)
    {
        Vector3[] targetVerticesHead = headMesh.vertices;
        Vector3[] targetVerticesNose = noseMesh.vertices;
        Vector3[] newVertices = new Vector3[targetVerticesHead.Length];

        for (int i = 0; i < targetVerticesHead.Length; i++)
        {
            newVertices[i] = (targetVerticesHead[i] + targetVerticesNose[i]) / 2;
        }
        m_Mesh.vertices = newVertices;
        m_Mesh.RecalculateBounds();
    }

    void Update ()
    {

    }   
	
	static private void InitializeArrayVector3(Vector3[] v)
	{
		v.Initialize();
	}
}
