// The game's own tools, from the start: a returning player signs in as a guest and reaches
// the loaded game; the tools are then joined as the code implies: the debug keys for a player whose server
// data ("general" privilege bits: 1 GD force, 2 QA) gives the right, their IMGUI panels clicked by label,
// the in-game tests and the parser view added to the scene as the editor's scene would hold them.
// The decor editor has no test: nothing in the program can switch it on (see the README).
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;
using Object = UnityEngine.Object;

namespace Game.Tests {
	public class ToolsTests {
		const int BOOT_FRAMES = 6000;
		const int GD_FORCE = 1;
		const int QA = 2;

		// Boots into the loaded game as a returning player (named, INITIALIZED, so no first run).
		static GameRun BootIntoGame(int privileges) {
			GameRun run = new GameRun();
			run.Server.NewAccountSetup = p => {
				p.Name = "Tester";
				p.StateBits = ServerPlayer.STATE_INITIALIZED;
				p.Privileges = privileges;
			};
			run.PressPlay();
			Assert.True(run.RunUntil(() => Main.Instance != null && Main.Instance.IsGameInitialized, BOOT_FRAMES), run.Tail());
			return run;
		}

		static bool RunUntilSent(GameRun run, WSConst.ActionType type, int maxFrames) {
			return run.RunUntil(() => Sent(run, type) > 0, maxFrames);
		}

		// The last action of this type sent carries this value.
		static void AssertLastSentValue(GameRun run, WSConst.ActionType type, int value) {
			var action = GameRun.Actions(run.Server, type).Last();
			Assert.Equal(value, (int)action["value"]);
		}

		static T OnCharacter<T>() where T : Component {
			return Main.Instance.myPerfectMan.GetComponent<T>();
		}

		// Lines logged since index from that hold text.
		// P opens the AIViewer; its buttons force the day and a state, start each disaster, clean all,
		// force credits and love (GDForce*Log sent), and reset the player (game/resetgdplayer/, then the game
		// resyncs on a fresh player of the same account).
		[Fact]
		public void GdPanelForcesDayStateDisasterCleanAllAndResetsThePlayer() {
			using (GameRun run = BootIntoGame(GD_FORCE)) {
				Assert.True(Main.Instance.Player.IsGDForceEnabled());
				run.Player.Key(KeyCode.P);
				Assert.True(OnCharacter<AIViewer>() != null, run.Tail());

				int day = Main.Instance.Player.dayPlay;
				run.Player.Gui("Next");
				Assert.Equal(day + 1, Main.Instance.Player.dayPlay);
				run.Player.Gui("SICK");
				Assert.True(Main.Instance.Player.GetState(PMState.TYPE.SICK), run.Tail());
				run.Player.Gui("Fire");
				Assert.True(DisasterManager.instance.currentDisaster != null, run.Tail());
				Assert.Equal(DisasterModel.DISASTER_TYPE.FIRE, DisasterManager.instance.currentDisaster.model.disasterType);
				// each disaster button stops the running one and starts its own
				run.Player.Gui("Water");
				Assert.Equal(DisasterModel.DISASTER_TYPE.FLOOD, DisasterManager.instance.currentDisaster.model.disasterType);
				run.Player.Gui("Cockroachs");
				Assert.Equal(DisasterModel.DISASTER_TYPE.ROACHS, DisasterManager.instance.currentDisaster.model.disasterType);

				run.Player.Gui("Clean All");
				Assert.False(Main.Instance.Player.GetState(PMState.TYPE.SICK), run.Tail());
				Assert.True(run.RunUntil(() => DisasterManager.instance.currentDisaster == null, 900), run.Tail());
				Assert.True(RunUntilSent(run, WSConst.ActionType.TYPE_GD_FORCE_DAY, 3000), run.Tail());
				Assert.True(Sent(run, WSConst.ActionType.TYPE_GD_FORCE_STATE) > 0, run.Tail());
				Assert.True(Sent(run, WSConst.ActionType.TYPE_GD_FORCE_GAUGES) > 0, run.Tail());

				// credits and love: typed into the field after the value's label; their Force buttons are the 4th
				// and 5th "Force" drawn (after day, usury and dirt)
				PlayerModel player = Main.Instance.Player;
				EngineHost.TypeGUI(player.Money.ToString(), "4321");
				EngineHost.TypeGUI(player.LovePoints.ToString(), "77");
				run.Wait(1);
				EngineHost.ClickGUI("Force", 4);
				EngineHost.ClickGUI("Force", 5);
				run.Wait(1);
				Assert.Equal(4321, player.Money);
				Assert.Equal(77, player.LovePoints);
				Assert.True(RunUntilSent(run, WSConst.ActionType.TYPE_GD_FORCE_LOVE, 3000), run.Tail());
				AssertLastSentValue(run, WSConst.ActionType.TYPE_GD_FORCE_CREDITS, 4321);
				AssertLastSentValue(run, WSConst.ActionType.TYPE_GD_FORCE_LOVE, 77);

				// P again closes the panel
				run.Player.Key(KeyCode.P);
				Assert.True(OnCharacter<AIViewer>() == null, run.Tail());
				run.Player.Key(KeyCode.P);

				// the reset asks for a confirmation first
				long playerId = run.Server.Players.Single(p => !p.IsFriend).Id;
				run.Player.Gui("Reset player");
				run.Wait(5);
				Assert.Equal("Tester", run.Server.FindPlayer(playerId).Name);
				int from = run.Log.Count;
				run.Player.Gui("Confirm Reset");
				Assert.Equal("popup_service_error", PopupManager.instance.CurrentPopupType);
				Assert.True(run.RunUntil(() => run.LoggedSince(from, "[host] level 0 reloaded"), 600), run.Tail());
				Assert.True(run.LoggedSince(from, "/game/resetgdplayer/"), run.Tail());
				// a fresh player of the same account, still GD: the game loads it (its first run: no name yet)
				Assert.True(run.RunUntil(() => run.LoggedSince(from, "GET /game/player?"), 1500), run.Tail());
				ServerPlayer fresh = run.Server.FindPlayer(playerId);
				Assert.Equal(string.Empty, fresh.Name);
				Assert.Equal(GD_FORCE, fresh.Privileges);
			}
		}

