using UnityEngine;
using Xunit;

public class LoginTests
{
	[Fact]
	public void AccountLoginReachesTheMainUi()
	{
		GameHost.Reset();
		Globals globals = GameHost.LoginAs("test1", "123456");
		Assert.Equal(2, globals.ServerIsConnect);
		Assert.NotNull(globals.GUIListener.mainPageUI);
		Assert.Empty(Player.Errors);
	}
}
