/// <summary>
/// Records the player's opinion of an item, its rank and estimation before and after, and the
/// happiness gauge.
/// </summary>
public class EvaluateItemLog : ActionLog {
    /// <summary>
    /// Sent under the key "metaid", not "id", in Serialize.
    /// </summary>
    private uint _itemId;
    private GDConst.EVALUATION _evaluation;
    private int _oldRank;
    private int _oldEstimation;
    private int _rank;
    private int _estimation;
    private int _happiness;

    /// <summary>
    /// Stores every value exactly as given: the caller supplies both the old and the new rank and
    /// estimation, and nothing is computed or compared here.
    /// </summary>
    public EvaluateItemLog(uint itemId, GDConst.EVALUATION evaluation, int oldRank, int oldEstimation, int rank, int estimation, int happiness) {
        _itemId = itemId;
        _evaluation = evaluation;
        _oldRank = oldRank;
        _oldEstimation = oldEstimation;
        _rank = rank;
        _estimation = estimation;
        _happiness = happiness;
    }

    public override void Serialize(JSONOutStream outStream) {
        // Writes eight fields in a fixed order: the action type, the item, the evaluation, the two
        // old values, the two new values, and last the happiness gauge.
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_ESTIMATEITEM)
            .Content("metaid", _itemId)
            .Content("evaluation", _evaluation)
            .Content("oldRank", _oldRank)
            .Content("oldEstimation", _oldEstimation)
            .Content("rank", _rank)
            .Content("estimation", _estimation)
            .Content("happiness", _happiness);
    }
}
