using System;
using System.Collections.Generic;
using ProtoBuf;
using myth;

public class ReconnectInfo
{
	public string m_ServerIp = string.Empty;
	public int m_Port;
	public string m_SessionID = string.Empty;
	public long m_ExpireTime;
}

// Accumulated-login state: days logged in and how many of them still have a reward to collect.
public class ContSignInfo
{
	public int m_CumulateNum;
	public int m_CumulateRewardNum;
}

public class VipInfo
{
	public int level;
}

// The battle team: slot -> card instance id, plus the leader's and the helper's slots.
public class PlayerSandboxInfo
{
	public int leader;
	public int friend = -1;
	public Dictionary<int, long> slots = new Dictionary<int, long>();
}

public class CardInfo
{
	public int instId;
	public int id;
	public int level;
}

// A player the beach head can conquer, with the team it fights with, as the server lists it.
[ProtoContract]
public class BeachHeadTargetInfo
{
	[ProtoMember(1)] public int id;
	[ProtoMember(2)] public string name = string.Empty;
	[ProtoMember(3)] public int level;
	[ProtoMember(4)] public int rank;
	[ProtoMember(5)] public int leaderCardID;
	[ProtoMember(6)] public int leaderCardLevel;
	[ProtoMember(7)] public bool hasKing;
	[ProtoMember(8)] public TargetSandboxInfo sandboxInfo = new TargetSandboxInfo();
}

public class PlayerPropertyMain
{
	private static readonly DateTime ms_Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	private PlayerProperty m_owner;

	public int m_id;
	public int m_level = 1;
	public int m_exp;
	public int m_energy;
	public int m_silver;
	public int m_gold;
	public int m_NewGuideStep;
	public int m_Speedup;
	public VipInfo m_VipInfo = new VipInfo();
	public ContSignInfo m_ContSign = new ContSignInfo();
	public PlayerSandboxInfo m_SandboxInfo = new PlayerSandboxInfo();
	public ReconnectInfo m_ReconnectInfo = new ReconnectInfo();
	// item id -> count
	public Dictionary<int, int> m_ItemList = new Dictionary<int, int>();

	public PlayerPropertyMain(PlayerProperty owner)
	{
		m_owner = owner;
	}

	// Now, in milliseconds since 1970 (UTC), the clock the server's times use.
	public long CurTimeMillisecond
	{
		get { return (long)(DateTime.UtcNow - ms_Epoch).TotalMilliseconds; }
	}

	public void SetReconnectInfo(string ip, int port, string sessionID, long expireTime)
	{
		m_ReconnectInfo.m_ServerIp = ip;
		m_ReconnectInfo.m_Port = port;
		m_ReconnectInfo.m_SessionID = sessionID;
		m_ReconnectInfo.m_ExpireTime = expireTime;
	}

	public bool CheckSilver(int num, bool bShowTip = true)
	{
		return CheckMoney(m_silver, num, bShowTip, 200);
	}

	public bool CheckGold(int num, bool bShowTip = true)
	{
		return CheckMoney(m_gold, num, bShowTip, 201);
	}

	private bool CheckMoney(int has, int num, bool bShowTip, int tipID)
	{
		if(has >= num)
		{
			return true;
		}
		if(bShowTip)
		{
			Globals.Instance.PopupNumberManager.AddElement(ElementProperty.ElePos.EP_Middle, Globals.Instance.LangManager.GetString(tipID));
		}
		return false;
	}

	public int GetItemNum(int itemID)
	{
		int num = 0;
		m_ItemList.TryGetValue(itemID, out num);
		return num;
	}

	// Whether the card instance is in the battle team.
	public bool HasCard(int instID)
	{
		return m_SandboxInfo.slots.ContainsValue(instID);
	}

