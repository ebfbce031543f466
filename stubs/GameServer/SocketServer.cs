// Stand-in for the game's socket server: frames of body length, message id and a protobuf-net body.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Net.Sockets;
using System.Buffers.Binary;
using System.Collections.Generic;
using ProtoBuf;
using myth;

public class Client
{
	public NetworkStream Stream;
	public Account Account;
}

public class SocketServer
{
	private delegate void Handler(Client c, byte[] body);
	private const int LastGuideStep = 63;

	private TcpListener m_Listener;
	private GameState m_State;
	private Dictionary<int, Handler> m_Handlers = new Dictionary<int, Handler>();

	public SocketServer(GameState state, int port)
	{
		m_State = state;
		m_Listener = new TcpListener(IPAddress.Loopback, port);
		m_Handlers[MessageId.CheckSessionIDRequest] = OnCheckSession;
		m_Handlers[MessageId.MailGetInfoRequest] = OnMailGetInfo;
		m_Handlers[MessageId.MailGetRewardRequest] = OnMailGetReward;
		m_Handlers[MessageId.MailRemoveRequest] = OnMailRemove;
		m_Handlers[MessageId.AccumulateLoginRewardRequest] = OnAccumulateLoginReward;
		m_Handlers[MessageId.StageContinueRequest] = OnStageContinue;
		m_Handlers[MessageId.StartPveBattleRequest] = OnStartPveBattle;
		m_Handlers[MessageId.StageStartRequest] = OnStageStart;
		m_Handlers[MessageId.HegemonyBattleRequest] = OnHegemonyBattle;
		m_Handlers[MessageId.BeachHeadTargetsRequest] = OnBeachHeadTargets;
		m_Handlers[MessageId.BeachHeadStationRequest] = OnBeachHeadStation;
		m_Handlers[MessageId.BeachHeadOccupyRequest] = OnBeachHeadOccupy;
		m_Handlers[MessageId.BaseResistanceBattleRequest] = OnBaseResistanceBattle;
		m_Handlers[MessageId.SandboxChangeRequest] = OnSandboxChange;
		m_Handlers[MessageId.SellCardRequest] = OnSellCard;
		m_Handlers[MessageId.CardTransformRequest] = OnCardTransform;
		m_Handlers[MessageId.CardLevelupRequest] = OnCardLevelup;
		m_Handlers[MessageId.NormalActGetItemRequest] = OnNormalActGetItem;
		m_Handlers[MessageId.ItemComposeRequest] = OnItemCompose;
		m_Handlers[MessageId.DrawCardRequest] = OnDrawCard;
		m_Handlers[MessageId.GuideNextRequest] = OnGuideNext;
		m_Handlers[MessageId.CardDrawActivityListRequest] = OnCardDrawActivityList;
		m_Handlers[MessageId.NormalActivityListRequest] = OnNormalActivityList;
		m_Handlers[MessageId.ConcernRequest] = OnConcern;
		m_Handlers[MessageId.NoteRemoveRequest] = OnNoteRemove;
	}

	public void Start()
	{
		m_Listener.Start();
		Thread t = new Thread(Loop);
		t.IsBackground = true;
		t.Start();
	}

	private void Loop()
	{
		while(true)
		{
			TcpClient tcp = m_Listener.AcceptTcpClient();
			Thread t = new Thread(Serve);
			t.IsBackground = true;
			t.Start(tcp);
		}
	}

	private void Serve(object state)
	{
		TcpClient tcp = (TcpClient)state;
		Client c = new Client();
		c.Stream = tcp.GetStream();
		byte[] header = new byte[8];
		try
		{
			while(true)
			{
				c.Stream.ReadExactly(header, 0, 8);
				int length = BinaryPrimitives.ReadInt32BigEndian(header);
				int id = BinaryPrimitives.ReadInt32BigEndian(new ReadOnlySpan<byte>(header, 4, 4));
				byte[] body = new byte[length];
				c.Stream.ReadExactly(body, 0, length);
				Handler h;
				if(!m_Handlers.TryGetValue(id, out h))
				{
					Console.WriteLine("socket: unknown message id " + id);
					continue;
				}
				if(id != MessageId.CheckSessionIDRequest && c.Account == null)
				{
					Console.WriteLine("socket: message " + id + " before the session check");
					continue;
				}
				lock(m_State.Lock)
				{
					h(c, body);
				}
			}
		}
		catch(Exception e)
		{
			if(!(e is EndOfStreamException))
				Console.WriteLine("socket: " + e.Message);
		}
		tcp.Close();
	}

