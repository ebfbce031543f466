using System.Collections.Generic;
using UnityEngine;
using Xunit;
using myth;

public class BattleTests
{
	static readonly string[] Icons = { "Card_10301", "Card_11401", "Card_15101", "Card_21109", "Card_22110", "Card_40220", "Card_60106", "CardShadow" };

	// GUI/BattleSceneUI with its slots, atlases and buttons, and the prefabs it instantiates.
	static BattleSceneUI BuildBattleScene()
	{
		BattleSceneUI ui = Prefabs.Add<BattleSceneUI>("GUI/BattleSceneUI");
		ui.bottleSlots = Slots(ui.gameObject, "slot", -200);
		ui.topSlots = Slots(ui.gameObject, "enemy", 200);
		foreach (UIAtlas atlas in new UIAtlas[] { ui.BattleAtlas, ui.PVPAtlas, ui.BattleSceneAtlas })
		{
			for (int i = 0; i < 50; i++)
			{
				UIAtlas.Sprite sp = new UIAtlas.Sprite();
				sp.name = atlas.name + i;
				atlas.spriteList.Add(sp);
			}
		}
		ui.background.atlas = ui.BattleSceneAtlas;
		ui.BloodProgressBarPrefab = Asset(BloodBar());
		ui.LongBloodProgressBarPrefab = Asset(BloodBar());
		ui.BattleSandboxFramePrefab = Asset(Sprite("BattleFrame"));
		ui.CardShadowPrefab = Asset(Sprite("CardShadow"));
		ui.OnePointFivePrefab = Asset(Sprite("OnePointFive"));
		GameHost.Child(ui.StartBattleBtn.gameObject, "Background").AddComponent<UISlicedSprite>();
		GameHost.Child(ui.StartBattleBtn.gameObject, "Text").AddComponent<UISlicedSprite>();
		UIButtonMessage msg = ui.StartBattleBtn.gameObject.AddComponent<UIButtonMessage>();
		msg.target = ui.gameObject;
		msg.functionName = "OnStartBattleClick";
		GameObject actor = new GameObject("ActorProto");
		actor.AddComponent<Actor>();
		Resources.AddPrefab("GUI/ActorProto", actor);
		foreach (string icon in Icons)
		{
			GameObject go = new GameObject(icon);
			GameHost.Child(go, "Sprite").AddComponent<UISprite>();
			Resources.AddPrefab("Common/CardIcon/" + icon, go);
		}
		// skill 1 throws a projectile at its target
		GameObject skill = new GameObject("Skill1");
		SkillDataBase_LinearProjectile data = skill.AddComponent<SkillDataBase_LinearProjectile>();
		data.m_projectileParticle = new ParticleData[] { new ParticleData() };
		data.m_projectileParticle[0].particle = Asset(new GameObject("Arrow"));
		data.m_projectileParticle[0].time = 0.01f;
		data.m_initVelocity = 1000;
		Resources.AddPrefab("SkillData/Skill1", skill);
		Prefabs.Add<BattleResultUI>("GUI/BattleResultUI");
		Prefabs.Add<BattleBalanceUI>("GUI/BattleBalanceUI");
		return ui;
	}

