// Stand-in for the HoneyTracks analytics SDK (HoneyTracks.GameCurrency): the in-game currency amounts of a
// feature-usage event. The game passes an empty one.
namespace HoneyTracks {
	public class GameCurrency {
	}
}
