using UnityEngine;

/// <summary>
/// Picking state for the objects of the scene (floor objects and, out of decor mode, the other
/// editable objects): hovering highlights the object; a tap opens its action ring through the
/// Cursor, unpacks a cardboard box, or cleans a waste. In edition mode the held
/// object (editedObject, set by PickingContext.DragAndDropElement) follows the pointer, goes onto
/// a supporting object under the pointer, and is dropped on release: an owned object is put down
/// (or back), a bought one asks for the purchase confirmation.
/// </summary>
public class StandardObjectPicking : ObjectPicking<StandardObject> {
	/// <summary>
	/// While an object is held, a supporting object under the pointer receives it.
	/// </summary>
	protected override StandardObject SupportUnder(Element hovered, RaycastHit hit) {
		StandardObject support = hovered as StandardObject;
		if (support != null && support != editedObject && support.CanSupport && editedObject.itemModel.posableOnSupport) {
			editedObject.MoveOn(support, hit.point);
			return support;
		}
		return null;
	}
}
