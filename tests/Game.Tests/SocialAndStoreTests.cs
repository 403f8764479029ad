// Friends and social, and the store and currency: from the start, with a player whose
// character exists (the first run skipped), through the game's own code: the friends popup and profile, a
// visit (its wastes cleaned, a friend the server no longer knows), the mailbox and its gifts, gifts and invites
// through the Facebook stand-in, asking friends for help, the guest account link, sharing; the credit packs, a
// purchase refused by billing (and one a test marks paid), a pending purchase finished at the next start, promo
// codes.
using System;
using System.Linq;
using MelviFen.InApp;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests {
	public class SocialAndStoreTests {
		/// <summary>Boots to the loaded room of an existing character (guest, or signed in with Facebook).</summary>
		static GameRun Boot(bool facebook = false, int money = 5000, int love = 20, string home = null, string serverUrl = null, string stopAt = null) {
			GameRun run = new GameRun(home, serverUrl);
			if (serverUrl == null) {
				run.Server.NewAccountSetup = p => {
					p.Name = "Social";
					p.StateBits = GameServer.ServerPlayer.STATE_INITIALIZED;
					p.Money = money;
					p.Love = love;
				};
			}
			Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType == "popup_playconnect" || HudButton("btn_friends") != null, 900), run.Tail());
			if (HudButton("btn_friends") == null) {
				Assert.True(run.Press("POPUP_MOBILE_PLAY_CONNECT", facebook ? "btn_connect" : "btn_jouer"), run.Tail());
			}
			Assert.True(run.RunUntil(() => HudButton("btn_friends") != null, 5000), run.Tail());
			Assert.True(PassStartPopups(run, stopAt), run.Tail());
			return run;
		}

		/// <summary>
		/// Answers the popups of the session start (welcome back, daily reward, like, new mail) with their own
		/// buttons until the game state is reached; false when it never is. With stopAt, returns true as
		/// soon as that popup is open instead.
		/// </summary>
		static bool PassStartPopups(GameRun run, string stopAt) {
			for (int i = 0; i < 40; i++) {
				run.RunUntil(() => ShownPopup() != null || InGame(), 600);
				PopupBase popup = ShownPopup();
				if (popup != null && popup.TypePopup == stopAt) return true;
				if (InGame()) break;
				if (popup != null) run.LetPopupGo();
				run.Wait(10);
			}
			run.Wait(30);
			return run.ClosePopups() && InGame() && stopAt == null;
		}


		static GUIButton HudButton(string name) {
			return GameRun.Button(GUIManager.GUI_ELEM_TYPE.FOOTER_HUD, name);
		}

		static bool WaitOpen(GameRun run, string popup, int frames = 300) {
			return run.RunUntil(() => IsOpen(popup), frames);
		}


		/// <summary>Types a text into the on-screen keyboard the current popup's entry opened, and confirms it.</summary>
		static bool TypeText(GameRun run, string text) {
			// The entry opens the keyboard once it has had the focus a little while with nothing typed.
			if (!run.RunUntil(() => (Time.time > 0 && PopupManager.instance.currentPopup.GetComponent<InputField>() != null && KeyboardOpen()), 600)) return false;
			run.Type(text);
			run.Wait(5);
			return true;
		}

		static bool KeyboardOpen() {
			object keyboard = typeof(TouchScreenKeyboard).GetField("s_last", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
			return keyboard != null && ((TouchScreenKeyboard)keyboard).active && !((TouchScreenKeyboard)keyboard).done;
		}

		/// <summary>Ticks until some line logged since the start holds text.</summary>
		static bool Logged(GameRun run, string text, int frames) {
			return run.RunUntil(() => { lock (run.Log) return run.Log.Any(l => l.Contains(text)); }, frames);
		}

		static string MailCounter() {
			return GameRun.Button(GUIManager.GUI_ELEM_TYPE.HEADER_HUD, "btn_mailbox").GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true).First().text;
		}

		static GUIButton[] MailRows() {
			return PopupManager.instance.currentPopup.guiMovieClip.GetLayer("layer_next_messages").GetComponentsInChildren<GUIButton>()
				.Where(b => b.buttonName == "btn_mailbox_message").ToArray();
		}

		static GameServer.ServerPlayer ServerPlayer(GameRun run) {
			return run.Server.FindPlayer(Main.Instance.Player.id);
		}

		/// <summary>The texts shown under the clips of the current popup with this tag.</summary>
		static string[] Texts(string tag) {
			PopupBase popup = PopupManager.instance.currentPopup;
			return popup.guiMovieClip.FindAllByTag(tag)
				.SelectMany(c => c.GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true))
				.Select(t => t.text).ToArray();
		}

		// ------------------------------------------------------------------------------------------ store

		/// <summary>The catalogue from the start, popup_credits lists the packs with their store
		/// prices; a purchase billing refuses shows the failure and credits nothing.</summary>
		[Fact]
		public void CreditPacksListedAndUnpaidPurchaseRefused() {
			using (GameRun run = Boot()) {
				Assert.Contains(run.Log, l => l.Contains("/game/transaction/products"));
				Assert.True(Main.Instance.Player.GetCurrencyData().isAllDataReceived(), run.Tail());

				Assert.True(run.Press("HEADER_HUD", "btn_more_money"), run.Tail());
				Assert.True(WaitOpen(run, "popup_credits"), run.Tail());
				Assert.True(run.RunUntil(() => Texts("txt_credits_price1").Contains("0.99 €"), 300), run.Tail());

				int money = Main.Instance.Player.Money;
				Assert.True(run.Press("POPUP_BUY_CREDITS", "btn_buy"), run.Tail());
				Assert.True(WaitOpen(run, "popup_ok"), run.Tail());
				Assert.Contains(run.Log, l => l.Contains("payment of credits_pack_1 refused"));
				run.Wait(60);
				Assert.Equal(money, Main.Instance.Player.Money);
				Assert.DoesNotContain(run.Log, l => l.Contains("/game/transaction/purchase/gplay"));
			}
		}

		/// <summary>A purchase the test marks paid runs the whole pipeline: the server records it, the store
		/// consumes it, popup_earn_currency shows the coins and its OK credits them (UseTransactionLog).</summary>
		[Fact]
		public void PaidPurchaseCreditsTheCoins() {
			using (GameRun run = Boot()) {
				int money = Main.Instance.Player.Money;
				int serverMoney = ServerPlayer(run).Money;
				Assert.True(run.Press("HEADER_HUD", "btn_more_money"), run.Tail());
				Assert.True(WaitOpen(run, "popup_credits"), run.Tail());
				Assert.True(run.RunUntil(() => Texts("txt_credits_price1").Contains("0.99 €"), 300), run.Tail());
				InAppPurchase.SetPaidForTest("credits_pack_1");
				Assert.True(run.Press("POPUP_BUY_CREDITS", "btn_buy"), run.Tail());
				Assert.True(WaitOpen(run, "popup_earn_currency", 600), run.Tail());
				Assert.Contains(run.Log, l => l.Contains("POST /game/transaction/purchase/gplay"));
				Assert.Contains(run.Log, l => l.Contains("/game/transaction/transactiondetails/"));
				Assert.Contains(run.Log, l => l.Contains("consumed GPA.local."));
				Assert.True(run.Press("POPUP_ITEM_CREATED", "btn_ok"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_TRANSACTION_CONSUME) > 0, 600), run.Tail());
				Assert.Equal(money + 1000, Main.Instance.Player.Money);
				Assert.Equal(serverMoney + 1000, ServerPlayer(run).Money);
				// The revenue is tracked through AppsFlyerUtil.trackIAP (its stand-in logs it)
				Assert.True(run.RunUntil(() => { lock (run.Log) return run.Log.Any(l => l.StartsWith("AppsFlyer (stand-in) event credits_pack_1 = ") && l.EndsWith("(EUR)")); }, 600), run.Tail());
			}
		}

		/// <summary>A paid purchase interrupted before the server heard of it (server down) stays pending in
		/// the store; the next start's CheckPurchases step finishes it and the coins are credited.</summary>
		[Fact]
		public void PendingPurchaseFinishedAtNextStart() {
			string home = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			using (GameServer.Server server = StartServer()) {
				int port = server.Port;
				long playerId;
				using (GameRun run = Boot(home: home, serverUrl: server.BaseUrl)) {
					playerId = Main.Instance.Player.id;
					Assert.True(run.Press("HEADER_HUD", "btn_more_money"), run.Tail());
					Assert.True(WaitOpen(run, "popup_credits"), run.Tail());
					Assert.True(run.RunUntil(() => Texts("txt_credits_price1").Contains("0.99 €"), 300), run.Tail());
					server.Stop();
					InAppPurchase.SetPaidForTest("credits_pack_1");
					Assert.True(run.Press("POPUP_BUY_CREDITS", "btn_buy"), run.Tail());
					run.Wait(120);
					Assert.Contains(run.Log, l => l.Contains("PAID (test)"));
					Assert.DoesNotContain(run.Log, l => l.Contains("consumed GPA.local."));
				}
				int serverMoney = server.FindPlayer(playerId).Money;
				server.Start(port);
				using (GameRun run = Boot(home: home, serverUrl: server.BaseUrl, stopAt: "popup_earn_currency")) {
					Assert.Contains(run.Log, l => l.Contains("consumed GPA.local."));
					Assert.True(run.Press("POPUP_ITEM_CREATED", "btn_ok"), run.Tail());
					Assert.True(run.RunUntil(() => Sent(server, WSConst.ActionType.TYPE_TRANSACTION_CONSUME) > 0, 600), run.Tail());
					Assert.Equal(serverMoney + 1000, server.FindPlayer(playerId).Money);
				}
			}
			try { System.IO.Directory.Delete(home, true); } catch (System.IO.IOException) { }
		}

		/// <summary>A server stand-in of its own, started, whose new account is the existing character of Boot (for
		/// a test that launches the game twice).</summary>
		static GameServer.Server StartServer() {
			GameServer.Server server = new GameServer.Server();
			server.NewAccountSetup = p => { p.Name = "Social"; p.StateBits = GameServer.ServerPlayer.STATE_INITIALIZED; p.Money = 5000; p.Love = 20; };
			server.Start();
			return server;
		}

		// ------------------------------------------------------------------------------------------ mail

		/// <summary>The mailbox's promo button; an unknown code shows its error and adds nothing, a known
		/// one closes the popup and its items fill the mailbox and the HUD counter.</summary>
		[Fact]
		public void PromoCodeFillsTheMailbox() {
			using (GameRun run = Boot()) {
				Assert.Equal("0", MailCounter());
				Assert.True(run.Press("HEADER_HUD", "btn_mailbox"), run.Tail());
				Assert.True(WaitOpen(run, "popup_mail_box"), run.Tail());
				Assert.Empty(MailRows());
				Assert.True(run.Press("POPUP_MAIL_BOX", "btn_promocode"), run.Tail());
				Assert.True(WaitOpen(run, "popup_promo_code"), run.Tail());

				Assert.True(TypeText(run, "nope1"), run.Tail());
				Assert.True(Logged(run, "/game/consumecode/NOPE1", 300), run.Tail());
				run.Wait(20);
				Assert.True(IsOpen("popup_promo_code"), run.Tail());
				Assert.Contains(MelviFen.Unity.UTextManager.GetText("txt_promocode_error_code_not_found"), Texts("mc_txt_promocode_error"));
				Assert.Empty(ServerPlayer(run).PendingItems);

				Assert.True(TypeText(run, "GIFT"), run.Tail());
				Assert.True(WaitOpen(run, "popup_mail_box"), run.Tail());
				run.Wait(10);
				Assert.Equal(2, MailRows().Length);
				Assert.Equal(2, ServerPlayer(run).PendingItems.Count);
				Assert.True(run.RunUntil(() => MailCounter() == "2", 60), run.Tail());
			}
		}

		/// <summary>Gifts in the pending items show in the mailbox; the first row, checked by a tap, is deleted
		/// (TYPE_DELETEPENDINGITEM); opening the other gives popup_item_gift, whose use button places it
		/// (TYPE_USEPENDINGITEM) and closes the mailbox; the server's list and the HUD counter follow. Sent to
		/// a cellar with no free slot it stays in the mailbox; held, it is put down on a free place only.</summary>
		[Fact]
		public void MailboxGiftsAreUsedOrDeleted() {
			using (GameRun run = Boot()) {
				GiftCode(run);
				Assert.Equal(2, MailRows().Length);

				// the first row's tick deletes its mail (the first of the server's), the row left opens by a tap
				GameServer.PendingItem second = ServerPlayer(run).PendingItems[1];
				Assert.True(run.Press("POPUP_MAIL_BOX", "btn_checkbox", 1), run.Tail());
				Assert.True(run.Press("POPUP_MAIL_BOX", "btn_delete"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_DELETEPENDINGITEM) == 1, 300), run.Tail());
				Assert.Single(MailRows());
				Assert.Same(second, Assert.Single(ServerPlayer(run).PendingItems));
				Assert.True(run.RunUntil(() => MailCounter() == "1", 60), run.Tail());

				Assert.True(run.Press("POPUP_MAIL_BOX", "btn_mailbox_message", 1), run.Tail());
				Assert.True(WaitOpen(run, "popup_item_gift"), run.Tail());
				// To the cellar with no free slot (the home has no cellar), it asks to clean up and stays in the mailbox.
				Assert.True(run.Press("POPUP_ITEM_CREATED", "btn_cave"), run.Tail());
				Assert.True(WaitOpen(run, "popup_gen"), run.Tail());
				Assert.True(run.Press("popup_gen", "btn_no"), run.Tail());
				Assert.True(WaitOpen(run, "popup_item_gift"), run.Tail());
				Assert.Equal(1, Main.Instance.Player.GetPendingItemCount());
				Assert.True(run.Press("POPUP_ITEM_CREATED", "btn_use"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_USEPENDINGITEM) == 1, 300), run.Tail());
				Assert.Empty(ServerPlayer(run).PendingItems);
				// Placing it closes the mailbox: the item is in the player's hand.
				Assert.True(run.RunUntil(() => PopupManager.instance.CurrentPopupType != "popup_mail_box" && !PopupManager.instance.IsPopupShown, 120), run.Tail());
				Assert.True(run.RunUntil(() => MailCounter() == "0", 60), run.Tail());
				// Let go over a taken place (the bed), it stays in hand; on a free place it is put there.
				run.DropAtQuarter(3, 3);
				Assert.True(Main.Instance.pickingContext.IsHoldingObject(), run.Tail());
				run.DropAtQuarter(6, 6);
				Assert.False(Main.Instance.pickingContext.IsHoldingObject(), run.Tail());
				Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_PUTONFLOOR) == 1, 1200), run.Tail());
			}
		}

		/// <summary>The mailbox opened from the HUD takes the gift code, GIFT, and shows its gifts.</summary>
		static void GiftCode(GameRun run) {
			Assert.True(run.Press("HEADER_HUD", "btn_mailbox"), run.Tail());
			Assert.True(WaitOpen(run, "popup_mail_box"), run.Tail());
			Assert.True(run.Press("POPUP_MAIL_BOX", "btn_promocode"), run.Tail());
			Assert.True(WaitOpen(run, "popup_promo_code"), run.Tail());
			Assert.True(TypeText(run, "GIFT"), run.Tail());
			Assert.True(WaitOpen(run, "popup_mail_box"), run.Tail());
			run.Wait(10);
		}

		/// <summary>Gifts received today (the gift code's) bring the "new mail" popup_ok at the next start.</summary>
		[Fact]
		public void NewMailPopupAtTheNextStart() {
			string home = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			using (GameServer.Server server = StartServer()) {
				using (GameRun run = Boot(home: home, serverUrl: server.BaseUrl)) {
					GiftCode(run);
				}
				using (GameRun run = Boot(home: home, serverUrl: server.BaseUrl, stopAt: "popup_ok")) {
					Assert.Contains(MelviFen.Unity.UTextManager.GetText("txt_txt_new_mailbox"), Texts("mc_txt_event_talk6"));
				}
			}
			try { System.IO.Directory.Delete(home, true); } catch (System.IO.IOException) { }
		}

		// ------------------------------------------------------------------------------------------ social

		/// <summary>As a guest, the HUD gift button asks to link the account; confirming signs in with
		/// Facebook and migrates the account: the session becomes a Facebook one and the server's account
		/// carries the Facebook id.</summary>
		[Fact]
		public void GuestLinksTheAccountToFacebook() {
			using (GameRun run = Boot()) {
				Assert.Equal("uuid", PlayerPrefs.GetString("MobileSession"));
				Assert.True(run.Press("FOOTER_BUDDY", "btn_more_gift"), run.Tail());
				Assert.True(WaitOpen(run, "popup_gen"), run.Tail());
				Assert.DoesNotContain(run.Log, l => l.Contains("/game/account/mobile/facebook/migrate"));
				Assert.True(run.Press("POPUP_GEN", "btn_yes"), run.Tail());
				Assert.True(Logged(run, "/game/account/mobile/facebook/migrate", 300), run.Tail());
				Assert.True(run.RunUntil(() => PlayerPrefs.GetString("MobileSession") == "fb", 300), run.Tail());
				Assert.Equal("100001", ServerPlayer(run).FacebookId);
			}
		}

		/// <summary>Signed in with Facebook, the HUD friends button opens the friends popup with a button a
		/// friend who plays; the second friend's Profile opens popup_profile, which asks the server for that friend's
		/// data and draws the friend, dirty (the dirty hair and beard models), with no exception.</summary>
		[Fact]
		public void FriendsPopupAndProfile() {
			using (GameRun run = Boot(facebook: true)) {
				Assert.True(run.Press("FOOTER_HUD", "btn_friends"), run.Tail());
				Assert.True(WaitOpen(run, "popup_mobile_buddies_state"), run.Tail());
				run.Wait(60);
				ButtonFriendBehaviour[] friends = PopupManager.instance.currentPopup.GetComponentsInChildren<ButtonFriendBehaviour>()
					.Where(b => b.GetButtonType() == ButtonFriendBehaviour.TYPE.FRIEND && b.GetFriendPlayerModel() != null).ToArray();
				Assert.Equal(2, friends.Length);
				Assert.Contains(friends, b => b.GetFriendPlayerModel().id == 101);

				// the second friend is dirty: its character is drawn with the dirty hair and beard
				run.Server.FindPlayer(friends[1].GetFriendPlayerModel().id).Gauges = new[] { 100, 0, 10, 100, 100 };
				Assert.True(run.Press("popup_mobile_buddies_state", "btn_buddy1", 2), run.Tail());
				int from = run.Log.Count;
				Assert.True(run.Press("popup_mobile_buddies_state", "btn_profile"), run.Tail());
				Assert.True(WaitOpen(run, "popup_profile"), run.Tail());
				Assert.True(Logged(run, "/game/player/friend/" + friends[1].GetFriendPlayerModel().id, 300), run.Tail());
				Assert.True(Logged(run, "perso_01_mpm_beard_dirty", 300), run.Tail());
				run.Wait(60);
				Assert.False(run.LoggedSince(from, "Exception"), run.Tail());
			}
		}

		/// <summary>Signed in with Facebook, a friend's Gift button (friends popup) sends a free gift: a
		/// Facebook request, which the server turns into the friend's pending item (game/facebook/validaterequests).</summary>
		[Fact]
		public void FreeGiftSentToAFriend() {
			using (GameRun run = Boot(facebook: true)) {
				int before = run.Server.FindPlayer(101).PendingItems.Count + run.Server.FindPlayer(102).PendingItems.Count;
				Assert.True(run.Press("FOOTER_HUD", "btn_friends"), run.Tail());
				Assert.True(WaitOpen(run, "popup_mobile_buddies_state"), run.Tail());
				run.Wait(60);
				Assert.True(run.Press("FOOTER_BUDDY", "btn_buddy1"), run.Tail());
				Assert.True(run.Press("FOOTER_BUDDY", "btn_gift"), run.Tail());
				Assert.True(Logged(run, "/game/facebook/validaterequests", 600), run.Tail());
				Assert.True(run.RunUntil(() => run.Server.FindPlayer(101).PendingItems.Count + run.Server.FindPlayer(102).PendingItems.Count == before + 1, 300), run.Tail());
			}
		}

		/// <summary>A friend's Visit loads the friend's home (TYPE_ENTERFRIENDAPARTMENT) with the friend's
		/// wastes spawned; the player pans the room (a drag) to each waste and taps it: each one cleaned gives its
		/// coins and a TYPE_CLEANFRIENDWASTE, the last one love and popup_share_visit instead; the HUD home button
		/// brings the player back home (TYPE_LEAVEFRIENDAPARTMENT). Then a friend whose account the server no
		/// longer knows: the visit's data error gives popup_restart, whose restart reloads the player at home.</summary>
		[Fact]
		public void VisitAFriendCleanTheWastesAndGoHome() {
			using (GameRun run = Boot(facebook: true)) {
				PlayerModel me = Main.Instance.Player;
				OpenFriendsAndPress(run, "btn_visit");
				Assert.True(run.RunUntil(() => Main.Instance.IsFriendPlace && Sent(run, WSConst.ActionType.TYPE_ENTERFRIENDAPARTMENT) == 1, 1200), run.Tail());
				Assert.True(run.RunUntil(() => FriendWastes().Length > 0, 600), run.Tail());
				Assert.Same(Main.Instance.Player, me);
				PlayerModel friend = Main.Instance.GetScenePlayer();
				Assert.NotSame(me, friend);

				Element[] wastes = FriendWastes();
				Assert.Equal(wastes.Length, friend.remainingFriendWaste);
				int love = me.LovePoints;
				for (int i = 0; i < wastes.Length; i++) {
					int money = me.Money;
					Vector3 screen;
					Assert.True(BringIntoView(run, FriendWastes()[0], out screen), "waste " + i + " not brought into view\n" + run.Tail());
					run.Tap(screen.x, screen.y);
					Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_CLEANFRIENDWASTE) == i + 1, 600), "waste " + i + " at " + screen + "\n" + run.Tail());
					Assert.Equal(wastes.Length - i - 1, friend.remainingFriendWaste);
					if (i < wastes.Length - 1) {
						Assert.True(run.RunUntil(() => me.Money == money + GDModel.instance.friend_cleanGain, 120), run.Tail());
						Assert.False(IsOpen("popup_share_visit"));
					}
				}
				Assert.True(WaitOpen(run, "popup_share_visit"), run.Tail());
				Assert.True(run.RunUntil(() => me.LovePoints == love + 1, 120), run.Tail());
				Assert.Empty(FriendWastes());
				Assert.True(run.Press("popup_share_visit", "btn_close"), run.Tail());
				Assert.True(run.RunUntil(() => !PopupManager.instance.IsPopupShown, 120), run.Tail());

				Assert.True(run.Press("FOOTER_HUD", "btn_home"), run.Tail());
				Assert.True(run.RunUntil(() => !Main.Instance.IsFriendPlace && Sent(run, WSConst.ActionType.TYPE_LEAVEFRIENDAPARTMENT) == 1, 1200), run.Tail());
				Assert.Same(me, Main.Instance.GetScenePlayer());

				// the friend's account is gone from the server: the visit is answered as for an unknown player
				run.Server.RemovePlayer(friend.id);
				int loads = run.PlayerLoads();
				OpenFriendsAndPress(run, "btn_visit");
				Assert.True(Logged(run, "/game/player/friend/" + friend.id, 600), run.Tail());
				Assert.True(WaitOpen(run, "popup_restart"), run.Tail());
				Assert.True(run.Press("popup_restart", "btn_restart"), run.Tail());
				Assert.True(run.RunUntil(() => run.PlayerLoads() > loads && HudButton("btn_friends") != null && Main.Instance.Player != null
					&& Main.Instance.GetScenePlayer() == Main.Instance.Player, 5000), run.Tail());
				Assert.False(Main.Instance.IsFriendPlace);
				Assert.Equal(1, Sent(run, WSConst.ActionType.TYPE_ENTERFRIENDAPARTMENT));
				Assert.DoesNotContain(Main.Instance.Player.listFriend, f => f.id == friend.id);
			}
		}

		/// <summary>Opens the friends popup from the HUD and presses this button of a friend's tooltip.</summary>
		static void OpenFriendsAndPress(GameRun run, string action) {
			Assert.True(run.Press("FOOTER_HUD", "btn_friends"), run.Tail());
			Assert.True(WaitOpen(run, "popup_mobile_buddies_state"), run.Tail());
			run.Wait(60);
			Assert.True(run.Press("FOOTER_BUDDY", "btn_buddy1"), run.Tail());
			Assert.True(run.Press("FOOTER_BUDDY", action), run.Tail());
		}

		/// <summary>
		/// Pans the room as a player does, dragging a finger over it (from a point of the free floor), until
		/// the element shows in the middle of the screen, clear of the HUD; its screen point then. False when it
		/// never does.
		/// </summary>
		static bool BringIntoView(GameRun run, Element element, out Vector3 screen) {
			Camera camera = Camera.main;
			// an object off the camera has no graphic, nor shape, until it comes into view (EditableObject.LoadOrUnloadAsset)
			Func<Collider> shape = () => element.GetComponentInChildren<Collider>();
			Func<Vector3> at = () => camera.WorldToScreenPoint(shape() != null ? shape().bounds.center : element.worldPosition);
			Func<Vector3, bool> inView = p => p.x > 120 && p.x < 840 && p.y > 140 && p.y < 480;
			for (int drag = 0; drag < 12; drag++) {
				screen = at();
				if (inView(screen) && run.RunUntil(() => shape() != null, 600) && inView(screen = at())) return true;
				Vector2 move = new Vector2(480 - screen.x, 320 - screen.y);
				if (move.magnitude > 100) move = move.normalized * 100;
				Vector2 from = FreeFloorPoint();
				run.Drag(from, from + move, 1);
				run.WaitCameraStill();
			}
			screen = at();
			return false;
		}

		static Element[] FriendWastes() {
			return Main.Instance.FindElementListByItemType(Utils.GetEnumValuesList<ItemModel.ItemTypeFriendWastes>()).Where(e => e != null && !e.isBeingDestroyed).ToArray();
		}

		/// <summary>Signed in with Facebook, with a Facebook friend who has not installed the game (the stand-in's
		/// FB_FRIENDS_WITHOUT_APP): the friends popup's invite button opens the friend picker, which offers that
		/// friend only (not the players); inviting sends the Facebook request and TYPE_INVITATION_SET. Then the Ask
		/// button of an achievement's item opens popup_ask_friend_help with the playing friends only; one picked,
		/// accepting sends TYPE_MAILSENDREQUEST with that item to that friend only.</summary>
		[Fact]
		public void InviteAFriendAndAskFriendsForHelp() {
			Environment.SetEnvironmentVariable("FB_FRIENDS_WITHOUT_APP", "100009:Friend Nine");
			try {
				using (GameRun run = Boot(facebook: true)) {
					Assert.True(run.Press("FOOTER_HUD", "btn_friends"), run.Tail());
					Assert.True(WaitOpen(run, "popup_mobile_buddies_state"), run.Tail());
					run.Wait(60);
					Assert.True(run.Press("FOOTER_BUDDY", "btn_buddy_amis1"), run.Tail());
					Assert.True(WaitOpen(run, "popup_get_friend_list"), run.Tail());
					Assert.True(run.RunUntil(() => PopupManager.instance.currentPopup.GetComponentsInChildren<GUIButton>().Any(b => b.buttonName == "btn_0"), 300), run.Tail());
					Assert.DoesNotContain(PopupManager.instance.currentPopup.GetComponentsInChildren<GUIButton>(), b => b.buttonName == "btn_1");
					Assert.True(run.Press("POPUP_SELECT_FRIEND", "btn_0"), run.Tail());
					Assert.True(run.Press("POPUP_SELECT_FRIEND", "btn_invite_reward"), run.Tail());
					Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_INVITATION_SET) == 1, 600), run.Tail());
					Assert.Equal("100009", (string)GameRun.Actions(run.Server, WSConst.ActionType.TYPE_INVITATION_SET).Single()["friendId"]);
					Assert.Contains(run.Log, l => l.StartsWith("FB (stand-in)") && l.Contains("100009"));
					Assert.True(run.ClosePopups(), run.Tail());

					Assert.True(run.Press("FOOTER_HUD", "pm_avatar"), run.Tail());
					Assert.True(WaitOpen(run, "popup_abilities"), run.Tail());
					Assert.True(run.Press("POPUP_ABILITY", "bnt_ask"), run.Tail());
					Assert.True(WaitOpen(run, "popup_ask_friend_help"), run.Tail());
					PlayerModel[] offered = PopupManager.instance.currentPopup.GetComponentsInChildren<GUIButton>()
						.Select(b => b.GetParam() as PlayerModel).Where(p => p != null).ToArray();
					Assert.Equal(new uint[] { 101, 102 }, offered.Select(p => p.id).OrderBy(id => id));
					GUIButton picked = PopupManager.instance.currentPopup.GetComponentsInChildren<GUIButton>().First(b => b.GetParam() is PlayerModel);
					long pickedId = ((PlayerModel)picked.GetParam()).id;
					Assert.True(run.Press("popup_ask_friend_help", picked.buttonName), run.Tail());
					Assert.True(run.Press("popup_ask_friend_help", "btn_accept"), run.Tail());
					Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_MAILSENDREQUEST) > 0, 600), run.Tail());
					run.Wait(60);
					var mails = GameRun.Actions(run.Server, WSConst.ActionType.TYPE_MAILSENDREQUEST);
					Assert.Equal(pickedId, (long)mails.Single()["friendId"]);
					uint[] askable = Main.Instance.Player.listAchievement.Select(a => a.GetObjectif(0))
						.Select(o => (uint)o.paramValue[o.paramType.IndexOf(MissionsConstants.Type_Param.ID_ITEM_MODEL)]).ToArray();
					Assert.All(mails, a => Assert.Contains((uint)(long)a["metaid"], askable));
				}
			} finally {
				Environment.SetEnvironmentVariable("FB_FRIENDS_WITHOUT_APP", null);
			}
		}

		/// <summary>At the session start a player who has not liked the page gets popup_like; its like button
		/// opens the page (logged) and the session start goes on (the catalogue step).</summary>
		[Fact]
		public void LikePopupOpensThePage() {
			using (GameRun run = Boot(stopAt: "popup_like")) {
				Assert.DoesNotContain(run.Log, l => l.Contains("/game/transaction/products"));
				Assert.True(run.Press("POPUP_LIKE", "btn_like_us"), run.Tail());
				Assert.True(Logged(run, "social.example/pages/game-page", 60), run.Tail());
				Assert.True(Logged(run, "/game/transaction/products", 300), run.Tail());
			}
		}

		/// <summary>Signed in with Facebook, a furniture bought from the shop (the buy ring's accept) posts its
		/// Open Graph "buy" story through the Facebook stand-in.</summary>
		[Fact]
		public void PurchasePostsItsOpenGraphStory() {
			using (GameRun run = Boot(facebook: true)) {
				Assert.True(OpenFromMall(run, "btn_furnitures", "popup_furnitures_shop"), run.Tail());
				Assert.True(run.TapItem(160), run.Tail());
				Assert.True(run.DropInRoom(), run.Tail());
				int from = run.Log.Count;
				Assert.True(run.Press("CURSOR_CIRCLE", "mc_fct_accept"), run.Tail());
				Assert.True(run.RunUntil(() => run.Log.Skip(from).Any(l => l.StartsWith("FB (stand-in)") && l.Contains("POST") && l.Contains(":buy")), 300), run.Tail());
			}
		}

		/// <summary>Signed in with Facebook, the HUD gift button opens the friend picker; picking a friend and
		/// sending makes a Facebook request that the server turns into the friend's pending item.</summary>
		[Fact]
		public void HudGiftThroughTheFriendPicker() {
			using (GameRun run = Boot(facebook: true)) {
				int before = run.Server.FindPlayer(101).PendingItems.Count + run.Server.FindPlayer(102).PendingItems.Count;
				Assert.True(run.Press("FOOTER_BUDDY", "btn_more_gift"), run.Tail());
				Assert.True(WaitOpen(run, "popup_get_friend_list"), run.Tail());
				Assert.True(run.RunUntil(() => PopupManager.instance.currentPopup.GetComponentsInChildren<GUIButton>().Any(b => b.buttonName == "btn_0"), 300), run.Tail());
				Assert.True(run.Press("POPUP_SELECT_FRIEND", "btn_0"), run.Tail());
				Assert.True(run.Press("POPUP_SELECT_FRIEND", "btn_gift"), run.Tail());
				Assert.True(Logged(run, "/game/facebook/validaterequests", 600), run.Tail());
				Assert.True(run.RunUntil(() => run.Server.FindPlayer(101).PendingItems.Count + run.Server.FindPlayer(102).PendingItems.Count == before + 1, 300), run.Tail());
			}
		}

		/// <summary>Signed in with Facebook, a haircut bought in the hair salon offers popup_share_screen_shot when
		/// the salon closes; its share button sends the before / after picture through the Facebook stand-in.</summary>
		[Fact]
		public void HaircutScreenshotShared() {
			using (GameRun run = Boot(facebook: true)) {
				Assert.True(OpenFromMall(run, "btn_hairstyle", "popup_buy_hair"), run.Tail());
				Assert.True(run.TapItem(651), run.Tail());
				Assert.True(run.Press("popup_buy_hair", "btn_buy"), run.Tail());
				Assert.True(WaitOpen(run, "popup_confirm_buy_sell"), run.Tail());
				Assert.True(run.Press("popup_confirm_buy_sell", "btn_yes_price"), run.Tail());
				Assert.True(run.RunUntil(() => Sent(run, WSConst.ActionType.TYPE_SETPHYSICATTR) > 0, 3000), run.Tail());
				Assert.True(WaitOpen(run, "popup_buy_hair"), "popup " + PopupManager.instance.CurrentPopupType + " " + run.Tail());
				Assert.True(run.Press("popup_buy_hair", "btn_close"), run.Tail());
				Assert.True(WaitOpen(run, "popup_share_screen_shot"), "popup " + PopupManager.instance.CurrentPopupType + " " + run.Tail());
				run.Wait(30);
				int from = run.Log.Count;
				Assert.True(run.Press("popup_share_screen_shot", "btn_share"), run.Tail());
				Assert.True(run.RunUntil(() => run.Log.Skip(from).Any(l => l.StartsWith("FB (stand-in)") && l.Contains("me/photos")), 300), run.Tail());
			}
		}
	}
}
