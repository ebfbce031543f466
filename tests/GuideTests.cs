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
			Assert.Empty(Player.Errors);
		}
		finally
		{
			bob.newGuideStep = 3;
		}
	}

	// The last step is the guide's free draw: its button draws the card, which is shown, and the server ends the guide.
	[Fact]
	public void TheGuidesFreeDrawShowsTheCardAndEndsTheGuide()
	{
		GameHost.Reset();
		Account bob = GameHost.Server.Find("test2");
		System.Collections.Generic.Dictionary<int, int> cards = new System.Collections.Generic.Dictionary<int, int>(bob.cards);
		bob.newGuideStep = 63;
		try
		{
			Globals globals = GameHost.LoginAs("test2", "abcdef");
			GUIListener gl = globals.GUIListener;
			Assert.True(GameHost.RunUntil(delegate { return gl.newGuideUI != null && gl.newGuideUI.transform.Find("ItemDrawCard/DrawCardBtn") != null; }));
			GameObject draw = gl.newGuideUI.transform.Find("ItemDrawCard/DrawCardBtn").gameObject;
			draw.SendMessage("OnClick", draw);
			Assert.True(GameHost.RunUntil(delegate { return gl.newGuideUI == null && gl.singleCardUI != null; }));
			Assert.False(gl.inNewGuide);
			Assert.Equal(0, bob.newGuideStep);
			Assert.Equal(cards.Count + 1, bob.cards.Count);
			Assert.Empty(Player.Errors);
		}
		finally
		{
			bob.newGuideStep = 3;
			bob.cards = cards;
		}
	}

	// A player who picked a party before a restart stands at the first tutorial battle: the guide's button plays it.
	[Fact]
	public void TheGuidesButtonPlaysTheFirstTutorialBattleThenTheServerMovesOn()
	{
		GameHost.Reset();
		Account dan = GameHost.Server.Find("yijie_1002");
		dan.newGuideStep = 12;
		try
		{
			PlayerPrefs.SetInt("KDSG_LEADER_PARTY", 1);
			Globals globals = GameHost.LoginAs("yijie_1002", "ghijkl");
			NewGuideUI guide = globals.GUIListener.newGuideUI;
			Assert.True(GameHost.RunUntil(delegate { return guide.transform.Find("StartBattle") != null; }));
			Assert.Equal("Start the fight.", guide.DescLabel.text);
			BattleSceneUI ui = globals.GUIListener.battleSceneUI;
			GameObject start = guide.transform.Find("StartBattle").gameObject;
			start.SendMessage("OnClick", start);

			// the record of the party restored from the prefs: both enemies fall in its one round
			Assert.True(GameHost.RunUntil(delegate { return dan.newGuideStep == 13; }, 20));
			Assert.Equal(11401, globals.BattleManager.m_BattleResult[0].fighters[0].cardId);
			Assert.Equal("Card_11401", ui.bottleSlots[0].transform.Find("ActorProto/CardIcon/Sprite").GetComponent<UISprite>().spriteName);
			Assert.Equal("1/30", ui.m_RoundCount.text);
			Assert.Equal(0f, ui.topSlots[0].GetComponentInChildren<UISlider>().sliderValue);
			Assert.Equal(0f, ui.topSlots[1].GetComponentInChildren<UISlider>().sliderValue);
			Assert.True(GameHost.RunUntil(delegate { return guide.DescLabel.text == "The boxes you win in battle are counted here."; }));
			Assert.Empty(Player.Errors);
		}
		finally
		{
			dan.newGuideStep = 1;
		}
	}
}
