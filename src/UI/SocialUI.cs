/*
 * Init shows the window and pressed button for the chosen list, keeps the players whose friend
 * flag matches it, sorts them with ComparePlayerInfo and builds a row for each. A row's click uses
 * the list type kept from Init to open either a friend's details or the follow screen.
 */
using UnityEngine;
using System.Collections.Generic;
using myth;

public class SocialUI : CommonUI
{
	public enum UIType
	{
		MyConcern,
		AddConcern,
	}

	public GameObject MyConcernWnd;
	public GameObject AddConcernWnd;
	public List<ImageButtonController> m_BtnGroup = new List<ImageButtonController>();
	public GameObject ScrollList;
	public GameObject ItemPlayerPrefab;

	private UIType m_Type;

	/// <summary>
	/// My concerns lists the friends, those in the game first; add concern lists the other players.
	/// </summary>
	public void Init(UIType type)
	{
		m_Type = type;
		MyConcernWnd.SetActiveRecursively(type == UIType.MyConcern);
		AddConcernWnd.SetActiveRecursively(type == UIType.AddConcern);
		// The button group needs at least two entries, the first for my concerns and the second
		// for add concern.
		m_BtnGroup[0].isPressed = type == UIType.MyConcern;
		m_BtnGroup[1].isPressed = type == UIType.AddConcern;

		List<BriefPlayersInfo> players = new List<BriefPlayersInfo>();
		foreach(BriefPlayersInfo info in Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_FriendPro.m_FriendList)
		{
			if(info.isFriend == (type == UIType.MyConcern))
			{
				players.Add(info);
			}
		}
		players.Sort(new ComparePlayerInfo());
		for(int i = 0; i < players.Count; i++)
		{
			GameObject go = Instantiate(ItemPlayerPrefab) as GameObject;
			go.transform.parent = ScrollList.transform;
			go.transform.localPosition = new Vector3(0.0f, -i * 135, 0.0f);
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			ItemActive item = go.GetComponent<ItemActive>();
			item.SetData(players[i].id, players[i].name, players[i].inGame);
			// Rows pass back only the player id, which is looked up again in the friend list on
			// click.
			item.m_OnItemMailClick = OnPlayerClick;
		}
	}

	// A friend opens the friend's details; another player is offered to follow.
	private void OnPlayerClick(long id)
	{
		BriefPlayersInfo info = Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_FriendPro.GetPlayerInfo(id);
		if(m_Type == UIType.MyConcern)
		{
			Globals.Instance.GUIListener.OnFriendDetailShow(info);
		}
		else
		{
			Globals.Instance.GUIListener.OnAddConcernUIShow(info);
		}
	}

	public void OnMessageBtnClick()
	{
		Globals.Instance.GUIListener.OnSoicalMsgUIShow();
	}
}
