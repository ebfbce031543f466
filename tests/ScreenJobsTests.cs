/*
 * Covers screens reached from the main UI: drawing cards, the friend list and its details, friend
 * requests and following, the beach head's build and conquest, composing items and the help list.
 * Each test changes test1's account on GameHost.Server before logging in when it needs certain
 * data, and restores it in finally, as the account is shared by every test. Steps are driven by
 * sending OnClick to named objects or rows and waiting with RunUntil until the panel under
 * GUIListener exists and its rows are filled. Shows, NewPlayer and Players are small helpers for
 * reading labels, adding accounts and listing row names.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using myth;

public class ScreenJobsTests
{
	static bool Shows(Component root, string text)
	{
		// True when any label under root has exactly this text; used to find the short note
		// popups.
		foreach (UILabel l in root.GetComponentsInChildren<UILabel>())
		{
			if (l.text == text)
			{
				return true;
			}
		}
		return false;
	}

	[Fact]
	public void DrawingACardPaysForItAndShowsTheCard()
	{
		GameHost.Reset();
		Account a = GameHost.Server.Find("test1");
		// The old values and copies are taken before the account is changed, so finally can put
		// them back.
		int silver = a.silver, gold = a.gold;
		Dictionary<int, int> cards = new Dictionary<int, int>(a.cards);
		List<int> pool = GameHost.Server.Data.drawCards;
		// 25000 silver covers one 20000 draw but not six at 100000; 200 gold covers the gold
		// pack's reduced price of 193.
		a.silver = 25000;
		a.gold = 200;
		try
		{
			Globals globals = GameHost.LoginAs("test1", "123456");
			Actor player = globals.PlayerManager.GetMainPlayer();
			int owned = player.m_property.m_CardPro.m_CardList.Count;
			GameHost.Named("ShopBtn").SendMessage("OnClick", null);
			Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.shopUI != null; }));
			GameHost.Named("DrawCardBtn").SendMessage("OnClick", null);
			Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.drawCardUI != null; }));
			ItemDrawCard[] rows = globals.GUIListener.drawCardUI.ScrollList.GetComponentsInChildren<ItemDrawCard>();
			Assert.Equal(3, rows.Length);
			// the server's activity on the gold pack: a price cut of discount 1 (0.78) and its extra card
			Assert.Equal("[fff900]193 gold per draw", rows[1].CardLabel.text);
			Assert.Equal("Card_40220", rows[1].IconSlots[1].GetComponentInChildren<UISprite>().spriteName);
			ItemDrawCard item = rows[2];
			Assert.Equal("Silver Pack", item.NameLabel.text);
			Assert.Equal("[fff900]20000 silver per draw", item.CardLabel.text);
			Assert.Equal("[fff900]100000 silver for six draws", item.ContCardLabel.text);

			// six draws cost more than the player has: only a note, no request
			item.transform.Find("DrawCardContinusBtn").gameObject.SendMessage("OnClick", item.gameObject);
			GameHost.Step(2);
			Assert.Null(globals.GUIListener.tipsUI);
			// The note "Not enough silver" is shown and no confirm tip is opened, so no request is
			// sent.
			Assert.True(Shows(globals.PopupNumberManager, "Not enough silver"));

			item.transform.Find("DrawCardBtn").gameObject.SendMessage("OnClick", item.gameObject);
			// A single draw the player can afford asks first through the tips window.
			Assert.Equal("Draw a card?", globals.GUIListener.tipsUI.DescLabel.text);
			GameHost.Named("ConfirmBtn").SendMessage("OnClick", null);
			Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.singleCardUI != null && globals.GUIListener.singleCardUI.m_NameVal.text != string.Empty; }));
			Assert.Equal(6, player.m_property.m_CardPro.m_CardBagID);
			Assert.Equal(0, player.m_property.m_CardPro.m_CardType);
			// 25000 minus the 20000 draw leaves 5000, on the server and on the client alike.
			Assert.Equal(5000, a.silver);
			Assert.Equal(5000, player.m_property.m_mainPro.m_silver);
			Assert.Equal(cards.Count + 1, a.cards.Count);
			Assert.Equal(owned + 1, player.m_property.m_CardPro.m_CardList.Count);
			// The new card is taken to be the one with the largest key: with keys 1 and 2 before
			// the draw and 3 added, inst is 3.
			int inst = 0;
			foreach (int k in a.cards.Keys)
			{
				inst = System.Math.Max(inst, k);
			}
			CardInfo drawn = player.m_property.m_CardPro.GetCard(inst);
			// a.cards maps each card key to a card id, which must match the client's copy of the
			// card.
			Assert.Equal(a.cards[inst], drawn.id);
			Assert.Equal(1, drawn.level);
			Assert.Equal(globals.CardManager.GetCardData(drawn.id).m_CardName, globals.GUIListener.singleCardUI.m_NameVal.text);
			Assert.Equal("1/" + globals.CardManager.GetCardData(drawn.id).m_MaxLevel, globals.GUIListener.singleCardUI.m_MaxLevel.text);
			// The draw scene shows the drawn card as a child named Card.
			Assert.NotNull(globals.GUIListener.drawCardScene.CardSlots[0].transform.Find("Card"));

			// the gold pack costs its activity's price, which the player's gold covers though the full price does not,
			// and draws its cards of three stars or more (not the two-star Bandit) or the activity's extra cards
			GameHost.Server.Data.drawCards = new List<int> { 15101 };
			// ReturnBtn leaves the single-card view; the draw list is built again, so the gold row
			// is looked up afresh.
			Click(globals.GUIListener.singleCardUI.DrawCardWnd.transform.Find("ReturnBtn").gameObject);
			Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.drawCardUI != null && globals.GUIListener.singleCardUI == null; }));
			item = globals.GUIListener.drawCardUI.ScrollList.GetComponentsInChildren<ItemDrawCard>()[1];
			item.transform.Find("DrawCardBtn").gameObject.SendMessage("OnClick", item.gameObject);
			GameHost.Named("ConfirmBtn").SendMessage("OnClick", null);
			// 200 gold minus 193 leaves 7, which also shows that the reduced price was charged
			// rather than the full one.
			Assert.True(GameHost.RunUntil(delegate { return player.m_property.m_mainPro.m_gold == 7 && globals.GUIListener.singleCardUI != null && globals.GUIListener.singleCardUI.m_NameVal.text != string.Empty; }));
			// Either of the two names the comment above allows; which one comes out can vary from
			// run to run.
			Assert.Contains(globals.GUIListener.singleCardUI.m_NameVal.text, new string[] { "Nomad Lord", "Forest Ranger" });
			Assert.Equal(7, a.gold);
			Assert.Empty(Player.Errors);
		}
		finally
		{
			a.silver = silver;
			a.gold = gold;
			a.cards = cards;
			// The draw pool is put back along with the account values.
			GameHost.Server.Data.drawCards = pool;
		}
	}

	static void Click(GameObject go)
	{
		go.SendMessage("OnClick", go);
	}

	// A player of the server stand-in that no other test logs in, led by a level-1 Forest Ranger.
	static Account NewPlayer(string name, int level)
	{
		Account a = new Account();
		// Eight hex digits of a new GUID make a uid that does not clash with other runs or other
		// accounts.
		a.uid = "social_" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
		a.name = name;
		a.level = level;
		a.cards[1] = 40220;
		a.sandbox[0] = 1;
		lock (GameHost.Server.Lock)
		{
			// The id comes from the account count, read and added under one lock so two calls
			// cannot get the same id; with 12 accounts the id is 40012.
			a.id = 40000 + GameHost.Server.Data.accounts.Count;
			GameHost.Server.Data.accounts.Add(a);
		}
		return a;
	}

	[Fact]
	public void FriendsInTheGameComeFirstAndOpenTheirDetails()
	{
		GameHost.Reset();
		Account a = GameHost.Server.Find("test1");
		List<int> friends = a.friends;
		Account erin = NewPlayer("Erin", 7);
		Account finn = NewPlayer("Finn", 9);
		long expire;
		// Finn gets a session, and he is listed first with his ReadFlag on even though a.friends
		// lists Erin first.
		GameHost.Server.Issue(finn.uid, out expire);
		a.friends = new List<int> { erin.id, finn.id };
		try
		{
			Globals globals = GameHost.LoginAs("test1", "123456");
			GUIListener gl = globals.GUIListener;
			Click(GameHost.Named("SocialBtn"));
			Assert.True(GameHost.RunUntil(delegate { return gl.friendUI != null; }));
			ItemActive[] rows = gl.friendUI.ScrollList.GetComponentsInChildren<ItemActive>();
			Assert.Equal(2, rows.Length);
			Assert.Equal("Finn", rows[0].TitleLabel.text);
			Assert.True(rows[0].ReadFlag.active);
			Assert.Equal("Erin", rows[1].TitleLabel.text);
			Assert.False(rows[1].ReadFlag.active);

			Click(rows[1].gameObject);
			Assert.True(GameHost.RunUntil(delegate { return gl.friendDetailUI != null; }));
			Assert.Equal("Erin", gl.friendDetailUI.NameLabel.text);
			Assert.Equal("Lv7", gl.friendDetailUI.LevelLabel.text);
			// Erin's team card is the level-1 card NewPlayer gives her, shown as Lv1.
			Assert.Equal("Lv1", gl.friendDetailUI.CardLevelLabel.text);
			Assert.NotNull(gl.friendDetailUI.IconSlot.transform.Find("Card_40220"));
			Assert.Empty(Player.Errors);
		}
		finally
		{
			a.friends = friends;
		}
	}

	static string[] Players(SocialUI ui)
	{
		// Each row's title text, in row order.
		return System.Array.ConvertAll(ui.ScrollList.GetComponentsInChildren<ItemActive>(), delegate(ItemActive r) { return r.TitleLabel.text; });
	}

	[Fact]
	public void FriendRequestMessagesListAndClearWhenAnswered()
	{
		GameHost.Reset();
		Account a = GameHost.Server.Find("test1");
		List<Note> notes = new List<Note>(a.notes);
		List<int> friends = new List<int>(a.friends);
		// Dave's notes are cleared in finally because following him adds one.
		Account daveAccount = GameHost.Server.Find("test3");
		try
		{
			Globals globals = GameHost.LoginAs("test1", "123456");
			GUIListener gl = globals.GUIListener;
			Click(GameHost.Named("SocialBtn"));
			Assert.True(GameHost.RunUntil(delegate { return gl.friendUI != null; }));
			Click(GameHost.Named("MessageBtn"));
			Assert.True(GameHost.RunUntil(delegate { return gl.socialMsgUI != null && gl.socialMsgUI.PanelScrollList.GetComponentsInChildren<ItemSocialMessage>().Length == 1; }));
			SocialMessageUI ui = gl.socialMsgUI;
			ItemSocialMessage row = ui.PanelScrollList.GetComponentInChildren<ItemSocialMessage>();
			Assert.Equal("Bob", row.NameLabel.text);
			Assert.Equal("wants to be your friend.", row.DescLabel.text);
			Assert.Equal("My ID:", ui.m_MyIdStr.text);
			Assert.Equal("10001", ui.m_MyId.text);
			// The third button of the group is pressed, marking the message tab as current.
			Assert.True(ui.m_BtnGroup[2].isPressed);

			// Accepting removes the row and the client's message at once; the server drops test1's
			// note a little later, hence the wait.
			Click(row.transform.Find("OkBtn").gameObject);
			GameHost.Step(5);
			Assert.Empty(ui.PanelScrollList.GetComponentsInChildren<ItemSocialMessage>());
			Assert.Empty(globals.PlayerManager.GetMainPlayer().m_property.m_FriendPro.m_MsgList);
			Assert.True(GameHost.RunUntil(delegate { return a.notes.Count == 0; }));

			// the add-friend tab lists the players not followed (Dave, not Bob); one of them is offered to follow
			Click(GameHost.Named("AddFriendBtn"));
			Assert.True(GameHost.RunUntil(delegate { return gl.friendUI != null; }));
			Assert.True(gl.friendUI.AddConcernWnd.active);
			ItemActive dave = null;
			// Bob must not be offered, and Dave must be; if Dave were missing, dave would stay
			// null and the Click below would throw.
			foreach (ItemActive player in gl.friendUI.ScrollList.GetComponentsInChildren<ItemActive>())
			{
				Assert.NotEqual("Bob", player.TitleLabel.text);
				if (player.TitleLabel.text == "Dave")
				{
					dave = player;
				}
			}
			Click(dave.gameObject);
			Assert.True(GameHost.RunUntil(delegate { return gl.addConcernUI != null; }));
			Assert.Equal("Lv8", gl.addConcernUI.LevelLabel.text);

			// following Dave: a friend note for him, the add list back without him, and he is among my friends
			Click(gl.addConcernUI.transform.Find("ConcernBtn").gameObject);
			Assert.True(GameHost.RunUntil(delegate { return gl.addConcernUI == null && gl.friendUI != null && Players(gl.friendUI).Length > 0; }));
			Assert.DoesNotContain("Dave", Players(gl.friendUI));
			// The note added last for Dave comes from test1's player, Alice.
			Assert.Equal("Alice", daveAccount.notes[daveAccount.notes.Count - 1].fromName);
			Click(GameHost.Named("MessageBtn"));
			Assert.True(GameHost.RunUntil(delegate { return gl.socialMsgUI != null; }));
			Click(GameHost.Named("MyFriendBtn"));
			// Going through the message tab and back to my friends rebuilds the list, now with
			// Dave in it.
			Assert.True(GameHost.RunUntil(delegate { return gl.friendUI != null && gl.friendUI.MyConcernWnd.active; }));
			Assert.Contains("Dave", Players(gl.friendUI));
			Assert.Empty(Player.Errors);
		}
		finally
		{
			a.notes = notes;
			a.friends = friends;
			daveAccount.notes.Clear();
		}
	}

	// The beach head's build lists the cards for the building; its conquest lists the players the server holds, and
	// the PvP screen shows the chosen one's team.
	[Fact]
	public void BeachHeadListsCardsForABuildAndConquersAChosenTarget()
	{
		GameHost.Reset();
		Globals globals = GameHost.LoginAs("test1", "123456");
		GUIListener gl = globals.GUIListener;
		Click(GameHost.Named("BeachHeadBtn"));
		Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadMainUI != null; }));
		Click(GameHost.Named("BuildBtn"));
		Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadBuildUI != null; }));
		Click(GameHost.Named("SelectCardBtn"));
		Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadSelectCard != null; }));
		ItemBeachHeadSelectCard[] rows = gl.beachHeadSelectCard.ScrollList.GetComponentsInChildren<ItemBeachHeadSelectCard>();
		Assert.Equal(3, rows.Length);
		ItemBeachHeadSelectCard team = rows[0];
		ItemBeachHeadSelectCard free = rows[2];
		Assert.Equal("Bandit", team.NameLabel.text);
		Assert.Equal("In the battle team", team.TipsLabel.text);
		// A card in the battle team cannot be picked, so its checkbox is hidden.
		Assert.False(team.checkBox.gameObject.active);
		Assert.Equal("Forest Ranger", free.NameLabel.text);
		Assert.Equal("Stamina 55 +0.55%", free.DescLabel.text);
		Assert.Equal(string.Empty, free.TipsLabel.text);
		// Clicking a free card's row toggles its checkbox on and then off.
		Click(free.gameObject);
		Assert.True(free.checkBox.isChecked);
		Click(free.gameObject);
		Assert.False(free.checkBox.isChecked);

		Click(GameHost.Named("BeachHeadBtn"));
		Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadMainUI != null; }));
		Click(GameHost.Named("ConquerBtn"));
		// The list fills after the panel opens, so the wait also needs child rows.
		Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadConquersUI != null && gl.beachHeadConquersUI.ScrollList.transform.GetChildCount() > 0; }));
		ItemConquer[] targets = gl.beachHeadConquersUI.ScrollList.GetComponentsInChildren<ItemConquer>();
		// the other players with a team, in the server's order
		Assert.Equal("Dave", targets[2].NameLabel.text);
		Assert.Equal("Carol", targets[3].NameLabel.text);
		// Iris is found by name anywhere in the list, without relying on her position.
		ItemConquer iris = System.Array.Find(targets, delegate(ItemConquer t) { return t.NameLabel.text == "Iris"; });
		Assert.Equal("Ruled by a king", iris.TipLabel.text);
		ItemConquer bob = targets[1];
		Assert.Equal("Bob", bob.NameLabel.text);
		Assert.Equal("General Lv12", bob.DescLabel.text);
		Assert.Equal(string.Empty, bob.TipLabel.text);
		Click(bob.gameObject);
		Assert.True(GameHost.RunUntil(delegate { return gl.pvpUI != null; }));
		PVPUI ui = gl.pvpUI;
		Assert.Equal("Bob", ui.TargetNameLabel.text);
		// The PvP screen shows Bob's rank and his team's card icon.
		Assert.Equal("3", ui.TargetRankLabel.text);
		Assert.NotNull(ui.TargetIconSlot.transform.Find("Card_40220"));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void ComposingAnItemUsesItsMaterials()
	{
		GameHost.Reset();
		Account a = GameHost.Server.Find("test1");
		// A copy, because composing changes a.items; finally restores it.
		Dictionary<int, int> items = new Dictionary<int, int>(a.items);
		try
		{
			Globals globals = GameHost.LoginAs("test1", "123456");
			PlayerPropertyMain pm = globals.PlayerManager.GetMainPlayer().m_property.m_mainPro;
			Click(GameHost.Named("ItemBtn"));
			Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.itemUI != null; }));
			ItemUI ui = globals.GUIListener.itemUI;
			ItemBox[] rows = ui.ScrollList.GetComponentsInChildren<ItemBox>();
			Assert.Equal(2, rows.Length);
			Assert.Equal("[ffff00]Steel Ingot", rows[0].NameLabel.text);
			// The material count is white when it covers the need and red when short, as with 2
			// seal shards against 5.
			Assert.Equal("[ffffff]4", rows[0].MatSlots[0].transform.Find("num").GetComponent<UILabel>().text);
			Assert.True(rows[0].ComposeBtn.isEnabled);
			// 2 seal shards of the 5 needed: the button is off
			Assert.Equal("[ff0000]2", rows[1].MatSlots[0].transform.Find("num").GetComponent<UILabel>().text);
			Assert.False(rows[1].ComposeBtn.isEnabled);

			Click(rows[0].ComposeBtn.gameObject);
			// Composing item 2 spends materials: afterwards items 1 and 2 hold 1 each, item 4
			// holds 2, and item 3, used up, is gone from the dictionary instead of kept at 0.
			Assert.True(GameHost.RunUntil(delegate { return pm.GetItemNum(2) == 1; }));
			Assert.Equal(1, pm.GetItemNum(1));
			Assert.Equal(1, a.items[1]);
			Assert.Equal(1, a.items[2]);
			Assert.Equal(2, a.items[4]);
			Assert.False(a.items.ContainsKey(3));
			rows = ui.ScrollList.GetComponentsInChildren<ItemBox>();
			// The recipe shows its new count of 1, and its button is off since what is left no
			// longer covers another compose.
			Assert.Equal("[fff900]1", rows[0].IconSlot.transform.Find("num").GetComponent<UILabel>().text);
			Assert.False(rows[0].ComposeBtn.isEnabled);

			// a material's details
			Click(rows[0].MatSlots[0]);
			Assert.True(ui.CrackInfoWnd.gameObject.active);
			Assert.Equal("Iron Ore", ui.CrackInfoWnd.m_CrackName.text);
			Assert.Equal("Smelted into steel.", ui.CrackInfoWnd.m_CrackDesc.text);
			Click(ui.CrackInfoWnd.transform.Find("ReturnBtn").gameObject);
			// Five frames for the info window to close after ReturnBtn.
			GameHost.Step(5);
			Assert.False(ui.CrackInfoWnd.gameObject.active);
			Assert.Empty(Player.Errors);
		}
		finally
		{
			a.items = items;
		}
	}

	[Fact]
	public void HelpListShowsTheChosenTopicAndCountsReads()
	{
		GameHost.Reset();
		Globals globals = GameHost.LoginAs("test1", "123456");
		Click(GameHost.Named("HelpBtn"));
		Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.helpUI != null; }));
		HelpUI ui = globals.GUIListener.helpUI;
		ItemHelp[] rows = ui.ScrollList.GetComponentsInChildren<ItemHelp>();
		// Four topics, the content window hidden until one is chosen.
		Assert.Equal(4, rows.Length);
		Assert.Equal("Beach heads", rows[3].NameLabel.text);
		Assert.False(ui.ContentWnd.active);

		// Clicking a row opens that topic; a second click switches the content to the other topic.
		rows[2].gameObject.SendMessage("OnClick", rows[2].gameObject);
		Assert.True(ui.ContentWnd.active);
		Assert.Equal("Promotion", ui.TitleLabel.text);
		Assert.Equal("A card at its top level can be promoted with the cards and items it needs.", ui.ContentLabel.text);
		rows[0].gameObject.SendMessage("OnClick", rows[0].gameObject);
		Assert.Equal("Battles", ui.TitleLabel.text);

		// the two reads are reported once, then the count starts again
		System.IO.TextWriter stdout = System.Console.Out;
		System.IO.StringWriter log = new System.IO.StringWriter();
		System.Console.SetOut(log);
		try
		{
			globals.DataAnalysisManager.CollectData(DataAnalysisManager.DataAnalysisType.ReadHelp);
			globals.DataAnalysisManager.CollectData(DataAnalysisManager.DataAnalysisType.ReadHelp);
		}
		finally
		{
			System.Console.SetOut(stdout);
		}
		// Split leaves one more piece than there are matches: exactly one report line with the
		// count 2 gives two pieces, hence the minus one.
		Assert.Equal(1, log.ToString().Split("analytics: ID27 2").Length - 1);
		Assert.DoesNotContain("analytics: ID27 0", log.ToString());
		Assert.Empty(Player.Errors);
	}
}
