/// <summary>
/// Records the shape the character starts with.
/// </summary>
public class InitShape : ActionLog {
    private CharacterConstants.SHAPE_TYPE _shapeType;
    private float _value;

    /// <summary>
    /// The shape type and its starting value, written as "type" and "value".
    /// </summary>
    public InitShape(CharacterConstants.SHAPE_TYPE shapeType, float value) {
        _shapeType = shapeType;
        _value = value;
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConst.ActionType.TYPE_INITSHAPE)
            .Content("type", _shapeType)
            .Content("value", _value);
    }
}