	private static T Read<T>(byte[] body)
	{
		return Serializer.Deserialize<T>(new MemoryStream(body, false));
	}

	private static void Answer(Client c, int id, object message)
	{
		MemoryStream ms = new MemoryStream();
		ms.Write(new byte[8], 0, 8);
		Serializer.NonGeneric.Serialize(ms, message);
		byte[] frame = ms.ToArray();
		BinaryPrimitives.WriteInt32BigEndian(new Span<byte>(frame, 0, 4), frame.Length - 8);
		BinaryPrimitives.WriteInt32BigEndian(new Span<byte>(frame, 4, 4), id);
		c.Stream.Write(frame, 0, frame.Length);
	}

	private Mail FindMail(Account a, long mailId)
	{
		foreach(Mail m in a.mails)
		{
			if(m.mailId == mailId)
				return m;
		}
		return null;
	}

	private void OnCheckSession(Client c, byte[] body)
	{
		CheckSessionIDRequest req = Read<CheckSessionIDRequest>(body);
		Account a = m_State.CheckSession(req.sessionId);
		CheckSessionIDResponse res = new CheckSessionIDResponse();
		res.result = a == null ? 1 : 0;
		if(a != null)
		{
			c.Account = a;
			res.id = a.id;
			res.name = a.name;
			res.level = a.level;
			res.exp = a.exp;
			res.energy = a.energy;
			res.gold = a.gold;
			res.silver = a.silver;
			res.newGuideStep = a.newGuideStep;
			res.cumulateNum = a.cumulateNum;
			res.cumulateRewardNum = a.cumulateRewardNum;
			foreach(Mail m in a.mails)
				res.mails.Add(MailInfo(m));
			foreach(KeyValuePair<int, int> item in a.items)
			{
				IdValueProto iv = new IdValueProto();
				iv.id = item.Key;
				iv.value = item.Value;
				res.items.Add(iv);
			}
			foreach(Note n in a.notes)
			{
				BeAddFriendNoteProto note = new BeAddFriendNoteProto();
				note.id = n.fromId;
				note.name = n.fromName;
				MemoryStream ms = new MemoryStream();
				Serializer.Serialize(ms, note);
				NoteProto np = new NoteProto();
				np.type = (int)ENUM_NoteType.NoteType_BeAddFriend;
				np.data = ms.ToArray();
				res.notes.Add(np);
			}
			foreach(KeyValuePair<int, int> card in a.cards)
			{
				CardProto cp = new CardProto();
				cp.instId = card.Key;
				cp.cardId = card.Value;
				cp.level = CardLevel(a, card.Key);
				res.cards.Add(cp);
			}
			foreach(KeyValuePair<int, long> slot in a.sandbox)
				res.slots.Add(slot.Key, slot.Value);
			res.leader = a.leader;
			res.friend = a.friend;
			foreach(Account other in m_State.Data.accounts)
			{
				if(other != a)
					res.players.Add(PlayerInfo(a, other));
			}
		}
		Console.WriteLine("socket: session check " + (a == null ? "refused" : "accepted for " + a.uid));
		Answer(c, MessageId.CheckSessionIDResponse, res);
		if(a != null)
			Answer(c, MessageId.BeachHeadStationProto, Stations(a, 0));
	}

	private BriefPlayersInfo PlayerInfo(Account a, Account other)
	{
		BriefPlayersInfo p = new BriefPlayersInfo();
		p.id = other.id;
		p.name = other.name;
		p.level = other.level;
		long inst;
		int cardId;
		if(other.sandbox.TryGetValue(other.leader, out inst) && other.cards.TryGetValue((int)inst, out cardId))
		{
			p.leaderCardID = cardId;
			p.leaderCardLevel = CardLevel(other, (int)inst);
		}
		p.isFriend = a.friends.Contains(other.id);
		p.inGame = m_State.InGame(other.uid);
		return p;
	}

	private static int CardLevel(Account a, int inst)
	{
		int level;
		return a.cardLevels.TryGetValue(inst, out level) ? level : 1;
	}

