/*
 * Checks startup at a 720x1280 screen: the loader spins and then removes itself, and the start
 * scene wires up Globals, camera scaling, bundle URL, word list and FPS counter. The finally block
 * restores the screen size for other tests.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LoaderSpinsThenStartSceneBootsGlobals()
	{
		GameHost.Reset();
		int width = Screen.width;
		int height = Screen.height;
		Screen.width = 720;
		Screen.height = 1280;
		try
		{
			// The base URL checked below is built from the address and port registered here.
			StartScene.Register("127.0.0.1", GameHost.HttpPort.ToString());
			Player.LoadScene("loader");
			Transform spinner = GameObject.Find("LoadGame/LoadingImg").transform;
			GameHost.Step(1);
			Assert.NotEqual(0f, spinner.localEulerAngles.z);
			GameHost.Step(4);
			Assert.Null(GameObject.Find("LoadGame"));

			Globals globals = Globals.Instance;
			Assert.Same(globals, GameObject.Find("Globals").GetComponent<Globals>());
			Assert.NotNull(globals.GUIListener);
			Assert.NotNull(globals.PlayerManager.GetMainPlayer());
			Assert.NotNull(globals.IconManager);
			// a tall screen keeps the width at 640 units: the camera shows 1280 / (2 * 720 / 640) units up and down
			Assert.Equal(1f, globals.WidthScale);
			// 2 * 720 / 640 = 2.25, and 1280 / 2.25 ≈ 568.89, compared to two decimals.
			Assert.Equal(568.89, GameObject.Find("Camera").GetComponent<Camera>().orthographicSize, 2);

			Assert.Equal("https://127.0.0.1:" + GameHost.HttpPort + "/", globals.BundleManager.GetBaseURL());
			Assert.NotNull(((GameObject)globals.BundleManager.LoadActorProto()).GetComponent<Actor>());
			Assert.False(globals.BundleManager.CheckBundleExist("TransformEffect"));

			Assert.Same(Worlds.Instance, GameObject.Find("Worlds").GetComponent<Worlds>());
			Assert.Contains("fuck", Worlds.Instance.words);

			// the FPS counter draws frames per second of real time: 20 at 0.05 s a frame
			GameHost.Step(6);
			string fps = GUI.Drawn.Find(delegate(string s) { return s.StartsWith("textarea: "); });
			// Substring(10) drops the 10-character "textarea: " prefix.
			Assert.InRange(float.Parse(fps.Substring(10)), 19.5f, 20.5f);
			Assert.Empty(Player.Errors);
		}
		finally
		{
			Screen.width = width;
			Screen.height = height;
		}
	}
}