		// Who gets the keys is the server's privilege data: a QA player has R (AIViewer, drawn without
		// its GD window) and H (HoneyTracksViewer) but not the GD keys P and Q; a plain player has none.
		[Fact]
		public void DebugKeysFollowThePrivilegesTheServerSends() {
			using (GameRun run = BootIntoGame(QA)) {
				Assert.True(Main.Instance.Player.IsQAEnabled());
				Assert.False(Main.Instance.Player.IsGDForceEnabled());
				run.Player.Key(KeyCode.P);
				run.Player.Key(KeyCode.Q);
				Assert.True(OnCharacter<AIViewer>() == null && OnCharacter<AnimationPreview>() == null, run.Tail());
				run.Player.Key(KeyCode.R);
				Assert.True(OnCharacter<AIViewer>() != null, run.Tail());
				run.Player.Key(KeyCode.R);
				Assert.True(OnCharacter<AIViewer>() == null, run.Tail());
				bool shown = HoneyTracksViewer.Instance.IsShow();
				run.Player.Key(KeyCode.H);
				Assert.NotEqual(shown, HoneyTracksViewer.Instance.IsShow());
			}
			using (GameRun run = BootIntoGame(0)) {
				bool shown = HoneyTracksViewer.Instance.IsShow();
				foreach (KeyCode key in new[] { KeyCode.P, KeyCode.R, KeyCode.Q, KeyCode.H }) {
					run.Player.Key(key);
				}
				Assert.True(OnCharacter<AIViewer>() == null && OnCharacter<AnimationPreview>() == null, run.Tail());
				Assert.Equal(shown, HoneyTracksViewer.Instance.IsShow());
			}
		}

