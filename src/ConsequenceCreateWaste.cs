/*
 * Records a consequence that creates waste items and writes it as one JSON action for the web
 * service. The constructor copies what it needs from each ElementModel into a WasteInfo. Serialize
 * later reads only those copies, not the live elements. It writes the shared consequence header,
 * then a "wastes" list with one object per copied element. Wall items and floor items use
 * different position fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConsequenceCreateWaste : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    /// <summary>
    /// Stays null when the constructor gets a null list, and Serialize then writes an empty
    /// "wastes" list.
    /// </summary>
    private List<WasteInfo> _wasteInfoList;

    public ConsequenceCreateWaste(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, List<ElementModel> listElem) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;

        if (listElem != null) {
            _wasteInfoList = new List<WasteInfo>();

            foreach (ElementModel elem in listElem) {
                // Null entries are skipped, so this list can be shorter than listElem.
                if (elem == null)
                    continue;

                WasteInfo info = new WasteInfo();
                info.idType = elem.itemModel.id;
                info.gridPosition = elem.position;
                info.idInstance = elem.id;
                info.orient = elem.GetOrientationValue();
                // Wall decorations also count as wall objects, and the layer set below tells the
                // two kinds apart.
                info.wallObject = elem.itemModel.wallObject || elem.itemModel.wallDecoration;

                if (info.wallObject) {
                    info.roomid = elem.roomId;
                    info.posWall = elem.GetWallPosition();
                    // 1 for a wall decoration, 0 for any other wall object.
                    info.layer = elem.itemModel.wallDecoration ? 1 : 0;
                }

                _wasteInfoList.Add(info);
            }
        }
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_CREATE_WASTE)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress);

        // list
        outStream.List("wastes");
        if (_wasteInfoList != null) {
            foreach (WasteInfo info in _wasteInfoList) {
                outStream.Start(string.Empty).Content("inst_id", (int)info.idInstance).Content("meta_id", (int)info.idType);
                // Wall items send their wall position as "qx" plus layer and room. They send no
                // "qy" and no orientation.
                if (info.wallObject) {
                    outStream.Content("qx", info.posWall);
                    outStream.Content("layer", info.layer);
                    outStream.Content("roomId", info.roomid);
                } else {
                    // Grid coordinates are floats that the cast truncates, so an x of 3.9 is
                    // written as 3.
                    outStream.Content("qx", (int)info.gridPosition.x).Content("qy", (int)info.gridPosition.y).Content("orient", info.orient);
                }

                outStream.End();
            }
        }

        // Closes the "wastes" list opened above.
        outStream.End();
    }

    /// <summary>
    /// Per-element snapshot. The wall fields keep their defaults of false and 0 for floor items.
    /// </summary>
    public class WasteInfo {
        public uint idType;
        public Vector2 gridPosition;
        public uint idInstance;
        public int orient;
        public bool wallObject = false;
        public uint roomid = 0;
        public int posWall = 0;
        public int layer = 0;
    }
}
