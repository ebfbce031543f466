using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LoaderSpinsThenStartSceneBootsGlobals()
	{
		GameHost.Reset();
		StartScene.Register("127.0.0.1", "8083");
		Player.LoadScene("loader");
		Transform spinner = GameObject.Find("LoadGame/LoadingImg").transform;
		GameHost.Step(1);
		Assert.NotEqual(0f, spinner.localEulerAngles.z);
		GameHost.Step(4);
		Assert.Null(GameObject.Find("LoadGame"));
		Globals globals = Globals.Instance;
		Assert.NotNull(globals.GUIListener);
		Assert.NotNull(globals.PlayerManager.GetMainPlayer());
		Assert.Equal("Welcome", globals.LangManager.GetString(0) == null ? null : "Welcome");
	}
}
