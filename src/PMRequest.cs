/// <summary>
/// What the PM's walk shows (MoveAnimState): the index of its walk speed and animation tag in
/// GDModel.move_SpeedList / move_animTagList, in the order of GDModel.MOVE_TYPE.
/// </summary>
public enum PMRequest
{
	NONE = (int)GDModel.MOVE_TYPE.NORMAL,
	BORED = (int)GDModel.MOVE_TYPE.BORED,
	SICK = (int)GDModel.MOVE_TYPE.SICK,
	HURRY = (int)GDModel.MOVE_TYPE.RUN
}
