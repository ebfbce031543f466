/*
 * Row types for the game's data tables, and the managers that load them through GameDataFile in
 * their field initializers, so each table is read once when its manager is constructed. Later
 * lookups go by the "id" column or by position in file order, and return null when nothing
 * matches. A missing file loads as an empty array, so every lookup then finds nothing. Restraint
 * rows stay raw JSON and are scanned on every query.
 */
using System.Collections.Generic;
using LitJson;

public class LevelData
{
	public int leaderShip;
	public int baseSlots;
}

// Player level table: entry i is level i + 1.
public class LevelManager
{
	private List<LevelData> m_Levels = GameDataFile.Rows<LevelData>("levels");

	/// <summary>
	/// Callers pass the level minus one, so level 0 arrives as -1 and, like any index past the end,
	/// gives null instead of throwing.
	/// </summary>
	public LevelData GetLevelData(int index)
	{
		return (index >= 0 && index < m_Levels.Count) ? m_Levels[index] : null;
	}
}

public class QuestRewardItem
{
	// 0 card, 1 item
	public int rewardType;
	public int id;
	public int num;
}

public class QuestData
{
	public string m_QuestName = string.Empty;
	public string m_RewardIcon = string.Empty;
	public int m_RewardSilver;
	public int m_RewardGold;
	public int m_RewardEnergy;
	public int m_RewardExp;
	public QuestRewardItem[] m_RewardItems = new QuestRewardItem[0];
}

public class QuestManager
{
	/// <summary>
	/// Keyed by each row's "id"; when two rows share an id, the later row overwrites the earlier
	/// one.
	/// </summary>
	private Dictionary<int, QuestData> m_Quests = GameDataFile.Table<QuestData>("quests");

	public QuestData GetQuestData(int id)
	{
		QuestData qd = null;
		m_Quests.TryGetValue(id, out qd);
		return qd;
	}
}

public class AccumulateLoginGiftCard
{
	public int id;
	public int type;
	public int level;
}

// The gift of one accumulated-login day: silver, gold or a card.
public class AccumulateLoginGiftData
{
	public int silver;
	public int gold;
	public string rewardIcon = string.Empty;
	public AccumulateLoginGiftCard rewardCard = new AccumulateLoginGiftCard();
}

public class ActiveManager
{
	// Day 1 to 30.
	public AccumulateLoginGiftData[] m_AccuLoginGiftData = GameDataFile.Rows<AccumulateLoginGiftData>("accumulatelogin").ToArray();
}

public class OthersData
{
	public float m_Value;
}

public class VipData
{
	public int m_MaxSlot;
}

// Game constants, VIP levels and which arm type restrains which.
public class OtherDataManager
{
	private Dictionary<int, OthersData> m_Others = GameDataFile.Table<OthersData>("others");
	private List<VipData> m_Vips = GameDataFile.Rows<VipData>("vip");
	private JsonData m_Restraints = GameDataFile.Load("restraint");

	public OthersData GetOtherData(int id)
	{
		OthersData data = null;
		m_Others.TryGetValue(id, out data);
		return data;
	}

	/// <summary>
	/// Unlike the level table, the level is the index itself: VIP level 0 reads row 0.
	/// </summary>
	public VipData GetVipData(int level)
	{
		return (level >= 0 && level < m_Vips.Count) ? m_Vips[level] : null;
	}

	// 1: own arm restrains the enemy's, 0: own arm is restrained, -1: neither.
	public int GetRestraintState(int ownArmType, int enemyArmType)
	{
		// The first row in file order that names the pair in either direction decides. With a row
		// {"arm": 1, "restrains": 2}, (1, 2) gives 1 and (2, 1) gives 0.
		foreach(JsonData row in m_Restraints)
		{
			int arm = (int)row["arm"];
			int restrains = (int)row["restrains"];
			if(arm == ownArmType && restrains == enemyArmType)
			{
				return 1;
			}
			if(arm == enemyArmType && restrains == ownArmType)
			{
				return 0;
			}
		}
		return -1;
	}
}

public class HelpData
{
	public int m_id;
	public string m_title = string.Empty;
	public string m_icon = string.Empty;
	public string m_desc = string.Empty;
}

public class HelpManager
{
	private List<HelpData> m_Helps = GameDataFile.Rows<HelpData>("help");

	public HelpData GetHelpData(int id)
	{
		// Linear search on the m_id field, not the dictionary key; with duplicate ids the first
		// row wins.
		foreach(HelpData data in m_Helps)
		{
			if(data.m_id == id)
				return data;
		}
		return null;
	}
}

public class PVPData
{
	public string m_title = string.Empty;
}

// PvP ranks: entry i is rank i + 1.
public class PVPManager
{
	private List<PVPData> m_Ranks = GameDataFile.Rows<PVPData>("pvp");

	public PVPData GetPvpData(int index)
	{
		return (index >= 0 && index < m_Ranks.Count) ? m_Ranks[index] : null;
	}
}

// The skill table's manager: nothing reads it, so it loads no table.
public class SkillManager
{
}
