/// <summary>
/// One panel of the HUD footer (the friends bar, a shop): HUDFooter2 shows one at a time.
/// </summary>
public interface IFooterState
{
	void Show(object _param);
	void Hide();
	void UpdateScreen(float _width);
	void Freeze();
	void UnFreeze();
}
