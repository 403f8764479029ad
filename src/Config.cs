/// <summary>
/// Game configuration values: the Unity layers some objects are put on.
/// </summary>
public static class Config
{
	public enum Layers
	{
		/// <summary>
		/// Item previews dragged over the screen (clothes, veranda floor): the GUI layer, drawn by
		/// the GUI camera.
		/// </summary>
		PreviewItem = 11
	}
}
