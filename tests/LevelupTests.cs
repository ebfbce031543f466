/*
 * Runs the level-up flows to their end and checks the client screens, the player's properties and
 * the account on the server. A helper walks from the card head to the first card's material list.
 * Each test then confirms some materials, confirms none, or plays a stage battle whose experience
 * crosses a level boundary. Every test seeds its own account through CardTests, so changes to
 * silver, cards and levels stay local.
 */
using System.Threading;
using UnityEngine;
using Xunit;

// The card level-up and the player's level-up run to their result, on fresh accounts of the server stand-in.
public class LevelupTests
{
	// All cards, the level-up list, the first card's level-up, then its material list.
	static void OpenMaterialsOfTheFirstCard(GUIListener gl)
	{
		CardTests.Click("AllCardBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.allCardHeadUI != null; }));
		CardTests.Click("LevelupBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.selectCardLvlup != null; }));
		// The level-up list ignores a click made too soon after it opens, so the helper waits past
		// a second before picking the first row.
		Thread.Sleep(1100);
		CardTests.Click(CardTests.Rows<ItemCardLevelup>(gl.selectCardLvlup.ScrollList)[0].gameObject);
		Assert.True(GameHost.RunUntil(delegate { return gl.cardLvlup != null; }));
		CardTests.Click("MatSlots0");
		Assert.True(GameHost.RunUntil(delegate { return gl.selectSacrificeUI != null; }));
	}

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

		OpenMaterialsOfTheFirstCard(gl);
		// Ticks every material row, here the two dummies.
		foreach (ItemSellCardInfo row in CardTests.Rows<ItemSellCardInfo>(gl.selectSacrificeUI.ScrollList))
		{
			CardTests.Click(row.gameObject);
		}
		CardTests.Click("OkBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.cardLvlup != null && gl.selectSacrificeUI == null; }));

		CardTests.Click("StartLevelupBtn");
		// The wait ends on the new level. By then the material slot is empty and only instance 1
		// is left on the client.
		Assert.True(GameHost.RunUntil(delegate { return gl.cardLvlup.LevelLabel.text == "5/30"; }));
		Assert.Null(gl.cardLvlup.MatSlots[0].transform.Find("Icon"));
		Assert.Equal(new int[] { 1 }, new System.Collections.Generic.List<int>(p.m_CardPro.m_CardList.Keys).ToArray());
		// 1000 silver less the 100 the level-up costs.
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

		OpenMaterialsOfTheFirstCard(gl);
		CardTests.Click("OkBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.cardLvlup != null && gl.selectSacrificeUI == null; }));
		CardTests.Click("StartLevelupBtn");
		// With no material the refusal comes as a popup number label, and no silver, level or card
		// changes.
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
		CardTests.AddCard(a, 1, 15101, 3);
		CardTests.AddCard(a, 2, 21109, 7);
		// The Bandit leads and the Storm Mage is the member; exp starts 20 below the level rule.
		a.sandbox[0] = 1;
		a.sandbox[1] = 2;
		a.exp = 480;
		Globals globals = GameHost.LoginAs(a.uid, a.password);
		GUIListener gl = globals.GUIListener;

		CardTests.Click("BattleBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.battleUI != null && gl.battleUI.ScrollList.transform.GetChildCount() == 2; }));
		// Three clicks on the first row lead to the battle's confirm window. Each is followed by
		// two frames so the next list can build.
		CardTests.Click(gl.battleUI.ScrollList.transform.GetChild(0).gameObject);
		GameHost.Step(2);
		CardTests.Click(gl.battleUI.ScrollList.transform.GetChild(0).gameObject);
		GameHost.Step(2);
		CardTests.Click(gl.battleUI.ScrollList.transform.GetChild(0).gameObject);
		GameHost.Step(2);
		CardTests.Click(gl.battleUI.ConfirmWnd.transform.Find("StartBattleBtn").gameObject);
		Assert.True(GameHost.RunUntil(delegate { return gl.battleSceneUI != null; }));
		BattleSceneUI ui = gl.battleSceneUI;
		for (int wave = 1; wave <= 2; wave++)
		{
			// Each of the two waves waits for its start button, which hides once the wave begins;
			// the 20 allows a longer wait.
			Assert.True(GameHost.RunUntil(delegate { return ui.StartBattleBtn.gameObject.active; }, 20));
			CardTests.Click(ui.StartBattleBtn.gameObject);
			Assert.True(GameHost.RunUntil(delegate { return !ui.StartBattleBtn.gameObject.active; }));
		}
		Assert.True(GameHost.RunUntil(delegate { return gl.battleResultUI != null; }, 30));
		CardTests.Click(gl.battleResultUI.transform.Find("OkBtn").gameObject);
		Assert.True(GameHost.RunUntil(delegate { return gl.battleBalanceUI != null; }));
		// The balance screen still shows level 5. The level-up screen appears only after the
		// follow offer is closed.
		Assert.Equal("5", gl.battleBalanceUI.LevelLabel.text);
		CardTests.Click(gl.battleBalanceUI.transform.Find("OkBtn").gameObject);
		// the helper is no friend: the follow offer comes first
		Assert.True(GameHost.RunUntil(delegate { return gl.addConcernUI != null; }));
		CardTests.Click(gl.addConcernUI.transform.Find("CloseBtn").gameObject);
		Assert.True(GameHost.RunUntil(delegate { return gl.levelupUI != null; }));
		Assert.Equal("Lv5", gl.levelupUI.OldLevelLabel.text);
		Assert.Equal("Lv6", gl.levelupUI.LevelLabel.text);
		Assert.Equal("32", gl.levelupUI.EnergyLabel.text);
		// The main info already shows level 6 while the level-up screen is up.
		Assert.Equal("6", gl.mainInfoUI.LevelLabel.text);

		CardTests.Click(gl.levelupUI.transform.Find("OkBtn").gameObject);
		// OK on the level-up screen returns to the main page and removes the level-up screen.
		Assert.True(GameHost.RunUntil(delegate { return gl.mainPageUI != null && gl.levelupUI == null; }));
		Assert.Empty(Player.Errors);
	}
}
