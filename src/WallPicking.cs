using UnityEngine;

/// <summary>
/// Picking state for the walls. In edition mode the held wallpaper preview (editedObject, set by
/// PickingContext.DragAndDropElement) follows the pointer and is applied to the wall section under
/// the pointer on release; a paper still to buy then asks for the confirmation.
/// </summary>
public class WallPicking : PaintPicking {
	public override void ActionReleased(RaycastHit hit) {
		_pressed = false;
		DropEditedObject(hit);
	}

	/// <summary>
	/// The paper goes to the wall section hit (its plane is a child of the WallSection); released
	/// elsewhere it is dropped.
	/// </summary>
	protected override void Apply(RaycastHit hit, ObjectPreview preview) {
		WallSection section = null;
		if (hit.collider != null && hit.collider.transform.parent != null) {
			section = hit.collider.transform.parent.GetComponent<WallSection>();
		}
		if (section != null && preview.elemModel != null) {
			ObjectFactory.instance.updateWallSection(section, preview.elemModel);
		}
	}
}
