using UnityEngine;
using Xunit;

// Job 9: GUIListener keeps one full-screen panel (GlobalObj) under the menu bars.
public class NavigationTests
{
	[Fact]
	public void PanelsTakeTurnsUnderTheMenuBars()
	{
		GameHost.Reset();
		Prefabs.Add<AllCardHeadUI>("GUI/AllCardHeadUI");
		Globals globals = GameHost.LoginAs("test1", "123456");
		GUIListener gl = globals.GUIListener;
		UIMainPage page = gl.mainPageUI;
		Assert.Same(page, gl.GlobalObj);
		Assert.Equal("5", gl.mainInfoUI.LevelLabel.text);
		Assert.Equal("30", gl.mainInfoUI.EnergyLabel.text);

		gl.OnAllCardHeadUIShow();
		Assert.True(GameHost.RunUntil(delegate { return gl.allCardHeadUI != null; }));
		GameHost.Step(2);
		Assert.Same(gl.allCardHeadUI, gl.GlobalObj);
		Assert.True(page == null);
		Assert.Equal(globals.PlayerManager.GetMainPlayer().m_property.m_CardPro.m_CardList.Count.ToString(), gl.allCardHeadUI.CardNumLabel.text);
		Assert.True(gl.funcBtnUI.gameObject.active);
		Assert.True(gl.mainInfoUI.gameObject.active);

		gl.ClearCurrentUIObject();
		GameHost.Step(2);
		Assert.True(gl.allCardHeadUI == null);
		Assert.False(gl.funcBtnUI.gameObject.active);
		Assert.False(gl.mainInfoUI.gameObject.active);
		Assert.False(gl.MainBackground.active);

		gl.EnterMainUI();
		gl.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage);
		GameHost.Step(2);
		Assert.True(gl.funcBtnUI.gameObject.active);
		Assert.True(gl.mainInfoUI.gameObject.active);
		Assert.True(gl.MainBackground.active);
		Assert.Same(gl.mainPageUI, gl.GlobalObj);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void NextPanelWaitsForTheCurrentOneToClose()
	{
		GameHost.Reset();
		MailUI mailPrefab = Prefabs.Add<MailUI>("GUI/Mail/MailUI");
		mailPrefab.DragPanel.AddComponent<UIPanel>();
		mailPrefab.DragPanel.AddComponent<UIDraggablePanel>();
		Prefabs.Add<AllCardHeadUI>("GUI/AllCardHeadUI");
		HelpUI helpPrefab = Prefabs.Add<HelpUI>("GUI/Help/HelpUI");
		helpPrefab.ItemHelpPrefab = Prefabs.Add<ItemHelp>("Items/ItemHelp").gameObject;
		Globals globals = GameHost.LoginAs("test1", "123456");
		GUIListener gl = globals.GUIListener;

		gl.OnMailUIShow();
		Assert.True(GameHost.RunUntil(delegate { return gl.mailUI != null; }));
		GameHost.Step(10);
		MailUI mail = gl.mailUI;
		Assert.True(mail.PanelScroll.transform.GetChildCount() > 0);

		// The mail list slides out first; the next panel is made only when its close has called back.
		gl.OnAllCardHeadUIShow();
		GameHost.Step(1);
		Assert.True(gl.allCardHeadUI == null);
		Assert.Same(mail, gl.GlobalObj);
		Assert.True(GameHost.RunUntil(delegate { return gl.allCardHeadUI != null; }));
		GameHost.Step(2);
		Assert.True(mail == null);
		Assert.Same(gl.allCardHeadUI, gl.GlobalObj);

		// Asking again for an open panel only frees the menu buttons, half a second later.
		gl.OnHelpUIShow();
		Assert.True(GameHost.RunUntil(delegate { return gl.helpUI != null; }));
		HelpUI help = gl.helpUI;
		gl.BtnFuncLocked = true;
		gl.OnHelpUIShow();
		GameHost.Step(4);
		Assert.True(gl.BtnFuncLocked);
		GameHost.Step(8);
		Assert.False(gl.BtnFuncLocked);
		Assert.Same(help, gl.helpUI);
		Assert.Empty(Player.Errors);
	}
}
