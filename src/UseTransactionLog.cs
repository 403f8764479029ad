/// <summary>
/// Records a purchase transaction consumed: its code and index, the wallet afterwards and the value
/// it gave.
/// </summary>
public class UseTransactionLog : ActionLog {
    private string _transactionCode;
    private int _index;
    private int _lovePoints;
    private int _money;
    private int _value;

    public UseTransactionLog(string transactionCode, int index, int lovePoints, int money, int value) {
        _transactionCode = transactionCode;
        _index = index;
        _lovePoints = lovePoints;
        _money = money;
        _value = value;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_TRANSACTION_CONSUME)
            .Content("code", _transactionCode)
            .Content("index", _index)
            .Content("love", _lovePoints)
            .Content("money", _money)
            .Content("value", _value);
    }
}
