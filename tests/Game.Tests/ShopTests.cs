// Shops: from the start, with a player whose character exists (the first run skipped), the HUD
// mall button, the shops it opens, buying, selling, the men in grey and building, through the game's own code.
using System;
using System.IO;
using System.Linq;
using MelviFen.Unity;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests {
	public class ShopTests {
		/// <summary>Boots to the loaded room of an existing character with the given money and love (today's reward
		/// taken already, so the start adds none).</summary>
		static GameRun Boot(int money = 5000, int love = 20, GameServer.Server server = null, string home = null, Action<GameServer.ServerPlayer> setup = null) {
			GameRun run = new GameRun(home, server == null ? null : server.BaseUrl);
			(server ?? run.Server).NewAccountSetup = p => {
				p.Name = "Shopper";
				p.StateBits = GameServer.ServerPlayer.STATE_INITIALIZED;
				p.Money = money;
				p.Love = love;
				p.DailyRewardTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				if (setup != null) setup(p);
			};
			Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_playconnect" || MallButton() != null, 900), run.Tail());
			if (MallButton() == null) Assert.True(run.Press("POPUP_MOBILE_PLAY_CONNECT", "btn_jouer"), run.Tail());
			Assert.True(run.RunUntil(() => Main.Instance != null && Main.Instance.Player != null && Main.Instance.myPerfectMan != null
				&& MallButton() != null, 4000), run.Tail());
			// The start's own popups (welcome back...) come and are let go.
			run.Wait(200);
			Assert.True(run.ClosePopups(), run.Tail());
			return run;
		}

		static GUIButton MallButton() {
			return GameRun.Button(GUIManager.GUI_ELEM_TYPE.FOOTER_HUD, "btn_mall");
		}

		static int Placed(uint itemId) {
			return Main.Instance.listRooms.Sum(r => r.listElements.Count(e => e != null && e.itemModel.id == itemId));
		}

		/// <summary>From the mall, a furniture of the living room's first tab dropped in the room: the confirmation
		/// ring shows.</summary>
		static void DragFromShop(GameRun run, uint itemId) {
			Assert.True(OpenFromMall(run, "btn_furnitures", "popup_furnitures_shop"), run.Tail());
			Assert.True(run.TapItem(itemId), run.Tail());
			Assert.False(PopupManager.instance.IsPopupShown, run.Tail());
			Assert.True(run.DropInRoom(), run.Tail());
		}

		// The mall opens the circle shop, each entry its shop.
		[Fact]
		public void MallOpensEachShop() {
			using (GameRun run = Boot()) {
				foreach (var shop in new[] { new[] { "btn_furnitures", "popup_furnitures_shop" }, new[] { "btn_feeding", "popup_feeding" },
					new[] { "btn_clothes", "popup_buy_wardrobe" }, new[] { "btn_hairstyle", "popup_buy_hair" },
					new[] { "btn_surgery", "popup_buy_surgery" }, new[] { "btn_build", "popup_build_shop" } }) {
					Assert.True(OpenFromMall(run, shop[0], shop[1]), shop[1] + " " + run.Tail());
					Assert.True(run.Press(shop[1], "btn_close"), run.Tail());
					Assert.True(run.RunUntil(() => !PopupManager.instance.IsPopupShown, 100), run.Tail());
				}
				// The footer of a shop links to the others.
				Assert.True(OpenFromMall(run, "btn_feeding", "popup_feeding"), run.Tail());
				Assert.True(run.Press("popup_feeding", "btn_clothes"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_buy_wardrobe"), 300), run.Tail());
				Assert.Equal(1, PopupManager.instance.PopupRoot.GetComponentsInChildren<PopupBase>().Count(p => !p.isClosing()));
				Assert.True(run.Press("popup_buy_wardrobe", "btn_close"), run.Tail());
				Assert.True(run.RunUntil(() => !PopupManager.instance.IsPopupShown, 100), run.Tail());
			}
		}

		// A sofa (450) bought with 1000 and put in the room; the same refused at the confirmation; a TV (600) with
		// the 550 left: no money, nothing bought.
		[Fact]
		public void BuyFurniture() {
			using (GameRun run = Boot(1000)) {
				int sofas = Placed(160), tvs = Placed(150);
				DragFromShop(run, 160);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_accept"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_BUYITEM) > 0 && Sent(run, WSConst.ActionType.TYPE_PUTONFLOOR) > 0, 3000), run.Tail());
				Assert.Equal(550, Main.Instance.Player.Money);
				Assert.Equal(sofas + 1, Placed(160));

				DragFromShop(run, 160);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_refuse"), run.Tail());
				run.Wait(5);
				Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType(typeof(Element)).Cast<Element>(), e => e.ElemModel != null && e.ElemModel.yetToBuy);
				Assert.Equal(550, Main.Instance.Player.Money);
				Assert.Equal(sofas + 1, Placed(160));

				// The same from the shop's "all" entry (the arrow back from the first shop): refused, the shop comes back,
				// and its tabs list items again.
				Assert.True(OpenFromMall(run, "btn_furnitures", "popup_furnitures_shop"), run.Tail());
				Assert.True(run.Press("popup_furnitures_shop", "btn_arrow_previous"), run.Tail());
				run.Wait(2);
				Assert.True(run.TapItem(160), run.Tail());
				Assert.True(run.DropInRoom(), run.Tail());
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_refuse"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_furnitures_shop"), 300), run.Tail());
				Assert.True(run.Press("popup_furnitures_shop", "btn_all"), run.Tail());
				Assert.True(run.Press("popup_furnitures_shop", "btn_arrow_next"), run.Tail());
				Assert.True(run.RunUntil(() => ShownPopup().GetComponentsInChildren<GUIButton>().Any(b => b.GetParam() is ItemModel), 30), run.Tail());
				Assert.True(run.TapItem(160), run.Tail());
				Assert.True(run.DropInRoom(), run.Tail());
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_refuse"), run.Tail());
				Assert.Equal(550, Main.Instance.Player.Money);

				Assert.True(OpenFromMall(run, "btn_furnitures", "popup_furnitures_shop"), run.Tail());
				Assert.True(run.Press("popup_furnitures_shop", "btn_livingroom_hightech"), run.Tail());
				run.Wait(2);
				Assert.True(run.TapItem(150), run.Tail());
				Assert.True(run.DropInRoom(), run.Tail());
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_accept"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_no_money"), 300), run.Tail());
				Assert.Equal(550, Main.Instance.Player.Money);
				Assert.Equal(tvs, Placed(150));
				Assert.Equal(1, Sent(run, WSConst.ActionType.TYPE_BUYITEM));
			}
		}

		// A pizza (not stockable) is eaten at once; a burger (stockable) goes to the fridge.
		[Fact]
		public void BuyFood() {
			using (GameRun run = Boot(1000)) {
				int inFridge = Main.Instance.Player.FridgeElemModelList.Count;
				Assert.True(OpenFromMall(run, "btn_feeding", "popup_feeding"), run.Tail());
				Assert.True(run.TapItem(201), run.Tail());
				Assert.True(run.Press("popup_feeding", "btn_buy"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_BUYITEM) > 0 && Sent(run, WSConst.ActionType.TYPE_EATFOOD) > 0, 3000), run.Tail());
				Assert.Equal(1000 - 35, Main.Instance.Player.Money);
				Assert.Equal(inFridge, Main.Instance.Player.FridgeElemModelList.Count);
				Assert.False(PopupManager.instance.IsPopupShown, run.Tail());

				Assert.True(OpenFromMall(run, "btn_feeding", "popup_feeding"), run.Tail());
				Assert.True(run.TapItem(200), run.Tail());
				Assert.True(run.Press("popup_feeding", "btn_buy"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_BUYITEM) > 1, 3000), run.Tail());
				Assert.Equal(1000 - 35 - 20, Main.Instance.Player.Money);
				Assert.Equal(inFridge + 1, Main.Instance.Player.FridgeElemModelList.Count);
				Assert.Contains(Main.Instance.Player.FridgeElemModelList, e => e.itemModel.id == 200);
				Assert.Equal(1, Sent(run, WSConst.ActionType.TYPE_EATFOOD));
			}
		}

		// The character model's PlayAnimation runs going on (read from the engine stand-in's running coroutines).
		static int PlayAnimationRuns() {
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance;
			var running = (System.Collections.IList)typeof(Coroutine).Assembly.GetType("UnityEngine.Coroutines").GetField("s_running", flags).GetValue(null);
			return running.Cast<Coroutine>().Count(c => !(bool)typeof(Coroutine).GetField("m_done", flags).GetValue(c)
				&& typeof(Coroutine).GetField("m_routine", flags).GetValue(c).GetType().Name.Contains("PlayAnimation"));
		}

		// A T-shirt tried on and bought: it is in the wardrobe, the clothes are logged. While the shop holds the game
		// paused, the character's animations played meanwhile do not keep starting one another anew.
		[Fact]
		public void BuyClothes() {
			using (GameRun run = Boot(1000)) {
				Assert.True(OpenFromMall(run, "btn_clothes", "popup_buy_wardrobe"), run.Tail());
				Assert.True(run.TapItem(227), run.Tail());
				Assert.True(run.Press("popup_buy_wardrobe", "btn_buy"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_confirm_buy_sell"), 300), run.Tail());
				Assert.True(run.Press("popup_confirm_buy_sell", "btn_yes_price"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_SETCLOTHES) > 0 && Sent(run, WSConst.ActionType.TYPE_BUYITEM) > 0, 3000), run.Tail());
				Assert.Equal(1000 - 120, Main.Instance.Player.Money);
				Assert.Contains(Main.Instance.Player.ElemsWardrobe, e => e.itemModel.id == 227);
				Assert.True(Main.Instance.isGamePaused);
				run.Wait(100);
				Assert.InRange(PlayAnimationRuns(), 0, 2);
			}
		}

		// A new hair style and a new hair colour at the salon, a new face and then an eye colour alone at the surgeon,
		// applied and paid.
		[Fact]
		public void BuyAppearance() {
			using (GameRun run = Boot(1000)) {
				Assert.True(OpenFromMall(run, "btn_hairstyle", "popup_buy_hair"), run.Tail());
				Assert.True(run.TapItem(651), run.Tail());
				Assert.True(run.Press("popup_buy_hair", "btn_buy"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_confirm_buy_sell"), 300), run.Tail());
				Assert.True(run.Press("popup_confirm_buy_sell", "btn_yes_price"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_SETPHYSICATTR) > 0, 3000), run.Tail());
				Assert.Equal(1000 - 150, Main.Instance.Player.Money);
				Assert.Equal(651u, Main.Instance.Player.currentHairs);
				run.Wait(5);
				Assert.True(run.ClosePopups(), run.Tail());

				// A colour alone is asked with popup_gen and costs the fixed price of a hair colour.
				int colour = Main.Instance.Player.currentHairsColors;
				Assert.True(OpenFromMall(run, "btn_hairstyle", "popup_buy_hair"), run.Tail());
				Assert.True(run.Press("popup_buy_hair", "btn_color"), run.Tail());
				Assert.True(run.Press("popup_buy_hair", "btn_buy"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_gen"), 300), run.Tail());
				Assert.True(run.Press("popup_gen", "btn_yes"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_SETPHYSICATTR) > 1, 3000), run.Tail());
				Assert.Equal(1000 - 150 - GDModel.instance.priceColorHair, Main.Instance.Player.Money);
				Assert.NotEqual(colour, Main.Instance.Player.currentHairsColors);
				run.Wait(5);
				Assert.True(run.ClosePopups(), run.Tail());

				Assert.True(OpenFromMall(run, "btn_surgery", "popup_buy_surgery"), run.Tail());
				Assert.True(run.TapItem(601), run.Tail());
				Assert.True(run.Press("popup_buy_surgery", "btn_buy"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_confirm_buy_sell"), 300), run.Tail());
				Assert.True(run.Press("popup_confirm_buy_sell", "btn_yes_price"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_SETPHYSICATTR) > 2, 3000), run.Tail());
				Assert.Equal(1000 - 150 - GDModel.instance.priceColorHair - 100, Main.Instance.Player.Money);
				run.Wait(5);
				Assert.True(run.ClosePopups(), run.Tail());

				// An eye colour alone, on the eyes tab: a new one (1, blue: its texture is loaded), then back to the first
				// (0, the skin's colour too). Each unlocks the accept button, is asked with popup_gen, paid and applied.
				int paid = 1000 - 150 - GDModel.instance.priceColorHair - 100;
				foreach (int eyeColour in new[] { 1, 0 }) {
					Assert.True(OpenFromMall(run, "btn_surgery", "popup_buy_surgery"), run.Tail());
					Assert.True(run.Press("popup_buy_surgery", "btn_eyes"), run.Tail());
					run.Wait(2);
					int from = run.Log.Count, sent = Sent(run, WSConst.ActionType.TYPE_SETPHYSICATTR);
					Assert.True(run.Press(ShownPopup().GetComponentsInChildren<GUIButton>().First(b => b.buttonName == "btn_color" && (int)b.GetParam() == eyeColour)), run.Tail());
					Assert.True(run.Press("popup_buy_surgery", "btn_buy"), run.Tail());
					Assert.True(run.RunUntil(() => IsOpen("popup_gen"), 300), "eye colour " + eyeColour + " " + run.Tail());
					Assert.True(run.Press("popup_gen", "btn_yes"), run.Tail());
					Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_SETPHYSICATTR) > sent, 3000), run.Tail());
					paid -= GDModel.instance.priceColorEyes;
					Assert.Equal(paid, Main.Instance.Player.Money);
					Assert.Equal(eyeColour, Main.Instance.Player.currentEyesColors);
					Assert.True(eyeColour == 0 || run.LoggedSince(from, "/textures/" + ItemModel.GetItemModel(Main.Instance.Player.currentEyes).nameResources + CharacterConstants.EYES_COLOR_NAME[eyeColour] + "."), run.Tail());
					run.Wait(5);
					Assert.True(run.ClosePopups(), run.Tail());
				}
			}
		}

		// A dirty character (cleanness half way below the dirty threshold) at the hair salon, which shows it again: its
		// dirty hair and beard are blended toward their dirty shape (views: 0.3 and 0.2 wide, the dirty shapes 0.02
		// wider) by the dirty ratio once, not again on the models they come from; its head shows its own skin.
		[Fact]
		public void DirtyCharacterAtTheSalon() {
			using (GameRun run = Boot(1000, setup: p => p.Gauges = new[] { 100, 0, 10, 100, 100 })) {
				Assert.True(OpenFromMall(run, "btn_hairstyle", "popup_buy_hair"), run.Tail());
				run.Wait(100);
				Character3D model = Main.Instance.myPerfectMan.ModelCharac;
				float dirty = GDModel.instance.dirtyHairBeard_cleanGaugeValue;
				float ratio = (dirty - Main.Instance.Player.GetGauge(GDConst.GAUGES.CLEANNESS)) / dirty;
				Func<string, float> width = mesh => model.GetComponentsInChildren<MeshFilter>().Single(f => f.name == mesh).sharedMesh.bounds.size.x;
				Assert.Equal(0.3 + 0.02 * ratio, width("MPM_MESH_hair_dirty"), 3);
				Assert.Equal(0.2 + 0.02 * ratio, width("MPM_MESH_beard_dirty"), 3);
				Renderer head = model.GetComponentsInChildren<Renderer>().Single(r => r.name == "MPM_MESH_head");
				Assert.Same(model.SkinHead, head.materials[0].GetTexture("_MainTex"));
			}
		}

		// The shops refuse what the money does not cover: the food, clothes and hair salon show popup_no_money and
		// nothing is bought or changed.
		[Fact]
		public void NotEnoughMoney() {
			using (GameRun run = Boot(30)) {
				uint hair = Main.Instance.Player.currentHairs;
				Assert.True(OpenFromMall(run, "btn_feeding", "popup_feeding"), run.Tail());
				Assert.True(run.TapItem(201), run.Tail());
				Assert.True(run.Press("popup_feeding", "btn_buy"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_no_money"), 300), run.Tail());
				Assert.True(run.ClosePopups(), run.Tail());

				Assert.True(OpenFromMall(run, "btn_clothes", "popup_buy_wardrobe"), run.Tail());
				Assert.True(run.TapItem(227), run.Tail());
				Assert.True(run.Press("popup_buy_wardrobe", "btn_buy"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_no_money"), 300), run.Tail());
				Assert.True(run.ClosePopups(), run.Tail());

				Assert.True(OpenFromMall(run, "btn_hairstyle", "popup_buy_hair"), run.Tail());
				Assert.True(run.TapItem(651), run.Tail());
				Assert.True(run.Press("popup_buy_hair", "btn_buy"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_confirm_buy_sell"), 300), run.Tail());
				Assert.True(run.Press("popup_confirm_buy_sell", "btn_yes_price"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_no_money"), 300), run.Tail());
				Assert.True(run.ClosePopups(), run.Tail());

				run.Wait(300);
				Assert.Equal(30, Main.Instance.Player.Money);
				Assert.Equal(hair, Main.Instance.Player.currentHairs);
				Assert.Equal(0, Sent(run, WSConst.ActionType.TYPE_BUYITEM));
				Assert.Equal(0, Sent(run, WSConst.ActionType.TYPE_SETPHYSICATTR));
				Assert.DoesNotContain(Main.Instance.Player.ElemsWardrobe, e => e.itemModel.id == 227);
			}
		}

		// The sofa bought is sold from its ring: its sell price comes back, the sale is logged.
		[Fact]
		public void SellPlacedObject() {
			using (GameRun run = Boot(1000)) {
				DragFromShop(run, 160);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_accept"), run.Tail());
				Assert.True(run.RunUntil(() => Placed(160) > 0 && Main.Instance.Player.Money == 550, 300), run.Tail());
				Element sofa = Main.Instance.listRooms.SelectMany(r => r.listElements).First(e => e != null && e.itemModel.id == 160);
				// The character goes to try the new sofa first; the ring opens on it once it is free.
				for (int i = 0; i < 20 && GameRun.Button(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, "mc_fct_6") == null; i++) {
					Assert.True(run.Tap(sofa.name), run.Tail());
					run.RunUntil(() => GameRun.Button(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, "mc_fct_6") != null, 60);
				}
				Assert.NotNull(GameRun.Button(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, "mc_fct_6"));
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_6"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_confirm_buy_sell"), 300), run.Tail());
				Assert.True(run.Press("popup_confirm_buy_sell", "btn_yes_price"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_SELLITEM) > 0, 3000), run.Tail());
				Assert.True(run.RunUntil(() => Main.Instance.Player.Money == 550 + 225, 600), run.Tail());
				Assert.Equal(0, Placed(160));
			}
		}

		// A keepsake with no resale value (Garden gnome, trashable, not sellable) bought at the decoration shop and
		// put in the room: its ring offers trash, not sell: trashed, it is gone, no money comes back, the trash is logged.
		[Fact]
		public void TrashPlacedObject() {
			using (GameRun run = Boot(1000, setup: p => p.StateBits |= 1 << (int)PMState.TYPE.IADISABLE)) {
				Assert.True(OpenFromMall(run, "btn_furnitures", "popup_furnitures_shop"), run.Tail());
				// living room, hobby, then decoration
				Assert.True(run.Press("popup_furnitures_shop", "btn_arrow_next"), run.Tail());
				Assert.True(run.Press("popup_furnitures_shop", "btn_arrow_next"), run.Tail());
				Assert.True(run.Press("popup_furnitures_shop", "btn_decoration_various"), run.Tail());
				run.Wait(2);
				Assert.True(run.TapItem(173), run.Tail());
				run.DropAtQuarter(7, 2);
				Assert.True(run.RunUntil(() => Button(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, "mc_fct_accept") != null, 30), run.Tail());
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_accept"), run.Tail());
				Assert.True(run.RunUntil(() => Placed(173) == 1 && Sent(run, WSConst.ActionType.TYPE_PUTONFLOOR) > 0, 1200), run.Tail());
				int money = Main.Instance.Player.Money;
				Assert.Equal(1000 - 50, money);
				Element gnome = Main.Instance.listRooms.SelectMany(r => r.listElements).First(e => e != null && e.itemModel.id == 173);

				// The character runs to admire the new gnome and stands over it; once it is done (a tap while it admires is
				// dropped), a tap on the floor sends it away.
				Assert.True(run.RunUntil(() => Main.Instance.myPerfectMan.activityController.currentActivity == null, 1500), run.Tail());
				run.DropAtQuarter(5, 7);
				Assert.True(run.RunUntil(() => Main.Instance.myPerfectMan.position == new Vector2(5, 7), 1500), run.Tail());
				Assert.True(run.Tap(gnome.name), run.Tail());
				Assert.True(run.RunUntil(() => GameRun.Button(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, "mc_fct_6") != null, 60), run.Tail());
				UMovieClip sellOrTrash = GameRun.Button(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, "mc_fct_6").GetComponent<UMovieClip>();
				Assert.True(sellOrTrash.GetLayer("layer_trash").Visible);
				Assert.False(sellOrTrash.GetLayer("layer_sell").Visible);
				// The camera glides to bring the ring on screen.
				run.Wait(90);
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_6"), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_gen"), 300), run.Tail());
				Assert.True(run.Press("popup_gen", "btn_yes"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_TRASHITEM) > 0, 3000), run.Tail());
				Assert.Contains(run.Server.ActionBatches.SelectMany(b => b.Actions), a => (int)a["actionType"] == (int)WSConst.ActionType.TYPE_TRASHITEM && (int)a["metaid"] == 173);
				Assert.Equal(0, Placed(173));
				Assert.Equal(0, Sent(run, WSConst.ActionType.TYPE_SELLITEM));
				run.Wait(120);
				Assert.Equal(money, Main.Instance.Player.Money);
			}
		}

		// The men in grey: confirmed, the call is logged at once with the money and love kept (the rooms, the
		// items and the body valued, the price of the call paid in coins), and the next start runs the tutorial with
		// the mission after the men in grey.
		[Fact]
		public void MenInGrey() {
			string home = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "shop-test-" + Guid.NewGuid().ToString("N"));
			using (GameServer.Server server = new GameServer.Server(TextWriter.Null)) {
				server.Start();
				try {
					using (GameRun run = Boot(1000, 20, server, home)) {
						Assert.True(OpenCircleShop(run), run.Tail());
						Assert.True(run.Press("POPUP_CIRCLE_SHOP", "btn_meningrey"), run.Tail());
						Assert.True(run.RunUntil(() => IsOpen("popup_gen"), 300), run.Tail());
						int roomCoins, roomLove, bodyCoins, bodyLove;
						Main.Instance.GetRoomPrice(out roomCoins, out roomLove);
						Main.Instance.GetPlayerPrice(out bodyCoins, out bodyLove);
						Assert.True(run.Press("popup_gen", "btn_yes"), run.Tail());
						Assert.True(run.RunUntil(() => Sent(server, WSConst.ActionType.TYPE_CALLMENINGREY) > 0, 300), run.Tail());
						var call = server.ActionBatches.SelectMany(b => b.Actions).First(a => (int)a["actionType"] == (int)WSConst.ActionType.TYPE_CALLMENINGREY);
						Assert.Equal(Math.Max(0, 1000 + roomCoins + bodyCoins - GDModel.instance.priceMenInGrey), (int)call["money"]);
						Assert.Equal(20 + roomLove + bodyLove, (int)call["love"]);
						Assert.True(Main.Instance.Player.GetState(PMState.TYPE.MEN_IN_GREY));
						run.Wait(60);
					}
					using (GameRun run = new GameRun(home, server.BaseUrl)) {
						// The first run again: a new look, a name, then the tutorial.
						Assert.True(run.RunUntil(() => PopupManager.instance.PopupRoot.GetComponentsInChildren<PopupBase>().Any(p => p.TypePopup == "popup_apearence" && p.isInitialized()), 3000), run.Tail());
						run.Wait(300);
						// The landlady's words come over it first.
						Assert.True(run.Press("popup_dialog", "btn_next"), run.Tail());
						Assert.True(run.RunUntil(() => IsOpen("popup_apearence"), 60), run.Tail());
						Assert.True(run.Press("popup_apearence", "btn_random"), run.Tail());
						run.Wait(60);
						Assert.True(run.Press("popup_apearence", "btn_accept"), run.Tail());
						Assert.True(run.RunUntil(() => IsOpen("popup_name"), 300), run.Tail());
						run.Wait(400);
						run.Type("Grey");
						run.Wait(10);
						Assert.True(run.Press("popup_name", "btn_accept"), run.Tail());
						// The data's mission after the men in grey is the tutorial's first one; it leads to the next.
						Assert.True(run.RunUntil(() => MissionsManager.Instance.GetCurrentMissionsList().Count > 0, 600), run.Tail());
						Assert.True(Main.Instance.IsMenInGrey());
					}
				} finally {
					try { System.IO.Directory.Delete(home, true); } catch (System.IO.IOException) { }
				}
			}
		}

		// At the works shop, a tiled floor put on the room's floor and a striped wallpaper on a wall, each paid; a
		// small room bought and put next to the first one: it is built (BuyRoomLog) and under construction for its
		// 600 minutes, its building site shows with the time left, and a tap on its floor asks friends to help;
		// launched again ten hours on (the server's clock), the game finds it done and says so.
		[Fact]
		public void BuildFloorWallpaperAndRoom() {
			string home = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "shop-test-" + Guid.NewGuid().ToString("N"));
			using (GameServer.Server server = new GameServer.Server(TextWriter.Null)) {
				server.Start();
				try {
					BuildThenLaunchLater(server, home);
				} finally {
					try { System.IO.Directory.Delete(home, true); } catch (System.IO.IOException) { }
				}
			}
		}

		static void BuildThenLaunchLater(GameServer.Server server, string home) {
			uint roomId;
			using (GameRun run = Boot(1000, 20, server, home)) {
				// A striped wallpaper held over a wall of the room (high up, over the character's head) and let go there:
				// asked, accepted, on the wall and paid. Let go where no wall is, the paper goes: it is taken again.
				WallSection papered = null;
				foreach (WallSection wall in UnityEngine.Object.FindObjectsOfType(typeof(WallSection)).Cast<WallSection>()) {
					Collider plane = wall.GetComponentsInChildren<Collider>().FirstOrDefault(c => c.transform.parent == wall.transform && c.gameObject.activeInHierarchy);
					if (plane == null) continue;
					// a point of the wall on the screen where nothing stands in front of it, the highest first, out of the
					// band along the screen's edges where a held object scrolls the camera (CameraBehaviour)
					Vector3 onWall = Vector3.zero;
					bool seen = false;
					for (float fy = 0.95f; fy > 0f && !seen; fy -= 0.1f) {
						for (float fx = 0.05f; fx < 1f && !seen; fx += 0.1f) {
							Bounds b = plane.bounds;
							onWall = Camera.main.WorldToScreenPoint(new Vector3(b.min.x + b.size.x * fx, b.min.y + b.size.y * fy, b.center.z));
							RaycastHit hit;
							seen = onWall.x > 80 && onWall.y > 80 && onWall.x < Screen.width - 80 && onWall.y < Screen.height - 80
								&& Physics.Raycast(Camera.main.ScreenPointToRay(onWall), out hit) && hit.collider == plane;
						}
					}
					if (!seen) continue;
					Assert.True(OpenFromMall(run, "btn_build", "popup_build_shop"), run.Tail());
					Assert.True(run.Press("popup_build_shop", "btn_build_wallpaper"), run.Tail());
					Assert.True(run.TapItem(387), run.Tail());
					Assert.False(PopupManager.instance.IsPopupShown, run.Tail());
					run.Wait(30);
					UnityEngine.EngineHost.SetMouse(new Vector2(onWall.x, onWall.y), false);
					run.Wait(5);
					run.Tap(onWall.x, onWall.y);
					if (run.RunUntil(() => GameRun.Button(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, "mc_fct_accept") != null, 30)) {
						papered = wall;
						break;
					}
				}
				Assert.True(papered != null, run.Tail());
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_accept"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(server, WSConst.ActionType.TYPE_BUYWALLCUSTOM) > 0, 3000), run.Tail());
				Assert.Equal(1000 - 150, Main.Instance.Player.Money);
				Room paperedRoom = Main.Instance.GetRoom(papered.roomId);
				Assert.Contains(387u, new[] { paperedRoom.upLeft, paperedRoom.upRight, paperedRoom.downLeft, paperedRoom.downRight });

				Assert.True(OpenFromMall(run, "btn_build", "popup_build_shop"), run.Tail());
				Assert.True(run.Press("popup_build_shop", "btn_build_floor"), run.Tail());
				Assert.True(run.TapItem(386), run.Tail());
				Assert.False(PopupManager.instance.IsPopupShown, run.Tail());
				run.Tap(480, 200);
				Assert.True(run.RunUntil(() => GameRun.Button(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, "mc_fct_accept") != null, 100), run.Tail());
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_accept"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(server, WSConst.ActionType.TYPE_BUYFLOORCUSTOM) > 0, 3000), run.Tail());
				Assert.Equal(1000 - 150 - 150, Main.Instance.Player.Money);

				// The room let go over the first one (its quarter 8,8) ends the purchase as a cancel does: no ring, nothing
				// sent, the shop back, and the wheel zooms again from the room-editing zoom. The offer of the scenario that
				// three shop visits within its 10 s start may come over the held room and end the purchase: it is let go and
				// the room taken again.
				for (int i = 0; i < 3 && !Main.Instance.pickingContext.IsHoldingObject(); i++) {
					Assert.True(OpenFromMall(run, "btn_build", "popup_build_shop"), run.Tail());
					Assert.True(run.Press("popup_build_shop", "btn_build_room"), run.Tail());
					Assert.True(run.TapItem(501), run.Tail());
					run.Wait(30);
					if (ScenarioManager.instance.isScenario) Assert.True(run.RunUntil(() => ShownPopup() != null, 300) && run.ClosePopups(), run.Tail());
				}
				Assert.True(Main.Instance.pickingContext.IsHoldingObject(), run.Tail());
				run.DropAtQuarter(8, 8);
				Assert.False(run.RunUntil(() => GameRun.Button(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, "mc_fct_accept") != null, 30), run.Tail());
				Assert.True(run.RunUntil(() => IsOpen("popup_build_shop"), 300), run.Tail());
				Assert.True(run.Press("popup_build_shop", "btn_close"), run.Tail());
				Vector3 over = Camera.main.WorldToScreenPoint(Utils.getWorldPositionFromQuarter(8, 8));
				UnityEngine.EngineHost.SetMouse(new Vector2(over.x, over.y), false);
				run.Player.Wheel(1);
				Assert.Equal(Const.ZOOM_TAB[2], Camera.main.orthographicSize);
				run.Player.Wheel(-1);
				Assert.Equal(Const.ZOOM_TAB[1], Camera.main.orthographicSize);
				Assert.Equal(0, Sent(server, WSConst.ActionType.TYPE_BUYROOM));

				int rooms = Main.Instance.listRooms.Count;
				// The finger takes the room beside the first one (its quarters 2..13) and lets it go there.
				bool placed = false;
				foreach (Vector2 beside in new[] { new Vector2(14, 2), new Vector2(2, 14), new Vector2(14, 6), new Vector2(6, 14) }) {
					Assert.True(OpenFromMall(run, "btn_build", "popup_build_shop"), run.Tail());
					Assert.True(run.Press("popup_build_shop", "btn_build_room"), run.Tail());
					Assert.True(run.TapItem(501), run.Tail());
					Assert.False(PopupManager.instance.IsPopupShown, run.Tail());
					run.Wait(30);
					Vector3 screen = Camera.main.WorldToScreenPoint(Utils.getWorldPositionFromQuarter(beside));
					UnityEngine.EngineHost.SetMouse(new Vector2(screen.x, screen.y), false);
					run.Wait(5);
					run.Tap(screen.x, screen.y);
					if (placed = run.RunUntil(() => GameRun.Button(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, "mc_fct_accept") != null, 30)) break;
				}
				Assert.True(placed, "grid " + Main.Instance.SizeX + " " + run.Tail());
				// The offer of the scenario that the shop visits start may come over the ring: it is let go.
				Assert.True(run.ClosePopups(), run.Tail());
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_accept"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(server, WSConst.ActionType.TYPE_BUYROOM) > 0, 3000), run.Tail());
				Assert.Equal(1000 - 150 - 150 - 500, Main.Instance.Player.Money);
				Assert.Equal(rooms + 1, Main.Instance.listRooms.Count);
				Room built = Main.Instance.listRooms.Last();
				Assert.Equal(501u, built.RoomModel.id);
				Assert.Equal(Room.RoomStatus.BUILDING, built.Status);
				Assert.Equal(600 * 60, built.Duration);
				Assert.True(built.TimeLeft > 0);
				// The building site shows, with the time left over it; a tap on the room's floor asks friends to help. The
				// room's share popup, and the offer of the scenario that the shop visits started, come first: each is closed;
				// the room is panned (a finger drag) to bring the floor beside the site to the middle of the screen.
				Assert.NotNull(GameObject.Find("item_construct_001"));
				Assert.True(run.RunUntil(() => built.GetComponentInChildren<RoomParameter>() != null, 300), run.Tail());
				Assert.StartsWith("09h:", built.GetComponentInChildren<RoomParameter>().GetComponent<TextMesh>().text);
				Vector3 floor = Utils.getWorldPositionFromQuarter(built.position + new Vector2(1, 5));
				for (int i = 0; i < 20 && !IsOpen("popup_ask_friend_help"); i++) {
					Vector3 at = Camera.main.WorldToScreenPoint(floor);
					Vector2 move = new Vector2(Screen.width / 2 - at.x, Screen.height / 2 - at.y);
					if (PopupManager.instance.IsPopupShown) {
						if (PopupManager.instance.CurrentPopupType != "popup_ask_friend_help") run.Press(PopupManager.instance.CurrentPopupType, "btn_close");
					} else if (move.magnitude > 100) {
						Vector2 from = GameRun.FreeFloorPoint();
						run.Drag(from, from + move * 0.3f, 1);
					} else {
						run.Tap(at.x, at.y);
					}
					run.Wait(30);
				}
				Assert.True(IsOpen("popup_ask_friend_help"), run.Tail());
				roomId = built.id;
				run.Wait(300);
				Assert.True(Main.Instance.listRooms.Contains(built) && built.Status == Room.RoomStatus.BUILDING, run.Tail());
			}
			server.ClockAhead = TimeSpan.FromSeconds(600 * 60 + 60);
			using (GameRun run = Boot(1000, 20, server, home)) {
				Assert.True(run.RunUntil(() => Sent(server, WSConst.ActionType.TYPE_FINISH_ROOM) > 0, 600), run.Tail());
				Room built = Main.Instance.listRooms.FirstOrDefault(r => r.id == roomId);
				Assert.True(built != null && built.RoomModel.id == 501u, run.Tail());
				Assert.Equal(Room.RoomStatus.COMPLETE, built.Status);
				Assert.Contains(server.ActionBatches.SelectMany(b => b.Actions), a => (int)a["actionType"] == (int)WSConst.ActionType.TYPE_FINISH_ROOM
					&& (uint)a["roomid"] == roomId && !(bool)a["paid"]);
			}
		}
	}
}
