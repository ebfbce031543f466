/*
 * Runs the stage picker as a sequence of screens sharing one scroll list: sections, then the
 * stages of a section or the big stages, then helper selection, then a confirm window. Each step
 * stores what was chosen (section, stage id, stage type, activity row, helper) in fields, and
 * OnStartBattleBtnClick sends them together, so OnBattleConfirm must run before it. Activity
 * stages enter at the helper step through OnSelectFriendShowFromActive. The guide variants show a
 * single section or stage, skip helper rows and swap fixed pairs of team slots.
 */
using UnityEngine;
using myth;
using System.Collections.Generic;

public class BattleUI : CommonUI
{
	public enum BattleStage
	{
		BS_FubenList,
		BS_BattleList,
		BS_SelectFriend,
		BS_Confirm,
	}

	public GameObject ScrollList;
	public GameObject ItemMuPrefab;
	public GameObject ItemBattlePrefab;
	public GameObject ItemSelectFriendPrefab;
	public GameObject ConfirmWnd;
	public UILabel HelperNameLabel;
	public UILabel HelperLevelLabel;

	private int m_Section = 0;
	// the chosen stage (type 0 a stage, 1 a big stage, 2 an activity stage) and its helper
	private int m_StageID = 0;
	private int m_StageType = 0;
	private int m_ActIndex = 0;
	private BriefPlayersInfo m_Helper;

	/// <summary>
	/// Every screen change empties the list. Destroy only takes effect later in the frame, so old
	/// rows are still children while new ones are added. New rows are placed by the caller's index
	/// rather than by child count, so the old rows do not shift them.
	/// </summary>
	private void SetStage(BattleStage stage)
	{
		ConfirmWnd.SetActiveRecursively(stage == BattleStage.BS_Confirm);
		ScrollList.SetActiveRecursively(stage != BattleStage.BS_Confirm);
		for(int i = ScrollList.transform.GetChildCount() - 1; i >= 0; i--)
		{
			Destroy(ScrollList.transform.GetChild(i).gameObject);
		}
	}

	private GameObject AddRow(GameObject prefab, int index)
	{
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.parent = ScrollList.transform;
		go.transform.localPosition = new Vector3(0.0f, -index * 135, 0.0f);
		go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		return go;
	}

