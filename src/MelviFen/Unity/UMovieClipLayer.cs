namespace MelviFen.Unity
{
	/// <summary>
	/// A timeline layer of a movie clip ("layer_xxx"): a GameObject under the clip that groups the
	/// elements placed on that layer. The clip finds it by name (UMovieClip.GetLayer).
	/// </summary>
	public class UMovieClipLayer : UMovieClipBase
	{
	}
}