	private void OnMailGetInfo(Client c, byte[] body)
	{
		Mail m = FindMail(c.Account, Read<MailGetInfoRequest>(body).mailId);
		if(m == null)
			return;
		Answer(c, MessageId.MailProto, MailInfo(m));
	}

	private static MailProto MailInfo(Mail m)
	{
		MailProto res = new MailProto();
		res.mailId = m.mailId;
		res.status = m.status;
		res.content = new MailContentProto();
		res.content.title = m.title;
		res.content.description = m.description;
		if(m.gold > 0 || m.silver > 0)
		{
			res.content.reward = new RewardProto();
			res.content.reward.gold = m.gold;
			res.content.reward.silver = m.silver;
		}
		return res;
	}

	private void OnMailGetReward(Client c, byte[] body)
	{
		MailResultResponse res = new MailResultResponse();
		res.mailId = Read<MailGetRewardRequest>(body).mailId;
		Mail m = FindMail(c.Account, res.mailId);
		res.result = 1;
		if(m != null && m.status == 1)
		{
			c.Account.gold += m.gold;
			c.Account.silver += m.silver;
			m.status = 2;
			res.result = 0;
		}
		Answer(c, MessageId.MailGetRewardResponse, res);
	}

	private void OnMailRemove(Client c, byte[] body)
	{
		MailResultResponse res = new MailResultResponse();
		res.mailId = Read<MailRemoveRequest>(body).mailId;
		Mail m = FindMail(c.Account, res.mailId);
		res.result = m == null ? 1 : 0;
		if(m != null)
			c.Account.mails.Remove(m);
		Answer(c, MessageId.MailRemoveResponse, res);
	}

	private void OnAccumulateLoginReward(Client c, byte[] body)
	{
		Account a = c.Account;
		AccumulateLoginRewardResponse res = new AccumulateLoginRewardResponse();
		AccumulateLoginGiftData[] days = m_State.LoginGifts;
		int day = a.cumulateNum - a.cumulateRewardNum;
		res.result = a.cumulateRewardNum > 0 && day >= 0 && day < days.Length ? 0 : 1;
		if(res.result == 0)
		{
			a.cumulateRewardNum--;
			a.gold += days[day].gold;
			a.silver += days[day].silver;
			res.reward = new RewardProto();
			res.reward.gold = days[day].gold;
			res.reward.silver = days[day].silver;
		}
		Answer(c, MessageId.AccumulateLoginRewardResponse, res);
	}

	private StageStateProto StageState(Account a)
	{
		StageStateProto res = new StageStateProto();
		res.stageId = a.stageId;
		res.stageType = a.stageType;
		res.currentBattleId = a.currentBattleId;
		res.level = a.level;
		res.energy = a.energy;
		res.box = new RewardProto();
		Account helper = m_State.FindById(a.helperId);
		if(helper != null)
		{
			BriefPlayersInfo p = PlayerInfo(a, helper);
			res.helper = new BriefPlayerProto();
			res.helper.id = helper.id;
			res.helper.name = helper.name;
			res.helper.level = helper.level;
			res.helper.leaderCardId = p.leaderCardID;
			res.helper.leaderCardLevel = p.leaderCardLevel;
			res.helper.isFriend = p.isFriend;
		}
		// battle 3 is the cleared stage: no enemies, the stage reward in the box
		if(a.currentBattleId == 3)
		{
			res.box.silver = 300;
			res.box.experience = 30;
			return res;
		}
		for(int i = 0; i < m_State.Data.enemyCards.Count; i++)
		{
			StageBattleEnemyProto e = new StageBattleEnemyProto();
			e.slotId = 6 + i;
			// each stage (and each stage of an activity) meets the enemy cards in its own order
			e.cardId = m_State.Data.enemyCards[(i + a.stageId + a.stageIndex) % m_State.Data.enemyCards.Count];
			e.level = 1 + a.currentBattleId;
			e.isBoss = a.currentBattleId == 2 && i == 0;
			res.currentBattleEnemies.Add(e);
		}
		return res;
	}

	private void OnStageContinue(Client c, byte[] body)
	{
		c.Account.currentBattleId = (c.Account.currentBattleId + 1) % 4;
		if(c.Account.currentBattleId == 3)
		{
			c.Account.silver += 300;
			c.Account.exp += 30;
			// the player's level rises while the exp reaches 100 a level; each new level fills the energy to 20 + 2 a level
			while(c.Account.exp >= c.Account.level * 100)
			{
				c.Account.level++;
				c.Account.energy = 20 + 2 * c.Account.level;
			}
		}
		Answer(c, MessageId.StageStateProto, StageState(c.Account));
	}

