/*
 * Runs the booted game through GameHost and checks the results of the UI, sharing, analytics and
 * camera scripts. Each test starts from GameHost.Reset, so the static Player loop, PlayerPrefs and
 * screen size from earlier tests don't carry over. The test then calls game methods directly and
 * advances frames with GameHost.Step or GameHost.RunUntil. Capture reads the "share: " and
 * "analytics: " lines the game writes to the console, and Count tallies them. Most tests end by
 * asserting Player.Errors is empty, meaning no script exception was caught and logged by the loop
 * during the run.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Player-name checks, sharing, analytics, camera scroll and shake.
public class BasicJobsTests
{
	/// <summary>
	/// Player.Step sends OnPreCull after LateUpdate and the destroys, just before the camera
	/// records its render, so seen holds the position the frame was rendered from, including any
	/// offset that is undone before the step ends.
	/// </summary>
	class RenderProbe : MonoBehaviour
	{
		public Vector3 seen;

		void OnPreCull()
		{
			seen = transform.position;
		}
	}

	/// <summary>
	/// Console.Out is put back in the finally block even when the action throws. Player.Report also
	/// writes to the console, so the text of script exceptions ends up in the returned log as well.
	/// </summary>
	static string Capture(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(old);
		}
		return log.ToString();
	}

	static int Count(string log, string text)
	{
		// Splitting on the text gives one more piece than there are non-overlapping matches; for
		// example, "a,b,a" split on "a" gives three pieces, so the count is 2.
		return log.Split(new string[] { text }, StringSplitOptions.None).Length - 1;
	}

	// width and height from the PNG header
	static int[] PngSize(string path)
	{
		byte[] b = File.ReadAllBytes(path);
		// After the 8-byte signature, the 4-byte chunk length and "IHDR", the width sits at bytes
		// 16 to 19 and the height at 20 to 23, both big-endian. Only the low two bytes of each are
		// read, which covers sizes up to 65535; for example, a height of 960 is 0x03C0, so b[22]
		// is 3 and b[23] is 0xC0.
		return new int[] { (b[18] << 8) | b[19], (b[22] << 8) | b[23] };
	}

	[Fact]
	public void PlayerNameChecksAndTheirTipsWindow()
	{
		GameHost.Reset();
		Globals globals = GameHost.Boot();
		Worlds worlds = Worlds.Instance;

		Assert.True(worlds.isIlegalWord("fuck"));
		Assert.True(worlds.isIlegalWord("fuck1"));
		Assert.False(worlds.isIlegalWord("Alice"));
		Assert.True(worlds.HasChineseWord("Al汉"));
		Assert.False(worlds.HasChineseWord("Alice_01"));
		// The limit sits between 16 and 17 ASCII characters. The six Han characters below are over
		// it, which holds only if each of them counts for more than two.
		Assert.False(worlds.isOverLength("abcdefghijklmnop"));
		Assert.True(worlds.isOverLength("abcdefghijklmnopq"));
		Assert.True(worlds.isOverLength("汉字汉字汉字"));
		// The five characters of "1001|" are padded with eleven '0's to sixteen in all.
		Assert.Equal("1001|00000000000", worlds.AutoFill16BitData("1001|"));

		worlds.ShowWindow_Cancel(worlds.ContainsIllegalInfo);
		TipsUI tips = globals.GUIListener.tipsUI;
		Assert.Equal("包含非法文字，请重新输入！", tips.DescLabel.text);
		Assert.Equal("mywindows", tips.gameObject.tag);
		Assert.Same(GameObject.Find("Anchor").transform, tips.transform.parent);
		Assert.Equal(-10f, tips.transform.localPosition.z);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void BossWinScreenshotIsSharedWithItsMessage()
	{
		GameHost.Reset();
		ShareManager share = GameHost.Boot().ShareManager;
		string path = Application.persistentDataPath + "/share.png";

		share.CaptureScreenshot(ShareManager.ShareStage.STAGE_DEFEAT_BOSS);
		GameHost.Step(1);
		Assert.False(File.Exists(path));

		share.isNeedShare = true;
		share.CaptureScreenshot(ShareManager.ShareStage.STAGE_DEFEAT_BOSS);
		GameHost.Step(1);
		// Player.Step encodes a texture of Screen.width by Screen.height, so the file takes the
		// screen size in force during that step.
		Assert.Equal(new int[] { 640, 960 }, PngSize(path));

		// either of the boss's two messages, each with the stage's name
		string log = Capture(delegate
		{
			for (int i = 0; i < 20; i++)
			{
				share.isNeedShare = true;
				share.ShareMsgwithImg(ShareManager.ShareStage.STAGE_DEFEAT_BOSS, new string[] { "Stage 3" });
				GameHost.Step(1);
			}
		});
		// Each of the 20 shares logs exactly one of the two message forms, followed by the image
		// path in brackets, so the two counts together must come to 20.
		Assert.Equal(20, Count(log, "share: I defeated the boss of Stage 3! [" + path + "]") + Count(log, "share: The boss of Stage 3 has fallen! [" + path + "]"));
		Assert.False(share.isNeedShare);
		Assert.DoesNotContain("share: ", Capture(delegate { share.ShareMsgwithImg(ShareManager.ShareStage.STAGE_DEFEAT_BOSS, null); }));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void ScreenshotIsCroppedAndTallShotsShrinkTo1024()
	{
		GameHost.Reset();
		ShareManager share = GameHost.Boot().ShareManager;
		string path = Application.persistentDataPath + "/share.png";

		share.CaptureScreenshot(new int[] { 10, 100, 200, 300 });
		GameHost.Step(1);
		// The first two values don't show up in the size, and the file is 200 by 300, so the last
		// two values set the width and height of the crop.
		Assert.Equal(new int[] { 200, 300 }, PngSize(path));
		Assert.Null(RenderTexture.active);

		int width = Screen.width;
		int height = Screen.height;
		// Screen is static and shared by every test, so the old size is saved above and put back
		// in the finally block, even if an assertion fails.
		Screen.width = 1080;
		Screen.height = 1920;
		try
		{
			share.isNeedShare = true;
			share.CaptureScreenshot(ShareManager.ShareStage.STAGE_GACHA);
			GameHost.Step(1);
			Assert.Equal(new int[] { 1080, 1920 }, PngSize(path));
			// the share waits for the shrunk file
			string log = Capture(delegate { share.ShareMsgwithImg(ShareManager.ShareStage.STAGE_GACHA); GameHost.Step(20); });
			Assert.Equal(new int[] { 1080, 1920 }, PngSize(path));
			Assert.DoesNotContain("share: ", log);
			log = Capture(delegate { GameHost.RunUntil(delegate { return PngSize(path)[1] == 1024; }); GameHost.Step(1); });
			// The shrink keeps the aspect ratio: 1080 × 1024 / 1920 = 576.
			Assert.Equal(new int[] { 576, 1024 }, PngSize(path));
			Assert.Equal(1, Count(log, "share: "));
		}
		finally
		{
			Screen.width = width;
			Screen.height = height;
		}
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void EliteBattleResultReachesAnalytics()
	{
		GameHost.Reset();
		DataAnalysisManager analysis = GameHost.Boot().DataAnalysisManager;
		string log = Capture(delegate
		{
			analysis.CollectBattleType(DataAnalysisManager.BattleType.Elite);
			analysis.CollectBattleID(1203);
			analysis.CollectBattleResult(1);
			analysis.CollectData_BattleData(new string[] { "3", "120", "50", "2" });
		});
		// The ID2 line joins the battle ID, the result and the four battle-data values with
		// commas.
		Assert.Contains("analytics: ID2 1203,1,3,120,50,2", log);
		Assert.Equal("1203", PlayerPrefs.GetString("KD_BATTLE_ID"));
		// The enum is cast because the type is read back as an int key. PlayerPrefs writes its
		// file as soon as a key is set.
		Assert.Equal((int)DataAnalysisManager.BattleType.Elite, PlayerPrefs.GetInt("KD_BATTLE_TYPE"));
	}

	[Fact]
	public void AnalyticsCountersSendOnceAndReset()
	{
		GameHost.Reset();
		DataAnalysisManager analysis = GameHost.Boot().DataAnalysisManager;
		string log = Capture(delegate
		{
			// a lost connection stores -1: no battle event
			analysis.CollectBattleType(DataAnalysisManager.BattleType.Normal);
			analysis.CollectBattleID(5);
			analysis.CollectBattleResult(-1);
			analysis.CollectData_BattleData(new string[] { "0", "0", "0", "0" });

			analysis.CollectRechangeMoneyID(3);
			analysis.CollectData(DataAnalysisManager.DataAnalysisType.RechargeGold);
			analysis.CollectData(DataAnalysisManager.DataAnalysisType.RechargeGold);

			analysis.CollectInviteFriendAfterBattle(77);
			analysis.CollectData(DataAnalysisManager.DataAnalysisType.InviteFriendAfterBattle, "78");
			analysis.CollectData(DataAnalysisManager.DataAnalysisType.InviteFriendAfterBattle, "77");
			analysis.CollectData(DataAnalysisManager.DataAnalysisType.InviteFriendAfterBattle, "77");

			analysis.CollectBuyEnergyTimes();
			analysis.CollectBuyEnergyCost(20);
			analysis.CollectBuyEnergyTimes();
			analysis.CollectBuyEnergyCost(40);
			analysis.CollectData(DataAnalysisManager.DataAnalysisType.BuyEnergy);
			analysis.CollectData(DataAnalysisManager.DataAnalysisType.BuyEnergy);

			analysis.ClearSellCardList();
			analysis.CollectSellCardID(7, true);
			analysis.CollectSellCardID(9, true);
			analysis.CollectSellCardID(7, true);
			analysis.CollectSellCardID(9, false);
			analysis.CollectData(DataAnalysisManager.DataAnalysisType.SellCard, null);
		});
		Assert.Equal(0, Count(log, "analytics: ID1 "));
		// There are two RechargeGold calls but only one ID24 line, and after that send the stored
		// money ID reads back as 0.
		Assert.Equal(1, Count(log, "analytics: ID24 68"));
		Assert.Equal(0, PlayerPrefs.GetInt("KD_RECHANGE_MONEY_ID"));
		// Of the three invite calls made after 77 was stored, only one produces an ID19 line.
		Assert.Equal(1, Count(log, "analytics: ID19"));
		Assert.Equal(1, Count(log, "analytics: ID4 "));
		// There are two energy purchases, and their costs add up to 20 + 40 = 60.
		Assert.Contains("analytics: ID4 2,60", log);
		// Card 7 is collected twice with true, so it counts 2. Card 9's last call passed false,
		// and it leaves no entry: the line ends right after "7:2:".
		Assert.Contains("analytics: ID17 7:2:" + Environment.NewLine, log);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void WheelScrollMovesTheCameraForTheRenderOnly()
	{
		GameHost.Reset();
		GameHost.Boot();
		Camera cam = GameObject.Find("Camera").GetComponent<Camera>();

		Player.SetAxis("Mouse ScrollWheel", 0.2f);
		GameHost.Step(40);
		// scrolled 0.3 of the way: down 1.5 and forward 18 at the end
		Assert.Equal(-0.45, cam.renderedFrom.y, 1);
		Assert.Equal(5.4, cam.renderedFrom.z, 1);
		// renderedFrom is what the camera recorded inside Player.Step, between OnPreCull and
		// OnPostRender. transform.position, read after the step, is back at zero.
		Assert.Equal(Vector3.zero, cam.transform.position);

		Player.SetAxis("Mouse ScrollWheel", 5f);
		GameHost.Step(60);
		// A scroll of 5 takes the camera the whole way, to the full 18 forward.
		Assert.Equal(18.0, cam.renderedFrom.z, 1);
		Assert.Equal(Vector3.zero, cam.transform.position);

		// without smoothing the camera goes straight to the scrolled place
		cam.GetComponent<CameraScroll>().smooth = false;
		Player.SetAxis("Mouse ScrollWheel", -0.2f);
		GameHost.Step(1);
		// 12.6 = 18 × 0.7: a scroll of -0.2 takes the camera back 0.3 of the way from the end, the
		// same 0.3 that a scroll of 0.2 gave at the start.
		Assert.Equal(12.6, cam.renderedFrom.z, 1);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void ShakeOffsetsTheCameraForTheRenderOnly()
	{
		GameHost.Reset();
		GameHost.Boot();
		GameObject cam = new GameObject("BattleCamera");
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(1f, 2f, 3f);
		CameraTremble tremble = cam.AddComponent<CameraTremble>();
		RenderProbe probe = cam.AddComponent<RenderProbe>();
		tremble.Init(0.5f, 0.1f);
		GameHost.Step(5);

		// The probe's reading is compared with the set position to find the shake's offset at
		// render time. The offset must be non-zero, no longer than 0.5, and have no y part, while
		// the transform's x and z afterwards are back at the set values.
		Vector3 offset = probe.seen - new Vector3(1f, 2f, 3f);
		Assert.InRange(offset.magnitude, 0.0001f, 0.5f);
		Assert.Equal(0f, offset.y);
		Assert.Equal(1.0, cam.transform.position.x, 4);
		Assert.Equal(3.0, cam.transform.position.z, 4);
		Assert.Empty(Player.Errors);
	}
}
