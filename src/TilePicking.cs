using UnityEngine;

/// <summary>
/// Picking state for the floor. A tap on a tile sends the character there (or opens the building
/// parameters of a room under construction). In edition mode the held floor-paint preview
/// (editedObject, set by PickingContext.DragAndDropElement) follows the pointer and is applied to
/// the room under the pointer on release; a paint still to buy then asks for the confirmation.
/// </summary>
public class TilePicking : PaintPicking {
	public override void ActionReleased(RaycastHit hit) {
		if (DropEditedObject(hit)) {
			return;
		}

		if (!_pressed) {
			return;
		}
		_pressed = false;
		if (hit.collider == null || Main.Instance.IsFriendPlace) {
			return;
		}

		Quarter quarter = Main.Instance.getQuarterFromWorldPosition(hit.point);
		if (quarter == null) {
			return;
		}
		Room room = Main.Instance.GetRoomFromGridPosition(quarter.position);
		if (room != null && room.Status == Room.RoomStatus.BUILDING) {
			room.OnClick();
			return;
		}
		Main.Instance.AskPMToMove(quarter);
	}

	/// <summary>
	/// The paint goes to the room of the tile under the pointer; released elsewhere it is dropped.
	/// </summary>
	protected override void Apply(RaycastHit hit, ObjectPreview preview) {
		if (hit.collider != null && preview.elemModel != null && Main.Instance.getTileFromWorldPosition(hit.point) != null) {
			Main.Instance.ChangeGround(hit.point, preview.elemModel);
		}
	}
}
