// Disasters and app info and logout, options and sound, the action log, server errors,
// notifications and analytics, each from the start through the game's own code: a player made by
// the server stand-in (initialised, GD-force so the AIViewer debug panel opens with its key), the home
// loaded, the popups of the arrival closed, then the job run by its buttons, keys and taps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests {
	public class DisasterAndAppTests {
		const int ACTION_DISASTER_START = (int)WSConst.ActionType.TYPE_DISASTER_START;
		const int ACTION_DISASTER_STOP = (int)WSConst.ActionType.TYPE_DISASTER_STOP;

		/// <summary>Boots to the loaded home of an initialised GD-force player with this money, the arrival popups closed.</summary>
		/// <param name="aiOff">the player starts with the game's AI held off (its IADISABLE state bit): the character
		/// stays where it is and no disaster comes by chance</param>
		static GameRun BootHome(int money = -1, bool gdForce = true, bool aiOff = false) {
			GameRun run = new GameRun();
			run.Server.NewAccountSetup = p => {
				Prepare(p, money, gdForce);
				if (aiOff) p.StateBits |= 1 << (int)PMState.TYPE.IADISABLE;
			};
			PlayAsGuest(run);
			return run;
		}

		static void PlayAsGuest(GameRun run) {
			run.PressPlay();
			WaitHome(run);
		}

		static void Prepare(GameServer.ServerPlayer p, int money, bool gdForce) {
			p.Name = "Tester";
			p.StateBits = 4096;
			p.Privileges = gdForce ? 1 : 0;
			if (money >= 0) p.Money = money;
		}

		static void WaitHome(GameRun run) {
			Assert.True(run.RunUntil(() => Main.Instance != null && Main.Instance.IsGameInitialized && Main.Instance.myPerfectMan != null && !Main.Instance.IsGameLoading(), 6000), run.Tail());
			DismissPopups(run);
		}

		/// <summary>Closes the popups the home opens on arrival (welcome back, daily reward, like us) until none opens for 120 frames.</summary>
		static void DismissPopups(GameRun run) {
			int quiet = 0;
			for (int frames = 0; frames < 3000 && quiet < 120; frames += 10) {
				run.Wait(10);
				string top = PopupManager.instance.CurrentPopupType;
				if (top == string.Empty) { quiet += 10; continue; }
				quiet = 0;
				if (!run.Press(top, "btn_close")) run.Press(top, "btn_ok");
			}
			Assert.Equal(string.Empty, PopupManager.instance.CurrentPopupType);
		}

		/// <summary>Starts a disaster with the AIViewer debug panel's button (key P opens it for a GD-force player).</summary>
		static void StartWithDebugPanel(GameRun run, string label) {
			if (Main.Instance.myPerfectMan.GetComponent<AIViewer>() == null) {
				run.Player.Key(KeyCode.P);
				run.Wait(2);
			}
			Assert.NotNull(Main.Instance.myPerfectMan.GetComponent<AIViewer>());
			run.Player.Gui(label);
			// postponed while the character is busy, then the intro animation, then the popup
			Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_disaster", 4000), run.Tail());
		}

		static List<JsonObject> Actions(GameRun run, int actionType) {
			return run.Server.ActionBatches.SelectMany(b => b.Actions).Where(a => (int)a["actionType"] == actionType).ToList();
		}

		static bool AiDisabled { get { return Main.Instance.Player.GetState(PMState.TYPE.IADISABLE); } }

		// Fix: the fire stops the AI and logs its start; the player chooses Fix and cuts the flames down by
		// tapping them; when none is left the fire ends by itself (END_TYPE.SELF with the XP gain) and the AI
		// comes back.
		[Fact]
		public void FireIsFixedByTappingItsObjects() {
			using (GameRun run = BootHome()) {
				StartWithDebugPanel(run, "Fire");
				Disaster fire = DisasterManager.instance.currentDisaster;
				Assert.Equal(DisasterModel.DISASTER_TYPE.FIRE, fire.model.disasterType);
				Assert.Equal(Disaster.DISASTER_STATE.START, fire.state);
				Assert.True(AiDisabled);
				Assert.True(fire.disasterObjectCount > 0);

				Assert.True(run.Press("popup_disaster", "btn_fix"));
				Assert.Equal(Disaster.DISASTER_STATE.PLAY, fire.state);
				Assert.Equal(string.Empty, PopupManager.instance.CurrentPopupType);

				int xp = Main.Instance.Player.xp;
				bool cut = false;
				for (int i = 0; i < 60 && DisasterManager.instance.currentDisaster != null; i++) {
					foreach (DisasterObject flame in Object.FindObjectsOfType(typeof(DisasterObject))) {
						Collider collider = flame.GetComponentInChildren<Collider>();
						if (collider == null || flame.disaster == null) continue;
						float before = flame.disasterSize;
						Vector3 screen = Camera.main.WorldToScreenPoint(collider.bounds.center);
						run.Tap(screen.x, screen.y);
						// a press takes the model's onPressedReduction off (the growth of 3 frames is far less)
						if (flame.disasterSize <= before - fire.model.m_sizeEvoOnCutDown + 1f) cut = true;
					}
					run.Wait(20);
				}
				Assert.True(cut, "no tap cut a flame down\n" + run.Tail());
				Assert.Null(DisasterManager.instance.currentDisaster);
				Assert.False(AiDisabled);
				Assert.True(Main.Instance.Player.xp > xp);

				Assert.True(run.RunUntil(() => Actions(run, ACTION_DISASTER_STOP).Count > 0, 1500), run.Tail());
				JsonObject end = Actions(run, ACTION_DISASTER_STOP)[0];
				Assert.Equal((int)EndDisasterLog.END_TYPE.SELF, (int)end["endType"]);
				Assert.Equal((int)fire.model.disasterID, (int)end["type"]);
				JsonObject start = Actions(run, ACTION_DISASTER_START).Single();
				Assert.Equal((long)end["sourceId"], (long)start["sourceId"]);
			}
		}

		// Rescue: cockroaches rescued for their price end at once (END_TYPE.RESCUE); then a flood whose
		// rescue the player can no longer pay gives popup_no_money and goes on: once the AIViewer's window (over
		// the popups' close buttons) is shut, the close lets the disaster popup take taps again (Fix).
		[Fact]
		public void RescuePaysTheRescuerOrAsksForMoney() {
			using (GameRun run = BootHome(150)) {
				StartWithDebugPanel(run, "Cockroachs");
				Disaster roaches = DisasterManager.instance.currentDisaster;
				Assert.Equal(DisasterModel.DISASTER_TYPE.ROACHS, roaches.model.disasterType);
				int price = roaches.model.m_rescuePrice;
				// 150 and the arrival's rewards: enough for the roaches, then too little for the flood
				int money = Main.Instance.Player.Money;
				Assert.InRange(money, price, price + 149);

				Assert.True(run.Press("popup_disaster", "btn_rescue"));
				Assert.Equal(money - price, Main.Instance.Player.Money);
				Assert.NotEqual("popup_disaster", PopupManager.instance.CurrentPopupType);
				Assert.True(run.RunUntil(() => DisasterManager.instance.currentDisaster == null, 1500), run.Tail());
				Assert.False(AiDisabled);
				Assert.True(run.RunUntil(() => Actions(run, ACTION_DISASTER_STOP).Count > 0, 1500), run.Tail());
				Assert.Equal((int)EndDisasterLog.END_TYPE.RESCUE, (int)Actions(run, ACTION_DISASTER_STOP)[0]["endType"]);

				StartWithDebugPanel(run, "Water");
				Disaster flood = DisasterManager.instance.currentDisaster;
				Assert.Equal(DisasterModel.DISASTER_TYPE.FLOOD, flood.model.disasterType);
				Assert.True(flood.model.m_rescuePrice > Main.Instance.Player.Money);
				Assert.True(run.Press("popup_disaster", "btn_rescue"));
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_no_money", 300), run.Tail());
				Assert.Equal(money - price, Main.Instance.Player.Money);
				Assert.Same(flood, DisasterManager.instance.currentDisaster);
				Assert.Equal(Disaster.DISASTER_STATE.START, flood.state);
				Assert.True(AiDisabled);
				run.Player.Key(KeyCode.P);
				run.Wait(2);
				Assert.Null(Main.Instance.myPerfectMan.GetComponent<AIViewer>());
				Assert.True(run.Press("popup_no_money", "btn_close"), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_disaster"), 300), run.Tail());
				Assert.True(run.Press("popup_disaster", "btn_fix"), run.Tail());
				Assert.Equal(Disaster.DISASTER_STATE.PLAY, flood.state);
			}
		}

		// The header's info button opens popup_app_info,
		// whose Legal, Privacy and Contact buttons open their pages and whose Logout ends the session and
		// restarts the game at the connect menu. On the way in, the analytics calls reached their stand-ins and
		// the local notifications were cancelled, then the player's return and the next daily reward scheduled.
		[Fact]
		public void AppInfoOpensPagesAndLogoutRestartsAtTheConnectMenu() {
			using (GameRun run = BootHome()) {
				List<string> log;
				lock (run.Log) log = run.Log.ToList();
				int cleared = log.FindIndex(l => l.StartsWith("Pushwoosh (stand-in): cleared"));
				int returnScheduled = log.FindIndex(l => l.StartsWith("Pushwoosh (stand-in): local notification") && l.Contains("userData=\"RETURN\""));
				Assert.True(cleared >= 0 && returnScheduled > cleared, "notifications: cleared at " + cleared + ", return at " + returnScheduled);
				Assert.Contains(PushNotificationsAndroid.scheduledLocalNotifications, n => n.userData == "RETURN" && n.seconds > 4 * 24 * 3600 && n.message.Length > 0);
				Assert.Contains(PushNotificationsAndroid.scheduledLocalNotifications, n => n.userData == "DAILY_REWARD" && n.message.Length > 0);
				Assert.Contains(log, l => l.StartsWith("HoneyTracks (stand-in) [") && l.Contains("] Login"));
				Assert.Contains(log, l => l.Contains("HoneyTracks (stand-in)") && l.Contains("Loading Screen Finish"));

				// the server asks for a newer version: popup_ok, whose OK opens the store's page (the batch
				// stays unanswered until the logout's restart)
				run.Server.ForcedVersionErrorCode = (int)WSManager.VersionError.RES_UPGRADE;
				ForceNextBatchAnswer(run, WSManager.TypeRequest.EXIT_DATA_VERSION_ERROR);
				run.Server.ForcedVersionErrorCode = 1;
				Assert.Equal("popup_ok", PopupManager.instance.CurrentPopupType);
				Assert.True(run.Press("popup_ok", "btn_ok"));
				lock (run.Log) Assert.Contains(run.Log, l => l.StartsWith("[Application.OpenURL] market://details?id="));
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == string.Empty, 300), run.Tail());

				Assert.True(run.Press("HEADER_HUD", HUDHeader.BTN_APP_INFO), run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_app_info", 300), run.Tail());
				Assert.True(run.Press("popup_app_info", "btn_legal"));
				Assert.True(run.Press("popup_app_info", "btn_confidentiality"));
				Assert.True(run.Press("popup_app_info", "btn_contact_us"));
				lock (run.Log) log = run.Log.ToList();
				Assert.Contains(log, l => l.StartsWith("[Application.OpenURL] ") && l.Contains("/terms-of-service/?fenvidor=") && l.Contains("&lang=en"));
				Assert.Contains(log, l => l.StartsWith("[Application.OpenURL] ") && l.Contains("/privacy-policy/?fenvidor="));
				Assert.Contains(log, l => l.StartsWith("[Application.OpenURL] https://support."));
				Assert.Equal("popup_app_info", PopupManager.instance.CurrentPopupType);

				Assert.True(run.Press("popup_app_info", "btn_logout"));
				Assert.True(run.RunUntil(() => PopupManager.instance != null && PopupManager.instance.CurrentPopupType == "popup_playconnect", 3000), run.Tail());
				Assert.Equal(string.Empty, PlayerPrefs.GetString("MobileSession"));
			}
		}

		// The device's language (French here) sets the game's language and texts, and its locale (fr_FR)
		// reaches the web bridge, the analytics and the return notification's text; the header's options
		// button opens its drop-down (OptionsBehaviour, made by HUDHeader.InitOptions): zoom in changes the
		// camera's zoom, sound mutes effects and music together, music only the music, fullscreen switches the
		// screen mode and hides the drop-down, recentre brings the camera back over the character; the music
		// plays through the SoundManager from the load.
		[Fact]
		public void LanguageAndOptionsZoomMuteAndFullscreen() {
			Environment.SetEnvironmentVariable("GAME_LANGUAGE", "French");
			// a French device's culture (comma decimals) on the thread the game's frames run on: the game data
			// (gdModel.xml val="0.5", consequence params) is written with dots and still loads
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
			try {
				using (GameRun run = BootHome(aiOff: true)) {
					Assert.Equal(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
					Assert.Equal(Const.LANGUAGE.FR, Const.CURRENT_LANG);
					Assert.Equal("Acheter", MelviFen.Unity.UTextManager.GetText("txt_btn_buy"));
					List<string> log;
					lock (run.Log) log = run.Log.ToList();
					Assert.Contains("ComputeLocale strLocale: fr_FR", log);
					Assert.Contains(log, l => l.StartsWith("[Application.ExternalCall] MPM.GameBridge.onAuthenticationReady(") && l.Contains("\"language\":\"fr_FR\""));
					Assert.Contains(log, l => l.StartsWith("HoneyTracks (stand-in) [") && l.Contains("] Create: language=fr_FR "));
					Assert.Contains(PushNotificationsAndroid.scheduledLocalNotifications, n => n.userData == "RETURN" && (n.message.StartsWith("Ton homme ") || n.message.StartsWith("Ça fait longtemps")));
					SoundManager sound = SoundManager.Instance;
					Assert.NotNull(sound.audioMusic.clip);
					OptionsBehaviour options = Object.FindObjectOfType(typeof(OptionsBehaviour)) as OptionsBehaviour;
					Assert.NotNull(options);
					MelviFen.Unity.UMovieClip roll = GUIManager.Instance.GetButton(GUIManager.GUI_ELEM_TYPE.OPTION_HUD, "btn_zoomin")[0].transform.parent.parent.GetComponent<MelviFen.Unity.UMovieClip>();
					Assert.False(roll.Visible);

					Assert.True(run.Press("OPTION_HUD", "btn_options"));
					Assert.True(roll.Visible);
					Assert.Equal("rollover", roll.CurrentStateName);

					float zoom = Camera.main.orthographicSize;
					Assert.True(run.Press("OPTION_HUD", "btn_zoomin"));
					run.Wait(30);
					Assert.NotEqual(zoom, Camera.main.orthographicSize);

					Assert.False(sound.muteSfx);
					Assert.True(run.Press("OPTION_HUD", "btn_sound"));
					Assert.True(sound.muteSfx && sound.muteMusic);
					Assert.True(run.Press("OPTION_HUD", "btn_music"));
					Assert.True(sound.muteSfx && !sound.muteMusic);
					Assert.True(run.Press("OPTION_HUD", "btn_sound"));
					Assert.False(sound.muteSfx || sound.muteMusic);

					bool fullScreen = Screen.fullScreen;
					Assert.True(run.Press("OPTION_HUD", "btn_fullscreen"));
					Assert.NotEqual(fullScreen, Screen.fullScreen);
					Assert.Equal("rollout", roll.CurrentStateName);
					run.Wait(120);
					Assert.False(roll.Visible);
					// and back (the screen mode outlives the run)
					Assert.True(run.Press("OPTION_HUD", "btn_options"));
					Assert.True(run.Press("OPTION_HUD", "btn_fullscreen"));
					Assert.Equal(fullScreen, Screen.fullScreen);

					// recentre: the camera, dragged away from the character, comes back over it
					Transform camera = Camera.main.transform;
					Vector2 from = GameRun.FreeFloorPoint();
					run.Drag(from, from + new Vector2(from.x > Screen.width / 2f ? -300f : 300f, 0f), 40);
					run.Wait(30);
					Func<float> offCentre = () => {
						Vector3 centre = Utils.getWorldPositionFromQuarter(Main.Instance.myPerfectMan.position);
						return new Vector2(camera.position.x - centre.x, camera.position.y - centre.y).magnitude;
					};
					float away = offCentre();
					Assert.True(away > 200f, "camera " + camera.position + " " + away);
					Assert.True(run.Press("OPTION_HUD", "btn_options"));
					Assert.True(run.Press("OPTION_HUD", "btn_resolution"));
					// (within the camera's limits)
					Assert.True(offCentre() < 30f, "camera " + camera.position + " " + offCentre());
				}
			} finally {
				Environment.SetEnvironmentVariable("GAME_LANGUAGE", null);
				System.Globalization.CultureInfo.CurrentCulture = culture;
			}
		}

		/// <summary>The next action batch the game posts is answered with this exit type.</summary>
		static void ForceNextBatchAnswer(GameRun run, WSManager.TypeRequest exit) {
			run.Server.ForcedExitType = (int)exit;
			run.Server.ForcedExitPath = "player/actions";
			Assert.True(run.RunUntil(() => run.Server.ForcedExitPath == null, 3000), "no batch posted\n" + run.Tail());
			run.Wait(5);
		}

		/// <summary>The next action batch the game posts is answered with this HTTP status; the game seconds until
		/// the server takes a batch again.</summary>
		static float ForceNextBatchStatus(GameRun run, int status) {
			int batches = run.Server.ActionBatches.Count;
			run.Server.ForcedHttpStatus = status;
			run.Server.ForcedExitPath = "player/actions";
			Assert.True(run.RunUntil(() => run.Server.ForcedExitPath == null, 3000), "no batch posted\n" + run.Tail());
			run.Server.ForcedHttpStatus = 0;
			float from = Time.time;
			Assert.True(run.RunUntil(() => run.Server.ActionBatches.Count > batches, 900), "the batch was not posted again\n" + run.Tail());
			return Time.time - from;
		}

		// The transport errors and each exit type of the server's answer get WSManager's handling: retry
		// posts the batch again, a full queue shows popup_wait and posts again, a refused sign-in popup_ok whose
		// OK resyncs, a data error popup_restart (error id user.batch) whose restart resyncs (a resync reloads
		// the scene and loads the player again), a version error popup_error whose button resyncs, the IP limit
		// resyncs at once, a disabled game popup_error with no way on. (Maintenance and a hard-full queue: the
		// next test.)
		[Fact]
		public void ServerExitTypesGetTheirHandling() {
			using (GameRun run = BootHome(gdForce: false)) {
				// transport errors first: an HTTP error is posted again after 5 s, a 417 at once, a 401 not at all
				// (the request fails; the action log keeps the batch first in line for its next send)
				int from = LogCount(run);
				Assert.InRange(ForceNextBatchStatus(run, 500), 4.8f, 8f);
				Assert.False(run.LoggedSince(from, " not sent: "), run.Tail());
				Assert.InRange(ForceNextBatchStatus(run, 417), 0f, 1f);
				from = LogCount(run);
				ForceNextBatchStatus(run, 401);
				Assert.True(run.LoggedSince(from, " not sent: 401"), run.Tail());

				int batches = run.Server.ActionBatches.Count;
				ForceNextBatchAnswer(run, WSManager.TypeRequest.EXIT_DATA_RETRY);
				Assert.Equal(string.Empty, PopupManager.instance.CurrentPopupType);
				Assert.True(run.RunUntil(() => run.Server.ActionBatches.Count > batches, 600), "the batch was not posted again\n" + run.Tail());

				batches = run.Server.ActionBatches.Count;
				ForceNextBatchAnswer(run, WSManager.TypeRequest.EXIT_DATA_QUEUE_SOFTFULL);
				Assert.Equal("popup_wait", PopupManager.instance.CurrentPopupType);
				Assert.True(run.RunUntil(() => run.Server.ActionBatches.Count > batches, 600), "the batch was not posted again\n" + run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == string.Empty, 600), run.Tail());

				int loads = run.PlayerLoads();
				ForceNextBatchAnswer(run, WSManager.TypeRequest.EXIT_DATA_NOT_AUTHENTICATED);
				Assert.Equal("popup_ok", PopupManager.instance.CurrentPopupType);
				Assert.True(run.Press("popup_ok", "btn_ok"));
				WaitHome(run);
				Assert.True(run.PlayerLoads() > loads, "the player was not loaded again\n" + run.Tail());

				loads = run.PlayerLoads();
				ForceNextBatchAnswer(run, WSManager.TypeRequest.EXIT_DATA_ERROR);
				Assert.Equal("popup_restart", PopupManager.instance.CurrentPopupType);
				PopupRestart restart = Object.FindObjectOfType(typeof(PopupRestart)) as PopupRestart;
				Assert.Contains(restart.GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true), t => t.text == "Err: " + Main.Instance.AuthenticatedUserId + ".-1");
				Assert.True(run.Press("popup_restart", "btn_restart"));
				WaitHome(run);
				Assert.True(run.PlayerLoads() > loads, "the player was not loaded again\n" + run.Tail());

				// a version error other than an upgrade: popup_error (drawn with IMGUI) whose button resyncs
				loads = run.PlayerLoads();
				ForceNextBatchAnswer(run, WSManager.TypeRequest.EXIT_DATA_VERSION_ERROR);
				Assert.Equal("popup_error", PopupManager.instance.CurrentPopupType);
				run.Player.Gui(MelviFen.Unity.UTextManager.GetText("txt_txt_btn_resynch"));
				WaitHome(run);
				Assert.True(run.PlayerLoads() > loads, "the player was not loaded again\n" + run.Tail());

				// the IP limit resyncs at once, with no popup
				loads = run.PlayerLoads();
				ForceNextBatchAnswer(run, WSManager.TypeRequest.EXIT_DATA_IP_LIMIT);
				WaitHome(run);
				Assert.True(run.PlayerLoads() > loads, "the player was not loaded again\n" + run.Tail());
				// (each of these starts cancelled the notifications of the one before: one return reminder)
				Assert.Single(PushNotificationsAndroid.scheduledLocalNotifications, n => n.userData == "RETURN");

				// a disabled game: popup_error (the maintenance text) with no button to go on: last
				loads = run.PlayerLoads();
				ForceNextBatchAnswer(run, WSManager.TypeRequest.EXIT_DATA_DISABLED);
				Assert.Equal("popup_error", PopupManager.instance.CurrentPopupType);
				string resync = MelviFen.Unity.UTextManager.GetText("txt_txt_btn_resynch");
				from = LogCount(run);
				run.Player.Gui(resync);
				Assert.True(run.RunUntil(() => run.LoggedSince(from, "click on \"" + resync + "\": no control with this label was drawn"), 5), run.Tail());
				run.Wait(60);
				Assert.Equal("popup_error", PopupManager.instance.CurrentPopupType);
				Assert.Equal(loads, run.PlayerLoads());
			}
		}

		static int LogCount(GameRun run) {
			lock (run.Log) return run.Log.Count;
		}

		/// <summary>Turns the AI and the random missions off with the GD panels (AIViewer, its Missions window), then
		/// closes them, so that nothing but time goes on in the home.</summary>
		static void QuietHome(GameRun run) {
			run.Player.Key(KeyCode.P);
			Assert.NotNull(Main.Instance.myPerfectMan.GetComponent<AIViewer>());
			run.Player.Gui(" IA Active");
			run.Wait(1);
			Assert.True(AiDisabled);
			run.Player.Gui("Missions");
			run.Wait(1);
			run.Player.Gui("Random");
			run.Wait(1);
			run.Player.Gui("Enable random missions");
			run.Wait(1);
			Assert.False(MissionsManager.Instance.IsRandomMissionsEnabled());
			EngineHost.ClickGUI("X");
			run.Wait(1);
			run.Player.Key(KeyCode.P);
			Assert.Null(Main.Instance.myPerfectMan.GetComponent<AIViewer>());
			Assert.Null(GUIMissionAdd.instance);
		}

		/// <summary>The HUD's pause overlay is shown: the header's pause root (its name + "_pause") is active.</summary>
		static bool PauseShown() {
			GameObject pause = GameObject.Find("hud_header_root_pause");
			return pause != null && pause.activeInHierarchy;
		}

		// A data error for a GD-force player shows popup_error whose button resyncs (popup_restart for
		// others: the test above); maintenance shows popup_service_error and leaves the batch unanswered (no more
		// batch goes); then a player who touches nothing for the GD model's timePauseInactiveUser (30 minutes of
		// game time: the host runs 2 s frames meanwhile; the AI and the random missions, which would open popups
		// that pause the game, are off) is paused (the HUD's pause overlay) and offered a resync; its OK resyncs,
		// which signs in again, and a hard-full queue at that sign-in gives popup_full_authentification.
		[Fact]
		public void DataErrorMaintenanceThenInactivityPauseAndAResyncThatMeetsAFullServer() {
			using (GameRun run = BootHome()) {
				// a data error, for a GD-force player: the raw error in popup_error (drawn with IMGUI), whose button
				// resyncs
				int loads = run.PlayerLoads();
				ForceNextBatchAnswer(run, WSManager.TypeRequest.EXIT_DATA_ERROR);
				Assert.Equal("popup_error", PopupManager.instance.CurrentPopupType);
				run.Player.Gui(MelviFen.Unity.UTextManager.GetText("txt_txt_btn_resynch"));
				WaitHome(run);
				Assert.True(run.PlayerLoads() > loads, "the player was not loaded again\n" + run.Tail());

				QuietHome(run);
				ForceNextBatchAnswer(run, WSManager.TypeRequest.EXIT_DATA_MAINTENANCE);
				Assert.Equal("popup_service_error", PopupManager.instance.CurrentPopupType);
				Assert.True(run.Press("popup_service_error", "btn_close"));
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == string.Empty, 300), run.Tail());
				int batches = run.Server.ActionBatches.Count;

				Assert.False(PauseShown());
				double idleFrom = Main.Instance.ActualTime;
				float frameStep = EngineHost.FrameStep, fixedStep = Time.fixedDeltaTime;
				EngineHost.FrameStep = 2f;
				Time.fixedDeltaTime = 0.2f;
				try {
					Assert.True(run.RunUntil(() => Main.Instance.isGamePaused, 1500), run.Tail());
				} finally {
					EngineHost.FrameStep = frameStep;
					Time.fixedDeltaTime = fixedStep;
				}
				Assert.InRange(Main.Instance.ActualTime - idleFrom, GDModel.instance.timePauseInactiveUser, GDModel.instance.timePauseInactiveUser + 60);
				Assert.True(PauseShown(), run.Tail());
				Assert.Equal("popup_ok", PopupManager.instance.CurrentPopupType);
				PopupOK offer = Object.FindObjectOfType(typeof(PopupOK)) as PopupOK;
				Assert.Contains(offer.GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true), t => t.text == MelviFen.Unity.UTextManager.GetText("txt_inactive_user_resynch"));
				Assert.Equal(batches, run.Server.ActionBatches.Count);

				int signIns = SignIns(run);
				run.Server.ForcedExitType = (int)WSManager.TypeRequest.EXIT_DATA_QUEUE_HARDFULL;
				run.Server.ForcedExitPath = "account/authenticate";
				Assert.True(run.Press("popup_ok", "btn_ok"));
				Assert.True(run.RunUntil(() => PopupManager.instance != null && PopupManager.instance.CurrentPopupType == "popup_full_authentification", 3000), run.Tail());
				Assert.Null(run.Server.ForcedExitPath);
				Assert.True(SignIns(run) > signIns);
			}
		}

		static int SignIns(GameRun run) {
			lock (run.Log) return run.Log.Count(l => l.StartsWith("POST /game/account/authenticate/"));
		}

		/// <summary>The batch ids kept in the local storage under this PlayerPrefs key ("id json|id json...").</summary>
		static List<int> KeptBatches(string key) {
			List<int> ids = new List<int>();
			foreach (string entry in PlayerPrefs.GetString(key).Split('|')) {
				int space = entry.Trim().IndexOf(' ');
				int id;
				if (space > 0 && int.TryParse(entry.Trim().Substring(0, space), out id)) ids.Add(id);
			}
			return ids;
		}

		// The changes go to game/player/actions/ in batches; a batch the program could not send (the server
		// down) is kept in the local storage, and the next start sends it. Meanwhile a character animation that
		// cannot be loaded is left out without an exception.
		[Fact]
		public void UnsentBatchesAreKeptAndSentAtTheNextStart() {
			string home = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			using (GameServer.Server server = new GameServer.Server()) {
				server.NewAccountSetup = p => Prepare(p, -1, true);
				server.Start();
				try {
					string key;
					int keptBatch;
					using (GameRun run = new GameRun(home, server.BaseUrl)) {
						PlayAsGuest(run);
						Assert.True(run.RunUntil(() => server.ActionBatches.Count > 0, 3000), run.Tail());
						key = "ActionSaved_" + Main.Instance.AuthenticatedUserId;
						server.Stop();
						Func<int> unsent = () => KeptBatches(key).Where(id => !server.ActionBatches.Any(b => b.BatchId == id)).DefaultIfEmpty(-1).First();
						Assert.True(run.RunUntil(() => unsent() >= 0, 3000), "nothing kept\n" + run.Tail());
						keptBatch = unsent();
						lock (run.Log) Assert.DoesNotContain(run.Log, l => l.Contains("at Character3D.LoadAnim"));
					}
					// (on a new free port: the one given up may have been taken meanwhile)
					server.Start();
					using (GameRun run = new GameRun(home, server.BaseUrl)) {
						// the saved guest session signs in again by itself
						WaitHome(run);
						Assert.True(run.RunUntil(() => server.ActionBatches.Any(b => b.BatchId == keptBatch), 1500), "the kept batch was not sent\n" + run.Tail());
						Assert.True(run.RunUntil(() => !KeptBatches(key).Contains(keptBatch), 300), run.Tail());
					}
				} finally {
					try { Directory.Delete(home, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
				}
			}
		}

		// After a stop: a fire still running when the program stops is known to the server (its start
		// log); at the next start the reconnection settles it: the elements around its source take the
		// damage, the end is logged as END_TYPE.RECO and the AI runs again.
		[Fact]
		public void DisasterRunningAtStopIsSettledAtTheNextStart() {
			string home = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			using (GameServer.Server server = new GameServer.Server()) {
				server.NewAccountSetup = p => Prepare(p, -1, true);
				server.Start();
				try {
					long sourceId;
					using (GameRun run = new GameRun(home, server.BaseUrl)) {
						PlayAsGuest(run);
						StartWithDebugPanel(run, "Fire");
						Assert.True(run.RunUntil(() => server.ActionBatches.SelectMany(b => b.Actions).Any(a => (int)a["actionType"] == ACTION_DISASTER_START), 1500), run.Tail());
						sourceId = DisasterManager.instance.currentDisaster.elemSource.ElemModel.id;
					}
					GameServer.ServerPlayer player = server.Players.Single(p => !p.IsFriend);
					Assert.True(player.DisasterInMotion);
					using (GameRun run = new GameRun(home, server.BaseUrl)) {
						WaitHome(run);
						Assert.True(run.RunUntil(() => server.ActionBatches.SelectMany(b => b.Actions).Any(a => (int)a["actionType"] == ACTION_DISASTER_STOP), 1500), run.Tail());
						JsonObject end = server.ActionBatches.SelectMany(b => b.Actions).Single(a => (int)a["actionType"] == ACTION_DISASTER_STOP);
						Assert.Equal((int)EndDisasterLog.END_TYPE.RECO, (int)end["endType"]);
						Assert.Equal(sourceId, (long)end["sourceId"]);
						Assert.NotEmpty(end["items"].AsArray());
						Assert.Null(DisasterManager.instance.currentDisaster);
						Assert.False(AiDisabled);
						Assert.False(player.DisasterInMotion);
					}
				} finally {
					try { Directory.Delete(home, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
				}
			}
		}
	}
}
