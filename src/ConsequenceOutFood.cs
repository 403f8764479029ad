/// <summary>
/// Logs taking food out onto a support as a consequence. The constructor captures the food's
/// instance id, orientation and slot on its object at that moment, together with the activity and
/// support ids. Serialize writes all of these after the shared header.
/// </summary>
public class ConsequenceOutFood : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    private uint _outFoodActivity;
    private uint _foodInstance;
    private int _orient;
    private int _pos;
    private uint _supportInstance;

    /// <summary>
    /// food is dereferenced here. Its orientation and slot are read now, so later moves of the food
    /// do not change this log.
    /// </summary>
    public ConsequenceOutFood(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress,

    uint outFoodActivity, ElementModel food, uint supportInstance) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        _outFoodActivity = outFoodActivity;
        _foodInstance = food.id;
        _orient = food.GetOrientationValue();
        // Slot index of the food on its support, sent as "pos".
        _pos = food.idPosOnOject;
        _supportInstance = supportInstance;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_OUT_FOOD)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("outfoodActivityId", (int)_outFoodActivity)
            .Content("foodInstanceId", (int)_foodInstance)
            .Content("orient", _orient)
            .Content("pos", _pos)
            .Content("supportInstanceId", (int)_supportInstance);
    }
}
