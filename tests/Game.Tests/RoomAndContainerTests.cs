// Room commands and containers, from the start: a returning player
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
			run.PressPlay();
			int quiet = 0;
			bool inGame = run.RunUntil(() => {
				if (Main.Instance == null) return false;
				if (stopAtPopup != null && PopupManager.instance.CurrentPopupType == stopAtPopup) return PopupManager.instance.currentPopup.isInitialized();
				// the session-opening popups (welcome back, daily reward, like, mail, missions) closed as a player would
				run.LetPopupGo();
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

		// The object taken out of its container is held; it follows the pointer once the pointer moves over the room
		// (to the quarter near), and is dropped on the quarter (x, y).
		static void DropHeld(GameRun run, Vector2 near, int x, int y) {
			Assert.True(run.RunUntil(() => Main.Instance.pickingContext.IsHoldingObject(), 120), run.Tail());
			Vector3 screen = Camera.main.WorldToScreenPoint(Utils.getWorldPositionFromQuarter(near));
			EngineHost.SetMouse(new Vector2(screen.x, screen.y), false);
			run.DropAtQuarter(x, y);
		}

		// The ring shows, and the camera has glided to bring it on screen.
		static void OpenRing(GameRun run) {
			Assert.True(run.RunUntil(() => Cursor.Instance.IsCircleShow, 30), "picking " + Main.Instance.pickingContext.currentStateID + ", character at " + Main.Instance.myPerfectMan.position + ", " + run.Tail());
			run.Wait(90);
		}

		// Whether the server received an action of this type (WSConst.ActionType) matching the test.
		static bool Logged(GameRun run, WSConst.ActionType type, Func<System.Text.Json.Nodes.JsonObject, bool> match = null) {
			return GameRun.Actions(run.Server, type).Any(action => match == null || match(action));
		}

		// A tap on the TV, still in its cardboard box, unpacks it (UnboxItemLog reaches the server) and opens no
		// ring; a tap on the placed wardrobe opens the action ring with its possibilities; "open" opens popup_wardrobe.
		// (The AI is off so the wandering character cannot end up in front of the tapped object.)
		[Fact]
		public void TapOnPlacedObjectOpensActionRing() {
			using (GameRun run = BootIntoGame(p => { AiOff(p); p.BoxedItems.Add(150); })) {
				Element tv = Main.Instance.grid.FindElementByItemId(150);
				Assert.Equal(ElementModel.ElemState.CARDBOARD_BOX, tv.StateElem);
				TapObject(run, "item_cardboard_box_001");
				Assert.True(run.RunUntil(() => tv.StateElem == ElementModel.ElemState.NORMAL, 30), run.Tail());
				run.Wait(10);
				Assert.False(Cursor.Instance.IsCircleShow);
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_SETITEMBOXSTATE, a => (uint)a["instid"] == tv.ElemModel.id), 1200), run.Tail());

				TapObject(run, "item_wardrobe_001");
				OpenRing(run);
				Assert.Same(GameObject.Find("item_wardrobe_001").GetComponent<Element>(), Cursor.Instance.elemSelected);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_1"), run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_wardrobe", 300), run.Tail());
				Assert.False(Cursor.Instance.IsCircleShow);
			}
		}

		// move_item on the ring lifts the wardrobe; dropping it on a taken place (the bed) is refused and it
		// goes back; dropping it on a free place puts it there (PutOnFloorLog reaches the server); rotate turns it.
		[Fact]
		public void MoveItemPutsObjectOnFreePlaceOnly() {
			using (GameRun run = BootIntoGame(AiOff)) {
				Element wardrobe = GameObject.Find("item_wardrobe_001").GetComponent<Element>();
				Vector2 start = wardrobe.ElemModel.position;
				TapObject(run, "item_wardrobe_001");
				OpenRing(run);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_4"), run.Tail());
				Assert.True(Main.Instance.pickingContext.IsHoldingObject(), run.Tail());

				run.DropAtQuarter(3, 3);
				Assert.False(Main.Instance.pickingContext.IsHoldingObject());
				Assert.Equal(start, wardrobe.ElemModel.position);

				TapObject(run, "item_wardrobe_001");
				OpenRing(run);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_4"), run.Tail());
				run.DropAtQuarter(8, 2);
				Assert.False(Main.Instance.pickingContext.IsHoldingObject());
				Vector2 moved = wardrobe.ElemModel.position;
				Assert.NotEqual(start, moved);
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_PUTONFLOOR, a => (uint)a["instid"] == wardrobe.ElemModel.id && (int)a["qx"] == (int)moved.x && (int)a["qy"] == (int)moved.y), 1200), run.Tail());

				// rotate turns it one orientation a press, the ring staying open; closing the ring puts it down turned
				TapObject(run, "item_wardrobe_001");
				OpenRing(run);
				string[] turns = new string[3];
				turns[0] = wardrobe.Orientation;
				for (int i = 1; i < turns.Length; i++) {
					Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_5"), run.Tail());
					run.Wait(5);
					turns[i] = wardrobe.Orientation;
					Assert.NotEqual(turns[i - 1], turns[i]);
					Assert.True(Cursor.Instance.IsCircleShow);
				}
				Assert.True(Array.IndexOf(Const.ORIENTATION_STATES, turns[2]) >= 0, turns[2]);
				CloseRing(run);
				Assert.True(run.RunUntil(() => !Cursor.Instance.IsCircleShow, 30), run.Tail());
				Assert.Equal(turns[2], wardrobe.Orientation);
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_PUTONFLOOR, a => (uint)a["instid"] == wardrobe.ElemModel.id && (int)a["orient"] == Array.IndexOf(Const.ORIENTATION_STATES, turns[2])), 1200), run.Tail());
			}
		}

		// A tap in the middle of the open ring (its circle) closes it.
		static void CloseRing(GameRun run) {
			Collider circle = GameObject.Find("layer_circle").GetComponentInChildren<Collider>();
			Vector3 screen = GUIManager.Instance.GUICamera.WorldToScreenPoint(circle.bounds.center);
			run.Tap(screen.x, screen.y);
		}

		// An item that arrives with no place opens popup_item_outofroom; Place (btn_use) hands it to the
		// player, who drops it in the room.
		[Fact]
		public void ItemWithNoPlaceIsPlacedFromItsPopup() {
			using (GameRun run = BootIntoGame(p => p.UnplacedItems.Add(161), "popup_item_created")) {
				Assert.True(run.Press("popup_item_created", "btn_use"), run.Tail());
				Assert.True(run.RunUntil(() => Main.Instance.pickingContext.IsHoldingObject(), 60), run.Tail());
				run.DropAtQuarter(7, 2);
				Assert.False(Main.Instance.pickingContext.IsHoldingObject());
				Element chair = GameObject.Find("item_chair_001").GetComponent<Element>();
				Assert.False(chair.ElemModel.undefinedLocation);
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_PUTONFLOOR, a => (uint)a["instid"] == chair.ElemModel.id), 1200), run.Tail());
				run.Wait(30);
				Assert.NotEqual("popup_item_created", PopupManager.instance.CurrentPopupType);
			}
		}

		// A tap on a free floor tile makes the character walk there (GotoCommand along the path); dragging the
		// character and dropping it on the bed makes it use the bed (it sleeps there). The AI is off (IADISABLE) so
		// nothing else moves the character.
		[Fact]
		public void TapOnFloorTileWalksCharacterThere() {
			using (GameRun run = BootIntoGame(p => p.StateBits |= 1 << (int)PMState.TYPE.IADISABLE)) {
				Character character = Main.Instance.myPerfectMan;
				Assert.NotEqual(new Vector2(8, 2), character.position);
				run.DropAtQuarter(8, 2);
				Assert.True(run.RunUntil(() => character.position == new Vector2(8, 2), 1500), "at " + character.position + ", " + run.Tail());

				Element bed = GameObject.Find("item_bed_001").GetComponent<Element>();
				DragCharacterTo(run, bed.GetComponentInChildren<Collider>().bounds.center);
				ActivityController activities = character.activityController;
				Assert.True(run.RunUntil(() => activities.isActivityRunning && activities.currentActivityId == 3 && activities.currentActivity.elemForInteraction == bed, 600), "activity " + activities.currentActivityId + ", at " + character.position + ", " + run.Tail());
			}
		}

		// A finger presses on the character (its picture in the room), holds it until it is grabbed, moves it over
		// a world point and lets it go there.
		static void DragCharacterTo(GameRun run, Vector3 world) {
			run.Wait(30);
			Collider picture = Main.Instance.myPerfectMan.GetComponentsInChildren<Collider>().First(c => c.gameObject.layer == 13);
			Vector3 start = Camera.main.WorldToScreenPoint(picture.bounds.center), end = Camera.main.WorldToScreenPoint(world);
			Vector2 from = new Vector2(start.x, start.y), to = new Vector2(end.x, end.y);
			EngineHost.SetMouse(from, false);
			run.Wait(4);
			EngineHost.SetMouse(from, true);
			Assert.True(run.RunUntil(() => Main.Instance.pickingContext.IsHoldingObject(), 60), "picking " + Main.Instance.pickingContext.currentStateID + ", " + run.Tail());
			for (int i = 1; i <= 10; i++) {
				EngineHost.SetMouse(from + (to - from) * (i / 10f), true);
				run.Wait(3);
			}
			run.Wait(10);
			EngineHost.SetMouse(to, false);
			run.Wait(2);
			Assert.False(Main.Instance.pickingContext.IsHoldingObject());
		}

		// A drag on the room pans the camera; the wheel zooms one step a notch, no further than the limits.
		[Fact]
		public void DragPansCameraAndWheelZoomsWithinLimits() {
			using (GameRun run = BootIntoGame()) {
				run.Wait(60);
				Camera camera = Camera.main;
				Vector3 before = camera.transform.position;
				Vector2 from = new Vector2(480, 400), to = new Vector2(300, 300);
				run.Drag(from, to, 40);
				run.Wait(30);
				Assert.True(Vector3.Distance(before, camera.transform.position) > 50f, "camera " + before + " -> " + camera.transform.position);

				float[] zooms = Const.ZOOM_TAB;
				Assert.Equal(zooms[1], camera.orthographicSize);
				run.Player.Wheel(1);
				Assert.Equal(zooms[2], camera.orthographicSize);
				run.Player.Wheel(1);
				Assert.Equal(zooms[2], camera.orthographicSize);
				run.Player.Wheel(-3);
				Assert.Equal(zooms[0], camera.orthographicSize);
			}
		}

		// The wardrobe (a T-shirt and a sweater in it) opens from the ring; the T-shirt tried and sold there
		// leaves the wardrobe, pays its price and reaches the server; trying the sweater and Wear dresses the
		// character through the get-dressed activity, whose consequence reaches the server.
		[Fact]
		public void WardrobeWearDressesCharacter() {
			using (GameRun run = BootIntoGame(p => { p.StateBits |= 1 << (int)PMState.TYPE.IADISABLE; p.UnplacedItems.Add(226); p.UnplacedItems.Add(227); })) {
				PlayerModel player = Main.Instance.Player;
				ElementModel tshirt = player.ElemsWardrobe.Find(e => e.itemModel.id == 226);
				ElementModel sweater = player.ElemsWardrobe.Find(e => e.itemModel.id == 227);
				Assert.NotNull(tshirt);
				Assert.NotNull(sweater);
				Assert.DoesNotContain(sweater.id, player.currentClothesSets.Values);
				TapObject(run, "item_wardrobe_001");
				OpenRing(run);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_1"), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_wardrobe"), 300), run.Tail());
				run.Wait(10);
				PopupBase wardrobe = PopupManager.instance.currentPopup;
				int money = player.Money;
				run.Tap(wardrobe.GetComponentsInChildren<GUIButton>().First(b => b.GetParam() == tshirt));
				Assert.True(run.Press("popup_wardrobe", "btn_sell"), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_gen"), 120), run.Tail());
				Assert.True(run.Press("popup_gen", "btn_yes"), run.Tail());
				Assert.True(run.RunUntil(() => !player.ElemsWardrobe.Contains(tshirt), 60), run.Tail());
				Assert.True(run.RunUntil(() => player.Money == money + tshirt.GetSellPrice(), 600), "money " + money + " -> " + player.Money + ", " + run.Tail());
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_SELLITEM, a => (uint)a["instid"] == tshirt.id), 1200), run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.currentPopup == wardrobe, 120), run.Tail());
				Assert.DoesNotContain(wardrobe.GetComponentsInChildren<GUIButton>(), b => b.GetParam() == tshirt);
				GUIButton item = wardrobe.GetComponentsInChildren<GUIButton>().FirstOrDefault(b => b.GetParam() == sweater);
				Assert.True(item != null, run.Tail());
				run.Tap(item);
				Assert.Contains(sweater.id, Main.Instance.myPerfectMan.TempPlayerInfo.currentClothesSets.Values);
				Assert.True(run.Press("popup_wardrobe", "btn_wear"), run.Tail());
				Assert.True(run.RunUntil(() => player.currentClothesSets.ContainsValue(sweater.id), 1500), run.Tail());
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_DRESS_ACTIVITY) || Logged(run, WSConst.ActionType.TYPE_ACTIVITY_CONSEQUENCE_DRESS), 1500), run.Tail());
			}
		}

		// The TV's activity chosen on the ring (its only activity, watch TV) becomes the character's command: it
		// goes to the TV and watches it, and the TV plays its screen_on state (Anim_150).
		// A computer desk (bought in the furniture shop, living room desks, and put in the room) has two activities:
		// its ring opens popup_actions_list with both; Draw there, which makes a product, opens popup_product_list
		// with the two drawings; the chosen one becomes the command: the character draws it at the desk.
		[Fact]
		public void RingActivityMakesCharacterUseObject() {
			using (GameRun run = BootIntoGame(AiOff)) {
				Assert.True(GameRun.OpenFromMall(run, "btn_furnitures", "popup_furnitures_shop"), run.Tail());
				Assert.True(run.Press("popup_furnitures_shop", "btn_livingroom_desk"), run.Tail());
				Assert.True(run.TapItem(163), run.Tail());
				run.DropAtQuarter(8, 2);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_accept"), run.Tail());
				Element desk = GameObject.Find("item_desk_001").GetComponent<Element>();
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_BUYITEM, a => (uint)a["metaid"] == 163), 1200), run.Tail());

				EditableObject tv = GameObject.Find("item_tv_001").GetComponent<EditableObject>();
				TapObject(run, "item_tv_001");
				OpenRing(run);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_1"), run.Tail());
				ActivityController activities = Main.Instance.myPerfectMan.activityController;
				Assert.True(run.RunUntil(() => activities.isActivityRunning && activities.currentActivityId == 40 && activities.currentActivity.elemForInteraction == tv, 1500), "activity " + activities.currentActivityId + ", " + run.Tail());
				Assert.True(run.RunUntil(() => tv.InnerStateName == "screen_on", 600), run.Tail());

				TapObject(run, "item_desk_001", true);
				OpenRing(run);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_1"), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_actions_list"), 300), run.Tail());
				Assert.Equal(2, ShownItemButtons());
				Assert.True(run.Press("popup_actions_list", "btn_item_1"), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_product_list"), 300), run.Tail());
				Assert.Equal(2, ShownItemButtons());
				Assert.True(run.Press("popup_product_list", "btn_item_2"), run.Tail());
				Assert.True(run.RunUntil(() => activities.isActivityRunning && activities.currentActivityId == 31 && activities.currentActivity.elemForInteraction == desk, 1500), "activity " + activities.currentActivityId + ", " + run.Tail());
				Assert.Equal(175u, activities.currentActivity.productID);
			}
		}

		// The item buttons shown in the open list popup.
		static int ShownItemButtons() {
			return PopupManager.instance.currentPopup.GetComponentsInChildren<GUIButton>().Count(b => b.buttonName.StartsWith("btn_item_"));
		}

		// Busy: a sick character is first sick on the floor, which can't be interrupted; the TV's activity
		// chosen on its ring then is not taken: the character shows the "no" bubble and goes on being sick.
		[Fact]
		public void BusyCharacterSaysNoToACommand() {
			using (GameRun run = BootIntoGame(p => { AiOff(p); p.StateBits |= 1 << (int)PMState.TYPE.SICK; })) {
				Character character = Main.Instance.myPerfectMan;
				ActivityController activities = character.activityController;
				Assert.True(run.RunUntil(() => activities.isActivityRunning && !character.aiController.isAbortEnabled, 60), "activity " + activities.currentActivityId + ", " + run.Tail());
				uint sick = activities.currentActivityId;
				Vector3 screen = Camera.main.WorldToScreenPoint(GameObject.Find("item_tv_001").GetComponentInChildren<Collider>().bounds.center);
				EngineHost.SetMouse(new Vector2(screen.x, screen.y), false);
				run.Wait(4);
				run.Tap(screen.x, screen.y);
				Assert.True(run.RunUntil(() => Cursor.Instance.IsCircleShow, 30), run.Tail());
				Assert.True(run.WaitCameraStill(120), run.Tail());   // it glides to bring the ring on screen
				Assert.False(character.aiController.isAbortEnabled, "no longer busy: the test came too late");
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_1"), run.Tail());
				Assert.True(run.RunUntil(() => character.fx.GetEmoticonPlaying() == CharacterFX.EMOTICON.NO, 10), "emoticon " + character.fx.GetEmoticonPlaying() + ", " + run.Tail());
				Assert.Equal(sick, activities.currentActivityId);
			}
		}

		// Food that arrives with no place goes into the fridge from its popup (logged as put in the
		// stocker), except that with no energy left an energy food is eaten instead of stored (energy up, logged
		// as eaten); a harmless mistake: once the fridge (10 places) is full, storing one more asks to clean it
		// (popup_gen) and stores nothing.
		[Fact]
		public void FoodIsStoredInFridgeUntilFull() {
			using (GameRun run = BootIntoGame(p => { AiOff(p); p.Gauges = new[] { 100, 0, 100, 0, 100 }; p.UnplacedItems.Add(204); for (int i = 0; i < 11; i++) p.UnplacedItems.Add(200); }, "popup_item_created")) {
				PlayerModel player = Main.Instance.Player;
				uint capacity = (Main.Instance.grid.Fridge as ContainerObject).capacity;
				Assert.Equal(10u, capacity);
				Assert.Equal(0, player.GetGauge(GDConst.GAUGES.ENERGY));
				Assert.True(run.Press("popup_item_created", "btn_fridge"), run.Tail());
				Assert.Empty(player.FridgeElemModelList);
				Assert.True(player.GetGauge(GDConst.GAUGES.ENERGY) > 0, "energy " + player.GetGauge(GDConst.GAUGES.ENERGY));
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_EATFOOD), 1200), run.Tail());
				Assert.False(Logged(run, WSConst.ActionType.TYPE_PUTINSTOCKER));
				for (int stored = 1; stored <= capacity; stored++) {
					Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_item_created"), 300), run.Tail());
					Assert.True(run.Press("popup_item_created", "btn_fridge"), run.Tail());
					Assert.Equal(stored, player.FridgeElemModelList.Count);
				}
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_PUTINSTOCKER), 1200), run.Tail());

				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_item_created"), 300), run.Tail());
				Assert.True(run.Press("popup_item_created", "btn_fridge"), run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_gen", 60), run.Tail());
				Assert.Equal((int)capacity, player.FridgeElemModelList.Count);

				// Confirmed, the fridge opens in cleaning mode (no Use nor Eat there); a burger sold from it makes
				// room, and closed, the waiting burger goes in.
				ContainerObject fridge = Main.Instance.grid.Fridge as ContainerObject;
				Assert.True(run.RunUntil(() => PopupManager.instance.currentPopup.isInitialized(), 60), run.Tail());
				Assert.True(run.Press("popup_gen", "btn_yes"), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_fridge"), 300), run.Tail());
				Assert.True(fridge.isCleaningMod);
				run.Wait(10);
				ElementModel first = player.FridgeElemModelList[0];
				run.Tap(ContainerButton(first));
				run.Press("popup_fridge", "btn_eat");
				run.Wait(5);
				Assert.Equal("popup_fridge", PopupManager.instance.CurrentPopupType);
				Assert.Contains(first, player.FridgeElemModelList);
				Assert.True(run.Press("popup_fridge", "btn_sell"), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_gen"), 120), run.Tail());
				Assert.True(run.Press("popup_gen", "btn_yes"), run.Tail());
				Assert.True(run.RunUntil(() => !player.FridgeElemModelList.Contains(first), 60), run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_fridge", 120), run.Tail());
				Assert.True(run.Press("popup_fridge", "btn_close"), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_item_created"), 300), run.Tail());
				Assert.False(fridge.isCleaningMod);
				Assert.True(run.Press("popup_item_created", "btn_fridge"), run.Tail());
				Assert.Equal((int)capacity, player.FridgeElemModelList.Count);
				Assert.DoesNotContain(first, player.FridgeElemModelList);
			}
		}

		// The open container popup's button of a stored element, if it shows one.
		static GUIButton ContainerButton(ElementModel stored) {
			return PopupManager.instance.currentPopup.GetComponentsInChildren<GUIButton>().FirstOrDefault(b => b.GetParam() == stored && b.gameObject.activeInHierarchy);
		}

		// The fridge opens from the ring (popup_fridge) with its fast food (a burger, a sandwich); selling the
		// burger there takes it out of the fridge, pays its price and reaches the server; trashing the sandwich (not
		// sellable) takes it out and pays nothing; the next category shows the light food (the salad), the one
		// after the energy food (the energy drink), which Eat makes the character eat: hunger goes down (its
		// gauge up), the drink leaves the fridge and the meal reaches the server.
		[Fact]
		public void FridgeSellsStoredFood() {
			using (GameRun run = BootIntoGame(p => { AiOff(p); p.Gauges = new[] { 80, 0, 100, 10, 20 }; foreach (int food in new[] { 200, 206, 202, 204 }) p.UnplacedItems.Add(food); }, "popup_item_created")) {
				PlayerModel player = Main.Instance.Player;
				for (int stored = 1; stored <= 4; stored++) {
					Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_item_created"), 300), run.Tail());
					Assert.True(run.Press("popup_item_created", "btn_fridge"), run.Tail());
					Assert.Equal(stored, player.FridgeElemModelList.Count);
				}
				Func<uint, ElementModel> stock = id => player.FridgeElemModelList.Single(e => e.itemModel.id == id);
				ElementModel burger = stock(200), sandwich = stock(206), salad = stock(202), drink = stock(204);
				run.Wait(30);
				int money = player.Money;
				TapObject(run, "item_fridge_001", true);
				OpenRing(run);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_1"), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_fridge"), 300), run.Tail());
				run.Wait(10);
				GUIButton item = PopupManager.instance.currentPopup.GetComponentsInChildren<GUIButton>().FirstOrDefault(b => b.GetParam() == burger);
				Assert.True(item != null, run.Tail());
				run.Tap(item);
				Assert.True(run.Press("popup_fridge", "btn_sell"), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_gen"), 120), run.Tail());
				Assert.True(run.Press("popup_gen", "btn_yes"), run.Tail());
				Assert.True(run.RunUntil(() => !player.FridgeElemModelList.Contains(burger), 60), run.Tail());
				Assert.True(run.RunUntil(() => player.Money == money + burger.GetSellPrice(), 600), "money " + money + " -> " + player.Money + ", " + run.Tail());
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_SELLITEM, a => (uint)a["instid"] == burger.id), 1200), run.Tail());

				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_fridge" && ContainerButton(sandwich) != null, 120), run.Tail());
				run.Tap(ContainerButton(sandwich));
				Assert.True(run.Press("popup_fridge", "btn_trash"), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_gen"), 120), run.Tail());
				money = player.Money;
				Assert.True(run.Press("popup_gen", "btn_yes"), run.Tail());
				Assert.True(run.RunUntil(() => !player.FridgeElemModelList.Contains(sandwich), 60), run.Tail());
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_TRASHITEM, a => (uint)a["instid"] == sandwich.id), 1200), run.Tail());
				Assert.Equal(money, player.Money);

				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_fridge", 120), run.Tail());
				Assert.Null(ContainerButton(salad));
				Assert.True(run.Press("popup_fridge", "btn_next"), run.Tail());
				Assert.True(run.RunUntil(() => ContainerButton(salad) != null, 30), run.Tail());
				Assert.Null(ContainerButton(drink));
				Assert.True(run.Press("popup_fridge", "btn_next"), run.Tail());
				Assert.True(run.RunUntil(() => ContainerButton(drink) != null, 30), run.Tail());
				Assert.Null(ContainerButton(salad));

				int hunger = player.GetGauge(GDConst.GAUGES.HUNGER);
				run.Tap(ContainerButton(drink));
				Assert.True(run.Press("popup_fridge", "btn_eat"), run.Tail());
				Assert.True(run.RunUntil(() => !player.FridgeElemModelList.Contains(drink), 60), run.Tail());
				Assert.True(player.GetGauge(GDConst.GAUGES.HUNGER) > hunger, "hunger gauge " + hunger + " -> " + player.GetGauge(GDConst.GAUGES.HUNGER));
				Assert.Contains(salad, player.FridgeElemModelList);
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_EATFOOD, a => (uint)a["instid"] == drink.id), 1200), run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType != "popup_fridge", 120), run.Tail());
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

		// Buying a fridge while one is placed asks to upgrade it (the confirmation ring over the placed one):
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
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_gen"), 120), run.Tail());
				Assert.True(run.Press("popup_gen", "btn_no"), run.Tail());
				Assert.True(run.RunUntil(() => Main.Instance.grid.Fridge != null && Main.Instance.grid.Fridge.itemModel.id == 121, 120), "fridge " + (Main.Instance.grid.Fridge == null ? "none" : Main.Instance.grid.Fridge.itemModel.id.ToString()) + ", popup " + PopupManager.instance.CurrentPopupType + ", " + run.Tail());
				Assert.Null(GameObject.Find("item_fridge_001"));
				Assert.True(Main.Instance.Player.Money >= money, "money " + money + " -> " + Main.Instance.Player.Money);
				Assert.Single(GameRun.Actions(run.Server, WSConst.ActionType.TYPE_UPGRADEITEM));
			}
		}

		// With a cellar placed (it arrives with no place and is put in the room), "store" on the ring of the
		// bed takes the bed out of the room into the cellar, logged as put in the stocker; the cellar's popup
		// browses it by category and Use puts it back in the room. With a table placed too (it arrives with no place),
		// a burger from the fridge is set on the table and "fridge" on its ring puts it back into the fridge.
		[Fact]
		public void RingStorePutsObjectInCellar() {
			using (GameRun run = BootIntoGame(p => { p.StateBits |= 1 << (int)PMState.TYPE.IADISABLE; p.UnplacedItems.Add(130); p.UnplacedItems.Add(162); p.UnplacedItems.Add(200); }, "popup_item_created")) {
				// the cellar's and a table's popups: Place; the burger's: into the fridge; then each placed in the room
				Assert.True(run.Press("popup_item_created", "btn_use"), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_item_created"), 300), run.Tail());
				Assert.True(run.Press("popup_item_created", "btn_use"), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_item_created"), 300), run.Tail());
				Assert.True(run.Press("popup_item_created", "btn_fridge"), run.Tail());
				ElementModel burger = Main.Instance.Player.FridgeElemModelList.Single(e => e.itemModel.id == 200);
				Assert.True(run.RunUntil(() => Main.Instance.pickingContext.IsHoldingObject(), 300), run.Tail());
				run.DropAtQuarter(8, 2);
				Assert.True(run.RunUntil(() => Main.Instance.grid.Cave != null, 60), run.Tail());
				Assert.True(run.RunUntil(() => Main.Instance.pickingContext.IsHoldingObject(), 300), run.Tail());
				run.DropAtQuarter(5, 7);
				StandardObject table = GameObject.Find("item_table_001").GetComponent<StandardObject>();
				Assert.True(run.RunUntil(() => !table.ElemModel.undefinedLocation && !PopupManager.instance.IsPopupShown, 300), run.Tail());
				Assert.True(table.CanSupport);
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

				// The cellar opens from its ring (popup_cave) with the bed; the kitchen category hides it, the
				// bedroom one shows it; Use takes it out of the cellar into the player's hands, and it is put in the
				// room again (a free place, away from the character).
				TapObject(run, "item_cave_001");
				OpenRing(run);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_1"), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_cave"), 300), run.Tail());
				run.Wait(10);
				Assert.True(ContainerButton(bedModel) != null, run.Tail());
				Assert.True(run.Press("popup_cave", "btn_kitchen"), run.Tail());
				Assert.True(run.RunUntil(() => ContainerButton(bedModel) == null, 30), run.Tail());
				Assert.True(run.Press("popup_cave", "btn_bedroom"), run.Tail());
				Assert.True(run.RunUntil(() => ContainerButton(bedModel) != null, 30), run.Tail());
				run.Tap(ContainerButton(bedModel));
				Assert.True(run.Press("popup_cave", "btn_use"), run.Tail());
				DropHeld(run, new Vector2(6, 7), 9, 9);
				Assert.True(!Main.Instance.pickingContext.IsHoldingObject(), "bed at " + bedModel.position + ", " + run.Tail());
				Assert.Equal(new Vector2(9, 9), bedModel.position);
				Assert.DoesNotContain(bedModel, Main.Instance.Player.FurnituresCave);
				Assert.NotNull(GameObject.Find("item_bed_001"));
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_PUTONFLOOR, a => (uint)a["instid"] == bedModel.id), 1200), run.Tail());

				// Food: the burger taken out of the fridge (Eat on a food that gives no energy puts it in the
				// player's hands) is set on the table (logged as put on the support); "fridge" on its ring puts it
				// back into the fridge, logged as put in the stocker.
				TapObject(run, "item_fridge_001", true);
				OpenRing(run);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_1"), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.IsOpen("popup_fridge"), 300), run.Tail());
				run.Wait(10);
				Assert.True(ContainerButton(burger) != null, run.Tail());
				run.Tap(ContainerButton(burger));
				Assert.True(run.Press("popup_fridge", "btn_eat"), run.Tail());
				DropHeld(run, new Vector2(7, 9), 5, 7);
				Assert.True(!Main.Instance.pickingContext.IsHoldingObject(), "burger at " + burger.position + ", " + run.Tail());
				Assert.Same(table, burger.objectThisIsOn);
				Assert.DoesNotContain(burger, Main.Instance.Player.FridgeElemModelList);
				Assert.True(run.RunUntil(() => Logged(run, WSConst.ActionType.TYPE_PUTONSUPPORT, a => (uint)a["instid"] == burger.id && (uint)a["support_id"] == table.ElemModel.id), 1200), run.Tail());
				Func<int> burgerStocked = () => GameRun.Actions(run.Server, WSConst.ActionType.TYPE_PUTINSTOCKER).Count(a => (uint)a["instid"] == burger.id && (uint)a["stocker_id"] == Main.Instance.grid.Fridge.id);
				int stocked = burgerStocked();
				TapObject(run, "item_food_burger_001");
				OpenRing(run);
				Assert.Same(burger.element, Cursor.Instance.elemSelected);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_9"), run.Tail());
				Assert.True(run.RunUntil(() => Main.Instance.Player.FridgeElemModelList.Contains(burger) && GameObject.Find("item_food_burger_001") == null, 60), run.Tail());
				Assert.Empty(table.ElemModel.listObjectOnThisObject);
				Assert.True(run.RunUntil(() => burgerStocked() > stocked, 1200), run.Tail());
			}
		}
	}
}