	public void InitFubenList(bool bNewGuide)
	{
		SetStage(BattleStage.BS_FubenList);
		string tip = Globals.Instance.LangManager.GetString(5);
		// Sections are numbered from 0, and the list ends at the first index with no data.
		for(int i = 0; ; i++)
		{
			SectionData sda = Globals.Instance.StageManager.GetSectionData(i);
			if(sda == null)
			{
				break;
			}
			ItemMu item = AddRow(ItemMuPrefab, i).GetComponent<ItemMu>();
			item.m_Section = i;
			item.SetData(sda.SectionName, string.Empty, sda.SectionIcon, tip, 2, false);
			// the guide shows the first section only
			if(bNewGuide)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Lists the stages in play order up to the last one; the section is kept to come back to.
	/// </summary>
	public void InitBattleList(int section, bool bNewGuide)
	{
		m_Section = section;
		SetStage(BattleStage.BS_BattleList);
		for(int id = 0; ; id++)
		{
			bool bEnd = false;
			// bEnd marks the last stage to list. The loop stops after adding that row, or after
			// the first row during the guide.
			StageData sd = Globals.Instance.StageManager.GetStageData(id, out bEnd);
			if(sd == null)
			{
				break;
			}
			ItemBattle item = AddRow(ItemBattlePrefab, id).GetComponent<ItemBattle>();
			item.SetData(sd, false, id, false);
			if(bEnd || bNewGuide)
			{
				break;
			}
		}
	}

	public void OnBossBtnClick()
	{
		SetStage(BattleStage.BS_BattleList);
		// Big stages are listed until the data runs out. bEnd is not checked here, and rows get
		// true where InitBattleList passes false.
		for(int id = 0; ; id++)
		{
			bool bEnd = false;
			StageData sd = Globals.Instance.StageManager.GetBigStageData(id, out bEnd);
			if(sd == null)
			{
				break;
			}
			ItemBattle item = AddRow(ItemBattlePrefab, id).GetComponent<ItemBattle>();
			item.SetData(sd, true, id, false);
		}
	}

	public void BackToBattleUIFromStage(int stageID, int stageType)
	{
		// Type 1 returns to the big-stage list; types 0 and 2 return to the stage list of the last
		// section shown.
		if(stageType == 1)
		{
			OnBossBtnClick();
		}
		else
		{
			InitBattleList(m_Section, false);
		}
	}

	public void OnSelectFriendShow(int stageID, bool bBig, bool bNewGuide)
	{
		m_StageID = stageID;
		// Type 0 is a stage and 1 a big stage. During the guide, the helper screen is left empty.
		m_StageType = bBig ? 1 : 0;
		SetStage(BattleStage.BS_SelectFriend);
		if(!bNewGuide)
		{
			AddFriendRows();
		}
	}

	private void AddFriendRows()
	{
		PlayerPropertyFriend pf = Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_FriendPro;
		LangManager lMgr = Globals.Instance.LangManager;
		for(int i = 0; i < pf.m_FriendList.Count; i++)
		{
			BriefPlayersInfo info = pf.m_FriendList[i];
			CardData cd = Globals.Instance.CardManager.GetCardData(info.leaderCardID);
			// Leader cards without data still get a row, with an empty description. The bracketed
			// hex codes set text colours in the label.
			string desc = cd != null ? "[fff9b3]" + lMgr.GetString(2) + ": " + cd.m_MainSkillName + "  \n[ffffff]" + cd.m_MainSkillDesc : string.Empty;
			ItemSelectFriend item = AddRow(ItemSelectFriendPrefab, i).GetComponent<ItemSelectFriend>();
			// The fourth argument is 0 for a friend and 1 for anyone else.
			item.SetData(info, cd, desc, info.isFriend ? 0 : 1, lMgr.GetString(40), info.leaderCardLevel, BattleStage.BS_SelectFriend, false);
		}
	}

	public void OnSelectFriendShowFromActive(int act, int index)
	{
		// The activity id takes the place of the stage id, type 2 marks an activity stage, and
		// index is the row chosen in ActiveUI.
		m_StageID = act;
		m_StageType = 2;
		m_ActIndex = index;
		SetStage(BattleStage.BS_SelectFriend);
		AddFriendRows();
	}

	public void OnBattleConfirm(int type, BriefPlayersInfo helper)
	{
		// Kept for OnStartBattleBtnClick, which reads its id, so helper must not be null.
		m_Helper = helper;
		SetStage(BattleStage.BS_Confirm);
		HelperNameLabel.text = helper.name;
		HelperLevelLabel.text = "Lv" + helper.leaderCardLevel;
	}

	/// <summary>
	/// The confirmed stage and helper go to the server, whose stage state opens the battle scene.
	/// </summary>
	public void OnStartBattleBtnClick()
	{
		NetSender.Instance.SendStageStartCmd(m_StageID, m_StageType, m_Helper.id, m_ActIndex);
	}

	public void NewGuideSandboxChange()
	{
		SandboxChange(1, 4);
	}

	public void NewGuideSandboxChange2()
	{
		SandboxChange(2, 5);
	}

	/// <summary>
	/// Swaps the cards of two team slots (either may be empty) and sends the new team.
	/// </summary>
	private void SandboxChange(int slot1, int slot2)
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = player.m_property.m_mainPro;
		// Works on a copy, so the player's stored slots are not changed here. For example, {1:100,
		// 4:200} becomes {4:100, 1:200}, and {1:100} alone becomes {4:100}, leaving slot 1 empty.
		Dictionary<int, long> slots = new Dictionary<int, long>(pm.m_SandboxInfo.slots);
		bool has1 = slots.ContainsKey(slot1);
		bool has2 = slots.ContainsKey(slot2);
		long card1 = has1 ? slots[slot1] : 0;
		long card2 = has2 ? slots[slot2] : 0;
		// Both keys are removed before adding, so Add cannot hit a key that already exists.
		slots.Remove(slot1);
		slots.Remove(slot2);
		if(has1)
		{
			slots.Add(slot2, card1);
		}
		if(has2)
		{
			slots.Add(slot1, card2);
		}
		// Leader and friend are sent unchanged, with flag false.
		NetSender.Instance.SendSandboxChangeCmd(slots, pm.m_SandboxInfo.leader, pm.m_SandboxInfo.friend, false);
	}
}
