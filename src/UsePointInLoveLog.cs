/// <summary>
/// Records a love point used to fall in love.
/// </summary>
public class UsePointInLoveLog : ActionLog {
    public UsePointInLoveLog() {
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_USELOVEPOINT);
    }
}
