// Character life, from the start: a returning player (named, INITIALIZED, so no first run,
// with gdModel's start furniture) signs in as a guest, the session-opening popups are closed, and the
// character lives: the AI's behaviours and activities, boredom and a wish, gains (tapped or at their end),
// the offline catch-up (time, wastes, states kept or reset after days away, the day count), cleaning wastes,
// the doctor, energy running out (popup_no_energy, the special food) and a love cake's in-love state. (The
// energy popup, popup_energy, has no opener in the code: Character.ManageEnergyCost is called by nothing.)
using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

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
			run.PressPlay();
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

		// The session-opening popups (welcome back, daily reward, like, new mail) are let go, a mission accepted.
		static void CloseStartPopups(GameRun run) {
			if (!(IsOpen("popup_mission") && run.Press("popup_mission", "btn_accept"))) run.LetPopupGo();
		}

		static bool HasAction(Server server, WSConst.ActionType type) {
			return GameRun.Actions(server, type).Any();
		}

		[Fact]
		public void CharacterLivesOnItsOwn() {
			using (GameRun run = BootIntoGame()) {
				// with no input the AI picks behaviours and runs their activities to their end
				Assert.True(run.RunUntil(() => HasAction(run.Server, WSConst.ActionType.TYPE_STOPACTIVITY), 3000), run.Tail());
				JsonObject stop = GameRun.Actions(run.Server, WSConst.ActionType.TYPE_STOPACTIVITY).First();
				Assert.Contains(GameRun.Actions(run.Server, WSConst.ActionType.TYPE_STARTACTIVITY), a => (int)a["activityId"] == (int)stop["activityId"]);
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
		public void GainsPopOverTheCharacterAndAreCreditedWhenTappedOrAtTheirEnd() {
			// the session's opening gift (the daily reward's coins) is a gain
			using (GameRun run = BootIntoGame(p => p.Money = 1000)) {
				Assert.True(run.RunUntil(() => PopObjects().Length == 0, 1500), run.Tail());
				Assert.True(SawPops, "no gain popped");
				// the money is the player's at once, the HUD shows it when the pops reach it
				int gain = Main.Instance.Player.Money - 1000;
				Assert.True(gain > 0, "money " + Main.Instance.Player.Money);
				Assert.Equal(1000, MoneyWhilePopping);
				Assert.Equal(Main.Instance.Player.Money, Main.Instance.Player.VisualMoney);

				// the XP of an activity pops over the character: a tap on it sends it to the HUD before its wait is
				// over, and the HUD counts it when it gets there
				double poppedAt;
				PopObject pop = TapAGainAsItPops(run, "layer_xp", out poppedAt);
				int xp = Main.Instance.Player.VisualXP;
				Assert.True(pop == null || pop.MoveInterface, "the tapped gain stays, " + run.Tail());
				Assert.True(Main.Instance.ActualTime - poppedAt < pop.TimeBeforeGo - 0.1, "left after " + (Main.Instance.ActualTime - poppedAt) + " s");
				Assert.True(run.RunUntil(() => pop == null, 120), run.Tail());
				Assert.True(Main.Instance.Player.VisualXP > xp, "xp shown " + Main.Instance.Player.VisualXP + " from " + xp);
			}
		}

		// Waits for a gain of this kind (its pop's layer) to pop where the camera sees it, and taps it at the top of
		// its first bounce (where it hardly moves while the finger comes down). The pops already there when it starts
		// looking are not taken: they may be past their first bounce. Returns the pop and the game time it popped at.
		static PopObject TapAGainAsItPops(GameRun run, string layer, out double poppedAt) {
			PopObject pop = null;
			double started = 0;
			System.Collections.Generic.HashSet<PopObject> seen = new System.Collections.Generic.HashSet<PopObject>(PopObjects());
			System.Collections.Generic.List<PopObject> fresh = new System.Collections.Generic.List<PopObject>();
			float lastY = float.MinValue;
			Assert.True(run.RunUntil(() => {
				fresh.AddRange(PopObjects().Where(o => seen.Add(o) && o.GetComponentsInChildren<Transform>().Any(t => t.name == layer)));
				if (pop == null) {
					pop = fresh.FirstOrDefault(o => o != null && o.Started && !o.MoveInterface);
					fresh.Clear();
					lastY = float.MinValue;
					started = Main.Instance.ActualTime;
				}
				if (pop == null) return false;
				Vector3 q = Camera.main.WorldToScreenPoint(pop.transform.position);
				if (q.x < 40f || q.x > Screen.width - 40f || q.y < 40f || q.y > Screen.height - 40f) {
					pop = null;
					return false;
				}
				float y = q.y;
				bool apex = y <= lastY;
				lastY = y;
				return apex;
			}, 6000), "no " + layer + " gain popped in view, " + run.Tail());
			poppedAt = started;
			Vector3 at = Camera.main.WorldToScreenPoint(pop.transform.position);
			run.Tap(at.x, at.y);
			return pop;
		}

		static PopObject[] PopObjects() {
			return UnityEngine.Object.FindObjectsOfType(typeof(PopObject)).Cast<PopObject>().ToArray();
		}

		[Fact]
		public void MoodDropBringsBoredomAndAWishThatLeadsToTheShop() {
			// happiness just over the orange limit: the next drop makes the character bored and wish for an item
			using (GameRun run = BootIntoGame(p => p.Gauges = new[] { 41, 20, 100, 0, 100 })) {
				Assert.False(Main.Instance.Player.GetState(PMState.TYPE.BORED));
				Assert.True(run.RunUntil(() => WishButton() != null, 4000), "happiness " + Main.Instance.Player.GetGauge(GDConst.GAUGES.HAPPINESS) + ", " + run.Tail());
				Assert.Equal(GDConst.HAPPINESS_STATE.ORANGE, Main.Instance.Player.GetHappinessState());
				Assert.True(run.RunUntil(() => Main.Instance.Player.GetState(PMState.TYPE.BORED), 1500), "not bored, " + run.Tail());
				// the item is not in the fridge: a tap on the bubble opens a shop on it
				Assert.True(run.Press("FOOTER_HUD", "mc_fx_wishes"), run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.IsCurrentPopupShop, 300), "popup " + PopupManager.instance.CurrentPopupType + ", " + run.Tail());
			}
		}

		[Fact]
		public void EmptyEnergyLeadsToSpecialFoodWhereALoveCakeMakesTheCharacterFallInLove() {
			// one energy point left and a low cleanness: the shower the character then takes (an activity that spends
			// energy) empties the gauge
			using (GameRun run = BootIntoGame(p => { p.Gauges = new[] { 100, 0, 10, 1, 100 }; p.Love = 20; })) {
				Assert.True(run.RunUntil(() => Main.Instance.Player.GetGauge(GDConst.GAUGES.ENERGY) == 0, 6000), run.Tail());
				int emptiedAt = run.Player.Frame;
				// the game asks for energy 3 s later: feed the character or ask friends
				Assert.True(run.RunUntil(() => IsOpen("popup_no_energy"), 600), run.Tail());
				Assert.True(run.Player.Frame - emptiedAt >= 80, "opened after " + (run.Player.Frame - emptiedAt) + " frames");
				Assert.True(run.Press("POPUP_NO_ENERGY", "btn_ask"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_feeding"), 300), run.Tail());
				AssertSpecialFoodShown(run);

				// the love cake bought there is eaten at once: the character falls in love, its mood is full and the
				// HUD's mood gauge shows it
				int love = Main.Instance.Player.LovePoints;
				GUIButton cake = ShownFood().FirstOrDefault(b => ((ItemModel)b.GetParam()).id == 205);
				Assert.NotNull(cake);
				Assert.True(run.Press("popup_feeding", cake.buttonName), run.Tail());
				Assert.True(run.Press("popup_feeding", "btn_buy"), run.Tail());
				Assert.True(run.RunUntil(() => Main.Instance.Player.GetState(PMState.TYPE.IN_LOVE), 300), run.Tail());
				Assert.Equal(love - 2, Main.Instance.Player.LovePoints);
				Assert.Equal((int)Main.Instance.Player.GetGaugeMax(GDConst.GAUGES.HAPPINESS), Main.Instance.Player.GetGauge(GDConst.GAUGES.HAPPINESS));
				Assert.True(run.RunUntil(() => MoodClips().Any(c => c.CurrentState == (int)HappinessGauge.MOOD_STATE.INLOVE), 300), run.Tail());
				Assert.True(HasActionSoon(run, WSConst.ActionType.TYPE_EATFOOD), run.Tail());

				// the HUD energy gauge's button and the footer's booster open the special food too
				foreach (string[] button in new[] { new[] { "HEADER_HUD", "btn_more_energy" }, new[] { "FOOTER_BUDDY", "btn_booster" } }) {
					Assert.True(run.RunUntil(() => { CloseStartPopups(run); return !PopupManager.instance.IsPopupShown; }, 300), "popup " + PopupManager.instance.CurrentPopupType);
					Assert.True(run.Press(button[0], button[1]), run.Tail());
					Assert.True(run.RunUntil(() => IsOpen("popup_feeding"), 300), button[1] + ", " + run.Tail());
					AssertSpecialFoodShown(run);
					Assert.True(run.Press("popup_feeding", "btn_close"), run.Tail());
				}
			}
		}

		// The food shown in the open feeding popup.
		static GUIButton[] ShownFood() {
			return PopupManager.instance.currentPopup.GetComponentsInChildren<GUIButton>().Where(b => b.GetParam() is ItemModel).ToArray();
		}

		static void AssertSpecialFoodShown(GameRun run) {
			GUIButton[] food = null;
			Assert.True(run.RunUntil(() => (food = ShownFood()).Length > 0, 30), run.Tail());
			Assert.All(food, b => Assert.Equal(PopupConstants.TypeFood.Special, ((ItemModel)b.GetParam()).GetFoodType()));
			Assert.Contains(food, b => ((ItemModel)b.GetParam()).id == 205);
		}

		// The HUD's mood gauges (one a level range).
		static MelviFen.Unity.UMovieClip[] MoodClips() {
			return UnityEngine.Object.FindObjectsOfType(typeof(MelviFen.Unity.UMovieClip)).Cast<MelviFen.Unity.UMovieClip>()
				.Where(c => c.transform.parent != null && c.transform.parent.name.StartsWith("element_mood")).ToArray();
		}

		static GUIButton WishButton() {
			return Button(GUIManager.GUI_ELEM_TYPE.FOOTER_HUD, "mc_fx_wishes");
		}

		// The server keeps the time of the player's last action; a launch that long after catches up.
		static void AwayFor(ServerPlayer p, TimeSpan away) {
			p.LastActionTime = DateTimeOffset.UtcNow.Add(-away).ToUnixTimeSeconds();
		}

		// The waste nearest to the middle of the screen that a tap there picks: on screen, under no HUD button, no
		// popping gain and not the character, and the nearest object along the pointer's ray (as the game picks);
		// and far enough from the character (its figure and the gains popping over it) for it not to come in front
		// during the tap.
		static Element TappableWaste() {
			Vector2 middle = new Vector2(Screen.width / 2f, Screen.height / 2f);
			return Wastes().Where(e => {
				Vector3 p = WasteScreenPoint(e);
				if (p.z <= 0f || p.x < 1f || p.y < 1f || p.x > Screen.width - 1f || p.y > Screen.height - 1f) return false;
				if (GameRun.NearTheCharacter(p) || GameRun.UnderTheHud(p)) return false;
				RaycastHit hit;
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

		// A finger drag on the room (as the player pans the camera): it rests, goes down, moves in steps, goes up;
		// then the camera glides to a stop.
		static void Drag(GameRun run, Vector2 from, Vector2 to) {
			run.Drag(from, to, 2);
			Assert.True(run.WaitCameraStill(), "the camera keeps moving");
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
				// a tap on a waste cleans it: the room lies below the camera's first view, so the player drags it up
				// into view, then taps a waste that the walking character is not about to stand in front of
				Assert.True(run.RunUntil(() => !PopupManager.instance.IsPopupShown, 300), "popup " + PopupManager.instance.CurrentPopupType);
				Vector3 before = Camera.main.transform.position;
				Vector2 from = GameRun.FreeFloorPoint();
				Drag(run, from, from + new Vector2(0f, Screen.height * 0.2f));
				Assert.True(Camera.main.transform.position.y < before.y - 100f, "camera not moved down: " + before + " -> " + Camera.main.transform.position);
				Element waste = null;
				Assert.True(run.RunUntil(() => PopupManager.instance.IsNoMorePopupToDisplay() && (waste = TappableWaste()) != null, 1500), "no waste to tap at " + string.Join(";", Wastes().Select(e => WasteScreenPoint(e))) + ", popup " + PopupManager.instance.CurrentPopupType + ", " + run.Tail());
				Vector3 at = WasteScreenPoint(waste);
				Vector3 camera = Camera.main.transform.position;
				run.Tap(at.x, at.y);
				Assert.True(run.RunUntil(() => waste == null || waste.isBeingDestroyed || !Wastes().Contains(waste), 30), "tapped at " + at + " (camera " + camera + ", now " + Camera.main.transform.position + "), now at " + WasteScreenPoint(waste) + ", character at " + Camera.main.WorldToScreenPoint(Main.Instance.myPerfectMan.worldPosition) + ", pops " + string.Join(";", PopObjects().Select(o => Camera.main.WorldToScreenPoint(o.transform.position))) + ", popup " + PopupManager.instance.CurrentPopupType + ", wastes " + Wastes().Length + ", " + run.Tail());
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
			// (the character was left hungry: hours away keep its states, unlike the reset after days away)
			using (GameRun run = BootIntoGame(p => { AwayFor(p, TimeSpan.FromHours(10)); p.Money = 0; p.StateBits |= 1 << (int)PMState.TYPE.HUNGRY; })) {
				Assert.True(Main.Instance.Player.GetState(PMState.TYPE.HUNGRY));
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
			// the character was left hungry and bored
			using (GameRun run = BootIntoGame(p => { AwayFor(p, TimeSpan.FromDays(8)); p.StateBits |= (1 << (int)PMState.TYPE.HUNGRY) | (1 << (int)PMState.TYPE.BORED); })) {
				Assert.True(HasActionSoon(run, WSConst.ActionType.TYPE_RESET), run.Tail());
				Assert.Empty(Wastes());
				// the reset clears its states
				Assert.False(Main.Instance.Player.GetState(PMState.TYPE.HUNGRY));
				Assert.False(Main.Instance.Player.GetState(PMState.TYPE.BORED));
				// the day count moved on once
				Assert.True(run.RunUntil(() => Main.Instance.Player.dayPlay == 2, 60), "day " + Main.Instance.Player.dayPlay);
				run.Wait(30);
				Assert.Equal(2, Main.Instance.Player.dayPlay);
			}
		}

		static bool HasActionSoon(GameRun run, WSConst.ActionType type) {
			return run.RunUntil(() => HasAction(run.Server, type), 1500);
		}
}
}
