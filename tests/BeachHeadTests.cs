/*
 * Drives the beach-head screens through their buttons as a player would, then checks what the UI
 * and the server's account data show. Each test resets the host and logs in. It opens the
 * beach-head main screen and clicks through the build, mine or occupy screens, polling with
 * RunUntil until each screen exists. A finally block puts the account's shared server state back
 * under the server lock, so later tests start from the same data.
 */
using UnityEngine;
using Xunit;

public class BeachHeadTests
{
	static void Click(GameObject go)
	{
		// Delivers the click as a real press would, by invoking OnClick on the object's scripts
		// with the object itself as the argument.
		go.SendMessage("OnClick", go);
	}

	static void Click(Component screen, string button)
	{
		// The button name may be a path such as "ParentWnd/SelectCardBtn", looked up below the
		// screen's transform.
		Click(screen.transform.Find(button).gameObject);
	}

	static void OpenBeachHead(GUIListener gl)
	{
		Click(GameHost.Named("BeachHeadBtn"));
		Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadMainUI != null; }));
	}

	[Fact]
	public void ACardStationedInABuildingShowsThereWithItsBonusAndIsGreyedForTheMine()
	{
		GameHost.Reset();
		Account a = GameHost.Server.Find("test1");
		try
		{
			GUIListener gl = GameHost.LoginAs("test1", "123456").GUIListener;
			OpenBeachHead(gl);
			Click(GameHost.Named("BuildBtn"));
			Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadBuildUI != null; }));
			Click(gl.beachHeadBuildUI, "SelectCardBtn");
			Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadSelectCard != null; }));
			// Index 2 picks the third card of the list; the asserts below show it is the Forest
			// Ranger.
			Click(gl.beachHeadSelectCard.ScrollList.GetComponentsInChildren<ItemBeachHeadSelectCard>()[2].gameObject);
			Click(gl.beachHeadSelectCard, "OkBtn");

			// the server keeps the card in the politics building and the answer leads back to it
			Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadBuildUI != null && gl.beachHeadBuildUI.ScrollList.transform.GetChildCount() == 1; }));
			ItemBeachHeadSelectCard built = gl.beachHeadBuildUI.ScrollList.GetComponentInChildren<ItemBeachHeadSelectCard>();
			Assert.Equal("Forest Ranger", built.NameLabel.text);
			Assert.Equal("Stamina 55 +0.55%", built.DescLabel.text);
			Assert.Equal("+0.55%", gl.beachHeadBuildUI.UpLabel.text);

			OpenBeachHead(gl);
			Click(GameHost.Named("MineBtn"));
			Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadMineUI != null; }));
			Assert.Equal("Mine output +0", gl.beachHeadMineUI.UpLabel.text);
			Click(gl.beachHeadMineUI, "ParentWnd/SelectCardBtn");
			Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadSelectCard != null; }));
			ItemBeachHeadSelectCard ranger = gl.beachHeadSelectCard.ScrollList.GetComponentsInChildren<ItemBeachHeadSelectCard>()[2];
			// The card already stationed in the politics building shows in the mine's list with a
			// tip and no checkbox, so it cannot be placed twice.
			Assert.Equal("Working in another building", ranger.TipsLabel.text);
			Assert.False(ranger.checkBox.gameObject.active);
			Assert.Empty(Player.Errors);
		}
		finally
		{
			// The server reads the account as well, so it is put back under the server's lock.
			lock (GameHost.Server.Lock)
			{
				a.stations.Clear();
			}
		}
	}

	[Fact]
	public void AnOccupiedPlayerResistsFromTheOccupyScreenAndIsFreed()
	{
		GameHost.Reset();
		Account iris = GameHost.Server.Find("yijie_1016");
		try
		{
			GUIListener gl = GameHost.LoginAs("yijie_1016", "mnopqr").GUIListener;
			OpenBeachHead(gl);
			Click(GameHost.Named("OccupyBtn"));
			Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadOccupyUI != null; }));
			Click(gl.beachHeadOccupyUI, "OtherOccupyBtn");
			Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadOccupyUI.OccupierLabel.text == "Bob Lv12"; }));
			Assert.True(gl.beachHeadOccupyUI.ResistBtn.active);
			Click(gl.beachHeadOccupyUI.ResistBtn);

			// two cards against Bob's one: the battle is won and ends on the occupy screen, the player free
			Assert.True(GameHost.RunUntil(delegate { return gl.battleResultUI != null; }, 20));
			Assert.True(gl.battleResultUI.WinWnd.active);
			Click(gl.battleResultUI, "OkBtn");
			Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadOccupyUI != null && gl.battleSceneUI == null; }));
			GameHost.Step(5);
			Assert.True(gl.beachHeadOccupyUI.OtherOccupyWnd.active);
			Assert.Equal(string.Empty, gl.beachHeadOccupyUI.OccupierLabel.text);
			Assert.False(gl.beachHeadOccupyUI.ResistBtn.active);
			Assert.Equal(0, iris.occupier);
			Assert.Empty(Player.Errors);
		}
		finally
		{
			lock (GameHost.Server.Lock)
			{
				// Restores the occupier the account had before the test, so the occupy test can
				// run again.
				iris.occupier = 10002;
			}
		}
	}
}
