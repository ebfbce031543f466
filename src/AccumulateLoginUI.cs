/*
 * Shows the cumulative login rewards five days per page by rebuilding five fixed slots from the
 * gift table and the main player's sign-in counts. Init picks the page holding the latest login
 * day and calls OnShow with the first-show flag. A finished drag past a threshold calls OnShow for
 * the neighbouring page. OnShow and ClearSlot share a set of child names, so any name OnShow adds
 * must also be removed by ClearSlot. Pending rewards are claimed through NetSender; once none are
 * pending, a click opens the sign-in view and destroys this window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AccumulateLoginUI : MonoBehaviour {

	public GameObject PanelScrollList;

	public GameObject DraggablePanel;
	
	public GameObject ParentWnd;
	
	public GameObject[] m_Slots;

	public UIAtlas LoginAtlas;
	
	public UIAtlas BattleNumberAtlas;
	
	public UIFont m_Font;
	
	bool m_inNewGuide;
	
	UIPanel m_Panel;
	
	UIDraggablePanel m_DragPanel;
	
	int m_Page;
	
	/// <summary>
	/// Six pages of five slots covers the 30 gift entries that OnShow's loop is capped at.
	/// </summary>
	int m_TotalPage = 6;
	
	void Start () 
	{
		ParentWnd.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1, 1);
		PanelScrollList.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1, 1);
		
		m_Panel = DraggablePanel.GetComponent<UIPanel>();
		
		// The clip width is stretched by the same factor as the panel, so the visible area matches
		// the widened layout.
		Vector4 clipRange = m_Panel.clipRange;
		clipRange.z *= Globals.Instance.WidthScale;
		m_Panel.clipRange = clipRange;
			
		m_DragPanel = DraggablePanel.GetComponent<UIDraggablePanel>();		
		// Paging happens only when a drag ends, not while it is in progress.
		m_DragPanel.onDragFinished = delegate() { OnDragFinish(); };
	}
	
	void Update () 
	{

	}
	
	void OnDragFinish()
	{
		// clipRange.x is the panel offset after the drag. Past +120 moves to the next page and
		// past -120 to the previous one. Anything in between, or a move beyond the first or last
		// page, leaves the page unchanged.
		if(m_Panel.clipRange.x > 120)
		{
			if(m_Page + 1 < m_TotalPage)
			{
				OnShow(m_Page + 1, false);
			}
		}
		else if (m_Panel.clipRange.x < -120)
		{
			if(m_Page > 0)
			{
				OnShow(m_Page - 1, false);
			}
		}
	}
	
	
	void ClearSlot()
	{
		// Only the first five slots are touched, matching the five entries OnShow fills per page.
		// Destroy takes effect at the end of the frame.
		for(int i = 0; i < 5; ++i)
		{
			Transform cardIcon = m_Slots[i].transform.Find("cardicon");
			if(cardIcon)
			{
				Destroy(cardIcon.gameObject);
			}
			
			Transform mark = m_Slots[i].transform.Find("mark");
			if(mark)
			{
				Destroy(mark.gameObject);
			}
			
			Transform day = m_Slots[i].transform.Find("day");
			if(day)
			{
				Destroy(day.gameObject);
			}
			
			Transform num1 = m_Slots[i].transform.Find("num1");
			if(num1)
			{
				Destroy(num1.gameObject);
			}
			
			Transform num2 = m_Slots[i].transform.Find("num2");
			if(num2)
			{
				Destroy(num2.gameObject);
			}
			
			Transform text = m_Slots[i].transform.Find("text");
			if(text)
			{
				Destroy(text.gameObject);
			}
		}
	}
	
	public void AccumulateLoginReward()
	{
		Init();
	}
	
	public void Init()
	{
		ClearSlot();
		
		Actor actor = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain prop = actor.m_property.m_mainPro;
		
		int CumulateNum = prop.m_ContSign.m_CumulateNum;
		
		// Picks the page that holds the latest login day. For example, 7 days gives 7/5 = page 1,
		// while 10 days hits the multiple-of-five case and gives 10/5-1 = page 1, not page 2.
		int page = CumulateNum % 5 == 0 ? CumulateNum / 5 - 1 : CumulateNum / 5;
		 
		OnShow(page, true);
	}
	
	/// <summary>
	/// 展示当前第几页数据
	/// </summary>
	/// <param name='page'>
	/// Page.
	/// </param>
	void OnShow(int page, bool bFirst)
	{
		ClearSlot();
		
		Actor actor = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain prop = actor.m_property.m_mainPro;
		
		int CumulateNum = prop.m_ContSign.m_CumulateNum;
		int CumulateRewardNum = prop.m_ContSign.m_CumulateRewardNum;
		
		string path = "Common/CardIcon/";
		
		AccumulateLoginGiftData[] data = Globals.Instance.ActiveManager.m_AccuLoginGiftData;
		
		// i is the day index into the gift table and j is the slot on screen. For example, page 2
		// fills slots 0..4 with days 10..14.
		for(int i = page * 5, j = 0; i < 30 && j < 5; ++i, ++j)
		{
			// The reward kind is chosen in priority order: silver, then gold, then a card. Only
			// the first kind that is set is shown.
			if(data[i].silver > 0)
			{
				GameObject go = Globals.Instance.IconManager.GetHeadIcon(data[i].rewardIcon);
				go.name = "cardicon";
				go.transform.parent = m_Slots[j].transform;
				go.transform.localPosition = new Vector3(0,0,-1);
				
				UILabel desc = NGUITools.AddWidget<UILabel>(m_Slots[j].gameObject);
				if(desc != null)
				{
					desc.name = "text";
					desc.font = m_Font;
					desc.effectStyle = UILabel.Effect.Outline;
					desc.text = Globals.Instance.LangManager.GetString(23) + data[i].silver;
					desc.MakePixelPerfect();
					desc.transform.parent = m_Slots[j].transform;
					desc.transform.localPosition = new Vector3(0,-50, -1.5f);
				}
			}
			else if(data[i].gold > 0)
			{
				GameObject go = Globals.Instance.IconManager.GetHeadIcon(data[i].rewardIcon);			
				go.name = "cardicon";
				go.transform.parent = m_Slots[j].transform;
				go.transform.localPosition = new Vector3(0,0,-1);
				
				UILabel desc = NGUITools.AddWidget<UILabel>(m_Slots[j].gameObject);
				if(desc != null)
				{
					desc.name = "text";
					desc.font = m_Font;
					desc.effectStyle = UILabel.Effect.Outline;
					desc.text = Globals.Instance.LangManager.GetString(24) + data[i].gold;
					desc.MakePixelPerfect();
					desc.transform.parent = m_Slots[j].transform;
					desc.transform.localPosition = new Vector3(0,-50,-1.5f);
				}
			}
			else if(data[i].rewardCard.id > 0)
			{
				// Card icons are loaded by name from the Resources path. They are only set up if
				// the load and cast succeed.
				GameObject go = Object.Instantiate(Resources.Load(path + data[i].rewardIcon)) as GameObject;	
				if(go != null)
				{
					go.name = "cardicon";
					go.transform.parent = m_Slots[j].transform;
					go.transform.localPosition = new Vector3(0,0,0);					
					go.transform.localScale *= 0.8f;
					
					Globals.Instance.GUIListener.ClearCardFresh(m_Slots[j].transform);
					
					Globals.Instance.GUIListener.InstantiateCardFresh(data[i].rewardIcon, m_Slots[j].transform, Vector3.zero, new Vector3(0.8f, 0.8f, 1));
					
					// 没有品质卡牌显示具体属性
					if(data[i].rewardCard.type == 0)
					{
						BoxCollider boxCollider = go.AddComponent<BoxCollider>();
						if(boxCollider)
						{
							boxCollider.size = new Vector3(192, 192, 2);
						}
						
						go.AddComponent<UIDragPanelContents>();
						
						CardHeadInfo cardHeadInfo = go.AddComponent<CardHeadInfo>();
						if(cardHeadInfo != null)
						{
							cardHeadInfo.m_HeadIcon = string.Empty;
							cardHeadInfo.m_CardID = data[i].rewardCard.id;
							cardHeadInfo.m_Level = data[i].rewardCard.level;
						}
					}
				}
			}
			
			if( i < CumulateNum)
			{
				UISprite sprite = null;
				// Days below CumulateNum minus CumulateRewardNum are already claimed and get the
				// mark sprite. For example, with 7 days and 1 unclaimed, days 0..5 are marked.
				if(i < CumulateNum - CumulateRewardNum)
				{
					sprite = NGUITools.AddSprite(m_Slots[j].gameObject, LoginAtlas, LoginAtlas.spriteList[17].name);
					if(sprite)
					{
						sprite.name = "mark";
						sprite.MakePixelPerfect();
						sprite.transform.localPosition = new Vector3(0,0,-2);
					}
				}
				
				// On the first show only, the mark on the latest day animates. It fades in and
				// bounces down from a larger scale. This runs only if that day was marked.
				if(i == CumulateNum - 1 && bFirst)
				{
					if(sprite)
					{
						StartCoroutine(DoSpriteFadeIn(sprite.gameObject, 2));
						
						iTween.ScaleFrom(sprite.gameObject, 
							iTween.Hash("scale",new Vector3(410, 224, -2),
							"islocal",true,
							"easetype",iTween.EaseType.bounce,
							"time",0.4f));
					}
				}
			}
			
			
			UISprite blackSp = NGUITools.AddSprite(m_Slots[j].gameObject, LoginAtlas, LoginAtlas.spriteList[18].name);
			if(blackSp)
			{
				blackSp.name = "day";
				blackSp.MakePixelPerfect();
				blackSp.transform.localPosition = new Vector3(6, -110, -1);
			}
			
			// The day label is 1-based. Days 1..9 use one digit. From day 10 on, tens and units
			// are split: index 14 shows 1 and 5, and the background shifts right to fit both
			// digits.
			if(i < 9)
			{
				GameObject go = Globals.Instance.IconManager.GetBattleNumberIcon(i + 1);
				if(go != null)
				{					
					go.name = "num1";
					go.transform.parent = m_Slots[j].transform;
					go.transform.localPosition = new Vector3(-45,-103,-1);
				}
			}
			else
			{
				GameObject go = Globals.Instance.IconManager.GetBattleNumberIcon((i + 1) / 10);
				if(go != null)
				{					
					go.name = "num1";
					go.transform.parent = m_Slots[j].transform;
					go.transform.localPosition = new Vector3(-45,-103,-1);
				}
				
				go = Globals.Instance.IconManager.GetBattleNumberIcon((i + 1) % 10);
				if(go != null)
				{					
					go.name = "num2";
					go.transform.parent = m_Slots[j].transform;
					go.transform.localPosition = new Vector3(0,-103,-1);
				}
				
				blackSp.transform.localPosition = new Vector3(35, -110, -1);
			}
		}
		
		m_Page = page;
		
		
		
		// Unclaimed rewards trigger an automatic claim request half a second after the page is
		// drawn.
		if(CumulateRewardNum > 0)
		{
			StartCoroutine(DoGetAccumulateLoginReward());
		}
	}
	
	IEnumerator DoGetAccumulateLoginReward()
	{
		yield return new WaitForSeconds(0.5f);
		
		NetSender.Instance.SendAccumulateLoginReward();
	}
	
	IEnumerator DoSpriteFadeIn(GameObject go, float speed)
	{
		if(go == null)
		{
			yield break;
		}
		
		UISprite sp = go.GetComponentInChildren<UISprite>();
		float alpha = 0;
		while(true)
		{
			// Alpha rises by speed per second, so a speed of 2 reaches full opacity in about 0.5
			// s. The loop stops early if the sprite is destroyed.
			alpha += Time.deltaTime * speed;
			if(sp)
			{
				sp.alpha = alpha;
				
				if(alpha >= 1)
				{
					break;
				}
			}
			else
			{
				yield break;
			}
			
			yield return 0;
		}
		
		yield return 0;
	}
	
	/// <summary>
	/// 领取奖励
	/// </summary>
	void OnClick()
	{
		Actor actor = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain prop = actor.m_property.m_mainPro;
		
		int CumulateRewardNum = prop.m_ContSign.m_CumulateRewardNum;
		
		// While rewards are pending, a click only sends the claim. Once none remain, it moves on
		// to the sign-in view.
		if(CumulateRewardNum > 0)
		{
			NetSender.Instance.SendAccumulateLoginReward();
		}
		else
		{
			StartCoroutine(DoShowSignUI());
		}
	}
	
	IEnumerator DoShowSignUI()
	{
		Globals.Instance.GUIListener.OnActiveUIShow(null, false);
		
		// Waits one frame at a time until the active UI exists, since InitContSign needs it.
		while(true)
		{
			if(Globals.Instance.GUIListener.activeUI != null)
			{
				break;
			}
			yield return 0;
		}
		
		Globals.Instance.GUIListener.activeUI.InitContSign();
		
		// This window is destroyed only after the sign-in view has been set up.
		DestroyObject(gameObject, 0.1f);
	}
	
	public void CloseThis()
	{
		DestroyObject(gameObject, 0.1f);
	}

}
