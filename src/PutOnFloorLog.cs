using System;
using UnityEngine;

/// <summary>
/// Records an element put on the floor at a grid place, turned some way.
/// </summary>
public class PutOnFloorLog : ActionLog {
    private Vector2 _position;
    private uint _instanceId;
    private int _orient;
    private uint _roomId;

    public PutOnFloorLog(ElementModel elem, Vector2 position, string orientation) {
        _position = position;
        _instanceId = elem.id;
        _roomId = elem.roomId;
        // The orientation is sent as its index in Const.ORIENTATION_STATES, "front1" when unknown.
        _orient = Array.IndexOf(Const.ORIENTATION_STATES, orientation);
        if (_orient < 0) {
            _orient = Array.IndexOf(Const.ORIENTATION_STATES, "front1");
        }
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_PUTONFLOOR)
            .Content("instid", _instanceId)
            .Content("qx", (int)_position.x)
            .Content("qy", (int)_position.y)
            .Content("orient", _orient)
            .Content("roomid", _roomId);
    }
}