	private static BattleMessageProto BattleMessage(BattleMessageTypeEnum type, object data)
	{
		MemoryStream ms = new MemoryStream();
		Serializer.NonGeneric.Serialize(ms, data);
		BattleMessageProto msg = new BattleMessageProto();
		msg.type = (int)type;
		msg.data = ms.ToArray();
		return msg;
	}

	// A stage begins at its first battle, with the chosen helper.
	private void OnStageStart(Client c, byte[] body)
	{
		StageStartRequest req = Read<StageStartRequest>(body);
		c.Account.stageId = req.stageId;
		c.Account.stageType = req.stageType;
		c.Account.helperId = (int)req.helperId;
		c.Account.stageIndex = req.index;
		c.Account.currentBattleId = 1;
		Answer(c, MessageId.StageStateProto, StageState(c.Account));
	}

	private static FighterProto Fighter(int id, int cardId, bool isBoss)
	{
		FighterProto f = new FighterProto();
		f.id = id;
		f.cardId = cardId;
		f.isBoss = isBoss;
		f.hp = 100;
		return f;
	}

	// The account's team, its slots counted from first (0 the player's side, 6 the enemy's).
	private static List<FighterProto> Team(Account a, int first)
	{
		List<FighterProto> team = new List<FighterProto>();
		foreach(KeyValuePair<int, long> slot in a.sandbox)
		{
			int cardId;
			if(a.cards.TryGetValue((int)slot.Value, out cardId))
				team.Add(Fighter(first + slot.Key, cardId, false));
		}
		return team;
	}

	// One action: the attacker's skill 1 strikes the target down.
	private static BattleActionProto Strike(FighterProto attacker, FighterProto target)
	{
		StartSkillProto ss = new StartSkillProto();
		ss.actorId = attacker.id;
		ss.skillId = 1;
		BeEffectProto be = new BeEffectProto();
		be.actorId = target.id;
		be.casterId = attacker.id;
		be.skillId = 1;
		be.changeHp = target.hp;
		BattleActionProto action = new BattleActionProto();
		action.battleMessages.Add(BattleMessage(BattleMessageTypeEnum.START_SKILL, ss));
		action.battleMessages.Add(BattleMessage(BattleMessageTypeEnum.BE_ATTACK, be));
		return action;
	}

	// Each fighter of the player's side strikes one enemy down in turn, then each enemy left strikes one of the
	// player's fighters; the player wins (winner 0) when no enemy is left.
	private static BattleResultProto Fight(List<FighterProto> own, List<FighterProto> enemies)
	{
		BattleResultProto res = new BattleResultProto();
		BattleRoundProto round = new BattleRoundProto();
		for(int i = 0; i < own.Count && i < enemies.Count; i++)
			round.battleActions.Add(Strike(own[i], enemies[i]));
		for(int i = own.Count; i < enemies.Count && own.Count > 0; i++)
			round.battleActions.Add(Strike(enemies[i], own[(i - own.Count) % own.Count]));
		res.fighters.AddRange(own);
		res.fighters.AddRange(enemies);
		res.battleRounds.Add(round);
		res.winner = own.Count >= enemies.Count ? 0 : 1;
		return res;
	}

	// The player's team and the stage's helper (in the friend slot) against the current battle's enemies.
	private void OnStartPveBattle(Client c, byte[] body)
	{
		StageStateProto stage = StageState(c.Account);
		List<FighterProto> own = Team(c.Account, 0);
		if(stage.helper != null && stage.helper.leaderCardId != 0)
			own.Add(Fighter(c.Account.friend, stage.helper.leaderCardId, false));
		List<FighterProto> enemies = new List<FighterProto>();
		foreach(StageBattleEnemyProto e in stage.currentBattleEnemies)
			enemies.Add(Fighter(e.slotId, e.cardId, e.isBoss));
		Answer(c, MessageId.BattleResultProto, Fight(own, enemies));
	}

