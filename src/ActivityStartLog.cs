/// <summary>
/// Records an activity started: the element used, the product, the result drawn for it and whether
/// the player asked for it.
/// </summary>
public class ActivityStartLog : ActionLog {
    private uint _activityId;
    private uint _usedElementId;
    private int _productId;
    private ActivityModel.RESULT_TYPE _resultType;
    private int _resultIndex;
    private bool _isPMAction;

    public ActivityStartLog(uint activityId, uint usedElementId, int productId, ActivityModel.RESULT_TYPE resultType, int resultIndex, bool isPMAction) {
        _activityId = activityId;
        _usedElementId = usedElementId;
        _productId = productId;
        _resultType = resultType;
        _resultIndex = resultIndex;
        _isPMAction = isPMAction;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_STARTACTIVITY)
            .Content("activityId", _activityId)
            .Content("instid", _usedElementId)
            .Content("productId", _productId)
            .Content("resultType", _resultType)
            .Content("resultIndex", _resultIndex)
            .Content("isPMAction", _isPMAction);
    }
}
