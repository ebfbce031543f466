using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The activity button asks the server for its activities; a picked one shows its stages.
public class ActivityTests
{
	static ItemActive[] Rows(GameObject list)
	{
		return list.GetComponentsInChildren<ItemActive>();
	}

	[Fact]
	public void ActivitiesFromTheServerListAndAPickShowsItsStages()
	{
		GameHost.Reset();
		// three mails, which the mail screen slides away one by one as it closes
		Account a = GameHost.Server.Find("test1");
		List<Mail> mails = a.mails;
		a.mails = new List<Mail>(new Mail[] { mails[0], mails[0], mails[0] });
		Globals globals;
		try
		{
			globals = GameHost.LoginAs("test1", "123456");
		}
		finally
		{
			a.mails = mails;
		}
		GUIListener gl = globals.GUIListener;
		GameHost.Named("ActiveBtn").SendMessage("OnClick", null);
		Assert.True(GameHost.RunUntil(delegate { return gl.activeUI != null && Rows(gl.activeUI.ActivityList).Length == 2; }));
		ActiveUI ui = gl.activeUI;
		Assert.Equal("Goblin Raid", Rows(ui.ActivityList)[0].TitleLabel.text);
		Assert.Equal("Harbour Siege", Rows(ui.ActivityList)[1].TitleLabel.text);
		Assert.True(ui.ActivityWnd.active);

		Rows(ui.ActivityList)[1].gameObject.SendMessage("OnClick", null);
		Assert.True(GameHost.RunUntil(delegate { return Rows(ui.ActivityItemList).Length == 2; }));
		Assert.Equal("Docks", Rows(ui.ActivityItemList)[0].TitleLabel.text);
		Assert.Equal("Lighthouse", Rows(ui.ActivityItemList)[1].TitleLabel.text);
		Assert.True(ui.ActivityItemWnd.active);
		Assert.False(ui.ActivityWnd.active);
		Assert.Same(ui, gl.activeUI);

		// the stages come while the mail screen is open: they show once its list has slid away
		GameHost.Named("ActiveBtn").SendMessage("OnClick", null);
		Assert.True(GameHost.RunUntil(delegate { return ui.ActivityWnd.active; }));
		lock (GameHost.Server.Lock)
		{
			Rows(ui.ActivityList)[1].gameObject.SendMessage("OnClick", null);
			GameHost.Named("MailBtn").SendMessage("OnClick", null);
			Assert.True(GameHost.RunUntil(delegate { return gl.mailUI != null && gl.mailUI.PanelScroll.transform.GetChildCount() == 3; }));
		}
		Assert.True(GameHost.RunUntil(delegate { return gl.activeUI != null && Rows(gl.activeUI.ActivityItemList).Length == 2; }));
		ui = gl.activeUI;

		// the chosen stage is the one the server fights: the Lighthouse meets the enemy cards from the third on
		Rows(ui.ActivityItemList)[1].gameObject.SendMessage("OnClick", null);
		Assert.True(GameHost.RunUntil(delegate { return gl.battleUI != null && gl.battleUI.GetComponentInChildren<ItemSelectFriend>() != null; }));
		gl.battleUI.GetComponentInChildren<ItemSelectFriend>().gameObject.SendMessage("OnClick", null);
		GameHost.Step(2);
		gl.battleUI.ConfirmWnd.transform.Find("StartBattleBtn").gameObject.SendMessage("OnClick", null);
		Assert.True(GameHost.RunUntil(delegate { return gl.battleSceneUI != null && gl.battleSceneUI.topSlots[0].transform.Find("ActorProto/CardIcon/Sprite") != null; }));
		Assert.Equal("Card_21109", gl.battleSceneUI.topSlots[0].transform.Find("ActorProto/CardIcon/Sprite").GetComponent<UISprite>().spriteName);
		Assert.Empty(Player.Errors);
	}
}
