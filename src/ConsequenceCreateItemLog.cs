/// <summary>
/// Records an item created by a consequence: its instance and model, and the product and quality
/// asked for.
/// </summary>
public class ConsequenceCreateItemLog : ActionLog {
    /// <summary>
    /// The category, its source id, the consequence's position and the progress identify which
    /// consequence created the item; they are written under the keys "from", "from_id",
    /// "consequence_pos" and "progress".
    /// </summary>
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    private int _productId;
    private int _quality;
    /// <summary>
    /// Instance and model ids of the created element; both stay 0 when no element is given.
    /// </summary>
    private uint _instanceId;
    private uint _metaId;

    public ConsequenceCreateItemLog(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, ElementModel elem, int productId, int quality) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _productId = productId;
        _quality = quality;
        // A null element is written with ids 0.
        if (elem != null) {
            _instanceId = elem.id;
            // When an element is given, its itemModel must not be null, or this line throws.
            _metaId = elem.itemModel.id;
        }
    }

    public override void Serialize(JSONOutStream outStream) {
        // The category enum and the source id are written as int values.
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_CREATEITEM)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("productId", _productId)
            .Content("quality", _quality)
            .Content("instid", _instanceId)
            .Content("metaid", _metaId);
    }
}