	// The player's team against the target's; a win earns 50 silver and 5 rank experience for each enemy card.
	private void OnHegemonyBattle(Client c, byte[] body)
	{
		HegemonyBattleRequest req = Read<HegemonyBattleRequest>(body);
		Account target = m_State.FindById(req.targetId);
		if(target == null)
			return;
		HegemonyBattleResultProto res = new HegemonyBattleResultProto();
		List<FighterProto> enemies = Team(target, 6);
		res.battleResult = Fight(Team(c.Account, 0), enemies);
		if(res.battleResult.winner == 0)
		{
			res.silver = 50 * enemies.Count;
			res.rankExp = 5 * enemies.Count;
			c.Account.silver += res.silver;
			// a conquest won: the winner occupies the target
			if(req.origin == PVPResult.ResultTag.Conquer)
				target.occupier = c.Account.id;
		}
		Answer(c, MessageId.HegemonyBattleResultProto, res);
	}

	// Every other player with a team; its rank (a PvP title) rises every five levels.
	private void OnBeachHeadTargets(Client c, byte[] body)
	{
		BeachHeadTargetsProto res = new BeachHeadTargetsProto();
		foreach(Account other in m_State.Data.accounts)
		{
			if(other == c.Account)
				continue;
			BriefPlayersInfo p = PlayerInfo(c.Account, other);
			BeachHeadTargetInfo t = new BeachHeadTargetInfo();
			t.id = other.id;
			t.name = other.name;
			t.level = other.level;
			t.rank = Math.Min(other.level / 5 + 1, 5);
			t.leaderCardID = p.leaderCardID;
			t.leaderCardLevel = p.leaderCardLevel;
			t.hasKing = other.occupier != 0;
			foreach(KeyValuePair<int, long> slot in other.sandbox)
			{
				int cardId;
				if(!other.cards.TryGetValue((int)slot.Value, out cardId))
					continue;
				TargetSandboxSlotInfo card = new TargetSandboxSlotInfo();
				card.slotId = slot.Key;
				card.cardID = cardId;
				card.cardLevel = CardLevel(other, (int)slot.Value);
				t.sandboxInfo.sandboxInfo.Add(card);
			}
			if(t.sandboxInfo.sandboxInfo.Count > 0)
				res.targets.Add(t);
		}
		Answer(c, MessageId.BeachHeadTargetsProto, res);
	}

	private static BeachHeadStationProto Stations(Account a, int type)
	{
		BeachHeadStationProto res = new BeachHeadStationProto();
		res.type = type;
		res.cards.AddRange(a.stations);
		return res;
	}

	private static BeachHeadBuildCardProto Station(Account a, int inst)
	{
		foreach(BeachHeadBuildCardProto s in a.stations)
		{
			if(s.instId == inst)
				return s;
		}
		return null;
	}

	// The ticked cards staff the building of that type; a card of the team or of another building stays where it is.
	private void OnBeachHeadStation(Client c, byte[] body)
	{
		BeachHeadStationRequest req = Read<BeachHeadStationRequest>(body);
		Account a = c.Account;
		for(int i = a.stations.Count - 1; i >= 0; i--)
		{
			if(a.stations[i].type == req.type)
				a.stations.RemoveAt(i);
		}
		foreach(BeachHeadBuildCardProto card in req.cards)
		{
			if(req.type >= 0 && req.type <= (int)BeachHeadBuildUI.BuildType.BT_Mine && a.cards.ContainsKey(card.instId)
				&& !a.sandbox.ContainsValue(card.instId) && Station(a, card.instId) == null)
			{
				card.type = req.type;
				a.stations.Add(card);
			}
		}
		Answer(c, MessageId.BeachHeadStationProto, Stations(a, req.type));
	}

	private static BeachHeadTargetInfo Occupation(Account other)
	{
		BeachHeadTargetInfo t = new BeachHeadTargetInfo();
		t.id = other.id;
		t.name = other.name;
		t.level = other.level;
		return t;
	}

	private void OnBeachHeadOccupy(Client c, byte[] body)
	{
		BeachHeadOccupyProto res = new BeachHeadOccupyProto();
		foreach(Account other in m_State.Data.accounts)
		{
			if(other.occupier == c.Account.id)
				res.occupies.Add(Occupation(other));
		}
		Account occupier = m_State.FindById(c.Account.occupier);
		if(occupier != null)
			res.occupier = Occupation(occupier);
		Answer(c, MessageId.BeachHeadOccupyProto, res);
	}

