/// <summary>
/// Records the men in grey called: the money and love points the player keeps (money first, as in
/// every log), the price paid and the kind of call.
/// </summary>
public class CallMenInGreyLog : ActionLog {
    private int _lovePoints;
    private int _money;
    private int _price;
    private int _callType;

    public CallMenInGreyLog(int money, int lovePoints, int price, int callType) {
        _lovePoints = lovePoints;
        _money = money;
        _price = price;
        _callType = callType;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_CALLMENINGREY)
            .Content("love", _lovePoints)
            .Content("money", _money)
            .Content("price", _price)
            .Content("type", _callType);
    }
}
