/*
 * Plays the card screens through clicks against a fresh account per test, and checks both the
 * labels and the server's account data. Seed builds the account and AddCard fills its cards before
 * login. Sandbox entries map a team slot to a card instance, as the team-slot test shows. Rows,
 * Row, Icon and MatNum read the built UI back, and Click sends the same OnClick message the
 * buttons handle. Most waits poll with RunUntil, because the server's answers arrive over later
 * frames.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

// Jobs 10-13: card bag, card view, card level-up and card transform, each on an account of its own.
public class CardTests
{
	[Fact]
	public void CardBagSellsTheTickedCardForTheServersSilver()
	{
		Account a = Seed(1000);
		AddCard(a, 1, 15101, 3);
		AddCard(a, 2, 21109, 1);
		AddCard(a, 3, 22110, 2);
		// Team slot 0 holds instance 1, the Bandit. In the sell list that row carries the team
		// flag and cannot be ticked.
		a.sandbox[0] = 1;
		Globals globals = GameHost.LoginAs(a.uid, a.password);
		GUIListener gl = globals.GUIListener;

		Click("AllCardBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.allCardHeadUI != null; }));
		Click("CardBagBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.cardBagUI != null && Rows<ItemJiangxinCard>(gl.cardBagUI.CardScrollList).Count == 3; }));
		CardBagUI bag = gl.cardBagUI;
		GameHost.Step(10);
		// The bag replaces the card-head screen as the global screen instead of opening on top of
		// it.
		Assert.Same(bag, gl.GlobalObj);
		Assert.True(gl.allCardHeadUI == null);
		Assert.Equal("3/44", bag.TotalCardNumLabel.text);
		Assert.Equal(new string[] { "Bandit", "Forest Ranger", "Storm Mage" }, Rows<ItemJiangxinCard>(bag.CardScrollList).ConvertAll(delegate(ItemJiangxinCard r) { return r.NameLabel.text; }));

		Click("JiangxinSellBtn");
		Assert.True(GameHost.RunUntil(delegate { return Rows<ItemSellCardInfo>(bag.CardScrollList).Count == 3; }));
		GameHost.Step(10);
		List<ItemSellCardInfo> rows = Rows<ItemSellCardInfo>(bag.CardScrollList);
		// Sell mode lists the cards in the reverse of the bag's name order.
		Assert.Equal(new string[] { "Storm Mage", "Forest Ranger", "Bandit" }, rows.ConvertAll(delegate(ItemSellCardInfo r) { return r.NameLabel.text; }));
		Assert.True(rows[2].TeamFlag.active);
		Click(rows[0].gameObject);
		// Ticking the Storm Mage and the team's Bandit counts only one card, so the click on the
		// team card is ignored. The 194 is the Storm Mage's price alone.
		Click(rows[2].gameObject);
		Assert.Equal("1", bag.SelectSellCardNumLabel.text);
		Assert.Equal("194", bag.TotalSellPriceLabel.text);

		Click("SellOkBtn");
		// The tip is read at once, before the server answers. The silver then goes from 1000 to
		// 1194 on both the client and the account.
		Assert.Equal("Sold 1 card(s) for 194 silver.", gl.tipsUI.DescLabel.text);
		PlayerProperty p = globals.PlayerManager.GetMainPlayer().m_property;
		Assert.True(GameHost.RunUntil(delegate { return p.m_mainPro.m_silver == 1194; }));
		Assert.Equal(1194, a.silver);
		Assert.False(a.cards.ContainsKey(2));
		Assert.Null(p.m_CardPro.GetCard(2));
		// Once the answer arrives, the sold row leaves the list and the tick count goes back to
		// zero.
		Assert.True(GameHost.RunUntil(delegate { return Rows<ItemSellCardInfo>(bag.CardScrollList).Count == 2; }));
		Assert.Equal("0", bag.SelectSellCardNumLabel.text);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void TeamSlotPicksMembersWithinTheLeadershipCap()
	{
		Account a = Seed(1000);
		AddCard(a, 1, 15101, 1);
		AddCard(a, 2, 21109, 1);
		AddCard(a, 3, 22110, 1);
		AddCard(a, 4, 40220, 1);
		// Slots 0 and 1 hold the Bandit and the Storm Mage, which already use 16 of the 28
		// leadership.
		a.sandbox[0] = 1;
		a.sandbox[1] = 2;
		Globals globals = GameHost.LoginAs(a.uid, a.password);
		GUIListener gl = globals.GUIListener;
		Assert.Equal("Card_21109", Icon(gl.mainPageUI, 1));

		Click("slot1");
		Assert.True(GameHost.RunUntil(delegate { return gl.cardBagUI != null && Rows<ItemSelectCard>(gl.cardBagUI.CardScrollList).Count == 4; }));
		GameHost.Step(10);
		CardBagUI bag = gl.cardBagUI;
		Assert.Equal(CardBagUI.BagType.BT_SelectMember, bag.m_CardBagType);
		Assert.Equal("16[ffffff]/28", bag.TotalLeadershipLabel.text);
		ItemSelectCard ranger = Row(bag, "Forest Ranger");
		ItemSelectCard lord = Row(bag, "Nomad Lord");
		Click(ranger.gameObject);
		Click(lord.gameObject);
		Assert.True(ranger.checkBox.isChecked);
		// Adding the Forest Ranger brings the total from 16 to 26. The Nomad Lord would pass 28,
		// so its tick is refused.
		Assert.False(lord.checkBox.isChecked);
		Assert.Equal("26[ffffff]/28", bag.TotalLeadershipLabel.text);
		// The count of 2 includes a card already in the team besides the newly ticked Ranger.
		Assert.Equal("2", bag.SelectCardNumLabel.text);

		Click("OkBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.mainPageUI != null && Icon(gl.mainPageUI, 2) == "Card_22110"; }));
		// Confirming writes instance 3 into team slot 2 on the account.
		Assert.Equal(3L, a.sandbox[2]);

		// a member picked as leader leaves its member slot
		GameHost.Step(10);
		Click("slot0");
		// Slot 0 opens the bag in leader mode. The wait also needs the Ranger's row to be built
		// before it is clicked.
		Assert.True(GameHost.RunUntil(delegate { return gl.cardBagUI != null && gl.cardBagUI.m_CardBagType == CardBagUI.BagType.BT_SelectMainCard && Row(gl.cardBagUI, "Forest Ranger") != null; }));
		Click(Row(gl.cardBagUI, "Forest Ranger").gameObject);
		Assert.True(GameHost.RunUntil(delegate { return gl.mainPageUI != null && Icon(gl.mainPageUI, 0) == "Card_22110"; }));
		// Picking the Ranger as leader clears slot 2, both on the page and on the account.
		Assert.Null(Icon(gl.mainPageUI, 2));
		Assert.False(a.sandbox.ContainsKey(2));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void CardHeadOpensTheSingleCardView()
	{
		Account a = Seed(1000);
		AddCard(a, 1, 21109, 7);
		Globals globals = GameHost.LoginAs(a.uid, a.password);
		GUIListener gl = globals.GUIListener;

		Click("AllCardBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.allCardHeadUI != null; }));
		Assert.Equal("1", gl.allCardHeadUI.CardNumLabel.text);
		Click("Card_21109");
		SingleCardUI view = gl.singleCardUI;
		Assert.NotNull(view);
		Assert.Equal("Storm Mage", view.m_NameVal.text);
		// Level 7 out of the card's maximum of 40.
		Assert.Equal("7/40", view.m_MaxLevel.text);
		Assert.Equal("226", view.m_AttackFactor.text);
		Assert.Equal("732", view.m_LifeFactor.text);
		Assert.Equal("Arm Archer", view.m_Title1.text);
		Assert.NotNull(view.m_Icon.transform.Find("Card_21109"));
		// The view holds the card's icon plus a cardfresh child. When opened from the card head,
		// it shows the single-card window and not the draw window.
		Assert.NotNull(view.m_Icon.transform.Find("cardfresh"));
		Assert.True(view.SingleCardWnd.active);
		Assert.False(view.DrawCardWnd.active);

		Click("CloseBtn");
		GameHost.Step(1);
		// Closing removes the view after a frame and hands the global screen back to the card
		// head.
		Assert.True(gl.singleCardUI == null);
		Assert.Same(gl.allCardHeadUI, gl.GlobalObj);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void SixDrawnCardsPageByDragAndWrapAround()
	{
		Account a = Seed(100000);
		Globals globals = GameHost.LoginAs(a.uid, a.password);
		GUIListener gl = globals.GUIListener;
		Click("ShopBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.shopUI != null; }));
		Click("DrawCardBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.drawCardUI != null; }));
		// Child 2 of the shop's list is the pack whose continuous draw yields six cards.
		Transform silverPack = gl.drawCardUI.ScrollList.transform.GetChild(2);
		Click(silverPack.Find("DrawCardContinusBtn").gameObject);
		// Bandits (no leader skill) and Storm Mages (a leader skill and another flag)
		List<int> pool = GameHost.Server.Data.drawCards;
		// The pool is narrowed to two cards so every page has a known kind. The old pool is put
		// back before any assert, so a failed wait still leaves it intact.
		GameHost.Server.Data.drawCards = new List<int> { 15101, 21109 };
		Click("ConfirmBtn");
		bool drawn = GameHost.RunUntil(delegate { return gl.singleCardUI != null && gl.singleCardUI.m_NameVal.text != string.Empty; });
		GameHost.Server.Data.drawCards = pool;
		Assert.True(drawn);
		// The server numbers the six new cards 1 to 6, in the order it drew them.
		string[] names = new string[6];
		for (int i = 0; i < 6; i++)
		{
			// Instance keys 1 to 6 hold the drawn card ids, turned into names through the card
			// data.
			names[i] = globals.CardManager.GetCardData(a.cards[i + 1]).m_CardName;
		}
		SingleCardUI view = gl.singleCardUI;
		GameHost.Step(1);
		Assert.True(view.ArrowWnd.active);
		Assert.True(view.DrawCardWnd.active);
		Assert.Equal(names[0], view.m_NameVal.text);
		UIDraggablePanel drag = view.DraggablePanel.GetComponent<UIDraggablePanel>();
		// Dragging 200 to the right from the first page wraps round to the sixth; 200 to the left
		// comes back.
		drag.Drag(new Vector3(200f, 0f, 0f));
		Assert.Equal(names[5], view.m_NameVal.text);
		drag.Drag(new Vector3(-200f, 0f, 0f));
		Assert.Equal(names[0], view.m_NameVal.text);
		drag.Drag(new Vector3(-200f, 0f, 0f));
		Assert.Equal(names[1], view.m_NameVal.text);
		Assert.Equal("1/" + globals.CardManager.GetCardData(a.cards[2]).m_MaxLevel, view.m_MaxLevel.text);
		// A drag of 100 is too short to turn the page, so the second card stays.
		drag.Drag(new Vector3(100f, 0f, 0f));
		Assert.Equal(names[1], view.m_NameVal.text);

		// back to the start, and round the pages once more: each shows its card's one flag, and the fourth point
		// with a leader skill
		drag.Drag(new Vector3(-100f, 0f, 0f));
		for (int i = 2; i <= 7; i++)
		{
			drag.Drag(new Vector3(-200f, 0f, 0f));
			GameHost.Step(1);
			// The expression i % 6 + 1 runs 3, 4, 5, 6, then wraps to 1 and 2. At i = 6 it is 6 %
			// 6 + 1 = 1, the first card again.
			CardData cd = globals.CardManager.GetCardData(a.cards[i % 6 + 1]);
			Assert.Equal(cd.m_CardName, view.m_NameVal.text);
			Assert.Equal(1, view.FlagSlot.transform.GetChildCount());
			// The fourth point shows only when the card has a leader-skill description.
			Assert.Equal(cd.m_MainSkillDesc != string.Empty, view.m_point[3].gameObject.active);
		}
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void LevelupPicksACardThenItsMaterials()
	{
		Account a = Seed(1000);
		AddCard(a, 1, 10301, 10);
		AddCard(a, 2, 15101, 1);
		AddCard(a, 3, 100003, 1);
		AddCard(a, 4, 10302, 40);
		Globals globals = GameHost.LoginAs(a.uid, a.password);
		GUIListener gl = globals.GUIListener;
		LangManager lang = globals.LangManager;

		Click("AllCardBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.allCardHeadUI != null; }));
		Click("LevelupBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.selectCardLvlup != null; }));
		List<ItemCardLevelup> rows = Rows<ItemCardLevelup>(gl.selectCardLvlup.ScrollList);
		// Each row's tip is a coloured language string, so the expected values are built through
		// the same GetString ids.
		Assert.Equal(new string[] { "[00ff00]" + lang.GetString(64), "[00ff00]" + lang.GetString(64), "[ff0000]" + lang.GetString(61), "[fff900]" + lang.GetString(56) },
			rows.ConvertAll(delegate(ItemCardLevelup r) { return r.TipLabel.text; }));
		Click(rows[0].gameObject);
		GameHost.Step(2);
		// A click made right after the list opens is ignored. Sleeping past a second lets the next
		// click through.
		Assert.Null(gl.cardLvlup);
		Thread.Sleep(1100);
		Click(rows[0].gameObject);
		Assert.True(GameHost.RunUntil(delegate { return gl.cardLvlup != null; }));
		Assert.Equal("Iron Guard", gl.cardLvlup.NameLabel.text);
		// Level 10 of the Iron Guard's 30.
		Assert.Equal("10/30", gl.cardLvlup.LevelLabel.text);

		Click("MatSlots0");
		Assert.True(GameHost.RunUntil(delegate { return gl.selectSacrificeUI != null; }));
		List<ItemSellCardInfo> mats = Rows<ItemSellCardInfo>(gl.selectSacrificeUI.ScrollList);
		// Only the three other cards are offered as materials; the card being levelled is not
		// among them.
		Assert.Equal(3, mats.Count);
		Click(mats.Find(delegate(ItemSellCardInfo r) { return r.NameLabel.text == "Bandit"; }).gameObject);
		Assert.Equal("1", gl.selectSacrificeUI.SelectNumLabel.text);

		Click("OkBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.cardLvlup != null && gl.selectSacrificeUI == null; }));
		// The first material slot now holds the Bandit's instance 2 and shows its icon.
		Assert.Equal(2, gl.cardLvlup.MatSlots[0].GetComponent<CardLevelupSlotInfo>().m_InstID);
		Assert.Equal("Card_15101", gl.cardLvlup.MatSlots[0].transform.Find("Icon").GetComponent<UISprite>().spriteName);
		Assert.Same(gl.cardLvlup, gl.GlobalObj);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void TransformTurnsAMaxLevelCardIntoItsTarget()
	{
		Account a = Seed(1000);
		AddCard(a, 1, 10301, 30);
		AddCard(a, 2, 10301, 1);
		AddCard(a, 3, 100003, 1);
		AddCard(a, 4, 100003, 1);
		AddCard(a, 5, 15101, 1);
		a.sandbox[0] = 5;
		Globals globals = GameHost.LoginAs(a.uid, a.password);
		GUIListener gl = globals.GUIListener;

		// From the level-up list: a card at its maximum level offers its transform.
		Click("AllCardBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.allCardHeadUI != null; }));
		Click("LevelupBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.selectCardLvlup != null; }));
		Thread.Sleep(1100);
		// After the sleep the click counts. Child 0 is the level-30 card, and its confirm opens
		// the transform screen instead of the level-up.
		Click(gl.selectCardLvlup.ScrollList.transform.GetChild(0).gameObject);
		Click("ConfirmBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.cardZhuanUI != null; }));
		CardZhuanUI ui = gl.cardZhuanUI;
		GameHost.Step(4);
		Assert.Equal("30/30", ui.LevelLabel.text);
		Assert.Equal("300", ui.AttackLabel.text);
		// The target column shows the new maximum of 40 and attack of 400 in green, and both
		// material counts are met.
		Assert.Equal("30/[00ff00]40", ui.LevelLabel1.text);
		Assert.Equal("[00ff00]400", ui.AttackLabel1.text);
		Assert.Equal("1/1", MatNum(ui, 0));
		Assert.Equal("2/2", MatNum(ui, 1));

		Click("StartZhuanBtn");
		CardInfo card = globals.PlayerManager.GetMainPlayer().m_property.m_CardPro.GetCard(1);
		// Instance 1 keeps its key but takes the target id. Instance 2 is used up on both the
		// client and the account.
		Assert.True(GameHost.RunUntil(delegate { return card.id == 10302; }));
		Assert.Equal(10302, a.cards[1]);
		Assert.False(a.cards.ContainsKey(2));
		Assert.Null(globals.PlayerManager.GetMainPlayer().m_property.m_CardPro.GetCard(2));
		GameHost.Step(2);
		Assert.NotNull(ui.MatSlots[0].transform.Find("Effect"));
		// The slot effects play first. The wait ends once the old card icon is gone and the new
		// card's panel is built.
		Assert.True(GameHost.RunUntil(delegate { return ui.CardSlot.transform.Find("CardIcon") == null && ui.CardSlot1.transform.Find("panel") != null; }));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void TransformRefusesCardsThatAreNotReady()
	{
		Account a = Seed(1000);
		AddCard(a, 1, 10301, 20);
		AddCard(a, 2, 10301, 30);
		AddCard(a, 3, 100003, 1);
		a.sandbox[0] = 1;
		Globals globals = GameHost.LoginAs(a.uid, a.password);
		GUIListener gl = globals.GUIListener;

		gl.OnCardZhuanUIShow(1);
		Assert.True(GameHost.RunUntil(delegate { return gl.cardZhuanUI != null; }));
		// Level 20 shows in red because the card is below its maximum of 30.
		Assert.Equal("[ff0000]20[ffffff]/30", gl.cardZhuanUI.LevelLabel.text);
		Click("StartZhuanBtn");
		// The refusal is a client tip, which CancelBtn then closes.
		Assert.Equal("Level the card up to its maximum first.", gl.tipsUI.DescLabel.text);
		Click("CancelBtn");
		GameHost.Step(1);

		Click("ReturnBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.cardZhuanUI == null && gl.selectCardLvlup != null; }));
		gl.OnCardZhuanUIShow(2);
		Assert.True(GameHost.RunUntil(delegate { return gl.cardZhuanUI != null; }));
		// Card 2 is at its maximum, but slot 1 shows in red that none of the two items it needs
		// are held.
		Assert.Equal("[ff0000]0/2", MatNum(gl.cardZhuanUI, 1));
		Click("StartZhuanBtn");
		Assert.Equal("Not enough materials.", gl.tipsUI.DescLabel.text);
		// Twenty frames pass with no change on the account, which confirms nothing was sent to the
		// server.
		GameHost.Step(20);
		Assert.Equal(10301, a.cards[2]);
		Assert.True(a.cards.ContainsKey(3));
		Assert.Empty(Player.Errors);
	}

	// A fresh account of the server stand-in, so no other test sees its cards change.
	internal static Account Seed(int silver)
	{
		// Each seed resets the host first, so every test starts from a fresh login state.
		GameHost.Reset();
		Account a = new Account();
		// The uid takes the first eight hex digits of a new GUID, so each call makes a new
		// account.
		a.uid = "cards_" + Guid.NewGuid().ToString("N").Substring(0, 8);
		a.password = "pw";
		a.name = "Dora";
		a.level = 5;
		a.energy = 30;
		a.silver = silver;
		a.friend = 5;
		lock (GameHost.Server.Lock)
		{
			// The id counts up from 30000 by the number of accounts. Reading the count and adding
			// the account under one lock keeps the two together.
			a.id = 30000 + GameHost.Server.Data.accounts.Count;
			GameHost.Server.Data.accounts.Add(a);
		}
		return a;
	}

	internal static void AddCard(Account a, int inst, int cardId, int level)
	{
		// The same instance key indexes both dictionaries. Calling again with that key replaces
		// its card and level.
		a.cards[inst] = cardId;
		a.cardLevels[inst] = level;
	}

	internal static List<T> Rows<T>(GameObject list) where T : Component
	{
		List<T> rows = new List<T>();
		// Children without a T are skipped, so an index into the result need not match the child
		// index.
		for (int i = 0; i < list.transform.GetChildCount(); i++)
		{
			T row = list.transform.GetChild(i).GetComponent<T>();
			if (row != null)
			{
				rows.Add(row);
			}
		}
		return rows;
	}

	static ItemSelectCard Row(CardBagUI bag, string name)
	{
		// Returns null when no row carries that name.
		return Rows<ItemSelectCard>(bag.CardScrollList).Find(delegate(ItemSelectCard r) { return r.NameLabel.text == name; });
	}

	static string Icon(UIMainPage page, int slot)
	{
		Transform icon = page.transform.Find("slot" + slot + "/Icon");
		// An empty slot has no Icon child, so null means the slot is empty.
		return icon == null ? null : icon.GetComponent<UISprite>().spriteName;
	}

	static string MatNum(CardZhuanUI ui, int slot)
	{
		return ui.MatSlots[slot].transform.Find("num").GetComponent<UILabel>().text;
	}

	internal static void Click(string name)
	{
		Click(GameHost.Named(name));
	}

	internal static void Click(GameObject go)
	{
		// Sends OnClick with the object as its argument, the message the UI's buttons handle.
		go.SendMessage("OnClick", go);
	}
}