	// The occupied player's team against its occupier's; a win frees it.
	private void OnBaseResistanceBattle(Client c, byte[] body)
	{
		Account occupier = m_State.FindById(c.Account.occupier);
		if(occupier == null)
			return;
		BaseResistanceBattleResultProto res = new BaseResistanceBattleResultProto();
		res.battleResult = Fight(Team(c.Account, 0), Team(occupier, 6));
		if(res.battleResult.winner == 0)
			c.Account.occupier = 0;
		Answer(c, MessageId.BaseResistanceBattleResultProto, res);
	}

	private void OnSandboxChange(Client c, byte[] body)
	{
		SandboxChangeRequest req = Read<SandboxChangeRequest>(body);
		SandboxChangeResponse res = new SandboxChangeResponse();
		res.result = 0;
		foreach(long inst in req.slots.Values)
		{
			if(!c.Account.cards.ContainsKey((int)inst))
				res.result = 1;
		}
		if(res.result == 0)
		{
			c.Account.sandbox = new Dictionary<int, long>(req.slots);
			c.Account.leader = req.leader;
			c.Account.friend = req.friend;
		}
		foreach(KeyValuePair<int, long> slot in c.Account.sandbox)
			res.slots.Add(slot.Key, slot.Value);
		res.leader = c.Account.leader;
		res.friend = c.Account.friend;
		Answer(c, MessageId.SandboxChangeResponse, res);
	}

	private void OnSellCard(Client c, byte[] body)
	{
		SellCardResponse res = new SellCardResponse();
		foreach(int inst in Read<SellCardRequest>(body).cards)
		{
			int cardId;
			CardData cd = c.Account.cards.TryGetValue(inst, out cardId) ? m_State.Cards.GetCardData(cardId) : null;
			if(cd != null && !c.Account.sandbox.ContainsValue(inst) && Station(c.Account, inst) == null)
			{
				res.silver += cd.m_BasePrice + CardLevel(c.Account, inst) * cd.m_PriceFactor;
				c.Account.cards.Remove(inst);
				res.cards.Add(inst);
			}
		}
		c.Account.silver += res.silver;
		res.result = res.cards.Count > 0 ? 0 : 1;
		Answer(c, MessageId.SellCardResponse, res);
	}

	private void OnCardTransform(Client c, byte[] body)
	{
		CardTransformRequest req = Read<CardTransformRequest>(body);
		CardTransformResponse res = new CardTransformResponse();
		res.instId = req.instId;
		int cardId;
		CardData cd = c.Account.cards.TryGetValue(req.instId, out cardId) ? m_State.Cards.GetCardData(cardId) : null;
		res.cardId = cd == null ? -1 : cd.m_ZhuanTargetID;
		res.result = res.cardId != -1 && CardLevel(c.Account, req.instId) >= cd.m_MaxLevel ? 0 : 1;
		foreach(int inst in req.materials)
		{
			if(inst == req.instId || !c.Account.cards.ContainsKey(inst))
				res.result = 1;
		}
		if(res.result == 0)
		{
			c.Account.cards[req.instId] = res.cardId;
			foreach(int inst in req.materials)
			{
				c.Account.cards.Remove(inst);
				res.materials.Add(inst);
			}
		}
		Answer(c, MessageId.CardTransformResponse, res);
	}