		// The AIViewer's Missions button opens GUIMissionAdd; an unknown id offers no Add; a known id is
		// added (as INTRO, the window closes); listed under Current, its X removes it as a GD command
		// (GDForceRemoveMissionLog); a running mission's Success, and a daily one's Fail, force its result
		// (GDForceMissionResultLog).
		[Fact]
		public void MissionDebugAddsForcesAndRemovesMissionsById() {
			using (GameRun run = BootIntoGame(GD_FORCE)) {
				run.Player.Key(KeyCode.P);
				run.Player.Gui("Missions");
				run.Wait(1);
				Assert.True(GUIMissionAdd.instance != null, run.Tail());
				int from = run.Log.Count;
				EngineHost.TypeGUI("Mission ID to add : ", "999");
				run.Wait(1);
				run.Player.Gui("Add");
				run.Wait(1);
				Assert.True(run.LoggedSince(from, "click on \"Add\": no control with this label was drawn"), run.Tail());

				EngineHost.TypeGUI("Mission ID to add : ", "10");
				run.Wait(1);
				run.Player.Gui("Add");
				run.Wait(1);
				MissionPlayerInfo added = MissionsManager.Instance.GetCurrentMissionsList().SingleOrDefault(m => m.modelId == 10);
				Assert.True(added != null, run.Tail());
				Assert.Equal(MissionsConstants.MissionStatus.INTRO, added.Status);
				Assert.True(GUIMissionAdd.instance == null, run.Tail());

				run.Player.Gui("Missions");
				run.Wait(1);
				// by label: the first X drawn is the window's close button, the second the first mission row's
				EngineHost.ClickGUI("X", 1);
				EngineHost.ClickGUI("X", 2);
				run.Wait(2);
				Assert.DoesNotContain(MissionsManager.Instance.GetCurrentMissionsList(), m => m.modelId == 10);
				Assert.True(GUIMissionAdd.instance == null, run.Tail());
				Assert.True(RunUntilSent(run, WSConst.ActionType.TYPE_GD_FORCE_MISSION_ERASE, 3000), run.Tail());

				// a running daily mission (30) gets Fail, any running one (the tutorial's 2) Success: each forces
				// its result; Fail is not offered for the tutorial's
				MissionPlayerInfo daily = AddAndRun(run, 30);
				run.Player.Gui("Missions");
				run.Wait(1);
				run.Player.Gui("Fail");
				run.Wait(1);
				Assert.Equal(MissionsConstants.MissionStatus.FAIL, daily.Status);
				MissionPlayerInfo tutorial = AddAndRun(run, 2);
				run.Player.Gui("Missions");
				run.Wait(1);
				int from2 = run.Log.Count;
				run.Player.Gui("Fail");
				run.Player.Gui("Success");
				run.Wait(1);
				Assert.True(run.LoggedSince(from2, "click on \"Fail\": no control"), run.Tail());
				Assert.Equal(MissionsConstants.MissionStatus.SUCCESS, tutorial.Status);
				Assert.True(run.RunUntil(() => ForcedResult(run, 2) != null, 3000), run.Tail());
				Assert.Equal(5, ForcedResult(run, 30));
				Assert.Equal((int)MissionsConstants.MissionStatus.SUCCESS, ForcedResult(run, 2));
			}
		}

		// Adds the mission through GUIMissionAdd; a mission without medallion or start popup (the tutorial's 2)
		// runs at once (IN_MOTION); one with a medallion is accepted in the intro popup that its HUD badge opens.
		static MissionPlayerInfo AddAndRun(GameRun run, int id) {
			run.Player.Gui("Missions");
			run.Wait(1);
			EngineHost.TypeGUI("Mission ID to add : ", id.ToString());
			run.Wait(1);
			run.Player.Gui("Add");
			MissionPlayerInfo mission = MissionsManager.Instance.GetCurrentMissionsList().Single(m => m.modelId == id);
			if (mission.ShowMedaillon) {
				// its intro popup opens once the start's popups (welcome back, daily reward, like) are answered, or
				// from its HUD badge; the AIViewer's window, over the screen's right side where their buttons and the
				// badges are, is closed meanwhile (P) and opened again after
				run.Player.Key(KeyCode.P);
				bool intro = false;
				for (int i = 0; i < 1200 && !intro; i++) {
					PopupBase popup = GameRun.ShownPopup();
					intro = popup != null && popup.TypePopup == "popup_mission";
					if (popup != null && !intro) run.LetPopupGo();
					VignetteMission badge = Object.FindObjectsOfType(typeof(VignetteMission)).Cast<VignetteMission>().FirstOrDefault(v => v.Visible && v.IdInfo == mission.id);
					if (!intro && !PopupManager.instance.IsPopupShown && badge != null) run.Tap(badge);
					run.Wait(1);
				}
				Assert.True(intro, run.Tail());
				run.Wait(2);
				Assert.True(run.Press("popup_mission", "btn_accept"), run.Tail());
				run.Player.Key(KeyCode.P);
			}
			Assert.True(run.RunUntil(() => mission.Status == MissionsConstants.MissionStatus.IN_MOTION, 600), run.Tail());
			return mission;
		}

