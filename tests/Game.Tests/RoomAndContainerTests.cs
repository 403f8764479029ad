// [L3] Room commands (J16-J19, J28, J29) and [L5] containers (J31-J33), from the start: a returning player
// (named, INITIALIZED, so no first run) signs in as a guest, the session-opening popups are closed, and the
// home holds gdModel's start furniture (bed, wardrobe, fridge, TV, shower) served by the server stand-in.
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	public class RoomAndContainerTests {
		const int BOOT_FRAMES = 6000;

		// Boots into the normal game as a returning player and closes the session-opening popups.
		static GameRun BootIntoGame(Action<ServerPlayer> setup = null, string stopAtPopup = null) {
			GameRun run = new GameRun();
			try {
				Boot(run, setup, stopAtPopup);
			} catch {
				run.Dispose();
				throw;
			}
			return run;
		}

		static void Boot(GameRun run, Action<ServerPlayer> setup, string stopAtPopup) {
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
				string popup = PopupManager.instance.CurrentPopupType;
				PopupBase current = PopupManager.instance.currentPopup;
				if (stopAtPopup != null && popup == stopAtPopup) return current.isInitialized();
				if (current != null && current.isInitialized() && !current.isClosing()) {
					// the session-opening popups (welcome back, daily reward, like, mail, missions) closed as a player would
					foreach (string button in new[] { "btn_play", "btn_ok", "btn_close" }) {
						if (current.GetComponentsInChildren<GUIButton>().Any(b => b.buttonName == button)) { run.Press(popup, button); break; }
					}
				}
				quiet = Main.Instance.IsGameInitialized && !PopupManager.instance.IsPopupShown ? quiet + 1 : 0;
				return quiet > 60;
			}, BOOT_FRAMES);
			Assert.True(inGame, "popup " + PopupManager.instance.CurrentPopupType + ", " + run.Tail());
		}

		// The player starts with the game's AI held off (its IADISABLE state bit): the character stays where it is.
		static void AiOff(ServerPlayer p) {
			p.StateBits |= 1 << (int)PMState.TYPE.IADISABLE;
		}

		// A finger on a room object: it rests over it (the pointer reaches the picking a few frames late),
		// then taps it where its collider shows through the game camera.
		static void TapObject(GameRun run, string name, bool nearTop = false) {
			run.Wait(60);
			GameObject go = GameObject.Find(name);
			Assert.True(go != null, "no object " + name + ", " + run.Tail());
			Collider collider = go.GetComponentInChildren<Collider>();
			Assert.True(collider != null, "no collider on " + name);
			Vector3 point = collider.bounds.center;
			if (nearTop) point.y = collider.bounds.max.y - 10f;
			Vector3 screen = Camera.main.WorldToScreenPoint(point);
			EngineHost.SetMouse(new Vector2(screen.x, screen.y), false);
			run.Wait(4);
			run.Tap(screen.x, screen.y);
		}

		// The pointer rests over a floor quarter (the held object follows it), then taps there.
		static void DropAtQuarter(GameRun run, int x, int y) {
			run.Wait(60);
			Vector3 screen = Camera.main.WorldToScreenPoint(Utils.getWorldPositionFromQuarter(x, y));
			EngineHost.SetMouse(new Vector2(screen.x, screen.y), false);
			run.Wait(6);
			run.Tap(screen.x, screen.y);
			run.Wait(2);
		}

		// The ring shows, and the camera has glided to bring it on screen.
		static void OpenRing(GameRun run) {
			Assert.True(run.RunUntil(() => Cursor.Instance.IsCircleShow, 30), "picking " + Main.Instance.pickingContext.currentStateID + ", character at " + Main.Instance.myPerfectMan.position + ", " + run.Tail());
			run.Wait(90);
		}

		// Whether the server received an action of this type (WSConst.ActionType) matching the test.
		static bool Logged(GameRun run, WSConst.ActionType type, Func<System.Text.Json.Nodes.JsonObject, bool> match = null) {
			foreach (ActionBatch batch in run.Server.ActionBatches) {
				foreach (System.Text.Json.Nodes.JsonObject action in batch.Actions) {
					System.Text.Json.Nodes.JsonNode t = action["actionType"];
					if (t != null && (int)t == (int)type && (match == null || match(action))) return true;
				}
			}
			return false;
		}

		// J16: a tap on the placed wardrobe opens the action ring with its possibilities; "open" opens popup_wardrobe.
		// (The AI is off so the wandering character cannot end up in front of the tapped object.)
		[Fact]
		public void TapOnPlacedObjectOpensActionRing() {
			using (GameRun run = BootIntoGame(AiOff)) {
				TapObject(run, "item_wardrobe_001");
				OpenRing(run);
				Assert.Same(GameObject.Find("item_wardrobe_001").GetComponent<Element>(), Cursor.Instance.elemSelected);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_1"), run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_wardrobe", 300), run.Tail());
				Assert.False(Cursor.Instance.IsCircleShow);
			}
		}

		// J28: move_item on the ring lifts the wardrobe; dropping it on a taken place (the bed) is refused and it
		// goes back; dropping it on a free place puts it there (PutOnFloorLog reaches the server).
		[Fact]
		public void MoveItemPutsObjectOnFreePlaceOnly() {
			using (GameRun run = BootIntoGame(AiOff)) {
				Element wardrobe = GameObject.Find("item_wardrobe_001").GetComponent<Element>();
				Vector2 start = wardrobe.ElemModel.position;
				TapObject(run, "item_wardrobe_001");
				OpenRing(run);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_4"), run.Tail());
				Assert.True(Main.Instance.pickingContext.IsHoldingObject(), run.Tail());

				DropAtQuarter(run, 3, 3);
				Assert.False(Main.Instance.pickingContext.IsHoldingObject());
				Assert.Equal(start, wardrobe.ElemModel.position);

				TapObject(run, "item_wardrobe_001");
				OpenRing(run);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_4"), run.Tail());
				DropAtQuarter(run, 8, 2);
				Assert.False(Main.Instance.pickingContext.IsHoldingObject());
				Vector2 moved = wardrobe.ElemModel.position;
				Assert.NotEqual(start, moved);
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_PUTONFLOOR, a => (uint)a["instid"] == wardrobe.ElemModel.id && (int)a["qx"] == (int)moved.x && (int)a["qy"] == (int)moved.y), 1200), run.Tail());
			}
		}

		// J29: an item that arrives with no place opens popup_item_outofroom; Place (btn_use) hands it to the
		// player, who drops it in the room.
		[Fact]
		public void ItemWithNoPlaceIsPlacedFromItsPopup() {
			using (GameRun run = BootIntoGame(p => p.UnplacedItems.Add(161), "popup_item_created")) {
				Assert.True(run.Press("popup_item_created", "btn_use"), run.Tail());
				Assert.True(run.RunUntil(() => Main.Instance.pickingContext.IsHoldingObject(), 60), run.Tail());
				DropAtQuarter(run, 7, 2);
				Assert.False(Main.Instance.pickingContext.IsHoldingObject());
				Element chair = GameObject.Find("item_chair_001").GetComponent<Element>();
				Assert.False(chair.ElemModel.undefinedLocation);
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_PUTONFLOOR, a => (uint)a["instid"] == chair.ElemModel.id), 1200), run.Tail());
				run.Wait(30);
				Assert.NotEqual("popup_item_created", PopupManager.instance.CurrentPopupType);
			}
		}

		// J18: a tap on a free floor tile makes the character walk there (GotoCommand along the path); the AI is
		// off (IADISABLE) so nothing else moves the character.
		[Fact]
		public void TapOnFloorTileWalksCharacterThere() {
			using (GameRun run = BootIntoGame(p => p.StateBits |= 1 << (int)PMState.TYPE.IADISABLE)) {
				Character character = Main.Instance.myPerfectMan;
				Assert.NotEqual(new Vector2(8, 2), character.position);
				DropAtQuarter(run, 8, 2);
				Assert.True(run.RunUntil(() => character.position == new Vector2(8, 2), 1500), "at " + character.position + ", " + run.Tail());
			}
		}

		// J19: a drag on the room pans the camera; the wheel zooms one step a notch, no further than the limits.
		[Fact]
		public void DragPansCameraAndWheelZoomsWithinLimits() {
			using (GameRun run = BootIntoGame()) {
				run.Wait(60);
				Camera camera = Camera.main;
				Vector3 before = camera.transform.position;
				Vector2 from = new Vector2(480, 400), to = new Vector2(300, 300);
				EngineHost.SetMouse(from, false);
				run.Wait(4);
				EngineHost.SetMouse(from, true);
				run.Wait(40);
				for (int i = 1; i <= 10; i++) {
					EngineHost.SetMouse(from + (to - from) * (i / 10f), true);
					run.Wait(2);
				}
				EngineHost.SetMouse(to, false);
				run.Wait(30);
				Assert.True(Vector3.Distance(before, camera.transform.position) > 50f, "camera " + before + " -> " + camera.transform.position);

				float[] zooms = Const.ZOOM_TAB;
				Assert.Equal(zooms[1], camera.orthographicSize);
				Wheel(run, 1f);
				Assert.Equal(zooms[2], camera.orthographicSize);
				Wheel(run, 1f);
				Assert.Equal(zooms[2], camera.orthographicSize);
				Wheel(run, -1f);
				Wheel(run, -1f);
				Wheel(run, -1f);
				Assert.Equal(zooms[0], camera.orthographicSize);
			}
		}

		static void Wheel(GameRun run, float notch) {
			EngineHost.Scroll(notch);
			run.Wait(3);
		}

		// A tap on a button of an open popup (by its GUIButton), where it shows through the GUI camera.
		static void TapButton(GameRun run, GUIButton button) {
			Collider collider = button.GetComponentInChildren<Collider>();
			Vector3 screen = GUIManager.Instance.GUICamera.WorldToScreenPoint(collider != null ? collider.bounds.center : button.transform.position);
			run.Tap(screen.x, screen.y);
		}

		// J31: the wardrobe (a sweater in it) opens from the ring; trying the sweater and Wear dresses the character
		// through the get-dressed activity, whose consequence reaches the server.
		[Fact]
		public void WardrobeWearDressesCharacter() {
			using (GameRun run = BootIntoGame(p => { p.StateBits |= 1 << (int)PMState.TYPE.IADISABLE; p.UnplacedItems.Add(227); })) {
				PlayerModel player = Main.Instance.Player;
				ElementModel sweater = player.ElemsWardrobe.Find(e => e.itemModel.id == 227);
				Assert.NotNull(sweater);
				Assert.DoesNotContain(sweater.id, player.currentClothesSets.Values);
				TapObject(run, "item_wardrobe_001");
				OpenRing(run);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_1"), run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_wardrobe" && PopupManager.instance.currentPopup.isInitialized(), 300), run.Tail());
				run.Wait(10);
				GUIButton item = PopupManager.instance.currentPopup.GetComponentsInChildren<GUIButton>().FirstOrDefault(b => b.GetParam() == sweater);
				Assert.True(item != null, run.Tail());
				TapButton(run, item);
				Assert.Contains(sweater.id, Main.Instance.myPerfectMan.TempPlayerInfo.currentClothesSets.Values);
				Assert.True(run.Press("popup_wardrobe", "btn_wear"), run.Tail());
				Assert.True(run.RunUntil(() => player.currentClothesSets.ContainsValue(sweater.id), 1500), run.Tail());
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_DRESS_ACTIVITY) || Logged(run, WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_DRESS), 1500), run.Tail());
			}
		}

		// J17: the bed's activity chosen on the ring (its only activity, sleep) becomes the character's command: it
		// goes to the bed and sleeps there. (The bed is tapped near its top: the character stands in front of it.)
		[Fact]
		public void RingActivityMakesCharacterUseObject() {
			using (GameRun run = BootIntoGame(p => p.StateBits |= 1 << (int)PMState.TYPE.IADISABLE)) {
				Element bed = GameObject.Find("item_bed_001").GetComponent<Element>();
				TapObject(run, "item_bed_001", true);
				OpenRing(run);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_1"), run.Tail());
				ActivityController activities = Main.Instance.myPerfectMan.activityController;
				Assert.True(run.RunUntil(() => activities.isActivityRunning && activities.currentActivityId == 3 && activities.currentActivity.elemForInteraction == bed, 1500), "activity " + activities.currentActivityId + ", " + run.Tail());
			}
		}

		// J29/J33: food that arrives with no place goes into the fridge from its popup (logged as put in the
		// stocker); a harmless mistake: once the fridge (10 places) is full, storing one more asks to clean it
		// (popup_gen) and stores nothing.
		[Fact]
		public void FoodIsStoredInFridgeUntilFull() {
			using (GameRun run = BootIntoGame(p => { for (int i = 0; i < 11; i++) p.UnplacedItems.Add(200); }, "popup_item_created")) {
				PlayerModel player = Main.Instance.Player;
				uint capacity = (Main.Instance.grid.Fridge as ContainerObject).capacity;
				Assert.Equal(10u, capacity);
				for (int stored = 1; stored <= capacity; stored++) {
					Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_item_created" && PopupManager.instance.currentPopup.isInitialized(), 300), run.Tail());
					Assert.True(run.Press("popup_item_created", "btn_fridge"), run.Tail());
					Assert.Equal(stored, player.FridgeElemModelList.Count);
				}
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_PUTINSTOCKER), 1200), run.Tail());

				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_item_created" && PopupManager.instance.currentPopup.isInitialized(), 300), run.Tail());
				Assert.True(run.Press("popup_item_created", "btn_fridge"), run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_gen", 60), run.Tail());
				Assert.Equal((int)capacity, player.FridgeElemModelList.Count);
			}
		}

		// J32: the fridge opens from the ring (popup_fridge) with its fast food; selling the burger there takes it
		// out of the fridge, pays its price and reaches the server.
		[Fact]
		public void FridgeSellsStoredFood() {
			using (GameRun run = BootIntoGame(p => { AiOff(p); p.UnplacedItems.Add(200); }, "popup_item_created")) {
				PlayerModel player = Main.Instance.Player;
				Assert.True(run.Press("popup_item_created", "btn_fridge"), run.Tail());
				ElementModel burger = player.FridgeElemModelList.Single();
				run.Wait(30);
				int money = player.Money;
				TapObject(run, "item_fridge_001", true);
				OpenRing(run);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_1"), run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_fridge" && PopupManager.instance.currentPopup.isInitialized(), 300), run.Tail());
				run.Wait(10);
				GUIButton item = PopupManager.instance.currentPopup.GetComponentsInChildren<GUIButton>().FirstOrDefault(b => b.GetParam() == burger);
				Assert.True(item != null, run.Tail());
				TapButton(run, item);
				Assert.True(run.Press("popup_fridge", "btn_sell"), run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_gen" && PopupManager.instance.currentPopup.isInitialized(), 120), run.Tail());
				Assert.True(run.Press("popup_gen", "btn_yes"), run.Tail());
				Assert.True(run.RunUntil(() => player.FridgeElemModelList.Count == 0, 60), run.Tail());
				Assert.True(run.RunUntil(() => player.Money == money + burger.GetSellPrice(), 600), "money " + money + " -> " + player.Money + ", " + run.Tail());
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_SELLITEM), 1200), run.Tail());
			}
		}

		// The kitchen appliances of the furniture shop (from the HUD mall, its next arrow up to the kitchen), and
		// the tap on an item there.
		static void BuyFromKitchenShop(GameRun run, uint itemId) {
			Func<string, bool> isOpen = type => PopupManager.instance.CurrentPopupType == type && PopupManager.instance.currentPopup.isInitialized();
			bool circle = false;
			for (int i = 0; i < 3 && !circle; i++) {
				Assert.True(run.Press("FOOTER_HUD", "btn_mall"), run.Tail());
				circle = run.RunUntil(() => isOpen("popup_circle_shop"), 100);
			}
			Assert.True(circle, run.Tail());
			run.Wait(120);
			Assert.True(run.Press("POPUP_CIRCLE_SHOP", "btn_furnitures"), run.Tail());
			Assert.True(run.RunUntil(() => isOpen("popup_furnitures_shop"), 300), run.Tail());
			PopupBase popup = PopupManager.instance.currentPopup;
			Func<bool> kitchenShown = () => popup.GetComponentsInChildren<GUIButton>().Any(b => b.buttonName == "btn_kitchen_appliance" && b.gameObject.activeInHierarchy);
			for (int i = 0; i < 7 && !kitchenShown(); i++) {
				Assert.True(run.Press("popup_furnitures_shop", "btn_arrow_next"), run.Tail());
				run.Wait(5);
			}
			Assert.True(run.Press("popup_furnitures_shop", "btn_kitchen_appliance"), run.Tail());
			GUIButton button = null;
			run.RunUntil(() => (button = popup.GetComponentsInChildren<GUIButton>().FirstOrDefault(b => b.GetParam() is ItemModel && ((ItemModel)b.GetParam()).id == itemId)) != null, 30);
			Assert.True(button != null, run.Tail());
			Assert.True(run.Press(popup.TypePopup, button.buttonName), run.Tail());
		}

		// J33: buying a fridge while one is placed asks to upgrade it (the confirmation ring over the placed one):
		// a bigger one replaces it; a smaller one is warned about (popup_gen), and refused there nothing is bought
		// and the big one stays.
		[Fact]
		public void BuyingAContainerAlreadyPlacedUpgradesIt() {
			using (GameRun run = BootIntoGame(p => p.Money = 3000)) {
				BuyFromKitchenShop(run, 121);
				Assert.True(run.RunUntil(() => Cursor.Instance.IsCircleShow, 60), run.Tail());
				run.Wait(30);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_accept"), run.Tail());
				Assert.True(run.RunUntil(() => Main.Instance.grid.Fridge != null && Main.Instance.grid.Fridge.itemModel.id == 121, 600), run.Tail());
				Assert.Null(GameObject.Find("item_fridge_001"));
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_UPGRADEITEM), 1200), run.Tail());

				run.Wait(60);
				BuyFromKitchenShop(run, 120);
				Assert.True(run.RunUntil(() => Cursor.Instance.IsCircleShow, 60), run.Tail());
				run.Wait(30);
				int money = Main.Instance.Player.Money;
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_accept"), run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_gen" && PopupManager.instance.currentPopup.isInitialized(), 120), run.Tail());
				Assert.True(run.Press("popup_gen", "btn_no"), run.Tail());
				Assert.True(run.RunUntil(() => Main.Instance.grid.Fridge != null && Main.Instance.grid.Fridge.itemModel.id == 121, 120), "fridge " + (Main.Instance.grid.Fridge == null ? "none" : Main.Instance.grid.Fridge.itemModel.id.ToString()) + ", popup " + PopupManager.instance.CurrentPopupType + ", " + run.Tail());
				Assert.Null(GameObject.Find("item_fridge_001"));
				Assert.True(Main.Instance.Player.Money >= money, "money " + money + " -> " + Main.Instance.Player.Money);
				Assert.Equal(1, run.Server.ActionBatches.SelectMany(b => b.Actions).Count(a => a["actionType"] != null && (int)a["actionType"] == (int)WSConst.ActionType.TYPE_UPGRADEITEM));
			}
		}

		// J33: with a cellar placed (it arrives with no place and is put in the room), "store" on the ring of the
		// bed takes the bed out of the room into the cellar, logged as put in the stocker.
		[Fact]
		public void RingStorePutsObjectInCellar() {
			using (GameRun run = BootIntoGame(p => { p.StateBits |= 1 << (int)PMState.TYPE.IADISABLE; p.UnplacedItems.Add(130); }, "popup_item_created")) {
				Assert.True(run.Press("popup_item_created", "btn_use"), run.Tail());
				Assert.True(run.RunUntil(() => Main.Instance.pickingContext.IsHoldingObject(), 60), run.Tail());
				DropAtQuarter(run, 8, 2);
				Assert.True(run.RunUntil(() => Main.Instance.grid.Cave != null, 60), run.Tail());
				Element bed = GameObject.Find("item_bed_001").GetComponent<Element>();
				ElementModel bedModel = bed.ElemModel;
				Assert.Contains("store", bed.GetPossibilities());
				TapObject(run, "item_bed_001", true);
				OpenRing(run);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_3"), run.Tail());
				Assert.True(run.RunUntil(() => Main.Instance.Player.FurnituresCave.Contains(bedModel), 60), run.Tail());
				run.Wait(5);
				Assert.Null(GameObject.Find("item_bed_001"));
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_PUTINSTOCKER, a => a["instid"] != null && (uint)a["instid"] == bedModel.id), 1200), run.Tail());
			}
		}
	}
}