	// Each free material card (not the card itself nor in the team) gives its worth as exp (its base price and price
	// factor a level, as when sold) and costs as much silver; a level takes the card's price factor times its level
	// in exp, up to its maximum level.
	private void OnCardLevelup(Client c, byte[] body)
	{
		CardLevelupRequest req = Read<CardLevelupRequest>(body);
		Account a = c.Account;
		CardLevelupResponse res = new CardLevelupResponse();
		res.instId = req.instId;
		int cardId;
		CardData cd = a.cards.TryGetValue(req.instId, out cardId) ? m_State.Cards.GetCardData(cardId) : null;
		res.level = CardLevel(a, req.instId);
		int exp = 0;
		foreach(int inst in req.materials)
		{
			CardData md = a.cards.TryGetValue(inst, out cardId) ? m_State.Cards.GetCardData(cardId) : null;
			if(md == null || inst == req.instId || a.sandbox.ContainsValue(inst) || res.materials.Contains(inst))
				res.result = 1;
			else
				exp += md.m_BasePrice + CardLevel(a, inst) * md.m_PriceFactor;
			res.materials.Add(inst);
		}
		res.silver = exp;
		if(cd == null || res.level >= cd.m_MaxLevel || req.materials.Count == 0)
			res.result = 1;
		else if(res.result == 0 && a.silver < res.silver)
			res.result = 2;
		if(res.result != 0)
		{
			res.materials.Clear();
			res.silver = 0;
			Answer(c, MessageId.CardLevelupResponse, res);
			return;
		}
		int have;
		a.cardExps.TryGetValue(req.instId, out have);
		exp += have;
		while(res.level < cd.m_MaxLevel && exp >= res.level * cd.m_PriceFactor)
		{
			exp -= res.level * cd.m_PriceFactor;
			res.level++;
		}
		a.cardLevels[req.instId] = res.level;
		a.cardExps[req.instId] = res.level < cd.m_MaxLevel ? exp : 0;
		a.silver -= res.silver;
		foreach(int inst in res.materials)
		{
			a.cards.Remove(inst);
			a.cardLevels.Remove(inst);
			a.cardExps.Remove(inst);
		}
		Answer(c, MessageId.CardLevelupResponse, res);
	}

	// The activities whose stage is in the game's activity stage table.
	private void OnNormalActivityList(Client c, byte[] body)
	{
		NormalActivitiesProto res = new NormalActivitiesProto();
		foreach(Activity act in m_State.Data.activities)
		{
			if(m_State.Stages.GetActStageData(act.stageId) == null)
				continue;
			NormalActivityProto p = new NormalActivityProto();
			p.stageId = act.stageId;
			p.name = act.name;
			res.activities.Add(p);
		}
		Answer(c, MessageId.NormalActivitiesProto, res);
	}

	private void OnNormalActGetItem(Client c, byte[] body)
	{
		NormalActivityItemsProto res = new NormalActivityItemsProto();
		res.stageId = Read<NormalActGetItemRequest>(body).stageId;
		foreach(Activity act in m_State.Data.activities)
		{
			if(act.stageId == res.stageId)
				res.items.AddRange(act.items);
		}
		Answer(c, MessageId.NormalActivityItemsProto, res);
	}

	private void OnItemCompose(Client c, byte[] body)
	{
		ItemComposeResponse res = new ItemComposeResponse();
		res.itemId = Read<ItemComposeRequest>(body).itemId;
		Dictionary<int, int> items = c.Account.items;
		ItemData recipe = m_State.Items.GetItemData(res.itemId);
		res.result = recipe != null && recipe.m_needItems.Count > 0 ? 0 : 1;
		int count;
		if(res.result == 0)
		{
			foreach(KeyValuePair<int, int> need in recipe.m_needItems)
			{
				if(!items.TryGetValue(need.Key, out count) || count < need.Value)
					res.result = 1;
			}
		}
		if(res.result == 0)
		{
			foreach(KeyValuePair<int, int> need in recipe.m_needItems)
				items[need.Key] -= need.Value;
			items.TryGetValue(res.itemId, out count);
			items[res.itemId] = count + 1;
		}
		Answer(c, MessageId.ItemComposeResponse, res);
	}

	private void OnDrawCard(Client c, byte[] body)
	{
		// draw types: 0 one for silver, 1 one for gold, 2 six for silver, 3 six for gold
		DrawCardRequest req = Read<DrawCardRequest>(body);
		Account a = c.Account;
		CardBagData bag = m_State.Cards.GetCardBagData(req.cardBagId);
		int price = 0;
		if(bag != null)
			price = req.drawType == 0 ? bag.m_Silver : req.drawType == 1 ? bag.m_Gold : req.drawType == 2 ? bag.m_SixContSilver : bag.m_SixContGold;
		// the running activity's discount, as the pack's row prices it (discountId from 0)
		DrawActivity act = RunningDrawActivity(req.cardBagId);
		if(act != null && act.discountId >= 0)
			price = (int)(price * (0.88f - act.discountId * 0.1f));
		bool silver = req.drawType % 2 == 0;
		CardDrawedProto res = new CardDrawedProto();
		if(price > 0 && (silver ? a.silver : a.gold) >= price)
		{
			if(silver)
				a.silver -= price;
			else
				a.gold -= price;
			Draw(a, req.cardBagId, req.drawType >= 2 ? 6 : 1, res);
			Console.WriteLine("socket: " + a.uid + " draws from pack " + req.cardBagId + " for " + price + (silver ? " silver" : " gold"));
		}
		res.silver = a.silver;
		res.gold = a.gold;
		Answer(c, MessageId.CardDrawedProto, res);
	}

