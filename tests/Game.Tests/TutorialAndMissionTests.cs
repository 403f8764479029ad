// The first run (tutorial, character creation) and missions, achievements, level-up and skills,
// scenarios and the daily reward, from the start through the game's own code.
using System;
using System.IO;
using System.Linq;
using GameServer;
using MelviFen.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	public class TutorialAndMissionTests {
		// PopupNewSkill names itself after its asset.
		const string SKILL_POPUP = "INTERFACE_POPUP_EVENT_mc_new_skill";

		// The missions added at the tutorial's end (and the day's mission) show their intro in turn: 41 is
		// declined, the others accepted.
		static void AnswerMissionIntros(GameRun run) {
			System.Collections.Generic.HashSet<uint> answered = new System.Collections.Generic.HashSet<uint>();
			while (!answered.Contains(40) || !answered.Contains(41) || !answered.Contains(42)) {
				Assert.True(run.RunUntil(() => Top() == "popup_mission" && !PopupManager.instance.currentPopup.isClosing()
					&& MissionOf(PopupManager.instance.currentPopup).Status == MissionsConstants.MissionStatus.INTRO
					&& !answered.Contains(MissionOf(PopupManager.instance.currentPopup).model.id), 600), run.Tail());
				run.Wait(2);
				uint id = MissionOf(PopupManager.instance.currentPopup).model.id;
				answered.Add(id);
				Assert.True(run.Press("popup_mission", id == 41 ? "btn_refuse" : "btn_accept"), run.Tail());
			}
		}

		// Mission 40's objective is the friends button: its success popup is acknowledged.
		static void DoHouseWarming(GameRun run) {
			Assert.True(run.Press("FOOTER_HUD", "btn_friends"), run.Tail());
			Assert.True(run.RunUntil(() => {
				if (IsOpen("popup_mobile_buddies_state")) run.Press(Top(), "btn_close");
				return Top() == "popup_mission";
			}, 600), run.Tail());
			Assert.Equal(MissionsConstants.MissionStatus.SUCCESS, Mission(40).Status);
			Assert.True(run.Press("popup_mission", "btn_ok"), run.Tail());
		}

		static MissionPlayerInfo MissionOf(PopupBase popup) {
			return (MissionPlayerInfo)typeof(PopupMission).GetField("m_mission", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(popup);
		}

		static VignetteMission VignetteOf(MissionPlayerInfo mission) {
			return UnityEngine.Object.FindObjectsOfType(typeof(VignetteMission)).Cast<VignetteMission>().FirstOrDefault(v => v.Visible && v.IdInfo == mission.id);
		}

		static MissionPlayerInfo Mission(uint modelId) {
			return MissionsManager.Instance.GetCurrentMissionsList().FirstOrDefault(m => m.model.id == modelId);
		}

		static bool HasMissionLog(GameRun run, WSConst.ActionType type, uint missionId, object status = null) {
			return run.Server.ActionBatches.SelectMany(b => b.Actions).Any(a => (int)a["actionType"] == (int)type
				&& a["id"] != null && a["id"].ToString() == missionId.ToString()
				&& (status == null || (a["status"] != null && (a["status"].ToString() == ((int)status).ToString() || a["status"].ToString() == status.ToString()))));
		}

		static int OgWinPosts(GameRun run) {
			lock (run.Log) return run.Log.Count(l => l.StartsWith("FB (stand-in)") && l.Contains("POST") && l.Contains(":win"));
		}

		static string Heads(PlayerModel player) {
			return string.Join(",", player.currentHead.OrderBy(p => p.Key).Select(p => p.Key + ":" + p.Value));
		}

		static bool HasActions(GameRun run, params WSConst.ActionType[] types) {
			var sent = run.Server.ActionBatches.SelectMany(b => b.Actions).Select(a => (int)a["actionType"]).ToList();
			return types.All(t => sent.Contains((int)t));
		}

		[Fact]
		public void MissionsAreAcceptedDoneDeclinedAndTimedOut() {
			using (GameRun run = new GameRun()) {
				// the tutorial's end adds the missions 40, 41 and 42 (NewMission consequences)
				PlayTutorial(run);
				AnswerMissionIntros(run);
				MissionPlayerInfo houseWarming = Mission(40), tidyUp = Mission(42);
				Assert.Equal(MissionsConstants.MissionStatus.IN_MOTION, houseWarming.Status);
				Assert.Equal(MissionsConstants.MissionStatus.IN_MOTION, tidyUp.Status);
				Assert.Null(Mission(41));
				Assert.True(run.RunUntil(() => HasMissionLog(run, WSConst.ActionType.TYPE_SETMISSIONSTATUS, 40, SetMissionStatusLog.MISSION_STATE.ACCEPT)
					&& HasMissionLog(run, WSConst.ActionType.TYPE_SETMISSIONSTATUS, 41, SetMissionStatusLog.MISSION_STATE.DECLINE), 600), run.Tail());

				// the HUD badge of a running mission opens it with its objective
				VignetteMission badge = VignetteOf(houseWarming);
				Assert.NotNull(badge);
				run.Tap(badge);
				Assert.True(run.RunUntil(() => IsOpen("popup_mission"), 60), run.Tail());
				Assert.Equal(houseWarming, MissionOf(PopupManager.instance.currentPopup));
				run.Wait(2);
				Assert.True(run.Press("popup_mission", "btn_close"), run.Tail());

				// doing the objective (the friends button) completes it: success popup, reward, logs
				int money = Main.Instance.Player.Money;
				DoHouseWarming(run);
				Assert.True(run.RunUntil(() => Mission(40) == null, 60), run.Tail());
				Assert.Equal(money + 50, Main.Instance.Player.Money);
				Assert.Null(VignetteOf(houseWarming));
				Assert.True(run.RunUntil(() => HasMissionLog(run, WSConst.ActionType.TYPE_SETMISSIONSTATUS, 40, SetMissionStatusLog.MISSION_STATE.SUCCEED)
					&& HasMissionLog(run, WSConst.ActionType.TYPE_ENDMISSION, 40), 600), run.Tail());

				// the timed mission left alone fails when its time is over (the level reached meanwhile is shown first)
				Assert.True(run.RunUntil(() => {
					if (IsOpen("popup_level_up") || IsOpen(SKILL_POPUP)) run.Press(Top(), "btn_close");
					return Top() == "popup_mission";
				}, 60 * 60), run.Tail());
				Assert.Equal(tidyUp, MissionOf(PopupManager.instance.currentPopup));
				Assert.Equal(MissionsConstants.MissionStatus.FAIL, tidyUp.Status);
				Assert.True(run.Press("popup_mission", "btn_ok"), run.Tail());
				Assert.True(run.RunUntil(() => Mission(42) == null, 60), run.Tail());
				Assert.True(run.RunUntil(() => HasMissionLog(run, WSConst.ActionType.TYPE_SETMISSIONSTATUS, 42, SetMissionStatusLog.MISSION_STATE.FAIL)
					&& HasMissionLog(run, WSConst.ActionType.TYPE_ENDMISSION, 42), 600), run.Tail());
			}
		}

		[Fact]
		public void ExperienceRaisesTheLevelAndASkillStage() {
			using (GameRun run = new GameRun()) {
				// the tutorial's end adds the missions 40, 41 and 42 (NewMission consequences); signed in with Facebook
				PlayTutorial(run, "btn_connect");
				AnswerMissionIntros(run);
				PlayerModel player = Main.Instance.Player;
				int level = player.level;
				int[] maxBefore = Enumerable.Range(0, (int)GDConst.GAUGES.NB_GAUGE).Select(g => (int)player.GetGaugeMax((GDConst.GAUGES)g)).ToArray();
				// mission 40's reward: 250 XP (level 2 of the XP table for a level 1 player) and 25 art points (the first stage is at 20)
				DoHouseWarming(run);
				// the skill points count at once: the new stage's popup
				Assert.True(run.RunUntil(() => Top() == SKILL_POPUP, 600), run.Tail());
				Assert.Equal(1, player.getSkillStage(GDConst.SKILLS.ART));
				run.Wait(2);
				Assert.True(run.Press(SKILL_POPUP, "btn_close"), run.Tail());
				// the XP counts when its gains reach the HUD: one popup a level gained, and higher gauge maxima
				int expected = Enumerable.Range(0, GDModel.instance.XPTable.Count).Last(l => GDModel.instance.XPTable[l] <= player.xp);
				Assert.True(expected > level, "xp " + player.xp + " level " + level);
				for (int shown = level; shown < expected; shown++) {
					Assert.True(run.RunUntil(() => Top() == "popup_level_up", 600), "level " + player.level + " xp " + player.xp + "\n" + run.Tail());
					run.Wait(2);
					if (shown == level) {
						// the share button posts the level's Open Graph story
						Assert.True(run.Press("popup_level_up", "btn_share"), run.Tail());
						Assert.True(run.RunUntil(() => OgWinPosts(run) == 1, 300), run.Tail());
					}
					Assert.True(run.Press("popup_level_up", "btn_close"), run.Tail());
				}
				Assert.Equal(expected, player.level);
				for (int g = 0; g < maxBefore.Length; g++) {
					Assert.Equal(maxBefore[g] + (expected - level) * (int)GDModel.instance.gaugesLevelUpMaxUpgrade[g], (int)player.GetGaugeMax((GDConst.GAUGES)g));
				}
				Assert.True(run.RunUntil(() => !PopupManager.instance.IsPopupShown, 60), run.Tail());
				// the next level, once the rest of the XP has counted, closed without the tap posts nothing
				Assert.True(run.RunUntil(() => {
					if (Top() == "popup_mission" && GameRun.ShownPopup() != null) run.LetPopupGo();
					return Top() == "popup_level_up" && GameRun.ShownPopup() != null;
				}, 3000), run.Tail());
				Assert.True(run.Press("popup_level_up", "btn_close"), run.Tail());
				run.Wait(60);
				Assert.Equal(1, OgWinPosts(run));
			}
		}

		[Fact]
		public void AScenarioStartsAfterShopsClosedUnanswered() {
			using (GameRun run = new GameRun()) {
				PlayTutorial(run);
				AnswerMissionIntros(run);
				Assert.True(run.RunUntil(() => !PopupManager.instance.IsPopupShown, 600), run.Tail());
				Assert.False(ScenarioManager.instance.isScenario);
				// the popup rule of scenario 1: three circle shops closed without a purchase within ten seconds
				for (int i = 0; i < 3 && !ScenarioManager.instance.isScenario; i++) {
					Assert.True(run.RunUntil(() => GUIManager.Instance.GetButton(GUIManager.GUI_ELEM_TYPE.FOOTER_HUD, "btn_mall").Any(b => b != null && b.gameObject.activeInHierarchy), 120), run.Tail());
					Assert.True(run.Press("FOOTER_HUD", "btn_mall"), run.Tail());
					Assert.True(run.RunUntil(() => Top() == "popup_circle_shop", 120), run.Tail());
					run.Wait(40);   // it slides in over half a second
					Assert.True(run.Press("popup_circle_shop", "btn_close"), run.Tail());
				}
				Assert.True(run.RunUntil(() => ScenarioManager.instance.isScenario, 60), run.Tail());
				Scenario scenario = ScenarioManager.instance.currentScenario;
				Assert.Equal(1u, scenario.modelId);
				// INTRO, then VALIDATION: the offer of the scenario's object
				Assert.True(run.RunUntil(() => Top() == "popup_pm_purchase", 1200), "state " + scenario.state + "\n" + run.Tail());
				Assert.Equal(Scenario.SCENARIO_STATE.VALIDATION, scenario.state);
				run.Wait(2);
				Assert.True(run.Press("popup_pm_purchase", "btn_bill"), run.Tail());
				// RESULT (accepted) and END: the scenario is over and both logs reach the server
				Assert.True(run.RunUntil(() => !ScenarioManager.instance.isScenario, 600), "state " + scenario.state + "\n" + run.Tail());
				Assert.Equal(Scenario.RESULT_TYPE.ACCEPT, scenario.resultType);
				Assert.True(run.RunUntil(() => HasActions(run, WSConst.ActionType.TYPE_SCENARIO_SETSTATE, WSConst.ActionType.TYPE_SCENARIO_END), 600), run.Tail());
			}
		}

		[Fact]
		public void SkillsPanelBuysAnAchievementItemAndClaimsAReward() {
			using (GameRun run = new GameRun()) {
				// money enough for the bed that an achievement asks for
				run.Server.NewAccountSetup = p => p.Money = 2000;
				PlayTutorial(run);
				AnswerMissionIntros(run);
				Assert.True(run.RunUntil(() => !PopupManager.instance.IsPopupShown, 600), run.Tail());
				// the tidy-up mission ends first (its 20 s run out, or the character picked up rubbish), as its end
				// popup would otherwise come over the skills panel: it is acknowledged
				Assert.True(run.RunUntil(() => Top() == "popup_mission" && GameRun.ShownPopup() != null, 1500), run.Tail());
				Assert.True(run.LetPopupGo(), run.Tail());
				Assert.True(run.RunUntil(() => !PopupManager.instance.IsPopupShown, 600), run.Tail());
				// achievement 100 (own a television) is met by the home's television
				MissionPlayerInfo cinema = Main.Instance.Player.listAchievement.First(a => a.model.id == 100);
				MissionPlayerInfo dreams = Main.Instance.Player.listAchievement.First(a => a.model.id == 101);
				Assert.Equal(MissionsConstants.MissionStatus.SUCCESS, cinema.Status);
				Assert.NotEqual(MissionsConstants.MissionStatus.SUCCESS, dreams.Status);

				// the header's achievement notification is hidden until an achievement moves
				HUDHeader header = (HUDHeader)UnityEngine.Object.FindObjectOfType(typeof(HUDHeader));
				UMovieClip notification = (UMovieClip)header.guiMovieClip.FindByTag("mc_achievement_notification");
				Assert.False(notification.Visible);

				// the footer portrait opens the panel; Buy on an achievement's item opens the shop on it
				Assert.True(OpenSkillsPanel(run), run.Tail());
				Assert.True(run.Press(LineOf(dreams).GetComponentsInChildren<GUIButton>().First(b => b.buttonName == "bnt_buy")), run.Tail());
				Assert.True(run.RunUntil(() => Top() != "popup_abilities" && PopupManager.instance.IsCurrentPopupShop, 120), "top " + Top() + "\n" + run.Tail());
				// the bed bought there and placed meets the achievement: the notification shows its objective done
				Assert.True(run.TapItem(101), run.Tail());
				Assert.True(run.DropInRoom(), run.Tail());
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_accept"), run.Tail());
				Assert.True(run.RunUntil(() => notification.Visible, 600), run.Tail());
				Assert.Equal(MissionsConstants.MissionStatus.SUCCESS, dreams.Status);
				Assert.Equal("done", ((UMovieClip)notification.FindByTag("achievement_item_1")).CurrentStateName);
				Assert.False(notification.FindByTag("achievement_item_2").Visible);

				// the reward of the finished achievement is claimed from its line
				Assert.True(OpenSkillsPanel(run), run.Tail());
				Assert.True(run.Press(LineOf(cinema).GetComponentsInChildren<GUIButton>().First(b => b.buttonName == "achievement_gain")), run.Tail());
				Assert.Equal(MissionsConstants.MissionStatus.FINISH, cinema.Status);
				Assert.True(run.RunUntil(() => !IsOpen("popup_abilities"), 60), run.Tail());
				Assert.True(run.RunUntil(() => run.Server.ActionBatches.SelectMany(b => b.Actions).Any(a => (int)a["actionType"] == (int)WSConst.ActionType.TYPE_ENDACHIEVEMENT), 600), run.Tail());

				// so is the bed's (a T-shirt, 2 love points, 50 XP), once the sweater that came is put in the wardrobe
				Assert.True(run.RunUntil(() => IsOpen("popup_item_created") && GameRun.ShownPopup() != null, 600), run.Tail());
				Assert.True(run.Press("popup_item_created", "btn_dressing"), run.Tail());
				Assert.True(run.ClosePopups(), run.Tail());
				int love = Main.Instance.Player.LovePoints, xp = Main.Instance.Player.xp, shirts = Main.Instance.Player.ElemsWardrobe.Count(e => e.itemModel.id == 226);
				Assert.True(OpenSkillsPanel(run), run.Tail());
				Assert.True(run.Press(LineOf(dreams).GetComponentsInChildren<GUIButton>().First(b => b.buttonName == "achievement_gain")), run.Tail());
				Assert.Equal(MissionsConstants.MissionStatus.FINISH, dreams.Status);
				Assert.True(run.RunUntil(() => GameRun.Actions(run.Server, WSConst.ActionType.TYPE_ENDACHIEVEMENT).Any(a => a["id"].ToString() == "101"), 600), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_item_created") && GameRun.ShownPopup() != null, 600), run.Tail());
				Assert.True(run.Press("popup_item_created", "btn_dressing"), run.Tail());
				Assert.True(run.RunUntil(() => Main.Instance.Player.LovePoints == love + 2 && Main.Instance.Player.xp == xp + 50, 600), run.Tail());
				Assert.Equal(shirts + 1, Main.Instance.Player.ElemsWardrobe.Count(e => e.itemModel.id == 226));
			}
		}

		// The line of the skills panel that shows this achievement.
		static AchivementsView LineOf(MissionPlayerInfo achievement) {
			return PopupManager.instance.currentPopup.GetComponentsInChildren<AchivementsView>().First(v =>
				typeof(AchivementsView).GetField("m_achievement", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(v) == achievement);
		}

		[Fact]
		public void DailyRewardOncePerCalendarDay() {
			string home = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			using (Server server = new Server(TextWriter.Null)) {
				server.Start(0);
				server.NewAccountSetup = p => {
					p.Name = "Tester";
					p.StateBits = ServerPlayer.STATE_INITIALIZED;
				};
				try {
					// first start today: the reward of day 1 of the cycle, logged, and tomorrow's reminder
					using (GameRun run = new GameRun(home, server.BaseUrl)) {
						run.PressPlay();
						Assert.True(run.RunUntil(() => {
							if (Top() == "popup_welcome_back") run.Press(Top(), "btn_play");
							return Top() == "popup_daily_reward";
						}, 3000), run.Tail());
						run.Wait(2);
						Assert.True(run.Press("popup_daily_reward", "btn_ok"), run.Tail());
						Assert.True(run.RunUntil(() => server.ActionBatches.SelectMany(b => b.Actions).Any(a => (int)a["actionType"] == (int)WSConst.ActionType.TYPE_ADD_DAILY_REWARD), 600), run.Tail());
						Assert.True(run.RunUntil(() => { lock (run.Log) return run.Log.Any(l => l.Contains("Pushwoosh (stand-in): local notification") && l.Contains("userData=\"DAILY_REWARD\"")); }, 300), run.Tail());
					}
					// a second start the same day: the session goes on with no reward
					using (GameRun run = new GameRun(home, server.BaseUrl)) {
						Assert.True(run.RunUntil(() => {
							if (Main.Instance == null || PopupManager.instance == null) return false;
							if (Top() == "popup_welcome_back") run.Press(Top(), "btn_play");
							else if (Top() == "popup_like") run.Press(Top(), "btn_close");
							Assert.NotEqual("popup_daily_reward", Top());
							return GameRun.InGame();
						}, 3000), run.Tail());
						Assert.Equal(1, server.ActionBatches.SelectMany(b => b.Actions).Count(a => (int)a["actionType"] == (int)WSConst.ActionType.TYPE_ADD_DAILY_REWARD));
					}
				} finally {
					try { System.IO.Directory.Delete(home, true); } catch (System.IO.IOException) { }
				}
			}
		}

		static bool IsOpen(string type) {
			bool open = false;
			PopupManager.instance.ParsePopups((p, u) => { open |= p.TypePopup == type && !p.isClosing(); return true; });
			return open;
		}

		// The footer portrait opens the skills panel; a tap while the HUD is frozen (the game paused for a moment, as
		// after a purchase) opens nothing, and the portrait is tapped again.
		static bool OpenSkillsPanel(GameRun run) {
			for (int i = 0; i < 3; i++) {
				if (!run.ClosePopups() || !run.Press("FOOTER_HUD", "pm_avatar")) return false;
				if (run.RunUntil(() => Top() == "popup_abilities", 300)) {
					run.Wait(2);
					return true;
				}
			}
			return false;
		}

		static string Top() {
			return PopupManager.instance.CurrentPopupType;
		}

		// The first run from the start as a new guest (with btn_connect, a new Facebook player): the tutorial's story
		// popups, the character's look and name, the shop button of its last mission, then the normal game.
		static void PlayTutorial(GameRun run, string play = "btn_jouer") {
			run.PressPlay(play);
			Assert.True(run.RunUntil(() => Top() == "popup_dialog", 3000), run.Tail());
			// the game's intro plays meanwhile: the camera is locked and the keyhole follows the character
			Assert.True(Main.Instance.isCameraInputLocked);
			Assert.NotNull(Camera.main.GetComponent<garbetixframework.FocusTunnel>());
			run.Wait(3);
			Assert.True(run.Press("popup_dialog", "btn_next"), run.Tail());
			Assert.True(run.RunUntil(() => Top() == "popup_apearence", 60), run.Tail());
			run.Wait(60);   // a player looks each sheet over before choosing
			Character pm = Main.Instance.myPerfectMan;
			int hairColorBefore = pm.TempPlayerInfo.currentHairsColors;
			string headBefore = Heads(pm.TempPlayerInfo);
			uint eyesBefore = pm.TempPlayerInfo.currentEyes;
			// the sheet open first is the faces: a face not worn yet, then the eye sheet and other eyes
			Assert.True(run.Press("popup_apearence", ItemNotWorn(ItemModel.ItemType.MORPH_FACE_TYPE, id => pm.TempPlayerInfo.currentHead.ContainsValue(id))), run.Tail());
			Assert.True(run.Press("popup_apearence", "btn_eyes"), run.Tail());
			run.Wait(60);
			Assert.True(run.Press("popup_apearence", ItemNotWorn(ItemModel.ItemType.EYES_TYPE, id => id == pm.TempPlayerInfo.currentEyes)), run.Tail());
			// the hair sheet, then its fourth colour: the hair takes the colour its swatch shows, and the game's hair
			// colours stay as they are (the fourth of them is not turned into another); then its second colour
			Assert.True(run.Press("popup_apearence", "btn_hair"), run.Tail());
			Assert.True(run.Press("popup_apearence", "btn_color_04"), run.Tail());
			Assert.Equal(PopupManager.instance.currentPopup.GetComponentsInChildren<GUIButton>().First(b => b.buttonName == "btn_color_04")
				.GetComponentsInChildren<UMovieClipElement>().First(e => e.tagInstance == "color").Color, CharacterConstants.HAIR_COLOR[pm.TempPlayerInfo.currentHairsColors]);
			Assert.NotEqual(CharacterConstants.HAIR_COLOR[3], CharacterConstants.HAIR_COLOR[8]);
			Assert.True(run.Press("popup_apearence", "btn_color_02"), run.Tail());
			string head = Heads(pm.TempPlayerInfo);
			uint eyes = pm.TempPlayerInfo.currentEyes;
			int hairColor = pm.TempPlayerInfo.currentHairsColors;
			Assert.NotEqual(hairColorBefore, hairColor);
			Assert.NotEqual(headBefore, head);
			Assert.NotEqual(eyesBefore, eyes);
			Assert.True(run.Press("popup_apearence", "btn_accept"), run.Tail());
			Assert.True(run.RunUntil(() => Top() == "popup_name", 60), run.Tail());

			// a harmless mistake: OK with no name gives popup_ok, and the name popup stays
			run.Wait(3);
			Assert.True(run.Press("popup_name", "btn_accept"), run.Tail());
			Assert.True(run.RunUntil(() => Top() == "popup_ok", 60), run.Tail());
			run.Wait(3);
			Assert.True(run.Press("popup_ok", "btn_ok"), run.Tail());
			Assert.True(run.RunUntil(() => Top() == "popup_name", 60), run.Tail());
			Assert.False(Main.Instance.Player.GetState(PMState.TYPE.INITIALIZED));

			// the on-screen keyboard opens on the focused name field
			run.Wait(200);
			run.Type("Bob");
			run.Wait(3);
			Assert.True(run.Press("popup_name", "btn_accept"), run.Tail());
			Assert.True(run.RunUntil(() => Top() != "popup_name", 60), run.Tail());
			Assert.Equal("Bob", Main.Instance.Player.perfectManName);
			Assert.True(Main.Instance.Player.GetState(PMState.TYPE.INITIALIZED));
			Assert.Equal(hairColor, Main.Instance.Player.currentHairsColors);
			Assert.Equal(head, Heads(Main.Instance.Player));
			Assert.Equal(eyes, Main.Instance.Player.currentEyes);
			Assert.True(run.RunUntil(() => HasActions(run, WSConst.ActionType.TYPE_LOGIN_FIRST_ACTION, WSConst.ActionType.TYPE_INITPHYSICALATTR, WSConst.ActionType.TYPE_SETNAME, WSConst.ActionType.TYPE_SETCLOTHES), 600), run.Tail());

			// the next tutorial mission: a flyer and the landlady's words, then the arrow on the shop button
			Assert.True(run.RunUntil(() => Top() == "popup_dialog", 300), run.Tail());
			run.Wait(3);
			Assert.True(run.Press("popup_dialog", "btn_next"), run.Tail());
			Assert.True(run.RunUntil(() => Top() == "popup_flyer", 60), run.Tail());
			run.Wait(3);
			Assert.True(run.Press("popup_flyer", "btn_next"), run.Tail());
			Assert.True(run.RunUntil(() => !PopupManager.instance.IsPopupShown, 60), run.Tail());
			Assert.True(Main.Instance.Player.IsTutorial());
			// the shop button carries the mission's trigger and its arrow
			GUIButton mall = GUIManager.Instance.GetButton(GUIManager.GUI_ELEM_TYPE.FOOTER_HUD, "btn_mall").First();
			Assert.NotNull(mall.GetComponentInChildren<TriggerBehaviour>());
			Assert.True(run.Press("FOOTER_HUD", "btn_mall"), run.Tail());
			// the shop opens; once it is closed the mission's success shows the chalkboard
			Assert.True(run.RunUntil(() => Top() == "popup_circle_shop", 300), run.Tail());
			run.Wait(40);   // it slides in over half a second
			Assert.True(run.Press("popup_circle_shop", "btn_close"), run.Tail());
			Assert.True(run.RunUntil(() => IsOpen("popup_chalkboard"), 300), run.Tail());
			// StopTutorial: the TUTORIAL and IADISABLE bits are cleared and the server is told
			Assert.False(Main.Instance.Player.GetState(PMState.TYPE.TUTORIAL));
			Assert.False(Main.Instance.Player.GetState(PMState.TYPE.IADISABLE));
			Assert.True(run.RunUntil(() => HasActions(run, WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_STOPTUTO), 600), run.Tail());
			// and the tutorial's end is tracked through AppsFlyerUtil (its stand-in logs it)
			lock (run.Log) Assert.Contains(run.Log, l => l.StartsWith("AppsFlyer (stand-in) event tutorialFinished"));
			// the flow goes on to the normal game: the day's reward opens over the chalkboard
			Assert.True(run.RunUntil(() => Top() == "popup_daily_reward", 300), run.Tail());
			run.Wait(3);
			Assert.True(run.Press("popup_daily_reward", "btn_ok"), run.Tail());
			Assert.True(run.RunUntil(() => Top() == "popup_chalkboard", 60), run.Tail());
			run.Wait(40);
			Assert.True(run.Press("popup_chalkboard", "btn_ok"), run.Tail());
			Assert.True(run.RunUntil(() => !Main.Instance.IsTutorial() && !Main.Instance.IsFirstRun(), 600), run.Tail());
		}

		// The item button of the open sheet for an item of this type that the character does not wear yet.
		static string ItemNotWorn(ItemModel.ItemType type, Func<uint, bool> worn) {
			return PopupManager.instance.currentPopup.GetComponentsInChildren<GUIButton>().First(b => b.GetParam() is ItemModel
				&& ((ItemModel)b.GetParam()).itemTypeId == (uint)type && !worn(((ItemModel)b.GetParam()).id)).buttonName;
		}

		[Fact]
		public void FirstRunCreatesTheCharacterAndEndsTheTutorial() {
			using (GameRun run = new GameRun()) {
				PlayTutorial(run);
				// nothing on the way logged an error (the face previews load, the resources level is not asked while it loads)
				lock (run.Log) Assert.DoesNotContain(run.Log, l => l.StartsWith("Error:"));
				// the intro ends with the character's intro animation: camera free again, keyhole gone
				Assert.True(run.RunUntil(() => !Main.Instance.isCameraInputLocked && Camera.main.GetComponent<garbetixframework.FocusTunnel>() == null, 1800), run.Tail());
			}
		}

	}
}
