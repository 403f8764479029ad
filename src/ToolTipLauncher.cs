/*
 * Makes an object hoverable for the shared tooltip. SetParameters stores the tooltip type and
 * content and builds a box collider. OnOver and OnOut run the optional callbacks and then forward
 * to GUIManager, passing the collider's size on hover.
 */
using UnityEngine;

public delegate bool CallBackTooltipLauncher( ToolTipLauncher launcher );

public class ToolTipLauncher : MonoBehaviour
{
	private GUIManager.TOOLTIP m_typeToolTip;
	private ToolTip.ToolTipParameters m_parameters;

	private GameObject m_colliderObject;
	private float m_height = -1;
	private float m_width = -1;

	// Help you to know who sends the message
	public object param = null;

	private CallBackTooltipLauncher _onOverCallback = null;
	private CallBackTooltipLauncher _onOutCallback = null;

	/// <summary>
	/// A height or width of -1 keeps the size measured from the meshes.
	/// </summary>
	public void SetParameters( GUIManager.TOOLTIP type, float height = -1, float width = -1, ToolTip.ToolTipParameters toolTipParameters = null, CallBackTooltipLauncher onOverCallback = null, CallBackTooltipLauncher onOutCallback = null )
	{
		m_typeToolTip = type;
		m_parameters = toolTipParameters;

		m_height = height;
		m_width = width;

		_onOverCallback = onOverCallback;
		_onOutCallback = onOutCallback;

		BuildCollider();
	}

	private bool m_bEnabled = true;

	public ToolTip.ToolTipParameters GetParameters()
	{
		return m_parameters;
	}

	public void BuildCollider()
	{
		// Objects with a GUIButton get no collider built here.
		GUIButton button = GetComponent<GUIButton>();

		if( button == null ) {
			MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>( true );
			
			// Transforms are baked in world space, so the bounds size reflects world scale. Only
			// the size is used, and the collider is centered on this object's origin.
			CombineInstance[] combine = new CombineInstance[meshFilters.Length];
			for( int i = 0; i < meshFilters.Length; i++ ) {
				combine[i].mesh = meshFilters[i].sharedMesh;
				combine[i].transform= meshFilters[i].transform.localToWorldMatrix;
			}
			
			Mesh mesh = new Mesh();
			mesh.CombineMeshes( combine );
			
			m_colliderObject = new GameObject( "ToolTipCollider" );
			m_colliderObject.transform.parent = transform;
			m_colliderObject.layer = gameObject.layer;
			BoxCollider col = m_colliderObject.AddComponent<BoxCollider>();
			Vector3 size = new Vector3( mesh.bounds.size.x, mesh.bounds.size.y, mesh.bounds.size.z );
			if( m_height != -1 )
				size.y = m_height;
			if( m_width != -1 )
				size.x = m_width;
			col.size = size;
			m_colliderObject.transform.localPosition = Vector3.zero;
		}
		
	}

	public void OnOver()
	{
		if( !m_bEnabled )
			return;

		float height = 0f;
        float width = 0f;

		// The first BoxCollider found in the children gives the size that ToolTip turns into its
		// offset; without one, the tooltip is centered on the object.
		BoxCollider collider = GetComponentInChildren<BoxCollider>();
		if( collider != null )
		{
            height = collider.size.y;
            width = collider.size.x;
		}

		// The callback's bool result is not read here.
		if (_onOverCallback != null) {
			_onOverCallback (this);
		}
		GUIManager.Instance.ShowToolTip(m_typeToolTip, gameObject, height, width, m_parameters);
	}

	/// <summary>
	/// Runs even when disabled, so an open tooltip can still close.
	/// </summary>
	public void OnOut()
	{
		if (_onOutCallback != null) {
			_onOutCallback (this);
		}
		GUIManager.Instance.HideToolTip(m_typeToolTip, gameObject);
	}

	public void SetEnabled( bool bEnabled )
	{
		m_bEnabled = bEnabled;
	}

}