	private DrawActivity RunningDrawActivity(int cardBagId)
	{
		foreach(DrawActivity d in m_State.Data.drawActivities)
		{
			if(d.cardBagId == cardBagId && GameState.NowMs() <= m_State.StartTime + d.hours * 3600000L)
				return d;
		}
		return null;
	}

	// The pack's cards (those of drawCards with its least star level or more) and its running activity's extra cards.
	private void Draw(Account a, int cardBagId, int count, CardDrawedProto res)
	{
		int stars;
		m_State.Data.packStars.TryGetValue(cardBagId, out stars);
		List<int> pool = m_State.Data.drawCards.FindAll(delegate(int id) { return m_State.Cards.GetCardData(id).m_StarLevel >= stars; });
		DrawActivity act = RunningDrawActivity(cardBagId);
		if(act != null)
			pool.AddRange(act.cards.Keys);
		int inst = 1;
		foreach(int k in a.cards.Keys)
			inst = Math.Max(inst, k + 1);
		for(int i = 0; i < count; i++)
		{
			IdValueProto card = new IdValueProto();
			card.id = pool[m_State.NextRandom(pool.Count)];
			card.value = 1;
			res.instIds.Add(inst);
			a.cards[inst++] = card.id;
			res.cards.Add(card);
		}
	}

	private void OnGuideNext(Client c, byte[] body)
	{
		// the client reports the one-based step it finished; the answer is the next one, 0 after the last
		GuideNextResponse res = new GuideNextResponse();
		res.step = Read<GuideNextRequest>(body).step + 1;
		if(res.step == LastGuideStep + 1)
		{
			// the last step is the guide's free draw: its card comes while the guide still runs
			CardDrawedProto drawn = new CardDrawedProto();
			Draw(c.Account, 0, 1, drawn);
			drawn.silver = c.Account.silver;
			drawn.gold = c.Account.gold;
			Answer(c, MessageId.CardDrawedProto, drawn);
		}
		if(res.step > LastGuideStep)
			res.step = 0;
		c.Account.newGuideStep = res.step;
		Answer(c, MessageId.GuideNextResponse, res);
	}

	private void OnCardDrawActivityList(Client c, byte[] body)
	{
		CardDrawActivitiesProto res = new CardDrawActivitiesProto();
		foreach(DrawActivity d in m_State.Data.drawActivities)
		{
			if(m_State.Cards.GetCardBagData(d.cardBagId) == null)
				continue;
			CardDrawActivityProto p = new CardDrawActivityProto();
			p.cardBagId = d.cardBagId;
			p.startTime = m_State.StartTime;
			p.endTime = m_State.StartTime + d.hours * 3600000L;
			p.discount = d.discountId >= 0;
			p.discountId = d.discountId;
			foreach(KeyValuePair<int, int> card in d.cards)
			{
				IdValueProto iv = new IdValueProto();
				iv.id = card.Key;
				iv.value = card.Value;
				p.cards.Add(iv);
			}
			res.activities.Add(p);
		}
		Answer(c, MessageId.CardDrawActivitiesProto, res);
	}

	// Following a player makes them a friend and leaves them a friend note.
	private void OnConcern(Client c, byte[] body)
	{
		ConcernResponse res = new ConcernResponse();
		res.id = Read<ConcernRequest>(body).id;
		Account other = m_State.FindById(res.id);
		res.result = other == null || other == c.Account ? 1 : 0;
		if(res.result == 0 && !c.Account.friends.Contains(other.id))
		{
			c.Account.friends.Add(other.id);
			Note n = new Note();
			n.fromId = c.Account.id;
			n.fromName = c.Account.name;
			other.notes.Add(n);
		}
		Answer(c, MessageId.ConcernResponse, res);
	}

	private void OnNoteRemove(Client c, byte[] body)
	{
		int fromId = Read<NoteRemoveRequest>(body).id;
		c.Account.notes.RemoveAll(delegate(Note n) { return n.fromId == fromId; });
	}
}
