/*
 * Checks the mail screen of the server's test1 account: listing, paging, opening a mail,
 * collecting its reward and removing it. The tests change the shared Account (mails, gold,
 * silver), so each one keeps the old values first and puts them back in finally. OpenMail clicks
 * the mail button and waits until the expected number of rows exist and the last row has a title,
 * because rows appear before their text is set. Rows rebuilds its list on every call, so counts
 * and indexes always reflect the current scroll content.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MailTests
{
	static void Click(GameObject go)
	{
		// The clicked object is passed as the message argument, which is what the row handlers get
		// from a real click.
		go.SendMessage("OnClick", go);
	}

	static List<ItemActive> Rows(MailUI ui)
	{
		// The rows come in hierarchy order, which the tests use as display order.
		return new List<ItemActive>(ui.PanelScroll.GetComponentsInChildren<ItemActive>());
	}

	static Account Test1()
	{
		return GameHost.Server.Find("test1");
	}

	// The mail button opens the list; the rows are in once their titles are set.
	static MailUI OpenMail(Globals globals, int rows)
	{
		Click(GameHost.Named("MailBtn"));
		// Counting rows is not enough, since they are created before their titles are filled; rows
		// must be at least 1 or the index rows - 1 fails.
		Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.mailUI != null && Rows(globals.GUIListener.mailUI).Count == rows && Rows(globals.GUIListener.mailUI)[rows - 1].TitleLabel.text != string.Empty; }));
		return globals.GUIListener.mailUI;
	}

	[Fact]
	public void ReadMailCollectItsRewardAndRemoveIt()
	{
		GameHost.Reset();
		Account a = Test1();
		// A copy, because removing the mail empties a.mails; the finally block restores it and
		// sets the first mail's status back to 1.
		List<Mail> mails = new List<Mail>(a.mails);
		int gold = a.gold;
		int silver = a.silver;
		try
		{
			Globals globals = GameHost.LoginAs("test1", "123456");
			PlayerPropertyMain pm = globals.PlayerManager.GetMainPlayer().m_property.m_mainPro;
			int clientGold = pm.m_gold;
			MailUI ui = OpenMail(globals, 1);
			Assert.Equal("Welcome", Rows(ui)[0].TitleLabel.text);
			Assert.Equal("1/1", ui.PageLabel.text);
			Assert.Equal("1", ui.TotalMailNumLabel.text);

			Click(Rows(ui)[0].gameObject);
			Assert.True(GameHost.RunUntil(delegate { return ui.MailTitle.text == "Welcome"; }));
			Assert.Equal("A gift for you.", ui.MailDesc.text);
			Assert.True(ui.MailContentWnd.active);
			Assert.False(ui.MailListWnd.active);
			Assert.Equal("Item_gold", ui.ItemSlots[0].transform.Find("Icon").GetComponent<UISprite>().spriteName);
			Assert.Equal("Item_silver", ui.ItemSlots[1].transform.Find("Icon").GetComponent<UISprite>().spriteName);
			GameObject getBtn = ui.BtnSprite.transform.parent.gameObject;
			Assert.True(getBtn.GetComponent<UIButton>().isEnabled);

			Click(getBtn);
			Assert.True(GameHost.RunUntil(delegate { return !getBtn.GetComponent<UIButton>().isEnabled; }));
			// The Welcome mail holds 10 gold: the client, the info bar and the server account each
			// rise by exactly 10.
			Assert.Equal(clientGold + 10, pm.m_gold);
			Assert.Equal((clientGold + 10).ToString(), globals.GUIListener.mainInfoUI.GoldLabel.text);
			Assert.Equal(gold + 10, a.gold);
			// Once collected, the button is disabled and its sprite changes, so the same reward
			// cannot be asked for twice.
			Assert.Equal("mail_gotten", ui.BtnSprite.spriteName);

			// collected: removing it asks nothing
			Click(GameHost.Named("DeleteBtn"));
			Assert.True(GameHost.RunUntil(delegate { return ui.TotalMailNumLabel.text == "0"; }));
			// A mail with its reward already taken is removed without a confirm tip.
			Assert.Null(globals.GUIListener.tipsUI);
			Assert.Empty(a.mails);
			Assert.Empty(Player.Errors);
		}
		finally
		{
			a.mails = mails;
			mails[0].status = 1;
			a.gold = gold;
			a.silver = silver;
		}
	}

	[Fact]
	public void PagesOfTenAndRemovingAnUncollectedRewardAsksFirst()
	{
		GameHost.Reset();
		Account a = Test1();
		// The original list is kept by reference and replaced with 12 fresh mails, then swapped
		// back in finally.
		List<Mail> mails = a.mails;
		a.mails = new List<Mail>();
		for (int i = 1; i <= 12; i++)
		{
			Mail m = new Mail();
			m.mailId = i;
			m.title = "Mail " + i;
			m.status = 1;
			// Only mail 12 has a reward (50 silver), so only it needs a confirm before removal.
			m.silver = i == 12 ? 50 : 0;
			a.mails.Add(m);
		}
		try
		{
			Globals globals = GameHost.LoginAs("test1", "123456");
			// Pages hold ten rows: 12 mails give "1/2" with 10 rows first and 2 on the second
			// page.
			MailUI ui = OpenMail(globals, 10);
			Assert.Equal("1/2", ui.PageLabel.text);
			Assert.Equal("12", ui.TotalMailNumLabel.text);
			Assert.True(ui.RightArrow.active);
			Assert.False(ui.LeftArrow.active);

			// a swipe to the left turns to the next page
			GameHost.Step(10);
			// A drag of -200 on x acts as the leftward swipe; the wait also needs the second row's
			// title, since rows fill in after the page turns.
			ui.DragPanel.GetComponent<UIDraggablePanel>().Drag(new Vector3(-200f, 0f, 0f));
			Assert.True(GameHost.RunUntil(delegate { return ui.PageLabel.text == "2/2" && Rows(ui).Count == 2 && Rows(ui)[1].TitleLabel.text != string.Empty; }));
			Assert.True(ui.LeftArrow.active);
			Assert.False(ui.RightArrow.active);

			ItemActive row = Rows(ui)[1];
			Assert.Equal("Mail 12", row.TitleLabel.text);
			Click(row.gameObject);
			Assert.True(GameHost.RunUntil(delegate { return ui.MailTitle.text == "Mail 12"; }));
			Click(GameHost.Named("DeleteBtn"));
			Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.tipsUI != null; }));
			Assert.Equal("Remove this mail with its reward?", globals.GUIListener.tipsUI.DescLabel.text);
			// Five frames with the tip open and the account still holds 12 mails: nothing is
			// removed before confirming.
			GameHost.Step(5);
			Assert.Equal(12, a.mails.Count);
			Click(GameHost.Named("ConfirmBtn"));
			Assert.True(GameHost.RunUntil(delegate { return ui.TotalMailNumLabel.text == "11"; }));
			Assert.Equal(11, a.mails.Count);
			// With 11 mails there are still two pages (10 + 1), and the list is back on page one
			// after the removal.
			Assert.Equal("1/2", ui.PageLabel.text);
			Assert.Empty(Player.Errors);
		}
		finally
		{
			a.mails = mails;
		}
	}

	[Fact]
	public void AccumulatedLoginShowsTheDaysAndCollectsThePendingOne()
	{
		// Login gives test1 a count of 3 days with one reward pending; the test collects it and
		// restores silver and the pending count in finally.
		GameHost.Reset();
		Account a = Test1();
		int silver = a.silver;
		try
		{
			Globals globals = GameHost.LoginAs("test1", "123456");
			PlayerPropertyMain pm = globals.PlayerManager.GetMainPlayer().m_property.m_mainPro;
			int clientSilver = pm.m_silver;
			Assert.Equal(3, pm.m_ContSign.m_CumulateNum);
			Assert.Equal(1, pm.m_ContSign.m_CumulateRewardNum);
			Click(GameHost.Named("AccumulateLoginBtn"));
			AccumulateLoginUI ui = globals.GUIListener.accumulateLoginUI;
			// One frame for the slots to be filled.
			GameHost.Step(1);
			Assert.Equal("Silver 1000", ui.m_Slots[0].transform.Find("text").GetComponent<UILabel>().text);
			Assert.Equal("Gold 10", ui.m_Slots[1].transform.Find("text").GetComponent<UILabel>().text);
			// Slot 1 already carries the mark, while slot 2 (day 3) has none until its reward is
			// collected.
			Assert.Equal("login_mark", ui.m_Slots[1].transform.Find("mark").GetComponent<UISprite>().spriteName);
			Assert.Null(ui.m_Slots[2].transform.Find("mark"));

			// day 3 is pending: half a second later its reward (3000 silver) is asked for
			Assert.True(GameHost.RunUntil(delegate { return pm.m_ContSign.m_CumulateRewardNum == 0; }));
			GameHost.Step(2);
			// The pending day's 3000 silver reaches both the client and the server account, and
			// the server's pending count drops to 0.
			Assert.Equal(clientSilver + 3000, pm.m_silver);
			Assert.Equal(silver + 3000, a.silver);
			Assert.Equal(0, a.cumulateRewardNum);
			Assert.NotNull(ui.m_Slots[2].transform.Find("mark"));
			Assert.Null(ui.m_Slots[3].transform.Find("mark"));

			// nothing left to collect: a click moves on to the sign-in of the activity screen
			Click(ui.gameObject);
			// The accumulate-login screen closes as the activity screen opens, with its sign-in
			// window showing the count of 3.
			Assert.True(GameHost.RunUntil(delegate { return globals.GUIListener.activeUI != null && globals.GUIListener.accumulateLoginUI == null; }));
			Assert.True(globals.GUIListener.activeUI.ContSignWnd.active);
			Assert.Equal("3", globals.GUIListener.activeUI.ContSignNumLabel.text);
			Assert.Empty(Player.Errors);
		}
		finally
		{
			a.silver = silver;
			// Put back to 1 so the next run again finds a pending day.
			a.cumulateRewardNum = 1;
		}
	}
}
