using UnityEngine;
using Xunit;

public class GuideTests
{
	[Fact]
	public void GuideResumesAtTheSavedStepAndMovesOnThroughTheServer()
	{
		GameHost.Reset();
		NewGuideUI tpl = Prefabs.Add<NewGuideUI>("GUI/NewGuideUI");
		tpl.gameObject.AddComponent<BoxCollider>();
		Account bob = GameHost.Server.Find("test2");
		try
		{
			Globals globals = GameHost.LoginAs("test2", "abcdef");
			GUIListener gl = globals.GUIListener;
			Assert.True(gl.inNewGuide);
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
