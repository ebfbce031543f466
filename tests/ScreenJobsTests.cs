using System.Collections.Generic;
using UnityEngine;
using Xunit;
using myth;

public class ScreenJobsTests
{
	static GameObject[] Slots(GameObject parent, string name, int count)
	{
		GameObject[] slots = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			slots[i] = GameHost.Child(parent, name + i);
		}
		return slots;
	}

	static bool Shows(Component root, string text)
	{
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
		int silver = a.silver;
		Dictionary<int, int> cards = new Dictionary<int, int>(a.cards);
		a.silver = 25000;
		try
		{
			Globals globals = GameHost.LoginAs("test1", "123456");
			Actor player = globals.PlayerManager.GetMainPlayer();
			int owned = player.m_property.m_CardPro.m_CardList.Count;
			NetSender.Instance.SendCardDrawActivityListCmd();
			Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.drawCardUI != null; }));
			ItemDrawCard[] rows = globals.GUIListener.drawCardUI.ScrollList.GetComponentsInChildren<ItemDrawCard>();
			Assert.Equal(3, rows.Length);
			ItemDrawCard item = rows[2];
			Assert.Equal("Silver Pack", item.NameLabel.text);
			Assert.Equal("[fff900]20000 silver per draw", item.CardLabel.text);
			Assert.Equal("[fff900]100000 silver for six draws", item.ContCardLabel.text);

			// six draws cost more than the player has: only a note, no request
			item.transform.Find("DrawCardContinusBtn").gameObject.SendMessage("OnClick", item.gameObject);
			GameHost.Step(2);
			Assert.Null(globals.GUIListener.tipsUI);
			Assert.True(Shows(globals.PopupNumberManager, "Not enough silver"));

			item.transform.Find("DrawCardBtn").gameObject.SendMessage("OnClick", item.gameObject);
			Assert.Equal("Draw a card?", globals.GUIListener.tipsUI.DescLabel.text);
			GameHost.Named("ConfirmBtn").SendMessage("OnClick", null);
			Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.singleCardUI != null && globals.GUIListener.singleCardUI.m_NameVal.text != string.Empty; }));
			Assert.Equal(6, player.m_property.m_CardPro.m_CardBagID);
			Assert.Equal(0, player.m_property.m_CardPro.m_CardType);
			Assert.Equal(5000, a.silver);
			Assert.Equal(5000, player.m_property.m_mainPro.m_silver);
			Assert.Equal(cards.Count + 1, a.cards.Count);
			Assert.Equal(owned + 1, player.m_property.m_CardPro.m_CardList.Count);
			int inst = 0;
			foreach (int k in a.cards.Keys)
			{
				inst = System.Math.Max(inst, k);
			}
			CardInfo drawn = player.m_property.m_CardPro.GetCard(inst);
			Assert.Equal(a.cards[inst], drawn.id);
			Assert.Equal(1, drawn.level);
			Assert.Equal(globals.CardManager.GetCardData(drawn.id).m_CardName, globals.GUIListener.singleCardUI.m_NameVal.text);
			Assert.Equal("1/" + globals.CardManager.GetCardData(drawn.id).m_MaxLevel, globals.GUIListener.singleCardUI.m_MaxLevel.text);
			Assert.NotNull(globals.GUIListener.drawCardScene.CardSlots[0].transform.Find("Card"));
			Assert.Empty(Player.Errors);
		}
		finally
		{
			a.silver = silver;
			a.cards = cards;
		}
	}

	[Fact]
	public void FriendRequestMessagesListAndClearWhenAnswered()
	{
		GameHost.Reset();
		SocialMessageUI tpl = Prefabs.Add<SocialMessageUI>("GUI/Friend/SocialMessageUI");
		tpl.DragPanel.AddComponent<UIPanel>();
		for (int i = 0; i < 3; i++)
		{
			tpl.m_BtnGroup.Add(GameHost.Child(tpl.gameObject, "Tab" + i).AddComponent<ImageButtonController>());
		}
		tpl.ItemSoicalMsgPrefab = Prefabs.Add<ItemSocialMessage>("tests/ItemSocialMessage").gameObject;
		Globals globals = GameHost.LoginAs("test1", "123456");
		globals.GUIListener.OnSoicalMsgUIShow();
		Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.socialMsgUI != null && globals.GUIListener.socialMsgUI.PanelScrollList.GetComponentsInChildren<ItemSocialMessage>().Length == 1; }));
		SocialMessageUI ui = globals.GUIListener.socialMsgUI;
		ItemSocialMessage row = ui.PanelScrollList.GetComponentInChildren<ItemSocialMessage>();
		Assert.Equal("Bob", row.NameLabel.text);
		Assert.Equal("wants to be your friend.", row.DescLabel.text);
		Assert.Equal("My ID:", ui.m_MyIdStr.text);
		Assert.Equal("10001", ui.m_MyId.text);
		Assert.True(ui.m_BtnGroup[2].isPressed);

		row.OnOkBtnClick();
		GameHost.Step(5);
		Assert.Empty(ui.PanelScrollList.GetComponentsInChildren<ItemSocialMessage>());
		Assert.Empty(globals.PlayerManager.GetMainPlayer().m_property.m_FriendPro.m_MsgList);
		Assert.Empty(Player.Errors);

		// friends in the game come before the others
		List<BriefPlayersInfo> friends = new List<BriefPlayersInfo>();
		for (int i = 0; i < 4; i++)
		{
			BriefPlayersInfo f = new BriefPlayersInfo();
			f.id = i;
			f.inGame = i % 2 == 1;
			friends.Add(f);
		}
		friends.Sort(new ComparePlayerInfo());
		Assert.True(friends[0].inGame && friends[1].inGame);
		Assert.False(friends[2].inGame || friends[3].inGame);
	}

	[Fact]
	public void BeachHeadListsCardsForABuildAndConquerOpensTheTarget()
	{
		GameHost.Reset();
		BeachHeadSelectCard tpl = Prefabs.Add<BeachHeadSelectCard>("GUI/BeachHead/BeachHeadSelectCard");
		ItemBeachHeadSelectCard row = Prefabs.Add<ItemBeachHeadSelectCard>("tests/ItemBeachHeadSelectCard");
		row.Background.gameObject.AddComponent<BoxCollider>();
		GameHost.Child(row.Background.gameObject, "Background").AddComponent<UISprite>();
		tpl.ItemSelectCardPrefab = row.gameObject;
		PVPUI pvp = Prefabs.Add<PVPUI>("GUI/PVP/PVPUI");
		ItemConquer conquerTpl = Prefabs.Add<ItemConquer>("tests/ItemConquer");
		Globals globals = GameHost.LoginAs("test1", "123456");

		globals.GUIListener.OnBeachHeadSelectCardUIShow(BeachHeadBuildUI.BuildType.BT_Politics);
		Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.beachHeadSelectCard != null; }));
		ItemBeachHeadSelectCard[] rows = globals.GUIListener.beachHeadSelectCard.ScrollList.GetComponentsInChildren<ItemBeachHeadSelectCard>();
		Assert.Equal(3, rows.Length);
		ItemBeachHeadSelectCard team = rows[0];
		ItemBeachHeadSelectCard free = rows[2];
		Assert.Equal("Bandit", team.NameLabel.text);
		Assert.Equal("In the battle team", team.TipsLabel.text);
		Assert.False(team.checkBox.gameObject.active);
		Assert.Equal("Forest Ranger", free.NameLabel.text);
		Assert.Equal("Stamina 55 +0.55%", free.DescLabel.text);
		Assert.Equal(string.Empty, free.TipsLabel.text);

		List<string> picks = new List<string>();
		team.m_OnSlotClick = free.m_OnSlotClick = delegate(int inst, int state, float up) { picks.Add(inst + ":" + state + ":" + up.ToString("F2")); };
		team.OnClick();
		free.OnClick();
		Assert.True(free.checkBox.isChecked);
		free.OnClick();
		Assert.False(free.checkBox.isChecked);
		Assert.Equal(new string[] { "3:1:0.55", "3:0:0.55" }, picks.ToArray());

		BeachHeadTargetInfo target = new BeachHeadTargetInfo();
		target.id = 10002;
		target.name = "Bob";
		target.level = 12;
		target.rank = 2;
		target.leaderCardID = 40220;
		target.leaderCardLevel = 10;
		target.hasKing = true;
		GameObject go = Object.Instantiate(Resources.Load("tests/ItemConquer")) as GameObject;
		ItemConquer conquer = go.GetComponent<ItemConquer>();
		conquer.SetData(0, target);
		Assert.Equal("Captain Lv12", conquer.DescLabel.text);
		Assert.Equal("Ruled by a king", conquer.TipLabel.text);
		go.SendMessage("OnClick", go);
		Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.pvpUI != null; }));
		PVPUI ui = globals.GUIListener.pvpUI;
		Assert.Equal("Bob", ui.TargetNameLabel.text);
		Assert.Equal("Lv10", ui.TargetLevelLabel.text);
		Assert.Equal("2", ui.TargetRankLabel.text);
		Assert.True(ui.TargetWnd.active);
		Assert.NotNull(ui.TargetIconSlot.transform.Find("Card_40220"));
		Assert.Equal(10002, ui.m_TargetInfo.id);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void ComposingAnItemUsesItsMaterials()
	{
		GameHost.Reset();
		ItemUI tpl = Prefabs.Add<ItemUI>("GUI/Item/ItemUI");
		Prefabs.Wire(tpl.CrackInfoWnd);
		tpl.CrackInfoWnd.m_CrackIconTrans = GameHost.Child(tpl.CrackInfoWnd.gameObject, "Icon").transform;
		ItemBox box = Prefabs.Add<ItemBox>("tests/ItemBox");
		box.MatSlots = Slots(box.gameObject, "Mat", 5);
		GameHost.Child(box.IconSlot, "num").AddComponent<UILabel>();
		GameHost.Child(box.MatSlots[0], "num").AddComponent<UILabel>();
		tpl.ItemBoxPrefab = box.gameObject;
		Account a = GameHost.Server.Find("test1");
		Dictionary<int, int> items = new Dictionary<int, int>(a.items);
		try
		{
			Globals globals = GameHost.LoginAs("test1", "123456");
			PlayerPropertyMain pm = globals.PlayerManager.GetMainPlayer().m_property.m_mainPro;
			globals.GUIListener.OnItemUIShow();
			Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.itemUI != null; }));
			ItemUI ui = globals.GUIListener.itemUI;
			ItemBox[] rows = ui.ScrollList.GetComponentsInChildren<ItemBox>();
			Assert.Equal(2, rows.Length);
			Assert.Equal("[ffff00]Steel Ingot", rows[0].NameLabel.text);
			Assert.Equal("[ffffff]4", rows[0].MatSlots[0].transform.Find("num").GetComponent<UILabel>().text);
			Assert.True(rows[0].ComposeBtn.isEnabled);
			// 2 seal shards of the 5 needed: no request
			Assert.Equal("[ff0000]0", rows[1].MatSlots[0].transform.Find("num").GetComponent<UILabel>().text);
			Assert.False(rows[1].ComposeBtn.isEnabled);
			rows[1].OnComposeBtnClick();

			rows[0].OnComposeBtnClick();
			Assert.True(GameHost.RunUntil(delegate { return pm.GetItemNum(2) == 1; }));
			Assert.Equal(1, pm.GetItemNum(1));
			Assert.Equal(1, a.items[1]);
			Assert.Equal(1, a.items[2]);
			Assert.Equal(2, a.items[4]);
			Assert.False(a.items.ContainsKey(3));
			rows = ui.ScrollList.GetComponentsInChildren<ItemBox>();
			Assert.Equal("[fff900]1", rows[0].IconSlot.transform.Find("num").GetComponent<UILabel>().text);
			Assert.False(rows[0].ComposeBtn.isEnabled);

			// a material's details
			rows[0].OnSlot0Click();
			Assert.True(ui.CrackInfoWnd.gameObject.active);
			Assert.Equal("Iron Ore", ui.CrackInfoWnd.m_CrackName.text);
			Assert.Equal("Smelted into steel.", ui.CrackInfoWnd.m_CrackDesc.text);
			ui.CrackInfoWnd.OnReturnBtnClick();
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
		HelpUI tpl = Prefabs.Add<HelpUI>("GUI/Help/HelpUI");
		tpl.ItemHelpPrefab = Prefabs.Add<ItemHelp>("tests/ItemHelp").gameObject;
		Globals globals = GameHost.LoginAs("test1", "123456");
		globals.GUIListener.OnHelpUIShow();
		Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.helpUI != null; }));
		HelpUI ui = globals.GUIListener.helpUI;
		ItemHelp[] rows = ui.ScrollList.GetComponentsInChildren<ItemHelp>();
		Assert.Equal(4, rows.Length);
		Assert.Equal("Beach heads", rows[3].NameLabel.text);
		Assert.False(ui.ContentWnd.active);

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
		Assert.Equal(1, log.ToString().Split("analytics: ID27 2").Length - 1);
		Assert.DoesNotContain("analytics: ID27 0", log.ToString());
		Assert.Empty(Player.Errors);
	}
}
