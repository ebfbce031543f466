/*
 * Drives a panel with four windows, only one visible at a time: an activity list, the battles of
 * one activity, a cumulative sign-in count and a VIP level. Clicking an activity sends
 * NormalActGetItem to the server. InitActivityItem lists the items it is given and keeps their
 * stage id, so clicking an item hands that id and the row index to the GUI listener.
 */
using UnityEngine;
using myth;

public class ActiveUI : CommonUI
{
	public GameObject ActivityWnd;
	public GameObject ActivityItemWnd;
	public GameObject ContSignWnd;
	public GameObject VipGiftWnd;
	public UILabel ContSignNumLabel;
	public UILabel VipLevelLabel;
	public GameObject ActivityList;
	public GameObject ActivityItemList;
	public GameObject ItemActivePrefab;

	private int m_StageID;

	/// <summary>
	/// Shows only the window passed in; passing any other object hides all four.
	/// </summary>
	private void ShowWnd(GameObject wnd)
	{
		ActivityWnd.SetActiveRecursively(wnd == ActivityWnd);
		ActivityItemWnd.SetActiveRecursively(wnd == ActivityItemWnd);
		ContSignWnd.SetActiveRecursively(wnd == ContSignWnd);
		VipGiftWnd.SetActiveRecursively(wnd == VipGiftWnd);
	}

	/// <summary>
	/// Rows stack downward 135 units apart, so index 2 sits at y = -270.
	/// </summary>
	private ItemActive AddRow(GameObject list, int index)
	{
		GameObject go = Instantiate(ItemActivePrefab) as GameObject;
		go.transform.parent = list.transform;
		go.transform.localPosition = new Vector3(0.0f, -index * 135, 0.0f);
		go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		return go.GetComponent<ItemActive>();
	}

	private void ClearList(GameObject list)
	{
		// Walks backwards because DestroyImmediate removes each child at once, which would shift
		// the indices of the ones after it.
		for(int i = list.transform.GetChildCount() - 1; i >= 0; i--)
		{
			DestroyImmediate(list.transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Lists the activities; without info (back from an activity) the list stays as it was.
	/// </summary>
	public void Init(NormalActivitiesProto info)
	{
		ShowWnd(ActivityWnd);
		if(info == null)
		{
			return;
		}
		ClearList(ActivityList);
		for(int i = 0; i < info.activities.Count; i++)
		{
			ItemActive item = AddRow(ActivityList, i);
			item.SetData(info.activities[i].stageId, info.activities[i].name, false);
			item.m_OnItemMailClick = OnActivityClick;
		}
	}

	// The server answers with the activity's battles.
	private void OnActivityClick(long stageID)
	{
		// The long received from the row is narrowed to int for the request.
		NetSender.Instance.SendNormalActGetItemCmd((int)stageID, false);
	}

	public void InitActivityItem(NormalActivityItemsProto info)
	{
		ShowWnd(ActivityItemWnd);
		ClearList(ActivityItemList);
		// Kept for OnActivityItemClick. Unlike Init, info must not be null here, since it is read
		// at once.
		m_StageID = info.stageId;
		for(int i = 0; i < info.items.Count; i++)
		{
			ItemActive item = AddRow(ActivityItemList, i);
			item.SetData(i, info.items[i], false);
			item.m_OnItemMailClick = OnActivityItemClick;
		}
	}

	private void OnActivityItemClick(long index)
	{
		// m_StageID is the activity from the last InitActivityItem call, and the index is narrowed
		// to int.
		Globals.Instance.GUIListener.OnBattleUIShowFromActive(m_StageID, (int)index);
	}

	public void InitContSign()
	{
		ShowWnd(ContSignWnd);
		// Reads the main player's current value; the label does not change until this is called
		// again.
		PlayerPropertyMain pm = Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_mainPro;
		ContSignNumLabel.text = pm.m_ContSign.m_CumulateNum.ToString();
	}

	public void InitVipGift()
	{
		ShowWnd(VipGiftWnd);
		PlayerPropertyMain pm = Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_mainPro;
		VipLevelLabel.text = pm.m_VipInfo.level.ToString();
	}
}
