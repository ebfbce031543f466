/*
 * Checks how GUIListener swaps the full-screen panel it keeps in GlobalObj and when it shows the
 * function-button bar, the info bar and the main background. A new panel takes GlobalObj and the
 * old one is destroyed, which the tests see through UnityEngine.Object's == null being true for a
 * destroyed object. They also check that a new panel waits for the current one's close callback,
 * and that asking again for the open panel only locks the menu buttons for a while.
 */
using UnityEngine;
using Xunit;

// Job 9: GUIListener keeps one full-screen panel (GlobalObj) under the menu bars.
public class NavigationTests
{
	static void Click(string name)
	{
		// Buttons are found by object name and clicked with a null argument.
		GameHost.Named(name).SendMessage("OnClick", null);
	}

	[Fact]
	public void PanelsTakeTurnsUnderTheMenuBars()
	{
		GameHost.Reset();
		Globals globals = GameHost.LoginAs("test1", "123456");
		GUIListener gl = globals.GUIListener;
		UIMainPage page = gl.mainPageUI;
		Assert.Same(page, gl.GlobalObj);
		Assert.Equal("5", gl.mainInfoUI.LevelLabel.text);
		Assert.Equal("30", gl.mainInfoUI.EnergyLabel.text);

		Click("QuestBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.questUI != null; }));
		GameHost.Step(2);
		Assert.Same(gl.questUI, gl.GlobalObj);
		// The main page object was destroyed when the quest panel took its place.
		Assert.True(page == null);
		Assert.Equal("First Victory", gl.questUI.ScrollList.GetComponentInChildren<ItemQuestInfo>().NameLabel.text);
		Assert.True(gl.funcBtnUI.gameObject.active);
		Assert.True(gl.mainInfoUI.gameObject.active);

		// Clearing the current panel also hides both bars and the main background.
		gl.ClearCurrentUIObject();
		GameHost.Step(2);
		Assert.True(gl.questUI == null);
		Assert.False(gl.funcBtnUI.gameObject.active);
		Assert.False(gl.mainInfoUI.gameObject.active);
		Assert.False(gl.MainBackground.active);

		// EnterMainUI and then OnMainPageShow with the main-page type bring back the bars, the
		// background and the main page as GlobalObj.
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
	public void MainPageButtonBringsBackThePageAndTheInfoBarThatPvpHides()
	{
		GameHost.Reset();
		GUIListener gl = GameHost.LoginAs("test1", "123456").GUIListener;
		Click("PvpBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.pvpUI != null; }));
		// The PvP panel hides the info bar; the main page button shows it again.
		Assert.False(gl.mainInfoUI.gameObject.active);

		Click("MainPageBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.mainPageUI != null && gl.pvpUI == null; }));
		Assert.Same(gl.mainPageUI, gl.GlobalObj);
		Assert.True(gl.mainInfoUI.gameObject.active);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void NextPanelWaitsForTheCurrentOneToClose()
	{
		GameHost.Reset();
		Globals globals = GameHost.LoginAs("test1", "123456");
		GUIListener gl = globals.GUIListener;

		Click("MailBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.mailUI != null; }));
		GameHost.Step(10);
		MailUI mail = gl.mailUI;
		Assert.True(mail.PanelScroll.transform.GetChildCount() > 0);

		// The mail list slides out first; the next panel is made only when its close has called back.
		Click("SettingsBtn");
		// One frame after the click the settings panel is not made yet and the mail panel is still
		// GlobalObj.
		GameHost.Step(1);
		Assert.True(gl.settingsUI == null);
		Assert.Same(mail, gl.GlobalObj);
		Assert.True(GameHost.RunUntil(delegate { return gl.settingsUI != null; }));
		GameHost.Step(2);
		// The mail panel is destroyed once the settings panel has replaced it.
		Assert.True(mail == null);
		Assert.Same(gl.settingsUI, gl.GlobalObj);
		Assert.True(gl.settingsUI.MusicCheckbox.isChecked);

		// Asking again for an open panel only frees the menu buttons, half a second later.
		Click("HelpBtn");
		Assert.True(GameHost.RunUntil(delegate { return gl.helpUI != null; }));
		HelpUI help = gl.helpUI;
		// A second click on Help while Help is open: the buttons stay locked for at least 4 frames
		// and are free after 12, and the same HelpUI instance stays.
		Click("HelpBtn");
		GameHost.Step(4);
		Assert.True(gl.BtnFuncLocked);
		GameHost.Step(8);
		Assert.False(gl.BtnFuncLocked);
		Assert.Same(help, gl.helpUI);
		Assert.Empty(Player.Errors);
	}
}
