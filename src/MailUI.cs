/*
 * Shows the main player's mail as a paged list of rows and as a single-mail view with its reward
 * icons. Init slides the old rows out and destroys them, then builds up to MAIL_PAGE new rows from
 * the player's mail list. Dragging the list far enough calls Init for the next or previous page.
 * SetContent switches to the single-mail view and records m_MailID, m_Status and m_bHasReward,
 * which the claim, delete and return buttons read. Start must run first, because OnDragFinish uses
 * the panel it caches.
 */
using UnityEngine;
using System.Collections;

public class MailUI : CommonUI
{
	public enum MailUIType
	{
		MUT_MailList,
		MUT_MailContent,
	}

	/// <summary>
	/// Rows per page; DoInit uses it to slice the mail list and ShowPage uses it to count pages.
	/// </summary>
	public const int MAIL_PAGE = 10;
	
	public GameObject PanelScroll;
	public GameObject DragPanel;
	public GameObject ParentWnd;
	public UIScrollBar m_ScrollBar;
	public GameObject MailListWnd;
	public GameObject MailContentWnd;
	
	public GameObject ItemMailPrefab;
	
	public UILabel TotalMailNumLabel;
	public UILabel PageLabel;
	public GameObject LeftArrow;
	public GameObject RightArrow;
	
	public UILabel MailTitle;
	public UILabel MailDesc;
	public GameObject[] ItemSlots;
	public UISprite BtnSprite;
	public UIAtlas MailAtlas;
	
	private UIPanel m_Panel;
	private UIDraggablePanel m_DragPanel;
	
	/// <summary>
	/// ShowPage recomputes this only for a positive mail count, so an empty mailbox keeps the last
	/// value; it starts at 1, so the first empty view reads "1/1".
	/// </summary>
	private int m_TotalPage = 1;
	/// <summary>
	/// Zero-based page index; the page label shows m_Page + 1.
	/// </summary>
	private int m_Page = 0;
	
	private MailUIType m_MailUIType;
	/// <summary>
	/// 0 means no mail is open, which blocks the claim and delete requests.
	/// </summary>
	private long m_MailID = 0;
	/// <summary>
	/// -1 while no mail is open; 1 and 2 are the mail states that SetContent checks, with 2 meaning
	/// the reward is already claimed.
	/// </summary>
	private int m_Status = -1;
	private bool m_bHasReward = false;
	private bool m_bLeftArrowTwinkle = false;
	private bool m_bRightArrowTwinkle = false;
	
