/*
 * Crops a camera to a sub-rectangle of the screen, given in 0 to 1 viewport units, without
 * squeezing the image. It rebuilds the full-screen projection and remaps it onto the smaller
 * viewport, and OnPreRender reapplies scissorRect before each render.
 */
using UnityEngine;

public class Scissor : MonoBehaviour
{
	public Rect scissorRect = new Rect(0, 0, 1, 1);
	
	#region Public methods
	
	public static void SetScissorRect (Camera cam, Rect r)
	{ 	
		if (r.x < 0) 
		{ 
			r.width += r.x; 
			r.x = 0;
		} 		
		if (r.y < 0) 
		{ 
			r.height += r.y; 
			r.y = 0;
		} 
		
		r.width = Mathf.Min(1 - r.x, r.width); 
		r.height = Mathf.Min(1 - r.y, r.height); 
		
		cam.rect = new Rect(0, 0, 1, 1);   
		cam.ResetProjectionMatrix();
		Matrix4x4 m1 = cam.projectionMatrix; 
		cam.rect = r; 	
		// Example: r = (0.25, 0, 0.5, 1) gives x' = 2x, so the middle half of the full view stays
		// in place.
		Matrix4x4 m2 = Matrix4x4.TRS(new Vector3((1/r.width-1), (1/r.height-1), 0), 
			Quaternion.identity, new Vector3(1/r.width, 1/r.height, 1)); 
		Matrix4x4 m3 = Matrix4x4.TRS(new Vector3(-r.x * 2/r.width, -r.y * 2/r.height, 0), 
			Quaternion.identity, Vector3.one); 
		
		cam.projectionMatrix = m3 * m2 * m1;   
	} 
	
	#endregion
	
	#region Private methods
	
	void OnPreRender () 
	{ 	
		SetScissorRect(camera, scissorRect); 
	}
	
	#endregion 
}
