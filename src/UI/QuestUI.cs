/*
 * Adds one row per quest, read from id 0 until the manager gives null, each with a reward text
 * built from language strings and the quest's nonzero rewards.
 */
using UnityEngine;

public class QuestUI : CommonUI
{
	public GameObject ScrollList;
	public GameObject ItemQuestPrefab;

	/// <summary>
	/// One row per quest with its silver, gold, energy and experience reward.
	/// </summary>
	public void Init(bool bNewGuide)
	{
		LangManager lMgr = Globals.Instance.LangManager;
		for(int i = 0; ; i++)
		{
			QuestData qd = Globals.Instance.QuestManager.GetQuestData(i);
			if(qd == null)
			{
				break;
			}
			// String 27 opens the text; each nonzero reward appends its own string and amount, so
			// a zero reward is left out.
			string reward = lMgr.GetString(27);
			if(qd.m_RewardSilver != 0)
			{
				reward += lMgr.GetString(23) + qd.m_RewardSilver;
			}
			if(qd.m_RewardGold != 0)
			{
				reward += lMgr.GetString(24) + qd.m_RewardGold;
			}
			if(qd.m_RewardEnergy != 0)
			{
				reward += lMgr.GetString(25) + qd.m_RewardEnergy;
			}
			if(qd.m_RewardExp != 0)
			{
				reward += lMgr.GetString(26) + qd.m_RewardExp;
			}
			GameObject go = Instantiate(ItemQuestPrefab) as GameObject;
			go.transform.parent = ScrollList.transform;
			go.transform.localPosition = new Vector3(0.0f, -i * 135, 0.0f);
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			go.GetComponent<ItemQuestInfo>().SetData(i, qd.m_QuestName, reward, false, qd.m_RewardIcon, 1, 0);
			// the guide shows its own first row
			if(bNewGuide)
			{
				break;
			}
		}
	}
}
