using UnityEngine;
using myth;

public class ActiveUI : CommonUI
{
	public GameObject ActivityWnd;
	public GameObject ActivityItemWnd;
	public GameObject ContSignWnd;
	public GameObject VipGiftWnd;
	public UILabel VipLevelLabel;


	private void ShowWnd(GameObject wnd)
	{
		ActivityWnd.SetActiveRecursively(wnd == ActivityWnd);
		ActivityItemWnd.SetActiveRecursively(wnd == ActivityItemWnd);
		ContSignWnd.SetActiveRecursively(wnd == ContSignWnd);
		VipGiftWnd.SetActiveRecursively(wnd == VipGiftWnd);
	}

	public void Init(NormalActivitiesProto info)
	{
		ShowWnd(ActivityWnd);
	}

	public void InitActivityItem(NormalActivityItemsProto info)
	{
		ShowWnd(ActivityItemWnd);
	}

	public void InitContSign()
	{
		ShowWnd(ContSignWnd);
	}

	public void InitVipGift()
	{
		ShowWnd(VipGiftWnd);
		PlayerPropertyMain pm = Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_mainPro;
		VipLevelLabel.text = pm.m_VipInfo.level.ToString();
	}
}
