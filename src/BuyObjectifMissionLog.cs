/// <summary>
/// Records a mission objective bought, with the wallet afterwards.
/// </summary>
public class BuyObjectifMissionLog : ActionLog {
    private uint _missionId;
    /// <summary>
    /// Position of the objective within the mission, sent under "pos".
    /// </summary>
    private int _objectiveIndex;
    /// <summary>
    /// The money and love points are the wallet values given by the caller; no price is written.
    /// </summary>
    private int _money;
    private int _lovePoints;

    public BuyObjectifMissionLog(uint missionId, int objectiveIndex, int money, int lovePoints) {
        _missionId = missionId;
        _objectiveIndex = objectiveIndex;
        _money = money;
        _lovePoints = lovePoints;
    }

    public override void Serialize(JSONOutStream outStream) {
        // Short server keys: "id" is the mission, "pos" the objective index, "love" the love
        // points.
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_BUYMISSIONOBJECTIVE)
            .Content("id", _missionId)
            .Content("pos", _objectiveIndex)
            .Content("money", _money)
            .Content("love", _lovePoints);
    }
}