	static GameObject[] Slots(GameObject parent, string name, float y)
	{
		GameObject[] slots = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			slots[i] = GameHost.Child(parent, name + i);
			slots[i].transform.localPosition = new Vector3(-180 + (i % 3) * 180, y + (i / 3) * y / 2, 0);
		}
		return slots;
	}

	static GameObject Asset(GameObject go)
	{
		Resources.AddPrefab("BattleTests/" + go.name, go);
		return go;
	}

	static GameObject Sprite(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<UISprite>();
		return go;
	}

	static GameObject BloodBar()
	{
		GameObject go = new GameObject("BloodBar");
		go.AddComponent<UISlider>();
		GameHost.Child(go, "Background").AddComponent<UISlicedSprite>();
		GameHost.Child(go, "Foreground").AddComponent<UISprite>();
		return go;
	}

	static void BuildStageList()
	{
		BattleUI ui = Prefabs.Add<BattleUI>("GUI/Panel-Battle");
		ItemMu mu = Prefabs.Build<ItemMu>("ItemMu");
		mu.StateFlags = new GameObject[] { GameHost.Child(mu.gameObject, "Flag0"), GameHost.Child(mu.gameObject, "Flag1"), GameHost.Child(mu.gameObject, "Flag2") };
		ui.ItemMuPrefab = Asset(mu.gameObject);
		ui.ItemBattlePrefab = Asset(Prefabs.Build<ItemBattle>("ItemBattle").gameObject);
		ui.ItemSelectFriendPrefab = Asset(Prefabs.Build<ItemSelectFriend>("ItemSelectFriend").gameObject);
	}

	static T Row<T>(BattleUI ui, int index) where T : Component
	{
		return ui.ScrollList.transform.GetChild(index).GetComponent<T>();
	}

	// Runs the test with the server account's stage and team as given, and puts them back after.
	static void WithAccount(string uid, int battleId, Dictionary<int, long> sandbox, System.Action body)
	{
		Account a = GameHost.Server.Find(uid);
		Dictionary<int, long> oldSandbox = a.sandbox;
		int oldBattle = a.currentBattleId, oldSilver = a.silver, oldExp = a.exp, oldStep = a.newGuideStep;
		lock (GameHost.Server.Lock)
		{
			a.currentBattleId = battleId;
			a.sandbox = sandbox != null ? sandbox : oldSandbox;
		}
		try
		{
			body();
		}
		finally
		{
			lock (GameHost.Server.Lock)
			{
				a.sandbox = oldSandbox;
				a.currentBattleId = oldBattle;
				a.silver = oldSilver;
				a.exp = oldExp;
				a.newGuideStep = oldStep;
			}
		}
	}

	static BattleMessageProto Msg(BattleMessageTypeEnum type, object body)
	{
		System.IO.MemoryStream ms = new System.IO.MemoryStream();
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
		be.changeHp = 50;
		be.curHp = hp;
		BattleActionProto action = new BattleActionProto();
		action.battleMessages.Add(Msg(BattleMessageTypeEnum.START_SKILL, ss));
		action.battleMessages.Add(Msg(BattleMessageTypeEnum.BE_ATTACK, be));
		return action;
	}

	static BattleResultProto Battle(int winner, int[] fighterCards, params BattleActionProto[] actions)
	{
		BattleResultProto br = new BattleResultProto();
		br.winner = winner;
		for (int i = 0; i < fighterCards.Length; i += 2)
		{
			FighterProto f = new FighterProto();
			f.id = fighterCards[i];
			f.cardId = fighterCards[i + 1];
			f.hp = 100;
			br.fighters.Add(f);
		}
		BattleRoundProto round = new BattleRoundProto();
		round.battleActions.AddRange(actions);
		br.battleRounds.Add(round);
		return br;
	}

	static float Hp(GameObject slot)
	{
		UISlider bar = slot.GetComponentInChildren<UISlider>();
		return bar == null ? -1 : bar.sliderValue;
	}

	[Fact]
	public void PveStageFromTheListThroughTheReplayToTheBalanceAndBack()
	{
		GameHost.Reset();
		BattleSceneUI scenePrefab = BuildBattleScene();
		BuildStageList();
		WithAccount("test1", 1, new Dictionary<int, long> { { 0, 1 }, { 1, 2 }, { 2, 3 } }, delegate
		{
			Globals globals = GameHost.LoginAs("test1", "123456");
			GUIListener gl = globals.GUIListener;
			PlayerPropertyMain pm = globals.PlayerManager.GetMainPlayer().m_property.m_mainPro;
			int silver = pm.m_silver;
			gl.OnBattleUIShow(true);
			Assert.True(GameHost.RunUntil(delegate { return gl.battleUI != null; }));
			GameHost.Step(2);
			ItemMu section = Row<ItemMu>(gl.battleUI, 0);
			Assert.Equal("Border Village", section.NameLabel.text);
			section.gameObject.SendMessage("OnClick", section.gameObject);
			GameHost.Step(2);
			ItemBattle stage = Row<ItemBattle>(gl.battleUI, 0);
			Assert.Equal("1", stage.IndexLabel.text);
			stage.gameObject.SendMessage("OnClick", stage.gameObject);
			GameHost.Step(2);

			// the confirmed stage asks the server for its state: the boss wave (battle 2) comes in
			gl.battleUI.gameObject.SendMessage("OnStartBattleBtnClick", null);
			Assert.True(GameHost.RunUntil(delegate { return gl.battleSceneUI != null && gl.battleSceneUI.StartBattleBtn.gameObject.active; }));
			BattleSceneUI ui = gl.battleSceneUI;
			Assert.True(gl.battleUI == null);
			Assert.Equal("0/30", ui.m_RoundCount.text);
			Assert.NotNull(ui.topSlots[0].transform.Find("ActorProto/CardIcon"));
			Assert.Equal(1f, Hp(ui.topSlots[2]));

			ui.StartBattleBtn.gameObject.SendMessage("OnClick", ui.StartBattleBtn.gameObject);
			Assert.True(GameHost.RunUntil(delegate { return ui.m_RoundCount.text == "1/30"; }));
			Assert.True(GameHost.RunUntil(delegate { return Hp(ui.topSlots[2]) == 0f; }));

			// won: the stage goes on to battle 3, the cleared stage, with its result and balance
			Assert.True(GameHost.RunUntil(delegate { return gl.battleResultUI != null; }));
			Assert.Equal(3, GameHost.Server.Find("test1").currentBattleId);
			Assert.True(gl.battleResultUI.WinWnd.active);
			gl.battleResultUI.gameObject.SendMessage("OnOkBtnClick", null);
			Assert.True(GameHost.RunUntil(delegate { return gl.battleBalanceUI != null; }));
			Assert.Equal("300", gl.battleBalanceUI.SilverLabel.text);
			Assert.Equal("30", gl.battleBalanceUI.RewardExpLabel.text);
			Assert.Equal(silver + 300, pm.m_silver);
			gl.battleBalanceUI.gameObject.SendMessage("OnOkBtnClick", null);
			Assert.True(GameHost.RunUntil(delegate { return gl.battleUI != null && gl.battleSceneUI == null; }));
			GameHost.Step(2);
			Assert.Equal("1", Row<ItemBattle>(gl.battleUI, 0).IndexLabel.text);
			Assert.Empty(Player.Errors);
		});
	}

	// The PvP screen as a conquest row opens it, with the target's team (one card in slot 0) as the server told it.
	static Globals PvpScreen()
	{
		GameHost.Reset();
		BuildBattleScene();
		Prefabs.Add<PVPUI>("GUI/PVP/PVPUI");
		Globals globals = GameHost.LoginAs("test1", "123456");
		GUIListener gl = globals.GUIListener;
		gl.OnPvpUIShow(40220, 3, "Bob", 2, 0, 10002, PVPResult.ResultTag.Conquer);
		Assert.True(GameHost.RunUntil(delegate { return gl.pvpUI != null; }));
		TargetSandboxSlotInfo target = new TargetSandboxSlotInfo();
		target.slotId = 0;
		target.cardID = 40220;
		target.cardLevel = 3;
		gl.pvpUI.m_TargetInfo.sandboxInfo.sandboxInfo.Add(target);
		return globals;
	}

	// A battle result as the game server pushes it, through the receive side.
	static void Deliver(int id, object message)
	{
		System.IO.MemoryStream body = new System.IO.MemoryStream();
		ProtoBuf.Serializer.NonGeneric.Serialize(body, message);
		NetReceiver.Instance.Receive(id, body.ToArray());
	}

	[Fact]
	public void PvpBattleAgainstTheTargetSandboxEndsOnThePvpScreenWithItsBox()
	{
		Globals globals = PvpScreen();
		GUIListener gl = globals.GUIListener;
		Assert.Equal("Bob", gl.pvpUI.TargetNameLabel.text);

		HegemonyBattleResultProto br = new HegemonyBattleResultProto();
		br.battleResult = Battle(0, new int[] { 0, 15101, 6, 40220 }, Hit(6, 0, 2, 50), Hit(0, 6, 1, 0));
		br.stimulated = true;
		br.silver = 120;
		br.rankExp = 8;
		br.box = new RewardProto();
		br.box.gold = 5;
		Deliver(MessageId.HegemonyBattleResultProto, br);
		Assert.True(GameHost.RunUntil(delegate { return gl.battleSceneUI != null && Hp(gl.battleSceneUI.bottleSlots[0]) == 0.5f; }));
		Assert.NotNull(gl.battleSceneUI.topSlots[0].transform.Find("ActorProto/CardIcon"));
		Assert.True(GameHost.RunUntil(delegate { return gl.battleResultUI != null; }));
		Assert.True(gl.battleResultUI.WinWnd.active);
		Assert.Equal("120", gl.battleResultUI.SilverLabel.text);
		Assert.Equal("8", gl.battleResultUI.ExpLabel.text);

		gl.battleResultUI.gameObject.SendMessage("OnOkBtnClick", null);
		Assert.True(GameHost.RunUntil(delegate { return gl.pvpUI != null && gl.pvpUI.BoxWnd.active && gl.battleSceneUI == null; }));
		Assert.Equal("5", gl.pvpUI.BoxGoldLabel.text);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void LostResistBattleShowsTheOutpostResultThenTheBeachHead()
	{
		GameHost.Reset();
		BuildBattleScene();
		Prefabs.Add<BeachHeadOccupyUI>("GUI/BeachHead/BeachHeadOccupyUI");
		Globals globals = GameHost.LoginAs("test1", "123456");
		GUIListener gl = globals.GUIListener;
		BaseResistanceBattleResultProto proto = new BaseResistanceBattleResultProto();
		proto.battleResult = Battle(1, new int[] { 0, 15101, 6, 40220, 7, 15101 }, Hit(0, 6, 1, 0), Hit(7, 0, 3, 0));
		Deliver(MessageId.BaseResistanceBattleResultProto, proto);
		Assert.True(GameHost.RunUntil(delegate { return gl.battleSceneUI != null && gl.battleSceneUI.topSlots[1].transform.Find("ActorProto") != null; }));
		Assert.True(GameHost.RunUntil(delegate { return gl.battleResultUI != null; }, 20));
		Assert.True(gl.battleResultUI.LoseWnd.active);
		Assert.False(gl.battleResultUI.ReviveWnd.active);
		Assert.False(gl.battleResultUI.SilverLabel.gameObject.active);
		Assert.Equal(0f, Hp(gl.battleSceneUI.topSlots[0]));

		gl.battleResultUI.gameObject.SendMessage("OnOkBtnClick", null);
		Assert.True(GameHost.RunUntil(delegate { return gl.beachHeadOccupyUI != null && gl.battleSceneUI == null; }));
		Assert.True(gl.beachHeadOccupyUI.OtherOccupyWnd.active);
		Assert.Empty(Player.Errors);
	}

	// The target's team changed after it was viewed: a fighter the scene does not show acts, and the replay still ends.
	[Fact]
	public void ReplayGoesOnPastAMessageForAnEmptySlot()
	{
		Globals globals = PvpScreen();
		GUIListener gl = globals.GUIListener;
		HegemonyBattleResultProto br = new HegemonyBattleResultProto();
		br.battleResult = Battle(0, new int[] { 0, 15101, 6, 40220, 8, 15101 }, Hit(8, 0, 2, 50), Hit(0, 8, 1, 0), Hit(0, 6, 1, 0));
		globals.BattleManager.StartPVPBattle(br);
		Assert.True(GameHost.RunUntil(delegate { return gl.battleResultUI != null; }, 20));
		Assert.Equal(0f, Hp(gl.battleSceneUI.topSlots[0]));
	}

	// Battle 1 of the stage is lost (two cards against three): the result offers revival for the team's price
	// (sum of base + level x factor, times other-data 8), and reviving brings the battle back to its preparation.
	[Fact]
	public void LostStageBattleOffersRevivalAtTheTeamsPrice()
	{
		GameHost.Reset();
		BuildBattleScene();
		WithAccount("test1", 0, null, delegate
		{
			Globals globals = GameHost.LoginAs("test1", "123456");
			GUIListener gl = globals.GUIListener;
			NetSender.Instance.SendStageContinueCmd();
			Assert.True(GameHost.RunUntil(delegate { return gl.battleSceneUI != null && gl.battleSceneUI.StartBattleBtn.gameObject.active; }));
			BattleSceneUI ui = gl.battleSceneUI;
			ui.StartBattleBtn.gameObject.SendMessage("OnClick", ui.StartBattleBtn.gameObject);
			Assert.True(GameHost.RunUntil(delegate { return gl.battleResultUI != null; }, 20));
			Assert.True(gl.battleResultUI.LoseWnd.active);
			Assert.True(gl.battleResultUI.ReviveWnd.active);
			Assert.Equal(((int)(1.5f * ((60 + 6) + (180 + 14)))).ToString(), gl.battleResultUI.CostLabel.text);
			Assert.Equal(0f, Hp(ui.topSlots[1]));

			gl.battleResultUI.gameObject.SendMessage("OnReviveBtnClick", null);
			Assert.True(GameHost.RunUntil(delegate { return gl.battleResultUI == null && ui.StartBattleBtn.gameObject.active; }));
			Assert.Equal(1f, Hp(ui.topSlots[1]));
			Assert.Equal(1, GameHost.Server.Find("test1").currentBattleId);
		});
	}

	// The scene's linear runner: three seconds in, a particle flies from source to target in one second and bursts there.
	[Fact]
	public void LinearRunnerFliesItsParticleFromSourceToTarget()
	{
		GameHost.Reset();
		GameObject source = new GameObject("Source");
		source.AddComponent<Actor>();
		GameObject target = new GameObject("Target");
		target.AddComponent<Actor>();
		target.transform.position = new Vector3(100f, 0f, 0f);
		SkillRunner_Linear runner = new GameObject("Runner").AddComponent<SkillRunner_Linear>();
		runner.source = source;
		runner.target = target;
		runner.particleObject = new GameObject("Flare");
		runner.particleEnd = new GameObject("Burst");
		GameHost.Step(62);
		Transform shot = source.transform.Find("Flare(Clone)");
		GameHost.Step(10);
		Assert.InRange(shot.position.x, 30f, 70f);
		Assert.Null(target.transform.Find("Burst(Clone)"));
		GameHost.Step(12);
		Assert.NotNull(target.transform.Find("Burst(Clone)"));
		Assert.Empty(Player.Errors);
	}
}
