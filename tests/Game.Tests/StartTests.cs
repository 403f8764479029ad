// [K] The start, as a new player launches the game: logo, server configuration, popup_playconnect; Play
// (guest) keeps a new UUID and the guest session in PlayerPrefs, authenticates and asks for the player.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	public class StartTests {
		[Fact]
		public void FirstLaunchPlaysAsGuest() {
			using (GameRun run = new GameRun()) {
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_playconnect", 900), run.Tail());
				Assert.True(run.Press("POPUP_MOBILE_PLAY_CONNECT", "btn_jouer"), run.Tail());
				Assert.True(run.RunUntilLog("GET /game/player?", 3000), run.Tail());
				Assert.Equal("uuid", PlayerPrefs.GetString("MobileSession"));
				string uuid = PlayerPrefs.GetString("MobileUUID");
				Assert.False(string.IsNullOrEmpty(uuid));
				Assert.Contains(run.Server.Players, p => p.Uuid == uuid);
			}
		}
	}
}
