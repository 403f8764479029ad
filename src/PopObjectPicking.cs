/*
 * Picking state for pop objects that turns hover, press and release into "Hover", "Out" and
 * "Clicked" messages sent up the hit collider's hierarchy, remembering the last hovered collider
 * so it gets "Out" when the hover moves or the state ends.
 */
using UnityEngine;

public class PopObjectPicking : IPickingState 
{
    Main _mainClass;
    Collider _col;

    public PopObjectPicking()
	{
        _mainClass = Main.Instance;
    }

    public Vector3 MouseRayOffset
    {
        get { return Vector3.zero; }
    }
	
	public void Hover (RaycastHit hit)
    {
        HitTest(hit);
    }

    public void NoHover()
    {
        //nothing
    }

    /// <summary>
    /// Out goes to the old collider only when the hit changed, while Hover is resent on every call;
    /// RequireReceiver makes Unity log an error when nothing receives a message.
    /// </summary>
    public void HitTest (RaycastHit hit)
    {
        if (_col != null && _col != hit.collider)
            _col.SendMessageUpwards("Out",SendMessageOptions.RequireReceiver);
        _col = hit.collider;
        _col.SendMessageUpwards("Hover",SendMessageOptions.RequireReceiver);
    }

    public void OnEnd()
	{	
		if (_col != null)
		{
			_col.SendMessageUpwards("Out",SendMessageOptions.RequireReceiver);
			_col = null;
		}
	}
	
	public void ActionPressed (RaycastHit hit){
        HitTest(hit);
	}

    public void ActionHeld(Ray mouseRay)
    {

    }
	
	public void ActionReleased (RaycastHit hit){
		hit.collider.SendMessageUpwards("Clicked",SendMessageOptions.RequireReceiver);
	}
	
	public void OnEnter()
	{

	}
	
	public void MouseMoving(Ray mouseRay)
	{
	}
	
	public void SetEditionMode(bool editMode)
	{

	}

    public void SecondActionPressed()
    {

	}

    public bool CanChange()
    {
        return true;
    }

    public bool IsHoldingObject()
    {
        return false;
    }

    public void AskCircle()
    {

    }

    public void UpdateZoom(float zoom)
    {

    }
}
