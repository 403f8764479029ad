/*
 * Logs an object gained through a consequence and, when an instance is attached, where that object
 * ended up. The constructor keeps the element and its instance id. Callers then fill the public
 * placement fields: location, secondary id, slot, coordinates, orientation, dirt and usury.
 * Serialize writes the shared header. Only for a non-zero instance id does it add the instance,
 * item type and location, after which AddCustomParams appends the fields that belong to that
 * location.
 */
using UnityEngine;

public class ConsequenceGainObjectLog : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    private uint _idInst;

    private int _type;
    private int _quality;

    // Consequence stats
    private ElementModel _elem = null;
    /// <summary>
    /// Starts at the enum's zero value. It must be set before Serialize for any location-specific
    /// fields to be written.
    /// </summary>
    public WSRequestDataPlayer.LocalizationObject objectLocalization = 0;
    /// <summary>
    /// Slot used by the stocker and support cases, -1 until a caller sets it.
    /// </summary>
    public int position = -1;
    /// <summary>
    /// Holds the stocker id, the support id or the room id, depending on objectLocalization.
    /// </summary>
    public uint secondaryId;
    public int dirt = 0;
    public int usury = 0;
    public uint orientation = 0;
    public uint x = 0;
    public uint y = 0;

    public ConsequenceGainObjectLog(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, ElementModel elem, int type = 0, int quality = 100, WSRequestDataPlayer.LocalizationObject local = default(WSRequestDataPlayer.LocalizationObject), params object[] localizationParams) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;

        _elem = elem;
        // Stays 0 for a null element, which makes Serialize skip all object details.
        _idInst = 0;
        if (elem != null) {
            _idInst = elem.id;
        }

        _type = type;
        _quality = quality;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_GAIN_OBJECT)
			 .Content("from", (int)_from)
			 .Content("from_id", (int)_fromId)
			 .Content("consequence_pos", _indiceConsequence)
			 .Content("progress", _progress);

        // This check also ensures _elem is non-null before its item model is read below.
        if (_idInst != 0) {
            outStream.Content("instid", (int)_idInst)
				.Content("metaid", _elem.itemModel.id)
				.Content("location", (int)objectLocalization);

            AddCustomParams(ref outStream);
        }
    }

    /// <summary>
    /// Field names for each placement kind. Several kinds share the same literal names, such as
    /// "pos", "dirt" and "usury".
    /// </summary>
    private static readonly string KEY_PUTONSUPPORT_SUPPORT_ID = "support_id";
    private static readonly string KEY_PUTONSUPPORT_POS = "pos";
    private static readonly string KEY_PUTONSUPPORT_DIRT = "dirt";
    private static readonly string KEY_PUTONSUPPORT_USURY = "usury";
    private static readonly string KEY_PUTONSUPPORT_ORIENT = "orient";
    private static readonly string KEY_PUTINSTOCKER_STOCKER_ID = "stocker_id";
    private static readonly string KEY_PUTINSTOCKER_POS = "pos";
    private static readonly string KEY_PUTINSTOCKER_DIRT = "dirt";
    private static readonly string KEY_PUTINSTOCKER_USURY = "usury";
    private static readonly string KEY_PUTONFLOOR_QX = "qx";
    private static readonly string KEY_PUTONFLOOR_QY = "qy";
    private static readonly string KEY_PUTONFLOOR_ORIENT = "orient";
    private static readonly string KEY_PUTONFLOOR_LAYER = "layer";
    private static readonly string KEY_PUTONFLOOR_DIRT = "dirt";
    private static readonly string KEY_PUTONFLOOR_USURY = "usury";
    private static readonly string KEY_PUTONWALL_ROOMID = "roomid";
    private static readonly string KEY_PUTONWALL_QX = "qx";
    private static readonly string KEY_PUTONWALL_LAYER = "layer";
    private static readonly string KEY_PUTONWALL_DIRT = "dirt";
    private static readonly string KEY_PUTONWALL_USURY = "usury";
    private static readonly string KEY_SETCLOTHES_POS = "pos";

    /// <summary>
    /// Writes only the keys of the current location, and a location without a case adds nothing.
    /// For example, a stocker placement with secondaryId 12 and position 3 adds stocker_id 12, pos
    /// 3, dirt and usury.
    /// </summary>
    private void AddCustomParams(ref JSONOutStream outStream) {
        switch (objectLocalization) {
            case WSRequestDataPlayer.LocalizationObject.LOCATION_FLOOR:
                outStream.Content(KEY_PUTONFLOOR_QX, x)
                    .Content(KEY_PUTONFLOOR_QY, y)
                    .Content(KEY_PUTONFLOOR_ORIENT, orientation)
                    .Content(KEY_PUTONFLOOR_DIRT, dirt)
                    .Content(KEY_PUTONFLOOR_USURY, usury);
                break;
            case WSRequestDataPlayer.LocalizationObject.LOCATION_PM:
                // For a worn item, the position sent is the item type id taken from its model.
                outStream.Content(KEY_SETCLOTHES_POS, _elem.itemModel.itemTypeId);
                break;
            case WSRequestDataPlayer.LocalizationObject.LOCATION_STOCKER:
                outStream.Content(KEY_PUTINSTOCKER_STOCKER_ID, secondaryId)
                    .Content(KEY_PUTINSTOCKER_POS, position)
                    .Content(KEY_PUTINSTOCKER_DIRT, dirt)
                    .Content(KEY_PUTINSTOCKER_USURY, usury);
                break;
            case WSRequestDataPlayer.LocalizationObject.LOCATION_SUPPORT:
                outStream.Content(KEY_PUTONSUPPORT_SUPPORT_ID, secondaryId)
                    .Content(KEY_PUTONSUPPORT_POS, position)
                    .Content(KEY_PUTONSUPPORT_DIRT, dirt)
                    .Content(KEY_PUTONSUPPORT_USURY, usury)
                    .Content(KEY_PUTONSUPPORT_ORIENT, orientation);
                break;
            case WSRequestDataPlayer.LocalizationObject.LOCATION_WALL:
                // On walls secondaryId carries the room id, and x alone gives the wall coordinate.
                outStream.Content(KEY_PUTONWALL_ROOMID, secondaryId)
                    .Content(KEY_PUTONWALL_QX, x)
                    .Content(KEY_PUTONWALL_DIRT, dirt)
                    .Content(KEY_PUTONWALL_USURY, usury);
                break;
        }

    }
}
