/*
 * Lists the main player's social messages as scroll-list items and keeps the list in sync by
 * observing the main player. Start registers this UI with the player, and OnDestroy unregisters
 * it. Each Refresh notification, like each removed message, rebuilds the list through Init. Init
 * clears the old items, sets the tab buttons, fills the ID labels and starts DoInit, which after a
 * short delay creates one item per message and decodes BeAddFriend notes from their serialized
 * data. Each item's callback passes back its list index, and that message is removed before the
 * list is rebuilt.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using myth;

public class SocialMessageUI : CommonUI, IObserver
{
	public UILabel m_MyIdStr = null;
	public UILabel m_MyId = null;
	public UIGrid PanelScrollList = null;
	public GameObject DragPanel = null;
	public GameObject ParentWnd = null;
	public GameObject ItemSoicalMsgPrefab = null;
	/// <summary>
	/// Tab buttons: Init needs at least three entries and marks the third as pressed.
	/// </summary>
	public List<ImageButtonController> m_BtnGroup = new List<ImageButtonController>();
	
	/// <summary>
	/// Reused for every note payload that DoInit decodes.
	/// </summary>
	private MySerializer m_MySerializer = new MySerializer();
	
	// Use this for initialization
	void Start () 
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		player.Register(this);
		
		// Stretches the list by Globals.Instance.WidthScale, and widens the clip width by the same
		// factor so the visible area matches.
		ParentWnd.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1, 1);		
		PanelScrollList.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1, 1);			
		
		UIPanel dragPanel = DragPanel.GetComponent<UIPanel>();
		Vector4 clipRange = dragPanel.clipRange;
		clipRange.z *= Globals.Instance.WidthScale;
		dragPanel.clipRange = clipRange;
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	#region IObserver implementation	
	public ObserverType GetType()	
	{
		return ObserverType.OT_SocialMessageUI;
	}
	
	/// <summary>
	/// Any notification from the observed player rebuilds the whole list, whatever its id.
	/// </summary>
	public void Refresh(IObservable obs, int id)	
	{
		Init();
	}
	#endregion
	
	/// <summary>
	/// Unity removes destroyed objects only at the end of the frame, so these items still count as
	/// children until then.
	/// </summary>
	private void ClearScrollList()
	{
		int count = PanelScrollList.transform.GetChildCount();
		for(int i = 0; i < count; i++)
		{
			Transform tf = PanelScrollList.transform.GetChild(i);
			if(tf)
			{
				Destroy(tf.gameObject);
			}
		}
	}
	
	public void Init()
	{
		m_BtnGroup[0].isPressed = false;
		m_BtnGroup[1].isPressed = false;
		m_BtnGroup[2].isPressed = true;
		ClearScrollList();
		StartCoroutine(DoInit());
		SetIDInfo();
	}

	/// <summary>
	/// By the time the 0.1 second wait ends, the items destroyed by ClearScrollList are gone, so
	/// the grid repositions only the new ones.
	/// </summary>
	IEnumerator DoInit()
	{
		yield return new WaitForSeconds(0.1f);
				
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyFriend propFriend = player.m_property.m_FriendPro;
		LangManager lMgr = Globals.Instance.LangManager;
		
		int count = propFriend.m_MsgList.Count;
		for(int i = 0; i < count; i++)
		{
			GameObject go = Instantiate(ItemSoicalMsgPrefab) as GameObject;
			go.transform.parent = PanelScrollList.transform;
			go.transform.localPosition = new Vector3(0, 0, 0);
			go.transform.localScale = new Vector3(1, 1, 1);
			
			string name = string.Empty;
			string desc = string.Empty;
			int instID = -1;
			NoteProto info = propFriend.m_MsgList[i];
			int type = info.type;

			// Only BeAddFriend notes are decoded. Any other type still gets an item, with an empty
			// name and description and ID -1.
			switch(type)
			{
			case (int)ENUM_NoteType.NoteType_BeAddFriend:
				{
					// The note's data bytes hold a serialized BeAddFriendNoteProto, read through a
					// non-writable stream.
					BeAddFriendNoteProto proto = m_MySerializer.Deserialize(new MemoryStream(info.data, false), null, typeof(BeAddFriendNoteProto)) as BeAddFriendNoteProto;
					name = proto.name;
					desc = lMgr.GetString(12);
					instID = proto.id;
				}
				break;
			}
			
			ItemSocialMessage socialMsg = go.GetComponent<ItemSocialMessage>();
			// i is the message's position in m_MsgList, which the callback hands back for removal.
			socialMsg.SetData(name, desc, instID, i);
			socialMsg.m_SocialMessageUpdate = 
				(index) => {
								OnSocialMessageUpdate(index);
							};
		}
		
		UIGrid grid = PanelScrollList.GetComponent<UIGrid>();
		if(grid)
		{
			grid.repositionNow = true;
		}
	}
	
	private void SetIDInfo()
	{
		LangManager lMgr = Globals.Instance.LangManager;
		m_MyIdStr.text = lMgr.GetString(166);
		
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain propMain = player.m_property.m_mainPro;
		m_MyId.text = propMain.m_id.ToString();
	}
	
	/// <summary>
	/// Removing and then rebuilding renumbers the items: with three messages, removing index 1
	/// makes the former index 2 the new index 1.
	/// </summary>
	private void OnSocialMessageUpdate(int index)
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyFriend propFriend = player.m_property.m_FriendPro;
		propFriend.RemoveMessage(index);
		Init();
	}
	
	public void OnReturnBtnClick()
	{
		Globals.Instance.GUIListener.OnSocialUIShow(true);
	}
	
	/// <summary>
	/// Reports the close through m_OnCommonUIClose with true, if a handler is set.
	/// </summary>
	public override void OnClose()
	{
		if(m_OnCommonUIClose != null)
		{
			m_OnCommonUIClose(true);
		}
	}
	
	public void OnDestroy()
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		player.Unregister(this);
	}
	
	public void OnMyFriendBtnClicked()
	{
		Globals.Instance.GUIListener.OnSocialUIShow(true);		
	}
	
	/// <summary>
	/// Unlike the return and my-friend buttons, this button passes false to OnSocialUIShow.
	/// </summary>
	public void OnAddFriendBtnClicked()
	{
		Globals.Instance.GUIListener.OnSocialUIShow(false);		
	}
}
