/// <summary>
/// Records the ambulance called, with the money left after paying it.
/// </summary>
public class AmbulanceLog : ActionLog {
    private int _money;

    public AmbulanceLog(int money) {
        _money = money;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_CALLAMBULANCE)
            .Content("money", _money);
    }
}
