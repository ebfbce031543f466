/*
 * Routes every server frame. Receive records that the server spoke, decodes the body as the
 * protobuf type its id names, and calls a handler. Handlers first write into the main player's
 * property objects, then refresh whichever screens the GUIListener currently holds, skipping any
 * that are not open. Most answers carry a result code, and any value other than 0 leaves the
 * player data untouched. The three Act methods receive one skill, hurt or cure step at a time from
 * the battle replay and pass it to the battle scene UI.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using ProtoBuf;
using myth;

// Decodes each frame the server sent, by message id, updates the main player's data and calls the
// screen that shows the answer. The battle replay (BattleManager) hands its messages back here.
public class NetReceiver
{
	/// <summary>
	/// A single shared instance, created with the class.
	/// </summary>
	private static NetReceiver ms_instance = new NetReceiver();

	public static NetReceiver Instance
	{
		get { return ms_instance; }
	}

	public void Receive(int id, byte[] body)
	{
		Globals globals = Globals.Instance;
		if (globals == null)
		{
			// Frames that arrive before Globals exists are dropped.
			return;
		}
		// Counts as contact from the server even if the frame later fails to decode.
		globals.MsgFromServer();
		try
		{
			switch (id)
			{
			case MessageId.CheckSessionIDResponse:
				OnCheckSession(Decode<CheckSessionIDResponse>(body));
				break;
			case MessageId.MailProto:
				OnMailContent(Decode<MailProto>(body));
				break;
			case MessageId.MailGetRewardResponse:
				OnMailReward(Decode<MailResultResponse>(body));
				break;
			case MessageId.MailRemoveResponse:
				OnMailRemove(Decode<MailResultResponse>(body));
				break;
			case MessageId.AccumulateLoginRewardResponse:
				OnAccumulateLoginReward(Decode<AccumulateLoginRewardResponse>(body));
				break;
			case MessageId.StageStateProto:
				OnStageState(Decode<StageStateProto>(body));
				break;
			case MessageId.BattleResultProto:
				// The replay starts in guide mode while the new-player guide is running.
				globals.BattleManager.StartBattle(Decode<BattleResultProto>(body), globals.GUIListener.inNewGuide);
				break;
			case MessageId.HegemonyBattleResultProto:
				HegemonyBattleResultProto hegemony = Decode<HegemonyBattleResultProto>(body);
				// The silver is credited before the replay starts, and the top bar is refreshed to
				// show it.
				MainPlayer.m_property.m_mainPro.m_silver += hegemony.silver;
				globals.GUIListener.OnMainInfoUIShow();
				globals.BattleManager.StartPVPBattle(hegemony);
				break;
			case MessageId.BaseResistanceBattleResultProto:
				globals.BattleManager.StartResistBattle(Decode<BaseResistanceBattleResultProto>(body));
				break;
			case MessageId.BeachHeadTargetsProto:
				OnBeachHeadTargets(Decode<BeachHeadTargetsProto>(body));
				break;
			case MessageId.BeachHeadStationProto:
				OnBeachHeadStation(Decode<BeachHeadStationProto>(body));
				break;
			case MessageId.BeachHeadOccupyProto:
				// Ignored when the occupy screen is not open.
				if (globals.GUIListener.beachHeadOccupyUI != null)
				{
					globals.GUIListener.beachHeadOccupyUI.ShowOccupy(Decode<BeachHeadOccupyProto>(body));
				}
				break;
			case MessageId.SandboxChangeResponse:
				OnSandboxChange(Decode<SandboxChangeResponse>(body));
				break;
			case MessageId.SellCardResponse:
				OnSellCard(Decode<SellCardResponse>(body));
				break;
			case MessageId.CardTransformResponse:
				OnCardTransform(Decode<CardTransformResponse>(body));
				break;
			case MessageId.CardLevelupResponse:
				OnCardLevelup(Decode<CardLevelupResponse>(body));
				break;
			case MessageId.NormalActivitiesProto:
				globals.GUIListener.OnActiveUIShow(Decode<NormalActivitiesProto>(body), true);
				break;
			case MessageId.NormalActivityItemsProto:
				globals.GUIListener.SaveTempNormalActivityItemsProto(Decode<NormalActivityItemsProto>(body));
				globals.GUIListener.OnCallNormalActivityItemListInside();
				break;
			case MessageId.ItemComposeResponse:
				OnItemCompose(Decode<ItemComposeResponse>(body));
				break;
			case MessageId.CardDrawedProto:
				OnCardDrawed(Decode<CardDrawedProto>(body));
				break;
			case MessageId.GuideNextResponse:
				OnGuideNext(Decode<GuideNextResponse>(body));
				break;
			case MessageId.CardDrawActivitiesProto:
				globals.GUIListener.OnDrawCardUIShow(Decode<CardDrawActivitiesProto>(body), globals.GUIListener.inNewGuide);
				break;
			case MessageId.ConcernResponse:
				OnConcern(Decode<ConcernResponse>(body));
				break;
			default:
				Debug.LogWarning("Unknown message id: " + id);
				break;
			}
		}
		catch (ProtoException e)
		{
			// Only decode errors are caught here; exceptions thrown by handlers reach the caller.
			Debug.LogError("Bad message " + id + ": " + e.Message);
		}
	}

	public void ActBattleStartSkill(StartSkillProto info)
	{
		BattleSceneUI ui = Globals.Instance.GUIListener.battleSceneUI;
		if (ui == null || info == null)
		{
			// With no battle scene or no step, the step counts as played at once, so the replay is
			// not left waiting for an animation.
			Globals.Instance.BattleManager.m_bSkillFinish = true;
			return;
		}
		ui.ActBattleStartSkill(info);
	}

	public void ActBattleBeAttack(BeEffectProto info)
	{
		BattleSceneUI ui = Globals.Instance.GUIListener.battleSceneUI;
		if (ui == null || info == null)
		{
			// Same fallback as for skills: a hit that cannot be shown is marked finished.
			Globals.Instance.BattleManager.m_bSkillFinish = true;
			return;
		}
		ui.ActBeAttack(info);
	}

	public void ActBattleBeCure(BeEffectProto info)
	{
		BattleSceneUI ui = Globals.Instance.GUIListener.battleSceneUI;
		if (ui == null || info == null)
		{
			// Same fallback for a cure.
			Globals.Instance.BattleManager.m_bSkillFinish = true;
			return;
		}
		ui.ActBeCure(info);
	}

	T Decode<T>(byte[] body)
	{
		// A null body is read as an empty stream, which yields a message with default field
		// values.
		return Serializer.Deserialize<T>(new MemoryStream(body == null ? new byte[0] : body, false));
	}

	Actor MainPlayer
	{
		// Looked up on every use; PlayerManager's main player must already exist.
		get { return Globals.Instance.PlayerManager.GetMainPlayer(); }
	}

	void OnCheckSession(CheckSessionIDResponse info)
	{
		Globals globals = Globals.Instance;
		GUIListener gl = globals.GUIListener;
		if (info.result != 0)
		{
			// A rejected session closes the connection and shows the reconnect screen in its
			// disconnected state.
			NetSender.Instance.Close();
			globals.ServerIsConnect = -1;
			// Cleared so the show call creates a new screen, which the following lines then use.
			gl.reconnectUI = null;
			gl.OnReconnectUIShow(true);
			gl.reconnectUI.ServerDisconnect();
			return;
		}

		PlayerPropertyMain pm = MainPlayer.m_property.m_mainPro;
		pm.m_id = info.id;
		pm.m_level = info.level;
		pm.m_exp = info.exp;
		pm.m_energy = info.energy;
		pm.m_gold = info.gold;
		pm.m_silver = info.silver;
		pm.m_NewGuideStep = info.newGuideStep;
		pm.m_ContSign.m_CumulateNum = info.cumulateNum;
		pm.m_ContSign.m_CumulateRewardNum = info.cumulateRewardNum;
		// Items and cards are rebuilt from scratch, so anything missing from this answer
		// disappears.
		pm.m_ItemList.Clear();
		for (int i = 0; i < info.items.Count; i++)
		{
			// Keyed by item id, with the count as the value.
			pm.m_ItemList[info.items[i].id] = (int)info.items[i].value;
		}
		// The lists from the message are stored directly, not copied.
		MainPlayer.m_property.m_MailPro.m_MailList = info.mails;
		MainPlayer.m_property.m_FriendPro.m_MsgList = info.notes;
		MainPlayer.m_property.m_FriendPro.m_FriendList = info.players;
		PlayerPropertyCard pc = MainPlayer.m_property.m_CardPro;
		pc.m_CardList.Clear();
		for (int i = 0; i < info.cards.Count; i++)
		{
			CardInfo card = new CardInfo();
			card.instId = info.cards[i].instId;
			card.id = info.cards[i].cardId;
			card.level = info.cards[i].level;
			// Keyed by instance id, which later sell and transform answers use to remove cards.
			pc.m_CardList[card.instId] = card;
		}
		SetSandbox(info.slots, info.leader, info.friend);
		// Set to 2 after a successful check, and to -1 after a rejected one.
		globals.ServerIsConnect = 2;

		// First entry (the login screen is up): leave it for the main screens.
		if (gl.loginUI == null || !gl.loginUI.gameObject.active)
		{
			return;
		}
		gl.loginUI.gameObject.SetActiveRecursively(false);
		gl.EnterMainUI(true);
		// Step 0 means no guide is running.
		bool bNewGuide = info.newGuideStep != 0;
		gl.inNewGuide = bNewGuide;
		gl.OnFirstMainPageShow(UIMainPage.MainPageType.MPT_MainPage, bNewGuide);
		// A guide not begun yet: the player first picks the leader party of its tutorial battles.
		if (info.newGuideStep == 1)
		{
			gl.OnSelectRoleUIShow(true);
		}
		else if (bNewGuide)
		{
			gl.OnNewGuideUIShow(true);
			if (gl.newGuideUI != null)
			{
				gl.newGuideUI.StepChange(info.newGuideStep);
			}
		}
	}

	void OnMailContent(MailProto info)
	{
		List<MailProto> mails = MainPlayer.m_property.m_MailPro.m_MailList;
		for (int i = 0; i < mails.Count; i++)
		{
			if (mails[i].mailId == info.mailId)
			{
				// Every entry with the same mail id is replaced by the full mail just received.
				mails[i] = info;
			}
		}
		MailUI ui = Globals.Instance.GUIListener.mailUI;
		if (ui != null)
		{
			ui.SetContent(info);
		}
	}

	void OnMailReward(MailResultResponse info)
	{
		if (info.result != 0)
		{
			return;
		}
		List<MailProto> mails = MainPlayer.m_property.m_MailPro.m_MailList;
		for (int i = 0; i < mails.Count; i++)
		{
			if (mails[i].mailId == info.mailId)
			{
				// Every matching entry gets status 2, and each match adds its reward once.
				mails[i].status = 2;
				if (mails[i].content != null)
				{
					AddReward(mails[i].content.reward);
				}
			}
		}
		MailUI ui = Globals.Instance.GUIListener.mailUI;
		if (ui != null)
		{
			ui.MailGotten(info.mailId);
		}
	}

	void OnMailRemove(MailResultResponse info)
	{
		if (info.result != 0)
		{
			return;
		}
		List<MailProto> mails = MainPlayer.m_property.m_MailPro.m_MailList;
		// Iterates backwards so removing an entry does not skip the next one.
		for (int i = mails.Count - 1; i >= 0; i--)
		{
			if (mails[i].mailId == info.mailId)
			{
				mails.RemoveAt(i);
			}
		}
		MailUI ui = Globals.Instance.GUIListener.mailUI;
		if (ui != null)
		{
			// Rebuilds the mail list from its start after the removal.
			ui.Init(0);
		}
	}

	void OnAccumulateLoginReward(AccumulateLoginRewardResponse info)
	{
		if (info.result != 0)
		{
			return;
		}
		PlayerPropertyMain pm = MainPlayer.m_property.m_mainPro;
		AddReward(info.reward);
		// Counts down the rewards still to collect, never going below 0.
		if (pm.m_ContSign.m_CumulateRewardNum > 0)
		{
			pm.m_ContSign.m_CumulateRewardNum--;
		}
		AccumulateLoginUI ui = Globals.Instance.GUIListener.accumulateLoginUI;
		if (ui != null)
		{
			ui.AccumulateLoginReward();
		}
	}

	void OnStageState(StageStateProto info)
	{
		GUIListener gl = Globals.Instance.GUIListener;
		// Entering the stage from the stage list: the menus give way to the battle scene.
		if (gl.battleSceneUI == null)
		{
			gl.EnterBattleScene();
		}
		// Battle 3 is the cleared stage: its box is the stage reward.
		if (info.currentBattleId == 3)
		{
			// The box is credited before the scene UI shows.
			AddReward(info.box);
		}
		gl.OnBattleSceneUIShow(true);
		if (gl.battleSceneUI != null)
		{
			// Set before OnShow so that it runs with the stage id and leave type in place.
			gl.battleSceneUI.m_StageID = info.stageId;
			gl.battleSceneUI.m_iLeaveStageType = info.stageType;
			gl.battleSceneUI.OnShow(info, gl.inNewGuide);
		}
		// The balance shows the level the stage began with; the level and energy the stage reached
		// come after it, and the balance's close shows the level-up when they differ.
		if (info.currentBattleId == 3)
		{
			MainPlayer.m_property.m_mainPro.m_level = info.level;
			MainPlayer.m_property.m_mainPro.m_energy = info.energy;
		}
	}

	// The conquest screen lists the targets; the PvP screen takes the first as its rival.
	void OnBeachHeadTargets(BeachHeadTargetsProto info)
	{
		// Stored even when no screen is open to show it.
		MainPlayer.m_property.m_BeachHeadPro.m_TargetList = info.targets;
		GUIListener gl = Globals.Instance.GUIListener;
		if (gl.beachHeadConquersUI != null)
		{
			gl.beachHeadConquersUI.ShowTargets(info.targets);
		}
		else if (gl.pvpUI != null && info.targets.Count > 0)
		{
			BeachHeadTargetInfo t = info.targets[0];
			gl.pvpUI.InitPvpSandbox(t.leaderCardID, t.leaderCardLevel, t.name, t.rank, 0, t.id, 0);
		}
	}

	// The stationed cards; a choice confirmed in the select list goes back to the building it staffs.
	void OnBeachHeadStation(BeachHeadStationProto info)
	{
		MainPlayer.m_property.m_BeachHeadPro.m_BuildCardList = info.cards;
		GUIListener gl = Globals.Instance.GUIListener;
		if (gl.beachHeadSelectCard == null)
		{
			// The building screen reopens only when the select list is open.
			return;
		}
		// The mine has its own screen; any other type reopens the build screen for that type.
		if (info.type == (int)BeachHeadBuildUI.BuildType.BT_Mine)
		{
			gl.OnBeachHeadMineUIShow();
		}
		else
		{
			gl.OnBeachHeadBuildUIShow((BeachHeadBuildUI.BuildType)info.type);
		}
	}

	// The followed player is a friend now; the question closes.
	void OnConcern(ConcernResponse info)
	{
		BriefPlayersInfo player = MainPlayer.m_property.m_FriendPro.GetPlayerInfo(info.id);
		if (info.result == 0 && player != null)
		{
			player.isFriend = true;
		}
		// The screen closes whatever the result was.
		if (Globals.Instance.GUIListener.addConcernUI != null)
		{
			Globals.Instance.GUIListener.addConcernUI.OnCloseBtnClick();
		}
	}

	void OnSandboxChange(SandboxChangeResponse info)
	{
		if (info.result != 0)
		{
			return;
		}
		SetSandbox(info.slots, info.leader, info.friend);
		// Card bag observers redraw with the new team.
		MainPlayer.Notify(ObserverType.OT_CardBagUI, 0);
		// a leader picked from the card bag shows the main page before this answer: it shows the new team
		UIMainPage page = Globals.Instance.GUIListener.mainPageUI;
		if (page != null)
		{
			page.FillData(MainPlayer.m_property.m_mainPro.m_NewGuideStep != 0);
		}
	}

	void SetSandbox(Dictionary<int, long> slots, int leader, int friend)
	{
		PlayerSandboxInfo sandbox = MainPlayer.m_property.m_mainPro.m_SandboxInfo;
		// Entries are copied into the player's own dictionary instead of sharing the message's.
		sandbox.slots.Clear();
		foreach (KeyValuePair<int, long> slot in slots)
		{
			sandbox.slots.Add(slot.Key, slot.Value);
		}
		sandbox.leader = leader;
		sandbox.friend = friend;
	}

	void OnSellCard(SellCardResponse info)
	{
		if (info.result != 0)
		{
			return;
		}
		Actor player = MainPlayer;
		for (int i = 0; i < info.cards.Count; i++)
		{
			// Removed by instance id; Remove ignores ids the player does not hold.
			player.m_property.m_CardPro.m_CardList.Remove(info.cards[i]);
		}
		// The server sends the silver earned, and it is added.
		player.m_property.m_mainPro.m_silver += info.silver;
		Globals.Instance.GUIListener.OnMainInfoUIShow();
		player.Notify(ObserverType.OT_CardBagUI, 0);
	}

	void OnCardTransform(CardTransformResponse info)
	{
		if (info.result != 0)
		{
			return;
		}
		// The card keeps its instance id and level; only its card id changes.
		CardInfo card = UseMaterials(info.instId, info.materials);
		if (card != null)
		{
			card.id = info.cardId;
		}
		MainPlayer.Notify(ObserverType.OT_CardTransform, info.instId);
	}

	// Drops the material cards used up on the card; returns the card.
	CardInfo UseMaterials(int instID, List<int> materials)
	{
		PlayerPropertyCard pc = MainPlayer.m_property.m_CardPro;
		for (int i = 0; i < materials.Count; i++)
		{
			// Remove skips materials the player does not hold.
			pc.m_CardList.Remove(materials[i]);
		}
		// Null when the card itself is not held.
		return pc.GetCard(instID);
	}

	void OnCardLevelup(CardLevelupResponse info)
	{
		Globals globals = Globals.Instance;
		if (info.result != 0)
		{
			// A result of 2 shows text 200; any other failure shows text 15.
			globals.PopupNumberManager.AddElement(ElementProperty.ElePos.EP_Middle, globals.LangManager.GetString(info.result == 2 ? 200 : 15));
			return;
		}
		CardInfo card = UseMaterials(info.instId, info.materials);
		if (card != null)
		{
			card.level = info.level;
		}
		// Here the answer's silver is a cost and is subtracted, whereas selling adds it.
		MainPlayer.m_property.m_mainPro.m_silver -= info.silver;
		globals.DataAnalysisManager.CollectCardLevelupPrice_UpLevel(info.silver, info.level);
		globals.DataAnalysisManager.CollectData(DataAnalysisManager.DataAnalysisType.LevelupCard);
		globals.GUIListener.OnMainInfoUIShow();
		if (globals.GUIListener.cardLvlup != null)
		{
			globals.GUIListener.cardLvlup.Init(info.instId, null);
		}
	}

	void OnItemCompose(ItemComposeResponse info)
	{
		if (info.result != 0)
		{
			return;
		}
		PlayerPropertyMain pm = MainPlayer.m_property.m_mainPro;
		ItemData data = Globals.Instance.ItemManager.GetItemData(info.itemId);
		if (data != null)
		{
			foreach (KeyValuePair<int, int> need in data.m_needItems)
			{
				// Each material drops by its recipe count, clamped at 0: holding 3 of a material
				// the recipe needs 5 of leaves 0.
				pm.m_ItemList[need.Key] = System.Math.Max(0, pm.GetItemNum(need.Key) - need.Value);
			}
		}
		// One of the composed item is then added.
		pm.m_ItemList[info.itemId] = pm.GetItemNum(info.itemId) + 1;
		MainPlayer.Notify(ObserverType.OT_ItemUI, info.itemId);
	}

	void OnCardDrawed(CardDrawedProto info)
	{
		PlayerPropertyMain pm = MainPlayer.m_property.m_mainPro;
		// Balances are set to the server's values, not adjusted.
		pm.m_silver = info.silver;
		pm.m_gold = info.gold;
		Globals.Instance.GUIListener.OnMainInfoUIShow();
		// Without new cards, only the top bar refreshes and no draw scene plays.
		if (info.cards.Count == 0)
		{
			return;
		}
		PlayerPropertyCard pc = MainPlayer.m_property.m_CardPro;
		for (int i = 0; i < info.cards.Count; i++)
		{
			CardInfo card = new CardInfo();
			// instIds is read in parallel with cards, so the i-th id goes to the i-th card; value
			// carries the card's level.
			card.instId = info.instIds[i];
			card.id = info.cards[i].id;
			card.level = (int)info.cards[i].value;
			pc.m_CardList[card.instId] = card;
		}
		GUIListener gl = Globals.Instance.GUIListener;
		gl.OnDrawCardScene(info, gl.inNewGuide);
	}

	void OnGuideNext(GuideNextResponse info)
	{
		if (info.result != 0)
		{
			return;
		}
		// Step 0 ends the guide and hides its screen; any other step moves the open guide screen
		// to that step.
		MainPlayer.m_property.m_mainPro.m_NewGuideStep = info.step;
		GUIListener gl = Globals.Instance.GUIListener;
		gl.inNewGuide = info.step != 0;
		if (info.step == 0)
		{
			gl.OnNewGuideUIShow(false);
		}
		else if (gl.newGuideUI != null)
		{
			gl.newGuideUI.StepChange(info.step);
		}
	}

	void AddReward(RewardProto reward)
	{
		if (reward == null)
		{
			return;
		}
		PlayerPropertyMain pm = MainPlayer.m_property.m_mainPro;
		// Gold, silver and experience are added to the current totals.
		pm.m_gold += reward.gold;
		pm.m_silver += reward.silver;
		pm.m_exp += reward.experience;
		Globals.Instance.GUIListener.OnMainInfoUIShow();
		for (int i = 0; i < reward.items.Count; i++)
		{
			RewardItemProto item = reward.items[i];
			// Only entries of type 1 raise item counts here; other types are not applied.
			if (item.type == 1)
			{
				pm.m_ItemList[item.id] = pm.GetItemNum(item.id) + item.num;
			}
		}
	}
}
