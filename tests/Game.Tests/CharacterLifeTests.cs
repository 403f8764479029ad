// [L2] Character life (J07-J15), from the start: a returning player (named, INITIALIZED, so no first run,
// with gdModel's start furniture) signs in as a guest, the session-opening popups are closed, and the
// character lives: the AI's behaviours and activities, a wish, gains, the offline catch-up (time, wastes,
// the reset after days away, the day count), cleaning wastes, the doctor.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	public class CharacterLifeTests {
		const int BOOT_FRAMES = 6000;

		static bool SawPops;
		static int MoneyWhilePopping;

		// Boots into the normal game as a returning player and closes the session-opening popups.
		static GameRun BootIntoGame(Action<ServerPlayer> setup = null) {
			GameRun run = new GameRun();
			SawPops = false;
			run.Server.NewAccountSetup = p => {
				p.Name = "Tester";
				p.StateBits = ServerPlayer.STATE_INITIALIZED;
				if (setup != null) setup(p);
			};
			Assert.True(run.RunUntil(() => PopupManager.instance != null && PopupManager.instance.CurrentPopupType == "popup_playconnect", 900), run.Tail());
			Assert.True(run.Press("POPUP_MOBILE_PLAY_CONNECT", "btn_jouer"), run.Tail());
			int quiet = 0;
			bool inGame = run.RunUntil(() => {
				if (Main.Instance == null) return false;
				if (Main.Instance.Player != null && !SawPops && PopObjects().Length > 0) { SawPops = true; MoneyWhilePopping = Main.Instance.Player.VisualMoney; }
				CloseStartPopups(run);
				quiet = Main.Instance.IsGameInitialized && !PopupManager.instance.IsPopupShown ? quiet + 1 : 0;
				return quiet > 60;
			}, BOOT_FRAMES);
			Assert.True(inGame, "popup " + PopupManager.instance.CurrentPopupType + ", " + run.Tail());
			return run;
		}

		// The session-opening popups (welcome back, daily reward, like, new mail) are let go.
		static void CloseStartPopups(GameRun run) {
			string popup = PopupManager.instance.CurrentPopupType;
			if (popup == "popup_welcome_back") run.Press(popup, "btn_play");
			else if (popup == "popup_daily_reward") run.Press(popup, "btn_ok");
			else if (popup == "popup_like") run.Press(popup, "btn_close");
			else if (popup == "popup_ok") run.Press(popup, "btn_ok");
			else if (PopupManager.instance.currentPopup is PopupDailyReward) run.Press("POPUP_DAILY_REWARD", "btn_ok");
			else if (popup == "popup_mission") { if (!run.Press(popup, "btn_accept") && !run.Press(popup, "btn_ok")) run.Press(popup, "btn_close"); }
		}

		static bool HasAction(Server server, WSConst.ActionType type) {
			return Actions(server, type).Any();
		}

		static System.Collections.Generic.IEnumerable<JsonObject> Actions(Server server, WSConst.ActionType type) {
			return server.ActionBatches.SelectMany(b => b.Actions).Where(a => a["actionType"] != null && (int)a["actionType"] == (int)type);
		}

		[Fact]
		public void CharacterLivesOnItsOwn() {
			using (GameRun run = BootIntoGame()) {
				// with no input the AI picks behaviours and runs their activities to their end
				Assert.True(run.RunUntil(() => HasAction(run.Server, WSConst.ActionType.TYPE_STOPACTIVITY), 3000), run.Tail());
				JsonObject stop = Actions(run.Server, WSConst.ActionType.TYPE_STOPACTIVITY).First();
				Assert.Contains(Actions(run.Server, WSConst.ActionType.TYPE_STARTACTIVITY), a => (int)a["activityId"] == (int)stop["activityId"]);
			}
		}

		[Fact]
		public void SickCharacterIsCuredByTheDoctor() {
			using (GameRun run = BootIntoGame(p => { p.StateBits |= 1 << (int)PMState.TYPE.SICK; p.Money = 1000; })) {
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_purchase" && PopupManager.instance.currentPopup.isInitialized(), 3000), run.Tail());
				int money = Main.Instance.Player.Money;
				Assert.True(run.Press("POPUP_PURCHASE_SICK", "btn_doctor"), run.Tail());
				Assert.True(run.RunUntil(() => !Main.Instance.Player.GetState(PMState.TYPE.SICK) && PopupManager.instance.CurrentPopupType != "popup_purchase", 60), run.Tail());
				Assert.True(run.RunUntil(() => Main.Instance.Player.Money == money - GDModel.instance.sick_doctorPrice, 600), "money " + Main.Instance.Player.Money + " from " + money + ", " + run.Tail());
				Assert.True(run.RunUntil(() => HasAction(run.Server, WSConst.ActionType.TYPE_CALLDOCTOR), 1500), run.Tail());
			}
		}

		[Fact]
		public void DoctorWithoutMoneyLeavesTheCharacterSick() {
			using (GameRun run = BootIntoGame(p => { p.StateBits |= 1 << (int)PMState.TYPE.SICK; p.Money = 10; })) {
				Assert.True(run.RunUntil(() => IsOpen("popup_purchase"), 3000), run.Tail());
				int money = Main.Instance.Player.Money;
				Assert.True(money < GDModel.instance.sick_doctorPrice, "money " + money);
				Assert.True(run.Press("POPUP_PURCHASE_SICK", "btn_doctor"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_no_money"), 120), run.Tail());
				run.Wait(30);
				Assert.True(Main.Instance.Player.GetState(PMState.TYPE.SICK));
				Assert.Equal(money, Main.Instance.Player.Money);
				Assert.False(HasAction(run.Server, WSConst.ActionType.TYPE_CALLDOCTOR));
			}
		}

		[Fact]
		public void GainsPopOverTheCharacterAndAreCreditedAtTheirEnd() {
			// the session's opening gift (the daily reward's coins) is a gain
			using (GameRun run = BootIntoGame(p => p.Money = 1000)) {
				Assert.True(run.RunUntil(() => PopObjects().Length == 0, 1500), run.Tail());
				Assert.True(SawPops, "no gain popped");
				// the money is the player's at once, the HUD shows it when the pops reach it
				int gain = Main.Instance.Player.Money - 1000;
				Assert.True(gain > 0, "money " + Main.Instance.Player.Money);
				Assert.Equal(1000, MoneyWhilePopping);
				Assert.Equal(Main.Instance.Player.Money, Main.Instance.Player.VisualMoney);
			}
		}

		static PopObject[] PopObjects() {
			return UnityEngine.Object.FindObjectsOfType(typeof(PopObject)).Cast<PopObject>().ToArray();
		}

		[Fact]
		public void MoodDropBringsAWishThatLeadsToTheShop() {
			// happiness just over the orange limit: the next drop makes the character wish for an item
			using (GameRun run = BootIntoGame(p => p.Gauges = new[] { 41, 20, 100, 0, 100 })) {
				Assert.True(run.RunUntil(() => WishButton() != null, 4000), "happiness " + Main.Instance.Player.GetGauge(GDConst.GAUGES.HAPPINESS) + ", " + run.Tail());
				// the item is not in the fridge: a tap on the bubble opens a shop on it
				Assert.True(run.Press("FOOTER_HUD", "mc_fx_wishes"), run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.IsCurrentPopupShop, 300), "popup " + PopupManager.instance.CurrentPopupType + ", " + run.Tail());
			}
		}

		static GUIButton WishButton() {
			var list = GUIManager.Instance.GetButton(GUIManager.GUI_ELEM_TYPE.FOOTER_HUD, "mc_fx_wishes");
			return list == null ? null : list.LastOrDefault(b => b != null && b.gameObject.activeInHierarchy);
		}

		// The server keeps the time of the player's last action; a launch that long after catches up.
		static void AwayFor(ServerPlayer p, TimeSpan away) {
			p.LastActionTime = DateTimeOffset.UtcNow.Add(-away).ToUnixTimeSeconds();
		}

		// The waste nearest to the middle of the screen that a tap there picks: on screen, under no HUD button, no
		// popping gain and not the character, and the nearest object along the pointer's ray (as the game picks).
		static Element TappableWaste() {
			Vector2 middle = new Vector2(Screen.width / 2f, Screen.height / 2f);
			return Wastes().Where(e => {
				Vector3 p = WasteScreenPoint(e);
				if (p.z <= 0f || p.x < 1f || p.y < 1f || p.x > Screen.width - 1f || p.y > Screen.height - 1f) return false;
				RaycastHit hit;
				Camera gui = GUIManager.Instance.GUICamera;
				if (gui != null && Physics.Raycast(gui.ScreenPointToRay(p), out hit, float.PositiveInfinity, (1 << 11) | (1 << 18))) return false;
				Ray ray = Camera.main.ScreenPointToRay(p);
				if (Physics.Raycast(ray, out hit, 110000f, 1 << 16)) return false;
				// the character's render plane is hit; the figure itself only where its own camera's ray meets it
				if (Physics.Raycast(ray, out hit, 110000f, 1 << 13)) {
					Character character = hit.collider.transform.parent == null ? null : hit.collider.transform.parent.GetComponent<Character>();
					RaycastHit figure;
					if (character == null || Physics.Raycast(character.CameraGame.ViewportPointToRay(hit.textureCoord), out figure, 10.0f, 1 << 15)) return false;
				}
				RaycastHit[] hits = Physics.RaycastAll(ray, 110000f, 1 << 9).Where(h => h.collider.GetComponent<Rooter>() != null && h.collider.GetComponent<Rooter>().rootElement != null).ToArray();
				// in front of it, only floor furniture that the game passes over when the pointed tile is out of its foot
				return hits.Any(h => h.collider.GetComponent<Rooter>().rootElement == e)
					&& hits.OrderBy(h => h.distance).TakeWhile(h => h.collider.GetComponent<Rooter>().rootElement != e).All(h => !(h.collider.GetComponent<Rooter>().rootElement is WallObject) && !h.collider.GetComponent<Rooter>().rootElement.IsWaste());
			}).OrderBy(e => Vector2.Distance(new Vector2(WasteScreenPoint(e).x, WasteScreenPoint(e).y), middle)).FirstOrDefault();
		}

		static Vector3 WasteScreenPoint(Element waste) {
			Collider c = waste.GetComponentInChildren<Collider>();
			return c == null ? new Vector3(0f, 0f, -1f) : Camera.main.WorldToScreenPoint(c.bounds.center);
		}

		static Element[] Wastes() {
			return UnityEngine.Object.FindObjectsOfType(typeof(Element)).Cast<Element>().Where(e => e.ElemModel != null && e.IsWaste() && !e.isBeingDestroyed).ToArray();
		}

		[Fact]
		public void HoursAwayLeaveWastesThatCleanAllClears() {
			using (GameRun run = BootIntoGame(p => { AwayFor(p, TimeSpan.FromHours(10)); p.Money = 1000; })) {
				Assert.True(HasActionSoon(run, WSConst.ActionType.TYPE_LOGIN_FIRST_ACTION), run.Tail());
				// the game time caught up with the hours away, and wastes piled up meanwhile
				Assert.True(Main.Instance.Player.GameTime >= 10 * 3600 * GDModel.instance.gameTimeFactorLogOut, "game time " + Main.Instance.Player.GameTime);
				Assert.True(Wastes().Length > GDModel.instance.cleanButton_WasteCountMin, "wastes " + Wastes().Length + ", " + run.Tail());
				// a tap on a waste cleans it
				// (the character walks and may stand in front of a waste: the tap goes to one the pointer reaches now,
				// and it is that waste that must go)
				bool cleaned = false;
				for (int attempt = 0; attempt < 8 && !cleaned; attempt++) {
					Assert.True(run.RunUntil(() => !PopupManager.instance.IsPopupShown && TappableWaste() != null, 300), "no waste to tap at " + string.Join(";", Wastes().Select(e => WasteScreenPoint(e))) + ", popup " + PopupManager.instance.CurrentPopupType + ", " + run.Tail());
					Element waste = TappableWaste();
					Vector3 at = WasteScreenPoint(waste);
					run.Tap(at.x, at.y);
					cleaned = run.RunUntil(() => waste == null || waste.isBeingDestroyed || !Wastes().Contains(waste), 30);
				}
				Assert.True(cleaned, "wastes " + Wastes().Length + ", " + run.Tail());
				Assert.True(HasActionSoon(run, WSConst.ActionType.TYPE_CLEANWASTE), run.Tail());
				// Clean All takes the rest
				Assert.True(run.Press("FOOTER_HUD", "btn_clean"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_gen"), 120), run.Tail());
				int price = Main.Instance.GetCleanAllPrice();
				Assert.True(price > 0);
				int money = Main.Instance.Player.Money;
				Assert.True(run.Press("popup_gen", "btn_yes"), run.Tail());
				Assert.True(run.RunUntil(() => Wastes().Length == 0, 120), "wastes " + Wastes().Length + ", " + run.Tail());
				// the price is counted again on confirming (the character may have cleaned meanwhile)
				Assert.InRange(money - Main.Instance.Player.Money, GDModel.instance.cleanButton_MinPrice, price);
				Assert.True(HasActionSoon(run, WSConst.ActionType.TYPE_CLEANALL), run.Tail());
			}
		}

		[Fact]
		public void CleanAllWithoutMoneyCleansNothing() {
			using (GameRun run = BootIntoGame(p => { AwayFor(p, TimeSpan.FromHours(10)); p.Money = 0; })) {
				int wastes = Wastes().Length;
				Assert.True(wastes >= GDModel.instance.cleanButton_WasteCountMin, "wastes " + wastes + ", " + run.Tail());
				int money = Main.Instance.Player.Money;
				Assert.True(money < Main.Instance.GetCleanAllPrice(), "money " + money);
				Assert.True(run.Press("FOOTER_HUD", "btn_clean"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_gen"), 120), run.Tail());
				Assert.True(run.Press("popup_gen", "btn_yes"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_no_money"), 120), run.Tail());
				run.Wait(30);
				Assert.Equal(wastes, Wastes().Length);
				Assert.Equal(money, Main.Instance.Player.Money);
				Assert.False(HasAction(run.Server, WSConst.ActionType.TYPE_CLEANALL));
			}
		}

		[Fact]
		public void DaysAwayResetTheHomeAndStartANewDay() {
			using (GameRun run = BootIntoGame(p => AwayFor(p, TimeSpan.FromDays(8)))) {
				Assert.True(HasActionSoon(run, WSConst.ActionType.TYPE_RESET), run.Tail());
				Assert.Empty(Wastes());
				// the day count moved on once
				Assert.True(run.RunUntil(() => Main.Instance.Player.dayPlay == 2, 60), "day " + Main.Instance.Player.dayPlay);
				run.Wait(30);
				Assert.Equal(2, Main.Instance.Player.dayPlay);
			}
		}

		static bool IsOpen(string popup) {
			return PopupManager.instance.CurrentPopupType == popup && PopupManager.instance.currentPopup.isInitialized();
		}

		static bool HasActionSoon(GameRun run, WSConst.ActionType type) {
			return run.RunUntil(() => HasAction(run.Server, type), 1500);
		}
}
}
