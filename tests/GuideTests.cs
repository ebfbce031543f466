using UnityEngine;
using Xunit;

public class GuideTests
{
	// A new account has not begun the guide: it picks the leader party of the tutorial battles first.
	[Fact]
	public void NewPlayerPicksALeaderPartyThenTheGuideBegins()
	{
		GameHost.Reset();
		Globals globals = GameHost.Boot();
		GUIListener gl = globals.GUIListener;
		globals.Login("yijie_1002", "ghijkl");
		Assert.True(GameHost.RunUntil(delegate { return gl.selectRoleUI != null; }));
		Assert.True(gl.selectRoleUI.SelectCardWnd.active);
		Assert.Null(gl.newGuideUI);
		Assert.Empty(globals.BattleManager.m_BattleResult);

		GameObject second = GameHost.Named("RoleBtn1");
		second.SendMessage("OnClick", second);
		Assert.True(GameHost.RunUntil(delegate { return gl.newGuideUI != null && gl.newGuideUI.DescLabel.text != string.Empty; }));
		Assert.Equal("Welcome, commander! The border is under attack and we need your help.", gl.newGuideUI.DescLabel.text);
		Assert.True(gl.selectRoleUI == null);
		Assert.True(gl.mainPageUI != null);
		// the tutorial battles replay the records led by the second party's leader
		Assert.Equal(9, globals.BattleManager.m_BattleResult.Count);
		Assert.Equal(11401, globals.BattleManager.m_BattleResult[0].fighters[0].cardId);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void GuideResumesAtTheSavedStepAndMovesOnThroughTheServer()
	{
		GameHost.Reset();
		Account bob = GameHost.Server.Find("test2");
		try
		{
			Globals globals = GameHost.LoginAs("test2", "abcdef");
			GUIListener gl = globals.GUIListener;
			Assert.True(gl.inNewGuide);
			// the guide was begun: no role choice again
			Assert.Null(gl.selectRoleUI);
			NewGuideUI guide = gl.newGuideUI;
			Assert.NotNull(guide);
			Assert.True(GameHost.RunUntil(delegate { return guide.DescLabel.text != string.Empty; }));
			Assert.Equal("Your cards are your army. Let us lead them into battle.", guide.DescLabel.text);
			Assert.Equal(new Vector3(90, 345, -1), guide.DescFrame.transform.localPosition);

			// a tap on a talk step reports it done; the server answers with the next step
			guide.gameObject.SendMessage("OnClick", guide.gameObject);
			Assert.True(GameHost.RunUntil(delegate { return guide.DescLabel.text == "Look around the camp whenever you like."; }));
			Assert.Equal(4, bob.newGuideStep);
			Assert.Equal(4, globals.PlayerManager.GetMainPlayer().m_property.m_mainPro.m_NewGuideStep);
			Assert.Equal(new Vector3(-90, -360, -1), guide.DescFrame.transform.localPosition);

			guide.gameObject.SendMessage("OnClick", guide.gameObject);
			Assert.True(GameHost.RunUntil(delegate { return guide.transform.Find("BattleButton") != null; }));
			Assert.Equal("Tap Battle to see the stages.", guide.DescLabel.text);
			Assert.True(guide.ClickHereWnd.active);
			Assert.NotNull(gl.funcBtnUI);

			// this step waits for its button: a tap elsewhere reports nothing
			guide.gameObject.SendMessage("OnClick", guide.gameObject);
			GameHost.Step(20);
			Assert.Equal(5, bob.newGuideStep);

			// after the last step the server ends the guide
			NetSender.Instance.SendGuideNext(63);
			Assert.True(GameHost.RunUntil(delegate { return gl.newGuideUI == null; }));
			Assert.False(gl.inNewGuide);
			Assert.Equal(0, bob.newGuideStep);
			Assert.Empty(Player.Errors);
		}
		finally
		{
			bob.newGuideStep = 3;
		}
	}
}
