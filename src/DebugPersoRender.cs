/*
 * Pressing J while the force flag is set turns a popup camera on or off. Every frame, the
 * inspector's outline colour, width and self-illumination are applied to the first Character
 * found. Activate finds the camera by child name, places it at depth -1 with a solid-colour clear,
 * and renders to the screen. Update then reapplies size each frame so edits show live.
 */
using UnityEngine;

public class DebugPersoRender : MonoBehaviour
{
	public float size = 4f;

	public float outlineWidth;
	public Color outlineColor; 
	public float selfIlum;

	public Character charac;

	private Camera cam;
	// Use this for initialization
	void  Start ()
	{
		charac = FindObjectOfType(typeof(Character)) as Character;
	}
	
	// Update is called once per frame
	void  Update ()
	{
		if (Input.GetKeyDown(KeyCode.J) && Main.Instance.IsGDForceEnable)
		{
			if (cam == null || !cam.enabled)
			{
				Activate();
			}
			else
			{
				// Reached only once Activate has set cam and enabled it.
				cam.enabled = false;
			}
		}
		if (cam != null && cam.enabled)
		{
			cam.orthographicSize = size;
		}


		// The lookup is retried each frame until a Character exists; until then the outline step
		// is skipped.
		if (charac == null)
		{
			charac = FindObjectOfType(typeof(Character)) as Character;
			if (charac == null)
			{
				return;
			}
		}	
		charac.ChangeOutlineColor(outlineColor, outlineWidth, selfIlum);
	}
		
	void Activate()
	{
		GameObject mInterface = GameObject.Find("MyPerfectMan_Interface");
		for (int i = 0; i < mInterface.transform.GetChildCount(); i++)
		{
			if (mInterface.transform.GetChild(i).name == "CameraPopup")
			{
				cam = mInterface.transform.GetChild(i).camera;
			}
		}
		cam.enabled = true;
		cam.depth = -1f;
		cam.clearFlags = CameraClearFlags.SolidColor;
		cam.orthographicSize = size;
		cam.targetTexture = null;
		gameObject.active = true;
	}
}
