/*
 * Plays whole battles as the logged-in account test1 against the in-process GameHost.Server, by
 * clicking UI objects and waiting with GameHost.RunUntil for the screens to open. The tests check
 * card sprites, HP bars, rewards and the screen each battle returns to. WithAccount clears the
 * account's battle state on the server before a test, and afterwards puts back its battle, silver
 * and exp, so later tests see the same account. Msg and Hit build protobuf battle messages by
 * hand, so a battle result can be passed straight to NetReceiver as if the server had pushed it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using myth;

public class BattleTests
{
	static void Click(GameObject go)
	{
		// Imitates a UI click by sending OnClick to the scripts on the object, with the clicked
		// object itself as the argument.
		go.SendMessage("OnClick", go);
	}

	static T Row<T>(GameObject list, int index) where T : Component
	{
		// Indexes the list's children in the order they were parented: the stub's Transform
		// appends each new child to the end of its list.
		return list.transform.GetChild(index).GetComponent<T>();
	}

	// Runs the test with the server account's battle state, and puts it and its rewards back after.
	static void WithAccount(string uid, System.Action body)
	{
		Account a = GameHost.Server.Find(uid);
		int oldBattle = a.currentBattleId, oldSilver = a.silver, oldExp = a.exp;
		lock (GameHost.Server.Lock)
		{
			// The changes are made under the server's lock, because the server reads the same
			// Account objects.
			a.currentBattleId = 0;
			a.stageId = a.stageType = a.helperId = 0;
		}
		try
		{
			body();
		}
		finally
		{
			lock (GameHost.Server.Lock)
			{
				a.currentBattleId = oldBattle;
				a.stageId = a.stageType = a.helperId = 0;
				a.silver = oldSilver;
				a.exp = oldExp;
			}
		}
	}

	static float Hp(GameObject slot)
	{
		UISlider bar = slot.GetComponentInChildren<UISlider>();
		// Gives -1 when the slot has no slider, so an empty slot can be told apart from a fighter
		// at 0 HP.
		return bar == null ? -1 : bar.sliderValue;
	}

	static string Card(GameObject slot)
	{
		// The stub's Transform.Find walks the '/' path one child at a time, so a slot with no
		// ActorProto gives null.
		Transform icon = slot.transform.Find("ActorProto/CardIcon/Sprite");
		return icon == null ? null : icon.GetComponent<UISprite>().spriteName;
	}

	[Fact]
	public void StageBattleFromTheListWithAHelperThroughTheBalanceAndBack()
	{
		GameHost.Reset();
		WithAccount("test1", delegate
		{
			Globals globals = GameHost.LoginAs("test1", "123456");
			GUIListener gl = globals.GUIListener;
			PlayerPropertyMain pm = globals.PlayerManager.GetMainPlayer().m_property.m_mainPro;
			int silver = pm.m_silver;
			Click(GameHost.Named("BattleBtn"));
			// The list first shows two rows. Row 0 is the section, and clicking it brings in the
			// battle rows, so row 1 is then a battle.
			Assert.True(GameHost.RunUntil(delegate { return gl.battleUI != null && gl.battleUI.ScrollList.transform.GetChildCount() == 2; }));
			ItemMu section = Row<ItemMu>(gl.battleUI.ScrollList, 0);
			Assert.Equal("Border Village", section.NameLabel.text);
			Click(section.gameObject);
			GameHost.Step(2);
			Click(Row<ItemBattle>(gl.battleUI.ScrollList, 1).gameObject);
			GameHost.Step(2);

			// the helpers are the other players the server holds (tests may add more after them)
			List<string> helpers = new List<string>();
			foreach (ItemSelectFriend row in gl.battleUI.ScrollList.GetComponentsInChildren<ItemSelectFriend>())
			{
				helpers.Add(row.NameLabel.text);
			}
			// Only the first six helpers are compared, because other tests may add players to the
			// shared server after them.
			Assert.Equal(new string[] { "Erin", "Bob", "Dave", "Carol", "Dan", "Hank" }, helpers.GetRange(0, 6).ToArray());
			ItemSelectFriend bob = Row<ItemSelectFriend>(gl.battleUI.ScrollList, 1);
			Assert.True(bob.FriendFlag.active);
			Click(bob.gameObject);
			GameHost.Step(2);
			Assert.True(gl.battleUI.ConfirmWnd.active);
			Assert.Equal("Bob", gl.battleUI.HelperNameLabel.text);

			// the second stage and its helper go to the server: its background, Bob's card in the helper slot
			Click(gl.battleUI.ConfirmWnd.transform.Find("StartBattleBtn").gameObject);
			Assert.True(GameHost.RunUntil(delegate { return gl.battleSceneUI != null && gl.battleSceneUI.StartBattleBtn.gameObject.active; }));
			BattleSceneUI ui = gl.battleSceneUI;
			Assert.True(gl.battleUI == null);
			Assert.Equal("BG_2", ui.background.spriteName);
			Assert.Equal("Card_40220", Card(ui.bottleSlots[5]));
			Assert.Equal("Card_21109", Card(ui.topSlots[1]));

			// two waves won, each strike an arrow of skill 1 flown at its target, then the cleared stage's result and balance
			for (int wave = 1; wave <= 2; wave++)
			{
				Assert.True(GameHost.RunUntil(delegate { return ui.StartBattleBtn.gameObject.active; }, 20));
				Click(ui.StartBattleBtn.gameObject);
				Assert.True(GameHost.RunUntil(delegate { return ui.GetComponentsInChildren<SkillRunner_LinearProjectile>().Length > 0; }));
				Assert.True(GameHost.RunUntil(delegate { return ui.m_RoundCount.text == "1/30"; }));
				// A wave counts as won once the enemy in top slot 2 reaches 0 HP.
				Assert.True(GameHost.RunUntil(delegate { return Hp(ui.topSlots[2]) == 0f; }));
			}
			Assert.True(GameHost.RunUntil(delegate { return gl.battleResultUI != null; }, 20));
			Assert.True(gl.battleResultUI.WinWnd.active);
			Click(gl.battleResultUI.transform.Find("OkBtn").gameObject);
			Assert.True(GameHost.RunUntil(delegate { return gl.battleBalanceUI != null; }));
			Assert.Equal("300", gl.battleBalanceUI.SilverLabel.text);
			// The balance screen's 300 is also added to the account. WithAccount takes it back
			// afterwards.
			Assert.Equal(silver + 300, pm.m_silver);
			Click(gl.battleBalanceUI.transform.Find("OkBtn").gameObject);
			Assert.True(GameHost.RunUntil(delegate { return gl.battleUI != null && gl.battleSceneUI == null; }));
			GameHost.Step(2);
			Assert.Equal("1", Row<ItemBattle>(gl.battleUI.ScrollList, 0).IndexLabel.text);
			// gl.addConcernUI is still null after returning to the list.
			Assert.Null(gl.addConcernUI);
			Assert.Empty(Player.Errors);
		});
	}

	[Fact]
	public void PvpBattleAgainstTheRivalsTeamEndsOnThePvpScreen()
	{
		GameHost.Reset();
		WithAccount("test1", delegate
		{
			Globals globals = GameHost.LoginAs("test1", "123456");
			GUIListener gl = globals.GUIListener;
			Click(GameHost.Named("PvpBtn"));
			Assert.True(GameHost.RunUntil(delegate { return gl.pvpUI != null && gl.pvpUI.TargetWnd.active; }));
			Assert.Equal("Erin", gl.pvpUI.TargetNameLabel.text);

			Click(gl.pvpUI.TargetWnd.transform.Find("FightBtn").gameObject);
			Assert.True(GameHost.RunUntil(delegate { return gl.battleSceneUI != null && Card(gl.battleSceneUI.topSlots[1]) != null; }));
			Assert.Equal("Card_15101", Card(gl.battleSceneUI.topSlots[0]));
			Assert.Equal("Card_21109", Card(gl.battleSceneUI.topSlots[1]));
			Assert.True(GameHost.RunUntil(delegate { return gl.battleResultUI != null; }, 20));
			Assert.True(gl.battleResultUI.WinWnd.active);
			// The PvP win pays 100 silver and 10 exp, which the result screen shows.
			Assert.Equal("100", gl.battleResultUI.SilverLabel.text);
			Assert.Equal("10", gl.battleResultUI.ExpLabel.text);
			Assert.Equal(0f, Hp(gl.battleSceneUI.topSlots[1]));

			Click(gl.battleResultUI.transform.Find("OkBtn").gameObject);
			// After the result, the game goes back to the PvP screen with its target window open,
			// and the battle scene is gone.
			Assert.True(GameHost.RunUntil(delegate { return gl.pvpUI != null && gl.pvpUI.TargetWnd.active && gl.battleSceneUI == null; }));
			Assert.Empty(Player.Errors);
		});
	}

	// The rival's team grew after the PvP screen showed it: a fighter the scene does not show strikes, and the
	// replay still ends, lost.
	[Fact]
	public void ReplayGoesOnPastAFighterTheSceneDoesNotShow()
	{
		GameHost.Reset();
		Account erin = GameHost.Server.Find("yijie_1003");
		WithAccount("test1", delegate
		{
			Globals globals = GameHost.LoginAs("test1", "123456");
			GUIListener gl = globals.GUIListener;
			Click(GameHost.Named("PvpBtn"));
			Assert.True(GameHost.RunUntil(delegate { return gl.pvpUI != null && gl.pvpUI.TargetWnd.active; }));
			lock (GameHost.Server.Lock)
			{
				// This adds a fighter to Erin's team on the server after the PvP screen has
				// already shown the team. The finally block below removes it, so other tests see
				// the original team.
				erin.sandbox.Add(2, 7);
			}
			try
			{
				Click(gl.pvpUI.TargetWnd.transform.Find("FightBtn").gameObject);
				Assert.True(GameHost.RunUntil(delegate { return gl.battleResultUI != null; }, 20));
				Assert.True(gl.battleResultUI.LoseWnd.active);
				// The added fighter's slot shows no actor, yet the replay still runs to a lost
				// result.
				Assert.Null(gl.battleSceneUI.topSlots[2].transform.Find("ActorProto"));
				Assert.Equal(0f, Hp(gl.battleSceneUI.topSlots[1]));
			}
			finally
			{
				lock (GameHost.Server.Lock)
				{
					erin.sandbox.Remove(2);
				}
			}
		});
	}

	// A battle message as the game server pushes it, through the receive side.
	static BattleMessageProto Msg(BattleMessageTypeEnum type, object body)
	{
		System.IO.MemoryStream ms = new System.IO.MemoryStream();
		// The non-generic serializer is used because the body's type is known only at run time.
		ProtoBuf.Serializer.NonGeneric.Serialize(ms, body);
		BattleMessageProto msg = new BattleMessageProto();
		msg.type = (int)type;
		msg.data = ms.ToArray();
		return msg;
	}

	// One action: the caster's skill and its hit on the target, leaving it at hp.
	static BattleActionProto Hit(int caster, int target, int skill, int hp)
	{
		StartSkillProto ss = new StartSkillProto();
		ss.actorId = caster;
		ss.skillId = skill;
		BeEffectProto be = new BeEffectProto();
		be.actorId = target;
		be.casterId = caster;
		be.skillId = skill;
		// Every hit reports a change of 50. Only curHp, the target's HP after the hit, varies.
		be.changeHp = 50;
		be.curHp = hp;
		BattleActionProto action = new BattleActionProto();
		action.battleMessages.Add(Msg(BattleMessageTypeEnum.START_SKILL, ss));
		action.battleMessages.Add(Msg(BattleMessageTypeEnum.BE_ATTACK, be));
		return action;
	}

	[Fact]
	public void LostResistBattleShowsTheOutpostResultThenTheBeachHead()
	{
		GameHost.Reset();
		Globals globals = GameHost.LoginAs("test1", "123456");
		GUIListener gl = globals.GUIListener;
		BaseResistanceBattleResultProto proto = new BaseResistanceBattleResultProto();
		proto.battleResult = new BattleResultProto();
		proto.battleResult.winner = 1;
		// The values come in pairs of fighter id and card id: fighter 0 uses card 15101, fighter 6
		// uses 40220, and fighter 7 uses 15101. All three start at 100 HP.
		int[] cards = { 0, 15101, 6, 40220, 7, 15101 };
		for (int i = 0; i < cards.Length; i += 2)
		{
			FighterProto f = new FighterProto();
			f.id = cards[i];
			f.cardId = cards[i + 1];
			f.hp = 100;
			proto.battleResult.fighters.Add(f);
		}
		BattleRoundProto round = new BattleRoundProto();
		// In the one round, fighter 0 brings fighter 6 to 0 with skill 1, then fighter 7 brings
		// fighter 0 to 0 with skill 3. This is why top slot 0 is checked at 0 HP below.
		round.battleActions.Add(Hit(0, 6, 1, 0));
		round.battleActions.Add(Hit(7, 0, 3, 0));
		proto.battleResult.battleRounds.Add(round);
		System.IO.MemoryStream body = new System.IO.MemoryStream();
		ProtoBuf.Serializer.Serialize(body, proto);
		// The bytes go straight to the receive side, with no request sent first, just as the
		// server would push them unasked.
		NetReceiver.Instance.Receive(MessageId.BaseResistanceBattleResultProto, body.ToArray());

		Assert.True(GameHost.RunUntil(delegate { return gl.battleSceneUI != null && gl.battleSceneUI.topSlots[1].transform.Find("ActorProto") != null; }));
		Assert.True(GameHost.RunUntil(delegate { return gl.battleResultUI != null; }, 20));
		Assert.True(gl.battleResultUI.LoseWnd.active);
		Assert.False(gl.battleResultUI.ReviveWnd.active);
		// A lost resist battle offers no revival, and the result screen shows no silver.
		Assert.False(gl.battleResultUI.SilverLabel.gameObject.active);
		Assert.Equal(0f, Hp(gl.battleSceneUI.topSlots[0]));

		Click(gl.battleResultUI.transform.Find("OkBtn").gameObject);
		Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadOccupyUI != null && gl.battleSceneUI == null; }));
		Assert.True(gl.beachHeadOccupyUI.OtherOccupyWnd.active);
		Assert.Empty(Player.Errors);
	}

	// Battle 1 of the stage is lost (two cards against three): the result offers revival for the team's price
	// (sum of base + level x factor, times other-data 8), and reviving brings the battle back to its preparation.
	[Fact]
	public void LostStageBattleOffersRevivalAtTheTeamsPrice()
	{
		GameHost.Reset();
		WithAccount("test1", delegate
		{
			Globals globals = GameHost.LoginAs("test1", "123456");
			GUIListener gl = globals.GUIListener;
			// the strikes' arrow is loosed 0.05 s in, right where their first frame ends
			((SkillDataBase_LinearProjectile)globals.SkillDataManager.GetSkillData(1)).m_projectileParticle[0].time = 0.05f;
			// This starts the stage's current battle directly, without going through the battle
			// list.
			NetSender.Instance.SendStageContinueCmd();
			Assert.True(GameHost.RunUntil(delegate { return gl.battleSceneUI != null && gl.battleSceneUI.StartBattleBtn.gameObject.active; }));
			BattleSceneUI ui = gl.battleSceneUI;
			Click(ui.StartBattleBtn.gameObject);
			Assert.True(GameHost.RunUntil(delegate { return gl.battleResultUI != null; }, 20));
			Assert.True(gl.battleResultUI.LoseWnd.active);
			Assert.True(gl.battleResultUI.ReviveWnd.active);
			// 1.5 × (66 + 194) = 1.5 × 260 = 390. The int cast drops any fraction before the value
			// is compared with the label's text.
			Assert.Equal(((int)(1.5f * ((60 + 6) + (180 + 14)))).ToString(), gl.battleResultUI.CostLabel.text);
			Assert.Equal(0f, Hp(ui.topSlots[1]));

			Click(gl.battleResultUI.ReviveWnd.transform.Find("ReviveBtn").gameObject);
			Assert.True(GameHost.RunUntil(delegate { return gl.battleResultUI == null && ui.StartBattleBtn.gameObject.active; }));
			// After revival the fighter's bar is full again, and the server's current battle is 1.
			Assert.Equal(1f, Hp(ui.topSlots[1]));
			Assert.Equal(1, GameHost.Server.Find("test1").currentBattleId);
		});
	}
}