		// The result of the last GDForceMissionResultLog sent for this mission, or null.
		static int? ForcedResult(GameRun run, int missionId) {
			var action = GameRun.Actions(run.Server, WSConst.ActionType.TYPE_GD_FORCE_MISSION_RESULT).LastOrDefault(a => (int)a["id"] == missionId);
			return action == null ? (int?)null : (int)action["result"];
		}

		// Clicks the IMGUI button with this label as soon as it is drawn (true), at most maxTries frames.
		static bool ClickWhenDrawn(GameRun run, string label, int maxTries) {
			for (int i = 0; i < maxTries; i++) {
				int from = run.Log.Count;
				EngineHost.ClickGUI(label);
				run.Wait(2);
				if (!run.LoggedSince(from, "click on \"" + label + "\": no control")) {
					return true;
				}
			}
			return false;
		}

		// A step of the preview's combo, as it labels it: tag, tag name, step name.
		static string Step(int tag, string tagName, string step) {
			return tag.ToString().PadLeft(6) + " : " + tagName + "   ( " + step + " )";
		}

		static bool CharacterPlays(string clip) {
			Character pm = Main.Instance.myPerfectMan;
			return pm.currentAnimState is PreviewAnimState && pm.ModelCharac.animation.IsPlaying(clip);
		}

		// Q swaps the AIViewer for the AnimationPreview (random missions off while it is open, on again
		// when it closes). Its window lists the character's sequences (android/Anim_pm) by tag; the picked one
		// plays on the character (PREVIEWANIM); its Tag button opens GUIAnimTagEdition, which offers the tags
		// no sequence uses, gives the picked one to the sequence and closes (the preview relists the steps);
		// Return places the test item typed in. DebugParserView, added to the scene, parses android/Anim_pm
		// every frame as XML and as zip; the JSON form is not served (404) and its test stays armed, as the
		// code wires no error callback.
		[Fact]
		public void AnimationPreviewPlaysAndRetagsAStepAndParserView() {
			using (GameRun run = BootIntoGame(GD_FORCE)) {
				run.Player.Key(KeyCode.P);
				Assert.True(OnCharacter<AIViewer>() != null, run.Tail());
				run.Player.Key(KeyCode.Q);
				Assert.True(OnCharacter<AIViewer>() == null && OnCharacter<AnimationPreview>() != null, run.Tail());
				run.Wait(2);
				Assert.False(MissionsManager.Instance.IsRandomMissionsEnabled());

				// once the sequences are loaded the combo shows the first by tag; its list picks "happy"
				Assert.True(ClickWhenDrawn(run, Step(0, "stand", "stand"), 600), run.Tail());
				run.Player.Gui(Step(4, "happy", "happy"));
				run.Player.Gui("Play");
				Assert.True(run.RunUntil(() => CharacterPlays("pm_happy_01"), 600), run.Tail());

				// every tag but 40 is in use: the tag window offers only that one
				int from = run.Log.Count;
				run.Player.Gui("Tag");
				run.Wait(1);
				Assert.True(GUIAnimTagEdition.instance != null, run.Tail());
				run.Player.Gui("39 : wave");
				run.Player.Gui("40 : dance");
				run.Wait(2);
				Assert.True(GUIAnimTagEdition.instance == null, run.Tail());
				Assert.True(run.LoggedSince(from, "click on \"39 : wave\": no control"), run.Tail());
				// relisted by tag, "happy" (now 40) comes last; the combo keeps the 5th place, now "run"
				run.Player.Gui("Play");
				Assert.True(run.RunUntil(() => CharacterPlays("pm_run_01"), 600), run.Tail());
				from = run.Log.Count;
				run.Player.Gui(Step(5, "run", "run"));
				run.Player.Gui(Step(40, "dance", "happy"));
				run.Player.Gui("Play");
				Assert.False(run.LoggedSince(from, "no control with this label"), run.Tail());
				Assert.True(run.RunUntil(() => CharacterPlays("pm_happy_01"), 600), run.Tail());

				// Return places the item typed in (a shower, 140) at 5,5
				int showers = Object.FindObjectsOfType(typeof(Element)).Cast<Element>().Count(e => e.itemModel != null && e.itemModel.id == 140);
				EngineHost.TypeGUI("Item to create (Return) : ", "140");
				run.Wait(1);
				run.Player.Key(KeyCode.Return);
				run.Wait(1);
				Assert.Equal(showers + 1, Object.FindObjectsOfType(typeof(Element)).Cast<Element>().Count(e => e.itemModel != null && e.itemModel.id == 140));
				// the sequences now play with that item as their object
				from = run.Log.Count;
				run.Player.Gui(Step(40, "dance", "happy"));
				run.Player.Gui(Step(5, "run", "run"));
				run.Player.Gui("Play");
				Assert.True(run.RunUntil(() => CharacterPlays("pm_run_01"), 600), run.Tail());
				Assert.False(run.LoggedSince(from, "Exception"), run.Tail());

				run.Player.Key(KeyCode.Q);
				Assert.True(OnCharacter<AnimationPreview>() == null, run.Tail());
				Assert.True(MissionsManager.Instance.IsRandomMissionsEnabled());

				from = run.Log.Count;
				Assert.True(run.Player.Add("DebugParserView"));
				run.Wait(1);
				// the three Start buttons: XML, JSON, zip
				EngineHost.ClickGUI("Start", 1);
				EngineHost.ClickGUI("Start", 2);
				EngineHost.ClickGUI("Start", 3);
				Assert.True(run.RunUntil(() => run.LoggedSince(from, "Anim_pm_JSON.json -> 404"), 600), run.Tail());
				run.Wait(30);
				// all three run (their buttons read Stop) and the parsing of every frame throws nothing
				EngineHost.ClickGUI("Stop", 1);
				EngineHost.ClickGUI("Stop", 2);
				EngineHost.ClickGUI("Stop", 3);
				run.Wait(2);
				Assert.False(run.LoggedSince(from, "no control with this label"), run.Tail());
				Assert.False(run.LoggedSince(from, "Exception"), run.Tail());
				run.Player.Gui("Quit");
				run.Wait(1);
				Assert.True(DebugParserView.instance == null, run.Tail());
			}
		}

