/// <summary>
/// Sets up a GUI element of type CURSOR_CIRCLE through the base constructor.
/// </summary>
public class GUICircle : GUIElemBase
{
	public GUICircle()
        :base(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE)
	{

	}
}