	// Whether the team's leadership has reached the cap of the player's level.
	public bool IsLeaderShipFull()
	{
		LevelData ld = Globals.Instance.LevelManager.GetLevelData(m_level - 1);
		if(ld == null)
		{
			return true;
		}
		int total = 0;
		foreach(KeyValuePair<int, long> slot in m_SandboxInfo.slots)
		{
			CardInfo ci = m_owner.m_CardPro.GetCard((int)slot.Value);
			CardData cd = ci == null ? null : Globals.Instance.CardManager.GetCardData(ci.id);
			if(cd != null)
			{
				total += cd.m_LeaderShip;
			}
		}
		return total >= ld.leaderShip;
	}
}

public class PlayerPropertyCard
{
	// instance id -> card
	public Dictionary<int, CardInfo> m_CardList = new Dictionary<int, CardInfo>();
	// The last draw, for "draw again": card pack id and draw type, -1 when none.
	public int m_CardBagID = -1;
	public int m_CardType = -1;

	public CardInfo GetCard(int instID)
	{
		CardInfo info = null;
		m_CardList.TryGetValue(instID, out info);
		return info;
	}

	// Counts the owned copies of a card; instID is another copy than excludeInstID, or -1.
	public int GetCardNum(int cardID, int excludeInstID, out int instID)
	{
		int num = 0;
		instID = -1;
		foreach(KeyValuePair<int, CardInfo> card in m_CardList)
		{
			if(card.Value.id == cardID)
			{
				num++;
				if(instID == -1 && card.Key != excludeInstID)
				{
					instID = card.Key;
				}
			}
		}
		return num;
	}
}

public class PlayerPropertyFriend
{
	// Friends and helper candidates.
	public List<BriefPlayersInfo> m_FriendList = new List<BriefPlayersInfo>();
	public List<NoteProto> m_MsgList = new List<NoteProto>();

	public BriefPlayersInfo GetPlayerInfo(long id)
	{
		foreach(BriefPlayersInfo info in m_FriendList)
		{
			if(info.id == id)
			{
				return info;
			}
		}
		return null;
	}

	public bool IsFriend(long id)
	{
		BriefPlayersInfo info = GetPlayerInfo(id);
		return info != null && info.isFriend;
	}

	public void RemoveMessage(int index)
	{
		if(index >= 0 && index < m_MsgList.Count)
		{
			m_MsgList.RemoveAt(index);
		}
	}
}

public class PlayerPropertyBeachHead
{
	// Cards placed in beach-head buildings, by building, with the bonus each gives there, as the server last sent them.
	public List<BeachHeadBuildCardProto> m_BuildCardList = new List<BeachHeadBuildCardProto>();
	// Players to conquer, as the server last listed them.
	public List<BeachHeadTargetInfo> m_TargetList = new List<BeachHeadTargetInfo>();

	public bool HasCardInBuild(int instID)
	{
		return m_BuildCardList.Exists(delegate(BeachHeadBuildCardProto card) { return card.instId == instID; });
	}

	public List<BeachHeadBuildCardProto> GetBuildCards(BeachHeadBuildUI.BuildType type)
	{
		List<BeachHeadBuildCardProto> cards = new List<BeachHeadBuildCardProto>();
		foreach(BeachHeadBuildCardProto card in m_BuildCardList)
		{
			if(card.type == (int)type)
			{
				cards.Add(card);
			}
		}
		return cards;
	}
}

public class PlayerPropertyMail
{
	public List<MailProto> m_MailList = new List<MailProto>();
}

public class PlayerProperty
{
	public PlayerPropertyMain m_mainPro;
	public PlayerPropertyCard m_CardPro = new PlayerPropertyCard();
	public PlayerPropertyFriend m_FriendPro = new PlayerPropertyFriend();
	public PlayerPropertyBeachHead m_BeachHeadPro = new PlayerPropertyBeachHead();
	public PlayerPropertyMail m_MailPro = new PlayerPropertyMail();

	public PlayerProperty()
	{
		m_mainPro = new PlayerPropertyMain(this);
	}
}
