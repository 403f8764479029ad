/// <summary>
/// Records a purchase transaction whose status the player no longer needs.
/// </summary>
public class RemoveTransactionStatusLog : ActionLog {
    private string _transactionCode;

    public RemoveTransactionStatusLog(string transactionCode) {
        _transactionCode = transactionCode;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_TRANSACTION_REMOVESTATUS)
            .Content("code", _transactionCode);
    }
}