	void Start ()
	{
		// Only the horizontal axis is scaled, so rows keep their height on wider screens.
		ParentWnd.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1.0f, 1.0f);
		PanelScroll.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1.0f, 1.0f);
		
		m_Panel = DragPanel.GetComponent<UIPanel>();
		Vector4 vec = m_Panel.clipRange;
		// The clip width (z) is widened by the same factor so the visible area matches the scaled
		// panel.
		vec.z *= Globals.Instance.WidthScale;
		m_Panel.clipRange = vec;
		
		m_DragPanel = DragPanel.GetComponent<UIDraggablePanel>();
		m_DragPanel.onDragFinished = () => {
			OnDragFinish();
		};
	}
	
	void Update () 
	{
		
	}
	
	/// <summary>
	/// 拖动结束.
	/// </summary>
	private void OnDragFinish()
	{
		// clipRange.x follows the drag offset. Past 150 units to the right it loads the next page,
		// and past 150 to the left the previous one; smaller drags change nothing. Example: on
		// page 0 of 3, an offset of 200 calls Init(1).
		if(m_Panel.clipRange.x > 150.0f)
		{
			if(m_Page + 1 < m_TotalPage)
			{
				// The panel and clip centre go back to the rest position (0, -75) before the
				// rebuild, so the new page starts unscrolled; the clip size is kept.
				DragPanel.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                m_Panel.clipRange = new Vector4(0.0f, -75.0f, m_Panel.clipRange.z, m_Panel.clipRange.w);
				Init(m_Page + 1);
			}
		}
		else if(m_Panel.clipRange.x < -150.0f)
		{
			if(m_Page > 0)
			{
				DragPanel.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				m_Panel.clipRange = new Vector4(0.0f, -75.0f, m_Panel.clipRange.z, m_Panel.clipRange.w);
				Init(m_Page - 1);
			}
		}
	}
	
	/// <summary>
	/// 更新布局.
	/// </summary>
	/// <param name="type">Type.</param>
	private void UpdateLayout(MailUIType type)
	{
		// Only one of the two windows is active at a time; OnReturnBtnClick reads the recorded
		// type to decide where to go.
		if(type == MailUIType.MUT_MailList)
		{
			MailListWnd.SetActiveRecursively(true);
			MailContentWnd.SetActiveRecursively(false);
		}
		else if(type == MailUIType.MUT_MailContent)
		{
			MailListWnd.SetActiveRecursively(false);
			MailContentWnd.SetActiveRecursively(true);
		}
		m_MailUIType = type;
	}
	
	/// <summary>
	/// 初始化.
	/// </summary>
	/// <param name="page">Page.</param>
	public void Init(int page)
	{
		UpdateLayout(MailUIType.MUT_MailList);
		// Clearing the open mail makes OnGetItemsClick and OnDeleteClick do nothing while the list
		// is shown.
		m_MailID = 0;
		m_Status = -1;
		StartCoroutine(DoInit(page));
	}

	/// <summary>
	/// 开始初始化
	/// </summary>
	/// <param name="page">Page.</param>
	private IEnumerator DoInit(int page)
	{
		// Waits until the old rows have slid out and been destroyed before new rows are created.
		yield return StartCoroutine(DoClearMailList());
		yield return new WaitForSeconds(0.1f);
		
		Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMail pm = mainPlayer.m_property.m_MailPro;
		int count = pm.m_MailList.Count;
		ShowPage(page, count);

		// i indexes the whole mail list and j the row on the page. Example: page 2 with 23 mails
		// gives i = 20..22 and j = 0..2, so three rows.
		for(int i = page * MAIL_PAGE, j = 0; i < count && j < MAIL_PAGE; i++, j++)
		{
			GameObject item = Instantiate(ItemMailPrefab) as GameObject;
			item.transform.parent = PanelScroll.transform;
			// Rows are stacked 135 units apart, going down.
			item.transform.localPosition = new Vector3(0.0f, -j * 135, 0.0f);
			item.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			// Each row slides in from local x = 600; the 0.03 s wait below staggers the rows.
			iTween.MoveFrom(item, iTween.Hash("x", 600, "time", 0.3f, "islocal", true));
			
			yield return new WaitForSeconds(0.03f);
			
			ItemActive ia = item.GetComponent<ItemActive>();
			if(ia != null)
			{
				ia.SetMailData(pm.m_MailList[i]);			
				// Clicking a row requests that mail's content from the server.
				ia.m_OnItemMailClick = (long mailID) => {
					OnGetMailContent(mailID);
				};
			}
		}
		
		UIGrid grid = PanelScroll.GetComponent<UIGrid>();
		if(grid != null)
			grid.repositionNow = true;
	}
	
	/// <summary>
	/// Starts after 0.3 s, then moves LeftArrow's alpha between 1 and 0 at one unit per second,
	/// about two seconds per full cycle. It runs until ShowPage clears m_bLeftArrowTwinkle.
	/// </summary>
	IEnumerator DoLeftArrowTwinkle()
	{
		yield return new WaitForSeconds(0.3f);
		
		float alpha = 1.0f;
		bool bFadeOut = true;
		UISprite sp = LeftArrow.GetComponent<UISprite>();
		
		while(m_bLeftArrowTwinkle)
		{
			if(bFadeOut)
			{
				alpha -= Time.deltaTime;
			}
			else
			{
				alpha += Time.deltaTime;	
			}
			if(sp)
				sp.alpha = alpha;
			
			if(bFadeOut == false)
			{
				if(alpha >= 1.0f)
					bFadeOut = true;
			}
			else
			{
				// The direction flips only after the limit is crossed, so alpha can overshoot 0 or
				// 1 by one frame's deltaTime.
				if(alpha <= 0.0f)
				{
					bFadeOut = false;
				}
			}
			
			yield return null;
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Same pulse as DoLeftArrowTwinkle, driven by m_bRightArrowTwinkle and applied to RightArrow.
	/// </summary>
	IEnumerator DoRightArrowTwinkle()
	{
		yield return new WaitForSeconds(0.3f);
		
		float alpha = 1.0f;
		bool bFadeOut = true;
		UISprite sp = RightArrow.GetComponent<UISprite>();
		
		while(m_bRightArrowTwinkle)
		{
			if(bFadeOut)
			{
				alpha -= Time.deltaTime;
			}
			else
			{
				alpha += Time.deltaTime;	
			}
			if(sp)
				sp.alpha = alpha;
			
			if(bFadeOut == false)
			{
				if(alpha >= 1.0f)
					bFadeOut = true;
			}
			else
			{
				if(alpha <= 0.0f)
				{
					bFadeOut = false;
				}
			}
			
			yield return null;
		}
		
		yield return null;
	}
	
	/// <summary>
	/// 显示页码
	/// </summary>
	private void ShowPage(int page, int count)
	{
		m_Page = page;
		// Ceiling division. Example: 23 mails give 23 / 10 + 1 = 3 pages, and 20 mails give 2.
		if(count > 0)
			m_TotalPage = count % MAIL_PAGE == 0 ? count / MAIL_PAGE : count / MAIL_PAGE + 1;
		
		PageLabel.text = (m_Page + 1) + "/" + m_TotalPage;
		TotalMailNumLabel.text = count.ToString();
		// The arrow is shown and pulses only when a later page exists. The coroutine is stopped by
		// name before it restarts, so two fades never run on one sprite; this needs the string
		// form of StartCoroutine.
		if (m_Page + 1 < m_TotalPage)
		{
			RightArrow.active = true;
			m_bRightArrowTwinkle = true;
			StopCoroutine("DoRightArrowTwinkle");
			StartCoroutine("DoRightArrowTwinkle");
		}
		else
		{
			RightArrow.active = false;
			m_bRightArrowTwinkle = false;
		}
		
		if(m_Page > 0)
		{
			LeftArrow.active = true;
			m_bLeftArrowTwinkle = true;
			StopCoroutine("DoLeftArrowTwinkle");
			StartCoroutine("DoLeftArrowTwinkle");
		}
		else
		{
			LeftArrow.active = false;
			m_bLeftArrowTwinkle = false;
		}
	}
	
	/// <summary>
	/// 删除所有邮件
	/// </summary>
	IEnumerator DoClearMailList()
	{
		// Only the rows near the visible area are animated. The scroll value (0..1) is mapped onto
		// count - 5 to find the first row, and at most six rows slide out. Example: 10 rows at
		// scroll 0.5 give beginIndex 2, so rows 2..7 slide out; fewer than 5 rows would give a
		// negative index, which is clamped to 0.
		float sliderVal = m_ScrollBar.scrollValue;
		int count = PanelScroll.transform.GetChildCount();
		
		int beginIndex = (int)(sliderVal * (count - 5.0f));
		if(beginIndex < 0)
			beginIndex = 0;
		
		for(int i = beginIndex, j = 0; i < count && j < 6; i++, j++)
		{	
			Transform t = PanelScroll.transform.GetChild(i);
			if(t)
			{
				iTween.MoveTo(t.gameObject, iTween.Hash("x", 620, "time", 0.3f, "islocal", true));
				yield return new WaitForSeconds(0.03f);
			}
		}
		
		// Destroy is deferred until the end of the frame, so the GetChild indices stay valid
		// through this loop.
		yield return new WaitForSeconds(0.1f);
		
		for(int i = 0; i < count; i++)
		{
			Transform t = PanelScroll.transform.GetChild(i);
			if(t)
				Destroy(t.gameObject);
		}
	}
	
	/// <summary>
	/// 清空邮件
	/// </summary>
	void ClearContent()
	{
		// The four reward slots lose their "Icon" child at once; OnMailRewardShow adds new
		// children with the same name right after, so a deferred Destroy would leave two icons in
		// a slot until the frame ends.
		for(int i = 0; i < 4; i++)
		{
			Transform t = ItemSlots[i].transform.FindChild("Icon");
			if(t)
				DestroyImmediate(t.gameObject);
		}
	}
	
	/// <summary>
	/// 显示奖励
	/// </summary>
	void OnMailRewardShow(myth.RewardProto info)
	{
		ClearContent();
		
		if(info != null)
		{
			// Analytics layout: 0 holds item ids, 1 gold, 2 silver, 3 card ids. Each id is
			// appended as "id:1_"; appending to a null entry starts from an empty string.
			string[] rewards = new string[4];
			rewards[1] = string.Empty;
			
			int length = info.items.Count;
			int index = 0;
			for(int i = 0; i < length; i++)
			{
				myth.RewardItemProto ri = info.items[i];
				string sIcon = string.Empty;
				// Type 0 is looked up as a card and type 1 as an item; any other type gets an
				// empty icon name.
				if(ri.type == 0)
				{
					CardData cd = Globals.Instance.CardManager.GetCardData(ri.id);
					if(cd != null)
					{	
						sIcon = cd.m_CardIcon;
						rewards[3] += ri.id + ":1_";
					}
				}
				else if(ri.type == 1)
				{
					ItemData itemData = Globals.Instance.ItemManager.GetItemData(ri.id);
					if(itemData != null)
					{
						sIcon = itemData.m_ItemIcon;
						rewards[0] += ri.id + ":1_";
					}
				}
				// Reward i goes into slot i. index counts the slots used, so gold, silver and
				// experience fill the slots after the items. Example: two items plus gold put the
				// gold icon in slot 2.
				GameObject obj = Globals.Instance.IconManager.GetHeadIcon(sIcon);
				if(obj != null)
				{
					obj.name = "Icon";
					obj.transform.parent = ItemSlots[i].transform;
					obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				}
				
				index++;
			}
			
			if(info.gold > 0)
			{
				rewards[1] = info.gold.ToString();
				GameObject obj = Globals.Instance.IconManager.GetHeadIcon("Item_gold");
				if(obj != null)
				{
					obj.name = "Icon";
					obj.transform.parent = ItemSlots[index++].transform;
					obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				}
			}
			if(info.silver > 0)
			{
				rewards[2] = info.silver.ToString();
				GameObject obj = Globals.Instance.IconManager.GetHeadIcon("Item_silver");
				if(obj != null)
				{
					obj.name = "Icon";
					obj.transform.parent = ItemSlots[index++].transform;
					obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				}
			}
			if(info.experience > 0)
			{
				GameObject obj = Globals.Instance.IconManager.GetHeadIcon("Item_exp");
				if(obj != null)
				{
					obj.name = "Icon";
					obj.transform.parent = ItemSlots[index++].transform;
					obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				}
			}	
			
			Globals.Instance.DataAnalysisManager.CollectReadMailReward(rewards);		
			
			// BtnSprite's parent holds the claim button, which is shown only when the mail has a
			// reward.
			BtnSprite.transform.parent.gameObject.SetActiveRecursively(true);	
		}
		else
		{
			BtnSprite.transform.parent.gameObject.SetActiveRecursively(false);			
		}
	}
	
	/// <summary>
	/// 显示邮件内容
	/// </summary>
	public void SetContent(myth.MailProto info)
	{
		StartCoroutine(DoSetContent(info));
	}

	private IEnumerator DoSetContent(myth.MailProto info)
	{
		// The view switches first, then the list rows are cleared before the text and rewards are
		// filled in.
		UpdateLayout(MailUIType.MUT_MailContent);
		yield return StartCoroutine(DoClearMailList());

		MailTitle.text = info.content.title;
		MailDesc.text = info.content.description;
		OnMailRewardShow(info.content.reward);
				
		// Status 2 shows the claimed sprite with the button disabled, and status 1 shows the claim
		// sprite with it enabled; any other status leaves the button as it was.
		if(info.status == 2)
		{
			BtnSprite.spriteName = MailAtlas.spriteList[ConstValue.MailHasGetItem].name;
			UIButton btn = BtnSprite.transform.parent.GetComponent<UIButton>();
			if(btn)
				btn.isEnabled = false;
		}
		else if(info.status == 1)
		{
			BtnSprite.spriteName = MailAtlas.spriteList[ConstValue.MailGetItem].name;
			UIButton btn = BtnSprite.transform.parent.GetComponent<UIButton>();
			if(btn)
				btn.isEnabled = true;
		}	
		
		m_MailID = info.mailId;
		m_Status = info.status;
		// OnDeleteClick reads this to decide whether to ask for confirmation.
		m_bHasReward = info.content.reward == null ? false : true;
	}
	
	/// <summary>
	/// 奖励已经领取
	/// </summary>
	public void MailGotten(long mailID)
	{
		// A claim notice for any mail other than the open one is ignored.
		if(m_MailID == mailID)
		{
			m_Status = 2;
			BtnSprite.spriteName = MailAtlas.spriteList[ConstValue.MailHasGetItem].name;
			UIButton btn = BtnSprite.transform.parent.GetComponent<UIButton>();
			if(btn)
				btn.isEnabled = false;
				
			Globals.Instance.DataAnalysisManager.CollectData(DataAnalysisManager.DataAnalysisType.ReadMail);			
		}
	}
	
	/// <summary>
	/// 获取指定ID的Gift内容
	/// </summary>
	/// <param name="mailID">MailID.</param>
	public void OnGetMailContent(long mailID)
	{
		NetSender.Instance.SendMailGetInfo(mailID);
	}
	
	/// <summary>
    /// 领取奖励
    /// </summary>
    public void OnGetItemsClick()
    {
        // A claim is sent only when a mail is open and its reward is not already claimed.
        if (m_Status != 2 && m_MailID != 0)
        {
			NetSender.Instance.SendMailGetReward(m_MailID);
        }
    }

	/// <summary>
	/// 删除邮件
	/// </summary>
    public void OnDeleteClick()
    {
        // An unclaimed mail with a reward asks for confirmation first, and removal is sent only
        // from the confirm callback; otherwise it is sent at once.
        if (m_Status == 1 && m_bHasReward)
        {
            Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.MailRemove);
            Globals.Instance.GUIListener.tipsUI.m_OnConfirmClick = () => {
                if (m_MailID != 0)
                    NetSender.Instance.SendMailRemove(m_MailID);
            };
            return;
        }
        if (m_MailID != 0)
            NetSender.Instance.SendMailRemove(m_MailID);
    }

	public void OnReturnBtnClick()
	{
		// From the list it returns to the main page; from a mail it rebuilds the list on the same
		// page.
		if(m_MailUIType == MailUIType.MUT_MailList)
		{
			Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, false);
		}
		else if(m_MailUIType == MailUIType.MUT_MailContent)
		{
			Init(m_Page);
		}
	}
	
	public override void OnClose()
	{
		StartCoroutine(DoOnClose());
	}
	
	IEnumerator DoOnClose()
	{
		// Rows finish sliding out and are destroyed before the close callback is called with true.
		yield return StartCoroutine(DoClearMailList());
		
		if(m_OnCommonUIClose != null)
			m_OnCommonUIClose(true);
	}
}
