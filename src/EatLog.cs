/// <summary>
/// Records food eaten.
/// </summary>
public class EatLog : ActionLog {
    private uint _instanceId;

    public EatLog(ElementModel food) {
        _instanceId = food.id;
    }

    /// <summary>
    /// Writes only the action type and the eaten element's instance id; the item kind is not sent.
    /// </summary>
    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_EATFOOD)
            .Content("instid", _instanceId);
    }
}
