/*
 * Morphs a skinned mesh between its base shape and one of three target meshes registered through
 * AddMorph. Start clones the renderer's shared mesh and enables morphing only when the base and
 * all three targets exist with matching vertex counts. SetMorph either writes the blended vertices
 * at once or stores them as a target that Update approaches after a delay.
 */
using UnityEngine;

public class Morpher : MonoBehaviour
{
	/// <summary>
	/// AddMorph fills fixed slots: 0 skinny, 1 fat, 2 tough.
	/// </summary>
	private Mesh[] m_MeshesMorph;
	private Mesh m_MeshBase;
	private Mesh m_CurrentMesh;
	private Vector3[] m_finalVertices;
	private bool m_isMorphing;
	private float m_morphingDuration;
	private float m_morphingTimer;
	private float m_morphingTempo;
	private bool _init;
	
	public Morpher()
	{
		m_MeshesMorph = new Mesh[3];
	}
	
	/// <summary>
	/// Names are tested in the order fat, skinny, tough, so a name containing both "fat" and
	/// "skinny" goes to slot 1, and names matching none are ignored. Calls must come before Start,
	/// which requires all three slots.
	/// </summary>
	public void AddMorph(Mesh morph)
	{
		int index = -1;
		if((morph.name).Contains("fat"))
		{
			index = 1;
		}
		else if((morph.name).Contains("skinny"))
		{
			index = 0;
		}
		else if((morph.name).Contains("tough"))
		{
			index = 2;
		}
		if(index >=0)
		{
			m_MeshesMorph[index] = morph;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		_init = false;
		SkinnedMeshRenderer smr = GetComponent<SkinnedMeshRenderer>();
		
		
		m_MeshBase = smr.sharedMesh;
		if (m_MeshBase == null)
		{
			print("Mesh Base has not been setup correctly in morpher");
			return;
		}
		
		for (int i = 0; i < m_MeshesMorph.Length; i ++)
		{
			if (m_MeshesMorph[i] == null)
			{
				print("MeshMorpher mesh  " + i + " has not been setup correctlyin morpher");
				return;
			}
		}
		
		// Editing a copy keeps the change on this renderer instead of the source mesh.
		smr.sharedMesh = Instantiate(m_MeshBase) as Mesh;
		m_CurrentMesh = smr.sharedMesh;
		
		int vertexCount = m_CurrentMesh.vertexCount;
		
		// Check if models have the same vertices numbers
		foreach(Mesh meshMorph in m_MeshesMorph)
		{
			if (meshMorph.vertexCount != vertexCount)
			{
				Debug.LogError("Mesh " + meshMorph.name + " doesn't have the same number of vertices as the first mesh : " + vertexCount + " expected, " + meshMorph.vertexCount + " found");
				return;
			}
		}
		
		_init = true;
		return;
	}
	
	void Update ()
	{
		if (_init == false)
		{
			return;
		}
		if (m_isMorphing == true)
		{
			m_morphingTimer += Main.Instance.gameDeltaTime;
			if (m_morphingTimer >= m_morphingTempo)
			{
				// For example, tempo 0.5 s, duration 2 s and timer 1.5 s give ratio 0.5. At timer
				// 2.5 s the ratio is clamped to 1 and morphing stops. Each frame blends from the
				// current vertices, not from the base.
				float ratio = (m_morphingTimer - m_morphingTempo) / m_morphingDuration;
				if (ratio >= 1f)
				{
					ratio = 1f;
					m_isMorphing = false;
				}

				Vector3[] currentVertices = m_CurrentMesh.vertices;
				Vector3[] newVertices = new Vector3[m_CurrentMesh.vertexCount];
				for (int i = 0; i < newVertices.Length; i++)
				{
					newVertices[i] = Vector3.Lerp(currentVertices[i], m_finalVertices[i], ratio);
				}
				m_CurrentMesh.vertices = newVertices;
				m_CurrentMesh.RecalculateBounds();
			}
		}
	}
	
	// meshIndex is here for in case there is more than 1 morph mesh
	public void SetMorph(int meshIndex, float ratio)
	{
		// Blends from the base mesh, so the result does not depend on earlier morphs. It also
		// cancels any timed morph in progress.
		if (_init == false || meshIndex >= m_MeshesMorph.Length)
		{
			return;
		}

		m_isMorphing = false;

		Vector3[] baseVertices = m_MeshBase.vertices;
		Vector3[] morphVertices = m_MeshesMorph[meshIndex].vertices;
		
		Vector3[] newVertices = new Vector3[m_MeshBase.vertexCount];
		
		for (int i = 0; i < newVertices.Length; i ++)
		{
			newVertices[i] = Vector3.Lerp(baseVertices[i], morphVertices[i], ratio);
		}
		m_CurrentMesh.vertices = newVertices;
		m_CurrentMesh.RecalculateBounds();
	}
	
	// meshIndex is here for in case there is more than 1 morph mesh
	public void SetMorph(int meshIndex, float ratio, float tempo, float duration)
	{
		if (_init == false || meshIndex >= m_MeshesMorph.Length)
		{
			return;
		}

		// With both values zero or negative there is nothing to wait for, so the morph is applied
		// at once. Like the immediate overload, this path checks _init and meshIndex first.
		if (duration <= 0f && tempo <= 0f)
		{
			SetMorph(meshIndex, ratio);
			return;
		}

		// Only the target vertices are computed here; Update applies them once tempo has elapsed.
		m_isMorphing = true;
		m_morphingDuration = Mathf.Max(0f, duration);
		m_morphingTimer = 0f;
		m_morphingTempo = Mathf.Max(0f, tempo);
		
		Vector3[] baseVertices = m_MeshBase.vertices;
		Vector3[] morphVertices = m_MeshesMorph[meshIndex].vertices;
		
		int vertexCount = m_MeshBase.vertexCount;
		m_finalVertices = new Vector3[vertexCount];
		for (int i = 0; i < vertexCount; ++i)
		{
			m_finalVertices[i] = Vector3.Lerp(baseVertices[i], morphVertices[i], ratio);
		}
		
	}
}
