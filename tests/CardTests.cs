using System;
using System.Collections.Generic;
using System.Reflection;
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
		a.sandbox[0] = 1;
		BagPrefab();
		Globals globals = Login(a);
		GUIListener gl = globals.GUIListener;

		gl.OnCardBagUIShow(CardBagUI.BagType.BT_Jiangxin);
		Assert.True(GameHost.RunUntil(delegate { return gl.cardBagUI != null && Rows<ItemJiangxinCard>(gl.cardBagUI.CardScrollList).Count == 3; }));
		CardBagUI bag = gl.cardBagUI;
		GameHost.Step(10);
		Assert.Same(bag, gl.GlobalObj);
		Assert.True(gl.mainPageUI == null);
		Assert.Equal("3/44", bag.TotalCardNumLabel.text);
		Assert.Equal(new string[] { "Bandit", "Forest Ranger", "Storm Mage" }, Rows<ItemJiangxinCard>(bag.CardScrollList).ConvertAll(delegate(ItemJiangxinCard r) { return r.NameLabel.text; }));

		bag.OnJiangxinSellBtnClick();
		Assert.True(GameHost.RunUntil(delegate { return Rows<ItemSellCardInfo>(bag.CardScrollList).Count == 3; }));
		GameHost.Step(10);
		List<ItemSellCardInfo> rows = Rows<ItemSellCardInfo>(bag.CardScrollList);
		Assert.Equal(new string[] { "Storm Mage", "Forest Ranger", "Bandit" }, rows.ConvertAll(delegate(ItemSellCardInfo r) { return r.NameLabel.text; }));
		Assert.True(rows[2].TeamFlag.active);
		Click(rows[0].gameObject);
		Click(rows[2].gameObject);
		Assert.Equal("1", bag.SelectSellCardNumLabel.text);
		Assert.Equal("194", bag.TotalSellPriceLabel.text);

		bag.OnOkBtnClick();
		Assert.Equal("Sell 1 card(s) for 194 silver?", gl.tipsUI.DescLabel.text);
		PlayerProperty p = globals.PlayerManager.GetMainPlayer().m_property;
		Assert.True(GameHost.RunUntil(delegate { return p.m_mainPro.m_silver == 1194; }));
		Assert.Equal(1194, a.silver);
		Assert.False(a.cards.ContainsKey(2));
		Assert.Null(p.m_CardPro.GetCard(2));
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
		a.sandbox[0] = 1;
		a.sandbox[1] = 2;
		BagPrefab();
		Globals globals = Login(a);
		GUIListener gl = globals.GUIListener;
		Assert.Equal("Card_21109", Icon(gl.mainPageUI, 1));

		Click(gl.mainPageUI.transform.Find("slot1").gameObject);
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
		Assert.False(lord.checkBox.isChecked);
		Assert.Equal("26[ffffff]/28", bag.TotalLeadershipLabel.text);
		Assert.Equal("2", bag.SelectCardNumLabel.text);

		bag.OnOkBtnClick();
		Assert.True(GameHost.RunUntil(delegate { return gl.mainPageUI != null && Icon(gl.mainPageUI, 2) == "Card_22110"; }));
		Assert.Equal(3L, a.sandbox[2]);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void CardHeadOpensTheSingleCardView()
	{
		Account a = Seed(1000);
		AddCard(a, 1, 21109, 7);
		AllCardHeadUI heads = Prefabs.Add<AllCardHeadUI>("GUI/AllCardHeadUI");
		SingleCardPrefab();
		Globals globals = Login(a);
		GUIListener gl = globals.GUIListener;

		gl.OnAllCardHeadUIShow();
		Assert.True(GameHost.RunUntil(delegate { return gl.allCardHeadUI != null; }));
		Assert.Equal("1", gl.allCardHeadUI.CardNumLabel.text);
		Click(gl.allCardHeadUI.HeadGrid.transform.GetChild(0).gameObject);
		SingleCardUI view = gl.singleCardUI;
		Assert.NotNull(view);
		Assert.Equal("Storm Mage", view.m_NameVal.text);
		Assert.Equal("7/40", view.m_MaxLevel.text);
		Assert.Equal("226", view.m_AttackFactor.text);
		Assert.Equal("732", view.m_LifeFactor.text);
		Assert.Equal("Arm Archer", view.m_Title1.text);
		Assert.NotNull(view.m_Icon.transform.Find("Card_21109"));
		Assert.NotNull(view.m_Icon.transform.Find("cardfresh"));
		Assert.True(view.SingleCardWnd.active);
		Assert.False(view.DrawCardWnd.active);

		view.OnCloseClick();
		GameHost.Step(1);
		Assert.True(gl.singleCardUI == null);
		Assert.Same(gl.allCardHeadUI, gl.GlobalObj);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void DrawnCardsPageByDragAndWrapAround()
	{
		Account a = Seed(1000);
		SingleCardPrefab();
		Globals globals = Login(a);
		GUIListener gl = globals.GUIListener;
		myth.CardDrawedProto drawn = new myth.CardDrawedProto();
		foreach (int id in new int[] { 21109, 10301 })
		{
			myth.IdValueProto card = new myth.IdValueProto();
			card.id = id;
			card.value = 5;
			drawn.cards.Add(card);
		}

		gl.OnSingleCardUIShow(true);
		SingleCardUI view = gl.singleCardUI;
		view.Init(drawn, false);
		GameHost.Step(1);
		Assert.True(view.ArrowWnd.active);
		Assert.True(view.DrawCardWnd.active);
		Assert.Equal("Storm Mage", view.m_NameVal.text);
		UIDraggablePanel drag = view.DraggablePanel.GetComponent<UIDraggablePanel>();
		drag.Drag(new Vector3(-200f, 0f, 0f));
		Assert.Equal("Iron Guard", view.m_NameVal.text);
		Assert.Equal("5/30", view.m_MaxLevel.text);
		drag.Drag(new Vector3(-200f, 0f, 0f));
		Assert.Equal("Storm Mage", view.m_NameVal.text);
		drag.Drag(new Vector3(200f, 0f, 0f));
		Assert.Equal("Iron Guard", view.m_NameVal.text);
		drag.Drag(new Vector3(100f, 0f, 0f));
		Assert.Equal("Iron Guard", view.m_NameVal.text);

		// A head that knows only its icon shows that card at level 1.
		CardHeadInfo head = GameHost.Child(view.gameObject, "Head").AddComponent<CardHeadInfo>();
		head.m_HeadIcon = "Card_21109";
		Click(head.gameObject);
		Assert.Equal("Storm Mage", view.m_NameVal.text);
		Assert.Equal("1/40", view.m_MaxLevel.text);
		Assert.True(view.SingleCardWnd.active);
		Assert.False(view.DrawCardWnd.active);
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
		SelectCardLevelupUI select = Prefabs.Add<SelectCardLevelupUI>("GUI/CardLevelup/SelectCardLevelupUI");
		select.ItemCardLevelupPrefab = Template<ItemCardLevelup>();
		CardLevelupUI levelup = Prefabs.Add<CardLevelupUI>("GUI/CardLevelup/CardLevelupUI");
		levelup.MatSlots = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			levelup.MatSlots[i] = GameHost.Child(levelup.gameObject, "Mat" + i);
			levelup.MatSlots[i].AddComponent<CardLevelupSlotInfo>();
		}
		SelectSacrificeUI sacrifice = Prefabs.Add<SelectSacrificeUI>("GUI/CardLevelup/SelectSacrificeUI");
		sacrifice.ItemSellCardPrefab = Template<ItemSellCardInfo>();
		Globals globals = Login(a);
		GUIListener gl = globals.GUIListener;
		LangManager lang = globals.LangManager;

		gl.OnSelectCardLevelupUIShow(-1, 0, SelectCardLevelupUI.SelectCardFromType.CardLevelUp);
		Assert.True(GameHost.RunUntil(delegate { return gl.selectCardLvlup != null; }));
		List<ItemCardLevelup> rows = Rows<ItemCardLevelup>(gl.selectCardLvlup.ScrollList);
		Assert.Equal(new string[] { "[00ff00]" + lang.GetString(64), "[00ff00]" + lang.GetString(64), "[ff0000]" + lang.GetString(61), "[fff900]" + lang.GetString(56) },
			rows.ConvertAll(delegate(ItemCardLevelup r) { return r.TipLabel.text; }));
		Click(rows[0].gameObject);
		GameHost.Step(2);
		Assert.Null(gl.cardLvlup);
		Thread.Sleep(1100);
		Click(rows[0].gameObject);
		Assert.True(GameHost.RunUntil(delegate { return gl.cardLvlup != null; }));
		Assert.Equal("Iron Guard", gl.cardLvlup.NameLabel.text);
		Assert.Equal("10/30", gl.cardLvlup.LevelLabel.text);

		Click(gl.cardLvlup.MatSlots[0]);
		Assert.True(GameHost.RunUntil(delegate { return gl.selectSacrificeUI != null; }));
		List<ItemSellCardInfo> mats = Rows<ItemSellCardInfo>(gl.selectSacrificeUI.ScrollList);
		Assert.Equal(3, mats.Count);
		Click(mats.Find(delegate(ItemSellCardInfo r) { return r.NameLabel.text == "Bandit"; }).gameObject);
		Assert.Equal("1", gl.selectSacrificeUI.SelectNumLabel.text);

		gl.selectSacrificeUI.OnOkBtnClick();
		Assert.True(GameHost.RunUntil(delegate { return gl.cardLvlup != null && gl.selectSacrificeUI == null; }));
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
		ZhuanPrefab();
		Globals globals = Login(a);
		GUIListener gl = globals.GUIListener;

		gl.OnCardZhuanUIShow(1);
		Assert.True(GameHost.RunUntil(delegate { return gl.cardZhuanUI != null; }));
		CardZhuanUI ui = gl.cardZhuanUI;
		GameHost.Step(4);
		Assert.Equal("30/30", ui.LevelLabel.text);
		Assert.Equal("300", ui.AttackLabel.text);
		Assert.Equal("30/[00ff00]40", ui.LevelLabel1.text);
		Assert.Equal("[00ff00]400", ui.AttackLabel1.text);
		Assert.Equal("1/1", MatNum(ui, 0));
		Assert.Equal("2/2", MatNum(ui, 1));

		ui.OnStartZhuanBtnClick();
		CardInfo card = globals.PlayerManager.GetMainPlayer().m_property.m_CardPro.GetCard(1);
		Assert.True(GameHost.RunUntil(delegate { return card.id == 10302; }));
		Assert.Equal(10302, a.cards[1]);
		Assert.False(a.cards.ContainsKey(2));
		Assert.Null(globals.PlayerManager.GetMainPlayer().m_property.m_CardPro.GetCard(2));
		GameHost.Step(2);
		Assert.NotNull(ui.MatSlots[0].transform.Find("Effect"));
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
		ZhuanPrefab();
		Globals globals = Login(a);
		GUIListener gl = globals.GUIListener;

		gl.OnCardZhuanUIShow(1);
		Assert.True(GameHost.RunUntil(delegate { return gl.cardZhuanUI != null; }));
		Assert.Equal("[ff0000]20[ffffff]/30", gl.cardZhuanUI.LevelLabel.text);
		gl.cardZhuanUI.OnStartZhuanBtnClick();
		Assert.Equal("Level the card up to its maximum first.", gl.tipsUI.DescLabel.text);
		gl.tipsUI.OnCancelBtnClick();
		GameHost.Step(1);

		gl.OnSelectCardLevelupUIShow(-1, 0, SelectCardLevelupUI.SelectCardFromType.CardZhuan);
		Assert.True(GameHost.RunUntil(delegate { return gl.cardZhuanUI == null && gl.selectCardLvlup != null; }));
		gl.OnCardZhuanUIShow(2);
		Assert.True(GameHost.RunUntil(delegate { return gl.cardZhuanUI != null; }));
		Assert.Equal("[ff0000]0/2", MatNum(gl.cardZhuanUI, 1));
		gl.cardZhuanUI.OnStartZhuanBtnClick();
		Assert.Equal("Not enough materials.", gl.tipsUI.DescLabel.text);
		GameHost.Step(20);
		Assert.Equal(10301, a.cards[2]);
		Assert.True(a.cards.ContainsKey(3));
		Assert.Empty(Player.Errors);
	}

	// A fresh account of the server stand-in, so no other test sees its cards change.
	static Account Seed(int silver)
	{
		GameHost.Reset();
		Account a = new Account();
		a.uid = "cards_" + Guid.NewGuid().ToString("N").Substring(0, 8);
		a.password = "pw";
		a.name = "Dora";
		a.level = 5;
		a.energy = 30;
		a.silver = silver;
		a.friend = 5;
		lock (GameHost.Server.Lock)
		{
			a.id = 30000 + GameHost.Server.Data.accounts.Count;
			GameHost.Server.Data.accounts.Add(a);
		}
		return a;
	}

	static void AddCard(Account a, int inst, int cardId, int level)
	{
		a.cards[inst] = cardId;
		a.cardLevels[inst] = level;
	}

	// GameHost.LoginAs with a main page that holds its six team slots.
	static Globals Login(Account a)
	{
		Globals globals = GameHost.Boot();
		Prefabs.Add<ReconnectUI>("GUI/ReconnectUI");
		Prefabs.Add<FuncBtn>("GUI/Panel-FuncBtn");
		Prefabs.Add<UIMainInfo>("GUI/Panel-Maininfo");
		UIMainPage page = Prefabs.Build<UIMainPage>("UIMainPage");
		for (int i = 0; i < UIMainPage.SLOT_NUM; i++)
		{
			GameHost.Child(page.gameObject, "slot" + i).AddComponent<MainPageSlot>();
		}
		Resources.AddPrefab("GUI/UI-MainPage", page.gameObject);
		TipsUI tips = Prefabs.Add<TipsUI>("GUI/TipsUI");
		tips.TipTexts = new string[16];
		tips.TipTexts[(int)TipsUI.TipType.SellCards] = "Sell {0} card(s) for {1} silver?";
		tips.TipTexts[(int)TipsUI.TipType.CardNotToMaxLevel] = "Level the card up to its maximum first.";
		tips.TipTexts[(int)TipsUI.TipType.CardTransformMaterialNotEnough] = "Not enough materials.";
		foreach (string icon in new string[] { "Card_10301", "Card_10302", "Card_21109" })
		{
			GameObject card = new GameObject(icon);
			GameHost.Child(card, "Sprite").AddComponent<UISprite>();
			Resources.AddPrefab("Common/CardIcon/" + icon, card);
		}
		Resources.AddPrefab("UIEffect/CardFresh", new GameObject("CardFresh"));
		globals.Login(a.uid, a.password);
		Assert.True(GameHost.RunUntil(delegate { return globals.ServerIsConnect == 2 && globals.GUIListener.mainPageUI != null; }));
		GameHost.Step(5);
		return globals;
	}

	static CardBagUI BagPrefab()
	{
		CardBagUI bag = Prefabs.Add<CardBagUI>("GUI/CardBagUI");
		bag.DragPanel.AddComponent<UIPanel>();
		bag.DragPanel.AddComponent<UIDraggablePanel>();
		bag.ItemSelectCardPrefab = Template<ItemSelectCard>();
		bag.ItemSellCardPrefab = Template<ItemSellCardInfo>();
		bag.ItemJiangxinPerfab = Template<ItemJiangxinCard>();
		return bag;
	}

	static void SingleCardPrefab()
	{
		SingleCardUI view = Prefabs.Add<SingleCardUI>("GUI/SingleCardUI");
		view.DraggablePanel.AddComponent<UIPanel>();
		view.DraggablePanel.AddComponent<UIDraggablePanel>();
		Fill(view);
	}

	static void ZhuanPrefab()
	{
		CardZhuanUI ui = Prefabs.Add<CardZhuanUI>("GUI/CardLevelup/CardZhuanUI");
		Fill(ui);
		for (int i = 0; i < 5; i++)
		{
			GameHost.Child(ui.MatSlots[i], "num").AddComponent<UILabel>();
		}
		for (int i = 0; i < 2; i++)
		{
			ui.m_BtnGroup.Add(GameHost.Child(ui.gameObject, "Tab" + i).AddComponent<ImageButtonController>());
		}
		Resources.AddPrefab("UIEffect/TransformEffect1", new GameObject("TransformEffect1"));
		Resources.AddPrefab("UIEffect/TransformEffect2", new GameObject("TransformEffect2"));
		Prefabs.Add<SelectCardLevelupUI>("GUI/CardLevelup/SelectCardLevelupUI").ItemCardLevelupPrefab = Template<ItemCardLevelup>();
	}

	// A list-item prefab: an asset (out of the scene, active like Unity's prefab assets) with its widgets wired.
	static GameObject Template<T>() where T : Component
	{
		T item = Prefabs.Add<T>("Items/" + typeof(T).Name);
		Fill(item);
		return item.gameObject;
	}

	// The atlases and slot arrays a prefab holds.
	static void Fill(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.FieldType == typeof(UIAtlas))
			{
				UIAtlas atlas = GameHost.Child(c.gameObject, f.Name + "Atlas").AddComponent<UIAtlas>();
				for (int i = 0; i < 30; i++)
				{
					UIAtlas.Sprite sp = new UIAtlas.Sprite();
					sp.name = "sprite" + i;
					atlas.spriteList.Add(sp);
				}
				f.SetValue(c, atlas);
			}
			else if (f.FieldType == typeof(GameObject[]) || f.FieldType == typeof(UISprite[]))
			{
				GameObject[] slots = new GameObject[7];
				UISprite[] sprites = new UISprite[7];
				for (int i = 0; i < 7; i++)
				{
					slots[i] = GameHost.Child(c.gameObject, f.Name + i);
					sprites[i] = slots[i].AddComponent<UISprite>();
				}
				f.SetValue(c, f.FieldType == typeof(GameObject[]) ? (object)slots : sprites);
			}
		}
	}

	static List<T> Rows<T>(GameObject list) where T : Component
	{
		List<T> rows = new List<T>();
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
		return Rows<ItemSelectCard>(bag.CardScrollList).Find(delegate(ItemSelectCard r) { return r.NameLabel.text == name; });
	}

	static string Icon(UIMainPage page, int slot)
	{
		Transform icon = page.transform.Find("slot" + slot + "/Icon");
		return icon == null ? null : icon.GetComponent<UISprite>().spriteName;
	}

	static string MatNum(CardZhuanUI ui, int slot)
	{
		return ui.MatSlots[slot].transform.Find("num").GetComponent<UILabel>().text;
	}

	static void Click(GameObject go)
	{
		go.SendMessage("OnClick", go);
	}
}
