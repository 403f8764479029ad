// The shared helper of the job tests: one run of the game through the host's own wiring (stubs/Host
// UnityPlayer): the server stand-in in-process on a free loopback port, a fresh temporary GAME_HOME, scene 0
// built with Main, frames ticked until a condition (with a frame cap), GUI buttons pressed and taps made as
// the host's script commands do, and the server's records (players, action batches) to read back.
// The engine is static, so the tests of this assembly run one at a time; the game's own static state
// (singletons, Main's logo flag) lives on from one run to the next in the process, as it would after an
// in-process restart, except the active session, the closing flag, the mailbox-opened flag, the action
// batches held in memory and the Facebook stand-in's sign-in, dropped as a new process would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {
	public sealed class GameRun : IDisposable {
		const int TAIL_LINES = 60;

		readonly TextWriter m_previousOut;
		readonly LogWatcher m_log;
		readonly bool m_ownHome;

		public UnityPlayer Player { get; private set; }
		public GameServer.Server Server { get { return Player.Server; } }
		public string Home { get; private set; }
		/// <summary>Every line logged since the start (the game's log and the server's requests).</summary>
		public List<string> Log { get; private set; }

		/// <param name="home">GAME_HOME to reuse (kept afterwards), or null for a fresh temporary one (deleted afterwards)</param>
		/// <param name="serverUrl">a server already running, or null to start one in-process</param>
		public GameRun(string home = null, string serverUrl = null) {
			m_ownHome = home == null;
			Home = home ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Home);
			Log = new List<string>();
			m_previousOut = Console.Out;
			m_log = new LogWatcher(TextWriter.Null) { Lines = Log };
			Console.SetOut(m_log);
			EngineHost.Reset();
			NewProcess();
			Player = new UnityPlayer(serverUrl, Home);
			Player.Fps = 0;
			Player.Launch();
		}

		// A launch is a new process: the game's static session state of an earlier run in this process is
		// dropped (no active session, not closing, the mailbox not yet opened, no action batches held in memory, no
		// device locale read, no analytics tracker, nobody signed in to the Facebook stand-in, whose next sign-in
		// reads its FB_* settings again), so the start goes by the saved PlayerPrefs and the device's
		// settings as at a launch. (The batches' store would otherwise keep the batches of an earlier run's player
		// of the same id, from another GAME_HOME, and save them here.) MobileSession and ActionLogLocalStorage are
		// internal to the game: their singletons are made anew by reflection, as their static initialisers do at a launch.
		static void NewProcess() {
			global::Main.isApplicationClosing = false;
			global::Main.m_isPopupMailOpened = false;
			typeof(LocaleHelper).GetField("m_isInitialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			typeof(HoneyTracksUtil).GetField("m_ht", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			if (FB.IsLoggedIn) FB.Logout();
			foreach (string singleton in new[] { "MobileSession", "ActionLogLocalStorage" }) {
				Type type = typeof(global::Main).Assembly.GetType(singleton, true);
				FieldInfo instance = type.GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic);
				instance.SetValue(null, Activator.CreateInstance(type, true));
			}
		}

		/// <summary>Ticks until the condition holds, at most maxFrames frames; false when it never did.</summary>
		public bool RunUntil(Func<bool> condition, int maxFrames) {
			Player.FrameCap = Player.Frame + maxFrames;
			try {
				return Player.RunUntil(condition);
			} finally {
				Player.FrameCap = int.MaxValue;
			}
		}

		/// <summary>Ticks until a logged line holds text, at most maxFrames frames.</summary>
		public bool RunUntilLog(string text, int maxFrames) {
			int from;
			lock (Log) from = Log.Count;
			return RunUntil(() => { lock (Log) return Log.Skip(from).Any(l => l.Contains(text)); }, maxFrames);
		}

		public void Wait(int frames) {
			RunUntil(() => false, frames);
		}

		/// <summary>Presses as the host's press does; where something passing over the button takes the tap (a gain
		/// flying to the HUD), the press is tried again a few frames later, as a player waits for it to pass.</summary>
		public bool Press(string menu, string buttonName, int n = 0) {
			int from;
			lock (Log) from = Log.Count;
			for (int i = 0; i < 6; i++) {
				if (Player.Press(menu, buttonName, n)) return true;
				if (!LoggedSince(from, ": failed, a tap at ")) return false;
				Wait(10);
			}
			return false;
		}
		/// <summary>Presses this button, one of the shown buttons of its name in its menu (a row of a list), as the
		/// host's press of the Nth of them.</summary>
		public bool Press(GUIButton button) {
			int n = (GUIManager.Instance.GetButton(button.menu, button.buttonName) ?? new List<GUIButton>()).Where(b => b != null && b.gameObject.activeInHierarchy).ToList().IndexOf(button) + 1;
			return n > 0 && Press(button.menu.ToString(), button.buttonName, n);
		}
		/// <summary>A tap where a button shows through the GUI camera (one with no name to press it by).</summary>
		public void Tap(GUIButton button) {
			Collider collider = button.GetComponentInChildren<Collider>();
			Vector3 screen = GUIManager.Instance.GUICamera.WorldToScreenPoint(collider != null ? collider.bounds.center : button.transform.position);
			Tap(screen.x, screen.y);
		}
		public void Tap(float x, float y) { Player.Tap(new Vector2(x, y)); }
		public bool Tap(string objectName) { return Player.Tap(objectName); }
		/// <summary>Once popup_playconnect shows, signs in with this of its buttons (Play, as a guest, by default).</summary>
		public void PressPlay(string button = "btn_jouer") {
			Assert.True(RunUntil(() => PopupManager.instance != null && PopupManager.instance.CurrentPopupType == "popup_playconnect", 900), Tail());
			Assert.True(Press("POPUP_MOBILE_PLAY_CONNECT", button), Tail());
		}

		/// <summary>A finger drag on the screen, as the host's 'drag' (holdFrames frames down before it moves).</summary>
		public void Drag(Vector2 from, Vector2 to, int holdFrames) { Player.Drag(from, to, holdFrames); }

		/// <summary>Ticks until the camera has stopped gliding (it has not moved for a few frames), at most maxFrames frames.</summary>
		public bool WaitCameraStill(int maxFrames = 600) {
			Vector3 last = Camera.main.transform.position;
			int still = 0;
			return RunUntil(() => {
				Vector3 now = Camera.main.transform.position;
				still = now == last ? still + 1 : 0;
				last = now;
				return still > 5;
			}, maxFrames);
		}

		/// <summary>The pointer rests over a floor quarter (a held object follows it), then taps there.</summary>
		public void DropAtQuarter(int x, int y) {
			Wait(60);
			Vector3 screen = Camera.main.WorldToScreenPoint(Utils.getWorldPositionFromQuarter(x, y));
			EngineHost.SetMouse(new Vector2(screen.x, screen.y), false);
			Wait(6);
			Tap(screen.x, screen.y);
			Wait(2);
		}

		// A point in the middle band of the screen where a finger touches nothing but the floor (or nothing): no HUD
		// button, furniture, waste, character or popping gain (a press there would pick it instead of panning).
		public static Vector2 FreeFloorPoint() {
			for (float y = 0.6f; y >= 0.3f; y -= 0.05f) {
				for (float x = 0.5f; x > 0.1f && x < 0.9f; x = x >= 0.5f ? 1f - x - 0.05f : 1f - x) {
					Vector2 p = new Vector2(Screen.width * x, Screen.height * y);
					RaycastHit hit;
					if (UnderTheHud(p) || NearTheCharacter(p)) continue;
					if (!Physics.Raycast(Camera.main.ScreenPointToRay(p), out hit, 110000f, (1 << 9) | (1 << 16))) return p;
				}
			}
			Assert.Fail("no free floor to drag");
			return Vector2.zero;
		}

		/// <summary>A HUD button or popup (GUI layers 11 and 18) lies under this screen point.</summary>
		public static bool UnderTheHud(Vector2 p) {
			Camera gui = GUIManager.Instance.GUICamera;
			RaycastHit hit;
			return gui != null && Physics.Raycast(gui.ScreenPointToRay(p), out hit, float.PositiveInfinity, (1 << 11) | (1 << 18));
		}

		/// <summary>This screen point is on the character's figure or where its gains pop over it.</summary>
		public static bool NearTheCharacter(Vector2 p) {
			Vector3 figure = Camera.main.WorldToScreenPoint(Main.Instance.myPerfectMan.worldPosition);
			return Mathf.Abs(p.x - figure.x) < 150f && p.y > figure.y - 100f && p.y < figure.y + 350f;
		}

		/// <summary>The active button of this name in a menu (the last one registered), or null.</summary>
		public static GUIButton Button(GUIManager.GUI_ELEM_TYPE menu, string name) {
			if (GUIManager.Instance == null) return null;
			var list = GUIManager.Instance.GetButton(menu, name);
			return list == null ? null : list.LastOrDefault(b => b != null && b.gameObject.activeInHierarchy);
		}

		/// <summary>Taps the item button (built as the list scrolls) of the current shop popup that shows this item.</summary>
		public bool TapItem(uint itemId) {
			PopupBase popup = PopupManager.instance.currentPopup;
			GUIButton button = null;
			RunUntil(() => (button = popup == null ? null : popup.GetComponentsInChildren<GUIButton>()
				.FirstOrDefault(b => b.GetParam() is ItemModel && ((ItemModel)b.GetParam()).id == itemId)) != null, 30);
			return button != null && Press(popup.TypePopup, button.buttonName);
		}

		/// <summary>The finger goes over the room, tapping, until the held preview is put down where it may stand
		/// and the purchase confirmation shows.</summary>
		public bool DropInRoom() {
			for (int y = 300; y >= 40; y -= 20) {
				for (int x = 480; x >= 80; x -= 40) {
					foreach (int px in new[] { x, 960 - x }) {
						Tap(px, y);
						if (Button(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, "mc_fct_accept") != null) return true;
					}
				}
			}
			return false;
		}

		/// <summary>Whether a line logged from this index on holds the text.</summary>
		public bool LoggedSince(int from, string text) {
			lock (Log) return Log.Skip(from).Any(l => l.Contains(text));
		}

		/// <summary>How many times the game has loaded its player (GET game/player) so far.</summary>
		public int PlayerLoads() {
			lock (Log) return Log.Count(l => l.StartsWith("GET /game/player?"));
		}

		/// <summary>The actions of this type that the server has received so far, in order.</summary>
		public static System.Text.Json.Nodes.JsonObject[] Actions(GameServer.Server server, WSConst.ActionType type) {
			return server.ActionBatches.SelectMany(b => b.Actions).Where(a => a["actionType"] != null && (int)a["actionType"] == (int)type).ToArray();
		}

		/// <summary>How many actions of this type the server has received so far.</summary>
		public static int Sent(GameServer.Server server, WSConst.ActionType type) { return Actions(server, type).Length; }
		public static int Sent(GameRun run, WSConst.ActionType type) { return Sent(run.Server, type); }

		/// <summary>The popup of this type is the current one, its view loaded.</summary>
		public static bool IsOpen(string popup) {
			return PopupManager.instance.CurrentPopupType == popup && PopupManager.instance.currentPopup.isInitialized();
		}

		/// <summary>The current popup, once its view is loaded and while it is not closing, or null.</summary>
		public static PopupBase ShownPopup() {
			PopupBase popup = PopupManager.instance.currentPopup;
			return popup != null && popup.isInitialized() && !popup.isClosing() ? popup : null;
		}

		/// <summary>Taps the current popup's own button that lets it go (play on, OK, close: the first it shows);
		/// false when it shows none or the tap would not reach it.</summary>
		public bool LetPopupGo() {
			PopupBase popup = ShownPopup();
			string button = popup == null ? null : new[] { "btn_play", "btn_ok", "btn_close" }.FirstOrDefault(n => popup.GetComponentsInChildren<GUIButton>().Any(b => b.buttonName == n));
			return button != null && Press(popup.TypePopup, button);
		}

		/// <summary>Lets each popup go by its own button (LetPopupGo) until none shows; false when one could not be.</summary>
		public bool ClosePopups() {
			for (int i = 0; i < 10 && PopupManager.instance.IsPopupShown; i++) {
				if (!RunUntil(() => ShownPopup() != null || !PopupManager.instance.IsPopupShown, 300)) return false;
				if (ShownPopup() != null && !LetPopupGo()) return false;
				Wait(10);
			}
			return !PopupManager.instance.IsPopupShown;
		}

		/// <summary>The session start is over: the game's flow is in its game state.</summary>
		public static bool InGame() {
			return (string)typeof(global::Main).GetField("m_gameCurState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(global::Main.Instance) == global::Main.FLOW_STATE_GAME;
		}

		/// <summary>The HUD mall button, once the popups shown are let go (a scenario's offer may come after shops
		/// closed unanswered): the circle shop, once it has slid in.</summary>
		public static bool OpenCircleShop(GameRun run) {
			for (int i = 0; i < 3; i++) {
				if (!run.ClosePopups() || !run.Press("FOOTER_HUD", "btn_mall")) return false;
				if (run.RunUntil(() => IsOpen("popup_circle_shop"), 100)) {
					run.Wait(120);
					return true;
				}
			}
			return false;
		}

		/// <summary>The HUD mall button, then a shop of the circle shop.</summary>
		public static bool OpenFromMall(GameRun run, string shopButton, string popup) {
			if (!OpenCircleShop(run)) return false;
			if (!run.Press("POPUP_CIRCLE_SHOP", shopButton)) return false;
			return run.RunUntil(() => IsOpen(popup), 300);
		}

		/// <summary>Types text into the open on-screen keyboard and confirms it (as the host's 'type').</summary>
		public void Type(string text) { Player.Type(text); }

		/// <summary>The last lines logged, for an assertion's message.</summary>
		public string Tail() {
			lock (Log) return "frame " + Player.Frame + ", last lines:\n" + string.Join("\n", Log.Skip(Math.Max(0, Log.Count - TAIL_LINES)));
		}

		public void Dispose() {
			Player.Dispose();
			EngineHost.Reset();
			Console.SetOut(m_previousOut);
			if (m_ownHome) {
				try { Directory.Delete(Home, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
			}
		}
	}
}
