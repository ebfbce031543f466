using System.Threading;
using UnityEngine;
using Xunit;

// The card level-up and the player's level-up run to their result, on fresh accounts of the server stand-in.
public class LevelupTests
{
	// Iron Guard (price factor 10) at level 1 takes two dummies of 50 exp each: 10 + 20 + 30 + 40 exp make level 5,
	// for 100 silver.
	[Fact]
	public void CardLevelsUpWithTwoMaterials()
	{
		Account a = CardTests.Seed(1000);
		CardTests.AddCard(a, 1, 10301, 1);
		CardTests.AddCard(a, 2, 100003, 1);
		CardTests.AddCard(a, 3, 100003, 1);
		Globals globals = GameHost.LoginAs(a.uid, a.password);
		GUIListener gl = globals.GUIListener;
		PlayerProperty p = globals.PlayerManager.GetMainPlayer().m_property;

		CardTests.Click("AllCardBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.allCardHeadUI != null; }));
		CardTests.Click("LevelupBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.selectCardLvlup != null; }));
		Thread.Sleep(1100);
		CardTests.Click(CardTests.Rows<ItemCardLevelup>(gl.selectCardLvlup.ScrollList)[0].gameObject);
		Assert.True(GameHost.RunUntil(delegate { return gl.cardLvlup != null; }));
		CardTests.Click("MatSlots0");
		Assert.True(GameHost.RunUntil(delegate { return gl.selectSacrificeUI != null; }));
		foreach (ItemSellCardInfo row in CardTests.Rows<ItemSellCardInfo>(gl.selectSacrificeUI.ScrollList))
		{
			CardTests.Click(row.gameObject);
		}
		CardTests.Click("OkBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.cardLvlup != null && gl.selectSacrificeUI == null; }));

		CardTests.Click("StartLevelupBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.cardLvlup.LevelLabel.text == "5/30"; }));
		Assert.Null(gl.cardLvlup.MatSlots[0].transform.Find("Icon"));
		Assert.Equal(new int[] { 1 }, new System.Collections.Generic.List<int>(p.m_CardPro.m_CardList.Keys).ToArray());
		Assert.Equal(900, p.m_mainPro.m_silver);
		Assert.Equal(900, a.silver);
		Assert.Equal(5, a.cardLevels[1]);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void LevelupWithNoMaterialIsRefused()
	{
		Account a = CardTests.Seed(1000);
		CardTests.AddCard(a, 1, 10301, 1);
		CardTests.AddCard(a, 2, 100003, 1);
		Globals globals = GameHost.LoginAs(a.uid, a.password);
		GUIListener gl = globals.GUIListener;

		gl.OnCardLevelupUIShow(1, null);
		Assert.True(GameHost.RunUntil(delegate { return gl.cardLvlup != null; }));
		CardTests.Click("MatSlots0");
		Assert.True(GameHost.RunUntil(delegate { return gl.selectSacrificeUI != null; }));
		CardTests.Click("OkBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.cardLvlup != null && gl.selectSacrificeUI == null; }));
		CardTests.Click("StartLevelupBtn");
		Assert.True(GameHost.RunUntil(delegate
		{
			UILabel popup = globals.PopupNumberManager.GetComponentInChildren<UILabel>();
			return popup != null && popup.text == "Not enough materials";
		}));
		Assert.Equal("1/30", gl.cardLvlup.LevelLabel.text);
		Assert.Equal(1000, a.silver);
		Assert.True(a.cards.ContainsKey(2));
	}

	// The stage's clear brings 30 exp: 480 + 30 reaches level 5's 500, so level 6 with its energy 20 + 2 x 6.
	[Fact]
	public void StageClearCrossingTheExpRuleShowsThePlayersLevelup()
	{
		Account a = CardTests.Seed(1000);
		a.exp = 480;
		a.currentBattleId = 2;
		Globals globals = GameHost.LoginAs(a.uid, a.password);
		GUIListener gl = globals.GUIListener;

		NetSender.Instance.SendStageContinueCmd();
		Assert.True(GameHost.RunUntil(delegate { return gl.battleResultUI != null; }));
		CardTests.Click(gl.battleResultUI.transform.Find("OkBtn").gameObject);
		Assert.True(GameHost.RunUntil(delegate { return gl.battleBalanceUI != null; }));
		Assert.Equal("5", gl.battleBalanceUI.LevelLabel.text);
		CardTests.Click(gl.battleBalanceUI.transform.Find("OkBtn").gameObject);
		Assert.True(GameHost.RunUntil(delegate { return gl.levelupUI != null; }));
		Assert.Equal("Lv5", gl.levelupUI.OldLevelLabel.text);
		Assert.Equal("Lv6", gl.levelupUI.LevelLabel.text);
		Assert.Equal("32", gl.levelupUI.EnergyLabel.text);
		Assert.Equal("6", gl.mainInfoUI.LevelLabel.text);

		CardTests.Click(gl.levelupUI.transform.Find("OkBtn").gameObject);
		Assert.True(GameHost.RunUntil(delegate { return gl.mainPageUI != null && gl.levelupUI == null; }));
		Assert.Empty(Player.Errors);
	}
}
