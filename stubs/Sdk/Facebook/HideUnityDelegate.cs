// Stand-in for the Facebook Unity SDK (Facebook.HideUnityDelegate): told when a Facebook dialog hides or
// shows the game. The stand-in opens no dialog, so it is never called.
namespace Facebook {
	public delegate void HideUnityDelegate(bool isUnityShown);
}
