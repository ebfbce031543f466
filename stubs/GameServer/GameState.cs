// Stand-in for the game's servers: accounts, player data and sessions, kept in memory.
using System;
using System.IO;
using System.Text.Json;
using System.Collections.Generic;

public class Mail
{
	public long mailId;
	public string title = string.Empty;
	public string description = string.Empty;
	public int status;
	public int gold;
	public int silver;
}

// A friend request waiting in the player's messages.
public class Note
{
	public int fromId;
	public string fromName = string.Empty;
}

// An activity played on an activity stage of the game's table, with its battles.
public class Activity
{
	public int stageId;
	public string name = string.Empty;
	public List<string> items = new List<string>();
}

// A card pack's activity, for some hours from the server's start: a price cut (discountId from 0, -1 none) and extra cards (card id -> type).
public class DrawActivity
{
	public int cardBagId;
	public int discountId = -1;
	public int hours;
	public Dictionary<int, int> cards = new Dictionary<int, int>();
}

public class Account
{
	public string uid = string.Empty;
	public string password = string.Empty;
	public int id;
	public string name = string.Empty;
	public int level;
	public int exp;
	public int energy;
	public int gold;
	public int silver;
	public int newGuideStep;
	public Dictionary<int, int> cards = new Dictionary<int, int>();
	// card instance -> level, 1 where not listed
	public Dictionary<int, int> cardLevels = new Dictionary<int, int>();
	// card instance -> exp gathered toward its next level, 0 where not listed
	public Dictionary<int, int> cardExps = new Dictionary<int, int>();
	public Dictionary<int, long> sandbox = new Dictionary<int, long>();
	public int leader;
	public int friend;
	public Dictionary<int, int> items = new Dictionary<int, int>();
	public List<Mail> mails = new List<Mail>();
	public List<Note> notes = new List<Note>();
	// ids of the players this one follows; the others are helper candidates
	public List<int> friends = new List<int>();
	// days logged in, and how many of those days' rewards are not collected yet
	public int cumulateNum;
	public int cumulateRewardNum;
	public int currentBattleId;
	// the stage being played (type 0 a stage, 1 a big stage, 2 an activity stage) and its helper's id, 0 for none
	public int stageId;
	public int stageType;
	public int helperId;
	// the cards stationed in the beach-head buildings, and the id of the player occupying this one (0 none)
	public List<myth.BeachHeadBuildCardProto> stations = new List<myth.BeachHeadBuildCardProto>();
	public int occupier;
	// an activity stage's battle, in the activity's order
	public int stageIndex;
}

public class ServerData
{
	public List<int> drawCards = new List<int>();
	// a card pack's least star level: the pack draws the cards of drawCards with that many stars or more
	public Dictionary<int, int> packStars = new Dictionary<int, int>();
	public List<int> enemyCards = new List<int>();
	public List<Account> accounts = new List<Account>();
	public List<Activity> activities = new List<Activity>();
	public List<DrawActivity> drawActivities = new List<DrawActivity>();
}

public class Session
{
	public string uid;
	public long expireTime;
}

public class GameState
{
	public const long SessionLifeMs = 30 * 60 * 1000;
	public readonly object Lock = new object();
	public ServerData Data;
	// the game's own tables: the day gifts, the compose recipes, the cards and the stages
	public AccumulateLoginGiftData[] LoginGifts = new ActiveManager().m_AccuLoginGiftData;
	public ItemManager Items = new ItemManager();
	public CardManager Cards = new CardManager();
	public StageManager Stages = new StageManager();
	public readonly long StartTime = NowMs();
	private Dictionary<string, Session> m_Sessions = new Dictionary<string, Session>();
	private Random m_Random = new Random();

	public GameState(string path)
	{
		JsonSerializerOptions options = new JsonSerializerOptions();
		options.IncludeFields = true;
		Data = JsonSerializer.Deserialize<ServerData>(File.ReadAllText(path), options);
	}

	public static long NowMs()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}

	public Account Find(string uid)
	{
		foreach(Account a in Data.accounts)
		{
			if(a.uid == uid)
				return a;
		}
		return null;
	}

	public string Issue(string uid, out long expireTime)
	{
		Session s = new Session();
		s.uid = uid;
		s.expireTime = NowMs() + SessionLifeMs;
		string id = Guid.NewGuid().ToString("N");
		lock(Lock)
		{
			m_Sessions[id] = s;
		}
		expireTime = s.expireTime;
		return id;
	}

	public Account CheckSession(string sessionId)
	{
		lock(Lock)
		{
			Session s;
			if(sessionId == null || !m_Sessions.TryGetValue(sessionId, out s) || s.expireTime < NowMs())
				return null;
			return Find(s.uid);
		}
	}

	// A player with a live session is in the game.
	public bool InGame(string uid)
	{
		lock(Lock)
		{
			foreach(Session s in m_Sessions.Values)
			{
				if(s.uid == uid && s.expireTime >= NowMs())
					return true;
			}
			return false;
		}
	}

	public Account FindById(long id)
	{
		foreach(Account a in Data.accounts)
		{
			if(a.id == id)
				return a;
		}
		return null;
	}

	public int NextRandom(int max)
	{
		lock(Lock)
		{
			return m_Random.Next(max);
		}
	}
}
