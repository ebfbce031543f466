using UnityEngine;
using myth;

public class PVPUI : CommonUI
{
	public GameObject TargetWnd;
	public GameObject GetPayWnd;
	public GameObject BoxWnd;
	public UILabel TargetNameLabel;
	public UILabel TargetLevelLabel;
	public UILabel TargetRankLabel;
	public GameObject TargetIconSlot;
	public UILabel BoxGoldLabel;
	public UILabel BoxSilverLabel;

	public BeachHeadTargetInfo m_TargetInfo;
	private int m_Origin = 0;

	/// <summary>
	/// Without a chosen target the screen asks the server for the targets and shows the first.
	/// </summary>
	public void Init(bool isFromPVPBattle)
	{
		TargetWnd.SetActiveRecursively(isFromPVPBattle && m_TargetInfo != null);
		GetPayWnd.SetActiveRecursively(false);
		BoxWnd.SetActiveRecursively(false);
		if(m_TargetInfo == null)
		{
			NetSender.Instance.SendBeachHeadTargetsCmd();
		}
	}

	/// <summary>
	/// Shows the chosen target (slot is its row in the server's target list, origin the screen it
	/// came from); the battle is fought against the team listed for it.
	/// </summary>
	public void InitPvpSandbox(int cardID, int cardLvl, string name, int rank, int slot, int instID, int origin)
	{
		m_TargetInfo = new BeachHeadTargetInfo();
		m_Origin = origin;
		m_TargetInfo.id = instID;
		m_TargetInfo.name = name;
		m_TargetInfo.rank = rank;
		m_TargetInfo.leaderCardID = cardID;
		m_TargetInfo.leaderCardLevel = cardLvl;
		m_TargetInfo.sandboxInfo = Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_BeachHeadPro.m_TargetList[slot].sandboxInfo;

		Init(false);
		TargetWnd.SetActiveRecursively(true);
		TargetNameLabel.text = name;
		TargetLevelLabel.text = "Lv" + cardLvl;
		TargetRankLabel.text = rank.ToString();
		CardData cd = Globals.Instance.CardManager.GetCardData(cardID);
		if(cd != null)
		{
			GameObject go = Globals.Instance.IconManager.GetHeadIcon(cd.m_CardIcon);
			if(go != null)
			{
				go.transform.parent = TargetIconSlot.transform;
				go.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			}
		}
	}

	public void OnFightBtnClick()
	{
		NetSender.Instance.SendHegemonyBattleCmd(m_TargetInfo.id, m_Origin);
	}

	public void HideGetPayWnd()
	{
		GetPayWnd.SetActiveRecursively(false);
	}

	public void ShowPvPBattleBox(RewardProto box)
	{
		BoxWnd.SetActiveRecursively(true);
		BoxGoldLabel.text = box.gold.ToString();
		BoxSilverLabel.text = box.silver.ToString();
	}
}
