/// <summary>
/// Picking state for the objects hung on walls (doors, windows, wall decorations, and the
/// disasters and pollutions on them): hovering highlights the object; a tap opens its action ring
/// through the Cursor, unpacks a cardboard box, or cleans a waste. In edition mode
/// the held object (editedObject, set by PickingContext.DragAndDropElement) follows the pointer
/// along the walls and is dropped on release: an owned object is put down (or back), a bought one
/// asks for the purchase confirmation.
/// </summary>
public class WallObjectPicking : ObjectPicking<WallObject> {
}
