/// <summary>
/// Records the doctor called, with the money left after paying him.
/// </summary>
public class DoctorLog : ActionLog {
    private int _money;

    public DoctorLog(int money) {
        _money = money;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_CALLDOCTOR)
            .Content("money", _money);
    }
}