		// The four in-game tests placed in the scene with the TestRunner, as the harness implies, once the
		// game (Main, the item catalogue) is loaded. TestMersenneTwister and TestSceneReader pass. Two are stale
		// against the game's own code and fail, reported by the runner, which goes on: TestItemReader reads a
		// new ItemsReader, whose list only LoadItems fills, and LoadItems is retired ("the item XML is not used
		// at all anymore"; the catalogue is ItemModel's); TestPose.SetUp adds a RendererBehaviour (InitRenderer)
		// and at once sets its FirstRender (AddRoom), whose setter reads the fields its Start sets, and Start
		// runs only before its first Update (as in Unity). Past that, its ItemModels carry no footprint.
		[Fact]
		public void InGameTestsRunThroughTheHarness() {
			using (GameRun run = BootIntoGame(0)) {
				foreach (string name in new[] { "TestItemReader", "TestMersenneTwister", "TestPose", "TestSceneReader", "TestRunner" }) {
					Assert.True(run.Player.Add(name), name);
				}
				TestRunner runner = (TestRunner)Object.FindObjectOfType(typeof(TestRunner));
				Assert.True(run.RunUntil(() => runner.isDone, 3000), run.Tail());
				Assert.True(run.Log.Any(l => l == "Test passed: TestMersenneTwister.Test1"), run.Tail());
				Assert.True(run.Log.Any(l => l == "Test passed: TestSceneReader.ReaderSceneTest"), run.Tail());
				Assert.True(run.Log.Any(l => l.Contains("Test FAILED: TestItemReader.testReader") && l.Contains("Nb items = 0")), run.Tail());
				Assert.True(run.Log.Any(l => l.Contains("Test FAILED: TestPose.chairPose: SetUp: Object reference")), run.Tail());
				Assert.True(run.Log.Any(l => l.Contains("Test FAILED: TestPose.sofaPose: SetUp: Object reference")), run.Tail());
				Assert.Equal(2, runner.passedCount);
				Assert.Equal(3, runner.failedCount);
			}
		}
	}
}
