// [K] The start, as a new player launches the game: logo, server configuration, popup_playconnect; Play
// (guest) keeps a new UUID and the guest session in PlayerPrefs, authenticates, loads every data file and the
// player, builds the game scene (room, character) and closes the loading popup; the first-run flow creates the
// character (appearance, name) and starts the tutorial. A second launch with the same home (same server) signs
// the saved guest in again without playconnect and loads the character as it was made. With the server
// unreachable, popup_service_error with the connection-error text; Retry once it is up goes on to playconnect.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	public class StartTests {
		static bool PopupIs(string type) {
			return PopupManager.instance != null && PopupManager.instance.CurrentPopupType == type;
		}

		// Open, under another popup or on top.
		static bool PopupOpen(string type) {
			bool open = false;
			if (PopupManager.instance != null) PopupManager.instance.ParsePopups((popup, param) => { open |= popup.TypePopup == type; return !open; });
			return open;
		}

		static bool HasAction(GameServer.Server server, WSConst.ActionType type, string key, int value) {
			return GameRun.Actions(server, type).Any(a => a[key] != null && (int)a[key] == value);
		}

		// The character's appearance as the game holds it.
		static string Look(PlayerModel player) {
			return "face " + player.currentHead[52] + " nose " + player.currentHead[53] + " ears " + player.currentHead[54] + " hair " + player.currentHairs + " eyes " + player.currentEyes
				+ " mouth " + player.currentMouth + " skin " + (int)player.currentSkinColor + " hair colour " + (int)player.currentHairsColors + " eye colour " + (int)player.currentEyesColors;
		}

		// Nothing on the start path threw (an exception that the engine caught and logged).
		static void NoException(GameRun run) {
			string thrown;
			lock (run.Log) thrown = run.Log.FirstOrDefault(l => l.StartsWith("Exception:"));
			Assert.True(thrown == null, thrown + "\n" + run.Tail());
		}

		[Fact]
		public void FirstLaunchReachesTheTutorialAndSecondLaunchSignsInAgain() {
			string home = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			GameServer.Server server = new GameServer.Server();
			server.Start(0);
			try {
				long playerId;
				string look;
				using (GameRun run = new GameRun(home, server.BaseUrl)) {
					Assert.True(run.RunUntil(() => PopupIs("popup_playconnect"), 900), run.Tail());
					Assert.True(run.Press("POPUP_MOBILE_PLAY_CONNECT", "btn_jouer"), run.Tail());
					Assert.True(run.RunUntil(() => server.Players.Any(p => !p.IsFriend), 3000), run.Tail());
					Assert.Equal("uuid", PlayerPrefs.GetString("MobileSession"));
					string uuid = PlayerPrefs.GetString("MobileUUID");
					Assert.False(string.IsNullOrEmpty(uuid));
					GameServer.ServerPlayer account = server.Players.Single(p => p.Uuid == uuid);
					playerId = account.Id;

					// the game scene: loading done (StartingState.Completed), the character built in its room
					Assert.True(run.RunUntil(() => Main.Instance.IsGameInitialized, 3000), run.Tail());
					Assert.False(Main.Instance.IsGameLoading(), run.Tail());
					Assert.Equal(playerId, (long)Main.Instance.Player.id);
					Character3D model = Main.Instance.myPerfectMan.modelInterface;
					Assert.True(model != null && model.IsInit, run.Tail());
					Assert.True(Main.Instance.IsTutorial(), run.Tail());
					// the character's animation xml (Anim_pm) was loaded before the start went on
					Assert.True((bool)typeof(Main).GetField("m_pmAnimLoaded", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Main.Instance), run.Tail());

					// first run: the tutorial starts and its first mission asks for the character (the landlady's
					// words over it first): appearance (Accept needs one change), then the name
					Assert.True(run.RunUntil(() => PopupOpen("popup_apearence") && PopupIs("popup_dialog"), 600), run.Tail());
					Assert.False(Main.Instance.IsFirstRun(), run.Tail());
					run.Wait(3);
					Assert.True(run.Press("popup_dialog", "btn_next"), run.Tail());
					Assert.True(run.RunUntil(() => PopupIs("popup_apearence"), 60), run.Tail());
					run.Wait(30);
					Assert.True(run.Press("popup_apearence", "btn_random"), run.Tail());
					// the game's hair colours stay as they are (the fourth of them is not turned into another)
					Assert.NotEqual(CharacterConstants.HAIR_COLOR[3], CharacterConstants.HAIR_COLOR[8]);
					run.Wait(30);
					Assert.True(run.Press("popup_apearence", "btn_accept"), run.Tail());
					Assert.True(run.RunUntil(() => PopupOpen("popup_name"), 300), run.Tail());
					run.Wait(200);   // the name field opens its on-screen keyboard after 5 s
					run.Type("Bob");
					Assert.True(run.Press("popup_name", "btn_accept"), run.Tail());
					Assert.True(run.RunUntil(() => account.Name == "Bob", 600), run.Tail());
					Assert.NotEmpty(Main.Instance.gdModel.listMissionsStartTuto);
					foreach (int mission in Main.Instance.gdModel.listMissionsStartTuto) {
						Assert.True(HasAction(server, WSConst.ActionType.TYPE_ADDMISSION, "id", mission), "tutorial mission " + mission + " not added; " + run.Tail());
					}
					Assert.Equal("Bob", Main.Instance.Player.perfectManName);
					Assert.True(Main.Instance.IsTutorial(), run.Tail());
					look = Look(Main.Instance.Player);
					NoException(run);
				}

				// second launch, same home: no playconnect, the saved guest session loads the same player
				using (GameRun run = new GameRun(home, server.BaseUrl)) {
					bool sawPlayConnect = false;
					Assert.True(run.RunUntil(() => {
						sawPlayConnect |= PopupIs("popup_playconnect");
						return Main.Instance != null && Main.Instance.IsGameInitialized;
					}, 4000), run.Tail());
					Assert.False(sawPlayConnect, run.Tail());
					Assert.Equal(playerId, (long)Main.Instance.Player.id);
					Assert.Single(server.Players.Where(p => !p.IsFriend));
					Assert.Equal("Bob", Main.Instance.Player.perfectManName);
					Assert.Equal(look, Look(Main.Instance.Player));
					Assert.False(Main.Instance.IsFirstRun(), run.Tail());
					NoException(run);
				}
			} finally {
				server.Stop();
				try { Directory.Delete(home, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
			}
		}

		[Fact]
		public void UnreachableServerShowsServiceErrorAndRetryGoesOn() {
			using (GameRun run = new GameRun()) {
				run.Player.SetServer(false);
				Assert.True(run.RunUntil(() => PopupIs("popup_service_error"), 1200), run.Tail());
				string connectionError = MelviFen.Unity.UTextManager.GetText("txt_txt_error_connection");
				Assert.Contains(PopupManager.instance.currentPopup.GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true), t => t.text == connectionError);
				run.Player.SetServer(true);
				Assert.True(run.Press("popup_service_error", PopupServiceError.BTN_RETRY), run.Tail());
				Assert.True(run.RunUntil(() => PopupIs("popup_playconnect"), 900), run.Tail());
			}
		}
	}
}
